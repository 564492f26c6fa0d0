/*
 * Runs a ring-alignment minigame around the point (580,405). Create turns every element but the
 * first to a random angle. Update lights the ring band under the cursor and turns a held ring by
 * the angle the cursor sweeps around that point. WinCircleRules ends the game once all angles are
 * near zero. Create registers WinCircleRules and Skip with the base class; both snap the rings to
 * a full turn and call showWinWnd, and IsEnd, set on a win, stops input handling in Update.
 */
using UnityEngine;
using System.IO;

public class CircleGame : MinigameAbstract
{
	/// <summary>
	/// Seconds the button has been held on a ring; it is never reset, so only the first drag waits
	/// for the 0.01 threshold.
	/// </summary>
	float startTime=0;
	MinigameObject mSelected;
	/// <summary>
	/// Filled in mElements enumeration order by Create; Update addresses elements 1 to 4 by their
	/// distance bands.
	/// </summary>
	MinigameObject[] objs = new MinigameObject[5];

	bool  IsPress=false;
	Vector3 startMouse = Vector3.zero;
	Vector3 endMouse = Vector3.zero;
	Vector3 deltaPos = Vector3.zero;
	/// <summary>
	/// Set again on mouse release so each drag takes a fresh first sample instead of measuring from
	/// where the last drag ended.
	/// </summary>
	bool IsStart=true;
	public CircleGame()
	{

	}
	#region NewMethods
	
	public static CircleGame Create(GameObject parent, string sceneName, string ActionString, DynamicScene.CrossSceneEffect effect)
	{	
		GameObject newObject = new GameObject(sceneName);
		newObject.transform.parent = parent.transform;
		
		CircleGame game = newObject.AddComponent<CircleGame>();
		if (!game.Initialize(null, null, sceneName, effect))
		{
			Logger.Message("Error create Circle minigame.");
			DestroyImmediate(newObject);
			return null;
		}
		
		game.WinRules += game.WinCircleRules;   //AddWinRules
		game.OnSkip     += game.Skip;       //AddSkip
		
		int index = 0;
		foreach (MinigameObject gameElement in game.mElements.Values)
		{
			game.objs[index]=gameElement;
			gameElement.Picture.MainColor = new Color(0.9f,0.9f,0.9f,1f);
			
			float angle=Tools.Randomize.Int(0,359);
			// Element 0 keeps its angle and is disabled below; Update also refuses to turn it.
			if(index!=0)
			{
				gameElement.transform.Rotate(new Vector3(0,0,angle));
			}
			index++;
		}
		game.objs[0].Enabled=false;
		
		game.MakeHelp(41);
		// Show.
		game.ActionProcessing(ActionString);
		game.Show(0.3f);
		
		return game;
	}
	#endregion

	void    	Update()
	{
		if (!UpdateAbstractMinigame()) return;
		float radius=0;
		// Cursor distance from (580,405): a cursor at (680,405) gives 100, which lies inside 81 to
		// 130, so objs[1] lights.
		float dist=Mathf.Sqrt((GameRoot.MousePosition.x-580)*(GameRoot.MousePosition.x-580)
            +(GameRoot.MousePosition.y-405)*(GameRoot.MousePosition.y-405));
		if(!IsEnd&&!IsPress){
			if(dist>81&&dist<=130){
				objs[1].Picture.MainColor = new Color32(255,255,255,255);
			}
			else{
				objs[1].Picture.MainColor = new Color(0.9f,0.9f,0.9f,1f);
			}
			if(dist>131&&dist<=175){
				objs[2].Picture.MainColor = new Color32(255,255,255,255);
			}
			else{
				objs[2].Picture.MainColor = new Color(0.9f,0.9f,0.9f,1f);
			}
			if(dist>176&&dist<=213){
				objs[3].Picture.MainColor = new Color32(255,255,255,255);
			}
			else{
				objs[3].Picture.MainColor = new Color(0.9f,0.9f,0.9f,1f);
			}
			if(dist>214&&dist<=244){
				objs[4].Picture.MainColor = new Color32(255,255,255,255);
			}
			else{
				objs[4].Picture.MainColor = new Color(0.9f,0.9f,0.9f,1f);
			}
		}
		if(!IsEnd){
			if(Input.GetMouseButton(0))
			{
				// Picked once per press and kept until release, so the drag keeps turning the same
				// ring even if the cursor leaves its band.
				if(mSelected== null)
				mSelected=GetOnMouseElement();
				radius= Mathf.Sqrt((GameRoot.MousePosition.x-580)*(GameRoot.MousePosition.x-580)+(GameRoot.MousePosition.y-405)*(GameRoot.MousePosition.y-405));
				if(mSelected!=null&&radius>81)
				{
					mSelected.Picture.MainColor = new Color32(255,255,255,255);
					IsPress=true;
					startTime+=Time.deltaTime;
					if(startTime>=0.01f)
					{
						if(IsStart==true)
						{
							startMouse=GameRoot.MousePosition;
							IsStart=false;	
						}
						endMouse=GameRoot.MousePosition;
						Vector3 mouseDelta=startMouse-endMouse;
						if(mSelected!= objs[0]&&mouseDelta.magnitude>1)
						{
							// Both samples become unit directions from (580,405); Vector3.Angle
							// between them is unsigned, so the cursor's quadrant and the direction
							// of mouseDelta decide whether it is added or subtracted.
							startMouse=(startMouse-new Vector3(580,405,0)).normalized;
							endMouse=(endMouse-new Vector3(580,405,0)).normalized;
							if(GameRoot.MousePosition.x>=580&&GameRoot.MousePosition.y>=405)
							{
								// In this quadrant a move toward larger y or smaller x adds: going
								// from (680,405) to (680,415) adds about 5.7 degrees.
								if(mouseDelta.y<0||mouseDelta.x>0)
								{
									mSelected.Angles=new Vector3(0,0,mSelected.Angles.z+Vector3.Angle(startMouse,endMouse));
								}
								else
								{
									mSelected.Angles=new Vector3(0,0,mSelected.Angles.z-Vector3.Angle(startMouse,endMouse));
								}
							}
							else if(GameRoot.MousePosition.x>=580&&GameRoot.MousePosition.y<405)
							{
								if(mouseDelta.y<0||mouseDelta.x<0)
								{	
									mSelected.Angles=new Vector3(0,0,mSelected.Angles.z+Vector3.Angle(startMouse,endMouse));
								}
								else
								{
									mSelected.Angles=new Vector3(0,0,mSelected.Angles.z-Vector3.Angle(startMouse,endMouse));
								}
							}
							else if(GameRoot.MousePosition.x<580&&GameRoot.MousePosition.y>=405)
							{
								if(mouseDelta.y>0||mouseDelta.x>0)
								{
									mSelected.Angles=new Vector3(0,0,mSelected.Angles.z+Vector3.Angle(startMouse,endMouse));
								}
								else
								{
									mSelected.Angles=new Vector3(0,0,mSelected.Angles.z-Vector3.Angle(startMouse,endMouse));
								}
							}
							else if(GameRoot.MousePosition.x<580&&GameRoot.MousePosition.y<405)
							{
								if(mouseDelta.y>0||mouseDelta.x<0)
								{
									mSelected.Angles=new Vector3(0,0,mSelected.Angles.z+Vector3.Angle(startMouse,endMouse));
								}
								else
								{
									mSelected.Angles=new Vector3(0,0,mSelected.Angles.z-Vector3.Angle(startMouse,endMouse));
								}
							}
						}
						// startMouse may now hold a unit vector, so it is reset to the raw
						// position and the next frame measures only new movement.
						startMouse=GameRoot.MousePosition;
					};
					
				}
			}
			if(Input.GetMouseButtonUp(0))
			{
				IsStart=true;
				if(mSelected !=null)
				{
					IsPress=false;
					mSelected.Picture.MainColor = new Color(0.9f,0.9f,0.9f,1f);
					mSelected=null;
				}
			}
		}


	}
	/// <summary>
	/// Each element brightens and animates to 0 if within 5 degrees of zero, or to 360 otherwise,
	/// and its picture is hidden; skipped makes repeat calls do nothing.
	/// </summary>
	public void Skip ()
    {
      if (!skipped){
        foreach (MinigameObject gameElement in mElements.Values){
			gameElement.Picture.ChangeColor(new Color32(255,255,255,255),0.3f,ChangeType.StartToEnd);
			if(((gameElement.Angles.z<=5)
				&&(gameElement.Angles.z>=0))
				||((gameElement.Angles.z>=-5)
				&&(gameElement.Angles.z<=0)))
			{
				gameElement.ChangeAngles(new Vector3(0,0,0),0.5f,ChangeType.StartToEnd);
			}
			else
			{
				gameElement.ChangeAngles(new Vector3(0,0,360),0.5f,ChangeType.StartToEnd);
			}
			gameElement.Picture.Enabled=false;
        }
        if (DownPanelPuzzle.SkipParticle != null) DownPanelPuzzle.SkipParticle.DestroyImmediate ();

        // PuzzleCount is 0 after a skip and 5000 after a solve.
        Match3Scene.PuzzleCount = 0;

        GameRoot.SoundSystem.PlaySound("levelend");

        showWinWnd (2);
        IsWin = true;
        skipped = true;
      }
    }
	/// <summary>
	/// Win rule: returns early unless every angle is within 5 of 0 or within 5 of 359, so 356
	/// passes (3 away) and 350 fails.
	/// </summary>
	public void WinCircleRules()
	{
		foreach(MinigameObject gameElement in mElements.Values)
		{
			if(!(Mathf.Abs(gameElement.Angles.z)<=5))
			{
                if(!(Mathf.Abs(gameElement.Angles.z-359)<=5))
				{
					return;
				}
			}
		}
		// Near-zero angles go to 0 and the rest to 360, so 357 turns 3 degrees up.
		foreach(MinigameObject gameElement in mElements.Values)
		{
			if(((gameElement.Angles.z<=5)
				&&(gameElement.Angles.z>=0))
				||((gameElement.Angles.z>=-5)
				&&(gameElement.Angles.z<=0)))
			{
				gameElement.ChangeAngles(new Vector3(0,0,0),0.5f,ChangeType.StartToEnd);
			}
			else
			{
				gameElement.ChangeAngles(new Vector3(0,0,360),0.5f,ChangeType.StartToEnd);
			}

		}
		IsEnd=true;
		foreach(MinigameObject gameElement in mElements.Values)
		{
			gameElement.Picture.ChangeColor(new Color32(255,255,255,255),0.3f,ChangeType.StartToEnd);
			gameElement.IsLocked=true;
			gameElement.Enabled=false;
		}
		if (DownPanelPuzzle.SkipParticle != null) DownPanelPuzzle.SkipParticle.Destroy (0.2f);
        mDownPanel.GetButton("SkipButton").Active = false;
        mDownPanel.GetButton("SkipButton").Enabled = false;
		MinigameAbstract.NoHintUsageScenes++;
        Match3Scene.PuzzleCount = 5000;
        GameRoot.SoundSystem.PlaySound("levelend");
        // Only help modes 0 and 2 pass; the mode is incremented and saved, and the win window
        // opens 0.5 seconds after the dialog hides, otherwise after 2 seconds.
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
	/// least 3, resetting the counter on success. It then opens the level-end window, whose OK
	/// button, one second later, stops sounds, advances level and scenario and disables this game.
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
