/*
 * Runs one match-3 level. Create loads the level file through Initialize, whose callback
 * Match3ObjectsParse builds the field from the Field node. It then adds a random background and
 * both panels with their buttons wired to field methods, resets the static per-level counters and
 * starts sounds. Update runs each frame: it settles which panels are enabled, advances the field,
 * bounces bricks as a hint, detects the win and handles clicks for the first two artefacts. The
 * win leads to LevelComplete under the IsM3End guard, which saves profile data, removes the panels
 * and, after a delay, shows the end window or a trophy.
 */
using System;
using System.Threading;
using System.Globalization;
using System.Xml;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Match3Scene : DynamicScene
{
	public UpPanel mUpPanel;
	public DownPanelM3 mDownPanel;
	public static bool IsSkip = false;
	public static float m3BackVar = 0f;
	/// <summary>
	/// Per-level statistics shared through statics. Create resets all of them before the level
	/// starts, and this class raises ArtefCount on artefact use and AwardCount on trophies.
	/// </summary>
	public static int ElementsCount=0;
	public static int ComboCount=0;
	public static int GoldCount = GameRoot.Profiles.Current.ResourcesCount;
	public static int ArtefCount=0;
	public static int PuzzleCount=-1;
	public static int AwardCount = 0;
	public static int TotalCount = 0;
	/// <summary>
	/// Profile resource count captured by Create at level start.
	/// </summary>
	private int mStartResourceCount;
	
	/// <summary>
	/// Set once the end sequence begins. It stops mField.Update, blocks further artefact
	/// destruction and keeps the delayed callbacks from scheduling LevelComplete again.
	/// </summary>
	public bool IsM3End;
	private Match3Field mField;
	public int gameplay = -1;
	private ParticlesEmitter EndFlash;
	/// <summary>
	/// Latched when the win condition is first handled in Update, so the end timer is scheduled at
	/// most once.
	/// </summary>
	private bool IsLevelFinih;
	public bool ShipAvialable;
	public bool[] artefactBuy = new bool[5];
	public bool IsShipEnabled = true;

	/// <summary>
	/// Holds the clicked cell and its four orthogonal neighbours for the first artefact. Null
	/// entries are skipped when the bricks are destroyed.
	/// </summary>
	private Match3Cell[] tornadoCells;
	/// <summary>
	/// Column cells for the second artefact: from the clicked row upward, and from the row below it
	/// downward. Both lists are filled and cleared within one click.
	/// </summary>
	private List<Match3Cell> up2Artefact = new List<Match3Cell>();
	private List<Match3Cell> down2Artefact = new List<Match3Cell>();
	private List<Sprite> up2Beam = new List<Sprite>();
	private List<Sprite> down2Beam = new List<Sprite>();
	
	/// <summary>
	/// Accumulators for the 2-second bounce hint: this one for a board with a path, timeJump3 for a
	/// board without.
	/// </summary>
	private float timeJump;
	private float timeJump3;

	public LevelEndWindow lvlEndWnd;
	public LevelEndM3Window lvlEndM3Wnd;
	private bool IsShowTimeWnd;
	private Sprite sprLocked;
	bool mShowByDialog;

	public bool SundukVisible;
	public Sprite Sunduk;
	
	public Match3Field Field
	{
		get
		{
			return mField;
		}

		set
		{
			mField = value;
		}
	}
	
	/// <summary>
	/// Returns null and destroys the new object when the level fails to load. Level files are
	/// looked up under Match3/Levels/, and ActionString is handed to ActionProcessing as the last
	/// step.
	/// </summary>
	public static Match3Scene Create(GameObject parrent, string levelName,string ActionString)
	{
		GameObject newObject = new GameObject();
		newObject.transform.parent = parrent.transform;
		Match3Scene scene = newObject.AddComponent<Match3Scene>();
		// Initialize calls Match3ObjectsParse for the XML nodes, and that callback sets mField and
		// gameplay. Everything below relies on mField having been created there.
		if (!scene.Initialize(null, scene.Match3ObjectsParse, "Match3/Levels/" + levelName,DynamicScene.CrossSceneEffect.None, true))
		{
			Logger.Message("Create Match3 scene error." + levelName);
			GameObject.DestroyImmediate(newObject);
			return null;
		}
		scene.Show(1f);
		Sprite spr=null;
		// Rolls 0 to 100: a value above 50 picks Background1, anything else Background2. The roll
		// is kept in m3BackVar.
		m3BackVar = Tools.Randomize.Float(0f, 100f);
		if (m3BackVar > 50f){ spr = Sprite.Create(newObject, scene.mField.ElementsSet, "Background1");}
		else { spr = Sprite.Create(newObject, scene.mField.ElementsSet, "Background2"); }
		// Each DepthInc gives the next layer its own MaxDepth value, so the background, the down
		// panel and the up panel are stacked in creation order.
		scene.DepthInc();
		spr.Depth = scene.MaxDepth;
		spr.Position2D = new Vector3(1024 / 2, 768 / 2);
		spr.MainColor = new Color(0.75f, 0.75f, 0.75f, 1f);

		scene.DepthInc();
		scene.mDownPanel = DownPanelM3.Create(scene, DynamicScene.CrossSceneEffect.None);
		scene.mDownPanel.Depth = scene.MaxDepth;
		// The first artefact button only arms targeting through IsPressArt[0], and Update then
		// waits for a cell click. The other artefact buttons call the field directly.
		scene.mDownPanel.GetButton("Artefact1Button").OnPress += () => { scene.mField.Artefact1Destroy(); scene.mDownPanel.IsPressArt[0] = true; Match3Cell.art1Press = true; };
		scene.mDownPanel.GetButton("Artefact2Button").OnPress += scene.mField.Artefact2Destroy;
		scene.mDownPanel.GetButton("Artefact3Button").OnPress += scene.mField.Artefact3Destroy;
		scene.mDownPanel.GetButton("Artefact4Button").OnPress += scene.mField.Artefact4Destroy;
		scene.mDownPanel.GetButton("Artefact5Button").OnPress += scene.mField.Artefact5Destroy;
		scene.mDownPanel.GetButton("GlobalMapButton").OnPress += scene.mField.MapPress;
		scene.mDownPanel.GetButton("HintButton").OnPress += scene.mField.OnHintPress;
		scene.mDownPanel.GetButton("HintButton").Active = false;
        GameRoot.SetCursor("Cursor1", 1f);

		// The shop button is hidden behind a lock sprite when the object's name, read as an
		// integer, is below 4.
		if (Int32.Parse(newObject.name)<4)
		{
			scene.sprLocked = Sprite.Create(newObject, "Effects", "ShopLocked");
			scene.sprLocked.Position = new Vector3(848f,33f,0f);
			scene.sprLocked.Depth = -4f;
			scene.mDownPanel.GetButton("ShopButton").Visible = false;
		}

		// Created after parsing, so gameplay already holds the Gameplay attribute of the Field
		// node.
		scene.mUpPanel = UpPanel.Create(scene, scene.mField.ElementsSet, scene.gameplay, DynamicScene.CrossSceneEffect.None);
		// Disabling the scene also turns both panels off in the next Update, because their Enabled
		// state follows the scene's.
		scene.mUpPanel.OnStop += () => { scene.Enabled = false; };
		scene.mUpPanel.Depth = scene.MaxDepth;
		scene.mUpPanel.GetButton("MenuButton").OnPress += scene.mField.ExitInMenu;
		scene.mUpPanel.mEndTimePulse = 0f;
		scene.DepthInc();

		for (int i = 0; i < 5; i++)
		{
			scene.artefactBuy[i] = false;
		}

		if (scene.lvlEndWnd != null) { scene.lvlEndWnd = null; }

		// Statics survive between levels, so each counter is reset here. PuzzleCount starts at -1
		// rather than 0.
		ElementsCount = 0;
		ComboCount = 0;
		GoldCount = GameRoot.Profiles.Current.ResourcesCount;
		ArtefCount = 0;
		PuzzleCount = -1;
		AwardCount = 0;
		TotalCount = 0;
        scene.mStartResourceCount = GameRoot.Profiles.Current.ResourcesCount;
		GameRoot.SoundSystem.StopAllSound(0f);		
		GameRoot.SoundSystem.PlaySound("levelstart");
	    scene.mUpPanel.MakeTimeChecker();        
        scene.PlayInterNoise();
		GameRoot.SoundSystem.BackSoundEnabled = true;
		GameRoot.SoundSystem.PlayBackSound();
		GameRoot.Profiles.Save();
		scene.ActionProcessing(ActionString);
		return scene;
	}

	public override void ActionProcessing(string str)
	{
		base.ActionProcessing(str);
	}
	
	private void PlayInterNoise()
	{
		if (mField.ElementsSet == "Elements3"){ GameRoot.SoundSystem.PlayInterNoise("intershum_derevnya_djungly");}
		if (mField.ElementsSet == "Elements2"){GameRoot.SoundSystem.PlayInterNoise("intershum_derevnya_djungly");}
		if (mField.ElementsSet == "Elements1"){ GameRoot.SoundSystem.PlayInterNoise("intershum_more"); }
	}
	
	/// <summary>
	/// The order of steps matters. Panel states are settled before UpdateScene, and a false result
	/// ends the frame. Win detection runs before artefact input, so a frame that handles the finish
	/// returns before any click is processed.
	/// </summary>
	public void Update()
	{
		// Escape toggles the options window only while the scene and both panels are enabled and
		// neither the ship nor an end window is showing.
		if (Input.GetKeyUp(KeyCode.Escape) && Enabled && !ShipAvialable && lvlEndM3Wnd==null && lvlEndWnd==null && mDownPanel.Enabled && mUpPanel.Enabled) 
		{ 
			if (mDownPanel.optWnd == null) 
			{ 
				if (lvlEndWnd==null){mDownPanel.OptionButtonPress();}				
			} 
			else { mDownPanel.optWnd.Destroy(0.2f); }
		}

		if (lvlEndWnd != null || lvlEndM3Wnd!=null) { if (mDownPanel.optWnd != null) { mDownPanel.optWnd.DestroyImmediate(); } }
		// Later lines override earlier ones. A running dialog or a disabled scene turns the panels
		// off, then the ship and the end windows force them off regardless.
		if (mDownPanel != null) { mDownPanel.Enabled = !GameRoot.Dialogs.DialogRun && Enabled; }
		if (mUpPanel != null) { mUpPanel.Enabled = !GameRoot.Dialogs.DialogRun && Enabled; }
		if (ShipAvialable) { if (mUpPanel != null) { mUpPanel.Enabled = false; } if (mDownPanel != null) { mDownPanel.Enabled = false; } }
		if (lvlEndM3Wnd != null || lvlEndWnd != null) { if (mUpPanel != null) { mUpPanel.Enabled = false; } if (mDownPanel != null) { mDownPanel.Enabled = false; } }
		if (!UpdateScene()) { return; }

		if (!IsM3End)
		{
			mField.Update();
		}

		// With a path, the hint runs only once the route has ended and locked cells or stones
		// remain.
		if (Field.PathEnabled&&Field.EndOfTheRout)
		{
			if(Field.NumClosedCell>0 || Field.StoneCount>0)
			{
				timeJump += Time.deltaTime;
				if (timeJump >= 2f)
				{
					for (int x = 0; x < Field.FieldWidth; x++)
					{
						for (int y = 0; y < Field.FieldHeight; y++)
						{
							Match3Cell cell = Field.Cell(x, y);
							// A brick bounces when its cell is locked, or when it carries an
							// additional sprite and is not selected. Cells under the mouse are
							// left still.
							if (cell.IsLocked && !cell.MouseOver()) { JumpBrick(cell); }
							if (cell.AdditionalSprite != null && !cell.IsSelected && !cell.MouseOver()) { JumpBrick(cell); }
						}
					}
					timeJump = 0f;
				}
			}
		}

		// Without a path, the hint waits until locked cells and stones together number three or
		// fewer. For example, 2 locked plus 1 stone starts it, while 2 plus 2 does not.
		if (!Field.PathEnabled && Field.NumClosedCell+Field.StoneCount <= 3)
		{
			timeJump3 += Time.deltaTime;
			if (timeJump3 >= 2f)
			{
				for (int x = 0; x < Field.FieldWidth; x++)
				{
					for (int y = 0; y < Field.FieldHeight; y++)
					{
						Match3Cell cell = Field.Cell(x, y);
						if (cell.IsLocked && !cell.MouseOver()) { JumpBrick(cell); }
						if (cell.AdditionalSprite != null && !cell.IsSelected && !cell.MouseOver()) { JumpBrick(cell); }
					}
				}
				timeJump3 = 0f;
			}
		}
		
		// The win requires no closed cells and no stones. Without a path the end follows 0.5 s
		// plus 0.2 s later. With a path it waits for the route's end and the house_light sound.
		if (!IsLevelFinih && Field.NumClosedCell <= 0 && Field.StoneCount <= 0)
		{
			if (!Field.PathEnabled)
			{ 
				// IsShipEnabled and IsM3End are tested again when the timer fires, so an end that
				// has already started is not scheduled a second time.
				TimeBomb.Create(gameObject, .5f).OnTime += () =>{ if (IsShipEnabled && !IsM3End) { IsM3End = true; TimeBomb.Create(gameObject, 0.2f).OnTime += LevelComplete; } };
				IsLevelFinih = true;
				return;
			}

			if (Field.EndOfTheRout)
			{
				if (Match3Field.PathEndCell != null)
				{
					// A chest end plays its lock animation from the first frame to the last.
					// Crystal and Home ends spawn a particle, which is kept in EndFlash so
					// LevelComplete can remove it.
					if (Match3Field.PathEndName == "Sunduk")
					{
						Match3Field.PathEndCell.LockSprite.ChangeFrame(0, Match3Field.PathEndCell.LockSprite.FramesCount-1, 12f, ChangeType.StartToEnd);
					}

					if (Match3Field.PathEndName == "Crystal" || Match3Field.PathEndName == "Home")
					{
						EndFlash = ParticlesEmitter.Create(GameRoot.Instance.gameObject, "artefact1");
						EndFlash.Position = Match3Field.PathEndCell.LockSprite.Position;
					}

					if (Character != null) { Character.SetIdle(9); };
					// Completion is scheduled from the sound's OnTime callback.
					GameRoot.SoundSystem.PlaySound("house_light").OnTime = () => 
					{
						if (IsShipEnabled && !IsM3End)
						{
							IsM3End = true;
							TimeBomb.Create(gameObject, 0.2f).OnTime += LevelComplete;
						}
					};

					IsLevelFinih = true;
				}
				// Once the route has ended on a clear board, every frame returns here, even while
				// PathEndCell is null, so artefact input below is no longer handled.
				return;
			}
		}

		// With a profile named "cheater", Space ends the level at once through the same delayed
		// LevelComplete.
		if (Input.GetKeyDown(KeyCode.Space) && GameRoot.Profiles.Current.Name == "cheater" && !IsM3End) { IsM3End = true; TimeBomb.Create(gameObject, 0.2f).OnTime += LevelComplete; return; }
		
		// Targeting for the first artefact. A left click on a cell destroys a cross of five cells,
		// a click off the field cancels, and holding the right button cancels.
		if (mDownPanel.IsPressArt[0])
		{
			if (Input.GetMouseButtonDown(0) && mDownPanel.IsVisibleArtifact[0])
			{
				Match3Cell cell = mField.MouseOverCell(false);
				if (cell != null)
				{
					tornadoCells = new Match3Cell[5];
					tornadoCells[0] = mField.Cell(cell.FieldX,cell.FieldY);
					tornadoCells[1] = mField.Cell(cell.FieldX-1,cell.FieldY);
					tornadoCells[2] = mField.Cell(cell.FieldX+1,cell.FieldY);
					tornadoCells[3] = mField.Cell(cell.FieldX,cell.FieldY-1);
					tornadoCells[4] = mField.Cell(cell.FieldX,cell.FieldY+1);
                    GameRoot.SoundSystem.PlaySound("Tornado");

                    if (!IsM3End)
                    {
                    	for (int i = 0; i < 5; i++)
                    	{
                    		// Neighbours that Cell returns as null are skipped, so a click at the
                    		// edge affects fewer cells.
                    		if (tornadoCells[i] == null) { continue; }
                    		var particle = ParticlesEmitter.Create(gameObject, "destroy");
                    		if (particle != null) { particle.transform.position = mField.CellScreenCoord(tornadoCells[i].FieldX, tornadoCells[i].FieldY, GameRoot.ParticleLeyer); }
                    		if (!IsM3End) { tornadoCells[i].DestroyBrick(); }
                    	}

                        if (!IsM3End)
                        {
                        	// Each artefact use adds 0.4 to FieldWorkTime, or sets it to 0.4 when
                        	// it is negative. For example, -1 becomes 0.4 and 0.2 becomes 0.6.
                        	if (Field.FieldWorkTime >= 0f) { Field.FieldWorkTime += 0.4f; } else { Field.FieldWorkTime = 0.4f; }
                        }

                        ArtefCount++;
                    }
                    
					mDownPanel.IsEnabledArtefact[0] = false;
					mDownPanel.IsPressedArtefact[0] = true;
					mDownPanel.IsPressArt[0]=false;
                    GameRoot.SetCursor("Cursor1", 1f);
				}
				else{mDownPanel.IsPressArt[0] = false;GameRoot.SetCursor("Cursor1", 1f);}
			}
			if (Input.GetMouseButton(1)) { mDownPanel.IsPressArt[0] = false; GameRoot.SetCursor("Cursor1", 1f); }
		}
		
		if (mDownPanel.IsPressArt[1])
		{
			if (Input.GetMouseButtonDown(0) && mDownPanel.IsVisibleArtifact[1])
			{
				Match3Cell cell = mField.MouseOverCell(true);
				if (cell != null)
				{
					if (Input.GetMouseButtonDown(0))
					{
						Match3Cell beamCell;
						// The two loops cover the whole column. Only cells with BrickType above 0
						// get a beam, raised by one element height, and are destroyed.
						for (int y = cell.FieldY; y >= 0; y--)
						{
							beamCell = Field.Cell(cell.FieldX, y);
							if (beamCell != null && beamCell.BrickType>0) {up2Artefact.Add(beamCell);
                                Sprite beam = Sprite.Create(gameObject, Field.ElementsSet, "Beam");
                                Vector3 beamPosition = beamCell.Position;
                                beamPosition.y += Match3Field.ElementsHeight;
                                beam.Position = beamPosition;
                                beam.Depth = -5;
                                beam.Play(ChangeType.StartToEnd);
							} 
						}
						for (int y = cell.FieldY+1; y < Field.FieldHeight; y++)
						{
							beamCell = Field.Cell(cell.FieldX, y);
							if (beamCell != null && beamCell.BrickType > 0)
                            {
							    down2Artefact.Add(beamCell);
                                Sprite beam = Sprite.Create(gameObject, Field.ElementsSet, "Beam");
                                Vector3 beamPosition = beamCell.Position;
                                beamPosition.y += Match3Field.ElementsHeight;
                                beam.Position = beamPosition;
                                beam.Depth = -5;
                                beam.Play(ChangeType.StartToEnd);
                            } 
						}
                        GameRoot.SoundSystem.PlaySound("Molnia");
                        if (!IsM3End)
                        {
                            for (int i = 0; i < up2Artefact.Count; i++) { up2Artefact[i].DestroyBrick(); }
                            for (int i = 0; i < down2Artefact.Count; i++) { down2Artefact[i].DestroyBrick(); }
                        }
						// Cleared after every use so the next click starts with empty lists.
						up2Artefact.Clear();
						down2Artefact.Clear();
                        if (!IsM3End)
                        {
                            if (Field.FieldWorkTime >= 0f) { Field.FieldWorkTime += 0.4f; } else { Field.FieldWorkTime = 0.4f; }
                        }
						ArtefCount++;
						mDownPanel.IsEnabledArtefact[1] = false;
						mDownPanel.IsPressedArtefact[1] = true;
						mDownPanel.IsPressArt[1] = false;
                        GameRoot.SetCursor("Cursor1", 1f);
                    }
				}
				else{mDownPanel.IsPressArt[1] = false; GameRoot.SetCursor("Cursor1", 1f);}
			}
			if (Input.GetMouseButton(1)) { mDownPanel.IsPressArt[1] = false; GameRoot.SetCursor("Cursor1", 1f); }
		}

		mUpPanel.UpdateTimeChecker(Field);	

		// Offers at most one artefact dialog per scene. It picks the first index the player can
		// afford, that is not owned and that the stored dialog stage has not passed. For example,
		// with ArtefactDialogEnable at 2, index 2 is the first candidate, and the stage then
		// becomes 3.
		if (!mShowByDialog && Int32.Parse(gameObject.name)>=4)
		{
			for (int i = 0; i < 5; i++)
			{
				if (GameRoot.Profiles.Current.ResourcesCount >= Shop.mPrices[i] && GameRoot.Profiles.Current.ArtefactDialogEnable <= i &&
					!GameRoot.Profiles.Current.Artefacts[i])
				{
					GameRoot.Dialogs.Create(123, -1).Show(this);
					mShowByDialog = true;
					GameRoot.Profiles.Current.ArtefactDialogEnable = i + 1;
					break;
				}
			}
		}

		// In time mode, the scene named "1" shows its intro dialog once.
		if (GameRoot.Profiles.Current.IsTimeMode && this.name == "1" && !IsShowTimeWnd)
		{	
			Dialog d = GameRoot.Dialogs.Create(122, -1);
			if (d != null) { d.Show(this); }
			IsShowTimeWnd = true;
		}

	}
	
	/// <summary>
	/// Lifts the brick 15 units and ping-pongs it back over 0.15 s. A null cell or brick is
	/// ignored.
	/// </summary>
	private void JumpBrick(Match3Cell cell)
	{
		if (cell != null && cell.Brick != null)
		{
			cell.Brick.ChangePosition(new Vector3(cell.Brick.Position.x, cell.Brick.Position.y + 15, cell.Brick.Position.z), 0.15f, ChangeType.PingPong);
		}
	}

	/// <summary>
	/// Caps FieldWorkTime at 0.5, unselects every cell, and stores each artefact's fill in the
	/// profile before saving. The panels fade over 1 s, and after that delay Field.Surprise chooses
	/// the outcome.
	/// </summary>
	private void LevelComplete()
	{
		IsM3End = true;
        GameRoot.SetCursor("Cursor1", 1f);
        if (Field.FieldWorkTime > .5f){ Field.FieldWorkTime = .5f;}
		if (EndFlash != null) { EndFlash.DestroyImmediate(); }
		if (sprLocked != null) { sprLocked.DestroyImmediate();}

		if (GameRoot.Profiles.Current.IsTimeMode) { mUpPanel.IsTimeEnd = true; }
		for (int x = 0; x < Field.FieldWidth; x++)
		{
			for (int y = 0; y < Field.FieldHeight; y++)
			{
				Match3Cell cell = Field.Cell(x, y);
				if (cell != null)
				{ 
					cell.Unselect();
				}
			}
		}

		for (int i = 0; i < 5; i++)
		{						
			// The fill saved is the current y scale of the artefact's progress sprite.
			GameRoot.Profiles.Current.ArtefactFill[i] = DownPanelM3.ArtefactSprite[i].Scale.y;			
			mDownPanel.Animations.GetSprite("Progres" + (i + 1).ToString()).Visible = false;
		}

		GameRoot.Profiles.Save();
		GameRoot.SoundSystem.StopMusic(0f);
		GameRoot.SoundSystem.BackSoundEnabled = false;
		GameRoot.SoundSystem.PlaySound("levelend");
		Field.BuildRandomHideEffect();

		if (Field.Scene.Character!=null) { Field.Scene.Character.ChangeScale(new Vector3(0f, 0f, 0f), 0.5f, ChangeType.StartToEnd); }
		if (Match3Effects.HelperParticle != null) { Match3Effects.HelperParticle.DestroyImmediate(); }
		if (DownPanelM3.SkipParticle != null) { DownPanelM3.SkipParticle.DestroyImmediate(); }
        mUpPanel.Destroy(1f);
        mDownPanel.Destroy(1f);

        // A negative Surprise shows the end window, whose OK advances one level, or two for scene
        // "4" when Build exceeds Chapter. A Surprise of 1 advances two levels once ShipProgress
        // reaches Chapter*2+1. In chapter 2, for example, progress 4 gives one level and 5 gives
        // two. A Surprise of 0 skips the window and advances directly. Values above 1 create no
        // window here.
        TimeBomb.Create(gameObject, 1f).OnTime += () =>
        {
            if (Field.Surprise < 0)
            {
                lvlEndWnd = LevelEndWindow.Create(this, Field, DynamicScene.CrossSceneEffect.Dark);
                lvlEndWnd.Hide(0f);
                lvlEndWnd.Show(0.3f);
                if (name == "4" && GameRoot.Profiles.Current.Build > GameRoot.Profiles.Current.Chapter)
                {
                    lvlEndWnd.GetButton("OkButton").OnPress += () => { GameRoot.IncLevel(); GameRoot.IncLevel(); GameRoot.ScenarioProgress(); };
                }
                else
                {
                    lvlEndWnd.GetButton("OkButton").OnPress += () => { GameRoot.IncLevel(); GameRoot.ScenarioProgress(); };
                }
            }
            else if (Field.Surprise == 1)
            {
                lvlEndWnd = LevelEndWindow.Create(this, Field, DynamicScene.CrossSceneEffect.Dark);
                lvlEndWnd.Hide(0f);
                lvlEndWnd.Show(0.3f);
                if (GameRoot.Profiles.Current.ShipProgress < GameRoot.Profiles.Current.Chapter * 2 + 1)
                {
                    lvlEndWnd.GetButton("OkButton").OnPress += () => { GameRoot.IncLevel(); GameRoot.ScenarioProgress(); };
                }
                else
                {
                    lvlEndWnd.GetButton("OkButton").OnPress += () => { GameRoot.IncLevel(); GameRoot.IncLevel(); GameRoot.ScenarioProgress(); };
                }
            }
            else if (Field.Surprise == 0)
            {
                ShowTrophy();
                AwardCount = 0;
                GameRoot.IncLevel();
                GameRoot.ScenarioProgress();
            }
        };

        // When Surprise is not 0 the trophy check runs now. When it is 0, the check runs inside
        // the timer above.
        if (Field.Surprise != 0) {ShowTrophy();}

    }

	/// <summary>
	/// Grants at most one trophy per call, tried in order, and only after chapter 0 while
	/// TrophyRoom.TrophyAdd is below 1. AddTrophy is reached only when the earlier conditions hold,
	/// and a false result falls through to the next candidate.
	/// </summary>
	private void ShowTrophy()
	{
		if (GameRoot.Profiles.Current.Chapter > 0 && TrophyRoom.TrophyAdd<1)
		{
			if (GameRoot.Profiles.Current.ResourcesCount >= 500000 && TrophyRoom.AddTrophy(1)) { AwardCount++; return; }
			if (GameRoot.Profiles.Current.ResourcesCount >= 250000 && GameRoot.Profiles.Current.IsTimeMode && TrophyRoom.AddTrophy(2)) { AwardCount++; return; }
			if (Field.OnSceneCrashCount < 10 && gameplay == Gameplay.M3F_LOCKS && TrophyRoom.AddTrophy(9)) { AwardCount++; return; }
			if (Field.OnSceneCrashCount < 10 && gameplay == 2 && TrophyRoom.AddTrophy(10)) { AwardCount++; return; }
			if (!Field.HintUsage && Field.PathEnabled && GameRoot.Profiles.Current.Level>3 && TrophyRoom.AddTrophy(11)) { AwardCount++; return; }
		}
	}

	private bool Match3ObjectsParse(XmlNode node, GameObject parent, ref GameObject newObject)
	{
		// Sets an en-US culture so numbers in level attributes parse with dot decimals.
		Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
		if (node.Name=="Field")
		{
			// Field nodes pick the field class: Match3Threes for M3F_LOCKS, Match3Collapse for any
			// other gameplay. Other nodes return true and create nothing.
			gameplay = Tools.GetAttributeInt(node, "Gameplay");
			if (gameplay == Gameplay.M3F_LOCKS)
			{
				mField = new Match3Threes(this);
			}
			else
			{
				mField = new Match3Collapse(this);
			}

			if (mField == null)
			{
				return false;
			}

			mField.Parse(node);
			mField.BuildRandomShowEffect();
		}

		return true;
	}
}
