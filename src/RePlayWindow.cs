using UnityEngine;
using System.Collections.Generic;

public class RePlayWindow : Window
{
    private TextLabel tLabel;

	public RePlayWindow()
	{
	}

	private void Update()
	{

	}
    /// <summary>
    /// Builds the node, attaches the window and loads its panel; if initialization fails the node
    /// is destroyed at once and null is returned.
    /// </summary>
    public static RePlayWindow Create(DynamicScene callScene, DynamicScene.CrossSceneEffect effect)
    {
        GameObject node = new GameObject();
        RePlayWindow win = node.AddComponent<RePlayWindow>();

        if (!win.Initialize(callScene, null, "Panels/RePlay_scene", effect, true))
        {
            Logger.Message("Error RePlay name window.");
            Object.DestroyImmediate(node);
            return null;
        }

        // Снижаем глубину вывода.
        win.Depth = win.MaxDepth - 10.0f;

        win.tLabel = TextLabel.Create(node, "default", "red");
        win.tLabel.Depth =  GameRoot.WindowLeyer;
        win.tLabel.Position = new Vector3(-124.0f, 50.0f, 0.0f);
        win.tLabel.TextSize = 7;
        win.tLabel.MainColor = Tools.Color(153, 31, 12, 255);
        // Wraps the text fetched from GameRoot.Texts into a 400 by 400 area of the window,
        // centered.
        GameRoot.Texts.SplitString(win, 0.0f, 0.0f, 400, 400, 6.0f, GameRoot.Texts.GetString(331), TextAlignment.Center);

        win.Position = new Vector3(512, 500.0f, 0.0f);
        win.GetButton("YesButton").OnPress += win.OkPress;
        // Channels are divided by 255 into Unity's 0 to 1 range: 230 / 255 is about 0.9, giving a
        // yellow text color.
        win.GetButton("YesButton").TextColorTrue = new Color(255.0f / 255, 230.0f / 255, 0.0f, 1.0f);
        win.GetButton("NoButton").TextColorTrue = new Color(255.0f / 255, 230.0f / 255, 0.0f, 1.0f);
        win.Show(0.2f);
        return win;
    }
    private void OkPress()
    {
		// The name is read before removal so the new profile can reuse it.
		string profName = GameRoot.Profiles.Current.Name;
        // Removes the current profile and then creates a fresh one under the same name.
        GameRoot.Profiles.mProfiles.Remove(GameRoot.Profiles.Current);
        GameRoot.Profiles.CreateProfile(profName, true);
		GameRoot.Profiles.Save();
    }
}
