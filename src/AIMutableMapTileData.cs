/*
 * Holds the changeable state of one map tile (owner, tile type data, fog of war, occupant, damage,
 * parent link) apart from the WorldMapTile it wraps, with IsForAI marking whether it is the copy
 * used for AI calculation. Other tiles and entities are reached through GetMutable(IsForAI), so a
 * copy works with the matching copies of its neighbors. AddEntityToTile is the main path: it moves
 * an entity in, unlinks the old tile and then applies the tile-switch rules through
 * Helper_DoActualTileSwitchLogic, which records each change through ActionReplay. CopyTo syncs one
 * copy into another, and the flood helpers run callbacks over tiles or occupants within a range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AIMutableMapTileData
{
    public WorldMapTile Tile; //we keep a reference to the original, immutable, world map tile
    /// <summary>
    /// True for the copy used in AI calculation; it selects which mutable copy of other tiles and
    /// entities this one reads and writes, and limits sounds, messages, camera moves and world
    /// removal to the non-AI copy.
    /// </summary>
    public bool IsForAI = false;

    public FactionOwnership FactionOwnership = FactionOwnership.None;

    public WorldMapTileTypeData TypeData = null;
    public FogOfWarState FogOfWarStateShared = FogOfWarState.NeverSeen;
    /// <summary>
    /// Fixed at four entries here; CopyTo copies it element by element up to this array's length,
    /// so a destination needs at least as many.
    /// </summary>
    public FogOfWarState[] FogOfWarStateByExo = new FogOfWarState[4];
    /// <summary>
    /// The single occupant; AddEntityToTile refuses a second one, and it is cleared only while it
    /// still points at the departing entity.
    /// </summary>
    public GameEntity EntityOnThisTile = null;
    /// <summary>
    /// This tile's own damage, used only while there is no parent tile; otherwise HealthLost reads
    /// and writes the parent's value.
    /// </summary>
    private int healthLost = 0;

    public ZenmevelPoint ParentTileOffset = ZenmevelPoint.ZeroZeroPoint; //this is added to the world map position to see where my parent tile is
    private WorldMapTile saved_ParentTile = null; //null means we haven't cached it yet

    public AIMutableMapTileData( WorldMapTile Tile, bool IsAICalculationVersion )
    {
        this.Tile = Tile;
        IsForAI = IsAICalculationVersion;
    }

    /// <summary>
    /// A normal move passes false for teleport, so twin teleport tiles can redirect the entity.
    /// </summary>
    public void AddEntityToTile( GameEntity Entity, MersenneTwister Random )
    {
        AddEntityToTile( Entity, Random, false ); //do this for normal movements
    }

    public void AddEntityToTile( GameEntity Entity, MersenneTwister Random, bool IsComingFromTeleport )
    {
        if ( Entity == null ) return;

        // An occupied tile rejects the move: it only logs and marks the tile's debug text, leaving
        // the entity where it was.
        if ( EntityOnThisTile != null )
        {
            //whoa, this shouldn't be possible! let's examine this!
            ZenmevelDebugging.ZenmevelDebugLog( "Tried to move " + Entity.TypeData.Name + " into tile that already has " + EntityOnThisTile.TypeData.Name + " on it! (" + IsForAI + ")", Verbosity.Displayed );
            Tile.DebugText = "bad move!";
            return;
        }

        // A teleport tile hands the entity to the first other empty tile of the same type in
        // AllMapTilesInPlay order, passing true so the arrival tile does not send it on again. If
        // no such tile exists, the loop ends and the entity lands here as normal.
        if ( TypeData.TeleportToTwinWhenAnyEntityStandsOnIt && !IsComingFromTeleport )
        {
            for ( int i = 0; i < World.Instance.AllMapTilesInPlay.Count; i++ )
            {
                WorldMapTile twinTile = World.Instance.AllMapTilesInPlay[i];
                AIMutableMapTileData MutableTile = twinTile.GetMutable( IsForAI );
                if ( MutableTile.TypeData.TileType != this.TypeData.TileType )
                    continue;
                if ( MutableTile.EntityOnThisTile != null )
                    continue;
                if ( twinTile.MapTilePrimaryKeyID == Tile.MapTilePrimaryKeyID )
                    continue;
                
                MutableTile.AddEntityToTile( Entity, Random, true );
                return;
            }
        }

        // Registers the entity in the world lists without duplicates; this also happens for the AI
        // copy, since the lists live on World.Instance.
        if ( !World.Instance.AllGameEntities.Contains( Entity ) )
            World.Instance.AllGameEntities.Add( Entity );
        if ( Entity.TypeData.Category == GameEntityCategory.Exo &&
             !World.Instance.AllExosOnMap.Contains( Entity ) )
            World.Instance.AllExosOnMap.Add( Entity );

        AIMutableGameEntityData MutableEntity = Entity.GetMutable( IsForAI );
        WorldMapTile oldTile = MutableEntity.CurrentMapTile;
        // The old tile is cleared only if it still records this entity, so a tile that already
        // holds someone else keeps its occupant.
        if ( oldTile != null )
        {
            AIMutableMapTileData oldMutableTile = oldTile.GetMutable( IsForAI );
            if ( oldMutableTile.EntityOnThisTile == Entity )
                oldMutableTile.EntityOnThisTile = null;
        }

        // Both sides of the link are set before any switch rule runs.
        EntityOnThisTile = Entity;
        MutableEntity.CurrentMapTile = Tile;

        //handle entity standing on switch them to something
        if ( this.TypeData.SwitchesToThisWhenAnyEntityStandingOnIt != WorldMapTileType.None )
            Helper_DoActualTileSwitchLogic( Tile, this.TypeData.SwitchesToThisWhenAnyEntityStandingOnIt, Entity, IsForAI, Random );

        //handle exo on switch them to something
        if ( Entity.TypeData.Category == GameEntityCategory.Exo )
        {
            if ( this.TypeData.SwitchesToThisWhenExoStandingOnIt != WorldMapTileType.None )
                Helper_DoActualTileSwitchLogic( Tile, this.TypeData.SwitchesToThisWhenExoStandingOnIt, Entity, IsForAI, Random );

            //check all neighbors now
            for ( int i = 0; i < WorldMapTile.GetPsuedoAdjacentListLength( false ); i++ )
            {
                WorldMapTile neighbor = Tile.GetNeighborByPsuedoAdjacencyIndex( i, false );
                if ( neighbor == null ) continue;
                AIMutableMapTileData MutableNeighbor = neighbor.GetMutable( IsForAI );
                if ( MutableNeighbor.TypeData.SwitchesToThisIfExoStandsNextToIt == WorldMapTileType.None ) continue;

                Helper_DoActualTileSwitchLogic( neighbor, MutableNeighbor.TypeData.SwitchesToThisIfExoStandsNextToIt, Entity, IsForAI, Random );
            }
        }

        // Any unit triggers neighbors that switch when a unit stands next to them; an exo whose
        // type is also a unit runs both neighbor passes.
        if ( Entity.TypeData.IsUnit )
        {
            for ( int i = 0; i < WorldMapTile.GetPsuedoAdjacentListLength( false ); i++ )
            {
                WorldMapTile neighbor = Tile.GetNeighborByPsuedoAdjacencyIndex( i, false );
                if ( neighbor == null ) continue;
                AIMutableMapTileData MutableNeighbor = neighbor.GetMutable( IsForAI );
                if ( MutableNeighbor.TypeData.SwitchesToThisIfAnyUnitStandsNextToIt == WorldMapTileType.None ) continue;

                Helper_DoActualTileSwitchLogic( neighbor, MutableNeighbor.TypeData.SwitchesToThisIfAnyUnitStandsNextToIt, Entity, IsForAI, Random );
            }
        }

        //handle the exo at spawnpoint thing
        if ( this.TypeData.SwitchesToThisWhenAllHaveExosStandingOnThem != WorldMapTileType.None && Entity.ExoPodID != -1 )
        {
            //first, see if they are all done
            bool allDone = false;
            // allDone turns true at the first tile of this type whose occupant is missing or has
            // an ExoPodID of -1, so the block below runs only when every tile of this type holds a
            // pod entity. Example: with three such tiles and two filled, the empty one sets
            // allDone and nothing switches; when the third is filled, the loop finishes with
            // allDone false.
            for ( int i = 0; i < World.Instance.AllMapTilesInPlay.Count; i++ )
            {
                WorldMapTile iterationTile = World.Instance.AllMapTilesInPlay[i];
                AIMutableMapTileData MutableIterationTile = iterationTile.GetMutable( IsForAI );
                if ( MutableIterationTile.TypeData.TileType != this.TypeData.TileType )
                    continue;
                bool hasExo = false;
                if ( MutableIterationTile.EntityOnThisTile != null )
                {
                    if ( MutableIterationTile.EntityOnThisTile.ExoPodID != -1 )
                        hasExo = true;
                }

                if ( hasExo )
                    continue;

                allDone = true;
                break;
            }

            if ( !allDone )
            {
                //find all tiles of this type, and convert them to the switch type
                WorldMapTileType selfType = TypeData.TileType;
                WorldMapTileType newType = TypeData.SwitchesToThisWhenAllHaveExosStandingOnThem;
                // selfType and newType are read once before this loop, so each pass compares with
                // and switches to the same pair, whatever the switches change meanwhile.
                for ( int i = 0; i < World.Instance.AllMapTilesInPlay.Count; i++ )
                {
                    WorldMapTile iterationTile = World.Instance.AllMapTilesInPlay[i];
                    AIMutableMapTileData MutableIterationTile = iterationTile.GetMutable( IsForAI );
                    if ( MutableIterationTile.TypeData.TileType != selfType )
                        continue;

                    Helper_DoActualTileSwitchLogic( iterationTile, newType, Entity, IsForAI, Random );
                }
            }
        }

        if (Entity.TypeData.ConvertsAllAdjacentFloorTilesToThis != WorldMapTileType.None)
        {
            bool soundShouldPlay = false;
            // Index -1 stands for this tile itself, so the entity's own tile is converted along
            // with its neighbors; only open-terrain tiles are touched.
            for (int i = -1; i < WorldMapTile.GetPsuedoAdjacentListLength(false); i++)
            {
                WorldMapTile neighbor = i == -1 ? Tile : Tile.GetNeighborByPsuedoAdjacencyIndex(i, false);
                if (neighbor == null) continue;
                AIMutableMapTileData MutableNeighbor = neighbor.GetMutable(IsForAI);
                if ( !MutableNeighbor.TypeData.IsOpenTerrain )
                    continue;

                Helper_DoActualTileSwitchLogic(neighbor, Entity.TypeData.ConvertsAllAdjacentFloorTilesToThis, Entity, IsForAI, Random);
                soundShouldPlay = true;
            }

            // The voice line needs the non-AI copy, at least one converted tile, ElectricFloor as
            // the type and a roll above 50. The roll uses Configuration.PermanentRandom, not the
            // Random passed in, so it draws nothing from that generator.
            if ( !IsForAI && soundShouldPlay )
            {
                WorldMapTileType type = Entity.TypeData.ConvertsAllAdjacentFloorTilesToThis;
                if ( type == WorldMapTileType.ElectricFloor )
                {
                    if ( Configuration.PermanentRandom.Next( 0, 100 ) > 50 )
                        Game.Instance.QueueRandomSoundBlocking( 0, 0.15f, SoundType.VoiceLoud, 2, Configuration.VOICE_ROBOT_ELECTRIFIES );
                }
            }
        }

        if (Entity.TypeData.SwitchesFormerTilesToThis != WorldMapTileType.None)
        {
            // Converts the tile just left, if there was one and it is open terrain.
            if ( oldTile != null &&
                 oldTile.GetMutable(IsForAI).TypeData.IsOpenTerrain )
                Helper_DoActualTileSwitchLogic(oldTile, Entity.TypeData.SwitchesFormerTilesToThis, Entity, IsForAI, Random);
        }

        if (Entity.TypeData.GetsLockedIntoDirectionOfMovement && oldTile != null)
        {
            // Stores the direction from the old tile to this one; on a first placement with no old
            // tile, the lock is left unchanged.
            MutableEntity.CanOnlyMoveInXDirection = oldTile.GetDirectionByNeighbor(Tile);
        }

        if ( Entity.TypeData.Category == GameEntityCategory.Exo ||
             Entity.TypeData.ClampsSightRangeOfNearbyExos ) //recalculate exo best vision if needed
            World.Instance.UpdateScouting( IsForAI );

        // After a teleport, the camera follows the entity only in the non-AI copy and only when it
        // is the locally selected one; this runs in the recursive call that placed it on the twin.
        if ( IsComingFromTeleport && !IsForAI )
        {
            if ( World.Instance.LocalSelectedEntityID == Entity.PrimaryKeyID )
                Game.Instance.CenterViewportOn( Tile.CalculateCenterPoint().X, Tile.CalculateCenterPoint().Y );
        }
    }

    /// <summary>
    /// Switches one tile to NewType in the copy chosen by IsForAI. Messages, sound and debris come
    /// only from the non-AI copy, and they read the tile's type data before the switch call.
    /// </summary>
    private static void Helper_DoActualTileSwitchLogic( WorldMapTile Tile, WorldMapTileType NewType, GameEntity CausedByEntity, bool IsForAI, MersenneTwister Random )
    {
        AIMutableMapTileData MutableTile = Tile.GetMutable( IsForAI );

        // Messages need the tile to be in current vision, and the door sound plays only together
        // with a local message.
        if ( !IsForAI && MutableTile.FogOfWarStateShared == FogOfWarState.CurrentVision )
        {
            if ( MutableTile.TypeData.LocalMessageWhenConvertingToType != null )
            {
                ZenmevelGUIManager.Instance.AddLocalMessage( MutableTile.TypeData.LocalMessageWhenConvertingToType, ColorMath.White );
                if ( MutableTile.TypeData.IsDoor )
                    Game.Instance.PlaySound( "OpenDoor", SoundType.GeneralSound );
            }
            // Floating text also needs a causing entity.
            if ( MutableTile.TypeData.FloatingMessageWhenConvertingToType != null && CausedByEntity != null )
            {
                Tile.AddFloatingText( MutableTile.TypeData.FloatingMessageWhenConvertingToType, ColorMath.White );
            }
        }

        // Debris needs the tile to have been seen at least once rather than be in current vision,
        // and it uses the image of the type read before the switch.
        if ( (MutableTile.TypeData.IsDoor || MutableTile.TypeData.CanOverridingBeEnteredByRobot) && !MutableTile.IsForAI && MutableTile.FogOfWarStateShared != FogOfWarState.NeverSeen )
            Game.Instance.DoStandardDebrisDropSplitInHalf( MutableTile.Tile.MapTileRectangleInWorldCoordinates.CalculateCenterPoint(), MutableTile.TypeData.ObjectImage, true, 0 );

        // The actual type change goes through ActionReplay, carrying the tile's current
        // FactionOwnership.
        ActionReplay.SwitchTileType( Tile, NewType, CausedByEntity, MutableTile.FactionOwnership, MutableTile.IsForAI, false, FactionOwnership.None, GameEntityType.None, false, false, Random );

        // This check runs after the switch call and reads TypeData from the same mutable object
        // again.
        if (MutableTile.TypeData.GrantsRandomPartToEntityTriggeringTypeSwitchToThis != SystemModuleRarity.None)
        {
            // Only the non-AI copy outside a multiplayer client queues the part grant.
            if (!IsForAI && Game.Instance.ProcessMode != ProcessMode.MultiplayerClient)
            {
                QueuedAbilityUse AbilityUse = QueuedAbilityUse.Create(AbilityType.GrantRandomSystemPart);
                // The ability packs its data into generic fields: IntMagnitude holds the entity's
                // key, or -1 when no entity caused the switch; OriginPoint.Y holds the rarity;
                // TargetPoint.X holds the mission's type during a mission.
                AbilityUse.IntMagnitude = CausedByEntity == null ? -1 : CausedByEntity.PrimaryKeyID;
                AbilityUse.OriginPoint.Y = (int)MutableTile.TypeData.GrantsRandomPartToEntityTriggeringTypeSwitchToThis;
                AbilityUse.RelatedBool = true;//it's a tile generated part, not an ability based one

                if (World.Instance.GetIsInMission())
                {
                    // If the mission node lookup returns null, TargetPoint.X keeps whatever Create
                    // gave it.
                    CityMapNode mission = World.Instance.FindCityMapNodeByID(World.Instance.MissionFromCityMapNodeID);
                    if ( mission != null )
                        AbilityUse.TargetPoint.X = (int)(mission.TypeData.Type);
                }

                Game.Instance.QueueAbilityUse(AbilityUse);
            }
        }
    }

    /// <summary>
    /// Unlinks the entity from the tile its mutable data points to and from this tile, each only if
    /// that tile still holds it, then clears the entity's tile. Only the non-AI copy removes the
    /// entity from World; the AI copy just takes it off the map.
    /// </summary>
    public void RemoveEntityFromGame( GameEntity Entity )
    {
        AIMutableGameEntityData MutableEntity = Entity.GetMutable( IsForAI );
        if ( MutableEntity.CurrentMapTile != null )
        {
            AIMutableMapTileData OldTileData = MutableEntity.CurrentMapTile.GetMutable( IsForAI );
            if ( OldTileData.EntityOnThisTile == Entity ) //when we clear it, make sure the old one's not left thinking it's there
                OldTileData.EntityOnThisTile = null;
        }
        if ( EntityOnThisTile == Entity )
            EntityOnThisTile = null;
        MutableEntity.CurrentMapTile = null;

        if ( Entity.TypeData.ClampsSightRangeOfNearbyExos ) //recalculate exo best vision if needed
            World.Instance.UpdateScouting( IsForAI );

        if ( !IsForAI )
            World.Instance.RemoveEntityFromGame( Entity );
    }
    /// <summary>
    /// Manhattan distance in world coordinates, or -1 when either tile is missing. Example: (2,3)
    /// to (5,1) gives 3 + 2 = 5.
    /// </summary>
    public int GetManhattanTo( WorldMapTile OtherTile )
    {
        if ( Tile == null || OtherTile == null )
            return -1;

        return Mat.ManhattanDistance( Tile.GetWorldCoordinatesAsZenmevelPoint(), OtherTile.GetWorldCoordinatesAsZenmevelPoint() );
    }

    /// <summary>
    /// Measures to the tile the entity stands on in this copy; returns -1 when the entity is null
    /// or off the map.
    /// </summary>
    public int GetManhattanTo( GameEntity OtherEntity )
    {
        if ( Tile == null || OtherEntity == null )
            return -1;
        AIMutableGameEntityData MutableOtherEntity = OtherEntity.GetMutable( IsForAI );
        if ( MutableOtherEntity.CurrentMapTile == null )
            return -1;

        return Mat.ManhattanDistance( Tile.GetWorldCoordinatesAsZenmevelPoint(), MutableOtherEntity.CurrentMapTile.GetWorldCoordinatesAsZenmevelPoint() );
    }

    /// <summary>
    /// FactionOwnership is always copied, and everything else only with CopyEverything. Tile and
    /// IsForAI are never copied, and the occupant and cached parent are shared references rather
    /// than copied objects.
    /// </summary>
    public void CopyTo( AIMutableMapTileData Dest, bool CopyEverything )
    {
        Dest.FactionOwnership = this.FactionOwnership;

        if ( !CopyEverything ) return;

        Dest.healthLost = this.healthLost;
        Dest.TypeData = this.TypeData;
        Dest.FogOfWarStateShared = this.FogOfWarStateShared;
        // Loops over this array's length, so Dest's array must be at least as long.
        for ( int i = 0; i < this.FogOfWarStateByExo.Length; i++ )
        {
            Dest.FogOfWarStateByExo[i] = this.FogOfWarStateByExo[i];
        }
        Dest.ParentTileOffset = this.ParentTileOffset;
        Dest.saved_ParentTile = this.saved_ParentTile;
        Dest.EntityOnThisTile = this.EntityOnThisTile;
    }

    /// <summary>
    /// True only when an entity stands here, its owner in this copy differs from Ownership, and, if
    /// RequireVisible, it has no invisibility of any kind.
    /// </summary>
    public bool GetHasEntityNotOfFactionOwnership(FactionOwnership Ownership, bool RequireVisible)
    {
        if (this.EntityOnThisTile == null) return false;

        AIMutableGameEntityData Entity = EntityOnThisTile.GetMutable(IsForAI);
        if (Entity.FactionOwnership == Ownership)
            return false;

        if (RequireVisible && Entity.GetHasInvisibilityOfAnyKind())
            return false;

        return true;
    }

    /// <summary>
    /// A child tile's damage lives on its parent, so all tiles sharing a parent read and write one
    /// value. If the parent has a parent of its own, the call follows that chain.
    /// </summary>
    public int HealthLost
    {
        get
        {
            if ( ParentTile != null ) return ParentTile.GetMutable( IsForAI ).HealthLost;
            else return healthLost;
        }
        set
        {
            if ( ParentTile != null ) 
            {
                ParentTile.GetMutable( IsForAI ).HealthLost = value;
                return;
            }
            this.healthLost = value;
        }
    }

    /// <summary>
    /// Scales the type's MaxHealth by the world's tile health multiplier and rounds it: 8 with a
    /// multiplier of 1.3 gives 10.4, so 10.
    /// </summary>
    public int CalculateMaxHealth()
    {
        int maxHealth = TypeData.MaxHealth;
        maxHealth = Mathf.RoundToInt( maxHealth * World.Instance.CurrentTileHealthMultiplier );
        return maxHealth;
    }

    /// <summary>
    /// Never below zero: a max of 10 with 14 lost gives 0 rather than -4.
    /// </summary>
    public int CalculateCurrentHealth()
    {
        int health = CalculateMaxHealth() - HealthLost;
        if ( health < 0 ) health = 0;
        return health;
    }

    /// <summary>
    /// Returns -1 when no exo stands here.
    /// </summary>
    public int GetExoIndexOnThisTile()
    {
        GameEntity entity = GetExoOnThisTile();
        if ( entity != null )
            return entity.GetExoIndex();
        return -1;
    }

    public GameEntity GetExoOnThisTile()
    {
        if ( EntityOnThisTile != null )
        {
            if ( EntityOnThisTile.TypeData.Category == GameEntityCategory.Exo )
                return EntityOnThisTile;
        }
        return null;
    }

    /// <summary>
    /// A zero offset means no parent. The lookup is cached on first use, but a lookup that returns
    /// null is not cached and is retried on every read.
    /// </summary>
    public WorldMapTile ParentTile
    {
        get
        {
            if ( ParentTileOffset == ZenmevelPoint.ZeroZeroPoint ) return null;
            if ( saved_ParentTile == null )
                saved_ParentTile = World.Instance.FindMapTileAtWorldMapLocationInWorldMapCoordinates( Tile.WorldMapCoordinateCol + ParentTileOffset.X, Tile.WorldMapCoordinateRow + ParentTileOffset.Y );
            return saved_ParentTile;
        }
    }

    /// <summary>
    /// Clears both the offset and the cache, so ParentTile returns null and HealthLost uses this
    /// tile's own field again.
    /// </summary>
    public void CeaseBeingChildTile()
    {
        saved_ParentTile = null;
        ParentTileOffset = ZenmevelPoint.ZeroZeroPoint;
    }

    /// <summary>
    /// Marks each hostile, AI-driven entity within Range as alerted, only once; friendly, already
    /// alerted and AI-less entities are skipped. The flag is set on the entity itself rather than
    /// per copy, and the welcome voice plays only in the non-AI copy, with the loud boss line for
    /// boss enemies.
    /// </summary>
    public void AlertAllInRange(int Range)
    {
        PerformLogicOnEachEntityInFlood( Range, delegate( GameEntity entity)
        {
            if (entity.GetEffectiveIsFriendlyToPlayerTeam(IsForAI)) return;

            if (entity.HasEverBeenAlerted) return;

            if (entity.TypeData.DoesNotHaveAI) return;

            entity.HasEverBeenAlerted = true;

            if (!IsForAI)
            {
                if (entity.TypeData.Category == GameEntityCategory.BossEnemy)
                {
                    Game.Instance.QueueRandomSoundBlocking(0, 0.75f, SoundType.VoiceLoud, 2, Configuration.VOICE_BOSS_WELCOME);
                }
                else
                    Game.Instance.QueueRandomSoundBlocking( 0, 0.75f, SoundType.VoiceNormal, 2, Configuration.VOICE_ROBOT_WELCOME );
            }
        } );
    }

    /// <summary>
    /// Shared by both flood methods to hold a copy of the working result while callbacks run;
    /// callbacks must not start another flood, which would clear it mid-loop.
    /// </summary>
    private static readonly List<WorldMapTile> tempList_PerformLogicOnEachTileInFlood = new List<WorldMapTile>();

    public void PerformLogicOnEachEntityInFlood( int Range, GameEntityProcessorDelegate LogicToPerformOnEachEntity )
    {
        tempList_PerformLogicOnEachTileInFlood.Clear();

        // The working result is copied out and released before any callback runs, so callbacks run
        // with that usage slot already freed.
        List<WorldMapTile> result = World.Instance.FillWorkingTilesInRange(null, Tile, IsForAI, Range, false, false, true, null, WorkingTilesInRangeUsage.Tile_PerformLogicOnEachEntityInFlood);
        tempList_PerformLogicOnEachTileInFlood.AddRange(result);
        World.Instance.ReleaseWorkingTilesResult(WorkingTilesInRangeUsage.Tile_PerformLogicOnEachEntityInFlood);

        for ( int i = 0; i < tempList_PerformLogicOnEachTileInFlood.Count; i++ )
        {
            // Empty tiles are skipped, so the callback gets only occupants.
            GameEntity entity = tempList_PerformLogicOnEachTileInFlood[i].GetMutable( IsForAI ).EntityOnThisTile;
            if ( entity == null ) continue;

            LogicToPerformOnEachEntity.Invoke( entity );
        }

        tempList_PerformLogicOnEachTileInFlood.Clear();
    }

    /// <summary>
    /// Runs the same flood as above, but hands every tile to the callback, occupied or not, under
    /// its own usage key.
    /// </summary>
    public void PerformLogicOnEachTileInFlood( int Range, ProcessTileDelegate LogicToPerformOnEachTile )
    {
        tempList_PerformLogicOnEachTileInFlood.Clear();

        List<WorldMapTile> result = World.Instance.FillWorkingTilesInRange(null, Tile, IsForAI, Range, false, false, true, null, WorkingTilesInRangeUsage.Tile_PerformLogicOnEachTileInFlood);
        tempList_PerformLogicOnEachTileInFlood.AddRange(result);
        World.Instance.ReleaseWorkingTilesResult(WorkingTilesInRangeUsage.Tile_PerformLogicOnEachTileInFlood);

        for ( int i = 0; i < tempList_PerformLogicOnEachTileInFlood.Count; i++ )
            LogicToPerformOnEachTile.Invoke( tempList_PerformLogicOnEachTileInFlood[i] );

        tempList_PerformLogicOnEachTileInFlood.Clear();
    }

    /// <summary>
    /// Attack power comes from the tile type, scaled by the wrapped WorldMapTile's
    /// PercentPowerMultiplier.
    /// </summary>
    public int GetEffectiveAttackPower()
    {
        float percentPower = Tile.PercentPowerMultiplier;

        return TypeData.GetEffectiveAttackPower( percentPower );
    }
}
