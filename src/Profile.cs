/*
 * Holds one player's progress and settings, and converts them to and from the attributes of one
 * XML element. Read parses the attributes with the Tools readers, and Write formats them with the
 * invariant culture, so Write's output reads back through Read. SaveState and RestoreState keep
 * and bring back four progress fields and the character position around a replay. That snapshot is
 * written and read with everything else, as the State and StatePosition attributes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

public class Profile
{
	public string Name;
	public bool Current;

	public int Chapter = 0;
	/// <summary>
	/// Read gives -1 for any missing int attribute, Chapter included, instead of the defaults set
	/// here.
	/// </summary>
	public int Level = -1;
	public int ShipProgress = 0;
	public int Build = 0;
	public int ResourcesCount = 0;
	public int MiniGameHelpMode = 0;
	public int FirstArtefact = 0;
	public int ArtefactDialogEnable = 0;
	/// <summary>
	/// Five artefact slots by 0-based index; Artefacts and ArtefactFill share the index.
	/// </summary>
	public bool[] Artefacts = new bool[5];
	public float[] ArtefactFill = new float[5];
	public List<int> Trophy = new List<int>();
	public bool IsTimeMode;
	public bool GameplaySelected;
	public bool TrophyHelp;
	public bool ShowShopHelp;
	public bool HelpOnBomb;
	public bool HelpMonet;
	public Vector3 CharPosition = Vector3.zero;

	public float SoundVolue = 0.5f;
	public float MusicVolue = 0.5f;
	public bool FullScreen;

	// progress before replaying an older chapter: Chapter, Level, ShipProgress, Build; null when not replaying
	private int[] mState;
	private Vector3 mStatePosition;

	public Profile(string name)
	{
		Name = name;
	}

	public bool Replaying { get { return mState != null; } }

	//------------------------------------------------------------------------
	public void SaveState()
	{
		// Only the first call records. A second SaveState while replaying keeps the older
		// snapshot.
		if (mState != null)
			return;
		mState = new int[] { Chapter, Level, ShipProgress, Build };
		mStatePosition = CharPosition;
	}

	//------------------------------------------------------------------------
	public void RestoreState()
	{
		if (mState == null)
			return;
		Chapter = mState[0];
		Level = mState[1];
		ShipProgress = mState[2];
		Build = mState[3];
		CharPosition = mStatePosition;
		// Clearing the snapshot ends Replaying, so a second RestoreState does nothing.
		mState = null;
	}

	//------------------------------------------------------------------------
	internal void Read(XmlNode node)
	{
		// Name is not read here; the caller passes it to the constructor.
		Current = Tools.GetAttributeBool(node, "Current");
		Chapter = Tools.GetAttributeInt(node, "Chapter");
		Level = Tools.GetAttributeInt(node, "Level");
		ShipProgress = Tools.GetAttributeInt(node, "ShipProgress");
		Build = Tools.GetAttributeInt(node, "Build");
		ResourcesCount = Tools.GetAttributeInt(node, "ResourcesCount");
		MiniGameHelpMode = Tools.GetAttributeInt(node, "MiniGameHelpMode");
		FirstArtefact = Tools.GetAttributeInt(node, "FirstArtefact");
		ArtefactDialogEnable = Tools.GetAttributeInt(node, "ArtefactDialogEnable");
		// The attribute lists the owned slots: "0,3" marks slots 0 and 3. An index outside 0–4
		// throws.
		foreach (int i in Tools.GetAttributeIntArray(node, "Artefacts"))
			Artefacts[i] = true;
		for (int i = 0; i < 5; i++)
			ArtefactFill[i] = Tools.GetAttributeFloat(node, "Fill" + i);
		// This appends, so reading into a profile that already has trophies adds them again.
		Trophy.AddRange(Tools.GetAttributeIntArray(node, "Trophy"));
		IsTimeMode = Tools.GetAttributeBool(node, "IsTimeMode");
		GameplaySelected = Tools.GetAttributeBool(node, "GameplaySelected");
		TrophyHelp = Tools.GetAttributeBool(node, "TrophyHelp");
		ShowShopHelp = Tools.GetAttributeBool(node, "ShowShopHelp");
		HelpOnBomb = Tools.GetAttributeBool(node, "HelpOnBomb");
		HelpMonet = Tools.GetAttributeBool(node, "HelpMonet");
		CharPosition = Tools.GetAttributeVector3(node, "CharPosition");
		// A missing volume keeps 0.5, the same as the field defaults.
		SoundVolue = Tools.GetAttributeFloat(node, "SoundVolue", 0.5f);
		MusicVolue = Tools.GetAttributeFloat(node, "MusicVolue", 0.5f);
		FullScreen = Tools.GetAttributeBool(node, "FullScreen");
		// The snapshot is restored only when a State attribute exists. Write adds that attribute
		// only while a replay is on.
		if (Tools.GetAttributeEnabled(node, "State"))
		{
			mState = Tools.GetAttributeIntArray(node, "State");
			mStatePosition = Tools.GetAttributeVector3(node, "StatePosition");
		}
	}

	//------------------------------------------------------------------------
	internal void Write(XmlElement node)
	{
		// Owned artefacts are written as a list of slot indexes, the form Read expects.
		List<int> owned = new List<int>();
		for (int i = 0; i < 5; i++)
			if (Artefacts[i])
				owned.Add(i);
		Set(node, "Name", Name);
		Set(node, "Current", Current);
		Set(node, "Chapter", Chapter);
		Set(node, "Level", Level);
		Set(node, "ShipProgress", ShipProgress);
		Set(node, "Build", Build);
		Set(node, "ResourcesCount", ResourcesCount);
		Set(node, "MiniGameHelpMode", MiniGameHelpMode);
		Set(node, "FirstArtefact", FirstArtefact);
		Set(node, "ArtefactDialogEnable", ArtefactDialogEnable);
		Set(node, "Artefacts", Join(owned));
		for (int i = 0; i < 5; i++)
			Set(node, "Fill" + i, ArtefactFill[i]);
		Set(node, "Trophy", Join(Trophy));
		Set(node, "IsTimeMode", IsTimeMode);
		Set(node, "GameplaySelected", GameplaySelected);
		Set(node, "TrophyHelp", TrophyHelp);
		Set(node, "ShowShopHelp", ShowShopHelp);
		Set(node, "HelpOnBomb", HelpOnBomb);
		Set(node, "HelpMonet", HelpMonet);
		Set(node, "CharPosition", Vector(CharPosition));
		Set(node, "SoundVolue", SoundVolue);
		Set(node, "MusicVolue", MusicVolue);
		Set(node, "FullScreen", FullScreen);
		if (mState != null)
		{
			Set(node, "State", Join(new List<int>(mState)));
			Set(node, "StatePosition", Vector(mStatePosition));
		}
	}

	private static void Set(XmlElement node, string name, object value)
	{
		// Bools are written as lowercase true/false. Numbers use the invariant culture, giving 0.5
		// and never 0,5, so the Tools readers parse them back.
		if (value is bool)
			value = (bool)value ? "true" : "false";
		node.SetAttribute(name, string.Format(CultureInfo.InvariantCulture, "{0}", value));
	}

	private static string Join(List<int> values)
	{
		// [1, 4] becomes "1,4". An empty list becomes "", which GetAttributeIntArray reads back as
		// no entries.
		return string.Join(",", values.ConvertAll(v => v.ToString(CultureInfo.InvariantCulture)).ToArray());
	}

	private static string Vector(Vector3 v)
	{
		// (1.5, 2, 0) becomes "1.5,2,0", the form Tools.ToVector3 parses.
		return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", v.x, v.y, v.z);
	}
}
