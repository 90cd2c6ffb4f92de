/*
 * Builds a table of per-type definitions for the game's player exos, enemy robots and other units,
 * each holding stats, default equipment slots, behaviour flags, art and localized text. Initialize
 * constructs one instance for each integer value from GameEntityType.None up to, but not
 * including, Length, stores it in the static Lookup array and sorts it into the static exo and
 * robot lists. Each type with a RobotRole gets a RobotLevelIndex into
 * World.Instance.CurrentLevelByRobotIndex, which the level, credit, virus-cost, range and
 * multiplier helpers read. The constructor picks settings with a large switch, then loads sprites
 * and names from them. UpdateUnitStatsForDifficulty later rescales MaxHealth from BaseMaxHealth,
 * and Initialize must run before UpdateNonSim or any level-based helper.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each instance describes one GameEntityType and is shared by every entity of that type; the
/// static members act as the registry that Initialize fills and the per-frame and difficulty
/// updates walk.
/// </summary>
public class GameEntityTypeData {

    /// <summary>
    /// The same four flags that most enemy cases in the constructor write out inline when they set
    /// AlertConditionType.
    /// </summary>
    public const AlertConditionType DefaultEnemyAlertConditionType =
            AlertConditionType.LineOfSightOnPlayerUnit
            | AlertConditionType.HasTakenDamage
            | AlertConditionType.ForcedAlertBySentry
            | AlertConditionType.HasEverBeenAlerted;

    /// <summary>
    /// Indexed by (int)GameEntityType. Initialize fills the slots from None through Length - 1, so
    /// an array of length Length covers every slot it writes. Entries are null until Initialize
    /// runs, which is why UpdateNonSim and UpdateUnitStatsForDifficulty skip null slots.
    /// </summary>
    public readonly static GameEntityTypeData[] Lookup = new GameEntityTypeData[(int) GameEntityType.Length];

    /// <summary>
    /// Every type whose Category is Exo, added in enum order; the Contains check keeps an entry
    /// from being added twice.
    /// </summary>
    public readonly static List<GameEntityTypeData> ExoList_Full = new List<GameEntityTypeData>();
    /// <summary>
    /// Only exos with an UpgradesIntoType other than None. In the constructor only the tier-1
    /// chassis set one, so tier-2 chassis appear in ExoList_Full but not here.
    /// </summary>
    public readonly static List<GameEntityTypeData> ExoList_Basic = new List<GameEntityTypeData>();

    /// <summary>
    /// Every type whose RobotRole is not None. A type's position in this list becomes its
    /// RobotLevelIndex, and the list's final count sizes World.Instance.CurrentLevelByRobotIndex.
    /// </summary>
    public readonly static List<GameEntityTypeData> RobotsWithLevels_All = new List<GameEntityTypeData>();
    /// <summary>
    /// The three lists below split RobotsWithLevels_All by Category: BossEnemy goes to _Boss,
    /// SpecialSeedingEnemy to _Special, and every other levelled type to _Normal.
    /// </summary>
    public readonly static List<GameEntityTypeData> RobotsWithLevels_Normal = new List<GameEntityTypeData>();
    public readonly static List<GameEntityTypeData> RobotsWithLevels_Special = new List<GameEntityTypeData>();
    public readonly static List<GameEntityTypeData> RobotsWithLevels_Boss = new List<GameEntityTypeData>();


    /// <summary>
    /// Hold only NormalEnemy types with a role, split by comparing RobotRole in the enum's
    /// underlying order: up to Rare goes here, above Rare up to RareBackup goes to _MiddlingRoles,
    /// anything higher to _LargerRoles. Types whose inner case switches Category to
    /// SpecialSeedingEnemy, such as AbsentmindedLeaderBot and DeathBot, land in none of the three.
    /// </summary>
    public readonly static List<GameEntityTypeData> Robots_SmallerRoles = new List<GameEntityTypeData>();
    public readonly static List<GameEntityTypeData> Robots_MiddlingRoles = new List<GameEntityTypeData>();
    public readonly static List<GameEntityTypeData> Robots_LargerRoles = new List<GameEntityTypeData>();
    /// <summary>
    /// Stops Initialize from running twice and keeps the static UpdateNonSim a no-op until the
    /// shared animators and the Lookup entries exist.
    /// </summary>
    private static bool HasInitialized = false;


    /// <summary>
    /// Created once in Initialize before any instance is built. The static UpdateNonSim advances
    /// animBasicEnemyExhaust; animBasicExhaust is handed to each new instance's AnimatorExhaust at
    /// the start of the constructor.
    /// </summary>
    public static OtherAnimator animBasicEnemyExhaust;
    public static OtherAnimator animBasicExhaust;






    public GameEntityType Type;
    public GameEntityCategory Category = GameEntityCategory.None;
    public string TypeAsString = "";
    /// <summary>
    /// Starts equal to TypeAsString and is the key for every asset path (Units/, Portraits/) and
    /// every language key the constructor builds, so renaming an enum member also changes which
    /// files and strings are looked up.
    /// </summary>
    public string StringForImagesAndNames = "";
    public bool IsSerializedToDisk = true;
    public Color DiffuseColor = ColorMath.White;

    public bool CanBePickedUpByBandits = true;
    public bool IsNonUnitNonToken = false;
    public bool IsDeprecated = false;
    /// <summary>
    /// The constructor sets this to true for every type that gets past the switch; only None and
    /// Length, which return early, keep false.
    /// </summary>
    public bool IsUnit = false;
    public bool CanBeAssignedToFaction = true;
    public bool IsImmuneToSplashDamage = false;
    public bool CanBeInFinalBattle = true;
    public int ExoBaseLineOfSightDistance = 16;
    /// <summary>
    /// Multiplies (5 + robot level) in CalculateVirusCost. It stays 1 unless a case raises it, for
    /// example 5 for AmmoBot and the LeaderBot variants, or 999 for MurderBot.
    /// </summary>
    public int VirusCostMultiplier = 1;
    public float AnimatorExhaustScale = 0.7f;
    public int AnimatorExhaustYOffset = 0;
    /// <summary>
    /// The fields tagged NonSim in this class all hold images, animators or visual effect lists
    /// rather than gameplay numbers.
    /// </summary>
    [NonSim] public IGameImage Portrait = null;
    public FactionOwnership RobotStartingFaction = FactionOwnership.RobotArmy;
    [NonSim] public OtherAnimator AnimatorExhaust = null;
    [NonSim] public OtherAnimator Animator = null;
    [NonSim] public OtherAnimator AnimatorStealth = null;
    [NonSim] public IGameImage ImageSensor = null;
    [NonSim] public IGameImage ImageDeactivated = null;
    [NonSim] public IGameImage ImageUnderglow = null;
    public string Name = "";
    public string ShortName = "";
    public string Description = "";
    public string DescriptionHowToGet = "";
    public string DescriptionWhenBonus = "";
    /// <summary>
    /// Separate from the constructor's local PlaybackSpeed that is passed to the animators. This
    /// field stays 1 for exos and is set to 2 for every other category at the end of the
    /// constructor.
    /// </summary>
    public float PlaybackSpeed = 1f;
    public float PlaybackSpeedMultiplierForMovement = 1f;

    /// <summary>
    /// -1 means unset and triggers the constructor's health warnings. BaseMaxHealth is the unscaled
    /// figure chosen in the switch. MaxHealth is recomputed from it on every
    /// UpdateUnitStatsForDifficulty call, so repeated difficulty changes never compound.
    /// </summary>
    private int BaseMaxHealth = -1;
    public int MaxHealth = -1;

    public int BonusPriorityAgainstBuildings = 0, BonusPriorityAgainstUnits = 100;

    public bool ShowsGreenWhenCanBePlaced = true;
    public bool NeverAllowPathfindingThroughMe = false;
    public bool DisplayAOESplashRangeInsteadOfAttackRangeWhenControlHeld = false;
    public bool DisplayEMPRangeInsteadOfAttackRangeWhenControlHeld = false;
    public bool CanBePlacedOnAnyTile = false;
    /// <summary>
    /// Zero by default; the constructor raises Y when isometric projection is off.
    /// </summary>
    public ZenmevelPoint PositionOffsetOnTiles = ZenmevelPoint.ZeroZeroPoint;

    public bool CanAttackUnits = true;

    // NewSimFormat targeting data
    public RobotRole RobotRole = RobotRole.None;
    /// <summary>
    /// Default equipment kept in insertion order. Exo cases add weapons first, while robot cases
    /// add the leg propulsion slot before their weapon. GetBiggestGunForTooltipsOnly scans in this
    /// order, so on equal attack power the earlier slot wins.
    /// </summary>
    public readonly List<EntitySystemSlot> SystemSlots = new List<EntitySystemSlot>();

    // NewSimFormat behavior data
    public AlertConditionType AlertConditionType = AlertConditionType.None;
    public int StartingNumberOfAttacksMade = 0;
    public int ShootsRandomOtherDirectionEveryXShots = 0;
    public bool WhenShootingRandomOtherDirectionPreferNotHittingActualTarget = false;
    public int DoesNothingEveryXActions = 0;
    /// <summary>
    /// Seeding day window with defaults 0 and 60. Cases narrow it, for example MinimumDayForSeeding
    /// 30 for the WyvernBot group and MaximumDayForSeeding 40 for RazorBot.
    /// </summary>
    public int MinimumDayForSeeding = 0;
    public int MaximumDayForSeeding = 60;
    /// <summary>
    /// Only the SentryBot and BotScouter case sets a range (40) and a trigger set; every other type
    /// keeps 0 and None.
    /// </summary>
    public int SentryPrimaryBroadcastAlertRange = 0;
    public AlertConditionType SentryBroadcastTriggers = AlertConditionType.None;
    /// <summary>
    /// -1 until Initialize assigns the type's position in RobotsWithLevels_All. It stays -1 for
    /// types without a RobotRole, which makes CalculateRobotLevel return 0 and the multiplier
    /// helpers return 1.
    /// </summary>
    public int RobotLevelIndex = -1;

    /// <summary>
    /// Both lists are taken whole from ParticlePatternData entries by the two helper methods near
    /// the end of the class. They stay null for types that never call those helpers, which
    /// PreloadAllImages checks before iterating.
    /// </summary>
    [NonSim]public List<NonSimEffectSpawningProfile> OnDeathNonSimEffectSpawningProfiles = null;
    [NonSim] public List<NonSimEffectSpawningProfile> OnMovementNonSimEffectSpawningProfiles = null;

    /// <summary>
    /// Set only by the tier-1 exo cases, naming their tier-2 chassis; Initialize uses a non-None
    /// value to place an exo in ExoList_Basic.
    /// </summary>
    public GameEntityType UpgradesIntoType = GameEntityType.None;



    






    public bool ImmuneToGlobalRobotFreeze = false;
    public bool AIRandomlyMoves = false;
    public bool DoesNotHaveAI = false;
    /// <summary>
    /// Filled through AddInherentEffect with EntitySystemCategory.None;
    /// GetSumOfInherentEffectsOfType totals magnitudes per effect type from this list.
    /// </summary>
    public readonly List<ModuleEffect> InherentEffects = new List<ModuleEffect>();
    public bool WhenAlertedForcesAllOthersOfSameTypeToAlert = false;
    /// <summary>
    /// Effects applied to bots within OnAction_AppliesToWithinRange when this type acts.
    /// BlasterMaster and the LeaderBot group fill it and also list the same effect type in
    /// ImmuneToTheseEffects.
    /// </summary>
    public readonly List<ModuleEffect> OnAction_AppliesTheseToNearbyBot = new List<ModuleEffect>();
    public int OnAction_AppliesToWithinRange = 0;
    public bool OnAction_EffectsMayStack = false;
    public bool OnAction_MultiplyMagnitudeByCurrentRobotLevelShieldExponent = false;
    public string[] OnAction_SoundEffectToPlay = null;
    public readonly List<ModuleEffectType> ImmuneToTheseEffects = new List<ModuleEffectType>();
    public bool IsGastrointestinallyChallenged = false;
    public int OnDeath_ScoreToAdd = 0;
    public bool ActsLikePlayerAlly = false;
    public int EMPOnDeath_Range = 0;
    public int EMPOnDeath_Duration = 0;
    public int AlertOnDeathRange = 0;
    public int AlertOnShotRange = 0;
    public float RedirectsAllDamageToAllies_PercentToTake = 0;
    public int RedirectsAllDamageToAllies_Range = 0;
    public int VampRepairsFromAllies_Range = 0;
    public bool ClampsSightRangeOfNearbyExos = false;
    public string[] VoicePlayedOnMove = null;
    public int RedirectsDamageFromAlliesToSelf_Range = 0;
    public bool DiesWhenAdjacentAllyDies = false;
    public GameEntityType AutomaticallySpawnsTheseWhileActive = GameEntityType.None;
    public bool GetsFreeShotAtFlavorObject = false;
    public WorldMapTileType ConvertsAllAdjacentFloorTilesToThis = WorldMapTileType.None;
    public readonly List<ModuleEffect> OnHitTaken_ApplyToSelf = new List<ModuleEffect>();
    public int CausesAllPlayerShotsWithinXDistanceToMiss = 0;
    public readonly List<ModuleEffect> OnIHitSomethingElse_ApplyToTarget = new List<ModuleEffect>();
    public readonly List<ModuleEffect> OnIHitSomethingElse_ApplyToSelf = new List<ModuleEffect>();
    public bool OnIHitSomething_ReduceTargetAmmo = false;
    public bool RefusesToActIfNotAdjacentToAlly = false;
    public int OnHitTaken_ParalyzeSelfForTime = 0;
    public float GainExtraActionPerXPercentMissingHealth = 0f;
    public int GetsFreeShotWheneverSomethingFiresWithinXRange = 0;
    public bool PreventAdjacentAlliesFromMoving = false;
    public int GetsFreeActionWhenShotIsMissedWithinXRange = 0;
    public float OnIHitSomethingElse_GrantXPercentOfCreditValue = 0f;
    public WorldMapTileType SwitchesFormerTilesToThis = WorldMapTileType.None;
    public bool GetsLockedIntoDirectionOfMovement = false;
    public int RepairsAllAlliesWithinXRange = 0;
    public int ResuppliesAllAlliesWithinXRange = 0;
    public int GainRobotStealthWhenNearbyPlayerAttack_Range = 0;
    public int GainRobotStealthWhenNearbyPlayerAttack_Amount = 0;
    public bool AlwaysCausesTileOnDeathAttackRegardlessOfMissionType = false;
    public int OnDeath_BerserksBotsInXRange = 0;
    public bool DoesNotBreakStealthDueToActions = false;
    public bool PermitsInvisibilityByAllies = true;
    public bool AIShouldOnlyTargetExos = false;
    public bool CanAttackBeMirroredEvenAsSplashDamage = false;
    /// <summary>
    /// When true, FinalizeInitializationAfterAllLoading preloads every image and UnloadAllImages
    /// returns without unloading. No case in the constructor sets it, so every type built here
    /// keeps false.
    /// </summary>
    public bool LoadImagesImmediatelyAndNeverUnload = false;

    /// <summary>
    /// Fills one type's data in three phases: defaults derived from the type name, a switch that
    /// sets category, health, slots, effects and the local art settings, then shared steps that
    /// derive AlertOnShotRange, load sprites and localized text and check health. The local
    /// variables declared below are the only way the switch passes art choices to the loading
    /// phase.
    /// </summary>
    public GameEntityTypeData( GameEntityType Type) {
        this.Type = Type;
        this.TypeAsString = this.Type.ToString();
        this.StringForImagesAndNames = this.TypeAsString;
        // Replaced with null after the switch, so no type built by this constructor keeps this
        // shared animator.
        this.AnimatorExhaust = animBasicExhaust;
        
        //this has just variables
        bool IsExoName = false;
        // Only the exo cases set this; when true a second animator is loaded from the "_Stealth"
        // path with the same frame settings.
        bool HasCustomAnimatorStealth = false;

        // Defaults for types whose case never sets them, such as the fuel tanks and AvalancheBot:
        // animCount 1 with SpriteDict.d128 instead of the 4 and d256 most cases choose.
        int animCount = 1;
        SpriteDict animDict = SpriteDict.d128;
        // Shadows the field of the same name. This local value (10 unless MantaBot sets 15 or
        // PlayerTurret sets 8) is the speed handed to OtherAnimator.Create.
        float PlaybackSpeed = 10f;

        // Passed straight to OtherAnimator.Create for both the main and stealth animators; set by
        // the Brawler exos and the TeslaBot/BotRetZapperL1 case.
        bool HasCustomAnimatorSourceFile = false;

        // When set, a 128-sized "_Sensor" image is loaded into ImageSensor.
        bool HasUniqueSensorAsset = false;

        // When set, a 256-sized "_Underglow" image is loaded into ImageUnderglow; cases that leave
        // it false get no underglow image.
        bool HasUnderglow = false;







        // Evaluates to this.Type whichever branch is taken. The outer switch groups related types,
        // and the inner switches on this.Type separate them within a group.
        GameEntityType TypeForTypeCheck = Type == GameEntityType.PlayerChassis_Tank1 ? GameEntityType.PlayerChassis_Tank1 : this.Type;
        switch ( TypeForTypeCheck ) {
            // Placeholder values: marking them deprecated and returning skips every later step, so
            // these entries get no category, animator, names or health (BaseMaxHealth stays -1)
            // and never reach the missing-category or missing-health logs. Initialize never builds
            // Length, because its loop stops before it.
            case GameEntityType.None:
            case GameEntityType.Length:
                this.IsDeprecated = true;

                return;
            #region PlayerChassis_Science
            // Every exo case follows this shape: both tiers share the leading weapons, tier 1
            // names tier 2 as its upgrade, and tier 2 doubles BaseMaxHealth and adds stronger
            // gear. For Science, 100 becomes 200 for Science2 before any difficulty multiplier.
            case GameEntityType.PlayerChassis_Science1:
            case GameEntityType.PlayerChassis_Science2:
                this.Category = GameEntityCategory.Exo;
                this.BaseMaxHealth = 100;

                animCount = 4;
                animDict = SpriteDict.d256;

                HasUnderglow = true;

                HasCustomAnimatorStealth = true;
                
                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_Teasel, EntitySystemCategory.Weapon ) );
                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_Jam, EntitySystemCategory.Weapon ) );

                if ( this.Type == GameEntityType.PlayerChassis_Science1 ) {
                    this.UpgradesIntoType = GameEntityType.PlayerChassis_Science2;
                    this.AddInherentEffect( ModuleEffectType.IncreaseSensorRange, 12f );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Propulsion_RQ, EntitySystemCategory.Propulsion ) );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Shields_RubbleL1, EntitySystemCategory.Shields ) );

                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.ProcessorBoard_Basic, EntitySystemCategory.Computer ) );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Reactor_Norm, EntitySystemCategory.Reactor ) );
                } else {
                    // The doubling depends on BaseMaxHealth having been set earlier in this same
                    // case; moving that assignment below this line would leave a doubled -1.
                    this.BaseMaxHealth *= 2;
                    this.AddInherentEffect( ModuleEffectType.IncreaseSensorRange, 15f );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_Flurry, EntitySystemCategory.Weapon ) );

                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Propulsion_Caterpillar, EntitySystemCategory.Propulsion ) );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Shields_BerthaJ, EntitySystemCategory.Shields ) );

                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.ProcessorBoard_Advanced, EntitySystemCategory.Computer ) );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Reactor_Comp, EntitySystemCategory.Reactor ) );
                }

                // Added after the tier branch, so both tiers get these, listed in InherentEffects
                // after the tier's sensor-range effect.
                this.AddInherentEffect( ModuleEffectType.IncreaseAllComputerStats_ExoWide, 0.5f );
                this.AddInherentEffect( ModuleEffectType.IncreaseMaxHackingPoints, 6f );
                this.AddInherentEffect( ModuleEffectType.IncreaseMaxStoredStealthTurns, 15f );

                // Exos get both a movement smoke list and a death list. Robot cases set only the
                // death list, leaving OnMovementNonSimEffectSpawningProfiles null.
                this.AddOnMovementNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ExhaustSmoke );
                this.AddOnDeathNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ExoDeath );

                break;
            #endregion
            #region PlayerChassis_Siege
            case GameEntityType.PlayerChassis_Siege1:
            case GameEntityType.PlayerChassis_Siege2:
                this.Category = GameEntityCategory.Exo;
                // 130 for Siege1, doubled to 260 for Siege2 below.
                this.BaseMaxHealth = 130;

                animCount = 4;
                animDict = SpriteDict.d256;

                HasUnderglow = true;
                HasCustomAnimatorStealth = true;

                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_Scrap, EntitySystemCategory.Weapon ) );
                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_Blizzar4, EntitySystemCategory.Weapon ) );

                if ( this.Type == GameEntityType.PlayerChassis_Siege1 ) {
                    this.UpgradesIntoType = GameEntityType.PlayerChassis_Siege2;
                    this.AddInherentEffect( ModuleEffectType.IncreaseSensorRange, 10f );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Propulsion_Rol0, EntitySystemCategory.Propulsion ) );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Shields_ToleriteL1, EntitySystemCategory.Shields ) );

                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.ProcessorBoard_Multi, EntitySystemCategory.Computer ) );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Reactor_Norm, EntitySystemCategory.Reactor ) );
                } else {
                    this.BaseMaxHealth *= 2;
                    this.AddInherentEffect( ModuleEffectType.IncreaseSensorRange, 12f );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_RocketMedium, EntitySystemCategory.Weapon ) );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_Thudd, EntitySystemCategory.Weapon ) );

                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Propulsion_Tracked2, EntitySystemCategory.Propulsion ) );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Shields_ThickL1, EntitySystemCategory.Shields ) );

                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.ProcessorBoard_Master, EntitySystemCategory.Computer ) );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Reactor_Comp, EntitySystemCategory.Reactor ) );
                }

                this.AddInherentEffect( ModuleEffectType.IncreaseMaxStoredStealthTurns, 5f );

                this.AnimatorExhaustScale = 0.5f;

                this.AddOnMovementNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ExhaustSmoke );
                this.AddOnDeathNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ExoDeath );

                break;
            #endregion
            #region PlayerChassis_Sniper
            case GameEntityType.PlayerChassis_Sniper1:
            case GameEntityType.PlayerChassis_Sniper2:
                this.Category = GameEntityCategory.Exo;
                this.BaseMaxHealth = 130;

                animCount = 4;
                animDict = SpriteDict.d256;

                HasUnderglow = true;
                HasCustomAnimatorStealth = true;

                // Only the sniper chassis raise the default line-of-sight distance from 16.
                this.ExoBaseLineOfSightDistance = 20;

                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_Mercurius, EntitySystemCategory.Weapon ) );
                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_Jam, EntitySystemCategory.Weapon ) );

                if ( this.Type == GameEntityType.PlayerChassis_Sniper1 ) {
                    this.UpgradesIntoType = GameEntityType.PlayerChassis_Sniper2;
                    this.AddInherentEffect( ModuleEffectType.IncreaseSensorRange, 10f );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Propulsion_RQ, EntitySystemCategory.Propulsion ) );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Shields_ToleriteL1, EntitySystemCategory.Shields ) );

                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.ProcessorBoard_Multi, EntitySystemCategory.Computer ) );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Reactor_ShortArc, EntitySystemCategory.Reactor ) );
                } else {
                    this.BaseMaxHealth *= 2;
                    this.AddInherentEffect( ModuleEffectType.IncreaseSensorRange, 12f );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_Azurite, EntitySystemCategory.Weapon ) );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_Flurry, EntitySystemCategory.Weapon ) );

                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Propulsion_Caterpillar, EntitySystemCategory.Propulsion ) );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Shields_ThickL1, EntitySystemCategory.Shields ) );

                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.ProcessorBoard_Master, EntitySystemCategory.Computer ) );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Reactor_Max, EntitySystemCategory.Reactor ) );
                }

                this.AddInherentEffect( ModuleEffectType.IncreaseMaxStoredStealthTurns, 12f );

                this.AddOnMovementNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ExhaustSmoke );
                this.AddOnDeathNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ExoDeath );

                break;
            #endregion
            #region PlayerChassis_Assault
            case GameEntityType.PlayerChassis_Assault1:
            case GameEntityType.PlayerChassis_Assault2:
                this.Category = GameEntityCategory.Exo;
                // 170 for Assault1 and 340 for Assault2. SystemSlots accepts repeats, so Assault2
                // ends up with two Weapon_Scrap slots, one from the shared list and one from its
                // own branch.
                this.BaseMaxHealth = 170;

                animCount = 4;
                animDict = SpriteDict.d256;

                HasUnderglow = true;
                HasCustomAnimatorStealth = true;

                this.AddInherentEffect( ModuleEffectType.IncreaseAllShieldStats_ExoWide, 0.3f );

                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_Jam, EntitySystemCategory.Weapon ) );
                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_Scrap, EntitySystemCategory.Weapon ) );
                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_Teasel, EntitySystemCategory.Weapon ) );

                if ( this.Type == GameEntityType.PlayerChassis_Assault1 ) {
                    this.UpgradesIntoType = GameEntityType.PlayerChassis_Assault2;
                    this.AddInherentEffect( ModuleEffectType.IncreaseSensorRange, 8f );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Propulsion_MiscM, EntitySystemCategory.Propulsion ) );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Shields_SaltwayJ, EntitySystemCategory.Shields ) );

                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.ProcessorBoard_Advanced, EntitySystemCategory.Computer ) );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Reactor_ShortArc, EntitySystemCategory.Reactor ) );
                } else {
                    this.BaseMaxHealth *= 2;
                    this.AddInherentEffect( ModuleEffectType.IncreaseSensorRange, 10f );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_Scrap, EntitySystemCategory.Weapon ) );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_Flurry, EntitySystemCategory.Weapon ) );

                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Propulsion_Wheeled3, EntitySystemCategory.Propulsion ) );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Shields_BerthaKa, EntitySystemCategory.Shields ) );

                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.ProcessorBoard_Multi, EntitySystemCategory.Computer ) );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Reactor_Max, EntitySystemCategory.Reactor ) );
                }

                this.AddInherentEffect( ModuleEffectType.IncreaseMaxStoredStealthTurns, 10f );

                this.AddOnMovementNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ExhaustSmoke );
                this.AddOnDeathNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ExoDeath );

                break;
            #endregion
            #region PlayerChassis_Brawler
            case GameEntityType.PlayerChassis_Brawler1:
            case GameEntityType.PlayerChassis_Brawler2:
                this.Category = GameEntityCategory.Exo;
                this.BaseMaxHealth = 200;

                animCount = 4;
                animDict = SpriteDict.d256;

                HasUnderglow = true;
                HasCustomAnimatorStealth = true;
                // The only exo that also passes a custom source file flag to its animators.
                HasCustomAnimatorSourceFile = true;

                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_Brimstone, EntitySystemCategory.Weapon ) );
                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_Combust, EntitySystemCategory.Weapon ) );
                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_Teasel, EntitySystemCategory.Weapon ) );

                if ( this.Type == GameEntityType.PlayerChassis_Brawler1 ) {
                    this.UpgradesIntoType = GameEntityType.PlayerChassis_Brawler2;
                    this.AddInherentEffect( ModuleEffectType.IncreaseSensorRange, 8f );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Propulsion_Rol0, EntitySystemCategory.Propulsion ) );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Shields_SaltwayJ, EntitySystemCategory.Shields ) );

                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.ProcessorBoard_Advanced, EntitySystemCategory.Computer ) );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Reactor_Overc, EntitySystemCategory.Reactor ) );
                } else {
                    this.BaseMaxHealth *= 2;
                    this.AddInherentEffect( ModuleEffectType.IncreaseSensorRange, 10f );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_Aris, EntitySystemCategory.Weapon ) );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_Flurry, EntitySystemCategory.Weapon ) );

                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Propulsion_Tracked2, EntitySystemCategory.Propulsion ) );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Shields_BerthaKa, EntitySystemCategory.Shields ) );

                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.ProcessorBoard_Master, EntitySystemCategory.Computer ) );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Reactor_Mega, EntitySystemCategory.Reactor ) );
                }

                this.AddInherentEffect( ModuleEffectType.IncreaseMaxStoredStealthTurns, 10f );

                this.AddOnMovementNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ExhaustSmoke );
                this.AddOnDeathNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ExoDeath );

                break;
            #endregion
            #region PlayerChassis_Tank
            case GameEntityType.PlayerChassis_Tank1:
            case GameEntityType.PlayerChassis_Tank2:
                this.Category = GameEntityCategory.Exo;
                this.BaseMaxHealth = 170;
                // Tank exos alone among the exos are immune to splash damage and keep stealth when
                // acting.
                this.IsImmuneToSplashDamage = true;
                this.DoesNotBreakStealthDueToActions = true;

                animCount = 4;
                animDict = SpriteDict.d256;

                HasUnderglow = true;
                HasCustomAnimatorStealth = true;

                this.AddInherentEffect( ModuleEffectType.IncreaseAllPropulsionStats_ExoWide, 0.5f );

                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_Abrasion, EntitySystemCategory.Weapon ) );
                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_Scrap, EntitySystemCategory.Weapon ) );

                if ( this.Type == GameEntityType.PlayerChassis_Tank1 ) {
                    this.UpgradesIntoType = GameEntityType.PlayerChassis_Tank2;
                    this.AddInherentEffect( ModuleEffectType.IncreaseSensorRange, 10f );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Propulsion_RQ, EntitySystemCategory.Propulsion ) );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Shields_ToleriteL1, EntitySystemCategory.Shields ) );

                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.ProcessorBoard_Multi, EntitySystemCategory.Computer ) );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Reactor_ShortArc, EntitySystemCategory.Reactor ) );
                } else {
                    this.BaseMaxHealth *= 2;
                    this.AddInherentEffect( ModuleEffectType.IncreaseSensorRange, 12f );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_Aris, EntitySystemCategory.Weapon ) );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Propulsion_Caterpillar, EntitySystemCategory.Propulsion ) );


                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Shields_ThickL1, EntitySystemCategory.Shields ) );

                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.ProcessorBoard_Master, EntitySystemCategory.Computer ) );
                    this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Reactor_Max, EntitySystemCategory.Reactor ) );
                }

                this.AddInherentEffect( ModuleEffectType.IncreaseMaxStoredStealthTurns, 12f );

                this.AddOnMovementNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ExhaustSmoke );
                this.AddOnDeathNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ExoDeath );

                break;
            #endregion
            #region DumBot
            // Robot groups share a shape: the outer case sets category, the default alert flags,
            // shared health, a leg propulsion slot and a death effect, then an inner switch on
            // this.Type sets role, weapon and quirks, overriding shared values where needed. Here
            // every member starts at 50 health.
            case GameEntityType.DumBot:
            case GameEntityType.BotFrierL1:
            case GameEntityType.BlasterBot:
            case GameEntityType.BotMagicMisotL1:
            case GameEntityType.BlasterMaster:
            case GameEntityType.DumBotInvigorated:

                this.Category = GameEntityCategory.NormalEnemy;
                this.AlertConditionType = AlertConditionType.LineOfSightOnPlayerUnit | AlertConditionType.HasTakenDamage | AlertConditionType.ForcedAlertBySentry | AlertConditionType.HasEverBeenAlerted;

                HasUniqueSensorAsset = true;

                this.BaseMaxHealth = 50;

                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_SystemGenericMechLegsA, EntitySystemCategory.Propulsion ) );

                this.AddOnDeathNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ObjectDustyExplosion );

                animCount = 4;
                animDict = SpriteDict.d256;
                HasUnderglow = true;
                switch ( this.Type ) {
                    case GameEntityType.DumBot:
                    case GameEntityType.BotFrierL1:
                        this.RobotRole = RobotRole.Tiny;
                        // Magnitude 2 for DumBot and BotFrierL1; DumBotInvigorated uses 3 below.
                        this.AddInherentEffect( ModuleEffectType.MissesEveryXShots, 2f );
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_Scrap3, EntitySystemCategory.Weapon ) );
                        break;
                    case GameEntityType.DumBotInvigorated:
                        this.RobotRole = RobotRole.Tiny;
                        this.AddInherentEffect( ModuleEffectType.MissesEveryXShots, 3f );
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_Salvage3, EntitySystemCategory.Weapon ) );
                        break;
                    case GameEntityType.BlasterBot:
                    case GameEntityType.BotMagicMisotL1:
                        this.RobotRole = RobotRole.Small;
                        this.IsGastrointestinallyChallenged = true;
                        this.SystemSlots.Add( new EntitySystemSlot(EntitySystemType.Weapon_SalvageUnstableS, EntitySystemCategory.Weapon ) );
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_Salvage3, EntitySystemCategory.Weapon ) );
                        break;
                    case GameEntityType.BlasterMaster:
                        this.RobotRole = RobotRole.Uncommon;
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_SalvageUnstableL, EntitySystemCategory.Weapon ) );
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_Salvage3, EntitySystemCategory.Weapon ) );

                        // BlasterMaster spreads MissesEveryXShots (magnitude 2) to bots within 5
                        // tiles without stacking, and lists the same effect as one it is immune
                        // to.
                        this.OnAction_AppliesTheseToNearbyBot.Add( ModuleEffect.Create( ModuleEffectType.MissesEveryXShots, EntitySystemCategory.None, 2f ) );
                        this.OnAction_AppliesToWithinRange = 5;
                        this.OnAction_EffectsMayStack = false;
                        this.ImmuneToTheseEffects.Add( ModuleEffectType.MissesEveryXShots );
                        break;
                }

                break;
            #endregion
            #region ThiefBot
            case GameEntityType.ThiefBot:
            case GameEntityType.BotChainGunnerL1:
            case GameEntityType.AmmoBot:
                // This group sets no shared BaseMaxHealth, so each inner case must set its own (40
                // or 60), or the constructor's missing-health warnings fire.
                this.Category = GameEntityCategory.NormalEnemy;
                this.AlertConditionType = AlertConditionType.LineOfSightOnPlayerUnit | AlertConditionType.HasTakenDamage | AlertConditionType.ForcedAlertBySentry | AlertConditionType.HasEverBeenAlerted;

                HasUniqueSensorAsset = true;

                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_SystemGenericMechLegsA, EntitySystemCategory.Propulsion ) );

                this.AddOnDeathNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ObjectDustyExplosion );

                animCount = 4;
                animDict = SpriteDict.d256;
                HasUnderglow = true;
                switch ( this.Type ) {
                    case GameEntityType.ThiefBot:
                    case GameEntityType.BotChainGunnerL1:
                        this.RobotRole = RobotRole.Small;
                        this.BaseMaxHealth = 40;
                        this.OnIHitSomething_ReduceTargetAmmo = true;
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_NanoCrunch, EntitySystemCategory.Weapon ) );
                        break;
                    case GameEntityType.AmmoBot:
                        this.RobotRole = RobotRole.Small;
                        this.BaseMaxHealth = 60;

                        this.ResuppliesAllAlliesWithinXRange = 5;
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_SuperSupplyBelt, EntitySystemCategory.Weapon ) );

                        this.VirusCostMultiplier = 5;
                        break;
                }
                break;
            #endregion
            #region BatBot
            case GameEntityType.BatBot:
            case GameEntityType.BotManySlashesL1:
            case GameEntityType.EagleBot:
            case GameEntityType.NinjaBot:
            case GameEntityType.BotSlicerL1:
                // This group also leaves health to the inner cases: 150 for the BatBot and
                // EagleBot cases, 50 for the NinjaBot case.
                this.Category = GameEntityCategory.NormalEnemy;
                this.AlertConditionType = AlertConditionType.LineOfSightOnPlayerUnit | AlertConditionType.HasTakenDamage | AlertConditionType.ForcedAlertBySentry | AlertConditionType.HasEverBeenAlerted;

                HasUniqueSensorAsset = true;

                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_SystemGenericMechLegsA, EntitySystemCategory.Propulsion ) );


                this.AddOnDeathNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ObjectDustyExplosion );
                animCount = 4;
                animDict = SpriteDict.d256;
                HasUnderglow = true;

                switch ( this.Type ) {
                    case GameEntityType.BatBot:
                    case GameEntityType.BotManySlashesL1:
                        this.RobotRole = RobotRole.Tiny;
                        this.BaseMaxHealth = 150;
                        this.CanBeInFinalBattle = false;
                        this.AIRandomlyMoves = true;
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_FastAsFuck, EntitySystemCategory.Weapon ) );
                        break;
                    case GameEntityType.EagleBot:
                        this.RobotRole = RobotRole.SuperFrequent;
                        this.BaseMaxHealth = 150;
                        this.CanBeInFinalBattle = false;
                        this.GetsLockedIntoDirectionOfMovement = true;
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_SuperElectroDisplace, EntitySystemCategory.Weapon ) );
                        break;
                    case GameEntityType.NinjaBot:
                    case GameEntityType.BotSlicerL1:
                        this.RobotRole = RobotRole.Small;
                        this.BaseMaxHealth = 50;
                        this.ClampsSightRangeOfNearbyExos = true;
                        // Copies the reference to the configured voice array rather than a new
                        // array.
                        this.VoicePlayedOnMove = Configuration.VOICE_ROBOT_BLINDING;
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_NinjaBeam, EntitySystemCategory.Weapon ) );
                        break;
                }
                break;
            #endregion
            #region LeaderBot
            case GameEntityType.LeaderBot:
            case GameEntityType.BotScouterController:
            case GameEntityType.CommandBot:
            case GameEntityType.BotHealerController:
            case GameEntityType.MastermindBot:
            case GameEntityType.BotDruidPuppetController:
            case GameEntityType.AbsentmindedLeaderBot:
                this.Category = GameEntityCategory.NormalEnemy;
                this.AlertConditionType = AlertConditionType.LineOfSightOnPlayerUnit | AlertConditionType.HasTakenDamage | AlertConditionType.ForcedAlertBySentry | AlertConditionType.HasEverBeenAlerted;

                HasUniqueSensorAsset = true;
                // Shared by the whole LeaderBot group, so every variant waits at least until day 3
                // to be seeded.
                this.MinimumDayForSeeding = 3;


                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_SystemGenericMechLegsA, EntitySystemCategory.Propulsion ) );

                this.AddOnDeathNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ObjectDustyExplosion );

                animCount = 4;
                animDict = SpriteDict.d256;
                HasUnderglow = true;
                switch ( this.Type ) {
                    case GameEntityType.LeaderBot:
                    case GameEntityType.BotScouterController:
                        this.RobotRole = RobotRole.Uncommon;
                        this.BaseMaxHealth = 200;
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_MagnetophonePlus, EntitySystemCategory.Weapon ) );

                        this.OnAction_AppliesTheseToNearbyBot.Add( ModuleEffect.Create( ModuleEffectType.IncreaseAttackPower, EntitySystemCategory.None, 0.5f ) );
                        this.OnAction_AppliesToWithinRange = 5;
                        this.OnAction_EffectsMayStack = false;
                        this.OnAction_SoundEffectToPlay = Configuration.VOICE_ROBOT_ATTACK_BUFF;
                        this.ImmuneToTheseEffects.Add( ModuleEffectType.IncreaseAttackPower );

                        this.VirusCostMultiplier = 5;
                        break;
                    case GameEntityType.AbsentmindedLeaderBot:
                        // Overrides the group's NormalEnemy category, so Initialize puts this type
                        // in RobotsWithLevels_Special and in none of the Robots_*Roles lists.
                        this.Category = GameEntityCategory.SpecialSeedingEnemy;
                        this.BaseMaxHealth = 250;
                        this.RobotRole = RobotRole.Uncommon;
                        this.AIRandomlyMoves = true;
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_MagnetophonePlusU, EntitySystemCategory.Weapon ) );

                        this.OnAction_AppliesTheseToNearbyBot.Add( ModuleEffect.Create( ModuleEffectType.IncreaseAttackPower, EntitySystemCategory.None, 0.5f ) );
                        this.OnAction_AppliesToWithinRange = 5;
                        this.OnAction_EffectsMayStack = false;
                        this.OnAction_SoundEffectToPlay = Configuration.VOICE_ROBOT_ATTACK_BUFF;
                        this.ImmuneToTheseEffects.Add( ModuleEffectType.IncreaseAttackPower );

                        this.VirusCostMultiplier = 5;
                        break;
                    case GameEntityType.CommandBot:
                    case GameEntityType.BotHealerController:
                        this.RobotRole = RobotRole.Uncommon;
                        this.BaseMaxHealth = 175;
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_MagnetophonePlus, EntitySystemCategory.Weapon ) );

                        this.OnAction_AppliesTheseToNearbyBot.Add( ModuleEffect.Create( ModuleEffectType.IncreaseMaxHealth, EntitySystemCategory.None, 250f ) );
                        this.OnAction_AppliesToWithinRange = 5;
                        this.OnAction_EffectsMayStack = false;
                        this.OnAction_SoundEffectToPlay = Configuration.VOICE_ROBOT_GRANT_HEALTH;
                        // The CommandBot pair gives nearby bots 250 max health, scaled by the
                        // current robot-level shield exponent, and is itself immune to that
                        // effect.
                        this.OnAction_MultiplyMagnitudeByCurrentRobotLevelShieldExponent = true;
                        this.ImmuneToTheseEffects.Add( ModuleEffectType.IncreaseMaxHealth );

                        this.VirusCostMultiplier = 3;
                        break;
                    case GameEntityType.MastermindBot:
                    case GameEntityType.BotDruidPuppetController:
                        this.RobotRole = RobotRole.Rare;
                        this.BaseMaxHealth = 175;
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_MagnetophonePlus, EntitySystemCategory.Weapon ) );

                        this.OnAction_AppliesTheseToNearbyBot.Add( ModuleEffect.Create( ModuleEffectType.RobotOnly_ExtraActions, EntitySystemCategory.None, 1f ) );
                        this.OnAction_AppliesToWithinRange = 5;
                        this.OnAction_EffectsMayStack = false;
                        this.OnAction_SoundEffectToPlay = Configuration.VOICE_ROBOT_GRANTING_DOUBLE_MOVES;
                        this.ImmuneToTheseEffects.Add( ModuleEffectType.RobotOnly_ExtraActions );
                        break;
                }

                break;
            #endregion
            #region BombBot
            // Every member shares 150 health and exclusion from the final battle. Only the BombBot
            // and EMPBot cases set the 4-frame, d256 art with underglow, so AvalancheBot keeps the
            // 1-frame, d128 defaults.
            case GameEntityType.BombBot:
            case GameEntityType.EMPBot:
            case GameEntityType.AvalancheBot:
                this.Category = GameEntityCategory.NormalEnemy;
                this.AlertConditionType = AlertConditionType.LineOfSightOnPlayerUnit | AlertConditionType.HasTakenDamage | AlertConditionType.ForcedAlertBySentry | AlertConditionType.HasEverBeenAlerted;

                HasUniqueSensorAsset = true;

                this.BaseMaxHealth = 150;
                this.CanBeInFinalBattle = false;

                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_SystemGenericMechLegsA, EntitySystemCategory.Propulsion ) );

                this.AddOnDeathNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ObjectDustyExplosion );

                switch ( this.Type ) {
                    case GameEntityType.BombBot:
                        this.RobotRole = RobotRole.Tiny;
                        // AttackDisabled is added with magnitude 0; here and in several later
                        // cases these types still get a weapon slot.
                        this.AddInherentEffect( ModuleEffectType.AttackDisabled, 0f );
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_MeganToxComRound, EntitySystemCategory.Weapon ) );
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_MuscularlyAnimatedExplosives, EntitySystemCategory.Weapon ) );
                        this.CanAttackBeMirroredEvenAsSplashDamage = true;

                        animCount = 4;
                        animDict = SpriteDict.d256;
                        HasUnderglow = true;
                        break;
                    case GameEntityType.EMPBot:
                        this.RobotRole = RobotRole.Rare;
                        // On death EMPBot applies an EMP within 7 tiles for 4 and alerts within 14
                        // tiles, and its Control-held range display shows the EMP range.
                        this.EMPOnDeath_Range = 7;
                        this.EMPOnDeath_Duration = 4;
                        this.AlertOnDeathRange = 14;
                        this.AddInherentEffect( ModuleEffectType.AttackDisabled, 0f );
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_MuscularlyAnimatedExplosives, EntitySystemCategory.Weapon ) );

                        animCount = 4;
                        animDict = SpriteDict.d256;
                        HasUnderglow = true;
                        this.DisplayEMPRangeInsteadOfAttackRangeWhenControlHeld = true;
                        this.AIShouldOnlyTargetExos = true;
                        break;
                    case GameEntityType.AvalancheBot:
                        this.RobotRole = RobotRole.Rare;

                        this.ConvertsAllAdjacentFloorTilesToThis = WorldMapTileType.ElectricFloor;
                        this.MinimumDayForSeeding = 20;
                        this.AddInherentEffect( ModuleEffectType.AttackDisabled, 0f );
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_MuscularlyAnimatedExplosives, EntitySystemCategory.Weapon ) );
                        break;
                }
                break;
            #endregion
            #region HideBot
            case GameEntityType.HideBot:
            case GameEntityType.StealthBot:
            case GameEntityType.SilenceBot:
                this.Category = GameEntityCategory.NormalEnemy;
                this.AlertConditionType = AlertConditionType.LineOfSightOnPlayerUnit | AlertConditionType.HasTakenDamage | AlertConditionType.ForcedAlertBySentry | AlertConditionType.HasEverBeenAlerted;

                HasUniqueSensorAsset = true;

                // Shared 50 health; StealthBot raises its own to 75 below.
                this.BaseMaxHealth = 50;

                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_SystemGenericMechLegsA, EntitySystemCategory.Propulsion ) );

                this.AddOnDeathNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ObjectDustyExplosion );
                animCount = 4;
                animDict = SpriteDict.d256;
                HasUnderglow = true;

                switch ( this.Type ) {
                    case GameEntityType.HideBot:
                        this.RobotRole = RobotRole.Tiny;
                        // Invisible while more than 5 tiles from an exo, and this bot does not
                        // permit allies to make it invisible.
                        this.AddInherentEffect( ModuleEffectType.RobotOnly_InvisibleMoreThanXDistanceFromExo, 5f );
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_WoodpeckerDint, EntitySystemCategory.Weapon ) );

                        this.PermitsInvisibilityByAllies = false;
                        break;
                    case GameEntityType.StealthBot:
                        this.RobotRole = RobotRole.Tiny;
                        this.BaseMaxHealth = 75;
                        this.GainRobotStealthWhenNearbyPlayerAttack_Range = 5;
                        this.GainRobotStealthWhenNearbyPlayerAttack_Amount = 3;
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_WoodpeckerDintUnstableS, EntitySystemCategory.Weapon ) );
                        break;
                    case GameEntityType.SilenceBot:
                        this.RobotRole = RobotRole.Rare;
                        // SilenceBot takes 75% of damage aimed at allies within 5 tiles.
                        this.RedirectsAllDamageToAllies_PercentToTake = 0.75f;
                        this.RedirectsAllDamageToAllies_Range = 5;
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_WoodpeckerIsotope, EntitySystemCategory.Weapon ) );
                        break;
                }

                break;
            #endregion
            #region BlunderBot
            case GameEntityType.BlunderBot:
            case GameEntityType.BotMortarL1:
            case GameEntityType.BotRetFlingerL1:
            case GameEntityType.CannonBot:
            case GameEntityType.BotMagicMortarL1:
            case GameEntityType.DoomBot:
            case GameEntityType.BotLascalierL1:
            case GameEntityType.GaffeBot:
            case GameEntityType.DeathBot:
                this.Category = GameEntityCategory.NormalEnemy;
                this.AlertConditionType = AlertConditionType.LineOfSightOnPlayerUnit | AlertConditionType.HasTakenDamage | AlertConditionType.ForcedAlertBySentry | AlertConditionType.HasEverBeenAlerted;

                HasUniqueSensorAsset = true;

                // Shared 200 health; the DoomBot and DeathBot cases raise theirs to 800.
                this.BaseMaxHealth = 200;

                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_SystemGenericMechLegsA, EntitySystemCategory.Propulsion ) );

                this.AddOnDeathNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ObjectDustyExplosion );

                animCount = 4;
                animDict = SpriteDict.d256;
                HasUnderglow = true;
                switch ( this.Type ) {
                    case GameEntityType.BlunderBot:
                    case GameEntityType.BotMortarL1:
                    case GameEntityType.BotRetFlingerL1:
                        this.RobotRole = RobotRole.Uncommon;
                        // Every second shot goes in a random other direction for this pair;
                        // GaffeBot uses 1, so every shot does.
                        this.ShootsRandomOtherDirectionEveryXShots = 2;
                        this.WhenShootingRandomOtherDirectionPreferNotHittingActualTarget = true;
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_IncoFrag, EntitySystemCategory.Weapon ) );
                        break;
                    case GameEntityType.GaffeBot:
                        this.RobotRole = RobotRole.Uncommon;
                        this.CanBeInFinalBattle = false;
                        this.AIRandomlyMoves = true;
                        this.ShootsRandomOtherDirectionEveryXShots = 1;
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_IncoFragUnstableM, EntitySystemCategory.Weapon ) );
                        break;
                    case GameEntityType.CannonBot:
                    case GameEntityType.BotMagicMortarL1:
                        this.RobotRole = RobotRole.Uncommon;
                        this.RefusesToActIfNotAdjacentToAlly = true;
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_Splash, EntitySystemCategory.Weapon ) );
                        break;
                    case GameEntityType.DoomBot:
                    case GameEntityType.BotLascalierL1:
                        this.RobotRole = RobotRole.Small;
                        this.BaseMaxHealth = 800;
                        this.OnIHitSomethingElse_ApplyToSelf.Add( ModuleEffect.Create( ModuleEffectType.IncreaseAttackPowerCumulative, EntitySystemCategory.None, 1.5f ) );
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_SplashM, EntitySystemCategory.Weapon ) );
                        this.VirusCostMultiplier = 5;
                        this.MinimumDayForSeeding = 5;
                        break;
                    case GameEntityType.DeathBot:
                        // Like AbsentmindedLeaderBot, this overrides the outer category, and the
                        // OR below keeps the group's default alert flags while adding
                        // OutsideNeverSeenSpace.
                        this.Category = GameEntityCategory.SpecialSeedingEnemy;
                        this.RobotRole = RobotRole.Small;
                        this.BaseMaxHealth = 800;
                        this.OnIHitSomethingElse_ApplyToSelf.Add( ModuleEffect.Create( ModuleEffectType.IncreaseAttackPowerCumulative, EntitySystemCategory.None, 1.5f ) );
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_SplashMU, EntitySystemCategory.Weapon ) );
                        this.VirusCostMultiplier = 5;
                        this.MinimumDayForSeeding = 40;
                        this.AIShouldOnlyTargetExos = true;
                        this.AlertConditionType |= AlertConditionType.OutsideNeverSeenSpace;
                        break;
                }
                break;
            #endregion
            #region TreadBot
            case GameEntityType.TreadBot:
            case GameEntityType.BotTankL1:
            case GameEntityType.BotTankL2:
            case GameEntityType.PantherBot:
            case GameEntityType.TigerBot:
            case GameEntityType.BotLascrawlerL1:
                this.Category = GameEntityCategory.NormalEnemy;
                this.AlertConditionType = AlertConditionType.LineOfSightOnPlayerUnit | AlertConditionType.HasTakenDamage | AlertConditionType.ForcedAlertBySentry | AlertConditionType.HasEverBeenAlerted;

                HasUniqueSensorAsset = true;

                // Shared 200 health; the TigerBot case raises its own to 600.
                this.BaseMaxHealth = 200;

                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_SystemGenericMechLegsA, EntitySystemCategory.Propulsion ) );

                this.AddOnDeathNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ObjectDustyExplosion );

                animCount = 4;
                animDict = SpriteDict.d256;
                HasUnderglow = true;
                switch ( this.Type ) {
                    case GameEntityType.TreadBot:
                    case GameEntityType.BotTankL1:
                    case GameEntityType.BotTankL2:
                        this.RobotRole = RobotRole.SuperFrequent;
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_BullLaser, EntitySystemCategory.Weapon ) );
                        this.WhenAlertedForcesAllOthersOfSameTypeToAlert = true;
                        // Replaces rather than extends the group's flags: this case keeps only
                        // HasTakenDamage and HasEverBeenAlerted, and when alerted forces every
                        // other entity of the same type to alert.
                        this.AlertConditionType = AlertConditionType.HasTakenDamage | AlertConditionType.HasEverBeenAlerted;
                        break;
                    case GameEntityType.PantherBot:
                        this.RobotRole = RobotRole.Rare;
                        this.SwitchesFormerTilesToThis = WorldMapTileType.Mines;
                        this.MinimumDayForSeeding = 20;
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_BullLaserPlus, EntitySystemCategory.Weapon ) );
                        break;
                    case GameEntityType.TigerBot:
                    case GameEntityType.BotLascrawlerL1:
                        this.RobotRole = RobotRole.Tiny;
                        // TigerBot and BotLascrawlerL1 paralyze themselves for 3 each time they
                        // are hit.
                        this.OnHitTaken_ParalyzeSelfForTime = 3;
                        this.BaseMaxHealth = 600;
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_BullPlus, EntitySystemCategory.Weapon ) );
                        break;
                }
                break;
            #endregion
            #region HunterBot
            case GameEntityType.HunterBot:
            case GameEntityType.BotSniperL1:
            case GameEntityType.TeslaBot:
            case GameEntityType.BotRetZapperL1:
            case GameEntityType.ThunderBot:
            case GameEntityType.BotLongarmL1:
                this.Category = GameEntityCategory.NormalEnemy;
                this.AlertConditionType = AlertConditionType.LineOfSightOnPlayerUnit | AlertConditionType.HasTakenDamage | AlertConditionType.ForcedAlertBySentry | AlertConditionType.HasEverBeenAlerted;

                HasUniqueSensorAsset = true;

                this.BaseMaxHealth = 200;

                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_SystemGenericMechLegsA, EntitySystemCategory.Propulsion ) );

                this.AddOnDeathNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ObjectDustyExplosion );

                animCount = 4;
                animDict = SpriteDict.d256;
                HasUnderglow = true;
                switch ( this.Type ) {
                    case GameEntityType.TeslaBot:
                    case GameEntityType.BotRetZapperL1:
                        this.RobotRole = RobotRole.Rare;
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_SineTeslaLimn, EntitySystemCategory.Weapon ) );
                        HasCustomAnimatorSourceFile = true;
                        this.MinimumDayForSeeding = 3;
                        break;
                    case GameEntityType.HunterBot:
                    case GameEntityType.BotSniperL1:
                        this.RobotRole = RobotRole.Rare;
                        this.AIShouldOnlyTargetExos = true;
                        // The OR keeps the group's four default flags and adds
                        // OutsideNeverSeenSpace; this pair also only targets exos.
                        this.AlertConditionType |= AlertConditionType.OutsideNeverSeenSpace;
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_SineStatic, EntitySystemCategory.Weapon ) );
                        break;
                    case GameEntityType.ThunderBot:
                    case GameEntityType.BotLongarmL1:
                        this.RobotRole = RobotRole.Rare;
                        this.GetsFreeShotAtFlavorObject = true;
                        this.AlwaysCausesTileOnDeathAttackRegardlessOfMissionType = true;
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_Concussion, EntitySystemCategory.Weapon ) );
                        break;
                }
                break;
            #endregion
            #region WyvernBot
            case GameEntityType.WyvernBot:
            case GameEntityType.RaptorBot:
            case GameEntityType.BotSlimeTongueL1:
                this.Category = GameEntityCategory.NormalEnemy;
                this.AlertConditionType = AlertConditionType.LineOfSightOnPlayerUnit | AlertConditionType.HasTakenDamage | AlertConditionType.ForcedAlertBySentry | AlertConditionType.HasEverBeenAlerted;

                HasUniqueSensorAsset = true;
                // Shared 500 health and seeding from day 30; WyvernBot raises its own health to
                // 800 below.
                this.BaseMaxHealth = 500;
                this.MinimumDayForSeeding = 30;
                HasUnderglow = true;
                animCount = 4;
                animDict = SpriteDict.d256;


                this.VirusCostMultiplier = 2;
                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_SystemGenericMechLegsA, EntitySystemCategory.Propulsion ) );

                this.AddOnDeathNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ObjectDustyExplosion );
                switch ( this.Type ) {
                    case GameEntityType.WyvernBot:
                        this.BaseMaxHealth = 800;
                        this.RobotRole = RobotRole.Rare;
                        this.GetsFreeShotAtFlavorObject = true;
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_CurveScalpel, EntitySystemCategory.Weapon ) );
                        break;
                    case GameEntityType.RaptorBot:
                    case GameEntityType.BotSlimeTongueL1:
                        this.RobotRole = RobotRole.Rare;
                        this.VampRepairsFromAllies_Range = 3;
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_CurveVapor, EntitySystemCategory.Weapon ) );
                        break;
                }
                break;
            #endregion
            #region SentryBot
            case GameEntityType.SentryBot:
            case GameEntityType.BotScouter:
            case GameEntityType.SkyBot:
            case GameEntityType.BotRespondersL1:
            case GameEntityType.GalaxyBot:
                // This group sets no outer alert flags; each inner case assigns its own full set.
                this.Category = GameEntityCategory.SpecialSeedingEnemy;

                HasUniqueSensorAsset = true;
                HasUnderglow = true;
                animCount = 4;
                animDict = SpriteDict.d256;
                this.BaseMaxHealth = 200;
                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_SystemGenericMechLegsA, EntitySystemCategory.Propulsion ) );


                this.AddOnDeathNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ObjectDustyExplosion );

                switch ( this.Type ) {
                    case GameEntityType.SentryBot:
                    case GameEntityType.BotScouter:
                        // SentryBot and BotScouter add LineOfSightOnFriendThatHasTakenDamage to
                        // the defaults and broadcast alerts within 40 tiles. Their broadcast
                        // triggers are sight of a player unit, damage, or sight of a damaged
                        // friend, and exclude ForcedAlertBySentry and HasEverBeenAlerted.
                        this.AlertConditionType = AlertConditionType.LineOfSightOnPlayerUnit | AlertConditionType.HasTakenDamage | AlertConditionType.ForcedAlertBySentry | AlertConditionType.LineOfSightOnFriendThatHasTakenDamage | AlertConditionType.HasEverBeenAlerted;
                        this.SentryPrimaryBroadcastAlertRange = 40;
                        this.SentryBroadcastTriggers = AlertConditionType.LineOfSightOnPlayerUnit | AlertConditionType.HasTakenDamage | AlertConditionType.LineOfSightOnFriendThatHasTakenDamage;

                        this.RobotRole = RobotRole.Rare;
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_AnkleBullet, EntitySystemCategory.Weapon ) );
                        break;
                    case GameEntityType.SkyBot:
                    case GameEntityType.BotRespondersL1:
                        this.AlertConditionType = AlertConditionType.LineOfSightOnPlayerUnit | AlertConditionType.HasTakenDamage | AlertConditionType.ForcedAlertBySentry | AlertConditionType.HasEverBeenAlerted;
                        this.RobotRole = RobotRole.Uncommon;
                        // SkyBot and BotRespondersL1 spawn DumBot entities while active.
                        this.AutomaticallySpawnsTheseWhileActive = GameEntityType.DumBot;

                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_ScyGodAndHisAngel, EntitySystemCategory.Weapon ) );

                        this.VirusCostMultiplier = 3;
                        break;
                    case GameEntityType.GalaxyBot:
                        this.AlertConditionType = AlertConditionType.LineOfSightOnPlayerUnit | AlertConditionType.HasTakenDamage | AlertConditionType.ForcedAlertBySentry | AlertConditionType.HasEverBeenAlerted;
                        this.RobotRole = RobotRole.Small;
                        this.OnIHitSomethingElse_ApplyToTarget.Add( ModuleEffect.Create( ModuleEffectType.IncreaseAlertCausingRange, EntitySystemCategory.None, 5f ) );
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_ScyDomino, EntitySystemCategory.Weapon ) );
                        break;
                }

                break;
            #endregion
            #region MurderBot
            // Category Other with no RobotRole, so Initialize gives it no RobotLevelIndex. Its
            // level is 0 and its virus cost (5 + 0) * 999 = 4995. Difficulty scaling skips it, so
            // MaxHealth stays 999999999. IsRobot is true because it has AI, and AlertOnShotRange
            // falls to the default 2.
            case GameEntityType.MurderBot:
                this.Category = GameEntityCategory.Other;

                this.AlertConditionType = AlertConditionType.IsAbsolutelyAlwaysAlerted;

                

                HasUniqueSensorAsset = true;
                HasUnderglow = true;
                animCount = 4;
                animDict = SpriteDict.d256;

                this.VirusCostMultiplier = 999;
                this.AIShouldOnlyTargetExos = true;
                // It idles every second action, while its movement animation runs at three times
                // its playback speed.
                this.DoesNothingEveryXActions = 2;

                this.PlaybackSpeedMultiplierForMovement = 3f;
                this.BaseMaxHealth = 999999999;
                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_SystemGenericMechLegsA, EntitySystemCategory.Propulsion ) );
                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_CyberRampage, EntitySystemCategory.Weapon ) );
                this.AddOnDeathNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ObjectDustyExplosion );

                break;
            #endregion
            #region RazorBot
            case GameEntityType.RazorBot:
                this.RobotRole = RobotRole.Rare;
                this.Category = GameEntityCategory.SpecialSeedingEnemy;
                this.AlertConditionType = AlertConditionType.LineOfSightOnPlayerUnit | AlertConditionType.HasTakenDamage | AlertConditionType.ForcedAlertBySentry | AlertConditionType.HasEverBeenAlerted;
                // Starts under ThirdPartyAggressors; CalculateCreditsToGrant zeroes credits only
                // for PlayerSquad, so this type still grants credits.
                this.RobotStartingFaction = FactionOwnership.ThirdPartyAggressors;

                HasUniqueSensorAsset = true;

                HasUnderglow = true;
                animCount = 4;
                animDict = SpriteDict.d256;
                this.MaximumDayForSeeding = 40;
                this.BaseMaxHealth = 200;
                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_SystemGenericMechLegsA, EntitySystemCategory.Propulsion ) );
                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_ScyRazor, EntitySystemCategory.Weapon ) );
                this.AddOnDeathNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ObjectDustyExplosion );


                break;
            #endregion
            #region RadarBot
            case GameEntityType.RadarBot:
                this.RobotRole = RobotRole.Rare;
                this.Category = GameEntityCategory.SpecialSeedingEnemy;
                this.AlertConditionType = AlertConditionType.LineOfSightOnPlayerUnit | AlertConditionType.HasTakenDamage | AlertConditionType.ForcedAlertBySentry | AlertConditionType.HasEverBeenAlerted;

                HasUniqueSensorAsset = true;

                HasUnderglow = true;
                animCount = 4;
                animDict = SpriteDict.d256;

                this.BaseMaxHealth = 100;
                // Within 5 tiles, player shots miss; with AttackDisabled the type still carries a
                // weapon slot.
                this.CausesAllPlayerShotsWithinXDistanceToMiss = 5;
                this.AddInherentEffect(ModuleEffectType.AttackDisabled, 0f);

                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_SystemGenericMechLegsA, EntitySystemCategory.Propulsion ) );
                
                
                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_MuscularlyAnimatedExplosives, EntitySystemCategory.Weapon ) );
                this.AddOnDeathNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ObjectDustyExplosion );
                break;
            #endregion
            #region BodyBot
            case GameEntityType.BodyBot:
                this.RobotRole = RobotRole.Tiny;
                this.Category = GameEntityCategory.SpecialSeedingEnemy;
                this.AlertConditionType = AlertConditionType.LineOfSightOnPlayerUnit | AlertConditionType.HasTakenDamage | AlertConditionType.ForcedAlertBySentry | AlertConditionType.HasEverBeenAlerted;

                HasUniqueSensorAsset = true;
                HasUnderglow = true;
                animCount = 4;
                animDict = SpriteDict.d256;
                // 6000 health, but it dies as soon as an adjacent ally dies.
                this.BaseMaxHealth = 6000;
                this.DiesWhenAdjacentAllyDies = true;
                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_SystemGenericMechLegsA, EntitySystemCategory.Propulsion ) );
                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_SerialKiller, EntitySystemCategory.Weapon ) );
                this.AddOnDeathNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ObjectDustyExplosion );
                break;
            #endregion
            #region ShieldBot
            case GameEntityType.ShieldBot:
            case GameEntityType.BotShieldGenController:
                this.RobotRole = RobotRole.Uncommon;
                this.Category = GameEntityCategory.SpecialSeedingEnemy;
                this.AlertConditionType = AlertConditionType.LineOfSightOnPlayerUnit | AlertConditionType.HasTakenDamage | AlertConditionType.ForcedAlertBySentry | AlertConditionType.HasEverBeenAlerted;

                HasUniqueSensorAsset = true;
                HasUnderglow = true;
                animCount = 4;
                animDict = SpriteDict.d256;
                this.BaseMaxHealth = 1000;
                // 1000 health; it redirects damage aimed at allies within 5 tiles onto itself.
                this.RedirectsDamageFromAlliesToSelf_Range = 5;
                this.VirusCostMultiplier = 2;
                this.AddInherentEffect( ModuleEffectType.AttackDisabled, 0f );

                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_SystemGenericMechLegsA, EntitySystemCategory.Propulsion ) );
                
                
                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_MuscularlyAnimatedExplosives, EntitySystemCategory.Weapon ) );
                this.AddOnDeathNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ObjectDustyExplosion );
                break;
            #endregion
            #region DiamondBot
            case GameEntityType.DiamondBot:
                this.RobotRole = RobotRole.Rare;
                this.Category = GameEntityCategory.SpecialSeedingEnemy;
                this.AlertConditionType = AlertConditionType.LineOfSightOnPlayerUnit | AlertConditionType.HasTakenDamage | AlertConditionType.ForcedAlertBySentry | AlertConditionType.HasEverBeenAlerted;

                HasUniqueSensorAsset = true;
                MaximumDayForSeeding = 45;
                HasUnderglow = true;
                animCount = 4;
                animDict = SpriteDict.d256;
                // Only 10 health; each of its hits grants 50% of a credit value.
                this.BaseMaxHealth = 10;
                this.OnIHitSomethingElse_GrantXPercentOfCreditValue = 0.50f;
                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_SystemGenericMechLegsA, EntitySystemCategory.Propulsion ) );

                
                this.SystemSlots.Add(new EntitySystemSlot(EntitySystemType.Robot_Pinch, EntitySystemCategory.Weapon) );
                this.AddOnDeathNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ObjectDustyExplosion );
                break;
            #endregion
            #region RecoilBot
            case GameEntityType.RecoilBot:
                this.RobotRole = RobotRole.Rare;
                this.Category = GameEntityCategory.SpecialSeedingEnemy;
                this.AlertConditionType = AlertConditionType.LineOfSightOnPlayerUnit | AlertConditionType.HasTakenDamage | AlertConditionType.ForcedAlertBySentry | AlertConditionType.HasEverBeenAlerted;

                HasUniqueSensorAsset = true;

                HasUnderglow = true;
                animCount = 4;
                animDict = SpriteDict.d256;
                this.MaximumDayForSeeding = 45;
                this.BaseMaxHealth = 300;
                // On death it berserks bots within 2 tiles.
                this.OnDeath_BerserksBotsInXRange = 2;
                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_SystemGenericMechLegsA, EntitySystemCategory.Propulsion ) );
                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_KnockBack, EntitySystemCategory.Weapon ) );
                this.AddOnDeathNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ObjectDustyExplosion );
                break;
            #endregion
            #region MantaBot
            case GameEntityType.MantaBot:
                this.RobotRole = RobotRole.Tiny;
                this.Category = GameEntityCategory.SpecialSeedingEnemy;
                this.AlertConditionType = AlertConditionType.LineOfSightOnPlayerUnit | AlertConditionType.HasTakenDamage | AlertConditionType.ForcedAlertBySentry | AlertConditionType.HasEverBeenAlerted;

                HasUniqueSensorAsset = true;

                HasUnderglow = true;
                animCount = 4;
                animDict = SpriteDict.d256;

                // Raises the local animator speed from 10 to 15; the PlaybackSpeed field is still
                // set to 2 at the end of the constructor.
                PlaybackSpeed = 15f;

                this.BaseMaxHealth = 50;

                this.PreventAdjacentAlliesFromMoving = true;

                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_SystemGenericMechLegsA, EntitySystemCategory.Propulsion ) );
                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_FlapUnstab, EntitySystemCategory.Weapon ) );
                this.AddOnDeathNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ObjectDustyExplosion );
                break;
            #endregion
            #region BossBot
            case GameEntityType.ViperBot:
            case GameEntityType.TethysBot:
            case GameEntityType.ClawBot:
            case GameEntityType.ScorpionBot:
            case GameEntityType.DragonBot:
                // Bosses get RobotRole.Boss, so Initialize levels them and puts them in
                // RobotsWithLevels_Boss, UpdateUnitStatsForDifficulty leaves their health
                // unscaled, and their AlertOnShotRange becomes 8. Each inner case adds 25 to the
                // score on death.
                this.Category = GameEntityCategory.BossEnemy;
                this.AlertConditionType = AlertConditionType.LineOfSightOnPlayerUnit | AlertConditionType.HasTakenDamage | AlertConditionType.ForcedAlertBySentry | AlertConditionType.HasEverBeenAlerted;

                HasUniqueSensorAsset = true;
                

                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_SystemGenericMechLegsA, EntitySystemCategory.Propulsion ) );

                this.AddOnDeathNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ObjectDustyExplosion );
                this.RobotRole = RobotRole.Boss;
                this.VirusCostMultiplier = 3;

                switch ( this.Type ) {

                    case GameEntityType.ViperBot:
                        this.BaseMaxHealth = 3400;
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_VenomFlamer, EntitySystemCategory.Weapon ) );
                        // One extra action per 34% of missing health.
                        this.GainExtraActionPerXPercentMissingHealth = 0.34f;

                        this.OnDeath_ScoreToAdd = 25;

                        animCount = 4;
                        animDict = SpriteDict.d256;
                        HasUnderglow = true;
                        break;
                    case GameEntityType.TethysBot:
                        this.BaseMaxHealth = 1200;
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_VenomBarb, EntitySystemCategory.Weapon ) );
                        // Each hit taken applies IncreaseMaxHealth with magnitude 0 to itself.
                        this.OnHitTaken_ApplyToSelf.Add( ModuleEffect.Create( ModuleEffectType.IncreaseMaxHealth, EntitySystemCategory.None, 0f ) );

                        this.OnDeath_ScoreToAdd = 25;

                        animCount = 4;
                        animDict = SpriteDict.d256;
                        HasUnderglow = true;
                        break;
                    case GameEntityType.ScorpionBot:
                        this.BaseMaxHealth = 1800;
                        this.AddInherentEffect( ModuleEffectType.AttackDisabled, 0f );
                        // ScorpionBot has AttackDisabled but gets a free shot whenever something
                        // fires within 10 tiles.
                        this.GetsFreeShotWheneverSomethingFiresWithinXRange = 10;
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_VenomBile, EntitySystemCategory.Weapon ) );

                        this.OnDeath_ScoreToAdd = 25;

                        animCount = 4;
                        animDict = SpriteDict.d256;
                        HasUnderglow = true;
                        break;
                    case GameEntityType.DragonBot:
                        this.BaseMaxHealth = 2500;
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_VenomBreauth, EntitySystemCategory.Weapon ) );
                        // DragonBot gets a free action when a shot misses within 5 tiles.
                        this.GetsFreeActionWhenShotIsMissedWithinXRange = 5;

                        this.OnDeath_ScoreToAdd = 25;

                        animCount = 4;
                        animDict = SpriteDict.d256;
                        HasUnderglow = true;
                        break;
                    case GameEntityType.ClawBot:
                        this.BaseMaxHealth = 3900;
                        this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Robot_VenomRuby, EntitySystemCategory.Weapon ) );

                        // ClawBot repairs all allies within 5 tiles.
                        this.RepairsAllAlliesWithinXRange = 5;

                        this.OnDeath_ScoreToAdd = 25;

                        animCount = 4;
                        animDict = SpriteDict.d256;
                        HasUnderglow = true;
                        break;
                }
                break;
            #endregion
            #region FuelTank
            // No AI, so IsRobot is false for these. Without a RobotRole they are never levelled,
            // and they keep the 1-frame, d128 art with no sensor or underglow image.
            case GameEntityType.FuelTank:
            case GameEntityType.FuelTank2:
            case GameEntityType.JumboFuelTank:
                this.Category = GameEntityCategory.Other;
                this.BaseMaxHealth = 300;
                this.DoesNotHaveAI = true;
                this.NeverAllowPathfindingThroughMe = true;
                this.DisplayAOESplashRangeInsteadOfAttackRangeWhenControlHeld = true;




                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_MeganToxComRound, EntitySystemCategory.Weapon ) );
                this.AddOnDeathNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ObjectDustyExplosion );
                this.PermitsInvisibilityByAllies = false;
                break;

            #endregion
            #region TurretBuilding
            // Category Other but with AI, so IsRobot treats the turret as a robot. It cannot move
            // and animates at the local speed 8.
            case GameEntityType.PlayerTurret:
                this.Category = GameEntityCategory.Other;
                this.BaseMaxHealth = 300;
                this.ActsLikePlayerAlly = true;

                this.AddInherentEffect( ModuleEffectType.MovementDisabled, 0f );

                this.SystemSlots.Add( new EntitySystemSlot( EntitySystemType.Weapon_StabilizedMachineGun, EntitySystemCategory.Weapon ) );
                this.AddOnDeathNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern.ObjectDustyExplosion );

                animCount = 4;
                animDict = SpriteDict.d256;
                HasUnderglow = true;
                PlaybackSpeed = 8f;
                break;
                #endregion


        }

        // Reached by any type that none of the cases above handles; such a type still continues
        // through the loading and health checks below.
        if ( this.Category == GameEntityCategory.None )
            ZenmevelDebugging.ZenmevelDebugLogSingleLine( this.Type + " has no Category set.", Verbosity.Displayed );

        // Boss types get 8, the two enemy categories 4, and exos, Other and any uncategorized type
        // 2.
        switch ( this.Category ) {
            case GameEntityCategory.BossEnemy:
                this.AlertOnShotRange = 8;
                break;
            case GameEntityCategory.NormalEnemy:
            case GameEntityCategory.SpecialSeedingEnemy:
                this.AlertOnShotRange = 4;
                break;
            default:
                this.AlertOnShotRange = 2;
                break;
        }

        // Every type reaching this point is a unit and gets a main animator from "Units/" plus
        // StringForImagesAndNames, using the animCount, sprite dictionary, source-file flag and
        // local playback speed chosen in the switch.
        IsUnit = true;
        //=====Loading sprites
        this.Animator = OtherAnimator.Create( "Units/" + this.StringForImagesAndNames, animCount,
                                        HasCustomAnimatorSourceFile, PlaybackSpeed,
                                        CompressionType.None, TextureWrapMode.Clamp, 128,
                                        animDict, false );


        // Only exos set this flag, so only they get a stealth animator.
        if ( HasCustomAnimatorStealth )
            this.AnimatorStealth = OtherAnimator.Create( "Units/" + this.StringForImagesAndNames + "_Stealth", animCount,
                                            HasCustomAnimatorSourceFile, PlaybackSpeed,
                                            CompressionType.None, TextureWrapMode.Clamp, 128,
                                             animDict, false );

        // Clears the shared exhaust animator assigned at the top of the constructor;
        // UnloadAllImages, PreloadAllImages and UpdateThisNonSim all check it for null.
        this.AnimatorExhaust = null;

        // Loaded at size 128 from the "_Sensor" path next to the unit's sprites.
        if ( HasUniqueSensorAsset )
            this.ImageSensor = Game.Instance.LoadImage( "Units/" + this.StringForImagesAndNames + "_Sensor", 128, CompressionType.None, TextureWrapMode.Clamp );

        // Underglow images are loaded for every type that sets HasUnderglow.
        if ( HasUnderglow )
            this.ImageUnderglow = Game.Instance.LoadImage( "Units/" + this.StringForImagesAndNames + "_Underglow", 256, CompressionType.None, TextureWrapMode.Clamp );


        // Only exos get a portrait, loaded from the "Portraits/" folder rather than "Units/".
        if ( this.Category == GameEntityCategory.Exo )
            this.Portrait = Game.Instance.LoadImage( "Portraits/" + this.StringForImagesAndNames, 256, CompressionType.None, TextureWrapMode.Clamp );

        // Name uses the required-key lookup. IsExoName is false in this constructor, so
        // Description always comes from the "GameEntityType_Desc_" key.
        this.Name = Language.Current.GetValue( "GameEntityType_Name_" + this.StringForImagesAndNames );
        if ( IsExoName )
            this.Description = this.Name;
        else
            this.Description = Language.Current.GetValue( "GameEntityType_Desc_" + this.StringForImagesAndNames );

        // Optional keys fall back in a chain: a missing ShortName becomes Name, and a missing
        // DescWhenBonus becomes ShortName, so with neither key present both equal Name.
        this.ShortName = Language.Current.GetValueIfExists( "GameEntityType_ShortName_" + this.StringForImagesAndNames );
        if ( this.ShortName == "" )
            this.ShortName = this.Name;

        this.DescriptionWhenBonus = Language.Current.GetValueIfExists( "GameEntityType_DescWhenBonus_" + this.StringForImagesAndNames );
        if ( this.DescriptionWhenBonus == "" )
            this.DescriptionWhenBonus = this.ShortName;

        // IsUnit is always true here and IsDeprecated always false, since deprecated types
        // returned early, so a type with no health set logs both messages.
        if ( this.IsUnit ) {
            if ( this.BaseMaxHealth == -1 )
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Invalid BaseMaxHealth for " + this.Type, Verbosity.Displayed );
        }

        if ( !Configuration.USE_ISOMETRIC_PROJECTION )
            this.PositionOffsetOnTiles.Y = 64; //64 is half of 128, which is the tile size

        if ( !this.IsDeprecated ) {
            if ( this.BaseMaxHealth == -1 )
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( "BaseMaxHealth missing for " + this.Type, Verbosity.Displayed );
        }
        // Exos keep the default of 1.
        if ( this.Category != GameEntityCategory.Exo )
            this.PlaybackSpeed = 2f;
    }

    /// <summary>
    /// Every inherent effect is created with EntitySystemCategory.None, so it is tied to no
    /// equipment category.
    /// </summary>
    private void AddInherentEffect( ModuleEffectType EffectType, float EffectMagnitude ) {
        this.InherentEffects.Add( ModuleEffect.Create( EffectType, EntitySystemCategory.None, EffectMagnitude ) );
    }

    /// <summary>
    /// One entry per robot level 1 to 30, read at index level - 1. Early levels add 1 or 2 credits
    /// each, while near the top the value rises by 1 every two levels.
    /// </summary>
    private static int[] creditsToGrantByLevel = new int[30] {
        5,  6,  7,  9,  11, 12, 14, 15, 16, 18,
        20, 21, 22, 23, 24, 24, 25, 26, 27, 29,
        30, 30, 31, 31, 32, 32, 33, 33, 34, 34
        //by  10   by 20   by 30
    };
    /// <summary>
    /// Example: a type whose stored world level is 11 has robot level 12 and reads index 11, giving
    /// 21 credits. A type with no RobotLevelIndex has level 0, which is clamped up to 1 and gives
    /// 5; any level above 30 gives 34.
    /// </summary>
    public int CalculateCreditsToGrant() {
        if ( this.RobotStartingFaction == FactionOwnership.PlayerSquad )
            return 0; //make sure this never gets passed along accidentally

        int level = this.CalculateRobotLevel();
        if ( level < 1 )
            level = 1;
        if ( level > 30 )
            level = 30;
        return creditsToGrantByLevel[level - 1];
    }
    /// <summary>
    /// Returns 1 + the stored world level, so a stored 0 is level 1. A RobotLevelIndex of -1, for
    /// types without a role, reports level 0, which the callers treat as unlevelled.
    /// </summary>
    public int CalculateRobotLevel() {
        if ( this.RobotLevelIndex < 0 ) //why would this ever be the case for a type that has a robotrole?
            return 0;
        return 1 + World.Instance.CurrentLevelByRobotIndex[this.RobotLevelIndex];
    }
    /// <summary>
    /// Example: AmmoBot (multiplier 5) at robot level 3 costs (5 + 3) * 5 = 40, and an unlevelled
    /// type with multiplier 1 costs 5.
    /// </summary>
    public int CalculateVirusCost() {
        return ( 5 + this.CalculateRobotLevel() ) * this.VirusCostMultiplier;
    }
    /// <summary>
    /// Uses the raw stored world level, not CalculateRobotLevel's 1 + stored value. Stored levels 0
    /// and 1 (robot levels 1 and 2) return 1, so the difficulty multiplier first applies at robot
    /// level 3.
    /// </summary>
    public float GetShieldMultiplierForCurrentRobotLevel() {
        if ( this.RobotLevelIndex < 0 )
            return 1f;
        int currentLevel = World.Instance.CurrentLevelByRobotIndex[this.RobotLevelIndex];
        if ( currentLevel <= 1 )
            return 1f;
        return World.Instance.Difficulty.GetShieldMultiplierForLevel( currentLevel, this.RobotRole );
    }
    /// <summary>
    /// Same level rule as the shield multiplier: stored levels of 1 or below return 1, otherwise
    /// the difficulty's per-level attack multiplier for this role is used.
    /// </summary>
    public float GetAttackMultiplierForCurrentRobotLevel() {
        if ( this.RobotLevelIndex < 0 )
            return 1f;
        int currentLevel = World.Instance.CurrentLevelByRobotIndex[this.RobotLevelIndex];
        if ( currentLevel <= 1 )
            return 1f;
        return World.Instance.Difficulty.GetAttackMultiplierForLevel( currentLevel, this.RobotRole );
    }
    /// <summary>
    /// Ranges of 1 or less gain nothing. Otherwise the bonus is the robot level divided by
    /// BotRangeIncreasesEveryXLevels with integer division; for example level 7 with a step of 3
    /// adds 2, and an unlevelled type adds 0.
    /// </summary>
    public int GetAddedRangeForRobotLevel( int OriginalRange ) {
        if ( OriginalRange <= 1 )
            return 0;
        int currentLevel = this.CalculateRobotLevel();
        return currentLevel / World.Instance.Difficulty.BotRangeIncreasesEveryXLevels;
    }
    /// <summary>
    /// Levelled types get the localized "RobotLevel" pattern formatted with the level, followed
    /// directly by Name; a level of 0 returns Name alone.
    /// </summary>
    public string CalculateName() {
        int level = this.CalculateRobotLevel();
        if ( level > 0 )
            return string.Format( Language.Current.GetValue( "RobotLevel" ), level ) + this.Name;
        else
            return this.Name;
    }
    /// <summary>
    /// The three enemy categories always count as robots; Other counts only when it has AI, so
    /// PlayerTurret and MurderBot count while the fuel tanks do not. Exos and None never count.
    /// </summary>
    public bool IsRobot {
        get {
            switch ( this.Category ) {
                case GameEntityCategory.NormalEnemy:
                case GameEntityCategory.SpecialSeedingEnemy:
                case GameEntityCategory.BossEnemy:
                    return true;
                case GameEntityCategory.Other:
                    if ( !this.DoesNotHaveAI )
                        return true;
                    break;
            }
            return false;
        }
    }
    /// <summary>
    /// Meant to run once every type and particle pattern exists, since preloading follows the
    /// effect profiles into other type data.
    /// </summary>
    public void FinalizeInitializationAfterAllLoading() {
        if ( this.LoadImagesImmediatelyAndNeverUnload )
            PreloadAllImages();
    }

    /// <summary>
    /// Set before the work in PreloadAllImages so a repeat call returns at once; UnloadAllImages
    /// resets it so the next preload loads again.
    /// </summary>
    private bool haveImagesBeenPreloaded = false;
    public void PreloadAllImages() {
        if ( this.haveImagesBeenPreloaded )
            return;
        this.haveImagesBeenPreloaded = true;


        int Count;
        // Preloads the type data of each on-death and on-movement effect profile as well, so their
        // images are ready before a death or move spawns them.
        if ( this.OnDeathNonSimEffectSpawningProfiles != null ) {
            for ( Count = 0; Count < this.OnDeathNonSimEffectSpawningProfiles.Count; Count++ )
                this.OnDeathNonSimEffectSpawningProfiles[Count].TypeData.PreloadAllImages();
        }


        if ( this.OnMovementNonSimEffectSpawningProfiles != null ) {
            for ( Count = 0; Count < this.OnMovementNonSimEffectSpawningProfiles.Count; Count++ )
                this.OnMovementNonSimEffectSpawningProfiles[Count].TypeData.PreloadAllImages();
        }

        
        if ( this.Animator != null )
            this.Animator.PreloadAllImages();
        if ( this.AnimatorStealth != null )
            this.AnimatorStealth.PreloadAllImages();
        if ( this.AnimatorExhaust != null )
            this.AnimatorExhaust.PreloadAllImages();
        // The three single images are only asked to load if they need to; Portrait is not touched
        // by either preload or unload.
        if ( this.ImageDeactivated != null )
            this.ImageDeactivated.CheckIfNeedsToLoad();
        if ( this.ImageSensor != null )
            this.ImageSensor.CheckIfNeedsToLoad();
        if ( this.ImageUnderglow != null )
            this.ImageUnderglow.CheckIfNeedsToLoad();
    }

    /// <summary>
    /// Assigns the whole on-death list of the pattern, replacing any list set earlier; a pattern
    /// with no Lookup entry leaves the current value, which may be null.
    /// </summary>
    private void AddOnDeathNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern Pattern ) {
        ParticlePatternData PScratch = ParticlePatternData.Lookup[(int) Pattern];
        if ( PScratch == null )
            return;
        this.OnDeathNonSimEffectSpawningProfiles = PScratch.OnDeathNonSimEffectSpawningProfiles;
    }
    /// <summary>
    /// Movement effects come from the pattern's per-frame list, not from a movement-specific one.
    /// </summary>
    private void AddOnMovementNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern Pattern ) {
        ParticlePatternData PScratch = ParticlePatternData.Lookup[(int) Pattern];
        if ( PScratch == null )
            return;
        this.OnMovementNonSimEffectSpawningProfiles = PScratch.PerFrameNonSimEffectSpawningProfiles;
    }


    /// <summary>
    /// Types flagged to never unload are skipped. Otherwise the preload flag is reset and only the
    /// three animators are told to unload; the sensor, underglow, deactivated and portrait images
    /// are left as they are.
    /// </summary>
    public void UnloadAllImages(bool UnloadParticles) {

        if ( this.LoadImagesImmediatelyAndNeverUnload )
            return;
        this.haveImagesBeenPreloaded = false;

        if ( this.Animator != null )
            this.Animator.UnloadAllImages();
        if ( this.AnimatorStealth != null )
            this.AnimatorStealth.UnloadAllImages();
        if ( this.AnimatorExhaust != null )
            this.AnimatorExhaust.UnloadAllImages();
    }

    /// <summary>
    /// Each animator present is advanced once per call; null animators, such as the stealth
    /// animator on non-exos, are skipped.
    /// </summary>
    private void UpdateThisNonSim() {
        if ( this.Animator != null )
            this.Animator.UpdateNonSim();
        if ( this.AnimatorStealth != null )
            this.AnimatorStealth.UpdateNonSim();
        if ( this.AnimatorExhaust != null )
            this.AnimatorExhaust.UpdateNonSim();
    }

    /// <summary>
    /// Advances the shared enemy exhaust animator, then each built type's own animators. It does
    /// nothing before Initialize, because animBasicEnemyExhaust would still be null.
    /// </summary>
    public static void UpdateNonSim() {
        if (!HasInitialized)
            return;
        animBasicEnemyExhaust.UpdateNonSim();
        GameEntityTypeData entityType;
        for ( GameEntityType Count = GameEntityType.None; Count < GameEntityType.Length; Count++ ) {
            entityType = Lookup[(int) Count];
            if ( entityType == null )
                continue;
            entityType.UpdateThisNonSim();
        }
    }
    /// <summary>
    /// A second call returns at once, so the lists are never filled twice. World.Instance must
    /// already exist, because the level array is allocated at the end.
    /// </summary>
    public static void Initialize() {
        if (HasInitialized)
            return;
        HasInitialized = true;



        // Both shared animators are created before the loop, because each constructor reads
        // animBasicExhaust.
        animBasicEnemyExhaust = OtherAnimator.Create( "TileModifiers/BasicEnemyExhaust", 33, true, 10,
                                    CompressionType.None, TextureWrapMode.Clamp, 256,
                                    SpriteDict.d2048, false );

        animBasicExhaust = OtherAnimator.Create( "TileModifiers/BasicExhaust", 19, true, 5,
                                    CompressionType.None, TextureWrapMode.Clamp, 256,
                                    SpriteDict.d2048, false );
        GameEntityTypeData entityType;
        // Construction and registration happen in one pass, so a constructor cannot read Lookup
        // entries for types later in the enum.
        for ( GameEntityType Count = GameEntityType.None; Count < GameEntityType.Length; Count++ ) {
            entityType = new GameEntityTypeData( Count );
            Lookup[(int) Count] = entityType;

            if ( entityType.Category == GameEntityCategory.Exo ) {
                if ( !ExoList_Full.Contains( entityType ) )
                    ExoList_Full.Add( entityType );
                if ( entityType.UpgradesIntoType != GameEntityType.None ) {
                    if ( !ExoList_Basic.Contains( entityType ) )
                        ExoList_Basic.Add( entityType );
                }
            }
            // Uses the final Category, after any inner-case override, and requires a role, so
            // untyped NormalEnemy entries stay out of the role lists.
            if ( entityType.Category == GameEntityCategory.NormalEnemy && entityType.RobotRole != RobotRole.None  ) {               
                if ( entityType.RobotRole <= RobotRole.Rare )
                    Robots_SmallerRoles.Add( entityType );
                else if ( entityType.RobotRole <= RobotRole.RareBackup )
                    Robots_MiddlingRoles.Add( entityType );
                else
                    Robots_LargerRoles.Add( entityType );
            }
            // Indexes are handed out in enum order: the first three types with a role get 0, 1 and
            // 2, and so on, matching their positions in RobotsWithLevels_All.
            if ( entityType.RobotRole != RobotRole.None ) {                
                entityType.RobotLevelIndex = RobotsWithLevels_All.Count;
                RobotsWithLevels_All.Add( entityType );
                if ( entityType.Category == GameEntityCategory.BossEnemy )
                    RobotsWithLevels_Boss.Add( entityType );
                else if ( entityType.Category == GameEntityCategory.SpecialSeedingEnemy )
                    RobotsWithLevels_Special.Add( entityType );
                else
                    RobotsWithLevels_Normal.Add( entityType );
            }
        }
        // One slot per levelled type, all starting at 0, so every levelled robot begins at robot
        // level 1 with multipliers of 1.
        World.Instance.CurrentLevelByRobotIndex = new int[RobotsWithLevels_All.Count];
        // Applies Easy difficulty as the starting point, so MaxHealth is set for every built type
        // even before a difficulty is chosen.
        UpdateUnitStatsForDifficulty( new GeneralDifficultyData( GeneralDifficulty.Easy ) );
    }
    /// <summary>
    /// A null difficulty leaves every MaxHealth unchanged.
    /// </summary>
    public static void UpdateUnitStatsForDifficulty( GeneralDifficultyData Difficulty ) {
        if ( Difficulty == null )
            return;
        GameEntityTypeData entityType;
        for ( GameEntityType Count = GameEntityType.None; Count < GameEntityType.Length; Count++ ) {
            entityType = Lookup[(int) Count];
            if ( entityType == null )
                continue;

            // MaxHealth restarts from BaseMaxHealth on every call. Exos use the exo multiplier and
            // levelled non-boss robots the bot multiplier, while bosses and types without a role
            // keep their base. Example: Siege2's 260 with a 1.5 exo multiplier becomes 390 after
            // rounding.
            entityType.MaxHealth = entityType.BaseMaxHealth;
            if ( entityType.Category == GameEntityCategory.Exo )
                entityType.MaxHealth = Mathf.RoundToInt( entityType.BaseMaxHealth * Difficulty.MultiplierForExoHealth );
            else if ( entityType.RobotRole != RobotRole.None && entityType.RobotRole != RobotRole.Boss )
                entityType.MaxHealth = Mathf.RoundToInt( entityType.BaseMaxHealth * Difficulty.MultiplierForNonBossBotHealth );
        }
    }

    /// <summary>
    /// Matches names case-insensitively. On failure the message goes both to the on-screen local
    /// messages and to the debug log, and None is returned instead of an exception.
    /// </summary>
    public static GameEntityType ParseFromString( string Value ) {
        try {
            return (GameEntityType) Enum.Parse( typeof( GameEntityType ), Value, true );
        } catch {
            ZenmevelGUIManager.Instance.AddLocalMessage( "Unknown GameEntityType '" + Value + "'", ColorMath.LightRed );
            ZenmevelDebugging.ZenmevelDebugLog( "Unknown GameEntityType '" + Value + "'", Verbosity.Displayed );

            return GameEntityType.None;
        }
    }

    /// <summary>
    /// Returns null when no slot qualifies, which each of the three tooltip helpers below turns
    /// into 0.
    /// </summary>
    public EntitySystemTypeData GetBiggestGunForTooltipsOnly() {
        EntitySystemTypeData Best = null;
        EntitySystemTypeData Candidate = null;
        for ( int Count = 0; Count < this.SystemSlots.Count; Count++ ) {
            EntitySystemSlot Slot = this.SystemSlots[Count];
            if ( Slot == null )
                continue;
            // Each slot is looked up by its default system type, so tooltips ignore any equipment
            // swapped in later.
            Candidate = EntitySystemTypeData.Lookup[(int) Slot.DefaultSystemType];
            // A slot counts as a gun only with positive attack power, range and ammo capacity,
            // which excludes zero-power slots such as the leg propulsion.
            if ( Candidate.AttackPower <= 0 )
                continue;
            if ( Candidate.AttackRange <= 0 )
                continue;
            if ( Candidate.MaxAmmoCapacity <= 0 )
                continue;
            // Strict less-than means that on equal attack power the first qualifying slot in
            // SystemSlots order is kept.
            if ( Best == null )
                Best = Candidate;
            else if ( Best.AttackPower < Candidate.AttackPower )
                Best = Candidate;
        }
        return Best;
    }
    public int GetRangeOnBiggestGunICanFireForTooltipsOnly() {
        EntitySystemTypeData gun = GetBiggestGunForTooltipsOnly();
        if ( gun == null )
            return 0;
        // Adds the robot-level range bonus; for example a range of 5 at robot level 7 with a step
        // of 3 shows 7.
        return gun.AttackRange + GetAddedRangeForRobotLevel( gun.AttackRange );
    }
    public int GetMaxAmmoOnBiggestGunICanFireForTooltipsOnly() {
        EntitySystemTypeData gun = GetBiggestGunForTooltipsOnly();
        if ( gun == null )
            return 0;
        return gun.MaxAmmoCapacity;
    }
    public int GetAttackPowerOnBiggestGunICanFireForTooltipsOnly() {
        EntitySystemTypeData gun = GetBiggestGunForTooltipsOnly();
        if ( gun == null )
            return 0;
        // Example: attack power 10 with a level multiplier of 1.25 shows 13 after rounding 12.5,
        // since Mathf.RoundToInt rounds halves to the even integer.
        return Mathf.RoundToInt( gun.AttackPower * this.GetAttackMultiplierForCurrentRobotLevel() );
    }

    public int GetMaxHealthAdjustedForLineageLevel() {
        // Scales the difficulty-adjusted MaxHealth by the current level's shield multiplier; types
        // without a level index use 1, so MurderBot shows its full MaxHealth.
        int calc = Mathf.RoundToInt( this.MaxHealth * GetShieldMultiplierForCurrentRobotLevel() );
        return calc;
    }
    /// <summary>
    /// Sums the magnitudes of every matching inherent effect and returns 0 when there is none. For
    /// example, Science1 returns 12 for IncreaseSensorRange, and Science2 returns 15.
    /// </summary>
    public float GetSumOfInherentEffectsOfType( ModuleEffectType Type ) {
        float New = 0f;
        for ( int Count = 0; Count < this.InherentEffects.Count; Count++ ) {
            ModuleEffect ModuleCur = this.InherentEffects[Count];
            if ( ModuleCur.TypeData.Type != Type )
                continue;
            New += ModuleCur.Magnitude;
        }
        return New;
    }

}
