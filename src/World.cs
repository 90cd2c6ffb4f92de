using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The one game world: the city map with its nodes, the player's exo pods and parts, the accounts
/// of the players, and while a mission runs its map tiles and entities. Everything here is saved
/// through SerializeWorldMetadataTo, which is also what a joining player is sent.
/// </summary>
public class World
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

    // The running of the world: a new city and new missions, the turns of the robots, what the exos can see, the playback of the
    // recorded actions, the ends of missions and of the campaign, and the messages the host passes on to the other players.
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
        if ( !Game.Instance.CurrentLocalPlayerProfile.UniqueGameIdentifiersPlayed.Contains( this.UniqueGameIdentifier ) )
            Game.Instance.CurrentLocalPlayerProfile.UniqueGameIdentifiersPlayed.Add( this.UniqueGameIdentifier );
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
    /// Selects the local player's exo if nothing is selected, and centers the view on it; the view keeps to it for the next second.
    /// </summary>
    public void CenterViewportOnCurrentExo()
    {
        Game.Instance.HasCenteredViewportAccumulatedTime = 0f;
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
    /// Every step on every machine: the time played (each whole second also goes to the profile and the all-time statistics),
    /// the robot counts, and a selection whose unit is gone.
    /// </summary>
    public void GeneralPerLoopCleanupOnAllMachines()
    {
        if ( Game.Instance.RunStatus == RunStatus.Running )
        {
            int wholeSecondsBefore = (int)this.WorldSecondActuallyPlayed;
            this.WorldSecondActuallyPlayed += Game.Instance.GameDeltaTime;
            int newSeconds = (int)this.WorldSecondActuallyPlayed - wholeSecondsBefore;
            if ( newSeconds > 0 )
            {
                Game.Instance.CurrentLocalPlayerProfile.TotalGameSecondsPlayed += newSeconds;
                StatisticSet.RecordSecondPlayed( newSeconds );
            }
        }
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
            // A switch or the replacement of a dead exo places the new exo on the official map only: the simulation takes it over.
            for ( int i = 0; i < this.AllExosOnMap.Count; i++ )
            {
                GameEntity exo = this.AllExosOnMap[i];
                AIMutableGameEntityData dataForAI = exo.GetMutable( true );
                if ( dataForAI.CalculateCurrentHealth() <= 0 || ( dataForAI.CurrentMapTile != null && dataForAI.CurrentMapTile.GetMutable( true ).EntityOnThisTile == exo ) )
                    continue;
                exo.CopyAllMutableFromOfficialToForAI();
                exo.GetMutable( false ).CurrentMapTile.GetMutable( true ).EntityOnThisTile = exo;
            }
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
        PlayerProfile profile = Game.Instance.CurrentLocalPlayerProfile;
        ( EndType == GameEndType.Win ? profile.UniqueGameIdentifiersWon : profile.UniqueGameIdentifiersLost ).Add( this.UniqueGameIdentifier );
        profile.TopScore = Math.Max( profile.TopScore, this.TotalScore );
        profile.SaveToDisk();
        if ( EndType == GameEndType.Win )
            this.CampaignAchievementData.CheckForAchievementsFromThisCampaign();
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
