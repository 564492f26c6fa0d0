/*
 * Modal window for typing a new profile name. The typed text lives in the static mValue with a
 * trailing "|" used as the cursor, so every instance shares it, and both Create and cancel reset
 * it. Update filters keyboard input into it and toggles the OK button; OkPress validates the name
 * through WrongProfileWindow.CheckProfiles, and GetValue returns the text before the cursor.
 */
using System;
using UnityEngine;

/// <summary>
/// Окно, в котором задается название профиля
/// </summary>
public class NewProfileWindow : Window
{
    TextLabel mTextObject;
    /// <summary>
    /// Set while the rendered label is wider than 300; it blocks new characters but still allows
    /// backspace.
    /// </summary>
    bool mStopEnter;
	/// <summary>
	/// Set when OkPress rejects a name and opens the warning window.
	/// </summary>
	public static bool IsWrong;
	
	public WrongProfileWindow wrong = null;

    public NewProfileWindow()
    {
    }
	
	public static string mValue = "|";
	
	void Update()
    {
        if (!UpdateWindow()) return;
		
		
		if (!Input.GetKeyDown(KeyCode.Return))
        {
            // Only ASCII letters, digits and backspace (char 8) are accepted; every other
            // character, including Cyrillic, is dropped.
            foreach (var c in Input.inputString)
            {
				//модификация для понимания русских букв(тупо пропускает русские буквы)
				if((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == (char)8)
				{
					if (c == (char)8)
					{
						// по нажатию Backspace/
						if (mValue.Length != 1)
						{
							//проверка на |
							try
							{
								// Text is cut at the cursor; if "|" is missing, IndexOf returns
								// -1, Substring throws, and the text becomes empty.
								mValue = mValue.Substring(0, mValue.IndexOf("|"));
							}
							catch (Exception) { mValue = String.Empty; }
							if (mValue.Length > 0)
							{
								mValue = mValue.Substring(0, mValue.Length - 1);
							}
							mValue += "|";
						}
					}
					else
					{
						// Любой другой символ
						if (!mStopEnter)
						{
							try
							{
								mValue = mValue.Substring(0, mValue.IndexOf("|"));
							}
							catch (Exception) { mValue = String.Empty; }

							mValue += c;
							mValue += "|";
						}
					}
				}
            }
			
			// Caps the name at 12 characters plus the cursor, so a 14-character value becomes its
			// first 12 plus "|".
			if (mValue.Length > 13) {
				mValue = mValue.Substring(0, 12) + "|";
			}
			
			if(mValue.Length <= 0 || mValue == "|") 
			{
				GetButton("OkButton").Enabled = false;
			}
            else 
			{
				GetButton("OkButton").Enabled = true;
			}
        }

        if (mValue.Length == 0)
            mValue = "|";
		
		//Курсор И НАДПИСЬ. Для верной работы введен mStopEnter
        mTextObject.Text = mValue;
        // Centres the label horizontally on the window, 5 units above its y.
        mTextObject.Position = new Vector3(Position.x - mTextObject.Width / 2, Position.y + 5, 0);

        if (mTextObject.Width > 300)
        {
            mStopEnter = true;
        }
        else
        {
            mStopEnter = false;
        }
	
		//проверка нажатия ESC
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            OnCancelPress();
        }
    }

    public static NewProfileWindow Create(DynamicScene callScene,
                                          DynamicScene.CrossSceneEffect effect)
    {
        GameObject go = new GameObject();
        NewProfileWindow nw = go.AddComponent<NewProfileWindow>();
        if (!nw.Initialize(callScene, null, "Panels/newprof_scene", effect))
        {
            Logger.Message("Error create new profile name window.");
            DestroyImmediate(go);
            return null;
        }

        mValue = "|";
        nw.Depth = -2;
        nw.mTextObject = TextLabel.Create(go, "default", "red");
        nw.mTextObject.TextSize = 8;
        nw.Position = new Vector3(503, 408, -1);
        nw.Scale = new Vector3(1.15f, 1.2f, 1);
        nw.DepthInc();
        nw.mTextObject.Depth = nw.MaxDepth;
        nw.GetButton("OkButton").OnPress += nw.OkPress;
        nw.GetButton("OkButton").OnKeyENTER += nw.OkPress;
        nw.GetButton("OkButton").TextColorTrue = new Color(255f / 255, 230f / 255, 0 / 255, 1);
        nw.GetButton("CancelButton").TextColorTrue = new Color(255f / 255, 230f / 255, 0 / 255, 1);
        nw.GetButton("CancelButton").OnPress += nw.OnCancelPress;

        GameRoot.SoundSystem.PlaySound("showwindow");

        nw.ActionProcessing();
        nw.Show(0.2f);

        return nw;
    }

    void OkPress()
    {

		// A rejected or empty name opens the warning window and keeps this window open; an
		// accepted one closes it and leaves mValue for GetValue.
		if (!WrongProfileWindow.CheckProfiles(mValue) || mValue == String.Empty || mValue == "|")
		{
			wrong = WrongProfileWindow.CreateWPW(this, mValue, DynamicScene.CrossSceneEffect.Dark);
			IsWrong = true;
		}
		else 
		{
			GameRoot.SoundSystem.PlaySound("hidewindow");
			DestroyImmediate();
		}
        
    }

    void OnCancelPress()
    {
		
		// Resetting to the bare cursor makes GetValue return an empty string after cancel.
		mValue = "|";
        DestroyImmediate();
        return;
    }

    public string GetValue()
    {
        try
        {
            // Strips the cursor; a value without "|" makes Substring throw, which yields an empty
            // string.
            return mValue.Substring(0, mValue.IndexOf("|"));
        }
        catch (Exception) { }
        return String.Empty;
    }
}
