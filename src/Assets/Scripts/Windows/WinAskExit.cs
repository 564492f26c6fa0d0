using UnityEngine;

/// <summary>
/// This window asks the user if he really wants to exit the game.
/// </summary>
public class AskExit : Window
{
    /// <summary>
    /// Update and register key presses
    /// </summary>
    void Update()
    {
        // Keys are polled every frame, but only after UpdateWindow returns true. Return confirms
        // and Escape cancels.
        if(!UpdateWindow())
            return;
			if (Input.GetKeyDown(KeyCode.Return))
            {
				OnOkPress();
            }

		if(Input.GetKeyDown(KeyCode.Escape))
		{		
			OnCancelPress();		
		}
    }
	
    /// <summary>
    /// Creates and initializes window.
    /// </summary>
    /// <param name="callScene">What is called the window</param>
    /// <param name="effect">Visual call effect.</param>
    /// <returns>Return the created window.</returns>
	public static AskExit Create(DynamicScene callScene, CrossSceneEffect effect)
	{	
		GameObject newObject = new GameObject();
		
		AskExit newWindow = newObject.AddComponent<AskExit>();
		
		// Initialize the window
		if (!newWindow.Initialize(callScene, null, "Panels/AskExit_scene", effect, true))
		{
			// Returning null here tells the caller no window exists. The object is destroyed so
			// nothing half-built stays in the scene.
			Logger.Message("Error create ask exit name window.");
			DestroyImmediate(newObject);
			return null;
		}

        // Position the window
        newWindow.Depth = -10.0f;
		newWindow.Position = new Vector3(512, 403, -1);
		newWindow.DepthInc();
        newWindow.GetButton("YesButton").OnPress += new VoidDelegateVoid(newWindow.OnOkPress);
        newWindow.GetButton("NoButton").OnPress += new VoidDelegateVoid(newWindow.OnCancelPress);

        newWindow.GetButton("YesButton").TextColorTrue = new Color(255 / 255.0f, 230 / 255.0f, 0 / 255.0f, 255 / 255.0f);
        newWindow.GetButton("NoButton").TextColorTrue = new Color(255 / 255.0f, 230 / 255.0f, 0 / 255.0f, 255 / 255.0f);

        // Text 35 is laid out in a 300 by 200 area, centred.
        GameRoot.Texts.SplitString(newWindow, 0, 0, 300, 200, 8, GameRoot.Texts.GetString(35), TextAlignment.Center);
        GameRoot.SoundSystem.PlaySound("showwindow");
        newWindow.ActionProcessing(string.Empty);
        newWindow.Show(0.2f);

		return newWindow;
	}
	
    /// <summary>
    /// The window is destroyed first. Application.Quit is ignored in the Unity editor, so there the
    /// game keeps running without this window.
    /// </summary>
    private void OnOkPress()
    {
        DestroyImmediate();
		Application.Quit();
    }

    private void OnCancelPress()
    {
        DestroyImmediate();
    }
}
