/*
 * Turns the generator's cell grid into a MissionMapDefinition for one city map node.
 * GenerateMapDefinition picks a generation style from the node type, settles on a seed and calls
 * FillMap until it reports success, leaving MapGrid with one ChunkScriptStampCell per tile, each
 * carrying a ChunkScriptVariable. It then groups contiguous floor-like cells through
 * SetContiguousTilesIntoGroups, splits each group read back from CellsByGroup into rectangles,
 * places them as MapModel rooms, does the same for small door groups, and writes each room's floor
 * tiles into the definition. A last pass over MapGrid maps every cell's variable to a tile or
 * entity, marks the landing zone and calls CleanUpAllOldData. InitializeMapToCurrentSize builds
 * the row-major grid and links each cell to its four neighbours, which the door and finale code
 * walk.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public partial class InteriorGenerator //not a STUB, because it just gets given a Seed and no connections
{
    //These are all the defaults used
    public static ChunkScriptVariable NotYetDefined;
    private GeneralDifficulty CurrentDifficulty;

    /// <OUTPUTS>
    public List<ChunkScriptStampCell> MapGrid = new List<ChunkScriptStampCell>(); //The cells
    /// <summary>
    /// Entry y holds y * CurrentWidth, so with the default width of 64, row 3 starts at index 192
    /// of MapGrid.
    /// </summary>
    public List<int> MapGridIndexesByRow = new List<int>(); //Our index into the grid array for the first cell of a given row
    //<OUTPUTS/>

    /// <SCRIPT INPUTS>
    public InteriorGenerationStyle CurrentDefault = InteriorGenerationStyle.Mission_TrainingGround;
    private bool DisallowEastWallCuts = false;
    private bool DisallowSouthWallCuts = false;
    private int ChanceOfDoubleWideHalls = 60;
    private int LootClosetCountMin = 3;
    private int LootClosetCountMax = 5;
    private int AmmoClosetCountMin = 0;
    private int AmmoClosetCountMax = 1;
    private int HullRepairClosetCountMin = 0;
    private int HullRepairClosetCountMax = 1;
    private int StealthRepairClosetCountMin = 0;
    private int StealthRepairClosetCountMax = 1;
    private int FinaleWidth = 8;
    private int FinaleHeight = 8;
    private int FinaleCount = 1;
    private int FlavorObjectCountMin = 40;
    private int FlavorObjectCountMax = 70;
    private bool FlavorObjectsMustBeNextToWall = false;
    private bool FlavorObjectsMustNotEntirelyBlockHallways = false;
    private int BlockadeHalfCountMin = 0;
    private int BlockadeHalfCountMax = 3;
    private int PercentChanceOfLockedDoorsVersusBlast = 100;
    private int MinDistanceForSmallLootChests = 60;
    private int MinDistanceForComputers = 20;
    private int MaxComputersPerLevel = 5;
    private int MinDistanceForBotSpots = 8;
    private int MaximumAddedBotSpotsForDistance = 50;
    private int NumberOfBotSpotsPriorToDistance = 0;
    private int NumberOfBotSpotsToReduceToAfterAllAdding = 300;
    private int MinesCountMin = 0;
    private int MinesCountMax = 20;
    private int TripwireCountMin = 0;
    private int TripwireCountMax = 2;
    private int FuelTanksCountMin = 0;
    private int FuelTanksCountMax = 5;
    private int SpecialBotCountMin = 1;
    private int SpecialBotCountMax = 4;
    private int SwitchplateCountMin = -3;
    private int SwitchplateCountMax = 1;
    private int ExplosiveRunePatternCountMin = 1;
    private int ExplosiveRunePatternCountMax = 4;
    private int FlavorObjectPatternCountMin = 3;
    private int FlavorObjectPatternCountMax = 6;
    /// <summary>
    /// CurrentWidth and CurrentHeight size MapGrid in InitializeMapToCurrentSize and are also
    /// passed as the bounds of the MapModel and of the MissionMapDefinition, so all three cover the
    /// same area.
    /// </summary>
    private int CurrentWidth = 64; 
    private int CurrentHeight = 64;
    public int CurrentMapSeed;
    //<SCRIPT INPUTS/>


    //And make sure to clean these out in CleanUpAllOldData so as to not have a memory leak
    private List<ChunkScriptStampCell> oldMapGrid = null;
    /// <summary>
    /// Each inner list is one group of contiguous cells. SetContiguousTilesIntoGroups fills it, and
    /// GenerateMapDefinition reads it straight after each call, so the room pass and the door pass
    /// each work on their own grouping.
    /// </summary>
    public List<List<ChunkScriptStampCell>> CellsByGroupCopy = null;
    public List<List<ChunkScriptStampCell>> CellsByGroup = null;
    private int numberOfTilesDug = 0;

    /// <summary>
    /// The only work is resetting the static NotYetDefined marker. Because that field is static,
    /// constructing any InteriorGenerator replaces the instance that every generator compares
    /// against.
    /// </summary>
    public InteriorGenerator()
    {
        NotYetDefined = new ChunkScriptVariable(" ", "NotYetDefined"); //we need to define this because it's very important to have a variable that dictates "not yet used, this will get determined after a subsequent pass". So we need to snipe the name in an odd way like this
    }

    /// <summary>
    /// Rebuilds MapGrid in row-major order, so the cell at (x, y) sits at index y * CurrentWidth +
    /// x, and records each row's first index in MapGridIndexesByRow. Both lists are cleared first,
    /// so calling this again after a size change leaves no stale cells behind.
    /// </summary>
    private void InitializeMapToCurrentSize()
    {
        MapGrid.Clear();
        MapGridIndexesByRow.Clear();
        for (int y = 0; y < CurrentHeight; y++)
        {
            for (int x = 0; x < CurrentWidth; x++)
                MapGrid.Add(ChunkScriptStampCell.CreateEmpty(x, y));
            MapGridIndexesByRow.Add(y * CurrentWidth);
        }
        // Neighbour linking runs as a second pass so that every cell already exists when
        // GetTileByIndex looks it up. Edge cells ask for coordinates such as -1 or CurrentWidth,
        // and whatever GetTileByIndex returns for those becomes their neighbour on that side.
        for (int i = 0; i < MapGrid.Count; i++)
        {
            ChunkScriptStampCell cell = MapGrid[i];
            cell.CellAbove = GetTileByIndex(cell.X, cell.Y - 1);
            cell.CellBelow = GetTileByIndex(cell.X, cell.Y + 1);
            cell.CellToLeft = GetTileByIndex(cell.X - 1, cell.Y);
            cell.CellToRight = GetTileByIndex(cell.X + 1, cell.Y);
        }

    }

    /// <summary>
    /// Accepts a status string and ignores it.
    /// </summary>
    public void SetStatus(string Useless)
    {
        //nothing needed to show on client
    }

    /// <summary>
    /// Builds a complete mission map for CityNode. After FillMap, every further random choice (door
    /// kind per group, flavor set, terminal and rune variants, fuel tank size) is drawn from the
    /// same Random that supplied the seed, so the result depends on that generator's state as well
    /// as on the seed.
    /// </summary>
    public MissionMapDefinition GenerateMapDefinition(CityMapNode CityNode, MersenneTwister Random)
    {
        // WindyMap never survives: every case below, the default included, assigns Style, and an
        // unknown node type is logged and built as an office building.
        InteriorGenerationStyle Style = InteriorGenerationStyle.WindyMap; //just a default
        switch ( CityNode.TypeData.Type )
        {
            case CityMapNodeType.Hacker: Style = InteriorGenerationStyle.Mission_Hacker; break;
            case CityMapNodeType.OfficeBuilding: Style = InteriorGenerationStyle.Mission_OfficeBuilding; break;
            case CityMapNodeType.Firefight: Style = InteriorGenerationStyle.Mission_Firefight; break;
            case CityMapNodeType.Blockade: Style = InteriorGenerationStyle.Mission_Blockade; break;
            case CityMapNodeType.Armory: Style = InteriorGenerationStyle.Mission_Armory; break;
            case CityMapNodeType.Salvage: Style = InteriorGenerationStyle.Mission_Salvage; break;
            case CityMapNodeType.Overdrive: Style = InteriorGenerationStyle.Mission_Overdrive; break;
            case CityMapNodeType.Outrun: Style = InteriorGenerationStyle.Mission_Outrun; break;
            case CityMapNodeType.RobotCommandCenter: Style = InteriorGenerationStyle.Mission_RobotCommand; break;
            case CityMapNodeType.Destruction: Style = InteriorGenerationStyle.Mission_Destruction; break;
            case CityMapNodeType.PartsFab: Style = InteriorGenerationStyle.Mission_PartsFabricator; break;
            case CityMapNodeType.HostageRescue: Style = InteriorGenerationStyle.Mission_Hostage; break;
            case CityMapNodeType.ScienceStation: Style = InteriorGenerationStyle.Mission_ScienceLab; break;
            case CityMapNodeType.TrainingGround: Style = InteriorGenerationStyle.Mission_TrainingGround; break;
            case CityMapNodeType.ReactorFab: Style = InteriorGenerationStyle.Mission_ReactorFab; break;
            case CityMapNodeType.Shieldworks: Style = InteriorGenerationStyle.Mission_Shieldworks; break;
            case CityMapNodeType.PropulsionLab: Style = InteriorGenerationStyle.Mission_PropulsionLab; break;
            case CityMapNodeType.Assassination: Style = InteriorGenerationStyle.Mission_Assassination; break;
            case CityMapNodeType.Factory: Style = InteriorGenerationStyle.Mission_Factory; break;
            case CityMapNodeType.FuelDepot: Style = InteriorGenerationStyle.Mission_FuelDepot; break;
            case CityMapNodeType.Bahamut: Style = InteriorGenerationStyle.Mission_Bahamut; break;
            // HomeCommandDefense falls through to the next label, so both defense node types share
            // the Mission_Defense style.
            case CityMapNodeType.HomeCommandDefense:
            case CityMapNodeType.LastStandHQ: Style = InteriorGenerationStyle.Mission_Defense; break;
            default: ZenmevelDebugging.ZenmevelDebugLogSingleLine("Missing InteriorGenerationStyle for " + CityNode.TypeData.Type, Verbosity.Displayed); Style = InteriorGenerationStyle.Mission_OfficeBuilding; break;
        }
        // int.TryParse writes 0 into Seed when the text is not a number, which is why a failed
        // parse is set back to -1. A null textbox leaves Seed at -1, and a parsed value of -1 is
        // also treated as no forced seed.
        int Seed = -1;
        if (DeveloperHijinksWindow.Instance.forceMapSeedTextbox != null && !int.TryParse( DeveloperHijinksWindow.Instance.forceMapSeedTextbox.GetText(), out Seed ))
            Seed = -1;
        // Without a forced seed, one is drawn from Random in the range starting at 0 up to
        // 1000000000.
        if (Seed == -1)
            Seed = Random.Next(0, 1000000000);
        // FillMap runs once before the counter is checked, and the loop ends on the first success
        // or when timesTried reaches zero, so at most 1001 seeds are tried and the code below goes
        // on with whatever grid the last call produced.
        int timesTried = 1000;
        while (!FillMap(Style, Seed, true, false, World.Instance.Difficulty.Difficulty) && timesTried > 0)
        {//We already set dimensions before calling FillMap, so don't tell it to re-try itself!
            Seed = Random.Next(0, 1000000000);
            timesTried--;
        }
        ZenmevelDebugging.ZenmevelDebugLogSingleLine("Mapgen: " + Style + " " + Seed, Verbosity.Silent);
        // Only the first LandingZone cell in row-major order is kept. If there is none,
        // hasLandingZone stays false and no landing tile is written at the end.
        ZenmevelPoint landingZone = ZenmevelPoint.ZeroZeroPoint;
        bool hasLandingZone = false;
        for ( int i = 0; i < MapGrid.Count; i++ )
        {
            ChunkScriptStampCell cell = MapGrid[i];
            if ( cell.Variable == LandingZone )
            {
                hasLandingZone = true;
                landingZone.X = cell.X;
                landingZone.Y = cell.Y;
                break;
            }
        }

        MissionMapDefinition toReturn = null;
        MapModel model = null;
        //now let's go and create all of our non-door rooms via jumbo rectangles
        {
            // Every variable listed here counts as part of a room's floor, so cells holding
            // objects such as mines, loot, computers or teleporters merge with the floor around
            // them. Door variables, SolidWall and variables not listed, such as the large loot
            // container, the repair bays or the wall borders, stay out of these groups.
            ChunkScriptVariable[] variablesToGroupOff = new ChunkScriptVariable[]
            {
                InteriorGenerator.EmptyFloor,
                InteriorGenerator.LandingZone,
                InteriorGenerator.FlavorObject,
                InteriorGenerator.Mines,
                InteriorGenerator.Tripwire,                
                InteriorGenerator.KeyMonster,
                InteriorGenerator.LootContainerSmall,
                InteriorGenerator.FinaleZone,
                InteriorGenerator.MissionExit,
                InteriorGenerator.Blockade,
                InteriorGenerator.ExplosiveRune,
                InteriorGenerator.ElectricFloor,
                InteriorGenerator.Switchplate,
                InteriorGenerator.HumanReactor,
                InteriorGenerator.FuelTank,
                InteriorGenerator.BotSpot,
                InteriorGenerator.BotSpotSpecial,
                InteriorGenerator.SafeArea1,
                InteriorGenerator.SafeArea2,
                InteriorGenerator.SafeArea3,
                InteriorGenerator.SafeArea4,
                InteriorGenerator.SafeArea5,
                InteriorGenerator.SafeArea6,
                InteriorGenerator.SafeArea7,
                InteriorGenerator.SafeArea8,
                InteriorGenerator.SafeArea9,
                InteriorGenerator.SafeArea10,
                InteriorGenerator.Teleporter1,
                InteriorGenerator.Teleporter2,
                InteriorGenerator.Teleporter3,
                InteriorGenerator.Teleporter4,
                InteriorGenerator.Teleporter5,
                InteriorGenerator.Teleporter6,
                InteriorGenerator.Teleporter7,
                InteriorGenerator.Teleporter8,
                InteriorGenerator.Teleporter9,
                InteriorGenerator.Teleporter10,
                InteriorGenerator.ComputerManufacturing,
                InteriorGenerator.ComputerScavenging,
                InteriorGenerator.ComputerIntel,
                InteriorGenerator.ComputerPotion,
            };
            SetContiguousTilesIntoGroups( variablesToGroupOff );

            // One model spans the whole grid, and each non-empty group below becomes one room in
            // it.
            model = MapModel.Create( ZenmevelRectangle.Create( 0, 0, CurrentWidth, CurrentHeight ) );
            // Each group is handled on its own: its rectangles, floor type and role depend only on
            // its own cells.
            for ( int i = 0; i < CellsByGroup.Count; i++ )
            {
                List<ChunkScriptStampCell> cellList = CellsByGroup[i];
                if ( cellList.Count <= 0 )
                    continue;
                // The circumscribing rectangle bounds the group, so the occupancy grid below only
                // needs its width and height.
                ZenmevelRectangle rectangleCircumscribingList = Helper_GetRectangleCircumscribingCellList( cellList );
                // isCellWithinList is indexed [row][column]. In these loops x counts rows up to
                // Height and y counts columns up to Width, the reverse of the map's X and Y
                // naming.
                bool[][] isCellWithinList = new bool[ rectangleCircumscribingList.Height ][];
                for ( int x = 0; x < rectangleCircumscribingList.Height; x++ )
                {
                    isCellWithinList[x] = new bool[rectangleCircumscribingList.Width];
                    for ( int y = 0; y < rectangleCircumscribingList.Width; y++ )
                        isCellWithinList[x][y] = false;
                }
                for ( int j = 0; j < cellList.Count; j++ )
                {
                    ChunkScriptStampCell cell = cellList[j];
                    // Cells are stored relative to the rectangle's top-left corner, which relies
                    // on every cell of the list lying inside the circumscribing rectangle.
                    isCellWithinList[ cell.Y - rectangleCircumscribingList.Y ][ cell.X - rectangleCircumscribingList.X ] = true;
                }
                // Cells are split greedily into disjoint rectangles. Scanning rows top to bottom,
                // each still-set cell starts a rectangle that takes every contiguous set cell to
                // its right, then every following row whose whole column range is set; claimed
                // cells are cleared so none lands in two rectangles. For an L of (0,0), (1,0) and
                // (0,1), the first rectangle is 2 wide and 1 high because (1,1) is unset, and
                // (0,1) then becomes a 1x1 rectangle.
                List<ZenmevelRectangle> rectanglesInThisList = new List<ZenmevelRectangle>();
                for ( int x = 0; x < rectangleCircumscribingList.Height; x++ )
                {
                    for ( int y = 0; y < rectangleCircumscribingList.Width; y++ )
                    {
                        if ( !isCellWithinList[ x ][ y ] )
                            continue;
                        //Now, this is the start of a new rectangle. Go to the right, as far as we can, while we still have contiguity
                        int widthOfThisRectarngle;
                        // The starting cell is set, so the width is at least 1. The loop also
                        // stops at the right edge of the bounding rectangle.
                        for ( widthOfThisRectarngle = 0; y + widthOfThisRectarngle < rectangleCircumscribingList.Width; widthOfThisRectarngle++ )
                        {
                            if ( !isCellWithinList[ x ][ y + widthOfThisRectarngle ] )
                                break;
                            isCellWithinList[ x ][ y + widthOfThisRectarngle ] = false;
                        }
                        //Next, we go down, and stop when we hit a row that is not in the same exact range
                        int heightOfThisRectarngle;
                        bool foundNonMatch;
                        // Height starts at 1 for the row already claimed. A further row is taken
                        // only if every cell in the columns from y up to y + width is set, so a
                        // single gap ends the rectangle, and the walk also stops at the bottom of
                        // the bounding rectangle.
                        for ( heightOfThisRectarngle = 1; x + heightOfThisRectarngle < rectangleCircumscribingList.Height; heightOfThisRectarngle++ )
                        {
                            foundNonMatch = false;
                            for ( int j = y; j < y + widthOfThisRectarngle; j++ )
                            {
                                if ( !isCellWithinList[x + heightOfThisRectarngle][j] )
                                {
                                    foundNonMatch = true;
                                    break;
                                }
                            }
                            if ( foundNonMatch )
                                break;
                            //okay if we get here we're going to use this whole range, down to here
                            for ( int j = y; j < y + widthOfThisRectarngle; j++ )
                            {
                                isCellWithinList[x + heightOfThisRectarngle][j] = false;
                            }
                        }
                        //Now we can add our rectangle for consideration
                        ZenmevelRectangle rectangleForConsideration = ZenmevelRectangle.Create( (short)( y + rectangleCircumscribingList.X ), (short)( x + rectangleCircumscribingList.Y ), (short)widthOfThisRectarngle, (short)heightOfThisRectarngle );
                        // Local row and column were turned back into map coordinates, X = column +
                        // left edge and Y = row + top edge, and cast to short for
                        // ZenmevelRectangle.Create.
                        rectanglesInThisList.Add( rectangleForConsideration );
                    }
                }
                if (rectanglesInThisList.Count <= 0)
                    continue;
                //Now, with this List, let's go and place our Rect!
                WorldMapTileType typeToUseForCell = WorldMapTileType.Floor;
                // The group's first cell decides how it is handled: groups starting on
                // NotYetDefined or SolidWall are not placed, and every other branch yields plain
                // Floor.
                if (cellList[0].Variable == InteriorGenerator.NotYetDefined || cellList[0].Variable == InteriorGenerator.SolidWall)
                    continue;
                else if ( cellList[ 0 ].Variable == InteriorGenerator.EmptyFloor )
                    typeToUseForCell = WorldMapTileType.Floor;
                else if ( cellList[ 0 ].Variable.DisplayAs == InteriorGenerator.DoorAuto.DisplayAs )
                    typeToUseForCell = WorldMapTileType.Floor;
                else
                    typeToUseForCell = WorldMapTileType.Floor;
                // A group becomes a Room as soon as one of its rectangles is wider or taller than
                // 2, and a Hallway only when every rectangle fits inside 2x2. A 1x5 strip is one
                // rectangle of height 5 and so counts as a Room, while a group split into a 2x1
                // and a 1x1 rectangle counts as a Hallway.
                bool useHallwayOnEitherDoorOverride = false;
                for (int j = 0; j < rectanglesInThisList.Count; j++)
                {
                    var rect = rectanglesInThisList[j];
                    if (rect.Width <= 2 && rect.Height <= 2)
                        continue;
                    useHallwayOnEitherDoorOverride = true;
                    break;
                }
                // The room is anchored at the first rectangle found in the scan, which is the
                // top-most one, with the first set cell of that row as its corner.
                MapModelRoomRole roleToBeToUseForCell;
                if (useHallwayOnEitherDoorOverride)
                    roleToBeToUseForCell = MapModelRoomRole.Room;
                else
                    roleToBeToUseForCell = MapModelRoomRole.Hallway;
                //Finally actually place the room
                model.PlaceRoom(ZenmevelPoint.Create(rectanglesInThisList[0].X, rectanglesInThisList[0].Y), typeToUseForCell, roleToBeToUseForCell, rectanglesInThisList.ToArray() );
            }
        }

        //Cool, now the doors
        {
            // Door variables get their own grouping pass, run after the room loop. From here on
            // CellsByGroup is read as the door groups.
            ChunkScriptVariable[] variablesToGroupOff = new ChunkScriptVariable[]
            {
                InteriorGenerator.DoorBlast,
                InteriorGenerator.DoorNormal,
                InteriorGenerator.DoorLocked,
                InteriorGenerator.DoorGlass,
                InteriorGenerator.DoorAuto,
                InteriorGenerator.DoorStub,
            };
            SetContiguousTilesIntoGroups( variablesToGroupOff );
            //now place each of them as a quick 1x1 map model structure
            for ( int i = 0; i < CellsByGroup.Count; i++ )
            {
                List<ChunkScriptStampCell> cellList = CellsByGroup[i];
                if ( cellList.Count <= 0 )
                    continue;
                ZenmevelRectangle rectangleCircumscribingList = Helper_GetRectangleCircumscribingCellList( cellList );
                // Only 1x1, 1x2 and 2x1 door groups are placed: anything wider or taller than 2 is
                // skipped here, and the next check drops the 2x2 case.
                if ( rectangleCircumscribingList.Width > 2 || rectangleCircumscribingList.Height > 2 )
                    continue;
                if ( rectangleCircumscribingList.Width > 1 && rectangleCircumscribingList.Height > 1 )
                    continue;
                bool isVertical;
                bool isObviouslyVertical;
                // A single-cell door takes its orientation from the cell above: floor or the
                // landing zone there selects the Rotation90 variant, anything else Rotation0.
                // Because isObviouslyVertical is false, the full-size door type is used, not a
                // half.
                if ( rectangleCircumscribingList.Width == 1 && rectangleCircumscribingList.Height == 1 ) //it's 1x1
                {
                    ChunkScriptStampCell maybeFloor = cellList[0].CellAbove;
                    if ( maybeFloor != null && ( maybeFloor.Variable == InteriorGenerator.EmptyFloor || maybeFloor.Variable == InteriorGenerator.LandingZone ) )
                        isVertical = true;
                    else
                        isVertical = false;
                    isObviouslyVertical = false;
                }
                else
                {
                    // A 1x2 (taller) group sets both flags and gets the Half_Rotation90 variant. A
                    // 2x1 group leaves both false and gets the full Rotation0 variant.
                    isVertical = rectangleCircumscribingList.Height > 1;
                    isObviouslyVertical = isVertical;
                }
                WorldMapTileType tileType = WorldMapTileType.None;
                // One draw per door group picks its kind. Among 0 to 9, eight values give a blast
                // door, 6 gives a normal door and 8 a glass door, and any other value falls to the
                // locked half door.
                switch ( Random.Next(0,10) )
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 7:
                    case 9:
                        tileType = isObviouslyVertical ? ( isVertical ? WorldMapTileType.Door_Blast_Half_Rotation90 : WorldMapTileType.Door_Blast_Half_Rotation0 ) : ( isVertical ? WorldMapTileType.Door_Blast_Rotation90 : WorldMapTileType.Door_Blast_Rotation0 ); break;
                    case 6:
                        tileType = isObviouslyVertical ? ( isVertical ? WorldMapTileType.Door_Normal_Half_Rotation90 : WorldMapTileType.Door_Normal_Half_Rotation0 ) : ( isVertical ? WorldMapTileType.Door_Normal_Rotation90 : WorldMapTileType.Door_Normal_Rotation0 ); break;
                    case 8:
                        tileType = isObviouslyVertical ? ( isVertical ? WorldMapTileType.Door_Glass_Half_Rotation90 : WorldMapTileType.Door_Glass_Half_Rotation0 ) : ( isVertical ? WorldMapTileType.Door_Glass_Rotation90 : WorldMapTileType.Door_Glass_Rotation0 ); break;
                    default:
                        tileType = WorldMapTileType.Door_Locked_Half_Rotation0; break;
                }
                if ( tileType == WorldMapTileType.None )
                    continue;
                MapModelRoomRole roleToBeToUseForCell = MapModelRoomRole.Door;
                // Each door is a Door-role room made of its one bounding rectangle. The per-cell
                // pass further down writes door tiles again, through
                // Helper_SetPotentialTwoTileMapTiles, for cells holding DoorAuto, DoorBlast,
                // DoorGlass, DoorLocked or DoorNormal.
                model.PlaceRoom( ZenmevelPoint.Create( rectangleCircumscribingList.X, rectangleCircumscribingList.Y ), tileType, roleToBeToUseForCell, new ZenmevelRectangle[] { rectangleCircumscribingList } );
            }
        }
        // The definition is built from the finished model with the same grid size, keyed by the
        // node's PrimaryKeyID.
        toReturn = MissionMapDefinition.Create( model, CurrentWidth, CurrentHeight, CityNode.PrimaryKeyID, WorldMapTileType.None );
        //And now the one off singleton mission things. These all always have a defaults set
        for ( int i = 0; i < model.Rooms.Count; i++ )
        {
            // Every tile of every component rectangle gets its room's FloorType, tagged with the
            // room's index i in model.Rooms.
            MapModelRoom mapModelRoom = model.Rooms[i];
            for ( int j = 0; j < mapModelRoom.ComponentRectangles.Count; j++ )
            {
                ZenmevelRectangle rectangle = mapModelRoom.ComponentRectangles[j];
                for ( int x = 0; x < rectangle.Width; x++ )
                    for ( int y = 0; y < rectangle.Height; y++ )
                    {
                        ZenmevelPoint offset = ZenmevelPoint.Create( x, y );
                        WorldMapTileType wmtToUse = mapModelRoom.FloorType;
                        //We want to reverse the rotation, as the tiles will still collapse up and down by the rotation they are given the opposite way
                        offset.X *= -1;
                        // Worked example: the tile at column 2, row 1 of a rectangle gets the
                        // offset (-2, -1), which points back to the rectangle's top-left corner.
                        offset.Y *= -1;
                        toReturn.SetTileAtPoint( i, ZenmevelPoint.Create( rectangle.X + x, rectangle.Y + y ), wmtToUse, offset );
                    }
            }
        }

        // One flavor object set is chosen per map, and every FlavorObject cell below draws a
        // random entry from that same set.
        List<WorldMapTileTypeData> flavorObjectsToUse = WorldMapTileTypeData.FlavorObjectsBySet[ Random.Next( 0, WorldMapTileTypeData.FlavorObjectsBySet.Length ) ];

        // Branches are tested in order and the first match wins, so each cell gets at most one
        // object here, in addition to any room floor already written. Variables with no branch,
        // such as DoorStub or SolidWall, add nothing in this pass.
        for ( int i = 0; i < MapGrid.Count; i++ )
        {
            // Fuel tanks become entities rather than tiles, with a NextBool coin flip between the
            // normal and the jumbo tank. All three wall border variables give the same WallBorder
            // tile, and Teleporter1 maps to the unnumbered Teleporter tile while 2 to 10 map to
            // their numbered tiles.
            ChunkScriptStampCell cell = MapGrid[i];
            if ( cell.Variable == InteriorGenerator.DoorAuto )
                Helper_SetPotentialTwoTileMapTiles( cell, toReturn, WorldMapTileType.Door_Auto_Half_Rotation0, WorldMapTileType.Door_Auto_Half_Rotation90, WorldMapTileType.Door_Auto_Rotation0, WorldMapTileType.Door_Auto_Rotation90 );
            else if ( cell.Variable == InteriorGenerator.DoorBlast )
                Helper_SetPotentialTwoTileMapTiles( cell, toReturn, WorldMapTileType.Door_Blast_Half_Rotation0, WorldMapTileType.Door_Blast_Half_Rotation90, WorldMapTileType.Door_Blast_Rotation0, WorldMapTileType.Door_Blast_Rotation90 );
            else if ( cell.Variable == InteriorGenerator.DoorGlass )
                Helper_SetPotentialTwoTileMapTiles( cell, toReturn, WorldMapTileType.Door_Glass_Half_Rotation0, WorldMapTileType.Door_Glass_Half_Rotation90, WorldMapTileType.Door_Glass_Rotation0, WorldMapTileType.Door_Glass_Rotation90 );
            else if ( cell.Variable == InteriorGenerator.DoorLocked )
                Helper_SetPotentialTwoTileMapTiles( cell, toReturn, WorldMapTileType.Door_Locked_Half_Rotation0, WorldMapTileType.Door_Locked_Half_Rotation90, WorldMapTileType.Door_Locked_Rotation0, WorldMapTileType.Door_Locked_Rotation90 );
            else if ( cell.Variable == InteriorGenerator.DoorNormal )
                Helper_SetPotentialTwoTileMapTiles( cell, toReturn, WorldMapTileType.Door_Normal_Half_Rotation0, WorldMapTileType.Door_Normal_Half_Rotation90, WorldMapTileType.Door_Normal_Rotation0, WorldMapTileType.Door_Normal_Rotation90 );
            else if ( cell.Variable == InteriorGenerator.LootContainerLarge )
                toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.LootContainer );
            else if ( cell.Variable == InteriorGenerator.LootContainerSmall )
                toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.LootContainerSmall );
            else if ( cell.Variable == InteriorGenerator.ComputerIntel )
                toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.ComputerTerminal_Intel );
            else if ( cell.Variable == InteriorGenerator.Mines )
                toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.Mines );
            else if ( cell.Variable == InteriorGenerator.Tripwire )
                toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.Tripwire );
            else if ( cell.Variable == InteriorGenerator.ComputerPotion || cell.Variable == InteriorGenerator.ComputerScavenging || cell.Variable == InteriorGenerator.ComputerManufacturing )
            {
                // Intel terminals are matched earlier, so only the potion, scavenging and
                // manufacturing computers reach this draw. Values 2 to 12 pick the matching
                // numbered debuff terminal, and any other value, such as 1, picks the unnumbered
                // one.
                switch ( Random.NextInclus( 1, 12 ) )
                {
                    case  2: toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.ComputerTerminal_RobotDebuffs2 ); break;
                    case  3: toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.ComputerTerminal_RobotDebuffs3 ); break;
                    case  4: toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.ComputerTerminal_RobotDebuffs4 ); break;
                    case  5: toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.ComputerTerminal_RobotDebuffs5 ); break;
                    case  6: toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.ComputerTerminal_RobotDebuffs6 ); break;
                    case  7: toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.ComputerTerminal_RobotDebuffs7 ); break;
                    case  8: toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.ComputerTerminal_RobotDebuffs8 ); break;
                    case  9: toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.ComputerTerminal_RobotDebuffs9 ); break;
                    case 10: toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.ComputerTerminal_RobotDebuffs10 ); break;
                    case 11: toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.ComputerTerminal_RobotDebuffs11 ); break;
                    case 12: toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.ComputerTerminal_RobotDebuffs12 ); break;
                    default: toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.ComputerTerminal_RobotDebuffs ); break;
                }
            }
            else if ( cell.Variable == InteriorGenerator.ExplosiveRune )
            {
                // Runes follow the same pattern: 2 to 8 pick the matching numbered rune, and
                // anything else gives ExplosiveRune1.
                switch ( Random.NextInclus( 1, 8 ) )
                {
                    case  2: toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.ExplosiveRune2 ); break;
                    case  3: toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.ExplosiveRune3 ); break;
                    case  4: toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.ExplosiveRune4 ); break;
                    case  5: toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.ExplosiveRune5 ); break;
                    case  6: toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.ExplosiveRune6 ); break;
                    case  7: toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.ExplosiveRune7 ); break;
                    case  8: toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.ExplosiveRune8 ); break;
                    default: toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.ExplosiveRune1 ); break;
                }
            }
            else if ( cell.Variable == InteriorGenerator.ElectricFloor )
                toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.ElectricFloor );
            else if ( cell.Variable == InteriorGenerator.Switchplate )
                toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.Switchplate );
            else if ( cell.Variable == InteriorGenerator.HumanReactor )
                toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.HumanReactor );
            else if ( cell.Variable == InteriorGenerator.FuelTank )
                toReturn.SetTileEntityAtPoint( ZenmevelPoint.Create( cell.X, cell.Y ), Random.NextBool() ? GameEntityType.FuelTank : GameEntityType.JumboFuelTank );
            else if ( cell.Variable == InteriorGenerator.AmmoChest )
                toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.AmmoChest );
            else if ( cell.Variable == InteriorGenerator.HullRepairBay )
                toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.HullRepairBay );
            else if ( cell.Variable == InteriorGenerator.StealthGeneratorBay )
                toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.StealthGeneratorBay );
            else if ( cell.Variable == InteriorGenerator.WallBorder1 )
                toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.WallBorder );
            else if ( cell.Variable == InteriorGenerator.WallBorder2 )
                toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.WallBorder );
            else if ( cell.Variable == InteriorGenerator.WallBorder3 )
                toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.WallBorder );
            else if ( cell.Variable == InteriorGenerator.FlavorObject )
                toReturn.SetTileAtPoint( cell.X, cell.Y, flavorObjectsToUse[ Random.Next( 0, flavorObjectsToUse.Count ) ].TileType );
            else if ( cell.Variable == InteriorGenerator.Blockade )
                Helper_SetBlockade( cell, toReturn, Random );
            else if ( cell.Variable == InteriorGenerator.BotSpot )
                toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.BotSpot );
            else if ( cell.Variable == InteriorGenerator.BotSpotSpecial )
                toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.BotSpotSpecial );
            else if ( cell.Variable == InteriorGenerator.Teleporter1 )
                toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.Teleporter );
            else if ( cell.Variable == InteriorGenerator.Teleporter2 )
                toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.Teleporter2 );
            else if ( cell.Variable == InteriorGenerator.Teleporter3 )
                toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.Teleporter3 );
            else if ( cell.Variable == InteriorGenerator.Teleporter4 )
                toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.Teleporter4 );
            else if ( cell.Variable == InteriorGenerator.Teleporter5 )
                toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.Teleporter5 );
            else if ( cell.Variable == InteriorGenerator.Teleporter6 )
                toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.Teleporter6 );
            else if ( cell.Variable == InteriorGenerator.Teleporter7 )
                toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.Teleporter7 );
            else if ( cell.Variable == InteriorGenerator.Teleporter8 )
                toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.Teleporter8 );
            else if ( cell.Variable == InteriorGenerator.Teleporter9 )
                toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.Teleporter9 );
            else if ( cell.Variable == InteriorGenerator.Teleporter10 )
                toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.Teleporter10 );
            else if ( //combine all safe areas, which mostly are for map-making sake
                cell.Variable == InteriorGenerator.SafeArea1 ||
                cell.Variable == InteriorGenerator.SafeArea2 ||
                cell.Variable == InteriorGenerator.SafeArea3 ||
                cell.Variable == InteriorGenerator.SafeArea4 ||
                cell.Variable == InteriorGenerator.SafeArea5 ||
                cell.Variable == InteriorGenerator.SafeArea6 ||
                cell.Variable == InteriorGenerator.SafeArea7 ||
                cell.Variable == InteriorGenerator.SafeArea8 ||
                cell.Variable == InteriorGenerator.SafeArea9 ||
                cell.Variable == InteriorGenerator.SafeArea10
                )
            {
                // Safe areas add nothing of their own. Their cells were grouped with the floor
                // above, so they keep that room floor.
                continue;
            }
            else if ( cell.Variable == InteriorGenerator.KeyMonster )
            {
                // Only Outrun nodes have a key monster, placed as a MurderBot entity. For any
                // other node type the cell only produces a log line.
                switch ( CityNode.TypeData.Type )
                {
                    case CityMapNodeType.Outrun:
                        toReturn.SetTileEntityAtPoint( ZenmevelPoint.Create( cell.X, cell.Y ), GameEntityType.MurderBot );
                        break;
                    default:
                        ZenmevelDebugging.ZenmevelDebugLogSingleLine( "No KeyMonster defined for " + CityNode.TypeData.MissionVictoryType + "!", Verbosity.Displayed );
                        break;
                }
            }
            else if ( cell.Variable == InteriorGenerator.MissionExit )
                toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.MissionExit );
            else if ( cell.Variable == InteriorGenerator.FinaleZone )
            {
                // Each finale cell is handled on its own. It walks up, then left, along cells with
                // the same variable to reach the zone's top-left corner, and its distance from
                // that corner becomes a negative offset.
                ZenmevelPoint offset = ZenmevelPoint.ZeroZeroPoint;
                //walk up until we find a thing that isn't a finale zone, then walk left, effectively getting us to the left-top corner
                ChunkScriptStampCell actualCell = cell;
                while ( actualCell.CellAbove != null && actualCell.CellAbove.Variable == cell.Variable )
                    actualCell = actualCell.CellAbove;
                while ( actualCell.CellToLeft != null && actualCell.CellToLeft.Variable == cell.Variable )
                    actualCell = actualCell.CellToLeft;
                WorldMapTileType tileTypeForFinale = WorldMapTileType.None;
                // AllEnemiesDestroyed and AllBossesDestroyed leave the type as None, so nothing is
                // placed. Victory types with no case also log and place nothing.
                switch ( CityNode.TypeData.MissionVictoryType )
                {
                    case MissionVictoryConditionType.ReactorDestroyed:
                        tileTypeForFinale = WorldMapTileType.EnergyReactor;
                        break;
                    case MissionVictoryConditionType.StandingNextToArmory:
                        tileTypeForFinale = WorldMapTileType.ArmoryStructure;
                        break;
                    case MissionVictoryConditionType.StandingNextToConstructionVehicle:
                        tileTypeForFinale = WorldMapTileType.ConstructionVehicle;
                        break;
                    case MissionVictoryConditionType.InvincibleRobotControlComputerDestroyed:
                        tileTypeForFinale = WorldMapTileType.ChaseSequenceCommandComputer;
                        break;
                    case MissionVictoryConditionType.RobotCommandComputerDestroyed:
                        tileTypeForFinale = WorldMapTileType.RobotCommandComputer;
                        break;
                    case MissionVictoryConditionType.RobotFabricationMachineDestroyed:
                        tileTypeForFinale = WorldMapTileType.RobotFabricationMachine;
                        break;
                    case MissionVictoryConditionType.LargeFuelDepotTankDestroyed:
                        tileTypeForFinale = WorldMapTileType.LargeFuelDepotTank;
                        break;
                    case MissionVictoryConditionType.StandingNextToPartsFabricator:
                        tileTypeForFinale = WorldMapTileType.PartsFabricator;
                        break;
                    case MissionVictoryConditionType.StandingNextToScienceStation:
                        tileTypeForFinale = WorldMapTileType.ScienceStation;
                        break;
                    case MissionVictoryConditionType.StandingNextToShieldworks:
                        tileTypeForFinale = WorldMapTileType.Shieldworks;
                        break;
                    case MissionVictoryConditionType.StandingNextToReactorFabricator:
                        tileTypeForFinale = WorldMapTileType.ReactorFabricator;
                        break;
                    case MissionVictoryConditionType.StandingNextToPropulsionLab:
                        tileTypeForFinale = WorldMapTileType.PropulsionLab;
                        break;
                    case MissionVictoryConditionType.StandingNextToBahamutDevice:
                        tileTypeForFinale = WorldMapTileType.BahamutDevice;
                        break;
                    case MissionVictoryConditionType.HostagesSaved:
                        tileTypeForFinale = WorldMapTileType.HumanCryopod;
                        break;
                    case MissionVictoryConditionType.AllEnemiesDestroyed:
                    case MissionVictoryConditionType.AllBossesDestroyed:
                        //do nothing, the locus will be filled with enemies
                        break;
                    default:
                        ZenmevelDebugging.ZenmevelDebugLogSingleLine( "No FinaleZone defined for " + CityNode.TypeData.MissionVictoryType + "!", Verbosity.Displayed );
                        break;
                }
                if ( tileTypeForFinale != WorldMapTileType.None )
                {
                    bool shouldStillPlace = true;
                    //This is used to ensure that we do not try to offset into another finale tile, which would be drawn on a higher height and thus would show over the top of this offset's base height 
                    if ( actualCell != cell )
                    {
                        // Worked example: with an 8-wide finale zone and a structure whose
                        // MultiTileWidth is 3, a cell 5 columns right of the corner has offsetX 5,
                        // which is at least 3, so it gets no tile. A cell at offsetX 2 gets offset
                        // (-2, 0). Structures one tile wide or high are never skipped along that
                        // axis.
                        int offsetX = cell.X - actualCell.X;
                        int offsetY = cell.Y - actualCell.Y;
                        WorldMapTileTypeData typeData = WorldMapTileTypeData.Lookup[ (int)tileTypeForFinale ];
                        // Lookup is indexed by the tile type's integer value.
                        if ( typeData.MultiTileWidth > 1 && offsetX >= typeData.MultiTileWidth )
                            shouldStillPlace = false;
                        else if ( typeData.MultiTileHeight > 1 && offsetY >= typeData.MultiTileHeight )
                            shouldStillPlace = false;
                        offset = ZenmevelPoint.Create( -offsetX, -offsetY );
                    }
                    if ( shouldStillPlace )
                        toReturn.SetTileAtPoint( cell.X, cell.Y, tileTypeForFinale, offset );
                }
            }
            else if ( cell.Variable == InteriorGenerator.EmptyFloor )
            {
                // A null here means no room tile was written at this floor cell. It is logged and
                // patched with a plain Floor tile so the map keeps a floor there.
                if ( toReturn.GetCellAtPoint( cell.X, cell.Y ) == null )
                {
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Missing floor cell!", Verbosity.Displayed );
                    toReturn.SetTileAtPoint( cell.X, cell.Y, WorldMapTileType.Floor );
                }
            }
        }
        // The landing tile is written after the per-cell pass, at the point found before grouping.
        if ( hasLandingZone )
            toReturn.SetTileAtPoint( landingZone, WorldMapTileType.LandingZone );
        // Called only after the last read of MapGrid and CellsByGroup, since the old-data fields
        // are meant to be cleaned out there.
        CleanUpAllOldData();
        return toReturn;
    }
}
