/*
 * Holds a match-three board as a flat row-major array of cells and runs its turn logic. Parse must
 * run first: it reads an XML level, sizes and fills the array from comma-separated Line codes,
 * seeds random bricks, lays cells out on screen and records the spawn cells that AddBricks later
 * refills. During play ThreesDestroy clears runs of three or more, CavingCells moves bricks down
 * one step into cells that can receive them, and AddBricks drops new bricks into spawn cells. The
 * first two add to FieldWorkTime, which Update counts down to signal that the board has settled.
 * Hint and swap searches work by temporarily rewriting BrickType values, and the empty virtual
 * methods are hooks for subclasses.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

public class Match3Field
{
	/// <summary>
	/// Counts ThreesDestroy calls that found matches; values 3 to 5 show a Good or Great splash,
	/// and above 5 an Excellent splash that resets it to 0. Update also clears it each time
	/// CrashTime wraps.
	/// </summary>
	public int AllCrashCount = 0;
	public bool GoodEffectEnabled = false;
	public int OnSceneCrashCount = 0;
	public bool HintUsage = false;
	/// <summary>
	/// Incremented when one ThreesDestroy call removes four or more entries; Update grants trophy 8
	/// while it exceeds 5 and the current profile's Chapter is above 0.
	/// </summary>
	public int CrashCount = 0;
	/// <summary>
	/// Accumulates frame time in Update and wraps to 0 after 3 seconds, resetting the crash
	/// counters on each wrap, independent of when matches happen.
	/// </summary>
	public float CrashTime = 0.0f;
	/// <summary>
	/// Seconds since the last IsChanged scan in Update; the scan runs once this passes 10.
	/// </summary>
	public float checkTime = 0f;
	/// <summary>
	/// Set by Parse to the last goal cell read (codes 8, 9 and e) and shared through the static
	/// field by every field instance; PathEndName holds the matching sprite name.
	/// </summary>
	public static Match3Cell PathEndCell = null;
	public static string PathEndName = string.Empty;
	/// <summary>
	/// Set by Parse to 0.4 when Gameplay is 1 and to 0.01 otherwise.
	/// </summary>
	public static float CavingTime = 0.5f;
	/// <summary>
	/// Grows by 0.15 for each CavingCells pass that moved a brick, and Update counts it down while
	/// positive, so it can end slightly below 0.
	/// </summary>
	public static float FallCellsTime = 0f;
	public string ElementsSet = "Elements1";
	public int Dificulty = 5;
	/// <summary>
	/// Screen offsets added in CellScreenCoord to place cell (0, 0).
	/// </summary>
	public int OffsetX = 178;
	public int OffsetY = 68;
	/// <summary>
	/// Defaults only; Parse replaces them with the code count of the first Line and the number of
	/// Line nodes.
	/// </summary>
	public int FieldWidth = 14;
	public int FieldHeight = 12;
	/// <summary>
	/// Upper argument of Tools.Randomize.Int(1, MaxElement) when brick types are chosen, both in
	/// Parse and in AddBricks.
	/// </summary>
	public int MaxElement = 5;
	/// <summary>
	/// Parse sets this from the last code among a, b, d and s read in row order, giving -1, -1, 0
	/// and 1 respectively.
	/// </summary>
	public int Surprise = -1;
	/// <summary>
	/// Element art is authored at this size and drawn at ElementsWidth by ElementsHeight, which
	/// gives ScaleX and ScaleY; with the defaults that is 48/64 = 0.75. Parse overwrites the drawn
	/// size, and because the fields are static the values apply to every field.
	/// </summary>
	public static int OriginalElementsWidth = 64;
	public static int OriginalElementsHeight = 64;
	public static int ElementsWidth = 48;
	public static int ElementsHeight = 48;
	/// <summary>
	/// Raw access by flat index x + y * FieldWidth, with no bounds handling beyond the array's own.
	/// </summary>
	public Match3Cell this[int index] {
		get { return mCells [index];}
		set { mCells [index] = value;}
	}
	protected Match3Cell[] mCells;
	/// <summary>
	/// Spawn cells built by Parse: playable inner cells whose upper neighbour was a border, closed
	/// or locked cell. AddBricks fills them and drops those whose locked neighbour has since
	/// opened.
	/// </summary>
	private List<Match3Cell> mAdditiveCells = new List<Match3Cell>();
	/// <summary>
	/// Scratch list for the current run, shared by FindThreeX and FindThreeY; each clears it on
	/// entry, so neither can run while the other is mid-scan.
	/// </summary>
	private List<int> mFindIndices = new List<int>();
	private Sprite arrowSprite = null;
	private Dialog dlg;
	public VoidDelegateVoid OnWorking = null;
	public bool FallingInField = false;
	private Match3Cell mCharacterCell;
	public bool PathEnabled = false;
	public bool IsSkipDialog = false;
	/// <summary>
	/// True only when the character stands on the end waypoint and its move animation has finished,
	/// as reported by IsPositionChanged.
	/// </summary>
	public bool EndOfTheRout {
		get {
			if(mCharacterCell != null && mCharacterCell.IsEndWayPoint) {
				if(Scene.Character != null && !Scene.Character.IsPositionChanged) {
					return true;
				}
			}
			return false;
		}
	}
	/// <summary>
	/// Parse adds one per lock code (3, 4, a, b); IsClosedEnabled becomes true once this is zero or
	/// less.
	/// </summary>
	public int NumClosedCell = 0;
	public bool IsClosedEnabled {
		get {
			return NumClosedCell <= 0;
		}
	}
	/// <summary>
	/// Compared in AddBricks against Tools.Randomize.Int(0, 200), so the bomb chance per call
	/// scales with this value out of about 200, not 100.
	/// </summary>
	public int BombPersent = 0;
	/// <summary>
	/// Read from the level; a value of 1 selects the Back cell image and a CavingTime of 0.4, and
	/// any other value selects Back2 and 0.01.
	/// </summary>
	public int Gameplay = 0; 
	public int Destination = 0;
	public int FinishTimes = 0;
	public int StoneCount = 0;
	#region Events
	public VoidDelegateVoid OnFieldChanged = null;
	public VoidDelegateVoid OnFieldNotChanged = null;
	/// <summary>
	/// True only during the Update frame in which the 10-second scan found a changed brick, because
	/// Update clears it every frame.
	/// </summary>
	public bool IsFieldChanged;
	/// <summary>
	/// Time budget of pending board work. ThreesDestroy adds 0.4 and a caving pass adds 0.15, each
	/// restarting from that value if the budget had gone negative, while Update subtracts frame
	/// time. Once it falls below -0.1, Update fires OnFieldNotChanged. Example: a match (0.4)
	/// followed by one caving pass (0.55) keeps the board busy for about 0.65 s.
	/// </summary>
	public float FieldWorkTime = 0f;
	/// <summary>
	/// Brick type used for bombs; regular bricks run from 1 to MaxElement, and AddBricks treats any
	/// type below 15 as regular.
	/// </summary>
	public static int BombType {
		get {
			return 15;
		}
	}
    #endregion

    private Match3Scene mScene=null;
	public Match3Scene Scene {
		get {return mScene;}
	}

	/// <summary>
	/// Only stores the scene; the cell array does not exist until Parse runs, so the grid methods
	/// and Update need Parse first.
	/// </summary>
	public Match3Field(Match3Scene scene)
	{
		mScene = scene;
	}

	/// <summary>
	/// Empty in this class. Parse calls BuildBorder after bricks are seeded but before cells are
	/// positioned, and calls BuildPath with the start cell before the character is created.
	/// </summary>
	public virtual void BuildBorder()
	{
	}

	public virtual void BuildPath(Match3Cell start)
	{
	}

	public virtual void BuildRandomShowEffect()
	{
	}

	public virtual void BuildRandomHideEffect()
	{
	}

	/// <summary>
	/// Marks that a hint was used and plays the hint sound; overrides can call this to keep both
	/// effects.
	/// </summary>
	public virtual void OnHintPress()
	{
		HintUsage = true;
		GameRoot.SoundSystem.PlaySound("hint");
	}

	public virtual void Artefact1Destroy()
	{
	}

	public virtual void Artefact2Destroy()
	{
	}

	public virtual void Artefact3Destroy()
	{
	}

	public virtual void Artefact4Destroy()
	{
	}

	public virtual void Artefact5Destroy()
	{
	}

	public virtual void MapPress()
	{
	}

	public virtual void CreateSplash(UnityEngine.Vector3 position, float showTime, string sectionName, string spriteName)
	{
	}

	public virtual void ExitInMenu()
	{
	}

	public virtual void GroundShaking()
	{
	}

	/// <summary>
	/// Both minigame effect methods return null here, so callers receive a ChangeKey only from an
	/// override.
	/// </summary>
	public virtual ChangeKey StartMinigameEffect(Sprite iconSprite)
    {
        return null;
    }

    public virtual ChangeKey StartMinigameEffectM3(Sprite iconSprite)
    {
        return null;
    }

    /// <summary>
    /// Ratio of drawn to authored element size, applied to every cell's Scale in Parse.
    /// </summary>
    public static float ScaleX
	{
		get {return (float)ElementsWidth/(float)OriginalElementsWidth;}
	}

	public static float ScaleY
	{
		get {return (float)ElementsHeight/(float)OriginalElementsHeight;}
	}

	/// <summary>
	/// Maps grid coordinates to screen space with y flipped against a 768-unit height, so a larger
	/// cellY sits lower. With the defaults, cell (2, 3) gives sx = 2*48+178 = 274 and sy =
	/// 768-(3*48+68) = 556.
	/// </summary>
	public Vector3 CellScreenCoord(int cellX, int cellY, float depth)
	{
		float sx = (float)cellX*(float)ElementsWidth+(float)OffsetX;
		float sy = 768-((float)cellY*(float)ElementsHeight+(float)OffsetY);
		return new Vector3(sx, sy, depth);
	}

	/// <summary>
	/// Returns -1 for coordinates outside the grid, otherwise the row-major index; for example, (3,
	/// 2) on a 14-wide field gives 3+2*14 = 31.
	/// </summary>
	public int CellIndex(int cellX, int cellY)
	{
		if(cellX < 0 || cellX >= FieldWidth || cellY < 0 || cellY >= FieldHeight) {
			return -1;
		}
		return cellX+cellY*FieldWidth;
	}

	public Match3Cell Cell(int cellX, int cellY)
	{
		int index = CellIndex(cellX, cellY);
		if(index < 0) {
			return null;
		}
		return mCells[index];
	}

	/// <summary>
	/// Returns null both outside the grid and for a cell without a brick (BrickType 0), so callers
	/// can treat null as "no brick here".
	/// </summary>
	public Match3Cell BrickableCell(int cellX, int cellY)
	{
		Match3Cell cell = Cell(cellX, cellY);
		if(cell != null && cell.BrickType == 0) {
			return null;
		}
		return cell;
	}
	
	/// <summary>
	/// Works like BrickableCell, except that a locked cell also yields null.
	/// </summary>
	public Match3Cell BrickableNotLockedCell(int cellX, int cellY)
	{
		Match3Cell cell = Cell(cellX, cellY);
		if(cell != null) {
			if(cell.BrickType == 0 || cell.IsLocked) {
				return null;
			}
		}
		return cell;
	}

	/// <summary>
	/// Checks whether a brick of brickType would line up at (cx, cy); the cell must currently hold
	/// some brick, but its own type is ignored.
	/// </summary>
	public bool IsThreesCombination(int cx, int cy, int brickType)
	{
		Match3Cell cell = BrickableCell(cx, cy);
		if(cell == null) {
			return false;
		}
		return IsThreesCombination(cell, brickType);
	}

	public virtual bool IsThreesCombination(Match3Cell cell)
	{
		if(cell == null) {
			return false;
		}
		return IsThreesCombination(cell, cell.BrickType);
	}

	/// <summary>
	/// Scans row cellY from column 1 through the last column and collects runs of three or more
	/// equal non-zero types. Cells already marked IsBrickNeedDestroy are skipped without ending a
	/// run. A run is added only when a later cell ends it, so the last column must hold no brick,
	/// as border cells do. Example: types 0,2,2,2,3,0 add the three 2s when the 3 arrives, and the
	/// single 3 is dropped at the next 0.
	/// </summary>
	public void FindThreeX(int cellY, ref List<Match3Cell> cells)
	{
		int prevType = 0;
		int firstIndex = CellIndex(1, cellY);
		int lastIndex = CellIndex(FieldWidth-1, cellY);
		mFindIndices.Clear();
		for(int i = firstIndex; i <= lastIndex; i++) {
			if(mCells[i].IsBrickNeedDestroy) {
				continue;
			}
			int brickType = mCells[i].BrickType;
			if(brickType == 0) {
				if(mFindIndices.Count >= 3) {
					for(int j = 0; j < mFindIndices.Count; j++) {
						cells.Add(mCells[mFindIndices[j]]);
					}
				}
				prevType = 0;
				mFindIndices.Clear();
			} else {
				if(prevType == 0) {
					prevType = brickType;
					mFindIndices.Clear();
					mFindIndices.Add(i);
				} else {
					if(prevType != brickType) {
						if(mFindIndices.Count >= 3) {
							for(int j = 0; j < mFindIndices.Count; j++) {
								cells.Add(mCells[mFindIndices[j]]);
							}
						}
						prevType = brickType;
						mFindIndices.Clear();
					}
					mFindIndices.Add(i);
				}
			}
		}
	}

	/// <summary>
	/// Column counterpart of FindThreeX, stepping by FieldWidth from row 1 to the last row. A cell
	/// that belongs to both a row run and a column run is added twice.
	/// </summary>
	public void FindThreeY(int cellX, ref List<Match3Cell> cells)
	{
		int prevType = 0;
		int firstIndex = CellIndex(cellX, 1);
		int lastIndex = CellIndex(cellX, FieldHeight-1);
		mFindIndices.Clear();
		for(int i = firstIndex; i <= lastIndex; i += FieldWidth) {
			if(mCells[i].IsBrickNeedDestroy) {
				continue;
			}
			int brickType = mCells[i].BrickType;
			if(brickType == 0) {
				if(mFindIndices.Count >= 3) {
					for(int j = 0; j < mFindIndices.Count; j++) {
						cells.Add(mCells[mFindIndices[j]]);
					}
				}
				prevType = 0;
				mFindIndices.Clear();
			} else {
				if(prevType == 0) {
					prevType = brickType;
					mFindIndices.Clear();
					mFindIndices.Add(i);
				} else {
					if(prevType != brickType) {
						if(mFindIndices.Count >= 3) {
							for(int j = 0; j < mFindIndices.Count; j++) {
								cells.Add(mCells[mFindIndices[j]]);
							}
						}
						prevType = brickType;
						mFindIndices.Clear();
					}
					mFindIndices.Add(i);
				}
			}
		}
	}

	/// <summary>
	/// Collects every run on the inner rows and columns, then scores by list length, which counts
	/// crossing cells twice. Fewer than 4 entries earn 10 resources, 4 to 5 earn 20, 6 to 9 earn
	/// 50, and 10 or more earn 100; the length also picks the explosion effect and, from 4 up, adds
	/// to CrashCount. Returns false, changing nothing, when no run exists.
	/// </summary>
	public bool ThreesDestroy()
	{
		List<Match3Cell> toDeleteCells = new List<Match3Cell>();
		for(int i = 1; i < FieldHeight-1; i++) {
			FindThreeX(i, ref toDeleteCells);
		}
		for(int i = 1; i < FieldWidth-1; i++) {
			FindThreeY(i, ref toDeleteCells);
		}
		if(toDeleteCells.Count == 0) {
			return false;
		}
		int count = 10;
		string fireEffect = string.Empty;
		if(toDeleteCells.Count < 4) {
			count = 10;
			fireEffect = "FireExpl1";
			GameRoot.SoundSystem.PlaySound("brick_destroy");
		} else {
			CrashCount++;
			GameRoot.SoundSystem.PlaySound("many_brick_destroy");
			if(toDeleteCells.Count < 6) {
				count = 20;
				fireEffect = "FireExpl2";
			} else if(toDeleteCells.Count < 10) {
				count = 50;
				fireEffect = "FireExpl3";
			} else {
				count = 100;
				fireEffect = "FireExpl3";
			}
		}
		GameRoot.Profiles.Current.ResourcesCount += count;
		Vector3 pos = Vector3.zero;
        // While the match-three part is still running, unlocked cells get IsFall and an explosion
        // sprite, every listed cell has its brick destroyed, and ComboCount keeps the largest list
        // size seen.
        if (!Scene.IsM3End)
        {
            for (int i = 0; i < toDeleteCells.Count; i++)
            {
                if (!toDeleteCells[i].IsLocked)
                {
                    toDeleteCells[i].IsFall = true;
                    Sprite effect = Sprite.Create(toDeleteCells[i].gameObject, ElementsSet, fireEffect);
                    if (Match3Scene.ComboCount < toDeleteCells.Count)
                    {
                        Match3Scene.ComboCount = toDeleteCells.Count;
                    }
                    if (effect != null)
                    {
                        effect.Depth = -3.9f;
                        effect.Position = toDeleteCells[i].Position;
                        effect.Play(ChangeType.StartToEnd).OnFinish += () => { effect.DestroyImmediate(); };
                    }
                }
                if (!Scene.IsM3End)
                {
                    toDeleteCells[i].DestroyBrick();
                }
                pos += toDeleteCells[i].Position;
                // Copy of i for the timer callback; capturing i itself would give every callback
                // the loop's final value. After 0.4 s the callback clears IsFall again.
                int k = i;
                TimeBomb.Create(GameRoot.Instance.gameObject, 0.4f).OnTime += () =>
                {
                    if (k < toDeleteCells.Count && toDeleteCells[k] != null)
                    {
                        toDeleteCells[k].IsFall = false;
                    }
                };
            }
        }
        if (!Scene.IsM3End)
        {
            // A negative budget means the board had been idle, so new work starts from 0.4 rather
            // than being partly absorbed by the deficit.
            if (FieldWorkTime >= 0)
            {
                FieldWorkTime += 0.4f;
            }
            else
            {
                FieldWorkTime = 0.4f;
            }
        }
		// Floating score label named after the awarded amount. It sits at the average position of
		// the destroyed cells, rises 50 units while fading, and is removed after 2.1 s.
		Sprite sprite = Sprite.Create(Scene.gameObject, "Effects", "Number"+count.ToString());
		if(sprite != null) {
			if(toDeleteCells.Count > 1) {
				pos /= toDeleteCells.Count;
			}
			sprite.Depth = -6f;
			sprite.Position = new Vector3(pos.x, pos.y, 0);
			sprite.ChangePosition(new Vector3(pos.x, pos.y+50, 0), 1f, ChangeType.StartToEnd);
			sprite.ChangeColor(new Color(1f, 1f, 1f, 0f), 0.25f, 1f, ChangeType.StartToEnd);
			sprite.Scale = new Vector3(1.3f, 1.3f, 1f);
			sprite.Destroy(2.1f);
		}

		// Every successful call counts toward the praise splash: the third to fifth within the
		// current CrashTime window show Good or Great at random, and the sixth or later shows
		// Excellent and restarts the count.
		AllCrashCount++;
        if (!Scene.IsM3End)
        {
            if (AllCrashCount > 2 && AllCrashCount < 6)
            {
                if (Tools.Randomize.Int(0, 1) == 1)
                {
                    CreateSplash(new Vector3(pos.x, pos.y, 0), 2, ElementsSet, "Good");
                }
                else
                {
                    CreateSplash(new Vector3(pos.x, pos.y, 0), 2, ElementsSet, "Great");
                }
            }
            else if (AllCrashCount > 5)
            {
                CreateSplash(new Vector3(pos.x, pos.y, 0), 2, ElementsSet, "Excellent");
                AllCrashCount = 0;
            }
        }
        return true;
	}
	
	/// <summary>
	/// Tests the six ways a brick of brickType at this cell could complete a line of three: two to
	/// the right, two to the left, two above, two below, or as the middle of a horizontal or
	/// vertical triple. Neighbours are read through BrickableCell, so empty or off-grid cells never
	/// count, and the cell's own current type is never read.
	/// </summary>
	public virtual bool IsThreesCombination(Match3Cell cell, int brickType)
	{
		if(brickType == 0) {
			return false;
		}
		if(cell == null) {
			return false;
		}
		int cx = cell.FieldX;
		int cy = cell.FieldY;
		Match3Cell rCell = BrickableCell(cx+1, cy);
		Match3Cell rrCell = BrickableCell(cx+2, cy);
		if(rCell != null && rCell.BrickType == brickType && 
		   rrCell != null && rrCell.BrickType == brickType) {
			return true;
		}
		Match3Cell lCell = BrickableCell(cx-1, cy);
		Match3Cell llCell = BrickableCell(cx-2, cy);
		if(lCell != null && lCell.BrickType == brickType && 
		   llCell != null && llCell.BrickType == brickType) {
			return true;
		}
		Match3Cell tCell = BrickableCell(cx, cy-1);
		Match3Cell ttCell = BrickableCell(cx, cy-2);
		if(tCell != null && tCell.BrickType == brickType && 
		   ttCell != null && ttCell.BrickType == brickType) {
			return true;
		}
		Match3Cell bCell = BrickableCell(cx, cy+1);
		Match3Cell bbCell = BrickableCell(cx, cy+2);
		if(bCell != null && bCell.BrickType == brickType && 
		   bbCell != null && bbCell.BrickType == brickType) {
			return true;
		}
		lCell = BrickableCell(cx-1, cy);
		rCell = BrickableCell(cx+1, cy);
		if(lCell != null && lCell.BrickType == brickType && 
		   rCell != null && rCell.BrickType == brickType) {
			return true;
		}
		tCell = BrickableCell(cx, cy-1);
		bCell = BrickableCell(cx, cy+1);
		if(tCell != null && tCell.BrickType == brickType && 
		   bCell != null && bCell.BrickType == brickType) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Tries moving a brick of the given type from (cx, cy) to each neighbour, in the order left,
	/// up, right, down, and returns the first neighbour where it would complete a line. The caller
	/// must clear the origin's type first, or the moved brick would count as its own partner.
	/// </summary>
	public Match3Cell ThreesFindVariantOnce(int cx, int cy, int type)
	{
		if(IsThreesCombination(cx-1, cy, type)) {
			return BrickableCell(cx-1, cy);
		}
		if(IsThreesCombination(cx, cy-1, type)) {
			return BrickableCell(cx, cy-1);
		}
		if(IsThreesCombination(cx+1, cy, type)) {
			return BrickableCell(cx+1, cy);
		}
		if(IsThreesCombination(cx, cy+1, type)) {
			return BrickableCell(cx, cy+1);
		}
		return null;
	}

	/// <summary>
	/// Finds one move that makes a line, for hints. Origins are visited row by row over cells at
	/// least two away from each edge, and each origin's type is set to 0 during the test and then
	/// restored. Returns the origin and the neighbour, or false with both set to null.
	/// </summary>
	public bool ThreesFindVariantOnce(out Match3Cell first, out Match3Cell second)
	{
		for(int cy = 2; cy < FieldHeight-2; cy++) {
			for(int cx = 2; cx < FieldWidth-2; cx++) {
				Match3Cell cell = BrickableCell(cx, cy);
				if(cell == null) {
					continue;
				}
				int type = cell.BrickType;
				cell.BrickType = 0;
				Match3Cell neibour = ThreesFindVariantOnce(cx, cy, type);
				cell.BrickType = type;
				if(neibour != null) {
					first = cell;
					second = neibour;
					return true;
				}
			}
		}
		first = null;
		second = null;
		return false;
	}

	/// <summary>
	/// Swaps only the BrickType values, tests both cells, then swaps them back when both exist, so
	/// sprites are never touched. Returns true if either cell would be part of a line after the
	/// swap.
	/// </summary>
	public bool ThreeTestSwapCombination(Match3Cell src, Match3Cell dst)
	{
		int srcType = 0;
		if(src != null) {
			srcType = src.BrickType;
		} else {
			srcType = 0;
		}
		if(dst != null && src != null) {
			src.BrickType = dst.BrickType;
		}
		if(dst != null) {
			dst.BrickType = srcType;
		}
		bool first = IsThreesCombination(src);
		bool second = IsThreesCombination(dst);
		if(src != null && dst != null) {
			srcType = src.BrickType;
			src.BrickType = dst.BrickType;
			dst.BrickType = srcType;
		} 
		if(first || second) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Performs one gravity step. Each destination cell that reports IsCavingDst, scanned from the
	/// bottom row up to row 2, takes a brick from one source that holds an unlocked brick and
	/// reports IsCanvingSrc. The source is the cell above; only if nothing brickable is above, the
	/// upper-left cell; otherwise the upper-right cell, which also needs cx below FieldWidth-4 and
	/// an unlocked brick two cells to the right. Row 1 is never a destination here.
	/// </summary>
	public bool CavingCells()
	{
		bool someMoved = false;
		bool caved = false;
		for(int cy = FieldHeight-1; cy > 1; cy--) {
			for(int cx = 1; cx < FieldWidth-1; cx++) {
				int index = CellIndex(cx, cy);
				if(!mCells[index].IsCavingDst) {
					continue;
				}
				bool upDst = false;
				bool upLeftSrc = false;
				bool upRightSrc = false;
				Match3Cell upCell = BrickableNotLockedCell(cx, cy-1);
				Match3Cell upLeftCell = BrickableNotLockedCell(cx-1, cy-1);
				Match3Cell upRightCell = BrickableNotLockedCell(cx+1, cy-1);
				if(upCell != null) {
					if(upCell.IsCanvingSrc) {
						upDst = true;
					}
				} else if(cx > 0) {
					if(upLeftCell != null) {
						if(upLeftCell.IsCanvingSrc) {
							upLeftSrc = true;
						}
					} else if(cx < FieldWidth-4) {
						Match3Cell twiceCell = BrickableNotLockedCell(cx+2, cy);
						if(twiceCell != null && upRightCell != null && upRightCell.IsCanvingSrc) {
							upRightSrc = true;
						}
					}
				}
				if(!upDst && !upLeftSrc && !upRightSrc) {
					continue;
				}
				caved = true;
				Match3Cell dstCell = mCells[index];

				// Sources whose brick currently forms a line are tried after those that do not;
				// when every flagged candidate is part of a line, the first one still falls.
				bool upThreesComb = IsThreesCombination(upCell);
				if(upDst && !upThreesComb) {
					upCell.FallBrick(ref dstCell);
					someMoved = true;
				} else {
					bool upLeftThreesComb = IsThreesCombination(upLeftCell);
					if(upLeftSrc && !upLeftThreesComb) {
						upLeftCell.FallBrick(ref dstCell);
						someMoved = true;
					} else {
						bool upRightThreesComb = IsThreesCombination(upRightCell);
						if(upRightSrc && !upRightThreesComb) {
							upRightCell.FallBrick(ref dstCell);
							someMoved = true;
						} else {

							if(upDst && upThreesComb) {
								if(upLeftSrc && !upLeftThreesComb) {
									upLeftCell.FallBrick(ref dstCell);
									someMoved = true;
									continue;
								} else if(upRightSrc && !upRightThreesComb) {
									upRightCell.FallBrick(ref dstCell);
									someMoved = true;
									continue;
								}
							}

							if(upLeftSrc && upLeftThreesComb) {
								if(upDst && !upThreesComb) {
									upCell.FallBrick(ref dstCell);
									someMoved = true;
									continue;
								}
								else if(upRightSrc && !upRightThreesComb) {
									upRightCell.FallBrick(ref dstCell);
									someMoved = true;
									continue;
								}
							}

							if(upRightSrc && upRightThreesComb) {
								if(upDst && !upThreesComb) {
									upCell.FallBrick(ref dstCell);
									someMoved = true;
									continue;
								}
								else if(upLeftSrc && !upLeftThreesComb) {
									upLeftCell.FallBrick(ref dstCell);
									someMoved = true;
									continue;
								}
							}							

							if(upDst && upThreesComb) {
								upCell.FallBrick(ref dstCell);
								someMoved = true;
							} else if(upLeftSrc && upLeftThreesComb) {
								upLeftCell.FallBrick(ref dstCell);
								someMoved = true;
							} else if(upRightSrc && upRightThreesComb) {
								upRightCell.FallBrick(ref dstCell);
								someMoved = true;
							}
						}
					}
				}
			}
		}
		// Returns true when any destination found a source during this pass.
		if(someMoved) {
			FallCellsTime += 0.15f;
		}
		if(caved && !Scene.IsM3End)
        {
			if(FieldWorkTime >= 0f) {
				FieldWorkTime += 0.15f;
            }
			else {
				FieldWorkTime = 0.15f;
            }
		}
		return caved;
	}

	/// <summary>
	/// Hit-tests the mouse against cell back images. The position is shifted by (-25, +20), a ray
	/// is cast along -z, and the first non-border cell in index order whose renderer bounds the ray
	/// crosses is returned. Cells that Parse gave no BackImage cannot be hit.
	/// </summary>
	public Match3Cell MouseOver()
	{
		Vector3 mousePos = GameRoot.MousePosition;
		mousePos.x -= 25;
		mousePos.y += 20;
		Ray ray = new Ray(mousePos, new Vector3(0, 0, -1f));
		for(int i = 0; i < mCells.Length; i++) {
			Match3Cell cell = mCells[i];
			if(cell != null && cell.BackImage != null) {
				if(cell.BackImage.renderer.bounds.IntersectRay(ray)) {
					if(!cell.IsBorder) {
						return cell;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Same hit test, but the cell must also hold an idle brick: a positive BrickType, not closed,
	/// no running position animation on the brick, and not marked for destruction. With checkLocked
	/// set, locked cells are rejected as well.
	/// </summary>
	public Match3Cell MouseOverCell(bool checkLocked)
	{
		Vector3 mousePos = GameRoot.MousePosition;
		mousePos.x -= 25;
		mousePos.y += 20;
		Ray ray = new Ray(mousePos, new Vector3(0, 0, -1f));
		for(int i = 0; i < mCells.Length; i++) {
			Match3Cell cell = mCells[i];
			if(cell != null && cell.BackImage != null) {
				if(cell.BackImage.renderer.bounds.IntersectRay(ray)) {
					if(!cell.IsBorder && cell.BrickType > 0 && !cell.IsClosed && cell.Brick.PositionKey == null && !cell.IsBrickNeedDestroy) {
						if(checkLocked) {
							if(!cell.Brick.IsPositionChanged && !cell.IsLocked) {
								return cell;
							}
						} else {
							if(!cell.Brick.IsPositionChanged) {
								return cell;
							}
						}
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Absolute grid distance, or (0, 0) if either cell is null; a result of (1, 0) or (0, 1) means
	/// the cells are adjacent. Example: cells (3, 4) and (2, 4) give (1, 0).
	/// </summary>
	public Vector2 CellsDelta(Match3Cell cell1, Match3Cell cell2)
	{
		Vector2 vec = Vector2.zero;
		if(cell1 != null && cell2 != null) {
			vec.x = Mathf.Abs(cell2.FieldX-cell1.FieldX);
			vec.y = Mathf.Abs(cell2.FieldY-cell1.FieldY);
		}
		return vec;
	}

	/// <summary>
	/// Signed offset from cell1 to cell2, or (0, 0) if either is null.
	/// </summary>
	public Vector2 CellsSignedDelta(Match3Cell cell1, Match3Cell cell2)
	{
		Vector2 vec = Vector2.zero;
		if(cell1 == null || cell2 == null) {
			return vec;
		}
		vec.x = cell2.FieldX-cell1.FieldX;
		vec.y = cell2.FieldY-cell1.FieldY;
		return vec;
	}

	/// <summary>
	/// The first call places the character on the cell at once. Later calls move it only if the
	/// current cell has no AdditionalSprite: the old cell becomes visited and open, the new one
	/// becomes character-occupied and closed, and the character glides there over 0.5 s.
	/// </summary>
	public void MoveCharacter(Match3Cell cell)
	{
		if(mCharacterCell == null) {
			cell.IsCharacter = true;
			Scene.Character.Position = cell.Position;
			this.mCharacterCell = cell;
		} else {
			if(mCharacterCell.AdditionalSprite == null) {
				mCharacterCell.IsCharacter = false;
				mCharacterCell.IsPointOnWayVisited = true;
				mCharacterCell.IsClosed = false;
				mCharacterCell = cell;
				mCharacterCell.IsCharacter = true;
				mCharacterCell.IsClosed = true;
				Scene.Character.ChangePosition(mCharacterCell.Position, 0.5f, ChangeType.StartToEnd);
			}
		}
	}

	/// <summary>
	/// Per-frame bookkeeping that needs the cell array from Parse. FallingInField is recomputed
	/// each frame and is true if any cell has IsFall.
	/// </summary>
	public virtual void Update()
	{
		CrashTime += Time.deltaTime;
		if(CrashTime > 3) {
			CrashTime = 0;
			CrashCount = 0;
			AllCrashCount = 0;
			GoodEffectEnabled = false;
		}
		if(GameRoot.Profiles.Current.Chapter > 0) {
			if(CrashCount > 5) {
				TrophyRoom.AddTrophy(8);
			}
		}
		if(FallCellsTime > 0) {
            FallCellsTime -= Time.deltaTime;
		}
		checkTime += Time.deltaTime;
		FallingInField = false;
		IsFieldChanged = false;
		for(int i = 0; i < FieldWidth*FieldHeight; i++) {
			FallingInField = FallingInField | mCells[i].IsFall;
		}
		// Every 10 seconds, fires OnFieldChanged at most once, if some cell holding a regular
		// brick or a bomb (types 1 to 15) reports IsChanged.
		if(checkTime > 10f) {
			checkTime = 0;
			for(int i = 0; i < FieldWidth*FieldHeight; i++) {
				if(mCells[i].IsChanged && mCells[i].BrickType <= Match3Field.BombType && mCells[i].BrickType != 0) {
					IsFieldChanged = true;
					if(OnFieldChanged != null) {
						OnFieldChanged();
					}
					break;
				}
			}
		}
		// OnFieldNotChanged fires on every frame from 0.1 s after the work budget runs out until
		// new work adds to it.
		FieldWorkTime -= Time.deltaTime;
		if(FieldWorkTime < -0.1f) {
			if(OnFieldNotChanged != null) {
				OnFieldNotChanged();
			}
		}
	}

	/// <summary>
	/// Builds the board from a level node. The cell array is allocated only while still null, and
	/// counters such as NumClosedCell and StoneCount are added to, not reset.
	/// </summary>
	public void Parse(XmlNode node)
	{
		// If reading any attribute throws, the exception is only logged and the attributes after
		// it keep their previous values. ElementsWidth and ElementsHeight are static, so they
		// change the scaling for all fields.
		try {
			ElementsSet = "Elements"+Tools.GetAttributeString(node, "ElementsSet");
            OffsetX = Tools.GetAttributeInt(node, "OffsetX");
            OffsetY = Tools.GetAttributeInt(node, "OffsetY");
			ElementsWidth = Tools.GetAttributeInt(node, "ElementsWidth");
			ElementsHeight = Tools.GetAttributeInt(node, "ElementsHeight");
			BombPersent = Tools.GetAttributeInt(node, "Bombs");
            MaxElement = Tools.GetAttributeInt(node, "MaxElement");
			Gameplay = Tools.GetAttributeInt(node, "Gameplay");
			FinishTimes = Tools.GetAttributeInt(node, "FinishTimes");
		} catch(Exception ex) {
			Logger.Message(ex.ToString());
		}
        if (Gameplay == 1) {
            CavingTime = 0.4f;
        } else {
            CavingTime = 0.01f;
        }
		
		// Loads the sprite section for the chosen element set before the cell sprites below are
		// created from it.
		SpritesCollection.LoadSectionFromFile("Match3/"+ElementsSet);

		Match3Cell startPointCell = null;
		XmlNodeList children = node.SelectNodes("Line");
		int index = 0;
		int x = 0;
		int y = 0;
		foreach(XmlNode childNode in children) {
			string data = childNode.Attributes["Data"].Value;
			string[] allCodes = data.Split(new char[] {','});
			// The first Line fixes the size: its code count is the width and the number of Line
			// nodes is the height. x and y wrap on FieldWidth rather than per line, so every Line
			// must carry exactly that many codes.
			if(mCells == null) {
				FieldWidth = allCodes.Length;
				FieldHeight = children.Count;
				mCells = new Match3Cell[FieldWidth*FieldHeight];
			}
			for(int i = 0; i < allCodes.Length; i++) {
				mCells[index] = Match3Cell.Create(Scene);
				Match3Cell cell = mCells[index];
				cell.name = "Match3Cell"+index.ToString();
				cell.FieldX = x;
				cell.FieldY = y;
				cell.BrickType = 0;
				// One code per cell: 0 border; 1 plain; 2 closed; 3 and 4 IsLockedOnce and
				// IsLockedTwo locks; 5, 6 and 7 path start, waypoint and end; 8, 9 and e goal
				// cells; a and b locked waypoints; c, d, i and s stones; f stone waypoint; j
				// IsMonet without a stone.
				switch(allCodes[i]) {
				case "0":{
					cell.IsBorder = true;
					cell.IsClosed = false;
					break;
				}
				// Gameplay 1 uses the Back image and any other value uses Back2; the same choice
				// repeats in each playable case.
				case "1": {
						if(Gameplay == 1)
						{
							cell.BackImage = Sprite.Create(cell.gameObject, ElementsSet, "Back");
						}
						else
						{
							cell.BackImage = Sprite.Create(cell.gameObject, ElementsSet, "Back2");
						}
					cell.IsBorder = false;	
					break;
				}
				case "2": {
					cell.BackImage = Sprite.Create(cell.gameObject, ElementsSet, "Closed");
					cell.IsClosed = true;	
					break;
				}
				case "3": {
						if(Gameplay == 1)
						{
							cell.BackImage = Sprite.Create(cell.gameObject, ElementsSet, "Back");
						}
						else
						{
							cell.BackImage = Sprite.Create(cell.gameObject, ElementsSet, "Back2");
						}
					cell.LockSprite = Sprite.Create(cell.gameObject, ElementsSet, "Lock1Idle");
					cell.IsLockedOnce = true;	
					cell.IsClosed = false;
					NumClosedCell++;
					break;
				}
				case "4": {
						if(Gameplay == 1)
						{
							cell.BackImage = Sprite.Create(cell.gameObject, ElementsSet, "Back");
						}
						else
						{
							cell.BackImage = Sprite.Create(cell.gameObject, ElementsSet, "Back2");
						}
					cell.LockSprite = Sprite.Create(cell.gameObject, ElementsSet, "Lock2Idle");
					cell.IsLockedTwo = true;	
					cell.IsClosed = false;
					NumClosedCell++;
					break;
				}
				case "5": {
					cell.IsClosed = false;
					cell.IsStartWayPoint = true;
					PathEnabled = true;
					startPointCell = cell;
					break;
				}
				case "6": {
					cell.IsClosed = false;
					cell.IsWayPoint = true;
					break;
				}
				case "7": {
					cell.IsClosed = false;
					cell.IsEndWayPoint = true;
					break;
				}
				case "8": {
						if(Gameplay == 1)
						{
							cell.BackImage = Sprite.Create(cell.gameObject, ElementsSet, "Back");
						}
						else
						{
							cell.BackImage = Sprite.Create(cell.gameObject, ElementsSet, "Back2");
						}
					cell.LockSprite = Sprite.Create(cell.gameObject, ElementsSet, "Home");
					cell.IsLockedTwo = true;	
					cell.IsClosed = true;
					cell.IsHome = true;
					// Goal cells overwrite the static PathEndCell and PathEndName, so the last
					// goal read in row order wins.
					PathEndCell = cell;
					PathEndName = "Home";
					break;
				}
				case "9": {
						if(Gameplay == 1)
						{
							cell.BackImage = Sprite.Create(cell.gameObject, ElementsSet, "Back");
						}
						else
						{
							cell.BackImage = Sprite.Create(cell.gameObject, ElementsSet, "Back2");
						}
					cell.LockSprite = Sprite.Create(cell.gameObject, ElementsSet, "Crystal");
					cell.IsLockedTwo = true;	
					cell.IsClosed = true;
					cell.IsHome = true;
					PathEndCell = cell;
					PathEndName = "Crystal";
					break;
				}
				case "a": {
					cell.IsClosed = false;
					cell.IsWayPoint = true;
					cell.LockSprite = Sprite.Create(cell.gameObject, ElementsSet, "Lock1Idle");
					cell.IsLockedOnce = true;	
					cell.IsClosed = false;
					NumClosedCell++;
					Surprise = -1;
					break;
				}
				case "b": {
					cell.IsClosed = false;
					cell.IsWayPoint = true;
					cell.LockSprite = Sprite.Create(cell.gameObject, ElementsSet, "Lock2Idle");
					cell.IsLockedTwo = true;	
					cell.IsClosed = false;
					NumClosedCell++;
					Surprise = -1;
					break;
				}
				case "c": {
						if(Gameplay == 1)
						{
							cell.BackImage = Sprite.Create(cell.gameObject, ElementsSet, "Back");
						}
						else
						{
							cell.BackImage = Sprite.Create(cell.gameObject, ElementsSet, "Back2");
						}
					// Stone sprites sit at depth -2.15, and each one counts toward StoneCount.
					cell.AdditionalSprite = Sprite.Create(cell.gameObject, ElementsSet, "Stone");
					cell.AdditionalSprite.Depth = -2.15f;
					StoneCount++;
					break;
				}
				case "d": {
						if(Gameplay == 1)
						{
							cell.BackImage = Sprite.Create(cell.gameObject, ElementsSet, "Back");
						}
						else
						{
							cell.BackImage = Sprite.Create(cell.gameObject, ElementsSet, "Back2");
						}
					cell.AdditionalSprite = Sprite.Create(cell.gameObject, ElementsSet, "Stone");
					cell.AdditionalSprite.Depth = -2.15f;
					Surprise = 0;
					StoneCount++;
					break;
				}
				case "e": {
						if(Gameplay == 1)
						{
							cell.BackImage = Sprite.Create(cell.gameObject, ElementsSet, "Back");
						}
						else
						{
							cell.BackImage = Sprite.Create(cell.gameObject, ElementsSet, "Back2");
						}
					cell.LockSprite = Sprite.Create(cell.gameObject, ElementsSet, "Sunduk");
					cell.IsLockedTwo = true;	
					cell.IsClosed = true;
					cell.IsHome = true;
					PathEndCell = cell;
					PathEndName = "Sunduk";
					break;
				}
				case "f": {
					cell.IsClosed = false;
					cell.IsWayPoint = true;
					cell.AdditionalSprite = Sprite.Create(cell.gameObject, ElementsSet, "Stone");
					cell.AdditionalSprite.Depth = -2.15f;
					StoneCount++;
					break;
				}
				case "i": {
						if(Gameplay == 1)
						{
							cell.BackImage = Sprite.Create(cell.gameObject, ElementsSet, "Back");
						}
						else
						{
							cell.BackImage = Sprite.Create(cell.gameObject, ElementsSet, "Back2");
						}
					cell.AdditionalSprite = Sprite.Create(cell.gameObject, ElementsSet, "Stone");
					cell.AdditionalSprite.Depth = -2.15f;
					cell.IsMonet = true;
					StoneCount++;
					break;
				}
				case "j": {
						if(Gameplay == 1)
						{
							cell.BackImage = Sprite.Create(cell.gameObject, ElementsSet, "Back");
						}
						else
						{
							cell.BackImage = Sprite.Create(cell.gameObject, ElementsSet, "Back2");
						}
					cell.IsBorder = false;	
					cell.IsMonet = true;
					cell.IsMonetEmptyAddit = true;
					break;
				}
				case "s": {
						if(Gameplay == 1)
						{
							cell.BackImage = Sprite.Create(cell.gameObject, ElementsSet, "Back");
						}
						else
						{
							cell.BackImage = Sprite.Create(cell.gameObject, ElementsSet, "Back2");
						}
					cell.AdditionalSprite = Sprite.Create(cell.gameObject, ElementsSet, "Stone");
					cell.AdditionalSprite.Depth = -2.15f;
                    IsSkipDialog = true;
					Surprise = 1;
					StoneCount++;
					break;
				}
				}
				index++;
				x++;
				if(x >= FieldWidth) {
					x = 0;
					y++;
				}
			}
		}
		// With a start waypoint, the path is built and the character is created hidden at the
		// start cell. Its position is set again by MoveCharacter after layout, because cell
		// positions are assigned only further below.
		if(PathEnabled) {
			BuildPath(startPointCell);
			Scene.Character = Character2D.Create(Scene.gameObject, "Robine");
			Scene.Character.Depth = GameRoot.CharLeyer;
			Scene.Character.Visible = false;
			Scene.Character.Position = startPointCell.Position;
			Scene.Character.SetIdle(4);
		}
		index = 0;
		for(y = 0; y < FieldHeight; y++) {
			for(x = 0; x < FieldWidth; x++) {
				Match3Cell cell = mCells[index];
				// Seeds each open cell with a random type, rerolling up to 10 times while it would
				// complete a line. Cells to the right and below still have type 0 here, so only
				// the two to the left and the two above matter, and after 10 rerolls the last type
				// is kept even if it lines up. The start waypoint gets a type but no brick sprite.
				if(!cell.IsBorder && !cell.IsClosed && !cell.IsCharacter) {
					int type = Tools.Randomize.Int(1, MaxElement);
					for(int i = 0; IsThreesCombination(cell, type) && i < 10; i++) {
						type = Tools.Randomize.Int(1, MaxElement);
					}
					if(!cell.IsStartWayPoint) {
						cell.Brick = Sprite.Create(cell.gameObject, ElementsSet, "Brick"+type.ToString());
					}
					cell.BrickType = type;
				}
				index++;
			}
		}
		BuildBorder();
		index = 0;
		for(y = 0; y < FieldHeight; y++) {
			for(x = 0; x < FieldWidth; x++) {
				Match3Cell cell = this[index];
				
				// The cell, its back image, its brick and its lock sprite each get their own depth
				// layer at the same grid position; goal lock sprites are raised 13 units above the
				// cell centre.
				cell.Depth = GameRoot.CellLeyer;
				cell.Position = CellScreenCoord(x, y, GameRoot.CellLeyer);
				cell.Scale = new Vector3(ScaleX, ScaleY, 1);

				if(cell.BackImage != null)
				{
					cell.BackImage.Depth = GameRoot.MainLeyer;
					cell.BackImage.Position = CellScreenCoord(x, y, GameRoot.MainLeyer);
					if(!cell.IsBorder) {
						cell.BackImage.Scale = new Vector3(1, 1, 1);
					}
				}

				if(cell.Brick != null) {
					cell.Brick.Depth = GameRoot.BrickLeyer;
					cell.Brick.Position = CellScreenCoord(x, y, GameRoot.BrickLeyer);
					cell.Brick.Scale = new Vector3(1, 1, 1);
				}
				if(cell.LockSprite != null) {
					cell.LockSprite.Depth = GameRoot.AdditLeyer;
					cell.LockSprite.Position = CellScreenCoord(x, y, GameRoot.AdditLeyer);
					cell.LockSprite.Scale = new Vector3(1, 1, 1);
					if(cell.IsHome) {
						Vector3 pos = cell.Position;
						pos.y += 13;
						cell.LockSprite.Position = pos;
					}
				}
				index++;
			}
		}
		// Collects spawn cells: inner cells that are neither border nor closed and whose cell
		// above is border, closed or locked. Under a lock, CheckUpLocked is set so that AddBricks
		// can drop the cell once the cell above holds an unlocked brick.
		for(y = 1; y < FieldHeight-1; y++) {
			for(x = 1; x < FieldWidth-1; x++) {
				int index0 = CellIndex(x, y);
				if(index0 >= 0) {
					if(mCells[index0].IsBorder) {
						continue;
					}
					if(mCells[index0].IsClosed) {
						continue;
					}	
				}
				int indexUp = CellIndex(x, y-1);
				if(indexUp >= 0) {
					if(mCells[indexUp].IsBorder) {
						mAdditiveCells.Add(mCells[index0]);
					}
					else if(mCells[indexUp].IsClosed) {
						mAdditiveCells.Add(mCells[index0]);
					}
					else if(mCells[indexUp].IsLocked) {
						mCells[index0].CheckUpLocked = true;
						mAdditiveCells.Add(mCells[index0]);
					}
				}
			}
		}
		if(PathEnabled) {
			Scene.Character.Enabled = true;
			MoveCharacter(startPointCell);
		}

		// Brick nodes place bombs at CelPos "x;y": the cell's brick sprite is replaced by a
		// looping bomb and its type is set to BombType. The target cell must already hold a brick
		// sprite.
		XmlNodeList bricks = node.SelectNodes("Brick");
		foreach(XmlNode nd in bricks) {
			string type = Tools.GetAttributeString(nd, "Type");
			string[] coord = Tools.GetAttributeString(nd, "CelPos").Split(new char[] {';'});
			int cx = int.Parse(coord[0]);
			int cy = int.Parse(coord[1]);
			if(type == "Bomb") {
				Match3Cell cell = Cell(cx, cy);
				cell.BrickType = BombType;
				cell.Brick.DestroyImmediate();
				cell.Brick = Sprite.Create(cell.gameObject, ElementsSet, "Bomb");
				cell.Brick.Depth = GameRoot.BrickLeyer;
				cell.Brick.Position = CellScreenCoord(cx, cy, GameRoot.BrickLeyer);
				cell.BrickPlayBomb(ChangeType.StartToEndCicled);
			}
		}
	}

	/// <summary>
	/// Fills empty spawn cells with new bricks. Returns true when at least one cell received a type
	/// in this call, and false when the list is empty or nothing was placed.
	/// </summary>
	public bool AddBricks()
	{
		bool allPlaced = false;
		if(mAdditiveCells.Count == 0) {
			return false;
		}
		int prevBrick = 0;
		bool bombGenerated = false;
		List<Match3Cell> cellsLocked = new List<Match3Cell>();
		for(int i = 0; i < mAdditiveCells.Count; i++) {
			if(mAdditiveCells[i].BrickType > 0) {
				continue;
			}
			// A spawn cell under a lock whose upper cell now holds an unlocked brick is skipped
			// and removed from the spawn list after the loop.
			if(mAdditiveCells[i].CheckUpLocked) {
				Match3Cell upLocked = BrickableNotLockedCell(mAdditiveCells[i].FieldX, mAdditiveCells[i].FieldY-1);
				if(upLocked != null) {
					cellsLocked.Add(mAdditiveCells[i]);
					continue;
				}
			}
			if(mAdditiveCells[i].IsCharacter) {
				continue;
			}
			// Rerolls up to 10 times to avoid repeating the previous spawned type, which is the
			// last brick placed in this call, not a neighbour.
			int brickType = Tools.Randomize.Int(1, MaxElement);
			if(i > 0) {
				int maxFind = 0;
				while(brickType == prevBrick && maxFind < 10) {
					maxFind++;
					brickType = Tools.Randomize.Int(1, MaxElement);
				}
			}
			// At most one bomb per call; when it is rolled, it replaces the chosen type.
			if(!bombGenerated) {
				if(Tools.Randomize.Int(0, 200) < BombPersent) {
					brickType = BombType;
					bombGenerated = true;
				}
			}
			prevBrick = brickType;
			mAdditiveCells[i].BrickType = brickType;
            // After the match-three part ends, types are still assigned but no sprites are
            // created.
            if (!Scene.IsM3End)
            {
                if (brickType < BombType)
                {
                    if (!mAdditiveCells[i].IsStartWayPoint)
                    {
                        mAdditiveCells[i].Brick = Sprite.Create(mAdditiveCells[i].gameObject, ElementsSet, "Brick" + brickType.ToString());
                        mAdditiveCells[i].Brick.Depth = GameRoot.BrickLeyer;
                        mAdditiveCells[i].Brick.Position = CellScreenCoord(mAdditiveCells[i].FieldX, mAdditiveCells[i].FieldY, GameRoot.BrickLeyer);
                    }
                }
                else
                {
                    if (!mAdditiveCells[i].IsStartWayPoint)
                    {
                        // The first bomb a profile ever sees pauses the scene and opens dialog 20
                        // with an arrow pointing at the bomb; the flag is saved, so this happens
                        // once per profile.
                        if (!GameRoot.Profiles.Current.HelpOnBomb)
                        {
                            Scene.Enabled = false;
                            dlg = GameRoot.Dialogs.Create(20, -1);
                            if (dlg != null)
                            {
                                dlg.Show(Scene);
                                arrowSprite = Sprite.Create(dlg.gameObject, ElementsSet, "Arrow");
                                arrowSprite.Depth = -6f;

                                // Arrow geometry comes from the bomb's offset (cx, cy): position
                                // 495 + cx*32 and 205 - cy*32, a length scaled by the offset's
                                // distance, and a Z angle of 90 minus the angle in degrees between
                                // (-7, 0) and the offset. Example: a bomb at (6, 3) gives cx = 0
                                // and cy = -4, a position of (495, 333), a y scale of 4*0.17067 ≈
                                // 0.683, and an angle of 90 - 90 = 0.
                                int cx = mAdditiveCells[i].FieldX - 6;
                                int cy = mAdditiveCells[i].FieldY - 7;
                                arrowSprite.Position = new Vector3(495 + cx * 32, 205 - cy * 32, 0);
                                arrowSprite.Scale = new Vector3((float)Math.Sqrt(cx * cx + cy * cy) * 0.17067f * 0.3f, (float)Math.Sqrt(cx * cx + cy * cy) * 0.17067f, 0);
                                Vector3 CircleRotation = new Vector3(-7, 0, 0);
                                Vector3 RotationToBomb = new Vector3(cx, cy, 0);
                                float scalar = CircleRotation.x * RotationToBomb.x + CircleRotation.y * RotationToBomb.y + CircleRotation.z * RotationToBomb.z;
                                float lenghts = (float)Math.Sqrt(CircleRotation.x * CircleRotation.x + CircleRotation.y * CircleRotation.y + CircleRotation.z * CircleRotation.z) * (float)Math.Sqrt(RotationToBomb.x * RotationToBomb.x + RotationToBomb.y * RotationToBomb.y + RotationToBomb.z * RotationToBomb.z);
                                float angles = (float)Math.Acos(scalar / lenghts);

                                angles *= 57.29578f;
                                angles = 90 - angles;
                                arrowSprite.Angles = new Vector3(0, 0, angles);

                                // The arrow lives on the dialog and is destroyed when the dialog
                                // hides.
                                dlg.OnHide += () =>
                                {
                                    if (arrowSprite != null)
                                    {
                                        arrowSprite.DestroyImmediate();
                                    }
                                };
                            }
                            GameRoot.Profiles.Current.HelpOnBomb = true;
                            GameRoot.Profiles.Save();
                        }
                        mAdditiveCells[i].Brick = Sprite.Create(mAdditiveCells[i].gameObject, ElementsSet, "Bomb");
                        mAdditiveCells[i].Brick.Depth = GameRoot.BrickLeyer;
                        mAdditiveCells[i].Brick.Position = CellScreenCoord(mAdditiveCells[i].FieldX, mAdditiveCells[i].FieldY, GameRoot.BrickLeyer);
                        mAdditiveCells[i].BrickPlayBomb(ChangeType.StartToEndCicled);
                    }
                }
            }
            // New bricks start transparent and fade in to full opacity over 0.4 s.
            if (!mAdditiveCells[i].IsStartWayPoint)
            {
                if (mAdditiveCells[i] != null && (mAdditiveCells[i].Brick != null))
                {
                    mAdditiveCells[i].Brick.Scale = new Vector3(1, 1, 1);
                    mAdditiveCells[i].Brick.MainColor = new Color(1, 1, 1, 0);
                    mAdditiveCells[i].Brick.ChangeColor(new Color(1, 1, 1, 1), 0.4f, ChangeType.StartToEnd);
                }
            }
			allPlaced = true;
		}
		// Removal waits until the loop ends so that index-based iteration over mAdditiveCells does
		// not skip entries.
		for(int i = 0; i < cellsLocked.Count; i++) {
			mAdditiveCells.Remove(cellsLocked[i]);
		}
		cellsLocked.Clear();
		return allPlaced;
	}
}
