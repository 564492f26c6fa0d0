/*
 * Tests of the find-the-pairs minigames with 12, 16 and 20 cards. PlayAllPairs overwrites the
 * dealt pictures so that neighbours in Pieces order match, opens each pair, checks that both lock,
 * and then plays the win out. The other tests check that the deal pairs up each picture, and how
 * mismatches, repeat clicks and matches behave.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PairsTests : MinigameTest
{
	// Cards 2k and 2k+1 get picture k+1; each pair is then opened in turn.
	void PlayAllPairs(MinigameAbstract game, int cards)
	{
		List<MinigameObject> c = Pieces(game);
		Assert.Equal(cards, c.Count);
		for (int i = 0; i < cards; i++)
			c[i].Type = i / 2 + 1;
		for (int i = 0; i < cards; i += 2)
		{
			Assert.False(game.IsWin);
			ClickOn(c[i]);
			ClickOn(c[i + 1]);
			Host.Wait(1);
			Assert.True(c[i].IsLocked && c[i + 1].IsLocked);
		}
		Assert.True(game.IsWin);
		FinishWin();
	}

	[Fact]
	public void FindThePairsTwelveCards()
	{
		PlayAllPairs(Open<Match2Game>(1, 3, "Find The Pairs"), 12);
		Assert.Equal(4, GameRoot.Profiles.Current.Level);
	}

	[Fact]
	public void FindThePairsTwentyCards()
	{
		PlayAllPairs(Open<Match220Game>(2, 2, "Find The Pairs3"), 20);
		// Each game leads to the next scenario minigame: Find The Pairs2 after 20 cards, Circle1
		// after 16.
		Assert.NotNull(GameObject.Find("Find The Pairs2"));
	}

	[Fact]
	public void FindThePairsSixteenCards()
	{
		PlayAllPairs(Open<Match216Game>(2, 3, "Find The Pairs2"), 16);
		Assert.NotNull(GameObject.Find("Circle1"));
	}

	[Fact]
	public void DealtPicturesComeInPairs()
	{
		Match220Game game = Open<Match220Game>(2, 2, "Find The Pairs3");
		// Slots 1 to 10 count the ten pictures of 20 cards; slot 0 is unused.
		int[] count = new int[11];
		foreach (MinigameObject c in Pieces(game))
			count[c.Type]++;
		for (int t = 1; t <= 10; t++)
			Assert.Equal(2, count[t]);
	}

	[Fact]
	public void MismatchTurnsBackOpenCardIgnoredMatchStaysFound()
	{
		Match2Game game = Open<Match2Game>(1, 3, "Find The Pairs");
		List<MinigameObject> c = Pieces(game);
		c[0].Type = 1; c[1].Type = 2; c[2].Type = 1;
		ClickOn(c[0]);
		// Frame 1 is the face and frame 0 the back.
		Assert.Equal(1, c[0].Picture.Frame);
		Assert.Contains("Brick1", Host.Show());
		// A second click on the open card is ignored, so the next click on c[1] pairs with c[0]
		// and turns both back.
		ClickOn(c[0]);
		ClickOn(c[1]);
		Assert.Equal(1, c[1].Picture.Frame);
		Host.Wait(1.5f);
		Assert.Equal(0, c[0].Picture.Frame);
		Assert.Equal(0, c[1].Picture.Frame);
		Assert.False(c[0].IsLocked || c[1].IsLocked);
		ClickOn(c[0]);
		ClickOn(c[2]);
		Host.Wait(1.5f);
		Assert.True(c[0].IsLocked && c[2].IsLocked);
		Assert.False(game.mElements.ContainsValue(c[0]));
		// Matched cards leave mElements: 12 becomes 10.
		Assert.Equal(10, game.mElements.Count);
	}
}
