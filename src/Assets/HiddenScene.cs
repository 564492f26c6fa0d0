/*
 * Runs a hidden-object level. Task nodes in the scene file are grouped into pages by
 * HiddenNodesParse, and a per-pixel ID buffer maps clicks to task IDs. Create loads the scene and
 * buffer, attaches the lower and upper panels, lists the first page's tasks and shows the scene.
 * Each frame Update handles Escape, keeps the panels disabled while the ship or end window is
 * open, and turns a click into a CollectOne call. CollectOne advances pages as they empty and,
 * after the last, starts the end flow in CloseCompletedHo, which together with the hint handler
 * updates the shared profile statistics.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class HiddenScene : DynamicScene
{
	//----------------- hidden objects -------------------
	private const int mMaxTaskOnPage=10;
	/// <summary>
	/// Set to null when the zbuffer resource fails to load; Update then ignores clicks.
	/// </summary>
	private PixelHuntingBuffer mBuffer = new PixelHuntingBuffer();
	/// <summary>
	/// FindCount counts finds within the current 3.5 s window measured by FindTime, feeding the
	/// FindA4Object trophy.
	/// </summary>
	int FindCount;
	float FindTime;
	
	private Ship ship;
	private LevelEndHOWindow leHoEnd;
	private AskExitMenu aeMenu;
	private AskExitMap aeMap;
	/// <summary>
	/// Each page maps task ID to task. Page 0 is the one listed on the lower panel and the only one
	/// clickable.
	/// </summary>
	private List<Dictionary<int,Task>> mTasksPages;
	private DownPanelHO mDownPanel;
	private UpPanel mUpPanel;
	
	/// <summary>
	/// A new page starts once the current one holds 9 tasks (mMaxTaskOnPage-1), so 20 tasks give
	/// pages of 9, 9 and 2. A duplicate ID makes Dictionary.Add throw, which Load catches, so the
	/// scene fails to load.
	/// </summary>
	public bool HiddenNodesParse(XmlNode node, GameObject parent, ref GameObject newObject)
	{
		if(node.Name=="Task")
		{
			string name=Tools.GetAttributeString(node, "Name");
			Task task=Task.CreateTask(parent, parent.name, name);
			if(task!=null)
			{
				task.Parse(node);
				if(mTasksPages==null)
				{
					mTasksPages=new List<Dictionary<int,Task>>();
					mTasksPages.Add(new Dictionary<int, Task>());
				}
				
				mTasksPages[mTasksPages.Count-1].Add(task.ID, task);
				if(mTasksPages[mTasksPages.Count-1].Count>=mMaxTaskOnPage-1)
				{
					mTasksPages.Add(new Dictionary<int, Task>());
				}
				
				newObject=task.gameObject;
				return true;
			}
		}
		return false;
	}
	
	public static HiddenScene Create(GameObject parent, string sceneFileName, string ActionString)
	{
		GameObject newObj=new GameObject();
		newObj.transform.parent=parent.transform;
		HiddenScene hidden=newObj.AddComponent<HiddenScene>();
		
		string sceneFolderName="HiddenObject/"+sceneFileName;
		
		if(!hidden.Initialize(null, hidden.HiddenNodesParse, sceneFolderName+"/scene", CrossSceneEffect.None, true))
		{
			Logger.Message("Error create hidden scene "+sceneFileName);
			UnityEngine.Object.DestroyImmediate(newObj);
			return null;
		}
		
		if(!hidden.mBuffer.Load(sceneFolderName+"/zbuffer"))
		{
			hidden.mBuffer=null;
		}
		
		// With an exact multiple of 9 tasks the last page is left empty. This loop removes the
		// first empty page it finds and stops.
		for(int i=0; i<hidden.mTasksPages.Count; i++)
		{
			if(hidden.mTasksPages[i].Count==0)
			{
				hidden.mTasksPages.Remove(hidden.mTasksPages[i]);
				break;
			}
		}
		
		// Each panel takes the next depth, above every scene object.
		hidden.mDownPanel=DownPanelHO.Create(hidden, CrossSceneEffect.None);
		hidden.DepthInc();
		hidden.mDownPanel.Depth=hidden.MaxDepth;
		hidden.mDownPanel.OnHintPress=hidden.OnHintPress;
		
		hidden.mUpPanel=UpPanel.Create(hidden, string.Empty, 3, CrossSceneEffect.None);
		hidden.DepthInc();
		hidden.mUpPanel.Depth=hidden.MaxDepth;
		hidden.mUpPanel.GetButton("MenuButton").OnPress+=hidden.MenuPress;
		hidden.mDownPanel.GetButton("GlobalMapButton").OnPress+=hidden.MapPress;
		
		foreach(Task task in hidden.mTasksPages[0].Values)
		{
			hidden.mDownPanel.AddTask(task.ID, task.TextID);
		}
		
		GameRoot.SoundSystem.StopAllSound(0);
		GameRoot.SoundSystem.BackSoundEnabled=false;
		GameRoot.SoundSystem.PlayMusick("fon_hidden");
		GameRoot.SoundSystem.PlaySound("levelstart");
		
		hidden.ActionProcessing(ActionString);
		// The hint-free flag starts true and is cleared by OnHintPress; TrophyComplete reads it.
		GameRoot.Profiles.StaticGlobal.HoWithOutHint=true;
		hidden.Show(0.5f);
		
		return hidden;
	}
	
	/// <summary>
	/// Returns true when the ID is not on the current page or when play continues. It returns false
	/// only after the final page empties, with the end flow scheduled 1.5 s later. For example,
	/// when the last task of page 0 is found and two pages remain, page 1 becomes page 0 and the
	/// panel is refilled.
	/// </summary>
	private bool CollectOne(int taskId)
	{
		if(!mTasksPages[0].ContainsKey(taskId))
			return true;
		GameRoot.SoundSystem.PlaySound("ho_true_click");
		mTasksPages[0][taskId].Collect();
		mDownPanel.StrikeOutTaskName(mTasksPages[0][taskId].ID);
		mTasksPages[0].Remove(taskId);
		
		GameRoot.SoundSystem.PlaySound("hocollect");
		FindCount++;
		
		if(mTasksPages[0].Count==0 && mTasksPages.Count>1)
		{
			mTasksPages.RemoveAt(0);
			mDownPanel.ClearTeskNames();
			foreach(Task task in mTasksPages[0].Values)
				mDownPanel.AddTask(task.ID, task.TextID);
		}
		else if(mTasksPages[0].Count==0)
		{
			GameRoot.SoundSystem.StopMusic(0);
			GameRoot.SoundSystem.PlaySound("levelend");
			TimeBomb bomb=TimeBomb.Create(GameRoot.Instance.gameObject, 1.5f);
			bomb.OnTime=delegate () {CloseCompletedHo();};
			return false;
		}
		return true;
	}
	
	public void MenuPress()
	{
		GameRoot.Profiles.Save();
		aeMenu=AskExitMenu.Create(this, CrossSceneEffect.Dark);
		aeMenu.Depth=GameRoot.WindowLeyer;
	}
	
	public void MapPress()
	{
		GameRoot.Profiles.Save();
		aeMap=AskExitMap.Create(this, CrossSceneEffect.Dark);
		aeMap.Depth=GameRoot.WindowLeyer;
	}
	
	public void OnHintPress()
	{
		if(!mDownPanel.HintEnabled)
			return;
		
		GameRoot.Profiles.StaticGlobal.HoWithOutHint=false;
		GameRoot.Profiles.StaticGlobal.NumHoWithOutHint=0;
		
		Task hintTask=null;
		// The hint targets whichever task the dictionary enumerates first.
		foreach(Task task in mTasksPages[0].Values)
		{
			hintTask=task;
			break;
		}
		
		if(hintTask==null)
			return;
		
		// The particle flies from (908,134) through the screen centre (512,384) to the task over 2
		// s, then circles it at a radius equal to the larger side of its texture.
		ParticlesEmitter pe=ParticlesEmitter.Create(gameObject, "hintshinines_flay");
		pe.Position=new Vector3(908, 134, 0);
		List<Vector3> nodes=new List<Vector3>();
		nodes.Add(new Vector3(908, 134, 0));
		nodes.Add(new Vector3(512, 384, 0));
		nodes.Add(hintTask.Position);
		pe.ChangePosition(ref nodes, 2, ChangeType.StartToEnd);
		pe.OnPositionFinish=delegate()
		{
			List<Vector3> ciclePoints=MakeHintCircle(hintTask.Position, Mathf.Max(hintTask.MainTexture.width, hintTask.MainTexture.height));
			pe.ChangePosition(ref ciclePoints, 1, ChangeType.StartToEnd).OnFinish=delegate()
			{
				pe.Destroy(1);
			};
		};
		mDownPanel.HintEnabled=false;
		GameRoot.SoundSystem.PlaySound("hint");
	}
	
	private void CloseCompletedHo()
	{
		TrophyComplete();
		GameRoot.Profiles.StaticGlobal.OnChapterTime=0;
		if(DownPanelHO.HintParticle!=null)
			DownPanelHO.HintParticle.Destroy(0.5f);
		leHoEnd=LevelEndHOWindow.Create(this, name, CrossSceneEffect.Dark);
		leHoEnd.GetButton("OkButton").OnPress+=delegate()
		{
			// For example, with Chapter 1 and ShipProgress 3, 1 < 4 opens the ship scene after
			// this one hides; with ShipProgress 6, 4 < 4 fails and the level advances instead. The
			// panels hide in both cases.
			if(GameRoot.Profiles.Current.ShipProgress-2<GameRoot.Profiles.Current.Chapter*2+2)
			{
				TimeBomb.Create(GameRoot.Instance.gameObject, 0.5f).OnTime=delegate() 
				{
					if(leHoEnd!=null)
						leHoEnd.Scale=new Vector3(0,0,1);
					Hide(0.5f).OnFinish+=delegate()
					{
						TimeBomb.Create(GameRoot.Instance.gameObject, 1f).OnTime=delegate()
						{
							ship=Ship.Create(this, string.Empty, GameRoot.Profiles.Current.ShipProgress, CrossSceneEffect.None);
							ship.Show(1f);
							mUpPanel.Position=new Vector3(mUpPanel.Position.x, mUpPanel.Position.y+500, mUpPanel.Position.z);
							
							
							ship.Depth=-2;
							ship.GetButton("BackButton").OnPress+=delegate()
							{
								DestroyImmediate();
								if(ship!=null)
									ship.DestroyImmediate();
							};
						};
					};
				};
			}else
			{
				leHoEnd.Scale=new Vector3(0,0,1);
				
				TimeBomb.Create(GameRoot.Instance.gameObject, 0.5f).OnTime=delegate() 
				{
					GameRoot.IncLevel();
					GameRoot.ScenarioProgress();
				};
			}
			
			mDownPanel.Hide(0.7f).OnFinish+=delegate()
			{
				mDownPanel.Visible=false;
			};
			mUpPanel.Hide(0.7f).OnFinish+=delegate()
			{
				mUpPanel.Visible=false;
			};
		};
	}
	
	/// <summary>
	/// When an AddTrophy call returns true, the later checks are skipped. The streak is incremented
	/// before the checks, and FiveHO is tested only when it equals exactly 5. OneChapterHO needs a
	/// chapter above 1 and under 600 s of chapter time.
	/// </summary>
	static void TrophyComplete()
	{
		if(GameRoot.Profiles.StaticGlobal.HoWithOutHint)
		{
			GameRoot.Profiles.StaticGlobal.NumHoWithOutHint++; 
			if(TrophyRoom.AddTrophy(TrophyType.OneHO))
				return;
			if(GameRoot.Profiles.StaticGlobal.NumHoWithOutHint==5)
			{
				if(TrophyRoom.AddTrophy(TrophyType.FiveHO))
					return;
			}
		}
		if(GameRoot.Profiles.Current.Chapter>1 && GameRoot.Profiles.StaticGlobal.OnChapterTime<600)
		{
			if(TrophyRoom.AddTrophy(TrophyType.OneChapterHO))
				return;
		}
	}
	
	void Update()
	{
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			// Escape toggles the options window only when no ship, end window or exit prompt is
			// open.
			if(ship==null && leHoEnd==null && aeMap==null && aeMenu==null)
			{
				if(mDownPanel.optWnd==null)
				{
					mDownPanel.OptionButtonPress();
				}else
				{
					mDownPanel.optWnd.Destroy(0.2f);
				}
			}
		}
		
		// The panels follow the scene's enabled state but are forced off while the ship or end
		// window exists.
		mDownPanel.Enabled=Enabled;
		mUpPanel.Enabled=Enabled;
		
		if(ship!=null)
		{
			mDownPanel.Enabled=false;
			mUpPanel.Enabled=false;
		}
		
		if(leHoEnd!=null)
		{
			mDownPanel.Enabled=false;
			mUpPanel.Enabled=false;
		}
		
		if(!UpdateScene())
			return;
		
		// Chapter time accumulates only on frames where UpdateScene reports progress.
		GameRoot.Profiles.StaticGlobal.OnChapterTime+=Time.deltaTime;
		
		if(GameRoot.Profiles.Current.Chapter>0)
		{
			FindTime+=Time.deltaTime;
			if(FindTime>3.5f)
			{
				FindTime=0;
				// More than 3 finds inside one 3.5 s window awards FindA4Object; this is checked
				// only when the chapter is above 0.
				if(FindCount>3)
					TrophyRoom.AddTrophy(TrophyType.FindA4Object);
				FindCount=0;
			}
		}
		
		if(mBuffer!=null && Input.GetMouseButtonDown(0))
		{
			// The cursor is shifted by (-24,+16) before the lookup. A negative ID means an empty
			// pixel or a point off the 1024×768 area, and plays the wrong-click sound; IDs not on
			// the current page are ignored.
			int taskId=mBuffer.GetObjectID(GameRoot.MousePosition.x-24, GameRoot.MousePosition.y+16);
			if(taskId>=0)
			{
				if(mTasksPages[0].ContainsKey(taskId))
				{
					if(!CollectOne(taskId))
					{
						return;
					}
				}
			}else
			{
				GameRoot.SoundSystem.PlaySound("ho_wrong_click");
			}
		}
		
		// Collects the first task on the page when Space is pressed under the profile name
		// "cheater".
		if(Input.GetKeyDown(KeyCode.Space) && GameRoot.Profiles.Current.Name=="cheater")
		{
			foreach(int key in mTasksPages[0].Keys)
			{
				CollectOne(key);
				break;
			}
		}
	}
	
	/// <summary>
	/// Steps 0.05 rad up to 4π, giving two full turns in about 252 points. Only x and y are set, so
	/// z is 0.
	/// </summary>
	public static List<Vector3> MakeHintCircle(Vector3 pos, float radius)
	{
		List<Vector3> res=new List<Vector3>();
		float alfa=0;
		
		while(alfa<=4*Mathf.PI)
		{
			 Vector3 point=Vector3.zero;
			 point.x = pos.x + Mathf.Cos(alfa) * radius;
			 point.y = pos.y + Mathf.Sin(alfa) * radius;
			 alfa+=0.05f;
			 res.Add(point);
		}
		return res;
	}
}

/// <summary>
/// The resource's first byte is the cell size s, followed by one byte per cell in rows of 1024/s
/// cells, 768/s rows in all. A stored byte v means task v-1, and 0 means nothing.
/// </summary>
class PixelHuntingBuffer : System.IDisposable
{
	int mWidth;
	int mHeight;
	byte[] mData=null;
	int mSize=1;
	
	public PixelHuntingBuffer()
	{
	}
	
	public bool Load(string filePathName)
	{
		try
		{
			TextAsset asset=Resources.Load(filePathName) as TextAsset;
			mSize=asset.bytes[0];
			mWidth=1024/mSize;
			mHeight=768/mSize;
			mData=new byte[mWidth*mHeight];
			// Data shorter than the grid leaves the remaining cells 0. A missing asset or data
			// longer than the grid throws, and the catch returns false.
			System.Array.Copy(asset.bytes, 1, mData, 0, asset.bytes.Length-1);
		}catch(System.Exception e)
		{
			Logger.Message("Error load Pixel hanting buffer: "+e.ToString());
			return false;
		}
		return true;
	}
	
	public int GetObjectID(float x, float y)
	{
		// Flips y before indexing rows. For example, with s=4, x=100 and y=700 gives y'=68, cell
		// (25,17) and index 25+17*256=4377.
		y=768-y;
		if(x<0 || y<0 || x>=1024 || y>=768)
			return -1;
		
		int ix=(int)x;
		ix=(int)((float)ix/mSize);
		int iy=(int)y;
		iy=(int)((float)iy/mSize);

		return mData[ix+iy*mWidth]-1;
	}
	
	public void Dispose()
	{
		mData=null;
		System.GC.Collect();
	}
}
