/*
 * Shows the trophy room, where trophies 1 to 12 are sprites named by their number and are visible
 * when the current profile owns them. AddTrophy records a new trophy in TrophyAdd after copying
 * the already owned ones into OldState. Create then keeps that trophy hidden while ShowStart opens
 * a description popup for it. Update, finding the trophy missing from OldState, hooks the popup's
 * destroy callback to fade it in with particles. Update also enlarges hovered trophies, opens a
 * popup on click, and leaves through BackButtonPress on Escape, which clears TrophyAdd.
 */
#region Usings
using UnityEngine;
using System.Collections.Generic;
#endregion

public class TrophyRoom : Window
{

	/// <summary>
	/// Static, so it outlives any single room: the trophy ids whose arrival has been handled. An
	/// owned id missing here is treated as new.
	/// </summary>
	static List<int> OldState = new List<int>();
	/// <summary>
	/// Static popup shared by ShowStart, Update and the OK handlers; while it is non-null, the
	/// trophy sprites are disabled.
	/// </summary>
	static Window DescWindow = null;

	bool CheckNew = false;

	#region Methods

	/// <summary>
	/// Id of the trophy just awarded, or 0 when there is none; AddTrophy sets it, and
	/// BackButtonPress clears it.
	/// </summary>
	public static int TrophyAdd = 0;

	public static TrophyRoom Create( DynamicScene parent,
		string ActionString, DynamicScene.CrossSceneEffect effect )
	{
		GameObject newObject = new GameObject();

		if( parent != null )
			newObject.transform.parent = parent.transform;

		TrophyRoom trophyRoom = newObject.AddComponent<TrophyRoom>();

		if( !trophyRoom.Initialize( 
			parent, null, "Trophy Room/scene", effect, true ) )
		{
			Logger.Message( "Error create hidden scene Trophy Room" );
			GameObject.DestroyImmediate( newObject );
			return null;
		}

		trophyRoom.GetButton( "BackButton" ).OnPress = trophyRoom.BackButtonPress;
		trophyRoom.Show( 1 );

		//Показ

		for( int i = 1; i < 13; i++ )
		{
			Sprite sprite = trophyRoom.GetSprite( i.ToString() );
			if( sprite != null )
			{
				sprite.Visible = false;
				// Just-awarded trophy stays hidden here so the fade-in set up in Update can reveal
				// it.
				if( GameRoot.Profiles.Current.Trophy.Contains( i ) )
				{
					if( TrophyAdd != i )
					{
						sprite.Visible = true;
					}
					else
					{
						sprite.Visible = false;
					}
				}
			}
		}

		//показ помощи по трофеям
		if( !GameRoot.Profiles.Current.TrophyHelp )
		{
			trophyRoom.dlg = GameRoot.Dialogs.Create( 301, -1 );
			trophyRoom.dlg.Show( trophyRoom );
			GameRoot.Profiles.Current.TrophyHelp = true;
			GameRoot.Profiles.Save();

			trophyRoom.ShowStart();
		}
		else
		{
			trophyRoom.ShowStart();
		}



		trophyRoom.ActionProcessing( ActionString );
		trophyRoom.Show( 0.3f );

		GameRoot.SoundSystem.PlaySound( "trophyShow" );

		return trophyRoom;
	}
	Dialog dlg;

	/// <summary>
	/// With a pending trophy, opens its description popup. The popup holds heading text 50003, the
	/// trophy sprite scaled 0.9 and turned 64 degrees, and description string 900 + id (907 for
	/// trophy 7) wrapped into BackImage. It starts hidden, and Update shows it once the room is
	/// enabled. Exceptions are logged, not rethrown, so Create continues after a failure here.
	/// </summary>
	void ShowStart()
	{
		try
		{
			if( TrophyAdd > 0 )
			{
				Enabled = false;
				DescWindow = CreateWindow( this, "Panels/trophy_description", DynamicScene.CrossSceneEffect.None, false );
				DescWindow.Visible = false;
				DescWindow.GetButton( "OkButton" ).TextColorTrue = new Color( 1, 0.9019608f, 0, 1 );

				TextLabel text = TextLabel.Create( DescWindow.gameObject, "default", "red" );
				text.TextSize = 8;
				text.Text = GameRoot.Texts.GetString( 50003 );
				text.Position = new Vector3( 430, 520, 0 );
				text.Depth = -2;

				Sprite trophy = Sprite.Create( DescWindow.gameObject, name, TrophyAdd.ToString() );
				trophy.Position = new Vector3( 512, 415 );
				trophy.Scale = new Vector3( 0.9f, 0.9f, 1 );
				trophy.Depth = -2;
				trophy.Angles = new Vector3( 0, 0, 64 );
				GameRoot.Texts.SplitString( 
					DescWindow.GetSprite( "BackImage" ), 10, -90, 410, 270, 8, GameRoot.Texts.GetString( 900 + TrophyAdd ), TextAlignment.Center );
				DescWindow.ActionProcessing( string.Empty );
				if( DescWindow != null && DescWindow.GetButton( "OkButton" ) != null )
				{
					DescWindow.GetButton( "OkButton" ).OnPress = delegate()
					{
						if( DescWindow != null )
						{
							DescWindow.DestroyImmediate();
						}
						// Once destroyed, DescWindow compares equal to null, as Unity objects do,
						// which lets Update re-enable the trophy sprites.
						Enabled = true;
					};
				}
			}
		}
		catch( System.Exception e )
		{
			Logger.Message( e.ToString() );
		}
	}

	private void BackButtonPress()
	{
		Enabled = false;
		TrophyAdd = 0;
		Destroy( 1 );
	}

	/// <summary>
	/// Returns false for a trophy already owned. Otherwise it copies every owned id into OldState,
	/// so the new id is the only owned one missing there, then adds it and sets TrophyAdd. Owning 1
	/// and 4, AddTrophy(7) puts 1 and 4 in OldState, owns 1, 4 and 7, and sets TrophyAdd to 7.
	/// </summary>
	public static bool AddTrophy( int trophy )
	{
		TrophyAdd = 0;
		if( !GameRoot.Profiles.Current.Trophy.Contains( trophy ) )
		{
			for( int i = 0; i < GameRoot.Profiles.Current.Trophy.Count; i++ )
			{
				if( !OldState.Contains( GameRoot.Profiles.Current.Trophy[i] ) )
				{
					OldState.Add( GameRoot.Profiles.Current.Trophy[i] );
				}
			}
			GameRoot.Profiles.Current.Trophy.Add( trophy );

			TrophyAdd = trophy;
			return true;
		}
		return false;
	}


	#endregion

	#region Unity Events
	void Update()
	{

		// Enabled is recomputed here every frame from dlg alone, so a false set when a popup opens
		// lasts only until the next frame. An open popup blocks the trophies through DescWindow
		// being non-null instead.
		if( dlg != null )
		{
			Enabled = false;
		}
		else
		{
			Enabled = true;
		}


		if( DescWindow != null )
		{
			// Popup is visible only while the room is enabled, so it stays hidden behind the help
			// dialog.
			DescWindow.Visible = Enabled;
		}
		// When UpdateChanger returns false, the rest of the frame is skipped, Escape handling
		// included.
		if( !UpdateChanger() )
		{
			return;
		}
		if( GetButton( "OkButton" ) != null )
		{
			GetButton( "OkButton" ).Enabled = Enabled;
		}
		for( int i = 0; i < 13; i++ )
		{
			if( GameRoot.Profiles.Current.Trophy.Contains( i ) )
			{
				if( DescWindow != null )
				{
					GetSprite( i.ToString() ).Enabled = false;
				}
				else
				{
					GetSprite( i.ToString() ).Enabled = true;
				}
			}
		}

		// Each owned id missing from OldState is added once. If a popup is open, its destroy
		// callback fades the TrophyAdd sprite from transparent to white over one second and emits
		// particles that are removed two seconds later. Unowned ids have their sprites hidden.
		if( !CheckNew )
			{

				CheckNew = false;
				for( int i = 1; i < 13; i++ )
				{
					if( GameRoot.Profiles.Current.Trophy.Contains( i ) )
					{
						if( !OldState.Contains( i ) )
						{
							OldState.Add( i );

							Sprite trophy = GetSprite( TrophyAdd.ToString() );
							if( DescWindow != null )
							{
								// += adds this handler alongside any the popup already has.
								DescWindow.OnDestroyDelegate += delegate()
								{
									trophy.Visible = true;
									trophy.MainColor = new Color( 0, 0, 0, 0 );
									trophy.ChangeColor( new Color( 1, 1, 1, 1 ), 1, ChangeType.StartToEnd );
									ParticlesEmitter pe = ParticlesEmitter.Create( gameObject, "artefact1" );
									pe.Position = trophy.Position;

									TimeBomb.Create( GameRoot.Instance.gameObject, 2 ).OnTime = delegate()
									{
										pe.Destroy( 1 );
									};

								};	

							}
						}
					}
					else
					{
						Sprite trophy = GetSprite( i.ToString() );
						if( trophy )
						{
							trophy.Visible = false;
						}

					}
				}
			}

		if( Input.GetKeyDown( KeyCode.Escape ) )
		{
			BackButtonPress();
		}
			for( int i = 1; i < 13; i++ )
			{
				if( GameRoot.Profiles.Current.Trophy.Contains( i ) )
				{
					{
						Sprite trophy = GetSprite( i.ToString() );

						if( trophy != null && trophy.Visible )
						{
							if( trophy.MouseOver )
							{
								trophy.Scale = new Vector3( 1.2f, 1.2f, 1 );

								// Clicks are ignored while the sprite is still fading in. The
								// click popup uses the Dark effect and shows description 900 + i
								// for the clicked trophy.
								if( Input.GetMouseButtonDown( 0 ) && !trophy.IsColorChanged )
								{
									{
										Enabled = false;
										DescWindow = CreateWindow( this, "Panels/trophy_description", DynamicScene.CrossSceneEffect.Dark, false );
										DescWindow.Visible = false;
										DescWindow.GetButton( "OkButton" ).OnPress = delegate()
										{
											DescWindow.DestroyImmediate();
											Enabled = true;
										};
										DescWindow.GetButton( "OkButton" ).TextColorTrue = new Color( 1, 0.9019608f, 0, 1 );


										TextLabel text = TextLabel.Create( DescWindow.gameObject, "default", "red" );
										text.TextSize = 8;
										text.Text = GameRoot.Texts.GetString( 50003 );
										text.Position = new Vector3( 430, 520, 0 );
										text.Depth = -2;

										
										Sprite trophySprite = Sprite.Create( DescWindow.gameObject, name, i.ToString() );
										trophySprite.Position = new Vector3( 512, 415 );
										trophySprite.Depth = -2;
										trophySprite.Angles = new Vector3( 0, 0, 64 );
										GameRoot.Texts.SplitString( 
										    DescWindow.GetSprite( "BackImage" ), 10, -90, 410, 270, 8, GameRoot.Texts.GetString( 900 + i ), TextAlignment.Center );
										DescWindow.ActionProcessing( string.Empty );
									}
								}
							}
							else
							{
								trophy.Scale = new Vector3( 1f, 1f, 1 );							
							}
						}
					}
				}
			}
	}

	#endregion
}
