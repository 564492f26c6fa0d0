/*
 * Builds trees of neighbouring field cells by recursive depth-first search, and uses one such tree
 * to lay out a drawn path. M3Node grows from a cell through its four edge neighbours while they
 * share its brick type. M3PathNode grows the same way through cells flagged as way points. Each
 * node refuses any cell already on its own chain of parents, so a branch never loops back on
 * itself. Match3Path.Generate builds an M3PathNode tree from a start cell, flattens it with
 * GetCellsList into an ordered list without duplicates, and gives every cell a start, end, corner
 * or straight background sprite turned toward its neighbours. It then marks the first cell as the
 * character cell, so Character should be set before Generate is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Node of a tree of same-type bricks reachable from the root cell through edge neighbours. A node
/// whose Cell stays null after construction was rejected, and its parent drops it.
/// </summary>
public class M3Node
{
    public M3Node Parent;
    public Match3Cell Cell;
    private M3Node up;
    private M3Node left;
    private M3Node right;
    private M3Node down;

    /// <summary>
    /// Leaves Cell null, rejecting the cell, when it is at or above BombType, empty (type 0),
    /// marked for destruction, of another type than the parent, or already among the ancestors.
    /// Children are then built recursively in the order FieldY-1, FieldX-1, FieldX+1, FieldY+1.
    /// Only the current chain is checked, so one cell can appear on several branches. An exception
    /// part way through is logged, and the children already built stay.
    /// </summary>
    public M3Node(Match3Field field, Match3Cell cell, M3Node parent)
    {
        if (field == null || (cell == null) || (this.Cell != null))
        {
            return;
        }

        // не рассматриваем бомбы или пустые клетки или клетки, которые должны быть уничтожены
        if (cell.BrickType >= Match3Field.BombType)
        {
            return;
        }
        if (cell.BrickType == 0 || cell.IsBrickNeedDestroy)
        {
            return;
        }        

        if (parent != null)
        {
            if (parent.Cell == null)
            {
                return;
            }

            if (cell.BrickType != parent.Cell.BrickType)
            {
                return;
            }
            
            // Parent must be set before CheckCell runs, because CheckCell starts its walk from it.
            this.Parent = parent;

            if (!this.CheckCell(cell))
            {
                return;
            }
        }

        this.Cell = cell;

        try
        {
            Match3Cell neighbour;

            neighbour = field.BrickableCell(this.Cell.FieldX, this.Cell.FieldY - 1);            
            if (neighbour != null)
            {
                this.up = new M3Node(field, neighbour, this);
                // A child whose Cell is null was refused, so it is discarded; IsEmpty, Count and
                // the list walk then see only accepted cells.
                if (this.up.Cell == null)
                {
                    this.up = null;
                }
            }

            neighbour = field.BrickableCell(this.Cell.FieldX - 1, this.Cell.FieldY);            
            if (neighbour != null)
            {                
                this.left = new M3Node(field, neighbour, this);
                if (this.left.Cell == null)
                {
                    this.left = null;
                }
            }

            neighbour = field.BrickableCell(this.Cell.FieldX + 1, this.Cell.FieldY);            
            if (neighbour != null)
            {                
                this.right = new M3Node(field, neighbour, this);
                if (this.right.Cell == null)
                {
                    this.right = null;
                }
            }

            neighbour = field.BrickableCell(this.Cell.FieldX, (this.Cell.FieldY + 1));            
            if (neighbour != null)
            {
                this.down = new M3Node(field, neighbour, this);
                if (this.down.Cell == null)
                {
                    this.down = null;
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Message(ex.ToString());
        }
    }

    /// <summary>
    /// Walks up the parent chain and returns false as soon as an ancestor holds the same cell. For
    /// example, with root A and child B, a new child of B on cell A checks B, then A, finds A and
    /// is refused.
    /// </summary>
    private bool CheckCell(Match3Cell cell)
    {
        if (this.Parent == null)
        {
            return true;
        }

        if (this.Parent.Cell == cell)
        {
            return false;
        }

        return this.Parent.CheckCell(cell);
    }

    /// <summary>
    /// True when no neighbour was accepted, that is, when this node is a leaf.
    /// </summary>
    public bool IsEmpty
    {
        get
        {
            return (this.up == null) && (this.left == null) && (this.right == null) && (this.down == null);
        }
    }

    /// <summary>
    /// Pre-order count over the tree. Because one cell can sit on several branches, the result can
    /// exceed the number of distinct cells.
    /// </summary>
    private void CountRec(ref int count)
    {
        if (this.Cell == null)
        {
            return;
        }

        count++;
        if (this.up != null)
        {
            this.up.CountRec(ref count);
        }

        if (this.left != null)
        {
            this.left.CountRec(ref count);
        }

        if (this.right != null)
        {
            this.right.CountRec(ref count);
        }

        if (this.down != null)
        {
            this.down.CountRec(ref count);
        }

        return;
    }

    public int Count
    {
        get
        {
            int count = 0;
            this.CountRec(ref count);
            return count;
        }
    }

    /// <summary>
    /// Appends cells in pre-order (self, then the FieldY-1, FieldX-1, FieldX+1 and FieldY+1
    /// subtrees), skipping any cell already in the list. The caller supplies the list, which may
    /// already hold cells, and each IndexOf check is linear in its length.
    /// </summary>
    public void GetCellsList(ref List<Match3Cell> cells)
    {
        if (this.Cell == null)
        {
            return;
        }

        if (cells.IndexOf(this.Cell) < 0)
        {
            cells.Add(this.Cell);
        }

        if (this.up != null)
        {
            this.up.GetCellsList(ref cells);
        }

        if (this.left != null)
        {
            this.left.GetCellsList(ref cells);
        }

        if (this.right != null)
        {
            this.right.GetCellsList(ref cells);
        }

        if (this.down != null)
        {
            this.down.GetCellsList(ref cells);
        }

        return;
    }
}

/// <summary>
/// Same tree building as M3Node, but a cell is accepted when it is flagged IsStartWayPoint or
/// IsWayPoint, whatever its brick. Neighbours come from CellIndex, where a negative index means no
/// cell, and are read through the field indexer.
/// </summary>
public class M3PathNode
{
    public M3PathNode Parent;
    public Match3Cell Cell;
    private M3PathNode up;
    private M3PathNode left;
    private M3PathNode right;
    private M3PathNode down;

    /// <summary>
    /// Leaves Cell null for a cell that is not a way point or is already among the ancestors. Brick
    /// types are not compared, so the tree follows way points across any mix of bricks.
    /// </summary>
    public M3PathNode(Match3Field field, Match3Cell cell, M3PathNode parent)
    {
        if (field == null || (cell == null) || (this.Cell != null))
        {
            return;
        }

        if (!cell.IsStartWayPoint && !cell.IsWayPoint)
        {
            return;
        }        

        if (parent != null)
        {
            if (parent.Cell == null)
            {
                return;
            }
            
            this.Parent = parent;

            if (!this.CheckCell(cell))
            {
                return;
            }
        }

        this.Cell = cell;

        try
        {
            int index;

            index = field.CellIndex(this.Cell.FieldX, this.Cell.FieldY - 1);
            if (index >= 0)
            {
                this.up = new M3PathNode(field, field[index], this);
                if (this.up.Cell == null)
                {
                    this.up = null;
                }
            }

            index = field.CellIndex(this.Cell.FieldX - 1, this.Cell.FieldY);
            if (index >= 0)
            {
                this.left = new M3PathNode(field, field[index], this);
                if (this.left.Cell == null)
                {
                    this.left = null;
                }
            }

            index = field.CellIndex(this.Cell.FieldX + 1, this.Cell.FieldY);
            if (index >= 0)
            {
                this.right = new M3PathNode(field, field[index], this);
                if (this.right.Cell == null)
                {
                    this.right = null;
                }
            }

            index = field.CellIndex(this.Cell.FieldX, this.Cell.FieldY + 1);
            if (index >= 0)
            {
                this.down = new M3PathNode(field, field[index], this);
                if (this.down.Cell == null)
                {
                    this.down = null;
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Message(ex.ToString());
        }
    }

    private bool CheckCell(Match3Cell cell)
    {
        if (this.Parent == null)
        {
            return true;
        }

        if (this.Parent.Cell == cell)
        {
            return false;
        }

        return this.Parent.CheckCell(cell);
    }

    public bool IsEmpty
    {
        get
        {
            return (this.up == null) && (this.left == null) && (this.right == null) && (this.down == null);
        }
    }

    private void CountRec(ref int count)
    {
        if (this.Cell == null)
        {
            return;
        }

        count++;
        if (this.up != null)
        {
            this.up.CountRec(ref count);
        }

        if (this.left != null)
        {
            this.left.CountRec(ref count);
        }

        if (this.right != null)
        {
            this.right.CountRec(ref count);
        }

        if (this.down != null)
        {
            this.down.CountRec(ref count);
        }

        return;
    }

    public int Count
    {
        get
        {
            int count = 0;
            this.CountRec(ref count);
            return count;
        }
    }

    public void GetCellsList(ref List<Match3Cell> cells)
    {
        if (this.Cell == null)
        {
            return;
        }

        if (cells.IndexOf(this.Cell) < 0)
        {
            cells.Add(this.Cell);
        }

        if (this.up != null)
        {
            this.up.GetCellsList(ref cells);
        }

        if (this.left != null)
        {
            this.left.GetCellsList(ref cells);
        }

        if (this.right != null)
        {
            this.right.GetCellsList(ref cells);
        }

        if (this.down != null)
        {
            this.down.GetCellsList(ref cells);
        }

        return;
    }

    /// <summary>
    /// Returns the first accepted child in the fixed order FieldY-1, FieldX-1, FieldX+1, FieldY+1,
    /// or null at a leaf. On a branching tree only the first branch is followed.
    /// </summary>
    public M3PathNode Next
    {
        get
        {
            if (this.up != null)
            {
                return this.up;
            }

            if (this.left != null)
            {
                return this.left;
            }

            if (this.right != null)
            {
                return this.right;
            }

            if (this.down != null)
            {
                return this.down;
            }

            return null;
        }
    }
}

/// <summary>
/// Component that turns a chain of way point cells into background sprites and places the character
/// sprite on the chain's first cell.
/// </summary>
public class Match3Path : MonoBehaviour
{
    private Match3Field mField;
    private Sprite mCharacter;
    /// <summary>
    /// Root of the tree built by the latest Generate call.
    /// </summary>
    private M3PathNode CurrentNode;
    public bool IsComplete;

    public Match3Field Field
    {
        get
        {
            return this.mField;
        }
        set
        {
            this.mField = value;
        }
    }

    public Sprite Character
    {
        get
        {
            return this.mCharacter;
        }
        set
        {
            this.mCharacter = value;
        }
    }

    public bool Generate(Match3Cell startCell,Match3Field field)
    {
        mField = field;

        Logger.Message("Generate path nodes");

        // строим цепочку клеток
        this.CurrentNode = new M3PathNode(field, startCell, null);
        if (this.CurrentNode == null)
        {
            return false;
        }

        // Count is 0 when the start cell is not a way point, and 1 when it has no way point
        // neighbour; either way there is no path to draw. Two or more nodes mean at least two
        // distinct cells, since a child never holds its parent's cell, so cells[1] and cells[count
        // - 2] below exist.
        int count = this.CurrentNode.Count;
        if (count <= 1)
        {
            return false;
        }

        List<Match3Cell> cells = new List<Match3Cell>();
        this.CurrentNode.GetCellsList(ref cells);
        // From here count is the number of distinct cells. The sprite choice below treats
        // neighbouring list entries as neighbouring path cells, which holds when the way points
        // form one unbranched chain from the start.
        count = cells.Count;

        // начальная клетка

        if (mField.Gameplay == Gameplay.M3F_LOCKS)
        {
            // Locks gameplay uses the _2 variant of each way sprite; the same choice is repeated
            // for every sprite below.
            cells[0].BackImage = Sprite.Create(cells[0].gameObject, field.ElementsSet, "Way0_2");
        }
        else
        {
            cells[0].BackImage = Sprite.Create(cells[0].gameObject, field.ElementsSet, "Way0");
        }
        // Turns the start sprite toward the second cell: positive x gives -90, negative x gives
        // 90, positive y gives 180, and negative y keeps the sprite unrotated.
        Vector2 deltaSigned = field.CellsSignedDelta(cells[0], cells[1]);
        if (deltaSigned.x > 0)
        {
            // указываем вправо
            cells[0].BackImage.Angles = new Vector3(0, 0, -90);
        }
        else if (deltaSigned.x < 0)
        {
            // указываем влево
            cells[0].BackImage.Angles = new Vector3(0, 0, 90);
        }
        else if (deltaSigned.y > 0)
        {
            // указываем вниз
            cells[0].BackImage.Angles = new Vector3(0, 0, 180);
        }
        else if (deltaSigned.y < 0)
        {
            // указываем вверх
        }

        // финальная клетка

        if (mField.Gameplay == Gameplay.M3F_LOCKS)
        {
            cells[count - 1].BackImage = Sprite.Create(cells[count - 1].gameObject, field.ElementsSet, "Way3_2");
        }
        else
        {
            cells[count - 1].BackImage = Sprite.Create(cells[count - 1].gameObject, field.ElementsSet, "Way3");
        }
        // The end sprite is turned by the step from the previous cell into it, using the opposite
        // angles: positive x 90, negative x -90, positive y none, negative y 180.
        deltaSigned = field.CellsSignedDelta(cells[count - 2], cells[count - 1]);
        if (deltaSigned.x > 0)
        {
            // указываем вправо
            cells[count - 1].BackImage.Angles = new Vector3(0, 0, 90);
        }
        else if (deltaSigned.x < 0)
        {
            // указываем влево
            cells[count - 1].BackImage.Angles = new Vector3(0, 0, -90);
        }
        else if (deltaSigned.y > 0)
        {
            // указываем вниз
        }
        else if (deltaSigned.y < 0)
        {
            // указываем вверх
            cells[count - 1].BackImage.Angles = new Vector3(0, 0, 180);
        }

        // промежуточные клетки

        for (int loop = 1; loop < count - 1; loop++)
        {
            Vector2 delta;

            // The distance from the previous cell to the next one decides the shape. A distance of
            // 1 on both axes means the path turns here; any other value is drawn straight.
            delta = field.CellsDelta(cells[loop - 1], cells[loop + 1]);
            if ((delta.x == 1) && (delta.y == 1))
            {
                // угловая клетка
                if (mField.Gameplay == Gameplay.M3F_LOCKS)
                {
                    cells[loop].BackImage = Sprite.Create(cells[loop].gameObject, field.ElementsSet, "Way2_2");
                }
                else
                {
                    cells[loop].BackImage = Sprite.Create(cells[loop].gameObject, field.ElementsSet, "Way2");
                }
                // Adding the two signed steps from this cell to its neighbours gives a diagonal
                // that picks the corner angle. For example, steps (1, 0) and (0, -1) sum to (1,
                // -1) and keep 0 degrees, while (-1, 0) and (0, 1) sum to (-1, 1) and give 180.
                deltaSigned = field.CellsSignedDelta(cells[loop], cells[loop - 1]) + field.CellsSignedDelta(cells[loop], cells[loop + 1]);

                if (deltaSigned.x > 0 && deltaSigned.y < 0)
                {
                    cells[loop].BackImage.Angles = new Vector3(0, 0, 0);
                }

                if (deltaSigned.x > 0 && deltaSigned.y > 0)
                {
                    cells[loop].BackImage.Angles = new Vector3(0, 0, -90);
                }

                if (deltaSigned.x < 0 && deltaSigned.y > 0)
                {
                    cells[loop].BackImage.Angles = new Vector3(0, 0, 180);
                }

                if (deltaSigned.x < 0 && deltaSigned.y < 0)
                {
                    cells[loop].BackImage.Angles = new Vector3(0, 0, 90);
                }
               
            }
            else
            {
                // прозрачная прямая клетка
                if (mField.Gameplay == Gameplay.M3F_LOCKS)
                {
                    cells[loop].BackImage = Sprite.Create(cells[loop].gameObject, field.ElementsSet, "Way1_2");
                }
                else
                {
                    cells[loop].BackImage = Sprite.Create(cells[loop].gameObject, field.ElementsSet, "Way1");
                }
                // A straight piece whose neighbours differ on y, for example delta (0, 2), is
                // rotated 90 degrees; one with delta (2, 0) keeps the default sprite.
                if (delta.y > 0)
                {
                    cells[loop].BackImage.Angles = new Vector3(0, 0, 90);
                }
            }
        }

        // The first list entry is the start cell, the root of the pre-order walk, so the character
        // sprite goes there.
        cells[0].IsCharacter = true;
        cells[0].LockSprite = this.mCharacter;

        return true;
    }
}
