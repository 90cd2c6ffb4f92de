/*
 * Keeps a grid of controls for arrow-key focus, stored as rows of equal-length column lists. A
 * control covering several cells has one anchor cell, and its other cells point toward that
 * anchor. AddControl grows the grid and writes the cells, while the cursor starts unset and falls
 * back to the default control on first query. MoveCursorInDirection steps cell by cell with
 * wrap-around until it reaches a different visible control, follows the pointers back to that
 * control's anchor, then keeps the new position or restores the old one. The same walk, run as a
 * dry run, answers whether a control lies in a direction without wrapping.
 */
using System;
using System.Collections.Generic;

public class WindowKeyNavigationMap
{
    /// <summary>
    /// The outer index is the row and the inner index the column. AddControl pads every row to the
    /// same width, which GetResultingPosition relies on when it reads the width from row 0.
    /// </summary>
    private readonly List<List<WindowKeyNavigationMapEntry>>
        ControlsByPosition = new List<List<WindowKeyNavigationMapEntry>>();
    /// <summary>
    /// A value of -1 means there is no default or no cursor yet. If either cursor coordinate is -1,
    /// queries copy both default coordinates into the cursor.
    /// </summary>
    private int DefaultColumn = -1, DefaultRow = -1;
    private int CurrentColumn = -1, CurrentRow = -1;

    private WindowKeyNavigationMap() { }

    public static WindowKeyNavigationMap Create()
    {
        WindowKeyNavigationMap map = new WindowKeyNavigationMap();
        return map;
    }

    public AbstractZenmevelControl GetCurrentControl()
    {
        // The cursor is placed on the default cell lazily, so even a read changes cursor state. If
        // no default control was added, the cursor stays unset and null is returned.
        if (CurrentColumn == -1 || CurrentRow == -1)
        {
            CurrentColumn = DefaultColumn;
            CurrentRow = DefaultRow;
        }
        if (CurrentColumn == -1 || CurrentRow == -1)
            return null;

        // Returns the control stored in the exact cell, which may be a padding entry or a
        // non-anchor cell of a larger control.
        return ControlsByPosition[CurrentRow][CurrentColumn].Control;
    }
    private WindowKeyNavigationDirection GetCurrentShuntingDirection()
    {
        if (CurrentColumn == -1 || CurrentRow == -1)
        {
            CurrentColumn = DefaultColumn;
            CurrentRow = DefaultRow;
        }
        if (CurrentColumn == -1 || CurrentRow == -1)
            return WindowKeyNavigationDirection.None;

        return ControlsByPosition[CurrentRow][CurrentColumn].ShuntingDirection;
    }

    public void MoveCursorInDirection(WindowKeyNavigationDirection Direction)
    {
        HelperActuallyDoCursorMovement(Direction, false);
    }
    
    private bool HelperActuallyDoCursorMovement(WindowKeyNavigationDirection Direction, bool DoNotActuallyMoveCursor)
    {
        if (CurrentColumn == -1 || CurrentRow == -1)
        {
            CurrentColumn = DefaultColumn;
            CurrentRow = DefaultRow;
        }
        if (CurrentColumn == -1 || CurrentRow == -1)
            return false;

        // wrappedOnce is the return value; it is set if any step in either loop crossed an edge of
        // the grid.
        bool wrappedOnce = false;
        int initialRow = CurrentRow;
        int initialColumn = CurrentColumn;
        AbstractZenmevelControl initialControl = GetCurrentControl();
        WindowKeyNavigationDirection localDirection = Direction;
        AbstractZenmevelControl foundControl = null;

        // Both loops share one budget of 100 steps, which ends the walk when no other visible
        // control can be reached.
        int loopctrl = 100;
        for (; ; )
        {
            // The loop keeps stepping past empty cells, invisible controls and further cells of
            // the starting control. For example, from cancel at row 1 in a two-row column, Down
            // wraps to row 0 and stops on confirm with wrappedOnce true.
            if (foundControl != null && foundControl != initialControl && foundControl.IsVisible)
                break;

            if (GetResultingPosition(localDirection, ref CurrentRow, ref CurrentColumn))
                wrappedOnce = true;
            foundControl = GetCurrentControl();

            loopctrl--;
            if (loopctrl <= 0)
                break;
        }

        // The first loop may land on a non-anchor cell, and following its shunting directions
        // reaches the anchor. In a 2 by 2 control, for example, the lower right cell goes Up, then
        // Left, to the top left cell, whose direction is None.
        localDirection = GetCurrentShuntingDirection();
        for (; ; )
        {
            if (localDirection == WindowKeyNavigationDirection.None)
                break;

            if (GetResultingPosition(localDirection, ref CurrentRow, ref CurrentColumn))
                wrappedOnce = true;

            WindowKeyNavigationDirection newDirection = GetCurrentShuntingDirection();
            // A cell with direction None and a null control does not end the loop, so the walk
            // continues in the last shunting direction.
            if (newDirection != WindowKeyNavigationDirection.None)
                localDirection = newDirection;
            else
                if (GetCurrentControl() != null)
                    break;

            loopctrl--;
            if (loopctrl <= 0)
                break;
        }

        // The new position is kept only for a real move to another control. A dry run, a dead end
        // or a return to the start restores the old cell, while the returned flag still reports
        // whether the search wrapped.
        if (GetCurrentControl() == null || DoNotActuallyMoveCursor || GetCurrentControl() == initialControl)
        {
            //if we are not going to the new one, then undo the cursor movement
            CurrentRow = initialRow;
            CurrentColumn = initialColumn;
        }
        return wrappedOnce;
    }

    private bool GetResultingPosition(WindowKeyNavigationDirection Direction, ref int FromRow, ref int FromColumn)
    {
        // Moves one cell and wraps to the opposite edge. None and unknown values leave the
        // position unchanged and report no wrap.
        bool hadToWrapAround = false;
        switch (Direction)
        {
            default:
            case WindowKeyNavigationDirection.None: break;
            case WindowKeyNavigationDirection.Up:
                FromRow--;
                if (FromRow < 0)
                {
                    hadToWrapAround = true;
                    FromRow = ControlsByPosition.Count - 1;
                }
                break;
            case WindowKeyNavigationDirection.Right:
                FromColumn++;
                if (FromColumn >= ControlsByPosition[0].Count)
                {
                    hadToWrapAround = true;
                    FromColumn = 0;
                }
                break;
            case WindowKeyNavigationDirection.Down:
                FromRow++;
                if (FromRow >= ControlsByPosition.Count)
                {
                    hadToWrapAround = true;
                    FromRow = 0;
                }
                break;
            case WindowKeyNavigationDirection.Left:
                FromColumn--;
                if (FromColumn < 0)
                {
                    hadToWrapAround = true;
                    FromColumn = ControlsByPosition[0].Count - 1;
                }
                break;
        }
        return hadToWrapAround;
    }

    //Start is the top left corner
    //shunting direction is up for vertical stacks
    //shunting direction is left for horizonal stacks
    public void AddControl(AbstractZenmevelControl Control,
                           int StartingColumn,
                           int StartingRow,
                           int NumberOfColumns,
                           int NumberOfRows,
                           bool IsDefaultControl)
    {
        // A size of zero rows or columns is rejected before the grid is touched.
        if (NumberOfRows == 0 || NumberOfColumns == 0)
            throw new ArgumentException("<= 0 rows or columns");

        // The end cell is inclusive; for example, a 1 by 1 control at column 0, row 1 gives end
        // row 1 and end column 0.
        int endingRow = StartingRow + NumberOfRows - 1;
        int endingColumn = StartingColumn + NumberOfColumns - 1;

        //expand rows
        while (ControlsByPosition.Count <= endingRow)
            ControlsByPosition.Add(new List<WindowKeyNavigationMapEntry>());

        //expand columns
        int columnSize = ControlsByPosition.Count <= 0 ? 0 : ControlsByPosition[0].Count;
        // The width becomes the larger of the current width and the new control's right edge plus
        // one. Every row, including any just added, is then padded with empty entries to that
        // width.
        if (columnSize < endingColumn + 1)
            columnSize = endingColumn + 1;
        List<WindowKeyNavigationMapEntry> list;
        for (int i = 0; i < ControlsByPosition.Count; i++)
        {
            list = ControlsByPosition[i];
            while (list.Count < columnSize)
                list.Add(WindowKeyNavigationMapEntry.EmptyInstance);
        }

        WindowKeyNavigationMapEntry entry;
        bool isFirst = true;
        for (int row = StartingRow; row <= endingRow; row++)
        {
            list = ControlsByPosition[row];
            for (int column = StartingColumn; column <= endingColumn; column++)
            {
                // Cells are written one at a time, so a later AddControl over the same cells
                // overwrites them.
                entry.Control = Control;
                // The top-left cell is the anchor with no shunt, and it is the cell a default
                // control records. Other cells in the top row point Left and cells in lower rows
                // point Up, so repeated shunts lead back to the anchor.
                if (isFirst)
                {
                    entry.ShuntingDirection = WindowKeyNavigationDirection.None;
                    if (IsDefaultControl)
                    {
                        // A later default control replaces an earlier one as the starting cell.
                        DefaultRow = row;
                        DefaultColumn = column;
                    }
                    isFirst = false;
                }
                else
                {
                    if (row == StartingRow)
                        entry.ShuntingDirection = WindowKeyNavigationDirection.Left;
                    else
                        entry.ShuntingDirection = WindowKeyNavigationDirection.Up;
                }
                list[column] = entry;
            }
        }
    }

    public void SetColumnManually(int NewColumn)
    {
        // There is no range check here. Setting -1 makes the next query fall back to both default
        // coordinates.
        CurrentColumn = NewColumn;
    }
    public void SetRowManually(int NewRow)
    {
        CurrentRow = NewRow;
    }

    public void DebugLogState()
    {
        ZenmevelCharacterBuffer buffer = new ZenmevelCharacterBuffer();
        List<WindowKeyNavigationMapEntry> list;
        WindowKeyNavigationMapEntry entry;
        // Prints one line per row: * for an anchor, an arrow for a shunting cell, _ for an empty
        // cell and ? for a cell that has a direction but no control.
        for (int row = 0; row < ControlsByPosition.Count; row++)
        {
            list = ControlsByPosition[row];
            for (int column = 0; column < list.Count; column++)
            {
                entry = list[column];
                if (entry.Control != null)
                {
                    switch (entry.ShuntingDirection)
                    {
                        case WindowKeyNavigationDirection.None: buffer.Add('*'); break;
                        case WindowKeyNavigationDirection.Up: buffer.Add('^'); break;
                        case WindowKeyNavigationDirection.Right: buffer.Add('>'); break;
                        case WindowKeyNavigationDirection.Down: buffer.Add('v'); break;
                        case WindowKeyNavigationDirection.Left: buffer.Add('<'); break;
                    }
                }
                else
                {
                    if (entry.ShuntingDirection == WindowKeyNavigationDirection.None)
                        buffer.Add('_');
                    else
                        buffer.Add('?');
                }
            }
            buffer.Add('\n');
        }
        ZenmevelDebugging.ZenmevelDebugLog(buffer.ToString(), Verbosity.Silent);
    }

    public bool GetControlExistsInDirectionWithoutWrappingAround(WindowKeyNavigationDirection Direction)
    {
        // Negates the wrap flag of a dry-run move, and the dry run leaves the cursor where it was.
        return !HelperActuallyDoCursorMovement(Direction, true);
    }
}
