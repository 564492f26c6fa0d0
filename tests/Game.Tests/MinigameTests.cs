/*
 * Base helpers and general tests for the minigames. Open plays a scenario place and fetches the
 * named scene's component, Pieces copies the mElements values, and ClickOn clicks a piece at its
 * position and waits. The tests cover the panels and help text, the skip question and
 * MiniGameHelpMode, the win sequence, and the questions asked before leaving.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Opens a minigame of the scenario and acts on its pieces as the player does.
public abstract class MinigameTest : GameTest
{
	protected T Open<T>(int chapter, int level, string scene) where T : MinigameAbstract
	{
		Play(chapter, level);
		return GameObject.Find(scene).GetComponent<T>();
	}

	protected static List<MinigameObject> Pieces(MinigameAbstract game)
	{
		// A copy, so pieces removed from mElements during play stay in the list.
		return new List<MinigameObject>(game.mElements.Values);
	}

	protected void ClickOn(MinigameObject piece, bool right = false)
	{
		Host.Click(piece.Position.x, piece.Position.y, right);
		Host.Wait(0.5f);
	}

	// Dialog 131 (help mode 0), then the level-end window and its OK.
	protected void FinishWin()
	{
		Host.Wait(1);
		Host.Click(512, 384);
		Host.Wait(1.5f);
		Assert.NotNull(GameObject.Find("levelend"));
		Host.Click(520, 167);
		Host.Wait(1.5f);
	}
}

public class MinigameTests : MinigameTest
{
	[Fact]
	public void OpensWithPanelsAndHelpText()
	{
		Match2Game game = Open<Match2Game>(1, 3, "Find The Pairs");
		string screen = Host.Show();
		Assert.Contains("Find The Pairs/UpPanel/MenuButton", screen);
		Assert.Contains("Find The Pairs/DownPanelPuzzle/SkipButton", screen);
		Assert.Contains(GameRoot.Texts.GetString(38), screen);
		Assert.Equal(12, game.mElements.Count);
	}

	[Fact]
	public void SkipAsksFirstTimeNoReturnsOkCompletes()
	{
		Match2Game game = Open<Match2Game>(1, 3, "Find The Pairs");
		// Skip does nothing for the first 43 s; after that the first skip asks. (622, 380) is No,
		// and (402, 380) is Yes, which wins the game and sets help mode 2.
		Host.Click(909, 50);
		Assert.Null(GameObject.Find("SkipMiniGames"));
		Host.Wait(43);
		Host.Click(909, 50);
		Assert.NotNull(GameObject.Find("SkipMiniGames"));
		Host.Click(622, 380);
		Assert.Null(GameObject.Find("SkipMiniGames"));
		Assert.False(game.IsWin);
		Host.Click(909, 50);
		Host.Click(402, 380);
		Assert.Null(GameObject.Find("SkipMiniGames"));
		Assert.True(game.IsWin);
		Assert.Equal(2, GameRoot.Profiles.Current.MiniGameHelpMode);
		Host.Wait(2.5f);
		Host.Click(520, 167);
		Host.Wait(1.5f);
		Assert.Equal(4, GameRoot.Profiles.Current.Level);
	}

	[Fact]
	public void LaterSkipDoesNotAsk()
	{
		PipesMiniGame game = Open<PipesMiniGame>(1, 2, "Pipes1");
		// Help mode 2 makes a later skip win at once, without asking.
		GameRoot.Profiles.Current.MiniGameHelpMode = 2;
		Host.Wait(43);
		Host.Click(909, 50);
		Assert.Null(GameObject.Find("SkipMiniGames"));
		Assert.True(game.IsWin);
		Assert.NotNull(GameObject.Find("water_sprite"));
	}

	[Fact]
	public void WinShowsHelpDialogThenLevelEndAndGoesOn()
	{
		RotateGame game = Open<RotateGame>(3, 2, "Rotate1");
		foreach (MinigameObject p in Pieces(game))
		{
			// All pieces are set right except the first, turned to 270, so one click on it
			// finishes the game.
			p.Angles = Vector3.zero;
			p.IsTruePosition = true;
		}
		MinigameObject last = Pieces(game)[0];
		last.Angles = new Vector3(0, 0, 270);
		last.IsTruePosition = false;
		ClickOn(last);
		Assert.True(game.IsWin);
		// The first win sets help mode 1 and shows dialog 131 before the level end.
		Assert.Equal(1, GameRoot.Profiles.Current.MiniGameHelpMode);
		Host.Wait(1);
		Assert.Contains("Dialog131", Host.Show());
		FinishWin();
		Assert.Equal(3, GameRoot.Profiles.Current.Level);
		// Level 3 of chapter 3 opens the Switch1 minigame.
		Assert.NotNull(GameObject.Find("Switch1").GetComponent<SwitchGame>());
	}

	[Fact]
	public void MapAndMenuButtonsAskToLeave()
	{
		Open<CircleGame>(2, 4, "Circle1");
		// The buttons at x = 800 and x = 160 both open AskExitMap, and (622, 283) is its No; (110,
		// 743) opens the menu question.
		foreach (float x in new float[] { 800, 160 })
		{
			Host.Click(x, 50);
			Host.Wait(0.5f);
			Assert.NotNull(GameObject.Find("AskExitMap"));
			Host.Click(622, 283);
			Host.Wait(0.5f);
			Assert.Null(GameObject.Find("AskExitMap"));
		}
		Host.Click(110, 743);
		Host.Wait(0.5f);
		Assert.NotNull(GameObject.Find("askExitMenu"));
	}
}
