/*
 * Drives the rotate and switch tile minigames through simulated clicks and drags. Each test first
 * forces the pieces into a known layout by writing Angles, Position and IsTruePosition directly.
 * It then checks the win flag, the swap and the hit test.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RotateSwitchTests : MinigameTest
{
	[Fact]
	public void RotateLeftClickTurnsOneWayRightClickTheOther()
	{
		RotateGame game = Open<RotateGame>(3, 2, "Rotate1");
		List<MinigameObject> pieces = Pieces(game);
		foreach (MinigameObject p in pieces)
		{
			// The game deals only whole quarter turns; the loop checks that before resetting every
			// piece to its solved state.
			Assert.Equal(0, p.Angles.z % 90, 1);
			p.Angles = Vector3.zero;
			p.IsTruePosition = true;
		}
		pieces[0].Angles = new Vector3(0, 0, 180);
		pieces[0].IsTruePosition = false;
		pieces[1].Angles = new Vector3(0, 0, 90);
		pieces[1].IsTruePosition = false;
		// A left click adds 90 degrees: 180 becomes 270, and a second click reaches 360, which
		// counts as the true position.
		ClickOn(pieces[0]);
		Assert.Equal(270, pieces[0].Angles.z, 1);
		ClickOn(pieces[0]);
		Assert.True(pieces[0].IsTruePosition);
		Assert.False(game.IsWin);
		// The extra argument makes a right click, which turns the other way: 90 returns to 0,
		// solving the last wrong piece.
		ClickOn(pieces[1], true);
		Assert.True(pieces[1].IsTruePosition);
		Assert.True(game.IsWin);
	}

	[Fact]
	public void SwitchDragOntoAnotherSwapsThem()
	{
		SwitchGame game = Open<SwitchGame>(3, 3, "Switch1");
		List<MinigameObject> pieces = Pieces(game);
		foreach (MinigameObject p in pieces)
			p.Position = p.TruePositions;
		Vector3 a = pieces[0].TruePositions, b = pieces[4].TruePositions;
		pieces[0].Position = b;
		pieces[4].Position = a;
		Host.Frame();
		Assert.False(game.IsWin);
		// Press on the piece sitting at b, pass the midpoint, release on a; the two pieces trade
		// places within the half-second wait.
		Host.Down(b.x, b.y);
		Host.Move((a.x + b.x) / 2, (a.y + b.y) / 2);
		Host.Move(a.x, a.y);
		Host.Up(a.x, a.y);
		Host.Wait(0.5f);
		Assert.Equal(a, pieces[0].Position);
		Assert.Equal(b, pieces[4].Position);
		Assert.True(game.IsWin);
		FinishWin();
		Assert.Equal(4, GameRoot.Profiles.Current.Level);
	}

	// Pieces are 128 px squares: a point 60 px off the centre is inside, 70 px outside, unless the piece is turned 45 degrees.
	[Fact]
	public void RegionHitTestFollowsThePiece()
	{
		SwitchGame game = Open<SwitchGame>(3, 3, "Switch1");
		MinigameObject p = Pieces(game)[0];
		p.Position = new Vector3(300, 400, 0);
		Host.Move(360, 400);
		Assert.True(p.MouseOver);
		Host.Move(370, 400);
		Assert.False(p.MouseOver);
		// Turned 45 degrees, the square reaches about 90 px along the x axis, so 60 px off is
		// inside again; MouseOver follows the angle without another move.
		p.Angles = new Vector3(0, 0, 45);
		Assert.True(p.MouseOver);
		// The (60, 60) offset lies along the turned square's axis at about 85 px, beyond its 64 px
		// half-side.
		Host.Move(360, 460);
		Assert.False(p.MouseOver);
	}
}
