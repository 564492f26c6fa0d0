/*
 * Builds the match-three end-of-level window. Create loads eighteen part names and builds the
 * window hidden. It adds the earned title and, when ShipProgress is within reach of the chapter, a
 * line naming the current part. A zero-delay TimeBomb then creates and fades in a sprite of that
 * part, and the window is shown over 0.2 seconds. Unlike the hidden-object window, it reads
 * ShipProgress without changing or saving it.
 */
using UnityEngine;
using System.Collections.Generic;


public class LevelEndM3Window : Window
{
	
	Sprite spriteShip;
	List<TextLabel> TextObj;
	List<TextLabel> TextPart;
	/// <summary>
	/// Localized part names, read at index (ShipProgress+1)/2 - 1.
	/// </summary>
	string[] nameParts = new string[18];
	
	
	public static LevelEndM3Window Create(DynamicScene callScene, DynamicScene.CrossSceneEffect effect)
	{
		
		
		GameObject go = new GameObject();
		LevelEndM3Window levEndM3Wnd = go.AddComponent<LevelEndM3Window>();
		if (!levEndM3Wnd.Initialize(callScene, null, "Panels/levelM3end_scene", effect, true)){
			Logger.Message("Error create level end M3 window.");
			Object.DestroyImmediate(go);
			return null;
		}
		
		levEndM3Wnd.Depth = -20f;
		
		levEndM3Wnd.nameParts[0] = GameRoot.Texts.GetString(50041);
		levEndM3Wnd.nameParts[1] = GameRoot.Texts.GetString(50042);
		levEndM3Wnd.nameParts[2] = GameRoot.Texts.GetString(50043);
		levEndM3Wnd.nameParts[3] = GameRoot.Texts.GetString(50044);
		levEndM3Wnd.nameParts[4] = GameRoot.Texts.GetString(50045);
		levEndM3Wnd.nameParts[5] = GameRoot.Texts.GetString(50046);
		levEndM3Wnd.nameParts[6] = GameRoot.Texts.GetString(50047);
		levEndM3Wnd.nameParts[7] = GameRoot.Texts.GetString(50048);
		levEndM3Wnd.nameParts[8] = GameRoot.Texts.GetString(50049);
		levEndM3Wnd.nameParts[9] = GameRoot.Texts.GetString(50050);
		levEndM3Wnd.nameParts[10] = GameRoot.Texts.GetString(50051);
		levEndM3Wnd.nameParts[11] = GameRoot.Texts.GetString(50052);
		levEndM3Wnd.nameParts[12] = GameRoot.Texts.GetString(50053);
		levEndM3Wnd.nameParts[13] = GameRoot.Texts.GetString(50054);
		levEndM3Wnd.nameParts[14] = GameRoot.Texts.GetString(50055);
		levEndM3Wnd.nameParts[15] = GameRoot.Texts.GetString(50056);
		levEndM3Wnd.nameParts[16] = GameRoot.Texts.GetString(50057);
		levEndM3Wnd.nameParts[17] = GameRoot.Texts.GetString(50058);
		
		
		
		
		
		
		
		levEndM3Wnd.GetButton("OkButton").TextColorTrue = new Color(1.0f, 0.9019608f, 0.0f, 1.0f);	
		levEndM3Wnd.ActionProcessing(string.Empty);
		// Hidden at once; Show at the end of Create fades it in over 0.2 seconds.
		levEndM3Wnd.Hide(0.0f);
		
		// Chapter 2 with ShipProgress 5 gives 4 <= 4, so the part line uses nameParts[2], since
		// (5+1)/2 is 3; the else branch shows only the title, lower at y 460.
		if((GameRoot.Profiles.Current.ShipProgress - 1)<=GameRoot.Profiles.Current.Chapter*2){
			levEndM3Wnd.TextObj = GameRoot.Texts.SplitString(levEndM3Wnd, 512.0f, 560.0f , 500.0f, 200.0f, 8.0f, GameRoot.Texts.GetString(50003), TextAlignment.Center);	
			
			levEndM3Wnd.TextPart = GameRoot.Texts.SplitString(levEndM3Wnd, 512.0f, 330.0f , 500.0f, 200.0f, 7.0f, GameRoot.Texts.GetString(50004)+levEndM3Wnd.nameParts[(int)((GameRoot.Profiles.Current.ShipProgress+1)/2)-1], TextAlignment.Center); 
			
		}else{
			levEndM3Wnd.TextObj = GameRoot.Texts.SplitString(levEndM3Wnd, 512.0f,  460.0f, 500.0f, 200.0f, 8.0f, GameRoot.Texts.GetString(50003), TextAlignment.Center);
			
		}			
		TimeBomb timebomb;
		timebomb = TimeBomb.Create(GameRoot.Instance.gameObject, 0.0f);
		// The delegate reads ShipProgress when it fires. The loop only matches (ShipProgress+1)/2
		// within 1..18, so ShipProgress 5 creates PartM3 3, which fades in over 1.5 seconds at 1.2
		// scale.
		timebomb.OnTime = delegate{
			for (int i= 1; i < 19; i++){
				if(i == (int)((GameRoot.Profiles.Current.ShipProgress+1)/2)){
					levEndM3Wnd.spriteShip = Sprite.Create(levEndM3Wnd.gameObject, "levelendM3end", "PartM3" + ((int)((GameRoot.Profiles.Current.ShipProgress+1)/2)).ToString());
					levEndM3Wnd.spriteShip.Hide(0.0f);			
					
				}			
			}
			levEndM3Wnd.spriteShip.Show(1.5f);
			levEndM3Wnd.spriteShip.Depth = -21f;
			levEndM3Wnd.spriteShip.Scale = new Vector3(1.2f, 1.2f, 1.0f);			
			levEndM3Wnd.spriteShip.ChangePosition( new Vector3(512.0f, 450.0f, 1.0f), 0.0f, ChangeType.StartToEnd);
		};
		levEndM3Wnd.Show(0.2f);
		
		
		
		return levEndM3Wnd;
	}	
	
	void Update()
	{
		
	}
	
};
