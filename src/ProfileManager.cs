/*
 * Keeps the list of profiles. It loads the list from profiles.xml in the save folder when
 * constructed, and Save writes it back. The current profile is whichever one has Current set. The
 * volume and full-screen properties read from that profile, or fall back to defaults when none is
 * current. Changing a volume pushes the new values to GameRoot.SoundSystem, and choosing a profile
 * also applies its full-screen flag.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml;

public class ProfileManager
{
	private const string FileName = "profiles.xml";
	private const float DefaultVolue = 0.5f;

	public List<Profile> mProfiles = new List<Profile>();
	public GlobalStats StaticGlobal = new GlobalStats();
	public bool[] IsArtefact = new bool[5];			// bought in the shop, not yet unlocked on the match-3 panel
	public List<int> AddedArtefact = new List<int>();	// 0-based indexes of the artefacts just bought

	//------------------------------------------------------------------------
	public ProfileManager()
	{
		string path = Tools.GetSavePath() + FileName;
		// With no file the list stays empty and no profile is current.
		if (!File.Exists(path))
			return;
		try
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(path);
			// If a node fails to parse, the profiles read before it are kept and the rest are
			// skipped.
			foreach (XmlNode node in doc.DocumentElement.SelectNodes("Profile"))
			{
				Profile p = new Profile(Tools.GetAttributeString(node, "Name"));
				p.Read(node);
				mProfiles.Add(p);
			}
		}
		catch (System.Exception e)
		{
			Logger.Message("Error load profiles: " + e.Message);
		}
		if (Current != null)
			Screen.fullScreen = Current.FullScreen;
	}

	//------------------------------------------------------------------------
	public void Save()
	{
		XmlDocument doc = new XmlDocument();
		XmlElement root = doc.CreateElement("Profiles");
		doc.AppendChild(root);
		foreach (Profile p in mProfiles)
		{
			XmlElement node = doc.CreateElement("Profile");
			p.Write(node);
			root.AppendChild(node);
		}
		try
		{
			doc.Save(Tools.GetSavePath() + FileName);
		}
		catch (System.Exception e)
		{
			Logger.Message("Error save profiles: " + e.Message);
		}
	}

	public int Count { get { return mProfiles.Count; } }

	public Profile Current
	{
		get
		{
			// The list is scanned on every access, and the first profile with Current set wins.
			foreach (Profile p in mProfiles)
				if (p.Current)
					return p;
			return null;
		}
	}

	public string CurrentName
	{
		get { return Current != null ? Current.Name : string.Empty; }
	}

	public List<string> Names()
	{
		return mProfiles.ConvertAll(p => p.Name);
	}

	//------------------------------------------------------------------------
	public void CreateProfile(string name, bool makeCurrent)
	{
		mProfiles.Add(new Profile(name));
		if (makeCurrent)
			SetAsCurrentProfile(name);
	}

	//------------------------------------------------------------------------
	public void SetAsCurrentProfile(string name)
	{
		// Every profile with this name becomes current. An unknown name leaves none current, and
		// the screen and volume are not updated.
		foreach (Profile p in mProfiles)
			p.Current = p.Name == name;
		if (Current == null)
			return;
		Screen.fullScreen = Current.FullScreen;
		// The sound system may not exist yet; it reads the profile volumes when it is built, so it
		// comes after this manager.
		if (GameRoot.SoundSystem != null)
			GameRoot.SoundSystem.UpdateVolume();
	}

	//------------------------------------------------------------------------
	public float CurrentSoundVolue
	{
		get { return Current != null ? Current.SoundVolue : DefaultVolue; }
		set
		{
			// With no current profile the value is dropped, and the getter keeps returning 0.5.
			if (Current != null)
				Current.SoundVolue = value;
			GameRoot.SoundSystem.UpdateVolume();
		}
	}

	public float CurrentMusicVolue
	{
		get { return Current != null ? Current.MusicVolue : DefaultVolue; }
		set
		{
			if (Current != null)
				Current.MusicVolue = value;
			GameRoot.SoundSystem.UpdateVolume();
		}
	}

	public bool CurrentFullScreen
	{
		get { return Current != null && Current.FullScreen; }
		set
		{
			if (Current != null)
				Current.FullScreen = value;
			Screen.fullScreen = value;
		}
	}

	//------------------------------------------------------------------------
	public void AddBuild()
	{
		// Needs a current profile.
		Current.Build++;
	}

	public void AddArtefact(int artefactNumber)
	{
		// Turns a 1-based artefact number into an index: artefact 3 is stored as 2.
		AddedArtefact.Add(artefactNumber - 1);
	}
}
