/*
 * Builds the main menu window from the "MainMenu/mainmenu_scene" description. It adds a centered
 * welcome label made of a GameRoot.Texts string plus the current profile name, wires the menu
 * buttons and starts the menu music. Each frame, Update animates the welcome panel and label as
 * the mouse enters or leaves a fixed rectangle, and keeps the chest sprite and awards button in
 * step with the current profile's trophy count. Starting a game saves profiles and may first ask
 * for replay confirmation or a gameplay choice before handing control to
 * GameRoot.ScenarioProgress.
 */
using System;
using System.Resources;
using System.Threading;
using System.Globalization;

using UnityEngine;

public class MainMenu : Window
{
	private TextLabel mWelcomeMessage = null;
	private AskTimeWindow aTimeWnd;
	private ProfilesWindow ProfWnd;
	private OptionsWindow OptWnd;
	
	
	private Sprite Chest;
	
	
	private Color colorStart = Color.white;
	private Color colorChange = Color.white;
	private Vector3 positionStart = Vector3.zero;
	private Vector3 positionChange = Vector3.zero;
	/// <summary>
	/// IsNotWelc and IsWelc are always set as opposites. They make each hover animation start once
	/// per enter or leave, rather than every frame.
	/// </summary>
	private bool IsNotWelc = true;
	private bool IsWelc;
	
	
	private void Update()
	{
		// When UpdateWindow reports false, nothing else runs this frame: no hover, text or trophy
		// handling.
		if( !UpdateWindow() ) return;
		// This tests last frame's hover state. Holding the left button while the pointer is over
		// the welcome area opens the profiles window.
		if(Input.GetMouseButton(0) && IsWelc == true)
			ProfilesButtonPress();
		
		// The hover rectangle is x 383–721, y 669–721. This branch runs only on entry, because
		// IsNotWelc is cleared inside it.
		if( GameRoot.MousePosition.x >= 383 && GameRoot.MousePosition.x <= 721 && GameRoot.MousePosition.y <= 721 && GameRoot.MousePosition.y >= 669
		   && IsNotWelc == true)
		{
			GetSprite("WelcomPanel").ChangeScale(new Vector3(1.03f,1.03f,1f),0.05f,ChangeType.StartToEnd);
			mWelcomeMessage.ChangeColor(colorChange,0.05f,ChangeType.StartToEnd);
			mWelcomeMessage.ChangeScale(new Vector3(10.5f,10.5f,1f),0.05f,ChangeType.StartToEnd);
			// The label shifts 10 left and 3 up from its resting spot. For a width of 200:
			// (1024-200)*0.5-10 = 402 at y 733, against 412 at y 730 at rest.
			mWelcomeMessage.ChangePosition(new Vector3((1024f-mWelcomeMessage.Width)*0.5f-10f,733f,mWelcomeMessage.Depth),0.05f,ChangeType.StartToEnd);
			
			
			IsNotWelc = false;
			IsWelc = true;
		}
		else if( !(GameRoot.MousePosition.x >= 383 && GameRoot.MousePosition.x <= 721 && GameRoot.MousePosition.y <= 721 && GameRoot.MousePosition.y >= 669)
		   && IsWelc == true )
		{
			// On leave, this restores scale 1, the color captured in Create, text scale 10 and the
			// centered resting position.
			GetSprite("WelcomPanel").ChangeScale(new Vector3(1f,1f,1f),0.05f,ChangeType.StartToEnd);
			mWelcomeMessage.ChangeColor(colorStart,0.05f,ChangeType.StartToEnd);
			mWelcomeMessage.ChangeScale(new Vector3(10f,10f,1f),0.05f,ChangeType.StartToEnd);
			mWelcomeMessage.ChangePosition(new Vector3((1024f-mWelcomeMessage.Width)*0.5f,730f,mWelcomeMessage.Depth),0.05f,ChangeType.StartToEnd);
			
			IsNotWelc = true;
			IsWelc = false;
		}
		else
			mWelcomeMessage.Position = new Vector3((1024f-mWelcomeMessage.Width)*0.5f,730f,mWelcomeMessage.Depth);
		
		// The text is rebuilt every frame, so a profile switched in the profiles window shows at
		// once.
		mWelcomeMessage.Text = GameRoot.Texts.GetString(50015) + GameRoot.Profiles.CurrentName;
		if( GameRoot.Profiles.Current != null )
		{
			var btn = GetButton("AwardsButton");
			if( GameRoot.Profiles.Current.Trophy.Count > 0 )
			{
				// The chest plays forward only from frame 0. OnFinish pins it on its last frame,
				// so later frames skip replaying it.
				if( Chest.Frame < 1 )
				{
					var key = Chest.Play(ChangeType.StartToEnd);
					if( key != null )
						key.OnFinish = delegate
						{ Chest.Frame = Chest.FramesCount; };
				}
				
				// The three button flags change only when the state differs, so this is not
				// repeated each frame.
				if( !btn.Enabled )
				{
					btn.Enabled = true;
					btn.Visible = true;
					btn.Active = true;
				}
			}
			else
			{
				// With no trophies, an open chest plays backwards and is pinned back to frame 0.
				if( GameRoot.Profiles.Current.Trophy.Count < 1 && Chest.Frame > 0 )
				{
					var key = Chest.Play(ChangeType.EndToStart);
					if( key != null )
						key.OnFinish = delegate
						{ Chest.Frame = 0; };
				}
				
				if( btn.Enabled )
				{
					btn.Enabled = false;
					btn.Visible = false;
					btn.Active = false;
				}
			}
		}
	}
	
	public static MainMenu Create(GameObject parent, DynamicScene.CrossSceneEffect effect)
	{
		// Sets en-US as the culture for this thread's culture-sensitive formatting and parsing.
		Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
		
		GameObject _gameObject = new GameObject();
		_gameObject.transform.parent = parent.transform;
		MainMenu mainmenu = _gameObject.AddComponent<MainMenu>();
		// If scene setup fails, the object is destroyed and null is returned, so callers must
		// check the result.
		if( !mainmenu.Initialize(null, null, "MainMenu/mainmenu_scene", effect, true) )
		{
			Logger.Message("MainMenu create error");
			GameObject.DestroyImmediate(_gameObject);
			return null;
		}
		
		
		
		mainmenu.mWelcomeMessage = TextLabel.Create(_gameObject, "default", "red");
		mainmenu.DepthInc();
		// DepthInc raises MaxDepth, so the label sits above every scene sprite.
		mainmenu.mWelcomeMessage.Depth = mainmenu.MaxDepth;
		mainmenu.mWelcomeMessage.TextSize = 10f;
		mainmenu.mWelcomeMessage.name = "WelcomeString";
		// colorStart keeps the label's own color so the hover-leave branch in Update can restore
		// it. colorChange is the hover tint.
		mainmenu.colorStart = mainmenu.mWelcomeMessage.MainColor;
		mainmenu.colorChange = new Color(1f,200/255f,0f);
		mainmenu.positionStart = mainmenu.mWelcomeMessage.Position;
		mainmenu.positionChange = mainmenu.mWelcomeMessage.Position;
		mainmenu.positionChange = new Vector3(mainmenu.mWelcomeMessage.Position.x,mainmenu.mWelcomeMessage.Position.y+10f,1f);
		mainmenu.mWelcomeMessage.Text = GameRoot.Texts.GetString(50015) + GameRoot.Profiles.CurrentName;
		// Centers the label on a 1024-wide layout. For example, width 300 gives x = 362.
		mainmenu.mWelcomeMessage.Position = new Vector3( (1024 - mainmenu.mWelcomeMessage.Width) * 0.5f, 730f, mainmenu.mWelcomeMessage.Depth );
		
		// If a button lookup throws, the exception is logged and the handlers after it stay
		// unassigned.
		try
		{
			mainmenu.GetButton("PlayNewGameButton").OnPress = mainmenu.PlayNewGameButtonPress;
			mainmenu.GetButton("ProfilesButton").OnPress = mainmenu.ProfilesButtonPress;
			mainmenu.GetButton("OptionsButton").OnPress = mainmenu.OptionsButtonPress;
			mainmenu.GetButton("ExitButton").OnPress = mainmenu.ExitButtonPress;
			mainmenu.GetButton("AwardsButton").OnPress = delegate { TrophyCreate(mainmenu); };
		}
		catch(Exception ex)
		{
			Logger.Message(ex.ToString());
		}
		
		mainmenu.Chest = mainmenu.GetSprite("Chest");
		// Starting closed lets Update play the opening animation on the first frame when the
		// profile has trophies.
		mainmenu.Chest.Frame = 0;
		
		
		GameRoot.SoundSystem.StopAllSound();
		GameRoot.SoundSystem.BackSoundEnabled = false;
		
		GameRoot.SoundSystem.PlayMusick("fon_hidden");
		GameRoot.SoundSystem.PlayInterNoise("intershum_more");
		
		// Hides the awards button up front so it does not show for one frame before Update hides
		// it.
		if(GameRoot.Profiles.Current != null && GameRoot.Profiles.Current.Trophy.Count < 1)
		{
			mainmenu.GetButton("AwardsButton").Enabled = false;
			mainmenu.GetButton("AwardsButton").Visible = false;
			mainmenu.GetButton("AwardsButton").Active = false;
		}
		
		mainmenu.ActionProcessing(String.Empty);
		
		// Destroys any video object still held by the camera's CameraScript.
		GameObject mainCam = GameObject.Find("MainCamera");
		if(mainCam != null)
		{
			CameraScript cam = mainCam.GetComponent<CameraScript>();
			
			if(cam.Video != null)
			{
				GameObject.DestroyImmediate(cam.Video, true);
			}
			
		}
		
		mainmenu.Show(0.2f);
		return mainmenu;
	}
	
	private static void TrophyCreate(MainMenu mainmenu)
	{
		// The trophy room is created as a child of the menu and faded in over one second.
		TrophyRoom trophyRoom = TrophyRoom.Create(mainmenu, String.Empty, DynamicScene.CrossSceneEffect.None);
		trophyRoom.Show(1f);
	}
	
	/// <summary>
	/// Shows the time-choice window only when the current profile's Level is below 0, and then
	/// returns true. Both of its buttons re-enter PlayNewGameButtonPress.
	/// </summary>
	private bool AskGameplayType()
	{
		if( GameRoot.Profiles.Current.Level < 0)
		{
			aTimeWnd = AskTimeWindow.Create(this, DynamicScene.CrossSceneEffect.Dark);
			aTimeWnd.GetButton("OkButton").OnPress += PlayNewGameButtonPress;
			aTimeWnd.GetButton("NoButton").OnPress += PlayNewGameButtonPress;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Profiles are saved before anything else. In EngGameMode a replay window asks first, and Yes
	/// clears the mode before starting.
	/// </summary>
	private void PlayNewGameButtonPress()
	{
		GameRoot.Profiles.Save();
		
		if( !MapScene.EngGameMode ) PlayNewGame();
		else
		{
			RePlayWindow reWnd = RePlayWindow.Create(this, DynamicScene.CrossSceneEffect.Dark);
			
			reWnd.GetButton("NoButton").OnPress += delegate
			{ reWnd.DestroyImmediate(); };
			reWnd.GetButton("YesButton").OnPress += delegate
			{
				reWnd.DestroyImmediate();
				MapScene.EngGameMode = false;
				PlayNewGame();
			};
		}
	}
	
	/// <summary>
	/// The first pass with no gameplay chosen may open the time window, then marks the choice as
	/// made and returns. When a time-window button re-enters through PlayNewGameButtonPress,
	/// GameplaySelected is true, so control reaches ScenarioProgress.
	/// </summary>
	private void PlayNewGame()
	{
		if(!GameRoot.Profiles.Current.GameplaySelected)
		{
			if(AskGameplayType())
			{
				GameRoot.Profiles.Current.GameplaySelected = true;
				GameRoot.Profiles.Save();
				return;
			}
			else
			{
				// No time window is needed, so any earlier one is removed.
				if( aTimeWnd != null ) aTimeWnd.Destroy(0f);
			}
		}
		GameRoot.SoundSystem.StopAllSound();
		GameRoot.ScenarioProgress();
	}
	
	private void ProfilesButtonPress()
	{
		// When the profiles window closes, the awards button is shown if the chosen profile has
		// trophies. Hiding it for a profile without trophies is left to Update.
		ProfWnd = ProfilesWindow.Create(this, DynamicScene.CrossSceneEffect.Dark);
		ProfWnd.OnDestroyDelegate += delegate
		{
			if(GameRoot.Profiles.Current != null && GameRoot.Profiles.Current.Trophy.Count > 0)
			{
				GetButton("AwardsButton").Enabled = true;
				GetButton("AwardsButton").Visible = true;
				GetButton("AwardsButton").Active = true;
			}
		};
	}
	
	private void OptionsButtonPress()
	{
		OptWnd = OptionsWindow.Create(this, DynamicScene.CrossSceneEffect.Dark);
	}
	
	private void ExitButtonPress()
	{
		AskExit.Create(this, DynamicScene.CrossSceneEffect.Dark);
	}
}
