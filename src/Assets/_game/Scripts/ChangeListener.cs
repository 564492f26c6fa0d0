/*
 * Animates an object's position, Euler angles, scale, main color and sprite frame over time using
 * queues of keyframe segments. ChangeKey holds one segment: Start and End values, an optional
 * wait, and a rate derived from the duration. It moves linearly or along a natural cubic spline,
 * and its Next link chains segments. ChangeListener keeps one queue head per channel, and its
 * Change* methods append keys to the tail. Each UpdateChanger call advances every head by
 * Time.deltaTime, writes the value to the transform or material, and on finish promotes Next after
 * copying the old End into its Start. Hide, Show, Damp, lighting, visibility and enabling cascade
 * to child ChangeListeners, and FreeChanger applies the same linear stepping to a property found
 * by reflection.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Values are carried as Vector4 so one type serves positions, angles and scales (w set to 0 by
/// callers), colors (r, g, b, a) and frames (only x used).
/// </summary>
public class ChangeKey
{
	/// <summary>
	/// Raised at most once, from the IsFinished setter, the first time the key is marked finished.
	/// </summary>
	public VoidDelegateVoid OnFinish;
	/// <summary>
	/// OnPing is raised when a ping-pong run reaches End and turns back; OnPong is raised when
	/// PingPongCicled returns to Start and turns forward again.
	/// </summary>
	public VoidDelegateVoid OnPing;
	public VoidDelegateVoid OnPong;
	public VoidDelegateVoid OnDirChange;
	public VoidDelegateVoid OnUpdate;
    /// <summary>
    /// Seconds counted down before motion begins; while it is positive, CurrentValue is held at
    /// Start.
    /// </summary>
    private float mWait;
    public Vector4 Start = Vector4.zero;
    public Vector4 End = Vector4.zero;
	public Vector4 CurrentValue = Vector4.zero;
    /// <summary>
    /// Reciprocal of the duration, so mCurrentTime runs from 0 to 1 in that many seconds: time 2
    /// gives 0.5 per second, about 0.0083 per frame at 60 fps.
    /// </summary>
    private float mUpdateInterval;
    /// <summary>
    /// True while moving toward End; only the ping-pong types ever set it false.
    /// </summary>
    private bool mDirection = true;
    private bool mIsFinished = false;
    public ChangeKey Next = null;
	/// <summary>
	/// A non-null curve makes Update use spline stepping instead of Lerp; it is set only by the
	/// list constructor.
	/// </summary>
	private NaturalCubicSpline Curve = null;
	/// <summary>
	/// Index of the spline segment being walked; mCurrentTime is the 0..1 parameter inside it.
	/// </summary>
	private int mCurrentCubic = 0;

    public ChangeKey(Vector4 start, Vector4 end, float time, ChangeType type)
    {
        Start = start;
        End = end;
        mType = type;
        mWait = 0;
		// Clamping avoids dividing by zero: time 0 becomes an interval of 100000, so the first
		// frame after the wait completes the move.
		if (time < 0.00001f) time = 0.00001f;
        mUpdateInterval = 1.0f / time;
        mCurrentTime = 0.0f;
    }
    /// <summary>
    /// Delegates to the four-argument constructor, which resets mWait to 0, so the wait is assigned
    /// afterwards.
    /// </summary>
    public ChangeKey(Vector4 start, Vector4 end, float wait, float time, ChangeType type)
        : this(start, end, time, type)
    {
        mWait = wait;
    }

	/// <summary>
	/// Start and End become the first and last points, with w set to 0 by the Vector3 to Vector4
	/// conversion. The list must not be empty, and the ChangePosition overload only calls this with
	/// three or more points.
	/// </summary>
	public ChangeKey(ref List<Vector3> points, float wait, float time, ChangeType type)
    {
        mWait = wait;
        mType = type;
		if (time < 0.00001f) time = 0.00001f;
		Curve = new NaturalCubicSpline(ref points, false);
		Start = points[0];
		End = points[points.Count - 1];

		// The total time is split evenly over the spline segments: time 3 with 3 cubics gives each
		// segment a base rate of 1 per second, before per-frame scaling by NormLength.
		mUpdateInterval = 1.0f / (time / Curve.CubicCount);
        mCurrentTime = 0.0f;
		mCurrentCubic = 0;
    }

	/// <summary>
	/// Once true, every later assignment is ignored, so a finished key cannot be restarted and
	/// OnFinish cannot fire twice. Assigning false to an unfinished key changes nothing.
	/// </summary>
	public bool IsFinished { 
        get { return mIsFinished; }
		set { 
			if(!mIsFinished)
			{
				mIsFinished = value;
				if (value && OnFinish != null) OnFinish();
			}
		}
    }
    private ChangeType mType;
    public ChangeType Type
    {
        get { return mType; }
		set { mType = value; }
    }
    private float mCurrentTime;
    public float CurrentTime
    {
        get { return mCurrentTime; }
        set { mCurrentTime = value; }
    }

	/// <summary>
	/// Marks this key finished, which raises its OnFinish, then stops and detaches every key after
	/// it, so UpdateChanger sees a finished key with no successor.
	/// </summary>
	public void Stop()
	{
		mType = ChangeType.StartToEnd;
        IsFinished = true;
		if (Next != null)
		{
			Next.Stop();
			Next = null;
		}
	}

    /// <summary>
    /// Update change values
    /// </summary>
	private void UpdateForLinear()
	{
        if (mDirection)
        {
            mCurrentTime += Time.deltaTime * mUpdateInterval;
            // Clamping to 1 means the value written below is exactly End, and any overshoot from a
            // long frame is dropped.
            if (mCurrentTime >= 1.0f)
            {
				mCurrentTime = 1.0f;
				if (mType == ChangeType.StartToEnd)
				{
                    IsFinished = true;
					CurrentValue = End;
				}
				// Cycled mode emits End for this frame, then rewinds to 0 and returns early. The
				// next frame starts again from Start, and the key never finishes on its own.
				if (mType == ChangeType.StartToEndCicled)
				{
					CurrentValue = Vector4.Lerp(Start, End, mCurrentTime);
					if (OnUpdate != null) OnUpdate();
					mCurrentTime = 0.0f;
					return;
				}
                // Ping-pong reverses at End; the value computed below this frame is still End.
                if (mType == ChangeType.PingPong || mType == ChangeType.PingPongCicled)
                {
                    mDirection = false;
					if (OnDirChange != null) OnDirChange();
					if (OnPing != null) OnPing();
                }
            }
        }
        else
        {
            // The backward leg runs at the same rate, so a ping-pong takes twice the given time.
            mCurrentTime -= Time.deltaTime * mUpdateInterval;
            if (mCurrentTime <= 0.0f)
            {
                mCurrentTime = 0.0f;
                // PingPong finishes on reaching Start again; PingPongCicled turns forward and
                // repeats indefinitely.
                if (mType == ChangeType.PingPong)
                {
                    IsFinished = true;
                }
                else if (mType == ChangeType.PingPongCicled)
                {
                    mDirection = true;
					if (OnDirChange != null) OnDirChange();
					if (OnPong != null) OnPong();
                }
            }
        }
        // Both branches end here unless the cycled case returned, so OnUpdate fires once per
        // active frame.
        CurrentValue = Vector4.Lerp(Start, End, mCurrentTime);
		if (OnUpdate != null) OnUpdate();
	}
	private void UpdateForCurve()
	{
		// The step is scaled by the current segment's NormLength, so segments can take different
		// shares of the total time.
		mCurrentTime += Time.deltaTime * mUpdateInterval*Curve.NormLength(mCurrentCubic);
		if (mCurrentTime >= 1.0f)
		{
			// Leftover progress past 1 is discarded, and the next segment starts at parameter 0.
			mCurrentTime = 0.0f;
			mCurrentCubic++;
			if (mCurrentCubic >= Curve.CubicCount)
			{
				// Every non-cycled type ends at the spline's last point, including the ping-pong
				// types, which have no reverse leg on curves.
				if (mType != ChangeType.StartToEndCicled)
				{
					IsFinished = true;
					CurrentValue = End;
					return;
				}
				if (mType == ChangeType.StartToEndCicled)
				{
					mCurrentTime = 0.0f;
					mCurrentCubic = 0;
				}
			}
		}
		// Curve mode does not raise OnUpdate, OnPing or OnPong.
		CurrentValue = Curve.Eval(mCurrentCubic, mCurrentTime);
	}
    /// <summary>
    /// Finished keys stay frozen at their last value; the wait is consumed before any motion.
    /// </summary>
    public virtual void Update()
    {
        if (IsFinished) return;
        if (mWait > 0.0f)
        {
            // Overshoot is not carried over: a 0.5 s wait with 0.2 s frames reaches -0.1 on the
            // third frame, and motion starts on the fourth.
            mWait -= Time.deltaTime;
            CurrentValue = Start;
            return;
        }

		if (Curve == null)
		{
			UpdateForLinear();
		} else
		{
			UpdateForCurve();
		}
	}

	/// <summary>
	/// Walks Next recursively to the tail, which is used for appending; the chain must not loop
	/// back on itself.
	/// </summary>
	public ChangeKey GetLast()
	{
		if (Next == null) return this;
		return Next.GetLast();
	}
}

/// <summary>
/// Unity component that owns the per-channel key queues. It applies their values through virtual
/// properties that subclasses can redirect, and it propagates visual state to child components.
/// </summary>
public class ChangeListener  : MonoBehaviour
{
#region Events
	/// <summary>
	/// Each finish callback fires when its channel's queue drains completely in UpdateChanger, not
	/// after each key.
	/// </summary>
	public VoidDelegateVoid OnPositionFinish { get { return mOnPositionFinish; } set { mOnPositionFinish = value; } }
	public VoidDelegateVoid OnAngleFinish { get { return mOnAngleFinish; } set { mOnAngleFinish = value; } }
	public VoidDelegateVoid OnScaleFinish { get { return mOnScaleFinish; } set { mOnScaleFinish = value; } }
	public VoidDelegateVoid OnColorFinish { get { return mOnColorFinish; } set { mOnColorFinish = value; } }
	public VoidDelegateVoid OnFrameFinish { get { return mOnFrameFinish; } set { mOnFrameFinish = value; } }
	private VoidDelegateVoid mOnPositionFinish = null;
	private VoidDelegateVoid mOnAngleFinish = null;
	private VoidDelegateVoid mOnScaleFinish = null;
	private VoidDelegateVoid mOnColorFinish = null;
	private VoidDelegateVoid mOnFrameFinish = null;
#endregion
#region Keys
	/// <summary>
	/// Head of each channel's queue; null means the channel is idle. The public setters replace the
	/// whole queue.
	/// </summary>
	private ChangeKey mPositionKeyRoot = null;
	private ChangeKey mAngleKeyRoot = null;
	private ChangeKey mScaleKeyRoot = null;
	private ChangeKey mColorKeyRoot = null;
	private ChangeKey mFrameKeyRoot = null;
	public ChangeKey PositionKey { get { return mPositionKeyRoot; } set { mPositionKeyRoot = value; } }
	public ChangeKey AngleKey { get { return mAngleKeyRoot; } set { mAngleKeyRoot = value; } }
	public ChangeKey ScaleKey { get { return mScaleKeyRoot; } set { mScaleKeyRoot = value; } }
	public ChangeKey ColorKey { get { return mColorKeyRoot; } set { mColorKeyRoot = value; } }
	public ChangeKey FrameKey { get { return mFrameKeyRoot; } set { mFrameKeyRoot = value; } }
#endregion

	/// <summary>
	/// Guards mRestoreColor so that only the first SaveColor since the last restore records the
	/// color.
	/// </summary>
	protected bool mColorSaved = false;
    protected Color mRestoreColor = Color.white;
    public bool IsLightOff = false;
	/// <summary>
	/// Real atom value position
	/// </summary>
	public virtual Vector3 Position
	{
		// Unity's overloaded equality treats a destroyed component as null, so a destroyed
		// listener reads as the origin instead of touching its transform.
		get { if (this != null) return gameObject.transform.position; return Vector3.zero; }
		// The z of value is ignored and the current Depth is kept, so position keys cannot move an
		// object in depth.
		set { if (this != null) gameObject.transform.position = new Vector3(value.x, value.y, Depth); }
	}

	public virtual Vector2 Position2D { get { return gameObject.transform.position; } set { gameObject.transform.position = new Vector3(value.x, value.y, Depth); } }
	/// <summary>
	/// z coordinate
	/// </summary>
	public virtual float Depth { get { return gameObject.transform.position.z; }
		// With a parent, value is an offset from the parent's world z: parent z 5 and value -0.02
		// give z 4.98. Without a parent, it is the absolute z.
		set {
			Vector3 p = gameObject.transform.position;
			if (gameObject.transform.parent)
			{
				p.z = gameObject.transform.parent.position.z + value;
			} else {
				p.z = value;
			}
			gameObject.transform.position = p;
			// mMaxDepth keeps the smallest absolute z ever assigned through this setter.
			if (p.z < mMaxDepth) mMaxDepth = p.z;
		}}
	/// <summary>
	/// Maxdepth storage for attach new child atoms.
	/// </summary>
	private float mMaxDepth = -0.01f;
	/// <summary>
	/// Each call lowers the stored offset by 0.01, so repeated calls give successive children
	/// slightly smaller z values.
	/// </summary>
	public void DepthInc()
	{
		mMaxDepth -= 0.01f;
	}
	/// <summary>
	/// Depth plus the stored offset: Depth 2 with mMaxDepth -0.03 gives 1.97.
	/// </summary>
	public float MaxDepth { get {
			return Depth + mMaxDepth;
		}}

	/// <summary>
	/// Real atom transform euler angles
	/// </summary>
	public virtual Vector3 Angles { 
		set {
			gameObject.transform.eulerAngles = value;
		}
		get { 
			return gameObject.transform.eulerAngles;
		} }
	/// <summary>
	/// Real atom transform scale
	/// </summary>

	public virtual Vector3 Scale { 
		get { if(this != null) return gameObject.transform.localScale; 
            return new Vector3(0, 0, 0); }
		set { if (this != null) gameObject.transform.localScale = value; }
    }

    /// <summary>
    /// Real main texture color
    /// </summary>
	public virtual Color MainColor {
		// Without a renderer, the getter reports white and the setter does nothing, so color keys
		// still run but have no visible effect.
		get { if (gameObject.renderer != null) return gameObject.renderer.material.color; return new Color(1, 1, 1, 1); }
		set { if (gameObject.renderer != null) gameObject.renderer.material.color = value; }
    }

	/// <summary>
	/// Later calls are ignored until RestoreColor, LightOn or Show clears mColorSaved, which keeps
	/// the original color across repeated dimming.
	/// </summary>
	public void SaveColor()
	{
		if (!mColorSaved)
		{
			mRestoreColor = MainColor;
			mColorSaved = true;
		}
	}
	public void RestoreColor()
	{
		if (!mColorSaved) return;
		mColorSaved = false;
		MainColor = mRestoreColor;
	}

	/// <summary>
	/// Fades back to the saved color over 0.1 s and clears the saved flag. The key is appended to
	/// the color queue, so it plays after any pending color keys.
	/// </summary>
	public void LightOn()
	{
        if (IsLightOff)
        {
            IsLightOff = false;
			mColorSaved = false;
			ChangeColor(mRestoreColor, 0.1f, ChangeType.StartToEnd);
			// transform all children
			foreach (Transform child in transform)
			{
				ChangeListener atom = child.GetComponent<ChangeListener>();
				if (atom != null) atom.LightOn();
			}
		}
	}
	public void LightOff()
	{
        if (IsLightOff) return; // allredy light off
        IsLightOff = true;
		SaveColor();
		// Subtracts 0.3 from r, g and b and keeps alpha: (1, 0.5, 0.2, 1) targets (0.7, 0.2, -0.1,
		// 1), with nothing clamped here.
		ChangeColor(new Color(MainColor.r - 0.3f, MainColor.g - 0.3f, MainColor.b - 0.3f, MainColor.a), 0.1f, ChangeType.StartToEnd);
		// transform all children
		foreach (Transform child in transform)
		{
			ChangeListener atom = child.GetComponent<ChangeListener>();
			if (atom != null) atom.LightOff();
		}
	}

	protected int mCurrentFrame;
	/// <summary>
	/// The base class only stores the index; subclasses override this to show the frame.
	/// </summary>
	public virtual int Frame {
		get { return mCurrentFrame; } 
		set	{	mCurrentFrame = value; }
	}
	
	
	protected bool mVisible = true;
	public virtual bool Visible{
		get{
			// With a renderer, its enabled state is the truth; without one, the stored flag is
			// returned.
			if (gameObject.renderer != null) {
				return gameObject.renderer.enabled;
			}
			return mVisible;}
		set{
			// The flag is stored and pushed to every child listener even when no renderer exists.
			if (gameObject.renderer != null) {gameObject.renderer.enabled = value;}				mVisible = value;
			// transform all children
       		foreach (Transform child in transform) {
       			ChangeListener atom = child.GetComponent<ChangeListener>();
       			if (atom != null) {atom.Visible = value;}
    		}
		}
	}

	private bool mEnabled = true;
	public virtual bool Enabled
    {
        get { return mEnabled; }
        set
        {
            // Returning on an unchanged value stops the recursion from revisiting subtrees that
            // already match.
            if (mEnabled == value) return;
            mEnabled = value;
            if (gameObject != null)
            {
                // transform all children
                foreach (Transform child in transform)
                {
                    ChangeListener cl = child.GetComponent<ChangeListener>();
                    if (cl != null)
                    {
                        if (cl.Enabled != value)
                        {
                            cl.Enabled = value;
                        }
                    }
                }
            }

		}
	}
	public bool IsHidden = false;

	/// <summary>
	/// Seconds left before UpdateChanger destroys the object once Destroy has been called.
	/// </summary>
	private float mDestrtyTime = 0;
	private bool mNeedDestroy = false;
	public VoidDelegateVoid OnDestroyDelegate;

	/// <summary>
	/// Clearing the head directly skips UpdateChanger's hand-off, so OnColorFinish is not raised.
	/// </summary>
	public void StopColorKey()
	{
		if(mColorKeyRoot != null)
		{
			mColorKeyRoot.Stop();
			mColorKeyRoot.IsFinished = true;
			mColorKeyRoot = null;
		}
	}
	/// <summary>
	/// Recurses into children first; true if this object or any descendant has a non-empty queue on
	/// any channel.
	/// </summary>
	public bool IsChanged
	{
		get { 
			foreach (Transform child in transform)
			{
				ChangeListener atom = child.GetComponent<ChangeListener>();
				if (atom != null)
				{
					if(atom.IsChanged) return true;
				}
			}
			return mPositionKeyRoot != null ||
			mAngleKeyRoot != null ||
			mScaleKeyRoot != null ||
			mColorKeyRoot != null ||
			mFrameKeyRoot != null;
		}
	}

	public bool IsPositionChanged { get { return mPositionKeyRoot != null; } }
	public bool IsAngleChanged { get { return mAngleKeyRoot != null; } }
	public bool IsScaleChanged { get { return mScaleKeyRoot != null; } }
	public bool IsColorChanged { get { return mColorKeyRoot != null; } }
	public bool IsFrameChanged { get { return mFrameKeyRoot != null; } }
	
	private bool mFlipHorisontal = false;
	/// <summary>
	/// Setting true negates the current x scale every time, so assigning true twice restores the
	/// original sign; false forces x positive.
	/// </summary>
	public bool FlipHorisontal { get { return mFlipHorisontal; }
		set	{ 
			mFlipHorisontal = value;
			if(value)
			{
				Vector3 v = Scale;
				v.x = -v.x;
				Scale = v;
			}
			else
			{
				Vector3 v = Scale;
				v.x = Math.Abs(v.x);
				Scale = v;
			}
		}
	}
	
	private bool mFlipVertical = false;
	/// <summary>
	/// Same rules as the horizontal flip, applied to the y scale.
	/// </summary>
	public bool FlipVertical { get { return mFlipVertical; }
		set	{ 
			mFlipVertical = value;
			if(value)
			{
				Vector3 v = Scale;
				v.y = -v.y;
				Scale = v;
			}
			else
			{
				Vector3 v = Scale;
				v.y = Math.Abs(v.y);
				Scale = v;
			}
		}
	}

	/// <summary>
	/// Returns the fade key for this object only. If it is already hidden, it logs and returns null
	/// without touching children. SaveColor runs first so Show can return to the original color.
	/// </summary>
	public virtual ChangeKey Hide(float time)
	{
		if(IsHidden)
		{
			Logger.Message("Object "+gameObject.name+" allredy hidden.");
			return null;
		}
		IsHidden = true;
		SaveColor();
		if(time > 0.0001f)
		{
			// Fades to 1% of each color channel with alpha 0 over time; children start their own
			// fades with the same duration.
			ChangeKey key = ChangeColor(MainColor, 
				                            new Color(MainColor.r*0.01f, MainColor.g*0.01f, MainColor.b*0.01f, 0),
			                time, 
			                ChangeType.StartToEnd);
			// transform all children
			foreach (Transform child in transform) {
				ChangeListener atom = child.GetComponent<ChangeListener>();
				if (atom) {
					atom.Hide(time);
				}
			}
			return key;
		}
		else
		{
			// A time of 0.0001 s or less skips animation and goes straight to transparent black,
			// returning null.
			MainColor = new Color(0, 0, 0, 0);
			// transform all children
			foreach (Transform child in transform) {
				ChangeListener atom = child.GetComponent<ChangeListener>();
				if (atom != null) { atom.Hide(time); }
			}
		}
		return null;
	}
	
	/// <summary>
	/// Halves r, g and b and keeps alpha. Damp has no hidden check, so repeated calls compound,
	/// while SaveColor still keeps the first color.
	/// </summary>
	public virtual ChangeKey Damp(float time)
	{
		SaveColor();
		ChangeKey key = ChangeColor(MainColor, 
				                            new Color(MainColor.r*0.5f, MainColor.g*0.5f, MainColor.b*0.5f, MainColor.a),
			                time, 
			                ChangeType.StartToEnd);
		// transform all children
		foreach (Transform child in transform) {
			ChangeListener atom = child.GetComponent<ChangeListener>();
			if (atom) {
				atom.Damp(time);
			}
		}
		return key;
	}
	
	/// <summary>
	/// Does nothing unless hidden. It fades from the current color to the saved one, and IsHidden
	/// clears only when the fade finishes, so Hide returns null until then.
	/// </summary>
	public virtual ChangeKey Show(float time)
	{
		if(!IsHidden) return null;
		ChangeKey key = ChangeColor(MainColor, mRestoreColor, time, ChangeType.StartToEnd);
		key.OnFinish += delegate {IsHidden = false; };
		// Cleared right away so the next SaveColor captures a fresh color.
		mColorSaved = false;
		foreach (Transform child in transform) {
			ChangeListener atom = child.GetComponent<ChangeListener>();
			if (atom) {
			atom.Show(time);
			}
		}
		return key;
	}

    /// <summary>
    /// Change position to destination. 
    /// </summary>
	public ChangeKey ChangePosition(Vector3 end, float time, ChangeType type)
    {
        // The start is read when the key is queued. For a key queued behind others, UpdateChanger
        // later replaces it with the previous key's End.
        return ChangePosition(Position, end, 0, time, type);
    }

    /// <summary>
    /// Change position to destination. 
    /// </summary>
	public ChangeKey ChangePosition(Vector3 end, float wait, float time, ChangeType type)
    {
        return ChangePosition(Position, end, wait, time, type);
    }
	/// <summary>
	/// Change position other start and destination. 
	/// </summary>
	public ChangeKey ChangePosition(Vector3 start, Vector3 end, float time, ChangeType type)
	{
		return ChangePosition(start, end, 0, time, type);
	}
	
	/// <summary>
	/// Change position other start and destination. 
	/// </summary>
	public ChangeKey ChangePosition(Vector3 start, Vector3 end, float wait, float time, ChangeType type)
	{
		// Set duration of transition
		ChangeKey key = new ChangeKey(new Vector4(start.x, start.y, start.z, 0), new Vector4(end.x, end.y, end.z, 0), wait, time, type);
		// Appends to the tail so position moves play one after another instead of replacing each
		// other.
		if (mPositionKeyRoot == null)
		{
			mPositionKeyRoot = key;
		}
		else
		{
			ChangeKey last = mPositionKeyRoot.GetLast();
			last.Next = key;
		}
		return key;
	}
	/// <summary>
	/// Zero points return null, one point moves from the current position to it, two points make a
	/// straight segment, and three or more build a spline key.
	/// </summary>
	public ChangeKey ChangePosition(ref List<Vector3> points, float wait, float time, ChangeType type)
	{
		if (points.Count == 0) return null;
		if (points.Count < 2) return ChangePosition(points[0], wait, time, type);
		if (points.Count < 3) return ChangePosition(points[0], points[1], wait, time, type);
		ChangeKey key = new ChangeKey(ref points, wait, time, type);
		if (mPositionKeyRoot == null)
		{
			mPositionKeyRoot = key;
		}
		else
		{
			ChangeKey last = mPositionKeyRoot.GetLast();
			last.Next = key;
		}
		return key;
	}
	public ChangeKey ChangePosition(ref List<Vector3> points, float time, ChangeType type)
	{
		return ChangePosition(ref points, 0, time, type);
	}

	/// <summary>
	/// Change rotation to destination.
	/// </summary>
	public ChangeKey ChangeAngles(Vector3 end, float time, ChangeType type)
	{
		// Components are interpolated independently on eulerAngles, which Unity reports in 0..360,
		// so going from 350 to 10 sweeps back through 180.
		return ChangeAngles(Angles, end, 0, time, type);
	}
	/// <summary>
	/// Change rotation other start and destination. 
	/// </summary>
	public ChangeKey ChangeAngles(Vector3 start, Vector3 end, float time, ChangeType type)
	{
		return ChangeAngles(start, end, 0, time, type);
	}
	/// <summary>
	/// Change rotation other start and destination.
	/// </summary>
	public ChangeKey ChangeAngles(Vector3 start, Vector3 end, float wait, float time, ChangeType type)
	{
		// Set duration of transition
		ChangeKey key = new ChangeKey(new Vector4(start.x, start.y, start.z, 0), new Vector4(end.x, end.y, end.z, 0), wait, time, type);
		if (mAngleKeyRoot == null)
		{
			mAngleKeyRoot = key;
		}
		else
		{
			ChangeKey last = mAngleKeyRoot.GetLast();
			last.Next = key;
		}
		return key;
	}
    /// <summary>
    /// Queues one key per waypoint with an equal share of the time: 3 s over 3 points gives 1 s
    /// each. No key is returned.
    /// </summary>
    public void ChangeAngle(ref List<Vector3> points, float time, ChangeType type)
    {
        if (points.Count < 1) return;
        float timePart = time / points.Count;
        foreach (Vector3 wp in points)
        {
            ChangeAngles(wp, timePart, type);
        }
    }
	
	/// <summary>
	/// Change scale to destination.
	/// </summary>
	public ChangeKey ChangeScale(Vector3 end, float time, ChangeType type)
	{
		return ChangeScale(Scale, end, 0, time, type);
	}
	/// <summary>
	/// Change scale other start and destination. 
	/// </summary>
	public ChangeKey ChangeScale(Vector3 start, Vector3 end, float time, ChangeType type)
	{
		return ChangeScale(start, end, 0, time, type);
	}
	/// <summary>
	/// Change scale other start and destination. 
	/// </summary>
	public ChangeKey ChangeScale(Vector3 start, Vector3 end, float wait, float time, ChangeType type)
	{
		// Set duration of transition
		ChangeKey key = new ChangeKey(new Vector4(start.x, start.y, start.z, 0), new Vector4(end.x, end.y, end.z, 0), wait, time, type);
		if (mScaleKeyRoot == null)
		{
			mScaleKeyRoot = key;
		}
		else
		{
			ChangeKey last = mScaleKeyRoot.GetLast();
			last.Next = key;
		}
		return key;
	}
    /// <summary>
    /// Same splitting as the angle list: each waypoint gets time divided by the point count.
    /// </summary>
    public void ChangeScale(ref List<Vector3> points, float time, ChangeType type)
    {
        if (points.Count < 1) return;
        float timePart = time / points.Count;
        foreach (Vector3 wp in points)
        {
            ChangeScale(wp, timePart, type);
        }
    }

	/// <summary>
	/// Change color to destination.
	/// </summary>
	public ChangeKey ChangeColor(Color end, float time, ChangeType type)
	{
		return ChangeColor(MainColor, end, 0, time, type);
	}
	/// <summary>
	/// Change color to destination.
	/// </summary>
	public ChangeKey ChangeColor(Color end, float wait, float time, ChangeType type)
	{
		return ChangeColor(MainColor, end, wait, time, type);
	}

	/// <summary>
	/// Change color other start and destination. 
	/// </summary>
	public ChangeKey ChangeColor(Color start, Color end, float time, ChangeType type)
	{
		return ChangeColor(start, end, 0, time, type);
	}
	/// <summary>
	/// Change color other start and destination. 
	/// </summary>
	public ChangeKey ChangeColor(Color start, Color end, float wait, float time, ChangeType type)
	{
		// Set duration of transition
		ChangeKey key = new ChangeKey(new Vector4(start.r, start.g, start.b, start.a), 
            new Vector4(end.r, end.g, end.b, end.a), wait, time, type);
		if (mColorKeyRoot == null)
		{
			mColorKeyRoot = key;
		}
		else
		{
			ChangeKey last = mColorKeyRoot.GetLast();
			last.Next = key;
		}
		return key;
	}

    /// <summary>
    /// Each color waypoint becomes its own queued key with an equal share of the time.
    /// </summary>
    public void ChangeColor(ref List<Color> points, float time, ChangeType type)
    {
        if (points.Count < 1) return;
        float timePart = time / points.Count;
        foreach (Color wp in points)
        {
            ChangeColor(wp, timePart, type);
        }
    }

	/// <summary>
	/// Change frame start, end, speed
	/// </summary>
	public ChangeKey ChangeFrame(int start, int end, float fps, ChangeType type)
	{
		// Set duration of transition
		float dist = Math.Abs(start - end);
		// Duration is frame distance divided by fps: frames 0 to 12 at 24 fps take 0.5 s. An fps
		// of 0 with a nonzero distance gives an infinite time, so the rate becomes 0 and the key
		// never advances.
		float time = dist / fps;
		ChangeKey key = new ChangeKey(new Vector4(start, 0, 0, 0), new Vector4(end, 0, 0, 0), time, type);
		if (mFrameKeyRoot == null)
		{
			mFrameKeyRoot = key;
			// The first frame is shown immediately only when no frame animation is queued.
			Frame = start;
		}
		else
		{
			ChangeKey last = mFrameKeyRoot.GetLast();
			last.Next = key;
		}
		return key;
	}
	

	/// <summary>
	/// Only the first call counts. It hides over time, disables the object, and leaves the
	/// countdown to UpdateChanger; if the object is already hidden, Hide does nothing but
	/// destruction still follows.
	/// </summary>
	public virtual void Destroy (float time)
	{
		if(mNeedDestroy) return;
		mDestrtyTime = time;
		mNeedDestroy = true;
		Hide(time);
		Enabled = false;
	}

    public void DestroyImmediate()
    {
		if(gameObject != null)
		{
			if (OnDestroyDelegate != null) OnDestroyDelegate();
			// OnDestroyDelegate runs before the GameObject is destroyed at once; the true argument
			// lets Unity destroy it even if it is an asset.
			UnityEngine.Object.DestroyImmediate(gameObject, true);
		}
    }

	/// <summary>
	/// Returns false once the object is destroyed or disabled. Position, angle, scale and color
	/// still advance while disabled, which lets Destroy's fade run, but frames stop.
	/// </summary>
	public bool UpdateChanger()
	{
		// Position
		if(mPositionKeyRoot != null)
		{
			mPositionKeyRoot.Update();
			// Written every call, including during a key's wait, when CurrentValue equals Start.
			Position = new Vector3(mPositionKeyRoot.CurrentValue.x, mPositionKeyRoot.CurrentValue.y, mPositionKeyRoot.CurrentValue.z);
			if (mPositionKeyRoot.IsFinished)
			{
				ChangeKey next = mPositionKeyRoot.Next;
				if (next != null)
				{
					// The next key continues from where this one ended, whatever start it was
					// queued with. Spline keys use Start only during their wait.
					next.Start = mPositionKeyRoot.End;
					mPositionKeyRoot = next;
				}
				else
				{
					mPositionKeyRoot = null;
					if (OnPositionFinish != null) OnPositionFinish();
				}
			}
		}

		// Angle
		if(mAngleKeyRoot != null)
		{
			mAngleKeyRoot.Update();
			Angles = new Vector3(mAngleKeyRoot.CurrentValue.x, mAngleKeyRoot.CurrentValue.y, mAngleKeyRoot.CurrentValue.z);
			if (mAngleKeyRoot.IsFinished)
			{
				ChangeKey next = mAngleKeyRoot.Next;
				if (next != null)
				{
					next.Start = mAngleKeyRoot.End;
					mAngleKeyRoot = next;
				}
				else
				{
					mAngleKeyRoot = null;
					if (OnAngleFinish != null) OnAngleFinish();
				}
			}
		}

		// Scale
		if(mScaleKeyRoot != null)
		{
			mScaleKeyRoot.Update();
			Scale = new Vector3(mScaleKeyRoot.CurrentValue.x, mScaleKeyRoot.CurrentValue.y, mScaleKeyRoot.CurrentValue.z);
			if (mScaleKeyRoot.IsFinished)
			{
				ChangeKey next = mScaleKeyRoot.Next;
				if (next != null)
				{
					next.Start = mScaleKeyRoot.End;
					mScaleKeyRoot = next;
				}
				else
				{
					mScaleKeyRoot = null;
					if (OnScaleFinish != null) OnScaleFinish();
				}
			}
		}

		// Color
		if(mColorKeyRoot != null)
		{
			mColorKeyRoot.Update();
			MainColor = new Color(mColorKeyRoot.CurrentValue.x, mColorKeyRoot.CurrentValue.y, mColorKeyRoot.CurrentValue.z, mColorKeyRoot.CurrentValue.w);
			if (mColorKeyRoot.IsFinished)
			{
				ChangeKey next = mColorKeyRoot.Next;
				if (next != null)
				{
					next.Start = mColorKeyRoot.End;
					mColorKeyRoot = next;
				}
				else
				{
					mColorKeyRoot = null;
					if (OnColorFinish != null) OnColorFinish();
				}
			}
		}

		// Destroy
		if (mNeedDestroy)
		{
			// Counts down only after Destroy; the color fade above advances in the same call.
			mDestrtyTime -= Time.deltaTime;
			if (mDestrtyTime <= 0)
			{
				DestroyImmediate();
				return false;
			}
		}
		if (!Enabled) return false;

		// Frame
		if (mFrameKeyRoot != null)
		{
			// Unlike the other channels, a finished frame key is replaced on the next call without
			// updating, so the successor starts one call later and keeps its own Start.
			if (mFrameKeyRoot.IsFinished)
			{
				mFrameKeyRoot = mFrameKeyRoot.Next;
				if (mFrameKeyRoot == null)
				{
					if (OnFrameFinish != null) OnFrameFinish();
				}
				
			}
			else
			{
				mFrameKeyRoot.Update();
				// Truncation picks the frame: an x of 3.9 shows frame 3, and the end frame appears
				// only when the key reaches End.
				if (Frame != (int)mFrameKeyRoot.CurrentValue.x)
				{
					Frame = (int)mFrameKeyRoot.CurrentValue.x;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Enabled and Visible are read first and cascade to children, then the transform and color. A
	/// Color attribute takes precedence over ColorRGBA, and the method returns true.
	/// </summary>
	public virtual bool Parse(XmlNode node)
	{
		Enabled = Tools.GetAttributeBool(node, "Enabled", true);
		Visible = Tools.GetAttributeBool(node, "Visible", true);

        Position = Tools.GetAttributeVector3(node, "Position");
        Scale = Tools.GetAttributeVector3(node, "Scale", Vector3.one);
        Angles = Tools.GetAttributeVector3(node, "Angles", Vector3.zero);

		if (Tools.GetAttributeEnabled(node, "Color"))
		{
			MainColor = Tools.GetAttributeColor(node, "Color");
		} else
		{
			MainColor = Tools.GetAttributeColorRGBA(node, "ColorRGBA");
		}
		
		return true;
	}
}

/// <summary>
/// Generic linear changer that writes each interpolated value into a property looked up by name,
/// instead of into a Vector4 field.
/// </summary>
public abstract class FreeChanger<ObjType, T> : MonoBehaviour
{
	public VoidDelegateVoid OnFinish;
	public VoidDelegateVoid OnPing;
	public VoidDelegateVoid OnPong;
	public VoidDelegateVoid OnDirChange;
	public VoidDelegateVoid OnUpdate;
    protected T mStart;
    protected T mEnd;
    protected T mCurrent;
    protected bool mDirection;
    protected bool IsFinished = false;
    protected float mWait;
    protected float mUpdateInterval;
    protected float mCurrentTime;
    protected string mGetter;
    protected ChangeType mType;
    protected PropertyInfo mProperty;

    /// <summary>
    /// Creates a helper GameObject under GameRoot.Instance and looks up the named property on the
    /// GameObject type. Unlike ChangeKey, the time is not clamped, so 0 gives an infinite rate.
    /// </summary>
    public FreeChanger(ObjType parent, string propertyName, T start, T end, float wait, float time, ChangeType type)
    {
        GameObject go = new GameObject("FChVector4 " + propertyName);
        go.transform.parent = GameRoot.Instance.gameObject.transform;
        mStart = start;
        mEnd = end;
        mWait = wait;
        mUpdateInterval = 1.0f / time;
        mType = type;
        mProperty = typeof(GameObject).GetProperty(propertyName);
    }

    /// <summary>
    /// Follows the same direction and ChangeType rules as ChangeKey's linear update, but writes the
    /// result through mProperty on the parent transform.
    /// </summary>
    private void UpdateCanger()
    {
        if (mDirection)
        {
            mCurrentTime += Time.deltaTime * mUpdateInterval;
            if (mCurrentTime >= 1.0f)
            {
                mCurrentTime = 1.0f;
                if (mType == ChangeType.StartToEnd)
                {
                    IsFinished = true;
                }
                // In cycled mode, OnUpdate fires first and the property then receives the Start
                // value, whereas ChangeKey emits End on the wrapping frame.
                if (mType == ChangeType.StartToEndCicled)
                {
					if (OnUpdate != null) OnUpdate();
                    mCurrentTime = 0.0f;
                    mProperty.SetValue(base.transform.parent, Lerp(mStart, mEnd, mCurrentTime), null);
                    return;
                }
                if (mType == ChangeType.PingPong || mType == ChangeType.PingPongCicled)
                {
                    mDirection = false;
					if (OnDirChange != null) OnDirChange();
					if (OnPing != null) OnPing();
                }
            }
        }
        else
        {
            mCurrentTime -= Time.deltaTime * mUpdateInterval;
            if (mCurrentTime <= 0.0f)
            {
                mCurrentTime = 0.0f;
                if (mType == ChangeType.PingPong)
                {
                    IsFinished = true;
                }
                else if (mType == ChangeType.PingPongCicled)
                {
                    mDirection = true;
					if (OnDirChange != null) OnDirChange();
					if (OnPong != null) OnPong();
                }
            }
        }
        mProperty.SetValue(base.transform.parent, Lerp(mStart, mEnd, mCurrentTime), null);
		if (OnUpdate != null) OnUpdate();
    }

    /// <summary>
    /// Each subclass supplies the interpolation for its T, and the result is always a Vector3.
    /// </summary>
    protected abstract Vector3 Lerp(T value1, T value2, float amount);
}

public class FreeChangerV3<ObjType> : FreeChanger<ObjType,Vector3>
{
    public FreeChangerV3(ObjType parent, string propertyName, Vector3 start, Vector3 end, float wait, float time, ChangeType type)
        : base(parent, propertyName, start, end, wait, time, type) { }

    /// <summary>
    /// Vector3.Lerp clamps the amount to the range 0 to 1.
    /// </summary>
    protected override Vector3 Lerp(Vector3 value1, Vector3 value2, float amount)
    {
        return Vector3.Lerp(value1, value2, amount);
    }
}
