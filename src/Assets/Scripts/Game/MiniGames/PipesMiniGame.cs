/*
 * Rotating-pipe minigame. Create builds a grid of pipe pieces from integers read out of the XML
 * Line and Path nodes, scrambles their rotations and shows the scene. The grid is read row-major
 * at ten cells per row, with 8 or 7 rows depending on the scene name. Each nonzero cell becomes a
 * MinigameObject whose starting angle is stored as its solved TrueAngles. Update rotates the
 * clicked piece and keeps the solved angle of symmetric types 1 and 2 in step with equivalent
 * orientations. Once every angle matches, Update locks all pieces and starts the water, and the
 * registered win rule PipesWin2Rules then opens the level-end flow through showWinWnd.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PipesMiniGame : MinigameAbstract
{
	/// <summary>
	/// Flat cell list that PipesParseObjects appends to in node order; GetElementData reads it as x
	/// + y*10.
	/// </summary>
	private	 List<int> mElementsArray =new List<int>();
	private	 List<int> mPathArray =new List<int>();
	/// <summary>
	/// Holds the first and second pictures of each built pipe in build order, so index 1 is the
	/// second pipe's picture.
	/// </summary>
	private  List<Sprite> mObjects = new List<Sprite>();
	/// <summary>
	/// Set once the solved state has been handled, so the lock-and-water block in Update runs a
	/// single time.
	/// </summary>
	private	 bool IsBuildAllPipes;
	/// <summary>
	/// Set by the rotation's OnFinish; Update then clears mSelected, which re-enables clicking.
	/// </summary>
	private  bool DoCheck; 
	private	 MinigameObject mSelected;
	private	 List<Sprite> mObjectsAdd = new List<Sprite>();
	Sprite water;

	public PipesMiniGame()
	{
	}

	public static PipesMiniGame Create(GameObject parent, string sceneName, string ActionString, CrossSceneEffect effect)
	{
		GameObject newObject = new GameObject();
		
		PipesMiniGame script = newObject.AddComponent<PipesMiniGame>();
		
		// Initialize routes XML nodes through PipesParseObjects, so the grid data is collected
		// before BuildMinigameElements runs below.
		if(!script.Initialize(null, script.PipesParseObjects, sceneName, effect))
		{
			Logger.Message("Error create Pipes minigame.");
			UnityEngine.Object.DestroyImmediate(newObject);
			return null;
		}
		script.WinRules += script.PipesWin2Rules;
		script.OnSkip   += script.PipesSkip;

		script.mRotateSpeed = 0.1f;
		script.mRotateValue = -90;
		
		script.BuildMinigameElements();
		
		// Pieces of type above 3 get a random angle from this table, redrawn until it differs from
		// the solved angle, so none starts solved. Other types are turned 90 degrees from their
		// current angle.
		float[] randomDirection = new float[4] {0f,90f,180f,270};

		foreach(var elem in script.mElements.Values)
		{
			int direction = Tools.Randomize.Int(0, 3);

			if(elem.mType > 3)
			{
				while(randomDirection[direction] == elem.TrueAngles.z)
				{
					direction = Tools.Randomize.Int(0, 3);
				}
				elem.Angles = new Vector3(0f,0f,randomDirection[direction]);
			}
			else
				elem.Angles = new Vector3(0f,0f,elem.Angles.z+90f);
		}

		script.name = sceneName;
		script.MakeHelp(37);
		script.ActionProcessing(string.Empty);
		
		script.Show(0.3f);
		return script;
	}

	private bool PipesParseObjects(System.Xml.XmlNode node, GameObject parent, ref GameObject newObject)
	{


		if(node.Name == "Line")
		{			
				mElementsArray.AddRange(Tools.GetAttributeIntArray(node, "Data"));
		}

		if(node.Name == "Path")
		{			
			mElementsArray.AddRange(Tools.GetAttributeIntArray(node, "Data"));
		}
		return true;
	}

	int GetElementData(int x, int y)
	{
		// Fixed width of 10: cell (3,2) reads index 23. The list must hold at least rows*10 values
		// or the indexer throws.
		return mElementsArray[x + y * 10];
	}

	void BuildMinigameElements()
	{

		// The first row starts at x 220; each cell advances 64 units, and later rows restart at x
		// 244 and move down 64.
		float positionX = 220f;
		float positionY = 0f;

		int rows = 0;

		// These two scene names use 8 rows starting at y 684; every other scene uses 7 rows
		// starting at y 620.
		if(this.name == "River Puzzle2" || this.name == "River Puzzle3")
		{
		positionY = 684f;
		rows = 8;
		}
		else
		{
		positionY = 620f;
		rows = 7;
		}



		int index = 0;
		
		for(int y = 0; y < rows; y++)
		{

			for(int x = 0; x < 10; x++)
			{
				int t = GetElementData(x,y);
				// A zero cell makes no piece, but positionX still advances so the grid spacing is
				// kept.
				if ( t > 0 )
				{
					MinigameObject pipe = MinigameObject.Create(gameObject);
					pipe.Type = t;
					// Types 1 and 2 use one sprite pair, type 3 and above the other.
					if(t < 3)
					{
						pipe.Picture = Sprite.Create(pipe.gameObject,gameObject.name, "Truba1");
						pipe.SecondPicture = Sprite.Create(pipe.gameObject,gameObject.name, "Truba1a");
					}
					else
					{
						pipe.Picture = Sprite.Create(pipe.gameObject,gameObject.name, "Truba2");
						pipe.SecondPicture = Sprite.Create(pipe.gameObject,gameObject.name, "Truba2a");
					}

					if(this.name == "River Puzzle2" && mObjects.Count == 0)
					pipe.Position = new Vector3(692f,pipe.Position.y,1f);
					if(this.name == "River Puzzle3" && mObjects.Count == 0)
				    {
					pipe.Position = new Vector3(308f,pipe.Position.y,1f);
					Debug.Log(pipe.Position.x);
					}


					
					mObjects.Add(pipe.Picture);
				    mObjectsAdd.Add(pipe.SecondPicture);
					// Starting angle by type; types 1 and 3 keep their initial angle. Whatever
					// angle results is copied into TrueAngles as the solved orientation.
					if (t == 2) 
					{
						pipe.Angles = new Vector3(0f,0f,90f);
					}
					if (t == 4) 
					{
						pipe.Angles = new Vector3(0f,0f,270f);
					}
					if (t == 5) 
					{
						pipe.Angles = new Vector3(0f,0f,180f);
					}
					if (t == 6) 
					{
						pipe.Angles = new Vector3(0f,0f,90f);
					}
					pipe.TrueAngles = pipe.Angles;
					pipe.Position = new Vector3(positionX,positionY,0f);
					pipe.Depth = -1;
					// A 64-unit square centred on the cell, built directly in scene coordinates
					// from a 32-unit half size.
					pipe.Region = new Region();
					pipe.Region.Ciled = true;
					pipe.Region.Add(new Vector2(-32+positionX, -32+positionY));
					pipe.Region.Add(new Vector2(32+positionX, -32+positionY));
					pipe.Region.Add(new Vector2(32+positionX, 32+positionY));
					pipe.Region.Add(new Vector2(-32+positionX, 32+positionY));
					
					// The index counts only nonzero cells, so keys are Tile0, Tile1 and so on
					// without gaps.
					pipe.gameObject.name = "Tile"+index.ToString();
					mElements.Add("Tile" + index.ToString(), pipe);

					index++;
				}
				positionX += 64;
			}
			positionX = 244f;
			positionY -= 64;
		}
	}
	private void Update()
	{
		if (!UpdateAbstractMinigame()) 
			return;
		
		MinigameObject item = GetOnMouseElement();
		
		// A click is taken only while mSelected is null, so a new rotation cannot start until
		// DoCheck has cleared the previous one.
		if (Input.GetMouseButtonDown(0) && mSelected == null)
		{
			item = GetOnMouseElement();
			if (item != null)
			{
				if(!item.IsLocked)
				{
					GameRoot.SoundSystem.PlaySound("pipes_rotate");
					mSelected = item;
					var act = Rotate(item);
					
					act.OnFinish = () => 
					{ 
						DoCheck = true;
					};
				}
			}
		}
		if (mSelected != null)
		{
			// While a type 2 piece is selected, an angle of 90 becomes 270 and an angle of 270
			// becomes 90. TrueAngles is set to the result, so either orientation counts as solved.
			if(mSelected.mType == 2)
			{
				if(Mathf.Abs(mSelected.Angles.z - 90f)<= 0.01f)
				{
					Vector3 angles = mSelected.Angles;

					angles.z += 180f;
					mSelected.Angles = angles;
					mSelected.TrueAngles = mSelected.Angles;
				}
				else if (Mathf.Abs(mSelected.Angles.z - 270f)<= 0.01f)
				{
					Vector3 angles = mSelected.Angles;
					
					angles.z -= 180f;
					mSelected.Angles = angles;
					mSelected.TrueAngles = mSelected.Angles;
				}
			}
			else if(mSelected.mType == 1)
			{
				// For type 1, 180 is turned to 360 and TrueAngles follows, and at 0 TrueAngles is
				// set to 0. BuildCorrectly compares raw values, so 0 and 360 would otherwise
				// differ.
				if(Mathf.Abs(mSelected.Angles.z - 180f)<= 0.01f)
				{
					Vector3 angles = mSelected.Angles;
					
					angles.z += 180f;
					mSelected.Angles = angles;
					mSelected.TrueAngles = mSelected.Angles;
				}
				else if (Mathf.Abs(mSelected.Angles.z)<= 0.01f)
				{
					mSelected.TrueAngles = mSelected.Angles;
				}
			}
		}
		if (mSelected != null && DoCheck)
		{
			DoCheck = false;
			mSelected=null;
		}
		
		// Runs once: after this block IsBuildAllPipes stays true.
		if (BuildCorrectly() && IsBuildAllPipes == false)
		{
			int i = 0;
			foreach (var elem in mElements.Values)
			{
				if(elem.Picture != null)
				{
					elem.Picture.Visible = true;
					elem.Picture.Enabled = true;
					elem.Picture.Position = elem.Position;
					elem.Picture.Angles = elem.Angles;
					elem.SecondPicture.Depth = -2;
					elem.SecondPicture.Play(ChangeType.StartToEnd);
					
				}
				elem.IsLocked = true;
				// Only the first element in enumeration order calls WaterFill, so one water sprite
				// is created.
				if(i==0)
					WaterFill();
				i++;
			}
			
			if(!this.skipped)
			{
				switch(this.name)
				{
				case "River Puzzle":
					// In this scene the second built picture is moved 10 units left.
					mObjects[1].Position = new Vector3(mObjects[1].Position.x-10,mObjects[1].Position.y,1);
					break;
				}
			}
			else
			{
				switch(this.name)
				{
				case "River Puzzle":
					mObjects[1].Position = new Vector3(mObjects[1].Position.x-10,mObjects[1].Position.y,1);
					break;
				}
			}
			IsBuildAllPipes = true;
		}
	}

	void WaterFill()
	{
		water = Sprite.Create(gameObject,gameObject.name, "water");
		if(water != null)
		{
			water.Position = new Vector3(881f,641f,0f);
			water.Depth = -1.01f;
			// The water starts fully transparent and fades to opaque over one second.
			water.MainColor = new Color(1,1,1,0);
			water.ChangeColor(new Color(1,1,1,1),1f,ChangeType.StartToEnd);
		}
	}

	/// <summary>
	/// Turns every piece to its solved angle and locks it, then sets PuzzleCount to 0 rather than
	/// the 5000 of a normal win. The skipped flag makes repeat calls do nothing.
	/// </summary>
	void PipesSkip()
	{
		if(!this.skipped)
		{
			foreach (var elem in mElements.Values)
			{
				elem.ChangeAngles(elem.TrueAngles, 0.5f, ChangeType.StartToEnd);
				elem.IsLocked = true;
			}
			WaterFill();
			if (DownPanelPuzzle.SkipParticle != null)
			{
				DownPanelPuzzle.SkipParticle.DestroyImmediate();
			}
			Match3Scene.PuzzleCount = 0;
			GameRoot.SoundSystem.PlaySound("levelend");
			showWinWnd(1f);
			IsWin = true;
			skipped = true;
		}
	}

	/// <summary>
	/// True when every z angle is within 0.01 of its solved angle; an empty board counts as built.
	/// </summary>
	bool BuildCorrectly()
	{
		foreach (var elem in mElements.Values)
		{
			if (Mathf.Abs(elem.Angles.z - elem.TrueAngles.z)>0.01f)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Returns early while any piece is unlocked. Update locks all pieces together once
	/// BuildCorrectly succeeds.
	/// </summary>
	public void PipesWin2Rules()
	{
		foreach (var elem in mElements.Values)
		{
			if (!elem.IsLocked)
			{
				return;
			}
		}
		
		if (DownPanelPuzzle.SkipParticle != null)
		{
			DownPanelPuzzle.SkipParticle.Destroy(0.2f);
		}
		
		mDownPanel.GetButton("SkipButton").Active = false;
		mDownPanel.GetButton("SkipButton").Enabled = false;
		
		NoHintUsageScenes++;
		GameRoot.SoundSystem.PlaySound("pipes_water_flow");
		
		Match3Scene.PuzzleCount = 5000;
		GameRoot.SoundSystem.PlaySound("levelend");
		
		// The dialog appears when MiniGameHelpMode is 0 or 2. The increment makes it 1 or 3, so
		// later wins skip it. With the dialog, the win window opens 0.5 seconds after the dialog
		// hides.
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
				showWinWnd(1f);
		}
		else
		{
			showWinWnd(1f);
		}
		
		IsWin = true;
	}

	/// <summary>
	/// Disables the scene for 0.5 seconds, re-enables it, then after time seconds opens the
	/// level-end window. AwardCount rises only when the chapter is above 0, NoHintUsageScenes is at
	/// least 3 and AddTrophy returns true, and the counter is then reset.
	/// </summary>
	void showWinWnd(float time)
	{
		Enabled = false;
		TimeBomb.Create(GameRoot.Instance.gameObject, 0.5f).OnTime = () =>
		{
			Enabled = true;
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
						Enabled = false;
					};
				};
			};
		};
	}
}
