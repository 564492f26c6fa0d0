/*
 * Tests of the pipes and jigsaw minigames. Pipe tiles start off their TrueAngles; a click turns a
 * tile a quarter, and the game is won when every tile is right, with a straight tile accepted at
 * either upright angle. Jigsaw pieces shuffle, then lock when dropped home upright; a turned piece
 * has to be righted with right-clicks first.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PipesPuzzleTests : MinigameTest
{
	[Fact]
	public void PipesStartTurnedClickTurnsQuarterAndWaterFlows()
	{
		PipesMiniGame game = Open<PipesMiniGame>(1, 2, "Pipes1");
		List<MinigameObject> tiles = Pieces(game);
		Assert.Equal(5, tiles.Count);
		foreach (MinigameObject t in tiles)
			Assert.NotEqual(t.TrueAngles.z, t.Angles.z);
		foreach (MinigameObject t in tiles)
			t.Angles = t.TrueAngles;
		MinigameObject straight = tiles[1];
		straight.Angles = new Vector3(0, 0, 90);
		Host.Wait(0.5f);
		Assert.False(game.IsWin);
		ClickOn(straight);
		// A click takes 90 to 0; the corner test shows the next click wraps 0 to 270.
		Assert.Equal(0, straight.Angles.z, 2);
		Assert.True(game.IsWin);
		Assert.NotNull(GameObject.Find("water_sprite"));
		FinishWin();
		Assert.Equal(3, GameRoot.Profiles.Current.Level);
	}

	[Fact]
	public void PipesCornerTurnsClockwise()
	{
		PipesMiniGame game = Open<PipesMiniGame>(1, 2, "Pipes1");
		MinigameObject corner = Pieces(game)[3];
		corner.Angles = new Vector3(0, 0, 90);
		ClickOn(corner);
		Assert.Equal(0, corner.Angles.z, 2);
		ClickOn(corner);
		Assert.Equal(270, corner.Angles.z, 2);
	}

	[Fact]
	public void PipesUprightStraightTurnedToThreeQuartersStaysUpright()
	{
		PipesMiniGame game = Open<PipesMiniGame>(1, 2, "Pipes1");
		foreach (MinigameObject t in Pieces(game))
			t.Angles = t.TrueAngles;
		MinigameObject upright = Pieces(game)[4];
		Assert.Equal(2, upright.Type);
		upright.Angles = new Vector3(0, 0, 0);
		ClickOn(upright);
		// From 0, a click gives 270, and 270 % 180 is 90; the win shows that the straight tile
		// counts as right at that angle too.
		Assert.Equal(90, upright.Angles.z % 180, 2);
		Assert.True(game.IsWin);
	}

	// 2 s in the pieces are shuffled (turned over up to 1.5 s): each is fixed at home or loose outside its place.
	[Fact]
	public void PuzzleShufflesDragFixesUprightPieceRightButtonTurns()
	{
		PuzzleMiniGame game = Open<PuzzleMiniGame>(0, 3, "Puzzle1");
		List<MinigameObject> pieces = Pieces(game);
		Vector3[] home = new Vector3[pieces.Count];
		for (int i = 0; i < pieces.Count; i++)
			home[i] = pieces[i].Position;
		Host.Wait(3.2f);
		for (int i = 0; i < pieces.Count; i++)
			Assert.True(pieces[i].IsLocked ? pieces[i].Position.x == home[i].x && pieces[i].Position.y == home[i].y : !pieces[i].DestinationRegion.Inside(pieces[i].Position2D));
		for (int i = 0; i < pieces.Count; i++)
		{
			pieces[i].IsLocked = false;
			pieces[i].Angles = new Vector3(0, 0, i == 0 ? 90 : 0);
			pieces[i].Position = new Vector3(60, 300 + 90 * i, 0);
			game.mElements[pieces[i].name] = pieces[i];
		}
		Host.Frame();
		// Drags each piece from its row on the left, through (300, 400), to its home; every piece
		// locks except piece 0, which is turned 90.
		for (int i = pieces.Count - 1; i >= 0; i--)
		{
			Host.Down(60, 300 + 90 * i);
			Host.Move(300, 400);
			Host.Move(home[i].x, home[i].y);
			Host.Up(home[i].x, home[i].y);
			Host.Wait(0.6f);
			Assert.Equal(i > 0, pieces[i].IsLocked);
		}
		Assert.False(game.IsWin);
		Host.Down(home[0].x, home[0].y);
		Host.Move(200, 400);
		Host.Up(200, 400);
		// Three right-clicks bring piece 0 from 90 back upright, so it locks when dropped home and
		// the game is won.
		for (int k = 0; k < 3; k++)
			ClickOn(pieces[0], true);
		Host.Down(200, 400);
		Host.Move(home[0].x, home[0].y);
		Host.Up(home[0].x, home[0].y);
		Host.Wait(0.6f);
		Assert.True(pieces[0].IsLocked);
		Assert.True(game.IsWin);
	}
}
