/*
 * Runs the bottom panel of a hidden-object scene. Create loads its layout, collects the "Anim"
 * sprites through the parse callback, wires the buttons and puts the hint meter in its full state.
 * AddTask fills a task list, StrikeOutTaskName dims entries and ClearTeskNames empties it. Turning
 * HintEnabled off empties the hint gradient and removes the shared HintParticle; Update then
 * refills the gradient one step every 0.1 s and turns the hint back on once it is full.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class DownPanelHO : Window
{
    
    /// <summary>
    /// Slots for task labels, three per row from top (y 94) to bottom (y 40). AddTask picks the
    /// slot by how many labels already exist, so at most nine tasks fit before ClearTeskNames is
    /// called.
    /// </summary>
    private static Vector2[] mLabelPositions = new Vector2[]
    { 
        new Vector2(315, 94), 
        new Vector2(490, 94), 
        new Vector2(640, 94),
		new Vector2(315, 67),
		new Vector2(490, 67),
		new Vector2(640, 67),
		new Vector2(315, 40),
		new Vector2(490, 40),
		new Vector2(640, 40),
    };

    private Dictionary<int, TextLabel> mTextLabels = new Dictionary<int, TextLabel>();
	
    private SpriteContainer mAnims;

    public SpriteContainer Animations { get { return mAnims; } }

    /// <summary>
    /// Static, so one hint emitter is shared by every panel; both HintEnabled and Create replace
    /// it.
    /// </summary>
    public static ParticlesEmitter HintParticle = null;

    public bool HintEnabled   
    {
        set 
        { 
            // True spawns a new shine emitter at the hint button. False shrinks the gradient to
            // height 1 at y 17 and destroys the emitter, which starts the refill in Update.
            mHintEnabled = value; 
            if(mHintEnabled)
            {
                HintParticle = ParticlesEmitter.Create(transform.parent.gameObject, "hintshinines");
                HintParticle.Position = new Vector3(909, 155, 0);
            }
            else
            {
                GetSprite("HintGradient").Scale = new Vector3(GetSprite("HintGradient").Scale.x, 1, GetSprite("HintGradient").Scale.z);
                GetSprite("HintGradient").Position = new Vector3(GetSprite("HintGradient").Position.x, 17, GetSprite("HintGradient").Position.z);
                HintParticle.Destroy(0.1f);
            }
        }
        get { return mHintEnabled; }
    }

    private bool mHintEnabled = true;

    public OptionsWindow optWnd;

    public VoidDelegateVoid OnHintPress { set { GetButton("HintButton").OnPress = value; } }
    
    public static DownPanelHO Create(DynamicScene callScene, CrossSceneEffect effect)
    {
        GameObject newObject = new GameObject();

        DownPanelHO newWindow = newObject.AddComponent<DownPanelHO>();

        newWindow.mAnims = SpriteContainer.Create(newObject);

        // The parse callback runs for the layout nodes; if loading fails the whole object is
        // destroyed and callers get null.
        if (!newWindow.Initialize(callScene, newWindow.DownPanelHOParse, "Panels/downpanelho_scene", effect, false))
        {
            Logger.Message("Error create downpanel window.");
            DestroyImmediate(newObject);
            return null;
        }

        // A missing button is only logged, so the panel is still built.
        try
        {
            newWindow.GetButton("OptionButton").OnPress = newWindow.OptionButtonPress;
            newWindow.GetButton("GlobalMapButton").OnMouseEnter = newWindow.AnimParrots;
        }
        catch
        {
            Logger.Message("Button in DownPanel Error");
        }

        HintParticle = ParticlesEmitter.Create(newWindow.transform.parent.gameObject, "hintshinines");
        HintParticle.Position = new Vector3(909, 155, 0);

        newWindow.GetSprite("HintBack").Depth = -0.11f;
        newWindow.GetSprite("HintGradient").Depth = -0.12f;
        newWindow.GetSprite("HintGlares").Depth = -0.13f;

        // Height 34 is the full value that Update refills to, so a new panel starts with the hint
        // ready.
        newWindow.GetSprite("HintGradient").Scale = new Vector3(newWindow.GetSprite("HintGradient").Scale.x, 34, newWindow.GetSprite("HintGradient").Scale.z);
        newWindow.GetSprite("HintGradient").Position = new Vector3(newWindow.GetSprite("HintGradient").Position.x, 52, newWindow.GetSprite("HintGradient").Position.z);

        newWindow.ActionProcessing(string.Empty);
        newWindow.Show(0.2f);

        return newWindow;
    }

    private void AnimParrots()
    {
        mAnims.GetSprite("parrots").Play(ChangeType.StartToEnd);
    }

    /// <summary>
    /// Only Anim nodes are recorded, under their Name attribute, so AnimParrots can find "parrots";
    /// every node returns true.
    /// </summary>
    private bool DownPanelHOParse(XmlNode node, GameObject parent, ref GameObject newObject)
    {
        if (node.Name == "Anim")
        {
            mAnims.Add(Tools.GetAttributeString(node, "Name"), newObject.GetComponent<Sprite>());
            
        }
        return true;
    }

    public void AddTask(int taskID, int textID)
    {
        TextLabel newLabel = TextLabel.Create(gameObject, "default", "red");
        DepthInc();
        newLabel.Depth = MaxDepth;
        newLabel.Text = GameRoot.Texts.GetString(textID);
        newLabel.TextSize = 6;
        // The slot comes from the count before the add, so the fourth task gets index 3, (315,
        // 67). A duplicate taskID makes Dictionary.Add throw.
        newLabel.Position = mLabelPositions[mTextLabels.Count];
        mTextLabels.Add(taskID, newLabel);
    }

	public void StrikeOutTaskName(int taskID)
    {
		// Unknown IDs are ignored. The color is halved and alpha cut to 70%, so white (1, 1, 1, 1)
		// becomes (0.5, 0.5, 0.5, 0.7).
		if(mTextLabels.ContainsKey(taskID))
        {
            Color color = mTextLabels[taskID].MainColor;
            mTextLabels[taskID].MainColor = new Color(color.r * 0.5f,  color.g * 0.5f, color.b * 0.5f, color.a * 0.7f);
            mTextLabels[taskID].StrikeOut = true;
            mTextLabels[taskID].StrikeOutColor = Tools.Color(103, 66, 51, 255);
            mTextLabels[taskID].StrikeOutWidth = 2;
            mTextLabels[taskID].StrikeOutDepth = -2;
        }
    }

    public void ClearTeskNames()
    {
		foreach(TextLabel label in mTextLabels.Values)
		{
            label.Visible = false;
			label.DestroyImmediate();
		}
		// Clearing resets Count to zero, so the next AddTask starts again at the first slot.
		mTextLabels.Clear();
	}

    public void OptionButtonPress()
    {
        // The panel stays disabled while the options window is open; its OK button and its
        // destruction both turn the panel back on.
        Enabled = false;
        HiddenScene hcallScene = transform.parent.GetComponent<HiddenScene>();
        if (hcallScene != null)
        {
            optWnd = OptionsWindow.Create(hcallScene, CrossSceneEffect.Dark);
            optWnd.GetButton("OkButton").OnPress += delegate() { Enabled = true; };

            optWnd.OnDestroyDelegate += delegate() { Enabled = true; };
        }
    }
    
    void Update()
    {
        if (!UpdateWindow())
            return;

        if (!HintEnabled)
        {
            mHintTime += Time.deltaTime;
            // mHintTime is reset to zero rather than reduced, so each step takes at least 0.1 s.
            // From height 1 the gradient needs 33 steps, about 3.3 s, to reach 34.
            if (mHintTime >= 0.1f)
            {
                mHintTime = 0f;
                GetSprite("HintGradient").Scale = new Vector3(GetSprite("HintGradient").Scale.x, GetSprite("HintGradient").Scale.y + 1, GetSprite("HintGradient").Scale.z);
                GetSprite("HintGradient").Position = new Vector3(GetSprite("HintGradient").Position.x, GetSprite("HintGradient").Position.y + 1, GetSprite("HintGradient").Position.z);
                
                if (GetSprite("HintGradient").Scale.y >= 34)
                {
                    HintEnabled = true;
                    GameRoot.SoundSystem.PlaySound("arteffact_active");
                }
            }
        }
    }
    
    private float mHintTime;
}
