/*
 * Tests the Tools helpers that read typed values from XML attributes, such as vectors, colours,
 * rects, arrays and enums. Each helper is tried on a single Sprite element built from an attribute
 * string. The tests check defaults when an attribute or the node is missing, the parsing formats,
 * and that malformed numbers throw. The inclusive range of the integer random helper is checked
 * too.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using Xunit;

public class ToolsTests
{
	static XmlNode Node(string attributes)
	{
		XmlDocument doc = new XmlDocument();
		// Wraps the given attribute text in one empty Sprite element.
		doc.LoadXml("<Sprite " + attributes + "/>");
		return doc.DocumentElement;
	}

	[Fact]
	public void MissingAttributesGiveTheDefaultsTheLoadersTest()
	{
		// A node without the attribute and a null node must give the same defaults.
		foreach (XmlNode node in new XmlNode[] { Node(""), null })
		{
			Assert.Equal(string.Empty, Tools.GetAttributeString(node, "Name"));
			// Missing values: an empty string, −1 for ints, false for bools, white for colours,
			// empty arrays, or the explicit default when one is passed.
			Assert.Equal(-1, Tools.GetAttributeInt(node, "TextID"));
			Assert.Equal(15f, Tools.GetAttributeFloat(node, "TextSize", 15));
			Assert.False(Tools.GetAttributeBool(node, "Active"));
			Assert.True(Tools.GetAttributeBool(node, "Visible", true));
			Assert.Equal(Vector3.one, Tools.GetAttributeVector3(node, "Scale", Vector3.one));
			Assert.Equal(Color.white, Tools.GetAttributeColor(node, "Color"));
			Assert.False(Tools.GetAttributeEnabled(node, "Color"));
			Assert.Empty(Tools.GetAttributeIntArray(node, "Data"));
			Assert.Empty(Tools.GetAttributeVector2Array(node, "RegionPoints"));
		}
	}

	[Fact]
	public void ValuesParseInTheDataFormats()
	{
		XmlNode node = Node("Position='1.5,2,3' Pos2='4,5' Color='255,0,0,51' ColorRGBA='0,1,0,0.5' Rect='-10,-5,20,10' Data='1, 2,3' "
			+ "RegionPoints='-1,-2;3,4' PlayType='PingPong' Active='1' IsCheck='false'");
		Assert.Equal(new Vector3(1.5f, 2, 3), Tools.GetAttributeVector3(node, "Position"));
		// A two-part vector gets z = 0.
		Assert.Equal(new Vector3(4, 5, 0), Tools.GetAttributeVector3(node, "Pos2"));
		// Color takes 0–255 components, so 51 becomes 51/255 = 0.2; ColorRGBA takes 0–1 values as
		// they are.
		Assert.Equal(new Color(1, 0, 0, 0.2f), Tools.GetAttributeColor(node, "Color"));
		Assert.Equal(new Color(0, 1, 0, 0.5f), Tools.GetAttributeColorRGBA(node, "ColorRGBA"));
		Rect rect = Tools.GetAttributeRect(node, "Rect");
		// x, y, width, height: x runs from −10 to 10 and y from −5 to 5, so (9, 4) is inside and
		// (11, 0) is not.
		Assert.True(rect.Contains(new Vector3(9, 4, 0)) && !rect.Contains(new Vector3(11, 0, 0)));
		// Spaces after the commas are accepted.
		Assert.Equal(new int[] { 1, 2, 3 }, Tools.GetAttributeIntArray(node, "Data"));
		// Pairs are separated by semicolons and their components by commas.
		Assert.Equal(new List<Vector2> { new Vector2(-1, -2), new Vector2(3, 4) }, Tools.GetAttributeVector2Array(node, "RegionPoints"));
		Assert.Equal(ChangeType.PingPong, Tools.GetAttributeEnum<ChangeType>(node, "PlayType"));
		Assert.True(Tools.GetAttributeBool(node, "Active"));
		// "1" reads as true, and an explicit "false" overrides the default true.
		Assert.False(Tools.GetAttributeBool(node, "IsCheck", true));
		Assert.Equal(new Vector3(300, 200, 0), Tools.ToVector3("300,200"));
	}

	[Fact]
	public void MalformedValueThrowsForTheLoaderToCatch()
	{
		// Parsing errors propagate as FormatException instead of becoming defaults.
		Assert.Throws<FormatException>(() => Tools.GetAttributeInt(Node("TaskID='x'"), "TaskID"));
		Assert.Throws<FormatException>(() => Tools.GetAttributeVector3(Node("Position='a,b'"), "Position"));
	}

	[Fact]
	public void RandomIntIncludesItsMax()
	{
		bool[] seen = new bool[7];
		// Indices 0 and 6 track values just outside 1..5; both ends of 1..5 must turn up in 2000
		// draws.
		for (int i = 0; i < 2000; i++)
			seen[Tools.Randomize.Int(1, 5)] = true;
		Assert.Equal(new bool[] { false, true, true, true, true, true, false }, seen);
		float f = Tools.Randomize.Float(2, 3);
		Assert.InRange(f, 2, 3);
	}
}
