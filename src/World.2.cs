using System;
using System.Collections.Generic;

// The running of the world: a new city and new missions, the turns of the robots, what the exos can see, the playback of the
// recorded actions, the ends of missions and of the campaign, and the messages the host passes on to the other players.
public partial class World
{
    /// <summary>
    /// A campaign starts with this many days left; the mission generator measures the days passed against it.
    /// </summary>
    public const int DAYS_IN_A_CAMPAIGN = 50;
    /// <summary>
    /// In trial mode a game may be played this many days into its campaign.
    /// </summary>
    public const int DAYS_ALLOWED_PER_TRIAL_GAME = 5;
    /// <summary>
    /// What the robots' factories have to put aside for one more robot in the final battle.
    /// </summary>
    private const int MANUFACTURING_POINTS_PER_FINAL_BATTLE_BOT = 100;

    #region State: playback
    /// <summary>
    /// The recorded action being played back now (the first of OfficialActionReplaysToPlay), or null.
    /// </summary>
    public ActionReplay PlaybackActionReplay = null;
    public GameEntity PlaybackActionReplayCurrentEntity = null;
    public float PlaybackActionReplayPauseTimeAtEnd = 0f;
    /// <summary>
    /// Set to have every outstanding action played back at once on the next step.
    /// </summary>
    public bool InstantlyPlaybackNext = false;

    /// <summary>
    /// Set when an exo acted in the simulation, so the robots take their turn.
    /// </summary>
    private bool robotsHaveATurnPending = false;
    private WorldMapTile lastFollowedTile = null;
    private readonly List<GameEntity> temp_RobotsThatAct = new List<GameEntity>();
    #endregion

    #region Trial
    /// <summary>
    /// In trial mode a game ends its trial once DAYS_ALLOWED_PER_TRIAL_GAME days of its campaign have passed: no more missions or
    /// orders are taken.
    /// </summary>
    public bool HasTrialExpiredForThisGame
    {
        get
        {
            if ( !Game.Instance.IsTrialModeEffective )
                return false;
            if ( !GetIsLoaded() )
                return false;
            return DAYS_IN_A_CAMPAIGN - this.DaysLeft >= DAYS_ALLOWED_PER_TRIAL_GAME;
        }
    }
    #endregion

    #region New city
    /// <summary>
    /// The four exos of the new game and the city map of the chosen type, laid out by MapRandomSeed.
    /// </summary>
    public void GenerateNewGameCity( CityMapType MapType, GameEntityType FirstExoType, GameEntityType SecondExoType,
        GameEntityType ThirdExoType, GameEntityType FourthExoType )
    {
        MersenneTwister random = new MersenneTwister( this.MapRandomSeed );

        GameEntityType[] exoTypes = new GameEntityType[] { FirstExoType, SecondExoType, ThirdExoType, FourthExoType };
        for ( int i = 0; i < exoTypes.Length; i++ )
        {
            if ( exoTypes[i] == GameEntityType.None )
                continue;
            ExoPod.CreateNewOnServerOnly( exoTypes[i] );
        }

        CityMapTypeData.Lookup[(int)MapType].GenerateMap( random );

        this.DaysLeft = DAYS_IN_A_CAMPAIGN;
        this.HQHealth = this.Difficulty.MaxHQHealth;
        this.NumberOfRobotsLeftToKillBeforeRandomDrop = random.NextWithInclusiveUpperBound( 120, 160 );

        //which consequence each kind of potion has is dealt out anew for every campaign
        int potionIndexCount = 0;
        for ( int i = 0; i < WorldMapTileTypeData.Lookup.Length; i++ )
        {
            WorldMapTileTypeData tileTypeData = WorldMapTileTypeData.Lookup[i];
            if ( tileTypeData != null && tileTypeData.OnHackingCausesPotionConsequenceIndex >= potionIndexCount )
                potionIndexCount = tileTypeData.OnHackingCausesPotionConsequenceIndex + 1;
        }
        List<PotionConsequenceType> consequences = new List<PotionConsequenceType>();
        for ( PotionConsequenceType type = PotionConsequenceType.None + 1; type < PotionConsequenceType.Length; type++ )
            consequences.Add( type );
        Configuration.Randomize( consequences, random );
        this.PotionConsequencesByPotionIndex.Clear();
        for ( int i = 0; i < potionIndexCount && consequences.Count > 0; i++ )
            this.PotionConsequencesByPotionIndex.Add( consequences[i % consequences.Count] );

        QueueStoreRestock();
    }

    /// <summary>
    /// The robot types of the final battle and how many of each the robots start with; the counts grow as days pass and shrink
    /// with the robots killed in missions that count against the final battle.
    /// </summary>
    public void SelectLastMissionBots()
    {
        MersenneTwister random = new MersenneTwister( this.MapRandomSeed );
        List<GameEntityTypeData> normal = new List<GameEntityTypeData>();
        List<GameEntityTypeData> bosses = new List<GameEntityTypeData>();
        for ( int i = 0; i < GameEntityTypeData.RobotsWithLevels_All.Count; i++ )
        {
            GameEntityTypeData typeData = GameEntityTypeData.RobotsWithLevels_All[i];
            if ( !typeData.CanBeInFinalBattle )
                continue;
            if ( typeData.Category == GameEntityCategory.BossEnemy )
                bosses.Add( typeData );
            else
                normal.Add( typeData );
        }
        Configuration.Randomize( normal, random );
        Configuration.Randomize( bosses, random );

        List<LastMissionBot> bots = new List<LastMissionBot>();
        for ( int i = 0; i < normal.Count && i < 5; i++ )
            bots.Add( new LastMissionBot( normal[i], 20 ) );
        for ( int i = 0; i < bosses.Count && i < 2; i++ )
            bots.Add( new LastMissionBot( bosses[i], 2 ) );
        this.LastMissionBots = bots.ToArray();
    }

    /// <summary>
    /// A player without an exo of their own gets the first exo that no other player controls.
    /// </summary>
    public void AssignFirstAvailableExoToPlayerIfHasNone( PlayerAccount Account )
    {
        if ( Account == null )
            return;
        if ( Account.LastControlledExoID >= 0 && FindExoPodByID( Account.LastControlledExoID ) != null )
            return;
        for ( int i = 0; i < this.AllExoPods.Count; i++ )
        {
            ExoPod pod = this.AllExoPods[i];
            bool isTaken = false;
            for ( int j = 0; j < this.AllPlayerAccounts.Count; j++ )
            {
                if ( this.AllPlayerAccounts[j] != Account && this.AllPlayerAccounts[j].LastControlledExoID == pod.PrimaryKeyID )
                    isTaken = true;
            }
            if ( isTaken )
                continue;
            Account.LastControlledExoID = pod.PrimaryKeyID;
            return;
        }
        if ( this.AllExoPods.Count > 0 )
            Account.LastControlledExoID = this.AllExoPods[0].PrimaryKeyID;
    }

    /// <summary>
    /// The local player arrives in the world (new, loaded or joined): they get an exo if they have none, and the view goes to
    /// their exo in a mission, else to the HQ.
    /// </summary>
    public void HandleLocalWorldStart()
    {
        Game.Instance.HasCenteredViewportAccumulatedTime = 0f;
        this.lastFollowedTile = null;
        AssignFirstAvailableExoToPlayerIfHasNone( Game.Instance.LocalPlayerAccount );
        if ( GetIsInMission() )
            CenterViewportOnCurrentExo();
        else
            DoCityMapCenterViewportOnHQ();
    }

    /// <summary>
    /// Days pass: the robots' factories grow and build for the final battle, the robots gain levels (when GrantEnemyLevels), and
    /// the store is restocked. When the last day is gone, the HQ becomes the site of the last stand.
    /// </summary>
    public void ElapseDays( int Days, bool ReportInMissionResult, int Seed, bool GrantEnemyLevels )
    {
        MersenneTwister random = new MersenneTwister( Seed );
        int daysPassed = 0;
        for ( int day = 0; day < Days && this.DaysLeft > 0; day++ )
        {
            this.DaysLeft--;
            daysPassed++;
            this.ManufacturingLevel += this.Difficulty.ManufacturingLevelIncreasesPerDay;

            if ( this.LastMissionBots.Length > 0 )
            {
                LastMissionBot bot = this.LastMissionBots[random.Next( 0, this.LastMissionBots.Length )];
                bot.StoredManufacturingPoints += this.ManufacturingLevel;
                while ( bot.StoredManufacturingPoints >= MANUFACTURING_POINTS_PER_FINAL_BATTLE_BOT )
                {
                    bot.StoredManufacturingPoints -= MANUFACTURING_POINTS_PER_FINAL_BATTLE_BOT;
                    bot.CountForLastMission++;
                }
            }

            if ( GrantEnemyLevels && this.CurrentLevelByRobotIndex.Length > 0 )
            {
                for ( int i = 0; i < this.Difficulty.EnemyLevelsPerDay; i++ )
                {
                    int index = random.Next( 0, this.CurrentLevelByRobotIndex.Length );
                    if ( this.CurrentLevelByRobotIndex[index] < this.Difficulty.MaxAllowedRobotLevel )
                        this.CurrentLevelByRobotIndex[index]++;
                }
            }
        }

        if ( this.DaysLeft <= 0 )
        {
            for ( int i = 0; i < this.AllCityMapNodes.Count; i++ )
            {
                CityMapNode node = this.AllCityMapNodes[i];
                if ( node.TypeData.Type != CityMapNodeType.H7 && node.TypeData.Type != CityMapNodeType.HomeCommand )
                    continue;
                node.TypeData = CityMapNodeTypeData.Lookup[(int)CityMapNodeType.LastStandHQ];
                node.SetBounds();
            }
        }

        if ( daysPassed > 0 )
        {
            string message = string.Format( Language.Current.GetValue( "DaysElapsed" ), daysPassed, this.DaysLeft );
            ZenmevelGUIManager.Instance.AddLocalMessage( message, ColorMath.White );
            if ( ReportInMissionResult )
                MissionResultWindow.Instance.AddResultListLine( message );
            QueueStoreRestock();
        }
    }

    /// <summary>
    /// The host refills every store slot (parts on layaway are kept).
    /// </summary>
    private void QueueStoreRestock()
    {
        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient || this.CommanderData == null )
            return;
        for ( int i = 0; i < this.CommanderData.GetMaxNumberOfStoreParts(); i++ )
        {
            QueuedAbilityUse use = QueuedAbilityUse.Create( AbilityType.PopulateBuyableItem );
            use.IntMagnitude = i;
            Game.Instance.QueueAbilityUse( use );
        }
    }

    /// <summary>
    /// A new part, on the host only. The type is SystemType, else one from the rewards of the city node type, else any; the rarity
    /// is Rarity, else rolled (better with the commander's loot quality when IsLoot).
    /// </summary>
    public SystemModule GenerateNewRandomLootPart( SystemModuleType SystemType, CityMapNodeType CityNodeType, SystemModuleRarity Rarity,
        bool IsLoot, bool IsForStore )
    {
        MersenneTwister random = Configuration.PermanentRandom;

        SystemModuleType type = SystemType;
        if ( type == SystemModuleType.None && CityNodeType != CityMapNodeType.None )
        {
            CityMapNodeTypeData nodeTypeData = CityMapNodeTypeData.Lookup[(int)CityNodeType];
            if ( nodeTypeData != null && nodeTypeData.RewardDrawBag.GetHasItems() )
                type = nodeTypeData.RewardDrawBag.PickRandomItemAndReplace( random );
        }
        if ( type == SystemModuleType.None )
        {
            List<SystemModuleType> eligible = new List<SystemModuleType>();
            for ( SystemModuleType i = SystemModuleType.AuxiliaryMultiStorage; i < SystemModuleType.Length; i++ )
            {
                if ( SystemModuleTypeData.Lookup[(int)i] != null && !SystemModuleTypeData.Lookup[(int)i].IsDeprecated )
                    eligible.Add( i );
            }
            type = eligible[random.Next( 0, eligible.Count )];
        }

        if ( Rarity == SystemModuleRarity.None )
        {
            float qualityMultiplier = IsLoot && this.CommanderData != null ? this.CommanderData.LootQualityMultiplier : 1f;
            int roll = random.Next( 0, 100000 );
            Rarity = SystemModuleRarity.Common;
            for ( SystemModuleRarity i = SystemModuleRarity.Legendary; i > SystemModuleRarity.Common; i-- )
            {
                if ( roll < SystemModuleRarityData.Lookup[(int)i].ChanceOutOfOneHundredThousand * qualityMultiplier )
                {
                    Rarity = i;
                    break;
                }
            }
        }

        SystemModule mod = SystemModule.CreateNewOnServerOnly( type, null );
        mod.RarityData = SystemModuleRarityData.Lookup[(int)Rarity];
        mod.BaseItemLevel = 1 + ( DAYS_IN_A_CAMPAIGN - this.DaysLeft ) / 2 + mod.RarityData.AmountToAddToItemLevel;
        if ( mod.BaseItemLevel < 1 )
            mod.BaseItemLevel = 1;

        int affixRoll = random.Next( 0, 100 );
        bool hasPrefix = false, hasSuffix = false;
        if ( affixRoll < mod.RarityData.ChanceOutOf100OfPrefixAndSuffix )
            hasPrefix = hasSuffix = true;
        else if ( affixRoll < mod.RarityData.ChanceOutOf100OfPrefixAndSuffix + mod.RarityData.ChanceOutOf100OfEitherPrefixOrSuffix )
        {
            if ( random.NextBool() )
                hasPrefix = true;
            else
                hasSuffix = true;
        }
        if ( hasPrefix && mod.TypeData.PossiblePrefixes.GetHasItems() )
            mod.PrefixData = ModulePrefixOrSuffixTypeData.Lookup[(int)mod.TypeData.PossiblePrefixes.PickRandomItemAndReplace( random )];
        if ( hasSuffix && mod.TypeData.PossibleSuffixes.GetHasItems() )
            mod.SuffixData = ModulePrefixOrSuffixTypeData.Lookup[(int)mod.TypeData.PossibleSuffixes.PickRandomItemAndReplace( random )];

        //the item level is spent on the effects in the portions their templates ask for
        Helper_AddEffectsFromTemplates( mod, mod.TypeData.AlwaysPresentEffects );
        if ( mod.PrefixData != null )
            Helper_AddEffectsFromTemplates( mod, mod.PrefixData.EffectEntries );
        if ( mod.SuffixData != null )
            Helper_AddEffectsFromTemplates( mod, mod.SuffixData.EffectEntries );

        if ( mod.TypeData.PowerGeneratorQuality > 0 )
            mod.PowerBalanceImpact = Math.Max( 1, (int)Math.Round( mod.BaseItemLevel * mod.TypeData.PowerGeneratorQuality ) );
        else
            mod.PowerBalanceImpact = -Math.Max( 1, mod.BaseItemLevel / 4 );

        if ( IsForStore )
            mod.PriceFluctuationMultiplier = random.NextFloat( 0.9f, 1.1f );
        mod.IsNew = IsLoot;
        return mod;
    }

    private static void Helper_AddEffectsFromTemplates( SystemModule Module, List<ModuleEffectTemplate> Templates )
    {
        for ( int i = 0; i < Templates.Count; i++ )
        {
            ModuleEffectTemplate template = Templates[i];
            int levelsSpent;
            float magnitude = ModuleEffectTypeData.Lookup[(int)template.EffectType].GetMagnitudeFromSpendingXLevels(
                (int)Math.Round( Module.BaseItemLevel * template.PortionOfLevelsToSpendOnThis ), out levelsSpent );
            if ( levelsSpent <= 0 )
                continue;
            Module.Effects.Add( ModuleEffect.Create( template.EffectType, template.AppliesOnlyToSystemCategory, magnitude, levelsSpent ) );
        }
    }
    #endregion

    #region New mission
    /// <summary>
    /// The interior of the node's mission from Seed (the same seed gives the same mission): its tiles, its robots, and the exos:
    /// the player's exo on the landing zone, the others waiting in their pods. False when the node has no mission.
    /// </summary>
    public bool GenerateNewMission( int CityMapNodeID, int Seed )
    {
        CityMapNode node = FindCityMapNodeByID( CityMapNodeID );
        if ( node == null || node.TypeData.MissionMapType == MissionMapType.None )
            return false;
        MissionMapTypeData mapTypeData = MissionMapTypeData.Lookup[(int)node.TypeData.MissionMapType];
        if ( mapTypeData == null )
            return false;

        ClearAllMissionLevelData();
        this.robotsHaveATurnPending = false;
        MersenneTwister random = new MersenneTwister( Seed );
        MissionMapDefinition definition = mapTypeData.GenerateMapDefinition( node, random );
        if ( definition == null )
            return false;

        this.MissionFromCityMapNodeID = node.PrimaryKeyID;

        for ( int y = 0; y < definition.GetHeight(); y++ )
        {
            for ( int x = 0; x < definition.GetWidth(); x++ )
            {
                MissionMapDefinitionCell cell = definition.GetCellAtPoint( x, y );
                if ( cell == null || cell.TileType == WorldMapTileType.None )
                    continue;
                WorldMapTile.CreateBrandNew( cell.TileType, x, y, cell.ParentTileOffset, FactionOwnership.None, null );
            }
        }

        WorldMapTile landingTile = null;
        for ( int y = 0; y < definition.GetHeight(); y++ )
        {
            for ( int x = 0; x < definition.GetWidth(); x++ )
            {
                MissionMapDefinitionCell cell = definition.GetCellAtPoint( x, y );
                if ( cell == null )
                    continue;
                WorldMapTile tile = FindMapTileAtWorldMapLocationInWorldMapCoordinates( x, y );
                if ( tile == null )
                    continue;
                if ( cell.EntityType != GameEntityType.None && tile.MutableOfficial.EntityOnThisTile == null )
                    GameEntity.CreateNewOnServerOnly( cell.EntityType, tile, FactionOwnership.RobotArmy, -1, false, random );
                else if ( landingTile == null && tile.MutableOfficial.TypeData.TileType == WorldMapTileType.LandingZone &&
                    tile.MutableOfficial.EntityOnThisTile == null )
                    landingTile = tile;
            }
        }

        //with no landing zone, the exo starts on the first free tile that it can stand on
        ExoPod startingPod = null;
        if ( Game.Instance.LocalPlayerAccount != null )
            startingPod = FindExoPodByID( Game.Instance.LocalPlayerAccount.LastControlledExoID );
        if ( startingPod == null && this.AllExoPods.Count > 0 )
            startingPod = this.AllExoPods[0];
        if ( startingPod != null && landingTile == null )
        {
            for ( int i = 0; i < this.AllMapTilesInPlay.Count && landingTile == null; i++ )
            {
                WorldMapTile tile = this.AllMapTilesInPlay[i];
                if ( tile.MutableOfficial.EntityOnThisTile == null && tile.MutableOfficial.TypeData.IsOpenTerrain )
                    landingTile = tile;
            }
        }

        for ( int i = 0; i < this.AllExoPods.Count; i++ )
        {
            ExoPod pod = this.AllExoPods[i];
            if ( pod == startingPod && landingTile != null )
                GameEntity.CreateNewOnServerOnly( pod.ChassisTypeData.Type, landingTile, FactionOwnership.PlayerSquad, pod.PrimaryKeyID, false, random );
            else
                pod.CurrentMissionIncarnationNotOnTheMap = GameEntity.CreateNewOnServerOnly( pod.ChassisTypeData.Type, null,
                    FactionOwnership.PlayerSquad, pod.PrimaryKeyID, false, random );
        }

        this.MutableOfficial.AllowedToAutoreviveExoDuringThisMission = this.CommanderData.FreeRespawnsPerMission;
        RecountRobotPopulation();
        return true;
    }

    /// <summary>
    /// The robots still standing on the map, and the bosses among them.
    /// </summary>
    private void RecountRobotPopulation()
    {
        int robots = 0, bosses = 0;
        for ( int i = 0; i < this.AllGameEntities.Count; i++ )
        {
            GameEntity entity = this.AllGameEntities[i];
            AIMutableGameEntityData data = entity.GetMutable( false );
            if ( data.FactionOwnership == FactionOwnership.PlayerSquad || data.CurrentMapTile == null || data.CalculateCurrentHealth() <= 0 )
                continue;
            switch ( entity.TypeData.Category )
            {
                case GameEntityCategory.NormalEnemy:
                case GameEntityCategory.SpecialSeedingEnemy:
                    robots++;
                    break;
                case GameEntityCategory.BossEnemy:
                    robots++;
                    bosses++;
                    break;
            }
        }
        this.RobotPopulation = robots;
        this.RobotBossPopulation = bosses;
    }
    #endregion

    #region Sight
    /// <summary>
    /// What the exos on the map see now: every tile within an exo's sight range (cut short by a nearby blinding robot) to which
    /// it has line of sight. Tiles seen before and not now keep that they were seen.
    /// </summary>
    public void UpdateScouting( bool IsForAI )
    {
        for ( int i = 0; i < this.AllMapTilesAbsolutelyEverything.Count; i++ )
        {
            AIMutableMapTileData tileData = this.AllMapTilesAbsolutelyEverything[i].GetMutable( IsForAI );
            if ( tileData.FogOfWarStateShared == FogOfWarState.CurrentVision )
                tileData.FogOfWarStateShared = FogOfWarState.SeenButNoCurrentVision;
            for ( int j = 0; j < tileData.FogOfWarStateByExo.Length; j++ )
            {
                if ( tileData.FogOfWarStateByExo[j] == FogOfWarState.CurrentVision )
                    tileData.FogOfWarStateByExo[j] = FogOfWarState.SeenButNoCurrentVision;
            }
        }

        for ( int i = 0; i < this.AllExosOnMap.Count; i++ )
        {
            GameEntity exo = this.AllExosOnMap[i];
            AIMutableGameEntityData exoData = exo.GetMutable( IsForAI );
            WorldMapTile origin = exoData.CurrentMapTile;
            if ( origin == null )
                continue;
            int exoIndex = exo.GetExoIndex();

            int range = exoData.CalculateExoSightRange();
            for ( int j = 0; j < this.AllGameEntities.Count; j++ )
            {
                GameEntity other = this.AllGameEntities[j];
                if ( !other.TypeData.ClampsSightRangeOfNearbyExos )
                    continue;
                AIMutableGameEntityData otherData = other.GetMutable( IsForAI );
                if ( otherData.CurrentMapTile == null || otherData.FactionOwnership == exoData.FactionOwnership )
                    continue;
                int distance = exoData.GetManhattanTo( otherData );
                if ( distance >= 1 && distance < range )
                    range = distance;
            }

            for ( int x = -range; x <= range; x++ )
            {
                for ( int y = -range; y <= range; y++ )
                {
                    if ( x * x + y * y > range * range )
                        continue;
                    WorldMapTile tile = FindMapTileAtWorldMapLocationInWorldMapCoordinates( origin.WorldMapCoordinateCol + x, origin.WorldMapCoordinateRow + y );
                    if ( tile == null )
                        continue;
                    if ( !IsLineOfSightBetweenPoints( IsForAI, origin, tile, exo ) )
                        continue;
                    AIMutableMapTileData tileData = tile.GetMutable( IsForAI );
                    tileData.FogOfWarStateShared = FogOfWarState.CurrentVision;
                    if ( exoIndex >= 0 && exoIndex < tileData.FogOfWarStateByExo.Length )
                        tileData.FogOfWarStateByExo[exoIndex] = FogOfWarState.CurrentVision;
                }
            }
        }
    }

    /// <summary>
    /// Whether sight passes from one tile to the other along either of the two straight lines between them (from each end);
    /// the end tiles themselves never block.
    /// </summary>
    public bool IsLineOfSightBetweenPoints( bool IsForAI, WorldMapTile From, WorldMapTile To, GameEntity Viewer )
    {
        return Helper_IsLineClear( IsForAI, From, To, false ) || Helper_IsLineClear( IsForAI, To, From, false );
    }

    /// <summary>
    /// Sight only when both straight lines between the tiles are clear.
    /// </summary>
    public bool IsPessimisticLineOfSightBetweenPoints( bool IsForAI, WorldMapTile From, WorldMapTile To )
    {
        return Helper_IsLineClear( IsForAI, From, To, false ) && Helper_IsLineClear( IsForAI, To, From, false );
    }

    /// <summary>
    /// Like IsLineOfSightBetweenPoints, with what blocks the alerts passed between robots.
    /// </summary>
    public bool IsSecondaryAlertsLineOfSightBetweenPoints( bool IsForAI, WorldMapTile From, WorldMapTile To )
    {
        return Helper_IsLineClear( IsForAI, From, To, true ) || Helper_IsLineClear( IsForAI, To, From, true );
    }

    private bool Helper_IsLineClear( bool IsForAI, WorldMapTile From, WorldMapTile To, bool IsForSecondaryAlerts )
    {
        if ( From == null || To == null )
            return false;
        int x = From.WorldMapCoordinateCol, y = From.WorldMapCoordinateRow;
        int endX = To.WorldMapCoordinateCol, endY = To.WorldMapCoordinateRow;
        int dx = Math.Abs( endX - x ), dy = -Math.Abs( endY - y );
        int stepX = x < endX ? 1 : -1, stepY = y < endY ? 1 : -1;
        int error = dx + dy;
        while ( true )
        {
            if ( x == endX && y == endY )
                return true;
            int doubledError = 2 * error;
            if ( doubledError >= dy )
            {
                error += dy;
                x += stepX;
            }
            if ( doubledError <= dx )
            {
                error += dx;
                y += stepY;
            }
            if ( x == endX && y == endY )
                return true;
            WorldMapTile tile = FindMapTileAtWorldMapLocationInWorldMapCoordinates( x, y );
            if ( tile == null )
                return false;
            WorldMapTileTypeData typeData = tile.GetTypeData( IsForAI );
            if ( IsForSecondaryAlerts ? typeData.BlocksLineOfSightForSecondaryAlerts : typeData.BlocksLineOfSightMain )
                return false;
        }
    }

    /// <summary>
    /// Whether the entity could fire the weapon at the tile now: the weapon has attack power, the tile is in range (unless
    /// IgnoreRange) and in sight, and a direct shot (not IsGroundShot) needs something hostile or a structure on the tile.
    /// With RequireSeenTile, tiles never seen cannot be picked.
    /// </summary>
    public bool GetCanEntityShootAtTileNow( GameEntity Entity, EntitySystem WithSystem, WorldMapTile TargetTile, bool IsForAI,
        bool IsGroundShot, bool RequireSeenTile = false, bool IgnoreRange = false )
    {
        if ( Entity == null || WithSystem == null || TargetTile == null )
            return false;
        AIMutableGameEntityData entityData = Entity.GetMutable( IsForAI );
        WorldMapTile origin = entityData.CurrentMapTile;
        if ( origin == null || origin == TargetTile )
            return false;
        AIMutableSystemData systemData = WithSystem.GetMutable( IsForAI );
        if ( systemData.GetEffectiveAttackPower() <= 0 )
            return false;
        AIMutableMapTileData targetData = TargetTile.GetMutable( IsForAI );
        if ( targetData.TypeData.SpecialFunction == WorldMapTileSpecialFunction.OutOfBounds )
            return false;
        if ( RequireSeenTile && targetData.FogOfWarStateShared == FogOfWarState.NeverSeen )
            return false;
        if ( !IgnoreRange && origin.GetManhattanTo( TargetTile ) > systemData.GetEffectiveAttackRange() )
            return false;
        if ( !IsGroundShot && !targetData.GetHasEntityNotOfFactionOwnership( entityData.FactionOwnership, false ) &&
            targetData.CalculateMaxHealth() <= 0 )
            return false;
        return IsLineOfSightBetweenPoints( IsForAI, origin, TargetTile, Entity );
    }
    #endregion

    #region Exos, hints, potions
    /// <summary>
    /// No exo may take more power than it makes; the ones that do are written to ErrorBuffer (when given).
    /// </summary>
    public bool GetAreAllExosPowerBalanced( ZenmevelCharacterBuffer ErrorBuffer )
    {
        bool allBalanced = true;
        for ( int i = 0; i < this.AllExoPods.Count; i++ )
        {
            ExoPod pod = this.AllExoPods[i];
            if ( pod.GetPowerConsumed() <= pod.GetPowerGenerated() )
                continue;
            allBalanced = false;
            if ( ErrorBuffer != null )
                ErrorBuffer.Add( pod.ChassisTypeData.Name ).Add( '\n' );
        }
        return allBalanced;
    }

    /// <summary>
    /// A hint is skipped when the player opted out of it for good (settings) or for this run of the program.
    /// </summary>
    public bool GetEffectiveOptOut( OptOutType OptOutType )
    {
        int index = (int)OptOutType;
        if ( index < Game.Instance.GameSettings.OptOutStatuses.Length && Game.Instance.GameSettings.OptOutStatuses[index] )
            return true;
        return this.ThisSessionOptOutStatuses[index];
    }

    /// <summary>
    /// Whether the consequence of this kind of potion has been found out in this campaign.
    /// </summary>
    public bool GetIsPotionIndexKnown( int PotionIndex )
    {
        if ( PotionIndex < 0 || PotionIndex >= this.PotionConsequencesByPotionIndex.Count )
            return false;
        return this.PotionConsequencesAlreadyKnown.Contains( this.PotionConsequencesByPotionIndex[PotionIndex] );
    }

    public PotionConsequenceType GetPotionConsequenceForIndex( int PotionIndex )
    {
        if ( PotionIndex < 0 || PotionIndex >= this.PotionConsequencesByPotionIndex.Count )
            return PotionConsequenceType.None;
        return this.PotionConsequencesByPotionIndex[PotionIndex];
    }

    /// <summary>
    /// In a mission the local player always has a unit selected: when the selection is gone, their own exo (else the first on
    /// the map) is selected.
    /// </summary>
    public void CheckForAutomaticUnitSelection()
    {
        if ( !GetIsInMission() )
            return;
        if ( FindGameEntityByID( this.LocalSelectedEntityID, false ) != null )
            return;
        GameEntity exo = null;
        if ( Game.Instance.LocalPlayerAccount != null )
            exo = GetEntityInMissionByExoPodID( Game.Instance.LocalPlayerAccount.LastControlledExoID );
        if ( exo == null && this.AllExosOnMap.Count > 0 )
            exo = this.AllExosOnMap[0];
        if ( exo == null )
            return;
        this.LocalSelectedEntityID = exo.PrimaryKeyID;
        if ( Game.Instance.LocalPlayerAccount != null )
            Game.Instance.LocalPlayerAccount.LastControlledExoID = exo.ExoPodID;
    }
    #endregion

    #region Viewport
    /// <summary>
    /// Centers the view on the selected unit (on the city map: on the HQ). With OnlyWhenFollowing it happens only when the
    /// settings jump to units, and then at once whenever the unit is on another tile; else Instantly says whether the view
    /// jumps or glides.
    /// </summary>
    public void CenterOnCurrentSelectedUnit( bool OnlyWhenFollowing, bool Instantly )
    {
        if ( !GetIsInMission() )
        {
            if ( !OnlyWhenFollowing )
                DoCityMapCenterViewportOnHQ();
            return;
        }
        GameEntity entity = FindGameEntityByID( this.LocalSelectedEntityID, false );
        if ( entity == null )
            return;
        WorldMapTile tile = entity.GetMutable( false ).CurrentMapTile;
        if ( OnlyWhenFollowing )
        {
            if ( Game.Instance.GameSettings.UnitPlaybacks_FollowType != FollowType.JumpToUnit )
                return;
            if ( tile == this.lastFollowedTile )
                return;
            Instantly = true;
        }
        this.lastFollowedTile = tile;
        ZenmevelPoint center = entity.CalculateDrawLocationCenterForUnit();
        if ( Instantly )
            Game.Instance.SetViewportCenter( center.X, center.Y );
        else
            Game.Instance.SmoothlyMoveCenterTo( center.X, center.Y );
    }

    /// <summary>
    /// The view follows the unit whose recorded action is being played back (only while one is, and only where the player sees it).
    /// </summary>
    public void CenterOnCurrentPlaybackUnit( bool Smoothly )
    {
        GameEntity entity = this.PlaybackActionReplayCurrentEntity;
        if ( entity == null || this.OfficialActionReplaysToPlay.Count == 0 )
            return;
        WorldMapTile tile = entity.GetMutable( false ).CurrentMapTile;
        if ( tile == null || tile.MutableOfficial.FogOfWarStateShared != FogOfWarState.CurrentVision )
            return;
        ZenmevelPoint center = entity.CalculateDrawLocationCenterForUnit();
        if ( Smoothly )
            Game.Instance.SmoothlyMoveCenterTo( center.X, center.Y );
        else
            Game.Instance.SetViewportCenter( center.X, center.Y );
    }

    /// <summary>
    /// Selects the local player's exo if nothing is selected, and centers the view on it.
    /// </summary>
    public void CenterViewportOnCurrentExo()
    {
        CheckForAutomaticUnitSelection();
        CenterOnCurrentSelectedUnit( false, true );
    }

    public void DoCityMapCenterViewportOnHQ()
    {
        for ( int i = 0; i < this.AllCityMapNodes.Count; i++ )
        {
            CityMapNode node = this.AllCityMapNodes[i];
            if ( !node.TypeData.IsHQNode )
                continue;
            Game.Instance.SetViewportCenter( node.Bounds.CenterX, node.Bounds.CenterY );
            return;
        }
    }
    #endregion

    #region The loop
    /// <summary>
    /// Every frame on every machine: the units' own animation.
    /// </summary>
    public void ProcessNonSimStepOsOnAllMachines()
    {
        for ( int i = 0; i < this.AllGameEntities.Count; i++ )
            this.AllGameEntities[i].UpdateNonSim();
    }

    /// <summary>
    /// Every step on every machine: the time played, the robot counts, and a selection whose unit is gone.
    /// </summary>
    public void GeneralPerLoopCleanupOnAllMachines()
    {
        if ( Game.Instance.RunStatus == RunStatus.Running )
            this.WorldSecondActuallyPlayed += Game.Instance.GameDeltaTime;
        if ( !GetIsInMission() )
            return;
        RecountRobotPopulation();
        if ( this.LocalSelectedEntityID >= 0 && FindGameEntityByID( this.LocalSelectedEntityID, false ) == null )
            this.LocalSelectedEntityID = -1;
    }

    /// <summary>
    /// On the host: the orders the players gave are carried out in the simulation (the AI's copy of the mission), and the
    /// recordings of them are kept for sending. An order that counts as an action gives the robots their turn.
    /// </summary>
    public void ProcessSimStepOnPrimaryMachineOnly()
    {
        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient )
            return;
        if ( !GetIsInMission() || this.DetectedMissionEnd != GameEndType.None )
            return;
        for ( int i = 0; i < this.AllPlayerAccounts.Count; i++ )
        {
            PlayerAccount account = this.AllPlayerAccounts[i];
            while ( account.QueuedActionReplaysForAccount_ServerOnly_Count() > 0 )
            {
                ActionReplay replay = account.QueuedActionReplaysForAccount_ServerOnly_GetFirst();
                account.QueuedActionReplaysForAccount_ServerOnly_RemoveFirst();
                if ( replay.ActingEntity == null || !replay.IsValidToExecute( true ) )
                    continue;
                this.WorkingActionReplaysToSend.Add( replay );
                replay.Execute( true, true );
                if ( !replay.IsFreeAction && replay.GetGrantsRobotActions() )
                    this.robotsHaveATurnPending = true;
            }
        }
    }

    /// <summary>
    /// On the host, after the players' orders: the robots take their turn, everything recorded this step is sent out to be
    /// played back, and once playback has caught up the end of the mission is declared when it has come.
    /// </summary>
    public void HandlePrimarySimPerTurnStuff()
    {
        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient )
            return;
        if ( !GetIsInMission() )
        {
            this.robotsHaveATurnPending = false;
            return;
        }

        if ( this.robotsHaveATurnPending )
        {
            this.robotsHaveATurnPending = false;
            DoRobotTurn();
        }

        if ( this.WorkingActionReplaysToSend.Count > 0 )
        {
            QueuedAbilityUse use = QueuedAbilityUse.Create( AbilityType.SendActionReplays );
            use.ActionReplays = new List<ActionReplay>( this.WorkingActionReplaysToSend );
            this.OfficialActionReplaysToPlay.AddRange( this.WorkingActionReplaysToSend );
            this.WorkingActionReplaysToSend.Clear();
            Game.Instance.QueueAbilityUse( use );
        }

        if ( this.DetectedMissionEnd != GameEndType.None || this.OfficialActionReplaysToPlay.Count > 0 )
            return;
        if ( Game.Instance.GetAreThereAnyPendingAbilityUsesForEntity( Game.Instance.LocalPlayerAccount,
            AbilityType.DeclareMissionVictory, AbilityType.DeclareMissionDefeat ) )
            return;
        CityMapNode node = FindCityMapNodeByID( this.MissionFromCityMapNodeID );
        if ( node == null )
            return;
        if ( GetIsMissionVictoryConditionSatisfied( IgnoreExoExitType.DoNotIgnore ) )
            Game.Instance.QueueAbilityUse( QueuedAbilityUse.Create( AbilityType.DeclareMissionVictory ) );
        else if ( !Helper_GetIsAnyExoStillInTheMission() || node.TypeData.GetDoesCurrentMissionStateSatisfyDefeatCondition() )
            Game.Instance.QueueAbilityUse( QueuedAbilityUse.Create( AbilityType.DeclareMissionDefeat ) );
    }

    private bool Helper_GetIsAnyExoStillInTheMission()
    {
        for ( int i = 0; i < this.AllExosOnMap.Count; i++ )
        {
            AIMutableGameEntityData data = this.AllExosOnMap[i].GetMutable( false );
            if ( data.CurrentMapTile != null && data.CalculateCurrentHealth() > 0 )
                return true;
        }
        return false;
    }

    /// <summary>
    /// Each robot on alert acts, in the simulation: it fires at the best target it can hit, else it closes in on the nearest
    /// player unit. Everything it does is recorded for playback.
    /// </summary>
    private void DoRobotTurn()
    {
        AIMutableWorldData worldData = GetMutable( true );
        if ( worldData.AllRobotsFrozenTurnsLeft > 0 )
        {
            worldData.AllRobotsFrozenTurnsLeft--;
            if ( this.MutableOfficial.AllRobotsFrozenTurnsLeft > 0 )
                this.MutableOfficial.AllRobotsFrozenTurnsLeft--;
            return;
        }

        MersenneTwister random = new MersenneTwister( Configuration.PermanentRandom.Next() );
        this.temp_RobotsThatAct.Clear();
        this.temp_RobotsThatAct.AddRange( this.AllGameEntities );
        for ( int i = 0; i < this.temp_RobotsThatAct.Count; i++ )
        {
            GameEntity robot = this.temp_RobotsThatAct[i];
            AIMutableGameEntityData robotData = robot.GetMutable( true );
            if ( robotData.FactionOwnership == FactionOwnership.PlayerSquad || robotData.FactionOwnership == FactionOwnership.None )
                continue;
            if ( robotData.CurrentMapTile == null || robotData.CalculateCurrentHealth() <= 0 )
                continue;

            if ( robotData.RobotOnly_RobotStealthTimeLeft > 0 )
                Helper_RecordRobotAction( ActionReplay.Create_ReduceCounters( robot, random.Next( 1, 1000000000 ) ) );

            if ( robot.TypeData.DoesNotHaveAI || !robotData.GetEffectiveIsOnAlert() )
                continue;

            if ( !robot.HasEverBeenAlerted )
            {
                robot.HasEverBeenAlerted = true;
                Helper_RecordRobotAction( ActionReplay.Create_DoInitialAlertActions( robot, random.Next( 1, 1000000000 ) ) );
            }
            if ( robot.TypeData.SentryPrimaryBroadcastAlertRange > 0 )
                Helper_RecordRobotAction( ActionReplay.Create_BroadcastAlertToSentries( robot, random.Next( 1, 1000000000 ) ) );
            if ( robotData.GetEffectiveDoesSecondaryEveryTurnActions() )
                Helper_RecordRobotAction( ActionReplay.Create_DoSecondaryEveryTurnActions( robot, random.Next( 1, 1000000000 ) ) );

            int actions = robotData.RobotOnly_GetEffectiveActionCountMultiplier() + robot.ServerSideRobotActionsAvailable;
            robot.ServerSideRobotActionsAvailable = 0;
            for ( int action = 0; action < actions; action++ )
            {
                if ( robotData.CurrentMapTile == null || robotData.CalculateCurrentHealth() <= 0 )
                    break;
                if ( !Helper_DoRobotAttack( robot, robotData, random ) && !Helper_DoRobotMove( robot, robotData, random ) )
                    break;
            }
        }
        this.temp_RobotsThatAct.Clear();
    }

    private void Helper_RecordRobotAction( ActionReplay Replay )
    {
        if ( !Replay.IsValidToExecute( true ) )
            return;
        this.WorkingActionReplaysToSend.Add( Replay );
        Replay.Execute( true, true );
    }

    private bool Helper_DoRobotAttack( GameEntity Robot, AIMutableGameEntityData RobotData, MersenneTwister Random )
    {
        if ( RobotData.GetEffectiveShouldNotAttack( false ) )
            return false;
        EntitySystem gun = RobotData.GetBiggestGunICanFire();
        if ( gun == null )
            return false;
        int range = gun.GetMutable( true ).GetEffectiveAttackRange();
        WorldMapTile origin = RobotData.CurrentMapTile;
        WorldMapTile bestTile = null;
        float bestPriority = 0;
        for ( int x = -range; x <= range; x++ )
        {
            for ( int y = -range; y <= range; y++ )
            {
                if ( Math.Abs( x ) + Math.Abs( y ) > range )
                    continue;
                WorldMapTile tile = FindMapTileAtWorldMapLocationInWorldMapCoordinates( origin.WorldMapCoordinateCol + x, origin.WorldMapCoordinateRow + y );
                if ( tile == null || !GetCanEntityShootAtTileNow( Robot, gun, tile, true, false ) )
                    continue;
                tile.CalculateCurrentPriorityForGeneralMilitary( Robot, gun );
                if ( !tile.WorkingIsMilitaryTarget || tile.WorkingPriority <= bestPriority )
                    continue;
                bestPriority = tile.WorkingPriority;
                bestTile = tile;
            }
        }
        if ( bestTile == null )
            return false;
        ActionReplay replay = ActionReplay.Create_AttackTile_DirectShot( Robot, bestTile, gun, Random.Next( 1, 1000000000 ), false );
        if ( !replay.IsValidToExecute( true ) )
            return false;
        this.WorkingActionReplaysToSend.Add( replay );
        replay.Execute( true, true );
        return true;
    }

    private bool Helper_DoRobotMove( GameEntity Robot, AIMutableGameEntityData RobotData, MersenneTwister Random )
    {
        if ( RobotData.GetEffectiveShouldNotMove() )
            return false;
        WorldMapTile origin = RobotData.CurrentMapTile;

        WorldMapTile target = null;
        int targetDistance = int.MaxValue;
        for ( int i = 0; i < this.AllGameEntities.Count; i++ )
        {
            AIMutableGameEntityData otherData = this.AllGameEntities[i].GetMutable( true );
            if ( otherData.CurrentMapTile == null || otherData.FactionOwnership != FactionOwnership.PlayerSquad || otherData.CurrentlyInStealth )
                continue;
            int distance = origin.GetManhattanTo( otherData.CurrentMapTile );
            if ( distance < targetDistance )
            {
                targetDistance = distance;
                target = otherData.CurrentMapTile;
            }
        }

        WorldMapTile bestStep = null;
        int bestDistance = target == null ? int.MaxValue : targetDistance;
        int startIndex = Random.Next( 0, 4 );
        for ( int i = 0; i < 4; i++ )
        {
            FourDirection direction = (FourDirection)( ( startIndex + i ) % 4 );
            if ( RobotData.CanOnlyMoveInXDirection != FourDirection.Length && RobotData.CanOnlyMoveInXDirection != direction )
                continue;
            WorldMapTile step = origin.GetNeighborByDirection( direction );
            if ( step == null || step.GetMutable( true ).EntityOnThisTile != null || !step.GetCanBeEnteredBy( Robot, true, true, true ) )
                continue;
            if ( Robot.TypeData.AIRandomlyMoves || target == null )
            {
                if ( Robot.TypeData.AIRandomlyMoves )
                    bestStep = step;
                break;
            }
            int distance = step.GetManhattanTo( target );
            if ( distance < bestDistance )
            {
                bestDistance = distance;
                bestStep = step;
            }
        }
        if ( bestStep == null )
            return false;
        ActionReplay replay = ActionReplay.Create_MoveSingle( Robot, bestStep, Random.Next( 1, 1000000000 ) );
        if ( !replay.IsValidToExecute( true ) )
            return false;
        this.WorkingActionReplaysToSend.Add( replay );
        replay.Execute( true, true );
        return true;
    }
    #endregion

    #region Playback
    /// <summary>
    /// The unit whose recorded action comes after the one being played back, or null.
    /// </summary>
    public GameEntity PeekAtNextPlaybackEntity()
    {
        if ( this.OfficialActionReplaysToPlay.Count < 2 )
            return null;
        return this.OfficialActionReplaysToPlay[1].ActingEntity;
    }

    /// <summary>
    /// Every frame on every machine: the recorded actions are played back on the official mission in order. An action that
    /// animates holds the rest until it is done; actions of units the player cannot see are carried out at once.
    /// </summary>
    public void ContinuePlayBackOfCurrentActionReplayEntity()
    {
        for ( int guard = 0; guard < 100 && this.OfficialActionReplaysToPlay.Count > 0; guard++ )
        {
            ActionReplay replay = this.OfficialActionReplaysToPlay[0];
            this.PlaybackActionReplay = replay;
            this.PlaybackActionReplayCurrentEntity = replay.ActingEntity;
            if ( replay.ActingEntity != null && !replay.Execute( false, Helper_GetShouldPlayBackInstantly( replay ) ) )
                return;
            this.OfficialActionReplaysToPlay.RemoveAt( 0 );
        }
        if ( this.OfficialActionReplaysToPlay.Count == 0 )
        {
            this.PlaybackActionReplay = null;
            this.PlaybackActionReplayCurrentEntity = null;
        }
    }

    private static bool Helper_GetShouldPlayBackInstantly( ActionReplay Replay )
    {
        if ( Replay.ActingEntity.TypeData.Category == GameEntityCategory.Exo )
            return false;
        WorldMapTile tile = Replay.ActingEntity.GetMutable( false ).CurrentMapTile;
        if ( tile == null || tile.MutableOfficial.FogOfWarStateShared != FogOfWarState.CurrentVision )
            return true;
        switch ( Replay.Type )
        {
            case ActionReplayType.MoveSingle:
            case ActionReplayType.MoveMulti:
                return Replay.TriggersAutomatically;
        }
        return false;
    }

    /// <summary>
    /// Carries out every outstanding recorded action at once, without animation.
    /// </summary>
    public void InstantlyPlaybackAnyOutstandingActions_DontCallFromGUI()
    {
        while ( this.OfficialActionReplaysToPlay.Count > 0 )
        {
            ActionReplay replay = this.OfficialActionReplaysToPlay[0];
            this.PlaybackActionReplay = replay;
            this.PlaybackActionReplayCurrentEntity = replay.ActingEntity;
            if ( replay.ActingEntity != null )
                replay.Execute( false, true );
            this.OfficialActionReplaysToPlay.RemoveAt( 0 );
        }
        this.PlaybackActionReplay = null;
        this.PlaybackActionReplayCurrentEntity = null;
    }
    #endregion

    #region Ends of missions and campaign
    /// <summary>
    /// Whether the running mission's goal is met, as its node type defines it.
    /// </summary>
    public bool GetIsMissionVictoryConditionSatisfied( IgnoreExoExitType IgnoreWhetherExoIsOnMissionExit )
    {
        CityMapNode node = FindCityMapNodeByID( this.MissionFromCityMapNodeID );
        if ( node == null )
            return false;
        RecountRobotPopulation();
        return node.TypeData.GetDoesCurrentMissionStateSatisfyVictoryCondition( IgnoreWhetherExoIsOnMissionExit );
    }

    /// <summary>
    /// The campaign is won when the last stand at the HQ has been won.
    /// </summary>
    public bool GetIsCampaignVictoryConditionSatisfied()
    {
        for ( int i = 0; i < this.AllCityMapNodes.Count; i++ )
        {
            CityMapNode node = this.AllCityMapNodes[i];
            if ( node.TypeData.Type == CityMapNodeType.LastStandHQ && node.State == CityMapNodeState.Won )
                return true;
        }
        return false;
    }

    /// <summary>
    /// The campaign is lost when the HQ has no health left.
    /// </summary>
    public bool GetIsCampaignDefeatConditionSatisfied()
    {
        return this.HQHealth <= 0;
    }

    public void HandleLocalMissionVictory()
    {
        Helper_HandleLocalMissionEnd( GameEndType.Win );
    }

    public void HandleLocalMissionLoss()
    {
        Helper_HandleLocalMissionEnd( GameEndType.Loss );
    }

    /// <summary>
    /// The mission result window shows from now on; the node's conclusion then adds its lines to it.
    /// </summary>
    private void Helper_HandleLocalMissionEnd( GameEndType EndType )
    {
        MissionResultWindow.Instance.ClearResultList();
        this.DetectedMissionEnd = EndType;
        this.OfficialActionReplaysToPlay.Clear();
        this.WorkingActionReplaysToSend.Clear();
        this.PlaybackActionReplay = null;
        this.PlaybackActionReplayCurrentEntity = null;
        this.robotsHaveATurnPending = false;
    }

    public void HandleLocalCampaignVictory()
    {
        Helper_HandleLocalCampaignEnd( GameEndType.Win, "CampaignWon" );
    }

    public void HandleLocalCampaignLoss()
    {
        Helper_HandleLocalCampaignEnd( GameEndType.Loss, "CampaignLost" );
    }

    private void Helper_HandleLocalCampaignEnd( GameEndType EndType, string MessageKey )
    {
        if ( this.DetectedCampaignEnd != GameEndType.None )
            return;
        this.DetectedCampaignEnd = EndType;
        ZenmevelGUIManager.Instance.AddLocalMessage( Language.Current.GetValue( MessageKey ), ColorMath.White );
        if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerClient && this.IsIronman )
            SaveGameWindow.Instance.DoSave( this.AutosaveName, true, false );
    }
    #endregion

    #region Multiplayer
    /// <summary>
    /// The host of a multiplayer world listens for players on the settings' port; otherwise nothing listens.
    /// </summary>
    public void CheckForStartOrStopServerListening()
    {
        bool shouldListen = this.IsMultiplayer && Game.Instance.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost;
        if ( shouldListen && !NetworkServerWrapper.Instance.IsServerRunning )
            NetworkServerWrapper.Instance.StartListening( Game.Instance.GameSettings.NetworkPort );
        else if ( !shouldListen && NetworkServerWrapper.Instance.IsServerRunning )
            NetworkServerWrapper.Instance.StopListening();
    }

    /// <summary>
    /// On the host: the message goes to every connected player other than the host's own.
    /// </summary>
    public void ServerOnlySendToAllPlayers( NetworkMessageType Type, ZenmevelSerializationBuffer Buffer )
    {
        ServerOnlySendToAllPlayersExcept( Type, Buffer, null );
    }

    /// <summary>
    /// Like ServerOnlySendToAllPlayers, skipping the players on the given connections.
    /// </summary>
    public void ServerOnlySendToAllPlayersExcept( NetworkMessageType Type, ZenmevelSerializationBuffer Buffer, int[] ExceptConnectionIndexes )
    {
        if ( Game.Instance.ProcessMode != ProcessMode.SinglePlayerOrMultiplayerHost || !NetworkServerWrapper.Instance.IsServerRunning )
            return;
        string message = Buffer.ToString();
        for ( int i = 0; i < this.AllPlayerAccounts.Count; i++ )
        {
            PlayerAccount account = this.AllPlayerAccounts[i];
            if ( account == Game.Instance.LocalPlayerAccount || account.CurrentConnectionIndex < 0 )
                continue;
            if ( ExceptConnectionIndexes != null && Array.IndexOf( ExceptConnectionIndexes, account.CurrentConnectionIndex ) >= 0 )
                continue;
            NetworkServerWrapper.Instance.SendPerConnectionIndexMessage( false, Type, message, account.CurrentConnectionIndex );
        }
    }
    #endregion
}
