/*
 * Asks whether to leave for the main menu, using text string 32. Create loads the layout, binds
 * Yes to click, Enter and Space, and binds No to click. It also sets depths so the buttons and
 * text share one level past the backdrop. Confirming disables background sound, builds the main
 * menu and destroys the window; cancelling only destroys it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This window asks the user if he really wants to exit to the main menu.
/// </summary>
public class AskExitMenu : Window
{
    public static string newProfName;
    public static string newName = string.Empty;
    public static bool IsEnter = false;

    /// <summary>
    /// Update and register key presses
    /// </summary>
    void Update()
    {
        if (!UpdateWindow())
            return;
        // Update also polls Return directly, alongside the OnKeyENTER binding set in Create.
        if (Input.GetKeyDown(KeyCode.Return))
        {
            OnOkPress();
        }
    }

    /// <summary>
    /// Creates and initializes window.
    /// </summary>
    /// <param name="callScene">What is called the window</param>
    /// <param name="effect">Visual call effect.</param>
    /// <returns>Return the created window.</returns>
	public static AskExitMenu Create(DynamicScene callScene, CrossSceneEffect effect)
	{	
		GameObject newObject = new GameObject();
		
		AskExitMenu newWindow = newObject.AddComponent<AskExitMenu>();
		
		// Initialize the window
		if (!newWindow.Initialize(callScene, null, "Panels/askExitMenu_scene", effect, true))
		{
			Logger.Message("Error create ask exit menu name window.");
			DestroyImmediate(newObject);
			return null;
		}

        // Position the window
        newWindow.Depth = -10.0f;
		newWindow.Position = new Vector3(512, 403, -1);
		newWindow.DepthInc();

        newWindow.GetButton("YesButton").OnPress += new VoidDelegateVoid(newWindow.OnOkPress);
        newWindow.GetButton("YesButton").Depth = -12;
        newWindow.GetButton("YesButton").OnKeyENTER += new VoidDelegateVoid(newWindow.OnOkPress);
        newWindow.GetButton("YesButton").OnKeySpace += new VoidDelegateVoid(newWindow.OnOkPress);
        newWindow.GetButton("NoButton").OnPress += new VoidDelegateVoid(newWindow.OnCancelPress);
        newWindow.GetButton("NoButton").Depth = -12;
        newWindow.GetButton("YesButton").TextColorTrue = new Color(255 / 255.0f, 230 / 255.0f, 0 / 255.0f, 255 / 255.0f);
        newWindow.GetButton("NoButton").TextColorTrue = new Color(255 / 255.0f, 230 / 255.0f, 0 / 255.0f, 255 / 255.0f);
        
        newWindow.GetButton("YesButton").Depth = -12;
        newWindow.GetButton("NoButton").Depth = -12;
        // BackPicture goes to -11, while the buttons and every label from SplitString get -12,
        // which keeps the text and buttons on their own layer apart from the backdrop.
        newWindow.GetSprite("BackPicture").Depth = -11;
        // SplitString lays the string out in a 300 by 200 area and returns the labels it created,
        // which is why the loop can set each label's depth.
        List<TextLabel> labels = GameRoot.Texts.SplitString(newWindow, 0, 0, 300, 200, 8, GameRoot.Texts.GetString(32), TextAlignment.Center);
        for (int i = 0; i < labels.Count; ++i )
        {
            labels[i].Depth = -12;
        }
        
        GameRoot.SoundSystem.PlaySound("showwindow");
        newWindow.ActionProcessing(string.Empty);
        newWindow.Show(0.2f);

		return newWindow;
	}
	
    private void OnOkPress()
    {
        // Background sound is switched off before the main menu is created, and then the window
        // removes itself.
        GameRoot.SoundSystem.BackSoundEnabled = false;
		GameRoot.CreateMainMenu();
        DestroyImmediate();
    }

    private void OnCancelPress()
    {
        DestroyImmediate();
    }
}
