/*
 * Applies queued ability uses to the game world so that the process that generates a result and
 * every process that replays it end in the same state. TryExecute is the entry point: it prepares
 * the AbilityUseResult, runs TryExecuteInner, and then either records the inner outcome or checks
 * it against the outcome the generating process already stored. TryExecuteInner picks a branch by
 * ability type. On the generating side it creates random or server-only objects and stores them in
 * the result; replaying sides take those same objects back out and never regenerate them. Most
 * branches check each precondition twice, once against local state and once against the recorded
 * result type, so a replay stops at the same step as the generator. Exit and quit abilities call
 * HasFadedOut and defer themselves until a fade-out has been requested and has played.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Static holder for ability execution. The state its methods read and change lives on
/// World.Instance, Game.Instance, the player accounts, the window singletons and the
/// hasTriggeredFadeOut flag of each QueuedAbilityUse.
/// </summary>
public static class Ability {
    public static int WorkingDebugCounter = 0;

    /// <summary>
    /// Gate that decides whether an exit or quit may proceed. Accounts other than the local one
    /// always pass. For the local account it goes through three states. Trace: on the first call
    /// the flag is false and no exit effect is running, so it sets the flag, queues
    /// CrossChunkEffect(true) and returns false. While IsCrossChunkEffectExit is true it keeps
    /// returning false. Once that turns false with the flag set, it returns true. The flag is
    /// stored on the QueuedAbilityUse, so the fade is requested only once per queued use, however
    /// many times the use is retried.
    /// </summary>
    private static bool HasFadedOut(
        QueuedAbilityUse QueuedAbilityUse,
        PlayerAccount Account,
        bool ForceUseMainMenuBackground,
        bool MakeEntityInvincible,
        AbilityUseResult Result
    ) {
        //during an escape from mission, we need to wait for the other guy to finish fading out.  We won't do anything if
        //it hasn't happened yet
        if ( Account != Game.Instance.LocalPlayerAccount ) return true;

        // While an exit effect is running, the use stays deferred. Setting the flag here as well
        // means that once the effect ends, the next call goes straight to the final return true
        // and does not queue a second fade.
        if ( Game.Instance.IsCrossChunkEffectExit ) {
            QueuedAbilityUse.hasTriggeredFadeOut = true;
            return false;
        }
        if ( !QueuedAbilityUse.hasTriggeredFadeOut ) {
            //let the other dude know he better fade out
            QueuedAbilityUse.hasTriggeredFadeOut = true;
            // Emptying the queue first makes the fade-out effect queued below the only pending
            // cross-chunk effect.
            if ( Game.Instance.QueuedCrossChunkEffects.Count > 0 ) Game.Instance.QueuedCrossChunkEffects.Clear();//clear anything else, if there is something else
            // Returning false right after queuing the effect defers the ability at least once, so
            // the fade has a chance to start before the caller quits or exits.
            Game.Instance.AddQueuedCrossChunkEffect( new CrossChunkEffect( true ) );
            return false;
        }
        return true;
    }

    /// <summary>
    /// Wraps TryExecuteInner so the generating process and replaying processes agree on a single
    /// result type. The generator's inner outcome becomes the official Result.ResultType. A
    /// replaying process runs the same inner logic against the already-filled result and reports
    /// whether it reached the same outcome. The returned value is the one callers should act on.
    /// </summary>
    public static AbilityUseResultType TryExecute(
        QueuedAbilityUse QueuedAbilityUse,
        AbilityUseResult Result
        )
    {
        // On the generating side, the inner paired checks compare against Result.ResultType.
        // Resetting it to Unknown means none of those checks can fire from a stale value, so only
        // local state decides the outcome here.
        if ( Result.IsBeingGeneratedByThisProcess ) {
            //this is newly generated, so let's reset it to unknown for safety purposes
            Result.ResultType = AbilityUseResultType.Unknown;
        } else {
            // A replaying process needs the owner's outcome as its reference. If that outcome is
            // still Unknown, there is nothing to replay against, so this throws instead of
            // guessing.
            if ( Result.ResultType == AbilityUseResultType.Unknown )
                throw new Exception( "Ability.TryExecute:" + QueuedAbilityUse.AbilityTypeData.Type + ": IsActuallySimulatingThisAsChunkOwner is false but Result.ResultType has not been populated!" );
        }

        // Runs the actual ability. The inner code reads Result.ResultType to mirror the owner's
        // failures, and on the generating side it also fills the payload fields of Result.
        AbilityUseResultType Toret = TryExecuteInner( QueuedAbilityUse, Result );

        // The generator copies its own outcome into Result, so the value returned at the end is
        // the inner one.
        if ( Result.IsBeingGeneratedByThisProcess ) {
            //we're generating this with the override one, so the inner call will set the actual result.
            //We now need to propagate that through to this one	
            Result.ResultType = Toret;
        } else {
            //we're not generating this by our process; that means that our own internal understanding of what should
            //do is meaningless, and we should just disregard it.
            if ( Result.ResultType != Toret ) {
                //they aren't the same...so use the official one.  Also,report!
                //but first, is the ability type one that might not match? If so, we'll silently get what we're given,
                //as it's not something that will cause desync
                bool IsAbilityTypeThatCanMismatchForReason =
                    QueuedAbilityUse.AbilityTypeData.ResultTypesThatDoNotRepresentBugsIfPlaybackReturnsThemInsteadOfWhatGenerationReturned.Contains( Toret );

                // The allowed set is checked against the local outcome (Toret), not the owner's. A
                // listed local outcome is accepted silently, and the owner's value is returned at
                // the end. Example: owner Success, local EntityNotFound, and EntityNotFound is not
                // in the set. In that case developer mode asserts and the caller gets
                // ExceptionOccurredDoNotEchoUnderAnyCircumstances instead of Success.
                if ( !IsAbilityTypeThatCanMismatchForReason ) {
                    // The mismatch is reported only in developer mode. The changed return value
                    // below applies in every mode.
                    if ( Game.Instance.IsDeveloperMode )
                        ZenmevelDebugging.ProcessAssertionFailure( "Ability.TryExecute:" + QueuedAbilityUse.AbilityTypeData.Type + ": client's result type '" + Toret + "' does not match owner's result type '" + Result.ResultType + "'" );
                    return AbilityUseResultType.ExceptionOccurredDoNotEchoUnderAnyCircumstances;
                }
            }
        }

        // This line is reached after generation (the inner value was just copied in), after a
        // replay that matched, and after an accepted mismatch. In every one of these cases it
        // returns the owner's recorded outcome.
        return Result.ResultType;
    }

    static readonly List<long> temp_PotentialTargetIDs = new List<long>();
    static DateTime LastCannotBeUsedNowMessageTime = DateTime.Now;
    /// <summary>
    /// Executes one ability use and returns why it stopped, or Success. Each case reads its
    /// parameters from the packed fields of QueuedAbilityUse (Magnitude, IntMagnitude, TargetPoint,
    /// OriginPoint, RelatedBool). These fields mean different things in each case. Failures return
    /// before any change that follows them, but changes made earlier in the case stay in place. Any
    /// exception other than IntentionallyCausedException becomes
    /// ExceptionOccurredDoNotEchoUnderAnyCircumstances.
    /// </summary>
    static AbilityUseResultType TryExecuteInner(
        QueuedAbilityUse QueuedAbilityUse,
        AbilityUseResult Result
        ) {
        // The branch choice goes through the type-data lookup, not the raw enum on the queued use.
        // An unknown type therefore throws here, before the try block, and is not converted into a
        // result type.
        AbilityTypeData effectiveTypeData = Ability.GetEffectiveTypeData( QueuedAbilityUse.AbilityTypeData.Type );

        // The sending account is resolved once by its primary ID. Branches that queue action
        // replays call methods on it directly, so they need the sender to resolve to an existing
        // account.
        PlayerAccount actualPlayerAccount = World.Instance.GetPlayerAccountByPrimaryID( QueuedAbilityUse.SendingPlayerAccountID );
        PlayerAccount playerAccount = actualPlayerAccount;

        // Wraps the whole dispatch, so a failure inside any case is reported once and returned as
        // a result type.
        try {
            switch ( effectiveTypeData.Type ) {
                // Starts a mission on a city-map node. The generator validates the node, builds
                // the mission and serializes it into Result.PreSerializedData. Both sides then
                // clear mission data and load it from that string, so all processes build the
                // mission from identical data.
                case AbilityType.StartMissionAtCityMapNode: {
                    if ( World.Instance.HasTrialExpiredForThisGame ) return AbilityUseResultType.TrialExceeded;
                    // A paired check is used throughout this method. On the generating side
                    // ResultType was reset to Unknown, so this line can only fire during a replay.
                    // There it makes the replay stop with the owner's failure even if the local
                    // world would pass. Each pair must return the same value, or TryExecute sees a
                    // mismatch.
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.TrialExceeded ) return AbilityUseResultType.TrialExceeded;

                    // Starting a mission is refused while one is already running.
                    if ( World.Instance.GetIsInMission() ) return AbilityUseResultType.MissionInProgress; //respect time frames
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.MissionInProgress ) return AbilityUseResultType.MissionInProgress;

                    // Refuses to start once a campaign ending has been detected, whatever its
                    // kind.
                    if ( World.Instance.DetectedCampaignEnd != GameEndType.None ) return AbilityUseResultType.CampaignOver; //respect campaign ending;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.CampaignOver ) return AbilityUseResultType.CampaignOver; //respect campaign ending;

                    // Refuses to start while the exo power-balance check fails. A player cannot
                    // launch a mission until that check passes.
                    if ( !World.Instance.GetAreAllExosPowerBalanced( null ) ) return AbilityUseResultType.ExoNotPowerBalanced;//respect power balancing...this also prevents you from ever going on new missions with unbalanced exos
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.ExoNotPowerBalanced ) return AbilityUseResultType.ExoNotPowerBalanced;//respect power balancing...this also prevents you from ever going on new missions with unbalanced exos

                    // This runs before node validation. A generator that then fails a node check
                    // still leaves the previous mission data cleared and the result window closed.
                    World.Instance.ClearAllMissionLevelData();

                    MissionResultWindow.Instance.ForceClose();

                    if ( Result.IsBeingGeneratedByThisProcess ) {
                        // In this branch Magnitude carries the city-map node ID.
                        int targetPointID = QueuedAbilityUse.Magnitude;
                        CityMapNode targetPoint = World.Instance.FindCityMapNodeByID( targetPointID );
                        // Checks run in a fixed order: the node must exist, must have a mission
                        // type, must not have been attempted, and must be within deployment range.
                        // Only the first failure is reported.
                        if ( targetPoint == null ) return AbilityUseResultType.CityMapNodeNotFound;
                        MissionMapType missionMapType = targetPoint.TypeData.MissionMapType;
                        if ( missionMapType == MissionMapType.None ) return AbilityUseResultType.CityMapNodeHasNoMission;
                        if ( targetPoint.State != CityMapNodeState.NotAttempted ) return AbilityUseResultType.CityMapNodeCompleted;
                        // The node must be inside the deployment range. Example: range 3 and fog
                        // distance 4 gives CiityMapNodeInFog, while a distance of exactly 3
                        // passes.
                        if ( targetPoint.GetFogOfWarDistance() > World.Instance.CommanderData.CityMapDeploymentRange ) return AbilityUseResultType.CiityMapNodeInFog;

                        // Resets the IsNew marker on every part before the mission begins. The
                        // replay branch calls the same helper, so part flags agree on every side.
                        Ability.Helper_ClearAllModuleNewFlags();

                        // The seed comes from PermanentRandom on the generating side only. Replays
                        // never call GenerateNewMission; they get the result through
                        // PreSerializedData.
                        if ( !World.Instance.GenerateNewMission( targetPoint.PrimaryKeyID, Configuration.PermanentRandom.Next() ) )
                            throw new Exception( "Panic! Could Not Create Mission!" );

                        //now serialize it to a buffer, so we can deserialize it back in the other process
                        ZenmevelSerializationBuffer tempBuffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
                        // The temporary buffer is shared, so it is released in finally even if
                        // serialization throws.
                        try {
                            World.Instance.SerializeMissionDataTo( tempBuffer, true );

                            // The string travels inside the result to the replaying processes, and
                            // this process also loads from it further down.
                            Result.PreSerializedData = tempBuffer.ToString();
                        } finally {
                            ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
                        }
                    } else {
                        // A replay echoes the owner's node-validation failures here, because the
                        // node checks above ran only on the generating side. Any other value falls
                        // through, and the replay loads the mission.
                        switch ( Result.ResultType ) {
                            case AbilityUseResultType.CityMapNodeNotFound: return AbilityUseResultType.CityMapNodeNotFound;
                            case AbilityUseResultType.CityMapNodeHasNoMission: return AbilityUseResultType.CityMapNodeHasNoMission;
                            case AbilityUseResultType.CityMapNodeCompleted: return AbilityUseResultType.CityMapNodeCompleted;
                            case AbilityUseResultType.CiityMapNodeInFog: return AbilityUseResultType.CiityMapNodeInFog;
                        }

                        // Matches the flag reset done on the generating side before generation.
                        Ability.Helper_ClearAllModuleNewFlags();
                    }

                    //clear it out first, always, to deal with edge cases like filling it out because you are host and then 
                    //'retrying' before the situation is deserialized the second time
                    World.Instance.ClearAllMissionLevelData();

                    //okay, so now even the generating process needs to deserialize.  But the thing is that since we just generated, instead of loading from scratch, 
                    //We need to tell it to hold off on serializing and instead just keep the currently generated world data
                    ZenmevelDeserializationBuffer deserializationBuffer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer();
                    // The deserialization buffer is also a shared temporary buffer, so it is
                    // released in finally.
                    try {
                        // Both sides load the same PreSerializedData string. A replay therefore
                        // needs the string that the generator filled in.
                        deserializationBuffer.ClearAndSwitchTo( Result.PreSerializedData );
                        // Loading uses the current world version. The trailing true is the option
                        // that the comment above describes for keeping the generated world data.
                        World.Instance.DeserializeMissionDataFrom( deserializationBuffer, Configuration.GetCurrentWorldVersion(), true );
                    } finally {
                        ZenmevelDeserializationBuffer.ReleaseTemporaryBuffer();
                    }

                    // Post-creation logic runs only after the loaded data is in place, identically
                    // on both sides.
                    World.Instance.PerformPostMissionCreationOrDeserializationLogic();
                    // Viewport centring comes last, once the current exo exists in the loaded
                    // mission.
                    World.Instance.CenterViewportOnCurrentExo();
                }
                break;

                // Orders an entity (IntMagnitude) to walk to a tile (TargetPoint.X) reachable
                // within one turn. The generator replaces the account's queued replays with a
                // single multi-step move.
                case AbilityType.DirectMovementOrderFromPlayer: {
                    if ( World.Instance.HasTrialExpiredForThisGame ) return AbilityUseResultType.TrialExceeded;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.TrialExceeded ) return AbilityUseResultType.TrialExceeded;

                    GameEntity entityToMove = World.Instance.FindGameEntityByID( QueuedAbilityUse.IntMagnitude, true );
                    if ( entityToMove == null ) return AbilityUseResultType.EntityNotFound;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.EntityNotFound ) return AbilityUseResultType.EntityNotFound;

                    // Reads the mutable data returned for false. The key-movement branches below
                    // read the one returned for true instead.
                    AIMutableGameEntityData entityToMoveMutable = entityToMove.GetMutable( false );
                    if ( entityToMoveMutable.CurrentMapTile == null ) return AbilityUseResultType.EntityHasNoTile;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.EntityHasNoTile ) return AbilityUseResultType.EntityHasNoTile;

                    WorldMapTile destinationMapTile = World.Instance.FindMapTileByPrimaryKeyID( QueuedAbilityUse.TargetPoint.X );
                    if ( destinationMapTile == null ) return AbilityUseResultType.WorldMapTileNotFound;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.WorldMapTileNotFound ) return AbilityUseResultType.WorldMapTileNotFound;

                    // Only tiles reachable within one turn are accepted. Anything farther is
                    // refused as EntityCannotPathThere.
                    if ( !destinationMapTile.GetCanEntityMoveHereInOneTurn( entityToMove, false ) ) return AbilityUseResultType.EntityCannotPathThere;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.EntityCannotPathThere ) return AbilityUseResultType.EntityCannotPathThere;

                    if ( Result.IsBeingGeneratedByThisProcess ) {
                        // Clearing before CanAdd means each direct order replaces whatever replay
                        // was pending for this account, rather than queuing behind it.
                        actualPlayerAccount.QueuedActionReplaysForAccount_ServerOnly_Clear();
                        if ( !actualPlayerAccount.QueuedActionReplaysForAccount_ServerOnly_CanAdd() ) return AbilityUseResultType.PlayerCannotAddActionReplay;

                        // MessageID ties the replay to the queued use that produced it.
                        ActionReplay actionReplay = ActionReplay.Create_MoveMulti( entityToMove, destinationMapTile, QueuedAbilityUse.MessageID );

                        // Marks the replay as coming from a direct player order, not from
                        // automated logic.
                        actionReplay.IsFromDirectOrder = true;

                        actualPlayerAccount.QueuedActionReplaysForAccount_ServerOnly_Add( actionReplay );
                    } else {
                        // A replay cannot run the generator's queue checks, so it echoes the
                        // owner's refusal.
                        if ( Result.ResultType == AbilityUseResultType.PlayerCannotAddActionReplay ) return AbilityUseResultType.PlayerCannotAddActionReplay;
                    }
                }
                    break;

                // Moves an entity one step in a direction. Unlike the ID-based branches, it works
                // from the mutable data returned for true.
                case AbilityType.KeyDirectionalMovementOrderFromPlayer_Deprecated: {
                    if ( World.Instance.HasTrialExpiredForThisGame ) return AbilityUseResultType.TrialExceeded;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.TrialExceeded ) return AbilityUseResultType.TrialExceeded;

                    GameEntity entityToMove = World.Instance.FindGameEntityByID( QueuedAbilityUse.IntMagnitude, true );
                    if ( entityToMove == null ) return AbilityUseResultType.EntityNotFound;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.EntityNotFound ) return AbilityUseResultType.EntityNotFound;

                    // If that data has no tile yet, it is first filled from the data returned for
                    // false, so the direction below has a starting tile.
                    if ( entityToMove.GetMutable( true ).CurrentMapTile == null ) entityToMove.GetMutable( false ).CopyTo( entityToMove.GetMutable( true ) );
                    AIMutableGameEntityData entityToMoveMutable = entityToMove.GetMutable( true );
                    if ( entityToMoveMutable.CurrentMapTile == null ) return AbilityUseResultType.EntityHasNoTile;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.EntityHasNoTile ) return AbilityUseResultType.EntityHasNoTile;


                    // TargetPoint.X carries a FourDirection value, not a tile ID, in this branch.
                    FourDirection fourDirection = (FourDirection)QueuedAbilityUse.TargetPoint.X;

                    // Unlike the direct movement branch, this clears the account's queued replays
                    // on both the generating and the replaying side, and it does so before the
                    // remaining checks.
                    actualPlayerAccount.QueuedActionReplaysForAccount_ServerOnly_Clear();

                    // Stepping off the edge of the map gives no neighbour and ends with
                    // WorldMapTileNotFound.
                    WorldMapTile destinationMapTile = entityToMoveMutable.CurrentMapTile.GetNeighborByDirection( fourDirection );
                    if ( destinationMapTile == null ) return AbilityUseResultType.WorldMapTileNotFound;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.WorldMapTileNotFound ) return AbilityUseResultType.WorldMapTileNotFound;

                    // The tile must be enterable by this entity and also reachable within one
                    // turn. Each check has its own result type.
                    if ( !destinationMapTile.GetCanBeEnteredBy( entityToMove, false, true, true ) ) return AbilityUseResultType.EntityCannotEnterTile;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.EntityCannotEnterTile ) return AbilityUseResultType.EntityCannotEnterTile;

                    if ( !destinationMapTile.GetCanEntityMoveHereInOneTurn( entityToMove, false ) ) return AbilityUseResultType.EntityCannotPathThere;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.EntityCannotPathThere ) return AbilityUseResultType.EntityCannotPathThere;

                    if ( Result.IsBeingGeneratedByThisProcess ) {
                        if ( !actualPlayerAccount.QueuedActionReplaysForAccount_ServerOnly_CanAdd() ) return AbilityUseResultType.PlayerCannotAddActionReplay;

                        // Creates a single-step move to the adjacent tile.
                        ActionReplay actionReplay = ActionReplay.Create_MoveSingle( entityToMove, destinationMapTile, QueuedAbilityUse.MessageID );

                        actionReplay.IsFromDirectOrder = true;
                        actualPlayerAccount.QueuedActionReplaysForAccount_ServerOnly_Add( actionReplay );
                    } else {
                        if ( Result.ResultType == AbilityUseResultType.PlayerCannotAddActionReplay ) return AbilityUseResultType.PlayerCannotAddActionReplay;
                    }
                }
                    break;

                // Moves an entity to a specific tile ID. It uses the same true-view setup and
                // checks as the directional branch, plus a validity check on the built replay.
                case AbilityType.KeySingleTileMovementOrderFromPlayer: {
                    if ( World.Instance.HasTrialExpiredForThisGame ) return AbilityUseResultType.TrialExceeded;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.TrialExceeded ) return AbilityUseResultType.TrialExceeded;

                    GameEntity entityToMove = World.Instance.FindGameEntityByID( QueuedAbilityUse.IntMagnitude, true );
                    if ( entityToMove == null ) return AbilityUseResultType.EntityNotFound;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.EntityNotFound ) return AbilityUseResultType.EntityNotFound;

                    if ( entityToMove.GetMutable( true ).CurrentMapTile == null ) entityToMove.GetMutable( false ).CopyTo( entityToMove.GetMutable( true ) );
                    AIMutableGameEntityData entityToMoveMutable = entityToMove.GetMutable( true );
                    if ( entityToMoveMutable.CurrentMapTile == null ) return AbilityUseResultType.EntityHasNoTile;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.EntityHasNoTile ) return AbilityUseResultType.EntityHasNoTile;

                    // As in the directional branch, the queued replays are cleared on every side
                    // before the remaining checks.
                    actualPlayerAccount.QueuedActionReplaysForAccount_ServerOnly_Clear();

                    WorldMapTile destinationMapTile = World.Instance.FindMapTileByPrimaryKeyID( QueuedAbilityUse.TargetPoint.X );
                    if ( destinationMapTile == null ) return AbilityUseResultType.WorldMapTileNotFound;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.WorldMapTileNotFound ) return AbilityUseResultType.WorldMapTileNotFound;

                    if ( !destinationMapTile.GetCanBeEnteredBy( entityToMove, false, true, true ) ) return AbilityUseResultType.EntityCannotEnterTile;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.EntityCannotEnterTile ) return AbilityUseResultType.EntityCannotEnterTile;

                    if ( !destinationMapTile.GetCanEntityMoveHereInOneTurn( entityToMove, false ) ) return AbilityUseResultType.EntityCannotPathThere;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.EntityCannotPathThere ) return AbilityUseResultType.EntityCannotPathThere;

                    if ( Result.IsBeingGeneratedByThisProcess ) {
                        if ( !actualPlayerAccount.QueuedActionReplaysForAccount_ServerOnly_CanAdd() ) return AbilityUseResultType.PlayerCannotAddActionReplay;

                        ActionReplay actionReplay = ActionReplay.Create_MoveSingle( entityToMove, destinationMapTile, QueuedAbilityUse.MessageID );
                        // The built replay must itself be valid. If it is not, the result is
                        // ActionIsNotValidToExecute and nothing is queued. The replay branch
                        // echoes this at the matching else.
                        if ( !actionReplay.IsValidToExecute( false ) ) return AbilityUseResultType.ActionIsNotValidToExecute;

                        actionReplay.IsFromDirectOrder = true;

                        actualPlayerAccount.QueuedActionReplaysForAccount_ServerOnly_Add( actionReplay );
                    } else {
                        if ( Result.ResultType == AbilityUseResultType.PlayerCannotAddActionReplay ) return AbilityUseResultType.PlayerCannotAddActionReplay;
                        if ( Result.ResultType == AbilityUseResultType.ActionIsNotValidToExecute ) return AbilityUseResultType.ActionIsNotValidToExecute;
                    }
                }
                    break;

                // Queues a wait for the entity. It has no tile checks, so only the entity lookup
                // and the queue capacity can fail.
                case AbilityType.WaitOrderFromPlayer: {
                    if ( World.Instance.HasTrialExpiredForThisGame ) return AbilityUseResultType.TrialExceeded;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.TrialExceeded ) return AbilityUseResultType.TrialExceeded;

                    GameEntity entityToMove = World.Instance.FindGameEntityByID( QueuedAbilityUse.IntMagnitude, true );
                    if ( entityToMove == null ) return AbilityUseResultType.EntityNotFound;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.EntityNotFound ) return AbilityUseResultType.EntityNotFound;

                    if ( Result.IsBeingGeneratedByThisProcess ) {
                        actualPlayerAccount.QueuedActionReplaysForAccount_ServerOnly_Clear();
                        if ( !actualPlayerAccount.QueuedActionReplaysForAccount_ServerOnly_CanAdd() ) return AbilityUseResultType.PlayerCannotAddActionReplay;

                        if ( entityToMove != null ) {
                            // The wait replay needs only the entity and the message ID.
                            ActionReplay actionReplay = ActionReplay.Create_Wait( entityToMove, QueuedAbilityUse.MessageID );
                            actionReplay.IsFromDirectOrder = true;

                            actualPlayerAccount.QueuedActionReplaysForAccount_ServerOnly_Add( actionReplay );
                        }
                    } else {
                        if ( Result.ResultType == AbilityUseResultType.PlayerCannotAddActionReplay ) return AbilityUseResultType.PlayerCannotAddActionReplay;
                    }
                }
                    break;

                // Orders an entity to hack a target tile. The attacker must have a tile, and the
                // target must be a door or a hackable computer.
                case AbilityType.DirectHackOrderFromPlayer: {
                    if ( World.Instance.HasTrialExpiredForThisGame ) return AbilityUseResultType.TrialExceeded;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.TrialExceeded ) return AbilityUseResultType.TrialExceeded;

                    GameEntity attackingEntity = World.Instance.FindGameEntityByID( QueuedAbilityUse.IntMagnitude, true );
                    if ( attackingEntity == null ) return AbilityUseResultType.EntityNotFound;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.EntityNotFound ) return AbilityUseResultType.EntityNotFound;

                    AIMutableGameEntityData attackingEntityMutable = attackingEntity.GetMutable( false );
                    if ( attackingEntityMutable.CurrentMapTile == null ) return AbilityUseResultType.EntityHasNoTile;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.EntityHasNoTile ) return AbilityUseResultType.EntityHasNoTile;

                    WorldMapTile destinationMapTile = World.Instance.FindMapTileByPrimaryKeyID( QueuedAbilityUse.TargetPoint.X );
                    if ( destinationMapTile == null ) return AbilityUseResultType.WorldMapTileNotFound;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.WorldMapTileNotFound ) return AbilityUseResultType.WorldMapTileNotFound;

                    // The target tile's type is read from its official mutable data.
                    AIMutableMapTileData effectiveTileDataForOfficialThreadOnly = destinationMapTile.GetMutable( false );
                    // Doors and hackable computers both pass. Every other tile gets
                    // WorldMapTileIsNotDoor, even when it is a computer that is not hackable.
                    if ( !destinationMapTile.GetIsDoor( false ) && !effectiveTileDataForOfficialThreadOnly.TypeData.IsHackableComputer ) return AbilityUseResultType.WorldMapTileIsNotDoor;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.WorldMapTileIsNotDoor ) return AbilityUseResultType.WorldMapTileIsNotDoor;

                    if ( Result.IsBeingGeneratedByThisProcess ) {
                        actualPlayerAccount.QueuedActionReplaysForAccount_ServerOnly_Clear();
                        if ( !actualPlayerAccount.QueuedActionReplaysForAccount_ServerOnly_CanAdd() ) return AbilityUseResultType.PlayerCannotAddActionReplay;

                        // Only the generating side builds the hack replay. Replays receive it
                        // through the SendActionReplays path.
                        ActionReplay actionReplay = ActionReplay.Create_Hack( attackingEntity, destinationMapTile, QueuedAbilityUse.MessageID );

                        actionReplay.IsFromDirectOrder = true;

                        actualPlayerAccount.QueuedActionReplaysForAccount_ServerOnly_Add( actionReplay );
                    } else {
                        if ( Result.ResultType == AbilityUseResultType.PlayerCannotAddActionReplay ) return AbilityUseResultType.PlayerCannotAddActionReplay;
                    }
                }
                    break;

                // Both attack kinds share one branch. The kind selects the ground-shot flag for
                // the range check and the replay creator in the inner switch.
                case AbilityType.DirectAttackOrderFromPlayer_GroundShot:
                case AbilityType.DirectAttackOrderFromPlayer_DirectShot: {
                    if ( World.Instance.HasTrialExpiredForThisGame ) return AbilityUseResultType.TrialExceeded;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.TrialExceeded ) return AbilityUseResultType.TrialExceeded;

                    GameEntity attackingEntity = World.Instance.FindGameEntityByID( QueuedAbilityUse.IntMagnitude, true );
                    if ( attackingEntity == null ) return AbilityUseResultType.EntityNotFound;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.EntityNotFound ) return AbilityUseResultType.EntityNotFound;

                    AIMutableGameEntityData attackingEntityMutable = attackingEntity.GetMutable( false );

                    WorldMapTile destinationMapTile = World.Instance.FindMapTileByPrimaryKeyID( QueuedAbilityUse.TargetPoint.X );
                    if ( destinationMapTile == null ) return AbilityUseResultType.WorldMapTileNotFound;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.WorldMapTileNotFound ) return AbilityUseResultType.WorldMapTileNotFound;

                    // OriginPoint.X names the weapon system. It is searched on the attacking
                    // entity only.
                    EntitySystem fromSystem = attackingEntity.FindSystemByPrimaryKeyID( QueuedAbilityUse.OriginPoint.X );
                    if ( fromSystem == null ) return AbilityUseResultType.SystemNotFound;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.SystemNotFound ) return AbilityUseResultType.SystemNotFound;

                    AIMutableSystemData fromSystemMutable = fromSystem.GetMutable( false );

                    if ( Result.IsBeingGeneratedByThisProcess ) {
                        actualPlayerAccount.QueuedActionReplaysForAccount_ServerOnly_Clear();
                        if ( !actualPlayerAccount.QueuedActionReplaysForAccount_ServerOnly_CanAdd() ) return AbilityUseResultType.PlayerCannotAddActionReplay;

                        // A single-pass loop, used so that any failed weapon check can break out
                        // without queuing a replay. The queue has already been cleared and the
                        // result is still Success. Example: with zero ammo, the account ends with
                        // an empty queue and Success.
                        while ( true ) {
                            if ( fromSystemMutable.GetEffectiveAttackPower() <= 0 ) break;
                            if ( fromSystemMutable.GetEffectiveAttackRange() <= 0 ) break;

                            if ( fromSystemMutable.CalculateCurrentAmmo() <= 0 ) break;

                            // The fifth argument is true only for ground shots. The same check
                            // therefore covers both shot kinds.
                            if ( !World.Instance.GetCanEntityShootAtTileNow( attackingEntity, fromSystem, destinationMapTile, false, effectiveTypeData.Type == AbilityType.DirectAttackOrderFromPlayer_GroundShot, false, false ) ) break;

                            switch ( effectiveTypeData.Type ) {
                                case AbilityType.DirectAttackOrderFromPlayer_DirectShot: {
                                    // RelatedBool is passed through to the direct-shot replay.
                                    ActionReplay actionReplay = ActionReplay.Create_AttackTile_DirectShot(
                                        attackingEntity, destinationMapTile, fromSystem, QueuedAbilityUse.MessageID, QueuedAbilityUse.RelatedBool );

                                    actionReplay.IsFromDirectOrder = true;

                                    actualPlayerAccount.QueuedActionReplaysForAccount_ServerOnly_Add( actionReplay );
                                }
                                    break;
                                case AbilityType.DirectAttackOrderFromPlayer_GroundShot: {
                                    // RelatedBool is passed through to the ground-shot replay as
                                    // well.
                                    ActionReplay actionReplay = ActionReplay.Create_AttackTile_GroundShot(
                                        attackingEntity, destinationMapTile, fromSystem, QueuedAbilityUse.MessageID, QueuedAbilityUse.RelatedBool );

                                    actionReplay.IsFromDirectOrder = true;

                                    actualPlayerAccount.QueuedActionReplaysForAccount_ServerOnly_Add( actionReplay );
                                }
                                    break;
                            }

                            // Ends the single pass after a replay has been queued.
                            break;
                        }
                    } else {
                        if ( Result.ResultType == AbilityUseResultType.PlayerCannotAddActionReplay ) return AbilityUseResultType.PlayerCannotAddActionReplay;
                    }
                }
                    break;

                // Switches an entity (IntMagnitude) to the exo whose ID is in TargetPoint.X by
                // queuing a switch replay.
                case AbilityType.StartSwitchToExo: {
                    if ( World.Instance.HasTrialExpiredForThisGame ) return AbilityUseResultType.TrialExceeded;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.TrialExceeded ) return AbilityUseResultType.TrialExceeded;

                    int entityID = QueuedAbilityUse.IntMagnitude;

                    GameEntity entity = World.Instance.FindGameEntityByID( entityID, true );
                    if ( entity == null ) return AbilityUseResultType.EntityNotFound;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.EntityNotFound ) return AbilityUseResultType.EntityNotFound;


                    if ( Result.IsBeingGeneratedByThisProcess ) {
                        actualPlayerAccount.QueuedActionReplaysForAccount_ServerOnly_Clear();
                        if ( !actualPlayerAccount.QueuedActionReplaysForAccount_ServerOnly_CanAdd() ) return AbilityUseResultType.PlayerCannotAddActionReplay;

                        ActionReplay actionReplay = ActionReplay.Create_SwitchToExo( entity, QueuedAbilityUse.TargetPoint.X );
                        // An invalid switch is reported with the same code as a full queue. The
                        // replay's single echo below therefore covers both cases.
                        if ( !actionReplay.IsValidToExecute( false ) ) return AbilityUseResultType.PlayerCannotAddActionReplay;

                        actionReplay.IsFromDirectOrder = true;

                        actualPlayerAccount.QueuedActionReplaysForAccount_ServerOnly_Add( actionReplay );
                    } else {
                        if ( Result.ResultType == AbilityUseResultType.PlayerCannotAddActionReplay ) return AbilityUseResultType.PlayerCannotAddActionReplay;
                    }
                }
                    break;

                // Delivers a batch of action replays. On a host the list is not copied, as its
                // comment explains. Other processes append the carried replays, in order, to the
                // world's official play list. A null list adds nothing.
                case AbilityType.SendActionReplays: {
                    if ( World.Instance.HasTrialExpiredForThisGame ) return AbilityUseResultType.TrialExceeded;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.TrialExceeded ) return AbilityUseResultType.TrialExceeded;

                    //if this is the host client, we got them from the server, which means it handled putting them in the array.
                    if ( Game.Instance.ProcessMode != ProcessMode.SinglePlayerOrMultiplayerHost ) {
                        //otherwise, we've got the array, so put them onto the world
                        if ( QueuedAbilityUse.ActionReplays != null )
                            for ( int i = 0 ; i < QueuedAbilityUse.ActionReplays.Count ; i++ ) World.Instance.OfficialActionReplaysToPlay.Add( QueuedAbilityUse.ActionReplays[i] );
                    }
                }
                    break;

                // A mission defeat is applied directly, without trial or result-type checks, so
                // every process runs the same steps.
                case AbilityType.DeclareMissionDefeat: {
                    World.Instance.HandleLocalMissionLoss();

                    //special case: declaring if you're dead does not respect the basic rules...you don't have to wait for the turn boundary, you can just do it!
                    CityMapNode node = World.Instance.FindCityMapNodeByID( World.Instance.MissionFromCityMapNodeID );
                    // The node the mission started from records a failed conclusion. If no such
                    // node is found, that step is skipped.
                    if ( node != null ) node.ProcessConclusionOfMission( false );
                }
                    break;
                // Same as defeat, but the node records a successful conclusion.
                case AbilityType.DeclareMissionVictory: {
                    World.Instance.HandleLocalMissionVictory();

                    //special case: declaring if you're dead does not respect the basic rules...you don't have to wait for the turn boundary, you can just do it!
                    CityMapNode node = World.Instance.FindCityMapNodeByID( World.Instance.MissionFromCityMapNodeID );
                    if ( node != null ) node.ProcessConclusionOfMission( true );
                }
                    break;
                // Campaign outcomes only call the world handler. They have no node or result-type
                // handling.
                case AbilityType.DeclareCampaignDefeat: {
                    World.Instance.HandleLocalCampaignLoss();
                }
                    break;
                case AbilityType.DeclareCampaignVictory: {
                    World.Instance.HandleLocalCampaignVictory();
                }
                    break;

                // Grants a loot part. The generator creates it and stores it in the result, and
                // every side then adds that same object to the inventory.
                case AbilityType.GrantRandomSystemPart: {
                    SystemModuleType systemType = SystemModuleType.None;
                    // Values are used only inside the accepted range; anything outside it falls
                    // back to None. Example: OriginPoint.X of 0 or 125 gives
                    // SystemModuleType.None.
                    if ( QueuedAbilityUse.OriginPoint.X > 0 && QueuedAbilityUse.OriginPoint.X < 125 ) systemType = (SystemModuleType)QueuedAbilityUse.OriginPoint.X;

                    SystemModuleRarity rarityType = SystemModuleRarity.None;
                    // Rarity is taken from OriginPoint.Y only for values 1 to 5. Any other value
                    // leaves it as None.
                    if ( QueuedAbilityUse.OriginPoint.Y > 0 && QueuedAbilityUse.OriginPoint.Y < 6 ) rarityType = (SystemModuleRarity)QueuedAbilityUse.OriginPoint.Y;

                    CityMapNodeType cityNodeType = CityMapNodeType.None;
                    // The city-node type is taken from TargetPoint.X only for values 1 to 23. Any
                    // other value leaves it as None.
                    if ( QueuedAbilityUse.TargetPoint.X > 0 && QueuedAbilityUse.TargetPoint.X < 24 ) cityNodeType = (CityMapNodeType)QueuedAbilityUse.TargetPoint.X;

                    SystemModule mod;
                    if ( Result.IsBeingGeneratedByThisProcess ) {
                        // Only the generator rolls the part. Its IsNew marker comes from
                        // RelatedBool, and the object is placed in the result for the replays.
                        mod = World.Instance.GenerateNewRandomLootPart( systemType, cityNodeType, rarityType, true, false );
                        mod.IsNew = QueuedAbilityUse.RelatedBool;
                        Result.NewlyCreatedSystemModule = mod;
                    } else {
                        // Replays reuse the generator's part object instead of rolling their own.
                        mod = Result.NewlyCreatedSystemModule;
                    }

                    // Every side adds the part to its inventory and shows the loot message.
                    World.Instance.InventoryParts.Add( mod );
                    ZenmevelGUIManager.Instance.AddLocalMessage( string.Format( Language.Current.GetValue( "LootObtained" ), mod.GetDisplayName( true, "" ) ), ColorMath.White );
                    // If a mission end has been detected while still in a mission, the loot is
                    // listed in the result window. In a running mission a sound plays instead.
                    // Outside a mission neither happens.
                    if ( World.Instance.DetectedMissionEnd != GameEndType.None && World.Instance.GetIsInMission() )
                        MissionResultWindow.Instance.AddResultListLine( string.Format( Language.Current.GetValue( "LootObtained" ), mod.GetDisplayName( true, "" ) ) );
                    else if ( World.Instance.GetIsInMission() ) {
                        Game.Instance.PlaySound( "LootChest", SoundType.GeneralSound );
                    }

                    //give a floating text, under certain circumstances
                    GameEntity entity = World.Instance.FindGameEntityByID( QueuedAbilityUse.IntMagnitude, true );
                    // IntMagnitude may name no entity, or one with no tile. In those cases the
                    // floating text is skipped.
                    if ( entity != null ) {
                        AIMutableGameEntityData entityMutable = entity.GetMutable( false );
                        if ( entityMutable.CurrentMapTile != null )
                            entity.AddFloatingText( mod.GetDisplayName( true, "" ), ColorMath.White );
                    }

                    // Only windows that will be drawn on the next GUI frame are told about the
                    // change.
                    if ( ExoCustomizationWindow.Instance.ShouldBeDrawnNextGUIFrame ) ExoCustomizationWindow.Instance.HandleNotificationOfChangeFromAbilityProcessing();
                    if ( InventoryWindow.Instance.ShouldBeDrawnNextGUIFrame ) InventoryWindow.Instance.HandleNotificationOfChangeFromAbilityProcessing();
                    if ( SystemModuleSelectionWindow.Instance.ShouldBeDrawnNextGUIFrame ) SystemModuleSelectionWindow.Instance.HandleNotificationOfChangeFromAbilityProcessing();
                    if ( StoreWindow.Instance.ShouldBeDrawnNextGUIFrame ) StoreWindow.Instance.HandleNotificationOfChangeFromAbilityProcessing();
                }
                    break;
                // Fills store slot IntMagnitude with a freshly rolled part. It replaces the slot's
                // current part, or appends a new one.
                case AbilityType.PopulateBuyableItem: {
                    int relatedInt1 = QueuedAbilityUse.IntMagnitude;
                    // Valid slots run from 0 up to the maximum minus one. Example: with a maximum
                    // of 8, slot 8 gives StoreIndexInvalid.
                    if ( relatedInt1 < 0 || relatedInt1 >= World.Instance.CommanderData.GetMaxNumberOfStoreParts() ) return AbilityUseResultType.StoreIndexInvalid;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.StoreIndexInvalid ) return AbilityUseResultType.StoreIndexInvalid;

                    SystemModule currentContents = null;
                    // A slot index at or beyond the current list length has no contents yet.
                    if ( relatedInt1 < World.Instance.BuyableParts.Count ) currentContents = World.Instance.BuyableParts[relatedInt1];

                    // A part on layaway keeps its slot and is not rerolled.
                    if ( currentContents != null && currentContents.IsOnLayaway ) return AbilityUseResultType.StoreIndexIsOnLayaway;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.StoreIndexIsOnLayaway ) return AbilityUseResultType.StoreIndexIsOnLayaway;

                    SystemModule mod;
                    if ( Result.IsBeingGeneratedByThisProcess ) {
                        //check the currentContents; if they're none, then we'll generate a random one for the given rarity...
                        SystemModuleRarity rarity = currentContents != null ? currentContents.RarityData.Type : World.Instance.CommanderData.GetRarityOfNextStoreItem();
                        // The new part matches the rarity of the part it replaces. An empty slot
                        // uses the commander's next store rarity instead. A rarity of None creates
                        // nothing and leaves the store as it was.
                        if ( rarity != SystemModuleRarity.None ) {
                            mod = World.Instance.GenerateNewRandomLootPart( SystemModuleType.None, CityMapNodeType.None, rarity, false, true );
                            Result.NewlyCreatedSystemModule = mod;
                        } else mod = null;
                    } else {
                        // A replay takes the generator's part. If the generator created none,
                        // nothing changes here either.
                        mod = Result.NewlyCreatedSystemModule;
                    }

                    if ( mod != null ) {
                        // An index past the end appends rather than placing the part at that
                        // index. Example: with 3 parts and index 5, the new part lands at position
                        // 3.
                        if ( relatedInt1 < World.Instance.BuyableParts.Count ) World.Instance.BuyableParts[relatedInt1] = mod;
                        else World.Instance.BuyableParts.Add( mod );
                        if ( StoreWindow.Instance.ShouldBeDrawnNextGUIFrame ) StoreWindow.Instance.HandleNotificationOfChangeFromAbilityProcessing();
                    }
                }
                    break;
                // Replaces an exo with its upgraded chassis. The generator creates the new pod and
                // moves every installed module into the matching system of that pod.
                case AbilityType.TransformExoIntoEpicVersion: {
                    // Magnitude carries the exo pod ID in this branch.
                    int exoID = QueuedAbilityUse.Magnitude;

                    ExoPod pod = World.Instance.FindExoPodByID( exoID );
                    if ( pod == null ) return AbilityUseResultType.ExoNotFound;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.ExoNotFound ) return AbilityUseResultType.ExoNotFound;

                    // A chassis with no upgrade target is treated as already upgraded.
                    if ( pod.ChassisTypeData.UpgradesIntoType == GameEntityType.None ) return AbilityUseResultType.ExoAlreadyUpgraded;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.ExoAlreadyUpgraded ) return AbilityUseResultType.ExoAlreadyUpgraded;

                    GameEntityTypeData newTypeData = GameEntityTypeData.Lookup[(int)pod.ChassisTypeData.UpgradesIntoType];
                    // These messages are shown on every side before the pod is built.
                    ZenmevelGUIManager.Instance.AddLocalMessage( string.Format( Language.Current.GetValue( "ExoUpgraded" ), newTypeData.Name ), ColorMath.White );
                    MissionResultWindow.Instance.AddResultListLine( string.Format( Language.Current.GetValue( "ExoUpgraded" ), newTypeData.Name ) );

                    ExoPod newPod;
                    if ( Result.IsBeingGeneratedByThisProcess ) {
                        // The new pod is created only on the generating side, and it travels to
                        // the replays through the result.
                        newPod = ExoPod.CreateNewOnServerOnly( pod.ChassisTypeData.UpgradesIntoType );

                        Result.NewlyCreatedExoPod = newPod;

                        //now do the swaps
                        for ( int i = 0 ; i < pod.Systems.Count ; i++ ) {
                            // Each old system looks for a counterpart in the new pod. A system
                            // with the same type wins.
                            EntitySystem existingSys = pod.Systems[i];
                            EntitySystem newSys = null;
                            for ( int j = 0 ; j < newPod.Systems.Count ; j++ ) {
                                EntitySystem possNewSystem = newPod.Systems[j];
                                if ( possNewSystem.TypeData.Type == existingSys.TypeData.Type )
                                    newSys = possNewSystem;
                                else {
                                    // Shields, computer, reactor and propulsion systems may also
                                    // match any new system of the same category. Other categories
                                    // need an exact type match.
                                    switch ( existingSys.TypeData.Category ) {
                                        case EntitySystemCategory.Shields:
                                        case EntitySystemCategory.Computer:
                                        case EntitySystemCategory.Reactor:
                                        case EntitySystemCategory.Propulsion:
                                            if ( possNewSystem.TypeData.Category == existingSys.TypeData.Category ) newSys = possNewSystem;
                                            break;
                                    }
                                }

                                // The first match wins, and later candidates are not checked.
                                if ( newSys != null ) break;
                            }
                            // Modules of an unmatched system stay on the old pod and are not
                            // carried over.
                            if ( newSys == null ) continue;//if somehow there is no matched system (bad!), continue

                            for ( int j = 0 ; j < existingSys.Modules.Count ; j++ ) {
                                SystemModule existingMod = existingSys.Modules[j];
                                if ( existingMod == null ) continue;//this is a key thing, because newpod is all null, so we just do not ever replace a null module with a null module

                                // Modules keep their slot index, so the new system needs at least
                                // as many slots as the old one. Example: old slot 2 holds M, so M
                                // moves to new slot 2, its parent becomes the new system, and old
                                // slot 2 is set to null.
                                newSys.Modules[j] = existingMod;
                                existingMod.SetParentSystem( newSys );
                                existingSys.Modules[j] = null;
                            }
                        }
                    } else {
                        // Replays do not repeat the module moves. They use the pod carried by the
                        // result.
                        newPod = Result.NewlyCreatedExoPod;
                    }

                    // Removing first keeps the new pod from being listed twice. It then takes the
                    // old pod's index, so the list order is kept. Example: [A, P, B] becomes [A,
                    // N, B].
                    World.Instance.AllExoPods.Remove( newPod );
                    World.Instance.AllExoPods[World.Instance.AllExoPods.IndexOf( pod )] = newPod;
                    //all good? done.
                }
                    break;
                // Passes the packed fields straight through: Magnitude, then IntMagnitude, and a
                // flag that is true when OriginPoint.X is 0.
                case AbilityType.ElapseDays: {
                    World.Instance.ElapseDays( QueuedAbilityUse.Magnitude, true, QueuedAbilityUse.IntMagnitude, QueuedAbilityUse.OriginPoint.X == 0 );
                }
                    break;
                case AbilityType.InstallSystemModule: {
                    // Modules can be installed only outside a mission.
                    if ( World.Instance.GetIsInMission() ) return AbilityUseResultType.MissionInProgress;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.MissionInProgress ) return AbilityUseResultType.MissionInProgress;

                    // In this branch the exo ID comes from Magnitude, the system index from
                    // TargetPoint.X, the slot from TargetPoint.Y and the inventory part ID from
                    // OriginPoint.X.
                    int exoID = QueuedAbilityUse.Magnitude;
                    int systemNumber = QueuedAbilityUse.TargetPoint.X;
                    int moduleNumber = QueuedAbilityUse.TargetPoint.Y;
                    int inventoryNumber = QueuedAbilityUse.OriginPoint.X;

                    ExoPod exo = World.Instance.FindExoPodByID( exoID );
                    if ( exo == null ) return AbilityUseResultType.ExoNotFound;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.ExoNotFound ) return AbilityUseResultType.ExoNotFound;

                    // Systems are looked up by position within the exo, not by ID.
                    EntitySystem sys = exo.GetSystemByIndex( systemNumber );
                    if ( sys == null ) return AbilityUseResultType.SystemNotFound;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.SystemNotFound ) return AbilityUseResultType.SystemNotFound;

                    // Example: a system with 4 slots accepts slot numbers 0 to 3 only.
                    if ( moduleNumber < 0 || moduleNumber >= sys.Modules.Count ) return AbilityUseResultType.ModuleSlotNotFound;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.ModuleSlotNotFound ) return AbilityUseResultType.ModuleSlotNotFound;

                    SystemModule existingMod = sys.Modules[moduleNumber];
                    // Any module already in the slot is unparented and returned to the inventory
                    // first.
                    if ( existingMod != null ) {
                        sys.Modules[moduleNumber] = null;
                        existingMod.SetParentSystem( null );
                        World.Instance.InventoryParts.Add( existingMod );
                    }

                    // If the ID names no inventory part, the slot is simply left empty, so this
                    // branch also unequips. Example: the slot holds M1 and ID 7 is M2, so M1 goes
                    // to the inventory and M2 is installed.
                    SystemModule newMod = World.Instance.FindPartByID( SystemModuleStorageType.Inventory, inventoryNumber );
                    if ( newMod != null ) {
                        World.Instance.InventoryParts.Remove( newMod );
                        sys.Modules[moduleNumber] = newMod;
                        newMod.SetParentSystem( sys );
                    }

                    if ( ExoCustomizationWindow.Instance.ShouldBeDrawnNextGUIFrame ) ExoCustomizationWindow.Instance.HandleNotificationOfChangeFromAbilityProcessing();
                    if ( InventoryWindow.Instance.ShouldBeDrawnNextGUIFrame ) InventoryWindow.Instance.HandleNotificationOfChangeFromAbilityProcessing();
                    if ( SystemModuleSelectionWindow.Instance.ShouldBeDrawnNextGUIFrame ) SystemModuleSelectionWindow.Instance.HandleNotificationOfChangeFromAbilityProcessing();
                    if ( StoreWindow.Instance.ShouldBeDrawnNextGUIFrame ) StoreWindow.Instance.HandleNotificationOfChangeFromAbilityProcessing();
                }
                    break;

                case AbilityType.ArchivePart:
                case AbilityType.UnarchivePart:
                case AbilityType.BuyItem:
                case AbilityType.SellItem: {
                    // Maps each ability to a source and destination list. Only a purchase has a
                    // fallback source, the buyback list.
                    SystemModuleStorageType sourceType = SystemModuleStorageType.None;
                    SystemModuleStorageType fallbackSourceType = SystemModuleStorageType.None;
                    SystemModuleStorageType destinationType = SystemModuleStorageType.None;
                    switch ( effectiveTypeData.Type ) {
                        case AbilityType.ArchivePart:
                            sourceType = SystemModuleStorageType.Inventory;
                            destinationType = SystemModuleStorageType.Archive;
                            break;
                        case AbilityType.UnarchivePart:
                            sourceType = SystemModuleStorageType.Archive;
                            destinationType = SystemModuleStorageType.Inventory;
                            break;
                        case AbilityType.BuyItem:
                            sourceType = SystemModuleStorageType.Buyable;
                            fallbackSourceType = SystemModuleStorageType.Buybackable;
                            destinationType = SystemModuleStorageType.Inventory;
                            break;
                        case AbilityType.SellItem:
                            sourceType = SystemModuleStorageType.Inventory;
                            destinationType = SystemModuleStorageType.Buybackable;
                            break;
                    }
                    int partID = QueuedAbilityUse.IntMagnitude;

                    // A purchase first searches the store's buyable parts and then the buyback
                    // list.
                    SystemModule mod = World.Instance.FindPartByID( sourceType, partID );
                    if ( mod == null ) {
                        //now switch to the fallback source, if any
                        sourceType = fallbackSourceType;
                        mod = World.Instance.FindPartByID( sourceType, partID );
                    }
                    if ( mod == null ) return AbilityUseResultType.ModuleNotFound;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.ModuleNotFound ) return AbilityUseResultType.ModuleNotFound;


                    switch ( effectiveTypeData.Type ) {
                        case AbilityType.BuyItem:
                            // The cost is checked before any list changes. Example: 100 credits
                            // and a cost of 120 gives ModuleTooExpensive, while a cost of 80
                            // leaves 20 credits.
                            if ( mod.CalculateCurrencyCost( false ) > World.Instance.Credits ) return AbilityUseResultType.ModuleTooExpensive;
                            if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.ModuleTooExpensive ) return AbilityUseResultType.ModuleTooExpensive;
                            World.Instance.Credits -= mod.CalculateCurrencyCost( false );
                            break;
                        case AbilityType.SellItem:
                            // A sale credits the value CalculateCurrencyCost returns for true,
                            // which may differ from the purchase price.
                            World.Instance.Credits += mod.CalculateCurrencyCost( true );
                            break;
                    }

                    // The lists come from the source actually used, so a buyback removes the part
                    // from the buyback list.
                    List<SystemModule> sourceList = World.Instance.GetPartListByStorageType( sourceType );
                    List<SystemModule> destinationList = World.Instance.GetPartListByStorageType( destinationType );

                    // The part object moves from one list to the other; nothing is copied.
                    sourceList.Remove( mod );
                    destinationList.Add( mod );

                    if ( ExoCustomizationWindow.Instance.ShouldBeDrawnNextGUIFrame ) ExoCustomizationWindow.Instance.HandleNotificationOfChangeFromAbilityProcessing();
                    if ( InventoryWindow.Instance.ShouldBeDrawnNextGUIFrame ) InventoryWindow.Instance.HandleNotificationOfChangeFromAbilityProcessing();
                    if ( SystemModuleSelectionWindow.Instance.ShouldBeDrawnNextGUIFrame ) SystemModuleSelectionWindow.Instance.HandleNotificationOfChangeFromAbilityProcessing();
                    if ( StoreWindow.Instance.ShouldBeDrawnNextGUIFrame ) StoreWindow.Instance.HandleNotificationOfChangeFromAbilityProcessing();
                }
                    break;

                // Sets or clears the layaway marker on a store part. A layaway part is protected
                // from the store reroll in PopulateBuyableItem.
                case AbilityType.PutItemInLayaway:
                case AbilityType.RemoveItemFromLayaway: {
                    int partID = QueuedAbilityUse.IntMagnitude;

                    // Only the buyable list is searched, so parts in the inventory or on the
                    // buyback list are not found.
                    SystemModule mod = World.Instance.FindPartByID( SystemModuleStorageType.Buyable, partID );

                    if ( mod == null ) return AbilityUseResultType.ModuleNotFound;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.ModuleNotFound ) return AbilityUseResultType.ModuleNotFound;

                    switch ( effectiveTypeData.Type ) {
                        case AbilityType.PutItemInLayaway:
                            mod.IsOnLayaway = true;
                            break;
                        case AbilityType.RemoveItemFromLayaway:
                            mod.IsOnLayaway = false;
                            break;
                    }

                    if ( StoreWindow.Instance.ShouldBeDrawnNextGUIFrame ) StoreWindow.Instance.HandleNotificationOfChangeFromAbilityProcessing();
                }
                    break;

                // Field abilities that an entity uses on a tile. The generator queues either the
                // ability followed by a success popup, or only a failure popup.
                case AbilityType.Whistle:
                case AbilityType.ToggleStealth:
                case AbilityType.DoHacking:
                case AbilityType.Virus:
                case AbilityType.SelfDestruct:
                case AbilityType.DeploySentryTurret:
                case AbilityType.DeployMine: {
                    if ( World.Instance.HasTrialExpiredForThisGame ) return AbilityUseResultType.TrialExceeded;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.TrialExceeded ) return AbilityUseResultType.TrialExceeded;

                    GameEntity entityToMove = World.Instance.FindGameEntityByID( QueuedAbilityUse.IntMagnitude, true );
                    if ( entityToMove == null ) return AbilityUseResultType.EntityNotFound;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.EntityNotFound ) return AbilityUseResultType.EntityNotFound;

                    // The tile lookup is not checked for null in this branch. A missing tile is
                    // passed on to the ability replay as it is.
                    WorldMapTile destinationMapTile = World.Instance.FindMapTileByPrimaryKeyID( QueuedAbilityUse.TargetPoint.X );

                    if ( Result.IsBeingGeneratedByThisProcess ) {
                        actualPlayerAccount.QueuedActionReplaysForAccount_ServerOnly_Clear();
                        if ( !actualPlayerAccount.QueuedActionReplaysForAccount_ServerOnly_CanAdd() ) return AbilityUseResultType.PlayerCannotAddActionReplay;

                        if ( entityToMove != null ) {
                            // The replay carries the effective ability type, so a single creator
                            // serves all seven abilities.
                            ActionReplay actionReplay = ActionReplay.Create_ExecuteAbility( entityToMove, destinationMapTile, effectiveTypeData.Type, QueuedAbilityUse.MessageID );
                            actionReplay.IsFromDirectOrder = true;

                            // The popup text is looked up by a key built from the type name.
                            // Example: Whistle reads AbilitySuccess_Whistle or
                            // AbilityFailure_Whistle. The action is queued before its success
                            // popup.
                            if ( !actionReplay.IsValidToExecute( false ) ) {
                                string usedText = Language.Current.GetValue( "AbilityFailure_" + QueuedAbilityUse.AbilityTypeData.Type );
                                actionReplay = ActionReplay.Create_PopupMessage( entityToMove, usedText, "", QueuedAbilityUse.MessageID );
                                actualPlayerAccount.QueuedActionReplaysForAccount_ServerOnly_Add( actionReplay );
                            } else {
                                actualPlayerAccount.QueuedActionReplaysForAccount_ServerOnly_Add( actionReplay );
                                string usedText = Language.Current.GetValue( "AbilitySuccess_" + QueuedAbilityUse.AbilityTypeData.Type );
                                actionReplay = ActionReplay.Create_PopupMessage( entityToMove, usedText, "", QueuedAbilityUse.MessageID );
                                actualPlayerAccount.QueuedActionReplaysForAccount_ServerOnly_Add( actionReplay );
                            }
                        }
                    } else {
                        if ( Result.ResultType == AbilityUseResultType.PlayerCannotAddActionReplay ) return AbilityUseResultType.PlayerCannotAddActionReplay;
                    }
                }
                    break;
                // Spawns an entity of type TargetPoint.X for faction TargetPoint.Y. The generator
                // picks the tile and creates the entity, and replays place that same entity on the
                // recorded tile.
                case AbilityType.SpawnEntityAtRandomLocation: {
                    if ( World.Instance.HasTrialExpiredForThisGame ) return AbilityUseResultType.TrialExceeded;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.TrialExceeded ) return AbilityUseResultType.TrialExceeded;

                    GameEntityType entityType = (GameEntityType)QueuedAbilityUse.TargetPoint.X;
                    FactionOwnership factionOwnership = (FactionOwnership)QueuedAbilityUse.TargetPoint.Y;
                    // OriginPoint.Y can force a specific destination tile ID.
                    int forcedDestinationPoint = QueuedAbilityUse.OriginPoint.Y;

                    GameEntity createdEntity = null;

                    if ( Result.IsBeingGeneratedByThisProcess ) {
                        WorldMapTile destinationMapTile = null;

                        // A positive forced ID is used as it is. Zero or a negative value picks a
                        // random empty tile for FactionOwnership.None, with IntMagnitude passed as
                        // the extra argument.
                        if ( forcedDestinationPoint > 0 )
                            destinationMapTile = World.Instance.FindMapTileByPrimaryKeyID( forcedDestinationPoint );
                        else
                            destinationMapTile = World.Instance.FindRandomEmptyMapTileBelongingToFaction( FactionOwnership.None, QueuedAbilityUse.IntMagnitude );

                        // Only the generator can fail here. The replay branch echoes that failure.
                        if ( destinationMapTile == null ) return AbilityUseResultType.WorldMapTileNotFound;

                        // A type of None spawns nothing, and the result is still Success.
                        if ( entityType != GameEntityType.None ) {
                            //put the entity there, using the faction given; only occasionally would someone do this with player units,
                            //so this is kinda kludge
                            createdEntity = createdEntity = GameEntity.CreateNewOnServerOnly( entityType, destinationMapTile, factionOwnership, -1, false, new MersenneTwister( QueuedAbilityUse.MessageID ) );
                            Result.AddNewlySpawnedEntity( createdEntity );
                            // The tile ID is recorded because replays do not repeat the random
                            // tile choice.
                            Result.RelatedTileID = destinationMapTile.MapTilePrimaryKeyID;
                        }
                    } else {
                        if ( Result.ResultType == AbilityUseResultType.WorldMapTileNotFound ) return AbilityUseResultType.WorldMapTileNotFound;
                        // A replay places an entity only when the result still holds one to hand
                        // out.
                        if ( Result.GetHasMoreNewlySpawnedEntities() ) {
                            WorldMapTile destinationMapTile = World.Instance.FindMapTileByPrimaryKeyID( Result.RelatedTileID );

                            // The entity comes out of the result in the order the generator added
                            // it.
                            createdEntity = Result.GetNextNewlySpawnedEntity();

                            //we have to reference the shared data because otherwise we wouldn't see it this turn
                            destinationMapTile.MutableOfficial.AddEntityToTile( createdEntity, new MersenneTwister( QueuedAbilityUse.MessageID ) );
                        }
                    }
                    // Creation is logged on every side that ends up with the entity.
                    if ( createdEntity != null ) createdEntity.LogCreationOfMyself();
                }
                    break;
                // Kills or silently removes an entity. The same steps run on every side, with no
                // split between generator and replay.
                case AbilityType.RemoveGameEntityFromAI: {
                    if ( World.Instance.HasTrialExpiredForThisGame ) return AbilityUseResultType.TrialExceeded;
                    if ( Result.ResultType != AbilityUseResultType.Unknown && Result.ResultType == AbilityUseResultType.TrialExceeded ) return AbilityUseResultType.TrialExceeded;

                    FactionOwnership faction = (FactionOwnership)QueuedAbilityUse.OriginPoint.X;
                    GameEntityType type = (GameEntityType)QueuedAbilityUse.OriginPoint.Y;
                    // Magnitude 1 marks the death as already logged without logging it. Any other
                    // value logs it with the faction and type from OriginPoint.
                    bool shouldDie = QueuedAbilityUse.Magnitude != 1;

                    GameEntity removingEntity = World.Instance.FindGameEntityByID( QueuedAbilityUse.IntMagnitude, true );
                    if ( removingEntity != null ) {
                        // The health loss is pushed well past the maximum. Example: a maximum
                        // health of 50 sets HealthLost to 1000050.
                        removingEntity.GetMutable( false ).HealthLost = removingEntity.GetMutable( false ).CalculateMaxHealth() + 1000000;
                        // Debris is drawn only when the entity stands on a tile whose fog state is
                        // not NeverSeen.
                        if ( removingEntity.GetMutable( false ).CurrentMapTile != null && removingEntity.GetMutable( false ).CurrentMapTile.GetMutable( false ).FogOfWarStateShared != FogOfWarState.NeverSeen )
                            Game.Instance.DoStandardDebrisDropSplitInHalf(
                                removingEntity.CalculateCenterLocationPlusLerp(), removingEntity.TypeData.Animator.Image, false, removingEntity.FacingDegreesOfLastOfficialAction );

                        if ( shouldDie )
                            removingEntity.LogDeathOfMyself( faction, type );
                        else
                            removingEntity.iHaveAlreadyLoggedMyDeath = true;
                    }
                    // The death sound plays only when TargetPoint.X is at least 1 and the entity
                    // was found.
                    if ( QueuedAbilityUse.TargetPoint.X >= 1 && removingEntity != null ) {
                        ActionReplay.DoUnitDeathSound( removingEntity.TypeData );
                    }
                }
                    break;
                // Creates an entity of type OriginPoint.Y on tile IntMagnitude for that tile's
                // faction, then queues a replay that looks at the new unit.
                case AbilityType.BlindlyCreateEntityForFactionOnTile: {
                    WorldMapTile forceMe = World.Instance.FindMapTileByPrimaryKeyID( QueuedAbilityUse.IntMagnitude );

                    if ( forceMe != null ) {
                        // The tile's unit-producer queue index is set from OriginPoint.X before
                        // anything is created.
                        forceMe.NextIndexInQueueIfUnitProducer = QueuedAbilityUse.OriginPoint.X;

                        // The type is looked up by index. A null entry or a type of None skips
                        // creation.
                        GameEntityTypeData typeData = GameEntityTypeData.Lookup[QueuedAbilityUse.OriginPoint.Y];
                        if ( typeData != null && typeData.Type != GameEntityType.None ) {
                            GameEntity createdEntity = null;
                            if ( Result.IsBeingGeneratedByThisProcess ) {
                                // The faction comes from the tile's official data, and MessageID
                                // seeds the random source, the same seed the replay uses.
                                createdEntity = GameEntity.CreateNewOnServerOnly( typeData.Type, forceMe, forceMe.MutableOfficial.FactionOwnership, -1, false, new MersenneTwister( QueuedAbilityUse.MessageID ) );
                                // The new entity's AI data starts as a copy of its official data.
                                createdEntity.CopyAllMutableFromOfficialToForAI();
                                Result.AddNewlySpawnedEntity( createdEntity );
                            } else {
                                // A replay takes the generator's entity in order and adds it to
                                // the tile with the same seed.
                                createdEntity = Result.GetNextNewlySpawnedEntity();
                                forceMe.MutableOfficial.AddEntityToTile( createdEntity, new MersenneTwister( QueuedAbilityUse.MessageID ) );
                            }

                            if ( createdEntity != null ) createdEntity.LogCreationOfMyself();

                            // The look-at replay goes straight onto the official play list on
                            // every side. It does not go through an account queue.
                            ActionReplay lookAt = ActionReplay.Create_LookAtUnitAfterCreation( createdEntity, forceMe, QueuedAbilityUse.MessageID );
                            World.Instance.OfficialActionReplaysToPlay.Add( lookAt );
                        }
                    }
                }
                    break;
                // Text interjections and echoed admin commands change nothing here. They still
                // reach the connection-status step below and return Success.
                case AbilityType.StartTextInterjection: {
                    break;
                }
                case AbilityType.EndTextInterjection: {
                    break;
                }
                case AbilityType.EchoAdminCommand: {
                    break;
                }
                // Plays the exit effect back to the main menu, once the fade gate has passed.
                case AbilityType.PlayExitCrossChunkEffectFromMainMenu: {
                    // The use stays deferred until HasFadedOut returns true.
                    if ( !HasFadedOut( QueuedAbilityUse, actualPlayerAccount, true, true, Result ) ) return AbilityUseResultType.DeferExecution;
                    // Only the local account queues the exit effect.
                    if ( Game.Instance.LocalPlayerAccount == actualPlayerAccount )
                        Game.Instance.AddQueuedCrossChunkEffect( new CrossChunkEffect( false ) );
                    break;
                }
                case AbilityType.QuitGame:
                case AbilityType.QuitGameAndExitToOS: {
                    // Quitting waits for the same fade gate as the exit effect.
                    if ( !HasFadedOut( QueuedAbilityUse, actualPlayerAccount, false, false, Result ) ) return AbilityUseResultType.DeferExecution;

                    // Both quit types return to the main menu. Exiting to the operating system
                    // then closes the game as well.
                    Game.QuitGameAndTransitionToMainMenu();
                    if ( effectiveTypeData.Type == AbilityType.QuitGameAndExitToOS ) Game.Instance.ForceClose();

                    return AbilityUseResultType.Success;//because it destroyed the associated structure, we have to short circuit the rest of the process
                }

                // Renames the account named by TargetPlayerAccountID to StringValueToActOn. An
                // unknown account changes nothing, and the result is still Success.
                case AbilityType.RenamePlayer: {
                    PlayerAccount account = World.Instance.GetPlayerAccountByPrimaryID( QueuedAbilityUse.TargetPlayerAccountID );
                    if ( account != null ) {
                        account.Username = QueuedAbilityUse.StringValueToActOn;
                    }
                    break;
                }
                // Handles a disconnect of the sending account. A client only marks the account
                // inactive.
                case AbilityType.ProcessDisconnectionOfPlayer: {
                    PlayerAccount account = playerAccount;
                    if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient ) {
                        if ( account != null ) {
                            account.ServerSaysThisPlayerAccountIsActiveNonSim = false;
                        }
                    }
                    // The host announces the disconnect in chat and then lets the account handle
                    // its own disconnection.
                    if ( Game.Instance.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost ) {
                        if ( account != null ) {
                            //we're on the server, so process the lead-up
                            Game.Instance.ComposeAndSendIngameChat( string.Format( Language.Current.GetValue( "PlayerDisconnected" ), account.GetNameForShowingToOtherPlayers() ) );

                            account.HandleAccountHasDisconnected();//and let them handle the AI children
                        }
                    }
                    break;
                }
            }
        } catch ( Exception e ) {
            // IntentionallyCausedException propagates unchanged to the caller.
            if ( e is IntentionallyCausedException ) throw;
            // Builds a report from the exception message and stack trace and passes it to the
            // assertion handler.
            ZenmevelCharacterBuffer cBuffer = new ZenmevelCharacterBuffer();
            cBuffer.Add( "   " );cBuffer.Add( e.Message  );cBuffer.Add( "\n\n" );cBuffer.Add( e.StackTrace  );
            ZenmevelDebugging.ProcessAssertionFailure( cBuffer.ToString() );
            // TryExecute records this value on the generating side, or compares it with the
            // owner's on a replay.
            return AbilityUseResultType.ExceptionOccurredDoNotEchoUnderAnyCircumstances;
        }

        // This step is reached only by branches that end with break. It carries connection status
        // along with the result. A host that generates the result records whether the sender is
        // connected, a generator that is not a host writes true, and a replay copies the value
        // onto the account. Example: the host sees the sender disconnected, records false, and
        // clients set ServerSaysThisPlayerAccountIsActiveNonSim to false.
        if ( Result.IsBeingGeneratedByThisProcess ) {
            //on this one, we're generating the result, so we have to generate the one about whether the player account
            //is connected and send it along, too.  That additional result in the result is all that we need; the caller
            //will manage writing it out to a serialization buffer as appropriate.  
            if ( Game.Instance.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost ) Result.CurrentIsConnectedForRelatedPlayerAccount = actualPlayerAccount != null && actualPlayerAccount.DoNotReferenceOnClient_IsConnected;
            else Result.CurrentIsConnectedForRelatedPlayerAccount = true;//ideally we want to ignore this on other instances, but it shouldn't matter here anyway
        } else {
            //on this one, we specify that it is true or false, and then mark ourselves correspondingly
            if ( actualPlayerAccount != null ) actualPlayerAccount.ServerSaysThisPlayerAccountIsActiveNonSim = Result.CurrentIsConnectedForRelatedPlayerAccount;
        }

        return AbilityUseResultType.Success;
    }

    /// <summary>
    /// Clears the IsNew marker on every part the world holds: the inventory, archive, buyable and
    /// buyback lists, and every module installed on any exo.
    /// </summary>
    private static void Helper_ClearAllModuleNewFlags() {
        for ( int i = 0 ; i < World.Instance.InventoryParts.Count ; i++ ) World.Instance.InventoryParts[i].IsNew = false;
        for ( int i = 0 ; i < World.Instance.ArchivedParts.Count ; i++ ) World.Instance.ArchivedParts[i].IsNew = false;
        for ( int i = 0 ; i < World.Instance.BuyableParts.Count ; i++ ) World.Instance.BuyableParts[i].IsNew = false;
        for ( int i = 0 ; i < World.Instance.BuybackableParts.Count ; i++ ) World.Instance.BuybackableParts[i].IsNew = false;
        // Installed modules are reached through each exo's systems. Empty slots are null and are
        // skipped.
        for ( int i = 0 ; i < World.Instance.AllExoPods.Count ; i++ ) {
            ExoPod exo = World.Instance.AllExoPods[i];
            for ( int j = 0 ; j < exo.Systems.Count ; j++ ) {
                EntitySystem sys = exo.Systems[j];
                for ( int k = 0 ; k < sys.Modules.Count ; k++ ) {
                    SystemModule mod = sys.Modules[k];
                    if ( mod == null ) continue;
                    mod.IsNew = false;
                }
            }
        }
    }

    /// <summary>
    /// Returns true for every ability type. The argument is not read.
    /// </summary>
    public static bool GetCanBeUsedAtThisTime( AbilityType AbilityType) {
        return true;
    }

    /// <summary>
    /// is a static cache, really
    /// </summary>
    public static AbilityMultiplayerModelType GetEffectiveMultiplayerModelType( AbilityType AbilityType ) {
        // The NotApplicable model type is only reported. The value is still returned to the
        // caller.
        AbilityMultiplayerModelType Toret = Ability.GetEffectiveTypeData(AbilityType).MultiplayerModelType;
        if (Toret == AbilityMultiplayerModelType.NotApplicable )
            ZenmevelDebugging.ProcessAssertionFailure("GetEffectiveMultiplayerModelType() found a NotApplicable ability: "
                + AbilityType + "; this is not supported." );
        return Toret;
    }

    /// <summary>
    /// is a static cache, really
    /// </summary>
    public static AbilityTypeData GetEffectiveTypeData(AbilityType AbilityType) {
        // The type is used directly as an index into the lookup, so a value outside it throws and
        // no default is returned.
        return AbilityTypeData.Lookup[(int)AbilityType];//let it throw if it's wrong
    }
}
