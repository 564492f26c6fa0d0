/*
 * Bottom panel of the puzzle scene. Create loads its layout, registers Anim sprites through
 * DownPanelPuzzleParse and wires the options and global map buttons. Update grows the hint
 * gradient until the skip button becomes active. AddTask, StrikeOutTaskName and ClearTeskNames
 * manage task labels keyed by task ID and laid out in a three-by-three grid.
 */
using System.Collections.Generic;
using UnityEngine;

public class DownPanelPuzzle : Window
{
	public OptionsWindow optWnd;
	
	public SpriteContainer Animations
	{
		get
		{
			return mAnims;
		}
	}
	
	public SpriteContainer mAnims;
	private float mSkipTime;
	
	private bool mSkipEnabled;
	
	private Dictionary<int, TextLabel> mTextLabels = new Dictionary<int, TextLabel>();
	/// <summary>
	/// Label slots taken in insertion order, three columns per row with rows descending in y; at
	/// most nine tasks fit between calls to ClearTeskNames.
	/// </summary>
	private static Vector2[] mLabelPositions =
	{
		new Vector2(320, 105), new Vector2(495, 105), new Vector2(645, 105),
		new Vector2(320, 78), new Vector2(495, 78), new Vector2(645, 78),
		new Vector2(320, 51), new Vector2(495, 51), new Vector2(645, 51)
	};
	
	/// <summary>
	/// Static shine particle and flag shared with other code; the setter creates the particle on
	/// this panel's own object and destroys it after 0.1 s when skip is cleared.
	/// </summary>
	public static ParticlesEmitter SkipParticle = null;
	public static bool SkipPuzzleEnabled = false;
	
	public bool SkipEnabled
	{
		get
		{
			return mSkipEnabled;
		}
		set
		{
			mSkipEnabled = value;
			if (mSkipEnabled)
			{
				SkipParticle = ParticlesEmitter.Create(gameObject, "hintshinines");
				SkipParticle.Position = new Vector3(909, 155, 0);
			}
			else
			{
				GetSprite("HintGradient").Scale = new Vector3(GetSprite("HintGradient").Scale.x, 1, GetSprite("HintGradient").Scale.z);
				GetSprite("HintGradient").Position = new Vector3(GetSprite("HintGradient").Position.x, 17, GetSprite("HintGradient").Position.z);
				SkipParticle.Destroy(0.1f);
			}
		}
	}
	
	/// <summary>
	/// Returns null, after destroying the new object, if the layout fails to load, and button
	/// wiring errors are only logged. The global map button saves the profile before opening the
	/// exit prompt. The gradient starts at height 1, y 17, matching the reset in SkipEnabled.
	/// </summary>
	public static DownPanelPuzzle Create(DynamicScene callScene, DynamicScene.CrossSceneEffect effect)
	{
		GameObject go = new GameObject();
		
		DownPanelPuzzle win = go.AddComponent<DownPanelPuzzle>();
		win.mAnims = SpriteContainer.Create(go);
		
		if (win.Initialize(callScene, win.DownPanelPuzzleParse, "Panels/downpanelPuzzle_scene", effect, false) == false)
		{
			Logger.Message("Error create downpanel window.");
			DestroyImmediate(go);
			return null;
		}
		
		try
		{
			win.GetButton("OptionButton").OnPress = win.OptionButtonPress;
			win.GetButton("GlobalMapButton").OnPress += () =>
			{
				GameRoot.Profiles.Save();
				AskExitMap.Create(win, DynamicScene.CrossSceneEffect.Dark);
			};
			win.GetButton("GlobalMapButton").OnMouseEnter = win.AnimParrots;
		}
		catch
		{
			Logger.Message("Button in DownPanel Error");
		}
		
		win.GetSprite("HintBack").Depth = -0.11F;
		win.GetSprite("HintGradient").Depth = -0.12F;
		win.GetSprite("HintGlares").Depth = -0.13F;
		win.GetSprite("HintGradient").Scale = new Vector3(win.GetSprite("HintGradient").Scale.x, 1, win.GetSprite("HintGradient").Scale.z);
		win.GetSprite("HintGradient").Position = new Vector3(win.GetSprite("HintGradient").Position.x, 17, win.GetSprite("HintGradient").Position.z);
		win.ActionProcessing(string.Empty);
		win.Show(0.2f);
		
		return win;
	}
	
	void AnimParrots()
	{
		mAnims.GetSprite("parrots").Play(ChangeType.StartToEnd);
	}
	
	bool DownPanelPuzzleParse(System.Xml.XmlNode node, GameObject parent, ref GameObject newObject)
	{
		if (node.Name == "Anim")
		{
			mAnims.Add(Tools.GetAttributeString(node, "Name"), newObject.GetComponent<Sprite>());
		}
		
		return true;
	}
	
	/// <summary>
	/// Creates a red label drawn above the rest of the panel (DepthInc, then MaxDepth) and places
	/// it in the next free grid slot; task IDs must be unique for Dictionary.Add.
	/// </summary>
	public void AddTask(int taskID, int textID)
	{
		TextLabel newLabel = TextLabel.Create(gameObject, "default", "red");
		DepthInc();
		newLabel.Depth = MaxDepth;
		newLabel.Text = GameRoot.Texts.GetString(textID);
		newLabel.TextSize = 8;
		newLabel.Position = mLabelPositions[mTextLabels.Count];
		mTextLabels.Add(taskID, newLabel);
	}
	
	/// <summary>
	/// Unknown task IDs are ignored.
	/// </summary>
	public void StrikeOutTaskName(int taskID)
	{
		if (mTextLabels.ContainsKey(taskID) == true)
		{
			mTextLabels[taskID].StrikeOut = true;
			mTextLabels[taskID].StrikeOutColor = new Color(0, 0, 0, 1);
			mTextLabels[taskID].StrikeOutWidth = 2;
			mTextLabels[taskID].StrikeOutDepth = -2;
		}
	}
	
	/// <summary>
	/// Destroys every label and empties the dictionary, so the next AddTask starts again at the
	/// first grid slot.
	/// </summary>
	public void ClearTeskNames()
	{
		foreach (var item in mTextLabels.Values)
		{
			item.Visible = false;
			item.DestroyImmediate();
		}
		mTextLabels.Clear();
	}
	
	/// <summary>
	/// The shine particle is destroyed while options are open and recreated on close if skip is
	/// still available; OK and destruction both re-enable the panel.
	/// </summary>
	public void OptionButtonPress()
	{
		Enabled = false;
		if (SkipParticle != null)
		{
			SkipParticle.DestroyImmediate();
		}
		optWnd = OptionsWindow.Create(CallScene, DynamicScene.CrossSceneEffect.Dark);
		optWnd.Depth = -6;
		optWnd.GetButton("OkButton").OnPress += () => Enabled = true;
		optWnd.OnDestroyDelegate += () =>
			{
				Enabled = true;
				if (SkipEnabled)
				{
					SkipParticle = ParticlesEmitter.Create(gameObject, "hintshinines");
					SkipParticle.Position = new Vector3(909, 155, 0);
				}
			};
	}
	
	// Update is called once per frame
	void Update()
	{
		if (UpdateWindow() == false)
			return;
		
		// Each gradient step takes 1.25 s normally (0.8 per second) and about 0.083 s for a
		// profile named "cheater"; from height 1 the 33 steps to 34 take about 41 s normally,
		// after which skip turns on, SkipButton activates and a sound plays.
		if (SkipEnabled == false)
		{
			if (GameRoot.Profiles.Current.Name == "cheater")
			{
				mSkipTime += Time.deltaTime * 12;
			}
			else
			{
				mSkipTime += Time.deltaTime * 0.8f;
			}
			if (mSkipTime >= 1)
			{
				mSkipTime = 0;
				GetSprite("HintGradient").Scale = new Vector3(GetSprite("HintGradient").Scale.x, GetSprite("HintGradient").Scale.y + 1, GetSprite("HintGradient").Scale.z);
				GetSprite("HintGradient").Position = new Vector3(GetSprite("HintGradient").Position.x, GetSprite("HintGradient").Position.y + 1, GetSprite("HintGradient").Position.z);
				if (GetSprite("HintGradient").Scale.y >= 34)
				{
					SkipEnabled = true;
					SkipPuzzleEnabled = true;
					GetButton("SkipButton").Active = true;
					GameRoot.SoundSystem.PlaySound("arteffact_active");
					return;
				}
				
				GetButton("SkipButton").Active = false;
				SkipPuzzleEnabled = false;
			}
		}
	}
}
