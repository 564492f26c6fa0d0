/*
 * Fades the GUIText on the same object back and forth between StartColor and EndColor while
 * Started is true, and disables the text while it is false. Each time Started turns on again, the
 * fade restarts from StartColor.
 */
using UnityEngine;

public class FontColorEffect : MonoBehaviour
{
    public Color StartColor = Color.white;
    public Color EndColor = Color.clear;
    public bool Started;
    private float mTime;
    private bool mStartUp;
    private bool Dir = true;

    // Use this for initialization
    void Start() { }

    // Update is called once per frame
    void Update() 
    {
        
        GUIText text = (GUIText)this.GetComponent(typeof(GUIText));

        if (!Started)
        {
            text.enabled = false;
            mStartUp = false;
            return;
        }

        if(!mStartUp)
        {
            mStartUp = true;
            text.material.color = StartColor;
            text.enabled = true;
        }

        if (Dir)
        {
            // Lerp starts from the current color with a factor that climbs to 1, so the color
            // reaches its target when mTime wraps and the direction flips.
            text.material.color = Color.Lerp(text.material.color, EndColor, mTime);
        }
        else
        {
            text.material.color = Color.Lerp(text.material.color, StartColor, mTime);
        }

        mTime += Time.deltaTime;

        if (mTime >= 1f)
        {
            mTime = 0;
            Dir = !Dir;
        }

    }
}
