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
        
        GUIText mText = (GUIText)this.GetComponent(typeof(GUIText));

        if (!Started)
        {
            mText.enabled = false;
            mStartUp = false;
            return;
        }

        if(!mStartUp)
        {
            mStartUp = true;
            mText.material.color = StartColor;
            mText.enabled = true;
        }

        if (Dir)
        {
            mText.material.color = Color.Lerp(mText.material.color, EndColor, mTime);
        }
        else
        {
            mText.material.color = Color.Lerp(mText.material.color, StartColor, mTime);
        }

        mTime += Time.deltaTime;

        if (mTime >= 1f)
        {
            mTime = 0;
            Dir = !Dir;
        }

    }
}
