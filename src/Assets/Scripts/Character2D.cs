/*
 * Drives a 2D character's sprite animations from its own movement. Each frame it compares the
 * position before and after UpdateChanger and, while moving, picks a looping walk clip by
 * direction. After 30 seconds standing still it plays a random one-shot idle clip with a sound.
 * All clips sit in one SpriteContainer whose add order fixes the indices used below, and showing a
 * clip first hides the rest. IdleEnd, SetIdle and the one-shot clip's finish callback return the
 * character to a looping clip.
 */
using UnityEngine;

public class Character2D : ChangeListener
{
	SpriteContainer mIdles;
	float mIdleTime;
	public Vector3 delta = Vector3.zero;
	public bool UpdateIdles = true;
	/// <summary>
	/// Returns null when the anim_ section for the name can't be loaded. Clips are added in a fixed
	/// order: index 0 is MoveRight, 1 MoveDown, 2 MoveLeft, 3 MoveUp, 4 Stay, and 5 to 9 are the
	/// one-shot idles. The character starts on MoveDown.
	/// </summary>
	public static Character2D Create(GameObject parent, string charName)
	{
		if (SpritesCollection.LoadSectionFromFile("anim_" + charName))
		{
			GameObject go = new GameObject("Character_" + charName);
			go.transform.parent = parent.transform;
			Character2D ch = go.AddComponent<Character2D>();
			ch.mIdles = SpriteContainer.Create(go);
			ch.mIdles.Add(charName, "MoveRight");
			ch.mIdles.Add(charName, "MoveDown");
			ch.mIdles.Add(charName, "MoveLeft");
			ch.mIdles.Add(charName, "MoveUp");
			ch.mIdles.Add(charName, "Stay");
			ch.mIdles.Add(charName, "Hi");
			ch.mIdles.Add(charName, "Dance");
			ch.mIdles.Add(charName, "Himnastic");
			ch.mIdles.Add(charName, "DoSleep");
			ch.mIdles.Add(charName, "Dance2");
			ch.mIdles.Visible = false;
			ch.mIdles[1].Visible = true;
			return ch;
		}
		return null;
	}

	// Update is called once per frame
	void Update()
	{
		Vector3 prev = Position;
		if (!UpdateChanger())
			return;
		if (UpdateIdles)
		{
			// delta is the old position minus the new one, so a rightward step gives a negative x.
			// For example, moving from x=2 to x=3 gives delta.x=-1, which picks clip 0, MoveRight.
			delta = prev - Position;
			if (delta.x == 0 && delta.y == 0)
			{
				//обработка idle
				mIdleTime += Time.deltaTime;
				if (mIdleTime>=30f)
				{
					mIdleTime = 0;
					mIdles.Visible = false;
					// The returned index is matched against 5 to 9 below to choose the sound; the
					// clip's finish key brings back the Stay loop.
					int idle = Tools.Randomize.Int(5, 9);
					mIdles[idle].Visible = true;
					ChangeKey key = mIdles[idle].Play(ChangeType.StartToEnd);
					if (idle==5) GameRoot.SoundSystem.PlaySound("Girl_Hand");
					if (idle==6) GameRoot.SoundSystem.PlaySound("Girl_dance");
					if (idle==7) GameRoot.SoundSystem.PlaySound("Girl_Gymnastic");
					if (idle==8) GameRoot.SoundSystem.PlaySound("Girl_Yawn");
					if (idle==9) GameRoot.SoundSystem.PlaySound("Girl_dance_2");
					if (key != null)
					{
						key.OnFinish += IdleEnd;
					}
				}
				else
				{
					// When still for less than 30 seconds, a walk clip that still advanced a frame
					// means movement just stopped, so the character switches to the looping Stay
					// clip.
					if (mIdles[0].IsFrameChanged || mIdles[1].IsFrameChanged || mIdles[2].IsFrameChanged || mIdles[3].IsFrameChanged)
					{
						IdleEnd();
					}
				}
			}
			else
			{
				mIdleTime = 0;
				//устанавливаем нужный IDLE в зависимости от выбора
				GameRoot.SoundSystem.PlaySound("character_move");
				
				if (delta.x<0)
				{
					if (!mIdles[0].Visible)
					{
						mIdles.Visible = false;
						mIdles[0].Visible = true;
					}
					mIdles[0].Play(ChangeType.StartToEndCicled);
				}
				else if (delta.x>0)
				{
					if (!mIdles[2].Visible)
					{
						mIdles.Visible = false;
						mIdles[2].Visible = true;
					}
					mIdles[2].Play(ChangeType.StartToEndCicled);
				}
				else if (delta.y<0)
				{
					if (!mIdles[3].Visible)
					{
						mIdles.Visible = false;
						mIdles[3].Visible = true;
					}
					mIdles[3].Play(ChangeType.StartToEndCicled);
				}
				else if (delta.y>0)
				{
					if (!mIdles[1].Visible)
					{
						mIdles.Visible = false;
						mIdles[1].Visible = true;
					}
					mIdles[1].Play(ChangeType.StartToEndCicled);
				}
			}
		}
	}
	public void IdleEnd()
	{
		mIdles.Visible = false;
		mIdles.StopAll(true);
		mIdles[4].Visible = true;
		mIdles[4].Play(ChangeType.StartToEndCicled);
	}
	public void SetIdle(int idle)
	{
		mIdles.Visible = false;
		mIdles.StopAll(true);
		mIdles[idle].Visible = true;
		mIdles[idle].Play(ChangeType.StartToEndCicled);
	}
	public void SetIdle(string idle)
	{
		mIdles.Visible = false;
		mIdles.StopAll(true);
		mIdles.SetVisible(idle, true);
		mIdles.Play(idle, ChangeType.StartToEndCicled);
	}
}
