/*
 * Runs a collapse-style match-3 field where the player clicks a connected group of three or more
 * like bricks to destroy it. Each frame Update refills and settles the field, then uses
 * CheckAbsent to confirm a move still exists and reshuffles with DestroyRandom when none does.
 * CheckAbsent also leaves the first playable group it finds in mHelpCells, which OnHintPress and
 * FinishParticle later use as the hint target. Hovering fills mSelectedCells with the group under
 * the cursor, and a click scores and destroys that group.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Match3Collapse : Match3Effects
{
    /// <summary>
    /// Group currently highlighted under the cursor; it is emptied after every click that destroys
    /// bricks and whenever the cursor leaves the field.
    /// </summary>
    List<Match3Cell> mSelectedCells = new List<Match3Cell>();

    /// <summary>
    /// Group found by the last CheckAbsent scan; the hint particle flies to its centre and flushes
    /// its cells.
    /// </summary>
    List<Match3Cell> mHelpCells = new List<Match3Cell>();

    private ParticlesEmitter mHintParticle;

    public Match3Collapse(Match3Scene scene)
        : base(scene)
    {
    }

    /// <summary>
    /// Countdown before the next move check; it is set only after a reshuffle, so while moves exist
    /// it stays at or below zero and the check runs every frame.
    /// </summary>
    private float mCheckAbsentTime;

    /// <summary>
    /// Scans only inner cells, skipping the outer row and column on each side, and returns true at
    /// the first bomb or the first group larger than two; false means the player has no move left.
    /// </summary>
    public bool CheckAbsent()
    {
        mHelpCells.Clear();

        for (int j = 1; j < (FieldHeight - 1); j++)
        {
            for (int i = 1; i < (FieldWidth - 1); i++)
            {
                var cell = BrickableCell(i, j);
                if (cell == null || cell.BrickType == 0) continue;
                if (cell.BrickType == Match3Field.BombType) return true;
                var node = new M3Node(this, cell, null);
                if (node.Count > 2)
                {
                    node.GetCellsList(ref mHelpCells);
                    // A group made entirely of locked cells cannot be cleared by the player, so
                    // the code breaks it open itself.
                    var allLocked = true;
                    for (int k = 0; k < mHelpCells.Count; k++)
                    {
                        allLocked = allLocked && mHelpCells[k].IsLocked;
                    }

                    if(allLocked)
                    {
                        // Because firstCell is set only when k is 0, this destroys just the first
                        // cell of the locked group.
                        for (int k = 0; k < mHelpCells.Count; k++)
                        {
                            Match3Cell firstCell = null;
                            if (k == 0) firstCell = mHelpCells[k];
                            if (firstCell != null)
                                if(!Scene.IsM3End)
                                    Match3Cell.DestroyBrick(firstCell);
                        }
                        if (!Scene.IsM3End)
                        {
                            // Adds 0.4 to a non-negative FieldWorkTime, or replaces a negative one
                            // with 0.4.
                            if (FieldWorkTime >= 0.0f)
                                FieldWorkTime += 0.4f;
                            else
                                FieldWorkTime = 0.4f;
                        }
                    }

                    // Returns true after the first playable group even when it was locked, so
                    // mHelpCells always holds that first group.
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Unselects each stored cell, stops the brick animation of each cell whose BrickType is above
    /// zero, then empties the list; the immediately argument is not read.
    /// </summary>
    void ClearSelected(Boolean immediately)
    {
        if (mSelectedCells.Count > 0)
        {
            foreach (var cell in mSelectedCells)
            {
                if (cell != null)
                {
                    cell.Unselect();
                    if (cell.BrickType > 0)
                        cell.Brick.Stop(false);
                }
            }
            mSelectedCells.Clear();
        }
    }

    public override void OnHintPress()
    {
        base.OnHintPress();

        if (HelperParticle != null)
            HelperParticle.DestroyImmediate();

        if (DownPanelM3.SkipParticle != null)
            DownPanelM3.SkipParticle.DestroyImmediate();

        // Each hint press flips SkipM3Enabled, so two presses restore its earlier value.
        DownPanelM3.SkipM3Enabled = !DownPanelM3.SkipM3Enabled;

        Vector3 target = Vector3.zero;
        var path = new List<Vector3>();
        // The group hint is used only when no bomb exists; otherwise the particle aims at the bomb
        // cell found by CheckForBomb.
        if (mHelpCells.Count > 0 && !CheckForBomb())
        {
            path.Clear();
            target = Vector3.zero;
            foreach (var cell in mHelpCells) target += cell.transform.position;
            // Target is the average position of the group, e.g. cells at x 100, 140 and 180 give x
            // 140.
            target /= mHelpCells.Count;

            path.Clear();
            // Three-point path from a fixed start point through the midpoint to the target,
            // traversed in 1 second.
            path.Add(new Vector3(908, 134, 0));
            path.Add((path[0] + target) / 2.0f);
            path.Add(target);
            mHintParticle = ParticlesEmitter.Create(Scene.gameObject, "hintshinines_flay");
            mHintParticle.Position = new Vector3(908, 134, 0);
            mHintParticle.ChangePosition(ref path, 1.0f, ChangeType.StartToEnd);
            mHintParticle.OnPositionFinish = FinishParticle;
        }
        else if (CheckForBomb())
        {
            path.Clear();
            if (HintCell != null)
                target = HintCell.Position;
            path.Add(new Vector3(908, 134, 0));
            path.Add((path[0] + target) / 2.0f);
            path.Add(target);
            mHintParticle = ParticlesEmitter.Create(Scene.gameObject, "hintshinines_flay");
            mHintParticle.Position = new Vector3(908, 134, 0);
            mHintParticle.ChangePosition(ref path, 1.0f, ChangeType.StartToEnd);
            mHintParticle.OnPositionFinish = FinishParticle;
        }
    }

    /// <summary>
    /// Keeps the particle for 2 more seconds and flushes the cells it pointed at; IsBomb comes from
    /// the last CheckForBomb call made by OnHintPress.
    /// </summary>
    void FinishParticle()
    {
        mHintParticle.Destroy(2.0f);
        if (!IsBomb)
        {
            for (int k = 0; k < mHelpCells.Count; k++)
            {
                mHelpCells[k].Flush();
            }
        }
        else
        {
            if (HintCell != null)
                HintCell.Flush();
        }
    }

    Match3Cell HintCell;

    bool IsBomb;

    /// <summary>
    /// Resets HintCell and IsBomb on each call, then stores the first bomb found, scanning column
    /// by column from index 1 within each row.
    /// </summary>
    bool CheckForBomb()
    {
        HintCell = null;
        IsBomb = false;
        for (int j = 0; j < FieldHeight; j++)
        {
            for (int i = 1; i < FieldWidth; i++)
            {
                if (Cell(i, j).BrickType == Match3Field.BombType)
                {
                    IsBomb = true;
                    HintCell = Cell(i, j);
                    return true;
                }
            }
        }
        return false;
    }

    public override void  Update()
    {
        // Nothing updates while the scene is disabled, including the base effects.
        if (!Scene.Enabled) return;

        base.Update();
        
        if (IsPlayShowEffect) return;

        // Refills and settles the field before checking for moves, so the check sees the current
        // layout.
        AddBricks();

        CavingCells();

        if (mCheckAbsentTime <= 0.0f)
        {
            if (!CheckAbsent())
            {
                ClearSelected(true);
                // No move left: drops the selection, runs DestroyRandom with 50 and waits 0.5
                // seconds before the next check.
                DestroyRandom(50);
                GameRoot.SoundSystem.PlaySound("Molnia");
                mCheckAbsentTime = 0.5f;
                return;
            }
        }
        else
        {
            mCheckAbsentTime -= Time.deltaTime;
        }

        var mouseOverCell = MouseOverCell(false);
        if (mouseOverCell != null)
        {
            // A click on a bomb destroys it directly, with no group needed.
            if (mouseOverCell.BrickType == Match3Field.BombType && Input.GetMouseButtonDown(0))
            {
                if (!Scene.IsM3End)
                    mouseOverCell.DestroyBrick();
                GameRoot.SoundSystem.PlaySound("Vulkan");
            }
            else if (Tools.IsMouseMove() || (mSelectedCells.Count == 0))
            {
                var node = new M3Node(this, mouseOverCell, null);
                if (node.Count > 2)
                {
                    var cells = new List<Match3Cell>();
                    node.GetCellsList(ref cells);
                    if (mSelectedCells.Count > 0)
                    {
                        // True when the hovered group matches the current selection exactly; in
                        // that case the new list is emptied so those cells are not selected or
                        // animated again.
                        Boolean empty = mSelectedCells.Count == cells.Count;
                        foreach (var cell in mSelectedCells)
                            if (!cells.Contains(cell))
                                empty = false;
                        if (!empty)
                        {
                            ClearSelected(true);
                            mSelectedCells.Clear();
                        }
                        else
                            cells.Clear();
                    }
                    foreach (var cell in cells)
                    {
                        cell.Select(false);
                        cell.BrickPlayAnim(ChangeType.StartToEnd);
                    }

                    mSelectedCells.AddRange(cells);
                }
                else
                {
                    ClearSelected(true);
                }
            }
        }

        if (MouseOver() == null)
        {
            ClearSelected(true);
        }

        if (Input.GetMouseButtonDown(0) && mSelectedCells.Count > 0)
        {
            GameRoot.SoundSystem.PlaySound("slozhennye_obekty_master");
            var score = 10;
            string base_particle = string.Empty;
            // Score by group size: 3 gives 10, 4 to 5 give 20, 6 to 9 give 50, 10 or more give
            // 100; e.g. 7 cells give 50 with FireExpl3. Each group of four or more also raises
            // CrashCount.
            if (mSelectedCells.Count < 4)
            {
                score = 10;
                base_particle = "FireExpl1";
                GameRoot.SoundSystem.PlaySound("brick_destroy");
            }
            else 
            {
                ++CrashCount;
                GameRoot.SoundSystem.PlaySound("many_brick_destroy");
                if (mSelectedCells.Count < 6)
                {
                    score = 20;
                    base_particle = "FireExpl2"; 
                }
                else if (mSelectedCells.Count < 10)
                {
                    score = 50;
                    base_particle = "FireExpl3"; 
                }
                else
                {
                    score = 100;
                    base_particle = "FireExpl3";
                }
            }
            var pos = Vector3.zero;
            for (int k = 0; k < mSelectedCells.Count; k++)
            {
                var effect = Sprite.Create(mSelectedCells[k].gameObject, ElementsSet, base_particle);
                // ComboCount keeps the largest group size destroyed so far.
                if (Match3Scene.ComboCount < mSelectedCells.Count)
                    Match3Scene.ComboCount = mSelectedCells.Count;
                if (effect != null)
                {
                    effect.Depth = -3.9f;
                    effect.Position = mSelectedCells[k].Position;
                    effect.Play(ChangeType.StartToEnd).OnFinish += () => { effect.DestroyImmediate(); };
                }
                pos += mSelectedCells[k].Position;
            }
            // Shows a sprite named "Number" plus the score at the group centre; over 1 second it
            // rises 50 units and its colour moves to transparent, and it is destroyed after 2.1
            // seconds.
            var scoreSprite = Sprite.Create(Scene.gameObject, "Effects", "Number" + score.ToString());
            if (scoreSprite != null)
            {
                pos /= mSelectedCells.Count;
                scoreSprite.Depth = -12.0f;
                scoreSprite.Position = new Vector3(pos.x, pos.y, 0.0f);
                scoreSprite.ChangePosition(new Vector3(pos.x, pos.y + 50.0f, 0.0f), 1.0f, ChangeType.StartToEnd);
                scoreSprite.ChangeColor(new Color(1.0f, 1.0f, 1.0f, 0.0f), 0.25f, 1.0f, ChangeType.StartToEnd);
                scoreSprite.Scale = new Vector3(1.3f, 1.3f, 1.0f);
                scoreSprite.Destroy(2.1f);
            }
            GameRoot.Profiles.Current.ResourcesCount += score;

            if (!Scene.IsM3End)
            {
                // Groups of 10 to 14 get a Good or Great splash chosen at random; 15 or more get
                // Excellent.
                if (mSelectedCells.Count > 9 && mSelectedCells.Count < 15)
                {
                    if (Tools.Randomize.Int(0, 1) == 1)
                        CreateSplash(new Vector3(pos.x, pos.y, 0.0f), 2.0f, ElementsSet, "Good");
                    else
                        CreateSplash(new Vector3(pos.x, pos.y, 0.0f), 2.0f, ElementsSet, "Great");
                }
                else if (mSelectedCells.Count > 9)
                {
                    CreateSplash(new Vector3(pos.x, pos.y, 0.0f), 2.0f, ElementsSet, "Excellent");
                }
            }

            // Bricks are destroyed only while the match is running, but the score is added either
            // way.
            if (!Scene.IsM3End)
                mSelectedCells.ForEach(Match3Cell.DestroyBrick);

            ClearSelected(true);
            mSelectedCells.Clear();
            // The stored hint group may include destroyed cells, so it is dropped here and rebuilt
            // by the next CheckAbsent.
            mHelpCells.Clear();

            OnSceneCrashCount++;
        }
    }
}
