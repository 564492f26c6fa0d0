/*
 * Shows the skip mini-game prompt. Create loads its layout, places it at (512, 500) at a depth 10
 * below MaxDepth, colours the OK and No button texts, and lays out text string 329 as centred
 * labels held in TextObj. No button handlers are attached in this class, and Update does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkipMiniGamesWindow : Window
{
	List<TextLabel> TextObj;
	
	//------------------------------------------------------------------------
	public SkipMiniGamesWindow()
	{
	}

	//------------------------------------------------------------------------
	private void Update()
	{
	}

	//------------------------------------------------------------------------
	public static SkipMiniGamesWindow Create(DynamicScene callScene, DynamicScene.CrossSceneEffect effect)
	{
		GameObject		newObject = new GameObject();
		SkipMiniGamesWindow	win  = newObject.AddComponent<SkipMiniGamesWindow>();
		if (!win.Initialize(callScene, null, "Panels/skipminigame_scene", effect, true))
		{
			Logger.Message("Error wrong skipminigame window.");
			Object.DestroyImmediate(newObject);
			return null;
		}

        win.Depth = win.MaxDepth - 10.0f;

        win.Position = new Vector3(512, 500.0f, 0);
        win.GetButton("OkButton").TextColorTrue = new Color(255.0f / 255, 0.92f, 0.0f, 1.0f);
        win.GetButton("NoButton").TextColorTrue = new Color(255.0f / 255, 0.92f, 0.0f, 1.0f);

		// SplitString receives this window, a 400 by 300 area, a size of 7 and the text, and
		// returns the labels it made.
		win.TextObj = GameRoot.Texts.SplitString(win, 0.0f, 0.0f, 400, 300, 7, GameRoot.Texts.GetString(329), TextAlignment.Center);
		
        win.Show(0.2f);
		return win;
	}
}
