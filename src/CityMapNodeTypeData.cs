/// <summary>
/// Builds one static table of settings for each city map node type. The constructor's switch fills
/// in the mission map, victory condition, seeding category, placement flags and reward rules. It
/// then builds a weighted reward draw bag from SystemModuleTypeData.Lookup and loads localized text
/// and icons. Initialize must run once before Lookup or TypesBySeedingCategory is read, and several
/// cases also read EntitySystemTypeData.Lookup, so that table must already be filled. During a
/// mission, the victory and defeat checks read World.Instance to decide whether the map state ends
/// the mission, and the victory check relies on the exit check below it.
/// </summary>
public class CityMapNodeTypeData
{
    /// <summary>
    /// Indexed by (int)CityMapNodeType and sized to Length, so every value below Length, None
    /// included, has a slot. Every slot stays null until Initialize fills it.
    /// </summary>
    public static CityMapNodeTypeData[] Lookup = new CityMapNodeTypeData[(int)CityMapNodeType.Length];
    /// <summary>
    /// Makes a second Initialize call return at once, instead of rebuilding entries and adding
    /// duplicates to the category lists.
    /// </summary>
    private static bool HasInitialized = false;
    /// <summary>
    /// Holds one list per seeding category, indexed by (int)MissionSeedingCategory. Types whose
    /// case never sets SeedingCategory keep the unset enum value 0, so they land in list 0.
    /// </summary>
    public static System.Collections.Generic.List<CityMapNodeTypeData>[] TypesBySeedingCategory = new System.Collections.Generic.List<CityMapNodeTypeData>[(int)MissionSeedingCategory.Length];
    public CityMapNodeType Type;
    public MissionSeedingCategory SeedingCategory;
    public string Name;
    public string Description;
    public GameImage Icon;
    public GameImage IconPotential;
    public GameImage IconSidebar;
    public GameImage IconSidebarComplete;
    public bool IsHQNode = false;
    public bool IsCritical = false;
    public bool MayNotSeedNextToCritical = false;
    public bool MayNotSeedNextToHomeNode = false;
    public bool ShouldBeSeededToBestDisruptTheGraph = false;
    /// <summary>
    /// Stays -1 for every type except RobotCommandCenter, which sets it to 8.
    /// </summary>
    public int MaximumDistanceToAllBetweenHQAndSelf = -1;
    /// <summary>
    /// Stays 0 for types that don't set it. Set values range from 1 (Bahamut) to 10 (Salvage).
    /// </summary>
    public int AlwaysSeedThisManyOfThisNodeType = 0;
    /// <summary>
    /// Only RobotCommandCenter changes this, to 5.
    /// </summary>
    public int DaysToElapseOnEnd = 1;
    public bool KilledNormalEnemiesAreDeductedFromFinalBattle = false;
    public bool KilledBossEnemiesAreDeductedFromFinalBattle = false;
    public bool IsLargeNode = false;
    public MissionMapType MissionMapType = MissionMapType.None;
    public MissionVictoryConditionType MissionVictoryType = MissionVictoryConditionType.None;
    public bool NeverMarkLost = false;
    /// <summary>
    /// Only PartsFab raises this, to 2.
    /// </summary>
    public int PartsRewardMagnitude = 1;
    /// <summary>
    /// Only HostageRescue sets this, to HumanCryopod.
    /// </summary>
    public WorldMapTileType PartsRewardBasedOnRemainingNumberOfTile = WorldMapTileType.None;
    /// <summary>
    /// Stays Uncommon unless the case raises it. Armory, ScienceStation, Shieldworks, ReactorFab
    /// and PropulsionLab raise it to Rare, Bahamut to Epic and RobotCommandCenter to Legendary.
    /// </summary>
    public SystemModuleRarity MinimumRarityToGrant = SystemModuleRarity.Uncommon;
    public bool AreLevelsGrantedAfterThisMission = true;
    /// <summary>
    /// Filled only by the constructor, and only for real types. The field is readonly, so the bag
    /// reference never changes, though items are added to it.
    /// </summary>
    public readonly ZenmevelRandomDrawBag<SystemModuleType> RewardDrawBag = ZenmevelRandomDrawBag<SystemModuleType>.Create();
    /// <summary>
    /// No case in the constructor changes the two score values, so every type scores 100 for a win
    /// and -1000 for a loss.
    /// </summary>
    public int MissionScoreFromWinning = 100;
    public int MissionScoreFromLosing = -1000;
    /// <summary>
    /// The order of steps matters. The switch first sets the fields and the local flags, and only
    /// then are the reward bag, text and icons built from those locals. None and Length skip that
    /// second step, so their Name and icons stay null and their bag stays empty. Any enum value
    /// without a case throws, so each new CityMapNodeType member needs a case here.
    /// </summary>
    public CityMapNodeTypeData(CityMapNodeType Type)
    {
        this.Type = Type;
        // Both icon flags start true. Only the HQ cases turn them off.
        bool CanUseIconPotential = true;
        bool HasIconSidebars = true;

        // None means no category filter, so every non-deprecated module type goes into the bag.
        // This holds for each type whose case leaves RewardCategories unset, such as Factory,
        // PartsFab and Salvage.
        SystemModuleCategory RewardCategories = SystemModuleCategory.None;
        // Only ReactorFab sets this flag. It multiplies the bag weight of power generators by 10.
        bool PrioritizeGeneratorsAtSeedingTime = false;
        bool IsRealType = true;

        switch (this.Type)
        {
            case CityMapNodeType.None:
            case CityMapNodeType.Length:
                IsRealType = false;
                break;
            #region CommandBase
            // HomeCommand and H7 share this case. They keep MissionMapType and MissionVictoryType
            // at None, so the victory check can never return true for them. They also load no
            // potential or sidebar icons.
            case CityMapNodeType.HomeCommand:
            case CityMapNodeType.H7:
                //other values
                IsCritical = true;
                IsHQNode = true;
                IsLargeNode = true;

                //Icons
                CanUseIconPotential = false;
                HasIconSidebars = false;
                break;
            // Unlike the case above, these types keep their sidebar icons and have a real mission.
            // Kills of both normal and boss enemies are deducted from the final battle.
            case CityMapNodeType.HomeCommandDefense:
            case CityMapNodeType.LastStandHQ:
                //other values
                IsCritical = true;
                IsHQNode = true;
                IsLargeNode = true;

                //Icons
                CanUseIconPotential = false;

                //Mission
                NeverMarkLost = true;
                MissionMapType = MissionMapType.Standard;
                MissionVictoryType = MissionVictoryConditionType.AllEnemiesDestroyed;
                KilledNormalEnemiesAreDeductedFromFinalBattle = true;
                KilledBossEnemiesAreDeductedFromFinalBattle = true;
                break;
            #endregion
            #region standard seeding - the most common types
            // Factory is the only type here that turns off AreLevelsGrantedAfterThisMission.
            case CityMapNodeType.Factory:
                //other values
                MissionMapType = MissionMapType.Standard;
                SeedingCategory = MissionSeedingCategory.Uncommon;
                AlwaysSeedThisManyOfThisNodeType = 8;
                MissionVictoryType = MissionVictoryConditionType.RobotFabricationMachineDestroyed;

                //Mission
                AreLevelsGrantedAfterThisMission = false;

                //placement restrictions
                MayNotSeedNextToHomeNode = true;
                break;
            case CityMapNodeType.OfficeBuilding:
                //other values
                MissionMapType = MissionMapType.Standard;
                SeedingCategory = MissionSeedingCategory.CommonFrequent;
                MissionVictoryType = MissionVictoryConditionType.ReactorDestroyed;
                break;
            case CityMapNodeType.Hacker:
                //other values
                MissionMapType = MissionMapType.Standard;
                SeedingCategory = MissionSeedingCategory.CommonFrequent;

                MissionVictoryType = MissionVictoryConditionType.ReactorDestroyed;
                break;
            case CityMapNodeType.Destruction:
                //other values
                MissionMapType = MissionMapType.Standard;
                SeedingCategory = MissionSeedingCategory.CommonFrequent;
                MissionVictoryType = MissionVictoryConditionType.ReactorDestroyed;
                break;
            case CityMapNodeType.HostageRescue:
                //other values
                MissionMapType = MissionMapType.Standard;
                SeedingCategory = MissionSeedingCategory.CommonFrequent;
                MissionVictoryType = MissionVictoryConditionType.HostagesSaved;
                PartsRewardBasedOnRemainingNumberOfTile = WorldMapTileType.HumanCryopod;
                break;
            case CityMapNodeType.Firefight:
                //other values
                MissionMapType = MissionMapType.Standard;
                SeedingCategory = MissionSeedingCategory.CommonFrequent;
                MissionVictoryType = MissionVictoryConditionType.AllEnemiesDestroyed;
                break;
            #endregion
            #region a bit more rare - Security facilities
            case CityMapNodeType.Outrun:
                //other values
                MissionMapType = MissionMapType.Standard;
                SeedingCategory = MissionSeedingCategory.CommonInfrequent;
                AlwaysSeedThisManyOfThisNodeType = 3;
                MissionVictoryType = MissionVictoryConditionType.InvincibleRobotControlComputerDestroyed;
                break;
            case CityMapNodeType.Overdrive:
                //other values
                MissionMapType = MissionMapType.Standard;
                SeedingCategory = MissionSeedingCategory.CommonInfrequent;
                AlwaysSeedThisManyOfThisNodeType = 3;
                MissionVictoryType = MissionVictoryConditionType.ReactorDestroyed;
                break;
            #endregion
            #region rewards - good old standbys
            case CityMapNodeType.Armory:
                //other values
                MissionMapType = MissionMapType.Standard;
                SeedingCategory = MissionSeedingCategory.Uncommon;
                AlwaysSeedThisManyOfThisNodeType = 8;
                MissionVictoryType = MissionVictoryConditionType.StandingNextToArmory;


                // Armory is the only type with a literal mask. A module passes only if its whole
                // Category lies inside these four weapon flags.
                RewardCategories = SystemModuleCategory.Weapons | SystemModuleCategory.AreaOfEffectWeapons
                    | SystemModuleCategory.EnergyWeapons | SystemModuleCategory.ProjectileWeapons;
                MinimumRarityToGrant = SystemModuleRarity.Rare;
                break;
            case CityMapNodeType.ScienceStation:
                //other values
                MissionMapType = MissionMapType.Standard;
                SeedingCategory = MissionSeedingCategory.Uncommon;
                AlwaysSeedThisManyOfThisNodeType = 8;
                MissionVictoryType = MissionVictoryConditionType.StandingNextToScienceStation;


                // Reads slot 0 of the Support entity system's module slots, so an empty
                // ModuleSlots array there would throw when this type is built. The same pattern
                // follows for Shieldworks, ReactorFab and PropulsionLab.
                RewardCategories = EntitySystemTypeData.Lookup[(int)EntitySystemType.Support].ModuleSlots[0].EligibleModuleCategories;
                MinimumRarityToGrant = SystemModuleRarity.Rare;
                break;
            case CityMapNodeType.PartsFab:
                //other values
                MissionMapType = MissionMapType.Standard;
                SeedingCategory = MissionSeedingCategory.Uncommon;
                AlwaysSeedThisManyOfThisNodeType = 6;
                PartsRewardMagnitude = 2;
                MissionVictoryType = MissionVictoryConditionType.StandingNextToPartsFabricator;


                break;
            case CityMapNodeType.Shieldworks:
                //other values
                MissionMapType = MissionMapType.Standard;
                SeedingCategory = MissionSeedingCategory.Uncommon;
                AlwaysSeedThisManyOfThisNodeType = 4;
                MissionVictoryType = MissionVictoryConditionType.StandingNextToShieldworks;


                RewardCategories = EntitySystemTypeData.Lookup[(int)EntitySystemType.ShieldGeneration].ModuleSlots[0].EligibleModuleCategories;
                MinimumRarityToGrant = SystemModuleRarity.Rare;
                break;
            case CityMapNodeType.ReactorFab:
                //other values
                MissionMapType = MissionMapType.Standard;
                SeedingCategory = MissionSeedingCategory.Uncommon;
                AlwaysSeedThisManyOfThisNodeType = 4;
                MissionVictoryType = MissionVictoryConditionType.StandingNextToReactorFabricator;


                RewardCategories = EntitySystemTypeData.Lookup[(int)EntitySystemType.PowerGeneration].ModuleSlots[0].EligibleModuleCategories;
                MinimumRarityToGrant = SystemModuleRarity.Rare;
                // Only this case sets the generator priority that the bag loop below reads.
                PrioritizeGeneratorsAtSeedingTime = true;
                break;
            case CityMapNodeType.PropulsionLab:
                //other values
                MissionMapType = MissionMapType.Standard;
                SeedingCategory = MissionSeedingCategory.Uncommon;
                AlwaysSeedThisManyOfThisNodeType = 4;
                MissionVictoryType = MissionVictoryConditionType.StandingNextToPropulsionLab;



                RewardCategories = EntitySystemTypeData.Lookup[(int)EntitySystemType.Movement].ModuleSlots[0].EligibleModuleCategories;
                MinimumRarityToGrant = SystemModuleRarity.Rare;
                break;
            case CityMapNodeType.Salvage:
                //other values
                MissionMapType = MissionMapType.Standard;
                SeedingCategory = MissionSeedingCategory.Uncommon;
                AlwaysSeedThisManyOfThisNodeType = 10; //arguably even more than this, with how hard these missions are
                MissionVictoryType = MissionVictoryConditionType.StandingNextToConstructionVehicle;


                //Placement restrictions
                MayNotSeedNextToHomeNode = true;

                break;
            #endregion
            #region other specialized uncommon types of combat missions
            case CityMapNodeType.Blockade:
                //other values
                MissionMapType = MissionMapType.Standard;
                SeedingCategory = MissionSeedingCategory.Uncommon;
                // Blockade is the only type that sets ShouldBeSeededToBestDisruptTheGraph.
                ShouldBeSeededToBestDisruptTheGraph = true;
                AlwaysSeedThisManyOfThisNodeType = 5;
                MissionVictoryType = MissionVictoryConditionType.AllEnemiesDestroyed;


                //Mission
                NeverMarkLost = true;

                break;
            case CityMapNodeType.Assassination:
                //other values
                MissionMapType = MissionMapType.Standard;
                SeedingCategory = MissionSeedingCategory.Uncommon;
                AlwaysSeedThisManyOfThisNodeType = 5;
                MissionVictoryType = MissionVictoryConditionType.AllBossesDestroyed;


                //Mission
                KilledBossEnemiesAreDeductedFromFinalBattle = true;

                //Placement restrictions
                MayNotSeedNextToHomeNode = true;
                break;
            case CityMapNodeType.FuelDepot:
                //other values
                MissionMapType = MissionMapType.Standard;
                SeedingCategory = MissionSeedingCategory.Uncommon;
                AlwaysSeedThisManyOfThisNodeType = 3;
                MissionVictoryType = MissionVictoryConditionType.LargeFuelDepotTankDestroyed;


                //restricted seeding
                MayNotSeedNextToCritical = true;
                break;
            case CityMapNodeType.TrainingGround:
                //other values
                MissionMapType = MissionMapType.Standard;
                SeedingCategory = MissionSeedingCategory.Uncommon;
                AlwaysSeedThisManyOfThisNodeType = 5;
                MissionVictoryType = MissionVictoryConditionType.AllEnemiesDestroyed;

                //mission
                KilledNormalEnemiesAreDeductedFromFinalBattle = true;
                //Placement restrictions
                MayNotSeedNextToHomeNode = true;
                break;
            #endregion
            #region core game rare
            case CityMapNodeType.Bahamut:
                //other values
                MissionMapType = MissionMapType.Standard;
                SeedingCategory = MissionSeedingCategory.Rare;
                // Bahamut is seeded once and is marked critical, large and never lost. It grants
                // Epic or better.
                AlwaysSeedThisManyOfThisNodeType = 1;
                MissionVictoryType = MissionVictoryConditionType.StandingNextToBahamutDevice;


                IsCritical = true;

                NeverMarkLost = true;
                IsLargeNode = true;

                MinimumRarityToGrant = SystemModuleRarity.Epic;
                break;
            case CityMapNodeType.RobotCommandCenter:
                //other values
                MissionMapType = MissionMapType.Standard;
                SeedingCategory = MissionSeedingCategory.Rare;
                AlwaysSeedThisManyOfThisNodeType = 5;
                MissionVictoryType = MissionVictoryConditionType.RobotCommandComputerDestroyed;


                // RobotCommandCenter is the only type with a distance cap and a multi-day end, and
                // it grants Legendary.
                MaximumDistanceToAllBetweenHQAndSelf = 8;
                DaysToElapseOnEnd = 5;
                IsCritical = true;
                IsLargeNode = true;

                MinimumRarityToGrant = SystemModuleRarity.Legendary;
                break;
            #endregion
            // Reached by any enum value without a case. The exception stops Initialize partway, so
            // Lookup is left partly filled while HasInitialized is already true.
            default:
                throw new System.Exception("CityMapNodeTypeData.ctor: no switch case defined for CityMapNodeType '" + this.Type.ToString() + "'!");
        }

        if ( IsRealType )
        {
            // The loop starts at AuxiliaryMultiStorage, not at the enum's first member, so no
            // value before it is ever added. It runs up to Length, which is excluded.
            for (SystemModuleType i = SystemModuleType.AuxiliaryMultiStorage; i < SystemModuleType.Length; i++)
            {
                SystemModuleTypeData ModuleData = SystemModuleTypeData.Lookup[(int)i];

                if (ModuleData.IsDeprecated)
                    continue;
                // A module passes only when every bit of its Category is inside RewardCategories.
                // For example, with a mask of Weapons|EnergyWeapons, a module of category
                // EnergyWeapons gives (mask & Category) == Category and is kept. A category with
                // any bit outside the mask is skipped.
                if (RewardCategories != SystemModuleCategory.None
                    && (RewardCategories & ModuleData.Category) != ModuleData.Category)
                    continue; //skip anything that doesn't match

                // The weight starts at the module's RewardBagSeedingCount. For example, a count of
                // 3 stays 3 normally, but becomes 30 for a generator (PowerGeneratorQuality > 0)
                // when the type prioritizes generators.
                int Multiplier = ModuleData.RewardBagSeedingCount;
                if (PrioritizeGeneratorsAtSeedingTime && ModuleData.PowerGeneratorQuality > 0)
                    Multiplier *= 10; //much more likely to be seeded

                this.RewardDrawBag.AddItem(ModuleData.Type, Multiplier);
            }
            // Keys are built from the enum name, for example "CityMapNode_Name_Factory" and
            // "CityMapNode_Desc_Factory".
            Name = Language.Current.GetValue("CityMapNode_Name_" + this.Type);
            Description = Language.Current.GetValue("CityMapNode_Desc_" + this.Type);

            // Paths are built from the enum name in the same way: "CityMap/Factory" and
            // "CityMap/Factory_Potential" at 96, and the "_Sidebar" and "_Sidebar_Complete"
            // variants at 64.
            Icon = Game.Instance.LoadImage("CityMap/" + this.Type, 96, CompressionType.None, UnityEngine.TextureWrapMode.Clamp, true);
            if (CanUseIconPotential)
                IconPotential = Game.Instance.LoadImage("CityMap/" + this.Type + "_Potential", 96, CompressionType.None, UnityEngine.TextureWrapMode.Clamp, true);
            if (HasIconSidebars)
            {
                IconSidebar = Game.Instance.LoadImage("CityMap/" + this.Type + "_Sidebar", 64, CompressionType.None, UnityEngine.TextureWrapMode.Clamp, true);
                IconSidebarComplete = Game.Instance.LoadImage("CityMap/" + this.Type + "_Sidebar_Complete", 64, CompressionType.None, UnityEngine.TextureWrapMode.Clamp, true);
            }
        }
    }
    /// <summary>
    /// Creates the category lists before building any entry, because the loop below adds each entry
    /// to the list for its category. The loop runs from None through Length - 1, so the None entry
    /// is also built and grouped like any other entry.
    /// </summary>
    public static void Initialize()
    {
        if (HasInitialized) return;
        HasInitialized = true;
        for (MissionSeedingCategory i = MissionSeedingCategory.None; i < MissionSeedingCategory.Length; i++)
            TypesBySeedingCategory[(int)i] = new System.Collections.Generic.List<CityMapNodeTypeData>();

        for (CityMapNodeType i = CityMapNodeType.None; i < CityMapNodeType.Length; i++)
        {
            // Stores the entry in Lookup and keeps a local reference for the category grouping in
            // one step.
            CityMapNodeTypeData Data = Lookup[(int)i] = new CityMapNodeTypeData(i);
            TypesBySeedingCategory[(int)Data.SeedingCategory].Add(Data);
        }
    }
    /// <summary>
    /// Checks only Icon, which is null for None and Length. The potential and sidebar images are
    /// not touched here.
    /// </summary>
    public void PreloadAllImages()
    {
        if (Icon != null)
            Icon.CheckIfNeedsToLoad();
    }
    #region Mission Processing
    /// <summary>
    /// First, IgnoreIfExitingNotOnlyCondition is turned into DoNotIgnore for the standing-next-to
    /// types, since for those types the exit is the whole condition. Any value other than
    /// DoNotIgnore then counts as being on an exit without a tile scan. Destruction types need no
    /// objective tile left plus the exit state. Standing types need only the exit state, and kill
    /// types need the population at or below 0 plus the exit state. Types with no case, such as
    /// None, return false.
    /// </summary>
    public bool GetDoesCurrentMissionStateSatisfyVictoryCondition(IgnoreExoExitType IgnoreWhetherExoIsOnMissionExit)
    {
        // Outside a mission the result is false, whatever the argument.
        if (!World.Instance.GetIsInMission()) return false; 
        switch (MissionVictoryType)
        {
            //Make sure that we ignore an Exo being on an exit for any of the maps that directly make them go on an exit; otherwise they'll all give a double win.
            case MissionVictoryConditionType.StandingNextToArmory:
            case MissionVictoryConditionType.StandingNextToConstructionVehicle:
            case MissionVictoryConditionType.StandingNextToPartsFabricator:
            case MissionVictoryConditionType.StandingNextToScienceStation:
            case MissionVictoryConditionType.StandingNextToShieldworks:
            case MissionVictoryConditionType.StandingNextToReactorFabricator:
            case MissionVictoryConditionType.StandingNextToPropulsionLab:
            case MissionVictoryConditionType.StandingNextToBahamutDevice:
                // Any argument value other than IgnoreIfExitingNotOnlyCondition passes through
                // unchanged for these types.
                if (IgnoreWhetherExoIsOnMissionExit == IgnoreExoExitType.IgnoreIfExitingNotOnlyCondition)
                    IgnoreWhetherExoIsOnMissionExit = IgnoreExoExitType.DoNotIgnore;
                break;
        }
        // The tile scan runs only when the argument is DoNotIgnore. Any other value means the exit
        // check is taken as met.
        bool ExoIsOnExit = IgnoreWhetherExoIsOnMissionExit != IgnoreExoExitType.DoNotIgnore;
        if ( !ExoIsOnExit )
            ExoIsOnExit = IsAnExoStandingOnAMissionExitOrNoMissionExit();
        switch (MissionVictoryType)
        {
            //Destroy specific objectives, ignore if there's a mission map exit
            case MissionVictoryConditionType.ReactorDestroyed:
                // A null result means no EnergyReactor tile is found. The win still waits on
                // ExoIsOnExit. If the exit state is not met, the code breaks and returns false.
                if (World.Instance.GetFirstMapTileThatMeets(delegate(WorldMapTile Item) { return Item.MutableOfficial.TypeData.TileType == WorldMapTileType.EnergyReactor; }) == null)
                {
                    if (ExoIsOnExit) return true;
                }
                break;
            // The pattern repeats for each objective tile type: ChaseSequenceCommandComputer here,
            // then RobotCommandComputer, RobotFabricationMachine and LargeFuelDepotTank.
            case MissionVictoryConditionType.InvincibleRobotControlComputerDestroyed:
                if (World.Instance.GetFirstMapTileThatMeets(delegate (WorldMapTile Item) { return Item.MutableOfficial.TypeData.TileType == WorldMapTileType.ChaseSequenceCommandComputer; }) == null)
                {
                    if (ExoIsOnExit) return true;
                }
                break;
            case MissionVictoryConditionType.RobotCommandComputerDestroyed:
                if (World.Instance.GetFirstMapTileThatMeets(delegate (WorldMapTile Item) { return Item.MutableOfficial.TypeData.TileType == WorldMapTileType.RobotCommandComputer; }) == null)
                {
                    if (ExoIsOnExit) return true;
                }
                break;
            case MissionVictoryConditionType.RobotFabricationMachineDestroyed:
                if (World.Instance.GetFirstMapTileThatMeets(delegate (WorldMapTile Item) { return Item.MutableOfficial.TypeData.TileType == WorldMapTileType.RobotFabricationMachine; }) == null)
                {
                    if (ExoIsOnExit) return true;
                }
                break;
            case MissionVictoryConditionType.LargeFuelDepotTankDestroyed:
                if (World.Instance.GetFirstMapTileThatMeets(delegate (WorldMapTile Item) { return Item.MutableOfficial.TypeData.TileType == WorldMapTileType.LargeFuelDepotTank; }) == null) {
                    if (ExoIsOnExit) return true;
                }
                break;
            //standings, eventually resolve at exits
            case MissionVictoryConditionType.StandingNextToArmory:
            case MissionVictoryConditionType.StandingNextToConstructionVehicle:
            case MissionVictoryConditionType.StandingNextToPartsFabricator:
            case MissionVictoryConditionType.StandingNextToScienceStation:
            case MissionVictoryConditionType.StandingNextToShieldworks:
            case MissionVictoryConditionType.StandingNextToReactorFabricator:
            case MissionVictoryConditionType.StandingNextToPropulsionLab:
            case MissionVictoryConditionType.StandingNextToBahamutDevice:
                // The standing types have no tile condition of their own. For them the result
                // depends only on the exit state computed above.
                if (ExoIsOnExit)
                {
                    return true;
                }
                break;
            //kills
            case MissionVictoryConditionType.AllEnemiesDestroyed:
            // HostagesSaved shares the all-enemies rule: robot population at or below 0 plus the
            // exit state. Cryopods play no part here; they are read only by the defeat check.
            case MissionVictoryConditionType.HostagesSaved:
                if (World.Instance.RobotPopulation <= 0 && ExoIsOnExit )
                {
                    return true;
                }
                break;
            // Counts only RobotBossPopulation, so normal robots may still be alive when this
            // returns true.
            case MissionVictoryConditionType.AllBossesDestroyed:
                if (World.Instance.RobotBossPopulation <= 0 && ExoIsOnExit )
                {
                    return true;
                }
                break;
        }
        // Reached when the condition is not yet met, or when the victory type has no case.
        return false;
    }
    /// <summary>
    /// Returns true as soon as any exo on the map stands on a MissionExit tile. Otherwise it
    /// returns false if any MissionExit tile is in play, and true if none is, so a map without
    /// exits counts as met. It also returns false early when there are no exo pods or no tiles in
    /// play. Note that it tests AllExoPods but loops over AllExosOnMap.
    /// </summary>
    public bool IsAnExoStandingOnAMissionExitOrNoMissionExit()
    {
        if (World.Instance.AllExoPods.Count <= 0 || World.Instance.AllMapTilesInPlay.Count == 0) return false;   //just in case.
        //First, check if any exos are on mission exits
        GameEntity Exo;
        for (int i = 0; i < World.Instance.AllExosOnMap.Count; i++)
        {
            Exo = World.Instance.AllExosOnMap[i];
            // Reads the exo's current tile through GetMutable(false) and compares that tile's type
            // with MissionExit.
            WorldMapTile Tile = Exo.GetMutable(false).CurrentMapTile;
            if (Tile.MutableOfficial.TypeData.TileType == WorldMapTileType.MissionExit)
            {
                return true;
            }
        }
        //check for exit not being on the mission.
        for (int i = 0; i < World.Instance.AllMapTilesInPlay.Count; i++)
        {
            WorldMapTile Tile = World.Instance.AllMapTilesInPlay[i];
            if (Tile.MutableOfficial.TypeData.TileType == WorldMapTileType.MissionExit) return false;
        }
        //if no exos are on exits, and there isn't an exit on the map, then this must have been a standing position that started on the mission.
        return true;
    }
    /// <summary>
    /// Only HostagesSaved can be lost here: the result is true once no HumanCryopod tile is found,
    /// and every other victory type returns false. Because the victory check for HostagesSaved also
    /// needs the population at or below 0 and the exit state, both checks can be true in the same
    /// state.
    /// </summary>
    public bool GetDoesCurrentMissionStateSatisfyDefeatCondition()
    {
        if (!World.Instance.GetIsInMission()) return false;
        switch (MissionVictoryType)
        {
            case MissionVictoryConditionType.HostagesSaved:
                if (World.Instance.GetFirstMapTileThatMeets(delegate (WorldMapTile Item) { return Item.MutableOfficial.TypeData.TileType == WorldMapTileType.HumanCryopod; })
                    == null)
                {
                    return true;
                }
                break;
        }
        return false;
    }
    #endregion
}
