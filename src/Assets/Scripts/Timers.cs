/*
 * Ticker and TimeBomb are per-frame components that destroy their own GameObject when they finish.
 * Ticker is created under GameRoot and fires OnTick at a fixed rate until StopCondition returns
 * true or, when no condition is set, its lifetime runs out. TimeBomb counts down its time, then
 * adds the queued component types to its parent, fires OnTime and destroys itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;


public class Ticker : MonoBehaviour
{
	private float mUpdatePeriod;
	private float mCurrentPeriod;

	private float mLifeTime;

	public VoidDelegateVoid OnTick;
	public BoolDelegateVoid StopCondition;

	public static Ticker Create(float lifeTime, int fps)
	{
		GameObject go = new GameObject("Ticker");
		go.transform.parent = GameRoot.Instance.gameObject.transform;
		Ticker ticker = go.AddComponent<Ticker>();
		// With fps 30 the period is 1/30, about 0.033 seconds.
		ticker.mUpdatePeriod = 1.0f/fps;
		ticker.mLifeTime = lifeTime;
		return ticker;
	}
	/// <summary>
	/// mLifeTime stays 0 here, so StopCondition must be set before the first Update or the ticker
	/// is destroyed on that frame.
	/// </summary>
	public static Ticker Create(int fps)
	{
		GameObject go = new GameObject("Ticker");
		go.transform.parent = GameRoot.Instance.gameObject.transform;
		Ticker ticker = go.AddComponent<Ticker>();
		ticker.mUpdatePeriod = 1.0f/fps;
		return ticker;
	}

	// Update is called once per frame
	void Update()
	{
		if (gameObject.active)
		{
			if (StopCondition != null)
			{
				if (StopCondition())
				{
					DestroyImmediate(gameObject);
					return;
				}
			}
			else
			{
				mLifeTime -= Time.deltaTime;
				if (mLifeTime <= 0)
				{
					DestroyImmediate(gameObject);
					return;
				}
			}
			mCurrentPeriod += Time.deltaTime;
			if (mCurrentPeriod >= mUpdatePeriod)
			{
				// Resetting to zero drops leftover time, so at most one tick fires per frame.
				mCurrentPeriod = 0;
				if (OnTick != null) OnTick();
			}
		}

	}
}

public class TimeBomb : MonoBehaviour
{
	List<Type> mActions = new List<Type>();
	private GameObject mParent;
	public float mTime;

	public VoidDelegateVoid OnTime;

	public void AddAction<T>()
	{
		mActions.Add(typeof(T));
	}
	
	void Update()
	{
		mTime-=Time.deltaTime;
		if (mTime > 0)
			return;
		if (mParent == null)
		{
			DestroyImmediate(this, true);
		}
		for (int i=0;i<mActions.Count;++i)
		{
			// Components are added by type in the order AddAction queued them.
			mParent.AddComponent(mActions[i]);
		}
		if (OnTime != null) OnTime();
		DestroyImmediate(gameObject, true);
	}
	public bool Parse(XmlNode node)
	{
		return true;
	}
	public static TimeBomb Create(GameObject parent, float time)
	{
		GameObject go = new GameObject();
		go.transform.parent = parent.transform;
		TimeBomb bomb = go.AddComponent<TimeBomb>();
		bomb.mParent = parent;
		bomb.mTime = time;
		return bomb;
	}
}
