/*
 * Loads the game's strings by ID from an XML resource, makes coloured text objects from a fixed
 * table of named styles, and lays text out as word-wrapped TextLabel lines inside a box. Both
 * public SplitString overloads end in the private one, which fills each line greedily word by
 * word, using the label itself to measure the width.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

public class TextManager
{
	/// <summary>
	/// Text ID to its inner text; a later node with the same ID replaces an earlier one.
	/// </summary>
	private Dictionary<int, string> mTexts = new Dictionary<int, string>();

	/// <summary>
	/// Named colours for TextObject; an unknown name falls back to white.
	/// </summary>
	private static Dictionary<string, Color> mStyles = new Dictionary<string, Color>()
	{
		{ "red", new Color(0.7f, 0.1f, 0.05f, 1.0f) },
		{ "whiteButton", Color.white },
		{ "yellow", new Color(1.0f, 0.9f, 0.0f, 1.0f) },
		{ "reddown", new Color(0.5f, 0.05f, 0.0f, 1.0f) },
		{ "redyellow", new Color(1.0f, 0.5f, 0.0f, 1.0f) },
		{ "brown", new Color(0.45f, 0.25f, 0.1f, 1.0f) }
	};

	public TextManager()
	{
		TextAsset asset = Resources.Load("Texts/strings") as TextAsset;
		// Without the resource the manager stays empty, and GetString then returns an empty string
		// for every ID.
		if (asset == null)
		{
			Logger.Message("File absent: Texts/strings");
			return;
		}
		try
		{
			XmlDocument doc = new XmlDocument();
			// With no XmlResolver the document's external references, such as a DTD, are not
			// fetched.
			doc.XmlResolver = null;
			doc.Load(new MemoryStream(asset.bytes));
			foreach (XmlNode node in doc.SelectNodes("Texts/Text"))
			{
				mTexts[Tools.GetAttributeInt(node, "ID")] = node.InnerText;
			}
		}
		catch (Exception ex)
		{
			// A failure in Load leaves no texts; one inside the loop keeps those stored before it.
			Logger.Message("Error load texts: " + ex.ToString());
		}
	}

	public string GetString(int id)
	{
		string text;
		if (mTexts.TryGetValue(id, out text))
			return text;
		Logger.Message("Text absent: " + id);
		// A missing ID gives an empty string, not null, after a log line.
		return string.Empty;
	}

	public GameObject TextObject(string fontName, string colorName)
	{
		GameObject obj = new GameObject();
		MeshRenderer render = obj.AddComponent<MeshRenderer>();
		obj.AddComponent<TextMesh>();
		// Each call makes its own material, so setting this text's colour leaves other texts as
		// they are.
		render.material = new Material(Shader.Find("Sprites/Normal"));
		Color color;
		if (!mStyles.TryGetValue(colorName, out color))
		{
			Logger.Message("Text style absent: " + colorName);
			color = Color.white;
		}
		render.material.color = color;
		return obj;
	}

	public List<TextLabel> SplitString(ChangeListener parent, float x, float y, float width, float height, float textSize, string text, TextAlignment alignment)
	{
		// This overload is always red.
		return SplitString(parent.gameObject, x, y, width, height, textSize, text, alignment, "red");
	}

	public List<TextLabel> SplitString(GameObject parent, float width, float height, float textSize, string text, TextAlignment alignment, string colorName)
	{
		// The box is centred on the parent's origin.
		return SplitString(parent, 0, 0, width, height, textSize, text, alignment, colorName);
	}

	// The box is centred on (x, y) in the parent's space; lines go down from its top, each one fitting its width.
	private List<TextLabel> SplitString(GameObject parent, float x, float y, float width, float height, float textSize, string text, TextAlignment alignment, string colorName)
	{
		List<TextLabel> result = new List<TextLabel>();
		ChangeListener owner = parent.GetComponent<ChangeListener>();
		// Runs of spaces give no empty words, and a text of only spaces gives an empty list; only
		// spaces split, so a newline stays inside a word.
		string[] words = text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		int next = 0;
		float top = y + height * 0.5f;
		while (next < words.Length)
		{
			// The label is measured while detached from the parent and is put under it only once
			// its line is fixed, where its TextSize is set again.
			TextLabel label = TextLabel.Create(parent, "default", colorName);
			label.transform.parent = null;
			label.TextSize = textSize;
			// The first word of a line is always taken, so a word wider than the box gets a line
			// of its own and overflows it.
			string line = words[next++];
			label.Text = line;
			while (next < words.Length)
			{
				// Each next word is tried on the label and kept only while the width still fits.
				// Example: at width 100, with "a bb" 60 wide and "a bb ccc" 120 wide, the line
				// ends after "bb" and "ccc" starts the next.
				label.Text = line + " " + words[next];
				if (label.Width > width)
					break;
				line = label.Text;
				next++;
			}
			label.Text = line;
			float lineWidth = label.Width;
			float lineHeight = label.Height;
			label.transform.parent = parent.transform;
			label.TextSize = textSize;
			if (owner != null)
			{
				owner.DepthInc();
				label.Depth = owner.MaxDepth;
			}
			float left = x - lineWidth * 0.5f;
			if (alignment == TextAlignment.Left)
				left = x - width * 0.5f;
			else if (alignment == TextAlignment.Right)
				left = x + width * 0.5f - lineWidth;
			label.transform.localPosition = new Vector3(left, top, label.transform.localPosition.z);
			// Lines go down by their own height from the box's top; height only places that top
			// and does not limit the number of lines.
			top -= lineHeight;
			result.Add(label);
		}
		return result;
	}
}
