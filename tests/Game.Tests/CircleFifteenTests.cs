/*
 * Tests for the ring and sliding-piece mini-games: each opens the mini-game at a chapter and level
 * and puts the pieces into a known state. Each then drives the mouse through the player host and
 * checks angles, cells, mType and IsWin.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CircleFifteenTests : MinigameTest
{
	// Drags on a circle of radius r around the rings' centre (drawn at 556,421), 2 degrees a frame.
	void DragAround(float r, float from, float to)
	{
		// to minus from must be a multiple of 2, or a never equals to and the loop does not end.
		// DragAround(150, 80, 40) presses at 80, moves through 78, 76 and so on, and releases at
		// 40.
		for (float a = from; ; a += Math.Sign(to - from) * 2)
		{
			float x = 556 + r * Mathf.Cos(a * Mathf.Deg2Rad), y = 421 + r * Mathf.Sin(a * Mathf.Deg2Rad);
			if (a == from)
				Host.Down(x, y);
			Host.Move(x, y);
			if (a == to)
			{
				Host.Up(x, y);
				return;
			}
		}
	}

	static float Off(MinigameObject ring)
	{
		// Maps an angle into -180..180: 320 gives -40, and 40 stays 40.
		float z = ring.Angles.z % 360;
		return z > 180 ? z - 360 : z;
	}

	[Fact]
	public void CircleDragTurnsRingWithMouse()
	{
		CircleGame game = Open<CircleGame>(2, 4, "Circle1");
		List<MinigameObject> rings = Pieces(game);
		Assert.Equal(5, rings.Count);
		foreach (MinigameObject ring in rings)
			ring.Angles = Vector3.zero;
		// Two rings are 40 degrees off each way; the drag at radius 150 should turn ring 2 back by
		// the 40 degrees dragged, and the one at 200 should do the same for ring 3.
		rings[2].Angles = new Vector3(0, 0, 40);
		rings[3].Angles = new Vector3(0, 0, 320);
		Host.Frame();
		Assert.False(game.IsWin);
		DragAround(150, 80, 40);
		Assert.InRange(Off(rings[2]), -3, 3);
		// Ring 1 must not turn with ring 2: it stays 0 to one decimal place.
		Assert.Equal(0, Off(rings[1]), 1);
		Assert.False(game.IsWin);
		DragAround(200, 200, 240);
		Host.Wait(0.6f);
		Assert.InRange(Off(rings[3]), -3, 3);
		Assert.True(game.IsWin);
		FinishWin();
		// Finishing level 4 of chapter 2 moves the profile on to chapter 3.
		Assert.Equal(3, GameRoot.Profiles.Current.Chapter);
	}

	[Fact]
	public void CircleWinsWithinFiveDegrees()
	{
		CircleGame game = Open<CircleGame>(2, 4, "Circle1");
		foreach (MinigameObject ring in Pieces(game))
			ring.Angles = new Vector3(0, 0, 4);
		// With the rest at 4 degrees, one ring at 350, 10 degrees off, gives no win; at 356, 4
		// degrees off, it wins.
		Pieces(game)[4].Angles = new Vector3(0, 0, 350);
		Host.Frame();
		Assert.False(game.IsWin);
		Pieces(game)[4].Angles = new Vector3(0, 0, 356);
		Host.Frame();
		Assert.True(game.IsWin);
	}

	// A piece's cell from its place on the 4x4 board (cell 0 top left, 115 px apart).
	static int Cell(MinigameObject p)
	{
		// The row comes from y, with 600 as the top row, and the column from x, with 340 as the
		// left one; a piece at (455, 485) is row 1, column 1, cell 5.
		return (int)Math.Round((600 - p.Position.y) / 115) * 4 + (int)Math.Round((p.Position.x - 340) / 115);
	}

	[Fact]
	public void FifteenSlidesTowardsEmptyPlaceOthersStay()
	{
		FifteenGame game = Open<FifteenGame>(3, 1, "Fifteen1");
		List<MinigameObject> pieces = Pieces(game);
		Assert.Equal(15, pieces.Count);
		Dictionary<int, MinigameObject> board = new Dictionary<int, MinigameObject>();
		foreach (MinigameObject p in pieces)
		{
			// Every piece starts on the cell equal to its mType, so the empty cell is the lowest
			// number no piece has.
			Assert.Equal(p.mType, Cell(p));
			board[p.mType] = p;
		}
		int empty = 0;
		while (board.ContainsKey(empty))
			empty++;
		// This is a diagonal neighbour of the empty cell inside the board: for empty 15, -4 - 1
		// gives cell 10, which must not move when clicked.
		int diagonal = (empty / 4 == 0 ? 4 : -4) + (empty % 4 == 0 ? 1 : -1);
		MinigameObject off = board[empty + diagonal];
		ClickOn(off);
		Assert.Equal(empty + diagonal, off.mType);
		// The far end of the empty cell's row; clicking it must slide the whole run between them
		// one cell towards the empty place. For empty 15: far 12, step -1.
		int far = empty / 4 * 4 + (empty % 4 < 2 ? 3 : 0);
		int step = far > empty ? 1 : -1;
		MinigameObject end = board[far], next = board[empty + step];
		Vector3 endAt = end.Position;
		foreach (MinigameObject p in pieces)
			p.TrueTypes = p.mType - (p.mType / 4 == empty / 4 && (p.mType - empty) * step > 0 && (far - p.mType) * step >= 0 ? step : 0);
		Assert.False(game.IsWin);
		ClickOn(end);
		Assert.Equal(far - step, end.mType);
		Assert.Equal(empty, next.mType);
		Assert.Equal(endAt.x - 115 * step, end.Position.x, 1);
		Assert.Equal(far - step, Cell(end));
		Assert.True(game.IsWin);
	}
}
