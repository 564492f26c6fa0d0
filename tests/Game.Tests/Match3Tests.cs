/*
 * Shared helpers for match-3 tests, and the tests for swap levels. Match3Test finds the live
 * Match3Scene among GameRoot's children, lets a field settle after opening or reopening, and turns
 * field cells into screen clicks; Fill overwrites each ordinary brick with a pattern free of
 * lines, and Set overrides chosen cells. Match3Tests check swaps and refills, hints, locks, timed
 * mode, artefacts, panel buttons, line finding, bombs, coins and shop purchases.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Match-3 levels: the field is random, so each test first lays its own bricks through the field's members.
public abstract class Match3Test : GameTest
{
	protected Match3Scene Scene
	{
		get
		{
			// Gives the first child that has the component, or null once the scene has closed;
			// ClearingTheLocksEndsTheLevelAndOkGoesOn relies on that null.
			foreach (Transform t in GameRoot.Instance.transform)
				if (t.GetComponent<Match3Scene>() != null)
					return t.GetComponent<Match3Scene>();
			return null;
		}
	}

	/// <summary>
	/// Reads Scene on each use, so it follows a scene that has been reopened.
	/// </summary>
	protected Match3Field F { get { return Scene.Field; } }

	protected void Open(int chapter, int level)
	{
		Play(chapter, level);
		Host.Wait(1);
		Settle();
	}

	protected void Reopen()
	{
		// Runs the profile's current place again, so changes made to the profile (time mode,
		// artefacts, chapter) take effect in a new scene.
		GameRoot.ScenarioProgress();
		Host.Wait(2);
		Settle();
	}

	// Waits until nothing falls and every open cell holds a brick.
	protected bool Settle()
	{
		// Checks up to 150 times, moving one frame after each failed check, and gives false if the
		// field never fills. Only inner cells 1 to Width-2 and 1 to Height-2 are checked, because
		// the border is not playable.
		for (int i = 0; i < 150; i++, Host.Frame())
		{
			bool full = !F.FallingInField;
			for (int x = 1; x < F.FieldWidth - 1; x++)
				for (int y = 1; y < F.FieldHeight - 1; y++)
				{
					Match3Cell c = F.Cell(x, y);
					// A cell passes when it has no back image (not part of the field), is closed,
					// holds the character, or has a positive brick that is not marked for
					// destruction.
					full &= c.BackImage == null || c.IsClosed || c.IsCharacter || (c.BrickType > 0 && !c.IsBrickNeedDestroy);
				}
			if (full)
				return true;
		}
		return false;
	}

	// A brick pattern with no line and no group: neighbours in a row differ by 1, in a column by 2.
	protected void Fill()
	{
		for (int x = 1; x < F.FieldWidth - 1; x++)
			for (int y = 1; y < F.FieldHeight - 1; y++)
				if (F.Cell(x, y).BrickType > 0 && F.Cell(x, y).BrickType != Match3Field.BombType)
					F.Cell(x, y).BrickType = (x + 2 * y) % 4 + 1;
	}

	// (x, y, type) triples.
	protected void Set(params int[] xyt)
	{
		for (int i = 0; i < xyt.Length; i += 3)
			F.Cell(xyt[i], xyt[i + 1]).BrickType = xyt[i + 2];
	}

	protected int Type(int x, int y) { return F.Cell(x, y).BrickType; }

	protected void Point(int x, int y)
	{
		Vector3 c = F.CellScreenCoord(x, y, 0);
		// Uses the same offset from the cell's screen coordinate as Tap, so a hover followed by a
		// tap hits one point.
		Host.Move(c.x + 1, c.y - 4);
	}

	protected void Tap(int x, int y)
	{
		Vector3 c = F.CellScreenCoord(x, y, 0);
		Host.Click(c.x + 1, c.y - 4);
	}

	protected void Press(string button)
	{
		WinButton b = GameObject.Find(button).GetComponent<WinButton>();
		// Clicks the middle of the button's active rectangle, measured from the button's position.
		Host.Click(b.Position.x + b.ActiveRect.x + b.ActiveRect.width / 2, b.Position.y + b.ActiveRect.y + b.ActiveRect.height / 2);
	}

	protected int Resources { get { return GameRoot.Profiles.Current.ResourcesCount; } }
}

public class Match3Tests : Match3Test
{
	// Swap levels also need one horizontal swap that makes a line, or the field reshuffles itself: (6,6)-(7,6).
	void FillSwap()
	{
		Fill();
		Set(7, 6, 1);
	}

	[Fact]
	public void ASwapThatLinesUpDestroysTheBricksAndTheFieldRefills()
	{
		Open(0, 2);
		FillSwap();
		// Fill gives (3,1) = 2 and (4,1) = 3, so row 1 reads 3 3 2 3. Swapping (3,1) with the 3 at
		// (3,2) makes a line of four from x = 1 to 4, worth at least 20 resources.
		Set(1, 1, 3, 2, 1, 3, 3, 2, 3);
		int resources = Resources;
		Tap(3, 1);
		Assert.True(F.Cell(3, 1).IsSelected);
		Tap(3, 2);
		Host.Frames(2);
		Assert.True(F.Cell(1, 1).IsBrickNeedDestroy && F.Cell(4, 1).IsBrickNeedDestroy);
		Assert.True(Settle());
		Host.Wait(2);
		Assert.True(Match3Scene.ElementsCount >= 4);
		Assert.True(Resources >= resources + 20);
		// The up panel's label has to follow the profile's count.
		Assert.Equal(Resources.ToString(), Scene.mUpPanel.mResources.Text);
	}

	[Fact]
	public void TheHintShowsAMoveAndThenRecharges()
	{
		Open(0, 2);
		FillSwap();
		WinButton hint = Scene.mDownPanel.GetButton("HintButton");
		// The hint stays inactive for a while after opening, so the test waits up to 200 frames
		// for it.
		for (int i = 0; i < 200 && !hint.Active; i++)
			Host.Frame();
		Press("HintButton");
		Assert.True(F.HintUsage);
		Assert.False(hint.Active);
		Host.Wait(1.5f);
		Assert.True(Match3Effects.HelperParticle != null);
	}

	[Fact]
	public void ClearingTheLocksEndsTheLevelAndOkGoesOn()
	{
		Open(0, 2);
		// The lock at (4, 4) needs two hits, a frame apart; with the locks at (2, 4) and (6, 4),
		// this clears the level.
		F.Cell(2, 4).DestroyBrick();
		F.Cell(6, 4).DestroyBrick();
		F.Cell(4, 4).DestroyBrick();
		Host.Frame();
		F.Cell(4, 4).DestroyBrick();
		Host.Wait(3);
		Assert.NotNull(Scene.lvlEndWnd);
		// OK adds this level's combo and artefact counts to resources, moves on to level 3 and
		// closes the match-3 scene.
		int resources = Resources + Match3Scene.ComboCount + Match3Scene.ArtefCount;
		Press("OkButton");
		Host.Wait(1);
		Assert.Equal(resources, Resources);
		Assert.Equal(3, GameRoot.Profiles.Current.Level);
		Assert.Null(Scene);
	}

	[Fact]
	public void TimedModeRunsOutAndOffersARetry()
	{
		Open(0, 2);
		GameRoot.Profiles.Current.IsTimeMode = true;
		Reopen();
		Host.Click(512, 120);
		// Lowering FinishTimes and mEndTimePulse lets the time run out within the 2.5 s wait.
		F.FinishTimes = 2;
		Scene.mUpPanel.mEndTimePulse = 0;
		Host.Wait(2.5f);
		Match3Scene timedOut = Scene;
		Assert.NotNull(GameObject.Find("TimeEnd"));
		Assert.False(timedOut.Enabled);
		Press("OkButton");
		Host.Wait(1);
		Assert.Null(GameObject.Find("TimeEnd"));
		// OK on the timeout window replays the same level in a new scene.
		Assert.NotSame(timedOut, Scene);
		Assert.Equal(2, GameRoot.Profiles.Current.Level);
	}

	[Fact]
	public void EachTimeOutKeepsTheWaterBar()
	{
		Open(0, 2);
		GameRoot.Profiles.Current.IsTimeMode = true;
		Reopen();
		for (int i = 0; i < 2; i++)
		{
			Host.Click(512, 120);
			F.FinishTimes = 2;
			Scene.mUpPanel.mEndTimePulse = 0;
			Host.Wait(1);
			Assert.True(Scene.mUpPanel.water.IsColorChanged);
			Host.Wait(1.5f);
			// After each timeout, the water bar keeps the same place and size.
			Assert.Contains("UpPanel/water_sprite (1003, 605) 13x126", Host.Show());
			Press("OkButton");
			Host.Wait(2);
		}
	}

	[Fact]
	public void OwnedChargedArtefactsFire()
	{
		Open(0, 2);
		Profile p = GameRoot.Profiles.Current;
		// Artefacts 0 and 2 are owned at 0.85 fill; Reopen makes the new scene read these values.
		p.Artefacts[0] = p.Artefacts[2] = true;
		p.ArtefactFill[0] = p.ArtefactFill[2] = 0.85f;
		p.FirstArtefact = 1;
		Reopen();
		FillSwap();
		Press("Artefact1Button");
		Assert.Equal("CursorArtefact1", GameRoot.CursorName);
		Tap(3, 2);
		Assert.Equal("Cursor1", GameRoot.CursorName);
		// The first artefact, aimed at (3, 2), breaks that cell, (3, 3) below it and (4, 2) beside
		// it, then restores the normal cursor.
		Assert.True(F.Cell(3, 2).IsBrickNeedDestroy && F.Cell(3, 3).IsBrickNeedDestroy && F.Cell(4, 2).IsBrickNeedDestroy);
		Press("Artefact3Button");
		Host.Wait(3);
		Assert.Equal(2, Match3Scene.ArtefCount);
		Assert.True(Match3Scene.ElementsCount > 5);
	}

	[Fact]
	public void ShopMapAndMenuButtons()
	{
		Open(0, 2);
		// The shop button is hidden at chapter 0; at chapter 3, level 4 it works.
		Assert.False(Scene.mDownPanel.GetButton("ShopButton").Visible);
		Press("GlobalMapButton");
		Assert.NotNull(GameObject.Find("AskExitMap"));
		Press("NoButton");
		Host.Wait(0.5f);
		Press("MenuButton");
		Assert.NotNull(GameObject.Find("askExitMenu"));
		Press("YesButton");
		Host.Wait(0.5f);
		Assert.NotNull(GameObject.Find("MainMenu"));
		GameRoot.Profiles.Current.Chapter = 3;
		GameRoot.Profiles.Current.Level = 4;
		Reopen();
		Press("ShopButton");
		Assert.NotNull(Scene.mDownPanel.shop);
	}

	[Fact]
	public void LinesAreFoundInARowAndAColumn()
	{
		Open(0, 2);
		FillSwap();
		// Fill gives (2,4) = 3 and (1,2) = 2, so row 4 holds 3 3 3 at x = 1 to 3, and column 1
		// holds 2 2 2 at y = 1 to 3. FindThreeX takes a row and FindThreeY a column.
		Set(1, 4, 3, 3, 4, 3, 1, 1, 2, 1, 3, 2);
		List<Match3Cell> row = new List<Match3Cell>(), column = new List<Match3Cell>();
		F.FindThreeX(4, ref row);
		F.FindThreeY(1, ref column);
		Assert.Equal(new Match3Cell[] { F.Cell(1, 4), F.Cell(2, 4), F.Cell(3, 4) }, row.ToArray());
		Assert.Equal(new Match3Cell[] { F.Cell(1, 1), F.Cell(1, 2), F.Cell(1, 3) }, column.ToArray());
	}

	[Fact]
	public void ASwapThatMakesNoLineSwapsBack()
	{
		Open(0, 2);
		FillSwap();
		// Fill gives (1,1) = 4 and (2,1) = 1; swapping them makes no line, so the tapped pair
		// returns to 4 and 1 with nothing destroyed.
		Assert.False(F.ThreeTestSwapCombination(F.Cell(1, 1), F.Cell(2, 1)));
		Tap(1, 1);
		Tap(2, 1);
		Host.Wait(1);
		Assert.Equal(4, Type(1, 1));
		Assert.Equal(1, Type(2, 1));
		Assert.False(F.Cell(1, 1).IsSelected);
		Assert.Equal(0, Match3Scene.ElementsCount);
	}

	[Fact]
	public void BricksFallIntoTheGapAndNewOnesFillIn()
	{
		Open(0, 2);
		FillSwap();
		int above = Type(3, 4), top = Type(3, 1);
		F.Cell(3, 5).DestroyBrick();
		Assert.True(Settle());
		// The gap at (3,5) is filled by the brick above it; the whole column drops one cell, and a
		// new brick appears in the top row.
		Assert.Equal(above, Type(3, 5));
		Assert.Equal(top, Type(3, 2));
		Assert.True(Type(3, 1) > 0);
	}

	[Fact]
	public void ALineOnALockBreaksItOneHitAtATime()
	{
		Open(0, 2);
		FillSwap();
		// Fill already gives (4,4) = 1, so 1s at (3,4) and (5,4) make a line across the lock. The
		// first line leaves it locked once with three cells closed; a second line frees it,
		// leaving two.
		Set(3, 4, 1, 5, 4, 1);
		Host.Frames(2);
		Assert.True(F.Cell(4, 4).IsLockedOnce);
		Assert.Equal(3, F.NumClosedCell);
		Settle();
		FillSwap();
		Set(3, 4, 1, 5, 4, 1);
		Host.Frames(3);
		Assert.False(F.Cell(4, 4).IsLocked);
		Assert.Equal(2, F.NumClosedCell);
	}

	[Fact]
	public void TheLastStoneWithAShipPartOpensTheShip()
	{
		Open(3, 4);
		F.Cell(2, 3).DestroyBrick();
		F.Cell(6, 3).DestroyBrick();
		F.Cell(4, 5).DestroyBrick();
		Host.Wait(3);
		Assert.NotNull(Scene.lvlEndM3Wnd);
		// Destroying these three stones finishes chapter 3, level 4: ShipProgress becomes 7, OK
		// shows the ship, Back returns to the level-end window, and its OK moves on to chapter 4.
		Assert.Equal(7, GameRoot.Profiles.Current.ShipProgress);
		Press("OkButton");
		Host.Wait(1.5f);
		Assert.NotNull(GameObject.Find("Ship"));
		Press("BackButton");
		Host.Wait(2);
		Assert.NotNull(Scene.lvlEndWnd);
		Press("OkButton");
		Host.Wait(1);
		Assert.Equal(4, GameRoot.Profiles.Current.Chapter);
	}

	[Fact]
	public void ASwappedBrickBelongsToItsNewCell()
	{
		Open(0, 2);
		FillSwap();
		Set(1, 1, 3, 2, 1, 3, 3, 2, 3);
		Tap(3, 1);
		Tap(3, 2);
		Host.Frames(2);
		// After a swap, the brick object has to be a child of the cell it now belongs to.
		Assert.Same(F.Cell(3, 2).transform, F.Cell(3, 2).Brick.transform.parent);
	}

	// A drag from (3,2) onto the bomb at (3,3) lines up row 3; a frame later a brick has fallen into that line: the bomb still swaps and fires.
	[Fact]
	public void ADragOntoABombSwapsItAndFiresIt()
	{
		Open(0, 2);
		Fill();
		// Fill gives (3,2) = 4 and (5,3) = 4. Dragging the 4 from (3,2) onto the bomb lines up 4 4
		// 4 at x = 3 to 5; the 1 placed at (5,3) breaks that line before the next frame.
		Set(3, 3, Match3Field.BombType, 4, 3, 4);
		Vector3 from = F.CellScreenCoord(3, 2, 0), to = F.CellScreenCoord(3, 3, 0);
		Host.Down(from.x + 1, from.y - 4);
		Host.Move(to.x + 1, to.y - 4);
		Set(5, 3, 1);
		Host.Frame();
		Assert.Equal(4, Type(3, 3));
		Assert.Equal(Match3Field.BombType, Type(3, 2));
		Assert.True(F.Cell(3, 2).IsBrickNeedDestroy);
	}

	// Only a vertical swap lines up here: (3,4) up into (3,3) makes the 4s of column 3 a line.
	[Fact]
	public void AVerticalMoveIsFoundAndTheFieldStays()
	{
		Open(0, 2);
		Fill();
		Set(3, 1, 4);
		Match3Cell first, second;
		// ThreesFindVariantOnce gives the pair, and ThreeTestSwapCombination confirms it. With no
		// brick destroyed after half a second, the check did not move any brick.
		Assert.True(F.ThreesFindVariantOnce(out first, out second) && F.ThreeTestSwapCombination(first, second));
		Host.Wait(0.5f);
		Assert.Equal(0, Match3Scene.ElementsCount);
	}

	[Fact]
	public void ACoinPaysOnceHoweverOftenItIsClicked()
	{
		Open(0, 2);
		FillSwap();
		GameRoot.Profiles.Current.HelpMonet = true;
		// With HelpMonet on, the destroyed cell leaves a coin; two clicks pay 100 or 500 only
		// once.
		F.Cell(3, 3).IsMonetEmptyAddit = true;
		F.Cell(3, 3).DestroyBrick();
		Host.Wait(2);
		int resources = Resources;
		Tap(3, 3);
		Tap(3, 3);
		Host.Wait(3);
		Assert.Contains(Resources - resources, new int[] { 100, 500 });
	}

	// The down panel: artefacts bought in its shop in one visit (chapter 3, level 4).
	[Fact]
	public void ArtefactsBoughtTogetherAllTakeTheirSavedFill()
	{
		Open(3, 4);
		Profile p = GameRoot.Profiles.Current;
		p.ResourcesCount = 30000;
		p.FirstArtefact = 1;
		p.ArtefactFill[0] = 0.5f;
		Host.Wait(0.5f);
		Host.Click(512, 120); Host.Wait(1);
		Host.Click(848, 33); Host.Wait(1);
		Host.Click(512, 120); Host.Wait(1);
		Host.Click(512, 120); Host.Wait(1);
		Host.Click(340, 250); Host.Wait(0.5f);
		Host.Click(190, 250); Host.Wait(0.5f);
		Assert.True(p.Artefacts[0] && p.Artefacts[1]);
		Host.Click(880, 80);
		Host.Wait(1);
		// A first artefact bought in the shop keeps its saved 0.5 fill, rather than starting
		// empty.
		Assert.Equal(0.5f, DownPanelM3.ArtefactSprite[0].Scale.y, 2);
	}
}
