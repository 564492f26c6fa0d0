/*
 * Runs a memory pairs minigame built on MinigameAbstract. Create loads the scene and deals each
 * element a random Type from six, with no Type given more than twice. Update lets the player open
 * two elements, each revealing a sprite of its Type, then waits for a timer before comparing them.
 * Equal pairs vanish and lock; unequal pairs close again. The base class calls WinMatch2Rules each
 * frame until every element is locked, and both that win and Skip end in the level-end window.
 */
using UnityEngine;


public class Match2Game : MinigameAbstract
{
    /// <summary>
    /// The two elements opened in the current round (null when none is open) and the face sprites
    /// created under them.
    /// </summary>
    MinigameObject mSelected1 = null;
    MinigameObject mSelected2 = null;
    Sprite mSprite1 = null;
    Sprite mSprite2 = null;
    
    /// <summary>
    /// Stays false from the second pick until the post-animation timer fires, which delays the
    /// comparison in Update.
    /// </summary>
    bool mDoCheck = false;
    
    public Match2Game() {}
    
    /// <summary>
    /// Returns null after destroying the new GameObject when the base Initialize fails for this
    /// scene.
    /// </summary>
    public static Match2Game Create(
    GameObject    parent
    , string      sceneName
    , string      ActionString
    , CrossSceneEffect effect
    )
    {
        GameObject go = new GameObject(sceneName);
        go.transform.parent = parent.transform;

        Match2Game game = go.AddComponent<Match2Game>();
        if(!game.Initialize(null, null, sceneName, effect, true))
        {
            Logger.Message("Error create Match2 minigame.");
            DestroyImmediate(go);
            return null;
        }
        game.WinRules += game.WinMatch2Rules;
        game.OnSkip += game.Skip;
        // Tally per Type index; a draw is repeated while its tally is already 2, so every Type
        // ends up on at most two elements.
        int[] types = new int[6];
        foreach( MinigameObject mp in game.mElements.Values)
        {
            int type = Tools.Randomize.Int(0, 5);
            while(types[type] > 1)
            {
                type = Tools.Randomize.Int(0, 5);
            }
            // Stored as index plus one, so index 0 gives Type 1 and the sprite "Brick1" from "Find
            // The Pairs".
            mp.Type = type + 1;
            types[type]++;
        }
        game.MakeHelp(38);
        game.ActionProcessing(ActionString);
        game.Show(0.3f);
        return game;
    }

    private void Update()
    {
        if(!UpdateAbstractMinigame()) 
            return;
        if(Input.GetMouseButtonDown(0))
        {
            MinigameObject mo = GetOnMouseElement();
            if(mo != null)
            {
                if(mSelected1 == null)
                {
                        // The sound plays whether or not Play returns a key; only a started
                        // animation makes this element the first pick.
                        ChangeKey rKey = mo.Picture.Play(ChangeType.StartToEnd); 
                        GameRoot.SoundSystem.PlaySound("m2_open");
                        if (rKey != null)
                        {
                            mSelected1 = mo;
                            mSprite1 = Sprite.Create(this.gameObject, "Find The Pairs", "Brick" + mSelected1.Type);
                            mSprite1.Position = mo.Position;
                            // Placed one depth step from the element and kept invisible until the
                            // open animation finishes.
                            mSprite1.Depth = mo.Depth - 1;
                            mSprite1.Visible = false;
                            rKey.OnFinish += delegate()
                            {
                                mSprite1.Visible = true;
                            };
                        }
                }
                else
                {
                    // Skips clicks once two elements are open and clicks on the element already
                    // opened first.
                    if(mSelected2 == null && mo != mSelected1)
                    {
                        ChangeKey rKey = mo.Picture.Play(ChangeType.StartToEnd); 
                        GameRoot.SoundSystem.PlaySound("m2_open");
                        if (rKey != null)
                        {
                            
                            mSelected2 = mo;
                            mSprite2 = Sprite.Create(this.gameObject, "Find The Pairs", "Brick" + mSelected2.Type);
                            mSprite2.Position = mo.Position;
                            mSprite2.Depth = mo.Depth - 1;
                            mSprite2.Visible = false;
                            // Reset so the comparison waits for this element's own animation and
                            // the one-step timer that follows it.
                            mDoCheck = false;
                            rKey.OnFinish += delegate()
                            {
                                mSprite2.Visible = true;
                                TimeBomb.Create(this.gameObject, 1).OnTime += delegate()
                                {
                                    mDoCheck = true;
                                };
                            };
                        }
                    }




                }

            }
            
        }
        if (mSelected1 != null && mSelected2 != null && mDoCheck)
        {

            // Matching Types shrink to zero scale and turn to 180 over 0.2, and locking them is
            // what WinMatch2Rules looks for.
            if (mSelected1.Type == mSelected2.Type)
            {
                mSelected1.ChangeScale(new Vector3(0,0,0), 0.2f, ChangeType.StartToEnd);
                mSelected1.ChangeAngles(new Vector3(0, 0, 180), 0.2f, ChangeType.StartToEnd);
                mSelected1.IsLocked = true;

                mSelected2.ChangeScale(new Vector3(0, 0, 0), 0.2f, ChangeType.StartToEnd);
                mSelected2.ChangeAngles(new Vector3(0, 0, 180), 0.2f, ChangeType.StartToEnd);
                mSelected2.IsLocked = true;
                GameRoot.SoundSystem.PlaySound("hidewindow");
            }
            else
            {
                // Mismatched pictures play from their last frame back to frame 0 at their own FPS.
                mSelected1.Picture.ChangeFrame(mSelected1.Picture.FramesCount - 1,0, mSelected1.Picture.FPS, ChangeType.StartToEnd);
                mSelected2.Picture.ChangeFrame(mSelected2.Picture.FramesCount - 1,0, mSelected2.Picture.FPS, ChangeType.StartToEnd);
                GameRoot.SoundSystem.PlaySound("m2_close");
            }
            // Clearing both picks and destroying both sprites ends the round, so the next click is
            // a first pick again.
            mSelected1 = null;
            mSelected2 = null;

            if (mSprite1 != null)
            {
                mSprite1.DestroyImmediate();
                mSprite1 = null;
            }

            if (mSprite2 != null)
            {
                mSprite2.DestroyImmediate();
                mSprite2 = null;
            }
            mDoCheck = false;
        }

    }
    /// <summary>
    /// Called via the base class's OnSkip; the skipped flag lets only the first call act.
    /// </summary>
    public void Skip()
    {
        if (!skipped)
        {
            foreach (MinigameObject go in mElements.Values)
            {
                go.ChangeScale(new Vector3(0, 0, 0), 0.3f, ChangeType.StartToEnd);
                go.ChangeAngles(new Vector3(0, 0, 180), 0.3f, ChangeType.StartToEnd);
            }
            if (DownPanelPuzzle.SkipParticle != null)
                DownPanelPuzzle.SkipParticle.DestroyImmediate();
            if (mSprite1 != null)
                mSprite1.Visible = false;
            if (mSprite2 != null)
                mSprite2.Visible = false;

            Match3Scene.PuzzleCount = 0;
            GameRoot.SoundSystem.PlaySound("levelend");
            showWinWnd(2);
            // With IsWin set, UpdateAbstractMinigame no longer calls WinRules.
            IsWin = true;
            skipped = true;
        }        
    }
    /// <summary>
    /// Called every frame while not yet won; it leaves at once while any element is unlocked.
    /// </summary>
    public void WinMatch2Rules()
    {
        foreach( MinigameObject mp in mElements.Values)
        {
            if(mp.IsLocked == false)
                return;
        }
        if (DownPanelPuzzle.SkipParticle != null)
            DownPanelPuzzle.SkipParticle.Destroy(0.2f);
        mDownPanel.GetButton("SkipButton").Active = false;
        mDownPanel.GetButton("SkipButton").Enabled = false;
        // Static counter of wins since the last skip or trophy, shared by every minigame.
        NoHintUsageScenes++;
        Match3Scene.PuzzleCount = 5000;
        
        GameRoot.SoundSystem.PlaySound("levelend");
        // Help mode 0 or 2 shows dialog 131 once and moves to 1 or 3. For example, mode 0 becomes
        // 1 on the first win, after which later wins open the window after 2 directly.
        if (GameRoot.Profiles.Current.MiniGameHelpMode % 2 == 0 && GameRoot.Profiles.Current.MiniGameHelpMode < 3)
        {
            GameRoot.Profiles.Current.MiniGameHelpMode++;
            GameRoot.Profiles.Save();
            dlg = GameRoot.Dialogs.Create(131);
            if (dlg != null)
            {
                dlg.Show(this);
                dlg.OnHide += delegate(){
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
    /// Opens the level-end window after a delay, using a TimeBomb on the GameRoot object.
    /// </summary>
    private void showWinWnd(float time)
    {
        TimeBomb.Create(GameRoot.Instance.gameObject, time).OnTime = delegate()
        {
            if (GameRoot.Profiles.Current.Chapter > 0)
            {
                // Needs chapter above 0 and at least three counted wins; the counter is only reset
                // when trophy 6 is newly added.
                if (NoHintUsageScenes >= 3)
                {
                    if (TrophyRoom.AddTrophy(6))
                    {
                        Match3Scene.AwardCount++;
                        NoHintUsageScenes = 0;
                    }
                }
            }

            lvlEndWnd = LevelEndWindow.Create(this, null, CrossSceneEffect.Dark);
            lvlEndWnd.GetButton("OkButton").OnPress += delegate() {
               // The OK handler waits 1 more before stopping sound, advancing level and scenario,
               // and disabling the game.
               TimeBomb.Create(GameRoot.Instance.gameObject, 1).OnTime = delegate()
                {
                    GameRoot.SoundSystem.StopAllSound(0.0f);
                    GameRoot.IncLevel();

                    GameRoot.ScenarioProgress();
                    Enabled = false;
                };
            };
        };

    }



}
