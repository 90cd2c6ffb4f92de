/*
 * Represents one game entity on the world map, such as a unit, token or exo. Each entity has a
 * per-type data record, a stable primary key, a list of systems aligned one-to-one with the type's
 * system slots, and two mutable state copies: an official one and a separate one for AI use.
 * Creation always ends in CreateNewWithExistingID, which builds the entity through the private
 * constructor and fills its slots. SerializeTo and DeserializeFrom must write and read the same
 * field order. RenderOnWorldMap draws the entity and its overlays from the official state, the
 * active action replay and the local selection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameEntity
{
  /// <summary>
  /// Besides setting how many slices the health bar has, this value is reused across rendering as a
  /// 64-unit upward offset from the draw point to the sprite's visual center. Changing it moves
  /// sprites, arrows and threat lines as well as changing the bar's resolution.
  /// </summary>
  public const int HEALTH_BAR_SLICE_COUNT = 64;
  /// <summary>
  /// Roughly one third of the 64 slices (64 / 3 = 21.3, truncated to 21).
  /// </summary>
  public const int HEALTH_BAR_SLICE_RED_THRESHOLD = 21;
  /// <summary>
  /// Roughly two thirds of the 64 slices (128 / 3 = 42.7, truncated to 42).
  /// </summary>
  public const int HEALTH_BAR_SLICE_YELLOW_THRESHOLD = 42;

  public GameEntityTypeData TypeData;
  /// <summary>
  /// Set only in the constructor. DeserializeFrom also pushes the world's global last-ID counter up
  /// to this value.
  /// </summary>
  public readonly int PrimaryKeyID;

  /// <summary>
  /// Joins entries with a newline, and adds no leading separator when the text is empty. For
  /// example, "" plus "A" gives "A", and adding "B" then gives "A\nB".
  /// </summary>
  public void AddToExtraHoverText(string Text)
    {
    if (ExtraHoverText != "")
      ExtraHoverText += "\n";
    ExtraHoverText += Text;
    }

  public GameEntityTypeData GetBaseTypeData()
    {
    return TypeData;
    }



  /// <summary>
  /// Picks one of the two state copies. The official copy feeds rendering, serialization and
  /// logging. The AI copy is kept separate and is refreshed from the official one through CopyTo,
  /// or through CopyAllMutableFromOfficialToForAI, which also refreshes the systems.
  /// </summary>
  public AIMutableGameEntityData GetMutable(bool IsAIVersion = false)
    {
    if (IsAIVersion)
      return this.MutableForAI;
    else
      return this.MutableOfficial;
    }


  /// <summary>
  /// Both copies are created in the constructor, so neither is null once an entity exists.
  /// </summary>
  private AIMutableGameEntityData MutableForAI = null;
  private AIMutableGameEntityData MutableOfficial = null;

  //the id when it isn't directly on a map tile, i.e. to what tile is it traveling if in transit on a plane
  //this is only ever set by the server, and only for passing back and forth to clients for lining up animations
  public int TargetWorldMapTilePrimaryKeyID = -1;

  public string ExtraHoverText = "";

  /// <summary>
  /// -1 means no pod. GetExoIndex and exo creation both look the pod up by this ID.
  /// </summary>
  public int ExoPodID = -1;

  //this must always be the same size as TypeData.SystemSlots, with one=>one matching collection
  //null entries are acceptable
  public readonly List<EntitySystem> Systems = new List<EntitySystem>();

  //this is used when game entities do something facing-relative
  public float FacingDegreesOfLastOfficialAction = 0f;

  /// <summary>
  /// Saved and loaded by SerializeTo/DeserializeFrom.
  /// </summary>
  public bool HasEverBeenAlerted = false;

  //this is used to flag units that have been summoned
  public bool IsSummonedEnemyUnit = false;

  //this is only used server-side, when determining when to automatically end the turn
  public int ServerSideRobotActionsAvailable = 0;

  //this is used when a unit is about to be undone, so that things like pending spot destruction animations do not go off yet
  public bool HasEntityBeenUndone = false;

  public WorldMapTile FakeCurrentMapTile = null;

  //invisible - server authoritative and checked by server, not sent to clients
  public bool DoPreemptiveFadeoutDueToDetectedDeath = false;
  public bool DoPreemptiveStopSimAndRenderDueToDetectedDeath = false;

  public string WarningText = null;

  /// <summary>
  /// RenderOnWorldMap draws this at the draw point when it is neither null nor empty.
  /// </summary>
  public string DebugText = null;

  /// <summary>
  /// RenderOnWorldMap uses this, through GetSystemFrom, to pick which system of the selected
  /// attacker is used for the damage prediction on the hovered target.
  /// </summary>
  public RingMenuItemType LastRingMenuItemType = RingMenuItemType.UseSystem1;

  /// <summary>
  /// Remembers whether the last render found the entity invisible. The "appear" and "disappear"
  /// text and voice therefore play once per transition, not on every frame.
  /// </summary>
  private bool wasInvisibleNonSim = false;

  /// <summary>
  /// Stays false until the first RenderOnWorldMap call. An entity that is already invisible on its
  /// very first render then hides silently instead of announcing that it disappeared.
  /// </summary>
  private bool hasRunFrame = false;
  //this can't be serialized or still live while loaded from serialize because of how thrashing the order of log events can get, but it is important locally
  public bool iHaveAlreadyLoggedMyDeath = false;

  //this is on the non-sim since we shouldn't need to save this for a replay later
  private float accumulatedOnMovementSeconds = 0f;

  #region construction
  /// <summary>
  /// Private; use the factory methods or DeserializeFrom. Type data is looked up by the enum's
  /// integer value. Systems receives one null per slot, so callers can assign by slot index. If the
  /// lookup yields null, Systems stays empty and no images are preloaded.
  /// </summary>
  private GameEntity( int PrimaryKeyID, GameEntityType Type )
    {
    this.PrimaryKeyID = PrimaryKeyID;
    this.TypeData = GameEntityTypeData.Lookup[(int)Type];

    MutableForAI = new AIMutableGameEntityData( this, true );
    MutableOfficial = new AIMutableGameEntityData( this, false );

    if ( this.TypeData != null )
      {
      for ( int i = 0; i < TypeData.SystemSlots.Count; i++ )
        {
        Systems.Add( null ); //this will be added to later, and we want the elements to exist so we can tell what exists and what doesn't
        }

      //we don't need to mark these for removal or anything; they'll get removed with all the rest of the textures at need
      TypeData.PreloadAllImages();
      }
    }

  /// <summary>
  /// Server-side creation. Throws on a multiplayer client, takes a fresh ID from World, and
  /// delegates to CreateNewWithExistingID with no system IDs. It then fills the slots: a non-exo
  /// gets a new system for each slot that has a default type, while an exo gets its systems from
  /// its pod by index. If the pod ID is -1 or the pod isn't found, the exo's slots stay null.
  /// </summary>
  public static GameEntity CreateNewOnServerOnly( GameEntityType Type, WorldMapTile Tile, FactionOwnership Ownership, int ExoPodID, bool IsForAI, MersenneTwister Random )
    {
    if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient )
      throw new Exception( "CreateNewOnServerOnly called on client!" );

    GameEntity returnThis = CreateNewWithExistingID( World.Instance.GetNextGameEntityPrimaryKeyID(), null, Type, Tile,
      Ownership, IsForAI, Random );
    // Assigned only after CreateNewWithExistingID returns, so the tile placement inside it still
    // sees ExoPodID as -1.
    returnThis.ExoPodID = ExoPodID;

    if ( returnThis.TypeData.Category != GameEntityCategory.Exo )
      {
      for ( int i = 0; i < returnThis.TypeData.SystemSlots.Count; i++ )
        {
        EntitySystemSlot systemSlot = returnThis.TypeData.SystemSlots[ i ];
        // Slots with no default type stay null, which keeps Systems aligned with SystemSlots.
        if ( systemSlot.DefaultSystemType == EntitySystemType.None ) //this is an empty slot
          continue;

        EntitySystemType enumValue = systemSlot.DefaultSystemType;

        returnThis.Systems[ i ] = EntitySystem.CreateNewOnServerOnly( enumValue, returnThis );
        }
      }
    else
      {
      //for exo pods, we need to copy the systems over from the pod
      if ( returnThis.ExoPodID != -1 )
        {
        ExoPod pod = World.Instance.FindExoPodByID( returnThis.ExoPodID );
        if ( pod != null )
          {
          // Bounded by both counts. For example, a pod with 5 systems and an exo type with 4 slots
          // fills indexes 0 through 3 only. Null pod entries leave that slot null.
          for ( int i = 0; i < pod.Systems.Count && i < returnThis.Systems.Count; i++ )
            {
            EntitySystem systemOnPod = pod.Systems[ i ];
            if ( systemOnPod == null )
              continue;

            returnThis.Systems[ i ] = systemOnPod.GetDeepCopyFor( returnThis );
            }
          }
        }
      }

    return returnThis;
    }

  /// <summary>
  /// Shared construction path, used for brand-new server IDs and for IDs that already exist. The
  /// ownership and the tile placement go to the copy chosen by IsForAI. Attack and action counters
  /// are reset to the type's starting values. When the official copy is being built, it is then
  /// mirrored into the AI copy; when IsForAI is true, the official copy keeps its constructor
  /// defaults.
  /// </summary>
  public static GameEntity CreateNewWithExistingID( int EntityID, List<int> SystemIDs, GameEntityType Type,
    WorldMapTile Tile, FactionOwnership Ownership, bool IsForAI, MersenneTwister Random )
    {
    GameEntity returnThis = new GameEntity( EntityID, Type );
    AIMutableGameEntityData mutable = returnThis.GetMutable( IsForAI );
    mutable.FactionOwnership = Ownership;

    // The tile's mutable copy is chosen with the same IsForAI flag, so AI placement never touches
    // the official tile state.
    if ( Tile != null )
      Tile.GetMutable( IsForAI ).AddEntityToTile( returnThis, Random );

    if ( SystemIDs != null )
      {
      // IDs are positional, not packed. With slots [Gun, None, Shield] and IDs [10, 11, 12], the
      // gun gets 10, slot 1 stays null and ID 11 is ignored, and the shield gets 12. Slots past
      // the end of SystemIDs stay null.
      for ( int i = 0; i < returnThis.TypeData.SystemSlots.Count && i < SystemIDs.Count; i++ )
        {
        EntitySystemSlot systemSlot = returnThis.TypeData.SystemSlots[ i ];
        if ( systemSlot.DefaultSystemType == EntitySystemType.None ) //this is an empty slot
          continue;

        EntitySystemType enumValue = systemSlot.DefaultSystemType;

        returnThis.Systems[ i ] = EntitySystem.CreateNewWithExistingID( SystemIDs[ i ], enumValue, returnThis );
        }
      }

    mutable.NumberOfAttacksMade = returnThis.TypeData.StartingNumberOfAttacksMade;
    mutable.NumberOfActionsTaken = 0;
    // Runs after the counters are set, so the AI copy receives the reset counts too.
    if ( !IsForAI )
      returnThis.MutableOfficial.CopyTo( returnThis.MutableForAI );

    return returnThis;
    }
  #endregion

  #region serialization


  /// <summary>
  /// Writes only the official state, never the AI copy. The field order must match DeserializeFrom
  /// exactly: core fields, then the mission-effect count and each effect, then the slot count, with
  /// a 0/1 presence flag per slot followed by that system's data when the flag is 1.
  /// </summary>
  public void SerializeTo(ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork)
	{
		Buffer.AddItem((int)this.TypeData.Type).AddItem(this.PrimaryKeyID).AddItem((int)this.MutableOfficial.FactionOwnership).AddItem(this.MutableOfficial.HealthLost).AddItem(this.TargetWorldMapTilePrimaryKeyID).AddItem(this.ExtraHoverText).AddItem(this.ExoPodID).AddItem(this.MutableOfficial.ForcedAlertBySentry).AddItem(this.HasEverBeenAlerted).AddItem(this.FacingDegreesOfLastOfficialAction).AddItem(this.MutableOfficial.NumberOfAttacksMade).AddItem(this.MutableOfficial.NumberOfActionsTaken).AddItem(this.MutableOfficial.SpentStealthTurns).AddItem(this.MutableOfficial.SpentHackingPoints).AddItem(this.MutableOfficial.SpentSentryTurretPoints).AddItem(this.MutableOfficial.SpentMineLayerPoints).AddItem(this.MutableOfficial.MissionEffectsAdded);
		// The writer always emits these newer fields. The reader accepts older streams that lack
		// them by checking the world version.
		Buffer.AddItem(this.MutableOfficial.CurrentlyInStealth).AddItem(this.MutableOfficial.ParalysisTimeRemaining).AddItem((int)this.MutableOfficial.CanOnlyMoveInXDirection).AddItem(this.MutableOfficial.RobotOnly_RobotStealthTimeLeft).AddItem(this.MutableOfficial.SpentVirusPoints).AddItem(this.MutableOfficial.BrokeStealthLastTurn).AddItem(this.MutableOfficial.DamageTakenThatIsEligibleForRegen).AddItem(this.IsSummonedEnemyUnit);
		Buffer.AddItem(this.MutableOfficial.EffectsAppliedForDurationOfMission.Count);
		for (int index = 0; index < this.MutableOfficial.EffectsAppliedForDurationOfMission.Count; ++index)
			this.MutableOfficial.EffectsAppliedForDurationOfMission[index].SerializeTo(Buffer, IsForSendingOverNetwork);
		// The slot count is written even for empty slots. The 0 flag lets the reader keep each
		// system at its original index.
		Buffer.AddItem(this.Systems.Count);
		for (int index = 0; index < this.Systems.Count; ++index)
		{
			if (this.Systems[index] == null)
				Buffer.AddItem(0);
			else
			{
				Buffer.AddItem(1);
				this.Systems[index].SerializeTo(Buffer, IsForSendingOverNetwork);
			}
		}
	}

  /// <summary>
  /// Reads type and ID first, because the constructor needs them and sizes Systems from the current
  /// type data, which may differ from the slot count that was saved. All later reads must follow
  /// the write order in SerializeTo. Only the official copy is filled here; the AI copy keeps its
  /// constructor defaults.
  /// </summary>
  public static GameEntity DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion)
	{
		GameEntityType type = (GameEntityType) InputBuffer.ReadInt32();
		int primaryKeyID = InputBuffer.ReadInt32();
		GameEntity returnThis = new GameEntity(primaryKeyID, type);
		returnThis.MutableOfficial.FactionOwnership = (FactionOwnership) InputBuffer.ReadInt32();
		returnThis.MutableOfficial.HealthLost = InputBuffer.ReadInt32();
		returnThis.TargetWorldMapTilePrimaryKeyID = InputBuffer.ReadInt32();
		returnThis.ExtraHoverText = InputBuffer.ReadString();
		returnThis.ExoPodID = InputBuffer.ReadInt32();
		returnThis.MutableOfficial.ForcedAlertBySentry = InputBuffer.ReadBool();
		returnThis.HasEverBeenAlerted = InputBuffer.ReadBool();
		returnThis.FacingDegreesOfLastOfficialAction = InputBuffer.ReadFloat();
		returnThis.MutableOfficial.NumberOfAttacksMade = InputBuffer.ReadInt32();
		returnThis.MutableOfficial.NumberOfActionsTaken = InputBuffer.ReadInt32();
		returnThis.MutableOfficial.SpentStealthTurns = InputBuffer.ReadInt32();
		returnThis.MutableOfficial.SpentHackingPoints = InputBuffer.ReadInt32();
		returnThis.MutableOfficial.SpentSentryTurretPoints = InputBuffer.ReadInt32();
		returnThis.MutableOfficial.SpentMineLayerPoints = InputBuffer.ReadInt32();
		returnThis.MutableOfficial.MissionEffectsAdded = InputBuffer.ReadInt32();
		returnThis.MutableOfficial.CurrentlyInStealth = InputBuffer.ReadBool();
		returnThis.MutableOfficial.ParalysisTimeRemaining = InputBuffer.ReadInt32();
		returnThis.MutableOfficial.CanOnlyMoveInXDirection = (FourDirection) InputBuffer.ReadInt32();
		returnThis.MutableOfficial.RobotOnly_RobotStealthTimeLeft = InputBuffer.ReadInt32();
		returnThis.MutableOfficial.SpentVirusPoints = InputBuffer.ReadInt32();
		// Fields added later are read only when the saved world is at or past the version that
		// introduced them. For older data they keep their defaults.
		if (DeserializingWorldVersion >= WorldSerializationVersion.BrokeStealthLastTurn)
			returnThis.MutableOfficial.BrokeStealthLastTurn = InputBuffer.ReadBool();
		if (DeserializingWorldVersion >= WorldSerializationVersion.AddedTokenHP)
			returnThis.MutableOfficial.DamageTakenThatIsEligibleForRegen = InputBuffer.ReadInt32();
		if (DeserializingWorldVersion >= WorldSerializationVersion.IsSummonedEnemyUnit)
			returnThis.IsSummonedEnemyUnit = InputBuffer.ReadBool();
		// Worlds older than AddedTokenHP stored a count-prefixed list of ints at this point. It is
		// read and thrown away only to move the buffer past it.
		if (DeserializingWorldVersion < WorldSerializationVersion.AddedTokenHP)
		{
			// For example, a stored count of 3 consumes 3 more Int32 values, so the effect count
			// that follows is read from the correct offset.
			int oldEntryCount = InputBuffer.ReadInt32();
			for (int index = 0; index < oldEntryCount; ++index)
				InputBuffer.ReadInt32();
		}
		int effectCount = InputBuffer.ReadInt32();
		for (int index = 0; index < effectCount; ++index)
		{
			ModuleEffect moduleEffect = ModuleEffect.DeserializeFrom(InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion);
			// Deprecated effects must still be fully read to keep the stream aligned, but they are
			// not added to the entity.
			if (!moduleEffect.TypeData.IsDeprecated)
				returnThis.MutableOfficial.EffectsAppliedForDurationOfMission.Add(moduleEffect);
		}
		int systemCount = InputBuffer.ReadInt32();
		for (int index = 0; index < systemCount; ++index)
		{
			// A nonzero flag means system data follows. A zero flag leaves that slot at its
			// constructor null.
			if (InputBuffer.ReadInt32() != 0)
			{
				EntitySystem entitySystem = EntitySystem.DeserializeFrom(InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion, returnThis);
				// If the save holds more systems than the type now has slots, the extra ones are
				// still read, to stay aligned, and then dropped. If it holds fewer, the remaining
				// slots stay null.
				if (returnThis.Systems.Count > index)
					returnThis.Systems[index] = entitySystem;
			}
		}
		// Raises the world's last-used ID to at least this entity's ID.
		if (returnThis.PrimaryKeyID > World.Instance.GlobalLastGameEntityPrimaryKeyID)
			World.Instance.GlobalLastGameEntityPrimaryKeyID = returnThis.PrimaryKeyID;
		// Applies only to local loads, not network data: a unit saved with no faction becomes
		// ThirdPartyAggressors.
		if (!IsLoadingFromNetwork)
		{
			if (returnThis.TypeData.IsUnit && returnThis.MutableOfficial.FactionOwnership == FactionOwnership.None)
				returnThis.MutableOfficial.FactionOwnership = FactionOwnership.ThirdPartyAggressors;
		}
		return returnThis;
	}

  #endregion

  #region Updating
  public void UpdateNonSim()
    {
    }

  /// <summary>
  /// Always true; no per-entity render culling is done here.
  /// </summary>
  public bool GetShouldRender()
    {
    return true;
    }
  #endregion

  #region Rendering


  /// <summary>
  /// The box is 192 wide and 192 tall, with its bottom edge at the draw point. For example, a draw
  /// point of (500, 300) gives X from 404 to 596 and Y from 108 to 300.
  /// </summary>
  public ZenmevelRectangle CalculateEntityBounds( bool AllowDrawLocationOffsetFromActionsInProgress )
    {
    int width = 96; //using unity sprites now, unfortunately uses 64px per tile
    int height = 192; //using unity sprites now, unfortunately uses 64px per tile

    ZenmevelPoint drawLoc = CalculateDrawLocation();

    // Uses the replay's actor position instead only when all of these hold: the caller allows it,
    // this entity is the current replay actor, the replay queue isn't empty, and the position was
    // set for the actor rather than for a projectile.
    if ( AllowDrawLocationOffsetFromActionsInProgress &&
        World.Instance.PlaybackActionReplayCurrentEntity == this && World.Instance.OfficialActionReplaysToPlay.Count > 0 )
      {
      ActionReplay replay = World.Instance.OfficialActionReplaysToPlay[ 0 ];
      if ( replay.ActingEntityPositionHasBeenSet && !replay.ActingEntityPositionIsForProjectile )
        drawLoc = replay.ActingEntityPosition;
      }

    return ZenmevelRectangle.Create( drawLoc.X - width, drawLoc.Y - height, width + width, height );
    }

  /// <summary>
  /// For example, a tile center Y of 300 with no type offset gives 236.
  /// </summary>
  public ZenmevelPoint CalculateDrawLocationCenterForUnit()
    {
    ZenmevelPoint drawLoc = CalculateDrawLocation();

    drawLoc.Y = drawLoc.Y - GameEntity.HEALTH_BAR_SLICE_COUNT; //need to go almost up to the top of the tile

    return drawLoc;
    }

  /// <summary>
  /// Starts from the center of the official current tile, or (0, 0) when there is no tile, and adds
  /// the type's per-tile offset. Replay movement is ignored here. The "PlusLerp" variants add it.
  /// </summary>
  public ZenmevelPoint CalculateDrawLocation()
    {
    ZenmevelPoint drawLoc = ZenmevelPoint.ZeroZeroPoint;

    if ( MutableOfficial.CurrentMapTile != null )
      {
      drawLoc.X = MutableOfficial.CurrentMapTile.MapTileRectangleInWorldCoordinates.CenterX;
      drawLoc.Y = MutableOfficial.CurrentMapTile.MapTileRectangleInWorldCoordinates.CenterY;
      }

    drawLoc.X += TypeData.PositionOffsetOnTiles.X;
    drawLoc.Y += TypeData.PositionOffsetOnTiles.Y;

    return drawLoc;
    }

  public ZenmevelPoint CalculateCenterLocationPlusLerp()
    {
    ZenmevelPoint drawLoc = CalculateDrawLocationPlusLerp();

    drawLoc.Y = drawLoc.Y - GameEntity.HEALTH_BAR_SLICE_COUNT; //need to go almost up to the top of the tile

    return drawLoc;
    }

  /// <summary>
  /// Same override rule as CalculateEntityBounds, but always applied, so the sprite follows the
  /// replay's animated actor position.
  /// </summary>
  public ZenmevelPoint CalculateDrawLocationPlusLerp()
    {
    ZenmevelPoint drawLoc = CalculateDrawLocation();

    if ( World.Instance.PlaybackActionReplayCurrentEntity == this && World.Instance.OfficialActionReplaysToPlay.Count > 0 )
      {
      ActionReplay replay = World.Instance.OfficialActionReplaysToPlay[ 0 ];
      if ( replay.ActingEntityPositionHasBeenSet && !replay.ActingEntityPositionIsForProjectile )
        drawLoc = replay.ActingEntityPosition;
      }

    return drawLoc;
    }

  /// <summary>
  /// Draws in layers, each gated by visibility and state: the exhaust, an underglow, the faction
  /// outline, the sprite, a health bar with predicted damage, debug text and, for the selected exo,
  /// a direction arrow and threat lines. Invisible entities, entities with no animator or no tile,
  /// and entities whose image is still loading return early, and some state is updated even on
  /// those paths.
  /// </summary>
  public void RenderOnWorldMap( UnityRenderer R, bool ShowUnitAndTokenNames )
    {
    // Captured before hasRunFrame is set, so it is false only on the first call.
    bool wasRendered = hasRunFrame;
    hasRunFrame = true;
    // The invisible path returns before drawing anything. It only announces the change when
    // visibility is lost after at least one earlier render.
    if ( MutableOfficial.RobotOnly_GetEffectiveIsInvisible() )
      {
      if ( wasInvisibleNonSim == false && wasRendered )
        {
        wasInvisibleNonSim = false;
        AddFloatingText( Language.Current.GetValue("RobotDisappear"), ColorMath.White );
        Game.Instance.QueueRandomSoundBlocking( 0f, 0.75f, SoundType.VoiceLoud, 1f, Configuration.VOICE_ROBOT_TURNING_ON_STEALTH );
        }
      wasInvisibleNonSim = true;
      return;
      }
    else
      {
      if ( wasInvisibleNonSim == true )
        {
        wasInvisibleNonSim = false;
        AddFloatingText( Language.Current.GetValue("RobotAppear"), ColorMath.White );
        Game.Instance.QueueRandomSoundBlocking( 0f, 0.75f, SoundType.VoiceLoud, 1f, Configuration.VOICE_ROBOT_STEALTH_APPEARS );
        }

      //SANITY: these should all already have been called by the UI render, but just in case...
      TypeData.PreloadAllImages();

      // Without an animator there is no image to draw, so the function returns before anything is
      // drawn. The fog-state and threat logic below is skipped as well.
      if ( TypeData.Animator == null )
        return;

      bool isInStealth = MutableOfficial.CurrentlyInStealth;
      // The stealth image is used only when the entity is in stealth and the type defines one;
      // otherwise the normal animator image is used.
      IGameImage toUse = ( isInStealth && TypeData.AnimatorStealth != null ) ? TypeData.AnimatorStealth.Image : TypeData.Animator.Image;

      // The image is still loading, so the whole entity is skipped this frame rather than drawn
      // partially.
      if ( toUse.CheckIfNeedsToLoad() )
        return;

      DrawLayer whichLayerToDrawOn = DrawLayer.WorldMap_GameEntities_Tokens;

      // Entities with no current tile draw nothing. Those on a tile use the Units layer, and the
      // outline below uses the layer one step lower so it sits under the sprite.
      if ( MutableOfficial.CurrentMapTile == null )
        {
        return;
        }
      else
        whichLayerToDrawOn = DrawLayer.WorldMap_GameEntities_Units;

      ZenmevelPoint drawLoc = CalculateDrawLocation();
      if ( World.Instance.PlaybackActionReplayCurrentEntity == this && World.Instance.OfficialActionReplaysToPlay.Count > 0 )
        {
        ActionReplay replay = World.Instance.OfficialActionReplaysToPlay[ 0 ];
        if ( replay != null && replay.ActingEntityPositionHasBeenSet && !replay.ActingEntityPositionIsForProjectile )
          drawLoc = replay.ActingEntityPosition;
        }

      Color color = ColorMath.White;
      // A non-exo counts as a token while it is not on alert, and tokens get no exhaust, underglow
      // or outline. Because a null tile already returned above, isFakeVisuals here means the tile
      // is not in current vision.
      bool isToken = ( TypeData.Category != GameEntityCategory.Exo && !MutableOfficial.GetEffectiveIsOnAlert() );
      bool isFakeVisuals = ( MutableOfficial.CurrentMapTile == null || MutableOfficial.CurrentMapTile.GetMutable( false ).FogOfWarStateShared != FogOfWarState.CurrentVision );

      GameEntity playerExo;

      // Alerted enemies turn each frame toward the locally selected entity, unless that entity is
      // in stealth. RotateToFaceEntity adds a small time-based wobble.
      if ( TypeData.Category != GameEntityCategory.Exo && !isToken && !TypeData.ActsLikePlayerAlly && MutableOfficial.FactionOwnership != FactionOwnership.PlayerSquad )
        {
        //rotate toward the currently selected entity
        playerExo = World.Instance.FindGameEntityByID( World.Instance.LocalSelectedEntityID, false );
        if ( playerExo != null && playerExo.MutableOfficial.CurrentlyInStealth == false )
          RotateToFaceEntity( playerExo, false );
        }

      // The exhaust is drawn only for alerted, non-stealthed entities that are in current vision.
      // It is placed using the type's Y offset and scale.
      if ( TypeData.AnimatorExhaust != null && TypeData.AnimatorExhaust != null && !isToken && !isInStealth && !isFakeVisuals )
        R.DrawImageScaled( TypeData.AnimatorExhaust.Image, drawLoc.X, drawLoc.Y + TypeData.AnimatorExhaustYOffset - GameEntity.HEALTH_BAR_SLICE_COUNT,
          color, ShaderType.Normal, FacingDegreesOfLastOfficialAction, 0f, TypeData.AnimatorExhaustScale, false, false, false, DrawFrom.CenterGameUnits, AnchorLocation.Center, DrawLayer.NonSimEffects_Background );

      if ( !isToken && TypeData.ImageUnderglow != null && !isInStealth && !isFakeVisuals )
        {
        // The scale swings between 0.65 and 0.75 at sin(8·time), which makes the underglow pulse.
        float UnderglowScale = 0.7f;
        float UnderglowWobble = 0.05f;

        R.DrawImageScaled( TypeData.ImageUnderglow, drawLoc.X, drawLoc.Y - GameEntity.HEALTH_BAR_SLICE_COUNT,
        ColorMath.White, ( isFakeVisuals ? ShaderType.FadeTo : ShaderType.Additive ), FacingDegreesOfLastOfficialAction, 0f, UnderglowScale + ( Mathf.Sin( Time.time * 8f ) * UnderglowWobble ),
        false, false, false, DrawFrom.CenterGameUnits, AnchorLocation.Center, DrawLayer.WorldMap_GameEntities_UnitsUnderlays );
        }

      //draw the faction outline on the unit (blue for the player squad, red otherwise)
      if ( TypeData.Category != GameEntityCategory.Exo && !isToken && !TypeData.ActsLikePlayerAlly )
        {
        // Fogged units show a thin outline at scale 1.2, drawn on the sensor image or else the
        // first animator frame. Visible units show a thick outline at scale 1.1 on the current
        // image. Player squad outlines are blue and all others are red.
        R.DrawImageScaled( isFakeVisuals ? ( TypeData.ImageSensor == null ? TypeData.Animator.Images[ 0 ] : TypeData.ImageSensor ) : toUse,
          drawLoc.X, drawLoc.Y - GameEntity.HEALTH_BAR_SLICE_COUNT,
         ( MutableOfficial.FactionOwnership == FactionOwnership.PlayerSquad ? ColorMath.Blue : ColorMath.Red ),
         isFakeVisuals ? ShaderType.RadialOutline2px : ShaderType.RadialOutlineThick, FacingDegreesOfLastOfficialAction, 0f, ( isFakeVisuals ? 1.2f : 1.1f ),
          false, false, false, DrawFrom.CenterGameUnits, AnchorLocation.Center, whichLayerToDrawOn - 1 );
        }

      // Fogged units with no sensor image are tinted fog gray. If a sensor image exists, it is
      // drawn in its own colors instead.
      if ( isFakeVisuals && TypeData.ImageSensor == null )
        color *= ColorMath.FogOfWarGray;

      R.DrawImage( isFakeVisuals ? ( TypeData.ImageSensor == null ? toUse : TypeData.ImageSensor ) : toUse, drawLoc.X, drawLoc.Y - GameEntity.HEALTH_BAR_SLICE_COUNT,
        color, ShaderType.Normal, FacingDegreesOfLastOfficialAction, 0f, false, false, false, DrawFrom.CenterGameUnits, AnchorLocation.Center, whichLayerToDrawOn );

      // Stays 0 unless the hovered tile gives a direct shot from the selected unit's current
      // system onto this non-player-squad entity. The hovered tile is taken from the tile under
      // the cursor, or from the tile of the entity under the cursor.
      float predictedDamage = 0f;

      if ( this.GetEffectiveIsFriendlyToPlayerTeam( false ) )
        {
        //nothing to do
        }
      else
        {
        //check if our current selected unit could shoot at this unit
        if ( World.Instance.LocalSelectedEntityID != -1 )
          {
          GameEntity attacker = World.Instance.FindGameEntityByID( World.Instance.LocalSelectedEntityID, false );
          if ( attacker != null )
            {
            EntitySystem gun = attacker.LastRingMenuItemType.GetSystemFrom( attacker, false );
            if ( gun != null && gun.GetMutable( false ).GetEffectiveAttackPower() > 0 )
              {
              WorldMapTile currentTile = WorldMapTile.TileBeingHoveredOver;
              if ( currentTile == null && WorldMapTile.EntityBeingHoveredOver != null )
                currentTile = WorldMapTile.EntityBeingHoveredOver.GetMutable( false ).CurrentMapTile;
              if ( currentTile != null && World.Instance.GetCanEntityShootAtTileNow( attacker, gun, currentTile, false,
                  Game.Instance.ActiveKeyBinds[ (int)MouseButton.Left ] != InputSource.None, true, false ) )
                {
                float damageMultiplier = 1f;
                // When the hovered tile isn't this entity's tile, the damage is scaled by a splash
                // multiplier chosen from the Manhattan distance between the two tiles.
                if ( MutableOfficial.CurrentMapTile != currentTile )
                  {
                  int distanceFromTarget = currentTile.GetManhattanTo( MutableOfficial.CurrentMapTile );
                  damageMultiplier = Configuration.GetSplashDamageMultiplierForDistance( distanceFromTarget );
                  }
                // The prediction is set only when clicking would issue a direct shot. Other click
                // results leave it at 0.
                if ( Game.Instance.GetAbilityTypeThatWouldResultFromClicking( false ) == AbilityType.DirectAttackOrderFromPlayer_DirectShot )
                  predictedDamage = attacker.MutableOfficial.CalculateDamageIDoToHim( this, gun, damageMultiplier, true );
                }
              }
            }
          }
        }

      // The health bar is drawn only for units that are damaged or would take predicted damage,
      // and only while in current vision. It sits 65 units above the draw point and is anchored at
      // its bottom center.
      if ( TypeData.IsUnit && ( MutableOfficial.HealthLost > 0 || predictedDamage > 0f ) && !isFakeVisuals )
        {
        //draw the health bar over it
        R.DrawImage( GetHealthBarImage( predictedDamage, 0f ), drawLoc.X, drawLoc.Y - 65, color, ShaderType.Normal,
            0f, 0f, DrawFrom.BottomCenterGameUnits, DrawLayer.WorldMap_NonSimText );
        }

      if ( DebugText != null && DebugText != "" )
        {
        R.DrawSpriteText( DebugText, drawLoc.X, drawLoc.Y,
                11f, ColorMath.White, BitmapFontType.SpaceExplorerBlackOutline, DrawIn.GameUnits, DrawLayer.WorldMap_NonSimText );
        }

      //draw the exo-only direction arrow
      if ( PrimaryKeyID == World.Instance.LocalSelectedEntityID )
        {
        int exoIndex = GetExoIndex();
        if ( exoIndex >= 0 )
          {
          if ( Game.Instance.GetEffectiveAllowMouseMovement() )
            {
            // Length isn't a compass direction, so it falls to the default case below, and
            // hovering the exo itself draws the arrow pointing north.
            if ( WorldMapTile.EntityBeingHoveredOver == this )
              Game.Instance.MouseMovementCurrentDirection = FourDirection.Length;
            else
              {
              ZenmevelPoint PointToCursor = Game.Instance.PointToCursor( drawLoc );
              // The reference point is raised by 64 after screen conversion, so the direction is
              // measured from the sprite's drawn center rather than its base.
              PointToCursor.Y -= GameEntity.HEALTH_BAR_SLICE_COUNT;
              // The axis with the larger distance to the cursor wins, and ties go to the vertical
              // branch. For example, the exo at (400, 300) with the cursor at (450, 280) gives dx
              // 50 > dy 20, and the cursor lies to the right, so East.
              if ( Mathf.Abs( PointToCursor.X - ZenmevelMouseInput.Instance.ScreenPoint.X ) > Mathf.Abs( PointToCursor.Y - ZenmevelMouseInput.Instance.ScreenPoint.Y ) )
                {
                if ( PointToCursor.X > ZenmevelMouseInput.Instance.ScreenPoint.X )
                  Game.Instance.MouseMovementCurrentDirection = FourDirection.West;
                else
                  Game.Instance.MouseMovementCurrentDirection = FourDirection.East;
                }
              else
                {
                if ( PointToCursor.Y > ZenmevelMouseInput.Instance.ScreenPoint.Y )
                  Game.Instance.MouseMovementCurrentDirection = FourDirection.North;
                else
                  Game.Instance.MouseMovementCurrentDirection = FourDirection.South;
                }
              }

            int Offset = 0;
            int yOffset = 0;
            int rot = 0;

            // Each case moves the arrow 64 units from the sprite center toward that side and
            // rotates it in degrees. The default case covers North and Length.
            switch ( Game.Instance.MouseMovementCurrentDirection )
              {
              case FourDirection.South:
                yOffset = GameEntity.HEALTH_BAR_SLICE_COUNT;
                rot = 180;
                break;

              case FourDirection.East:
                Offset = GameEntity.HEALTH_BAR_SLICE_COUNT;
                rot = 90;
                break;

              case FourDirection.West:
                Offset = -64;
                rot = 270;
                break;

              default://includes North

                yOffset = -64;

                rot = 0;
                break;
              }

            R.DrawImage( Game.imgDirectionArrow, drawLoc.X + Offset, drawLoc.Y - GameEntity.HEALTH_BAR_SLICE_COUNT + yOffset,
              color, ShaderType.Normal, rot, 0f, false, false, false, DrawFrom.CenterGameUnits, AnchorLocation.Center, whichLayerToDrawOn - 1 );
            }

          //if not in stealth, then draw lines to the enemies that we could shoot
          if ( !MutableOfficial.CurrentlyInStealth )
            {
            // Start point for the threat lines: the exo's replay-aware position, raised by 64 like
            // the sprite.
            ZenmevelPoint centerPosition = CalculateDrawLocationPlusLerp();
            centerPosition.Y -= GameEntity.HEALTH_BAR_SLICE_COUNT;
            ZenmevelPoint Pos;
            GameEntity ge;
            EntitySystem bestSystem;
            Color red = ColorMath.FromARGB( 140, 255, 0, 0 );
            Color blue = ColorMath.FromARGB( 140, 0, 0, 255 );
            Color beamColor;
            for ( int i = 0; i < World.Instance.AllGameEntities.Count; i++ )
              {
              ge = World.Instance.AllGameEntities[ i ];
              // Candidates must have AI, must not be exos, and must not be marked as not
              // attacking. Later checks also drop player squad members, invisible robots and
              // entities not on alert.
              if ( ge.TypeData.DoesNotHaveAI ||
                  ge.TypeData.Category == GameEntityCategory.Exo ||
                  ge.MutableOfficial.GetEffectiveShouldNotAttack( true ) )
                continue;
              // Threats standing on tiles this exo has never seen are hidden. The check uses the
              // exo's pod index into FogOfWarStateByExo. An entity with no tile passes this check.
              if ( ge.MutableOfficial.CurrentMapTile != null &&
                  ge.MutableOfficial.CurrentMapTile.GetMutable( false ).FogOfWarStateByExo[ exoIndex ] == FogOfWarState.NeverSeen )
                continue;
              bestSystem = ge.MutableOfficial.GetBiggestGunICouldFireIfNotDisabled();
              if ( bestSystem == null )
                continue;
              if ( ge.MutableOfficial.FactionOwnership == FactionOwnership.PlayerSquad )
                continue;

              if ( ge.MutableOfficial.RobotOnly_GetEffectiveIsInvisible() )
                {
                continue;
                }
              if ( !ge.MutableOfficial.GetEffectiveIsOnAlert() )
                continue;

              // Red means the enemy could shoot the exo's tile right now. Blue, shown only with
              // targeting lasers enabled, means it is within range + 5 Manhattan tiles. For
              // example, with range 4, a distance of 8 is at most 9 and gets a blue line, while a
              // distance of 10 draws no line.
              if ( World.Instance.GetCanEntityShootAtTileNow( ge, bestSystem, MutableOfficial.CurrentMapTile, false, true, false, false ) )
                beamColor = red;
              else if ( Game.Instance.GameSettings.ShowTargetingLasers )
                {
                if ( ge.MutableOfficial.GetManhattanTo( this ) <= bestSystem.GetMutable( false ).GetEffectiveAttackRange()+5 )
                  beamColor = blue;
                else
                  continue;
                }
              else
                continue;

              Pos = ge.CalculateDrawLocationPlusLerp();
              Pos.Y -= GameEntity.HEALTH_BAR_SLICE_COUNT;
              R.DrawLineAngled( centerPosition.X, centerPosition.Y, Pos.X, Pos.Y, 2f,
                    beamColor, ShaderType.Additive, null, AnchorLocation.Length, DrawIn.GameUnits, DrawLayer.WorldMap_GameEntities_UnitsUnderlays );

              }
            }
          }
        }
      }

    }

  /// <summary>
  /// Converts health into a slice count on the 0–64 scale and returns a texture split into a normal
  /// part and a predicted part. Damage is taken out of the current slices. Healing is added on top,
  /// capped at full health.
  /// </summary>
  public GameImage GetHealthBarImage( float predictedDamage, float predictedHealing )
    {
    GameImage imgHealthBarTexture;

    // For example, current health 50 with max health 100 gives 0.5, which rounds to 32 slices.
    float healthPercent = ( (float)MutableOfficial.CalculateCurrentHealth() ) / ( (float)MutableOfficial.CalculateMaxHealth() );

    //healthPercent will be between 1.0 and 0.0, but GetUnitHealthBarTexture takes number between 64-0
    int healthNumberForSprite = Mathf.RoundToInt( healthPercent * (float)GameEntity.HEALTH_BAR_SLICE_COUNT );

    int healthNumberToPredictLoss = 0;

    if ( predictedDamage > 0.0f )
      {
      // With 50/100 health and 30 predicted damage: 30 / 100 × 64 = 19.2, which rounds to 19, so
      // 13 normal slices remain. The loss is clamped to the slices the unit has and to at least 1.
      healthNumberToPredictLoss = Mathf.RoundToInt( predictedDamage / MutableOfficial.CalculateMaxHealth() * (float)GameEntity.HEALTH_BAR_SLICE_COUNT );

      //clamp it so you don't see negative HP
      if ( healthNumberToPredictLoss > healthNumberForSprite )
        healthNumberToPredictLoss = healthNumberForSprite;

      if ( healthNumberToPredictLoss < 1 )
        healthNumberToPredictLoss = 1;

      //cut the normal health bar part back to account for the predicted damage
      healthNumberForSprite -= healthNumberToPredictLoss;
      if ( healthNumberForSprite < 0 )
        healthNumberForSprite = 0;

      // A unit that would survive the predicted damage always keeps at least one visible slice,
      // even if rounding leaves zero.
      if ( MutableOfficial.CalculateCurrentHealth() - predictedDamage > 0.0f && healthNumberForSprite < 1 )
        healthNumberForSprite = 1;
      }
    else if ( predictedHealing > 0.0f )
      {
      float healthCurrent = MutableOfficial.CalculateCurrentHealth();
      float healthMax = MutableOfficial.CalculateMaxHealth();

      // The healing segment reuses the loss variable. From 90/100 health (58 slices) with 30
      // healing, the segment starts at 19, which would reach 77 > 64, so it is cut to 6. The
      // healed health is capped at 100, giving 64 slices, and the normal part becomes 64 − 6 = 58.
      healthNumberToPredictLoss = Mathf.RoundToInt( predictedHealing / healthMax * (float)GameEntity.HEALTH_BAR_SLICE_COUNT );

      if ( healthNumberToPredictLoss + healthNumberForSprite > GameEntity.HEALTH_BAR_SLICE_COUNT )
        healthNumberToPredictLoss = GameEntity.HEALTH_BAR_SLICE_COUNT - healthNumberForSprite;
      if ( healthNumberToPredictLoss < 1 )
        healthNumberToPredictLoss = 1;

      float predictedNewHealth = healthCurrent + predictedHealing;
      if ( predictedNewHealth > healthMax )
        predictedNewHealth = healthMax;
      int predictedNewNumberForSprite = Mathf.RoundToInt( predictedNewHealth / healthMax * (float)GameEntity.HEALTH_BAR_SLICE_COUNT );

      healthNumberForSprite = predictedNewNumberForSprite - healthNumberToPredictLoss;
      }

    imgHealthBarTexture = ColorMath.GetUnitHealthBarTexture( healthNumberForSprite, healthNumberToPredictLoss );

    return imgHealthBarTexture;
    }

  /// <summary>
  /// Returns this exo's position within World.AllExoPods, or -1 for non-exos and pods that aren't
  /// found. The position indexes per-exo fog state, so it depends on that list's order.
  /// </summary>
  public int GetExoIndex()
    {
    if ( TypeData.Category == GameEntityCategory.Exo )
      {
      for ( int i = 0; i < World.Instance.AllExoPods.Count; i++ )
        {
        ExoPod pod = World.Instance.AllExoPods[ i ];
        if ( ExoPodID == pod.PrimaryKeyID )
          return i;
        }
      }
    return -1;
    }

  #endregion

  #region Preloading and Misc
  /// <summary>
  /// Preloads the type's images and then each non-null system's images.
  /// </summary>
  public void PreloadAllImages()
    {
    TypeData.PreloadAllImages();

    for ( int j = 0; j < Systems.Count; j++ )
      {
      EntitySystem system = Systems[ j ];
      if ( system == null )
        continue;
      system.PreloadAllImages();
      }
    }

  /// <summary>
  /// Returns false only while RunStatus is GameStart. Neither flag affects the result.
  /// </summary>
  public bool GetShouldPlaySounds( bool MustBeOnscreenToPlay, bool MustBeNearScreenIfNotOnscreen )
    {
    if ( Game.Instance.RunStatus == RunStatus.GameStart )
      return false;

    return true;
    }

  /// <summary>
  /// The only effect is recording the type's use in the local player profile. Every faction branch
  /// of the switch is empty.
  /// </summary>
  public void LogCreationOfMyself()
    {
    Game.Instance.CurrentLocalPlayerProfile.LogGameEntityTypeUse( TypeData );
    switch ( MutableOfficial.FactionOwnership )
      {
      case FactionOwnership.PlayerSquad:
        if ( TypeData.IsUnit )
          {
          //no-op
          }
        else
          {
          //no-op
          }
        break;
      case FactionOwnership.RobotArmy:
        if ( TypeData.IsUnit )
          {
          //no-op
          }
        else
          {
          //no-op
          }
        break;
      case FactionOwnership.ThirdPartyAggressors:
        if ( TypeData.IsUnit )
          {
          //no-op
          }
        else
          {
          //no-op
          }
        break;
      }
    }
  /// <summary>
  /// The flag stops a death from being counted twice for the same entity. Kills go to the killer's
  /// color: player squad is Red, robot army is Blue, third party is Yellow. The world counter rises
  /// for any entity, but the profile counter rises only for units. Deaths go to this entity's own
  /// faction color, units only. Other factions record nothing.
  /// </summary>
  public void LogDeathOfMyself( FactionOwnership OwnershipOfKiller, GameEntityType KillerEntityType )
    {
    if ( iHaveAlreadyLoggedMyDeath )
      return;
    iHaveAlreadyLoggedMyDeath = true;
    switch ( OwnershipOfKiller )
      {
      case FactionOwnership.PlayerSquad:
        if ( TypeData.IsUnit )
          {
          Game.Instance.CurrentLocalPlayerProfile.RedStats.TotalKills++;
          }
        else
          {
          //no-op
          }
        World.Instance.RedKills++;
        break;
      case FactionOwnership.RobotArmy:
        if ( TypeData.IsUnit )
          {
          Game.Instance.CurrentLocalPlayerProfile.BlueStats.TotalKills++;
          }
        else
          {
          //no-op
          }
        World.Instance.BlueKills++;
        break;
      case FactionOwnership.ThirdPartyAggressors:
        if ( TypeData.IsUnit )
          {
          Game.Instance.CurrentLocalPlayerProfile.YellowStats.TotalKills++;
          }
        else
          {
          //no-op
          }
        World.Instance.YellowKills++;
        break;
      }
    switch ( MutableOfficial.FactionOwnership )
      {
      case FactionOwnership.PlayerSquad:
        if ( TypeData.IsUnit )
          {
          Game.Instance.CurrentLocalPlayerProfile.RedStats.TotalDeaths++;
          }
        else
          {
          //no-op
          }
        break;
      case FactionOwnership.RobotArmy:
        if ( TypeData.IsUnit )
          {
          Game.Instance.CurrentLocalPlayerProfile.BlueStats.TotalDeaths++;
          }
        else
          {
          //no-op
          }
        break;
      case FactionOwnership.ThirdPartyAggressors:
        if ( TypeData.IsUnit )
          {
          Game.Instance.CurrentLocalPlayerProfile.YellowStats.TotalDeaths++;
          }
        else
          {
          //no-op
          }
        break;
      }
    }
  /// <summary>
  /// Every branch is empty, so calling this currently changes no state.
  /// </summary>
  public void LogDamageToMyself( FactionOwnership OwnershipOfKiller, GameEntityType KillerEntityType, int AmountOfDamage )
    {
    switch ( OwnershipOfKiller )
      {
      case FactionOwnership.PlayerSquad:
        if ( TypeData.IsUnit )
          {
          //no-op
          }
        else
          {
          //no-op
          }
        break;
      case FactionOwnership.RobotArmy:
        if ( TypeData.IsUnit )
          {
          //no-op
          }
        else
          {
          //no-op
          }
        break;
      case FactionOwnership.ThirdPartyAggressors:
        if ( TypeData.IsUnit )
          {
          //no-op
          }
        else
          {
          //no-op
          }
        break;
      }
    switch ( MutableOfficial.FactionOwnership )
      {
      case FactionOwnership.PlayerSquad:
        if ( TypeData.IsUnit )
          {
          //no-op
          }
        else
          {
          //no-op
          }
        break;
      case FactionOwnership.RobotArmy:
        if ( TypeData.IsUnit )
          {
          //no-op
          }
        else
          {
          //no-op
          }
        break;
      case FactionOwnership.ThirdPartyAggressors:
        if ( TypeData.IsUnit )
          {
          //no-op
          }
        else
          {
          //no-op
          }
        break;
      }
    }

  #endregion

  #region Misc helper methods


  /// <summary>
  /// Checks only the official copy's faction, whatever IsForAI is.
  /// </summary>
  public bool GetEffectiveIsFriendlyToPlayerTeam( bool IsForAI )
    {
    return ( MutableOfficial.FactionOwnership == FactionOwnership.PlayerSquad );
    }

  /// <summary>
  /// Refreshes the AI copy of the entity and then of each non-null system. Call it after changing
  /// official state when the AI needs to see the change.
  /// </summary>
  public void CopyAllMutableFromOfficialToForAI()
    {
    MutableOfficial.CopyTo( MutableForAI );
    for ( int i = 0; i < Systems.Count; i++ )
      {
      EntitySystem system = Systems[ i ];
      if ( system == null )
        continue;
      system.CopyAllMutableFromOfficialToForAI();
      }
    }

  /// <summary>
  /// Linear search over the slots that skips nulls. Returns the first system with a matching ID, or
  /// null.
  /// </summary>
  public EntitySystem FindSystemByPrimaryKeyID( int SystemID )
    {
    for ( int i = 0; i < Systems.Count; i++ )
      {
      EntitySystem eSystem = Systems[ i ];
      if ( eSystem == null )
        continue;
      if ( eSystem.PrimaryKeyID != SystemID )
        continue;
      return eSystem;
      }
    return null;
    }

  /// <summary>
  /// Does nothing while in stealth. Otherwise it adds this frame's delta time to the accumulator
  /// once and passes the same accumulator by reference to each profile in order. Relative profiles
  /// get a zero offset; the others get the world position of the sprite center, including replay
  /// movement.
  /// </summary>
  public void EmitOnMovementParticleEffects()
    {
    if ( MutableOfficial.CurrentlyInStealth )
      return;

    if ( TypeData.OnMovementNonSimEffectSpawningProfiles != null )
      {
      accumulatedOnMovementSeconds += Game.Instance.GameDeltaTime;
      NonSimEffectSpawningProfile profile;

      for ( int i = 0; i < TypeData.OnMovementNonSimEffectSpawningProfiles.Count; i++ )
        {
        profile = TypeData.OnMovementNonSimEffectSpawningProfiles[ i ];
        if ( profile.ShouldStayRelativeToEntity )
          profile.CreateEffect( this, ZenmevelPoint.ZeroZeroPoint, 0f, 0f, ref this.accumulatedOnMovementSeconds );
        else
          profile.CreateEffect( this, CalculateCenterLocationPlusLerp(), 0f, 0f, ref this.accumulatedOnMovementSeconds, false );
        }
      }
    }
  /// <summary>
  /// The facing is the angle from the current tile of the chosen copy to the target tile, plus 90,
  /// plus a wobble between −6 and 0 at sin(20·time). It is wrapped once into [0, 360). It always
  /// writes the shared facing field, even for AI calls. A null target or a missing current tile
  /// leaves the facing unchanged.
  /// </summary>
  public void RotateToFaceTile( WorldMapTile Tile, bool IsForAI = false )
    {
    if ( Tile == null )
      return;

    AIMutableGameEntityData mutable = GetMutable( IsForAI );
    if ( mutable.CurrentMapTile != null )
      {
      FacingDegreesOfLastOfficialAction = (float)Mat.AngleBetweenPointsDegreesDouble( mutable.CurrentMapTile.GetWorldCoordinatesAsZenmevelPoint(), Tile.GetWorldCoordinatesAsZenmevelPoint() );
      FacingDegreesOfLastOfficialAction += 90f; //the sprites face south natively
                                                //put a little wobble into the rotation to make the jets not look static
      FacingDegreesOfLastOfficialAction += (-( 3f ) + Mathf.Sin( Time.time * 20f ) * 3f);

      if ( FacingDegreesOfLastOfficialAction >= 360f )
        FacingDegreesOfLastOfficialAction -= 360f;
      if ( FacingDegreesOfLastOfficialAction < 0f )
        FacingDegreesOfLastOfficialAction += 360f;
      }
    }
  /// <summary>
  /// The target's position follows its replay movement when it is the acting entity, but this
  /// entity's own position ignores replay. The wobble here is smaller, between −1 and 0 at
  /// sin(10·time). IsForAI doesn't change the result.
  /// </summary>
  public void RotateToFaceEntity( GameEntity Entity, bool IsForAI )
    {
    if ( Entity == null )
      return;

    ZenmevelPoint drawLoc = Entity.CalculateDrawLocation();
    if ( World.Instance.PlaybackActionReplayCurrentEntity == Entity && World.Instance.OfficialActionReplaysToPlay.Count > 0 )
      {
      ActionReplay replay = World.Instance.OfficialActionReplaysToPlay[ 0 ];
      if ( replay.ActingEntityPositionHasBeenSet && !replay.ActingEntityPositionIsForProjectile )
        drawLoc = replay.ActingEntityPosition;
      }

    FacingDegreesOfLastOfficialAction = (float)Mat.AngleBetweenPointsDegreesDouble( CalculateDrawLocation(), drawLoc );
    FacingDegreesOfLastOfficialAction += 90f; //the sprites face south natively
                                              //put a little wobble into the rotation to make the jets not look static
    FacingDegreesOfLastOfficialAction += ( -( 0.5f ) + Mathf.Sin( Time.time * 10f ) * 0.5f );

    if ( FacingDegreesOfLastOfficialAction >= 360f )
      FacingDegreesOfLastOfficialAction -= 360f;
    if ( FacingDegreesOfLastOfficialAction < 0f )
      FacingDegreesOfLastOfficialAction += 360f;
    }

  /// <summary>
  /// Maps bar slots 0–5 onto only the abilities this unit has, in a fixed order: stealth, hacking,
  /// virus, sentry, mine, self-destruct. For example, a unit with only hacking and mines gets 0 →
  /// DoHacking, 1 → DeployMine and 2 → None. Indexes outside 0–5 return None.
  /// </summary>
  public AbilityType GetSecondBarAbilityTypeByIndex( int Index )
    {
    AIMutableGameEntityData mutable = GetMutable( false );
    switch ( Index )
      {
      case 0:
      case 1:
      case 2:
      case 3:
      case 4:
      case 5:
        int relativeIndex = Index;

        if ( mutable.GetUnitScopeStatInt( ModuleEffectType.IncreaseMaxStoredStealthTurns ) > 0 )
          {
          if ( relativeIndex <= 0 )
            return AbilityType.ToggleStealth;
          relativeIndex--;
          }

        if ( mutable.GetUnitScopeStatInt( ModuleEffectType.IncreaseMaxHackingPoints ) > 0 )
          {
          if ( relativeIndex == 0 )
            return AbilityType.DoHacking;
          relativeIndex--;
          }

        if ( mutable.GetUnitScopeStatInt( ModuleEffectType.IncreaseVirusLevel ) > 0 )
          {
          if ( relativeIndex == 0 )
            return AbilityType.Virus;
          relativeIndex--;
          }

        if ( mutable.GetUnitScopeStatInt( ModuleEffectType.IncreaseMaxSentryTurretPoints ) > 0 )
          {
          if ( relativeIndex == 0 )
            return AbilityType.DeploySentryTurret;
          relativeIndex--;
          }

        if ( mutable.GetUnitScopeStatInt( ModuleEffectType.IncreaseMaxMineLayerPoints ) > 0 )
          {
          if ( relativeIndex == 0 )
            return AbilityType.DeployMine;
          relativeIndex--;
          }

        if ( mutable.GetUnitScopeStatInt( ModuleEffectType.IncreaseSelfDestructionLevel ) > 0 )
          {
          if ( relativeIndex == 0 )
            return AbilityType.SelfDestruct;
          relativeIndex--;
          }
        break;
      }

    return AbilityType.None;
    }
  /// <summary>
  /// Stealth has three states: Selected while active, Unselected when it can be used again, and
  /// Disabled otherwise. Every other ability is Selected when it has remaining capacity and
  /// Disabled when it doesn't. Unlisted abilities are Disabled.
  /// </summary>
  public RingMenuItemStatus GetMenuItemStatusOfAbility( AbilityType Ability )
    {
    AIMutableGameEntityData mutable = MutableOfficial;
    switch ( Ability )
      {
      case AbilityType.ToggleStealth:
        if ( mutable.CurrentlyInStealth )
          return RingMenuItemStatus.Selected;
        else if ( mutable.GetEffectiveCanDoAnotherStealthAction() )
          return RingMenuItemStatus.Unselected;
        else
          return RingMenuItemStatus.Disabled;

      case AbilityType.DoHacking:
        if ( mutable.GetEffectiveHackingRemainingCapacity() > 0 )
          return RingMenuItemStatus.Selected;
        else
          return RingMenuItemStatus.Disabled;

      case AbilityType.Virus:
        if ( mutable.GetEffectiveVirusRemainingCapacity() > 0 )
          return RingMenuItemStatus.Selected;
        else
          return RingMenuItemStatus.Disabled;

      case AbilityType.SelfDestruct:
        if ( mutable.GetUnitScopeStatInt( ModuleEffectType.IncreaseSelfDestructionLevel ) > 0 )
          return RingMenuItemStatus.Selected;
        else
          return RingMenuItemStatus.Disabled;

      case AbilityType.DeploySentryTurret:
        if ( mutable.GetEffectiveSentryTurretRemainingCapacity() > 0 )
          return RingMenuItemStatus.Selected;
        else
          return RingMenuItemStatus.Disabled;

      case AbilityType.DeployMine:
        if ( mutable.GetEffectiveMineRemainingCapacity() > 0 )
          return RingMenuItemStatus.Selected;
        else
          return RingMenuItemStatus.Disabled;
      }
    return RingMenuItemStatus.Disabled;
    }

  public string GetAbilityButtonText( AbilityType Ability )
    {
    AIMutableGameEntityData mutable = MutableOfficial;
    switch ( Ability )
      {
      case AbilityType.ToggleStealth:
        // Remaining stealth turns are the stored maximum minus the turns spent, floored at 0. For
        // example, a maximum of 3 with 1 spent shows "2".
        int diff = mutable.GetUnitScopeStatInt( ModuleEffectType.IncreaseMaxStoredStealthTurns ) - mutable.SpentStealthTurns;
        if ( diff < 0 )
          diff = 0;
        return diff.ToString();

      case AbilityType.DoHacking:
        return mutable.GetEffectiveHackingRemainingCapacity().ToString();

      case AbilityType.Virus:
        return mutable.GetEffectiveVirusRemainingCapacity().ToString();

      case AbilityType.SelfDestruct:
        return "";

      case AbilityType.DeploySentryTurret:
        return mutable.GetEffectiveSentryTurretRemainingCapacity().ToString();

      case AbilityType.DeployMine:
        return mutable.GetEffectiveMineRemainingCapacity().ToString();
      }
    return "";
    }

  //hacky convenience
  public void AddFloatingText( string Text, Color TextColor, float NonStandardDuration )
    {
    // Shows text on the official current tile. Without a tile nothing is shown, which the other
    // overload below also does.
    WorldMapTile tile = GetMutable( false ).CurrentMapTile;
    if ( tile == null )
      return;
    tile.AddFloatingText( Text, TextColor, NonStandardDuration );
    }

  public void AddFloatingText( string Text, Color TextColor )
    {
    WorldMapTile tile = GetMutable( false ).CurrentMapTile;
    if ( tile == null )
      return;
    tile.AddFloatingText( Text, TextColor );
    }


  /// <summary>
  /// Copies the spawner's boosts onto this newly spawned unit as mission effects. The power boost
  /// raises both attack power and max health, with health scaled by the type's base maximum: a
  /// boost of 0.25 on a MaxHealth of 40 adds 10. The range boost is added as a float. Zero or
  /// negative boosts add nothing.
  /// </summary>
  public void ApplyTrapSkillBuffsToNewSentryTurret( AIMutableGameEntityData SpawnerMutable )
    {
    float bonusPower = SpawnerMutable.GetEffectiveSpawnedUnitStrengthBoost();
    int bonusRange = SpawnerMutable.GetEffectiveSpawnedUnitRangeBoost();
    float bonusAmmo = SpawnerMutable.GetEffectiveSpawnedUnitAmmoBoost();

    if ( bonusPower > 0f )
      {
      MutableOfficial.AddMissionEffect( ModuleEffectType.IncreaseAttackPower, bonusPower );
      MutableOfficial.AddMissionEffect( ModuleEffectType.IncreaseMaxHealth, bonusPower * TypeData.MaxHealth );
      }

    if ( bonusRange > 0 )
      MutableOfficial.AddMissionEffect( ModuleEffectType.IncreaseAttackRange, (float)bonusRange );

    if ( bonusAmmo > 0f )
      MutableOfficial.AddMissionEffect( ModuleEffectType.IncreaseAmmoCapacity, bonusAmmo );

    // Without this refresh, the AI copies of the entity and its systems would not include the new
    // buffs.
    CopyAllMutableFromOfficialToForAI();
    }
  #endregion
  }
