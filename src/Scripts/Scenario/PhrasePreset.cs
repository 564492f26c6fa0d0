using UnityEngine;
using System.Xml;
using System.Collections.Generic;

/////////////////////////////////////////////////////////////////////////
public class PhrasePreset
{
	public int TextID;				// текст	
	public bool Once;				// показывать можно только один раз
	public string ActionString;		// строка действия

	public List<Answer> mAnswers = new List<Answer>();		// ответы, при отсутствии считается конечной фразой
	public List<Arrow> Arrows=new List<Arrow>();				// стрелочки

	// Параметры НПС
	public int    CharID = -1;							// ИД НПС
	public int    ToCharID = -1;						// ИД НПС-адресата

	// Параметры окна
	public float ShowTime = 3f;						// время показа если показ автоматический
	public Vector3 WinPosition = Vector3.zero;		// позиция окна
	public Vector3 ArrowTarget = Vector3.zero;		// направление стрелочек

	public Vector3 CharPosition   = Vector3.zero;		// позиция окна для НПС1
	public Vector3 ToCharPosition = Vector3.zero;	// позиция окна для НПС2

	public Color TextColor = Color.white;			// цвет текста
	public Vector3 Scales = Vector3.zero;			// масштабы окна

	// Разбор фразы из текста
	public bool Parse(XmlNode node)
	{
		TextID = Tools.GetAttributeInt( node, "TextID" );		// текст для отображения
		CharID = Tools.GetAttributeInt( node, "CharID" ); 	// ID говорящего НПС
		ToCharID = Tools.GetAttributeInt( node, "ToCharID" ); 	// ID отвечающего НПС
		WinPosition   = Tools.GetAttributeVector3( node, "WinPosition", GameRoot.Dialogs.DialogWindowPosition );			// позиция окна
		CharPosition   = Tools.GetAttributeVector3( node, "CharPosition", GameRoot.Dialogs.CharacterPosition );			// позиция для НПС1
		ToCharPosition = Tools.GetAttributeVector3( node, "ToCharPosition", GameRoot.Dialogs.ToCharacterPosition );		// позиция для НПС2
		TextColor = Tools.GetAttributeColor( node, "Color", Tools.Color(52,30,6,255) );													// цвет текста
		Once      = Tools.GetAttributeBool(node,"Once");							// показывать можно только один раз
		Scales    = Tools.GetAttributeVector3(node,"Scale");					// масштаб
		ActionString    = Tools.GetAttributeString(node,"Action");			// строка действий


		// Arrows and mAnswers are appended to and never cleared, so calling Parse twice on one
		// instance duplicates the entries.
		XmlNodeList arrows = node.SelectNodes("Arrow");
		foreach (XmlNode aNode in arrows)
		{
			Arrow aArrow = new Arrow();
			aArrow.Position = Tools.GetAttributeVector3( aNode, "Position" );
			aArrow.Angles   = Tools.GetAttributeVector3( aNode, "Angles" );
			aArrow.Scale    = Tools.GetAttributeVector3( aNode, "Scale" );
			Arrows.Add(aArrow);
		}

		XmlNodeList answers = node.SelectNodes("Answer");
		if (answers.Count>0)
		{
			foreach (XmlNode aNode in answers)
			{
				Answer aAnswer = new Answer();
				aAnswer.Parse(aNode);
				mAnswers.Add(aAnswer);
			}
		}
		// Parse always reports success; ShowTime is never read from the node and keeps its default
		// of 3 seconds.
		return true;
	}
	
	/// <summary>
	/// Per-arrow placement, one entry for each Arrow child element of the phrase node.
	/// </summary>
	public class Arrow 
	{
		public Vector3 Position;
		public Vector3 Angles;
		public Vector3 Scale;
	}


	public Answer Answer
	{
		// Throws when the phrase has no answers, so callers must check mAnswers.Count first or use
		// NextPhrase.
		get { return mAnswers[0]; }
	}

	public PhrasePreset NextPhrase
	{
		get 
		{ 
			// может быть конечной фразой
			if (mAnswers.Count == 0) return null; 
			// Only the first answer is followed here; any other answers are never consulted for
			// the automatic next phrase.
			return mAnswers[0].NextPhrase; 
		}
	}
}
