/*
 * Runs a conversation on screen, one PhrasePreset at a time. Answer reads its settings and nested
 * phrases from an XML node. Dialog shows the current phrase through GameRoot.Dialogs, choosing a
 * window layout from which speakers are set, and ignores clicks for 0.3 seconds after each show. A
 * click hides the phrase. When the hide animation finishes, OnPhraseHiden takes the next phrase
 * from the answer or the phrase and shows it. If no phrase is left, it fires OnFinish and a
 * DialogComplete action and destroys the dialog object.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class Answer
{
	/// <summary>
	/// 	Строка, которая будет отправлена в кнопку, при выборе данного ответа
	/// </summary>
	public string ActionString = string.Empty;
	/// <summary>
	/// ID диалога, который следует вызвать, если в xml-диалога есть несколько диалогов.
	/// </summary>
	public int DialogID;
	/// <summary>
	/// текстовый ID, из которого будет подставлен текст ответа диалога.
	/// </summary>
	public int TextID;
	/// <summary>
	/// Список фраз
	/// </summary>
	public List<PhrasePreset> Phrases = new List<PhrasePreset>();
	

	/// <summary>
	/// Always returns true. Each Phrase child node becomes a PhrasePreset, kept in document order.
	/// </summary>
	public bool Parse(XmlNode node)
	{
	    TextID = Tools.GetAttributeInt(node, "TextID");
	    DialogID = Tools.GetAttributeInt(node, "DialogID");
	    ActionString = Tools.GetAttributeString(node, "Action");
      
		XmlNodeList nl = node.SelectNodes("Phrase");
		if (nl.Count>0)
		{
			foreach (XmlNode iNode in nl)
			{
				PhrasePreset phrase = new PhrasePreset();
				phrase.Parse(iNode);
				Phrases.Add(phrase);
			}
		}
		return true;
	}

	/// <summary>
	/// Only the first parsed phrase serves as the continuation; this is null when the answer had no
	/// Phrase nodes.
	/// </summary>
	public PhrasePreset NextPhrase
	{
		get
        {
            return Phrases.Count == 0 ? null : Phrases[0];
        }
	}
}

public class Dialog : MonoBehaviour
{
	public PhrasePreset Phrase = null;

	public VoidDelegateString OnAction;

	public VoidDelegateVoid OnFinish;
	public VoidDelegateVoid OnHide;

	private List<WinButton> mButtons = new List<WinButton>();

    private DynamicScene mCallScene = null;
    public DynamicScene CallScene
    {
        get
        {
            return mCallScene;
        }
        // The old scene is relit, updated and re-enabled before the new one is taken. The new
        // scene is disabled, and it is dimmed only if it has no ColorKey and differs from the old
        // one.
        set
        {
            DynamicScene oldScene = mCallScene;
            if (mCallScene != null)
            {
                mCallScene.LightOn();
                mCallScene.UpdateChanger();
                mCallScene.Enabled = true;
            }
            mCallScene = value;
            if (mCallScene != null)
            {
                if (mCallScene.ColorKey == null && oldScene != value)
                {
                    mCallScene.LightOff();
                    mCallScene.UpdateChanger();
                }
                mCallScene.Enabled = false;
            }
        }
    }

	public void Show(DynamicScene callScene)
	{
		Show(callScene, 1.2f);
	}

	public void Show(DynamicScene callScene, float ScaleY)
	{
		Show(callScene, 1.2f, ScaleY);
	}

	/// <summary>
	/// Window layout follows the speaker IDs: only CharID set gives CharOnLeft, both give TwoChar,
	/// only ToCharID gives CharOnRight, and neither gives NoChar. Only the NoChar case binds
	/// callScene and parents the dialog under it. In that case the phrase's own Scales are used
	/// when both are at least 0.1.
	/// </summary>
	public void Show(DynamicScene callScene, float ScaleX, float ScaleY)
	{
		if (Phrase == null)
		{
			return;
		}
		if (OnAction != null)
		{
			OnAction(Phrase.ActionString);
		}

		ShowInProgress = true;
        // Disable dialog input for a while
		TimeBomb.Create(GameRoot.Instance.gameObject, 0.3f).OnTime = delegate
		{
			ShowInProgress = false;
		};


		if (Phrase.CharID>=0)
		{
			GameRoot.Dialogs.ShowCharacter(Phrase.CharID, Phrase.CharPosition);
			if (Phrase.ToCharID < 0)
			{
				GameRoot.Dialogs.ShowWindow(gameObject, Phrase, DialogWindowMode.CharOnLeft);
			}
		}
		if (Phrase.ToCharID>=0)
		{
			GameRoot.Dialogs.ShowCharacter(Phrase.ToCharID, Phrase.ToCharPosition);
			if (Phrase.CharID >= 0)
			{
				GameRoot.Dialogs.ShowWindow(gameObject, Phrase, DialogWindowMode.TwoChar);
			}
			else
			{
				GameRoot.Dialogs.ShowWindow(gameObject, Phrase, DialogWindowMode.CharOnRight);
			}
		}
		else if (Phrase.CharID < 0)
		{
			if (Phrase.Scales.x >= 0.1f && Phrase.Scales.y >= 0.1f)
			{
				GameRoot.Dialogs.ShowWindow(gameObject, Phrase, DialogWindowMode.NoChar, Phrase.Scales.x, Phrase.Scales.y);
			}
			else
			{
				GameRoot.Dialogs.ShowWindow(gameObject, Phrase, DialogWindowMode.NoChar, ScaleX, ScaleY);
			}
            if (callScene != null)
            {
                CallScene = callScene;
                gameObject.transform.parent = callScene.transform;
            }
		}
	}

	public void Show()
	{
		if (Phrase == null)
		{
			return;
		}
		if (OnAction != null)
		{
			OnAction(Phrase.ActionString);
		}

		ShowInProgress = true;
		TimeBomb.Create(GameRoot.Instance.gameObject, 0.3f).OnTime = delegate
		{
			ShowInProgress = false;
		};


		if (Phrase.CharID >= 0)
		{
			GameRoot.Dialogs.ShowCharacter(Phrase.CharID, Phrase.CharPosition);
			if (Phrase.ToCharID < 0)
			{
				GameRoot.Dialogs.ShowWindow(gameObject, Phrase, DialogWindowMode.CharOnLeft);
			}
		}
		if (Phrase.ToCharID >= 0)
		{
			GameRoot.Dialogs.ShowCharacter(Phrase.ToCharID, Phrase.ToCharPosition);
			if (Phrase.CharID >= 0)
			{
				GameRoot.Dialogs.ShowWindow(gameObject, Phrase, DialogWindowMode.TwoChar);
			}
			else
			{
				GameRoot.Dialogs.ShowWindow(gameObject, Phrase, DialogWindowMode.CharOnRight);
			}
		}
		else if (Phrase.CharID < 0)
		{
			// Here either scale being at least 0.1 is enough to use the phrase's Scales; otherwise
			// ShowWindow is called without sizes.
			if (Phrase.Scales.x >= 0.1f || Phrase.Scales.y >= 0.1f)
			{
				GameRoot.Dialogs.ShowWindow(gameObject, Phrase, DialogWindowMode.NoChar, Phrase.Scales.x, Phrase.Scales.y);
			}
			else
			{
				GameRoot.Dialogs.ShowWindow(gameObject, Phrase, DialogWindowMode.NoChar);
			}
		}
		
	}

	/// <summary>
	/// OnHide fires at once. The move to the next phrase happens only through OnPhraseHiden, which
	/// runs when the key returned by HideWindow finishes.
	/// </summary>
	public void Hide()
	{
		if (Phrase.CharID >= 0)
		{
			GameRoot.Dialogs.HideCharacter(Phrase.CharID);
		}
		if (Phrase.ToCharID >= 0)
		{
			GameRoot.Dialogs.HideCharacter(Phrase.ToCharID);
		}
		ChangeKey key = GameRoot.Dialogs.HideWindow();
		if (key != null)
		{
			key.OnFinish += OnPhraseHiden;
		}
		if (OnHide!=null)
		{
			OnHide();
		}
	}

	/// <summary>
	/// Set true for 0.3 seconds after each Show; Update ignores clicks while it is set.
	/// </summary>
	bool ShowInProgress = false;

	void Update()
	{
		if (Input.GetMouseButtonDown(0) && !ShowInProgress)
		{
			GameRoot.SoundSystem.PlaySound("dialog_click");
			Hide();
		}
	}

	public void OnPhraseHiden()
	{
		PhrasePreset preset = null;
		// The scene is saved before CallScene is cleared, which relights it, so the next phrase
		// can be shown into the same scene again.
		DynamicScene scene = mCallScene;
		CallScene = null;
		if (Phrase != null)
		{
			Answer ans = Phrase.Answer;
			if (ans != null)
			{
				if (OnAction!=null && ans.ActionString != string.Empty)
				{
					OnAction(ans.ActionString);
				}
				// A non-negative DialogID switches to the phrase GameRoot.Dialogs returns for that
				// dialog instead of continuing the current one.
				if (ans.DialogID >= 0)
				{
					preset = GameRoot.Dialogs.GetDialogPhrase(ans.DialogID, -1);
				}else
				{
					// continue current dialog
					preset = Phrase.NextPhrase;
				}
			}
			else
			{
				// continue current dialog
				preset = Phrase.NextPhrase;
			}
		}
		if (preset == null)
		{
			if (OnFinish != null)
			{
				OnFinish();
			}
			if (OnAction != null)
			{
				OnAction("DialogComplete");
			}
			CallScene = null;
			// DialogRun is cleared only on this path, when no further phrase exists.
			GameRoot.Dialogs.DialogRun = false;
			if (gameObject!=null)
			{
				MonoBehaviour.DestroyImmediate(gameObject, true);
			}
		}
		else
		{
			Phrase = preset;
			// The phrase's scales are passed through when either is at least 0.1. Otherwise
			// Show(scene) uses 1.2 by 1.2.
			if (Phrase.Scales.x >= 0.1f || Phrase.Scales.y >= 0.1f)
			{
				Show(scene, Phrase.Scales.x, Phrase.Scales.y);
			}
			else
			{
				Show(scene);
			}
		}
	}

	private static Vector3[] CharacterPosition = new Vector3[]{};

    void OnDisable()
    {
        // CallScene is cleared only when the object itself is inactive, which relights and
        // re-enables the held scene.
        if (!gameObject.active)
        {
            CallScene = null;
        }
    }
}
