/*
 * Draws the top game panel: a title label, a resource counter that rolls toward its new value and,
 * in time mode, a water bottle that fills as level time passes. CreateWithElements and Create both
 * build the panel from the same layout; Create also sets the title from a gameplay code and adds
 * the water sprite. In time mode the owner calls MakeTimeChecker to add the bottle and the
 * waterEnd animation, then calls UpdateTimeChecker each frame with the field. When time runs out,
 * UpdateTimeChecker calls OnStop and opens a TimeEndWindow.
 */
using UnityEngine;

public class UpPanel : Window
{
    public TextLabel mSceneName;
    public TextLabel mResources;
    /// <summary>
    /// Static, so all panels share it; MakeTimeChecker sets it, and UpdateTimeChecker stops its
    /// animation when time ends.
    /// </summary>
    private static Sprite waterEnd;
    public Sprite water;
    public static Sprite IconElement;

    public static int frame;

    static bool IsStart = false;
    bool IsPulse;
    public bool IsTimeEnd;
    
	public string SceneName = string.Empty;
    static float mHintTime;
    public float mEndTimePulse;

    private int ResourcesValue;
    public VoidDelegateVoid OnStop;
    
    private TimeEndWindow tEWnd;

	/// <summary>
	/// Static flag: setting it makes the next panel Update jump the counter straight to the profile
	/// value instead of rolling to it.
	/// </summary>
	public static bool ResetResources;
    private float resTime;
    
    //------------------------------------------------------------------------
    public UpPanel()
    {
    }

    //------------------------------------------------------------------------
    public static UpPanel CreateWithElements(DynamicScene callScene, string ElementSet, DynamicScene.CrossSceneEffect effect)
    {
	    GameObject		node = new GameObject();
	    UpPanel	win  = node.AddComponent<UpPanel>();
	    if (!win.Initialize(callScene, null, "Panels/uppanel_scene", effect, false))
	    {
		    Logger.Message("Error create upanel window.");
		    Object.DestroyImmediate(node);
		    return null;
	    }

        win.Depth = GameRoot.WindowLeyer;

        win.mSceneName = TextLabel.Create(node, "default", "red");
        win.mSceneName.Depth = GameRoot.WindowLeyer;
        win.mSceneName.Position = new Vector3(1024.0f / 2, 752.0f, win.mSceneName.Depth);
        win.mSceneName.TextSize = 8.0f;
        win.mSceneName.MainColor = Tools.Color(255, 255, 255, 255);

        win.mResources = TextLabel.Create(node, "default", "yellow");
        win.mResources.Depth = GameRoot.WindowLeyer;
        win.mResources.Position = new Vector3(807.0f , 752.0f, win.mSceneName.Depth);
        win.mResources.TextSize = 8.0f;
        win.mResources.MainColor = Tools.Color(255, 255, 255, 255);
		
        win.ResourcesValue = GameRoot.Profiles.Current.ResourcesCount;

		win.ActionProcessing(string.Empty);
		win.Show(0.3f);
		return win;
    }

    //------------------------------------------------------------------------
    public static UpPanel Create(DynamicScene callScene, string ElementSet, int gameplay, DynamicScene.CrossSceneEffect effect)
    {
        GameObject node = new GameObject();
        UpPanel win = node.AddComponent<UpPanel>();
        if (!win.Initialize(callScene, null, "Panels/uppanel_scene", effect, false))
        {
            Logger.Message("Error create upanel window.");
            Object.DestroyImmediate(node);
            return null;
        }

        win.Depth = GameRoot.WindowLeyer;
        // Gameplay code 7 gets a yellow title label, and every other code gets red.
        if (gameplay != 7)
            win.mSceneName = TextLabel.Create(node, "default", "red");
        else
            win.mSceneName = TextLabel.Create(node, "default", "yellow");

        win.mSceneName.Position = new Vector3(1024.0f / 2, 752.0f, win.mSceneName.Depth);
        win.mSceneName.Depth = GameRoot.WindowLeyer;
        win.mSceneName.TextSize = 8.0f;
        win.mSceneName.MainColor = Tools.Color(255, 255, 255, 255);
        win.mSceneName.Text = GameRoot.SceneName;
        win.GetButton("MenuButton").Depth = -25.0f;
        // Codes 1 and 2 add a text to the end of the scene name; codes 3 to 7 replace it; any
        // other code keeps the plain scene name.
        if (gameplay == 1)
            win.mSceneName.Text += GameRoot.Texts.GetString(50016);
        else if (gameplay == 2)
            win.mSceneName.Text += GameRoot.Texts.GetString(50017);
        else if (gameplay == 3)
            win.mSceneName.Text = GameRoot.Texts.GetString(50018);
        else if (gameplay == 4)
            win.mSceneName.Text = GameRoot.Texts.GetString(50019);
        else if (gameplay == 5)
            win.mSceneName.Text = GameRoot.Texts.GetString(50020);
        else if (gameplay == 6)
            win.mSceneName.Text = GameRoot.Texts.GetString(50021);
        else if (gameplay == 7)
            win.mSceneName.Text = GameRoot.Texts.GetString(50013);
        // The title is centred on the 1024-wide panel and moved 15 to the right, so a label 200
        // wide lands at x 427; code 7 then moves it to the fixed x 578.
        win.mSceneName.Position = new Vector3((1024.0f - win.mSceneName.Width) / 2 + 15, 752.0f, win.mSceneName.Depth);
        if (gameplay == 7)
            win.mSceneName.Position = new Vector3(578, 752.0f, 1.0f);

        win.mResources = TextLabel.Create(node, "default", "yellow");
        win.mResources.Depth = GameRoot.WindowLeyer;
        win.mResources.Position = new Vector3(807.0f , 752.0f, win.mSceneName.Depth);
        win.mResources.TextSize = 8.0f;
        win.mResources.MainColor = Tools.Color(255, 255, 255, 255);

        win.ResourcesValue = GameRoot.Profiles.Current.ResourcesCount;

        win.ActionProcessing(string.Empty);

        // In time mode the water sprite starts with zero height, and UpdateTimeChecker grows it.
        if (GameRoot.Profiles.Current.IsTimeMode)
        {
            win.water = Sprite.Create(node, "UpPanel", "water");
            win.water.Position = new Vector3(1003.0f, 542.0f, 1.0f);
            win.water.Depth = -0.9f;
            win.water.Scale = new Vector3(13, 0.0f, 1.0f);
        }


        win.Show(0.2f);
        return win;
    }

    public void MakeTimeChecker()
    {
        // In time mode this must run before time ends, because UpdateTimeChecker then stops
        // waterEnd's animation.
        if (GameRoot.Profiles.Current.IsTimeMode)
        {
            Sprite bootle = Sprite.Create(gameObject, "UpPanel", "Bottle");
            bootle.Depth = -1.0f;
            bootle.transform.position = new Vector3(984, 641, bootle.Depth);
            bootle.Scale = new Vector3(1.0f, 1.32f, 1.0f);
            waterEnd = Sprite.Create(gameObject, "UpPanel", "waterEnd");
            waterEnd.transform.position = new Vector3(999, 723.0f, 0.0f);
            waterEnd.Play(ChangeType.StartToEndCicled, 0.05f);
            waterEnd.Depth = -3.0f;
        }
    }

    //-------------------------------------------------------------------------
    private void Update()
    {
        // The reset runs before the UpdateWindow check, so it is applied even on frames where the
        // rest of Update is skipped.
        if (ResetResources)
        {
            ResourcesValue = GameRoot.Profiles.Current.ResourcesCount;
            ResetResources = false;
        }
        if (!UpdateWindow())
            return;

        mResources.Depth = GameRoot.WindowLeyer;

        if (ResourcesValue != GameRoot.Profiles.Current.ResourcesCount)
        {
            // For a gap d, the counter moves in steps of 1, 5, 50, 500 or 5000 once d is above 10,
            // 100, 1000 or 10000. Each step is at most half of d, so the counter never passes the
            // target. A step happens when resTime, which grows ten times faster than real time,
            // exceeds 1/d. Example: from 0 to 250, d is 250, the step is 50 and the threshold is
            // 0.004; at 60 frames a second it steps every frame and arrives in 5 frames.
            float measurement = 1.0f / Mathf.Abs(GameRoot.Profiles.Current.ResourcesCount - ResourcesValue);
            float difference = Mathf.Abs(GameRoot.Profiles.Current.ResourcesCount - ResourcesValue);
            int resOffset = 1;
            if (difference > 10)
                resOffset = 5;
            if (difference > 100)
                resOffset = 50;
            if (difference > 1000)
                resOffset = 500;
            if (difference > 10000)
                resOffset = 5000;

            resTime += Time.deltaTime * 10;
            if (resTime > measurement)
            {
                resTime = 0.0f;
                if (ResourcesValue > GameRoot.Profiles.Current.ResourcesCount)
                {
                    ResourcesValue -= resOffset;
                    // Counting down below zero jumps straight to the target.
                    if (ResourcesValue < 0)
						ResourcesValue = GameRoot.Profiles.Current.ResourcesCount;
				}
                else
                    ResourcesValue += resOffset;
            }
        }

        mResources.Text = ResourcesValue.ToString();
	}

    //-------------------------------------------------------------------------
    public static void DecrementTime()
    {
    }


    //-------------------------------------------------------------------------
    public void UpdateTimeChecker(Match3Field field)
    {
        if (GameRoot.Profiles.Current.IsTimeMode)
        {
            // mEndTimePulse adds up frame time, and it is the elapsed value compared with
            // field.FinishTimes.
            mEndTimePulse += Time.deltaTime;

            if (!IsStart)
            {
                IsStart = true;
            }
            mHintTime += Time.deltaTime;
            // Elapsed time over FinishTimes gives the fill fraction: with FinishTimes 120 and 60
            // elapsed, the fraction is 0.5, the height scale is 1.15 and y is 573.
            water.Scale = new Vector3(13, mEndTimePulse / field.FinishTimes * 2.3f, 1.0f);
            water.Position = new Vector3(1003.0f, 542.0f + ((mEndTimePulse / field.FinishTimes) * 62), 1.0f);
            // Once the remaining time is within 60 of the limit, the water starts a red ping-pong
            // pulse, and IsPulse stops it from being restarted each frame.
            if ((Mathf.Abs(Mathf.Abs(field.FinishTimes) - Mathf.Abs(mEndTimePulse)) <= 60) && (!IsPulse))
            {
                if (water != null)
                    water.ChangeColor(new Color(1.0f, 0.0f, 0.0f, 1.0f), 1.0f, ChangeType.PingPongCicled);
                IsPulse = true;
            }
            // At or past the limit, the end sequence runs once, guarded by IsTimeEnd. OnStop is
            // called if set, the time-end window opens over this panel, all sound stops before the
            // level-start sound plays, and both water animations are stopped.
            if ((field.FinishTimes - mEndTimePulse <= 0) && (!IsTimeEnd))
            {
                if (OnStop != null)
                    OnStop();
                tEWnd = TimeEndWindow.Create(this, DynamicScene.CrossSceneEffect.Dark);
                GameRoot.SoundSystem.StopAllSound();
                GameRoot.SoundSystem.PlaySound("levelstart");
                waterEnd.FrameKey.Stop();
                water.ColorKey.Stop();

                IsTimeEnd = true;
            }
        }
	}

	
}
