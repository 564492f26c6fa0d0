/*
 * Tests for story dialogs on the map and story scenes: they read the texts on screen from the
 * player host's listing and click through phrases at the screen centre. They check which character
 * sprites are drawn, whether a dialog still runs, and what a dialog's action does to the profile's
 * level.
 */
using System.Text;
using UnityEngine;
using Xunit;

public class DialogTests : GameTest
{
	// The texts on screen, joined (wrapped lines come back as one text).
	string ScreenText()
	{
		StringBuilder sb = new StringBuilder();
		foreach (string line in Host.Show().Split('\n'))
		{
			// Show ends a line with its text in quotes, so everything after the first quote,
			// without the closing quote and carriage return, is that text; the trailing space
			// rejoins wrapped lines as the words were split.
			int q = line.IndexOf('"');
			if (q >= 0)
				sb.Append(line.Substring(q + 1).TrimEnd('\r', '"')).Append(' ');
		}
		return sb.ToString();
	}

	void Next()
	{
		// A click at the screen centre moves the dialog to its next phrase; the wait lets the
		// change finish.
		Host.Click(512, 384);
		Host.Wait(0.6f);
	}

	void Map(string action)
	{
		// Level 1 of chapter 0 on a fresh profile, so a test can see whether a dialog's action
		// moves it to 2.
		GameRoot.Profiles.CreateProfile("tester", true);
		GameRoot.Profiles.Current.Chapter = 0;
		GameRoot.Profiles.Current.Level = 1;
		GameRoot.CreateMap(action);
		Host.Wait(0.5f);
	}

	[Fact]
	public void StoryDialogOfTheFirstMap()
	{
		Play(0, 0);
		Host.Wait(1.5f);
		Assert.True(GameRoot.Dialogs.DialogRun);
		Assert.Contains(GameRoot.Texts.GetString(1000), ScreenText());
		Assert.Contains("Char0_sprite", Host.Show());
		Next();
		Assert.Contains(GameRoot.Texts.GetString(1001), ScreenText());
		Assert.Contains(GameRoot.Texts.GetString(1002), ScreenText());
		Assert.Contains("Char1_sprite", Host.Show());
		Assert.DoesNotContain("Char0_sprite", Host.Show());
		Next();
		Assert.Contains(GameRoot.Texts.GetString(1003), ScreenText());
		Next();
		// These two clicks pass phrase 1004, which is not checked.
		Next();
		Assert.Contains(GameRoot.Texts.GetString(1005), ScreenText());
		Next();
		Assert.False(GameRoot.Dialogs.DialogRun);
		Assert.DoesNotContain("Window_sprite", Host.Show());
		Assert.DoesNotContain("Char2_sprite", Host.Show());
		// With the dialog over, the map takes clicks again, and Building0 leaves the map.
		Vector3 building = GameObject.Find("Building0").transform.position;
		Host.Click(building.x, building.y);
		Host.Wait(1);
		Assert.Null(GameObject.Find("Map"));
	}

	[Fact]
	public void LeavingTheMapEndsItsDialog()
	{
		Play(0, 0);
		Host.Wait(1.5f);
		Assert.True(GameRoot.Dialogs.DialogRun);
		// These two clicks leave the map for the main menu through its confirmation; the options
		// button at (160, 340) opening afterwards shows the ended dialog left nothing blocking the
		// menu.
		Host.Click(110, 743);
		Host.Wait(0.5f);
		Host.Click(402, 283);
		Host.Wait(1);
		Assert.NotNull(Find<MainMenu>());
		Assert.False(GameRoot.Dialogs.DialogRun);
		Assert.Null(Find<Dialog>());
		Assert.DoesNotContain("Window_sprite", Host.Show());
		Assert.DoesNotContain("Char", Host.Show());
		Host.Click(160, 340);
		Host.Wait(0.5f);
		Assert.NotNull(Find<OptionsWindow>());
	}

	[Fact]
	public void TheStorySceneShowsUnderItsDialog()
	{
		Play(0, 4);
		// The scene's Back sprite is fully opaque under the dialog.
		Assert.Equal(1f, GameObject.Find("Story1").GetComponent<DynamicScene>().GetSprite("Back").MainColor.a);
		Assert.Contains(GameRoot.Texts.GetString(1020), ScreenText());
	}

	[Fact]
	public void AnswerActionRunsInAShowDialogAction()
	{
		Map("ShowDialog_9");
		Next();
		Assert.Contains(GameRoot.Texts.GetString(1022), ScreenText());
		Next();
		// Dialog 9 opened by the map's ShowDialog_9 action runs its answer's action, which moves
		// the level from 1 to 2; the same dialog opened by ID in the next test leaves it at 1.
		Assert.Equal(2, GameRoot.Profiles.Current.Level);
		Assert.False(GameRoot.Dialogs.DialogRun);
	}

	[Fact]
	public void DialogOpenedByIdRunsNoAction()
	{
		Map(string.Empty);
		GameRoot.Dialogs.Create(9).Show();
		Host.Wait(0.5f);
		Next();
		Next();
		Assert.Equal(1, GameRoot.Profiles.Current.Level);
		Assert.False(GameRoot.Dialogs.DialogRun);
	}

	[Fact]
	public void APhraseOfBothCharactersShowsItsTextBetweenThem()
	{
		Map(string.Empty);
		Dialog dlg = GameRoot.Dialogs.Create(3);
		// CharID 0 on the first phrase makes it a phrase of both characters, drawn at x 140 and
		// 884, mirrored about 512.
		dlg.Phrase.CharID = 0;
		dlg.Show();
		Host.Wait(0.5f);
		Assert.Contains(GameRoot.Texts.GetString(1008), ScreenText());
		Assert.Contains("Char0_sprite (140, 200)", Host.Show());
		Assert.Contains("Char2_sprite (884, 200)", Host.Show());
		Next();
		Next();
		Assert.False(GameRoot.Dialogs.DialogRun);
		dlg = GameRoot.Dialogs.Create(4);
		dlg.Phrase.CharID = 0;
		dlg.Show(Find<MapScene>());
		Host.Wait(0.5f);
		Assert.Contains(GameRoot.Texts.GetString(1010), ScreenText());
		Assert.Contains("Char0_sprite", Host.Show());
		Assert.Contains("Char3_sprite", Host.Show());
	}

	[Fact]
	public void UnknownDialogIsNull()
	{
		Map("ShowDialog_999");
		// An unknown dialog ID and a phrase index past the end both give null, and the map opened
		// with a ShowDialog action for that ID stays open with no dialog running.
		Assert.Null(GameRoot.Dialogs.Create(999, -1));
		Assert.Null(GameRoot.Dialogs.GetDialogPhrase(1, 5));
		Assert.False(GameRoot.Dialogs.DialogRun);
		Assert.NotNull(GameObject.Find("Map"));
	}
}
