/*
 * Runs the per-frame play of the swap-three board. It drives the base effects update, destroys
 * matches, refills bricks, reshuffles with DestroyRandom when no swap can make a match, and turns
 * mouse input into selections and swaps. Input flows through two fields, SelectedPrimary and
 * SelectedSecondary. A click or drag sets them, and the block at the end of Update acts on the
 * pair, usually on a later frame. That block swaps the bricks, nudges them back and forth when the
 * swap is refused, or detonates a bomb. The hint button searches the board with PositionSwap,
 * flies a particle from a fixed screen point to the found pair or a bomb, and calls
 * HintPressSecond through a timer once it has arrived. Every test of whether a swap makes a match
 * goes through ThreeTestSwapCombination.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Match3Threes : Match3Effects
{
    /// <summary>
    /// First selected cell, or null when nothing is selected. It is set after its Select(true) call
    /// succeeds, or when it takes over SelectedSecondary at the end of Update.
    /// </summary>
    private Match3Cell SelectedPrimary;
    /// <summary>
    /// Second cell of a pending swap. It is set only after ThreeTestSwapCombination accepted the
    /// pair, and the pair block at the end of Update consumes it.
    /// </summary>
    private Match3Cell SelectedSecondary;    
    /// <summary>
    /// Cell whose brick currently plays the looping hover animation.
    /// </summary>
    private Match3Cell mMouseOverCell;
    /// <summary>
    /// Target of the hint particle and centre of the hint sparks.
    /// </summary>
    private Vector3 mHintPosition = new Vector3(0, 0, 0);

    private static Vector3 posHelp = new Vector3(0, 0, 0);

    /// <summary>
    /// Pair found by PositionSwap: helpCell is the scanned cell, and dstCell is its neighbour that
    /// makes a match with it.
    /// </summary>
    private Match3Cell helpCell;
    private Match3Cell dstCell;
    /// <summary>
    /// Set when a bomb became the hint target; HintPressSecond reads it and then clears it.
    /// </summary>
    private bool PresentBomb = false;
    /// <summary>
    /// True for switchHint 1 and 2, whose neighbour differs on FieldY.
    /// </summary>
    private bool IsVerticalHint;
    /// <summary>
    /// Direction of the last found hint pair: 1 to 4 for the neighbour at FieldY+1, FieldY-1,
    /// FieldX+1 and FieldX-1.
    /// </summary>
    private int switchHint;
    /// <summary>
    /// Seconds since the last automatic reshuffle; it is reset only when a reshuffle happens.
    /// </summary>
    private float timeDestr;
    /// <summary>
    /// While true, Update returns right after the artefact check, so the board neither updates nor
    /// takes clicks.
    /// </summary>
    private bool mArtefactClickPause;

    #region IsDownPanel

    /// <summary>
    /// True if any flag in the down panel's IsVisibleArtifact array is set, and false for an empty
    /// array.
    /// </summary>
    private bool enableArtefact
    {
        get
        {
            bool f = false;
            for (int loop = 0; loop < Scene.mDownPanel.IsVisibleArtifact.Length; loop++)
            {
                f = f || Scene.mDownPanel.IsVisibleArtifact[loop];
            }
            return f;
        }
    }

    #endregion

    /// <summary>
    /// Конструктор класса.
    /// </summary>
    public Match3Threes(Match3Scene scene) : base(scene)
    {
    }

    /// <summary>
    /// Проверка на комбинации. Нашлась хотя бы одна - возвращается true.
    /// </summary>
    /// <returns></returns>
    public bool CheckCombination()
    {
        // Scans only cells whose coordinates run from 1 to the size minus 2, pairing each with the
        // cell at FieldX+1 and at FieldY+1. Testing these two directions reaches each such pair
        // once, from its left or upper cell. The search stops at the first pair
        // ThreeTestSwapCombination accepts.
        for (int loopY = 1; loopY < FieldHeight - 1; loopY++)
        {
            for (int loopX = 1; loopX < FieldWidth - 1; loopX++)
            {
                Match3Cell primary = BrickableNotLockedCell(loopX, loopY);
                if (primary == null)
                {
                    continue;
                }

                Match3Cell secondary1 = BrickableNotLockedCell(loopX + 1, loopY);
                Match3Cell secondary2 = BrickableNotLockedCell(loopX, loopY + 1);
                if (secondary1 == null && secondary2 == null)
                {
                    continue;
                }

                if ((secondary1 != null && ThreeTestSwapCombination(primary, secondary1)) || (secondary2 != null && ThreeTestSwapCombination(primary, secondary2)))
                {
                    return true;
                }
            }
        }

        return false;
    }

    #region ButtonPressesUpdate

    /// <summary>
    /// Обработчик нажатия кнопки "Подсказка".
    /// </summary>
    public override void OnHintPress()
    {

        base.OnHintPress();

        // The particle starts at the fixed point (908, 134). The same point is the fallback target
        // and the origin for the flight time below.
        ParticlesEmitter particle = ParticlesEmitter.Create(Scene.gameObject, "hintshinines_flay");
        particle.Position = new Vector3(908f, 134f, 0);

        float timeCalc = 0.0f;

        // Only one hint emphasis exists at a time, so the old one is removed before the search.
        if (HelperParticle != null)
        {
            HelperParticle.DestroyImmediate();
        }

        //устанавливаем клетки для перед движения

        PositionSwap();

        if (helpCell != null && dstCell != null && ThreeTestSwapCombination(helpCell, dstCell))
        {
            // helpCell.Position plus the offset to dstCell equals dstCell.Position. The switch
            // then shifts it by half a cell on the axis of the found direction, with z set to 1.
            // For example, in case 3 with dstCell at (300, 200) and ElementsWidth 60, the hint
            // goes to (270, 200, 1).
            mHintPosition = helpCell.Position + (dstCell.Position - helpCell.Position);

            switch (switchHint)
            {
                case 1:
                    mHintPosition = new Vector3(mHintPosition.x, mHintPosition.y + Match3Field.ElementsHeight * 0.5f, 1);
                    break;
                case 2:
                    mHintPosition = new Vector3(mHintPosition.x, mHintPosition.y - Match3Field.ElementsHeight * 0.5f, 1);
                    break;
                case 3:
                    mHintPosition = new Vector3(mHintPosition.x - Match3Field.ElementsWidth * 0.5f, mHintPosition.y, 1);
                    break;
                case 4:
                    mHintPosition = new Vector3(mHintPosition.x + Match3Field.ElementsWidth * 0.5f, mHintPosition.y, 1);
                    break;
            }
        }

        // With no pair, the hint falls back to the emitter point and the board is reshuffled. This
        // makes the flight time zero unless a bomb is found below.
        if (dstCell == null || helpCell == null)
        {
            mHintPosition = new Vector3(908f, 134f, 0);

            //если нет комбинаций            
            DestroyRandom(20);

        }

        List<Vector3> points = new List<Vector3>();


        // A bomb anywhere overrides the hint target; with several bombs, the last one in mCells
        // order wins.
        for (int loop = 0; loop < mCells.Length; loop++)
        {
            if (mCells[loop].BrickType == Match3Field.BombType)
            {
                mHintPosition = mCells[loop].Position;
                this.PresentBomb = true;
            }
        }

        //рассчитываем к какой ячейки идет частица
        timeCalc = 0.8f * (Mathf.Abs(908f - mHintPosition.x) + Mathf.Abs(134f - mHintPosition.y)) / 1000.0f;

        // timeCalc above is 0.8 ms per unit of Manhattan distance from (908, 134). A target at
        // (508, 334) is 400 + 200 = 600 away, so 0.8 * 600 / 1000 = 0.48 s. The particle flies
        // only when a pair was found; otherwise it is removed at once, even when a bomb is the
        // target.
        if (dstCell != null && helpCell != null)
        {
            points.Add(new Vector3(908f, 134f, 0));
            points.Add(mHintPosition);

            // After arriving, the particle is destroyed with a 2 second delay.
            particle.ChangePosition(ref points, timeCalc, ChangeType.StartToEnd).OnFinish += delegate()
            {
                particle.Destroy(2.0f);
            };
        }
        else
        {
            particle.DestroyImmediate();
        }
    

        // HintPressSecond shows the sparks once the flight time has passed, whether or not the
        // particle flew.
        TimeBomb.Create(Scene.gameObject, timeCalc).OnTime += HintPressSecond;
    }

    /// <summary>
    /// смотрим где искать подсказки.
    /// </summary>
    private bool PositionSwap()
    {
        //устанавливаем клетки для перед движения
        dstCell = null;
        helpCell = null;

        // Row by row, each non-locked brickable interior cell is tried against its neighbours at
        // FieldY+1, FieldY-1, FieldX+1 and FieldX-1, in that order. The first accepted swap
        // records its direction and breaks the inner loop, and the check at the top of the next
        // row ends the outer loop.
        for (int loopY = 1; loopY < FieldHeight - 1; loopY++)
        {
            if (dstCell != null && helpCell != null)
            {
                break;
            }
            for (int loopX = 1; loopX < FieldWidth - 1; loopX++)
            {
                helpCell = BrickableNotLockedCell(loopX, loopY);

                //проверяем есть ли боковали комбинации

                if (helpCell != null)
                {
                    //верхние

                    dstCell = BrickableNotLockedCell(loopX, loopY + 1);
                    if (dstCell != null && ThreeTestSwapCombination(helpCell, dstCell))
                    {
                        IsVerticalHint = true;
                        switchHint = 1;
                        break;
                    }

                    //нижние

                    dstCell = BrickableNotLockedCell(loopX, loopY - 1);
                    if (dstCell != null && ThreeTestSwapCombination(helpCell, dstCell))
                    {
                        IsVerticalHint = true;
                        switchHint = 2;
                        break;
                    }

                    dstCell = BrickableNotLockedCell(loopX + 1, loopY);
                    if (dstCell != null && ThreeTestSwapCombination(helpCell, dstCell))
                    {
                        IsVerticalHint = false;
                        switchHint = 3;
                        break;
                    }

                    dstCell = BrickableNotLockedCell(loopX - 1, loopY);
                    if (dstCell != null && ThreeTestSwapCombination(helpCell, dstCell))
                    {
                        IsVerticalHint = false;
                        switchHint = 4;
                        break;
                    }

                    // Clearing dstCell when no direction matched stops a rejected neighbour from
                    // being taken as a result. helpCell still holds the last scanned cell, so
                    // callers must check both fields.
                    dstCell = null;

                }
                else
                {
                    continue;
                }

            }
        }
        // True only when a pair was found. OnHintPress ignores this value and reads the fields
        // instead.
        return (dstCell != null && helpCell != null);
    }

    /// <summary>
    /// True when any cell holds exactly BombType.
    /// </summary>
    private bool PresBomb
    {
        get
        {
            bool f = false;
            for (int loop = 0; loop < mCells.Length; loop++)
            {

                if (mCells[loop].BrickType == Match3Field.BombType)
                {
                    f = true;
                }
            }
            return f;
        }
    }

  
    /// <summary>
    /// Загорание клетке.
    /// </summary>
    private void HintPressSecond()
    {
        //если нет бомб
        if (!this.PresentBomb)
        {
            //проверяем того как повернут хелпер
            if (IsVerticalHint)
            {
                // Sparks are stretched along the found swap: 24 by 48 for a vertical pair and 48
                // by 24 for a horizontal one. IsVerticalHint keeps its value from the last
                // successful search.
                ShowHelperSparks(mHintPosition, new Vector2(24f, 48f));
            }
            else
            {
                ShowHelperSparks(mHintPosition, new Vector2(48f, 24f));
            }
           
        }
        else
        {
            //если бомба
            ShowHelperSparks(mHintPosition, new Vector2(24f, 24f));
            // Cleared here so that the next hint without a bomb uses the pair shape again.
            PresentBomb = false;
        }

        
    }

    public override void Update()
    {
        if (!Scene.Enabled)
        {
            return;
        }

        // создаем процесс подправки, чтобы корректно работал клик, при выделении бомб
        if (GameRoot.CursorName.Contains("Art") && Input.GetMouseButton(0))
        {
            // The pause is set again on every frame the button is held with an artefact cursor,
            // and each of those frames adds a 0.3 s timer. After release, the pending timers clear
            // the pause within 0.3 s.
            mArtefactClickPause = true;
            TimeBomb.Create(GameRoot.Instance.gameObject, 0.3f).OnTime += delegate()
            {
                mArtefactClickPause = false;
            };
        }

        if (mArtefactClickPause)
        {
            return;
        }

        // Falling and the base update run before match destruction and refill in every unpaused
        // frame.
        this.CavingCells();


        // чтение состояния и уничтожение кристалов
        base.Update();

        // While the base class plays a show effect, matching, refill and input all wait.
        if (IsPlayShowEffect)
        {
            return;
        }

        // Matches are no longer destroyed once the match-three part has ended, but refilling goes
        // on.
        if (!Scene.IsM3End)
        {
            this.ThreesDestroy();
        }
        // перезагрузка кристообразующих клеток для заполнения всей колоды
        this.AddBricks();

        // Определяем под курсором ли кристалл или нет.
        Match3Cell cell = this.MouseOverCell(true);
        
        // timeDestr keeps growing while combinations exist, so the first frame without one
        // reshuffles at once; later reshuffles are at least 0.1 s apart. A bomb on the board
        // suppresses reshuffling entirely.
        this.timeDestr += Time.deltaTime;

        if (!this.PresBomb)
        {
            if (!CheckCombination() && timeDestr >= 0.1f)
            {
                timeDestr = 0;

                DestroyRandom(20);
            }
        }

        // подсвечивание кристалика под курсором.
        if (cell != null)
        {
            // Animations restart only when the hovered cell changes: the old cell stops and the
            // new one loops.
            if (this.mMouseOverCell != cell)
            {
                if (this.mMouseOverCell != null)
                {
                    this.mMouseOverCell.BrickStopAnim();
                }
                this.mMouseOverCell = cell;
                this.mMouseOverCell.BrickPlayAnim(ChangeType.StartToEndCicled);
            }
        }
        else
        {
            if (this.mMouseOverCell != null)
            {
                this.mMouseOverCell.BrickStopAnim();
                this.mMouseOverCell = null;
            }
        }

        // Снимаем выделение на пойманном в паузу.
        if (this.SelectedPrimary != null && this.SelectedPrimary.IsCharacter && this.SelectedPrimary.IsSelected)
        {
            // A selected cell that has become a character cell loses its selection; the secondary
            // gets the same treatment just below.
            this.SelectedPrimary.Unselect();
            this.SelectedPrimary = null;
        }

        if (this.SelectedSecondary != null && this.SelectedSecondary.IsCharacter && this.SelectedSecondary.IsSelected)
        {
            this.SelectedSecondary.Unselect();
            this.SelectedSecondary = null;
        }


        // Обрабатываем выделение кристалликов на поле
        if (cell != null)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // очистка старой эмфазы.
                if (HelperParticle != null)
                {
                    // A new press clears any hint emphasis first.
                    HelperParticle.DestroyImmediate();
                }

                if (!Scene.IsM3End)
                {
                    // проверяем не бомба ли это кликнута, если бомба, то уничтожаем бомбу, без проверок на completon
                    if (cell.BrickType == Match3Field.BombType)
                    {
                        if (!Scene.IsM3End)
                        {
                            // A bomb click detonates without needing a pair. Each detonation adds
                            // 0.4 s to FieldWorkTime, or sets it to 0.4 when it was negative; for
                            // example, -1 becomes 0.4 and 0.2 becomes 0.6.
                            cell.DestroyBrick();
                            if (FieldWorkTime >= 0)
                            {
                                FieldWorkTime += 0.4f;
                            }
                            else
                            {
                                FieldWorkTime = 0.4f;
                            }
                        }

                        // The bomb click also drops a pending primary, so the next click starts a
                        // fresh selection.
                        if (this.SelectedPrimary != null)
                        {
                            this.SelectedPrimary.Unselect();
                            this.SelectedPrimary = null;
                        }

                        return;
                    }
                }

                // а если не бомба, то обычный процесс выделения двух клеток
                if (this.SelectedPrimary == null && cell.Select(true))
                {
                    // The first click only selects, and only if Select(true) accepts the cell.
                    this.SelectedPrimary = cell;
                    return;
                }

                // Clicking the selected cell again deselects it.
                if (this.SelectedPrimary == cell)
                {
                    this.SelectedPrimary.Unselect();
                    this.SelectedPrimary = null;
                    GameRoot.SoundSystem.PlaySound("vydelili_obekt_vtoroj");
                    return;
                }

                // These checks treat CellsDelta as per-axis distances. More than one step on an
                // axis, or any step on both axes, means the cells are not edge neighbours, and the
                // new cell becomes the primary instead.
                Vector3 delta = this.CellsDelta(this.SelectedPrimary, cell);
                if (delta.x > 1 || delta.y > 1 || (delta.x > 0 && delta.y > 0))
                {
                    if (this.SelectedPrimary != null)
                    {
                        this.SelectedPrimary.Unselect();
                        this.SelectedPrimary = null;
                    }
                    if (cell.Select(true))
                    {
                        this.SelectedPrimary = cell;
                        return;
                    }
                }

                // An accepted pair is only recorded here. The swap itself happens in the pair
                // block at the end of Update on a later frame, because this branch returns.
                if (this.ThreeTestSwapCombination(this.SelectedPrimary, cell))
                {
                    this.SelectedSecondary = cell;
                    return;
                }
                else
                {

                    if (!Scene.IsM3End)
                    {
                        // подправка преемещение.

                        if (this.SelectedPrimary != null && cell != null)
                        {
                            if (this.SelectedPrimary.Brick != null && cell.Brick != null)
                            {
                                // The nudge plays only when both bricks rest exactly on their
                                // cells and nothing is falling, so a moving brick is not
                                // redirected. The sound and deselection follow whenever both cells
                                // exist.
                                if (this.SelectedPrimary.Position.x == this.SelectedPrimary.Brick.Position.x)
                                {
                                    if (cell.Position.x == cell.Brick.Position.x)
                                    {
                                        if (this.SelectedPrimary.Position.y == this.SelectedPrimary.Brick.Position.y)
                                        {
                                            if (cell.Position.y == cell.Brick.Position.y)
                                            {
                                                if (!this.FallingInField)
                                                {
                                                    if (this.SelectedPrimary.Brick != null)
                                                    {
                                                        this.SelectedPrimary.Brick.ChangePosition(cell.Position, 0.15f, ChangeType.PingPong);
                                                    }
                                                    if (cell != null)
                                                    {
                                                        cell.Brick.ChangePosition(this.SelectedPrimary.Position, 0.15f, ChangeType.PingPong);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            GameRoot.SoundSystem.PlaySound("vydelili_obekt_vtoroj");
                        }
                    }

                    if (this.SelectedPrimary != null)
                    {
                        this.SelectedPrimary.Unselect();
                        this.SelectedPrimary = null;
                    }
                }
            }
            else
            {
                // Dragging with the button held from the primary onto another cell acts like a
                // second click, except that a bomb primary detonates as soon as the pointer
                // reaches another cell.
                if (Input.GetMouseButton(0) && this.SelectedPrimary != null && this.SelectedSecondary == null)
                {
                    if (this.SelectedPrimary != cell)
                    {
                        if (this.SelectedPrimary.BrickType == Match3Field.BombType)
                        {
                            this.SelectedPrimary.Unselect();

                            if (!Scene.IsM3End)
                            {
                                this.SelectedPrimary.DestroyBrick();
                                if (FieldWorkTime >= 0)
                                {
                                    FieldWorkTime += 0.4f;
                                }
                                else
                                {
                                    FieldWorkTime = 0.4f;
                                }
                            }

                            return;
                        }

                        Vector3 delta = this.CellsDelta(this.SelectedPrimary, cell);
                        if (delta.x > 1 || delta.y > 1 || (delta.x > 0 && delta.y > 0))
                        {
                            if (this.SelectedPrimary != null)
                            {
                                this.SelectedPrimary.Unselect();
                                this.SelectedPrimary = null;
                            }
                            if (cell.Select(true))
                            {
                                this.SelectedPrimary = cell;
                                return;
                            }
                        }

                        if (this.ThreeTestSwapCombination(this.SelectedPrimary, cell))
                        {
                            this.SelectedSecondary = cell;
                            this.OnSceneCrashCount++;
                            return;
                        }
                        else
                        {
                            // A refused drag nudges both bricks under the same resting and no-fall
                            // conditions as a refused click.
                            if(this.SelectedPrimary != null && cell != null && this.SelectedPrimary.Brick != null && cell.Brick != null)
                            {
                                if (this.SelectedPrimary.Position.x == this.SelectedPrimary.Brick.Position.x)
                                {
                                    if (cell.Position.x == cell.Brick.Position.x)
                                    {
                                        if (this.SelectedPrimary.Position.y == this.SelectedPrimary.Brick.Position.y)
                                        {
                                            if (cell.Position.y == cell.Brick.Position.y)
                                            {
                                                if (!this.FallingInField)
                                                {

                                                    if (this.SelectedPrimary.Brick != null)
                                                    {
                                                        this.SelectedPrimary.Brick.ChangePosition(cell.Position, 0.15f, ChangeType.PingPong);
                                                    }
                                                    if (cell.Brick != null)
                                                    {
                                                        cell.Brick.ChangePosition(this.SelectedPrimary.Position, 0.15f, ChangeType.PingPong);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }


                            GameRoot.SoundSystem.PlaySound("vydelili_obekt_vtoroj");

                            if (this.SelectedPrimary != null)
                            {
                                this.SelectedPrimary.Unselect();
                                this.SelectedPrimary = null;
                            }
                        }
                    }
                }
            }
        }

        if (this.SelectedPrimary != null && this.SelectedSecondary != null)
        {
            Vector2 delta = CellsDelta(this.SelectedPrimary, this.SelectedSecondary);
            // A pair that is no longer adjacent drops the primary and moves the selection to the
            // secondary, if the secondary can be selected.
            if (delta.x > 1 || delta.y > 1 || (delta.x >= 1 && delta.y >= 1))
            {
                this.SelectedPrimary.Unselect();

                if (this.SelectedSecondary.Select(true))
                {
                    this.SelectedPrimary = this.SelectedSecondary;
                }
                this.SelectedSecondary = null;
                return;
            }

            // The pair is tested again because the board may have changed since it was recorded. A
            // locked secondary blocks the swap and falls through to the final reset.
            if (this.ThreeTestSwapCombination(this.SelectedPrimary, this.SelectedSecondary))
            {
                if (!this.SelectedSecondary.IsLockedOnce && !this.SelectedSecondary.IsLockedTwo)
                {
                    
                    // SwapBrick takes the primary by ref, so the field itself is passed.
                    this.SelectedSecondary.SwapBrick(ref this.SelectedPrimary);
                    this.SelectedPrimary.Unselect();
                    
                    this.SelectedPrimary = null;
                    this.SelectedSecondary = null;

                    this.OnSceneCrashCount++;
                    return;
                }
            }
            else
            {
                // перетасовка кристалликов
                if (this.SelectedPrimary != null && this.SelectedSecondary != null && this.SelectedPrimary.Brick != null && this.SelectedSecondary.Brick != null)
                {
                    // For a refused pair, the bricks bounce toward each other's brick positions
                    // for 0.15 s when both sit on their cells and nothing is falling.
                    if (this.SelectedPrimary.Position.x == this.SelectedPrimary.Brick.Position.x)
                    {
                        if (this.SelectedSecondary.Position.x == this.SelectedSecondary.Brick.Position.x)
                        {
                            if (this.SelectedPrimary.Position.y == this.SelectedPrimary.Brick.Position.y)
                            {
                                if (this.SelectedSecondary.Position.y == this.SelectedSecondary.Brick.Position.y)
                                {
                                    if (!FallingInField)
                                    {
                                        if (this.SelectedPrimary.Brick != null)
                                        {
                                            this.SelectedPrimary.Brick.ChangePosition(this.SelectedSecondary.Brick.Position, 0.15f, ChangeType.PingPong);
                                        }
                                        if (this.SelectedSecondary.Brick != null)
                                        {
                                            this.SelectedSecondary.Brick.ChangePosition(this.SelectedPrimary.Brick.Position, 0.15f, ChangeType.PingPong);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                GameRoot.SoundSystem.PlaySound("vydelili_obekt_vtoroj");
            }
            if (!Scene.IsM3End)
            {
                // A pair holding a bomb that the match test refused is still swapped when the
                // secondary is unlocked. DestroyBrick is then called on the secondary when the
                // primary held the bomb, and on the primary otherwise. FieldWorkTime gets the same
                // 0.4 s extension as a bomb click.
                if (this.SelectedPrimary.BrickType == Match3Field.BombType || this.SelectedSecondary.BrickType == Match3Field.BombType)
                {
                    if (!SelectedSecondary.IsLockedOnce && !SelectedSecondary.IsLockedTwo && !SelectedSecondary.IsLockedOnce && !SelectedSecondary.IsLockedTwo)
                    {
                        if (this.SelectedPrimary.BrickType == Match3Field.BombType)
                        {
                            this.SelectedSecondary.SwapBrick(ref this.SelectedPrimary);
                            if (!Scene.IsM3End)
                            {
                                this.SelectedSecondary.DestroyBrick();
                            }
                            this.SelectedPrimary.Unselect();
                            this.SelectedPrimary = null;
                            this.SelectedSecondary = null;
                        }
                        else
                        {
                            this.SelectedPrimary.SwapBrick(ref this.SelectedSecondary);
                            if (!Scene.IsM3End)
                            {
                                this.SelectedPrimary.DestroyBrick();
                            }
                            this.SelectedPrimary.Unselect();
                            this.SelectedPrimary = null;
                            this.SelectedSecondary = null;
                        }

                        if (!Scene.IsM3End)
                        {
                            if (FieldWorkTime >= 0)
                            {
                                FieldWorkTime += 0.4f;
                            }
                            else
                            {
                                FieldWorkTime = 0.4f;
                            }
                        }

                        return;
                    }
                }
            }
            // Every other outcome ends with the secondary taking over as primary, without calling
            // Select on it again.
            if (this.SelectedPrimary != null)
            {
                this.SelectedPrimary.Unselect();
            }

            this.SelectedPrimary = this.SelectedSecondary;
            this.SelectedSecondary = null;

        }
    }
    #endregion
}
