/*
 * Lists up to five player profiles as buttons and lets the player pick, create or delete one.
 * Create loads the layout and wires each slot button to SetCurrent with its index, plus the OK,
 * delete and create buttons. Update lays out the slots every frame from GameRoot.Profiles, so
 * changes made by the handlers show on the next frame. Delete and create open a child dialog and
 * add this window's handler to that dialog's confirm button, after pushing the pictures of
 * non-current slots back in depth. Each change is saved to the profile store at once.
 */
using UnityEngine;

public class ProfilesWindow : Window
{
    /// <summary>
    /// Set when the delete dialog opens; while it is non-null, Update resets every slot picture to
    /// full scale.
    /// </summary>
    private AskDeleteWindow aDel;
    private NewProfileWindow newprofWnd;
    private ManyProfileWindow manyprofWnd;

    /// <summary>
    /// Button of the slot found current on an earlier frame; it keeps the enlarged scale even when
    /// the mouse is not over it.
    /// </summary>
    private WinButton btnCurrent;

	//------------------------------------------------------------------------
	public ProfilesWindow()
	{
	}

	//------------------------------------------------------------------------
	private void Update()
	{
        if (!UpdateWindow())
			return;

        // Slot i sits at y = 540 - 70 i, which gives 540, 470, 400, 330 and 260. Its hover box
        // spans x 350 to 720 and y 500 - 70 i to 540 - 70 i.
        for (int i = 0; i < 5; i++)
        {

            WinButton button = GetButton("Profile" + i.ToString());
            if (button != null)
            {
                button.Position = new Vector3(505.0f, 540 - i * 70, 0.0f);

                // At this point btnCurrent still holds last frame's choice; it is updated further
                // down, once the profile flags are read.
                if (button == btnCurrent)
                {
                    button.Scale = new Vector3(1.05f, 1.03f, 1.0f);
                    GetButton("Profile" + i.ToString()).Picture.Scale = new Vector3(1.05f, 1.03f, 1.0f);
                }
                

                bool hovered = false;
                if (GameRoot.MousePosition.x >= 350)
                    if (GameRoot.MousePosition.x <= 720)
                        if (GameRoot.MousePosition.y >= 500 - i * 70)
                            if (GameRoot.MousePosition.y <= 540 - i * 70)
                            {
                                button.Scale = new Vector3(1.05f, 1.03f, 1.0f);
                                hovered = true;
                            }

                // A slot that is neither hovered nor current goes back to normal scale, along with
                // its picture.
                if (!hovered && button != btnCurrent)
                {
                    button.Scale = new Vector3(1.0f, 1.0f, 1.0f);
                    GetButton("Profile" + i.ToString()).Picture.Scale = new Vector3(1.0f, 1.0f, 1.0f);
                }

                // Slots past the profile count are unchecked, hidden and disabled; with three
                // profiles, slots 3 and 4 are hidden.
                if (i < GameRoot.Profiles.Count)
                {
                    button.Visible = true;
                    button.Enabled = true;
                    if (GameRoot.Profiles.mProfiles[i].Current)
                    {
                        button.IsChecked = true;
                        btnCurrent = button;
                        // The current slot's picture is shrunk to 0.01, which overrides the 1.05
                        // scale set earlier in the same frame.
                        GetButton("Profile" + i.ToString()).Picture.Scale = new Vector3(0.01f, 0.01f, 1.0f);                        
                    }
                    else
                        button.IsChecked = false;
                    button.Caption = GameRoot.Profiles.mProfiles[i].Name;
                    button.TextSize = 10.0f;
                }
                else
                {
                    button.IsChecked = false;
                    button.Visible = false;
                    button.Enabled = false;
                }
            }

            // While the delete dialog exists, all pictures go back to full scale, which undoes the
            // shrink of the current slot's picture.
            if (aDel != null)
                GetButton("Profile" + i.ToString()).Picture.Scale = new Vector3(1.0f, 1.0f, 1.0f);
            
        }
	}

	//------------------------------------------------------------------------
	public static ProfilesWindow Create(DynamicScene callScene, DynamicScene.CrossSceneEffect effect)
	{
		GameObject		node = new GameObject();
		ProfilesWindow	win  = node.AddComponent<ProfilesWindow>();

		if (!win.Initialize(callScene, null, "Panels/score_scene", effect, true))
		{
			Logger.Message("Error create profiles window.");
			Object.DestroyImmediate(node);
			return null;
		}
		
		try
		{
			// OK closes the window on a click, on Enter or on Space.
			win.GetButton("OkButton").OnPress = win.OkButtonPress;
			win.GetButton("OkButton").OnKeyENTER = win.OkButtonPress;
			win.GetButton("OkButton").OnKeySpace = win.OkButtonPress;
            win.GetButton("OkButton").TextColorTrue = new Color(0.0f, 64.0f / 255, 0.0f, 1.0f);

			win.GetButton("DelButton").OnPress = win.Del;
            win.GetButton("DelButton").DrawText.TextSizeY = 6.0f;
            win.GetButton("DelButton").TextColorTrue = new Color(255.0f / 255, 0.92f, 0.0f, 1.0f);

            win.GetButton("CreateButton").OnPress = win.NewButtonPress;
            win.GetButton("CreateButton").DrawText.TextSizeY = 6.0f;
            win.GetButton("CreateButton").TextColorTrue = new Color(255.0f / 255, 0.92f, 0.0f, 1.0f);

			// Each lambda passes a fixed slot index, which SetCurrent uses as a position in
			// Names().
			win.GetButton("Profile0").OnPress = () => win.SetCurrent(0);
			win.GetButton("Profile1").OnPress = () => win.SetCurrent(1);
			win.GetButton("Profile2").OnPress = () => win.SetCurrent(2);
			win.GetButton("Profile3").OnPress = () => win.SetCurrent(3);
			win.GetButton("Profile4").OnPress = () => win.SetCurrent(4);

            win.GetButton("Profile0").TextColorTrue = new Color(255.0f / 255, 0.92f, 0.0f, 1.0f);
            win.GetButton("Profile1").TextColorTrue = new Color(255.0f / 255, 0.92f, 0.0f, 1.0f);
            win.GetButton("Profile2").TextColorTrue = new Color(255.0f / 255, 0.92f, 0.0f, 1.0f);
            win.GetButton("Profile3").TextColorTrue = new Color(255.0f / 255, 0.92f, 0.0f, 1.0f);
            win.GetButton("Profile4").TextColorTrue = new Color(255.0f / 255, 0.92f, 0.0f, 1.0f);


		}
		catch (System.Exception e)
		{
			Logger.Message(e.ToString());
		}
		
		GameRoot.SoundSystem.PlaySound("showwindow");
		
		win.ActionProcessing(string.Empty);
		win.Show(0.2f);
		return win;
	}

	//------------------------------------------------------------------------
	private void SetCurrent(int i)
	{
		// The slot index is turned into a profile name through Names(), and the new choice is
		// saved at once.
		GameRoot.Profiles.SetAsCurrentProfile(GameRoot.Profiles.Names()[i]);
		GameRoot.Profiles.Save();
	}
	
	//------------------------------------------------------------------------
	private void Del()
	{
		
		aDel = AskDeleteWindow.Create(this, DynamicScene.CrossSceneEffect.Dark);
        // Pictures of slots other than the current profile's slot are pushed to depth -0.5 while
        // the dialog is open.
        for (int i = 0; i < GameRoot.Profiles.mProfiles.Count; ++i )
        {
            if (GameRoot.Profiles.mProfiles[i] != GameRoot.Profiles.Current)
            {
                GetButton("Profile" + i.ToString()).Picture.Depth = -0.5f;
            }
        }
		// Adding with += lets DelProfile run alongside whatever the dialog already does on Yes or
		// Enter.
		aDel.GetButton("YesButton").OnPress += DelProfile;
        aDel.GetButton("YesButton").OnKeyENTER += DelProfile;
	}
	
	//------------------------------------------------------------------------
	private void DelProfile()
	{
		// Only the first profile marked Current is removed, and the loop stops right after Remove,
		// so enumeration does not go on over the changed list.
		foreach (Profile p in GameRoot.Profiles.mProfiles)
		{
			if (p.Current)
			{
				GameRoot.Profiles.mProfiles.Remove(p);
				break;
			}
		}
				  
		// If profiles remain, the first one becomes current. If the last one was deleted,
		// AskNewProfileOnce is cleared and this window closes at once. The store is saved in both
		// cases.
		if (GameRoot.Profiles.Count > 0)
		{
			GameRoot.Profiles.SetAsCurrentProfile(GameRoot.Profiles.mProfiles[0].Name);
		}
		else 
		{
			GameRoot.AskNewProfileOnce = false;
			DestroyImmediate();
		}
		GameRoot.Profiles.Save();
	}
	

	//------------------------------------------------------------------------
	private void NewButtonPress()
	{
        // The limit of five matches the five slot buttons. At five profiles, ManyProfileWindow
        // opens instead and no handler is added to it.
        if (GameRoot.Profiles.Count < 5)
        {
            newprofWnd = NewProfileWindow.Create(this, DynamicScene.CrossSceneEffect.Dark);

            for (int i = 0; i < GameRoot.Profiles.mProfiles.Count; ++i)
            {
                if (GameRoot.Profiles.mProfiles[i] != GameRoot.Profiles.Current)
                {
                    GetButton("Profile" + i.ToString()).Picture.Depth = -0.5f;
                }
            }
            newprofWnd.GetButton("OkButton").OnPress += CreateNewProfile;
            newprofWnd.GetButton("OkButton").OnKeyENTER += CreateNewProfile;
        }
        else
        {
            manyprofWnd = ManyProfileWindow.Create(this, DynamicScene.CrossSceneEffect.Dark);
            for (int i = 0; i < GameRoot.Profiles.mProfiles.Count; ++i)
            {
                if (GameRoot.Profiles.mProfiles[i] != GameRoot.Profiles.Current)
                {
                    GetButton("Profile" + i.ToString()).Picture.Depth = -0.5f;
                }
            }
        }
	}
	
	//------------------------------------------------------------------------
	private void CreateNewProfile()
	{
		// A profile is created only while the static NewProfileWindow.IsWrong is false; its value
		// comes from newprofWnd, and true is passed to CreateProfile.
		if (!NewProfileWindow.IsWrong)
		{
			GameRoot.Profiles.CreateProfile(newprofWnd.GetValue(), true);
			GameRoot.Profiles.Save();
		}
	}
	
	//------------------------------------------------------------------------
	private void OkButtonPress()
	{
		DestroyImmediate();
	}

}
