/*
 * Serves as the shared base for minigame windows. Initialize loads Minigames/<name>/scene, turning
 * each MinigameObject node into an entry of mElements keyed by its Name, then creates the top and
 * bottom panels, wires their buttons and starts the music. Derived classes call
 * UpdateAbstractMinigame at the start of Update; it handles Escape, copies Enabled to the panels
 * and keeps calling WinRules until IsWin is set. The skip button goes through the private Skip,
 * which may ask for confirmation before it raises OnSkip. Helper methods turn elements by
 * RotateValue.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;


public class MinigameAbstract : Window
{
    private UpPanel mUpPanel                                 = null;
    /// <summary>
    /// Created in Initialize; UpdateAbstractMinigame and the derived win rules use the panels
    /// without null checks, so Initialize must succeed first.
    /// </summary>
    protected DownPanelPuzzle mDownPanel                        = null;
    protected LevelEndWindow lvlEndWnd                       = null;
    protected SkipMiniGamesWindow skipminWnd                 = null;
    protected Dialog dlg                                     = null;
    
    public List<TextLabel> mInstruxtion                      = new List<TextLabel>();
    /// <summary>
    /// Filled during scene parsing, keyed by each node's Name attribute; the derived games
    /// enumerate it to deal Types and check for a win.
    /// </summary>
    public Dictionary<string, MinigameObject> mElements      = new Dictionary<string, MinigameObject>();
    public bool IsRotateElement                              = false;
    public bool IsEnd                                        = false;
    public bool IsWin                                        = false;
    public bool IsOpen                                       = false;
    public bool IsApplay                                     = false;
    public bool IsWinEnd                                     = false;    
    public bool IsComplete                                   = false;
    public bool IsConected                                   = false;
    public bool IsClicked                                    = false;
    public bool skipped                                      = false;
    protected MinigameObject mGotObject;
    /// <summary>
    /// Static, so it is shared by all minigames: derived wins raise it, and skips and trophy awards
    /// reset it to 0.
    /// </summary>
    public static int NoHintUsageScenes                      = 0;
    /// <summary>
    /// Seconds summed from Time.deltaTime since the first update; Escape is ignored until this
    /// reaches 1.
    /// </summary>
    private float skipTimeAfterStart;




    protected float   mToRegionSpeed                         = 0.1f;
    protected float   mRotateSpeed                           = 0.1f;

    protected int     mRotateValue                           = 90;                                        
    
    
    /// <summary>
    /// Called by UpdateAbstractMinigame every frame until IsWin becomes true.
    /// </summary>
    public VoidDelegateVoid WinRules;
    public VoidDelegateVoid OnBegin;
    public VoidDelegateVoid OnSkip;
    public VoidDelegateVoid OnShufle;
    

    

    public MinigameObject GetElement(string name)
    {
        return null;
    }
    /// <summary>
    /// Returns the first non-null element whose MouseOver is true, in dictionary enumeration order,
    /// or null when the mouse is over none.
    /// </summary>
    public MinigameObject GetOnMouseElement()
    {
        foreach(MinigameObject po in mElements.Values)
        {
            if(po != null)
            {
                if(po.MouseOver)
                {
                    return po;
                }
            }
        }
        return null;
    }
    public void AddElement(MinigameObject element)
    {        
        
    }
    
    public void AddElement(string str, int i)
    {
        
    }
    public void AddRegionPoint(int x, int y)
    {
        
    }
    /// <summary>
    /// Replaces mInstruxtion with the labels split from text textID and shifts each one by (512,
    /// 55, 0) to depth -16, next to the panels' -15.
    /// </summary>
    public void MakeHelp(int textID)
    {
        mInstruxtion = GameRoot.Texts.SplitString(this.gameObject, 500,100,6, GameRoot.Texts.GetString(textID), TextAlignment.Center, "brown");
        foreach(TextLabel tl in mInstruxtion)
        {
            tl.Position += new Vector3(512,55,0);
            tl.Depth = -16;
        }
        
    }
    /// <summary>
    /// Looks up the key by reference to the element and removes only that entry; nothing changes if
    /// the element is not stored.
    /// </summary>
    public void RemoveElement(MinigameObject element, bool immediatly)
    {
        string  removeKey = string.Empty;
        foreach(KeyValuePair<string, MinigameObject> piece in mElements)
        {
            if(piece.Value == element)
            {
                removeKey = piece.Key;
                break;
            }
        }
        if(removeKey != string.Empty)
        {
            mElements.Remove(removeKey);
        }
    }

    /// <summary>
    /// Returns false when UpdateWindow does, and the derived Update then stops for that frame.
    /// </summary>
    protected bool UpdateAbstractMinigame()
    {
        skipTimeAfterStart += Time.deltaTime;
        // Escape opens the options window through the down panel, or closes it over 0.2 if it is
        // already open.
        if(Input.GetKeyUp(KeyCode.Escape) && skipTimeAfterStart >= 1)
        {
            if(mDownPanel.optWnd == null)
            {
                mDownPanel.OptionButtonPress();
            }
            else
            {
                mDownPanel.optWnd.Destroy(0.2f);
            }
        }
        mDownPanel.Enabled = Enabled;
        mUpPanel.Enabled = Enabled;
       
        if(!UpdateWindow())
            return false;
        
        if(WinRules != null && !IsWin)
        {
            WinRules();
            // A rule that sets IsWin also disables this window, but true is still returned for the
            // current frame.
            if(IsWin)
            {
                Enabled = false;
            }
        }
        return true;
    }


    

    public void SetGotObject(string objectName)
    {
        
    }



    public virtual void ChangePosition(MinigameObject selected1, MinigameObject selected2)
    {

    }

    public float ToRegionSpeed
    {
        get
        {
            return mToRegionSpeed;
        }
        set
        {
            mToRegionSpeed = value;
        }
    }
    public float RotateSpeed
    {
        get
        {
            return mRotateSpeed;
        }
        set
        {
            mRotateSpeed = value;
        }
    }
    public int RotateValue 
    {
        get
        {
            return mRotateValue;
        }
        set
        {
            mRotateValue = value;
        }
    }

    public ChangeKey Rotate(MinigameObject element)
    {
        if(element != null)
        {
            // The z angle is truncated before adding: z 45.7 with RotateValue 90 gives a target of
            // 135.
            int angle = (int)element.Angles.z + mRotateValue;
            return element.ChangeAngles(new Vector3(0, 0, angle), mRotateSpeed, ChangeType.StartToEnd);
        }
        return null;
    }
    
    public ChangeKey RotateRight(MinigameObject element)
    {
        if(element != null)
        {
            // Turns the other way with the same truncation: z 45.7 gives 45 - 90 = -45.
            int angle = (int)element.Angles.z - mRotateValue;
            return element.ChangeAngles(new Vector3(0, 0, angle), mRotateSpeed, ChangeType.StartToEnd);
        }
        return null;
    }
    
    public void Rotate(MinigameObject element, float rotatSpeed)
    {
        if(element != null)
        {
            // Unlike the other overload, this one keeps the fractional z, takes its own speed and
            // returns no ChangeKey.
            element.ChangeAngles(new Vector3(0, 0, element.Angles.z + mRotateValue), rotatSpeed, ChangeType.StartToEnd);
        }
    }


    /// <summary>
    /// Non-MinigameObject nodes pass with true. A node that fails Parse is logged and destroyed,
    /// and the method returns false.
    /// </summary>
    private bool MiniganeAbstractParseObjects(XmlNode node, GameObject parent, ref GameObject newObject)
    {
        if(node.Name == "MinigameObject")
        {
            string name     = Tools.GetAttributeString(node, "Name");
            
            MinigameObject mo = MinigameObject.Create(parent);
            if(mo.Parse(node))
            {
                try
                {
					// A repeated Name makes Add throw; the exception is logged, the new object is
					// destroyed and the method still returns true.
					mElements.Add(name, mo);
                }
                catch(Exception e) 
                {
                    Logger.Message(e.ToString());
                    DestroyImmediate(mo.gameObject);
                }
                newObject = mo.gameObject;

                return true;
            }
            else
            {
                Logger.Message("Error create uzorgame object: " + name);
                DestroyImmediate(mo.gameObject);
            }
            return false;
        }
        return true;
    }

    
    /// <summary>
    /// The callScene and hideOnLoad arguments are not forwarded; the base call always gets null and
    /// true.
    /// </summary>
    public override bool Initialize(
    DynamicScene                    callScene
    , ParseNodeDeledate               parseDelegate
    , string                        sceneFileName
    , DynamicScene.CrossSceneEffect effect
    , bool                          hideOnLoad
    )
    {
        // The own parser runs first, and a caller's delegate is appended to the same multicast
        // delegate.
        ParseNodeDeledate parseNodes = MiniganeAbstractParseObjects;
        if(parseDelegate != null)
        {
            parseNodes += parseDelegate;
        }

        if(!base.Initialize(null, parseNodes, "Minigames/" + sceneFileName + "/scene", effect, true))
        {
            Logger.Message("Create minigame error." + sceneFileName);
            return false;
        }
        mUpPanel = UpPanel.Create(this, "", 4, CrossSceneEffect.None);
        mUpPanel.GetButton("MenuButton").OnPress += MenuPress;
        mUpPanel.Depth = -15;

        mDownPanel = DownPanelPuzzle.Create(this, CrossSceneEffect.None);
        DepthInc();
        mDownPanel.Depth = -15;
        mDownPanel.GetButton("MapButton").OnPress += MapPress;
        
        // Assigned with =, which replaces earlier handlers, so the button always calls the private
        // Skip below; derived Skip methods are reached only through OnSkip.
        mDownPanel.GetButton("SkipButton").OnPress = Skip;
        GameRoot.SoundSystem.StopAllSound(0.0f);
        GameRoot.SoundSystem.BackSoundEnabled = false;
        GameRoot.SoundSystem.PlayMusick("fon_hidden");
        GameRoot.SoundSystem.PlaySound("levelstart");
        return true;
    }

    public void MapPress()
    {
        AskExitMap ae = AskExitMap.Create(this, CrossSceneEffect.Dark);
        ae.Depth = GameRoot.WindowLeyer;
    }
    public void MenuPress()
    {
        // The profile is saved before the exit prompt appears.
        GameRoot.Profiles.Save();
        AskExitMenu ae = AskExitMenu.Create(this, CrossSceneEffect.Dark);
        ae.Depth = GameRoot.WindowLeyer;
    }
    private void Skip()
    {
        GameRoot.SoundSystem.PlaySound("hint");
        // Below mode 2 the player must confirm, and OK adds 2 so later skips go straight through:
        // mode 1 becomes 3. Either way OnSkip runs, the window is disabled and the no-hint counter
        // resets.
        if (GameRoot.Profiles.Current.MiniGameHelpMode < 2)
        {
            skipminWnd = SkipMiniGamesWindow.Create(this, CrossSceneEffect.Dark);

            skipminWnd.GetButton("OkButton").OnPress += delegate()
            {
                GameRoot.Profiles.Current.MiniGameHelpMode += 2;
                GameRoot.Profiles.Save();
                skipminWnd.DestroyImmediate();
                if (OnSkip != null)
                    OnSkip();
                Enabled = false;
                NoHintUsageScenes = 0;
            };
            skipminWnd.GetButton("NoButton").OnPress += delegate()
            {
                skipminWnd.DestroyImmediate();
                // Declining re-enables the window.
                Enabled = true;
            };
        }
        else
        {
            if (OnSkip != null)
                OnSkip();
            Enabled = false;
            NoHintUsageScenes = 0;
        }
    }
    private void Shuffle()
    {
        // Raises OnShufle only when a handler is attached.
        if (OnShufle != null)
            OnShufle();
    }

}
