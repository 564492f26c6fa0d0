/*
 * Runs the artefact shop, which has five slots, each with a price in mPrices, a buy button, a
 * lock, a mask, an artefact sprite and a price label. Create builds the window and top panel and
 * wires the buttons. ShowShop then sets every slot from the profile as owned, affordable or
 * masked, and its result decides which help dialogs open after two short timers. Buy deducts the
 * price, records the artefact, saves, and calls CloseNoMoney to slide masks back over slots the
 * remaining money no longer covers. Update gates the back button on open dialogs and the startup
 * timer, and handles hover and click on artefacts.
 */
#region Usings
using UnityEngine;
using System.Collections.Generic;
#endregion

public class Shop : Window
{
	#region Methods
	private UpPanel mUpPanel;
	private Dialog dlg;
	private Dialog dlg2;
	private TimeBomb mBackDelay;
	/// <summary>
	/// When true, BackPress clears it and advances the level and scenario on leaving.
	/// </summary>
	public static bool FromChapter = false;

	/// <summary>
	/// Prices by slot, with index 0 for artefact 1 through index 4 for artefact 5. Every
	/// affordability check compares ResourcesCount minus the price with zero, so an exact balance
	/// counts as affordable.
	/// </summary>
	public static int[] mPrices = new int[] { 5000, 25000, 50000, 75000, 100000 };

	/// <summary>
	/// Horizontal step per slot for the price and sold labels. Each x multiplies the slot index by
	/// that slot's own entry rather than summing the steps.
	/// </summary>
	private static int[] mPosInc = new int[] { 145, 150, 150, 151, 152 };

	/// <summary>
	/// Price label per slot index 0..4. An entry is set to null once its label is destroyed for an
	/// owned artefact but stays in the list, so indexes keep matching slots.
	/// </summary>
	List<TextLabel> mPriseTexts = new List<TextLabel>();

	public static Shop Create( DynamicScene callScene,
		string ActionString, DynamicScene.CrossSceneEffect effect )
	{
		GameObject newObject = new GameObject();
		Shop shopScene = newObject.AddComponent<Shop>();

		if( !shopScene.Initialize( 
			callScene, null, "Shop/scene", effect, true ) )
		{
			Logger.Message( "Error create Shop" );
			GameObject.DestroyImmediate( newObject );
			return null;
		}
		// Buy buttons start inactive; ShowShop activates only the affordable ones.
		shopScene.GetButton( "BuyButton1" ).Active = false;
		shopScene.GetButton( "BuyButton2" ).Active = false;
		shopScene.GetButton( "BuyButton3" ).Active = false;
		shopScene.GetButton( "BuyButton4" ).Active = false;
		shopScene.GetButton( "BuyButton5" ).Active = false;

		//Create UpPanel
		shopScene.mUpPanel = UpPanel.Create( shopScene, string.Empty, 5, DynamicScene.CrossSceneEffect.None );
		shopScene.Enabled = true;
		// Panel is set to MaxDepth both before and after DepthInc, so it ends at the depth
		// DepthInc produces.
		shopScene.mUpPanel.Depth = shopScene.MaxDepth;
		shopScene.mUpPanel.GetButton( "MenuButton" ).OnPress += shopScene.ExitInMenu;
		shopScene.mUpPanel.mEndTimePulse = 0;
		shopScene.DepthInc();
		shopScene.mUpPanel.Depth = shopScene.MaxDepth;
		// Assignment rather than += replaces any earlier press handler on the back button.
		shopScene.GetButton( "BackButton" ).OnPress = shopScene.BackPress;

		shopScene.GetButton( "BuyButton1" ).OnPress += delegate()
		{
			shopScene.Buy( 1 );
		};

		shopScene.GetButton( "BuyButton2" ).OnPress += delegate()
		{
			shopScene.Buy( 2 );
		};
		shopScene.GetButton( "BuyButton3" ).OnPress += delegate()
		{
			shopScene.Buy( 3 );
		};
		shopScene.GetButton( "BuyButton4" ).OnPress += delegate()
		{
			shopScene.Buy( 4 );
		};
		shopScene.GetButton( "BuyButton5" ).OnPress += delegate()
		{
			shopScene.Buy( 5 );
		};

		// Hides every artefact and buy button so that ShowShop alone decides what each slot
		// reveals.
		for( int i = 1; i < 6; i++ )
		{
			shopScene.GetSprite( "Artefact" + i ).Visible = false;
			shopScene.GetButton( "BuyButton" + i ).Visible = false;
		}
		// Back stays disabled for one second; Update also keeps it disabled while mBackDelay or
		// either dialog field is non-null.
		shopScene.GetButton( "BackButton" ).Enabled = false;
		shopScene.mBackDelay = TimeBomb.Create( GameRoot.Instance.gameObject, 1.0f );
		shopScene.mBackDelay.OnTime += delegate()
		{		
			shopScene.GetButton( "BackButton" ).Enabled = true;
		};




		bool canBay = shopScene.ShowShop();

		for( int i = 0; i < 5; i++ )
		{							
			TextLabel priceText = TextLabel.Create( newObject, "default", "yellow" );
			priceText = TextLabel.Create( newObject, "default", "yellow" ); 
			priceText.name = "Price" + i; 
			priceText.TextSize = 6; 
			priceText.Text = "$ " + mPrices[i]; 
			// Price x = 184 + i * mPosInc[i] - 6; for slot index 2 that is 184 + 300 - 6 = 478, at
			// y 566.
			priceText.Position = new Vector3( 184 + i * mPosInc[i] - 6, 566, 0 );
			priceText.Depth = -15;
			shopScene.mPriseTexts.Add( priceText );
		}

		for( int i = 0; i < 5; i++ )
		{							
			// Owned artefacts get a sold label, for slot index 2 at x = 162 + 300 + 12 = 474, and
			// lose their price label.
			if( GameRoot.Profiles.Current.Artefacts[i] )
			{
				TextLabel sold = TextLabel.Create( newObject, "default", "yellow" );
				sold.name = "Sold";
				sold.TextSize = 6;
				sold.Text = GameRoot.Texts.GetString( 50014 );
				sold.Position = new Vector3( 162 + i * mPosInc[i] + 12, 570, 0 );
				sold.Depth = -15;

				if( shopScene.mPriseTexts[i] != null )
				{
					shopScene.mPriseTexts[i].DestroyImmediate();
					shopScene.mPriseTexts[i] = null;
				}
			}
		}

		GameRoot.SoundSystem.StopAllSound( 0 );
		GameRoot.SoundSystem.BackSoundEnabled = true;
		GameRoot.SoundSystem.PlayBackSound();

		shopScene.ActionProcessing( ActionString );

		// ActionProcessing runs now and again 0.2 seconds later. After another 0.3 seconds, a
		// first visit shows help dialog 124 and sets ShowShopHelp, then chains dialog 300 after it
		// if nothing is affordable. Later visits show dialog 300 directly if nothing is
		// affordable.
		TimeBomb.Create( GameRoot.Instance.gameObject, 0.2f ).OnTime = delegate()
		{
			shopScene.ActionProcessing( ActionString );

			TimeBomb.Create( GameRoot.Instance.gameObject, 0.3f ).OnTime = delegate()
			{
				if( !GameRoot.Profiles.Current.ShowShopHelp )
				{

					shopScene.dlg = GameRoot.Dialogs.Create( 124, -1 );
					shopScene.dlg.Show( shopScene );

					GameRoot.Profiles.Current.ShowShopHelp = true;

					if( !canBay )
					{
						shopScene.dlg.OnFinish = delegate()
						{
							shopScene.dlg2 = GameRoot.Dialogs.Create( 300, -1 );
							shopScene.dlg2.Show( shopScene );
						};
					}
				}
				else if( !canBay )
				{
					shopScene.dlg2 = GameRoot.Dialogs.Create( 300, -1 );
					shopScene.dlg2.Show( shopScene );

				}
			};

		};



		shopScene.Show( 0.5f );
		return shopScene;
	}
	private void BackPress()
	{		
		UpPanel.ResetResources = true;

		DestroyImmediate();
		// Only when the shop was opened from a chapter does leaving clear FromChapter and call
		// IncLevel and ScenarioProgress, so this happens once per such visit.
		if( FromChapter )
		{
			FromChapter = false;

			GameRoot.IncLevel();
			GameRoot.ScenarioProgress();
		}
	}
	/// <summary>
	/// Sets each slot from the profile and returns true if any unowned artefact is affordable. An
	/// owned slot shows the greyed artefact with no lock, mask or button. An affordable slot shown
	/// for the first time (ShowArtefactInShop false) slides its mask up 197 over 1.5 s with a sound
	/// and sets the flag; on later calls the mask is hidden at once. Otherwise the button shows
	/// inactive under the mask. With 30000 resources, slots 1 and 2 open and 3 to 5 stay masked.
	/// </summary>
	private bool ShowShop()
	{
		bool canBuy = false;

		for( int i = 1; i < 6; i++ )
		{
			Sprite lockSprite = GetSprite( "Lock" + i );
			WinButton button = GetButton( "BuyButton" + i );
			Sprite mask = GetSprite( "Mask" + i );		
			Sprite artefact = GetSprite( "Artefact" + i );
			// Sprite and button names are 1-based while the profile arrays are 0-based, hence i -
			// 1.
			if( GameRoot.Profiles.Current.Artefacts[i - 1] )
			{
				lockSprite.Visible = false;
				button.Visible = false;
				button.Active = false;
				mask.Visible = false;
				artefact.Visible = true;
				artefact.MainColor = new Color( 0.6f, 0.6f, 0.6f, 1 );
			}
			else if( GameRoot.Profiles.Current.ResourcesCount - mPrices[i - 1] >= 0 )
			{
				if( !GameRoot.Profiles.StaticGlobal.ShowArtefactInShop[i - 1] )
				{
					lockSprite.Visible = false;
					artefact.Visible = true;
					button.Visible = true;
					button.Active = true;
					Vector3 newPos = ( mask.Position - new Vector3( 0, 197, 0 ) );
					mask.ChangePosition( newPos, 1.5f, ChangeType.StartToEnd );
					GameRoot.SoundSystem.PlaySound( "shop" );

					// Flag is kept on StaticGlobal, not on the current profile; while set, the
					// slide-up animation is skipped until CloseNoMoney clears it.
					GameRoot.Profiles.StaticGlobal.ShowArtefactInShop[i - 1] = true;

				}
				else
				{
					lockSprite.Visible = false;
					mask.Visible = false;
					artefact.Visible = true;
					button.Visible = true;
					button.Active = true;
				}
				canBuy = true;
			}
			else
			{
				button.Visible = true;
				button.Active = false;
				mask.Visible = true;
			}
		}
		return canBuy;
	}

	public void ExitInMenu()
	{		
		// Saves the profile before the exit prompt opens, whatever the prompt's outcome.
		GameRoot.Profiles.Save();
		AskExitMenu askExit = AskExitMenu.Create( this, DynamicScene.CrossSceneEffect.Dark );
		askExit.Depth = -10f;
	}

	/// <summary>
	/// Reverses ShowShop's reveal for slots that are unaffordable, unowned and flagged as revealed.
	/// It hides the button, slides the mask down 197 over 1.5 s, shows the lock when the slide
	/// ends, plays a sound and clears the flag. With 30000, buying slot 2 leaves 5000; slot 1 stays
	/// open because 5000 - 5000 is not below zero.
	/// </summary>
	void CloseNoMoney()
	{
		for( int i = 1; i < 6; i++ )
		{
			Sprite lockSprite = GetSprite( "Lock" + i );
			WinButton button = GetButton( "BuyButton" + i );
			Sprite mask = GetSprite( "Mask" + i );			
			Sprite artefact = GetSprite( "Artefact" + i );

			if( GameRoot.Profiles.Current.ResourcesCount - mPrices[i - 1] < 0 && !GameRoot.Profiles.Current.Artefacts[i - 1] &&
				GameRoot.Profiles.StaticGlobal.ShowArtefactInShop[i - 1] )
			{				
				artefact.Visible = true;
				button.Visible = false;
				button.Active = false;
				Vector3 newPos = ( mask.Position + new Vector3( 0, 197, 0 ) );

				// lockSprite is declared inside the loop body, so each callback captures its own
				// slot's lock.
				mask.ChangePosition( newPos, 1.5f, ChangeType.StartToEnd ).OnFinish = delegate()
				{
					lockSprite.Visible = true;
				};

				GameRoot.SoundSystem.PlaySound( "shop" );
				GameRoot.Profiles.StaticGlobal.ShowArtefactInShop[i - 1] = false;
			}

		}
	}

	/// <summary>
	/// index is 1-based, and any value outside 1..5 throws at the price lookup. An unaffordable
	/// index returns with nothing changed.
	/// </summary>
	public void Buy( int index )
	{
		if( GameRoot.Profiles.Current.ResourcesCount - mPrices[index - 1] < 0 )
		{
			return;
		}

		for( int i = 1; i < 6; i++ )
		{
			if( i == index )
			{
				WinButton button = GetButton( "BuyButton" + i );
				button.Visible = false;


				TextLabel sold = TextLabel.Create( this.gameObject, "default", "yellow" );
				sold.name = "Sold";
				sold.TextSize = 6;
				sold.Text = GameRoot.Texts.GetString( 50014 );
				// Sold label here uses +10 and y 572, against +12 and y 570 in Create; for slot 2
				// that gives x = 162 + 150 + 10 = 322.
				sold.Position = new Vector3( 162 + ( i - 1 ) * mPosInc[i - 1] + 10 , 572, 0 );
				sold.Depth = -15;

				if( mPriseTexts[i - 1] != null )
				{
					mPriseTexts[i - 1].DestroyImmediate();
					mPriseTexts[i - 1] = null;
				}

				// Price comes off both the profile and Match3Scene.GoldCount. AddArtefact gets the
				// 1-based index, while Artefacts and IsArtefact take i - 1.
				GameRoot.Profiles.Current.ResourcesCount -= mPrices[index - 1];
				Match3Scene.GoldCount -= mPrices[index - 1];
				GameRoot.Profiles.AddArtefact( i );
				GameRoot.Profiles.Current.Artefacts[i - 1] = true;

				{
					GameRoot.Profiles.IsArtefact[i - 1] = true;
				}

				// Saves the purchase before CloseNoMoney re-masks the slots that are now too
				// expensive.
				GameRoot.Profiles.Save();
				GetSprite( "Artefact" + i ).MainColor = new Color( 0.6f, 0.6f, 0.6f, 1 );
				CloseNoMoney();
			}
		}
	}
	#endregion

	#region Unity Events
	void Update()
	{
		// Back is enabled only when both dialog fields and the startup timer field are null.
		if( dlg != null || dlg2 != null || mBackDelay != null )
		{
			GetButton( "BackButton" ).Enabled = false;
		}
		else
		{
			GetButton( "BackButton" ).Enabled = true;
		}
		// Top panel mirrors this window's Enabled every frame.
		mUpPanel.Enabled = Enabled;
		Sprite spr;

		// For each artefact, hovering over a visible, unowned one plays its animation. A click on
		// any visible one opens its dialog, numbered 125 for artefact 1 up to 129 for artefact 5.
		spr = GetSprite( "Artefact1" );
		if( spr.MouseOver && spr.Visible )
		{
			if( !GameRoot.Profiles.Current.Artefacts[0] )
			{
				spr.Play( ChangeType.StartToEnd );
			}
			if( Input.GetMouseButtonDown( 0 ) )
			{
				GameRoot.Dialogs.Create( 125, -1 ).Show( this );
			}
		}

		spr = GetSprite( "Artefact2" );
		if( spr.MouseOver && spr.Visible )
		{
			if( !GameRoot.Profiles.Current.Artefacts[1] )
			{
				spr.Play( ChangeType.StartToEnd );
			}
			if( Input.GetMouseButtonDown( 0 ) )
			{
				GameRoot.Dialogs.Create( 126, -1 ).Show( this );
			}
		}

		spr = GetSprite( "Artefact3" );
		if( spr.MouseOver && spr.Visible )
		{
			if( !GameRoot.Profiles.Current.Artefacts[2] )
			{
				spr.Play( ChangeType.StartToEnd );
			}
			if( Input.GetMouseButtonDown( 0 ) )
			{
				GameRoot.Dialogs.Create( 127, -1 ).Show( this );
			}
		}

		spr = GetSprite( "Artefact4" );
		if( spr.MouseOver && spr.Visible )
		{
			if( !GameRoot.Profiles.Current.Artefacts[3] )
			{
				spr.Play( ChangeType.StartToEnd );
			}
			if( Input.GetMouseButtonDown( 0 ) )
			{
				GameRoot.Dialogs.Create( 128, -1 ).Show( this );
			}
		}

		spr = GetSprite( "Artefact5" );
		if( spr.MouseOver && spr.Visible )
		{
			if( !GameRoot.Profiles.Current.Artefacts[4] )
			{
				spr.Play( ChangeType.StartToEnd );
			}
			if( Input.GetMouseButtonDown( 0 ) )
			{
				GameRoot.Dialogs.Create( 129, -1 ).Show( this );
			}
		}
	}
	#endregion
}
