/*
 * Shows the options panel with sound and music volume bars, a fullscreen checkbox, a credits
 * button and an OK button. Create builds the window from its layout, adds two bar sprites and two
 * knob sprites, and wires the buttons. Each frame, Update redraws the bars and knobs from the
 * profile volumes, and it writes a new volume while the left mouse button is held over a bar. The
 * plus and minus buttons change the profile values in steps of 0.1, and the next Update draws the
 * change. The calling scene is disabled while the window is open, and OK saves the profile and
 * removes the window.
 */
using UnityEngine;

public class OptionsWindow : Window
{
    private Sprite mSoundScroll;
    private Sprite mMusicScroll;

    private Sprite mSoundScrollAnim;
    private Sprite mMusicScrollAnim;

    /// <summary>
    /// Set by the credits button; while it holds a non-null reference, Update keeps this window
    /// disabled.
    /// </summary>
    private CreditsScene credScn;

	//------------------------------------------------------------------------
	public OptionsWindow()
	{
	}
	
	//------------------------------------------------------------------------
	private void Update()
	{
        // The enabled state is set before the UpdateWindow check, so it changes even on frames
        // where the rest of Update is skipped.
        if (credScn != null)
        {
            Enabled = false;
        }
        else
        {
            Enabled = true;
        }
		
		// Bars, knobs and dragging are handled only when UpdateWindow returns true.
		if (!UpdateWindow())
			return;
		
        // The bar width and its x position both grow with the volume: at volume 0.5 the scale is
        // 60 and x is 448, and at 1.0 the scale is 120 and x is 508.
        mSoundScroll.Scale = new Vector3(120.0f * GameRoot.Profiles.CurrentSoundVolue, 1.0f, 1.0f);
        mSoundScroll.transform.position = new Vector3(388.0f + 120.0f * GameRoot.Profiles.CurrentSoundVolue, 400.0f, -1.0f);
        mSoundScroll.Depth = MaxDepth;
        

        mMusicScroll.Scale = new Vector3(120.0f * GameRoot.Profiles.CurrentMusicVolue, 1.0f, 1.0f);
        mMusicScroll.transform.position = new Vector3(388.0f + 120.0f * GameRoot.Profiles.CurrentMusicVolue, 461.0f, -1.0f);
        mMusicScroll.Depth = MaxDepth;

        mSoundScrollAnim.transform.position = new Vector3(388.0f + 120.0f * GameRoot.Profiles.CurrentSoundVolue, 399.0f, -1.0f);
        mMusicScrollAnim.transform.position = new Vector3(388.0f + 120.0f * GameRoot.Profiles.CurrentMusicVolue, 459.0f, -1.0f);
        // The knobs get a depth 0.1 below their bar's depth, which is MaxDepth on every frame.
        mSoundScrollAnim.Depth = mSoundScroll.Depth - 0.1f;
        mMusicScrollAnim.Depth = mMusicScroll.Depth - 0.1f;

        if (Input.GetMouseButton(0))
        {
            // A held left button inside x 412 to 652 and y 430 to 460 counts as a drag on the
            // music bar; the sound bar test below uses y 365 to 395 instead.
            if ((GameRoot.MousePosition.x <= 652.0f) && (GameRoot.MousePosition.x >= 412.0f))
                if ((GameRoot.MousePosition.y >= 430.0f) && (GameRoot.MousePosition.y <= 460.0f))
                {
                    Vector3 musicPos = GameRoot.MousePosition;
                    musicPos.y = 459.0f;
                    // Shifting x by 24 maps the hit area onto 388 to 628, so the volume runs from
                    // 0 at mouse x 412 to 1 at x 652; a press at x 532 gives (508 - 388) / 240 =
                    // 0.5.
                    musicPos.x = musicPos.x - 24;
                    mMusicScrollAnim.Position = musicPos;
                    GameRoot.Profiles.CurrentMusicVolue = ((musicPos.x - 388.0f) / 240.0f);
                }
        }
        // The knob is placed again at bar x plus bar width, which is 388 + 240 times the volume
        // read at the top of this frame. For volume 0.5 that is 508, the same spot a drag to x 532
        // gives, so after a drag the knob moves on the next frame.
        mMusicScrollAnim.Position = new Vector3(mMusicScroll.Position.x + mMusicScroll.Scale.x, 459.0f, 1.0f);

        if (Input.GetMouseButton(0))
        {
            if ((GameRoot.MousePosition.x <= 652.0f) && (GameRoot.MousePosition.x >= 412.0f))
                if ((GameRoot.MousePosition.y >= 365.0f) && (GameRoot.MousePosition.y <= 395.0f))
                {
                    Vector3 soundPos = GameRoot.MousePosition;
                    soundPos.y = 399.0f;
                    soundPos.x = soundPos.x - 24;
                    mSoundScrollAnim.Position = soundPos;
                    GameRoot.Profiles.CurrentSoundVolue = ((soundPos.x - 388.0f) / 240.0f);
                }
        }
        mSoundScrollAnim.Position  = new Vector3( mSoundScroll.Position.x  + mSoundScroll.Scale.x, 399.0f, 1.0f) ;
	}
	
	//------------------------------------------------------------------------
	public static OptionsWindow Create(DynamicScene callScene, DynamicScene.CrossSceneEffect effect)
	{
		GameObject		node = new GameObject();
		OptionsWindow	win  = node.AddComponent<OptionsWindow>();
		// If the layout fails to load, the new object is destroyed at once and null is returned,
		// so callers must check the result.
		if (!win.Initialize(callScene, null, "Panels/options_scene", effect, true))
		{
			Logger.Message("Error create option window.");
			Object.DestroyImmediate(node);
			return null;
		}
		
        // Снижаем глубину вывода.
		win.Depth = win.MaxDepth - 4;

        //Create the scroll images
        win.mSoundScroll = Sprite.Create(node, "OptionsWindow", "SoundScroll");
        win.mSoundScroll.Scale = new Vector3(120.0f * GameRoot.Profiles.CurrentSoundVolue, 1.0f, 1.0f);
        win.mSoundScroll.transform.position = new Vector3(388.0f + 120.0f * GameRoot.Profiles.CurrentSoundVolue, 400.0f, -1.0f);
        win.mSoundScroll.MainColor = Tools.Color(152, 61, 12, 255);

        win.mMusicScroll = Sprite.Create(node, "OptionsWindow", "MusicScroll");
        win.mMusicScroll.Scale = new Vector3(120.0f * GameRoot.Profiles.CurrentMusicVolue, 1.0f, 1.0f);
        win.mMusicScroll.transform.position = new Vector3(388.0f + 120.0f * GameRoot.Profiles.CurrentMusicVolue, 461.0f, -1.0f);
        win.mMusicScroll.MainColor = Tools.Color(152, 61, 12, 255);

        win.mSoundScrollAnim = Sprite.Create(node, "OptionsWindow", "Scroll");
        win.mSoundScrollAnim.transform.position = new Vector3(388.0f + win.mSoundScroll.Scale.x, 399.0f, -1.0f);
        win.mSoundScrollAnim.Depth = win.mSoundScroll.Depth - 0.1f;
        win.mSoundScrollAnim.Scale = new Vector3(0.6f, 0.8f, 1.0f);

        win.mMusicScrollAnim = Sprite.Create(node, "OptionsWindow", "Scroll");
        win.mMusicScrollAnim.transform.position = new Vector3(388.0f + win.mMusicScroll.Scale.x + 24.0f, 459.0f, -1.0f);
        win.mMusicScrollAnim.Depth = win.mMusicScroll.Depth - 0.1f;
        win.mMusicScrollAnim.Scale = new Vector3(0.6f, 0.8f, 1.0f);

		
		// An exception while finding or wiring a button is only logged; buttons after the failing
		// line stay unwired, but the window is still shown.
		try
		{
			win.GetButton("MusicDownButton").OnPress = win.MusicDownButtonPress;
			win.GetButton("MusicUpButton").OnPress	 = win.MusicUpButtonPress;
			
			win.GetButton("SoundDownButton").OnPress = win.SoundDownButtonPress;
			win.GetButton("SoundUpButton").OnPress	 = win.SoundUpButtonPress;
			
			win.GetButton("FullScreenBotton").OnCheck	 = win.FullScreenBottonCheck;
			win.GetButton("FullScreenBotton").OnUnCheck	 = win.FullScreenBottonUnCheck;
			// The checkbox starts from the current screen mode, not from the value stored in the
			// profile.
			win.GetButton("FullScreenBotton").IsChecked	 = Screen.fullScreen;
			
            win.GetButton("CreditsButton").OnPress  = win.CreditsButtonPress;
            win.GetButton("CreditsButton").TextColorTrue = new Color(0.0f, 100.0f / 255, 0.0f, 1.0f);
			
			// OK is added with +=, so it joins any handler already on the button, while the other
			// buttons replace theirs with =.
			win.GetButton("OkButton").OnPress	+= win.OkButtonPress;
			win.GetButton("OkButton").TextColorTrue = new Color(0.0f, 100.0f / 255, 0.0f, 1.0f);

			if (win.Enabled)
				win.GetButton("OkButton").OnKeyEscape   += win.OkButtonPress;

		}
		catch(System.Exception e)
		{
			Logger.Message(e.ToString());
		}
		
		GameRoot.SoundSystem.PlaySound("showwindow");
		
		// The calling scene is disabled for as long as the options window is open.
		win.CallScene.Enabled = false;
		win.ActionProcessing(string.Empty);
		win.Show(0.2f);
		return win;
	}
	
	//------------------------------------------------------------------------
	private void MusicDownButtonPress()
	{
		float vol = GameRoot.Profiles.CurrentMusicVolue;
		
		// Each press moves the volume by 0.1 and clamps it to 0..1: from 0.05 a down press gives
		// 0, and from 0.95 an up press gives 1.
		vol -= 0.1f;
		if (vol < 0.0f) 
			vol = 0.0f;
		
		GameRoot.Profiles.CurrentMusicVolue = vol;
	}
	
	//------------------------------------------------------------------------
	private void MusicUpButtonPress()
	{
		float vol = GameRoot.Profiles.CurrentMusicVolue;
		
		vol += 0.1f;
		if (vol > 1.0f) 
			vol = 1.0f;
		
		GameRoot.Profiles.CurrentMusicVolue = vol;
	}
	
	//------------------------------------------------------------------------
	private void SoundDownButtonPress()
	{
		float vol = GameRoot.Profiles.CurrentSoundVolue;
		
		vol -= 0.1f;
		if (vol < 0.0f) 
			vol = 0.0f;
		
		GameRoot.Profiles.CurrentSoundVolue = vol;
	}
	
	//------------------------------------------------------------------------
	private void SoundUpButtonPress()
	{
		float vol = GameRoot.Profiles.CurrentSoundVolue;
		
		vol += 0.1f;
		if (vol > 1.0f) 
			vol = 1.0f;
		
		GameRoot.Profiles.CurrentSoundVolue = vol;
	}
	
	private void FullScreenBottonCheck()
	{
		// Only the profile flag changes here, and it is saved at once without waiting for OK.
		GameRoot.Profiles.CurrentFullScreen = true;
		GameRoot.Profiles.Save();
	}
	
	private void FullScreenBottonUnCheck()
	{
		GameRoot.Profiles.CurrentFullScreen = false;
		GameRoot.Profiles.Save();
	}
	
    private void CreditsButtonPress()
    {
        // Storing the credits scene makes Update disable this window from the next frame.
        credScn = CreditsScene.Create(this, DynamicScene.CrossSceneEffect.None);
    }

	private void OkButtonPress()
	{
		// OK is hidden at once, and Destroy gets the same 0.2 that Show uses when opening. Saving
		// here stores the volume changes made through the bars and buttons.
		GetButton("OkButton").Visible = false;
		GameRoot.SoundSystem.PlaySound("hidewindow");
		GameRoot.Profiles.Save();
		Destroy(0.2f);
       
	}
	
    
}
