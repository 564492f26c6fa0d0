/*
 * Tests text lookup and word wrapping. SplitString turns a string into one TextLabel per line
 * inside a box, breaking at spaces. A word longer than the box width stays on its own line, and
 * the alignment sets each line's left x. Unknown text ids return an empty string and are logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class TextTests : GameTest
{
	// Size 10: 5 px a character, 10 px a line; the box is 100 wide (20 characters), centred on the parent.
	List<TextLabel> Wrap(string text, TextAlignment alignment)
	{
		GameObject box = new GameObject("Box");
		// Box origin (300, 300): the left edge is at x 250 and the top at y 330, for a 100 × 60
		// box.
		box.transform.position = new Vector3(300, 300, 0);
		return GameRoot.Texts.SplitString(box, 100, 60, 10, text, alignment, "brown");
	}

	[Fact]
	public void ExitShowsTheWrappedQuestion()
	{
		GameRoot.Profiles.CreateProfile("tester", true);
		GameRoot.Profiles.Save();
		Restart();
		Host.Wait(1);
		WinButton exit = GameObject.Find("ExitButton").GetComponent<WinButton>();
		Host.Click(exit.Position.x + exit.ActiveRect.x + exit.ActiveRect.width / 2, exit.Position.y + exit.ActiveRect.y + exit.ActiveRect.height / 2);
		Host.Wait(0.5f);
		string question = GameRoot.Texts.GetString(35);
		List<string> lines = new List<string>();
		foreach (string line in Host.Show().Split('\n'))
		{
			// Captures a label's x, width and quoted text from each screen line; only lines that
			// belong to the question count.
			Match m = Regex.Match(line, @"\((-?\d+), -?\d+\) (\d+)x\d+ .*""(.+)""");
			if (!m.Success || !question.Contains(m.Groups[3].Value))
				continue;
			lines.Add(m.Groups[3].Value);
			int x = int.Parse(m.Groups[1].Value), width = int.Parse(m.Groups[2].Value);
			// The question box is 300 px wide, centred on x 512.
			Assert.True(x >= 512 - 150 && x + width <= 512 + 150);
		}
		Assert.True(lines.Count > 1);
		// Joining the lines with single spaces must rebuild the question, so wrapping drops only
		// the spaces it breaks at.
		Assert.Equal(question, string.Join(" ", lines.ToArray()));
	}

	[Fact]
	public void LongTextBreaksAtSpacesWithinTheWidth()
	{
		List<TextLabel> lines = Wrap("one two three four five six seven eight", TextAlignment.Left);
		// "one two three four" is 18 characters (90 px); adding " five" would make 23, over the 20
		// that fit.
		Assert.Equal(new string[] { "one two three four", "five six seven eight" }, lines.ConvertAll(l => l.Text).ToArray());
		for (int i = 0; i < lines.Count; i++)
		{
			Assert.True(lines[i].Width <= 100);
			// Line i starts at the left edge, 250, and 10 px below the previous one, starting from
			// the top at 330.
			Assert.Equal(new Vector3(250, 330 - 10 * i, 0), new Vector3(lines[i].Position.x, lines[i].Position.y, 0));
			Assert.Equal("Box", lines[i].transform.parent.name);
		}
	}

	[Fact]
	public void LongWordStandsAlone()
	{
		List<TextLabel> lines = Wrap("a abcdefghijklmnopqrstuvwxyz b", TextAlignment.Left);
		// The 26-letter word is wider than the box, but it is not split.
		Assert.Equal(new string[] { "a", "abcdefghijklmnopqrstuvwxyz", "b" }, lines.ConvertAll(l => l.Text).ToArray());
	}

	[Fact]
	public void AlignmentPlacesLinesInTheBox()
	{
		TextLabel centre = Wrap("abcd", TextAlignment.Center)[0];
		TextLabel right = Wrap("abcd", TextAlignment.Right)[0];
		// "abcd" is 20 px wide, and Position.x is its left edge: centred gives 300 − 10,
		// right-aligned gives 350 − 20.
		Assert.Equal(290f, centre.Position.x, 3);
		Assert.Equal(330f, right.Position.x, 3);
	}

	[Fact]
	public void UnknownIdIsEmptyAndLogged()
	{
		StringWriter log = new StringWriter();
		TextWriter stdout = Console.Out;
		Console.SetOut(log);
		string text = GameRoot.Texts.GetString(99999);
		Console.SetOut(stdout);
		Assert.Equal(string.Empty, text);
		Assert.Contains("99999", log.ToString());
	}
}
