using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The one game world: the city map with its nodes, the player's exo pods and parts, the accounts
/// of the players, and while a mission runs its map tiles and entities. Everything here is saved
/// through SerializeWorldMetadataTo, which is also what a joining player is sent.
/// </summary>
public partial class World
{
    public static World Instance = new World();

    #region State: campaign
    public readonly List<ExoPod> AllExoPods = new List<ExoPod>();
    public readonly List<CityMapNode> AllCityMapNodes = new List<CityMapNode>();
    public readonly List<PlayerAccount> AllPlayerAccounts = new List<PlayerAccount>();

    /// <summary>
    /// The robots of the final battle, filled by SelectLastMissionBots. Never null.
    /// </summary>
    public LastMissionBot[] LastMissionBots = new LastMissionBot[0];

    public readonly List<SystemModule> BuyableParts = new List<SystemModule>();
    public readonly List<SystemModule> BuybackableParts = new List<SystemModule>();
    public readonly List<SystemModule> InventoryParts = new List<SystemModule>();
    public readonly List<SystemModule> ArchivedParts = new List<SystemModule>();

    public readonly List<PotionConsequenceType> PotionConsequencesAlreadyKnown = new List<PotionConsequenceType>();
    /// <summary>
    /// Which consequence each potion index (a tile type's OnHackingCausesPotionConsequenceIndex) has in this campaign.
    /// </summary>
    public readonly List<PotionConsequenceType> PotionConsequencesByPotionIndex = new List<PotionConsequenceType>();

    /// <summary>
    /// Hints the player opted out of for the rest of this run of the program; not saved, not cleared with the world.
    /// </summary>
    public readonly bool[] ThisSessionOptOutStatuses = new bool[(int)OptOutType.Length];

    public GeneralDifficultyData Difficulty = null;
    public CommanderTypeData CommanderData = null;
    public CityMapType CityMapType = CityMapType.None;
    public int MapRandomSeed = 0;
    public string UniqueGameIdentifier = "";
    public bool IsMultiplayer = false;
    public bool IsIronman = false;
    public string AutosaveName = "";
    public DateTime StartedPlayingAt = DateTime.Now;
    public float WorldSecondActuallyPlayed = 0f;

    public int Credits = 0;
    public int HQHealth = 0;
    public int DaysLeft = 0;
    public int ManufacturingLevel = 0;
    public int TotalScore = 0;

    public int RedKills = 0;
    public int BlueKills = 0;
    public int YellowKills = 0;
    public int RedBuildingKills = 0;
    public int BlueBuildingKills = 0;
    public int YellowBuildingKills = 0;

    /// <summary>
    /// Indexed by GameEntityTypeData.RobotLevelIndex; GameEntityTypeData sizes it once when the types are built.
    /// </summary>
    public int[] CurrentLevelByRobotIndex = new int[0];
    public int NumberOfRobotsLeftToKillBeforeRandomDrop = 0;

    public CampaignAchievementData CampaignAchievementData = new CampaignAchievementData();
    public GameEndType DetectedCampaignEnd = GameEndType.None;

    //developer toggles
    public bool IsGhostModeActive = false;
    public bool IsExosAlwaysTake1DamageActive = false;
    public bool IsBotsAlwaysTake1DamageActive = false;

    public bool SkipNextFrame = false;
    #endregion

    #region State: mission
    public readonly List<GameEntity> AllGameEntities = new List<GameEntity>();
    public readonly List<GameEntity> AllExosOnMap = new List<GameEntity>();
    /// <summary>
    /// Every tile of the mission except the out-of-bounds ones (the wall border).
    /// </summary>
    public readonly List<WorldMapTile> AllMapTilesInPlay = new List<WorldMapTile>();
    /// <summary>
    /// Every tile of the mission, out-of-bounds ones included; this is what gets drawn and saved.
    /// </summary>
    public readonly List<WorldMapTile> AllMapTilesAbsolutelyEverything = new List<WorldMapTile>();

    public readonly List<ActionReplay> OfficialActionReplaysToPlay = new List<ActionReplay>();
    public readonly List<ActionReplay> WorkingActionReplaysToSend = new List<ActionReplay>();

    public int LocalSelectedEntityID = -1;
    /// <summary>
    /// The city map node whose mission is running; -1 when no mission runs.
    /// </summary>
    public int MissionFromCityMapNodeID = -1;
    public int RobotPopulation = 0;
    public int RobotBossPopulation = 0;
    public float CurrentTileHealthMultiplier = 1f;

    public MissionAchievementData MissionAchievementData = new MissionAchievementData();
    public ActionAchievementData ActionAchievementData = new ActionAchievementData();
    public GameEndType DetectedMissionEnd = GameEndType.None;

    public readonly AIMutableWorldData MutableOfficial = new AIMutableWorldData( false );
    public readonly AIMutableWorldData MutableForAI = new AIMutableWorldData( true );

    private readonly Dictionary<int, WorldMapTile> mapTilesByPrimaryKeyID = new Dictionary<int, WorldMapTile>();
    private readonly Dictionary<long, WorldMapTile> mapTilesByLocation = new Dictionary<long, WorldMapTile>();
    #endregion

    #region Ids
    public int GlobalLastGameEntityPrimaryKeyID = 0;
    public int GlobalLastMapTilePrimaryKeyID = 0;
    public int GlobalLastCityMapNodePrimaryKeyID = 0;
    public int GlobalLastExoPodPrimaryKeyID = 0;
    public int GlobalLastEntitySystemPrimaryKeyID = 0;
    public int GlobalLastSystemModulePrimaryKeyID = 0;
    public int GlobalLastPlayerPrimaryKeyID = 0;

    public int GetNextGameEntityPrimaryKeyID()
    {
        return ++GlobalLastGameEntityPrimaryKeyID;
    }
    public int GetNextMapTilePrimaryKeyID()
    {
        return ++GlobalLastMapTilePrimaryKeyID;
    }
    public int GetNextCityMapNodePrimaryKeyID()
    {
        return ++GlobalLastCityMapNodePrimaryKeyID;
    }
    public int GetNextExoPodPrimaryKeyID()
    {
        return ++GlobalLastExoPodPrimaryKeyID;
    }
    public int GetNextEntitySystemPrimaryKeyID()
    {
        return ++GlobalLastEntitySystemPrimaryKeyID;
    }
    public int GetNextSystemModulePrimaryKeyID()
    {
        return ++GlobalLastSystemModulePrimaryKeyID;
    }
    public int GetNextPlayerPrimaryKeyID()
    {
        return ++GlobalLastPlayerPrimaryKeyID;
    }
    #endregion

    #region Status
    /// <summary>
    /// A world exists once it has a city map, whether new, loaded or received from the host.
    /// </summary>
    public bool GetIsLoaded()
    {
        return this.AllCityMapNodes.Count > 0;
    }

    public bool GetIsInMission()
    {
        return this.MissionFromCityMapNodeID != -1;
    }

    public AIMutableWorldData GetMutable( bool IsForAI = false )
    {
        if ( IsForAI )
            return this.MutableForAI;
        return this.MutableOfficial;
    }
    #endregion

    #region Lookups
    public GameEntity FindGameEntityByID( int ID )
    {
        return FindGameEntityByID( ID, false );
    }

    /// <summary>
    /// Looks among the entities on the map and, when asked, also among the exos of the pods that wait off the map in this mission.
    /// </summary>
    public GameEntity FindGameEntityByID( int ID, bool AlsoCheckExosNotOnTheMap )
    {
        for ( int i = 0; i < this.AllGameEntities.Count; i++ )
        {
            if ( this.AllGameEntities[i].PrimaryKeyID == ID )
                return this.AllGameEntities[i];
        }
        if ( AlsoCheckExosNotOnTheMap )
        {
            for ( int i = 0; i < this.AllExoPods.Count; i++ )
            {
                GameEntity entity = this.AllExoPods[i].CurrentMissionIncarnationNotOnTheMap;
                if ( entity != null && entity.PrimaryKeyID == ID )
                    return entity;
            }
        }
        return null;
    }

    public GameEntity GetEntityByID( int ID )
    {
        return FindGameEntityByID( ID, true );
    }

    public WorldMapTile FindMapTileByPrimaryKeyID( int ID )
    {
        WorldMapTile tile;
        if ( this.mapTilesByPrimaryKeyID.TryGetValue( ID, out tile ) )
            return tile;
        return null;
    }

    private static long GetLocationKey( int X, int Y )
    {
        return ( (long)X << 32 ) | (uint)Y;
    }

    public WorldMapTile FindMapTileAtWorldMapLocationInWorldMapCoordinates( int X, int Y )
    {
        WorldMapTile tile;
        if ( this.mapTilesByLocation.TryGetValue( GetLocationKey( X, Y ), out tile ) )
            return tile;
        return null;
    }

    public WorldMapTile FindMapTileAtWorldMapLocationInWorldMapCoordinates( ZenmevelPoint Point )
    {
        return FindMapTileAtWorldMapLocationInWorldMapCoordinates( Point.X, Point.Y );
    }

    public CityMapNode FindCityMapNodeByID( int ID )
    {
        for ( int i = 0; i < this.AllCityMapNodes.Count; i++ )
        {
            if ( this.AllCityMapNodes[i].PrimaryKeyID == ID )
                return this.AllCityMapNodes[i];
        }
        return null;
    }

    public ExoPod FindExoPodByID( int ID )
    {
        for ( int i = 0; i < this.AllExoPods.Count; i++ )
        {
            if ( this.AllExoPods[i].PrimaryKeyID == ID )
                return this.AllExoPods[i];
        }
        return null;
    }

    public List<SystemModule> GetPartListByStorageType( SystemModuleStorageType StorageType )
    {
        switch ( StorageType )
        {
            case SystemModuleStorageType.Inventory:
                return this.InventoryParts;
            case SystemModuleStorageType.Archive:
                return this.ArchivedParts;
            case SystemModuleStorageType.Buyable:
                return this.BuyableParts;
            case SystemModuleStorageType.Buybackable:
                return this.BuybackableParts;
        }
        return null;
    }

    public SystemModule FindPartByID( SystemModuleStorageType StorageType, int ID )
    {
        List<SystemModule> list = GetPartListByStorageType( StorageType );
        if ( list == null )
            return null;
        for ( int i = 0; i < list.Count; i++ )
        {
            if ( list[i] != null && list[i].PrimaryKeyID == ID )
                return list[i];
        }
        return null;
    }

    public PlayerAccount GetPlayerAccountByPrimaryID( int PlayerPrimaryKeyID )
    {
        for ( int i = 0; i < this.AllPlayerAccounts.Count; i++ )
        {
            if ( this.AllPlayerAccounts[i].PlayerPrimaryKeyID == PlayerPrimaryKeyID )
                return this.AllPlayerAccounts[i];
        }
        return null;
    }

    public PlayerAccount GetPlayerAccountByConnectionIndex( int ConnectionIndex )
    {
        for ( int i = 0; i < this.AllPlayerAccounts.Count; i++ )
        {
            if ( this.AllPlayerAccounts[i].CurrentConnectionIndex == ConnectionIndex )
                return this.AllPlayerAccounts[i];
        }
        return null;
    }

    public PlayerAccount GetPlayerAccountBySlotOnServer( int SlotOnServer )
    {
        for ( int i = 0; i < this.AllPlayerAccounts.Count; i++ )
        {
            if ( this.AllPlayerAccounts[i].SlotOnServer == SlotOnServer )
                return this.AllPlayerAccounts[i];
        }
        return null;
    }

    /// <summary>
    /// The customer id a player logs in with is the name of their profile, which is also the account's username.
    /// </summary>
    public PlayerAccount FindPlayerAccountByCustomerIDAndUsername( string CustomerID )
    {
        for ( int i = 0; i < this.AllPlayerAccounts.Count; i++ )
        {
            if ( this.AllPlayerAccounts[i].Username == CustomerID )
                return this.AllPlayerAccounts[i];
        }
        return null;
    }

    /// <summary>
    /// The exo the local player has selected, or null when nothing or something other than an exo is selected.
    /// </summary>
    public GameEntity GetLocalExoEntity()
    {
        GameEntity entity = FindGameEntityByID( this.LocalSelectedEntityID, false );
        if ( entity == null || entity.TypeData.Category != GameEntityCategory.Exo )
            return null;
        return entity;
    }

    /// <summary>
    /// The exo of the given pod that stands on the map in this mission, if any.
    /// </summary>
    public GameEntity GetEntityInMissionByExoPodID( int ExoPodID )
    {
        for ( int i = 0; i < this.AllExosOnMap.Count; i++ )
        {
            if ( this.AllExosOnMap[i].ExoPodID == ExoPodID )
                return this.AllExosOnMap[i];
        }
        return null;
    }

    /// <summary>
    /// The index in AllExoPods of the pod with this id, or -1.
    /// </summary>
    public int GetExoPodIndexOfEntityInMissionByExoPodID( int ExoPodID )
    {
        for ( int i = 0; i < this.AllExoPods.Count; i++ )
        {
            if ( this.AllExoPods[i].PrimaryKeyID == ExoPodID )
                return i;
        }
        return -1;
    }

    public WorldMapTile GetFirstMapTileThatMeets( WorldMapTile.MapTileEvaluatorDelegate Evaluator )
    {
        for ( int i = 0; i < this.AllMapTilesInPlay.Count; i++ )
        {
            if ( Evaluator( this.AllMapTilesInPlay[i] ) )
                return this.AllMapTilesInPlay[i];
        }
        return null;
    }

    public int GetCountOfMapTilesThatMeet( WorldMapTile.MapTileEvaluatorDelegate Evaluator )
    {
        int count = 0;
        for ( int i = 0; i < this.AllMapTilesInPlay.Count; i++ )
        {
            if ( Evaluator( this.AllMapTilesInPlay[i] ) )
                count++;
        }
        return count;
    }

    private readonly List<WorldMapTile> temp_RandomTileCandidates = new List<WorldMapTile>();
    /// <summary>
    /// A random tile within Range steps (Manhattan) of the entity's tile: never its own tile, never TileToAvoid, never out of bounds.
    /// Null when there is none.
    /// </summary>
    public WorldMapTile FindRandomTileWithinRange( GameEntity Entity, WorldMapTile TileToAvoid, int Range, bool IsForAI, MersenneTwister Random )
    {
        WorldMapTile origin = Entity == null ? null : Entity.GetMutable( IsForAI ).CurrentMapTile;
        if ( origin == null )
            return null;

        temp_RandomTileCandidates.Clear();
        for ( int x = -Range; x <= Range; x++ )
        {
            for ( int y = -Range; y <= Range; y++ )
            {
                if ( x == 0 && y == 0 )
                    continue;
                if ( Math.Abs( x ) + Math.Abs( y ) > Range )
                    continue;
                WorldMapTile tile = FindMapTileAtWorldMapLocationInWorldMapCoordinates( origin.WorldMapCoordinateCol + x, origin.WorldMapCoordinateRow + y );
                if ( tile == null || tile == TileToAvoid )
                    continue;
                if ( tile.GetTypeData( IsForAI ).SpecialFunction == WorldMapTileSpecialFunction.OutOfBounds )
                    continue;
                temp_RandomTileCandidates.Add( tile );
            }
        }

        WorldMapTile result = null;
        if ( temp_RandomTileCandidates.Count > 0 )
            result = temp_RandomTileCandidates[Random.Next( 0, temp_RandomTileCandidates.Count )];
        temp_RandomTileCandidates.Clear();
        return result;
    }

    /// <summary>
    /// A random tile of that faction that nothing stands on and that can be entered; the same seed gives the same tile.
    /// </summary>
    public WorldMapTile FindRandomEmptyMapTileBelongingToFaction( FactionOwnership Faction, int Seed )
    {
        temp_RandomTileCandidates.Clear();
        for ( int i = 0; i < this.AllMapTilesInPlay.Count; i++ )
        {
            WorldMapTile tile = this.AllMapTilesInPlay[i];
            if ( tile.MutableOfficial.FactionOwnership != Faction )
                continue;
            if ( tile.MutableOfficial.EntityOnThisTile != null )
                continue;
            if ( !tile.GetCanBeEnteredBy( null, false, true, true ) )
                continue;
            temp_RandomTileCandidates.Add( tile );
        }

        WorldMapTile result = null;
        if ( temp_RandomTileCandidates.Count > 0 )
            result = temp_RandomTileCandidates[new MersenneTwister( Seed ).Next( 0, temp_RandomTileCandidates.Count )];
        temp_RandomTileCandidates.Clear();
        return result;
    }

    private readonly List<GameEntity> tempUnitsList = new List<GameEntity>();
    /// <summary>
    /// A shared, empty list; give it back with ReleaseTempUnitsList.
    /// </summary>
    public List<GameEntity> GetTempUnitsList()
    {
        this.tempUnitsList.Clear();
        return this.tempUnitsList;
    }
    public void ReleaseTempUnitsList()
    {
        this.tempUnitsList.Clear();
    }

    private readonly Dictionary<WorkingTilesInRangeUsage, List<WorldMapTile>> workingTilesByUsage = new Dictionary<WorkingTilesInRangeUsage, List<WorldMapTile>>();
    private readonly HashSet<WorldMapTile> workingTilesVisited = new HashSet<WorldMapTile>();
    private readonly List<WorldMapTile> workingTilesCurrentRing = new List<WorldMapTile>();
    private readonly List<WorldMapTile> workingTilesNextRing = new List<WorldMapTile>();
    /// <summary>
    /// Flood fill from Origin over the four straight neighbours, at most Range steps, into a list kept per Usage (Origin included).
    /// The flood only passes through tiles that Entity (or anyone, when null) can enter, with units blocking as the two flags say,
    /// and that ExtraEntryCheck (when given) accepts. With IncludeTilesThatCannotBeEntered, tiles that stop the flood are in the
    /// result too, such as the walls an explosion reaches. The list stays valid until ReleaseWorkingTilesResult for the same Usage.
    /// </summary>
    public List<WorldMapTile> FillWorkingTilesInRange( GameEntity Entity, WorldMapTile Origin, bool IsForAI, int Range,
        bool ConsiderAlliedUnitsBlocking, bool ConsiderEnemyUnitsBlocking, bool IncludeTilesThatCannotBeEntered,
        WorldMapTile.MapTileEvaluatorDelegate ExtraEntryCheck, WorkingTilesInRangeUsage Usage )
    {
        List<WorldMapTile> result;
        if ( !this.workingTilesByUsage.TryGetValue( Usage, out result ) )
        {
            result = new List<WorldMapTile>();
            this.workingTilesByUsage[Usage] = result;
        }
        result.Clear();
        if ( Origin == null )
            return result;

        this.workingTilesVisited.Clear();
        this.workingTilesCurrentRing.Clear();
        this.workingTilesNextRing.Clear();

        this.workingTilesVisited.Add( Origin );
        result.Add( Origin );
        this.workingTilesCurrentRing.Add( Origin );
        for ( int step = 1; step <= Range && this.workingTilesCurrentRing.Count > 0; step++ )
        {
            for ( int i = 0; i < this.workingTilesCurrentRing.Count; i++ )
            {
                WorldMapTile from = this.workingTilesCurrentRing[i];
                for ( int j = 0; j < WorldMapTile.GetPsuedoAdjacentListLength( false ); j++ )
                {
                    WorldMapTile neighbor = from.GetNeighborByPsuedoAdjacencyIndex( j, false );
                    if ( neighbor == null || this.workingTilesVisited.Contains( neighbor ) )
                        continue;
                    this.workingTilesVisited.Add( neighbor );

                    if ( neighbor.GetCanBeEnteredBy( Entity, IsForAI, ConsiderAlliedUnitsBlocking, ConsiderEnemyUnitsBlocking ) &&
                         ( ExtraEntryCheck == null || ExtraEntryCheck( neighbor ) ) )
                    {
                        result.Add( neighbor );
                        this.workingTilesNextRing.Add( neighbor );
                    }
                    else if ( IncludeTilesThatCannotBeEntered )
                        result.Add( neighbor );
                }
            }
            this.workingTilesCurrentRing.Clear();
            this.workingTilesCurrentRing.AddRange( this.workingTilesNextRing );
            this.workingTilesNextRing.Clear();
        }
        this.workingTilesVisited.Clear();
        this.workingTilesCurrentRing.Clear();
        return result;
    }

    public void ReleaseWorkingTilesResult( WorkingTilesInRangeUsage Usage )
    {
        List<WorldMapTile> result;
        if ( this.workingTilesByUsage.TryGetValue( Usage, out result ) )
            result.Clear();
    }
    #endregion

    #region Adding and removing
    /// <summary>
    /// Registers a tile in the id and location lookups and links it with the tiles already beside it.
    /// </summary>
    public void AddMapTile( WorldMapTile Tile, bool IsForAI )
    {
        this.AllMapTilesAbsolutelyEverything.Add( Tile );
        this.mapTilesByPrimaryKeyID[Tile.MapTilePrimaryKeyID] = Tile;
        this.mapTilesByLocation[GetLocationKey( Tile.WorldMapCoordinateCol, Tile.WorldMapCoordinateRow )] = Tile;

        Tile.CalculateAdjacentMapTilesOnceOnly();
        if ( Tile.MapTileToNorth != null )
            Tile.MapTileToNorth.MapTileToSouth = Tile;
        if ( Tile.MapTileToSouth != null )
            Tile.MapTileToSouth.MapTileToNorth = Tile;
        if ( Tile.MapTileToEast != null )
            Tile.MapTileToEast.MapTileToWest = Tile;
        if ( Tile.MapTileToWest != null )
            Tile.MapTileToWest.MapTileToEast = Tile;

        RecheckMembershipInSecondaryLookups( Tile, IsForAI );
    }

    /// <summary>
    /// After a tile changed type: whether it is in play (not out of bounds), and whether it grants invincibility.
    /// </summary>
    public void RecheckMembershipInSecondaryLookups( WorldMapTile Tile, bool IsForAI )
    {
        WorldMapTileTypeData typeData = Tile.GetTypeData( IsForAI );

        if ( !IsForAI )
        {
            bool isInPlay = typeData.SpecialFunction != WorldMapTileSpecialFunction.OutOfBounds;
            if ( isInPlay && !this.AllMapTilesInPlay.Contains( Tile ) )
                this.AllMapTilesInPlay.Add( Tile );
            else if ( !isInPlay )
                this.AllMapTilesInPlay.Remove( Tile );
        }

        List<WorldMapTile> granters = GetMutable( IsForAI ).MapTiles_InvincibilityGranters;
        if ( typeData.ProvidesInvincibilityToSomeKindOfTile )
        {
            if ( !granters.Contains( Tile ) )
                granters.Add( Tile );
        }
        else
            granters.Remove( Tile );
    }

    /// <summary>
    /// The entity has left its tile for good (the tile has already let go of it).
    /// </summary>
    public void RemoveEntityFromGame( GameEntity Entity )
    {
        this.AllGameEntities.Remove( Entity );
        this.AllExosOnMap.Remove( Entity );
    }
    #endregion

    #region Clearing
    /// <summary>
    /// Back to no world at all, as before a new game or a load.
    /// </summary>
    public void ClearAllState()
    {
        ClearAllMissionLevelData();

        this.AllExoPods.Clear();
        this.AllCityMapNodes.Clear();
        this.AllPlayerAccounts.Clear();
        this.LastMissionBots = new LastMissionBot[0];
        this.BuyableParts.Clear();
        this.BuybackableParts.Clear();
        this.InventoryParts.Clear();
        this.ArchivedParts.Clear();
        this.PotionConsequencesAlreadyKnown.Clear();
        this.PotionConsequencesByPotionIndex.Clear();

        this.Difficulty = null;
        this.CommanderData = null;
        this.CityMapType = CityMapType.None;
        this.MapRandomSeed = 0;
        this.UniqueGameIdentifier = "";
        this.IsMultiplayer = false;
        this.IsIronman = false;
        this.AutosaveName = "";
        this.StartedPlayingAt = DateTime.Now;
        this.WorldSecondActuallyPlayed = 0f;

        this.Credits = 0;
        this.HQHealth = 0;
        this.DaysLeft = 0;
        this.ManufacturingLevel = 0;
        this.TotalScore = 0;
        this.RedKills = 0;
        this.BlueKills = 0;
        this.YellowKills = 0;
        this.RedBuildingKills = 0;
        this.BlueBuildingKills = 0;
        this.YellowBuildingKills = 0;

        for ( int i = 0; i < this.CurrentLevelByRobotIndex.Length; i++ )
            this.CurrentLevelByRobotIndex[i] = 0;
        this.NumberOfRobotsLeftToKillBeforeRandomDrop = 0;

        this.CampaignAchievementData.Clear();
        this.DetectedCampaignEnd = GameEndType.None;

        this.IsGhostModeActive = false;
        this.IsExosAlwaysTake1DamageActive = false;
        this.IsBotsAlwaysTake1DamageActive = false;
        this.SkipNextFrame = false;

        this.GlobalLastGameEntityPrimaryKeyID = 0;
        this.GlobalLastMapTilePrimaryKeyID = 0;
        this.GlobalLastCityMapNodePrimaryKeyID = 0;
        this.GlobalLastExoPodPrimaryKeyID = 0;
        this.GlobalLastEntitySystemPrimaryKeyID = 0;
        this.GlobalLastSystemModulePrimaryKeyID = 0;
        this.GlobalLastPlayerPrimaryKeyID = 0;

        WorldMapTile.CityMapNodeBeingHoveredOver = null;
    }

    /// <summary>
    /// Ends the mission: its tiles, entities and mission-only data go, the campaign stays.
    /// </summary>
    public void ClearAllMissionLevelData()
    {
        this.AllGameEntities.Clear();
        this.AllExosOnMap.Clear();
        this.AllMapTilesInPlay.Clear();
        this.AllMapTilesAbsolutelyEverything.Clear();
        this.mapTilesByPrimaryKeyID.Clear();
        this.mapTilesByLocation.Clear();
        foreach ( List<WorldMapTile> list in this.workingTilesByUsage.Values )
            list.Clear();
        this.tempUnitsList.Clear();

        for ( int i = 0; i < this.AllExoPods.Count; i++ )
            this.AllExoPods[i].CurrentMissionIncarnationNotOnTheMap = null;

        this.OfficialActionReplaysToPlay.Clear();
        this.WorkingActionReplaysToSend.Clear();
        this.PlaybackActionReplay = null;
        this.PlaybackActionReplayCurrentEntity = null;
        this.PlaybackActionReplayPauseTimeAtEnd = 0f;
        this.InstantlyPlaybackNext = false;

        this.LocalSelectedEntityID = -1;
        this.MissionFromCityMapNodeID = -1;
        this.RobotPopulation = 0;
        this.RobotBossPopulation = 0;
        this.CurrentTileHealthMultiplier = 1f;

        this.MissionAchievementData.Clear();
        this.ActionAchievementData.Clear();
        this.DetectedMissionEnd = GameEndType.None;

        this.MutableOfficial.ClearAllMissionLevelData();
        this.MutableForAI.ClearAllMissionLevelData();

        WorldMapTile.TileBeingHoveredOver = null;
        WorldMapTile.EntityBeingHoveredOver = null;
    }
    #endregion

    #region Saving and loading
    /// <summary>
    /// The whole world: a header (world format version, game version), the campaign, and the running mission if there is one.
    /// Saved games and the data sent to a joining player are both this.
    /// </summary>
    public void SerializeWorldMetadataTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
    {
        Buffer.AddItem( (int)Configuration.GetCurrentWorldVersion() );
        Buffer.AddItem( (int)Game._GameVersion );

        Buffer.AddItem( this.GlobalLastGameEntityPrimaryKeyID );
        Buffer.AddItem( this.GlobalLastMapTilePrimaryKeyID );
        Buffer.AddItem( this.GlobalLastCityMapNodePrimaryKeyID );
        Buffer.AddItem( this.GlobalLastExoPodPrimaryKeyID );
        Buffer.AddItem( this.GlobalLastEntitySystemPrimaryKeyID );
        Buffer.AddItem( this.GlobalLastSystemModulePrimaryKeyID );
        Buffer.AddItem( this.GlobalLastPlayerPrimaryKeyID );

        Buffer.AddItem( this.UniqueGameIdentifier );
        Buffer.AddItem( (int)this.CityMapType );
        Buffer.AddItem( this.MapRandomSeed );
        Buffer.AddItem( this.Difficulty == null ? -1 : (int)this.Difficulty.Difficulty );
        Buffer.AddItem( (int)( this.CommanderData == null ? CommanderType.None : this.CommanderData.Type ) );
        Buffer.AddItem( this.IsMultiplayer );
        Buffer.AddItem( this.IsIronman );
        Buffer.AddItem( this.AutosaveName );
        Buffer.AddItem( this.WorldSecondActuallyPlayed );

        Buffer.AddItem( this.Credits );
        Buffer.AddItem( this.HQHealth );
        Buffer.AddItem( this.DaysLeft );
        Buffer.AddItem( this.ManufacturingLevel );
        Buffer.AddItem( this.TotalScore );
        Buffer.AddItem( this.RedKills );
        Buffer.AddItem( this.BlueKills );
        Buffer.AddItem( this.YellowKills );
        Buffer.AddItem( this.RedBuildingKills );
        Buffer.AddItem( this.BlueBuildingKills );
        Buffer.AddItem( this.YellowBuildingKills );
        Buffer.AddItem( this.NumberOfRobotsLeftToKillBeforeRandomDrop );
        Buffer.AddItem( (int)this.DetectedCampaignEnd );

        Buffer.AddItem( this.CurrentLevelByRobotIndex.Length );
        for ( int i = 0; i < this.CurrentLevelByRobotIndex.Length; i++ )
            Buffer.AddItem( this.CurrentLevelByRobotIndex[i] );

        Buffer.AddItem( this.PotionConsequencesByPotionIndex.Count );
        for ( int i = 0; i < this.PotionConsequencesByPotionIndex.Count; i++ )
            Buffer.AddItem( (int)this.PotionConsequencesByPotionIndex[i] );
        Buffer.AddItem( this.PotionConsequencesAlreadyKnown.Count );
        for ( int i = 0; i < this.PotionConsequencesAlreadyKnown.Count; i++ )
            Buffer.AddItem( (int)this.PotionConsequencesAlreadyKnown[i] );

        this.CampaignAchievementData.SerializeTo( Buffer, IsForSendingOverNetwork );

        Buffer.AddItem( this.AllPlayerAccounts.Count );
        for ( int i = 0; i < this.AllPlayerAccounts.Count; i++ )
            this.AllPlayerAccounts[i].SerializeTo( Buffer, IsForSendingOverNetwork );

        Buffer.AddItem( this.AllCityMapNodes.Count );
        for ( int i = 0; i < this.AllCityMapNodes.Count; i++ )
            this.AllCityMapNodes[i].SerializeTo( Buffer, IsForSendingOverNetwork );

        Buffer.AddItem( this.AllExoPods.Count );
        for ( int i = 0; i < this.AllExoPods.Count; i++ )
            this.AllExoPods[i].SerializeTo( Buffer, IsForSendingOverNetwork );

        Helper_SerializePartList( Buffer, this.InventoryParts, IsForSendingOverNetwork );
        Helper_SerializePartList( Buffer, this.ArchivedParts, IsForSendingOverNetwork );
        Helper_SerializePartList( Buffer, this.BuyableParts, IsForSendingOverNetwork );
        Helper_SerializePartList( Buffer, this.BuybackableParts, IsForSendingOverNetwork );

        Buffer.AddItem( this.LastMissionBots.Length );
        for ( int i = 0; i < this.LastMissionBots.Length; i++ )
            this.LastMissionBots[i].SerializeTo( Buffer, IsForSendingOverNetwork );

        Buffer.AddItem( GetIsInMission() );
        if ( GetIsInMission() )
            SerializeMissionDataTo( Buffer, IsForSendingOverNetwork );
    }

    private static void Helper_SerializePartList( ZenmevelSerializationBuffer Buffer, List<SystemModule> Parts, bool IsForSendingOverNetwork )
    {
        Buffer.AddItem( Parts.Count );
        for ( int i = 0; i < Parts.Count; i++ )
            Parts[i].SerializeTo( Buffer, IsForSendingOverNetwork );
    }

    /// <summary>
    /// Reads what SerializeWorldMetadataTo wrote into a cleared world. False (after telling the player) when the data comes from a
    /// newer version of the game.
    /// </summary>
    public bool DeserializeWorldMetadataFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork )
    {
        WorldSerializationVersion version = (WorldSerializationVersion)InputBuffer.ReadInt32();
        GameVersion gameVersion = (GameVersion)InputBuffer.ReadInt32();
        if ( version > Configuration.GetCurrentWorldVersion() )
        {
            Popup.Instance.Show( "", string.Format( Language.Current.GetValue( "CannotLoadLaterVersionWorld" ),
                Configuration.GetStringForGameVersion( gameVersion ), Game.GameVersionString ), false, OptOutType.None );
            return false;
        }

        this.GlobalLastGameEntityPrimaryKeyID = InputBuffer.ReadInt32();
        this.GlobalLastMapTilePrimaryKeyID = InputBuffer.ReadInt32();
        this.GlobalLastCityMapNodePrimaryKeyID = InputBuffer.ReadInt32();
        this.GlobalLastExoPodPrimaryKeyID = InputBuffer.ReadInt32();
        this.GlobalLastEntitySystemPrimaryKeyID = InputBuffer.ReadInt32();
        this.GlobalLastSystemModulePrimaryKeyID = InputBuffer.ReadInt32();
        this.GlobalLastPlayerPrimaryKeyID = InputBuffer.ReadInt32();

        this.UniqueGameIdentifier = InputBuffer.ReadString();
        this.CityMapType = (CityMapType)InputBuffer.ReadInt32();
        this.MapRandomSeed = InputBuffer.ReadInt32();
        int difficulty = InputBuffer.ReadInt32();
        this.Difficulty = difficulty < 0 ? null : GeneralDifficultyData.Lookup[difficulty];
        this.CommanderData = CommanderTypeData.Lookup[InputBuffer.ReadInt32()];
        this.IsMultiplayer = InputBuffer.ReadBool();
        this.IsIronman = InputBuffer.ReadBool();
        this.AutosaveName = InputBuffer.ReadString();
        this.WorldSecondActuallyPlayed = InputBuffer.ReadFloat();

        this.Credits = InputBuffer.ReadInt32();
        this.HQHealth = InputBuffer.ReadInt32();
        this.DaysLeft = InputBuffer.ReadInt32();
        this.ManufacturingLevel = InputBuffer.ReadInt32();
        this.TotalScore = InputBuffer.ReadInt32();
        this.RedKills = InputBuffer.ReadInt32();
        this.BlueKills = InputBuffer.ReadInt32();
        this.YellowKills = InputBuffer.ReadInt32();
        this.RedBuildingKills = InputBuffer.ReadInt32();
        this.BlueBuildingKills = InputBuffer.ReadInt32();
        this.YellowBuildingKills = InputBuffer.ReadInt32();
        this.NumberOfRobotsLeftToKillBeforeRandomDrop = InputBuffer.ReadInt32();
        this.DetectedCampaignEnd = (GameEndType)InputBuffer.ReadInt32();

        int count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ )
        {
            int level = InputBuffer.ReadInt32();
            //robot types added or removed since the save leave the rest of the levels at 0
            if ( i < this.CurrentLevelByRobotIndex.Length )
                this.CurrentLevelByRobotIndex[i] = level;
        }

        count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ )
            this.PotionConsequencesByPotionIndex.Add( (PotionConsequenceType)InputBuffer.ReadInt32() );
        count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ )
            this.PotionConsequencesAlreadyKnown.Add( (PotionConsequenceType)InputBuffer.ReadInt32() );

        this.CampaignAchievementData = CampaignAchievementData.DeserializeFrom( InputBuffer, IsLoadingFromNetwork, version );

        count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ )
            this.AllPlayerAccounts.Add( PlayerAccount.DeserializeFrom( InputBuffer, version, IsLoadingFromNetwork, gameVersion ) );

        count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ )
            this.AllCityMapNodes.Add( CityMapNode.DeserializeFrom( InputBuffer, IsLoadingFromNetwork, version ) );

        count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ )
            this.AllExoPods.Add( ExoPod.DeserializeFrom( InputBuffer, IsLoadingFromNetwork, version ) );

        Helper_DeserializePartList( InputBuffer, this.InventoryParts, IsLoadingFromNetwork, version );
        Helper_DeserializePartList( InputBuffer, this.ArchivedParts, IsLoadingFromNetwork, version );
        Helper_DeserializePartList( InputBuffer, this.BuyableParts, IsLoadingFromNetwork, version );
        Helper_DeserializePartList( InputBuffer, this.BuybackableParts, IsLoadingFromNetwork, version );

        count = InputBuffer.ReadInt32();
        this.LastMissionBots = new LastMissionBot[count];
        for ( int i = 0; i < count; i++ )
            this.LastMissionBots[i] = LastMissionBot.DeserializeFrom( InputBuffer, version, IsLoadingFromNetwork );

        if ( InputBuffer.ReadBool() )
            DeserializeMissionDataFrom( InputBuffer, version, IsLoadingFromNetwork );
        return true;
    }

    private static void Helper_DeserializePartList( ZenmevelDeserializationBuffer InputBuffer, List<SystemModule> Parts, bool IsLoadingFromNetwork, WorldSerializationVersion Version )
    {
        int count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ )
            Parts.Add( SystemModule.DeserializeFrom( InputBuffer, IsLoadingFromNetwork, Version, null ) );
    }

    /// <summary>
    /// The running mission: which node it is for, its mission-wide data, every tile with whatever stands on it, and the exos that
    /// wait off the map in their pods.
    /// </summary>
    public void SerializeMissionDataTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
    {
        Buffer.AddItem( this.MissionFromCityMapNodeID );
        Buffer.AddItem( (int)this.DetectedMissionEnd );
        Buffer.AddItem( this.RobotPopulation );
        Buffer.AddItem( this.RobotBossPopulation );
        Buffer.AddItem( this.CurrentTileHealthMultiplier );
        Buffer.AddItem( this.MutableOfficial.AllowedToAutoreviveExoDuringThisMission );
        Buffer.AddItem( this.MutableOfficial.AllRobotsFrozenTurnsLeft );
        this.MissionAchievementData.SerializeTo( Buffer, IsForSendingOverNetwork );

        Buffer.AddItem( this.AllMapTilesAbsolutelyEverything.Count );
        for ( int i = 0; i < this.AllMapTilesAbsolutelyEverything.Count; i++ )
            this.AllMapTilesAbsolutelyEverything[i].SerializeTo( Buffer, IsForSendingOverNetwork );

        int waitingExoCount = 0;
        for ( int i = 0; i < this.AllExoPods.Count; i++ )
        {
            if ( this.AllExoPods[i].CurrentMissionIncarnationNotOnTheMap != null )
                waitingExoCount++;
        }
        Buffer.AddItem( waitingExoCount );
        for ( int i = 0; i < this.AllExoPods.Count; i++ )
        {
            ExoPod pod = this.AllExoPods[i];
            if ( pod.CurrentMissionIncarnationNotOnTheMap == null )
                continue;
            Buffer.AddItem( pod.PrimaryKeyID );
            pod.CurrentMissionIncarnationNotOnTheMap.SerializeTo( Buffer, IsForSendingOverNetwork );
        }
    }

    /// <summary>
    /// Reads what SerializeMissionDataTo wrote into a world whose mission data is cleared; the campaign (pods) must be there already.
    /// </summary>
    public void DeserializeMissionDataFrom( ZenmevelDeserializationBuffer InputBuffer, WorldSerializationVersion DeserializingWorldVersion, bool IsLoadingFromNetwork )
    {
        this.MissionFromCityMapNodeID = InputBuffer.ReadInt32();
        this.DetectedMissionEnd = (GameEndType)InputBuffer.ReadInt32();
        this.RobotPopulation = InputBuffer.ReadInt32();
        this.RobotBossPopulation = InputBuffer.ReadInt32();
        this.CurrentTileHealthMultiplier = InputBuffer.ReadFloat();
        this.MutableOfficial.AllowedToAutoreviveExoDuringThisMission = InputBuffer.ReadInt32();
        this.MutableOfficial.AllRobotsFrozenTurnsLeft = InputBuffer.ReadInt32();
        this.MissionAchievementData = MissionAchievementData.DeserializeFrom( InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion );

        int count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ )
            AddMapTile( WorldMapTile.DeserializeFrom( InputBuffer, DeserializingWorldVersion, IsLoadingFromNetwork ), false );

        count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ )
        {
            int podID = InputBuffer.ReadInt32();
            GameEntity entity = GameEntity.DeserializeFrom( InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion );
            ExoPod pod = FindExoPodByID( podID );
            if ( pod != null )
                pod.CurrentMissionIncarnationNotOnTheMap = entity;
        }
    }

    /// <summary>
    /// Writes Save/&lt;SaveName&gt;.save under the data folder, gzip-compressed.
    /// </summary>
    public void SaveEverythingRightNow( string SaveName )
    {
        string saveDir = Configuration.CurrentDirectory + "Save/";
        if ( !Directory.Exists( saveDir ) )
            Directory.CreateDirectory( saveDir );

        ZenmevelSerializationBuffer buffer = new ZenmevelSerializationBuffer();
        SerializeWorldMetadataTo( buffer, false );
        File.WriteAllText( saveDir + SaveName + ".save", Compressor.CompressStringGZip( buffer.ToString(), false ) );
    }

    /// <summary>
    /// Replaces the current game with Save/&lt;SaveName&gt;.save. False when the file is missing, unreadable or too new.
    /// </summary>
    public bool LoadWorldFromDisk( string SaveName )
    {
        string path = Configuration.CurrentDirectory + "Save/" + SaveName + ".save";
        if ( !File.Exists( path ) )
            return false;

        string data;
        try
        {
            data = Compressor.DecompressStringGZip( File.ReadAllText( path ), false );
        }
        catch ( Exception )
        {
            return false;
        }

        Game.Instance.ClearAllTraceOfExistingGame();
        try
        {
            if ( !DeserializeWorldMetadataFrom( ZenmevelDeserializationBuffer.Create( data ), false ) )
            {
                ClearAllState();
                return false;
            }
        }
        catch ( Exception )
        {
            ClearAllState();
            return false;
        }

        PerformPostWorldDeserializationDataPatchup();
        return true;
    }

    /// <summary>
    /// After a whole world was read (from disk or from the host): unit stats follow the loaded difficulty, and a running mission is
    /// set up as after its creation.
    /// </summary>
    public void PerformPostWorldDeserializationDataPatchup()
    {
        GameEntityTypeData.UpdateUnitStatsForDifficulty( this.Difficulty );

        if ( GetIsInMission() )
            PerformPostMissionCreationOrDeserializationLogic();

        this.SkipNextFrame = true;
    }

    /// <summary>
    /// After a mission was generated or read (its tiles went through AddMapTile): the sight is worked out, and the AI's copies start
    /// equal to the official data.
    /// </summary>
    public void PerformPostMissionCreationOrDeserializationLogic()
    {
        UpdateScouting( false );

        this.MutableOfficial.CopyTo( this.MutableForAI );
        for ( int i = 0; i < this.AllMapTilesAbsolutelyEverything.Count; i++ )
            this.AllMapTilesAbsolutelyEverything[i].MutableOfficial.CopyTo( this.AllMapTilesAbsolutelyEverything[i].MutableForAI, true );
        for ( int i = 0; i < this.AllGameEntities.Count; i++ )
            this.AllGameEntities[i].CopyAllMutableFromOfficialToForAI();
        for ( int i = 0; i < this.AllExoPods.Count; i++ )
        {
            if ( this.AllExoPods[i].CurrentMissionIncarnationNotOnTheMap != null )
                this.AllExoPods[i].CurrentMissionIncarnationNotOnTheMap.CopyAllMutableFromOfficialToForAI();
        }

        this.SkipNextFrame = true;
    }
    #endregion
}
