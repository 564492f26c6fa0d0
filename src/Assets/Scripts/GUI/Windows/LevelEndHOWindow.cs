/*
 * Builds the hidden-object end-of-level window: Create loads eighteen part names, keeps only the
 * panel sprite for the current ship part and shows the earned message. When ShipProgress is within
 * reach of the current chapter, it also names the new part and schedules a TimeBomb that creates
 * and fades in a large sprite of it. It then sets ShipProgress to Chapter*2+2 and saves the
 * profiles. Update is empty, so the window has no per-frame behavior here.
 */
using UnityEngine;
using System.Collections.Generic;


public class LevelEndHOWindow : Window
{
	
	Sprite spriteShip;
	List<TextLabel> TextObj;
	List<TextLabel> TextPart;
	/// <summary>
	/// Localized part names indexed by ShipProgress/2, so that quotient has to stay within 0..17.
	/// </summary>
	string[] nameParts = new string[18];
	
	
	public static LevelEndHOWindow Create(DynamicScene callScene,string name, DynamicScene.CrossSceneEffect effect)
	{
		
		
		GameObject newObject = new GameObject();
		LevelEndHOWindow levEndHOWnd = newObject.AddComponent<LevelEndHOWindow>();
		if (!levEndHOWnd.Initialize(callScene, null, "Panels/levelHOend_scene", effect, true)){
			Logger.Message("Error create level end HO window.");
			Object.DestroyImmediate(newObject);
			return null;
		}
		
		levEndHOWnd.Depth = -20f;
		
		levEndHOWnd.nameParts[0] = GameRoot.Texts.GetString(50023);
		levEndHOWnd.nameParts[1] = GameRoot.Texts.GetString(50024);
		levEndHOWnd.nameParts[2] = GameRoot.Texts.GetString(50025);
		levEndHOWnd.nameParts[3] = GameRoot.Texts.GetString(50026);
		levEndHOWnd.nameParts[4] = GameRoot.Texts.GetString(50027);
		levEndHOWnd.nameParts[5] = GameRoot.Texts.GetString(50028);
		levEndHOWnd.nameParts[6] = GameRoot.Texts.GetString(50029);
		levEndHOWnd.nameParts[7] = GameRoot.Texts.GetString(50030);
		levEndHOWnd.nameParts[8] = GameRoot.Texts.GetString(50031);
		levEndHOWnd.nameParts[9] = GameRoot.Texts.GetString(50032);
		levEndHOWnd.nameParts[10] = GameRoot.Texts.GetString(50033);
		levEndHOWnd.nameParts[11] = GameRoot.Texts.GetString(50034);
		levEndHOWnd.nameParts[12] = GameRoot.Texts.GetString(50035);
		levEndHOWnd.nameParts[13] = GameRoot.Texts.GetString(50036);
		levEndHOWnd.nameParts[14] = GameRoot.Texts.GetString(50037);
		levEndHOWnd.nameParts[15] = GameRoot.Texts.GetString(50038);
		levEndHOWnd.nameParts[16] = GameRoot.Texts.GetString(50039);
		levEndHOWnd.nameParts[17] = GameRoot.Texts.GetString(50040);
		
		
		
		
		string s_earn = GameRoot.Texts.GetString(913);
		
		Sprite spritePart;
		// Sprites Part1 to Part18 are all hidden and pushed back, and all but the one numbered
		// ShipProgress/2 are destroyed; ShipProgress 8 keeps only Part4.
		for (int i= 1; i < 19; i++){
			spritePart = levEndHOWnd.GetSprite("Part" + i.ToString());			
			spritePart.Visible = false;
			spritePart.Depth = 12.0f;
			if((i != GameRoot.Profiles.Current.ShipProgress/2)&&(spritePart != null)){
				spritePart.DestroyImmediate();
			}			
		}
		
		// Chapter 3 with ShipProgress 7 gives 6 <= 8, so the part and its name are shown; the else
		// branch shows only the earned text, lower at y 460.
		if((GameRoot.Profiles.Current.ShipProgress - 1)<=GameRoot.Profiles.Current.Chapter*2+2){
			levEndHOWnd.TextObj = GameRoot.Texts.SplitString(levEndHOWnd, 512.0f, 560.0f , 500.0f, 200.0f, 7.0f, s_earn, TextAlignment.Center);	
			
			TimeBomb timebomb;
			timebomb = TimeBomb.Create(GameRoot.Instance.gameObject, 0.0f);
			// The delegate reads ShipProgress when it fires, not when it is scheduled. The loop
			// only matches ShipProgress/2 within 1..18, and the sprite it creates fades in over
			// 1.5 seconds at 1.5 scale in front of the window.
			timebomb.OnTime = delegate{
				for (int i= 1; i < 19; i++){
					if(i == GameRoot.Profiles.Current.ShipProgress / 2){
						levEndHOWnd.spriteShip = Sprite.Create(levEndHOWnd.gameObject, "levelHOend", "Part" + (GameRoot.Profiles.Current.ShipProgress / 2).ToString());
						levEndHOWnd.spriteShip.Hide(0.0f);			
										
					}			
				}
				levEndHOWnd.spriteShip.Show(1.5f);
				levEndHOWnd.spriteShip.Depth = -21f;
				levEndHOWnd.spriteShip.Scale = new Vector3(1.5f, 1.5f, 1.0f);			
				levEndHOWnd.spriteShip.ChangePosition( new Vector3(512.0f, 440.0f, 1.0f), 0.0f, ChangeType.StartToEnd);
			};
			// Parts below 4 take text 914's alternative 916 as prefix; ShipProgress 8 gives index
			// 4 and so prefix 914.
			if(GameRoot.Profiles.Current.ShipProgress/2<4)
				levEndHOWnd.TextPart = GameRoot.Texts.SplitString(levEndHOWnd, 512.0f, 300.0f , 450.0f, 200.0f, 7.0f, GameRoot.Texts.GetString(916)+levEndHOWnd.nameParts[GameRoot.Profiles.Current.ShipProgress/2], TextAlignment.Center); 
			else
				levEndHOWnd.TextPart = GameRoot.Texts.SplitString(levEndHOWnd, 512.0f, 300.0f , 450.0f, 200.0f, 7.0f, GameRoot.Texts.GetString(914)+levEndHOWnd.nameParts[GameRoot.Profiles.Current.ShipProgress/2], TextAlignment.Center); 
			
			// Overwrites progress with Chapter*2+2 whatever its prior value, so Chapter 3 stores
			// 8, and persists it at once.
			GameRoot.Profiles.Current.ShipProgress = GameRoot.Profiles.Current.Chapter*2+2;
			GameRoot.Profiles.Save();
			
		}else{
			levEndHOWnd.TextObj = GameRoot.Texts.SplitString(levEndHOWnd, 512.0f,  460.0f, 500.0f, 200.0f, 7.0f, s_earn, TextAlignment.Center);
			
		}		
		levEndHOWnd.GetButton("OkButton").TextColorTrue = new Color(1.0f, 0.9019608f, 0.0f, 1.0f);	
		levEndHOWnd.ActionProcessing(string.Empty);
		levEndHOWnd.Show(0.5f);
		
		
		
		return levEndHOWnd;
	}	
	
	void Update()
	{
		
	}
	
};
