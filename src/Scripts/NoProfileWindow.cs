/*
 * Shows a modal notice built from the "Panels/noprofile_scene" layout, with text string 30 in a
 * red label. It is destroyed with a 0.2 argument when OK is pressed or when Return, Escape or
 * Space is released.
 */
using UnityEngine;


public class NoProfileWindow : Window
{
    TextLabel tLabel;

    public NoProfileWindow()
    {
    }

    private void Update()
    {
        // обработка нажатия клавиш
        if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.Space))
        {
            OkPress();
        }
    }

    public static NoProfileWindow Create(DynamicScene callScene, DynamicScene.CrossSceneEffect effect)
    {
        GameObject go = new GameObject();
        NoProfileWindow nw = go.AddComponent<NoProfileWindow>();
        // If Initialize fails, the new object is destroyed and null is returned.
        if (!nw.Initialize(callScene, null, "Panels/noprofile_scene", effect))
        {
            Logger.Message("Error wrong profile name window.");
            DestroyImmediate(go);
            return null;
        }

        nw.Depth = nw.MaxDepth - 10;

        nw.tLabel = TextLabel.Create(go, "default", "red");
        nw.tLabel.Depth = GameRoot.WindowLeyer;
        nw.tLabel.Position = new Vector3(-124, 50, 0);
        nw.tLabel.TextSize = 7;
        nw.tLabel.MainColor = Tools.Color(153, 31, 12, 255);
        // Unlike ManyProfileWindow, the string is set on the label directly rather than passed
        // through SplitString.
        nw.tLabel.Text = GameRoot.Texts.GetString(30);

        nw.Position = new Vector3(512, 500, 0);
        nw.GetButton("OkButton").OnPress += nw.OkPress;
        nw.GetButton("OkButton").Over = Sprite.Create(go, "NoProfile", "OkButtonOver");
        nw.Show(0.2f);

        return nw;
    }

    void OkPress()
    {
        // Destroy gets 0.2, the same value passed to Show, whereas ManyProfileWindow calls
        // DestroyImmediate.
        Destroy(0.2f);
        return;
    }

}
