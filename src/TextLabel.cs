using UnityEngine;
using System;
using System.Xml;

/// <summary>
/// Shows text through a Unity TextMesh, with an optional strike-out line drawn by a LineRenderer.
/// Create builds the object under a parent from GameRoot.Texts and caches its TextMesh. Parse then
/// fills in the text from an ID lookup or a literal attribute, plus a scale. Size is set as the
/// mesh's transform scale and read back from its renderer bounds. mMesh is assigned only in Create,
/// so the members that use it need that call first.
/// </summary>
public class TextLabel : ChangeListener
{
    private TextMesh mMesh;
    private LineRenderer mLineObject;

    public TextLabel()
    {
    }

    /// <summary>
    /// Also toggles the strike-out line, so it does not stay drawn over a hidden label.
    /// </summary>
    public override bool Visible
    {
        get
        {
            return base.Visible;
        }
        set
        {
            base.Visible = value;
            if (mLineObject != null)
            {
                mLineObject.enabled = value;
            }
        }
    }

    /// <summary>
    /// The getter is false when no line exists. Enabling builds the line on first use and places it
    /// again. Disabling destroys it, so the next enable builds a new one.
    /// </summary>
    public bool StrikeOut
    {
        get
        {
            if (mLineObject != null)
            {
                return mLineObject.renderer.enabled;
            }
            return false;
        }
        set
        {
            if (value)
            {
                if (mLineObject == null)
                {
                    mLineObject = LineHelper.CreateLine(gameObject);
                }
                mLineObject.renderer.enabled = true;
                // RGB comes from the line's current material through StrikeOutColor and alpha from
                // MainColor, so the line fades with the label.
                mLineObject.renderer.material.color = new Color(StrikeOutColor.r, StrikeOutColor.g, StrikeOutColor.b, MainColor.a);
                // For example, Position.y 100 and Height 20 give y = 100 - 10 + 2 = 92, from
                // Position.x to Position.x + Width, at z -1.
                mLineObject.SetPosition(0, new Vector3(Position.x, Position.y - Height * 0.5f + 2, -1));
                mLineObject.SetPosition(1, new Vector3(Position.x + Width, Position.y - Height * 0.5f + 2, -1));
            }
            else
            {
                if (mLineObject != null)
                {
                    mLineObject.renderer.enabled = false;
                    // Detaching first takes the line out of the label's hierarchy at once, since
                    // Unity's Destroy only completes later in the frame.
                    mLineObject.transform.parent = null;
                    Destroy(mLineObject.gameObject);
                    mLineObject = null;
                }
            }
        }
    }


    /// <summary>
    /// With no line the getter gives white and the setter does nothing, so set the colour after
    /// enabling StrikeOut.
    /// </summary>
    public Color StrikeOutColor
    {
        get
        {
            if (mLineObject != null)
            {
                return mLineObject.renderer.material.color;
            }
            return Color.white;
        }

        set
        {
            if (mLineObject != null)
            {
                mLineObject.renderer.material.color = value;
            }
        }
    }

    /// <summary>
    /// Applies only to an existing line and is not stored, so a rebuilt line loses it.
    /// </summary>
    public float StrikeOutWidth
    {
        set
        {
            if (mLineObject != null)
            {
                mLineObject.SetWidth(value, value);
            }
        }
    }

    public float StrikeOutDepth
    {
        set
        {
            if (mLineObject != null)
            {
                // Uses the same y as the StrikeOut setter and changes only z; turning StrikeOut on
                // again resets z to -1.
                mLineObject.SetPosition(0, new Vector3(Position.x, Position.y - Height * 0.5f + 2, value));
                mLineObject.SetPosition(1, new Vector3(Position.x + Width, Position.y - Height * 0.5f + 2, value));
            }
        }
    }

    public string Text
    {
        get
        {
            return mMesh.text;
        }

        set
        {
            if (mMesh != null)
            {
                mMesh.text = value;
            }
        }
    }

    /// <summary>
    /// These are world-space renderer bounds, so they already include the scale set by TextSize.
    /// </summary>
    public float Width
    {
        get
        {
           return mMesh.renderer.bounds.size.x;
        }
    }


    public float Height
    {
        get
        {
          return mMesh.renderer.bounds.size.y;
        }
    }

    /// <summary>
    /// Sets the same scale on x and y. The getter returns only x, so after TextSizeX and TextSizeY
    /// differ it reports the x scale.
    /// </summary>
    public float TextSize
    {
        set
        {
            mMesh.gameObject.transform.localScale = new Vector3(value, value, 1);
        }

        get
        {
            return mMesh.gameObject.transform.localScale.x;
        }
    }

    public float TextSizeX
    {
        set
        {
            mMesh.gameObject.transform.localScale = new Vector3(value, mMesh.gameObject.transform.localScale.y, 1);
        }

        get
        {
            return mMesh.gameObject.transform.localScale.x;
        }
    }

    public float TextSizeY
    {
        set
        {
            mMesh.gameObject.transform.localScale = new Vector3(mMesh.gameObject.transform.localScale.x, value, 1);
        }

        get
        {
            return mMesh.gameObject.transform.localScale.y;
        }
    }

    void Update()
    {
        if (!UpdateChanger())
        {
            return;
        }
    }


    /// <summary>
    /// A TextID of 0 or more picks a string from GameRoot.Texts; otherwise the literal Text
    /// attribute is used. 15 is passed as the TextSize fallback. Any exception is logged and gives
    /// false, and values already set stay set.
    /// </summary>
    public override bool Parse(XmlNode node)
    {
        try
        {
            base.Parse(node);
            int id = Tools.GetAttributeInt(node, "TextID");
            if (id >= 0)
            {
                Text = GameRoot.Texts.GetString(id);
            }
            else
            {
                Text = Tools.GetAttributeString(node, "Text");
            }
            TextSize = Tools.GetAttributeFloat(node, "TextSize", 15);
        }
        catch (Exception ex)
        {
            Logger.Message(ex.ToString());
            return false;
        }     
        return true;
    }

    /// <summary>
    /// Any exception is logged and gives null. The TextMesh is read from the same object TextObject
    /// returns.
    /// </summary>
    public static TextLabel Create(GameObject parent, string fontName, string color)
    {
        TextLabel result = null;
        try
        {
            GameObject obj = GameRoot.Texts.TextObject(fontName, color);
            obj.transform.parent = parent.transform;
            obj.name = "TextLabel";
            result = obj.AddComponent<TextLabel>();
            result.mMesh = obj.GetComponent<TextMesh>();
        }
        catch (Exception ex)
        {
            Logger.Message("Error create text label: " + ex.ToString());
            return null;
        }
        return result;
    }
}
