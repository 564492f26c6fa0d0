/*
 * Shows the pause panel from its layout. No buttons are wired here and it has no per-frame logic
 * of its own. Create returns null after destroying the object if the layout fails to load.
 */
using UnityEngine;

public class PauseWindow : Window
{

	//------------------------------------------------------------------------
	public PauseWindow()
	{
	}
    private void Start()
    {
	}

	//------------------------------------------------------------------------
	public static PauseWindow Create(DynamicScene callScene, DynamicScene.CrossSceneEffect effect)
	{
		GameObject		node = new GameObject();
		PauseWindow	    win  = node.AddComponent<PauseWindow>();
		if (!win.Initialize(callScene, null, "Panels/pause_scene", effect, true))
		{
			Logger.Message("Error create pause window.");
			Object.DestroyImmediate(node);
			return null;
		}

        // Depth is set to -10 and then changed by DepthInc before the show sound and the fade-in.
        win.Depth = -10;
        win.DepthInc();

		GameRoot.SoundSystem.PlaySound("showwindow");
		
		win.ActionProcessing(string.Empty);
		win.Show(0.2f);
		return win;
	}
    //------------------------------------------------------------------------
    private void Update()
    {
    }

}
