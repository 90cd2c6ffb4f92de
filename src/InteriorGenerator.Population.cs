/*
 * Fills a generated interior grid with gameplay content and then resizes it. InteriorCleanup
 * tidies doors and rooms, runs InteriorPopulation, crops the grid to its content and adds a
 * three-cell wall frame. InteriorPopulation places finale rooms, a landing zone with numbered safe
 * rings, an exit and blockades, then runs style-specific passes and the many Place calls in a
 * fixed order. The methods share the scratch lists workingCells and workingCells2 and each cell's
 * WorkingInt, so each one clears or resets them before use. Placement order matters because later
 * steps search for tiles that earlier steps wrote.
 */
using System.Collections.Generic;

public partial class InteriorGenerator
{
    #region Generation Code
    /// <summary>
    /// Widens narrow halls by opening solid walls that sit left of or above a floor-like tile,
    /// unless that tile is already bordered on three sides by floor-like tiles.
    /// </summary>
    private void FillInNextToSmallHalls()
    {
        // Candidates are gathered first and converted afterwards, so cells opened in this pass do
        // not change the neighbour checks on cells scanned later in the same pass.
        workingCells.Clear();
        foreach (ChunkScriptStampCell StampCell in MapGrid)
        {
            if (StampCell.Variable != SolidWall) { continue; }

            // The continue after adding keeps a wall from being listed twice when both its right
            // and lower neighbours qualify.
            if (TileMatches(StampCell.CellToRight, EmptyFloor, DoorStub, LandingZone, MissionExit, FinaleZone) && !TileAdjacentToOnThreeSides(StampCell.CellToRight, true, EmptyFloor, DoorStub, LandingZone, MissionExit, FinaleZone)) { workingCells.Add(StampCell); continue; }
            if (TileMatches(StampCell.CellBelow, EmptyFloor, DoorStub, LandingZone, MissionExit, FinaleZone) && !TileAdjacentToOnThreeSides(StampCell.CellBelow, true, EmptyFloor, DoorStub, LandingZone, MissionExit, FinaleZone)) { workingCells.Add(StampCell); }
        }

        for (int i = 0; i < workingCells.Count; i++)
        {
            ChunkScriptStampCell StampCell = workingCells[i];
            StampCell.Variable = EmptyFloor;
        }
    }

    /// <summary>
    /// Stamps between MinCountToPlace and MaxCountToPlace random patterns at random corners, with
    /// no fit or tile checks, so patterns overwrite whatever they cover.
    /// </summary>
    private void PlaceNaivePatternsOnTop(int MinCountToPlace, int MaxCountToPlace, List<RoomTemplate> Patterns1, List<RoomTemplate> Patterns2, int PercentChanceOfPatterns1, int BufferX, int BufferY, MersenneTwister Random)
    {
        int CountToPlace = Random.NextWithInclusiveUpperBound(MinCountToPlace, MaxCountToPlace);
        if (CountToPlace <= 0) { return; }
        // A null Patterns2 falls back to Patterns1 before Patterns1 is checked, so the method
        // returns only when both lists are null.
        if (Patterns2 == null) { Patterns2 = Patterns1; }
        if (Patterns1 == null) { return; }

        for (int i = 0; i < CountToPlace; i++)
        {
            RoomTemplate PatternToUse;
            // The comparison is inclusive, so a draw equal to PercentChanceOfPatterns1 still
            // selects Patterns1.
            if (Random.Next(0, 100) <= PercentChanceOfPatterns1) { PatternToUse = Patterns1[Random.Next(0, Patterns1.Count)]; }
            else { PatternToUse = Patterns2[Random.Next(0, Patterns2.Count)]; }

            // Only the upper-left corner is kept inside the buffer. The template still extends
            // right and down from it.
            int UpperLeftX = Random.Next(BufferX, CurrentWidth - 1 - BufferX);
            int UpperLeftY = Random.Next(BufferY, CurrentHeight - 1 - BufferY);
            PlaceRoomTemplateAtLocation(UpperLeftX, UpperLeftY, PatternToUse, false, false, Random);
        }
    }

    /// <summary>
    /// Copies a template's characters onto the grid from the given corner, mirrored at random on
    /// each axis, and maps each character to a tile type.
    /// </summary>
    private void PlaceRoomTemplateAtLocation(int UpperLeftX, int UpperLeftY, RoomTemplate Template, bool MustBeOverSolidWall, bool MustBeOverEmptyFloor, MersenneTwister Random)
    {
        if (Template == null) { return; }

        char Current;
        // Both mirror flags are drawn once per stamp, before any checks, so the whole template
        // flips together and two random draws are always used.
        bool ReverseX = Random.NextBool();
        bool ReverseY = Random.NextBool();

        for (int y = 0; y < Template.Height; y++)
        {
            for (int x = 0; x < Template.Width; x++)
            {
                int YIndex = y;
                if (ReverseY) { YIndex = Template.Height - 1 - y; }

                // CodedCoordinates is indexed by row and then by column. Mirroring changes only
                // which character is read, not which grid cell is written.
                if (ReverseX) { Current = Template.CodedCoordinates[YIndex][Template.Width - 1 - x]; }
                else { Current = Template.CodedCoordinates[YIndex][x]; }

                // The Must checks look at the destination cell's current tile, so a cell is
                // skipped before its template character is looked at.
                if (MustBeOverSolidWall && !TileMatchesByIndex(UpperLeftX + x, UpperLeftY + y, SolidWall)) { continue; }
                if (MustBeOverEmptyFloor && !TileMatchesByIndex(UpperLeftX + x, UpperLeftY + y, EmptyFloor)) { continue; }

                switch (Current)
                {
                    case ',': { SetTileByIndex(UpperLeftX + x, UpperLeftY + y, EmptyFloor, true); break; }
                    case 'B': { SetTileByIndex(UpperLeftX + x, UpperLeftY + y, Blockade, true); break; }

                    // 'W', 'F' and 'f' all produce SolidWall here.
                    case 'W': { SetTileByIndex(UpperLeftX + x, UpperLeftY + y, SolidWall, true); break; }
                    case 'F': { SetTileByIndex(UpperLeftX + x, UpperLeftY + y, SolidWall, true); break; }
                    case 'f': { SetTileByIndex(UpperLeftX + x, UpperLeftY + y, SolidWall, true); break; }

                    case 'L': { SetTileByIndex(UpperLeftX + x, UpperLeftY + y, FlavorObject, true); break; }
                    case 'R': { SetTileByIndex(UpperLeftX + x, UpperLeftY + y, ExplosiveRune, true); break; }
                    case 'e': { SetTileByIndex(UpperLeftX + x, UpperLeftY + y, ElectricFloor, true); break; }

                    case 'S': { SetTileByIndex(UpperLeftX + x, UpperLeftY + y, Switchplate, true); break; }
                    case 'H': { SetTileByIndex(UpperLeftX + x, UpperLeftY + y, HumanReactor, true); break; }
                    case 'Q': { SetTileByIndex(UpperLeftX + x, UpperLeftY + y, BotSpot, true); break; }

                    // 'N' leaves the grid cell as it is, so a template can have holes.
                    case 'N': { break; }

                    // Any character not listed becomes SolidWall.
                    default: { SetTileByIndex(UpperLeftX + x, UpperLeftY + y, SolidWall, true); break; }
                }
            }
        }
    }

    /// <summary>
    /// For each of the requested placements, tries up to five times to find an EmptyFloor corner
    /// that meets every enabled constraint, then stamps a random pattern there over empty floor
    /// only.
    /// </summary>
    private void PlacePatternsOnTopOfEmptyFloor(int MinCountToPlace, int MaxCountToPlace, List<RoomTemplate> Patterns, bool MustCompletelyFit, bool MustBeAlignedToSolidWallOnTop, bool MustBeAlignedToSolidWallOnLeft, bool MustBeAlignedToSolidWallOnBottom, bool MustBeAlignedToSolidWallOnRight, bool MustHaveEmptyFloorOnTopAndBottom, bool MustHaveEmptyFloorOnLeftAndRight, MersenneTwister Random)
    {
        int CountToPlace = Random.NextWithInclusiveUpperBound(MinCountToPlace, MaxCountToPlace);
        if (CountToPlace <= 0) { return; }
        if (Patterns == null) { return; }

        for (int i = 0; i < CountToPlace; i++)
        {
            // Each attempt draws a new pattern, so a pattern too large for the map can be swapped
            // for a smaller one. After five failed attempts, that placement is dropped without an
            // error.
            for (int attempts = 0; attempts < 5; attempts++)
            {
                workingCells.Clear();
                RoomTemplate PatternToUse = Patterns[Random.Next(0, Patterns.Count)];

                // Every EmptyFloor cell is a candidate upper-left corner. The filters below then
                // remove cells that fail the enabled rules.
                foreach (ChunkScriptStampCell StampCell in MapGrid)
                {
                    if (StampCell.Variable != EmptyFloor) { continue; }
                    // Top and left alignment check the single cell just outside the corner against
                    // solid wall or any wall border.
                    if (MustBeAlignedToSolidWallOnTop && !TileMatches(StampCell.CellAbove, SolidWall, WallBorder1, WallBorder2, WallBorder3)) { continue; }
                    if (MustBeAlignedToSolidWallOnLeft && !TileMatches(StampCell.CellToLeft, SolidWall, WallBorder1, WallBorder2, WallBorder3)) { continue; }
                    // Bottom and right alignment check the first cell just past the pattern's
                    // height or width, measured from the corner's column or row only.
                    if (MustBeAlignedToSolidWallOnBottom && !TileMatches(StampCell, 0, PatternToUse.Height, SolidWall, WallBorder1, WallBorder2, WallBorder3)) { continue; }
                    if (MustBeAlignedToSolidWallOnRight && !TileMatches(StampCell, PatternToUse.Width, 0, SolidWall, WallBorder1, WallBorder2, WallBorder3)) { continue; }
                    // With MustCompletelyFit, the footprint must be all EmptyFloor, widened by one
                    // cell per side when a margin flag is set. For example, a 3x2 pattern at
                    // (10,5) with the left and right margin flag checks x 9 to 13 and y 5 to 6.
                    // The margin flags do nothing unless MustCompletelyFit is set.
                    if (MustCompletelyFit && !TileRangeAllMatches(StampCell.X + (MustHaveEmptyFloorOnLeftAndRight ? -1 : 0), StampCell.X + PatternToUse.Width - 1 + (MustHaveEmptyFloorOnLeftAndRight ? 1 : 0), StampCell.Y + (MustHaveEmptyFloorOnTopAndBottom ? -1 : 0), StampCell.Y + PatternToUse.Height - 1 + (MustHaveEmptyFloorOnTopAndBottom ? 1 : 0), EmptyFloor)) { continue; }

                    workingCells.Add(StampCell);
                }

                if (workingCells.Count <= 0) { continue; }

                ChunkScriptStampCell ChosenStampCell = workingCells[Random.Next(0, workingCells.Count)];
                // Passing MustBeOverEmptyFloor as true means only empty floor cells under the
                // template are overwritten, even when MustCompletelyFit is false.
                PlaceRoomTemplateAtLocation(ChosenStampCell.X, ChosenStampCell.Y, PatternToUse, false, true, Random);
                break;
            }
        }
    }

    /// <summary>
    /// Crops the grid to the bounding box of all cells that are not SolidWall, plus a margin, and
    /// copies the kept tiles into a new smaller grid.
    /// </summary>
    private void ScaleDownInteriorToFit()
    {
        // First, figure out how much we can trim down
        int AllContentLeftX = 100000;
        // The starting values of 100000 and -1 make the first non-wall cell set all four bounds.
        int AllContentRightX = -1;
        int AllContentUpperY = 100000;
        int AllContentLowerY = -1;
        foreach (ChunkScriptStampCell StampCell in MapGrid)
        {
            if (TileMatches(StampCell, SolidWall)) { continue; }
            if (StampCell.X < AllContentLeftX) { AllContentLeftX = StampCell.X; }
            if (StampCell.X > AllContentRightX) { AllContentRightX = StampCell.X; }
            if (StampCell.Y < AllContentUpperY) { AllContentUpperY = StampCell.Y; }
            if (StampCell.Y > AllContentLowerY) { AllContentLowerY = StampCell.Y; }
        }
        // The margin is 2 cells on the left and top and 4 on the right and bottom. For example,
        // content from x 10 to 30 gives left 8 and right 34, a new width of 26, and copies old
        // columns 8 through 33.
        AllContentLeftX -= 2;
        AllContentUpperY -= 2;
        AllContentRightX += 4;
        AllContentLowerY += 4;
        // The bounds are clamped to the grid before the new size is worked out.
        if (AllContentLeftX < 0) { AllContentLeftX = 0; }
        if (AllContentUpperY < 0) { AllContentUpperY = 0; }
        if (AllContentRightX >= CurrentWidth) { AllContentRightX = CurrentWidth; }
        if (AllContentLowerY >= CurrentHeight) { AllContentLowerY = CurrentHeight; }
        // Leaves the grid unchanged when the padded box already runs from 0 to width-1 and from 0
        // to height-1.
        if (AllContentLeftX == 0 && AllContentUpperY == 0 && AllContentRightX == CurrentWidth - 1 && AllContentLowerY == CurrentHeight - 1) { return; }

        // Then, trim them on down
        int OldWidth = CurrentWidth;
        int OldHeight = CurrentHeight;
        CopyMapGridToOldAndCreateNewSize(AllContentRightX - AllContentLeftX, AllContentLowerY - AllContentUpperY);
        for (int y = 0; y < CurrentHeight; y++)
        {
            for (int x = 0; x < CurrentWidth; x++)
            {
                // Only Variable is copied here. NumberToShow is not carried over as it is in the
                // scale-up.
                SetTileByIndex(x, y, GetOldTile(AllContentLeftX + x, AllContentUpperY + y, OldWidth, OldHeight).Variable);
            }
        }
    }

    /// <summary>
    /// Grows the grid by 6 in each dimension and surrounds the old content with a three-cell
    /// WallBorder1 frame. For example, a 20x15 grid becomes 26x21: old (0,0) moves to (3,3), and x
    /// from 23 up is frame.
    /// </summary>
    private void ScaleUpInteriorToHaveBuffer()
    {
        int OldWidth = CurrentWidth;
        int OldHeight = CurrentHeight;
        CopyMapGridToOldAndCreateNewSize(OldWidth + 6, OldHeight + 6);
        for (int y = 0; y < CurrentHeight; y++)
        {
            for (int x = 0; x < CurrentWidth; x++)
            {
                // Interior cells copy both Variable and NumberToShow from the old cell offset by
                // 3.
                if (x < 3 || y < 3 || x >= 3 + OldWidth || y >= 3 + OldHeight) { SetTileByIndex(x, y, WallBorder1); }
                else { SetTileByIndex(x, y, GetOldTile(x - 3, y - 3, OldWidth, OldHeight).Variable); GetTileByIndex(x, y).NumberToShow = GetOldTile(x - 3, y - 3, OldWidth, OldHeight).NumberToShow; }
            }
        }
    }

    /// <summary>
    /// Door and room cleanup run before population, which places content relative to the cleaned
    /// layout. A population failure returns false before any resizing, so crop and pad run only on
    /// a finished map.
    /// </summary>
    private bool InteriorCleanup(MersenneTwister Random, InteriorGenerationStyle InteriorStyle, int OriginalRandomSeed)
    {
        ClearDoubleDoors();
        ClearTinyTinyRooms(Random);
        ClearOrphanDoors();
        if (!InteriorPopulation(Random, InteriorStyle, OriginalRandomSeed)) { return false; }
        ScaleDownInteriorToFit();
        ScaleUpInteriorToHaveBuffer();
        return true;
    }

    /// <summary>
    /// Returns false only when a finale, the landing zone or the mission exit cannot be placed.
    /// Every other step runs for its side effects.
    /// </summary>
    private bool InteriorPopulation(MersenneTwister Random, InteriorGenerationStyle InteriorStyle, int OriginalRandomSeed)
    {
        // The +2 is written back to the fields. PlaceFinale turns the outer ring of the enlarged
        // box into EmptyFloor, so a 4x3 finale becomes a 6x5 footprint with a 4x3 FinaleZone
        // inside.
        if (FinaleHeight > 0 && FinaleWidth > 0)
        {
            FinaleHeight += 2;
            FinaleWidth += 2;
            for (int i = 0; i < FinaleCount; i++)
            {
                // Each finale first tries strict placement, which avoids walls and door stubs,
                // then desperate placement. If both fail, the whole population fails.
                if (!PlaceFinale(false, Random))
                {
                    if (!PlaceFinale(true, Random))
                    {
                        return false;
                    }
                }
            }
        }
        ClearOrphanDoors();
        // The landing zone is placed after the finales because its distance search starts from
        // FinaleZone cells, which puts it far from them.
        if (!PlaceLandingZone(Random)) { return false; }
        ClearOrphanDoors();
        // The key monster is placed right after the landing zone because it looks for SafeArea6
        // and SafeArea5 rings that PlaceLandingZone has just written. Its result is ignored.
        if (InteriorStyle == InteriorGenerationStyle.Mission_Outrun) { PlaceKeyMonsterNearLandingZone(Random); }
        // Fuel depot missions get no mission exit.
        if (InteriorStyle != InteriorGenerationStyle.Mission_FuelDepot) { if (!PlaceMissionExit(Random)) { return false; } }
        PlaceBlockades(Random);
        switch (InteriorStyle)
        {
            case InteriorGenerationStyle.WindyMapWithSpokes:
            case InteriorGenerationStyle.Mission_Hacker:
                {
                    break;
                }
            // FillInNextToSmallHalls runs while door stubs still exist, because it treats DoorStub
            // as floor. The stubs are then turned to floor, and AddMissingDoors runs after
            // dead-end halls are cleared.
            case InteriorGenerationStyle.WindyMapFatAndOpen:
            case InteriorGenerationStyle.Mission_Armory:
            case InteriorGenerationStyle.Mission_Shieldworks:
                {
                    FillInNextToSmallHalls();
                    ReplaceAllCellsOfXWithY(DoorStub, EmptyFloor);
                    ClearDeadEndSmallHalls();
                    AddMissingDoors();
                    break;
                }
            case InteriorGenerationStyle.Mission_FuelDepot:
                {
                    ClearDeadEndSmallHalls();
                    AddElectricityAwayFromWalls();
                    break;
                }
            default:
                {
                    ClearDeadEndSmallHalls();
                    break;
                }
        }
        // Closets, objects and patterns come before bots and traps in this fixed order, and each
        // later step sees the tiles written by the earlier ones.
        PlaceLootClosets(Random);
        PlaceAmmoClosets(Random);
        PlaceHullRepairClosets(Random);
        PlaceStealthClosets(Random);
        PlaceFlavorObjects(Random);
        PlaceExplosiveRunePatterns(Random);
        PlaceFlavorObjectPatterns(Random);
        SeedSmallLootChestPickupsAtVeryEnd(Random);
        SeedComputersAtVeryEnd(Random, InteriorStyle);
        // In blockade missions, remaining door stubs become glass doors after loot and computers
        // are seeded and before bots are placed.
        if (InteriorStyle == InteriorGenerationStyle.BlockadeMission) { ReplaceAllCellsOfXWithY(DoorStub, DoorGlass); }
        PlaceBots(Random);
        PlaceSpecialBots(Random);
        PlaceMines(Random);
        PlaceTripwires(Random);
        PlaceFuelTanks(Random);
        PlaceSwitchplates(Random);
        // A second style switch adds the late features for assassination and defense missions.
        switch (InteriorStyle)
        {
            case InteriorGenerationStyle.Mission_Assassination:
                {
                    AddElectricityAlongWalls();
                    ClearOrphanDoors();
                    break;
                }
            case InteriorGenerationStyle.Mission_Defense:
                {
                    PlaceHumanReactors(Random);
                    PlaceTeleporters(Random);
                    break;
                }
        }
        // Wall borders are placed last, so they are based on the final set of tiles.
        PlaceWallBorders();
        return true;
    }

    /// <summary>
    /// Places the landing point far from existing landing and finale cells, then marks rings
    /// SafeArea1 to SafeArea10 outward from it over floor and door stubs.
    /// </summary>
    private bool PlaceLandingZone(MersenneTwister Random)
    {
        workingCells.Clear();
        workingCells2.Clear();
        foreach (ChunkScriptStampCell Current in MapGrid)
        {
            // WorkingInt is reset to -1 before FindDistancesFromWorkingCells runs from the cells
            // listed in workingCells. The code below reads WorkingInt as a distance from them.
            Current.WorkingInt = -1;
            if (Current.Variable == LandingZone || Current.Variable == FinaleZone) { workingCells.Add(Current); }
        }
        FindDistancesFromWorkingCells(EmptyFloor, SafeArea1, SafeArea2, SafeArea3, SafeArea4, SafeArea5, SafeArea6, SafeArea7, SafeArea8, SafeArea9, SafeArea10, DoorStub, LandingZone, FinaleZone);
        int MaxDist = 0;
        foreach (ChunkScriptStampCell Current in MapGrid)
        {
            if (Current.WorkingInt > MaxDist) { MaxDist = Current.WorkingInt; }
        }
        // Keeps cells within 4 of the largest distance. For example, a farthest distance of 20
        // allows cells at 16 or more.
        MaxDist -= 4;

        workingCells2.Clear();
        foreach (ChunkScriptStampCell Current in MapGrid)
        {
            // The first choice is a cell touching no SolidWall and at least one EmptyFloor. If
            // there is none, the adjacency rules are dropped.
            if (Current.WorkingInt >= MaxDist && TileAdjacentTo(Current, SolidWall) == false && TileAdjacentTo(Current, EmptyFloor)) { workingCells2.Add(Current); }
        }
        if (workingCells2.Count == 0) { foreach (ChunkScriptStampCell Current in MapGrid) { if (Current.WorkingInt >= MaxDist) { workingCells2.Add(Current); } } }
        if (workingCells2.Count == 0) { return false; }
        ChunkScriptStampCell landingPoint = workingCells2[Random.Next(0, workingCells2.Count)];

        // The landing point and its eight neighbours are overwritten whatever their current tile
        // is. The neighbours become SafeArea1.
        landingPoint.Variable = LandingZone;
        if (landingPoint.CellToRight != null) { landingPoint.CellToRight.Variable = SafeArea1; }
        if (landingPoint.CellToLeft != null) { landingPoint.CellToLeft.Variable = SafeArea1; }
        if (landingPoint.CellAbove != null)
        {
            landingPoint.CellAbove.Variable = SafeArea1;
            if (landingPoint.CellAbove.CellToLeft != null) { landingPoint.CellAbove.CellToLeft.Variable = SafeArea1; }
            if (landingPoint.CellAbove.CellToRight != null) { landingPoint.CellAbove.CellToRight.Variable = SafeArea1; }
        }
        if (landingPoint.CellBelow != null)
        {
            landingPoint.CellBelow.Variable = SafeArea1;
            if (landingPoint.CellBelow.CellToLeft != null) { landingPoint.CellBelow.CellToLeft.Variable = SafeArea1; }
            if (landingPoint.CellBelow.CellToRight != null) { landingPoint.CellBelow.CellToRight.Variable = SafeArea1; }
        }
        // Each pass converts only EmptyFloor and DoorStub cells next to the previous ring. Cells
        // converted in a pass become the next level, so they do not extend that same pass, and
        // each band grows by exactly one step per pass.
        foreach (ChunkScriptStampCell Current in MapGrid)
        {
            if (TileMatches(Current, EmptyFloor, DoorStub) && TileAdjacentToOnAnyOfSixSides(Current, SafeArea1)) { Current.Variable = SafeArea2; }
        }
        foreach (ChunkScriptStampCell Current in MapGrid)
        {
            if (TileMatches(Current, EmptyFloor, DoorStub) && TileAdjacentToOnAnyOfSixSides(Current, SafeArea2)) { Current.Variable = SafeArea3; }
        }
        foreach (ChunkScriptStampCell Current in MapGrid)
        {
            if (TileMatches(Current, EmptyFloor, DoorStub) && TileAdjacentToOnAnyOfSixSides(Current, SafeArea3)) { Current.Variable = SafeArea4; }
        }
        foreach (ChunkScriptStampCell Current in MapGrid)
        {
            if (TileMatches(Current, EmptyFloor, DoorStub) && TileAdjacentToOnAnyOfSixSides(Current, SafeArea4)) { Current.Variable = SafeArea5; }
        }
        foreach (ChunkScriptStampCell Current in MapGrid)
        {
            if (TileMatches(Current, EmptyFloor, DoorStub) && TileAdjacentToOnAnyOfSixSides(Current, SafeArea5)) { Current.Variable = SafeArea6; }
        }
        foreach (ChunkScriptStampCell Current in MapGrid)
        {
            if (TileMatches(Current, EmptyFloor, DoorStub) && TileAdjacentToOnAnyOfSixSides(Current, SafeArea6)) { Current.Variable = SafeArea7; }
        }
        foreach (ChunkScriptStampCell Current in MapGrid)
        {
            if (TileMatches(Current, EmptyFloor, DoorStub) && TileAdjacentToOnAnyOfSixSides(Current, SafeArea7)) { Current.Variable = SafeArea8; }
        }
        foreach (ChunkScriptStampCell Current in MapGrid)
        {
            if (TileMatches(Current, EmptyFloor, DoorStub) && TileAdjacentToOnAnyOfSixSides(Current, SafeArea8)) { Current.Variable = SafeArea9; }
        }
        foreach (ChunkScriptStampCell Current in MapGrid)
        {
            if (TileMatches(Current, EmptyFloor, DoorStub) && TileAdjacentToOnAnyOfSixSides(Current, SafeArea9)) { Current.Variable = SafeArea10; }
        }

        // The scratch lists are cleared so later methods start empty.
        workingCells.Clear();
        workingCells2.Clear();
        return true;
    }

    /// <summary>
    /// Puts the exit on a random EmptyFloor cell next to a finale if one exists, otherwise on any
    /// EmptyFloor cell. It fails only when no empty floor is left.
    /// </summary>
    private bool PlaceMissionExit(MersenneTwister Random)
    {
        workingCells.Clear();
        foreach (ChunkScriptStampCell Current in MapGrid)
        {
            Current.WorkingInt = -1;
            if (Current.Variable == EmptyFloor && TileAdjacentTo(Current, FinaleZone)) { workingCells.Add(Current); }
        }
        if (workingCells.Count == 0) { foreach (ChunkScriptStampCell Current in MapGrid) { Current.WorkingInt = -1; if (Current.Variable == EmptyFloor) { workingCells.Add(Current); } } }
        if (workingCells.Count == 0) { return false; }

        ChunkScriptStampCell exitPoint = workingCells[Random.Next(0, workingCells.Count)];
        exitPoint.Variable = MissionExit;
        return true;
    }

    /// <summary>
    /// Turns a random SafeArea6 cell, or a SafeArea5 cell if there is none, into the key monster.
    /// It returns false if there is no landing zone or neither ring exists.
    /// </summary>
    private bool PlaceKeyMonsterNearLandingZone(MersenneTwister Random)
    {
        ChunkScriptStampCell KeyroomCell = null;
        foreach (ChunkScriptStampCell StampCell in MapGrid)
        {
            if (StampCell.Variable == LandingZone) { KeyroomCell = StampCell; break; }
        }
        // The landing cell is used only to confirm that a landing zone exists.
        if (KeyroomCell == null) { ZenmevelDebugging.ZenmevelDebugLogSingleLine("null landingpoint PlaceKeyMonsterNearLandingZone!", Verbosity.Displayed); return false; }

        workingCells.Clear();
        if (workingCells.Count == 0) { foreach (ChunkScriptStampCell Current in MapGrid) { if (Current.Variable == SafeArea6) { workingCells.Add(Current); } } }
        if (workingCells.Count == 0) { foreach (ChunkScriptStampCell Current in MapGrid) { if (Current.Variable == SafeArea5) { workingCells.Add(Current); } } }
        if (workingCells.Count == 0) { return false; }

        ChunkScriptStampCell StampCell1 = workingCells[Random.Next(0, workingCells.Count)];
        StampCell1.Variable = KeyMonster;
        return true;
    }

    /// <summary>
    /// Chooses a finale corner far from existing landing and finale cells, then stamps a FinaleZone
    /// block with a one-cell EmptyFloor rim.
    /// </summary>
    private bool PlaceFinale(bool IsDesperate, MersenneTwister Random)
    {
        workingCells.Clear();
        workingCells2.Clear();
        foreach (ChunkScriptStampCell Current in MapGrid)
        {
            Current.WorkingInt = -1;
            if (Current.Variable == LandingZone || Current.Variable == FinaleZone) { workingCells.Add(Current); }
        }
        // With no landing or finale cells yet, one random EmptyFloor cell serves as the only
        // distance seed.
        if (workingCells.Count == 0)
        {
            FindAllTilesOfTypes(EmptyFloor);
            if (workingCells.Count == 0) { return false; }
            ChunkScriptStampCell temp = workingCells[Random.Next(0, workingCells.Count)];
            workingCells.Clear();
            workingCells.Add(temp);
        }

        bool AreaIsOkay = true;
        // A candidate corner is EmptyFloor whose inclusive footprint, from X to X+FinaleWidth,
        // stays inside the grid and contains no seed cell.
        foreach (ChunkScriptStampCell StampCell in MapGrid)
        {
            if (StampCell.Variable != EmptyFloor) { continue; }
            if (StampCell.X + FinaleWidth >= CurrentWidth) { continue; }
            if (StampCell.Y + FinaleHeight >= CurrentHeight) { continue; }
            AreaIsOkay = true;
            for (int i = 0; i < workingCells.Count; i++)
            {
                ChunkScriptStampCell Current = workingCells[i];
                if (Current.X >= StampCell.X && Current.Y >= StampCell.Y && Current.X <= StampCell.X + FinaleWidth && Current.Y <= StampCell.Y + FinaleHeight)
                {
                    AreaIsOkay = false;
                    break;
                }
            }
            if (AreaIsOkay) { workingCells2.Add(StampCell); }
        }
        if (workingCells2.Count == 0) { return false; }

        // Distances are measured after the candidates are filtered, from the same seeds used in
        // the overlap test.
        FindDistancesFromWorkingCells(EmptyFloor, SafeArea1, SafeArea2, SafeArea3, SafeArea4, SafeArea5, SafeArea6, SafeArea7, SafeArea8, SafeArea9, SafeArea10, DoorStub, LandingZone, FinaleZone);
        int MaxDist = 0;
        foreach (ChunkScriptStampCell Current in workingCells2)
        {
            if (Current.WorkingInt > MaxDist) { MaxDist = Current.WorkingInt; }
        }
        // Keeps candidates at least five-sixths as far as the farthest one, in integer division.
        // For example, 18 gives 15 and 7 gives 5.
        MaxDist = (MaxDist * 5) / 6;
        // The list is walked backwards so that RemoveAt does not shift elements that have not been
        // visited yet.
        for (int i = workingCells2.Count - 1; i >= 0; i--)
        {
            ChunkScriptStampCell Current = workingCells2[i];

            if (Current.WorkingInt < MaxDist) { workingCells2.RemoveAt(i); continue; }
            // Desperate placement skips the wall and door-stub test, so the finale may be stamped
            // over walls.
            if (IsDesperate) { continue; }

            if (TileRangeAnyMatches(Current.X, Current.X + FinaleWidth, Current.Y, Current.Y + FinaleHeight, SolidWall, DoorStub)) { workingCells2.RemoveAt(i); continue; }
            if (TileRangeAnyMatches(Current.X, Current.X + FinaleWidth, Current.Y, Current.Y + FinaleHeight, SolidWall, DoorStub)) { workingCells2.RemoveAt(i); continue; }
        }
        if (workingCells2.Count == 0) { return false; }

        ChunkScriptStampCell TargetStampCell = workingCells2[Random.Next(0, workingCells2.Count)];

        TargetStampCell.Variable = FinaleZone;
        // SetTile is called with offsets from the chosen corner. Edge cells first become
        // TemporaryFloor and are then turned into EmptyFloor across the whole map.
        for (int x = 0; x < FinaleWidth; x++)
        {
            for (int y = 0; y < FinaleHeight; y++)
            {
                if (x == 0 || y == 0 || x == FinaleWidth - 1 || y == FinaleHeight - 1) { SetTile(TargetStampCell, x, y, TemporaryFloor); }
                else { SetTile(TargetStampCell, x, y, FinaleZone); }
            }
        }
        ReplaceAllCellsOfXWithY(TemporaryFloor, EmptyFloor);

        workingCells.Clear();
        workingCells2.Clear();
        return true;
    }

    /// <summary>
    /// Rune patterns have no alignment or fit rules, but they still overwrite only empty floor.
    /// </summary>
    private void PlaceExplosiveRunePatterns(MersenneTwister Random)
    {
        PlacePatternsOnTopOfEmptyFloor(ExplosiveRunePatternCountMin, ExplosiveRunePatternCountMax, GetExplosiveRunePatterns(0), false, false, false, false, false, false, false, Random);
    }

    private void PlaceFlavorObjectPatterns(MersenneTwister Random)
    {
        PlacePatternsOnTopOfEmptyFloor(FlavorObjectPatternCountMin, FlavorObjectPatternCountMax, GetFlavorObjectPatterns(0), false, false, false, false, false, false, false, Random);
    }

    /// <summary>
    /// Tall blockades must fit between a wall above and a wall below, with empty floor to their
    /// left and right. Wide blockades are the same with the directions swapped. Each kind draws its
    /// own count from the half range.
    /// </summary>
    private void PlaceBlockades(MersenneTwister Random)
    {
        PlacePatternsOnTopOfEmptyFloor(BlockadeHalfCountMin, BlockadeHalfCountMax, GetBlockadesTall(0), true, true, false, true, false, false, true, Random);
        PlacePatternsOnTopOfEmptyFloor(BlockadeHalfCountMin, BlockadeHalfCountMax, GetBlockadesWide(0), true, false, true, false, true, true, false, Random);
    }
    #endregion
}
