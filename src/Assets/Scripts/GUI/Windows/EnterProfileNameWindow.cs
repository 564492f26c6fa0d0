/*
 * Runs a text-entry dialog for naming a new profile. Each frame Update edits the shared mValue
 * from typed keys and mirrors it into a centered label; mValue holds the text followed by a "|"
 * caret. OK or Enter calls OnOkPress, which strips the caret and either opens a WrongProfileWindow
 * or creates and saves the profile and closes.
 */
using UnityEngine;

public class EnterProfileNameWindow : Window
{ 

	TextLabel mTextObject;
	bool mStopEnter;
	WrongProfileWindow wrong;

	/// <summary>
	/// Static, so the typed text is shared by every instance and outlives the window; only a
	/// successful OK resets it.
	/// </summary>
	public static string mValue = "|";

	void Update() 
	{ 
		if(!UpdateWindow()) return;
	
		
		if (!Input.GetKeyDown(KeyCode.Return)) {
			foreach (char c in Input.inputString)
			{
				if(c >= 'a' && c <= 'z' || c >= 'A' && c <= 'Z' || c >= '0' && c <= '9' || c == (char)8)
				{
					if (c == (char)8) //'del'
					{
						// Length 1 is the bare caret, so there is nothing to erase; otherwise the
						// text before the caret loses its last character and the caret is put
						// back.
						if ( mValue.Length != 1 ) {
							try{
								mValue = mValue.Substring(0, mValue.IndexOf("|"));	
							}catch(System.Exception e){	
								mValue = string.Empty;											
							}
							if ( mValue.Length > 0 )
								mValue = mValue.Substring(0, mValue.Length - 1);
							mValue += "|";	
						}
					}
					else if (!mStopEnter) {
						// Inserts before the caret by cutting at '|' and appending the character
						// and a new caret; keys are refused while the last frame's label was wider
						// than 300.
						try{
							mValue = mValue.Substring(0, mValue.IndexOf("|"));	
						}catch(System.Exception e){	
							mValue = string.Empty;											
						}
						mValue += c;
						mValue += "|";	
					}
				}

			}
			// Caps the text at 12 characters: 13 typed letters give length 14, which is cut to the
			// first 12 plus "|".
			if (mValue.Length > 13)
				mValue = mValue.Substring(0, 12) + "|";
			if ( mValue.Length <= 0 || mValue == "|")
				GetButton("OkButton").Enabled = false;
			else
				GetButton("OkButton").Enabled = true;

		}
		mTextObject.Text = mValue;
		mTextObject.Position = new Vector3(Position.x - mTextObject.Width / 2.0f, Position.y+10.0f, 0.0f);
		mTextObject.Depth = -1.0f;		
		if (mTextObject.Width > 300.0f)
			mStopEnter = true;
		else
			mStopEnter = false;
	} 

	public static EnterProfileNameWindow CreateEPNW(GameObject parent, DynamicScene.CrossSceneEffect effect)
	{		
		GameObject go = new GameObject();
		go.transform.parent = parent.transform;
		EnterProfileNameWindow epnw = go.AddComponent<EnterProfileNameWindow>();
		if(!epnw.Initialize(null, null, "Panels/epnw_scene", effect, true)){			
			Logger.Message("Error create enter profile name window.");
			Object.DestroyImmediate(go);
			return null;
		}
	
		epnw.mTextObject = TextLabel.Create(go, "default", "red");
		epnw.mTextObject.TextSize = 7.0f;
		epnw.Position = new Vector3(512.0f, 500.0f, -1.0f);
		epnw.ChangeScale(new Vector3(0.0f, 0.0f, 0.0f), new Vector3(1.0f, 1.0f, 1.0f), 0.6f, ChangeType.StartToEnd);
		epnw.DepthInc();		
		epnw.mTextObject.Depth = -1.0f;
		epnw.GetButton("OkButton").OnPress = epnw.OnOkPress;
		epnw.GetButton("OkButton").OnKeyENTER += epnw.OnOkPress;		
		epnw.GetButton("OkButton").TextColorTrue = new Color(1.0f, 0.9019608f, 0.0f, 1.0f);
		GameRoot.SoundSystem.PlaySound("showwindow");
		epnw.ActionProcessing(string.Empty);		
		epnw.Show(0.2f);
		
		return epnw;
	}


	void OnOkPress()
	{
		if ( mValue.Length > 1 && mValue[mValue.Length - 1] == '|' )
			mValue = mValue.Substring(0, mValue.Length - 1);
		
		if(!WrongProfileWindow.CheckProfiles(mValue)){
			wrong = WrongProfileWindow.CreateWPW(this ,mValue, DynamicScene.CrossSceneEffect.Dark);

		}else{
			GameRoot.Profiles.CreateProfile(mValue, true);
			GameRoot.Profiles.Save();
			GameRoot.SoundSystem.PlaySound("hidewindow");
			mValue = "|";
			Destroy(0.2f);
			
		}
			
	}

	public string GetValue()
	{
		try {
			// IndexOf returns -1 when no caret is present, Substring then throws, and an empty
			// string is returned.
			return mValue.Substring(0, mValue.IndexOf("|"));	
		}catch(System.Exception e){
			
		}	
		return string.Empty;
	}
	
};
