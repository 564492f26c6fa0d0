/*
 * Builds the island map scene from "Map/scene", with MapObjectsParse turning each "Building" node
 * into a sprite and recording its Cost. Create adds the top panel and the character, reveals
 * buildings, flags and tracks up to the profile's Build index, starts music and sets up eight
 * scrolling cloud layers. Each frame, Update scrolls the clouds, then, while the window is active
 * and no dialog runs, adds chapter time, moves six fish sprites to random free spots and handles
 * hover and click on unlocked buildings to enter a chapter. The static flags are shared with other
 * windows: MainMenu reads and clears EngGameMode.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Resources;
using System.Threading;
using System.Globalization;
using UnityEngine;

public class MapScene : Window
{
	private UpPanel mUpPanel = null;
	private Dictionary<string, int> mBuildingsCost = new Dictionary<string, int>();
	
	public static bool EngGameMode = false;
	public static bool EngGameModeStart = false;
	
	/// <summary>
	/// Twelve candidate fish spots, keyed 0 to 11.
	/// </summary>
	private Dictionary<int,Vector3> PositionsFish = new Dictionary<int, Vector3>();
	private Dictionary<int,int> CheckBusy = new Dictionary<int, int>();
	/// <summary>
	/// One entry per fish. It is true after the fish has been moved and stays true until its
	/// animation leaves frame 0.
	/// </summary>
	public List<bool> PosIsChange = new List<bool>();
	/// <summary>
	/// The PositionsFish key held by each of the six fish, where -1 means none.
	/// </summary>
	private int[] checkPositions = new int[6];
	private List<int> Posit = new List<int>();
	
	Sprite cld1;
	Sprite cld2;
	Sprite cld3;
	Sprite cld4;
	Sprite cld5;
	Sprite cld6;
	Sprite cld7;
	Sprite cld8;
	
	public static bool ShowHelpWindow = false;
	
	private void Start()
	{
		Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
		Screen.showCursor = false;
	}
	
	/// <summary>
	/// Every node returns true; only "Building" nodes create an object. Dictionary.Add throws if
	/// two buildings share a Name.
	/// </summary>
	private bool MapObjectsParse(XmlNode node, GameObject parent, ref GameObject newObject)
	{
		if(node.Name == "Building")
		{
			string name = Tools.GetAttributeString(node, "Name");
			Sprite newBuilding = Sprite.Create(gameObject, "Map", name);
			newBuilding.Parse(node);
			newObject = newBuilding.gameObject;
			mBuildingsCost.Add(name, Tools.GetAttributeInt(node, "Cost"));
		}
		return true;
	}
	
	public static MapScene Create(GameObject parent, string ActionString, DynamicScene.CrossSceneEffect effect)
	{
		GameObject _gameObject = new GameObject();
		_gameObject.transform.parent = parent.transform;
		MapScene mapWnd = _gameObject.AddComponent<MapScene>();
		if( !mapWnd.Initialize(null, new ParseNodeDeledate(mapWnd.MapObjectsParse), "Map/scene", effect, true) )
		{
			Logger.Message("Error create maps scene.");
			GameObject.DestroyImmediate(_gameObject);
			return null;
		}
		
		// The panel's MenuButton opens the exit menu through MenuPress.
		mapWnd.mUpPanel = UpPanel.Create(mapWnd, String.Empty, 6, DynamicScene.CrossSceneEffect.None);
		mapWnd.mUpPanel.GetButton("MenuButton").OnPress += mapWnd.MenuPress;
		mapWnd.DepthInc();
		mapWnd.mUpPanel.Depth = mapWnd.MaxDepth;
		// The panel and then the character each take a fresh MaxDepth, so the character draws
		// above the panel.
		mapWnd.DepthInc();
		mapWnd.mCharacter = Character2D.Create(_gameObject, "Robine");
		mapWnd.mCharacter.Depth = mapWnd.MaxDepth;
		
		mapWnd.mCharacter.SetIdle(4);
		mapWnd.mCharacter.Position = GameRoot.Profiles.Current.CharPosition;
		
		mapWnd.PositionsFish.Add(0, new Vector3(865,44,0));
		mapWnd.PositionsFish.Add(1, new Vector3(960,10,0));
		mapWnd.PositionsFish.Add(2, new Vector3(774,16,0));
		mapWnd.PositionsFish.Add(3, new Vector3(722,91,0));
		mapWnd.PositionsFish.Add(4, new Vector3(631,21,0));
		mapWnd.PositionsFish.Add(5, new Vector3(526,66,0));
		mapWnd.PositionsFish.Add(6, new Vector3(419,8,0));
		mapWnd.PositionsFish.Add(7, new Vector3(309,61,0));
		mapWnd.PositionsFish.Add(8, new Vector3(154,21,0));
		mapWnd.PositionsFish.Add(9, new Vector3(16,54,0));
		mapWnd.PositionsFish.Add(10, new Vector3(5,239,0));
		mapWnd.PositionsFish.Add(11, new Vector3(30,241,0));
		
		// Setting -1 in every slot lets the first NewPostions call treat all twelve spots as free.
		for(int i=0; i < mapWnd.checkPositions.Length; i++)
		{
			mapWnd.checkPositions[i] = -1;
		}
		for(int i=0; i <= 23; i++)
		{
			mapWnd.CheckBusy.Add(i,-1);
		}
		
		for(int i=0; i <= 5; i++)
		{
			mapWnd.PosIsChange.Add(false);
		}
		
		Sprite spr;
		// Reveals every building up to Build. Building i shows Track i+1, so for Build = 2 that is
		// Buildings 0–2, Flags 0–2 at scale 0.8 and Tracks 1–3.
		for(int i=0; i < 18; i++)
		{
			if(i <= GameRoot.Profiles.Current.Build)
			{
				spr = mapWnd.GetSprite("Building"+i);
				if(spr != null) spr.Visible = true;
				spr = mapWnd.GetSprite("Flag"+i);
				if(spr != null) { spr.Visible = true; spr.Scale = new Vector3(0.8f,0.8f,1f); }
				if(i > 0)
				{
					spr = mapWnd.GetSprite("Track"+(i+1));
					if(spr != null) spr.Visible = true;
				}
				if(i == 0)
				{
					spr = mapWnd.GetSprite("Track"+1);
					if(spr != null) spr.Visible = true;
				}
			}
		}
		
		// init sounds
		GameRoot.SoundSystem.StopAllSound();
		GameRoot.SoundSystem.PlayMusick("fon_hidden");
		GameRoot.SoundSystem.PlayInterNoise("intershum_more");
		
		// The help flag is one-shot and is cleared before dialog 121 is shown.
		if( ShowHelpWindow )
		{
			ShowHelpWindow = false;
			GameRoot.Dialogs.Create(121, -1).Show(mapWnd);
		}
		
		// The ship appears once Build reaches 17, the last index revealed by the loop above.
		if(GameRoot.Profiles.Current.Build >= 17)
		{
			Sprite ship = mapWnd.GetSprite("Ship");
			if(ship != null) ship.Visible = true;
		}
		
		// Repeat wrapping lets Update scroll the texture offset without end.
		mapWnd.cld1 = mapWnd.GetSprite("CloudsFar1"); mapWnd.cld1.MainTexture.wrapMode = TextureWrapMode.Repeat;
		mapWnd.cld2 = mapWnd.GetSprite("CloudsFar2"); mapWnd.cld2.MainTexture.wrapMode = TextureWrapMode.Repeat;
		mapWnd.cld3 = mapWnd.GetSprite("CloudsFar3"); mapWnd.cld3.MainTexture.wrapMode = TextureWrapMode.Repeat;
		mapWnd.cld4 = mapWnd.GetSprite("CloudsFar4"); mapWnd.cld4.MainTexture.wrapMode = TextureWrapMode.Repeat;
		
		// The near clouds get depths from -4 to -4.3 so they layer in a fixed order.
		mapWnd.cld5 = mapWnd.GetSprite("CloudsNear1"); mapWnd.cld5.MainTexture.wrapMode = TextureWrapMode.Repeat; mapWnd.cld5.Depth = -4f;
		mapWnd.cld6 = mapWnd.GetSprite("CloudsNear2"); mapWnd.cld6.MainTexture.wrapMode = TextureWrapMode.Repeat; mapWnd.cld6.Depth = -4.1f;
		mapWnd.cld7 = mapWnd.GetSprite("CloudsNear3"); mapWnd.cld7.MainTexture.wrapMode = TextureWrapMode.Repeat; mapWnd.cld7.Depth = -4.2f;
		mapWnd.cld8 = mapWnd.GetSprite("CloudsNear4"); mapWnd.cld8.MainTexture.wrapMode = TextureWrapMode.Repeat; mapWnd.cld8.Depth = -4.3f;
		
		mapWnd.ActionProcessing(ActionString);
		mapWnd.Show(0.3f);
		return mapWnd;
	}
	
	public void MenuPress()
	{
		GameRoot.Profiles.Save();
		
		// Profiles are saved before the exit menu opens. The menu is set to depth -5.
		AskExitMenu askExit = AskExitMenu.Create(this, DynamicScene.CrossSceneEffect.Dark);
		askExit.Depth = -5f;
	}
	
	/// <summary>
	/// Picks random spots until one is not held by any fish slot, including this slot's own current
	/// spot, and stores it in slot pos. At most six of the twelve spots are held at once.
	/// </summary>
	private Vector3 NewPostions(int pos)
	{ 
		int index = 0;
		bool isFree = false;
		do
		{
			index = Tools.Randomize.Int(0, PositionsFish.Count - 1);
			for(int i=0; i < checkPositions.Length; i++)
			{
				if(index == checkPositions[i])
				{
					isFree = false;
					break;
				}
				isFree = true;
			}
			if(!isFree)
			{
				checkPositions[pos] = index;
			}
			
		}while(isFree != true);
		
		checkPositions[pos] = index;
		return PositionsFish[checkPositions[pos]];
	}
	
	
	
	private void Update()
	{
		mUpPanel.Enabled = Enabled;
		
		// The clouds scroll before the UpdateWindow check, so they keep moving even when the rest
		// of the frame is skipped.
		if(cld1 != null)
			cld1.MainMaterial.mainTextureOffset -= new Vector2(Time.deltaTime * 0.005f,0f);
		if(cld2 != null)
			cld2.MainMaterial.mainTextureOffset += new Vector2(Time.deltaTime * 0.005f,0f);
		if(cld3 != null)
			cld3.MainMaterial.mainTextureOffset -= new Vector2(Time.deltaTime * 0.0025f,0f);
		if(cld4 != null)
			cld4.MainMaterial.mainTextureOffset += new Vector2(Time.deltaTime * 0.005f,0f);
		
		if(cld5 != null)
			cld5.MainMaterial.mainTextureOffset -= new Vector2(Time.deltaTime * 0.02f,0f);
		if(cld6 != null)
			cld6.MainMaterial.mainTextureOffset += new Vector2(Time.deltaTime * 0.015f,0f);
		if(cld7 != null)
			cld7.MainMaterial.mainTextureOffset += new Vector2(Time.deltaTime * 0.022f,0f);
		if(cld8 != null)
			cld8.MainMaterial.mainTextureOffset -= new Vector2(Time.deltaTime * 0.012f,0f);
		
		
		if( !UpdateWindow() ) return;
		
		// A running dialog pauses chapter time, fish and building input.
		if( GameRoot.Dialogs.DialogRun ) return;
		
		GameRoot.Profiles.StaticGlobal.OnChapterTime += Time.deltaTime;
		if(EngGameMode && !EngGameModeStart)
		{
			EngGameModeStart = true;
		}
		
		
		// The fish sprites are named "51" to "56". Each one moves once on reaching frame 0 and can
		// move again after its frame changes.
		for(int i=0; i <= 5; i++)
		{
			if(GetSprite((i + 51).ToString()).Frame == 0 && PosIsChange[i] == false)
			{
				GetSprite((i + 51).ToString()).Position = NewPostions(i);
				PosIsChange[i] = true;
			}
			if(GetSprite((i + 51).ToString()).Frame != 0) PosIsChange[i] = false;
		}
		
		// Only the first hovered building in a frame is handled; every other flag shrinks back to
		// 0.8.
		bool check = false;
		for(int i = 0; i < 18; i++)
		{
			if(i <= GameRoot.Profiles.Current.Build)
			{
				Sprite spr = GetSprite("Building" + i);
				if(spr != null)
				{
					if(spr.MouseOver && check == false)
					{
						Sprite flag = GetSprite("Flag" + i);
						// A grow animation starts only when no scale animation is running on the
						// flag.
						if(flag != null && flag.ScaleKey == null) flag.ChangeScale(new Vector3(1.2f,1.2f,1f), 0.3f, ChangeType.StartToEnd);
						if(Input.GetMouseButtonDown(0))
						{
							// if current level
							if(i == GameRoot.Profiles.Current.Chapter)
								GameRoot.ScenarioProgress();
							else
							{
								// Choosing a different chapter saves the current state, then
								// restarts at level 1 of chapter i.
								GameRoot.Profiles.Current.SaveState();
								GameRoot.Profiles.Current.Chapter = i;
								GameRoot.Profiles.Current.Level = 1;
								GameRoot.ScenarioProgress();
							}
						}
						check = true;
					}
					else
					{
						Sprite flag = GetSprite("Flag" + i);
						if(flag != null)
						{
							// A running grow animation is stopped before the shrink starts.
							if(flag.ScaleKey != null)
							{
								flag.ScaleKey.Stop();
								flag.ScaleKey = null;
							}
							flag.ChangeScale(new Vector3(0.8f,0.8f,1f), 0.2f, ChangeType.StartToEnd);
						}
					}
				}
			}
		}
	}
	
	private void DestroyMap()
	{
	}
}
