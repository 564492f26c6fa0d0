/*
 * Builds and runs a scrolling credits screen. Create loads the window layout and splits a
 * pipe-separated string of localized lines into one label per entry, stacked 30 units apart, then
 * wires the back button. Each frame, Update does three things: every 10 seconds it gives one of
 * six background pictures a different depth, once per second it moves every label up 25 units, and
 * it fades the backgrounds and panel to black at one height and destroys the scene at a higher
 * one. Both heights grow with the label count, so longer credits scroll for longer.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

public class CreditsScene : Window
{
	public CreditsScene()
	{
	}

	void Start()
	{
		// Fixes this thread's culture to en-US when the component starts, so culture-dependent
		// formatting here does not follow the system locale.
		System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo( "en-US" );

		Screen.showCursor = false;
	}

	/// <summary>
	/// Parse callback handed to Initialize; it accepts every node and creates no extra object.
	/// </summary>
	private bool CreditsObjectsParse( XmlNode node, GameObject parent,
		ref GameObject newObject )
	{
		return true;
	}

	List<TextLabel> creditsTextsList = new List<TextLabel>(); 
	
	Sprite[] BackGround = new Sprite[6];
	TextLabel creditsText;

	float currTimePicture;
	float currTimeText;	
	
	string[] textArray ; //массив слов для креди

	/// <summary>
	/// Being a field initializer, this runs when AddComponent creates the component, so
	/// GameRoot.Texts must be loaded by then. Each "\r\n" between two bars becomes its own
	/// two-character entry, which survives the length filter in Create and shows as a blank spacer
	/// row.
	/// </summary>
	string TEXT =
GameRoot.Texts.GetString( 50059 ) + "|" + GameRoot.Texts.GetString( 50069 ) + "|\r\n|" + GameRoot.Texts.GetString( 50060 ) + "|" +
GameRoot.Texts.GetString( 50070 ) + "|\r\n|" + GameRoot.Texts.GetString( 50061 ) + "|" + GameRoot.Texts.GetString( 50071 ) + "|\r\n|" +
GameRoot.Texts.GetString( 50062 ) + "|" + GameRoot.Texts.GetString( 50072 ) + "|\r\n|" + GameRoot.Texts.GetString( 50063 ) + "|" +
GameRoot.Texts.GetString( 50073 ) + "|" + GameRoot.Texts.GetString( 50074 ) + "|\r\n|" + GameRoot.Texts.GetString( 50064 ) + "|" +
GameRoot.Texts.GetString( 50075 ) + "|" + GameRoot.Texts.GetString( 50076 ) + "|" + GameRoot.Texts.GetString( 50077 ) + "|" +
GameRoot.Texts.GetString( 50078 ) + "|" + GameRoot.Texts.GetString( 50079 ) + "|" + GameRoot.Texts.GetString( 50080 ) + "|" +
GameRoot.Texts.GetString( 50081 ) + "|" + GameRoot.Texts.GetString( 50082 ) + "|" + GameRoot.Texts.GetString( 50083 ) + "|" +
GameRoot.Texts.GetString( 50084 ) + "|" + GameRoot.Texts.GetString( 50085 ) + "|" + GameRoot.Texts.GetString( 50086 ) + "|" +
"\r\n|\r\n|" + GameRoot.Texts.GetString( 50065 ) + "|FFFFBZ\r\n|\r\n|" + GameRoot.Texts.GetString( 50066 ) + "|" +
GameRoot.Texts.GetString( 50087 ) + "|\r\n|" + GameRoot.Texts.GetString( 50067 ) + "|" + GameRoot.Texts.GetString( 50088 ) + "|\r\n|" +
GameRoot.Texts.GetString( 50068 ) + "|" + GameRoot.Texts.GetString( 50089 ) + "|" + GameRoot.Texts.GetString( 50090 ) + "|" +
GameRoot.Texts.GetString( 50091 ) + "|" + GameRoot.Texts.GetString( 50092 );

	public static CreditsScene Create( DynamicScene callScene,
		DynamicScene.CrossSceneEffect effect )
	{
		GameObject newObject = new GameObject();
		newObject.transform.parent = callScene.transform;
		CreditsScene creditsScene = newObject.AddComponent<CreditsScene>();

		if( !creditsScene.Initialize( 
			callScene, new ParseNodeDeledate( creditsScene.CreditsObjectsParse ),
			"Credit/scene", effect, true ) )
		{
			Logger.Message( "Error create Credits scene." );
			GameObject.DestroyImmediate( newObject );
			return null;
		}

		creditsScene.textArray = creditsScene.TEXT.Split( '|' );
		List<string> textList = new List<string>();

		for( int i = 0; i < creditsScene.textArray.GetLength( 0 ); i++ )
		{
			// Drops empty and one-character entries but keeps the spacers. A localized string that
			// came back empty or one character long would also be dropped, shifting every later
			// index and misaligning the heading indices below.
			if( creditsScene.textArray[i].Length > 1 )
			{
				textList.Add( creditsScene.textArray[i] );
			}
		
		}

		for( int i = 0; i < textList.Count; i++ )
		{			
			// Heading rows, shown in red at size 10. Traced through TEXT, they are the first entry
			// and each entry right after a spacer: 0, then 3 after the spacer at 2, and 16 after
			// the spacer at 15. The current text yields 45 entries in all.
			if( i == 0 || i == 3 || i == 6 || i == 9 || i == 12 || i == 16 || i == 31 || i == 34 || i == 37 || i == 40 )
			{
				creditsScene.creditsTextsList.Add( 
					TextLabel.Create( newObject, "default", "red" ) );
				// Exactly one label is added per pass, so creditsTextsList[i] is always the label
				// just added for textList[i].
				creditsScene.creditsTextsList[i].TextSize = 10;
			}
			else
			{
			creditsScene.creditsTextsList.Add( 
				TextLabel.Create( newObject, "default", "yellow" ) );
				creditsScene.creditsTextsList[i].TextSize = 7;
			}
			creditsScene.creditsTextsList[i].Text = textList[i];
			creditsScene.creditsTextsList[i].name = "word" + i;
			// Labels stack downward 30 units apart starting at y = -10, so label 0 sits at -10 and
			// label 44 at -1330.
			creditsScene.creditsTextsList[i].Position = new Vector3( 350, ( -10 + -30 * i ), 0 );
			creditsScene.creditsTextsList[i].Depth = -37;
		}

		// Back button and panel go to -37.1 and -37, matching the labels at -37 and apart from the
		// background pictures, which Update switches between -35 and -36.
		creditsScene.GetButton( "BackButton" ).Depth = -37.1f;
		creditsScene.GetSprite( "PanelBack" ).Depth = -37f;
		// Layout button "1" is hidden and parked off screen at (-100, -100).
		creditsScene.GetButton( "1" ).Visible = false;
		creditsScene.GetButton( "1" ).Position = new Vector3( -100, -100, 1 );
		creditsScene.GetButton( "BackButton" ).OnPress += creditsScene.OkPress;
		creditsScene.Depth = -35.1f;

		creditsScene.OnDestroyDelegate = new VoidDelegateVoid( 
			delegate()
		{
			creditsScene.Enabled = false;
		} );

		creditsScene.ActionProcessing( string.Empty );

		creditsScene.Show( 0.5f );

		return creditsScene;
	}

	void OkPress()
	{

		// The 0.2 second timer lives on the root object rather than on this scene, so destroying
		// the scene does not remove the timer before it fires.
		TimeBomb.Create( GameRoot.Instance.gameObject, 0.2f ).OnTime += delegate()
		{
			DestroyImmediate();
		};
	}

	#region Unity Events
	void Update()
	{
		#region Смена задденго фона
		currTimePicture += Time.deltaTime;
		// Every 10 seconds, the picture whose number matches the random pick gets depth -36 and
		// the others get -35, so the picked one is layered apart from the rest.
		if( currTimePicture > 10 )
		{
			currTimePicture = 0;
			int picture = Tools.Randomize.Int( 1, 6 );
			for( int i = 1; i <= 6; i++ )
			{
				string pictureName = "BackPicture" + i;
				if( i == picture ) //выбираем заднюю
				{
					GetSprite( pictureName ).Depth = -36;
				}
				else
				{
					GetSprite( pictureName ).Depth = -35;
				}
			}
		}
		#endregion

		#region Движение текста креди
		currTimeText += Time.deltaTime;
		// At most once per second, while label 0 is below the end height 30 * count + 900 (2250
		// for 45 labels), every label starts the same one-second, 25-unit move, which keeps their
		// 30-unit spacing.
		if( creditsTextsList[0].transform.position.y < 30 * creditsTextsList.Count + 900 
			&& currTimeText > 1 )
		{
			currTimeText = 0;
			for( int i = 0; i < creditsTextsList.Count; i++ )	
			{
				Vector3 endPos = new Vector3( creditsTextsList[i].transform.position.x,
				creditsTextsList[i].transform.position.y + 25, 0 );
				creditsTextsList[i].ChangePosition( endPos, 1, ChangeType.StartToEnd );
			}
		}
		// Fade point is 200 below the end height (2050 for 45 labels). The rounded y is compared
		// exactly, so this fires on any frame whose rounded y equals that value and starts a
		// six-second fade to black.
		if( Mathf.Round( creditsTextsList[0].transform.position.y ) == 30 * creditsTextsList.Count + 700 )
		{
			for( int i = 1; i <= 6; i++ )
			{
				string pictureName = "BackPicture" + i;
				GetSprite( pictureName ).ChangeColor( new Color( 0, 0, 0, 1 ), 6.0f, ChangeType.StartToEnd );
			}

			GetSprite( "PanelBack" ).ChangeColor( new Color( 0, 0, 0, 1 ), 6.0f, ChangeType.StartToEnd );
			GetButton( "BackButton" ).ChangeColor( new Color( 0, 0, 0, 1 ), 6.0f, ChangeType.StartToEnd );
		}
		// Once label 0 reaches the end height, the scene destroys itself. Update reads label 0
		// throughout, so it relies on Create having made at least one label.
		if( creditsTextsList[0].transform.position.y >= 30 * creditsTextsList.Count + 900 )
		{
			DestroyImmediate();
		}
		#endregion
		if( !UpdateWindow() )
		{
			return;
		}
	}
	#endregion
}
