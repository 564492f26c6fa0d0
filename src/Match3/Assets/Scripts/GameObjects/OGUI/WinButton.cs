/*
 * Implements a clickable window button that Create attaches as a child of a Window, that Parse
 * configures from an XML node, and that Update polls each frame. Update hit-tests the mouse
 * against ActiveRect offset by Position and tracks hover time and enter/leave state. It shows the
 * over sprite while hovered, tints the normal sprite grey when inactive, and on a left-button
 * release over it toggles the check state, fires OnPress and plays a click sound. Sprite and text
 * alphas follow the owning window's MainColor, and Parse reads the window's name, so Create must
 * set the window before Parse runs. Keyboard callbacks are raised from the same Update whether or
 * not the button is hovered.
 */
using System.Xml;
using UnityEngine;

/// <summary>
/// Кнопка ОГУИ
/// </summary>
public class WinButton : ChangeListener
{
    /// <summary>
    /// Owning window, taken by Create from the parent's Window component; its MainColor alpha is
    /// copied into sprite and text colours so the button fades along with the window.
    /// </summary>
    private Window mScene;

    /// <summary>
    /// Normally drawn sprite; Update tints it 0.5 grey while Active is false.
    /// </summary>
    private Sprite mNormal;
    /// <summary>
    /// Hover sprite, shown by Update only while MouseOver and Active are both true.
    /// </summary>
    private Sprite mOver;
    /// <summary>
    /// Check mark sprite, created by Parse only when IsCheck is set, and shown while IsChecked is
    /// true.
    /// </summary>
    private Sprite mCheckedSprite;

    /// <summary>
    /// IsCheck makes the button a toggle: each click flips IsChecked and raises OnCheck or
    /// OnUnCheck before OnPress.
    /// </summary>
    public bool IsCheck;
    public bool IsChecked;

    /// <summary>
    /// Hit area relative to Position; Parse replaces this default with the node's Rect attribute.
    /// </summary>
    public Rect ActiveRect = new Rect(0, 0, 1f, 1f);

    /// <summary>
    /// Hint label that fades in after more than 3 seconds of hover; Update uses it only when it is
    /// non-null.
    /// </summary>
    private TextLabel mHint;
    private bool mHintVisible;

    private Color TextHiColor = Color.white;
    /// <summary>
    /// Text colour applied while hovered; its alpha is replaced by the window's alpha.
    /// </summary>
    private Color TextHiColorOver = Color.white;

    public TextLabel DrawText;

    /// <summary>
    /// Result of this frame's hit test, recomputed in every Update that gets past UpdateChanger.
    /// </summary>
    public bool MouseOver;

    /// <summary>
    /// Seconds of continuous hover; reset to zero on any frame where the hit test fails.
    /// </summary>
    private float mMouseOverTime;
    /// <summary>
    /// The hit test requires Active, so an inactive button never sets MouseOver and cannot be
    /// clicked.
    /// </summary>
    public bool Active = true;

    /// <summary>
    /// Событие - наведение мыши
    /// </summary>
    public VoidDelegateVoid OnMouseOver;

    /// <summary>
    /// Enter and leave fire once per transition, tracked by mMouseEnter; leave fires only while
    /// Active and Enabled.
    /// </summary>
    public VoidDelegateVoid OnMouseEnter;
    public VoidDelegateVoid OnMouseLeave;

    /// <summary>
    /// Raised on a left-button release while hovered, after any check toggle and before the click
    /// sound.
    /// </summary>
    public VoidDelegateVoid OnPress;

    public VoidDelegateVoid OnCheck;
    public VoidDelegateVoid OnUnCheck;

    /// <summary>
    /// Key callbacks fire on key-down whether or not the button is hovered; OnKeySpace also
    /// requires the current profile to be named "cheater".
    /// </summary>
    public VoidDelegateVoid OnKeyENTER;
    public VoidDelegateVoid OnKeyEscape;
    public VoidDelegateVoid OnKeySpace;
    public VoidDelegateVoid OnKeyIns;

    /// <summary>
    /// True between OnMouseEnter and OnMouseLeave, so each of them fires once per hover.
    /// </summary>
    private bool mMouseEnter;

    /// <summary>
    /// Изображение в норме
    /// </summary>
    public Sprite Picture
    {
        // DestroyImmediate is called on the previously held sprite before the new one is stored.
        set
        {
            if (mNormal != null)
                mNormal.DestroyImmediate();
            mNormal = value;
        }
        get
        {
            return mNormal;
        }
    }

    /// <summary>
    /// Изображение при наведении
    /// </summary>
    public Sprite Over
    {
        set
        {
            if (mOver != null)
                mOver.DestroyImmediate();
            mOver = value;
        }
        get
        {
            return mOver;
        }
    }

    /// <summary>
    /// Размер текста
    /// </summary>
    public float TextSize
    {
        // Lazily creates the label, then recentres it: x moves left by half its width and y moves
        // by Height/2.5. For example, a 100x40 label on a button at (200,300) lands at (150,316).
        // Depth is set 0.01 below the button's z.
        set
        {
            if (DrawText == null)
                DrawText = TextLabel.Create(gameObject, "default", "whiteButton");
            DrawText.TextSize = value;

            DrawText.Position = new Vector2(Position.x - (DrawText.Width / 2f), Position.y + (DrawText.Height / 2.5f));
            DrawText.Depth = gameObject.transform.position.z - 0.01f;
        }
        get
        {
            // Without a label the getter reports 0.01 rather than zero.
            if (DrawText == null)
                return 0.01f;
            return DrawText.TextSize;
        }
    }

    /// <summary>
    /// Вернуть\установить цвет текста в норме
    /// </summary>
    public Color TextColorTrue
    {
        set
        {
            if (DrawText == null)
                DrawText = TextLabel.Create(gameObject, "default", "whiteButton");
            DrawText.MainColor = value;
        }
        get
        {
            // Without a label the getter reports opaque black and does not create one.
            if (DrawText == null)
                return new Color(0f, 0f, 0f, 1f);
            return DrawText.MainColor;
        }
    }

    /// <summary>
    /// Вернуть\установить текст надписи
    /// </summary>
    public string Caption
    {
        set
        {
            // Same lazy creation and recentring as TextSize, since new text changes the label's
            // width.
            if (DrawText == null)
                DrawText = TextLabel.Create(gameObject, "default", "whiteButton");
            DrawText.Text = value;

            DrawText.Position = new Vector2(Position.x - (DrawText.Width / 2f), Position.y + (DrawText.Height / 2.5f));
            DrawText.Depth = gameObject.transform.position.z - 0.01f;
        }
        get
        {
            // Empty string when no label exists; the getter does not create one.
            if (DrawText == null)
                return string.Empty;
            return DrawText.Text;
        }
    }

    /// <summary>
    /// Включена
    /// </summary>
    public override bool Enabled
    {
        set
        {
            // Disabling hides the over sprite at once instead of waiting for the next Update.
            base.Enabled = value;
            if (!value && mOver != null)
                mOver.Visible = false;
        }
        get
        {
            return base.Enabled;
        }
    }

    /// <summary>
    /// Видимая
    /// </summary>
    public override bool Visible
    {
        set
        {
            // Keeps the over sprite's own visibility across the base change, so hover display
            // stays under Update's control.
            if (mOver != null)
            {
                bool overVisible = mOver.Visible;
                base.Visible = value;
                mOver.Visible = overVisible;
            }
            else
                base.Visible = value;
        }
        get
        {
            return base.Visible;
        }
    }

    private void Update()
    {
        // When UpdateChanger returns false, the whole frame is skipped, including clicks and keys.
        if (!UpdateChanger())
            return;

        Vector3 MPos = new Vector3(GameRoot.MousePosition.x - 24, GameRoot.MousePosition.y + 16, GameRoot.MousePosition.z );
        // The mouse point, offset by -24 in x and +16 in y, must lie inside ActiveRect shifted by
        // Position, and the button must be Visible, Active and Enabled. For example, Position
        // (100,50) with ActiveRect (0,0,80,30) tests x 100..180 and y 50..80.
        if (new Rect(Position.x + ActiveRect.x, Position.y + ActiveRect.y, ActiveRect.width, ActiveRect.height).Contains(MPos) &&
            Visible && Active && Enabled)
        {
            MouseOver = true;
            mMouseOverTime += Time.deltaTime;

            // Once hover exceeds 3 s, the hint fades in over 0.2 s to white at the window's alpha;
            // mHintVisible stops this from repeating during the same hover.
            if ((mMouseOverTime > 3f) && (mHint != null) && (!mHintVisible))
            {
                mHint.ChangeColor(new Color(1f, 1f, 1f, mScene.MainColor.a), 0.2f, ChangeType.StartToEnd);
                mHintVisible = true;
            }

            if (OnMouseOver != null)
                OnMouseOver();

            if (DrawText != null)
            {
                // Saves the current text colour before applying the hover colour, so RestoreColor
                // can bring it back once hover ends.
                DrawText.SaveColor();
                DrawText.MainColor = new Color(TextHiColorOver.r, TextHiColorOver.g, TextHiColorOver.b, mScene.MainColor.a);
            }

            if (!mMouseEnter)
            {
                if (OnMouseEnter != null)
                    OnMouseEnter();
                mMouseEnter = true;
            }

            if (mHintVisible && (mMouseOverTime <= 3f))
            {
                mHintVisible = false;
                mHint.ChangeColor(new Color(1f, 1f, 1f, 0f), 0.2f, ChangeType.StartToEnd);
            }
        }
        else
        {
            MouseOver = false;
            mMouseOverTime = 0;

            // Leave handling runs only while Active and Enabled; otherwise mMouseEnter and the
            // text colour stay as they are.
            if (Active && Enabled)
            {
                if ((mHint != null) && (mHintVisible))
                {
                    // Fades the hint to transparent over 0.2 s.
                    mHint.ChangeColor(new Color(0f, 0f, 0f, 0f), 0.2f, ChangeType.StartToEnd);
                    mHintVisible = false;
                }

                if (mMouseEnter)
                {
                    mMouseEnter = false;
                    if (OnMouseLeave != null)
                        OnMouseLeave();
                }

                if (DrawText != null)
                    DrawText.RestoreColor();
            }
        }

        // With a window, the alpha follows the window and the RGB is 0.5 grey when inactive or
        // white when active. Without a window, the colour is a fixed 0.5 grey at alpha 0.5 when
        // inactive, or opaque white when active.
        if (mNormal != null)
            if (mScene != null)
            {
                if (!this.Active)
                    mNormal.MainColor = new Color(0.5f, 0.5f, 0.5f, mScene.MainColor.a);
                else
                    mNormal.MainColor = new Color(1f, 1f, 1f, mScene.MainColor.a);
            }
            else
            {
                if (!this.Active)
                    mNormal.MainColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
                else
                    mNormal.MainColor = new Color(1f, 1f, 1f, 1f);
            }

        if (mOver != null)
        {
            if (MouseOver && Active)
                mOver.Visible = true;
            else
                mOver.Visible = false;
        }

        // Check mark visibility mirrors IsChecked, so changing IsChecked from code shows on the
        // next frame.
        if (IsCheck && mCheckedSprite != null)
        {
            if (IsChecked)
                mCheckedSprite.Visible = true;
            else
                mCheckedSprite.Visible = false;
        }

        // A click is a left-button release while MouseOver is set, so inactive, disabled or hidden
        // buttons ignore it.
        if (Input.GetMouseButtonUp(0) && MouseOver)
        {
            if (IsCheck)
            {
                if (IsChecked)
                {
                    IsChecked = false;
                    if (OnUnCheck != null)
                        OnUnCheck();
                }
                else
                {
                    IsChecked = true;
                    if (OnCheck != null)
                        OnCheck();
                }
            }

            if (OnPress != null)
                OnPress();

            GameRoot.SoundSystem.PlaySound("menu_button");
        }

        if (Input.GetKeyDown(KeyCode.Insert) && OnKeyIns != null)
            OnKeyIns();

        if (Input.GetKeyDown(KeyCode.Return) && OnKeyENTER != null)
            OnKeyENTER();

        if (Input.GetKeyDown(KeyCode.Escape) && OnKeyEscape != null)
            OnKeyEscape();

        if (Input.GetKeyDown(KeyCode.Space) && GameRoot.Profiles.Current.Name == "cheater" && OnKeySpace != null)
            OnKeySpace();
    }

    /// <summary>
    /// Builds the sprites and label from the node's attributes; it reads mScene.name for every
    /// sprite lookup, so Create must already have set the window.
    /// </summary>
    public override bool Parse(XmlNode node)
    {
        // If NormalSprite is empty, the node's Name attribute is used as the sprite name.
        string NormalSpriteName = Tools.GetAttributeString(node, "NormalSprite");
        if (NormalSpriteName == string.Empty)
            mNormal = Sprite.Create(gameObject, mScene.name, Tools.GetAttributeString(node, "Name"));
        else
            mNormal = Sprite.Create(gameObject, mScene.name, NormalSpriteName);
        if (mNormal != null)
        {
            mNormal.Depth = Depth;
            // The initial tint is chosen by Enabled here, while Update later chooses it by Active.
            if (!this.Enabled)
                mNormal.MainColor = new Color(0.5f, 0.5f, 0.5f, mScene.MainColor.a);
            else
    			mNormal.MainColor = new Color(1f, 1f, 1f, mScene.MainColor.a);
        }

        mOver = Sprite.Create(gameObject, mScene.name, Tools.GetAttributeString(node, "OverSprite"));
        if (mOver != null)
        {
            // Each extra layer calls DepthInc and then takes MaxDepth, in the order over sprite,
            // check mark, text.
            DepthInc();
            mOver.Depth = MaxDepth;
            mOver.Visible = false;
        }

        ActiveRect = Tools.GetAttributeRect(node, "Rect");
        Active = Tools.GetAttributeBool(node, "Active");
        IsCheck = Tools.GetAttributeBool(node, "IsCheck");

        // The hover text colour comes from TextHiColor when GetAttributeEnabled reports it,
        // otherwise from TextHiColorRGBA.
        if (Tools.GetAttributeEnabled(node, "TextHiColor"))
            TextHiColorOver = Tools.GetAttributeColor(node, "TextHiColor");
        else
            TextHiColorOver = Tools.GetAttributeColorRGBA(node, "TextHiColorRGBA");

        if (IsCheck)
        {
            mCheckedSprite = Sprite.Create(gameObject, mScene.name, Tools.GetAttributeString(node, "CheckSprite"));
            if (mCheckedSprite != null)
            {
                DepthInc();
                mCheckedSprite.Depth = MaxDepth;
                mCheckedSprite.Visible = false;
            }
        }

        int TextID = Tools.GetAttributeInt(node, "TextID");
        // A label is created only for a TextID of zero or more.
        if (TextID >= 0)
        {
            DrawText = TextLabel.Create(gameObject, "default", "whiteButton");
            DrawText.Parse(node);
            if (Tools.GetAttributeEnabled(node, "TextColor"))
                DrawText.MainColor = Tools.GetAttributeColor(node, "TextColor");
            else
                DrawText.MainColor = Tools.GetAttributeColorRGBA(node, "TextColorRGBA");

            DepthInc();
            DrawText.Depth = MaxDepth;

            // Places the label at ((Position.x - Width)/2, Height/2 - 3), which differs from the
            // recentring in the TextSize and Caption setters; setting either of those later moves
            // the label.
            DrawText.Position = new Vector3((Position.x - DrawText.Width) / 2, DrawText.Height / 2 - 3, 0);
        }

        return base.Parse(node);
    }

    /// <summary>
    /// Создание кнопки
    /// </summary>
    /// <param name="parent"></param>
    /// <returns></returns>
    public static WinButton Create(GameObject parent)
    {
        // Creates an empty child GameObject under parent, adds the button, and stores the parent's
        // Window as its scene; Parse needs that window.
        GameObject GO_Result = new GameObject();
        GO_Result.transform.parent = parent.transform;
        WinButton Result = GO_Result.AddComponent<WinButton>();
        Result.mScene = parent.GetComponent<Window>();
        return Result;
    }

    private void OnDrawGizmos()
    {
        // Outlines the hit area in green in the editor, using the same Position offset as Update
        // but without the mouse offset.
        Gizmos.color = Color.green;
        Gizmos.DrawLine(new Vector3(Position.x + ActiveRect.xMin, Position.y + ActiveRect.yMin), new Vector3(Position.x + ActiveRect.xMax, Position.y + ActiveRect.yMin));
        Gizmos.DrawLine(new Vector3(Position.x + ActiveRect.xMax, Position.y + ActiveRect.yMin), new Vector3(Position.x + ActiveRect.xMax, Position.y + ActiveRect.yMax));
        Gizmos.DrawLine(new Vector3(Position.x + ActiveRect.xMin, Position.y + ActiveRect.yMax), new Vector3(Position.x + ActiveRect.xMax, Position.y + ActiveRect.yMax));
        Gizmos.DrawLine(new Vector3(Position.x + ActiveRect.xMin, Position.y + ActiveRect.yMin), new Vector3(Position.x + ActiveRect.xMin, Position.y + ActiveRect.yMax));
    }
}
