/*
 * UI tests for three ways out of play: the main menu's exit, the in-game menu button and the
 * hidden-object scene's map button. Each opens a question window whose No closes it and keeps play
 * going, and whose Yes quits, returns to the main menu or opens the map. The helpers find a window
 * component by its object name, click a named button at its position and wait a second, and look
 * for a text id's opening characters on the screen dump.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class LeavingTests : GameTest
{
	Window Win(string name)
	{
		GameObject o = GameObject.Find(name);
		// Gives null when no object has the name, so Assert.Null(Win(...)) checks that a window
		// has closed.
		return o == null ? null : o.GetComponent<Window>();
	}

	void Press(string window, string button)
	{
		Vector3 p = Win(window).GetButton(button).Position;
		Host.Click(p.x, p.y);
		Host.Wait(1);
	}

	bool Shows(int textId)
	{
		string text = GameRoot.Texts.GetString(textId);
		// Only the first 30 characters are matched: a 50-character text is found by its first 30,
		// and a 12-character one whole.
		return Host.Show().Contains(text.Substring(0, System.Math.Min(30, text.Length)));
	}

	[Fact]
	public void ExitAsksAndYesQuits()
	{
		// A name typed at first start, then Return, passes the name window and reaches the main
		// menu.
		Host.Type("Ann");
		Host.Key("Return");
		Host.Wait(1);
		Press("MainMenu", "ExitButton");
		Assert.True(Shows(35));
		Press("AskExit", "NoButton");
		Assert.Null(Win("AskExit"));
		Assert.False(Application.IsQuitting);
		Press("MainMenu", "ExitButton");
		Press("AskExit", "YesButton");
		Assert.True(Application.IsQuitting);
	}

	[Theory]
	[InlineData(0, 1)]
	[InlineData(0, 2)]
	[InlineData(0, 3)]
	public void MenuButtonAsksAndYesOpensMainMenu(int chapter, int level)
	{
		Play(chapter, level);
		// Set before leaving, so the final file check shows that the Yes path wrote the profile to
		// profiles.xml.
		GameRoot.Profiles.Current.ResourcesCount = 77;
		Press("UpPanel", "MenuButton");
		Assert.True(Shows(32));
		Press("askExitMenu", "NoButton");
		Assert.Null(Win("askExitMenu"));
		Assert.NotNull(Win("UpPanel"));
		Press("UpPanel", "MenuButton");
		Press("askExitMenu", "YesButton");
		Assert.NotNull(Win("MainMenu"));
		Assert.Null(Win("UpPanel"));
		Assert.Contains("ResourcesCount=\"77\"", File.ReadAllText(Path.Combine(SaveDir, "profiles.xml")));
	}

	[Fact]
	public void MapButtonRestoresSavedProgressAndOpensMap()
	{
		Play(1, 4);
		GameRoot.CreateMap(string.Empty);
		Host.Wait(1);
		// Clicking at (230, 250) on the map replays chapter 0, which moves the profile's Chapter
		// to 0 until the map Yes below restores 1 and level 4.
		Host.Click(230, 250);
		Host.Wait(1);
		Assert.Equal(0, GameRoot.Profiles.Current.Chapter);
		Press("DownPanelHO", "GlobalMapButton");
		Assert.True(Shows(33));
		Press("AskExitMap", "NoButton");
		Assert.NotNull(GameObject.Find("HO1"));
		Press("DownPanelHO", "GlobalMapButton");
		Press("AskExitMap", "YesButton");
		Assert.NotNull(Win("Map"));
		Assert.Null(GameObject.Find("HO1"));
		Assert.Equal(1, GameRoot.Profiles.Current.Chapter);
		Assert.Equal(4, GameRoot.Profiles.Current.Level);
	}
}
