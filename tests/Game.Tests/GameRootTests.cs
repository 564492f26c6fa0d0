/*
 * Tests for start-up and the main menu: the name question on first start, the play button's mode
 * question, the pause window and the scenario's steps through levels and chapters. Restart checks
 * what survives in the save folder.
 */
using UnityEngine;
using Xunit;

public class GameRootTests : GameTest
{
	void EnterName(string name)
	{
		// Typing and then Return confirms the name window.
		Host.Type(name);
		Host.Key("Return");
		Host.Wait(1);
	}

	[Fact]
	public void FirstStartAsksForANameAndTheNextStartGreetsIt()
	{
		// No click is needed, since GameRoot.Update asks by itself when no profile exists.
		Host.Wait(1);
		Assert.NotNull(GameObject.Find("EnterProfileName"));
		EnterName("Ann");
		Assert.Null(GameObject.Find("EnterProfileName"));
		Assert.Contains("\"Welcome, Ann\"", Host.Show());

		// Restart keeps the save folder, so the profile is found and nothing is asked.
		Restart();
		Host.Wait(1);
		Assert.Null(GameObject.Find("EnterProfileName"));
		Assert.Contains("\"Welcome, Ann\"", Host.Show());
	}

	[Fact]
	public void NewGameAsksTheModeThenPlaysTheFirstLevelAndLaterContinues()
	{
		EnterName("Ann");
		Host.Click(160, 480);
		Host.Wait(0.5f);
		Assert.NotNull(Find<AskTimeWindow>());
		// (624, 320) answers untimed and (400, 320) timed, as the later test shows; a map scene
		// opens at Level 1.
		Host.Click(624, 320);
		Host.Wait(1);
		Profile profile = GameRoot.Profiles.Current;
		Assert.False(profile.IsTimeMode);
		Assert.True(profile.GameplaySelected);
		Assert.Equal(1, profile.Level);
		Assert.NotNull(Find<MapScene>());
		Assert.Null(Find<MainMenu>());

		GameRoot.CreateMainMenu();
		Host.Wait(1);
		// GameplaySelected is set now, so play skips the question and opens the hidden-object
		// level 1.
		Host.Click(160, 480);
		Host.Wait(1);
		Assert.Null(Find<AskTimeWindow>());
		Assert.NotNull(Find<HiddenScene>());
	}

	[Fact]
	public void TimedAnswerIsSavedAndEscapeClosesTheModeQuestion()
	{
		EnterName("Ann");
		Host.Click(160, 480);
		Host.Wait(0.5f);
		// Escape closes the question with no choice made, so GameplaySelected stays false.
		Host.Key("Escape");
		Host.Wait(0.5f);
		Assert.Null(Find<AskTimeWindow>());
		Assert.False(GameRoot.Profiles.Current.GameplaySelected);
		Assert.NotNull(Find<MainMenu>());

		Restart();
		Host.Wait(1);
		Host.Click(160, 480);
		Host.Wait(0.5f);
		Host.Click(400, 320);
		Host.Wait(1);
		Assert.True(GameRoot.Profiles.Current.IsTimeMode);
		Assert.NotNull(Find<MapScene>());
	}

	[Fact]
	public void PauseShowsAndRemovesThePauseWindowAndTheQuestionKeepsTheScreen()
	{
		EnterName("Ann");
		// The click opens a question window, the AskExit that Escape closes later. After pause and
		// resume the options button still gets no answer, because resuming gives the menu back the
		// disabled state it had under the question.
		Host.Click(160, 270);
		Host.Wait(0.5f);
		Host.Pause(true);
		Host.Wait(0.5f);
		Assert.Contains("\"Game paused\"", Host.Show());
		Host.Pause(false);
		Host.Wait(0.5f);
		Assert.DoesNotContain("Game paused", Host.Show());
		Assert.Null(Find<PauseWindow>());
		Host.Click(160, 340);
		Host.Wait(0.5f);
		Assert.Null(Find<OptionsWindow>());
		Host.Key("Escape");
		Host.Wait(0.5f);
		Assert.Null(Find<AskExit>());
		Host.Click(160, 340);
		Host.Wait(0.5f);
		Assert.NotNull(Find<OptionsWindow>());
	}

	[Fact]
	public void ScenarioStartsANewProfileAtItsFirstLevelAndMovesOnThroughChapters()
	{
		GameRoot.Profiles.CreateProfile("Bob", true);
		Profile profile = GameRoot.Profiles.Current;
		Assert.Equal(-1, profile.Level);
		Assert.Equal(0, profile.Chapter);

		// Chapter 0 has five levels here: 3 to 4 stays in it, and 4 to 5 moves on to chapter 1,
		// level 0.
		profile.Level = 3;
		GameRoot.IncLevel();
		Assert.Equal(0, profile.Chapter);
		Assert.Equal(4, profile.Level);
		GameRoot.IncLevel();
		Assert.Equal(1, profile.Chapter);
		Assert.Equal(0, profile.Level);

		// Chapter 18 is the last: Level 0 to 1 runs past its only level and is stepped back to 0.
		profile.Chapter = 18;
		GameRoot.IncLevel();
		Assert.Equal(18, profile.Chapter);
		Assert.Equal(0, profile.Level);
	}
}
