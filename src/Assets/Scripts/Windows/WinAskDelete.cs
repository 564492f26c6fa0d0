/*
 * Shows a yes/no question with text string 26, placed and scaled over the calling scene. Yes (or
 * Enter) and No (or Escape) both just destroy the window. The static newName and IsEnter fields
 * are not used by this code.
 */
using UnityEngine;

public class AskDeleteWindow : Window
{
    public static string newName = string.Empty;
    public static bool IsEnter = false;

    void Update()
    {
        if (!UpdateWindow())
            return;
    }
	
	public static AskDeleteWindow Create(DynamicScene callScene, CrossSceneEffect effect)
	{	
		GameObject newObject = new GameObject();
		
		AskDeleteWindow newWindow = newObject.AddComponent<AskDeleteWindow>();
		
		// No parse callback is passed. If loading the layout fails, the object is destroyed and
		// null is returned.
		if (!newWindow.Initialize(callScene, null, "Panels/askdelete_scene", effect, true))
		{
            Logger.Message("Error create new profile name window.");
			DestroyImmediate(newObject);
			return null;
		}

        newWindow.Depth = -3.0f;
		newWindow.Position = new Vector3(503, 413, -1);
		newWindow.Scale = new Vector3(1.15f, 1.2f, 1.0f);
		newWindow.DepthInc();
        // Enter is routed to Yes and Escape to No, so the keyboard closes the window the same way
        // the mouse does.
        newWindow.GetButton("YesButton").OnPress += new VoidDelegateVoid(newWindow.OnOkPress);
        newWindow.GetButton("YesButton").OnKeyENTER += new VoidDelegateVoid(newWindow.OnOkPress);
        newWindow.GetButton("YesButton").TextColorTrue = new Color(255 / 255.0f, 230 / 255.0f, 0 / 255.0f, 255 / 255.0f);
        newWindow.GetButton("NoButton").OnPress += new VoidDelegateVoid(newWindow.OnCancelPress);
        newWindow.GetButton("NoButton").OnKeyEscape += new VoidDelegateVoid(newWindow.OnCancelPress);
        newWindow.GetButton("NoButton").TextColorTrue = new Color(255 / 255.0f, 230 / 255.0f, 0 / 255.0f, 255 / 255.0f);

        GameRoot.Texts.SplitString(newWindow, 0, 0, 400, 400, 8, GameRoot.Texts.GetString(26), TextAlignment.Center);
        GameRoot.SoundSystem.PlaySound("showwindow");
        newWindow.ActionProcessing(string.Empty);
        newWindow.Show(0.2f);

		return newWindow;
	}
    
    private void OnOkPress()
    {
        DestroyImmediate();
    }

    private void OnCancelPress()
    {
        DestroyImmediate();
    }
}
