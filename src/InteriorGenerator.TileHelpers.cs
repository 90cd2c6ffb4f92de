/*
 * Reads, tests and writes the generator's grid of stamp cells, and turns runs of matching cells
 * into multi-tile map tiles. A cell is reached in one of two ways: by column and row, through the
 * row start offsets in MapGridIndexesByRow into MapGrid, or by following the neighbour links
 * (CellToLeft, CellToRight, CellAbove, CellBelow) from a starting cell. The plain setters write
 * only into cells still holding NotYetDefined, and a DefinitelySet flag turns that into an
 * overwrite. The match tests compare a cell's Variable against a list of values, and an off-grid
 * cell counts as a non-match unless TreatOffChunkAsMatch says otherwise.
 * CopyMapGridToOldAndCreateNewSize keeps the previous grid in oldMapGrid, which GetOldTile then
 * reads using the old width.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public partial class InteriorGenerator {
    #region Helpers
    /// <summary>
    /// The early return means only the topmost or leftmost cell of a pair writes anything. A pair
    /// writes both of its cells, and the second cell is given an offset that points back to the
    /// first. A cell with no matching partner writes a single half tile: Half_Rotation0 when a
    /// wall-type cell sits to its left or right, otherwise Half_Rotation90.
    /// </summary>
    private void Helper_SetPotentialTwoTileMapTiles(ChunkScriptStampCell Cell, MissionMapDefinition mapDefinition, WorldMapTileType Half_Rotation0, WorldMapTileType Half_Rotation90, WorldMapTileType Rotation0, WorldMapTileType Rotation90) {
        if (TileMatches(Cell.CellAbove, Cell.Variable) ||
            TileMatches(Cell.CellToLeft, Cell.Variable))
            return;
        // Below is tested before right, so a cell whose neighbours below and to the right both
        // match becomes a vertical pair. When the right neighbour gets its own call, it returns
        // early because the cell to its left matches, so it receives no tile from that call.
        if (TileMatches(Cell.CellBelow, Cell.Variable)) {
            mapDefinition.SetTileAtPoint(Cell.X, Cell.Y, Rotation90);
            // The lower cell carries offset (0,-1), one row up to the top cell of the pair. In the
            // horizontal branch the right cell carries (-1,0) in the same way.
            mapDefinition.SetTileAtPoint(Cell.CellBelow.X, Cell.CellBelow.Y, Rotation90, ZenmevelPoint.Create(0, -1));
        } else if (TileMatches(Cell.CellToRight, Cell.Variable)) {
            mapDefinition.SetTileAtPoint(Cell.X, Cell.Y, Rotation0);
            mapDefinition.SetTileAtPoint(Cell.CellToRight.X, Cell.CellToRight.Y, Rotation0, ZenmevelPoint.Create(-1, 0));
        } else if (TileMatches(Cell.CellToRight, SolidWall, WallBorder1, WallBorder2, WallBorder3) ||
                   TileMatches(Cell.CellToLeft, SolidWall, WallBorder1, WallBorder2, WallBorder3)) {
            mapDefinition.SetTileAtPoint(Cell.X, Cell.Y, Half_Rotation0);
        } else {
            mapDefinition.SetTileAtPoint(Cell.X, Cell.Y, Half_Rotation90);
        }
    }
    /// <summary>
    /// As with the two-tile helper, only the top or left end of a Blockade run places tiles. Each
    /// later cell writes its offset back to that end cell: the cell three to the right gets (-3,0),
    /// and the cell five below gets (0,-5). The run length is measured only by probing Blockade at
    /// distances 2, 4 and 6, never at the odd distances in between.
    /// </summary>
    private void Helper_SetBlockade(ChunkScriptStampCell Cell, MissionMapDefinition mapDefinition, MersenneTwister Random) {
        if (TileMatches(Cell.CellAbove, Blockade) ||
            TileMatches(Cell.CellToLeft, Blockade))
            return;
        // Neither the right nor the lower neighbour is Blockade, so this is a lone cell. A side
        // neighbour of EmptyFloor picks the hallway variants, and otherwise the room variants are
        // used. Either way the random generator picks one of the two numbered variants with a coin
        // flip.
        if (!(TileMatches(Cell.CellBelow, Blockade) ||
              TileMatches(Cell.CellToRight, Blockade))) {
            //not a two or six tile unit
            if (TileMatches(Cell.CellToRight, EmptyFloor) ||
                TileMatches(Cell.CellToLeft, EmptyFloor)) {
                //hallway
                mapDefinition.SetTileAtPoint(Cell.X, Cell.Y, Random.NextBool() ? WorldMapTileType.Traversable_Hallway_BlockadedSouth1 : WorldMapTileType.Traversable_Hallway_BlockadedSouth2);
            } else {
                //room
                mapDefinition.SetTileAtPoint(Cell.X, Cell.Y, Random.NextBool() ? WorldMapTileType.Traversable_Room_BlockadedSouth1 : WorldMapTileType.Traversable_Room_BlockadedSouth2);
            }
        } else if (TileMatches(Cell.CellToRight, Blockade)) {
            // The probe walks two cells right. A missing cell counts as a non-match, so a pair at
            // the right edge of the grid still takes the two-tile branch. Example: Blockade at +1
            // and +2 but not at +4 takes the next branch and writes four cells, 0 through +3.
            // Blockade at +2, +4 and +6 matches none of the branches, so nothing is written.
            if (!TileMatches(Cell, 2, 0, Blockade)) {
                //two tile item
                mapDefinition.SetTileAtPoint(Cell.X, Cell.Y, WorldMapTileType.Blockade_TwoTile_Rotation0);
                mapDefinition.SetTileAtPoint(Cell.CellToRight.X, Cell.CellToRight.Y, WorldMapTileType.Blockade_TwoTile_Rotation0, ZenmevelPoint.Create(-1, 0));
            } else if (!TileMatches(Cell, 4, 0, Blockade)) {
                //six tile item
                WorldMapTileType type = Random.NextBool() ? WorldMapTileType.Blockade_Six_TopLeft3Tiles : WorldMapTileType.Blockade_Six_TopLeft5Tiles;
                // The variant is drawn once and reused, so all four cells of the item share the
                // same tile type.
                mapDefinition.SetTileAtPoint(Cell.X, Cell.Y, type);
                mapDefinition.SetTileAtPoint(Cell.CellToRight.X, Cell.CellToRight.Y, type, ZenmevelPoint.Create(-1, 0));
                mapDefinition.SetTileAtPoint(Cell.CellToRight.CellToRight.X, Cell.CellToRight.CellToRight.Y, type, ZenmevelPoint.Create(-2, 0));
                mapDefinition.SetTileAtPoint(Cell.CellToRight.CellToRight.CellToRight.X, Cell.CellToRight.CellToRight.CellToRight.Y, type, ZenmevelPoint.Create(-3, 0));
            } else if (!TileMatches(Cell, 6, 0, Blockade)) {
                //six tile item
                mapDefinition.SetTileAtPoint(Cell.X, Cell.Y, WorldMapTileType.Blockade_SixTile_Rotation0);
                // This branch is reached when Blockade is present at +2 and +4 but not at +6. It
                // writes six consecutive cells to the right, with offsets from 0 down to -5.
                mapDefinition.SetTileAtPoint(Cell.CellToRight.X, Cell.CellToRight.Y, WorldMapTileType.Blockade_SixTile_Rotation0, ZenmevelPoint.Create(-1, 0));
                mapDefinition.SetTileAtPoint(Cell.CellToRight.CellToRight.X, Cell.CellToRight.CellToRight.Y, WorldMapTileType.Blockade_SixTile_Rotation0, ZenmevelPoint.Create(-2, 0));
                mapDefinition.SetTileAtPoint(Cell.CellToRight.CellToRight.CellToRight.X, Cell.CellToRight.CellToRight.CellToRight.Y, WorldMapTileType.Blockade_SixTile_Rotation0, ZenmevelPoint.Create(-3, 0));
                mapDefinition.SetTileAtPoint(Cell.CellToRight.CellToRight.CellToRight.CellToRight.X, Cell.CellToRight.CellToRight.CellToRight.CellToRight.Y, WorldMapTileType.Blockade_SixTile_Rotation0, ZenmevelPoint.Create(-4, 0));
                mapDefinition.SetTileAtPoint(Cell.CellToRight.CellToRight.CellToRight.CellToRight.CellToRight.X, Cell.CellToRight.CellToRight.CellToRight.CellToRight.CellToRight.Y, WorldMapTileType.Blockade_SixTile_Rotation0, ZenmevelPoint.Create(-5, 0));
            }
        } else if (TileMatches(Cell.CellBelow, Blockade)) {
            // This is the vertical counterpart of the horizontal branch above. It uses the same
            // probes at distances 2, 4 and 6, now going downward, and the offsets point up toward
            // the top cell.
            if (!TileMatches(Cell, 0, 2, Blockade)) {
                //two tile item
                mapDefinition.SetTileAtPoint(Cell.X, Cell.Y, WorldMapTileType.Blockade_TwoTile_Rotation90);
                mapDefinition.SetTileAtPoint(Cell.CellBelow.X, Cell.CellBelow.Y, WorldMapTileType.Blockade_TwoTile_Rotation90, ZenmevelPoint.Create(0, -1));
            } else if (!TileMatches(Cell, 0, 4, Blockade)) {
                //six tile item
                WorldMapTileType type = Random.NextBool() ? WorldMapTileType.Blockade_Six_TopLeft3Tiles_Rotate90 : WorldMapTileType.Blockade_Six_TopLeft5Tiles_Rotate90;
                mapDefinition.SetTileAtPoint(Cell.X, Cell.Y, type);
                mapDefinition.SetTileAtPoint(Cell.CellBelow.X, Cell.CellBelow.Y, type, ZenmevelPoint.Create(0, -1));
                mapDefinition.SetTileAtPoint(Cell.CellBelow.CellBelow.X, Cell.CellBelow.CellBelow.Y, type, ZenmevelPoint.Create(0, -2));
                mapDefinition.SetTileAtPoint(Cell.CellBelow.CellBelow.CellBelow.X, Cell.CellBelow.CellBelow.CellBelow.Y, type, ZenmevelPoint.Create(0, -3));
            } else if (!TileMatches(Cell, 0, 6, Blockade)) {
                //six tile item
                mapDefinition.SetTileAtPoint(Cell.X, Cell.Y, WorldMapTileType.Blockade_SixTile_Rotation90);
                mapDefinition.SetTileAtPoint(Cell.CellBelow.X, Cell.CellBelow.Y, WorldMapTileType.Blockade_SixTile_Rotation90, ZenmevelPoint.Create(0, -1));
                mapDefinition.SetTileAtPoint(Cell.CellBelow.CellBelow.X, Cell.CellBelow.CellBelow.Y, WorldMapTileType.Blockade_SixTile_Rotation90, ZenmevelPoint.Create(0, -2));
                mapDefinition.SetTileAtPoint(Cell.CellBelow.CellBelow.CellBelow.X, Cell.CellBelow.CellBelow.CellBelow.Y, WorldMapTileType.Blockade_SixTile_Rotation90, ZenmevelPoint.Create(0, -3));
                mapDefinition.SetTileAtPoint(Cell.CellBelow.CellBelow.CellBelow.CellBelow.X, Cell.CellBelow.CellBelow.CellBelow.CellBelow.Y, WorldMapTileType.Blockade_SixTile_Rotation90, ZenmevelPoint.Create(0, -4));
                mapDefinition.SetTileAtPoint(Cell.CellBelow.CellBelow.CellBelow.CellBelow.CellBelow.X, Cell.CellBelow.CellBelow.CellBelow.CellBelow.CellBelow.Y, WorldMapTileType.Blockade_SixTile_Rotation90, ZenmevelPoint.Create(0, -5));
            }
        }
    }

    #endregion
    #region Cell list helpers
    /// <summary>
    /// Builds the rectangle that covers every listed cell by uniting a 1x1 rectangle for each cell.
    /// An empty list returns ZenmevelRectangle.AllZerosInstance unchanged.
    /// </summary>
    private static ZenmevelRectangle Helper_GetRectangleCircumscribingCellList(List<ChunkScriptStampCell> cellList) {
        ZenmevelRectangle a = ZenmevelRectangle.AllZerosInstance;
        for (int i = 0; i < cellList.Count; i++) {
            ZenmevelRectangle check = ZenmevelRectangle.Create(cellList[i].X, cellList[i].Y, 1, 1);
            // The first cell replaces the starting value instead of being united with it. That way
            // the AllZerosInstance placeholder never becomes part of the result.
            if (i == 0)
                a = check;
            else
                a = a.GetUnionWith(check);
        }
        return a;
    }
    #endregion
    #region Initialization and Getters and Setters
    /// <summary>
    /// Returns whether this index either isn't here, or is here and has data.
    /// </summary>
    private bool GetHasBeenDefined(int Col, int Row) {
        // A position outside the current bounds reports true ("defined"), so callers that look for
        // unfilled cells pass over it.
        if (Col < 0 || Row < 0 || Col >= CurrentWidth || Row >= CurrentHeight)
            return true;
        // MapGridIndexesByRow gives the list index where each row starts. The second bounds check
        // covers a MapGrid list that is shorter than that table implies.
        int index = MapGridIndexesByRow[Row] + Col;
        if (index < 0 || index >= this.MapGrid.Count)
            return true;
        return !(this.MapGrid[index].Variable == NotYetDefined);
    }
    public void CopyMapGridToOldAndCreateNewSize(int NewWidth, int NewHeight) {
        // The old list is kept by reference before MapGrid is replaced with an empty list.
        // GetOldTile reads it afterwards.
        this.oldMapGrid = this.MapGrid;
        this.MapGrid = new List<ChunkScriptStampCell>();
        this.CurrentWidth = NewWidth;
        this.CurrentHeight = NewHeight;
        InitializeMapToCurrentSize();
    }
    /// <summary>
    /// Returns the cell from OLD map data, which is used when we have create a new MapGrid
    /// with copies of the old map data.  The OLD cell can be modified freely without
    /// affecting the new data.
    /// </summary>
    private ChunkScriptStampCell GetOldTile(int Col, int Row, int OldWidth, int OldHeight) {
        // A null oldMapGrid gives null, just as an out-of-bounds position does.
        if (Col < 0 || Row < 0 || Col >= OldWidth || Row >= OldHeight || this.oldMapGrid == null)
            return null;
        // The index is computed row by row from the width passed in, not from MapGridIndexesByRow,
        // which is used for the current grid. Example: with OldWidth 10, column 3 of row 2 is
        // index 23.
        int index = Row * OldWidth + Col;
        if (index < 0 || index >= this.oldMapGrid.Count)
            return null;
        return this.oldMapGrid[index];
    }

    /// <summary>
    /// This is a fairly specialized helper method, designed to have us just do
    /// the lookup to grid index on a bunch of things that might match against
    /// the given grid number.
    /// </summary>
    private bool DoesTileMatchGroupNumber(ChunkScriptStampCell StartingCell, int XOffset, int YOffset, int GroupNumber) {
        // If the offset walk runs off the grid, the result is false, never a match.
        ChunkScriptStampCell cell = this.GetTile(StartingCell, XOffset, YOffset);
        if (cell == null) return false;
        return (cell.GroupNumber == GroupNumber);
    }
    private ChunkScriptStampCell GetTileByIndex(int Col, int Row) {
        // This uses the same bounds and index checks as GetHasBeenDefined, but an invalid position
        // gives null here instead of true.
        if (Col < 0 || Row < 0 || Col >= CurrentWidth || Row >= CurrentHeight)
            return null;
        int index = MapGridIndexesByRow[Row] + Col;
        if (index < 0 || index >= this.MapGrid.Count)
            return null;
        return this.MapGrid[index];
    }
    /// <summary>
    /// Walks the horizontal offset first and then the vertical one, one neighbour link per step,
    /// and returns null as soon as a link is missing. Example: offset (-2, 1) goes left twice and
    /// then down once.
    /// </summary>
    private ChunkScriptStampCell GetTile(ChunkScriptStampCell StartingCell, int XOffset, int YOffset) {
        if (StartingCell == null)
            return null;
        ChunkScriptStampCell cell = StartingCell;
        while (XOffset < 0) {
            cell = cell.CellToLeft;
            XOffset++;
            if (cell == null)
                return null;
        }
        while (XOffset > 0) {
            cell = cell.CellToRight;
            XOffset--;
            if (cell == null)
                return null;
        }
        while (YOffset < 0) {
            cell = cell.CellAbove;
            YOffset++;
            if (cell == null)
                return null;
        }
        while (YOffset > 0) {
            cell = cell.CellBelow;
            YOffset--;
            if (cell == null)
                return null;
        }
        return cell;
    }
    private void SetTileByIndex(int Col, int Row, ChunkScriptVariable Data) {
        SetTileByIndex(Col, Row, Data, false);
    }
    /// <summary>
    /// A non-forced write changes only a cell that still holds NotYetDefined. With DefinitelySet,
    /// any existing value is overwritten. A position off the grid does nothing.
    /// </summary>
    private void SetTileByIndex(int Col, int Row, ChunkScriptVariable Data, bool DefinitelySet) {
        ChunkScriptStampCell cell = GetTileByIndex(Col, Row);
        if (cell == null) return;
        if (!DefinitelySet && (cell.Variable != NotYetDefined))
            return;
        cell.Variable = Data;
    }
    private void SetTile(ChunkScriptStampCell StartingCell, int XOffset, int YOffset, ChunkScriptVariable Data) {
        SetTile(StartingCell, XOffset, YOffset, Data, false);
    }
    private void SetTile(ChunkScriptStampCell StartingCell, int XOffset, int YOffset, ChunkScriptVariable Data, bool DefinitelySet) {
        // The target is found by walking neighbour links. Missing links, or a null start cell,
        // make this a silent no-op.
        ChunkScriptStampCell cell = GetTile(StartingCell, XOffset, YOffset);
        if (cell == null) return;
        if (!DefinitelySet && (cell.Variable != NotYetDefined))
            return;
        cell.Variable = Data;
    }
    private void SetTile(ChunkScriptStampCell Cell, ChunkScriptVariable Data) {
        SetTile(Cell, Data, false);
    }
    private void SetTile(ChunkScriptStampCell Cell, ChunkScriptVariable Data, bool DefinitelySet) {
        if (Cell == null) return;
        // This uses the same rule as the index version: existing data is kept unless DefinitelySet
        // is true.
        if (!DefinitelySet && (Cell.Variable != NotYetDefined))
            return;
        Cell.Variable = Data;
    }
    private void SetTileToBackSolidWallWall(ChunkScriptStampCell Cell) {
        // Forced write: this replaces whatever the cell already holds with SolidWall.
        SetTile(Cell, SolidWall, true);
    }
    #endregion
    #region Searching methods
    /// <summary>
    /// Starts at the offset cell and takes one step per iteration in the direction given by the
    /// signs of ColChange and RowChange, so their sizes do not matter. Passing both lets it move
    /// diagonally. It returns true on reaching a cell that belongs to another group. It returns
    /// false on reaching the grid edge, or a cell inside the group that is not of the listed types.
    /// </summary>
    private bool TileInLineMatchesUntilGroupNumberChanges(ChunkScriptStampCell StartingCell, int XOffset, int YOffset, int ColChange, int RowChange, int GroupNumber, params ChunkScriptVariable[] DataTypes) {
        bool ok = false;
        ChunkScriptStampCell cell = GetTile(StartingCell, XOffset, YOffset);
        while (true) {
            ok = false;
            if (cell == null)
                return false;
            // A negative GroupNumber is treated as still inside the group. The group test runs
            // before the type test, so the first cell outside the group does not have to match.
            if (cell.GroupNumber != GroupNumber && cell.GroupNumber >= 0)  //means we've left our group
                return true;
            ChunkScriptVariable type = cell.Variable;
            for (int i = 0; i < DataTypes.Length; i++) {
                if (type == DataTypes[i]) { ok = true; break; }
            }
            if (!ok)
                return false;
            if (ColChange > 0)
                cell = cell.CellToRight;
            else if (ColChange < 0)
                cell = cell.CellToLeft;
            if (RowChange > 0)
                cell = cell.CellBelow;
            else if (RowChange < 0)
                cell = cell.CellAbove;
        }
    }
    /// <summary>
    /// Returns the topmost tile in a column that matches the types provided.  Start of search must be a valid row.
    /// </summary>
    private ChunkScriptStampCell GetTopmostTileOfTypesInColumn(int Col, int StartOfSearch, bool DisallowIfAtTopOfSearchOrHasMatchAbove, params ChunkScriptVariable[] DataTypes) {
        // With the flag set, hasMatchAbove starts as true, so matches found before any
        // non-matching row are skipped. Once a non-match has been seen, the flag stays false.
        // Example: rows M, M, N, M from StartOfSearch return the last row with the flag set, and
        // the first row without it.
        bool hasMatchAbove = true;
        for (int row = StartOfSearch; row < this.CurrentHeight; row++) {
            if (TileMatchesByIndex(Col, row, DataTypes)) {
                if (!DisallowIfAtTopOfSearchOrHasMatchAbove || !hasMatchAbove) {
                    return GetTileByIndex(Col, row);
                }
            } else {
                hasMatchAbove = false;
            }
        }
        return null;
    }
    /// <summary>
    /// Returns the topmost tile in a column that does NOT match the types provided.
    /// </summary>
    private ChunkScriptStampCell GetTopmostTileNotOfTypesInColumn(int Col, params ChunkScriptVariable[] DataTypes) {
        // A column outside the grid makes the first row count as a non-match. GetTileByIndex then
        // returns null for it.
        for (int row = 0; row < this.CurrentHeight; row++) {
            if (!TileMatchesByIndex(Col, row, DataTypes)) {
                return GetTileByIndex(Col, row);
            }
        }
        return null;
    }

    private bool TileHasWorkingBoolAsFalse(ChunkScriptStampCell StartingCell, int XOffset, int YOffset) {
        ChunkScriptStampCell cell = GetTile(StartingCell, XOffset, YOffset);
        // A missing cell reports false. The method is true only for an existing cell whose
        // WorkingBool is false.
        return (cell != null && !cell.WorkingBool);
    }
    /// <summary>
    /// Works the same as the other TileMatches, but is optimized for cells that are referred to by index, not by
    /// their objects.
    /// </summary>
    private bool TileMatchesByIndex(int Col, int Row, params ChunkScriptVariable[] DataTypes) {
        return TileMatchesByIndex(Col, Row, false, DataTypes);
    }
    /// <summary>
    /// Works the same as the other TileMatches, but is optimized for cells that are referred to by index, not by
    /// their objects.
    /// </summary>
    private bool TileMatchesByIndex(int Col, int Row, bool TreatOffChunkAsMatch, params ChunkScriptVariable[] DataTypes) {
        ChunkScriptStampCell cell = GetTileByIndex(Col, Row);
        // A position outside the grid returns the flag instead of looking at any data.
        if (cell == null) return TreatOffChunkAsMatch;
        ChunkScriptVariable vType = cell.Variable;
        for (int i = 0; i < DataTypes.Length; i++) {
            if (vType == DataTypes[i])
                return true;
        }
        return false;
    }
    private bool TileMatches(ChunkScriptStampCell Cell, params ChunkScriptVariable[] DataTypes) {
        // A null cell never matches, and an empty DataTypes list makes every cell fail.
        if (Cell == null) return false;
        ChunkScriptVariable vType = Cell.Variable;
        for (int i = 0; i < DataTypes.Length; i++) {
            if (vType == DataTypes[i])
                return true;
        }
        return false;
    }
    private bool TileMatches(ChunkScriptStampCell Cell, bool TreatOffChunkAsMatch, params ChunkScriptVariable[] DataTypes) {
        if (Cell == null) return TreatOffChunkAsMatch;
        ChunkScriptVariable vType = Cell.Variable;
        for (int i = 0; i < DataTypes.Length; i++) {
            if (vType == DataTypes[i])
                return true;
        }
        return false;
    }
    private bool TileMatches(ChunkScriptStampCell StartingCell, int XOffset, int YOffset, params ChunkScriptVariable[] DataTypes) {
        return TileMatches(StartingCell, XOffset, YOffset, false, DataTypes);
    }
    private bool TileMatches(ChunkScriptStampCell StartingCell, int XOffset, int YOffset, bool TreatOffChunkAsMatch, params ChunkScriptVariable[] DataTypes) {
        // Only the cell at the end of the walk is compared; the cells passed on the way are not.
        // Any missing link along the walk returns TreatOffChunkAsMatch.
        if (StartingCell == null) return TreatOffChunkAsMatch;
        ChunkScriptStampCell cell = StartingCell;
        while (XOffset < 0) {
            cell = cell.CellToLeft;
            XOffset++;
            if (cell == null) return TreatOffChunkAsMatch;
        }
        while (XOffset > 0) {
            cell = cell.CellToRight;
            XOffset--;
            if (cell == null) return TreatOffChunkAsMatch;
        }
        while (YOffset < 0) {
            cell = cell.CellAbove;
            YOffset++;
            if (cell == null) return TreatOffChunkAsMatch;
        }
        while (YOffset > 0) {
            cell = cell.CellBelow;
            YOffset--;
            if (cell == null) return TreatOffChunkAsMatch;
        }
        if (cell == null) return TreatOffChunkAsMatch;
        ChunkScriptVariable vType = cell.Variable;
        for (int i = 0; i < DataTypes.Length; i++) {
            if (vType == DataTypes[i])
                return true;
        }
        return false;
    }
    private bool TileRangeAllMatches(int MinCol, int MaxCol, int MinRow, int MaxRow, params ChunkScriptVariable[] DataTypes) {
        // Both bounds are inclusive. Any off-grid position in the range returns false, because
        // this overload treats off-grid cells as non-matching. A range with Min greater than Max
        // loops zero times and returns true.
        for (int row = MinRow; row <= MaxRow; row++) {
            for (int col = MinCol; col <= MaxCol; col++) {
                if (!TileMatchesByIndex(col, row, DataTypes))
                    return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Note that this includes the starting tile itself
    /// </summary>
    private bool TileRangeAllMatches(ChunkScriptStampCell Cell, int MinOffsetX, int MaxOffsetX, int MinOffsetY, int MaxOffsetY, params ChunkScriptVariable[] DataTypes) {
        // The offsets are relative to Cell and inclusive. For example, -1..1 on both axes tests a
        // 3x3 block centred on Cell, reaching each cell through neighbour links.
        for (int row = MinOffsetY; row <= MaxOffsetY; row++) {
            for (int col = MinOffsetX; col <= MaxOffsetX; col++) {
                if (!TileMatches(Cell, col, row, DataTypes))
                    return false;
            }
        }
        return true;
    }
    private bool TileRangeAnyMatches(int MinCol, int MaxCol, int MinRow, int MaxRow, params ChunkScriptVariable[] DataTypes) {
        // This is the any-match counterpart. Off-grid positions never count, and an empty range
        // returns false.
        for (int row = MinRow; row <= MaxRow; row++) {
            for (int col = MinCol; col <= MaxCol; col++) {
                if (TileMatchesByIndex(col, row, DataTypes))
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true if the sent cell is adjacent (orthogonally) to any of the sent cell matches, or false otherwise
    /// </summary>
    private bool TileAdjacentTo(ChunkScriptStampCell Cell, params ChunkScriptVariable[] DataTypes) {
        if (Cell == null) return false;
        if (TileMatches(Cell.CellAbove, DataTypes)) return true;
        if (TileMatches(Cell.CellBelow, DataTypes)) return true;
        if (TileMatches(Cell.CellToLeft, DataTypes)) return true;
        if (TileMatches(Cell.CellToRight, DataTypes)) return true;
        return false;
    }

    /// <summary>
    /// In WorkingCells2, fills all the cells that MATCH the given data type as they are adjacent to the given cell.
    /// Won't add those outside of the given bounds.
    /// </summary>
    private void FillMatchingTilesAdjacentToInWorkingCells2(ChunkScriptStampCell Cell, int MinX, int MaxX, int MinY, params ChunkScriptVariable[] DataTypes) {
        // Each call clears the shared workingCells2 list before refilling it, so callers must use
        // the result before making another call. MinX, MaxX and MinY limit the left, right and
        // upward neighbours. The neighbour below is added whenever it exists and matches.
        workingCells2.Clear();
        if (Cell.X - 1 >= MinX && TileMatches(Cell.CellToLeft, DataTypes)) workingCells2.Add(Cell.CellToLeft);
        if (Cell.X + 1 <= MaxX && TileMatches(Cell.CellToRight, DataTypes)) workingCells2.Add(Cell.CellToRight);
        if (Cell.Y - 1 >= MinY && TileMatches(Cell.CellAbove, DataTypes)) workingCells2.Add(Cell.CellAbove);
        if (TileMatches(Cell.CellBelow, DataTypes)) workingCells2.Add(Cell.CellBelow);
    }

    /// <summary>
    /// Returns true if the sent cell is fully surrounded orthogonally (not at an angle, e.g. too) by any of the sent data matches
    /// </summary>
    private bool TileAdjacentToOnAllSides(ChunkScriptStampCell Cell, bool TreatOffChunkAsMatch, params ChunkScriptVariable[] DataTypes) {
        // Cell must not be null here, because its links are read directly. Each of the four sides
        // must match, and off-grid sides count according to TreatOffChunkAsMatch.
        if (!TileMatches(Cell.CellAbove, TreatOffChunkAsMatch, DataTypes)) return false;
        if (!TileMatches(Cell.CellBelow, TreatOffChunkAsMatch, DataTypes)) return false;
        if (!TileMatches(Cell.CellToLeft, TreatOffChunkAsMatch, DataTypes)) return false;
        if (!TileMatches(Cell.CellToRight, TreatOffChunkAsMatch, DataTypes)) return false;
        return true;
    }

    /// <summary>
    /// Returns true if the sent cell is fully surrounded orthogonally (not at an angle, e.g. too), or at angles, by any of the sent data matches
    /// </summary>
    private bool TileAdjacentToOnSixSides(ChunkScriptStampCell Cell, bool TreatOffChunkAsMatch, params ChunkScriptVariable[] DataTypes) {
        // Requires all eight surrounding cells to match: the four orthogonal neighbours plus the
        // four diagonals reached through offset walks.
        if (!TileMatches(Cell.CellAbove, TreatOffChunkAsMatch, DataTypes)) return false;
        if (!TileMatches(Cell.CellBelow, TreatOffChunkAsMatch, DataTypes)) return false;
        if (!TileMatches(Cell.CellToLeft, TreatOffChunkAsMatch, DataTypes)) return false;
        if (!TileMatches(Cell.CellToRight, TreatOffChunkAsMatch, DataTypes)) return false;
        if (!TileMatches(Cell, -1, -1, TreatOffChunkAsMatch, DataTypes)) return false;
        if (!TileMatches(Cell, -1, 1, TreatOffChunkAsMatch, DataTypes)) return false;
        if (!TileMatches(Cell, 1, -1, TreatOffChunkAsMatch, DataTypes)) return false;
        if (!TileMatches(Cell, 1, 1, TreatOffChunkAsMatch, DataTypes)) return false;
        return true;
    }

    /// <summary>
    /// Returns true if the sent cell is fully surrounded on three sides orthogonally (not at an angle, e.g. too) by any of the sent data matches
    /// </summary>
    private bool TileAdjacentToOnThreeSides(ChunkScriptStampCell Cell, bool TreatOffChunkAsMatch, params ChunkScriptVariable[] DataTypes) {
        // Returns false once a second side fails. Three matching sides pass, and so do four.
        // Example: a miss above followed by a miss to the left returns false at the left check.
        int missed = 0;
        if (!TileMatches(Cell.CellAbove, TreatOffChunkAsMatch, DataTypes)) missed++;
        if (!TileMatches(Cell.CellBelow, TreatOffChunkAsMatch, DataTypes)) {
            missed++;
            if (missed > 1)
                return false;
        }
        if (!TileMatches(Cell.CellToLeft, TreatOffChunkAsMatch, DataTypes)) {
            missed++;
            if (missed > 1)
                return false;
        }
        if (!TileMatches(Cell.CellToRight, TreatOffChunkAsMatch, DataTypes)) {
            missed++;
            if (missed > 1)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Returns true if the sent cell is adjacent to any of the sent data matches on ANY of the six sides, but not necessarily all 6
    /// </summary>
    private bool TileAdjacentToOnAnyOfSixSides(ChunkScriptStampCell Cell, params ChunkScriptVariable[] DataTypes) {
        // Returns true on the first match among the eight surrounding cells. Off-grid neighbours
        // never count.
        if (Cell == null) return false;
        if (TileMatches(Cell.CellAbove, DataTypes)) return true;
        if (TileMatches(Cell.CellBelow, DataTypes)) return true;
        if (TileMatches(Cell.CellToLeft, DataTypes)) return true;
        if (TileMatches(Cell.CellToRight, DataTypes)) return true;
        if (TileMatches(Cell, -1, -1, DataTypes)) return true;
        if (TileMatches(Cell, -1, 1, DataTypes)) return true;
        if (TileMatches(Cell, 1, -1, DataTypes)) return true;
        if (TileMatches(Cell, 1, 1, DataTypes)) return true;
        return false;
    }
    /// <summary>
    /// If TreatOffChunkAsMatch is false, then off chunk values count as non-matching things.  Otherwise they'll count as matches, so if you're checking for a specific thing
    /// that you don't want adjacent to, you'll want to make TreatOffChunkAsMatch false.
    /// </summary>
    private bool TileAdjacentToAnythingElseOnAnyOfSixSides(ChunkScriptStampCell Cell, bool TreatOffChunkAsMatch, params ChunkScriptVariable[] DataTypesToNotMatch) {
        // Returns true as soon as any of the eight surrounding cells is outside the list. With
        // TreatOffChunkAsMatch false, a cell on the grid edge therefore always returns true.
        if (!TileMatches(Cell.CellAbove, TreatOffChunkAsMatch, DataTypesToNotMatch)) return true;
        if (!TileMatches(Cell.CellBelow, TreatOffChunkAsMatch, DataTypesToNotMatch)) return true;
        if (!TileMatches(Cell.CellToLeft, TreatOffChunkAsMatch, DataTypesToNotMatch)) return true;
        if (!TileMatches(Cell.CellToRight, TreatOffChunkAsMatch, DataTypesToNotMatch)) return true;
        if (!TileMatches(Cell, -1, -1, TreatOffChunkAsMatch, DataTypesToNotMatch)) return true;
        if (!TileMatches(Cell, -1, 1, TreatOffChunkAsMatch, DataTypesToNotMatch)) return true;
        if (!TileMatches(Cell, 1, -1, TreatOffChunkAsMatch, DataTypesToNotMatch)) return true;
        if (!TileMatches(Cell, 1, 1, TreatOffChunkAsMatch, DataTypesToNotMatch)) return true;
        return false;
    }
    #endregion
    #region High-level batch replacement functions
    public void SetColumn(int Col, ChunkScriptVariable Data, bool DefinitelySet) {
        // Each row goes through SetTileByIndex, so without DefinitelySet only the undefined cells
        // in the column change.
        for (int i = 0; i < this.CurrentHeight; i++)
            SetTileByIndex(Col, i, Data, DefinitelySet);
    }
    public void SetColumnMirroredX(int Col, ChunkScriptVariable Data) {
        // Each row writes both the column and its mirror, CurrentWidth-1-Col, using non-forced
        // writes.
        for (int i = 0; i < this.CurrentHeight; i++)
            SetTileMirroredX(Col, i, Data);
    }
    public void SetColumnBelowRow(int Col, int Row, ChunkScriptVariable Data, bool DefinitelySet) {
        // Row itself is included, and the writes continue down to the last row.
        for (int i = Row; i < this.CurrentHeight; i++)
            SetTileByIndex(Col, i, Data, DefinitelySet);
    }
    public void SetColumnBelowRowIfMatches(int Col, int Row, ChunkScriptVariable Data, bool DefinitelySet, params ChunkScriptVariable[] DataToMatch) {
        ChunkScriptStampCell cell = null;
        // The match test runs before the write. A non-forced write changes only NotYetDefined
        // cells, so with DefinitelySet false, DataToMatch must include NotYetDefined for anything
        // to change.
        for (int i = Row; i < this.CurrentHeight; i++) {
            cell = GetTileByIndex(Col, i);
            if (TileMatches(cell, DataToMatch))
                SetTile(cell, Data, DefinitelySet);
        }
    }
    public void SetColumnAboveRow(int Col, int Row, ChunkScriptVariable Data, bool DefinitelySet) {
        // The range is rows 0 through Row-1, so Row itself is left unchanged.
        for (int i = 0; i < Row; i++)
            SetTileByIndex(Col, i, Data, DefinitelySet);
    }
    /// <summary>
    /// Sets ALL tiles in the given column to DataToSet if they'd match DataToReplace.  Will work on tiles with non-invalid data too.
    /// SkipCaringAboutMatches will cause it to be an unconditional set on all tiles in a column.
    /// </summary>
    public void ReplaceAllTilesInColumn(int Col, ChunkScriptVariable DataToReplace, ChunkScriptVariable DataToSet, bool SkipCaringAboutMatches) {
        // Matching cells are always overwritten, because the write is forced, whatever they held
        // before.
        for (int i = 0; i < this.CurrentHeight; i++) {
            if (SkipCaringAboutMatches || TileMatchesByIndex(Col, i, DataToReplace))
                SetTileByIndex(Col, i, DataToSet, true);
        }
    }
    /// <summary>
    /// Sets ALL tiles in the given row to DataToSet if they'd match DataToReplace.  Will work on tiles with non-invalid data too.
    /// SkipCaringAboutMatches will cause it to be an unconditional set on all tiles in a row.
    /// </summary>
    public void ReplaceAllTilesInRow(int Row, ChunkScriptVariable DataToReplace, ChunkScriptVariable DataToSet, bool SkipCaringAboutMatches) {
        // This works like the column version, applied across every column of one row.
        for (int i = 0; i < this.CurrentWidth; i++) {
            if (SkipCaringAboutMatches || TileMatchesByIndex(i, Row, DataToReplace))
                SetTileByIndex(i, Row, DataToSet, true);
        }
    }
    public void SetAllTiles(ChunkScriptVariable Data) {
        ChunkScriptStampCell cell;
        // The writes are non-forced, so only cells still holding NotYetDefined are filled.
        for (int i = 0; i < this.MapGrid.Count; i++) {
            cell = this.MapGrid[i];
            SetTile(cell, Data);
        }
    }
    public void SetRow(int Row, ChunkScriptVariable Data, bool DefinitelySet) {
        // Every column of the row goes through SetTileByIndex and follows the same DefinitelySet
        // rule.
        for (int i = 0; i < this.CurrentWidth; i++)
            SetTileByIndex(i, Row, Data, DefinitelySet);
    }
    /// <summary>
    /// Supports a custom alternative Y mirror value.
    /// </summary>
    public void SetTileMirroredXY(int Col, int Row, int YMirrorBottomOffset, ChunkScriptVariable Data, ChunkScriptVariable AlternateYData) {
        // Writes up to four cells: the position and its horizontal mirror, and the same pair on
        // the mirrored row. Example: with height 20, row 2 and offset 1, the mirrored row is 16.
        // With width 12, column 3 mirrors to column 8. A null AlternateYData reuses Data for the
        // mirrored row.
        SetTileMirroredX(Col, Row, Data);
        SetTileMirroredX(Col, CurrentHeight - 1 - Row - YMirrorBottomOffset, AlternateYData == null ? Data : AlternateYData);
    }
    public void SetTileMirroredX(int Col, int Row, ChunkScriptVariable Data) {
        SetTileByIndex(Col, Row, Data);
        // On an odd width, the middle column mirrors onto itself. The second write then finds the
        // cell already defined and leaves it unchanged.
        SetTileByIndex(CurrentWidth - 1 - Col, Row, Data);
    }
    /// <summary>
    /// StartY and EndY may be given in either order. The columns run from X-OffsetXLeft to
    /// X+OffsetXRight inclusive; for example, X 5 with offsets 1 and 2 covers columns 4 to 7. All
    /// writes are non-forced.
    /// </summary>
    public void SeedVerticalLine(int X, int StartY, int EndY, int OffsetXLeft, int OffsetXRight, ChunkScriptVariable Data) {
        int min = StartY < EndY ? StartY : EndY;
        int max = StartY > EndY ? StartY : EndY;
        for (int x = X - OffsetXLeft; x <= X + OffsetXRight; x++) {
            for (int y = min; y <= max; y++) {
                SetTileByIndex(x, y, Data);
            }
        }
    }
    /// <summary>
    /// Assigns Variable directly to every matching cell in the list, bypassing the NotYetDefined
    /// rule that the setters use.
    /// </summary>
    private void ReplaceAllCellsOfXWithY(ChunkScriptVariable TypeToReplace, ChunkScriptVariable TypeToBecome) {
        ChunkScriptStampCell cell;
        for (int i = 0; i < this.MapGrid.Count; i++) {
            cell = this.MapGrid[i];
            if (cell.Variable == TypeToReplace)
                cell.Variable = TypeToBecome;
        }
    }
    /// <summary>
    /// The loop stops at the first cell whose Y reaches MaxY. This covers every row above MaxY only
    /// when MapGrid is stored row by row from the top.
    /// </summary>
    private void ReplaceAllCellsOfXWithYIfAbove(ChunkScriptVariable TypeToReplace, ChunkScriptVariable TypeToBecome, int MaxY) {
        ChunkScriptStampCell cell;
        for (int i = 0; i < this.MapGrid.Count; i++) {
            cell = this.MapGrid[i];
            if (cell.Y >= MaxY)
                break;
            if (cell.Variable == TypeToReplace)
                cell.Variable = TypeToBecome;
        }
    }
    #endregion
}
