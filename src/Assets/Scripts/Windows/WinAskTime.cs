/*
 * Shows a yes/no prompt from the asktime_scene panel and stores the answer in the current
 * profile's time-mode flag. Create builds it on a new GameObject, wires both buttons, plays a
 * sound and fades it in; each answer saves profiles and fades it out over 0.2 seconds.
 */
using UnityEngine;

public class AskTimeWindow : Window
{
    private TextLabel mTextObject;
    
    public static AskTimeWindow Create(DynamicScene callScene, CrossSceneEffect effect)
    {
        GameObject newObject = new GameObject();

        AskTimeWindow newWindow = newObject.AddComponent<AskTimeWindow>();

        // Initialize loads the panel and registers its WinButton nodes, so the GetButton lookups
        // below depend on it; on failure the half-built object is removed at once.
        if (!newWindow.Initialize(callScene, null, "Panels/asktime_scene", effect, true))
        {
			Logger.Message("Error create enter profile name window.");
            DestroyImmediate(newObject);
            return null;
        }

        newWindow.Depth = -10f;

        newWindow.mTextObject = TextLabel.Create(newObject, "default", "red");
        newWindow.mTextObject.TextSize = 8f;
        newWindow.GetButton("OkButton").OnPress += new VoidDelegateVoid(newWindow.OnOkPress);
        // Each component is divided by 255 to map byte values into Unity's 0-1 range, e.g. 230/255
        // ≈ 0.90.
        newWindow.GetButton("OkButton").TextColorTrue = new Color(255/255.0f, 230/255.0f, 0/255.0f, 255/255.0f);
        newWindow.GetButton("NoButton").OnPress += new VoidDelegateVoid(newWindow.OnNoPress);
        newWindow.GetButton("NoButton").TextColorTrue = new Color(255 / 255.0f, 230 / 255.0f, 0 / 255.0f, 255 / 255.0f);

        newWindow.DepthInc();
        // Set after DepthInc so the label takes the raised maximum depth.
        newWindow.mTextObject.Depth = newWindow.MaxDepth;

        GameRoot.SoundSystem.PlaySound("showwindow");
        newWindow.ActionProcessing(string.Empty);
        newWindow.Show(0.2f);

        return newWindow;
    }

    private void OnOkPress()
    {
        GameRoot.Profiles.Current.IsTimeMode = true;
        GameRoot.Profiles.Save();
        Destroy(0.2f);
    }

   
	private void OnNoPress()
    {        
        GameRoot.Profiles.Current.IsTimeMode = false;
        GameRoot.Profiles.Save();
        Destroy(0.2f);
    }
	
    void Start()
    {
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape clears GameplaySelected and leaves IsTimeMode unchanged.
            GameRoot.Profiles.Current.GameplaySelected = false;
            GameRoot.Profiles.Save();
            Destroy(0.2f);
        }

        if (!UpdateWindow())
            return;
    }   
}
