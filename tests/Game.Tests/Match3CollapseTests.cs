/*
 * Tests of collapse-style match-3 levels, where a click removes a touching group of three or more
 * bricks of one kind and a bomb breaks the bricks around it. Each test lays the groupless Fill
 * pattern, keeps one group in the corner so the field does not reshuffle, and plants exact groups
 * with Group, so results never depend on the random deal.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class Match3CollapseTests : Match3Test
{
	// Gives the cells one kind that none of their other neighbours has: (x, y) pairs.
	void Group(params int[] xy)
	{
		List<Match3Cell> cells = new List<Match3Cell>();
		for (int i = 0; i < xy.Length; i += 2)
			cells.Add(F.Cell(xy[i], xy[i + 1]));
		// near collects the kind of each outside neighbour, and t becomes the smallest positive
		// kind not among them: with neighbours 1, 2 and 4, t is 3. The group therefore cannot join
		// the bricks around it.
		List<int> near = new List<int>();
		foreach (Match3Cell c in cells)
			foreach (Match3Cell n in new Match3Cell[] { F.Cell(c.FieldX - 1, c.FieldY), F.Cell(c.FieldX + 1, c.FieldY), F.Cell(c.FieldX, c.FieldY - 1), F.Cell(c.FieldX, c.FieldY + 1) })
				if (!cells.Contains(n))
					near.Add(n.BrickType);
		int t = 1;
		while (near.Contains(t))
			t++;
		foreach (Match3Cell c in cells)
			c.BrickType = t;
	}

	// Collapse levels reshuffle when no group of three is left: keep one in the corner.
	void FillCollapse()
	{
		Fill();
		// The lowest playable row and the one above it, at columns 6 and 7: an L of three cells
		// away from the cells that the tests use.
		int y = F.FieldHeight - 2;
		Group(6, y, 7, y, 7, y - 1);
	}

	bool Bomb()
	{
		// Scans every cell by flat index, border cells included.
		for (int i = 0; i < F.FieldWidth * F.FieldHeight; i++)
			if (F[i].BrickType == Match3Field.BombType)
				return true;
		return false;
	}

	[Fact]
	public void HoveredGroupsOfThreeAreMarkedAndAClickRemovesThem()
	{
		Open(1, 1);
		FillCollapse();
		Group(1, 1, 2, 1, 3, 1);
		int resources = Resources;
		// (6, 1) is outside the planted group, so hovering does not select it and a tap does not
		// mark it.
		Point(6, 1);
		Assert.False(F.Cell(6, 1).IsSelected);
		Tap(6, 1);
		Assert.False(F.Cell(6, 1).IsBrickNeedDestroy);
		Point(2, 1);
		Assert.True(F.Cell(1, 1).IsSelected && F.Cell(3, 1).IsSelected);
		Tap(2, 1);
		Assert.True(F.Cell(1, 1).IsBrickNeedDestroy && F.Cell(3, 1).IsBrickNeedDestroy);
		// A group of three pays 10 resources.
		Assert.Equal(resources + 10, Resources);
		Assert.True(Settle());
		Assert.True(Type(2, 1) > 0);
		// (4, 2) holds the level's bomb, and a tap fires it; after settling, no cell holds a bomb.
		Tap(4, 2);
		Host.Wait(1);
		Assert.False(Bomb());
		// Destroying these two bricks brings StoneCount to 0, which opens the level-end window.
		F.Cell(3, 5).DestroyBrick();
		F.Cell(5, 5).DestroyBrick();
		Host.Wait(3);
		Assert.Equal(0, F.StoneCount);
		Assert.NotNull(Scene.lvlEndWnd);
	}

	[Fact]
	public void TheCharacterWalksTheClearedPathToItsEnd()
	{
		Open(2, 1);
		// The character starts at (1, 3); clearing column x at rows 1 to 3 moves it to (x, 3), one
		// column per pass, up to column 5.
		Assert.True(F.Cell(1, 3).IsCharacter);
		for (int x = 2; x <= 5; x++)
		{
			FillCollapse();
			Group(x, 1, x, 2, x, 3);
			Point(x, 2);
			Tap(x, 2);
			Host.Wait(1);
			Assert.True(F.Cell(x, 3).IsCharacter);
			Settle();
		}
		Host.Wait(3);
		Assert.NotNull(Scene.lvlEndWnd);
	}

	[Fact]
	public void TheBombLeavesNoBrickBehind()
	{
		Open(1, 1);
		Tap(4, 2);
		Host.Wait(1);
		Assert.True(Settle());
		// After the blast settles, exactly one brick is shown under Match3Cell22.
		Assert.Single(Regex.Matches(Host.Show(), "Match3Cell22/Brick"));
	}

	[Fact]
	public void TheBombAlsoBreaksItsDiagonalAndSecondNeighbours()
	{
		Open(1, 1);
		Fill();
		Tap(4, 2);
		// Polls for up to 60 frames until the blast reaches the neighbour at (3, 2).
		for (int i = 0; i < 60 && !F.Cell(3, 2).IsBrickNeedDestroy; i++)
			Host.Frame();
		Assert.True(F.Cell(3, 2).IsBrickNeedDestroy);
		// (3, 3) and (5, 1) are diagonal to the bomb at (4, 2), and (4, 4) lies two cells below
		// it; all three are marked as well.
		Assert.True(F.Cell(3, 3).IsBrickNeedDestroy && F.Cell(5, 1).IsBrickNeedDestroy && F.Cell(4, 4).IsBrickNeedDestroy);
	}

	[Fact]
	public void AGroupIsThreeOrMoreTouchingBricksOfOneKind()
	{
		Open(1, 1);
		FillCollapse();
		Group(1, 1, 2, 1);
		Group(1, 3, 1, 4, 2, 4);
		List<Match3Cell> cells = new List<Match3Cell>();
		// GetCellsList from (2, 4) gathers the L-shaped three, including (1, 3). The node from (1,
		// 1) counts only its pair, and two bricks are too few, so the tap neither selects nor
		// marks them.
		new M3Node(F, F.Cell(2, 4), null).GetCellsList(ref cells);
		Assert.Equal(3, cells.Count);
		Assert.Contains(F.Cell(1, 3), cells);
		Assert.Equal(2, new M3Node(F, F.Cell(1, 1), null).Count);
		Point(1, 1);
		Tap(1, 1);
		Assert.False(F.Cell(1, 1).IsSelected || F.Cell(1, 1).IsBrickNeedDestroy);
	}

	[Fact]
	public void ABombBelongsToNoGroupAndKeepsTheFieldFromReshuffling()
	{
		Open(1, 1);
		Fill();
		Match3Collapse field = (Match3Collapse)F;
		// The bomb's node counts 0. CheckAbsent is true on a groupless field while the bomb is on
		// it, and false on a groupless field once the bomb has gone.
		Assert.Equal(0, new M3Node(F, F.Cell(4, 2), null).Count);
		Assert.True(field.CheckAbsent());
		Tap(4, 2);
		Host.Wait(1);
		Settle();
		Fill();
		Assert.False(field.CheckAbsent());
	}
}
