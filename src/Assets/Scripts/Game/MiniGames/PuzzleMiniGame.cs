/*
 * Jigsaw-style minigame built from pieces parsed by the base class. Pieces are dragged with the
 * left button and rotated with the right. A piece locks when dropped inside its destination region
 * with a z angle that truncates to 0. Two seconds after start, ShuflePuzzles scatters and rotates
 * pieces once, locking some in place. PuzzleWinRules, registered as the win rule, fires once every
 * piece is locked and hands off to showWinWnd. PuzzleSkip takes the same final steps without the
 * player solving the board.
 */
using System;
using UnityEngine;

public class PuzzleMiniGame : MinigameAbstract
{
	private MinigameObject mConnected;
	/// <summary>
	/// Guards the single shuffle; curTime matters only until that shuffle happens.
	/// </summary>
	bool IsShuffle=false;
	private float curTime;
	public PuzzleMiniGame()
	{
	}
	public static PuzzleMiniGame Create(GameObject parent, string sceneName, string ActionString, CrossSceneEffect effect)
	{
		GameObject newObject = new GameObject(sceneName);
		newObject.transform.parent = parent.transform;
		
		PuzzleMiniGame script = newObject.AddComponent<PuzzleMiniGame>();

		if(!script.Initialize(null, null, sceneName, effect))
		{
			Logger.Message("Error create puzzle uzorgame.");
			UnityEngine.Object.DestroyImmediate(newObject);
			return null;
		}
		
		script.IsRotateElement = true;

		script.GetSprite("1").Depth = -4;
		script.GetSprite("1").Hide(0);
		script.GetSprite("1").Visible = false;

		script.WinRules += script.PuzzleWinRules;
		script.OnSkip   += script.PuzzleSkip;
		script.MakeHelp(44);
		script.ActionProcessing(ActionString);
		
		script.Show(0.3f);
		return script;
	}
	
	private void Update()
	{
		if (!UpdateAbstractMinigame()) 
			return;
		
		curTime += Time.deltaTime;

		if(!IsShuffle && curTime >= 2f)
		{
			IsShuffle = true;

			ShuflePuzzles();
			curTime = 0f;
		}
		
		// Same offset as MinigameObject.MouseOver, so picking and dragging agree about where the
		// cursor is.
		var mousePosition = new Vector3(GameRoot.MousePosition.x - 24, GameRoot.MousePosition.y + 16, GameRoot.MousePosition.z);

		if (Input.GetMouseButtonDown(0))
		{
			mConnected = GetOnMouseElement();

			if(mConnected != null)
			{
				// Locked pieces cannot be picked up, so mConnected is cleared.
				if(mConnected.IsLocked)
				{
					mConnected = null;
				}	
				
				if(mConnected != null)
				{
					mConnected.Picture.LightOn();
					GameRoot.SoundSystem.PlaySound("krab");
				}
			}
		}
		
		if (Input.GetMouseButtonUp(0) && mConnected != null)
		{
			if(mConnected.InRegion(mousePosition ))
			{
				// The cast truncates: 0.7 passes but 359.9 becomes 359 and fails, so only
				// near-zero angles on the positive side snap.
				if((int)mConnected.Angles.z == 0)
				{
					mConnected.ToBasePosition();
					mConnected.IsLocked = true;
					mConnected.Depth = -1f;
					GameRoot.SoundSystem.PlaySound("slozhennye_obekty_master");
				}
			}

			// The held piece is released on every button-up, whether or not it snapped.
			mConnected = null;
			GameRoot.SoundSystem.PlaySound("hocollect");


		}


		if(Input.GetMouseButton(0))
		{
			if(mConnected != null && !mConnected.IsLocked)
			{
				mConnected.Depth = -3f;
				mConnected.Position = mousePosition;
			}

			if(mConnected != null && !mConnected.IsLocked)
			{
				// The dragged piece is clamped to x 50 to 980 and y 50 to 700.
				if(mConnected.Position.y <= 50f)
				  mConnected.Position = new Vector3(mConnected.Position.x,50f,mConnected.Position.z);

				if(mConnected.Position.y >= 700f)
				  mConnected.Position = new Vector3(mConnected.Position.x,700f,mConnected.Position.z);

				if(mConnected.Position.x <= 50f)
				  mConnected.Position = new Vector3(50f,mConnected.Position.y,mConnected.Position.z);
				 
				if(mConnected.Position.x >= 980f)
				  mConnected.Position = new Vector3(980f,mConnected.Position.y,mConnected.Position.z);
			}
			// When the clamped piece ends up more than 200 units from the cursor, the grab is
			// dropped.
			if(mConnected != null && Vector3.Distance(mConnected.Position, mousePosition)>200f)
				mConnected = null;
		}

		// Right click rotates the piece under the cursor unless it is locked, IsChanged is set or
		// IsRotateElement is off; mConnected keeps that piece afterwards.
		if (Input.GetMouseButtonDown(1))
		{
			mConnected= GetOnMouseElement();
			if (mConnected != null && !mConnected.IsLocked &&
			    Input.GetMouseButtonDown(1) && 
				!mConnected.IsChanged && IsRotateElement)
			{
				mConnected.Depth = -3f;
				mConnected.Picture.LightOn();
				Rotate(mConnected);
				GameRoot.SoundSystem.PlaySound("rotate_puzzle");
			}
		}
		// Keeps each picture on its piece's position every frame, so drags and snaps show on
		// screen.
		foreach (MinigameObject elem in mElements.Values)
		{
			elem.Picture.Position = elem.Position;
		}


	}
	private void	ShuflePuzzles()
	{
		bool shuffleAll = false;
		foreach (var elem in mElements.Values)
		{
			// Pieces are locked in place until the first roll above 20. From then on shuffleAll
			// scatters every remaining piece in enumeration order.
			if (Tools.Randomize.Int(0, 100) > 20 || shuffleAll)
			{
				shuffleAll = true;
				if(elem.DestinationRegion!=null)
				{
					// A new spot is drawn until the piece lies outside its destination region, in
					// either a left band (x 10 to 100, y 300 to 600) or a right band (x 900 to
					// 1020, y 300 to 550).
					while(elem.DestinationRegion.Inside(elem.Position2D))
					{
						Vector3 rand; 
						if(Tools.Randomize.Int(1, 2) == 1)
						{
							rand = new Vector3(Tools.Randomize.Float(10f, 100f),Tools.Randomize.Float(300f, 600f),0f);
						}
						else
						{
							rand = new Vector3(Tools.Randomize.Float(900f, 1020f),Tools.Randomize.Float(300f, 550f),0f);
						}
						elem.Picture.ChangePosition(rand, 0.5f, ChangeType.StartToEnd);
						elem.Position = rand;
					}
				}
				// Rotate is applied rotationCount times, each with a 0.5 duration, so pieces start
				// at mixed orientations.
				int rotationCount = Tools.Randomize.Int(0, 3);
				for (int i = 0; i < rotationCount; i++)
				{
					Rotate(elem, 0.5f);
				}
				elem.Depth = -2f;
			}
			else
			{
				elem.Depth = -1f;
				elem.IsLocked = true;
			}
		}
	}

	/// <summary>
	/// Exits while any piece is still loose. Otherwise every piece goes home with full colour and
	/// highlight, skipping is disabled, PuzzleCount becomes 5000 and the win window follows.
	/// </summary>
	private void PuzzleWinRules()
	{
		foreach (var elem in mElements.Values)
		{
			if (!elem.IsLocked)
				return;
		}
		foreach (var elem in mElements.Values)
		{
			elem.ChangeAngles(new Vector3(0, 0, 1), 1f, ChangeType.StartToEnd);
			elem.ToBasePosition();
			elem.IsLocked = true;
			elem.Picture.MainColor = new Color(1,1,1,1);
			elem.MainColor = new Color(1,1,1,1);
			elem.LightOn();
			elem.Depth = -1f;
		}
		
		if (DownPanelPuzzle.SkipParticle != null)
		{
			DownPanelPuzzle.SkipParticle.Destroy(0.2f);
		}
		
		// disable sking for puzzles
		mDownPanel.GetButton("SkipButton").Active = false;
		mDownPanel.GetButton("SkipButton").Enabled = false;
		
		NoHintUsageScenes++;
		Match3Scene.PuzzleCount = 5000;
		GameRoot.SoundSystem.PlaySound("levelend");
		// Same rule as the pipes game: mode 0 or 2 shows the dialog once and makes the mode odd.
		// The window then opens 0.5 seconds after the dialog hides, or after 2 seconds without the
		// dialog.
		if(GameRoot.Profiles.Current.MiniGameHelpMode % 2 == 0 && 
		   GameRoot.Profiles.Current.MiniGameHelpMode < 3)
		{
			GameRoot.Profiles.Current.MiniGameHelpMode++;
			GameRoot.Profiles.Save();
			dlg = GameRoot.Dialogs.Create(131);
			if (dlg != null)
			{
				dlg.Show(this);
				dlg.OnHide += () => 
				{
					showWinWnd(0.5f);
				};
			}
			else
				showWinWnd(2f);
		}
		else
		{
			showWinWnd(2f);
		}
		IsWin = true;
	}

	/// <summary>
	/// Unlike the pipes version, this waits only time seconds and does not disable the scene first.
	/// </summary>
	void showWinWnd(float time)
	{
		TimeBomb.Create(GameRoot.Instance.gameObject, time).OnTime = () =>
		{
			if (GameRoot.Profiles.Current.Chapter > 0 && 
				NoHintUsageScenes >= 3 &&
				TrophyRoom.AddTrophy(6))
			{
				Match3Scene.AwardCount++;
				NoHintUsageScenes = 0;
			}
			
	        lvlEndWnd = LevelEndWindow.Create(this, null, CrossSceneEffect.Dark);
			
			lvlEndWnd.GetButton("OkButton").OnPress += () =>
			{
				TimeBomb.Create(GameRoot.Instance.gameObject, 1f).OnTime = () =>
				{
					GameRoot.SoundSystem.StopAllSound(0);
					GameRoot.IncLevel();
					GameRoot.ScenarioProgress();
					this.Enabled = false;
				};
			};
		};
	}
	/// <summary>
	/// Finishes the board like a win but sets PuzzleCount to 0 and neither counts a no-hint scene
	/// nor disables the skip button; skipped makes repeat calls do nothing.
	/// </summary>
	void PuzzleSkip()
	{
		if(!skipped)
		{
			foreach (var elem in mElements.Values)
			{
				elem.ChangeAngles(new Vector3(0, 0, 1), 1f, ChangeType.StartToEnd);
				elem.ToBasePosition();
				elem.MainColor = new Color(1,1,1,1);
				elem.Picture.MainColor = new Color(1,1,1,1);
				elem.Picture.LightOn();
				elem.LightOn();
				elem.IsLocked = true;
				elem.Depth = -1f;
			}
			if (DownPanelPuzzle.SkipParticle != null)
			{
				DownPanelPuzzle.SkipParticle.DestroyImmediate();
			}
			Match3Scene.PuzzleCount = 0;
			GameRoot.SoundSystem.PlaySound("levelend");
			showWinWnd(2f);
			IsWin = true;
			skipped = true;
		}
	}
}
