/*
 * Runs a sliding-tile puzzle on a 4 by 4 grid of cells 0 to 15, where row is index / 4 and column
 * is index % 4. Each piece's mType holds its current cell and TrueTypes its solved cell;
 * GamesObject maps cells back to pieces, and EmptyCell is the gap, starting at 15. Create records
 * the solved layout and scrambles it with FiftGameShufle, Update slides pieces on click through
 * MovePiece, and FiftGameWinRules ends the game once every piece is home.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class FifteenGame : MinigameAbstract
{
	MinigameObject mSelected = null;
	/// <summary>
	/// Cell of the gap; its slot in GamesObject holds null.
	/// </summary>
	int EmptyCell = 15;
	MinigameObject[]GamesObject = new MinigameObject[16];
	
	public FifteenGame()
	{
		
	}
	#region NewMethods
	public static FifteenGame Create( GameObject parent, string sceneName,string ActionString, DynamicScene.CrossSceneEffect effect)
	{	
		GameObject newObject = new GameObject(sceneName);
		newObject.transform.parent = parent.transform;
		
		FifteenGame game = newObject.AddComponent<FifteenGame>();
		if (!game.Initialize(null, null, sceneName, effect))
		{
			Logger.Message("Error create fiftgame uzorgame.");
			DestroyImmediate(newObject);
			return null;
		}
		//Hide Image.
		Sprite sprite = game.GetSprite("1");
		if (sprite != null)
		{
			sprite.Depth=-4;
			sprite.Hide( 0f );
			sprite.Visible = false;
		}
		//Register game element.
		int cell=15;
		foreach(MinigameObject gameElement in game.mElements.Values)
		{
			// Counting down from 15 gives the first enumerated element cell 14, the next 13 and so
			// on, so 15 elements fill cells 14 to 0 and leave 15 as the gap.
			cell--;
			gameElement.mType=cell;
			// TrueTypes and TruePositions keep the solved state for the win rule and for skip.
			gameElement.TrueTypes=cell;//saves the true start cell number
			gameElement.TruePositions=gameElement.Position;
			gameElement.Picture.MainColor = new Color(0.8f,0.8f,0.8f,1f);
		}
		int slot=14;
		// Fills slots 14 downward in the same enumeration order as the loop above, so each slot
		// holds the element whose mType matches it; this relies on both passes seeing the values
		// in the same order.
		foreach(MinigameObject gameElement in game.mElements.Values)
		{
			game.GamesObject[slot]=gameElement;
			slot--;
		}
		
		game.WinRules 	+= game.FiftGameWinRules;   //AddWinRules
		game.OnSkip     += game.FiftGameSkip;       //AddSkip
		
		// Scrambling only with legal slides keeps the puzzle solvable.
		game.FiftGameShufle(70);
		game.MakeHelp(39);
		// Show.
		game.ActionProcessing(ActionString);
		game.Show(0.3f);
		return game;
	}
	#endregion
	
	void Update()
	{
		if (!UpdateAbstractMinigame()) return;
		
		if (Input.GetMouseButtonDown(0) && mSelected == null)
		{
			// mSelected stays null, so each press on a piece tries one move.
			MinigameObject mouseOnObject = GetOnMouseElement();
			if (mouseOnObject != null)
			{
				MovePiece(mouseOnObject);
				mSelected = null;
				GameRoot.SoundSystem.PlaySound("showwindow");
			}
		}
	}
	

	/// <summary>
	/// Slides the piece and every piece between it and the gap one cell toward the gap, animating
	/// each over 0.1 seconds; a piece in neither the gap's row nor its column does not move.
	/// </summary>
	private void MovePiece(MinigameObject piece)
	{
        // Same column: steps is the row distance. With EmptyCell 3 and a piece at 11, steps is 2:
        // the piece at 7 moves to cell 3 with y + 115, then the piece at 11 moves to 7, and the
        // gap ends at 11.
        if(piece.mType%4==EmptyCell%4)
        {
			int steps=(piece.mType-EmptyCell)/4;
			if(steps>0)
			for(int i=1;i<=steps;i++)
			{
				EmptyCell=EmptyCell+4;
				
				GamesObject[EmptyCell].mType=GamesObject[EmptyCell].mType-4;
				Vector3 move=GamesObject[EmptyCell].Position;
				move.y=move.y+115;
				GamesObject[EmptyCell].ChangePosition(move,0.1f,ChangeType.StartToEnd);
				GamesObject[EmptyCell-4]=GamesObject[EmptyCell];
				
				GamesObject[EmptyCell]=null;
			}
			else
			for(int i=1;i<=-steps;i++)
			{
				EmptyCell=EmptyCell-4;
				
				GamesObject[EmptyCell].mType=GamesObject[EmptyCell].mType+4;
				Vector3 move=GamesObject[EmptyCell].Position;
				move.y=move.y-115;
				GamesObject[EmptyCell].ChangePosition(move,0.1f,ChangeType.StartToEnd);
				GamesObject[EmptyCell+4]=GamesObject[EmptyCell];
				
				GamesObject[EmptyCell]=null;
			}
        }
        // Same row: steps is the column distance and each shifted piece moves 115 along x. After a
        // column slide the clicked piece sits a row away from the gap, so this test then fails.
        if(piece.mType/4==EmptyCell/4)
        {
			int steps=piece.mType-EmptyCell;	
			if(steps>0)
			for(int i=1;i<=steps;i++)
			{
				EmptyCell=EmptyCell+1;	
				
				GamesObject[EmptyCell].mType=GamesObject[EmptyCell].mType-1;
				Vector3 move=GamesObject[EmptyCell].Position;
				move.x=move.x-115;
				GamesObject[EmptyCell].ChangePosition(move,0.1f,ChangeType.StartToEnd);
				GamesObject[EmptyCell-1]=GamesObject[EmptyCell];
				GamesObject[EmptyCell]=null;
			}
			else
			for(int i=1;i<=-steps;i++)
			{
				EmptyCell=EmptyCell-1;	
				GamesObject[EmptyCell].mType=GamesObject[EmptyCell].mType+1;
				Vector3 move=GamesObject[EmptyCell].Position;
				move.x=move.x+115;
				GamesObject[EmptyCell].ChangePosition(move,0.1f,ChangeType.StartToEnd);
				GamesObject[EmptyCell+1]=GamesObject[EmptyCell];
				GamesObject[EmptyCell]=null;
			}
        }
    }
	/// <summary>
	/// Same slides as MovePiece, but Position is set at once without animation, for scrambling
	/// before Show.
	/// </summary>
	private void MovePieceShuffle(MinigameObject piece)
	{
        if(piece.mType%4==EmptyCell%4)
        {
			int steps=(piece.mType-EmptyCell)/4;
			if(steps>0)
			for(int i=1;i<=steps;i++)
			{
				EmptyCell=EmptyCell+4;
				
				GamesObject[EmptyCell].mType=GamesObject[EmptyCell].mType-4;
				Vector3 move=GamesObject[EmptyCell].Position;
				move.y=move.y+115;
				GamesObject[EmptyCell].Position=move;
				GamesObject[EmptyCell-4]=GamesObject[EmptyCell];
				
				GamesObject[EmptyCell]=null;
			}
			else
			for(int i=1;i<=-steps;i++)
			{
				EmptyCell=EmptyCell-4;
				
				GamesObject[EmptyCell].mType=GamesObject[EmptyCell].mType+4;
				Vector3 move=GamesObject[EmptyCell].Position;
				move.y=move.y-115;
				GamesObject[EmptyCell].Position=move;
				GamesObject[EmptyCell+4]=GamesObject[EmptyCell];
				
				GamesObject[EmptyCell]=null;
			}
        }
        else
        if(piece.mType/4==EmptyCell/4)
        {
			int steps=piece.mType-EmptyCell;	
			if(steps>0)
			for(int i=1;i<=steps;i++)
			{
				EmptyCell=EmptyCell+1;	
				
				GamesObject[EmptyCell].mType=GamesObject[EmptyCell].mType-1;
				Vector3 move=GamesObject[EmptyCell].Position;
				move.x=move.x-115;
				GamesObject[EmptyCell].Position=move;
				GamesObject[EmptyCell-1]=GamesObject[EmptyCell];
				GamesObject[EmptyCell]=null;
			}
			else
			for(int i=1;i<=-steps;i++)
			{
				EmptyCell=EmptyCell-1;	
				GamesObject[EmptyCell].mType=GamesObject[EmptyCell].mType+1;
				Vector3 move=GamesObject[EmptyCell].Position;
				move.x=move.x+115;
				GamesObject[EmptyCell].Position=move;
				GamesObject[EmptyCell+1]=GamesObject[EmptyCell];
				GamesObject[EmptyCell]=null;
			}
        }
    }
    /// <summary>
    /// Makes number random slides: even rounds pick a cell in the gap's column and odd rounds a
    /// cell in its row, so each draw has three candidates and the axis alternates.
    /// </summary>
    private void FiftGameShufle(int number)
    {
		for(int i=0;i<number;i++)
		{
			List<int> candidates=new List<int>();
			for(int j=0;j<16;j++)
			{
			
				if(i%2==0&&EmptyCell%4==j%4&&EmptyCell!=j)
				{
					candidates.Add(j);
				}
				else
				if(i%2==1&&EmptyCell/4==j/4&&EmptyCell!=j)
				{
					candidates.Add(j);
				}
			}
			// Sliding the drawn cell's piece moves the gap onto that cell.
			int index=Tools.Randomize.Int(0,candidates.Count-1);
			MovePieceShuffle(GamesObject[candidates[index]]);
		}
	}
 
    /// <summary>
    /// Win rule: returns early unless every piece's mType equals its TrueTypes, then brightens the
    /// pieces, disables skip, counts the scene and sets PuzzleCount to 5000.
    /// </summary>
    private void FiftGameWinRules()
    {
		foreach(MinigameObject piece in mElements.Values)
		{
			
				if(piece.TrueTypes!=piece.mType)
				{
					return;
				}
		}
        foreach(MinigameObject gameElement in mElements.Values)
        {
			gameElement.Picture.ChangeColor(new Color32(255,255,255,255),0.2f,ChangeType.StartToEnd);
        }
		if (DownPanelPuzzle.SkipParticle != null) DownPanelPuzzle.SkipParticle.Destroy (0.2f);
        mDownPanel.GetButton("SkipButton").Active = false;
        mDownPanel.GetButton("SkipButton").Enabled = false;
		MinigameAbstract.NoHintUsageScenes++;
        Match3Scene.PuzzleCount = 5000;
        GameRoot.SoundSystem.PlaySound("levelend");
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
	/// After time seconds, adds trophy 6 when the chapter is above 0 and NoHintUsageScenes is at
	/// least 3, then opens the level-end window with no effect; OK advances level and scenario one
	/// second later and disables this game.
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

        lvlEndWnd =  LevelEndWindow.Create (this, null, DynamicScene.CrossSceneEffect.None);       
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
	/// <summary>
	/// Animates every piece to TruePositions over a second and brightens and locks it; mType and
	/// GamesObject keep the scrambled layout. The skipped flag blocks repeats.
	/// </summary>
	private void FiftGameSkip()
    {
      if (!skipped){
        foreach (MinigameObject gameElement in mElements.Values){
          gameElement.ChangePosition(gameElement.TruePositions,1f,ChangeType.StartToEnd);
          gameElement.Picture.MainColor =new Color32(255,255,255,255);
          gameElement.IsLocked = true;
		  gameElement.Depth=-1;
        }
        if (DownPanelPuzzle.SkipParticle != null) DownPanelPuzzle.SkipParticle.DestroyImmediate ();

        Match3Scene.PuzzleCount = 0;

        GameRoot.SoundSystem.PlaySound("levelend");

        showWinWnd (2);
        IsWin = true;
        skipped = true;
      }
    }
}
