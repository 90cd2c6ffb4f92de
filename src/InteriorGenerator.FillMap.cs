/*
 * Builds one interior map for a chosen generation style and seed, and returns what InteriorCleanup
 * reports. FillMap first stores the seed and difficulty, clears the grid and resets the tuning
 * fields on the instance, so values left by an earlier call do not carry over. The style then
 * selects one of seven building branches or a fallback that only logs. Each building branch
 * creates a MersenneTwister from the seed, usually sets the map size, and lays down a base layout:
 * a RoguelikeMapper grid, naive patterns on a plain fill, a RoguelikeMapper2 grid, dug caverns or
 * worm tunnels. It then runs some of the shared stub, passage-cutting and door passes and ends in
 * InteriorCleanup; afterwards old adjacency data is cleared unless the caller asks to keep it.
 */
using System;
using System.Collections.Generic;

public partial class InteriorGenerator
{
    /// <summary>
    /// Returns anyIssues, which is the value returned by InteriorCleanup in every building branch,
    /// or true when the style falls to the default case. Besides the return value, the method
    /// leaves its result on the instance: MapGrid, CurrentWidth, CurrentHeight and the many count
    /// and chance fields are all rewritten. IsForEmma only raises the three closet ranges before
    /// the style switch. DoNotCleanUpAdjacencyReferences only decides whether CleanUpAllOldData
    /// runs at the very end.
    /// </summary>
    public bool FillMap(InteriorGenerationStyle InteriorStyle, int RandomSeed, bool DoNotCleanUpAdjacencyReferences, bool IsForEmma, GeneralDifficulty ForDifficulty)
    {
        // Seed and difficulty are kept on the instance. After this point the method passes
        // RandomSeed directly and never reads ForDifficulty again, so anything needing the
        // difficulty later must read CurrentDifficulty.
        CurrentMapSeed = RandomSeed;
        CurrentDifficulty = ForDifficulty;
        // Starts true and is only replaced by the InteriorCleanup result, so a style with no
        // branch returns true without building anything.
        bool anyIssues = true;
        //first reset everything to the default; then override it if you wish
        //NOTE: I DO NOT RECOMMEND ADDING YOUR OWN CUSTOM OPTIONS TO THE SWITCH IN THE MIDDLE BELOW...much better to just tweak the random seed until you get what you want
        //Because honestly, the nondeterminism in a code map thing tends to mean you should use options that exist, regardless of what you're trying to do.
        //Just playing around with it is the simplest way. You can create your own function if you're super duper desperate...
        SetBotSpots(70, 30, 80, "", 85, 40, 100, "", 105, 50, 120, "", 120, 60, 150);
        // Both grid collections are emptied before any branch sizes the map, so cells and row
        // indexes from a previous call cannot survive into this one.
        MapGrid.Clear();
        MapGridIndexesByRow.Clear();
        // Every call resets these fields because the style branches below overwrite or scale them
        // in place. Without the reset, scaling would compound across calls: Mission_Armory triples
        // AmmoClosetCountMax, so a default of 1 would become 3 on the first call and 9 on the
        // next.
        DisallowEastWallCuts = false;
        DisallowSouthWallCuts = false;
        // Default percentage for double-wide halls; BlockadeMission raises it to 100 below.
        ChanceOfDoubleWideHalls = 60;
        LootClosetCountMin = 3;
        LootClosetCountMax = 5;
        AmmoClosetCountMin = 0;
        AmmoClosetCountMax = 1;
        // Finale size and count defaults; many styles shrink the finale to 2x2 or zero it, and a
        // few raise FinaleCount.
        FinaleWidth = 8;
        FinaleHeight = 8;
        FinaleCount = 1;
        FlavorObjectCountMin = 40;
        FlavorObjectCountMax = 70;
        FlavorObjectsMustBeNextToWall = false;
        FlavorObjectsMustNotEntirelyBlockHallways = false;
        BlockadeHalfCountMin = 0;
        BlockadeHalfCountMax = 3;
        PercentChanceOfLockedDoorsVersusBlast = 100;
        // Distance and cap defaults for chests, computers and bot spots. Mission_OfficeBuilding
        // divides the chest distance by 4, and Mission_Defense replaces it with 400.
        MinDistanceForSmallLootChests = 60;
        MinDistanceForComputers = 20;
        MaxComputersPerLevel = 5;
        MinDistanceForBotSpots = 8;
        MaximumAddedBotSpotsForDistance = 50;
        MinesCountMin = 0;
        MinesCountMax = 30;
        TripwireCountMin = 0;
        TripwireCountMax = 2;
        AmmoClosetCountMin = 0;
        AmmoClosetCountMax = 1;
        HullRepairClosetCountMin = 0;
        HullRepairClosetCountMax = 1;
        StealthRepairClosetCountMin = 0;
        StealthRepairClosetCountMax = 1;
        FuelTanksCountMin = 0;
        FuelTanksCountMax = 5;
        SpecialBotCountMin = 1;
        SpecialBotCountMax = 4;
        SwitchplateCountMin = -3;
        SwitchplateCountMax = 1;
        ExplosiveRunePatternCountMin = 1;
        ExplosiveRunePatternCountMax = 4;
        FlavorObjectPatternCountMin = 3;
        FlavorObjectPatternCountMax = 6;
        // The boost is applied after the defaults but before the style switch, so style settings
        // decide the final value. Mission_Armory triples the boosted numbers: ammo min goes 0+1=1
        // to 3 and max 1+2=3 to 9, against 0 and 3 without the boost. Mission_Defense,
        // Mission_TrainingGround and Mission_Blockade assign the closet counts outright, so the
        // boost has no effect for them.
        if (IsForEmma)
        { //a bit of a boost for Emma!
            AmmoClosetCountMin++;
            AmmoClosetCountMax += 2;
            HullRepairClosetCountMin++;
            HullRepairClosetCountMax += 2;
            StealthRepairClosetCountMin++;
            StealthRepairClosetCountMax += 2;
        }

            
        // Each case group has its own braced block. This lets every branch declare its own Random
        // and locals under the same names without clashing.
        switch (InteriorStyle)
        {
            case InteriorGenerationStyle.EvilRoom:
            case InteriorGenerationStyle.BasicMission:
            case InteriorGenerationStyle.BlockadeMission:
            case InteriorGenerationStyle.Basement:
            case InteriorGenerationStyle.SwitchRoom:
            case InteriorGenerationStyle.InteriorNPCRescue:
            case InteriorGenerationStyle.InteriorLavaEscape:
            case InteriorGenerationStyle.Mission_OfficeBuilding:
            case InteriorGenerationStyle.Mission_PartsFabricator:
            {
                // All random draws in this branch come from this one generator, in a fixed order:
                // size draws, GenerateCoordinates, the flip, then the shared passes. Adding,
                // removing or reordering a draw shifts every value after it, so an existing seed
                // would then give a different map.
                MersenneTwister Random = InitializeRandom(RandomSeed);
                // Closed templates supply the ordinary rooms and blocked templates the special
                // ones. Both lists go to the RoguelikeMapper below.
                List<RoomTemplate> PossibleRooms = GetClosedTemplates();
                List<RoomTemplate> PossibleSpecialRooms = GetBlockedTemplates();
                int InitialWidth = 40;
                int InitialHeight = 40;
                // These locals are the defaults for the mapper and the stub pass. Only
                // Mission_PartsFabricator replaces the four stub sizes; every other style here
                // passes -1 for all four to AddLinesCrossHatch.
                int Distance = 1;
                int DeadEndChance = 30;
                int FinalDoubleStubWidth = -1;
                int FinalDoubleStubHeight = -1;
                int FinalSingleStubWidth = -1;
                int FinalSingleStubHeight = -1;

                // The nested switch only tunes sizes and fields for styles that already reached
                // this branch. A style listed above but missing here, such as an unlisted case,
                // keeps the 40x40 default.
                switch (InteriorStyle)
                {
                    // BlockadeMission forces ChanceOfDoubleWideHalls to 100, up from the default
                    // 60. Its size is drawn with bounds 55–60 by 34–35.
                    case InteriorGenerationStyle.BlockadeMission:
                        InitialWidth = Random.NextWithInclusiveUpperBound(55, 60);
                        InitialHeight = Random.NextWithInclusiveUpperBound(34, 35);
                        ChanceOfDoubleWideHalls = 100;
                        break;
                    case InteriorGenerationStyle.Basement:
                        InitialWidth = Random.NextWithInclusiveUpperBound(100, 150);
                        InitialHeight = Random.NextWithInclusiveUpperBound(15, 20);
                        break;
                    case InteriorGenerationStyle.EvilRoom:
                        InitialWidth = Random.NextWithInclusiveUpperBound(30, 50);
                        InitialHeight = Random.NextWithInclusiveUpperBound(30, 50);
                        break;
                    case InteriorGenerationStyle.BasicMission:
                        InitialWidth = Random.NextWithInclusiveUpperBound(60, 65);
                        InitialHeight = Random.NextWithInclusiveUpperBound(60, 65);
                        break;
                    case InteriorGenerationStyle.SwitchRoom:
                        InitialWidth = Random.NextWithInclusiveUpperBound(15, 20);
                        InitialHeight = Random.NextWithInclusiveUpperBound(50, 70);
                        break;
                    case InteriorGenerationStyle.InteriorLavaEscape:
                        InitialWidth = Random.NextWithInclusiveUpperBound(80, 95);
                        InitialHeight = Random.NextWithInclusiveUpperBound(158, 190);
                        // Lava escape is the only style that sets both wall-cut flags. They stay
                        // set only for this call, because the top of the method resets them to
                        // false.
                        this.DisallowEastWallCuts = true;
                        this.DisallowSouthWallCuts = true;
                        break;
                    case InteriorGenerationStyle.InteriorNPCRescue:
                        InitialWidth = Random.NextWithInclusiveUpperBound(400, 450);
                        InitialHeight = Random.NextWithInclusiveUpperBound(15, 20);
                        break;


                    case InteriorGenerationStyle.Mission_OfficeBuilding:
                        InitialWidth = Random.NextWithInclusiveUpperBound(100, 120);
                        InitialHeight = Random.NextWithInclusiveUpperBound(20, 20);
                        // Integer division: the default 60 becomes 15, so small loot chests may
                        // sit four times closer here.
                        this.MinDistanceForSmallLootChests = this.MinDistanceForSmallLootChests / 4;
                        // Office floors get a 2x2 finale and 200–250 wall-hugging flavor objects
                        // that must not seal a hallway. Flavor patterns are turned off to balance
                        // this.
                        FinaleHeight = FinaleWidth = 2;
                        this.FlavorObjectsMustBeNextToWall = true;
                        this.FlavorObjectsMustNotEntirelyBlockHallways = true;
                        this.FlavorObjectCountMin = 200;
                        this.FlavorObjectCountMax = 250;
                        this.FlavorObjectPatternCountMin = 0;
                        this.FlavorObjectPatternCountMax = 0;
                        break;
                    case InteriorGenerationStyle.Mission_PartsFabricator:
                        InitialWidth = Random.NextWithInclusiveUpperBound(60, 65);
                        InitialHeight = Random.NextWithInclusiveUpperBound(60, 65);
                        FinaleHeight = FinaleWidth = 2;
                        this.FlavorObjectsMustBeNextToWall = true;
                        this.FlavorObjectsMustNotEntirelyBlockHallways = true;
                        this.FlavorObjectCountMin = 100;
                        this.FlavorObjectCountMax = 150;
                        // Parts fabricator raises DeadEndChance from 30 to 50 before the mapper is
                        // built. It also draws the four stub sizes in this order: double width,
                        // double height, single width, single height.
                        DeadEndChance = 50;
                        FinalDoubleStubWidth = Random.NextWithInclusiveUpperBound(8, 12);
                        FinalDoubleStubHeight = Random.NextWithInclusiveUpperBound(5, 8);
                        FinalSingleStubWidth = Random.NextWithInclusiveUpperBound(2, 5);
                        FinalSingleStubHeight = Random.NextWithInclusiveUpperBound(1, 3);
                        break;
                }


                //Setup
                RoguelikeMapper ClosedMapper = new RoguelikeMapper(InitialWidth, InitialHeight, ' ', Distance, PossibleRooms, PossibleSpecialRooms, DeadEndChance);
                // GenerateCoordinates draws from the same generator after the size draws. Its
                // output is then read through ClosedMapper.Width, Height and CodedCoordinates.
                ClosedMapper.GenerateCoordinates(Random);
                
                // The size is copied from the mapper rather than from InitialWidth and
                // InitialHeight. This keeps the grid the same size as the coded rows that the loop
                // below reads.
                this.CurrentWidth = ClosedMapper.Width;
                this.CurrentHeight = ClosedMapper.Height;
                this.InitializeMapToCurrentSize();

                // The flip is drawn only after the coordinates exist, so it is an independent coin
                // toss on the finished layout.
                bool DoFlip = Random.NextBool();
                char thisChar;

                // Rows are read as CodedCoordinates[y][x], so y selects the row and x the
                // character within it.
                for (int y = 0; y < ClosedMapper.Height; y++)
                {
                    for (int x = 0; x < ClosedMapper.Width; x++)
                    {
                        // With the flip, each row is read back to front, which mirrors the map
                        // left to right. For a width of 60, x=0 takes column 59 and x=59 takes
                        // column 0; rows keep their order.
                        if (DoFlip)
                            thisChar = ClosedMapper.CodedCoordinates[(int)y][ClosedMapper.Width - 1 - (int)x];
                        else
                            thisChar = ClosedMapper.CodedCoordinates[(int)y][(int)x];
                        // In the closed styles only ',' and 'H' become floor. 'F', 'f', 'G' and
                        // any other character, including a space, become SolidWall.
                        switch (thisChar)
                        {
                            case 'F':
                            case 'f':
                                SetTileByIndex(x, y, SolidWall);
                                break;
                            case ',':
                            case 'H':
                                SetTileByIndex(x, y, EmptyFloor);
                                break;
                            case 'G':
                            default:
                                 SetTileByIndex(x, y, SolidWall);
                                break;
                        }
                    }
                }
                // The shared passes run in this order: stubs, straight passage cuts, crooked
                // passage cuts, missing doors, and cleanup last. The same order appears in every
                // branch that uses them; each step works on the grid the previous one left.
                AddLinesCrossHatch(FinalDoubleStubWidth, FinalDoubleStubHeight, FinalSingleStubWidth, FinalSingleStubHeight, Random);
                CutStraightInternalPassagesToConnectallSubRooms(Random);
                CutCrookedInternalPassagesToConnectallSubRooms(Random);
                AddMissingDoors();
                // The cleanup result replaces the initial true. It is the value FillMap returns
                // for these styles.
                anyIssues = this.InteriorCleanup(Random, InteriorStyle, RandomSeed);
                break;
            }
            // This branch matches the closed one step for step, with three differences. It draws
            // from the open templates, passes an explicit Filler, and maps almost every character
            // to floor instead of wall.
            case InteriorGenerationStyle.InteriorJourneyToPerfection:
            case InteriorGenerationStyle.InteriorForAnachronism:
            case InteriorGenerationStyle.LieutenantClimbingRoom:
            case InteriorGenerationStyle.Mission_Salvage:
            case InteriorGenerationStyle.Mission_Bahamut:
            {
                MersenneTwister Random = InitializeRandom(RandomSeed);
                List<RoomTemplate> PossibleRooms = GetOpenTemplates();
                List<RoomTemplate> PossibleSpecialRooms = GetBlockedTemplates();
                int InitialWidth = 40;
                int InitialHeight = 40;
                // Filler is handed to the mapper; every style below sets it to the same space, so
                // the value never changes here.
                char Filler = ' ';
                int Distance = 1;
                int DeadEndChance = 30;
                int FinalDoubleStubWidth = -1;
                int FinalDoubleStubHeight = -1;
                int FinalSingleStubWidth = -1;
                int FinalSingleStubHeight = -1;

                switch (InteriorStyle)
                {
                    case InteriorGenerationStyle.InteriorForAnachronism:
                        InitialWidth = Random.NextWithInclusiveUpperBound(80,100);
                        InitialHeight = Random.NextWithInclusiveUpperBound(80,100);
                        Filler = ' ';
                        // Anachronism and Bahamut pass a Distance of 2 instead of 1 to the mapper.
                        Distance = 2;
                        break;
                    case InteriorGenerationStyle.Mission_Bahamut:
                        InitialWidth = Random.NextWithInclusiveUpperBound(40, 50);
                        InitialHeight = Random.NextWithInclusiveUpperBound(40, 50);
                        Filler = ' ';
                        Distance = 2;
                        // Bahamut uses a 5x5 finale and 5–7 blockade halves. It turns off runes,
                        // mines and flavor objects and patterns, and asks for 1–3 switchplates
                        // instead of the default -3 to 1.
                        FinaleWidth = FinaleHeight = 5;
                        this.BlockadeHalfCountMin = 5;
                        this.BlockadeHalfCountMax = 7;
                        this.ExplosiveRunePatternCountMin = 0;
                        this.ExplosiveRunePatternCountMax = 0;
                        this.MinesCountMin = 0;
                        this.MinesCountMax = 0;
                        this.FlavorObjectCountMin = 0;
                        this.FlavorObjectCountMax = 0;
                        this.FlavorObjectPatternCountMin = 0;
                        this.FlavorObjectPatternCountMax = 0;
                        this.SwitchplateCountMin = 1;
                        this.SwitchplateCountMax = 3;
                        break;
                    case InteriorGenerationStyle.InteriorJourneyToPerfection:
                        // Fixed sizes use no random draws. For this style and the climbing room,
                        // GenerateCoordinates therefore gets the first value from the generator
                        // rather than the third.
                        InitialWidth = 512;
                        InitialHeight = 20;
                        break;
                    case InteriorGenerationStyle.LieutenantClimbingRoom:
                        InitialWidth = 20;
                        InitialHeight = 400;
                        break;
                    case InteriorGenerationStyle.Mission_Salvage:
                        InitialWidth = Random.NextWithInclusiveUpperBound(40, 45);
                        InitialHeight = Random.NextWithInclusiveUpperBound(40, 45);
                        Distance = 6; //since we are using a slightly bigger room base here to see of it exhibits issues <- it doesn't appear to!
                        // Salvage is the only open style with stub sizes; it draws them in the
                        // same order as the parts fabricator.
                        FinalDoubleStubWidth = Random.NextWithInclusiveUpperBound(8, 12);
                        FinalDoubleStubHeight = Random.NextWithInclusiveUpperBound(5, 8);
                        FinalSingleStubWidth = Random.NextWithInclusiveUpperBound(2, 5);
                        FinalSingleStubHeight = Random.NextWithInclusiveUpperBound(1, 3);
                        FinaleWidth = FinaleHeight = 2;
                        break;
                }


                //Setup
                RoguelikeMapper ClosedMapper = new RoguelikeMapper(InitialWidth, InitialHeight, Filler, Distance, PossibleRooms, PossibleSpecialRooms, DeadEndChance);
                // As in the closed branch, the grid size comes from the mapper's own Width and
                // Height.
                ClosedMapper.GenerateCoordinates(Random);
                
                this.CurrentWidth = ClosedMapper.Width;
                this.CurrentHeight = ClosedMapper.Height;
                this.InitializeMapToCurrentSize();

                bool DoFlip = Random.NextBool();
                char thisChar;

                for (int y = 0; y < ClosedMapper.Height; y++)
                {
                    for (int x = 0; x < ClosedMapper.Width; x++)
                    {
                        if (DoFlip)
                            thisChar = ClosedMapper.CodedCoordinates[(int)y][ClosedMapper.Width - 1 - (int)x];
                        else
                            thisChar = ClosedMapper.CodedCoordinates[(int)y][(int)x];
                        // Open styles turn only 'F' and 'f' into SolidWall. ',', 'C', 'H', 'G' and
                        // any other character become EmptyFloor.
                        switch (thisChar)
                        {
                            case 'F':
                            case 'f':
                                SetTileByIndex(x, y, SolidWall);
                                break;
                            case ',':
                            case 'C':
                            case 'H':
                                SetTileByIndex(x, y, EmptyFloor);
                                break;
                            case 'G':
                            default:
                                SetTileByIndex(x, y, EmptyFloor);
                                break;
                        }
                    }
                }
                AddLinesCrossHatch(FinalDoubleStubWidth, FinalDoubleStubHeight, FinalSingleStubWidth, FinalSingleStubHeight, Random);
                CutStraightInternalPassagesToConnectallSubRooms(Random);
                CutCrookedInternalPassagesToConnectallSubRooms(Random);
                AddMissingDoors();
                anyIssues = this.InteriorCleanup(Random, InteriorStyle, RandomSeed);
                break;
            }
            // X styles use the same mapper path as the closed styles. They differ in using the X
            // templates and in not calling AddLinesCrossHatch.
            case InteriorGenerationStyle.Xes:
            case InteriorGenerationStyle.Mission_Outrun:
            {
                MersenneTwister Random = InitializeRandom(RandomSeed);
                List<RoomTemplate> PossibleRooms = GetXTemplates();
                List<RoomTemplate> PossibleSpecialRooms = GetBlockedTemplates();
                // These styles have no stub locals, because the stub pass is never called in this
                // branch.
                int InitialWidth = 40;
                int InitialHeight = 40;
                int Distance = 1;
                int DeadEndChance = 30;

                switch (InteriorStyle)
                {
                    case InteriorGenerationStyle.Xes:
                        InitialWidth = Random.NextWithInclusiveUpperBound(60, 65);
                        InitialHeight = Random.NextWithInclusiveUpperBound(60, 65);
                        break;
                    case InteriorGenerationStyle.Mission_Outrun:
                        InitialWidth = Random.NextWithInclusiveUpperBound(40, 45);
                        InitialHeight = Random.NextWithInclusiveUpperBound(50, 55);
                        this.FinaleWidth = this.FinaleHeight = 2;
                        // The chained assignment zeroes both flavor bounds at once. Outrun also
                        // shrinks the finale to 2x2.
                        this.FlavorObjectCountMax = this.FlavorObjectCountMin = 0;
                        break;
                }


                //Setup
                RoguelikeMapper ClosedMapper = new RoguelikeMapper(InitialWidth, InitialHeight, ' ', Distance, PossibleRooms, PossibleSpecialRooms, DeadEndChance);
                ClosedMapper.GenerateCoordinates(Random);
                
                this.CurrentWidth = ClosedMapper.Width;
                this.CurrentHeight = ClosedMapper.Height;
                this.InitializeMapToCurrentSize();

                bool DoFlip = Random.NextBool();
                char thisChar;

                for (int y = 0; y < ClosedMapper.Height; y++)
                {
                    for (int x = 0; x < ClosedMapper.Width; x++)
                    {
                        if (DoFlip)
                            thisChar = ClosedMapper.CodedCoordinates[(int)y][ClosedMapper.Width - 1 - (int)x];
                        else
                            thisChar = ClosedMapper.CodedCoordinates[(int)y][(int)x];
                        // The mapping matches the closed branch: ',' and 'H' become floor and
                        // everything else becomes wall.
                        switch (thisChar)
                        {
                            case 'F':
                            case 'f':
                                SetTileByIndex(x, y, SolidWall);
                                break;
                            case ',':
                            case 'H':
                                SetTileByIndex(x, y, EmptyFloor);
                                break;
                            case 'G':
                            default:
                                SetTileByIndex(x, y, SolidWall);
                                break;
                        }
                    }
                }
                // Passage cutting starts right after the copy, because there is no stub pass for
                // these styles.
                CutStraightInternalPassagesToConnectallSubRooms(Random);
                CutCrookedInternalPassagesToConnectallSubRooms(Random);
                AddMissingDoors();
                anyIssues = this.InteriorCleanup(Random, InteriorStyle, RandomSeed);
                break;
            }
            // This branch uses no mapper. It sets CurrentWidth and CurrentHeight directly, fills
            // every cell with a base tile, and lays naive patterns over that fill before the
            // shared passes.
            case InteriorGenerationStyle.Town:
            case InteriorGenerationStyle.InverseTown:
            case InteriorGenerationStyle.CrazyOverlap:
            case InteriorGenerationStyle.Ringland:
            case InteriorGenerationStyle.Mission_Blockade:
            case InteriorGenerationStyle.Mission_Defense:
            case InteriorGenerationStyle.WildernessClusters:
            case InteriorGenerationStyle.Mission_ScienceLab:
            case InteriorGenerationStyle.Mission_TrainingGround:
            case InteriorGenerationStyle.Mission_Destruction:
            case InteriorGenerationStyle.Mission_ReactorFab:
            case InteriorGenerationStyle.Mission_Factory:
            {
                MersenneTwister Random = InitializeRandom(RandomSeed);
                // Both lists start null and are set per style. The special list stays null for
                // CrazyOverlap, Destruction, Ringland, WildernessClusters, Defense, ScienceLab and
                // ReactorFab, and is passed to PlaceNaivePatternsOnTop as null for them.
                List<RoomTemplate> PossibleRooms = null;
                List<RoomTemplate> PossibleSpecialRooms = null;

                //walls and whatnot
                int ChancePerCornerOfOuter = 20;
                // Corner chances and the scramble settings go straight to PlaceNaivePatternsOnTop.
                // ScrambleMin and ScrambleMax are both -4 for every style here.
                int ChancePerCornerOfInner = 25;
                int ScrambleChance = 80;
                int ScrambleMin = -4;
                int ScrambleMax = -4;
                int FinalDoubleStubWidth = -1;
                int FinalDoubleStubHeight = -1;
                int FinalSingleStubWidth = -1;
                int FinalSingleStubHeight = -1;
                // The base fill is SolidWall unless the style switches it to EmptyFloor. Town,
                // TrainingGround, WildernessClusters, ScienceLab and ReactorFab do; they then get
                // patterns over open ground rather than over rock.
                ChunkScriptVariable DefaultTile = SolidWall;
                
                switch (InteriorStyle)
                {
                    case InteriorGenerationStyle.Town:
                        this.CurrentWidth = Random.NextWithInclusiveUpperBound(60, 65);
                        this.CurrentHeight = Random.NextWithInclusiveUpperBound(60, 65);
                        DefaultTile = EmptyFloor;

                        // Town draws both its ordinary and special rooms from the blocked
                        // templates.
                        PossibleRooms = GetBlockedTemplates();
                        PossibleSpecialRooms = GetBlockedTemplates();
                        break;

                    // Training ground turns off mines, tripwires, closets other than loot, and
                    // runes. It uses no finale, fewer pattern corners (8 and 12), its own bot-spot
                    // table and 50–60 special bots, far above the default 1–4.
                    case InteriorGenerationStyle.Mission_TrainingGround:
                        this.CurrentWidth = Random.NextWithInclusiveUpperBound(40, 45);
                        this.CurrentHeight = Random.NextWithInclusiveUpperBound(40, 45);
                        DefaultTile = EmptyFloor;

                        PossibleRooms = GetBlockedTemplates();
                        PossibleSpecialRooms = GetBlockedTemplates();
                        this.FlavorObjectCountMax = this.FlavorObjectCountMin = 10;
                        this.FlavorObjectsMustBeNextToWall = true;
                        this.FlavorObjectsMustNotEntirelyBlockHallways = true;
                        this.LootClosetCountMin = 1;
                        this.LootClosetCountMax = 2;
                        this.MinesCountMin = 0;
                        this.MinesCountMax = 0;
                        this.TripwireCountMin = 0;
                        this.TripwireCountMax = 0;
                        this.AmmoClosetCountMin = 0;
                        this.AmmoClosetCountMax = 0;
                        this.HullRepairClosetCountMin = 0;
                        this.HullRepairClosetCountMax = 0;
                        this.StealthRepairClosetCountMin = 0;
                        this.StealthRepairClosetCountMax = 0;
                        this.ExplosiveRunePatternCountMin = 0;
                        this.ExplosiveRunePatternCountMax = 0;
                        // A finale size of zero is written to both fields through one chained
                        // assignment.
                        this.FinaleHeight = this.FinaleWidth = 0;
                        ChancePerCornerOfOuter = 8;
                        ChancePerCornerOfInner = 12;
                        this.SetBotSpots(80, 15, 90, "", 100, 25, 115, "", 120, 25, 135, "", 135, 25, 160);
                        this.SpecialBotCountMin = 50;
                        this.SpecialBotCountMax = 60;
                        break;

                    case InteriorGenerationStyle.InverseTown:
                        this.CurrentWidth = Random.NextWithInclusiveUpperBound(60, 65);
                        this.CurrentHeight = Random.NextWithInclusiveUpperBound(60, 65);
                        PossibleRooms = GetClosedTemplates();
                        PossibleSpecialRooms = GetBlockedTemplates();
                        break;
                    case InteriorGenerationStyle.Mission_Factory:
                        this.CurrentWidth = Random.NextWithInclusiveUpperBound(40, 45);
                        this.CurrentHeight = Random.NextWithInclusiveUpperBound(40, 45);
                        PossibleRooms = GetClosedTemplates();
                        PossibleSpecialRooms = GetBlockedTemplates();
                        // Factory asks for seven 3x3 finales instead of the single default.
                        FinaleCount = 7;
                        FinaleHeight = FinaleWidth = 3;
                        break;
                    case InteriorGenerationStyle.CrazyOverlap:
                        this.CurrentWidth = Random.NextWithInclusiveUpperBound(60, 65);
                        this.CurrentHeight = Random.NextWithInclusiveUpperBound(60, 65);
                        // CrazyOverlap sets only its ordinary templates, so PossibleSpecialRooms
                        // reaches the pattern step as null.
                        PossibleRooms = GetCrazyTemplates();
                        break;
                    case InteriorGenerationStyle.Mission_Destruction:
                        this.CurrentWidth = Random.NextWithInclusiveUpperBound(40, 45);
                        this.CurrentHeight = Random.NextWithInclusiveUpperBound(40, 45);
                        PossibleRooms = GetCrazyTemplates();
                        this.FinaleHeight = this.FinaleWidth = 2;
                        this.FinaleCount = 6;
                        // Destruction raises blockade halves to 30–40 and fuel tanks to 4–5, and
                        // uses six 2x2 finales.
                        this.BlockadeHalfCountMin = 30;
                        this.BlockadeHalfCountMax = 40;
                        this.FuelTanksCountMin = 4;
                        this.FuelTanksCountMax = 5;
                        this.SetBotSpots(100, 30, 120, "", 140, 50, 170, "", 180, 50, 210, "", 210, 50, 260);

                        break;
                    case InteriorGenerationStyle.Ringland:
                        this.CurrentWidth = Random.NextWithInclusiveUpperBound(80, 85);
                        this.CurrentHeight = Random.NextWithInclusiveUpperBound(80, 85);
                        PossibleRooms = GetRingTemplates();
                        break;
                    case InteriorGenerationStyle.WildernessClusters:
                        this.CurrentWidth = Random.NextWithInclusiveUpperBound(80, 85);
                        this.CurrentHeight = Random.NextWithInclusiveUpperBound(80, 85);
                        DefaultTile = EmptyFloor;
                        PossibleRooms = GetWildernessTemplates();
                        break;
                    case InteriorGenerationStyle.Mission_Blockade:
                        // Both bounds are 25, so the size is always 25x25; the two calls still
                        // stay in the draw sequence.
                        this.CurrentWidth = Random.NextWithInclusiveUpperBound(25, 25);
                        this.CurrentHeight = Random.NextWithInclusiveUpperBound(25, 25);
                        PossibleRooms = GetRingTemplates();
                        PossibleSpecialRooms = GetBlockedTemplates();
                        ChancePerCornerOfOuter = 15;
                        ChancePerCornerOfInner = 20;
                        this.FinaleHeight = this.FinaleWidth = 0;
                        // This repeats the branch default of 80, so the value is unchanged for
                        // this style.
                        ScrambleChance = 80;
                        this.FlavorObjectCountMax = this.FlavorObjectCountMin = 0;
                        this.LootClosetCountMin = 1;
                        this.LootClosetCountMax = 2;
                        // Blockade raises mines to 50–60 and turns off tripwires and the ammo and
                        // repair closets.
                        this.MinesCountMin = 50;
                        this.MinesCountMax = 60;
                        this.TripwireCountMin = 0;
                        this.TripwireCountMax = 0;
                        this.AmmoClosetCountMin = 0;
                        this.AmmoClosetCountMax = 0;
                        this.HullRepairClosetCountMin = 0;
                        this.HullRepairClosetCountMax = 0;
                        this.StealthRepairClosetCountMin = 0;
                        this.StealthRepairClosetCountMax = 0;
                        this.SetBotSpots(15, 0, 15, "", 20, 0, 20, "", 30, 0, 30, "", 40, 0, 40);
                        break;
                    case InteriorGenerationStyle.Mission_Defense:
                        this.CurrentWidth = Random.NextWithInclusiveUpperBound(60, 65);
                        this.CurrentHeight = Random.NextWithInclusiveUpperBound(90, 95);
                        PossibleRooms = GetRingTemplates();
                        ChancePerCornerOfOuter = 15;
                        ChancePerCornerOfInner = 20;
                        this.FinaleHeight = this.FinaleWidth = 0;
                        this.MinesCountMin = 0;
                        this.MinesCountMax = 0;
                        this.TripwireCountMin = 0;
                        this.TripwireCountMax = 0;
                        this.FuelTanksCountMin = 0;
                        this.FuelTanksCountMax = 0;
                        this.SpecialBotCountMin = 10;
                        this.SpecialBotCountMax = 15;
                        this.SwitchplateCountMin = 3;
                        this.SwitchplateCountMax = 5;
                        this.LootClosetCountMin = 0;
                        this.LootClosetCountMax = 0;
                        // Defense fixes ammo closets at exactly 5 and turns off loot closets, with
                        // a chest distance of 400 against the default 60. Because these are plain
                        // assignments, the Emma boost applied earlier has no effect here.
                        this.AmmoClosetCountMin = 5;
                        this.AmmoClosetCountMax = 5;
                        this.HullRepairClosetCountMin = 0;
                        this.HullRepairClosetCountMax = 0;
                        this.StealthRepairClosetCountMin = 0;
                        this.StealthRepairClosetCountMax = 0;
                        this.MinDistanceForSmallLootChests = 400;
                        this.ExplosiveRunePatternCountMin = 0;
                        this.ExplosiveRunePatternCountMax = 0;
                        this.MaxComputersPerLevel = 8;
                        // All four bot-spot groups get the same numbers for this style.
                        this.SetBotSpots(600, 100, 700, "", 600, 100, 700, "", 600, 100, 700, "", 600, 100, 700);
                        break;
                    case InteriorGenerationStyle.Mission_ScienceLab:
                        // Science lab uses the highest corner chances in this branch, 50 and 55,
                        // on an open-floor base.
                        ChancePerCornerOfOuter = 50;
                        ChancePerCornerOfInner = 55;
                        this.CurrentWidth = Random.NextWithInclusiveUpperBound(30, 35);
                        this.CurrentHeight = Random.NextWithInclusiveUpperBound(30, 35);
                        DefaultTile = EmptyFloor;
                        PossibleRooms = GetWildernessTemplates();

                        this.FinaleHeight = this.FinaleWidth = 2;
                        break;
                    case InteriorGenerationStyle.Mission_ReactorFab:
                        this.CurrentWidth = Random.NextWithInclusiveUpperBound(30, 35);
                        this.CurrentHeight = Random.NextWithInclusiveUpperBound(30, 35);
                        DefaultTile = EmptyFloor;
                        PossibleRooms = GetWildernessTemplates();
                        // ReactorFab is the only naive style with stub sizes. Its single stub
                        // width has equal bounds, so it is always 5.
                        FinalDoubleStubWidth = Random.NextWithInclusiveUpperBound(10, 12);
                        FinalDoubleStubHeight = Random.NextWithInclusiveUpperBound(7, 9);
                        FinalSingleStubWidth = Random.NextWithInclusiveUpperBound(5, 5);
                        FinalSingleStubHeight = Random.NextWithInclusiveUpperBound(2, 3);
                        this.FinaleHeight = this.FinaleWidth = 3;
                        break;
                }
                // The order matters: the grid must be sized before it is filled. The fill runs
                // before the patterns so the patterns land on top of it rather than being
                // overwritten.
                this.InitializeMapToCurrentSize();
                this.SetAllTiles(DefaultTile);
                this.PlaceNaivePatternsOnTop(ChancePerCornerOfOuter, ChancePerCornerOfInner, PossibleRooms, PossibleSpecialRooms, ScrambleChance, ScrambleMin, ScrambleMax, Random);

                AddLinesCrossHatch(FinalDoubleStubWidth, FinalDoubleStubHeight, FinalSingleStubWidth, FinalSingleStubHeight, Random);
                CutStraightInternalPassagesToConnectallSubRooms(Random);
                CutCrookedInternalPassagesToConnectallSubRooms(Random);
                AddMissingDoors();
                anyIssues = this.InteriorCleanup(Random, InteriorStyle, RandomSeed);
                break;
            }
            // Windy styles build a RoguelikeMapper2 grid, copy it tile by tile, and run the shared
            // passes only when NotCrossHatched is true. Otherwise they go straight to cleanup.
            case InteriorGenerationStyle.WindyMap:
            case InteriorGenerationStyle.WindyMapWithSpokes:
            case InteriorGenerationStyle.WindyMapFatAndOpen:
            case InteriorGenerationStyle.Mission_Hacker:
            case InteriorGenerationStyle.Mission_Armory:
            case InteriorGenerationStyle.Mission_Overdrive:
            case InteriorGenerationStyle.Mission_Shieldworks:
            case InteriorGenerationStyle.Mission_PropulsionLab:
            case InteriorGenerationStyle.Mission_Assassination:
            {
                MersenneTwister Random = InitializeRandom(RandomSeed);
                List<RoomTemplate> PossibleRooms = null;
                List<RoomTemplate> PossibleSpecialRooms = null;

                //walls and whatnot
                int ChancePerCornerOfOuter = 0;
                // Corner chances start at 0 and PossibleRooms at null. Only PropulsionLab and
                // Assassination set them, so for the other styles the pattern step receives zero
                // chances.
                int ChancePerCornerOfInner = 0;
                int ScrambleChance = 80;
                int ScrambleMin = -4;
                int ScrambleMax = -4;
                // The 80x80 mapper bounds are defaults; every windy style below replaces them.
                int WindyMaxWidth = 80;
                int WindyMaxHeight = 80;
                int WindyMaxRoomSize = 10;
                int WindyRoomIterationsMax = 10;
                int FinaleDoubleStubWidth = -1;
                int FinaleDoubleStubHeight = -1;
                int FinaleSingleStubWidth = -1;
                int FinaleSingleStubHeight = -1;
                bool NotCrossHatched = false;
                bool ShouldScaleDownEteBeforeHallwayCut = false;

                switch (InteriorStyle)
                {
                    case InteriorGenerationStyle.WindyMap:
                    case InteriorGenerationStyle.WindyMapWithSpokes:
                    case InteriorGenerationStyle.WindyMapFatAndOpen:
                        WindyMaxWidth = Random.NextWithInclusiveUpperBound(75, 85);
                        WindyMaxHeight = Random.NextWithInclusiveUpperBound(75, 85);
                        break;
                    case InteriorGenerationStyle.Mission_Armory:
                        WindyMaxWidth = 55;
                        WindyMaxHeight = 35;
                        // Tripling acts on the value left after the Emma boost. Without the boost,
                        // ammo goes 0 to 0 and 1 to 3; with it, 1 to 3 and 3 to 9.
                        this.AmmoClosetCountMin *= 3;
                        this.AmmoClosetCountMax *= 3;
                        this.FinaleWidth = 6;
                        this.FinaleHeight = 3;
                        break;
                    case InteriorGenerationStyle.Mission_Overdrive:
                        WindyMaxWidth = 105;
                        WindyMaxHeight = 25;
                        this.FinaleHeight = this.FinaleWidth = 2;
                        break;
                    case InteriorGenerationStyle.Mission_Hacker:
                        WindyMaxWidth = Random.NextWithInclusiveUpperBound(30, 35);
                        WindyMaxHeight = Random.NextWithInclusiveUpperBound(55, 60);
                        // Loot closets triple from the defaults 3 and 5 to 9 and 15.
                        this.LootClosetCountMin *= 3;
                        this.LootClosetCountMax *= 3;
                        this.FinaleHeight = this.FinaleWidth = 2;
                        break;
                    case InteriorGenerationStyle.Mission_Shieldworks:
                        WindyMaxWidth = Random.NextWithInclusiveUpperBound(30, 35);
                        WindyMaxHeight = Random.NextWithInclusiveUpperBound(40, 45);
                        // Despite its name, setting NotCrossHatched to true is what makes the
                        // stub, pattern, cut and door passes run below. Shieldworks, PropulsionLab
                        // and Assassination are the only styles that set it.
                        NotCrossHatched = true;
                        FinaleDoubleStubWidth = Random.NextWithInclusiveUpperBound(8, 12);
                        FinaleDoubleStubHeight = Random.NextWithInclusiveUpperBound(5, 8);
                        FinaleSingleStubWidth = Random.NextWithInclusiveUpperBound(2, 5);
                        FinaleSingleStubHeight = Random.NextWithInclusiveUpperBound(1, 3);
                        FinaleHeight = FinaleWidth = 3;
                        break;
                    case InteriorGenerationStyle.Mission_PropulsionLab:
                        WindyMaxWidth = Random.NextWithInclusiveUpperBound(40, 45);
                        WindyMaxHeight = Random.NextWithInclusiveUpperBound(40, 45);
                        NotCrossHatched = true;
                        FinaleDoubleStubWidth = Random.NextWithInclusiveUpperBound(8, 12);
                        FinaleDoubleStubHeight = Random.NextWithInclusiveUpperBound(5, 8);
                        FinaleSingleStubWidth = Random.NextWithInclusiveUpperBound(2, 5);
                        FinaleSingleStubHeight = Random.NextWithInclusiveUpperBound(1, 3);
                        FinaleHeight = FinaleWidth = 3;
                        PossibleRooms = GetClosedTemplates();
                        ChancePerCornerOfOuter = 8;
                        ChancePerCornerOfInner = 12;
                        // Only PropulsionLab and Assassination scale the interior down, and that
                        // step happens before patterns are placed.
                        ShouldScaleDownEteBeforeHallwayCut = true;
                        break;
                    case InteriorGenerationStyle.Mission_Assassination:
                        WindyMaxWidth = Random.NextWithInclusiveUpperBound(25, 30);
                        WindyMaxHeight = Random.NextWithInclusiveUpperBound(25, 30);
                        NotCrossHatched = true;
                        FinaleHeight = FinaleWidth = 0;
                        this.ExplosiveRunePatternCountMin = 0;
                        this.ExplosiveRunePatternCountMax = 0;
                        PossibleRooms = GetClosedTemplates();
                        ChancePerCornerOfOuter = 16;
                        ChancePerCornerOfInner = 20;
                        ShouldScaleDownEteBeforeHallwayCut = true;
                        break;
                }
                // MaxCorridorLength and MaxRoom are assigned before build is called, so build sees
                // them. MaxCorridorLength is given WindyRoomIterationsMax, and MaxRoom is given
                // WindyMaxRoomSize.
                RoguelikeMapper2 Mapper = new RoguelikeMapper2(WindyMaxWidth, WindyMaxHeight);
                Mapper.MaxCorridorLength = WindyRoomIterationsMax;
                Mapper.MaxRoom = WindyMaxRoomSize;
                Mapper.build(Random);

                // The loops record the largest index plus one in each dimension. widthForMe ends
                // as gameMap.GetLength(0), and heightForMe as GetLength(1) whenever GetLength(0)
                // is nonzero. For an 80x75 array this gives 80 and 75; if the first dimension is
                // 0, both stay 0.
                int widthForMe = 0;
                int heightForMe = 0;
                for (int x = 0; x < Mapper.gameMap.GetLength(0); x++)
                {
                    if (x + 1 > widthForMe) widthForMe = x + 1;
                    for (int y = 0; y < Mapper.gameMap.GetLength(1); y++)
                    {
                        if (y + 1 > heightForMe) heightForMe = y + 1;
                    }
                }

                this.CurrentWidth = widthForMe;
                this.CurrentHeight = heightForMe;
                this.InitializeMapToCurrentSize();

                // gameMap is indexed [x, y], with x in the first dimension. Value 1 becomes
                // EmptyFloor, 2 becomes DoorStub, and any other value becomes SolidWall.
                for (int x = 0; x < Mapper.gameMap.GetLength(0); x++)
                {
                    for (int y = 0; y < Mapper.gameMap.GetLength(1); y++)
                    {
                        if (Mapper.gameMap[x, y] == 1)
                            SetTileByIndex(x, y, EmptyFloor);
                        else if (Mapper.gameMap[x, y] == 2)
                            SetTileByIndex(x, y, DoorStub);
                        else
                            SetTileByIndex(x, y, SolidWall);
                    }
                }
                // Styles that leave the flag false skip all of these steps. This covers the three
                // WindyMap styles, Hacker, Armory and Overdrive, whose copied grid, DoorStub cells
                // included, goes straight to cleanup.
                if (NotCrossHatched)
                {
                    AddLinesCrossHatch(FinaleDoubleStubWidth, FinaleDoubleStubHeight, FinaleSingleStubWidth, FinaleSingleStubHeight, Random);
                    // Scaling happens after the stub pass and before the patterns, so patterns and
                    // cuts work on the reduced interior.
                    if (ShouldScaleDownEteBeforeHallwayCut)
                        this.ScaleDownInteriorToFit();
                    // For Shieldworks, PossibleRooms is still null and both corner chances are 0
                    // when this runs.
                    this.PlaceNaivePatternsOnTop(ChancePerCornerOfOuter, ChancePerCornerOfInner, PossibleRooms, PossibleSpecialRooms, ScrambleChance, ScrambleMin, ScrambleMax, Random);
                    CutStraightInternalPassagesToConnectallSubRooms(Random);
                    CutCrookedInternalPassagesToConnectallSubRooms(Random);
                    AddMissingDoors();
                }
                anyIssues = this.InteriorCleanup(Random, InteriorStyle, RandomSeed);
                break;
            }
            // Cavern styles fill the whole grid with wall and then dig caverns into it. There are
            // no templates or patterns in this branch.
            case InteriorGenerationStyle.Cavernous:
            case InteriorGenerationStyle.Mission_RobotCommand:
            case InteriorGenerationStyle.Mission_Hostage:
            case InteriorGenerationStyle.Mission_FuelDepot:
            {
                MersenneTwister Random = InitializeRandom(RandomSeed);
                // The ignore-border range goes to SeedUndergoundCavernsInGround as its first two
                // arguments. Only RobotCommand changes it, to 2000–2100.
                int IgnoreBorderMin = 300;
                int IgnoreBorderMax = 400;
                int DiggerCount = 1;
                int FinalDoubleStubWidth = -1;
                int FinalDoubleStubHeight = -1;
                int FinalSingleStubWidth = -1;
                int FinalSingleStubHeight = -1;

                switch (InteriorStyle)
                {
                    case InteriorGenerationStyle.Cavernous:
                        // Cavernous, Hostage and RobotCommand each set a fixed 400x400 size with
                        // no random draw.
                        this.CurrentWidth = 400;
                        this.CurrentHeight = 400;
                        break;
                    case InteriorGenerationStyle.Mission_Hostage:
                        this.CurrentWidth = 400;
                        this.CurrentHeight = 400;
                        this.FuelTanksCountMin = this.FuelTanksCountMax = 0;
                        // Hostage uses ten 1x1 finales, no fuel tanks and its own bot-spot table.
                        this.FinaleHeight = this.FinaleWidth = 1;
                        FinaleCount = 10;
                        this.SetBotSpots(30, 10, 75, "", 40, 20, 80, "", 50, 30, 105, "", 60, 40, 140);
                        break;
                    case InteriorGenerationStyle.Mission_RobotCommand:
                        this.CurrentWidth = 400;
                        this.CurrentHeight = 400;
                        IgnoreBorderMin = 2000;
                        IgnoreBorderMax = 2100;
                        FinalDoubleStubWidth = Random.NextWithInclusiveUpperBound(8, 14);
                        FinalDoubleStubHeight = Random.NextWithInclusiveUpperBound(8, 14);
                        FinalSingleStubWidth = Random.NextWithInclusiveUpperBound(3, 5);
                        FinalSingleStubHeight = Random.NextWithInclusiveUpperBound(3, 5);
                        this.FinaleHeight = this.FinaleWidth = 4;
                        this.MaxComputersPerLevel = 8;
                        break;
                    case InteriorGenerationStyle.Mission_FuelDepot:
                        this.FinaleHeight = this.FinaleWidth = 2;
                        this.FlavorObjectCountMin = 0;
                        this.FlavorObjectCountMax = 0;
                        this.FlavorObjectPatternCountMin = 0;
                        this.FlavorObjectPatternCountMax = 0;
                        // FuelDepot draws only the two stub heights here, so both stub widths keep
                        // -1 when passed to AddLinesCrossHatch.
                        FinalDoubleStubHeight = Random.NextWithInclusiveUpperBound(8, 14);
                        FinalSingleStubHeight = Random.NextWithInclusiveUpperBound(1, 2);
                        break;
                }
                this.InitializeMapToCurrentSize();
                // Any cell still NotYetDefined after sizing becomes SolidWall before the caverns
                // are seeded.
                this.ReplaceAllCellsOfXWithY(NotYetDefined, SolidWall);
                // DiggerCount is 1 for every style here. The 40 and the two zeros are the same for
                // all cavern styles.
                this.SeedUndergoundCavernsInGround(IgnoreBorderMin, IgnoreBorderMax, 40, DiggerCount, 0, 0, Random);
                AddLinesCrossHatch(FinalDoubleStubWidth, FinalDoubleStubHeight, FinalSingleStubWidth, FinalSingleStubHeight, Random);
                CutStraightInternalPassagesToConnectallSubRooms(Random);
                CutCrookedInternalPassagesToConnectallSubRooms(Random);
                AddMissingDoors();
                anyIssues = this.InteriorCleanup(Random, InteriorStyle, RandomSeed);
                break;
            }
            // Worm styles only size the map, fill it with wall, dig tunnels and clean up. They
            // skip the stub, cut and door passes.
            case InteriorGenerationStyle.WormTunnels:
            case InteriorGenerationStyle.Mission_Firefight:
            {
                MersenneTwister Random = InitializeRandom(RandomSeed);
                switch (InteriorStyle)
                {
                    case InteriorGenerationStyle.Mission_Firefight:
                        // Firefight draws a random size from 300 to 500 on each axis. It turns off
                        // ammo and hull-repair closets, flavor patterns, runes and the finale, and
                        // keeps 5–10 flavor objects.
                        this.CurrentWidth = Random.NextWithInclusiveUpperBound(300, 500);
                        this.CurrentHeight = Random.NextWithInclusiveUpperBound(300, 500);
                        AmmoClosetCountMin = AmmoClosetCountMax = 0;
                        HullRepairClosetCountMin = HullRepairClosetCountMax = 0;
                        FlavorObjectPatternCountMin = FlavorObjectPatternCountMax = 0;
                        FlavorObjectCountMin = 5;
                        FlavorObjectCountMax = 10;
                        ExplosiveRunePatternCountMax = ExplosiveRunePatternCountMin = 0;
                        this.FinaleHeight = this.FinaleWidth = 0;
                        SetBotSpots(40, 20, 45, "", 50, 30, 60, "", 60, 40, 75, "", 70, 50, 90);
                        break;
                    default:
                        // Only WormTunnels reaches this default, and it always uses a fixed
                        // 400x400 size.
                        this.CurrentWidth = 400;
                        this.CurrentHeight = 400;
                        break;
                }

                this.InitializeMapToCurrentSize();
                // As in the cavern branch, undefined cells are turned into wall before digging
                // starts.
                this.ReplaceAllCellsOfXWithY(NotYetDefined, SolidWall);

                // The style is checked again after sizing because digging needs the initialized
                // grid. The two calls differ only in their first two arguments: 400 and 500 for
                // Firefight, 600 and 700 otherwise.
                switch (InteriorStyle)
                {
                    case InteriorGenerationStyle.Mission_Firefight:
                        DigWormTunnelsInGround(400, 500, 4000, 50, 50, 0, 1000, 2, Random);
                        break;
                    default:
                        DigWormTunnelsInGround(600, 700, 4000, 50, 50, 0, 1000, 2, Random);
                        break;
                }

                anyIssues = this.InteriorCleanup(Random, InteriorStyle, RandomSeed);
                break;
            }
            // A style with no branch is logged and nothing is built. The grid stays as cleared at
            // the top, and anyIssues keeps its initial true.
            default:
            {
                MersenneTwister Random = InitializeRandom(RandomSeed);
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("No map logic defined for " + InteriorStyle + "!", Verbosity.Displayed);
                break;
            }
        }
        // This runs after every branch, the fallback included, and is skipped only when the caller
        // passes true.
        if(!DoNotCleanUpAdjacencyReferences)
            this.CleanUpAllOldData();
        // The value is the cleanup result for built maps, or the initial true for a style with no
        // branch.
        return anyIssues;
    }
}
