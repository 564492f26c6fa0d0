/*
 * Builds and drives the bottom panel of the match-3 scene. Create loads the panel layout, collects
 * named animation sprites through DownPanelM3Parse, wires the buttons and sets each of the five
 * artefact progress bars from the current profile's ArtefactFill. Update runs every frame once
 * UpdateWindow succeeds. It applies artefacts queued in GameRoot.Profiles.AddedArtefact or flagged
 * in IsArtefact, shows a one-time dialog for the first owned artefact, refills artefact 1, replays
 * idle artefact animations and grows the hint gradient until skip becomes available. State is
 * shared through per-slot arrays indexed 0 to 4 and through public static fields such as
 * ArtefactSprite, ArtefactPower, SkipParticle and SkipM3Enabled.
 */
using UnityEngine;

public class DownPanelM3 : Window
{
	/// <summary>
	/// Seconds counted toward the next one-second refill step of artefact 1's progress bar; Update
	/// resets it to 0 at each step.
	/// </summary>
	public float Artefact1Time;
	public float Artefact1RememberTime;
	public OptionsWindow optWnd;
	public Shop shop;
	/// <summary>
	/// Per-slot arrays, each indexed 0 to 4 for Artefact1 to Artefact5: IsEnabledArtefact marks a
	/// charged artefact whose icon may animate, IsVisibleArtifact records that its pop-in animation
	/// has run, and IsPressedArtefact, when set, makes Update shrink the icon and empty the bar.
	/// </summary>
	public bool[] IsEnabledArtefact = new bool[5];
	public bool[] IsVisibleArtifact = new bool[5];
	public bool[] IsPressedArtefact = new bool[5];
	/// <summary>
	/// Seconds since the artefact's attention animation last played; reset to 0 when the artefact
	/// becomes charged or the animation fires.
	/// </summary>
	public float[] ArtefactRememberTime = new float[5];
	public float[] ArtefactTime = new float[5];
	public bool[] IsPressArt = new bool[5];
	
	public SpriteContainer Animations
	{
		get
		{
			return mAnims;
		}
	}
	
	/// <summary>
	/// Progress-bar sprites Progres1 to Progres5, filled in Create; being static, they hold the
	/// sprites of the most recently created panel.
	/// </summary>
	public static Sprite[] ArtefactSprite = new Sprite[5];
	private SpriteContainer mAnims;
	/// <summary>
	/// Per-slot values; Create overwrites all five with 10 for a profile named "cheater", and since
	/// the array is static the change stays for later panels.
	/// </summary>
	public static float[] ArtefactPower = new float[]
	{
		100,
		200,
		300,
		400,
		500
	};
	/// <summary>
	/// Grows by Time.deltaTime * 20, so the hint gradient gets one step about every 0.05 s.
	/// </summary>
	public float mSkipTime;
	
	private bool mSkipEnabled;
	
	/// <summary>
	/// True while any of the five IsPressArt flags is set.
	/// </summary>
	public bool IsPress
	{
		get
		{
			return IsPressArt[0] ||
				IsPressArt[1] ||
					IsPressArt[2] ||
						IsPressArt[3] ||
							IsPressArt[4];
		}
	}
	
	/// <summary>
	/// Shine particle shown while skip is available, shared statically with other code.
	/// </summary>
	public static ParticlesEmitter SkipParticle = null;
	public static bool SkipM3Enabled = false;
	
	public bool SkipEnabled
	{
		get
		{
			return mSkipEnabled;
		}
		// Setting true creates a new particle at (909, 155, 0) under the parent object; setting
		// false resets the gradient to height 1 at y 17, the values Update grows from, and
		// destroys the particle after 0.1 s.
		set
		{
			mSkipEnabled = value;
			if (mSkipEnabled)
			{
				SkipParticle = ParticlesEmitter.Create(transform.parent.gameObject, "hintshinines");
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
	/// Returns null, after destroying the new object, if the layout fails to load. Button wiring
	/// sits in a try block so a missing button only logs a message and the rest of setup still
	/// runs.
	/// </summary>
	public static DownPanelM3 Create(DynamicScene callScene, DynamicScene.CrossSceneEffect effect)
	{
		GameObject go = new GameObject();
		
		DownPanelM3 win = go.AddComponent<DownPanelM3>();
		// The container must exist before Initialize, because DownPanelM3Parse adds each parsed
		// Anim node to it.
		win.mAnims = SpriteContainer.Create(go);
		
		if (win.Initialize(callScene, win.DownPanelM3Parse, "Panels/downpanelm3_scene", effect, false) == false)
		{
			Logger.Message("Error create downpanelm3 window.");
			DestroyImmediate(go);
			return null;
		}
		
		try
		{
			win.GetButton("OptionButton").OnPress = win.OptionButtonPress;
			win.GetButton("GlobalMapButton").OnMouseEnter = win.AnimParrots;
			win.GetButton("ShopButton").OnPress += win.ShopPress;
			// This second shop handler moves the scene's upper panel up by 500 units; ShopPress
			// registers the matching -500 on the shop's destruction, and both skip while a dialog
			// runs, so the moves stay paired.
			win.GetButton("ShopButton").OnPress += () =>
			{
				if (GameRoot.Dialogs.DialogRun)
					return;
				(callScene as Match3Scene).mUpPanel.Position = new Vector3((callScene as Match3Scene).mUpPanel.Position.x,
				    (callScene as Match3Scene).mUpPanel.Position.y + 500,
				    (callScene as Match3Scene).mUpPanel.Position.z);
			};
		}
		catch
		{
			Logger.Message("Button in DownPanel Error");
		}
		
		// Each bar is collapsed to zero height and then cached in ArtefactSprite, so the loop
		// below refills only owned artefacts.
		for (int i = 0; i < 5; i++)
		{
			win.mAnims.GetSprite("Progres" + (i + 1).ToString()).ChangeScale(new Vector3(1, 0, 1), 0.0f, ChangeType.StartToEnd);
			ArtefactSprite[i] = win.mAnims.GetSprite("Progres" + (i + 1).ToString());
		}
		
		// All artefact icons start hidden and disabled; only charged ones are turned back on
		// below.
		win.mAnims.GetSprite("Artefact1").Visible = false;
		win.mAnims.GetSprite("Artefact1").Enabled = false;
		win.mAnims.GetSprite("Artefact2").Visible = false;
		win.mAnims.GetSprite("Artefact2").Enabled = false;
		win.mAnims.GetSprite("Artefact3").Visible = false;
		win.mAnims.GetSprite("Artefact3").Enabled = false;
		win.mAnims.GetSprite("Artefact4").Visible = false;
		win.mAnims.GetSprite("Artefact4").Enabled = false;
		win.mAnims.GetSprite("Artefact5").Visible = false;
		win.mAnims.GetSprite("Artefact5").Enabled = false;
		
		if (GameRoot.Profiles.Current.Name == "cheater")
		{
			ArtefactPower[0] = 10;
			ArtefactPower[1] = 10;
			ArtefactPower[2] = 10;
			ArtefactPower[3] = 10;
			ArtefactPower[4] = 10;
		}
		// For each owned artefact the bar height is the saved fill fraction, and a fill of 0.85 or
		// more counts as charged and shows the icon; unowned artefacts get an inactive button.
		for (int i = 0; i < 5; i++)
		{
			if (GameRoot.Profiles.Current.Artefacts[i] == true)
			{
				Vector3 newScale = new Vector3(1,
				                               GameRoot.Profiles.Current.ArtefactFill[i],
				                               1);
				if (GameRoot.Profiles.Current.ArtefactFill[i] >= 0.85f)
				{
					win.mAnims.GetSprite("Artefact" + (i + 1).ToString()).Visible = true;
					win.mAnims.GetSprite("Artefact" + (i + 1).ToString()).Enabled = true;
					win.IsEnabledArtefact[i] = true;
					win.ArtefactRememberTime[i] = 0;
				}
				// The bar's y tracks its fill: a fill of 0.5 gives 10 + 0.5 * 44 = 32, so an empty
				// bar sits at 10 and a full one at 54.
				float position = 10 + newScale.y * 44;
				Vector3 newPosition = new Vector3(
					ArtefactSprite[i].Position.x,
					position,
					ArtefactSprite[i].Position.z);
				ArtefactSprite[i].ChangePosition(newPosition, 0.1f, ChangeType.StartToEnd);
				if ((newScale.y > 0) && (newScale.y < 1.0f))
				{
					ArtefactSprite[i].ChangeScale(newScale, 0, ChangeType.StartToEnd);
				}
				// Owned artefacts lose their Choke overlay.
				win.GetSprite("Choke" + (i + 1).ToString()).Visible = false;
			}
			else
				win.GetButton("Artefact" + (i + 1).ToString() + "Button").Active = false;
		}
		win.GetButton("Artefact1Button").OnMouseOver += win.Artefact1MouseOver;
		win.GetButton("Artefact2Button").OnMouseOver += win.Artefact2MouseOver;
		win.GetButton("Artefact3Button").OnMouseOver += win.Artefact3MouseOver;
		win.GetButton("Artefact4Button").OnMouseOver += win.Artefact4MouseOver;
		win.GetButton("Artefact5Button").OnMouseOver += win.Artefact5MouseOver;
		
		// The three hint sprites get distinct depths so back, gradient and glares keep a fixed
		// stacking order.
		win.GetSprite("HintBack").Depth = -0.11F;
		win.GetSprite("HintGradient").Depth = -0.12F;
		win.GetSprite("HintGlares").Depth = -0.13F;
		win.GetButton("HintButton").OnPress += win.ResetHint;
		win.ActionProcessing(string.Empty);
		win.Show(0.2f);
		
		return win;
	}
	
	/// <summary>
	/// Hint button handler: deactivates the button and clears skip, which destroys the shine
	/// particle so Update starts growing the gradient again.
	/// </summary>
	void ResetHint()
	{
		GetButton("HintButton").Active = false;
		GetSprite("HintGradient").Scale = new Vector3(GetSprite("HintGradient").Scale.x, 1, GetSprite("HintGradient").Scale.z);
		GetSprite("HintGradient").Position = new Vector3(GetSprite("HintGradient").Position.x, 17, GetSprite("HintGradient").Position.z);
		SkipEnabled = false;
	}
	
	/// <summary>
	/// Plays the parrot animation on hover over the global map button, unless a dialog is running.
	/// </summary>
	void AnimParrots()
	{
		if (GameRoot.Dialogs.DialogRun)
			return;
		
		mAnims.GetSprite("parrots").Play(ChangeType.StartToEnd);
	}
	
	/// <summary>
	/// Opens the shop at depth -10; while shop is non-null Update keeps this panel disabled, and
	/// destroying the shop moves the upper panel back down by the 500 units the Create handler
	/// added.
	/// </summary>
	void ShopPress()
	{
		if (GameRoot.Dialogs.DialogRun)
			return;
		
		shop = Shop.Create(CallScene as Match3Scene, string.Empty, DynamicScene.CrossSceneEffect.None);
		shop.Depth = -10;
		shop.OnDestroyDelegate += () =>
			{
				(CallScene as Match3Scene).mUpPanel.Position = new Vector3((CallScene as Match3Scene).mUpPanel.Position.x,
				(CallScene as Match3Scene).mUpPanel.Position.y - 500,
				(CallScene as Match3Scene).mUpPanel.Position.z);
			};
		
	}
	
	/// <summary>
	/// The options window is opened only when the parent object carries a Match3Scene; both its OK
	/// button and its destruction re-enable this panel.
	/// </summary>
	public void OptionButtonPress()
	{
		Enabled = false;
		if (GameRoot.Dialogs.DialogRun)
			return;
		
		Match3Scene Parent = transform.parent.GetComponent<Match3Scene>();

		if (Parent != null)
		{
			optWnd = OptionsWindow.Create(Parent, DynamicScene.CrossSceneEffect.None);
			optWnd.Depth = -6;
			optWnd.GetButton("OkButton").OnPress += () => Enabled = true;
			optWnd.OnDestroyDelegate += () => Enabled = true;
		}
	}
	
	/// <summary>
	/// Layout parser callback: each Anim node's new object is registered in mAnims under its Name
	/// attribute, and true is returned for every node.
	/// </summary>
	bool DownPanelM3Parse(System.Xml.XmlNode node, GameObject parent, ref GameObject newObject)
	{
		if (node.Name == "Anim")
		{
			mAnims.Add(Tools.GetAttributeString(node, "Name"), newObject.GetComponent<Sprite>());
		}
		
		return true;
	}
	
	/// <summary>
	/// Hover handlers, one per slot: the icon animation plays only while that artefact is charged.
	/// </summary>
	void Artefact1MouseOver()
	{
		if (IsEnabledArtefact[0])
		{
			mAnims.GetSprite("Artefact1").Play(ChangeType.StartToEnd);
		}
	}
	
	void Artefact2MouseOver()
	{
		if (IsEnabledArtefact[1])
		{
			mAnims.GetSprite("Artefact2").Play(ChangeType.StartToEnd);
		}
	}
	
	void Artefact3MouseOver()
	{
		if (IsEnabledArtefact[2])
		{
			mAnims.GetSprite("Artefact3").Play(ChangeType.StartToEnd);
		}
	}
	
	void Artefact4MouseOver()
	{
		if (IsEnabledArtefact[3])
		{
			mAnims.GetSprite("Artefact4").Play(ChangeType.StartToEnd);
		}
	}
	
	void Artefact5MouseOver()
	{
		if (IsEnabledArtefact[4])
		{
			mAnims.GetSprite("Artefact5").Play(ChangeType.StartToEnd);
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		// Nothing below runs on frames where the window update returns false.
		if (UpdateWindow() == false)
			return;
		
		// The panel is interactive only while no shop is open.
		if (shop == null)
		{
			Enabled = true;
		}
		else
		{
			Enabled = false;
		}
		
		// Artefacts queued by index since the last frame get the same bar and icon setup as in
		// Create plus an active button; the queue is then cleared so each is applied once.
		if (GameRoot.Profiles.AddedArtefact.Count >= 0)
		{
			for (int i = 0; i < GameRoot.Profiles.AddedArtefact.Count; i++)
			{
				int j = GameRoot.Profiles.AddedArtefact[i];
				Vector3 newScale = new Vector3(1,
				                               GameRoot.Profiles.Current.ArtefactFill[j],
				                               1);
				if (GameRoot.Profiles.Current.ArtefactFill[j] >= 0.85f)
				{
					mAnims.GetSprite("Artefact" + (j + 1).ToString()).Visible = true;
					mAnims.GetSprite("Artefact" + (j + 1).ToString()).Enabled = true;
					IsEnabledArtefact[j] = true;
					ArtefactRememberTime[j] = 0;
				}
				float position = 10 + newScale.y * 44;
				Vector3 newPosition = new Vector3(
					ArtefactSprite[j].Position.x,
					position,
					ArtefactSprite[j].Position.z);
				ArtefactSprite[j].ChangePosition(newPosition, 0.1f, ChangeType.StartToEnd);
				if (newScale.y > 0 && newScale.y < 1.0f)
				{
					ArtefactSprite[j].ChangeScale(newScale, 0, ChangeType.StartToEnd);
				}
				GetSprite("Choke" + (j + 1).ToString()).Visible = false;
				GetButton("Artefact" + (j + 1).ToString() + "Button").Active = true;
			}
			GameRoot.Profiles.AddedArtefact.Clear();
		}
		
		// On the first enabled frame with FirstArtefact still 0, the lowest-numbered owned
		// artefact picks the dialog (109, 111, 112, 113 or 114) and FirstArtefact becomes its
		// 1-based slot. If a scene dialog is showing, the new one is chained to its OnFinish. The
		// save and queue clear run whether or not any artefact matched.
		if (GameRoot.Profiles.Current.FirstArtefact == 0 && Enabled == true)
		{
			if (GameRoot.Profiles.Current.Artefacts[0] == true)
			{
				GameRoot.Profiles.Current.FirstArtefact = 1;
				if (CallScene.SceneDialog == null)
				{
					GameRoot.Dialogs.Create(109, -1).Show(CallScene);
				}
				else
				{
					CallScene.SceneDialog.OnFinish += () =>
					{
						GameRoot.Dialogs.Create(109, -1).Show(CallScene);
					};
				}
			}
			else if (GameRoot.Profiles.Current.Artefacts[1] == true)
			{
				GameRoot.Profiles.Current.FirstArtefact = 2;
				if (CallScene.SceneDialog == null)
				{
					GameRoot.Dialogs.Create(111, -1).Show(CallScene);
				}
				else
				{
					CallScene.SceneDialog.OnFinish += () =>
					{
						GameRoot.Dialogs.Create(111, -1).Show(CallScene);
					};
				}
			}
			else if (GameRoot.Profiles.Current.Artefacts[2] == true)
			{
				GameRoot.Profiles.Current.FirstArtefact = 3;
				if (CallScene.SceneDialog == null)
				{
					GameRoot.Dialogs.Create(112, -1).Show(CallScene);
				}
				else
				{
					CallScene.SceneDialog.OnFinish += () =>
					{
						GameRoot.Dialogs.Create(112, -1).Show(CallScene);
					};
				}
			}
			else if (GameRoot.Profiles.Current.Artefacts[3] == true)
			{
				GameRoot.Profiles.Current.FirstArtefact = 4;
				if (CallScene.SceneDialog == null)
				{
					GameRoot.Dialogs.Create(113, -1).Show(CallScene);
				}
				else
				{
					CallScene.SceneDialog.OnFinish += () =>
					{
						GameRoot.Dialogs.Create(113, -1).Show(CallScene);
					};
				}
			}
			else if (GameRoot.Profiles.Current.Artefacts[4] == true)
			{
				GameRoot.Profiles.Current.FirstArtefact = 5;
				if (CallScene.SceneDialog == null)
				{
					GameRoot.Dialogs.Create(114, -1).Show(CallScene);
				}
				else
				{
					CallScene.SceneDialog.OnFinish += () =>
					{
						GameRoot.Dialogs.Create(114, -1).Show(CallScene);
					};
				}
			}
			GameRoot.Profiles.Save();
			GameRoot.Profiles.AddedArtefact.Clear();
		}
		// Slots flagged in IsArtefact are unlocked at once: overlay hidden, button on, icon shown,
		// and the flag is reset and saved so this runs once per flag.
		for (int i = 0; i < 5; i++)
		{
			if (GameRoot.Profiles.IsArtefact[i] == true)
			{
				GetSprite("Choke" + (i+ 1).ToString()).Visible = false;
				GetButton("Artefact" + (i + 1).ToString() + "Button").Active = true;
				GetButton("Artefact" + (i + 1).ToString() + "Button").Enabled = true;
				GameRoot.Profiles.IsArtefact[i] = false;
				GameRoot.Profiles.Save();
				IsEnabledArtefact[i] = true;
				mAnims.GetSprite("Artefact" + (i + 1).ToString()).Visible = true;
				mAnims.GetSprite("Artefact" + (i + 1).ToString()).Enabled = true;
			}
		}
		// For owned slots, a newly charged artefact gets a one-time pop (scale changes to 1.5 and
		// then 1, 0.3 s each) and is marked visible; a pressed, visible one shrinks to zero, is
		// disabled and has its bar emptied, so it must charge again.
		for (int i = 0; i < 5; i++)
		{
			if (GameRoot.Profiles.Current.Artefacts[i] == true)
			{
				if ((IsEnabledArtefact[i] == true) && (IsVisibleArtifact[i] == false))
				{
					IsVisibleArtifact[i] = true;
					mAnims.GetSprite("Artefact" + (i + 1).ToString()).Visible = true;
					mAnims.GetSprite("Artefact" + (i + 1).ToString()).Enabled = true;
					mAnims.GetSprite("Artefact" + (i + 1).ToString()).ChangeScale(new Vector3(1.5f, 1.5f, 1.0f), 0.3f, ChangeType.StartToEnd);
					mAnims.GetSprite("Artefact" + (i + 1).ToString()).ChangeScale(new Vector3(1.0f, 1.0f, 1.0f), 0.3f, ChangeType.StartToEnd);
				}
				if ((IsPressedArtefact[i] == true) && (IsVisibleArtifact[i] == true))
				{
					if (mAnims != null)
					{
						if (mAnims.GetSprite("Artefact" + (i + 1).ToString()) != null)
						{
							mAnims.GetSprite("Artefact" + (i + 1).ToString()).ChangeScale(new Vector3(0.0f,
							                                                                          0.0f,
							                                                                          0.0f), 0.4f, ChangeType.StartToEnd);
							mAnims.GetSprite("Artefact" + (i + 1).ToString()).Enabled = false;
						}
					}
					IsVisibleArtifact[i] = false;
					IsEnabledArtefact[i] = false;
					IsPressedArtefact[i] = false;
					ArtefactSprite[i].ChangeScale(new Vector3(ArtefactSprite[i].Scale.x, 0, ArtefactSprite[i].Scale.z), 0, ChangeType.StartToEnd);
				}
			}
		}
		
		// Artefact 1 recharges by itself: once per second an uncharged bar below 0.91 grows by
		// about 0.01 and its y follows 10 + scale * 44; from 0.35 that takes about 50 steps,
		// roughly 50 s, to reach 0.85.
		Artefact1Time += Time.deltaTime;
		
		if (Artefact1Time >= 1)
		{
			Artefact1Time = 0;
			if ((ArtefactSprite[0].Scale.y < 0.91f) && (IsEnabledArtefact[0] == false))
			{
				ArtefactSprite[0].ChangeScale(new Vector3(1, ArtefactSprite[0].Scale.y + 0.010001f, 1), 0.0f, ChangeType.StartToEnd);
				Vector3 newPosition = ArtefactSprite[0].transform.position;
				newPosition.y = 10 + ArtefactSprite[0].Scale.y * 44;
				ArtefactSprite[0].ChangePosition(newPosition, 0.0f, ChangeType.StartToEnd);
			}
			// Reaching 0.85 clamps the bar to 0.85 and marks artefact 1 charged, which the pop-in
			// loop above picks up on the next frame.
			if (ArtefactSprite[0].Scale.y >= 0.85f)
			{
				ArtefactSprite[0].Scale = new Vector3(1, 0.85f, 1);
				IsEnabledArtefact[0] = true;
			}
		}
		
		// Charged artefacts replay an attention animation: scale to 1.8 and back, run all frames,
		// move 50 units up and back down. The threshold is redrawn every frame between 60 and 90
		// s.
		for (int i = 0; i < 5; i++)
		{
			if (GameRoot.Profiles.Current.Artefacts[i] == true)
			{
				if ((ArtefactSprite[i].Scale.y >= 0.85f) || (IsEnabledArtefact[i] == true))
				{
					ArtefactRememberTime[i] += Time.deltaTime;
					if (ArtefactRememberTime[i] >= (60.0f + Tools.Randomize.Float(0, 30)))
					{
						Vector3 posAnim = mAnims.GetSprite("Artefact" + (i + 1).ToString()).Position;
						posAnim.y += 50;
						ArtefactRememberTime[i] = 0;
						mAnims.GetSprite("Artefact" + (i + 1).ToString()).ChangeScale(new Vector3(1.8f, 1.8f, 1.8f), 0.4f, ChangeType.StartToEnd);
						mAnims.GetSprite("Artefact" + (i + 1).ToString()).ChangeScale(new Vector3(1.0f, 1.0f, 1.0f), 0.4f, ChangeType.StartToEnd);
						mAnims.GetSprite("Artefact" + (i + 1).ToString()).ChangeFrame(0, mAnims.GetSprite("Artefact" + (i + 1).ToString()).FramesCount - 1, 30, ChangeType.StartToEnd);
						mAnims.GetSprite("Artefact" + (i + 1).ToString()).ChangePosition(posAnim, 0.4f, ChangeType.StartToEnd);
						posAnim.y -= 50;
						mAnims.GetSprite("Artefact" + (i + 1).ToString()).ChangePosition(posAnim, 0.4f, ChangeType.StartToEnd);
					}
				}
			}
		}
		
		// While enabled and without skip, the gradient grows one unit in height and y per step;
		// from height 1 it needs 33 steps, about 1.65 s, to reach 34. That enables skip, activates
		// the hint button and plays a sound, and the return ends the frame there; each earlier
		// step keeps the button inactive and SkipM3Enabled false.
		if (Enabled == true && SkipEnabled == false)
		{
			mSkipTime += Time.deltaTime * 20;
			if (mSkipTime >= 1)
			{
				mSkipTime = 0;
				GetSprite("HintGradient").Scale = new Vector3(GetSprite("HintGradient").Scale.x, GetSprite("HintGradient").Scale.y + 1, GetSprite("HintGradient").Scale.z);
				GetSprite("HintGradient").Position = new Vector3(GetSprite("HintGradient").Position.x, GetSprite("HintGradient").Position.y + 1, GetSprite("HintGradient").Position.z);
				if (GetSprite("HintGradient").Scale.y >= 34)
				{
					SkipEnabled = true;
					SkipM3Enabled = true;
					GetButton("HintButton").Active = true;
					GameRoot.SoundSystem.PlaySound("arteffact_active");
					return;
				}
				
				GetButton("HintButton").Active = false;
				SkipM3Enabled = false;
			}
		}
		
		// Once the match-3 scene reports a used skip, the gradient and both skip flags are reset
		// here.
		if (Match3Scene.IsSkip)
		{
			SkipEnabled = false;
			Match3Scene.IsSkip = false;
			SkipM3Enabled = false;
		}
		
		
		// A click on a decorative animal plays its animation, unless a dialog is running or the
		// pointer is also over the paired artefact icon.
		if (!GameRoot.Dialogs.DialogRun)
		{
			if (mAnims.GetSprite("strekoza").MouseOver && !(mAnims.GetSprite("Artefact2").MouseOver) && Input.GetMouseButtonDown(0))
			{
				mAnims.GetSprite("strekoza").Play(ChangeType.StartToEnd);
			}
			
			if (mAnims.GetSprite("frog").MouseOver && !(mAnims.GetSprite("Artefact3").MouseOver) && Input.GetMouseButtonDown(0))
			{
				mAnims.GetSprite("frog").Play(ChangeType.StartToEnd);
			}
			
			if (mAnims.GetSprite("buterfly").MouseOver && !(mAnims.GetSprite("Artefact4").MouseOver) && Input.GetMouseButtonDown(0))
			{
				mAnims.GetSprite("buterfly").Play(ChangeType.StartToEnd);
			}
			
			if (mAnims.GetSprite("kakadu").MouseOver && !(mAnims.GetSprite("Artefact5").MouseOver) && Input.GetMouseButtonDown(0))
			{
				mAnims.GetSprite("kakadu").Play(ChangeType.StartToEnd);
			}
		}
	}
}
