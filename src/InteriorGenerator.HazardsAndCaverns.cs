/*
 * Holds the shared palette of tile variables that generation stamps into map cells, and the passes
 * that fill the map with them: scattering hazards, bots and teleporter pairs onto free floor,
 * placing one computer far from existing landmarks, and hollowing caverns and tunnels out of solid
 * wall. Every scatter pass follows one pattern: collect the candidate cells into the static
 * workingCells list, then draw from it at random without replacement until the count is met or the
 * list runs out. Because workingCells, workingCells2 and diggers are static and each pass clears
 * them before use, a pass must finish before the next starts and must not rely on a list another
 * pass filled earlier. The cavern routines share the numberOfTilesDug counter, which
 * SeedUndergoundCavernsInGround resets and the two inner diggers raise. Digging only ever turns
 * SolidWall into EmptyFloor, and the later scatter passes only ever claim EmptyFloor.
 */
using System;
using System.Collections.Generic;

public partial class InteriorGenerator
{
    /// <summary>
    /// Static, so one set of variables is shared by every generator. Each is built from a
    /// one-character string and a name, and several share both strings, so code here tells them
    /// apart by which field it compares against, never by those strings.
    /// </summary>
    public static ChunkScriptVariable EmptyFloor = new ChunkScriptVariable(" ", "EmptyFloor");
    /// <summary>
    /// SafeArea1 to SafeArea10 take no part in the scatter passes, which accept only EmptyFloor;
    /// they appear only in the type list handed to the distance search for computer placement.
    /// </summary>
    public static ChunkScriptVariable SafeArea1 = new ChunkScriptVariable(" ", "EmptyFloor");
    public static ChunkScriptVariable SafeArea2 = new ChunkScriptVariable(" ", "EmptyFloor");
    public static ChunkScriptVariable SafeArea3 = new ChunkScriptVariable(" ", "EmptyFloor");
    public static ChunkScriptVariable SafeArea4 = new ChunkScriptVariable(" ", "EmptyFloor");
    public static ChunkScriptVariable SafeArea5 = new ChunkScriptVariable(" ", "EmptyFloor");
    public static ChunkScriptVariable SafeArea6 = new ChunkScriptVariable(" ", "EmptyFloor");
    public static ChunkScriptVariable SafeArea7 = new ChunkScriptVariable(" ", "EmptyFloor");
    public static ChunkScriptVariable SafeArea8 = new ChunkScriptVariable(" ", "EmptyFloor");
    public static ChunkScriptVariable SafeArea9 = new ChunkScriptVariable(" ", "EmptyFloor");
    public static ChunkScriptVariable SafeArea10 = new ChunkScriptVariable(" ", "EmptyFloor");
    public static ChunkScriptVariable TemporaryFloor = new ChunkScriptVariable(" ", "TemporaryFloor");
    /// <summary>
    /// The diggable material: every cavern and tunnel routine here turns SolidWall cells, and only
    /// those, into EmptyFloor, and tripwires need it directly above and below.
    /// </summary>
    public static ChunkScriptVariable SolidWall = new ChunkScriptVariable(" ", "Floor");
    /// <summary>
    /// LandingZone, together with the computers, loot containers and ammo chests, forms the set of
    /// tiles from which distances are measured when a new computer is placed.
    /// </summary>
    public static ChunkScriptVariable LandingZone = new ChunkScriptVariable("L", "LandingZone");
    public static ChunkScriptVariable FinaleZone = new ChunkScriptVariable("F", "FinaleZone");
    public static ChunkScriptVariable MissionExit = new ChunkScriptVariable("E", "MissionExit");
    public static ChunkScriptVariable WallBorder1 = new ChunkScriptVariable(" ", "WallBorder1");
    public static ChunkScriptVariable WallBorder2 = new ChunkScriptVariable(" ", "WallBorder2");
    public static ChunkScriptVariable WallBorder3 = new ChunkScriptVariable(" ", "WallBorder3");
    public static ChunkScriptVariable LootContainerLarge = new ChunkScriptVariable("L", "LootContainer");
    public static ChunkScriptVariable LootContainerSmall = new ChunkScriptVariable("L", "LootContainer");
    public static ChunkScriptVariable AmmoChest = new ChunkScriptVariable("A", "AmmoChest");
    public static ChunkScriptVariable HullRepairBay = new ChunkScriptVariable("A", "HullRepairBay");
    public static ChunkScriptVariable StealthGeneratorBay = new ChunkScriptVariable("A", "StealthGeneratorBay");
    public static ChunkScriptVariable FlavorObject = new ChunkScriptVariable(" ", "FlavorObject");
    public static ChunkScriptVariable ComputerScavenging = new ChunkScriptVariable(" ", "FlavorObject");
    public static ChunkScriptVariable ComputerManufacturing = new ChunkScriptVariable(" ", "FlavorObject");
    public static ChunkScriptVariable ComputerIntel = new ChunkScriptVariable(" ", "FlavorObject");
    public static ChunkScriptVariable ComputerPotion = new ChunkScriptVariable(" ", "FlavorObject");
    public static ChunkScriptVariable Mines = new ChunkScriptVariable(" ", "FlavorObject");
    public static ChunkScriptVariable Tripwire = new ChunkScriptVariable(" ", "FlavorObject");
    public static ChunkScriptVariable Blockade = new ChunkScriptVariable(" ", "FlavorObject");
    public static ChunkScriptVariable ExplosiveRune = new ChunkScriptVariable(" ", "FlavorObject");
    public static ChunkScriptVariable ElectricFloor = new ChunkScriptVariable(" ", "FlavorObject");
    public static ChunkScriptVariable Switchplate = new ChunkScriptVariable(" ", "FlavorObject");
    public static ChunkScriptVariable HumanReactor = new ChunkScriptVariable(" ", "FlavorObject");
    public static ChunkScriptVariable KeyMonster = new ChunkScriptVariable(" ", "KeyMonster");
    public static ChunkScriptVariable FuelTank = new ChunkScriptVariable(" ", "FlavorObject");
    public static ChunkScriptVariable BotSpot = new ChunkScriptVariable(" ", "BotSpot");
    public static ChunkScriptVariable BotSpotSpecial = new ChunkScriptVariable(" ", "BotSpotSpecial");
    /// <summary>
    /// Each of the ten teleporter variables is placed as a pair of cells by PlaceTeleporters.
    /// </summary>
    public static ChunkScriptVariable Teleporter1 = new ChunkScriptVariable(" ", "Teleporter");
    public static ChunkScriptVariable Teleporter2 = new ChunkScriptVariable(" ", "Teleporter");
    public static ChunkScriptVariable Teleporter3 = new ChunkScriptVariable(" ", "Teleporter");
    public static ChunkScriptVariable Teleporter4 = new ChunkScriptVariable(" ", "Teleporter");
    public static ChunkScriptVariable Teleporter5 = new ChunkScriptVariable(" ", "Teleporter");
    public static ChunkScriptVariable Teleporter6 = new ChunkScriptVariable(" ", "Teleporter");
    public static ChunkScriptVariable Teleporter7 = new ChunkScriptVariable(" ", "Teleporter");
    public static ChunkScriptVariable Teleporter8 = new ChunkScriptVariable(" ", "Teleporter");
    public static ChunkScriptVariable Teleporter9 = new ChunkScriptVariable(" ", "Teleporter");
    public static ChunkScriptVariable Teleporter10 = new ChunkScriptVariable(" ", "Teleporter");
    /// <summary>
    /// All door variables share one name and differ in their first string; the computer placement
    /// refuses any cell that touches one of them.
    /// </summary>
    public static ChunkScriptVariable DoorStub = new ChunkScriptVariable(" ", "DoorOfAnyType");
    public static ChunkScriptVariable DoorBlast = new ChunkScriptVariable("B", "DoorOfAnyType");
    public static ChunkScriptVariable DoorNormal = new ChunkScriptVariable("N", "DoorOfAnyType");
    public static ChunkScriptVariable DoorLocked = new ChunkScriptVariable("L", "DoorOfAnyType");
    public static ChunkScriptVariable DoorGlass = new ChunkScriptVariable("G", "DoorOfAnyType");
    public static ChunkScriptVariable DoorAuto = new ChunkScriptVariable("A", "DoorOfAnyType");

    /// <summary>
    /// Scratch list shared by every pass in this class; each pass clears and refills it, so its
    /// contents after a call belong to whichever pass ran last.
    /// </summary>
    private static List<ChunkScriptStampCell> workingCells = new List<ChunkScriptStampCell>();
    private static List<RoomTemplate> templates_Closed = new List<RoomTemplate>();
    private static List<RoomTemplate> templates_Blocked = new List<RoomTemplate>();
    private static List<RoomTemplate> templates_BlocadesTall = new List<RoomTemplate>();
    private static List<RoomTemplate> templates_BlocadesWide = new List<RoomTemplate>();
    private static List<RoomTemplate> templates_BotPlacement = new List<RoomTemplate>();
    private static List<RoomTemplate> templates_ExplosiveRunePatterns = new List<RoomTemplate>();
    private static List<RoomTemplate> templates_FlavorObjectPatterns = new List<RoomTemplate>();
    private static List<RoomTemplate> templates_X = new List<RoomTemplate>();
    private static List<RoomTemplate> templates_Crazy = new List<RoomTemplate>();
    private static List<RoomTemplate> templates_Rings = new List<RoomTemplate>();
    private static List<RoomTemplate> templates_Wilderness = new List<RoomTemplate>();
    private static List<RoomTemplate> templates_Open = new List<RoomTemplate>();

    /// <summary>
    /// Read by SeedComputersAtVeryEndInner as its candidate list after
    /// FindDistancesFromWorkingCells runs.
    /// </summary>
    private static List<ChunkScriptStampCell> workingCells2 = new List<ChunkScriptStampCell>();
    /// <summary>
    /// The cells currently acting as diggers in the cavern routines; cleared at the start of each
    /// run.
    /// </summary>
    private static List<ChunkScriptStampCell> diggers = new List<ChunkScriptStampCell>();

    /// <summary>
    /// Puts at most one computer on free floor as far as practical from landmarks. Returns false
    /// when no reference tile exists or the farthest eligible cell is closer than
    /// MinDistanceForComputers. Otherwise the cell that set the maximum also passes every test of
    /// the second loop, so a true return means one computer was placed.
    /// </summary>
    private bool SeedComputersAtVeryEndInner(MersenneTwister Random, InteriorGenerationStyle Style)
    {
        int closestNonEmptyType;
        int i;
        ChunkScriptStampCell currentCell;
        int closestNonEmptyTypeCutoff;
        int potionType;
        // Collects the reference tiles; if none exist there is nothing to measure from, so the
        // method gives up at once.
        FindAllTilesOfTypes(LandingZone, ComputerManufacturing, ComputerScavenging, ComputerIntel, ComputerPotion, LootContainerLarge, AmmoChest, LootContainerSmall);
        if (workingCells.Count == 0) return false;
        // Every cell starts at -1 so any cell the distance search never reaches stays negative and
        // fails both the positive check in the first loop and the cutoff in the second.
        for (i = 0; i < MapGrid.Count; i++) MapGrid[i].WorkingInt = -1;
        // Writes distances into each cell's WorkingInt; the method then treats workingCells2 as
        // the list of candidate cells.
        FindDistancesFromWorkingCells(EmptyFloor, SafeArea1, SafeArea2, SafeArea3, SafeArea4, SafeArea5, SafeArea6, SafeArea7, SafeArea8, SafeArea9, SafeArea10, 
            FlavorObject, DoorStub, DoorLocked, DoorGlass, DoorAuto, DoorBlast, DoorNormal, MissionExit, FinaleZone, Mines, Tripwire, ExplosiveRune, ElectricFloor, Switchplate, HumanReactor, KeyMonster, FuelTank);
        // Shuffling makes the second loop, which stops at its first match, pick at random among
        // all cells at or beyond the cutoff instead of always the same one.
        Configuration.Randomize(workingCells2, Random);
        closestNonEmptyType = 0;
        // First pass: find the largest positive distance among cells that are EmptyFloor, do not
        // touch a door or small loot container, and pass the three-sided EmptyFloor test.
        for (i = workingCells2.Count - 1; i >= 0; i--)
        {
            currentCell = workingCells2[i];
            if (currentCell.Variable != EmptyFloor) continue;

            if (TileAdjacentTo(currentCell, DoorStub, DoorLocked, DoorGlass, DoorAuto, DoorBlast, DoorNormal, LootContainerSmall) ||
                !TileAdjacentToOnThreeSides(currentCell, true, EmptyFloor)) continue;

            // Only positive distances can raise the maximum, so unreached cells (-1) and cells at
            // distance 0 never count.
            closestNonEmptyTypeCutoff = currentCell.WorkingInt;
            if (closestNonEmptyTypeCutoff > 0)
            {
                if (closestNonEmptyTypeCutoff > closestNonEmptyType) closestNonEmptyType = closestNonEmptyTypeCutoff;
            }
        }
        // Example: if the farthest eligible cell is 15 and MinDistanceForComputers is 10,
        // placement goes on and integer division gives a cutoff of 7, so any eligible cell at
        // distance 7 or more may be chosen.
        if (closestNonEmptyType < MinDistanceForComputers) return false;
        closestNonEmptyType = closestNonEmptyType / 2;
        // Second pass repeats the same eligibility tests plus the cutoff, in shuffled order, and
        // places on the first cell that passes.
        for (i = workingCells2.Count - 1; i >= 0; i--)
        {
            currentCell = workingCells2[i];
            if (currentCell.WorkingInt < closestNonEmptyType) continue;
            if (currentCell.Variable != EmptyFloor) continue;

            if (TileAdjacentTo(currentCell, DoorStub, DoorLocked, DoorGlass, DoorAuto, DoorBlast, DoorNormal, LootContainerSmall) ||
                !TileAdjacentToOnThreeSides(currentCell, true, EmptyFloor)) continue;

            // A roll below 50 gives a potion computer, 50 to 74 intel, 75 to 89 scavenging, and
            // anything higher manufacturing; in Mission_Defense the potion computer is chosen
            // whatever the roll.
            potionType = Random.Next(0, 100);
            if (potionType < 50 || Style == InteriorGenerationStyle.Mission_Defense) 
                currentCell.Variable = ComputerPotion;
            else if (potionType < 75) 
                currentCell.Variable = ComputerIntel;
            else if (potionType < 90) 
                currentCell.Variable = ComputerScavenging;
            else 
                currentCell.Variable = ComputerManufacturing;
            break;
        }
        return true;
    }
    
    /// <summary>
    /// Scatters a random number of mines over free floor. The draw removes each candidate after
    /// use, so no cell is picked twice; when the map has fewer EmptyFloor cells than the count, all
    /// of them become mines and the rest of the count is dropped.
    /// </summary>
    private void PlaceMines(MersenneTwister Random)
    {
        int numberToSpawn;
        ChunkScriptStampCell currentCell;
        int index;

        // A count of zero or less skips the pass before the map is scanned.
        numberToSpawn = Random.NextWithInclusiveUpperBound(MinesCountMin, MinesCountMax);
        if (numberToSpawn <= 0) return;

        workingCells.Clear();
        for (int i = 0; i < MapGrid.Count; i++)
        {
            currentCell = MapGrid[i];
            if (currentCell.Variable != EmptyFloor) continue;
            workingCells.Add(currentCell);
        }

        // Example: with 3 mines to place and 2 EmptyFloor cells, both cells become Mines and the
        // loop ends with the list empty and 1 mine unplaced.
        while (numberToSpawn > 0 && workingCells.Count > 0)
        {
            index = Random.Next(0, workingCells.Count);
            currentCell = workingCells[index];
            workingCells.RemoveAt(index);
            if (currentCell.Variable != EmptyFloor) continue;
            currentCell.Variable = Mines;
            numberToSpawn--;
        }
    }

    /// <summary>
    /// Same draw as PlaceMines, with the fuel tank count range and the FuelTank variable.
    /// </summary>
    private void PlaceFuelTanks(MersenneTwister Random)
    {
        int numberToSpawn;
        ChunkScriptStampCell currentCell;
        int index;
         
        numberToSpawn = Random.NextWithInclusiveUpperBound(FuelTanksCountMin, FuelTanksCountMax);
        if (numberToSpawn <= 0) return;

        workingCells.Clear();
        for (int i = 0; i < MapGrid.Count; i++)
        {
            currentCell = MapGrid[i];
            if (currentCell.Variable != EmptyFloor) continue;
            workingCells.Add(currentCell);
        }

        while (numberToSpawn > 0 && workingCells.Count > 0)
        {
            index = Random.Next(0, workingCells.Count);
            currentCell = workingCells[index];
            workingCells.RemoveAt(index);
            if (currentCell.Variable != EmptyFloor) continue;
            currentCell.Variable = FuelTank;
            numberToSpawn--;
        }
    }

    /// <summary>
    /// Same draw as PlaceMines, using the switchplate count range and marking cells as Switchplate.
    /// </summary>
    private void PlaceSwitchplates(MersenneTwister Random)
    {
        int numberToSpawn;
        ChunkScriptStampCell currentCell;
        int index;
         
        numberToSpawn = Random.NextWithInclusiveUpperBound(SwitchplateCountMin, SwitchplateCountMax);
        if (numberToSpawn <= 0) return;

        workingCells.Clear();
        for (int i = 0; i < MapGrid.Count; i++)
        {
            currentCell = MapGrid[i];
            if (currentCell.Variable != EmptyFloor) continue;
            workingCells.Add(currentCell);
        }

        while (numberToSpawn > 0 && workingCells.Count > 0)
        {
            index = Random.Next(0, workingCells.Count);
            currentCell = workingCells[index];
            workingCells.RemoveAt(index);
            if (currentCell.Variable != EmptyFloor) continue;
            currentCell.Variable = Switchplate;
            numberToSpawn--;
        }
    }

    /// <summary>
    /// Scatters special bot spots on free floor, with a bonus on top of the rolled count that grows
    /// with difficulty.
    /// </summary>
    private void PlaceSpecialBots(MersenneTwister Random)
    {
        int numberToSpawn;
        ChunkScriptStampCell currentCell;
        int index;
         
        numberToSpawn = Random.NextWithInclusiveUpperBound(SpecialBotCountMin, SpecialBotCountMax);
        // Medium adds 1, Hard 2, Expert 3 and Misery 5; any other difficulty adds nothing.
        // Example: a roll of 2 on Hard places up to 4.
        switch (CurrentDifficulty)
        {
            case GeneralDifficulty.Medium: numberToSpawn++; break;
            case GeneralDifficulty.Hard: numberToSpawn += 2; break;
            case GeneralDifficulty.Expert: numberToSpawn += 3; break;
            case GeneralDifficulty.Misery: numberToSpawn += 5; break;
        }

        // The bonus is applied before this check, so a zero or negative roll can still end up
        // above zero on harder difficulties.
        if (numberToSpawn <= 0) return;

        workingCells.Clear();
        for (int i = 0; i < MapGrid.Count; i++)
        {
            currentCell = MapGrid[i];
            if (currentCell.Variable != EmptyFloor) continue;
            workingCells.Add(currentCell);
        }

        while (numberToSpawn > 0 && workingCells.Count > 0)
        {
            index = Random.Next(0, workingCells.Count);
            currentCell = workingCells[index];
            workingCells.RemoveAt(index);
            if (currentCell.Variable != EmptyFloor) continue;
            currentCell.Variable = BotSpotSpecial;
            numberToSpawn--;
        }
    }

    /// <summary>
    /// Places tripwires only on free floor cells with SolidWall directly above and below, that is
    /// in passages one tile high. Only Expert (plus 1) and Misery (plus 2) raise the count.
    /// </summary>
    private void PlaceTripwires(MersenneTwister Random)
    {
        int numberToSpawn;
        ChunkScriptStampCell currentCell;
        int index;

        numberToSpawn = Random.NextWithInclusiveUpperBound(TripwireCountMin, TripwireCountMax);
        switch (CurrentDifficulty)
        {
            case GeneralDifficulty.Expert: numberToSpawn++; break;
            case GeneralDifficulty.Misery: numberToSpawn += 2; break;
        }

        if (numberToSpawn <= 0) return;

        workingCells.Clear();
        for (int i = 0; i < MapGrid.Count; i++)
        {
            currentCell = MapGrid[i];
            if (currentCell.Variable != EmptyFloor) continue;
            // A missing neighbour at the map edge disqualifies the cell, as does any neighbour
            // that is not SolidWall.
            if (currentCell.CellAbove == null || currentCell.CellAbove.Variable != SolidWall) continue; 
            if (currentCell.CellBelow == null || currentCell.CellBelow.Variable != SolidWall) continue;
            workingCells.Add(currentCell);
        }

        while (numberToSpawn > 0 && workingCells.Count > 0)
        {
            index = Random.Next(0, workingCells.Count);
            currentCell = workingCells[index];
            workingCells.RemoveAt(index);
            if (currentCell.Variable != EmptyFloor) continue;
            // The draw repeats the candidate tests, so a cell is claimed only if it still meets
            // them when drawn.
            if (currentCell.CellAbove == null || currentCell.CellAbove.Variable != SolidWall) continue;
            if (currentCell.CellBelow == null || currentCell.CellBelow.Variable != SolidWall) continue;
            currentCell.Variable = Tripwire;
            numberToSpawn--;
        }
    }

    /// <summary>
    /// Scatters reactors with a count fixed by the literal bounds 6 and 8 rather than by
    /// configurable fields; otherwise the same draw as PlaceMines.
    /// </summary>
    private void PlaceHumanReactors(MersenneTwister Random)
    {
        int numberToSpawn;
        ChunkScriptStampCell currentCell;
        int index;
         
        numberToSpawn = Random.NextWithInclusiveUpperBound(6, 8);
        if (numberToSpawn <= 0) return;

        workingCells.Clear();
        for (int i = 0; i < MapGrid.Count; i++)
        {
            currentCell = MapGrid[i];
            if (currentCell.Variable != EmptyFloor) continue;
            workingCells.Add(currentCell);
        }

        while (numberToSpawn > 0 && workingCells.Count > 0)
        {
            index = Random.Next(0, workingCells.Count);
            currentCell = workingCells[index];
            workingCells.RemoveAt(index);
            if (currentCell.Variable != EmptyFloor) continue;
            currentCell.Variable = HumanReactor;
            numberToSpawn--;
        }
    }

    /// <summary>
    /// Places the ten teleporter types in order, a pair each. Each call rescans the map, so cells
    /// taken by earlier teleporters are no longer EmptyFloor and cannot be reused.
    /// </summary>
    private void PlaceTeleporters(MersenneTwister Random)
    {
        PlaceTeleportersInner(Teleporter1, Random);
        PlaceTeleportersInner(Teleporter2, Random);
        PlaceTeleportersInner(Teleporter3, Random);
        PlaceTeleportersInner(Teleporter4, Random);
        PlaceTeleportersInner(Teleporter5, Random);
        PlaceTeleportersInner(Teleporter6, Random);
        PlaceTeleportersInner(Teleporter7, Random);
        PlaceTeleportersInner(Teleporter8, Random);
        PlaceTeleportersInner(Teleporter9, Random);
        PlaceTeleportersInner(Teleporter10, Random);
    }

    private void PlaceTeleportersInner(ChunkScriptVariable TeleporterType, MersenneTwister Random)
    {
        int numberToSpawn;
        ChunkScriptStampCell currentCell;
        int index;
         
        // Two endpoints per type; on a map with fewer than two EmptyFloor cells left, a type gets
        // one or none.
        numberToSpawn = 2;

        workingCells.Clear();
        for (int i = 0; i < MapGrid.Count; i++)
        {
            currentCell = MapGrid[i];
            if (currentCell.Variable != EmptyFloor) continue;
            workingCells.Add(currentCell);
        }

        while (numberToSpawn > 0 && workingCells.Count > 0)
        {
            index = Random.Next(0, workingCells.Count);
            currentCell = workingCells[index];
            workingCells.RemoveAt(index);
            if (currentCell.Variable != EmptyFloor) continue;
            currentCell.Variable = TeleporterType;
            numberToSpawn--;
        }
    }

    /// <summary>
    /// Digs caverns up to a rolled tile target. The first cavern starts near a random point and
    /// grows with the narrow digger; further caverns start from walls that already border floor and
    /// grow with the edge-aware digger. Because numberOfTilesDug is shared and cumulative, each
    /// extra call only digs what is still missing from the target.
    /// </summary>
    private void SeedUndergoundCavernsInGround(int MinNumberOfTilesToDigOut, int MaxNumberOfTilesToDigOut, int NumberOfExtraUndergroundTriesForStartingLocation, int PercentChanceOfSpawningDiggers, int MinHeightToDig, int MaxHeightToDig, MersenneTwister Random)
    {
        int numberOfTilesToDigOut;
        int extraTriesForStartingLocation;
        ChunkScriptStampCell currentTile;

        // The inner diggers add to this counter and compare it to the target, so it must start at
        // zero for each run.
        numberOfTilesDug = 0;

        numberOfTilesToDigOut = Random.Next(MinNumberOfTilesToDigOut, MaxNumberOfTilesToDigOut);
        // The start point is drawn at least 6 tiles in from the left and top edges; the inner
        // method picks another point if this one is not SolidWall.
        SeedCavernsInGroundInnerNarrow(numberOfTilesToDigOut, PercentChanceOfSpawningDiggers, Random.Next(6, CurrentWidth - 6), Random.Next(6, CurrentHeight - 6), Random);

        extraTriesForStartingLocation = NumberOfExtraUndergroundTriesForStartingLocation;
        // Each extra try costs one from the allowance whether or not it digs anything; the loop
        // also ends once the target is met.
        while (extraTriesForStartingLocation > 0 && numberOfTilesDug < numberOfTilesToDigOut)
        {
            extraTriesForStartingLocation--;
            // Refills workingCells with walls touching EmptyFloor, so each new cavern grows off
            // ground already opened; if none exist the method returns.
            FindAllSolidWallsAdjacentToEmptyFloor();
            if (!(workingCells.Count > 0)) return;
            currentTile = workingCells[Random.Next(0, workingCells.Count)];
            SeedCavernsInGroundInnerFat(numberOfTilesToDigOut, PercentChanceOfSpawningDiggers, currentTile.X, currentTile.Y, Random);
        }
    }

    /// <summary>
    /// Grows a cavern from one starting cell with a set of diggers. In each round every digger
    /// steps into one adjacent SolidWall cell and turns it to EmptyFloor, and may spawn a new
    /// digger beside it; a digger with no wall around it is removed. Rounds continue until the
    /// shared count meets the target or no diggers remain.
    /// </summary>
    private void SeedCavernsInGroundInnerNarrow(int DesiredNumberOfTilesToDigOut, int PercentChanceOfSpawningDiggers, int StartingX, int StartingY, MersenneTwister Random)
    {
        ChunkScriptStampCell startingTile = GetTileByIndex(StartingX, StartingY), newTile;
        // If the start is off the map or not wall, keep StartingX and draw a new row from the
        // middle band, leaving a margin of one eighth of the height. Example: CurrentHeight 64
        // gives a margin of 8, so the row comes from Random.Next(8, 56).
        if (startingTile == null || startingTile.Variable != SolidWall)
        {
            int numberOfAttempts;

            StartingY = CurrentHeight / 8;
            StartingY = Random.Next(StartingY, CurrentHeight - StartingY);
            newTile = GetTileByIndex(StartingX, StartingY);
            numberOfAttempts = 0;
            // If that fails too, both coordinates are redrawn from the middle bands; after more
            // than 100 redraws the loop stops and the last coordinates are used as they are.
            while (newTile == null || newTile.Variable != SolidWall)
            {
                StartingX = CurrentWidth / 8;
                StartingX = Random.Next(StartingX, CurrentWidth - StartingX);
                StartingY = CurrentHeight / 8;
                StartingY = Random.Next(StartingY, CurrentHeight - StartingY);
                newTile = GetTileByIndex(StartingX, StartingY);

                numberOfAttempts++;
                if (numberOfAttempts > 100)
                {
                    break;
                }
            }
        }

        ChunkScriptStampCell currentTile = GetTileByIndex(StartingX, StartingY);

        // The starting cell is opened but not added to numberOfTilesDug; only cells opened by
        // digger steps count.
        SetTile(currentTile, EmptyFloor, true);
        diggers.Clear();
        diggers.Add(currentTile);

        // The target is checked only between rounds, so a round can overshoot it. Example: target
        // 100, 98 already dug and 5 diggers active, so the round can end at 103 or more counting
        // spawns.
        while (numberOfTilesDug < DesiredNumberOfTilesToDigOut && diggers.Count > 0)
        {
            FourDirection startingDirection;
            FourDirection direction;
            for (int i = 0; i < diggers.Count; i++)
            {
                currentTile = diggers[i];
                // Start the scan in a random direction and step through the enum in order,
                // wrapping to North, until an adjacent SolidWall cell is found or all four
                // directions have been tried.
                startingDirection = (FourDirection)Random.Next(0, (int)FourDirection.Num);
                newTile = null;
                direction = startingDirection;
                do
                {
                    switch (direction)
                    {
                        case FourDirection.North: newTile = currentTile.CellAbove; break;
                        case FourDirection.South: newTile = currentTile.CellBelow; break;
                        case FourDirection.East: newTile = currentTile.CellToRight; break;
                        case FourDirection.West: newTile = currentTile.CellToLeft; break;
                    }
                    // Cells that exist but are not SolidWall are treated like a missing neighbour,
                    // so diggers never reopen floor.
                    if (newTile != null && newTile.Variable != SolidWall) newTile = null;
                    direction++;
                    if (direction >= FourDirection.Num) direction = FourDirection.North;
                }
                while (newTile == null && direction != startingDirection);
                // A digger boxed in on all four sides is dropped; i is stepped back so the digger
                // that shifts into slot i is not skipped.
                if (newTile == null)
                {
                    diggers.RemoveAt(i);
                    i--;
                    continue;
                }

                currentTile = newTile;
                SetTile(currentTile, EmptyFloor, true);
                // The digger moves onto the cell it just opened, replacing its old entry.
                diggers[i] = newTile;
                numberOfTilesDug++;

                // Roll for a spawn: a second scan from a fresh random direction around the new
                // cell opens another wall cell and adds it as a new digger. The for loop reads
                // diggers.Count on each pass, so a spawned digger also acts later in the same
                // round.
                if (Random.Next(0, 100) < PercentChanceOfSpawningDiggers)
                {
                    startingDirection = (FourDirection)Random.Next(0, (int)FourDirection.Num);
                    newTile = null;
                    direction = startingDirection;
                    do
                    {
                        switch (direction)
                        {
                            case FourDirection.North: newTile = currentTile.CellAbove; break;
                            case FourDirection.South: newTile = currentTile.CellBelow; break;
                            case FourDirection.East: newTile = currentTile.CellToRight; break;
                            case FourDirection.West: newTile = currentTile.CellToLeft; break;
                        }
                        if (newTile != null && newTile.Variable != SolidWall) newTile = null;
                        direction++;
                        if (direction >= FourDirection.Num) direction = FourDirection.North;
                    }
                    while (newTile == null && direction != startingDirection);
                    if (newTile != null)
                    {
                        currentTile = newTile;
                        SetTile(currentTile, EmptyFloor, true);
                        diggers.Add(currentTile);
                        numberOfTilesDug++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same round-based digging as SeedCavernsInGroundInnerNarrow, but the main step is steered
    /// away from the side and bottom edges and spawns are refused within 10 tiles of them. The top
    /// edge gets no such margin.
    /// </summary>
    private void SeedCavernsInGroundInnerFat(int DesiredNumberOfTilesToDigOut, int PercentChanceOfSpawningDiggers, int StartingX, int StartingY, MersenneTwister Random)
    {
        ChunkScriptStampCell startingTile = GetTileByIndex(StartingX, StartingY), newTile;
        if (startingTile == null || startingTile.Variable != SolidWall)
        {
            int numberOfAttempts;

            StartingY = CurrentHeight / 8;
            StartingY = Random.Next(StartingY, CurrentHeight - StartingY);
            newTile = GetTileByIndex(StartingX, StartingY);
            numberOfAttempts = 0;
            while (newTile == null || newTile.Variable != SolidWall)
            {
                StartingX = CurrentWidth / 8;
                StartingX = Random.Next(StartingX, CurrentWidth - StartingX);
                StartingY = CurrentHeight / 8;
                StartingY = Random.Next(StartingY, CurrentHeight - StartingY);
                newTile = GetTileByIndex(StartingX, StartingY);

                numberOfAttempts++;
                if (numberOfAttempts > 100)
                {
                    break;
                }
            }
        }

        ChunkScriptStampCell currentTile = GetTileByIndex(StartingX, StartingY);

        SetTile(currentTile, EmptyFloor, true);
        diggers.Clear();
        diggers.Add(currentTile);

        while (numberOfTilesDug < DesiredNumberOfTilesToDigOut && diggers.Count > 0)
        {
            FourDirection startingDirection;
            FourDirection direction;
            for (int i = 0; i < diggers.Count; i++)
            {
                currentTile = diggers[i];
                // A roll of East within 10 tiles of the right edge is turned to West, West at X of
                // 10 or less to East, and South near the bottom to North. Example: with
                // CurrentWidth 80, a digger at X 72 that rolls East heads West, since 72 is at
                // least 70.
                direction = (FourDirection)Random.Next(0, (int)FourDirection.Num);
                switch (direction)
                {
                    case FourDirection.East:
                        if (currentTile.X >= CurrentWidth - 10) direction = FourDirection.West;
                        break;
                    case FourDirection.West:
                        if (currentTile.X <= 10) direction = FourDirection.East;
                        break;
                    case FourDirection.South:
                        if (currentTile.Y >= CurrentHeight - 10) direction = FourDirection.North;
                        break;
                }
                startingDirection = direction;
                newTile = null;
                // The scan after the steering has no edge checks, so if the steered direction is
                // blocked a digger can still step toward an edge.
                do
                {
                    switch (direction)
                    {
                        case FourDirection.North: newTile = currentTile.CellAbove; break;
                        case FourDirection.South: newTile = currentTile.CellBelow; break;
                        case FourDirection.East: newTile = currentTile.CellToRight; break;
                        case FourDirection.West: newTile = currentTile.CellToLeft; break;
                    }
                    if (newTile != null && newTile.Variable != SolidWall) newTile = null;
                    direction++;
                    if (direction >= FourDirection.Num) direction = FourDirection.North;
                }
                while (newTile == null && direction != startingDirection);
                if (newTile == null)
                {
                    diggers.RemoveAt(i);
                    i--;
                    continue;
                }

                currentTile = newTile;
                SetTile(currentTile, EmptyFloor, true);
                diggers[i] = currentTile;
                numberOfTilesDug++;

                if (Random.Next(0, 100) < PercentChanceOfSpawningDiggers)
                {
                    startingDirection = (FourDirection)Random.Next(0, (int)FourDirection.Num);
                    newTile = null;
                    direction = startingDirection;
                    do
                    {
                        // Each direction starts with no candidate, so a direction refused by the
                        // edge margin leaves newTile null and the scan moves on.
                        newTile = null;
                        switch (direction)
                        {
                            case FourDirection.North: newTile = currentTile.CellAbove; break;
                            case FourDirection.South:
                                if (currentTile.Y < CurrentHeight - 10)
                                    newTile = currentTile.CellBelow;
                                break;
                            case FourDirection.East:
                                if (currentTile.X < CurrentWidth - 10)
                                    newTile = currentTile.CellToRight;
                                break;
                            case FourDirection.West:
                                if (currentTile.X > 10)
                                    newTile = currentTile.CellToLeft;
                                break;
                        }

                        if (newTile != null && newTile.Variable != SolidWall) newTile = null;
                        direction++;
                        if (direction >= FourDirection.Num) direction = FourDirection.North;
                    }
                    while (newTile == null && direction != startingDirection);
                    if (newTile != null)
                    {
                        currentTile = newTile;
                        SetTile(currentTile, EmptyFloor, true);
                        diggers.Add(currentTile);
                        numberOfTilesDug++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Refills workingCells with every SolidWall cell that has at least one orthogonal EmptyFloor
    /// neighbour; neighbours off the map do not count.
    /// </summary>
    private void FindAllSolidWallsAdjacentToEmptyFloor()
    {
        ChunkScriptStampCell currentCell;

        workingCells.Clear();
        for (int i = 0; i < MapGrid.Count; i++)
        {
            currentCell = MapGrid[i];
            bool skip;
            if (currentCell.Variable == SolidWall)
            {
                skip = !((currentCell.CellAbove != null && currentCell.CellAbove.Variable == EmptyFloor) ||
                    (currentCell.CellBelow != null && currentCell.CellBelow.Variable == EmptyFloor) ||
                    (currentCell.CellToLeft != null && currentCell.CellToLeft.Variable == EmptyFloor) ||
                    (currentCell.CellToRight != null && currentCell.CellToRight.Variable == EmptyFloor));
            }
            else skip = true;
            if (!skip) workingCells.Add(currentCell); 
        }
    }

    /// <summary>
    /// Digs one random-walk tunnel. It starts at a random SolidWall cell and, on each step, may
    /// move one tile along X and one along Y by the given percent chances, opening a brush-shaped
    /// patch wherever it lands. It stops when the dug count meets the target or
    /// MaximumNumberOfAttempts moves have been made.
    /// </summary>
    private void DigWormTunnelsInGround(int DesiredNumberOfTilesToDigOutMin, int DesiredNumberOfTilesToDigOutMax, int MaximumNumberOfAttempts, int ChanceOfMovingX, int ChanceOfMovingY, int MinHeightToDig, int MaxHeightToDig, int WidthOfBrush, MersenneTwister Random)
    {
        int desiredTilesToDig;
        int tilesDug;
        int currentX, currentY, failX, failY;
        int attemptCount;
        bool changed;
        int resetCount;
        ChunkScriptStampCell currentTile;

        workingCells.Clear();
        for (int i = 0; i < MapGrid.Count; i++)
        {
            currentTile = MapGrid[i];
            if (currentTile.Variable == SolidWall) workingCells.Add(currentTile);
        }
        // With no wall anywhere there is nothing to dig, and the start pick below would have no
        // cell to draw.
        if (!(workingCells.Count > 0)) return;

        // Only cells actually turned from wall to floor add to tilesDug, so passing over open
        // ground makes no progress but still uses up attempts.
        desiredTilesToDig = Random.Next(DesiredNumberOfTilesToDigOutMin, DesiredNumberOfTilesToDigOutMax);
        tilesDug = 0;
        currentTile = workingCells[Random.Next(0,workingCells.Count)];
        tilesDug += DigWormTunnelAtLocation(currentTile.X, currentTile.Y, WidthOfBrush);
        currentX = currentTile.X; currentY = currentTile.Y;
        failX = currentTile.X; failY = currentTile.Y;

        attemptCount = 0;
        changed = false;
        resetCount = 0;

        while (tilesDug < desiredTilesToDig && attemptCount < MaximumNumberOfAttempts)
        {
            changed = false;
            if (Random.Next(0,100) < ChanceOfMovingX)
            {
                // At the left edge the walker is pushed back to column 1 without marking a change,
                // so that step neither digs nor counts as an attempt; at the right edge it is
                // moved to width minus 2 and does count.
                if (currentX <= 0) currentX = 1;
                else if (currentX >= CurrentWidth - 1) { currentX = CurrentWidth - 2; changed = true; }
                else
                {
                    currentX += Random.NextBool() ? 1 : -1;
                    changed = true;
                }
            }
            if (Random.Next(0, 100) < ChanceOfMovingY)
            {
                if (currentY <= 0) currentY = 1;
                else if (currentY >= CurrentHeight - 1) { currentY = CurrentHeight - 2; changed = true; }
                else
                {
                    currentY += Random.NextBool() ? 1 : -1;
                    changed = true;
                }
            }
            // Only a step that moved, or was pushed in from the right or bottom edge, looks up a
            // tile, digs and counts as an attempt; a step with no movement costs nothing.
            if (changed)
            {
                currentTile = GetTileByIndex(currentX, currentY);
                // A position off the grid returns the walker to its last position instead of
                // digging there.
                if (currentTile == null)
                {
                    currentX = failX;
                    currentY = failY;
                    resetCount++;
                }
                else
                {
                    tilesDug += DigWormTunnelAtLocation(currentX, currentY, WidthOfBrush);
                    resetCount = 0;
                }
                // The fallback position always tracks the walker's current position after each
                // counted step, so a later failed lookup returns it to where it last stood.
                failX = currentX;
                failY = currentY;
                attemptCount++;
            }
        }
    }

    /// <summary>
    /// Opens a patch around a point and returns how many wall cells it converted. Width 3 covers 13
    /// cells: the centre, two steps along each axis, and the four diagonals. Width 2 covers the
    /// centre and its four orthogonal neighbours; any other width throws.
    /// </summary>
    private int DigWormTunnelAtLocation(int Col, int Row, int WidthOfBrush)
    {
        int numberDugOut = 0;
        switch (WidthOfBrush)
        {
            case 3:
                numberDugOut += DigWormTunnelAtLocationInner(Col, Row);
                numberDugOut += DigWormTunnelAtLocationInner(Col - 1, Row);
                numberDugOut += DigWormTunnelAtLocationInner(Col + 1, Row);
                numberDugOut += DigWormTunnelAtLocationInner(Col - 2, Row);
                numberDugOut += DigWormTunnelAtLocationInner(Col + 2, Row);
                numberDugOut += DigWormTunnelAtLocationInner(Col, Row - 1);
                numberDugOut += DigWormTunnelAtLocationInner(Col, Row + 1);
                numberDugOut += DigWormTunnelAtLocationInner(Col, Row - 2);
                numberDugOut += DigWormTunnelAtLocationInner(Col, Row + 2);
                numberDugOut += DigWormTunnelAtLocationInner(Col - 1, Row - 1);
                numberDugOut += DigWormTunnelAtLocationInner(Col - 1, Row + 1);
                numberDugOut += DigWormTunnelAtLocationInner(Col + 1, Row - 1);
                numberDugOut += DigWormTunnelAtLocationInner(Col + 1, Row + 1);
                break;
            case 2:
                numberDugOut += DigWormTunnelAtLocationInner(Col, Row);
                numberDugOut += DigWormTunnelAtLocationInner(Col - 1, Row);
                numberDugOut += DigWormTunnelAtLocationInner(Col + 1, Row);
                numberDugOut += DigWormTunnelAtLocationInner(Col, Row - 1);
                numberDugOut += DigWormTunnelAtLocationInner(Col, Row + 1);
                break;
            default:
                throw new Exception("Not implementation for width " + WidthOfBrush + " in DigWormTunnelAtLocation!");
        }
        return numberDugOut;
    }
    /// <summary>
    /// Cells off the map or not SolidWall are left as they are and add 0; a wall cell becomes
    /// EmptyFloor and adds 1.
    /// </summary>
    private int DigWormTunnelAtLocationInner(int Col, int Row)
    {
        ChunkScriptStampCell target = GetTileByIndex(Col, Row);
        if (target == null || target.Variable != SolidWall) return 0;
        target.Variable = EmptyFloor;
        return 1;
    }
}
