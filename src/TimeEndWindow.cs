/*
 * Shows the panel that opens when a timed level runs out. Pressing OK, or releasing Return on a
 * frame where UpdateWindow returns true, advances the scenario through GameRoot.ScenarioProgress
 * and closes the window after 0.2.
 */
using UnityEngine;

public class TimeEndWindow : Window
{
	private TextLabel mTextObject;
		
	public TimeEndWindow()
	{
	}
		
	public static TimeEndWindow Create(DynamicScene callScene, DynamicScene.CrossSceneEffect effect)
	{
		GameObject		node = new GameObject();
		TimeEndWindow	win  = node.AddComponent<TimeEndWindow>();
		if (!win.Initialize(callScene, null, "Panels/timeend_scene", effect, true))
		{
			Logger.Message("Error create enter profile name window.");
			Object.DestroyImmediate(node);
			return null;
		}
		win.mTextObject = TextLabel.Create(node, "default", "red");
		win.mTextObject.TextSize = 9.0f;
		win.GetButton("OkButton").OnPress += win.OnOkPress;
        win.GetButton("OkButton").TextColorTrue = new Color(255.0f / 255, 230.0f / 255, 0.0f, 1.0f);
		// The window gets depth -18 and then DepthInc, and the text label is given MaxDepth only
		// after that call.
		win.Depth = -18.0f;

        win.DepthInc();
        win.mTextObject.Depth = win.MaxDepth;
		
		win.ActionProcessing(string.Empty);
        win.Show(0.2f);
		
		return win;
	}
	
	void OnOkPress()
	{
		GameRoot.ScenarioProgress();
		Destroy(0.2f);
	}

	private void Start()
	{
	}

	void Update()
	{
		if (!UpdateWindow())
			return;

		if (Input.GetKeyUp(KeyCode.Return))
			OnOkPress();
	}
}
