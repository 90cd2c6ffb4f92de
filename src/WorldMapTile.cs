/*
 * Models one cell of the world grid and carries two copies of its changeable state: an official
 * copy that is saved, drawn and reported, and an AI copy that the targeting, enemy and ally checks
 * read. Tiles come only from CreateBrandNew or DeserializeFrom. Both set the coordinates first and
 * then call FinalizeMapTileInitialization to derive the world rectangle, and SerializeTo writes
 * exactly the fields DeserializeFrom reads back, in the same order. Neighbour links, filled by
 * CalculateAdjacentMapTilesOnceOnly, feed the breadth-first searches, door rotation and the
 * exploration crosshair. Each frame CalculateShouldDraw decides visibility and RenderBackground
 * draws image, overlay and occupant, reading the static hover fields that
 * GetWouldBeHitByAOEShot_OfficialOnly also uses for shot previews.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The world is played out on a giant horizontal plane. We call this thing a map. On top of that rests a conceptual matrix of
/// tiles, each of which covers a 128x128 world units area.
/// 
/// These tiles have arbitrary other bits of data associated with them. Some is specific to being in the map (such as the type
/// of the tile and whether or not it is indestructible), some is consistent with creator context ("Who owns this area?"), and
/// some is more generic about what other things might be in the tile itself (what enemy entities are here? what friendly ones?)
/// </summary>
public class WorldMapTile
{
  #region Internal Variables
  /// <summary>
  /// Unique per world: on creation it comes from the world counter or is replayed from an ability
  /// result, and on load it is restored. It also seeds both the flavor rotation and entity
  /// placement during load, so the same key always gives the same cosmetic and placement
  /// randomness.
  /// </summary>
  public int MapTilePrimaryKeyID;

  /// <summary>
  /// Grid column; with the row it feeds GetMapTileRectangleFromWorldMapTileCoordinates, the
  /// neighbour lookups and every Manhattan distance in this class. A smaller row is north and a
  /// larger column is east, as CalculateAdjacentMapTilesOnceOnly shows.
  /// </summary>
  public int WorldMapCoordinateCol = 0;
  public int WorldMapCoordinateRow = 0;

  /// <summary>
  /// This is the type of tile (refers to the master list of all possibilities)
  /// </summary>
  public WorldMapTileTypeData OriginalTileTypeData = null;
  
  // these hide the thread-safety-erasing IsOfficial checks, by just going with the proper one explicitly
  public AIMutableMapTileData MutableForAI = null;
  /// <summary>
  /// The official copy is what gets serialized, rendered and used for entry checks by default; the
  /// AI copy is what the priority, enemy and ally checks read, and GetTypeData fills it from the
  /// official copy while its type data is still null.
  /// </summary>
  public AIMutableMapTileData MutableOfficial = null;

  /// <summary>
  /// This is the next index in the queue if this is a unit producer.
  /// </summary>
  public int NextIndexInQueueIfUnitProducer = 0;

  // Percentage power multiplier
  public float PercentPowerMultiplier = 1f;

  

  /// <summary>
  /// This is the rectangle that defines where this map tile is in the world currently. Note that this is distinct
  /// from the map tile's world map coordinate... if you moved a building this could change, for instance.
  /// In other words, this is ephemeral.
  /// </summary>
  public ZenmevelRectangle MapTileRectangleInWorldCoordinates = ZenmevelRectangle.AllZerosInstance;

  /// <summary>
  /// Whether or not this should be drawn currently. Recalculated every time we call CalculateShouldDraw()
  /// </summary>
  public bool ShouldDraw = false;

  /// <summary>
  /// Whether or not we have finished drawing the background stable parts of this map tile, like the objects
  /// on it currently, and any large objects that cover multiple tiles, etc. Doesn't include units or anything else.
  /// Useful for avoiding drawing large multi-tile things like a space station multiple times.
  /// </summary>
  public bool HasDrawnBackground = false;

  /// <summary>
  /// The minimum X value that can be interacted with for this map tile, taking into account any area above or below close to the borders.
  /// </summary>
  public int MinX = 0;

  /// <summary>
  /// The maximum X value that can be interacted with for this map tile, taking into account any area above or below close to the borders.
  /// </summary>
  public int MaxX = 0;

  /// <summary>
  /// The minimum Y value that can be interacted with for this map tile, taking into account any area above or below close to the borders.
  /// </summary>
  public int MinY = 0;

  /// <summary>
  /// The maximum Y value that can be interacted with for this map tile, taking into account any area above or below close to the borders.
  /// </summary>
  public int MaxY = 0;
  #endregion

  #region Non-Persistent Variables
  public int DistanceFromLocalCharacterNonSim = 0;
  /// <summary>
  /// Neighbour links are not serialized; CalculateAdjacentMapTilesOnceOnly fills them, and a slot
  /// stays null where the world has no tile, which the searches, door rotation and crosshair code
  /// all treat as no neighbour.
  /// </summary>
  public WorldMapTile MapTileToNorth = null;
  public WorldMapTile MapTileToSouth = null;
  public WorldMapTile MapTileToEast = null;
  public WorldMapTile MapTileToWest = null;

  // misc
  public int WorkingDistance = 0;
  public int WorkingDistance2 = 0;
  /// <summary>
  /// Scratch score written by CalculateCurrentPriorityForGeneralMilitary: -1 means not worth
  /// targeting and higher values are preferred; it is only meaningful right after that call for a
  /// given attacker.
  /// </summary>
  public float WorkingPriority = 0f;

  // tower def
  public int TempPathfinding_CumulativeCost = 0;
  public WorldMapTile TempPathfinding_ParentTile = null;
  public int TempPathfinding_PathfindingCall = 0;
  public bool TempPathfinding_InOpenList = false;
  public bool TempPathfinding_InClosedList = false;

  public int WorkingShockwaveCounter = 0;

  /// <summary>
  /// Both are reset at the start of each RenderBackground call and set only when the matching
  /// overlay image is actually drawn, so they describe the latest frame only.
  /// </summary>
  public bool WasLastFrameDrawnWithOutOfRangeTargetingReticle = false;
  public bool WasLastFrameDrawnWithInRangeTargetingReticle = false;
  #endregion

  #region Cosmetic Variables
  /// <summary>
  /// -1 marks a rotation not yet computed; GetFlavorObjectRotation fills it once, and every real
  /// result is 0 or above, so the sentinel never collides with a value.
  /// </summary>
  private int calculated_FlavorObjectRotation = -1;

  /// <summary>
  /// Overlays... e.g. for the ranges for units, etc.
  /// </summary>
  public DisplayOverlayType DisplayOverlayType = DisplayOverlayType.None;

  /// <summary>
  /// The amount of scale to use on the display overlay. Generally 1x, but sometimes bigger for area of effect showings, etc.
  /// </summary>
  public float DisplayOverlayScale = 1f;

  /// <summary>
  /// Determines if this is a valid target for a military unit, also considering things like line of sight.
  /// </summary>
  public bool WorkingIsMilitaryTarget = false;

  public bool HasRenderedCTL = false;

  public bool IsValidPlaceForBuilding = false;
  /// <summary>
  /// Cleared on every RenderBackground call, so a building-placement validity result is never
  /// reused from an earlier frame.
  /// </summary>
  public bool HasCalculatedValidPlaceForBuilding = false;
  public bool ShouldRenderFloor = false;
  public bool ShouldRenderCeiling = false;
  public bool ShouldRenderCeilingBorder = false;
  /// <summary>
  /// When not empty it is drawn at the tile centre on every RenderBackground call, before the
  /// visibility checks, so it shows even on tiles that are otherwise skipped.
  /// </summary>
  public string DebugText = "";
  #endregion

  
  #region Code Only Things
  private readonly List<Pair<GameEntity, int>> workingGameEntityTypeCounts = new List<Pair<GameEntity, int>>();
  /// <summary>
  /// Fixed-seed generator that DeserializeFrom reseeds with the tile's key before each entity is
  /// placed, so loading the same data places entities the same way every time.
  /// </summary>
  private static readonly MersenneTwister randomForDeserialization = new MersenneTwister(1);

  public static CityMapNode CityMapNodeBeingHoveredOver = null;
  /// <summary>
  /// Hover state shared by all tiles: RenderBackground uses it for highlighting, and
  /// GetWouldBeHitByAOEShot_OfficialOnly treats the hovered tile, or failing that the hovered
  /// entity's tile, as the shot target.
  /// </summary>
  public static WorldMapTile TileBeingHoveredOver = null;
  public static GameEntity EntityBeingHoveredOver = null;
  /// <summary>
  /// Predicate taken by the two breadth-first searches, GetDistanceToMapTileThatMeets and
  /// GetNumberOfMapTilesWithinDistanceThatMeet.
  /// </summary>
  public delegate bool MapTileEvaluatorDelegate(WorldMapTile MapTileToTest);

  /// <summary>
  /// Any exception raised while computing the rectangle's centre yields the zero point instead of
  /// propagating, so callers such as AddFloatingText always receive a point.
  /// </summary>
  public ZenmevelPoint CalculateCenterPoint()
  {
    try
    {
      return this.MapTileRectangleInWorldCoordinates.CalculateCenterPoint();
    }
    catch { return ZenmevelPoint.ZeroZeroPoint; }
  }
  /// <summary>
  /// Defaults to the official copy; only an explicit true returns the AI copy.
  /// </summary>
  public AIMutableMapTileData GetMutable(bool IsAIVersion = false)
  {
    if (IsAIVersion) return MutableForAI;
    else return MutableOfficial;
  }
  /// <summary>
  /// The order here is north, south, east, west, which differs from
  /// GetNeighborByPsuedoAdjacencyIndex (north, east, south, west); any index outside 0 to 3 falls
  /// back to north rather than null.
  /// </summary>
  public WorldMapTile GetAdjacentTileByIndex(int Index)
  {
    switch (Index)
    {
      case 0: return MapTileToNorth;
      case 1: return MapTileToSouth;
      case 2: return MapTileToEast;
      case 3: return MapTileToWest;
    }
    return MapTileToNorth;
  }
  /// <summary>
  /// Private, so tiles come only from CreateBrandNew or DeserializeFrom; both mutable copies exist
  /// from construction, the AI one flagged true and the official one false.
  /// </summary>
  private WorldMapTile()
  {
    this.MutableForAI = new AIMutableMapTileData(this, true);
    this.MutableOfficial = new AIMutableMapTileData(this, false);
  }
  /// <summary>
  /// For the AI view, null AI type data means the AI copy was never filled, so the whole official
  /// copy is copied across first. Later calls return the AI copy as it stands and do not copy again
  /// while its type data is set.
  /// </summary>
  public WorldMapTileTypeData GetTypeData(bool IsAIVersion)
  {
    if (IsAIVersion)
    {
      if (this.MutableForAI.TypeData == null)
        this.MutableOfficial.CopyTo(this.MutableForAI, true);
      return this.MutableForAI.TypeData;
    }
    else
      return this.MutableOfficial.TypeData;
  }
  /// <summary>
  /// Must run after the coordinates are set because the rectangle is derived from them;
  /// CreateBrandNew, DeserializeFrom and ChangeWorldMapCoordinate all call it after assigning
  /// column and row.
  /// </summary>
  public void FinalizeMapTileInitialization()
  {
    this.MapTileRectangleInWorldCoordinates = GetMapTileRectangleFromWorldMapTileCoordinates(this.WorldMapCoordinateCol, this.WorldMapCoordinateRow);

    this.PreloadAllImages();
  }
  public static ZenmevelRectangle GetMapTileRectangleFromWorldMapTileCoordinates( int TileX, int TileY )
  {
    ZenmevelRectangle rect;
    
    // The isometric steps reduce to X = 64 * (col - row) - 64 and Y = 64 * (col + row) - 92. For
    // column 2, row 1: start at (128, 90), then Y becomes 218, X 64, Y 154, X 0, and finally Y
    // 100.
    if (Configuration.USE_ISOMETRIC_PROJECTION)
    {
      rect = ZenmevelRectangle.Create(TileX * 64, TileY * 128 - (38), 128, 128);
      rect.Y += TileX * 64;
      rect.X -= TileY * 64;
      rect.Y -= TileY * 64;
      rect.X -= 64;
      rect.Y -= 64 - 10;
    }
    else
    {
      // Flat grid of 128-unit squares: column 2, row 1 gives a 128 by 128 rectangle whose corner
      // is at (256, 128).
      rect = ZenmevelRectangle.Create(TileX * 128, TileY * 128, 128, 128);
    }
    return rect;
  }
  /// <summary>
  /// Assigns neighbors to the Map array. To be used for pathfinding and other purposes.
  /// </summary>
  public void CalculateAdjacentMapTilesOnceOnly()
  {
    // Each slot is looked up only while it is still null, so repeated calls cost nothing once
    // filled, and a slot the world could not fill is retried on the next call. North is row minus
    // one and east is column plus one.
    if (this.MapTileToNorth == null)
      this.MapTileToNorth = World.Instance.FindMapTileAtWorldMapLocationInWorldMapCoordinates(this.WorldMapCoordinateCol, this.WorldMapCoordinateRow - 1);
    if (this.MapTileToSouth == null)
      this.MapTileToSouth = World.Instance.FindMapTileAtWorldMapLocationInWorldMapCoordinates(this.WorldMapCoordinateCol, this.WorldMapCoordinateRow + 1);
    if (this.MapTileToEast == null)
      this.MapTileToEast = World.Instance.FindMapTileAtWorldMapLocationInWorldMapCoordinates(this.WorldMapCoordinateCol + 1, this.WorldMapCoordinateRow);
    if (this.MapTileToWest == null)
      this.MapTileToWest = World.Instance.FindMapTileAtWorldMapLocationInWorldMapCoordinates(this.WorldMapCoordinateCol - 1, this.WorldMapCoordinateRow);
  }
  #endregion


  #region Creation Methods
  /// <summary>
  /// Just a standard creator for tiles... use this to generate tiles, don't do it yourself.
  /// </summary>
  public static WorldMapTile CreateBrandNew( WorldMapTileType TileType, int WorldCoordinateX, int WorldCoordinateY, ZenmevelPoint ParentTileOffset, FactionOwnership FactionOwnership, AbilityUseResult AbilityResult)
  {
    // Built before the duplicate check; if the check throws, this object is dropped without being
    // registered.
    WorldMapTile tile = new WorldMapTile();

    WorldMapTile alreadyExists = World.Instance.FindMapTileAtWorldMapLocationInWorldMapCoordinates(
      WorldCoordinateX, WorldCoordinateY);
    // A second tile at the same column and row is refused with an exception naming both the
    // existing and the requested tile type.
    if (alreadyExists != null)
      throw new Exception("Error! Tried to generate more than one tile at " +
        WorldCoordinateX + "," + WorldCoordinateY +
        "; was " + alreadyExists.MutableOfficial.TypeData.TileType + " and tried to put " + TileType + " there.");
    
    int primaryKey;
    // The process generating the result draws a fresh key from the world and records it on the
    // ability result. Otherwise the key recorded there is taken back, so the same ability yields
    // the same tile keys in both cases.
    if (AbilityResult == null || AbilityResult.IsBeingGeneratedByThisProcess)
    {
      primaryKey = World.Instance.GetNextMapTilePrimaryKeyID();
      if (AbilityResult != null)
        AbilityResult.AddGeneratedTileID(primaryKey);
    }
    else
      primaryKey = AbilityResult.GetGeneratedTileID();

    tile.MapTilePrimaryKeyID = primaryKey;
    // Lookup is indexed by the type's integer value.
    tile.MutableOfficial.TypeData = WorldMapTileTypeData.Lookup[(int)TileType];
    tile.WorldMapCoordinateCol = WorldCoordinateX;
    tile.WorldMapCoordinateRow = WorldCoordinateY;
    tile.MutableOfficial.FactionOwnership = FactionOwnership;
    tile.MutableOfficial.ParentTileOffset = ParentTileOffset;
    // Keeps the creation type apart from the official type data, which can change later; both are
    // written by SerializeTo.
    tile.OriginalTileTypeData = tile.MutableOfficial.TypeData;
    // Single-tile types never keep a parent offset, whatever was passed in; only types wider or
    // taller than one tile keep it.
    if (tile.MutableOfficial.TypeData.MultiTileHeight <= 1 && tile.MutableOfficial.TypeData.MultiTileWidth <= 1)
      tile.MutableOfficial.ParentTileOffset = ZenmevelPoint.ZeroZeroPoint;

    // A type with no special function has its ownership forced to None, so only tiles with a
    // special function keep the faction passed in.
    switch (tile.MutableOfficial.TypeData.SpecialFunction)
    {
      case WorldMapTileSpecialFunction.None:
        tile.MutableOfficial.FactionOwnership = FactionOwnership.None;
        break;
    }

    // Registered with the world before the rectangle is computed, so the duplicate check above
    // sees this tile on later calls.
    World.Instance.AddMapTile(tile, false);

    tile.FinalizeMapTileInitialization();

    if (tile.MutableOfficial.TypeData != null)
    {
      tile.MutableOfficial.TypeData.PreloadAllImages();
    }
    return tile;
  }
  #endregion
  #region TD
  /// <summary>
  /// Different evaluators for different types of "tower defense" motions.
  /// </summary>
  public void CalculateCurrentPriorityForGeneralMilitary(GameEntity MilitaryEntity, EntitySystem WithSystem)
  {
    // Both outputs are reset first, so every early return leaves the tile as a non-target with
    // priority -1 unless a branch below sets them.
    WorkingPriority = -1;
    WorkingIsMilitaryTarget = false;
    float total = 0;

    // An occupant with any kind of invisibility is treated as absent, so it neither scores nor
    // stops the evaluation.
    GameEntity enemy = this.MutableForAI.EntityOnThisTile;
    if ( enemy != null &&
        enemy.GetMutable(true).GetHasInvisibilityOfAnyKind())
      enemy = null;

    // Tile types marked never to be auto-targeted are skipped unless a visible occupant exists, in
    // which case the occupant is still evaluated.
    if (MutableForAI.TypeData.ShouldNeverBeAutoTargeted && enemy == null)
      return;

    AIMutableGameEntityData attacker = MilitaryEntity.GetMutable(true);
    
    AIMutableSystemData system = WithSystem.GetMutable(true);
    ZenmevelPoint attackerCoordinate = attacker.CurrentMapTile.GetWorldCoordinatesAsZenmevelPoint();
    ZenmevelPoint thisMapTileCoordinates = this.GetWorldCoordinatesAsZenmevelPoint();
    // Occupants score only when the attacker can attack units and the occupant is not the attacker
    // itself.
    if (MilitaryEntity.TypeData.CanAttackUnits &&
      enemy != null &&
      (object)enemy != (object)MilitaryEntity)
    {
      AIMutableGameEntityData enemyMutable = enemy.GetMutable(true);
      // Hostile means an owned unit whose faction differs from the attacker's, or where either
      // side is ThirdPartyAggressors, which is hostile even to its own faction. A hostile unit
      // with health left adds 100.
      if ( enemy.TypeData.IsUnit
         && enemyMutable.FactionOwnership != FactionOwnership.None
         && ( attacker.FactionOwnership != enemyMutable.FactionOwnership
                || attacker.FactionOwnership == FactionOwnership.ThirdPartyAggressors
                || enemyMutable.FactionOwnership == FactionOwnership.ThirdPartyAggressors
            )
        )
      {
        if (enemyMutable.CalculateCurrentHealth() > 0)
        {
          WorkingIsMilitaryTarget = true;
          total += 100;
        }
      }
      else if (enemy.TypeData.IsUnit)
      {
        //ignore it, no more analysis should be done
        this.WorkingIsMilitaryTarget = false;
        this.WorkingPriority = -1;
        return;
      }
    }
    
    // The tile's own score applies only while it has health left; an owned building adds 100, so a
    // hostile unit standing on an owned building totals 200.
    if ( this.MutableForAI.CalculateCurrentHealth() > 0 )
    {
      if ( this.MutableForAI.TypeData.IsBuilding && this.MutableForAI.FactionOwnership != FactionOwnership.None )
      {
        WorkingIsMilitaryTarget = true;
        total += 100;
      }
      // For RobotArmy and ThirdPartyAggressors attackers, a cryopod or reactor that has been seen
      // and is in pessimistic line of sight is always a target. When a random draw from 0 to 100
      // is below 10, priority is 99999 times one plus its lost health (lost health 3 gives
      // 399996); otherwise it is half the running total, and the method returns at once.
      switch (attacker.FactionOwnership)
      {
        case FactionOwnership.RobotArmy:
        case FactionOwnership.ThirdPartyAggressors:
          switch ( this.MutableForAI.TypeData.TileType )
          {
            case WorldMapTileType.HumanCryopod:
            case WorldMapTileType.HumanReactor:
              if ( this.MutableForAI.FogOfWarStateShared != FogOfWarState.NeverSeen &&
                   World.Instance.IsPessimisticLineOfSightBetweenPoints( true, attacker.CurrentMapTile, this ) )
              {
                WorkingIsMilitaryTarget = true;
                if (Configuration.PermanentRandom.Next(0, 100) < 10)
                  WorkingPriority = 99999 * (1 + MutableForAI.HealthLost);
                else
                  WorkingPriority = total / 2;
                return;
              }
              break;
          }
          break;
        // PlayerSquad attackers never target these two types: the total is forced to -1 and the
        // target flag is cleared.
        case FactionOwnership.PlayerSquad:
          switch ( this.MutableForAI.TypeData.TileType )
          {
            case WorldMapTileType.HumanCryopod:
            case WorldMapTileType.HumanReactor:
              total = -1;
              WorkingIsMilitaryTarget = false;
              break;
          }
          break;
      }
    }

    // A zero total becomes -1, so 0 never appears as a priority; an unowned tile with no enemy on
    // it ends at -1.
    if (total == 0) total = -1;
    WorkingPriority = total;
  }
  #endregion
  #region General
  /// <summary>
  /// Field order here is the contract with DeserializeFrom, which reads the same values in the same
  /// order, so adding or moving a field needs the same change in both. A null original type is
  /// written as None.
  /// </summary>
  public void SerializeTo(ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork)
  {
    Buffer.AddItem(this.MapTilePrimaryKeyID)
	    .AddItem((int)this.MutableOfficial.TypeData.TileType)
      .AddItem((int)(this.OriginalTileTypeData == null ? WorldMapTileType.None : this.OriginalTileTypeData.TileType))
      .AddItem(this.WorldMapCoordinateCol)
      .AddItem(this.WorldMapCoordinateRow)
	    .AddItem((int)this.MutableOfficial.FactionOwnership)
	    .AddItem(this.NextIndexInQueueIfUnitProducer)
      .AddItem(this.MutableOfficial.HealthLost)
      .AddItem(this.MutableOfficial.ParentTileOffset.X)
      .AddItem(this.MutableOfficial.ParentTileOffset.Y)
      .AddItem(this.PercentPowerMultiplier)
      .AddItem((int)this.MutableOfficial.FogOfWarStateShared);
    // Writes 1 or 0 for the occupant; DeserializeFrom reads this value as an entity count and
    // loops over it.
    Buffer.AddItem( this.MutableOfficial.EntityOnThisTile == null ? 0 : 1 );
    if (this.MutableOfficial.EntityOnThisTile != null)
      this.MutableOfficial.EntityOnThisTile.SerializeTo(Buffer, IsForSendingOverNetwork);
  }

  public static WorldMapTile DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, WorldSerializationVersion DeserializingWorldVersion, bool IsFromNetwork)
  {
    WorldMapTile tile = new WorldMapTile();

    tile.MapTilePrimaryKeyID = InputBuffer.ReadInt32();
    tile.MutableOfficial.TypeData = WorldMapTileTypeData.Lookup[InputBuffer.ReadInt32()];
    // Both copies start with the same type data, so GetTypeData for the AI view never has to copy
    // on a freshly loaded tile.
    tile.MutableForAI.TypeData = tile.MutableOfficial.TypeData;
    // An original type written as None resolves through Lookup like any other value.
    tile.OriginalTileTypeData = WorldMapTileTypeData.Lookup[InputBuffer.ReadInt32()];
    tile.WorldMapCoordinateCol = InputBuffer.ReadInt32();
    tile.WorldMapCoordinateRow = InputBuffer.ReadInt32();
    tile.MutableOfficial.FactionOwnership = (FactionOwnership) InputBuffer.ReadInt32();
    tile.NextIndexInQueueIfUnitProducer = InputBuffer.ReadInt32();
    tile.MutableOfficial.HealthLost = InputBuffer.ReadInt32();
    tile.MutableOfficial.ParentTileOffset.X = InputBuffer.ReadInt32();
    tile.MutableOfficial.ParentTileOffset.Y = InputBuffer.ReadInt32();
    tile.PercentPowerMultiplier = InputBuffer.ReadFloat();
    tile.MutableOfficial.FogOfWarStateShared = (FogOfWarState) InputBuffer.ReadInt32();
    // Only the shared fog state is saved, so every per-exo entry starts equal to it after loading.
    for (int index = 0; index < tile.MutableOfficial.FogOfWarStateByExo.Length; index++)
        tile.MutableOfficial.FogOfWarStateByExo[index] = tile.MutableOfficial.FogOfWarStateShared;

    // A type-level ownership override replaces whatever ownership was saved.
    if (tile.MutableOfficial.TypeData.FactionOwnershipOverride != FactionOwnership.None)
      tile.MutableOfficial.FactionOwnership = tile.MutableOfficial.TypeData.FactionOwnershipOverride;
    
    // Raises the world's last-used key to at least this tile's key.
    if ( World.Instance.GlobalLastMapTilePrimaryKeyID < tile.MapTilePrimaryKeyID )
      World.Instance.GlobalLastMapTilePrimaryKeyID = tile.MapTilePrimaryKeyID;

    // Every entity is read so the buffer position stays in step with what SerializeTo wrote, but
    // deprecated entity types are discarded instead of being placed.
    int tileContentCount = InputBuffer.ReadInt32();
    for (int index = 0; index < tileContentCount; index++)
    {
      GameEntity entity = GameEntity.DeserializeFrom(InputBuffer, IsFromNetwork, DeserializingWorldVersion);
      if (!entity.TypeData.IsDeprecated)
      {
        //world dependent so has to be a map tile primary key kind of thing
        randomForDeserialization.ReinitializeWithSeed( tile.MapTilePrimaryKeyID );
        // Reseeding before each placement means every entity on a given tile draws the same random
        // sequence, derived from the tile key.
        tile.MutableOfficial.AddEntityToTile(entity, randomForDeserialization);
      }
    }

    // The rectangle is computed only after the coordinates have been read.
    tile.FinalizeMapTileInitialization();
    return tile;
  }
  /// <summary>
  /// Only the official occupant receives the non-simulation update.
  /// </summary>
  public void UpdateNonSim()
  {
    if (this.MutableOfficial.EntityOnThisTile != null)
      MutableOfficial.EntityOnThisTile.UpdateNonSim();
  }
  /// <summary>
  /// Shared generator for flavor rotations, reseeded per tile by GetFlavorObjectRotation before
  /// each use.
  /// </summary>
  private static MersenneTwister workingRandom = new MersenneTwister(0);
  #endregion
  #region Rendering
  public static int RenderNumber = 0;
  /// <summary>
  /// Clears both draw flags before deciding, so a false result also leaves the background free to
  /// be drawn again. Returns false for null type data (logged), for a drawable type whose texture
  /// is not loaded yet (queued once, and false until it arrives), and for never-seen tiles.
  /// </summary>
  public bool CalculateShouldDraw()
  {
    this.ShouldDraw = false;
    this.HasDrawnBackground = false;

    if (this.MutableOfficial.TypeData == null)
    {
      ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null TypeData on tile at " + this.WorldMapCoordinateCol + "," + this.WorldMapCoordinateRow, Verbosity.Displayed );
      return false;
    }

    if ( !this.MutableOfficial.TypeData.NeverDraws )
    {
      GameImage img = this.MutableOfficial.TypeData.ObjectImage;
      if (img != null && img.Texture == null)
      {
        if ( !img.IsCurrentlyLoading )
          img.QueueForLoading();
        return false;
      }
    }

    if (this.MutableOfficial.FogOfWarStateShared == FogOfWarState.NeverSeen)
      return false;

    this.ShouldDraw = true;

    return true;
  }
  /// <summary>
  /// True when the type's image exceeds one 128-unit tile in either dimension; a 256 by 128 sprite
  /// counts, a 128 by 128 one does not.
  /// </summary>
  public bool HasLargeImage
  {
    get
    {
      if (this.MutableOfficial.TypeData.ObjectImage == null)
        return false;
      if (this.MutableOfficial.TypeData.ObjectImage.SpriteWidth > 128 || this.MutableOfficial.TypeData.ObjectImage.SpriteHeight > 128)
        return true;
      return false;
    }
  }
  /// <summary>
  /// Draw order in each call: debug text, then the tile image with an optional hover highlight and
  /// building health bar, then any targeting overlay, then the occupant.
  /// </summary>
  public void RenderBackground( UnityRenderer R, bool HasOpenWindowOrMouseIsOverWindow, bool ShowUnitAndTokenNames)
  {
    this.WasLastFrameDrawnWithOutOfRangeTargetingReticle = false;
    this.WasLastFrameDrawnWithInRangeTargetingReticle = false;
    if (this.DebugText != "")
    {
      R.DrawSpriteText(
        this.DebugText,
        this.MapTileRectangleInWorldCoordinates.CenterX,
        this.MapTileRectangleInWorldCoordinates.CenterY,
        11,
        ColorMath.White, BitmapFontType.SpaceExplorerBlackOutline, DrawIn.GameUnits, DrawLayer.WorldMap_MapTileWarningsHigh);
    }
    this.ShouldRenderFloor = false;
    // Floor and ceiling flags are recomputed on every call; the ceiling flag starts from the
    // type's setting even for tiles that end up not drawing.
    this.ShouldRenderCeiling = this.MutableOfficial.TypeData.RenderCeilingInsteadOfFloor;
    // Tiles need ShouldDraw from an earlier CalculateShouldDraw and must not have drawn since
    // then. The recheck just below runs it again, so a texture still loading or a never-seen tile
    // still stops drawing.
    if ( !this.ShouldDraw || this.HasDrawnBackground )
      return;

    if ( !CalculateShouldDraw() )
      return;

    bool blockInteraction = ZenmevelGUIManager.Instance.GetShouldBlockInteractionWithGame();

    // The tile counts as hovered when it is the hovered tile or holds the hovered entity; blocked
    // GUI interaction overrides both.
    bool isMouseInRangeCurrently =
      (object)WorldMapTile.TileBeingHoveredOver == (object)this ||
      (WorldMapTile.EntityBeingHoveredOver != null &&
       WorldMapTile.EntityBeingHoveredOver.GetMutable(false).CurrentMapTile == this);
    if (blockInteraction)//override
      isMouseInRangeCurrently = false;

    Color colorToUse = ColorMath.White;

    // Fog here means any official shared state other than current vision.
    bool isInFOW = this.GetIsInFogOfWarShared(false);

    //Don't cache this, since these targeting displays are transient
    this.HasCalculatedValidPlaceForBuilding = false;

    GameImage targetingImageToUse = null;
    bool shouldBeOnBackground = true;
    // Overlay image by overlay type: the in-range and splash types share one image, and None or
    // any unlisted value leaves no overlay.
    switch (this.DisplayOverlayType)
    {
      case DisplayOverlayType.EnemyAttack:
        targetingImageToUse = Game.imgEnemyAttackOverlay;
        break;
      case DisplayOverlayType.PlayerAttack_EligibleButOutOfRange:
        targetingImageToUse = Game.imgWouldBeShootableIfInRangeOverlay;
        break;
      case DisplayOverlayType.PlayerAttack_EligibleAndInRange:
        targetingImageToUse = Game.imgAreaOfEffectSplashOverlay;
        break;
      case DisplayOverlayType.PlayerAttack_AOESplash:
        targetingImageToUse = Game.imgAreaOfEffectSplashOverlay;
        break;
      case DisplayOverlayType.PlayerAttack_RangeDisplay:
        targetingImageToUse = Game.imgAttackableTileOverlay;
        break;
    }
    float scaleToUse = this.DisplayOverlayScale;

    if (isMouseInRangeCurrently && !HasOpenWindowOrMouseIsOverWindow && this.MutableOfficial.EntityOnThisTile != null)
      colorToUse.a = 0.8f;
    // Blocked interaction hides any overlay.
    if ( blockInteraction )
      targetingImageToUse = null;

    // Starts from the type's NeverDraws flag. This one value both suppresses the image and, when
    // false while floor data is present, marks the floor or ceiling for rendering.
    bool isNeverDrawForFloorButNotCeilingData = MutableOfficial.TypeData.NeverDraws;
    
    if (Game.CurrentFloorData != null && !isNeverDrawForFloorButNotCeilingData)
    {
      if ( this.MutableOfficial.TypeData.RenderCeilingInsteadOfFloor )
        this.ShouldRenderCeiling = true;
      else
        this.ShouldRenderFloor = true;
    }

    // Child tiles of a multi-tile object, those with a non-null ParentTile, draw no image of their
    // own unless their type is open terrain, which leaves the shared image to the tile without a
    // parent.
    if (!isNeverDrawForFloorButNotCeilingData && this.MutableOfficial.ParentTile != null)
    {
      if ( !this.MutableOfficial.TypeData.IsOpenTerrain )
        isNeverDrawForFloorButNotCeilingData = true;
    }

    GameImage imageToUse = isNeverDrawForFloorButNotCeilingData ? null : this.MutableOfficial.TypeData.ObjectImage;
    if (targetingImageToUse != null)
      colorToUse = ColorMath.White;
    else
    {
      if ( colorToUse.r != 1 || colorToUse.g != 1 || colorToUse.b != 1)
      {
        targetingImageToUse = Game.imgEmptyTileOverlay;
        if ( colorToUse != ColorMath.Black )
          colorToUse.a *= 0.8f; //normalize for the AI
        if (this.MutableOfficial.TypeData.IsBuilding)
        {
          switch (this.MutableOfficial.FactionOwnership)
          {
            case FactionOwnership.ThirdPartyAggressors:
              colorToUse.r *= 0.7f;
              colorToUse.g *= 0.7f;
              colorToUse.b *= 0.7f;
              break;
            case FactionOwnership.None:
              colorToUse.r *= 0.4f;
              colorToUse.g *= 0.4f;
              colorToUse.b *= 0.4f;
              break;
          }
        }
      }
    }

    // The image centre sits half the type's footprint from the rectangle corner, 64 per tile; a 2
    // by 2 type gives an offset of 128 on each axis, a single tile 64.
    int mapX = MapTileRectangleInWorldCoordinates.X + (
    		this.MutableOfficial.TypeData.MultiTileWidth * 64);
    int mapY = MapTileRectangleInWorldCoordinates.Y + (
    		this.MutableOfficial.TypeData.MultiTileHeight * 64);
    if ( imageToUse != null )
    {
      int subRot = 0;
      // FlavorObjectSet.Length acts as no set; only types with a real set get the random flavor
      // rotation.
      if ( this.MutableOfficial.TypeData.FlavorObjectSet != FlavorObjectSet.Length )
        subRot = this.GetFlavorObjectRotation();

      if (this.MutableOfficial.TypeData.IsDoor)
      {
        if (this.MutableOfficial.TypeData.MultiTileHeight <= 128 &&
            this.MutableOfficial.TypeData.MultiTileWidth <= 128)
        {
          // A door whose standard rotation is 90 turns a further -90 when its east or west
          // neighbour is missing or a wall; one at 0 turns 90 when north or south is missing or a
          // wall. These values replace the flavor rotation, and any other standard rotation keeps
          // it.
          switch (this.MutableOfficial.TypeData.StandardImageRotation)
          {
            case 90:
              if (MapTileToEast == null ||
                  MapTileToEast.MutableOfficial.TypeData.IsConsideredWall ||
                  MapTileToWest == null ||
                  MapTileToWest.MutableOfficial.TypeData.IsConsideredWall)
                subRot = -90;
              break;
            case 0:
              if (MapTileToNorth == null ||
                  MapTileToNorth.MutableOfficial.TypeData.IsConsideredWall ||
                  MapTileToSouth == null ||
                  MapTileToSouth.MutableOfficial.TypeData.IsConsideredWall)
                subRot = 90;
              break;
          }
        }
      }
      // The alternate image is used only once it needs no further loading and the mission victory
      // condition holds, ignoring exo exits.
      if (this.MutableOfficial.TypeData.DrawAlternateImageIfMissionVictoryConditionsMet &&
          World.Instance.GetIsMissionVictoryConditionSatisfied(IgnoreExoExitType.CompletelyIgnore) &&
          this.MutableOfficial.TypeData.AlternateImage != null &&
          !this.MutableOfficial.TypeData.AlternateImage.CheckIfNeedsToLoad())
      {
        imageToUse = this.MutableOfficial.TypeData.AlternateImage;
      }
      // Fogged tiles draw once with the type's fog colour and shader, without hover highlight or
      // health bar.
      if (isInFOW)
      {
        R.DrawImageScaled(imageToUse, mapX, mapY,
                          this.MutableOfficial.TypeData.DiffuseToUseWhenInFogOfWar,
                          this.MutableOfficial.TypeData.ShaderToUseWhenInFogOfWar,
                          this.MutableOfficial.TypeData.StandardImageRotation + subRot,
                          0, 1, false, false, false, DrawFrom.CenterGameUnits, AnchorLocation.Center, DrawLayer.WorldMap_HighlightsForObjects); 
      }
      else
      {
        // Hover highlight: a 1.2-scaled cutoff copy drawn in the highlight layer when this tile,
        // or a child tile whose ParentTile is this one, is hovered, so hovering any part of a
        // multi-tile object lights the whole image.
        if (this.MutableOfficial.TypeData.HighlightsOnMouseOver &&
            (object)WorldMapTile.TileBeingHoveredOver != null &&
            ( (object)WorldMapTile.TileBeingHoveredOver == (object)this ||
              (object)WorldMapTile.TileBeingHoveredOver.MutableOfficial.ParentTile == (object)this
            )
           )
        {
          R.DrawImageScaled(imageToUse, mapX, mapY,
                          this.MutableOfficial.TypeData.DiffuseToUseWhenInFogOfWar,
                          ShaderType.ExperimentalCutoff,
                          this.MutableOfficial.TypeData.StandardImageRotation + subRot,
                          0, 1.2f, false, false, false, DrawFrom.CenterGameUnits, AnchorLocation.Center, DrawLayer.WorldMap_HighlightsForObjects); 
        }
        R.DrawImage(imageToUse, mapX, mapY,
                          ColorMath.White, ShaderType.Normal,
                          this.MutableOfficial.TypeData.StandardImageRotation + subRot,
                          0,
                          false, false, false, DrawFrom.CenterGameUnits, AnchorLocation.Center,
                          this.MutableOfficial.TypeData.DrawLayer
                          ); 
        if (this.MutableOfficial.TypeData.IsBuilding &&
            this.MutableOfficial.HealthLost > 0)
        {
          // Health bar step from 0 to 10: current over maximum health, times 10, rounded; 25 of 40
          // health gives 6.25, so step 6.
          int percent = Mathf.RoundToInt((float)this.MutableOfficial.CalculateCurrentHealth() / (float)this.MutableOfficial.CalculateMaxHealth() * 10);

          R.DrawImage( ColorMath.GetBuildingHealthBarTexture( percent ), this.MapTileRectangleInWorldCoordinates.CenterX, this.MapTileRectangleInWorldCoordinates.Bottom + 60, ColorMath.White, ShaderType.Normal, 0, 0, DrawFrom.BottomCenterGameUnits, this.MutableOfficial.TypeData.DrawLayer );
        }
      }
    }

    if ( targetingImageToUse != null )
    {
      // Overlays always sit at the tile centre, 64 in from the corner, regardless of the type's
      // footprint.
      int targetingX = MapTileRectangleInWorldCoordinates.X + 64;
      int targetingY = MapTileRectangleInWorldCoordinates.Y + 64;
      // Reference comparison against the shared overlay images records which reticle was drawn
      // this frame.
      if ( (object) targetingImageToUse == (object) Game.imgWouldBeShootableIfInRangeOverlay)
        this.WasLastFrameDrawnWithOutOfRangeTargetingReticle = true;
      if ( (object)targetingImageToUse == (object)Game.imgAreaOfEffectSplashOverlay )
        this.WasLastFrameDrawnWithInRangeTargetingReticle = true;
      R.DrawImageScaled(targetingImageToUse, targetingX, targetingY, colorToUse, ShaderType.Normal, 0f, 0f, scaleToUse, DrawFrom.CenterGameUnits, shouldBeOnBackground ? DrawLayer.WorldMap_CallbackOverlays : (DrawLayer) (this.MutableOfficial.TypeData.DrawLayer + 1) );
    }
    // Occupants of never-seen tiles are not rendered.
    if (this.MutableOfficial.FogOfWarStateShared != FogOfWarState.NeverSeen && this.MutableOfficial.EntityOnThisTile != null)
      this.MutableOfficial.EntityOnThisTile.RenderOnWorldMap( R, ShowUnitAndTokenNames );

    // Marks the tile as done so later calls in the same pass return early.
    this.HasDrawnBackground = true;
  }
  /// <summary>
  /// Useful for doing previews for prospective action indicators
  /// </summary>
  public bool GetWouldBeHitByAOEShot_OfficialOnly(GameEntity selected, EntitySystem system, bool isShowingMyRanges, bool usingAlternateFireMode)
  {
    // Convenience overload that drops the distance to ground zero.
    int manhattanDistanceToGroundZero;
    return this.GetWouldBeHitByAOEShot_OfficialOnly(selected, system, isShowingMyRanges, usingAlternateFireMode, out manhattanDistanceToGroundZero);
  }
  
  /// <summary>
  /// Checks whether this tile would be hit by a shot of the selected entity at the tile currently being hovered over.
  /// </summary>
  public bool GetWouldBeHitByAOEShot_OfficialOnly(GameEntity selected, EntitySystem system, bool isShowingMyRanges,
    bool usingAlternateFireMode, out int manhattanDistanceToGroundZero)
  {

    // Works entirely on official data.
    AIMutableGameEntityData selectedMutable = selected.GetMutable(false);
    AIMutableSystemData selectedSystemMutable = system.GetMutable(false);
    // The target is the hovered tile, else the hovered entity's tile. With neither, or when the
    // world says the selected entity cannot shoot there now, the result is false with distance 0.
    WorldMapTile tileBeingAttacked = WorldMapTile.TileBeingHoveredOver;
    if (tileBeingAttacked == null && WorldMapTile.EntityBeingHoveredOver != null)
      tileBeingAttacked = WorldMapTile.EntityBeingHoveredOver.GetMutable(false).CurrentMapTile;

    if (tileBeingAttacked == null ||
        !World.Instance.GetCanEntityShootAtTileNow( selected, system, tileBeingAttacked, false,
                                                  isShowingMyRanges, !isShowingMyRanges, false ) )
    {
      manhattanDistanceToGroundZero = 0;
      return false;
    }
    
    int splashRadius = selectedSystemMutable.GetEffectiveSplashDamageRadius();

    // Tiles farther than the effective splash radius, in Manhattan distance from the target, are
    // never hit; the target tile itself always is.
    manhattanDistanceToGroundZero = this.GetManhattanTo(tileBeingAttacked);
    if (manhattanDistanceToGroundZero > splashRadius)
      return false;

    if ((object) tileBeingAttacked == (object) this)
      return true;

    //the direction of the attack
    int deltaX = this.WorldMapCoordinateCol - tileBeingAttacked.WorldMapCoordinateCol;
    int deltaY = this.WorldMapCoordinateRow - tileBeingAttacked.WorldMapCoordinateRow;

    // The offsets from the target to this tile, deltaX by column and deltaY by row, pick the shape
    // within the radius.
    switch (selectedSystemMutable.GetEffectiveAreaOfEffectType())
    {
      case AOEType.Radial:
        return true;
      // Line: vertical when the attacker-to-target row gap exceeds the column gap, flipped by
      // alternate fire. A vertical line hits tiles in the target's column and a horizontal one
      // tiles in its row; an attacker 4 rows and 1 column from the target fires vertically.
      case AOEType.Line:
        int absX = Mathf.Abs(selectedMutable.CurrentMapTile.WorldMapCoordinateCol - tileBeingAttacked.WorldMapCoordinateCol);
        int absY = Mathf.Abs(selectedMutable.CurrentMapTile.WorldMapCoordinateRow - tileBeingAttacked.WorldMapCoordinateRow);
        bool isVertical = ( absY > absX );
        if (usingAlternateFireMode)
          isVertical = !isVertical;//reverse it.
        for (int index = 0; index < splashRadius; index++)
        {
          if (Mathf.Abs(isVertical ? deltaX : deltaY) == 0)
            return true;
        }
        return false;
      // Diagonal: hit when both offsets equal the same index below the radius; with radius 4,
      // offsets (1,1) and (2,2) hit, while (1,2) does not.
      case AOEType.Diagonal:
        for (int index = 0; index < splashRadius; index++)
        {
          if (Mathf.Abs(deltaX) == index && Mathf.Abs(deltaY) == index )
            return true;
        }
        return false;
      // Ring: only tiles exactly at the radius; with radius 2, offsets (1,1) or (2,0) hit and
      // (1,0) does not.
      case AOEType.Ring:
        if (manhattanDistanceToGroundZero == splashRadius)
          return true;
        return false;
      // Cone: within the radius, tiles no farther from the attacker than the target is are hit, so
      // tiles between attacker and target count and those beyond the target do not.
      case AOEType.Conical:
        if (selected != null && selectedMutable.CurrentMapTile != null)
        {
          if (this.GetManhattanTo(selectedMutable.CurrentMapTile) <= tileBeingAttacked.GetManhattanTo(selectedMutable.CurrentMapTile))
            return true;
        }
        return false;
    }
    return false;
  }
  
  #endregion
  #region Helper
  /// <summary>
  /// Computed once per tile and seeded with the key, so the same key always gives the same
  /// rotation. Straight rotations map a draw of 1 to 180, 2 to 270 and anything else to 90, so 0
  /// degrees never occurs; otherwise the value comes from Next(0, 360).
  /// </summary>
  private int GetFlavorObjectRotation()
  {
    if ( this.calculated_FlavorObjectRotation == -1 )
    {
      int result = 0;
      workingRandom.ReinitializeWithSeed(this.MapTilePrimaryKeyID);
      if (this.MutableOfficial.TypeData.FlavorObjectMustRotateToStraightDirections)
      {
        switch (workingRandom.Next(0, 3))
        {
          case 1: result = 180; break;
          case 2: result = 270; break;
          default: result = 90; break;
        }
      }
      else
        result = workingRandom.Next(0, 360);
      this.calculated_FlavorObjectRotation = result;
    }
    return this.calculated_FlavorObjectRotation;
  }
  #endregion
  #region Custom Logic
  /// <summary>
  /// Two stages: the tile type decides first, then a different occupant can still block.
  /// </summary>
  public bool GetCanBeEnteredBy(GameEntity Entity, bool IsForAI = false, bool ConsiderAlliedUnitsBlocking = true, bool ConsiderEnemyUnitsBlocking = true )
  {
    AIMutableMapTileData mutable = this.GetMutable(IsForAI);
    switch (this.GetTypeData(IsForAI).SpecialFunction)
    {
      case WorldMapTileSpecialFunction.None:
        break;

      //Cannot be entered ever
      case WorldMapTileSpecialFunction.OutOfBounds:
        return false;

      // Blockade and every other special function block entry, except a type that a robot can
      // enter by overriding when the entity is null or not an Exo, or a door the entity can open.
      case WorldMapTileSpecialFunction.Blockade:
      default:
        if (this.GetMutable(IsForAI).TypeData.CanOverridingBeEnteredByRobot &&
            (Entity == null || Entity.TypeData.Category != GameEntityCategory.Exo))
        {
          //just fall through
        }
        else
        {
          if (this.GetIsDoor(IsForAI) && Entity != null && this.GetIsDoorThatCanBeOpenedBy( Entity, false ) )
          {
            //cool then, too, just fall through
          }
          else
          {
            return false;
          }
        }
        break;
    }

    // With no entity, only the type check applies.
    if (Entity != null)
    {
      //Occupied by a unit
      if ( mutable.EntityOnThisTile != null &&
           (object)mutable.EntityOnThisTile != (object)Entity)
      {
        // A different occupant blocks unless the matching exemption applies: same faction with
        // allied blocking off, or another faction with enemy blocking off.
        if ( !ConsiderAlliedUnitsBlocking &&
             mutable.EntityOnThisTile.GetMutable(IsForAI).FactionOwnership == Entity.GetMutable(IsForAI).FactionOwnership )
        {
          //doesn't count
        }
        else if ( !ConsiderEnemyUnitsBlocking &&
             mutable.EntityOnThisTile.GetMutable(IsForAI).FactionOwnership != Entity.GetMutable(IsForAI).FactionOwnership )
        {
          //doesn't count
        }
        else
          return false;
      }
    }
    return true;
  }
  /// <summary>
  /// Doors that need hacking are never openable this way; the entity itself is not consulted.
  /// </summary>
  public bool GetIsDoorThatCanBeOpenedBy(GameEntity Entity, bool IsForAI = false)
  {
    AIMutableMapTileData mutable = this.GetMutable(IsForAI);
    if (!mutable.TypeData.IsDoor)
      return false;
    if (mutable.TypeData.MustBeHacked) return false;
    return true;
  }
  public bool GetIsDoor(bool IsForAI = false)
  {
    AIMutableMapTileData mutable = this.GetMutable(IsForAI);
    if (!mutable.TypeData.IsDoor)
      return false;
    return true;
  }
  /// <summary>
  /// Grows as DaysLeft falls: the ceiling of (50 - DaysLeft) / 3, at least 1. DaysLeft 40 gives
  /// 3.33, so 4; DaysLeft 50 or more gives 1.
  /// </summary>
  public static int GetTileLevel()
  {
    int level = Mathf.CeilToInt((50f - World.Instance.DaysLeft) / 3);
    if (level < 1) level = 1;
    return level;
  }
  /// <summary>
  /// Tile level scaled by the type's multiplier and rounded: level 4 at 1.5 gives 6, and level 4 at
  /// 0.1 rounds to 0 and is raised to 1, while a multiplier of 0 keeps the cost at 0.
  /// </summary>
  public int GetHackingCost( bool IsForAI = false )
  {
    int tileLevel = GetTileLevel();
    float percent = this.GetMutable(IsForAI).TypeData.HackingCostMultiplier;
    if (percent != 1)
      tileLevel = Mathf.RoundToInt(tileLevel * percent);
    if (tileLevel < 1 && percent > 0)
      tileLevel = 1;
    return tileLevel;
  }

  /// <summary>
  /// True only for a living occupant other than the entity whose faction is neither None nor the
  /// entity's, read from AI copies. Tile types a robot can enter by overriding always give false,
  /// and the tile's own ownership is never checked.
  /// </summary>
  public bool GetIsEnemyBuildingOrContainsEnemyEntityForAI(GameEntity Entity)
  {
    if (Entity == null)
      return false;
    if (MutableForAI.TypeData.CanOverridingBeEnteredByRobot)
      return false;

    AIMutableGameEntityData myMutable = Entity.GetMutable(true);
    if (this.MutableForAI.EntityOnThisTile != null)
    {
      GameEntity ent = MutableForAI.EntityOnThisTile;
      AIMutableGameEntityData entMutable = ent.GetMutable(true);
      if ((object)ent != (object) Entity &&
          entMutable.FactionOwnership != FactionOwnership.None &&
          entMutable.FactionOwnership != myMutable.FactionOwnership)
      {
        if (entMutable.CalculateCurrentHealth() <= 0)
          return false;
        return true;
      }
    }
    return false;
  }
  /// <summary>
  /// Same shape as the enemy check but with equal factions, so a None-owned occupant counts when
  /// the entity is None-owned too; robot-enterable types are not excluded here.
  /// </summary>
  public bool GetContainsAlliedEntityForAI(GameEntity Entity)
  {
    if (Entity == null)
      return false;

    if (this.MutableForAI.EntityOnThisTile != null)
    {
      GameEntity ent = MutableForAI.EntityOnThisTile;
      if ((object)ent != (object)Entity &&
          ent.GetMutable(true).FactionOwnership == Entity.GetMutable(true).FactionOwnership )
      {
        if (ent.GetMutable(true).CalculateCurrentHealth() <= 0)
          return false;
        return true;
      }
    }
    return false;
  }

  public void LogCreationOfMyself()
  {
    switch (this.MutableOfficial.FactionOwnership)
    {
      case FactionOwnership.PlayerSquad:
        if (this.MutableOfficial.TypeData.IsBuilding)
        {
        }
        break;
      case FactionOwnership.RobotArmy:
        if (this.MutableOfficial.TypeData.IsBuilding)
        {
        }
        break;
      case FactionOwnership.ThirdPartyAggressors:
        if (this.MutableOfficial.TypeData.IsBuilding)
        {
        }
        break;
    }
  }

  /// <summary>
  /// Guards LogDeathOfMyself so a tile's death is counted at most once.
  /// </summary>
  private bool iHaveAlreadyLoggedMyDeath = false;
  /// <summary>
  /// The killer's faction picks the counter, and only buildings with CanLogStats count: PlayerSquad
  /// increments RedBuildingKills, RobotArmy BlueBuildingKills and ThirdPartyAggressors
  /// YellowBuildingKills. The guard is set even when nothing is counted, so a later call still does
  /// nothing.
  /// </summary>
  public void LogDeathOfMyself(FactionOwnership OwnershipOfKiller, GameEntityType KillerEntityType, bool CanLogStats)
  {
    if (this.iHaveAlreadyLoggedMyDeath)
      return;
    this.iHaveAlreadyLoggedMyDeath = true;
    
    switch (OwnershipOfKiller)
    {
      case FactionOwnership.PlayerSquad:
        if (this.MutableOfficial.TypeData.IsBuilding)
        {
          if (CanLogStats)
          {
            World.Instance.RedBuildingKills++;
          }
        }
        break;
      case FactionOwnership.RobotArmy:
        if (this.MutableOfficial.TypeData.IsBuilding)
        {
          if (CanLogStats)
          {
            World.Instance.BlueBuildingKills++;
          }
        }
        break;
      case FactionOwnership.ThirdPartyAggressors:
        if (this.MutableOfficial.TypeData.IsBuilding)
        {
          if (CanLogStats)
          {
            World.Instance.YellowBuildingKills++;
          }
        }
        break;
    }
    switch (this.MutableOfficial.FactionOwnership)
    {
      case FactionOwnership.PlayerSquad:
        if (this.MutableOfficial.TypeData.IsBuilding)
        {
        }
        break;
      case FactionOwnership.RobotArmy:
        if (this.MutableOfficial.TypeData.IsBuilding)
        {
        }
        break;
      case FactionOwnership.ThirdPartyAggressors:
        if (this.MutableOfficial.TypeData.IsBuilding)
        {
        }
        break;
    }
  }
  public void LogDamageToMyself(FactionOwnership OwnershipOfKiller, GameEntityType KillerEntityType, int AmountOfDamage)
  {
    switch (OwnershipOfKiller)
    {
      case FactionOwnership.PlayerSquad:
        if (this.MutableOfficial.TypeData.IsBuilding)
        {
        }
        break;
      case FactionOwnership.RobotArmy:
        if (this.MutableOfficial.TypeData.IsBuilding)
        {
        }
        break;
      case FactionOwnership.ThirdPartyAggressors:
        if (this.MutableOfficial.TypeData.IsBuilding)
        {
        }
        break;
    }
    switch (this.MutableOfficial.FactionOwnership)
    {
      case FactionOwnership.PlayerSquad:
        if (this.MutableOfficial.TypeData.IsBuilding)
        {
        }
        break;
      case FactionOwnership.RobotArmy:
        if (this.MutableOfficial.TypeData.IsBuilding)
        {
        }
        break;
      case FactionOwnership.ThirdPartyAggressors:
        if (this.MutableOfficial.TypeData.IsBuilding)
        {
        }
        break;
    }
  }

  /// <summary>
  /// Recomputes the world rectangle from the new coordinates.
  /// </summary>
  public void ChangeWorldMapCoordinate(int NewX, int NewY)
  {
    this.WorldMapCoordinateCol = NewX;
    this.WorldMapCoordinateRow = NewY;
    this.FinalizeMapTileInitialization();
  }
  #endregion
  #region Potentially Optimiable
  
  /// <summary>
  /// Grid column and row, not world units.
  /// </summary>
  public ZenmevelPoint GetWorldCoordinatesAsZenmevelPoint()
  {
    return ZenmevelPoint.Create( this.WorldMapCoordinateCol, this.WorldMapCoordinateRow );
  }

  /// <summary>
  /// Each tile in the first list gets its smallest Manhattan distance to any tile in the second; an
  /// empty second list leaves -1. Example: (0,0) against (3,1) and (1,2) gives the smaller of 4 and
  /// 3, so 3.
  /// </summary>
  public static void SetWorkingDistanceForAllInFirstListToAnyInSecondList( List<WorldMapTile> FirstList, List<WorldMapTile> SecondList )
  {
    for (int firstIndex = 0; firstIndex < FirstList.Count; firstIndex++)
    {
      WorldMapTile tile1 = FirstList[firstIndex];
      tile1.WorkingDistance = -1;
      for (int secondIndex = 0; secondIndex < SecondList.Count; secondIndex++)
      {
        WorldMapTile tile2 = SecondList[secondIndex];
        int manhattanDistance = Mat.ManhattanDistance( tile1.WorldMapCoordinateCol, tile1.WorldMapCoordinateRow, tile2.WorldMapCoordinateCol, tile2.WorldMapCoordinateRow );
        if ( tile1.WorkingDistance == -1 ||
             tile1.WorkingDistance > manhattanDistance )
        {
          tile1.WorkingDistance = manhattanDistance;
        }
      }
    }
  }

  /// <summary>
  /// Both searches reuse this static list, clearing it at the start, so neither may be called from
  /// inside the other's evaluator.
  /// </summary>
  private static readonly List<WorldMapTile> tempList_GetDistanceToMapTileThatMeets = new List<WorldMapTile>();
  /// <summary>
  /// Returns a number representing the distance to the nearest tile that the specified delegate returns true for. If no such tile 
  /// exists within the specified max search distance, then the number passed in as the max search distance will be returned instead.
  /// 
  /// Distance is always manhattan distance. 
  /// </summary>
  public int GetDistanceToMapTileThatMeets(MapTileEvaluatorDelegate EvaluatorDelegate, int MaxDistanceToReturn)
  {
    // Walks outward breadth-first through neighbour links and returns the Manhattan distance of
    // the first tile that passes the evaluator or lies at MaxDistanceToReturn or beyond. This tile
    // is tested first, so a passing start returns 0; a null evaluator, or running out of connected
    // tiles, returns MaxDistanceToReturn.
    int result = MaxDistanceToReturn;
    if ( EvaluatorDelegate == null )
      return result;

    tempList_GetDistanceToMapTileThatMeets.Clear();
    tempList_GetDistanceToMapTileThatMeets.Add( this );
    for (int index = 0; index < tempList_GetDistanceToMapTileThatMeets.Count;index++)
    {
      WorldMapTile tileToTest = tempList_GetDistanceToMapTileThatMeets[index];
      
      //Manhattan it out, since we're not running a pathfinding version
      int distance = Mat.ManhattanDistance( this.WorldMapCoordinateCol, this.WorldMapCoordinateRow, tileToTest.WorldMapCoordinateCol, tileToTest.WorldMapCoordinateRow );

      if ( distance >= MaxDistanceToReturn ||
           EvaluatorDelegate.Invoke( tileToTest ) )
      {
        //If we found one that passes, or we've gone beyond our max search distance, then ditch out right away
        return distance;
      }
      
      Helper_AddNeighborToList( tileToTest.MapTileToNorth, tempList_GetDistanceToMapTileThatMeets );
      Helper_AddNeighborToList( tileToTest.MapTileToSouth, tempList_GetDistanceToMapTileThatMeets );
      Helper_AddNeighborToList( tileToTest.MapTileToEast, tempList_GetDistanceToMapTileThatMeets );
      Helper_AddNeighborToList( tileToTest.MapTileToWest, tempList_GetDistanceToMapTileThatMeets );
    }

    //Chances are we never found one... so exit out cleanly
    tempList_GetDistanceToMapTileThatMeets.Clear();

    return result;
  }
  /// <summary>
  /// Skips nulls and tiles already queued, so each tile is visited at most once; the linear
  /// Contains makes each add cost the length of the list.
  /// </summary>
  private static void Helper_AddNeighborToList(WorldMapTile Neighbor, List<WorldMapTile> List)
  {
    if (Neighbor == null)
      return;
    if (List.Contains(Neighbor))
      return;
    List.Add(Neighbor);
  }
  /// <summary>
  /// Returns the number of tiles within the specified distance that the specified delegate returns true for.
  /// 
  /// Distance is always manhattan distance. 
  /// </summary>
  public int GetNumberOfMapTilesWithinDistanceThatMeet(MapTileEvaluatorDelegate EvaluatorDelegate, int Distance)
  {
    // Counts passing tiles within Distance, this tile included. Tiles beyond Distance are queued
    // but neither counted nor expanded, so the walk stops at that border and only sees tiles
    // reachable through neighbour links inside it.
    int result = 0;
    if (EvaluatorDelegate == null)
      return result;

    tempList_GetDistanceToMapTileThatMeets.Clear();
    tempList_GetDistanceToMapTileThatMeets.Add(this);
    for (int index = 0; index < tempList_GetDistanceToMapTileThatMeets.Count; index++)
    {
      WorldMapTile tileToTest = tempList_GetDistanceToMapTileThatMeets[index];

      //Manhattan it out, since we're not running a pathfinding version
      int distance = Mat.ManhattanDistance(this.WorldMapCoordinateCol, this.WorldMapCoordinateRow, tileToTest.WorldMapCoordinateCol, tileToTest.WorldMapCoordinateRow);

      if ( distance > Distance )
      {
      }
      else
      {
        if (EvaluatorDelegate.Invoke(tileToTest))
        {
          result++;
        }

        Helper_AddNeighborToList( tileToTest.MapTileToNorth, tempList_GetDistanceToMapTileThatMeets );
        Helper_AddNeighborToList( tileToTest.MapTileToSouth, tempList_GetDistanceToMapTileThatMeets );
        Helper_AddNeighborToList( tileToTest.MapTileToEast, tempList_GetDistanceToMapTileThatMeets );
        Helper_AddNeighborToList( tileToTest.MapTileToWest, tempList_GetDistanceToMapTileThatMeets );
      }
    }

    tempList_GetDistanceToMapTileThatMeets.Clear();

    return result;
  }
  /// <summary>
  /// Four-way only, by reference against the stored neighbour links.
  /// </summary>
  public bool GetIsNeighborTo(WorldMapTile OtherTile)
  {
    if (OtherTile == null) return false;
    if ((object)MapTileToEast == (object)OtherTile) return true;
    if ((object)MapTileToWest == (object)OtherTile) return true;
    if ((object)MapTileToNorth == (object)OtherTile) return true;
    if ((object)MapTileToSouth == (object)OtherTile) return true;
    return false;
  }
  /// <summary>
  /// Translates to the pseudo-adjacency order without ordinals; any other value, such as Length,
  /// gives null.
  /// </summary>
  public WorldMapTile GetNeighborByDirection(FourDirection Direction)
  {
    int psuedoIndex;
    switch ( Direction )
    {
      case FourDirection.North: psuedoIndex = 0; break;
      case FourDirection.East:  psuedoIndex = 1; break;
      case FourDirection.South: psuedoIndex = 2; break;
      case FourDirection.West:  psuedoIndex = 3; break;
      default: return null;
    }
    return this.GetNeighborByPsuedoAdjacencyIndex(psuedoIndex, false);
  }
  /// <summary>
  /// Length is the no-match result for null or non-adjacent tiles.
  /// </summary>
  public FourDirection GetDirectionByNeighbor(WorldMapTile Neighbor)
  {
    if (Neighbor == null) return FourDirection.Length;
    if ((object)MapTileToNorth == (object)Neighbor) return FourDirection.North;
    if ((object)MapTileToEast == (object)Neighbor) return FourDirection.East;
    if ((object)MapTileToSouth == (object)Neighbor) return FourDirection.South;
    if ((object)MapTileToWest == (object)Neighbor) return FourDirection.West;
    return FourDirection.Length;
  }
  /// <summary>
  /// Eight entries with diagonals, four without, matching the index range
  /// GetNeighborByPsuedoAdjacencyIndex accepts.
  /// </summary>
  public static int GetPsuedoAdjacentListLength(bool AllowOrdinals)
  {
    return AllowOrdinals ? 8 : 4;
  }
  /// <summary>
  /// Indices 0 to 3 are the stored neighbours north, east, south, west; 4 to 7 look up north-east,
  /// south-east, south-west and north-west from the world only when ordinals are allowed, otherwise
  /// null, and any other index is null.
  /// </summary>
  public WorldMapTile GetNeighborByPsuedoAdjacencyIndex(int PsuedoIndex, bool AllowOrdinals)
  {
    switch ( PsuedoIndex )
    {
      case 0: return this.MapTileToNorth;
      case 1: return this.MapTileToEast;
      case 2: return this.MapTileToSouth;
      case 3: return this.MapTileToWest;
      case 4: return !AllowOrdinals ? null : World.Instance.FindMapTileAtWorldMapLocationInWorldMapCoordinates( this.WorldMapCoordinateCol + 1, this.WorldMapCoordinateRow - 1 );
      case 5: return !AllowOrdinals ? null : World.Instance.FindMapTileAtWorldMapLocationInWorldMapCoordinates( this.WorldMapCoordinateCol + 1, this.WorldMapCoordinateRow + 1 );
      case 6: return !AllowOrdinals ? null : World.Instance.FindMapTileAtWorldMapLocationInWorldMapCoordinates( this.WorldMapCoordinateCol - 1, this.WorldMapCoordinateRow + 1 );
      case 7: return !AllowOrdinals ? null : World.Instance.FindMapTileAtWorldMapLocationInWorldMapCoordinates( this.WorldMapCoordinateCol - 1, this.WorldMapCoordinateRow - 1 );
    }
    return null;
  }
  public bool GetEffectiveIsFriendlyToLocalPlayer()
  {
    return MutableOfficial.FactionOwnership == FactionOwnership.PlayerSquad;
  }

  /// <summary>
  /// Returns true if this is an adjacent map tile to the entity's current location
  /// </summary>
  public bool GetCanEntityMoveHereInOneTurn(GameEntity Entity, bool IsForAI = false)
  {
    if (Entity == null)
      return false;
    // Adjacency only; whether the tile can actually be entered is left to GetCanBeEnteredBy.
    return this.GetIsNeighborTo(Entity.GetMutable(IsForAI).CurrentMapTile);
  }

  public bool GetIsInFogOfWarShared(bool IsForAI)
  {
    // Any state other than CurrentVision counts as fog, NeverSeen included.
    return this.GetMutable(IsForAI).FogOfWarStateShared != FogOfWarState.CurrentVision;
  }
  public bool GetIsInFogOfWarByExo(bool IsForAI, int ExoIndex)
  {
    // ExoIndex must lie within the per-exo array.
    return this.GetMutable(IsForAI).FogOfWarStateByExo[ExoIndex] != FogOfWarState.CurrentVision;
  }

  public void PreloadAllImages()
  {
    //No need for this anymore in this engine, but leaving the method around for now since it might be important for other things and it's
    //just too much work to remove from every place I call it
  }

  public static int debug_GetCanBeEnteredBy_AllowedExecutionCount = -1;

  public void AddFloatingText( string Text, Color TextColor, float NonStandardDuration )
  {
    // Text appears at the tile centre in game units, on the floating-text GUI layer.
    Game.Instance.AddNonSimFloatingText(
      Text, this.CalculateCenterPoint(),
      BitmapFontType.SpaceExplorerColoredBlackOutline, 13, 2,
      NonStandardDuration,
      TextColor, DrawLayer.GUI_FloatingText, DrawIn.GameUnits);
  }
  public void AddFloatingText( string Text, Color TextColor )
  {
    // Default duration of 4.
    AddFloatingText( Text, TextColor, 4 );
  }
  
  public int GetManhattanTo(WorldMapTile Other)
  {
    // Grid distance: column gap plus row gap.
    return Mat.ManhattanDistance( this.GetWorldCoordinatesAsZenmevelPoint(), Other.GetWorldCoordinatesAsZenmevelPoint() );
  }
  public int GetManhattanTo(AIMutableGameEntityData EntityMutable)
  {
    return this.GetManhattanTo( EntityMutable.CurrentMapTile );
  }
  public bool GetShouldHaveExploratoryCrosshair()
  {
    // True for a never-seen tile that is not a ceiling tile and has at least one neighbour that
    // exists, has been seen and is not a ceiling tile, marking the edge of explored space. A
    // never-seen tile with only missing, never-seen or ceiling neighbours gets no crosshair.
    return
      MutableOfficial.FogOfWarStateShared == FogOfWarState.NeverSeen &&
        !MutableOfficial.TypeData.RenderCeilingInsteadOfFloor &&
        !((MapTileToEast == null ||
         MapTileToEast.MutableOfficial.FogOfWarStateShared == FogOfWarState.NeverSeen ||
         MapTileToEast.MutableOfficial.TypeData.RenderCeilingInsteadOfFloor) &&
        (MapTileToWest == null ||
         MapTileToWest.MutableOfficial.FogOfWarStateShared == FogOfWarState.NeverSeen ||
         MapTileToWest.MutableOfficial.TypeData.RenderCeilingInsteadOfFloor) &&
        (MapTileToNorth == null ||
         MapTileToNorth.MutableOfficial.FogOfWarStateShared == FogOfWarState.NeverSeen ||
         MapTileToNorth.MutableOfficial.TypeData.RenderCeilingInsteadOfFloor) &&
        (MapTileToSouth == null ||
         MapTileToSouth.MutableOfficial.FogOfWarStateShared == FogOfWarState.NeverSeen ||
         MapTileToSouth.MutableOfficial.TypeData.RenderCeilingInsteadOfFloor ));
  }
  #endregion
}
