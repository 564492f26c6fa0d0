/*
 * Runs a find-the-pairs memory game. Create deals each element a face type from 1 to 8, at most
 * twice each. Update flips up to two elements, shows their faces as sprites and compares them once
 * the second flip plus a one-second pause is over. Matched pairs vanish and are locked, and
 * WinMatch216Rules ends the game when every element is locked.
 */
using UnityEngine;
using System;
using System.IO;

public class Match216Game : MinigameAbstract
{
	/// <summary>
	/// First and second flipped elements; both null means no pair is open.
	/// </summary>
	MinigameObject mSelected1 = null;
	MinigameObject mSelected2 = null;
	Sprite mSprite1;
    Sprite mSprite2;
    /// <summary>
    /// Set one second after the second flip finishes; the pair is compared only while it is true.
    /// </summary>
    bool mDoCheck;
	public Match216Game()
	{
		
	}
	#region NewMethods
	public static Match216Game Create( GameObject parent, string sceneName, string ActionString, DynamicScene.CrossSceneEffect effect)
	{	
		GameObject newObject = new GameObject(sceneName);
		newObject.transform.parent = parent.transform;
		
		Match216Game game = newObject.AddComponent<Match216Game>();
		if (!game.Initialize(null, null, sceneName, effect))
		{
			Logger.Message("Error create Match216 minigame.");
			DestroyImmediate(newObject);
			return null;
		}
		
		game.WinRules 	+= game.WinMatch216Rules;   //AddWinRules
		game.OnSkip     += game.Skip;       //AddSkip
		// Counts uses of each type; a draw is retried while its type is already used twice, so
		// with 16 elements each type appears exactly twice.
		int[] types=new int[8];
		foreach (MinigameObject gameElement in game.mElements.Values)
		{
			int type=Tools.Randomize.Int(0,7);
			while(types[type]>1)
			{
				type=Tools.Randomize.Int(0,7);
			}
			gameElement.Type=type+1;
			types[type]++;
		}
		game.MakeHelp(38);
		// Show.
		game.ActionProcessing(ActionString);
		game.Show(0.3f);
		
		return game;
	}
	#endregion
	
	void Update()
	{
		if (!UpdateAbstractMinigame()) return;
		if (Input.GetMouseButtonDown(0))
		{
			MinigameObject mouseOnObject = GetOnMouseElement();
			if (mouseOnObject != null)
			{
				// A second click counts only on a different element and only while no pair waits
				// to be compared; other clicks are ignored.
				if (mSelected1 == null)
				{
					ChangeKey key = mouseOnObject.Picture.Play(ChangeType.StartToEnd);
					GameRoot.SoundSystem.PlaySound("m2_open");
					// A null key means no flip began, so nothing is selected.
					if (key != null)
					{
						
						mSelected1 = mouseOnObject;
                        // Face sprite placed on the element one depth step lower and hidden until
                        // the flip finishes.
                        mSprite1 = Sprite.Create(gameObject, "Find The Pairs2", "Brick" + mSelected1.Type);
                        mSprite1.Position = mouseOnObject.Position;
                        mSprite1.Depth = mouseOnObject.Depth - 1;
                        mSprite1.Visible = false;
                        key.OnFinish += delegate { mSprite1.Visible = true; };
					}
						
				}
				else if ((mSelected2 == null) && (mouseOnObject != mSelected1))
                {
					ChangeKey key = mouseOnObject.Picture.Play(ChangeType.StartToEnd);
					GameRoot.SoundSystem.PlaySound("m2_open");
					if (key != null)
					{
						
						mSelected2 = mouseOnObject;
                        mSprite2 = Sprite.Create(gameObject, "Find The Pairs2", "Brick" + mSelected2.Type);
                        mSprite2.Position = mouseOnObject.Position;
                        mSprite2.Depth = mouseOnObject.Depth - 1;
                        mSprite2.Visible = false;
                        // Cleared here so a check cannot fire before this pair's pause has passed.
                        mDoCheck = false;
						key.OnFinish += delegate {mSprite2.Visible = true; 
							TimeBomb.Create(gameObject, 1).OnTime += delegate { mDoCheck = true; }; 
						};
                    }
                }
			}
		}
		

		// Matching pairs shrink to zero, turn 180 degrees in 0.2 seconds and are locked, which the
		// win rule counts; a mismatch plays the pictures back from the last frame to frame 0.
		if ((mSelected1 != null) && (mSelected2 != null) && mDoCheck)
       	{
        	if (mSelected1.Type == mSelected2.Type)
            {
                mSelected1.ChangeScale (new Vector3 (0f, 0f, 0f), 0.2f, ChangeType.StartToEnd);
                mSelected1.ChangeAngles (new Vector3 (0f, 0f, 180f), 0.2f, ChangeType.StartToEnd);
                mSelected1.IsLocked = true;

                mSelected2.ChangeScale (new Vector3 (0f, 0f, 0f), 0.2f, ChangeType.StartToEnd);
                mSelected2.ChangeAngles (new Vector3 (0f, 0f, 180f), 0.2f, ChangeType.StartToEnd);
                mSelected2.IsLocked = true;
            GameRoot.SoundSystem.PlaySound("hidewindow");
            }
            else
            {
                mSelected1.Picture.ChangeFrame(mSelected1.Picture.FramesCount-1,0, mSelected1.Picture.FPS, ChangeType.StartToEnd);
                mSelected2.Picture.ChangeFrame(mSelected2.Picture.FramesCount-1, 0, mSelected2.Picture.FPS, ChangeType.StartToEnd);
            GameRoot.SoundSystem.PlaySound("m2_close");
            }

            // Clearing both selections and destroying the face sprites reopens input for the next
            // pair.
            mSelected1 = null;
            mSelected2 = null;

			if (mSprite1 != null) { mSprite1.DestroyImmediate(); mSprite1 = null; };
            if (mSprite2 != null) { mSprite2.DestroyImmediate(); mSprite2 = null; };
            mDoCheck = false;
        }
		
		
	}
	/// <summary>
	/// Shrinks and spins every element, hides open face sprites, sets PuzzleCount 0 and opens the
	/// win window after 2 seconds; skipped blocks repeats.
	/// </summary>
	public void Skip ()
    {
      if (!skipped){
        foreach (MinigameObject gameElement in mElements.Values){
			gameElement.ChangeScale(new Vector3(0,0,0),0.3f,ChangeType.StartToEnd);
			gameElement.ChangeAngles(new Vector3(0,0,180),0.3f,ChangeType.StartToEnd);
        }
        if (DownPanelPuzzle.SkipParticle != null) DownPanelPuzzle.SkipParticle.DestroyImmediate ();

		if (mSprite1 != null) mSprite1.Visible = false;
        if (mSprite2 != null) mSprite2.Visible = false;

        Match3Scene.PuzzleCount = 0;

        GameRoot.SoundSystem.PlaySound("levelend");

        showWinWnd (2);
        IsWin = true;
        skipped = true;
      }
    }
	/// <summary>
	/// Win rule: does nothing until every element is locked, that is, every pair is matched.
	/// </summary>
	public void WinMatch216Rules()
	{
		foreach(MinigameObject gameElement in mElements.Values)
		{
			if(!gameElement.IsLocked)
				return;
		}
		if (DownPanelPuzzle.SkipParticle != null) DownPanelPuzzle.SkipParticle.Destroy (0.2f);
        mDownPanel.GetButton("SkipButton").Active = false;
        mDownPanel.GetButton("SkipButton").Enabled = false;
		MinigameAbstract.NoHintUsageScenes++;
        Match3Scene.PuzzleCount = 5000;
        GameRoot.SoundSystem.PlaySound("levelend");
        // Help modes 0 and 2 only: the mode is incremented and saved, and the win window opens 0.5
        // seconds after the dialog hides; otherwise after 2 seconds.
        if ((GameRoot.Profiles.Current.MiniGameHelpMode % 2 == 0) && (GameRoot.Profiles.Current.MiniGameHelpMode < 3))
        {
            GameRoot.Profiles.Current.MiniGameHelpMode++;
            GameRoot.Profiles.Save();
			dlg = GameRoot.Dialogs.Create(131, -1);
			if (dlg != null)
			{
				dlg.Show(this);
				dlg.OnHide += delegate{
					showWinWnd(0.5f);
				};
			}
			else
				showWinWnd(2);
		}
		else
		{
			showWinWnd(2);
		}
		IsWin = true;
	}

	/// <summary>
	/// After time seconds, may add trophy 6, then opens the level-end window with a dark effect;
	/// its OK button advances level and scenario one second later and disables this game.
	/// </summary>
	private void showWinWnd(float time)
    {
      TimeBomb.Create(GameRoot.Instance.gameObject, time).OnTime = delegate {
        if (GameRoot.Profiles.Current.Chapter > 0 && NoHintUsageScenes >= 3)
        {
          //Trophy 6
          if (TrophyRoom.AddTrophy(6))
          {
            Match3Scene.AwardCount++;
            NoHintUsageScenes = 0;
          }
        }

        lvlEndWnd =  LevelEndWindow.Create (this, null, DynamicScene.CrossSceneEffect.Dark);       
        lvlEndWnd.GetButton ("OkButton").OnPress += delegate {
          TimeBomb.Create (GameRoot.Instance.gameObject, 1).OnTime = delegate {         
            GameRoot.SoundSystem.StopAllSound (0f);
            GameRoot.IncLevel ();
            GameRoot.ScenarioProgress ();
            Enabled = false;
          };
        };
      };
    }
}
