/*
 * Runs one dialog at a time. The constructor loads every Dialog element of the Dialogs/dialogs XML
 * asset into a table keyed by ID. Create turns one phrase of a dialog into a PhrasePreset and
 * attaches a Dialog component to a new object under GameRoot. ShowWindow, HideWindow,
 * ShowCharacter and HideCharacter keep the current window and the portraits, by character id, in
 * this manager. Close destroys the dialog object and the portraits and resets DialogRun.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

public class DialogManager
{
	/// <summary>
	/// Set by Create and cleared only by Close; hiding the window or the portraits leaves it as it
	/// is.
	/// </summary>
	public bool DialogRun = false;

	/// <summary>
	/// The two character positions mirror each other about x = 512, the window's x (512 - 140 = 884
	/// - 512 = 372).
	/// </summary>
	public Vector3 DialogWindowPosition = new Vector3(512, 120, 0);
	public Vector3 CharacterPosition = new Vector3(140, 200, 0);
	public Vector3 ToCharacterPosition = new Vector3(884, 200, 0);

	/// <summary>
	/// A later element with the same ID replaces the earlier one. An element without an ID is
	/// stored under -1, which GetAttributeInt returns for a missing attribute.
	/// </summary>
	private Dictionary<int, XmlNode> mDialogs = new Dictionary<int, XmlNode>();
	/// <summary>
	/// An entry can hold a sprite that was already destroyed; ShowCharacter rebuilds such an entry.
	/// </summary>
	private Dictionary<int, Sprite> mCharacters = new Dictionary<int, Sprite>();
	private Sprite mWindow = null;
	private Dialog mDialog = null;

	public DialogManager()
	{
		SpritesCollection.LoadSectionFromFile("Dialogs/characters");
		try
		{
			// A missing asset makes textAsset null, and the exception is caught below. The manager
			// then keeps only the dialogs read before the failure, possibly none, and Create
			// returns null for the rest.
			TextAsset textAsset = Resources.Load("Dialogs/dialogs") as TextAsset;
			XmlDocument doc = new XmlDocument();
			doc.Load(new MemoryStream(textAsset.bytes));
			foreach (XmlNode node in doc.SelectNodes("Dialogs/Dialog"))
			{
				mDialogs[Tools.GetAttributeInt(node, "ID")] = node;
			}
		}
		catch (System.Exception ex)
		{
			Logger.Message("Error load dialogs: " + ex.ToString());
		}
	}

	public Dialog Create(int dialogId)
	{
		// -1 picks the first phrase, since GetDialogPhrase maps any negative id to index 0.
		return Create(dialogId, -1);
	}

	public Dialog Create(int dialogId, int phraseId)
	{
		PhrasePreset phrase = GetDialogPhrase(dialogId, phraseId);
		// An unknown dialog or an out-of-range phrase returns here before any object is made, so
		// DialogRun keeps its value.
		if (phrase == null)
		{
			Logger.Message("Dialog " + dialogId + " not found.");
			return null;
		}
		GameObject go = new GameObject("Dialog" + dialogId);
		go.transform.parent = GameRoot.Instance.gameObject.transform;
		Dialog dlg = go.AddComponent<Dialog>();
		dlg.Phrase = phrase;
		DialogRun = true;
		// Only the latest dialog is remembered, and that is the one Close destroys.
		mDialog = dlg;
		return dlg;
	}

	// ends a dialog that is still running, with its window and portraits (GameRoot closes it with its scene)
	public void Close()
	{
		if (mDialog != null)
		{
			Object.Destroy(mDialog.gameObject);
		}
		foreach (Sprite spr in mCharacters.Values)
		{
			if (spr != null)
			{
				Object.Destroy(spr.gameObject);
			}
		}
		mCharacters.Clear();
		mDialog = null;
		mWindow = null;
		DialogRun = false;
	}

	// phrases are parsed on demand: PhrasePreset.Parse reads the default positions through GameRoot.Dialogs
	public PhrasePreset GetDialogPhrase(int dialogId, int phraseId)
	{
		XmlNode node;
		if (!mDialogs.TryGetValue(dialogId, out node))
		{
			return null;
		}
		XmlNodeList phrases = node.SelectNodes("Phrase");
		// Example: with three Phrase children, phraseId 2 gives the third, 3 gives null and -1
		// gives the first.
		int index = phraseId < 0 ? 0 : phraseId;
		if (index >= phrases.Count)
		{
			return null;
		}
		PhrasePreset phrase = new PhrasePreset();
		phrase.Parse(phrases[index]);
		return phrase;
	}

	public void ShowWindow(GameObject dialogObject, PhrasePreset phrase, DialogWindowMode mode)
	{
		ShowWindow(dialogObject, phrase, mode, 1f, 1f);
	}

	public void ShowWindow(GameObject dialogObject, PhrasePreset phrase, DialogWindowMode mode, float scaleX, float scaleY)
	{
		// DestroyImmediate removes the previous window within this frame, before the new one is
		// created.
		if (mWindow != null)
		{
			mWindow.DestroyImmediate();
		}
		mWindow = Sprite.Create(dialogObject, "DialogWindow", "Window");
		// Without the DialogWindow/Window preset no window is shown and nothing below runs.
		if (mWindow == null)
		{
			return;
		}
		Vector3 pos = phrase.WinPosition;
		// The window moves 100 units away from the portrait's side. A WinPosition x of 512 becomes
		// 612 with the character on the left and 412 with it on the right; other modes keep 512.
		if (mode == DialogWindowMode.CharOnLeft)
		{
			pos.x += 100;
		}
		else if (mode == DialogWindowMode.CharOnRight)
		{
			pos.x -= 100;
		}
		mWindow.Depth = GameRoot.WindowLeyer;
		mWindow.Position = pos;

		// Only the main text's labels are kept, for the color pass below; answer labels get their
		// color as they are made.
		List<TextLabel> lines = GameRoot.Texts.SplitString(mWindow, 0, 15, 440, 80, 12, GameRoot.Texts.GetString(phrase.TextID), TextAlignment.Center);
		foreach (Answer ans in phrase.mAnswers)
		{
			if (ans.TextID >= 0)
			{
				foreach (TextLabel lbl in GameRoot.Texts.SplitString(mWindow, 0, -40, 440, 30, 10, GameRoot.Texts.GetString(ans.TextID), TextAlignment.Center))
				{
					// Answers use one fixed color (140, 20, 10 on the 0–255 scale), not the
					// phrase's TextColor.
					lbl.MainColor = Tools.Color(140, 20, 10, 255);
					lbl.Depth = -0.1f;
				}
			}
		}
		foreach (TextLabel lbl in lines)
		{
			lbl.MainColor = phrase.TextColor;
			lbl.Depth = -0.1f;
		}
		mWindow.Scale = new Vector3(scaleX, scaleY, 1);
		foreach (PhrasePreset.Arrow arrow in phrase.Arrows)
		{
			Sprite spr = Sprite.Create(mWindow.gameObject, "DialogWindow", "Arrow");
			spr.Depth = -0.2f;
			spr.Position = arrow.Position;
			spr.Angles = arrow.Angles;
			spr.Scale = arrow.Scale;
		}
	}

	public ChangeKey HideWindow()
	{
		if (mWindow == null)
		{
			return null;
		}
		// The field is cleared before the fade starts. A ShowWindow call during the 0.3-second
		// fade therefore builds a new window and leaves this one to finish fading.
		Sprite wnd = mWindow;
		mWindow = null;
		ChangeKey key = wnd.Hide(0.3f);
		if (key != null)
		{
			// The sprite is destroyed when its fade ends. If Hide gives no key, the caller gets
			// null, as when no window is shown.
			key.OnFinish += delegate { Object.Destroy(wnd.gameObject); };
		}
		return key;
	}

	public void ShowCharacter(int charId, Vector3 position)
	{
		Sprite spr;
		// A destroyed portrait compares equal to null, so it is rebuilt from the Characters preset
		// named Char plus the id; character 3 uses Char3.
		if (!mCharacters.TryGetValue(charId, out spr) || spr == null)
		{
			spr = Sprite.Create(GameRoot.Instance.gameObject, "Characters", "Char" + charId);
			if (spr == null)
			{
				return;
			}
			mCharacters[charId] = spr;
		}
		// A portrait sits half a depth unit past the window layer. A portrait that is already
		// shown is only moved and given its depth again.
		spr.Depth = GameRoot.WindowLeyer + 0.5f;
		spr.Position = position;
	}

	public void HideCharacter(int charId)
	{
		Sprite spr;
		if (mCharacters.TryGetValue(charId, out spr))
		{
			// The entry is removed before the fade, so showing the same character within those 0.3
			// seconds creates a new sprite instead of reusing the fading one.
			mCharacters.Remove(charId);
			if (spr != null)
			{
				spr.Destroy(0.3f);
			}
		}
	}
}
