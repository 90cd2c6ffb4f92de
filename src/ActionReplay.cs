/*
 * Records one game action (a move, hack, shot, ability, popup or per-turn housekeeping step) as an
 * acting entity, a target tile, an optional firing system or ability and a seed, so the same
 * action can be sent, stored and played again. Execute runs it against either the AI mutable copy
 * of the world (IsForAI true, used for simulation) or the official copy. On the official copy it
 * also animates: the caller calls Execute again each frame, and it returns false until
 * TimeProgressNonSim reaches 1. Each call reseeds one shared MersenneTwister from RandomSeed, so
 * both runs draw the same random numbers. Attacks go from DoAttackTileOuter to DoAttackTileMiddle
 * to DoAttackTileInner, which share the static tilesAttacked and freeAttackTiles lists. A
 * destroyed tile goes through KillTile and SwitchTileType, and a unit killed by damage goes
 * through Helper_DoDamageTo and KillEntity; SerializeTo and DeserializeFrom write and read the
 * same fields, in the same order, for each action type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>Represents a complete action to be taken by the player or by the enemy, s.t., it can be replayed for the other. i.e., this should asymptomatically get very very close to a full save-game replay</summary>
public class ActionReplay
{
    /// <summary>
    /// Tiles that DoAttackTileInner has already hit during the current DoAttackTileOuter call.
    /// Inner returns early for any tile in this list, so a tile reached by both the main hit and
    /// the splash, or by a mirrored attack, takes damage once per outer attack. Only
    /// DoAttackTileOuter clears it, at its start and at its end. The non-system attack path never
    /// reads or writes this list.
    /// </summary>
    private static List<WorldMapTile> tilesAttacked = new List<WorldMapTile>();
    /// <summary>
    /// DoAttackTileInner appends mirror tiles here, and DoAttackTileMiddle copies, clears and
    /// drains them by recursing. Callers that run non-system attacks (traps, the hazard tiles in
    /// Execute, death blasts in SwitchTileType) clear it, or save and restore it, around their call
    /// so the shared list holds no stale tiles.
    /// </summary>
    private static List<WorldMapTile> freeAttackTiles = new List<WorldMapTile>(); //since it cannot react to successive free shots, we use this to track which tiles, uq, were hit by free attacks

    #region constructors
    /// <summary>
    /// Every constructor sets the original and the effective target to the same tile; Execute later
    /// resets the effective tile from the original before each run. SetTypeBasedStats runs last so
    /// the automatic-trigger flags match Type. Fields set later through object initializers in the
    /// factories (ability, message, fire mode) are assigned after this, but SetTypeBasedStats reads
    /// only Type.
    /// </summary>
    private ActionReplay(ActionReplayType Type, GameEntity ActingEntity, WorldMapTile TargetTile, int RandomSeed)
    {
        this.Type = Type;
        this.ActingEntity = ActingEntity;
        this.TargetTileOriginal = TargetTile;
        this.TargetTileEffective = TargetTile;
        this.RandomSeed = RandomSeed;
        SetTypeBasedStats();
    }
    /// <summary>
    /// Same as the basic constructor, but also stores the system that fires the shot. The two shot
    /// factories use this one; Execute returns at once, with nothing done, for a shot whose system
    /// is null.
    /// </summary>
    private ActionReplay(ActionReplayType Type, GameEntity ActingEntity, WorldMapTile TargetTile, EntitySystem WithSystem, int RandomSeed)
    {
        this.Type = Type;
        this.ActingEntity = ActingEntity;
        this.ActingEntitySystem = WithSystem;
        this.TargetTileOriginal = TargetTile;
        this.TargetTileEffective = TargetTile;
        this.RandomSeed = RandomSeed;
        SetTypeBasedStats();
    }

    /// <summary>
    /// Sets Message before SetTypeBasedStats; the other fields follow the basic constructor.
    /// </summary>
    private ActionReplay(ActionReplayType Type, GameEntity ActingEntity, WorldMapTile TargetTile, string Message, int RandomSeed)
    {
        this.Type = Type;
        this.ActingEntity = ActingEntity;
        this.TargetTileOriginal = TargetTile;
        this.TargetTileEffective = TargetTile;
        this.Message = Message;
        this.RandomSeed = RandomSeed;
        SetTypeBasedStats();
    }

    /// <summary>
    /// A one-tile step. Execute and IsValidToExecute treat MoveSingle and MoveMulti the same: the
    /// target must be one of the four tiles orthogonally next to the entity.
    /// </summary>
    public static ActionReplay Create_MoveSingle(GameEntity ActingEntity, WorldMapTile TargetTile, int RandomSeed)
    {
        return new ActionReplay(ActionReplayType.MoveSingle, ActingEntity, TargetTile, RandomSeed);
    }
    /// <summary>
    /// Differs from MoveSingle only in the stored Type value. Every switch in this class groups the
    /// two together.
    /// </summary>
    public static ActionReplay Create_MoveMulti(GameEntity ActingEntity, WorldMapTile TargetTile, int RandomSeed)
    {
        return new ActionReplay(ActionReplayType.MoveMulti, ActingEntity, TargetTile, RandomSeed);
    }
    /// <summary>
    /// A hack of an adjacent tile. IsValidToExecute checks remaining hacking capacity against the
    /// tile's hacking cost, and Execute charges that cost in HelperDoActualHackLogic.
    /// </summary>
    public static ActionReplay Create_Hack(GameEntity ActingEntity, WorldMapTile TargetTile, int RandomSeed)
    {
        return new ActionReplay(ActionReplayType.Hack, ActingEntity, TargetTile, RandomSeed);
    }
    /// <summary>
    /// On the official run only, Execute shows the entity's name as floating text over the target
    /// tile. The halfway flag makes sure the text appears once per replay instance.
    /// </summary>
    public static ActionReplay Create_LookAtUnitAfterCreation(GameEntity ActingEntity, WorldMapTile TargetTile, int RandomSeed)
    {
        return new ActionReplay(ActionReplayType.LookAtUnitAfterCreation, ActingEntity, TargetTile, RandomSeed);
    }
    /// <summary>
    /// Has no target tile. Execute only records the action on the entity.
    /// </summary>
    public static ActionReplay Create_Wait(GameEntity ActingEntity, int RandomSeed)
    {
        return new ActionReplay(ActionReplayType.Wait, ActingEntity, null, RandomSeed);
    }
    /// <summary>
    /// The ability is set after construction. IsValidToExecute and Execute switch on
    /// ActingEntityAbility to choose what to check and what to do.
    /// </summary>
    public static ActionReplay Create_ExecuteAbility(GameEntity ActingEntity, WorldMapTile TargetTile, AbilityType Ability, int RandomSeed)
    {
        return new ActionReplay(ActionReplayType.ExecuteAbility, ActingEntity, TargetTile, RandomSeed)
        {
            ActingEntityAbility = Ability
        };
    }
    /// <summary>
    /// No seed is passed. The RandomSeed slot carries the destination exo pod ID, which
    /// IsValidToExecute and Execute read back with FindExoPodByID. Because Execute reseeds the
    /// generator from any RandomSeed of 0 or more, the pod ID also acts as the seed for this
    /// action.
    /// </summary>
    public static ActionReplay Create_SwitchToExo(GameEntity ActingEntity, int TargetExoID)
    {
        // No extra field is serialized for SwitchToExo, so the pod ID travels in the common
        // RandomSeed field of the header.
        ActionReplay toReturn = new ActionReplay(ActionReplayType.SwitchToExo, ActingEntity, null, TargetExoID);
        return toReturn;
    }
    /// <summary>
    /// Makes nearby sentries of the same faction alert others: first by range, then by line of
    /// sight from the ones reached first. Execute does nothing when the entity's
    /// SentryPrimaryBroadcastAlertRange is 0 or less.
    /// </summary>
    public static ActionReplay Create_BroadcastAlertToSentries(GameEntity ActingEntity, int RandomSeed)
    {
        return new ActionReplay(ActionReplayType.BroadcastAlertToSentries, ActingEntity, null, RandomSeed);
    }
    /// <summary>
    /// The per-turn housekeeping bundle for a unit: alert spreading, buffs for nearby allies, vamp
    /// repair, auto-spawning, paralysis countdown, and repair and resupply of allies.
    /// </summary>
    public static ActionReplay Create_DoSecondaryEveryTurnActions(GameEntity ActingEntity, int RandomSeed)
    {
        return new ActionReplay(ActionReplayType.DoSecondaryEveryTurnActions, ActingEntity, null, RandomSeed);
    }
    /// <summary>
    /// On the official run, marks the entity as having been alerted.
    /// </summary>
    public static ActionReplay Create_DoInitialAlertActions(GameEntity ActingEntity, int RandomSeed)
    {
        return new ActionReplay(ActionReplayType.DoInitialAlertActions, ActingEntity, null, RandomSeed);
    }
    /// <summary>
    /// Message is shown as floating text and the voice clip has a 50% chance to play, both only on
    /// the official run. The voice field is blanked after its first check so later calls do not
    /// roll again. An empty string for either means nothing is shown or played.
    /// </summary>
    public static ActionReplay Create_PopupMessage(GameEntity ActingEntity, string Message, string ExtraVoiceSoundEffectToPlay, int RandomSeed)
    {
        return new ActionReplay(ActionReplayType.PopupMessage, ActingEntity, null, RandomSeed)
        {
            Message = Message,
            ExtraVoiceSoundEffectToPlay = ExtraVoiceSoundEffectToPlay
        };
    }
    /// <summary>
    /// IsUsingAlternateFireMode is read only by the Line splash shape in DoAttackTileMiddle, where
    /// it swaps the line between the shot's axis and the perpendicular axis.
    /// </summary>
    public static ActionReplay Create_AttackTile_GroundShot(GameEntity ActingEntity, WorldMapTile TargetTile, EntitySystem WithSystem, int RandomSeed, bool UsingAlternateFireMode)
    {
        return new ActionReplay(ActionReplayType.AttackTile_GroundShot, ActingEntity, TargetTile, WithSystem, RandomSeed)
        {
            IsUsingAlternateFireMode = UsingAlternateFireMode
        };
    }
    /// <summary>
    /// Unlike a ground shot, IsValidToExecute requires the target to hold an entity of another
    /// faction or to have positive max health. Both shot kinds are handled the same way in Execute.
    /// </summary>
    public static ActionReplay Create_AttackTile_DirectShot(GameEntity ActingEntity, WorldMapTile TargetTile, EntitySystem WithSystem, int RandomSeed, bool UsingAlternateFireMode)
    {
        return new ActionReplay(ActionReplayType.AttackTile_DirectShot, ActingEntity, TargetTile, WithSystem, RandomSeed)
        {
            IsUsingAlternateFireMode = UsingAlternateFireMode
        };
    }
    /// <summary>
    /// Counts down the entity's robot stealth timer by one per execution, stopping at zero.
    /// </summary>
    public static ActionReplay Create_ReduceCounters(GameEntity ActingEntity, int RandomSeed)
    {
        return new ActionReplay(ActionReplayType.ReduceCounters, ActingEntity, null, RandomSeed);
    }
    /// <summary>
    /// A player's direct order on a tile: a hack, or a ground or direct shot with the system picked
    /// in the entity's ring menu.
    /// </summary>
    public static ActionReplay Create_Attack(AbilityType Order, GameEntity ActingEntity, WorldMapTile TargetTile, int RandomSeed)
    {
        // A hack order returns before any system lookup. Any order that is neither a hack nor a
        // ground-shot order becomes a direct shot. Orders made here never use the alternate fire
        // mode.
        if (Order == AbilityType.DirectHackOrderFromPlayer)
            return Create_Hack(ActingEntity, TargetTile, RandomSeed);
        // The firing system comes from the entity's last ring-menu selection. If this lookup
        // yields null, Execute later treats the shot as finished without attacking.
        EntitySystem withSystem = ActingEntity.LastRingMenuItemType.GetSystemFrom(ActingEntity, false);
        if (Order == AbilityType.DirectAttackOrderFromPlayer_GroundShot)
            return Create_AttackTile_GroundShot(ActingEntity, TargetTile, withSystem, RandomSeed, false);
        return Create_AttackTile_DirectShot(ActingEntity, TargetTile, withSystem, RandomSeed, false);
    }
    #endregion

    #region GetIsInherentlyStealthy
    /// <summary>
    /// Returns true for the bookkeeping types and for the abilities listed as stealthy. Every other
    /// combination returns false, including moves, hacks, shots, waits and exo switches. An ability
    /// type not listed under ExecuteAbility is logged to the debug logger and then returns false.
    /// </summary>
    public static bool GetIsInherentlyStealthy(ActionReplayType ActionReplayType, AbilityType AbilityType)
    {
        switch (ActionReplayType)
        {
            case ActionReplayType.LookAtUnitAfterCreation:
            case ActionReplayType.BroadcastAlertToSentries:
            case ActionReplayType.DoSecondaryEveryTurnActions:
            case ActionReplayType.PopupMessage:
            case ActionReplayType.DoInitialAlertActions:
            case ActionReplayType.ReduceCounters:
                return true;
            // The ability type is read only when the action type is ExecuteAbility; for other
            // types the value passed in is ignored.
            case ActionReplayType.ExecuteAbility:
                //switch off the ability type
                switch (AbilityType)
                {
                    case AbilityType.Whistle:
                    case AbilityType.ToggleStealth:
                    case AbilityType.DoHacking:
                        return true;
                    case AbilityType.Virus:
                    case AbilityType.SelfDestruct:
                    case AbilityType.DeploySentryTurret:
                    case AbilityType.DeployMine:
                        return false;
                    default:
                        // Logs an unlisted ability once per call; the break then falls through to
                        // the false return.
                        ZenmevelDebugging.ZenmevelDebugLogSingleLine("No GetIsInherentlyStealthy defined for " + AbilityType + "!", Verbosity.Displayed);
                        break;
                }
                break;
        }

        return false;
    }
    #endregion


    #region GetBreaksStealth
    /// <summary>
    /// A per-entity-type flag overrides everything and reports that the action never breaks
    /// stealth. Otherwise both shot types break it, and abilities follow the inner list. All
    /// remaining types (moves, hacks, waits and the bookkeeping steps) return false. ActingEntity
    /// may be null, in which case only the type-based rules apply.
    /// </summary>
    public static bool GetBreaksStealth(ActionReplayType ActionReplayType, AbilityType AbilityType, GameEntity ActingEntity)
    {
        //we check these up-front, in case a specific
        if (ActingEntity != null)
        {
            if (ActingEntity.TypeData.DoesNotBreakStealthDueToActions)
                return false;
        }
        switch (ActionReplayType)
        {
            // Every shot breaks stealth unless the entity-type flag above already returned false.
            case ActionReplayType.AttackTile_GroundShot:
            case ActionReplayType.AttackTile_DirectShot:
                return true;
            case ActionReplayType.ExecuteAbility:
                //switch off the ability type
                switch (AbilityType)
                {
                    case AbilityType.Whistle:
                    case AbilityType.SelfDestruct:
                    case AbilityType.DeploySentryTurret:
                    case AbilityType.DeployMine:
                        return true;
                    case AbilityType.ToggleStealth:
                    case AbilityType.DoHacking:
                    case AbilityType.Virus:
                        return false;
                    // Unlisted abilities are logged and then fall through to the false return.
                    default:
                        ZenmevelDebugging.ZenmevelDebugLogSingleLine("No GetIsInherentlyStealthy defined for " + AbilityType + "!", Verbosity.Displayed);
                        break;
                }
                break;
        }

        return false;
    }
    #endregion

    #region GetGrantsRobotActions
    /// <summary>
    /// Returns false only for a shot whose system is marked ShootsForFreeOnEvenNumberedAmmo and
    /// whose current ammo is even. Every other action, and a shot with no system, returns true. It
    /// reads the official copy of the system, so the result depends on whether it is called before
    /// or after the shot's ammo is spent.
    /// </summary>
    public bool GetGrantsRobotActions()
    {
        switch ( Type )
        {
            case ActionReplayType.AttackTile_GroundShot:
            case ActionReplayType.AttackTile_DirectShot:
                if (ActingEntitySystem != null)
                    if (ActingEntitySystem.TypeData.ShootsForFreeOnEvenNumberedAmmo)
                    {
                        // Example: with 4 rounds left, 4 % 2 == 0, so the shot grants no robot
                        // actions; with 3 left it does. Zero rounds also counts as even.
                        if (ActingEntitySystem.GetMutable(false).CalculateCurrentAmmo() % 2 == 0)
                            return false;
                    }
                break;
        }
        return true;
    }
    #endregion
    
    #region TriggersAutomatically
    /// <summary>True if this order triggers through something that every player always sees, whether they had vision or not, or if it is completely generic and has nothing to do with the local player s.t. it has no customizaton</summary>
    public bool TriggersAutomatically
    {
        // Types marked by SetTypeBasedStats as automatic always trigger. Moves trigger
        // automatically only for units that are not exos, and only while the quick-playback key
        // bind is active or while the unit is drawn more than 128 units outside the viewport.
        // Shots are never marked by SetTypeBasedStats, so they always return false.
        get
        {
            if ( this.triggersAutomaticallyForSure )
                return true;

            if ( this.triggersAutomaticallyIfOffscreen )
            {
                // A null acting entity cannot be placed on screen, so such a move does not trigger
                // automatically.
                if ( ActingEntity != null )
                {
                    if ( ActingEntity.TypeData.Category != GameEntityCategory.Exo )
                    {
                        //if we are in quick playback mode, we want to
                        if ( Game.Instance.ActiveKeyBinds[(int)KeyBindMode.QuickPlayback] != InputSource.None )
                            return true;
                        // The unit's centre is tested against each edge of the viewport widened by
                        // a 128-unit margin. Example: with the viewport's right edge at 1920, a
                        // unit at X 2049 triggers automatically, while one at X 2000 does not.
                        ZenmevelPoint Location = ActingEntity.CalculateDrawLocationCenterForUnit();
                        if ( Location.X > Game.Instance.ViewportRectangle.Right + 128 )
                            return true;
                        if ( Location.X < Game.Instance.ViewportRectangle.X - 128)
                            return true;
                        if ( Location.Y > Game.Instance.ViewportRectangle.Bottom + 128 )
                            return true;
                        if ( Location.Y < Game.Instance.ViewportRectangle.Y - 128)
                            return true;
                    }
                }
            }

            return false;
        }
    }
    #endregion

    #region IsValidToExecute
    /// <summary>If this returns false when it is our turn to preview this order, we abort the whole thing.  If it returns false in the world simulator, we abort the whole thing.</summary>
    public bool IsValidToExecute(bool IsForAI = false)
    {
        // IsForAI chooses which mutable copy is checked: the AI copy for simulation or the
        // official copy for playback. The same action can therefore be valid in one copy and
        // invalid in the other.
        AIMutableWorldData worldData = World.Instance.GetMutable(IsForAI);
        AIMutableGameEntityData ActingEntityData = ActingEntity.GetMutable(IsForAI);
        // Null when the action has no target tile. The shot and ability branches below test the
        // target tile first where they need it.
        AIMutableMapTileData TargetTileForPreview = TargetTileEffective == null ? null : TargetTileEffective.GetMutable(IsForAI);

        //our action is definitely not valid if we are dead, or part of the map
        if (ActingEntityData.CalculateCurrentHealth() <= 0
            || ActingEntityData.CurrentMapTile == null)
            return false;
       
        // Every branch returns directly. An unknown type is logged to the debug logger and treated
        // as invalid.
        switch ( Type )
        {
            case ActionReplayType.MoveSingle:
            case ActionReplayType.MoveMulti:
                // A move needs a target that is empty and is one of the four orthogonal neighbours
                // of the current tile. Example: from column 3, row 3, the tile at column 4, row 3
                // passes, while columns 4, row 4 (diagonal) and column 5, row 3 (two steps) fail.
                if (TargetTileEffective == null)
                    return false;
                // A move onto the entity's own tile fails here, because the entity occupies that
                // tile. Execute handles that case itself and returns before it calls this method.
                if (TargetTileEffective.GetMutable(IsForAI).EntityOnThisTile != null)
                    return false;
                if (ActingEntityData.CurrentMapTile.MapTileToEast != TargetTileEffective
                    && ActingEntityData.CurrentMapTile.MapTileToWest != TargetTileEffective
                    && ActingEntityData.CurrentMapTile.MapTileToNorth != TargetTileEffective
                    && ActingEntityData.CurrentMapTile.MapTileToSouth != TargetTileEffective)
                    return false;

                return true;
            case ActionReplayType.Hack:
                if (TargetTileEffective == null)
                    return false;
                // Example: with 3 hacking points left and a tile costing 4, the hack is invalid.
                // The adjacency rule matches the one for moves.
                if (ActingEntityData.GetEffectiveHackingRemainingCapacity() < TargetTileEffective.GetHackingCost(IsForAI))
                    return false;
                if (ActingEntityData.CurrentMapTile.MapTileToEast != TargetTileEffective
                    && ActingEntityData.CurrentMapTile.MapTileToWest != TargetTileEffective
                    && ActingEntityData.CurrentMapTile.MapTileToNorth != TargetTileEffective
                    && ActingEntityData.CurrentMapTile.MapTileToSouth != TargetTileEffective)
                    return false;

                return true;
            case ActionReplayType.AttackTile_DirectShot:
                if (TargetTileEffective == null)
                    return false;
                // A direct shot needs a target holding an entity of another faction, or a tile
                // with positive max health. Plain floor with no enemy on it fails, so direct shots
                // at empty ground are rejected while ground shots are not.
                if (TargetTileForPreview == null
                    || (!TargetTileForPreview.GetHasEntityNotOfFactionOwnership(ActingEntityData.FactionOwnership, false) && TargetTileForPreview.CalculateMaxHealth() <= 0))
                    return false;
                // Out-of-ammo weapons are rejected, as the existing note says. A shot with no
                // system skips the ammo check and passes.
                if (ActingEntitySystem != null)
                {
                    //check to make sure there's still ammo, so the weapon hasn't switched to friendly fire
                    if (ActingEntitySystem.GetMutable(IsForAI).CalculateCurrentAmmo() <= 0)
                        return false;
                }
                return true;
            case ActionReplayType.AttackTile_GroundShot:
                // Ground shots need no target at all here; with a null target, Execute returns at
                // once as finished.
                if (ActingEntitySystem != null)
                {
                    //check to make sure there's still ammo, so the weapon hasn't switched to friendly fire
                    if (ActingEntitySystem.GetMutable(IsForAI).CalculateCurrentAmmo() <= 0)
                        return false;
                }
                return true;
            // The acting entity is the exo now on the map, and RandomSeed is the ID of the pod to
            // switch to. The switch is valid only if that pod exists, has an incarnation waiting
            // off the map, and is not the acting exo's own pod.
            case ActionReplayType.SwitchToExo:
                #region SwitchToExo
                GameEntity ExoPodInMissionEntity = this.ActingEntity;
                if (ExoPodInMissionEntity == null)
                    return false;
                AIMutableGameEntityData ExoPodInMissionData = ExoPodInMissionEntity.GetMutable(IsForAI);
                if (ExoPodInMissionData.CurrentMapTile == null)
                    return false;
                ExoPod ExoPod = World.Instance.FindExoPodByID(ExoPodInMissionEntity.ExoPodID);

                WorldMapTile tileForPod = ExoPodInMissionData.CurrentMapTile;
                AIMutableMapTileData tileForPodData = tileForPod.GetMutable(false);

                ExoPod podToGoTo = World.Instance.FindExoPodByID(RandomSeed);
                if (podToGoTo == null)
                    return false;
                GameEntity entityOnPodToGoTo = podToGoTo.CurrentMissionIncarnationNotOnTheMap;
                if (entityOnPodToGoTo == null)
                    return false;

                AIMutableGameEntityData entityOnPodToGoToData = entityOnPodToGoTo.GetMutable(false);

                // Switching to the pod the exo already belongs to is rejected.
                if (ExoPod.PrimaryKeyID == podToGoTo.PrimaryKeyID)
                    return false;

                
                return true;
                #endregion
            // Whistle and SelfDestruct are always valid, and so is any ability not listed. The
            // other listed abilities check their target tile or the entity's remaining capacity.
            case ActionReplayType.ExecuteAbility:
                switch ( this.ActingEntityAbility )
                {
                    case AbilityType.Whistle:
                        return true;
                    case AbilityType.Virus:
                        if (TargetTileEffective == null)
                            return false;
                        if (TargetTileForPreview.EntityOnThisTile == null)
                            return false;
                        bool AnyTargets = false;
                        if ( TargetTileForPreview.EntityOnThisTile != null )
                        {
                            GameEntity TargetEntity = TargetTileForPreview.EntityOnThisTile;
                            AIMutableGameEntityData TargetEntityData = TargetEntity.GetMutable(IsForAI);
                            if ( TargetEntityData.FactionOwnership != FactionOwnership.PlayerSquad )
                            {
                                // Example: a target with virus cost 3 against 2 remaining points
                                // fails; with 3 or more remaining it passes. Targets already owned
                                // by PlayerSquad never count.
                                int Cost = TargetEntity.TypeData.CalculateVirusCost();
                                int Remaining = ActingEntityData.GetEffectiveVirusRemainingCapacity();
                                if ( Cost <= Remaining )
                                    AnyTargets = true;
                            }
                        }
                        if ( !AnyTargets )
                            return false;
                        return true;
                    // A turret needs an empty tile of open terrain. A mine uses the same rule.
                    case AbilityType.DeploySentryTurret:
                        if (TargetTileEffective == null)
                            return false;
                        if ( TargetTileForPreview.EntityOnThisTile != null)
                            return false;
                        if (!TargetTileForPreview.TypeData.IsOpenTerrain)
                            return false;
                        return true;
                    case AbilityType.DeployMine:
                        if (TargetTileEffective == null)
                            return false;
                        if (TargetTileForPreview.EntityOnThisTile != null)
                            return false;
                        if (!TargetTileForPreview.TypeData.IsOpenTerrain)
                            return false;
                        return true;
                    case AbilityType.SelfDestruct:
                        return true;
                    // Turning stealth off is always allowed. Turning it on requires the entity to
                    // have another stealth action available.
                    case AbilityType.ToggleStealth:
                        if (!ActingEntityData.CurrentlyInStealth)
                            if (!ActingEntityData.GetEffectiveCanDoAnotherStealthAction())
                                return false;
                        return true;
                    default:
                        return true;
                }
            // The bookkeeping types have no preconditions beyond the acting entity being alive and
            // on the map.
            case ActionReplayType.LookAtUnitAfterCreation:
            case ActionReplayType.BroadcastAlertToSentries:
            case ActionReplayType.Wait:
            case ActionReplayType.DoSecondaryEveryTurnActions:
            case ActionReplayType.PopupMessage:
            case ActionReplayType.DoInitialAlertActions:
            case ActionReplayType.ReduceCounters:
                return true;
            default:
                // Unknown types are logged to the debug logger and rejected, so playback of such a
                // replay stops.
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("No IsValidToExecute defined for ActionReplayType " + this.Type, Verbosity.Displayed);
                return false;
        }
    }
    #endregion

    #region Execute
    /// <summary>Return false if playback should be paused and waited for all animations to resolve</summary>
    public bool Execute(bool IsForAI, bool ExecuteImmediately)
    {
        //always run first off if this is official (not simulated)
        if ( !IsForAI )
            World.Instance.ActionAchievementData.Clear();

        // Shot redirection below reassigns the effective tile. Resetting it on every call means
        // each animation frame starts from the recorded target. Because the generator is reseeded
        // with the same seed, each frame then picks the same redirected tile again.
        TargetTileEffective = TargetTileOriginal;

        // Mutable copies are chosen once here; every read and write below goes through the copy
        // selected by IsForAI.
        AIMutableWorldData worldData = World.Instance.GetMutable(IsForAI);
        AIMutableGameEntityData actingEntityData = ActingEntity.GetMutable(IsForAI);
        // Recomputed in the shot branch whenever the effective tile is redirected.
        AIMutableMapTileData TargetTileForPreview = TargetTileEffective == null ? null : TargetTileEffective.GetMutable(IsForAI);

        //our action is over when we are dead
        if (actingEntityData.CalculateCurrentHealth() <= 0
            || actingEntityData.CurrentMapTile == null)
            return true;

        //create a specific random new as long as the replay seed isn't -1
        MersenneTwister Random = null;
        // Only a seed of 0 or more reseeds the shared generator; a negative seed leaves Random
        // null.
        if (RandomSeed >= 0)
        {
            // Reseeding the one static generator, rather than creating a new one, means a nested
            // Execute (such as the free reaction shots below) reseeds it too. Draws made
            // afterwards in the outer call continue from the nested seed's sequence, which still
            // repeats identically as long as the calls happen in the same order.
            doNotUseDirectly_random.ReinitializeWithSeed(RandomSeed);
            Random = doNotUseDirectly_random;
        }

        switch ( this.Type )
        {
            // Runs only on the official copy. TargetTileEffective is used without a null check, so
            // this type expects a target tile.
            case ActionReplayType.LookAtUnitAfterCreation:
                if ( !IsForAI )
                {
                    // Execute is called repeatedly for one replay instance, so the halfway flag
                    // limits the floating name to one appearance.
                    if ( !HasDoneThePassTheHalfwayPointAction )
                    {
                        HasDoneThePassTheHalfwayPointAction = true;
                        // The name is white for ThirdPartyAggressors and light green for every
                        // other faction.
                        TargetTileEffective.AddFloatingText( ActingEntity.TypeData.CalculateName(), actingEntityData.FactionOwnership == FactionOwnership.ThirdPartyAggressors ? ColorMath.White : ColorMath.LightGreen );
                    }
                }
            break;
            case ActionReplayType.MoveSingle:
            case ActionReplayType.MoveMulti:
                #region MoveSingle
                // A move with no target does nothing and returns true at the end of Execute, so
                // playback moves on.
                if ( TargetTileEffective == null )
                    break;
                //someone can plan to do a move from tile x to x, usually for ability reasons
                if ( TargetTileEffective == actingEntityData.CurrentMapTile )
                    break;
                // Rechecked with the copy's current state, because a unit that moved earlier in
                // the same turn may now occupy the tile.
                if (!IsValidToExecute(IsForAI))
                    break;
                //we can't animate something moving around on the map for exos since we don't sim their locations
                if (ActingEntity.TypeData.Category != GameEntityCategory.Exo
                    && (
                        actingEntityData.CurrentMapTile == null
                        || actingEntityData.CurrentMapTile.GetMutable(IsForAI).FogOfWarStateShared == FogOfWarState.NeverSeen)
                    )
                {
                    // A unit that is not an exo and stands on a never-seen tile skips the
                    // step-by-step animation. Execute then applies the move in this same call
                    // instead of returning false.
                    ExecuteImmediately = true;
                }
                // Rotation and movement particles are visual only and run on each official call,
                // including every animation frame.
                if (!IsForAI)
                {
                    //rotate the acting entity to face the target
                    ActingEntity.RotateToFaceTile(TargetTileEffective, IsForAI);
                    ActingEntity.EmitOnMovementParticleEffects();
                }
                // While animating, each call advances progress. Execute returns false until
                // progress reaches 1, so the move is applied on the frame the animation ends.
                if ( !ExecuteImmediately
                    && TimeProgressNonSim < 1 )
                {
                    // If the unit already stands on the target, the animation is finished at once
                    // and a debug line is logged.
                    if (actingEntityData.CurrentMapTile == TargetTileEffective)
                    {
                        TimeProgressNonSim = 1;
                        ZenmevelDebugging.ZenmevelDebugLogSingleLine(ActingEntity.TypeData.Type + " is already at the target tile " + TargetTileEffective.GetMutable(IsForAI).TypeData.TileType + "!", Verbosity.Displayed);
                    } else
                    { 
                        this.LerpOneWayMovementToTargetTileOfficialOnly();
                        if ( TimeProgressNonSim < 1 )
                            return false;
                    }
                }

                // Official runs only. A replay-specific voice clip takes priority and is blanked
                // after its 50% roll, so it is never rolled twice. Otherwise a random clip from
                // the type's move voices gets a 50% roll. Both use PermanentRandom instead of the
                // seeded generator, so sound choices never shift the replay's random sequence.
                if (!IsForAI)
                    #region Move voice over
                    if (ExtraVoiceSoundEffectToPlay != ""
                    && actingEntityData.GetShouldPlayRobotSounds())
                    {
                        if ( Configuration.PermanentRandom.Next( 0, 100 ) < 50 )
                            Game.Instance.QueueRandomSoundBlocking(0f, 0.75f, SoundType.VoiceLoud, 2f, ExtraVoiceSoundEffectToPlay);
                        ExtraVoiceSoundEffectToPlay = "";
                    }
                    else if (!IsForAI
                    && ActingEntity.TypeData.VoicePlayedOnMove != null
                    && actingEntityData.GetShouldPlayRobotSounds())
                    {
                         if ( Configuration.PermanentRandom.Next( 0, 100 ) < 50 )
                            Game.Instance.QueueRandomSoundBlocking(0f, 0.75f, SoundType.VoiceLoud, 2f, ActingEntity.TypeData.VoicePlayedOnMove[Configuration.PermanentRandom.Next(0, ActingEntity.TypeData.VoicePlayedOnMove.Length)]);
                    }
                    #endregion

                #region MoveOnce
                // Free actions neither count toward the entity's actions nor get recorded.
                if ( !IsFreeAction )
                {
                    actingEntityData.NumberOfActionsTaken++;
                    actingEntityData.RecordActionTaken(this.Type, this.ActingEntityAbility);
                }

                // The tile being left, kept before AddEntityToTile changes CurrentMapTile. The
                // gastrointestinal step below needs it.
                WorldMapTile TileToReturnTo = actingEntityData.CurrentMapTile;
                // Moves the entity onto the target. The generator is passed along, so any random
                // draw the move makes stays in the replay's sequence.
                TargetTileForPreview.AddEntityToTile( ActingEntity, Random );
                #endregion

                #region trap/tile chaining/scouting

                // Exo-only alarm tiles. The trap is avoided when the exo's trap-avoidance stat is
                // at least the world-wide tile level. Example: tile level 3 with stat 3 evades;
                // with stat 2 every enemy within the tile's flood range is alerted.
                if (ActingEntity.TypeData.Category == GameEntityCategory.Exo && TargetTileForPreview.TypeData.AlertsEnemiesWithinXFloodRangeWhenExoStandsOnIt > 0)
                {
                    // GetTileLevel takes no tile, so the same level applies to every trap check in
                    // this method.
                    int Level = WorldMapTile.GetTileLevel();
                    if ( actingEntityData.GetUnitScopeStatInt(ModuleEffectType.IncreaseTrapAvoidanceLevel) >= Level )
                    {
                        if (!IsForAI)
                            TargetTileEffective.AddFloatingText(Language.Current.GetValue("TrapEvaded"), ColorMath.LightYellow);
                    } else
                    {
                        if ( !IsForAI )
                            TargetTileEffective.AddFloatingText(Language.Current.GetValue("TrapNotEvaded"), ColorMath.LightRed);
                        actingEntityData.AlertAllInRange(TargetTileForPreview.TypeData.AlertsEnemiesWithinXFloodRangeWhenExoStandsOnIt);
                    }
                }

                // Damaging tiles affect any unit, not only exos, and use the same avoidance test
                // against the tile level.
                if (TargetTileForPreview.TypeData.DamagesEntityByAmountWhenAnyUnitStandsOnIt > 0)
                {
                    int Level = WorldMapTile.GetTileLevel();
                    //if you are high enough level, you don't trigger the trap
                    if (actingEntityData.GetUnitScopeStatInt(ModuleEffectType.IncreaseTrapAvoidanceLevel) >= Level)
                    {
                        if (!IsForAI)
                            TargetTileEffective.AddFloatingText(Language.Current.GetValue("TrapEvaded"), ColorMath.White);
                    }
                    else
                    {
                        // The free-attack list is emptied before and after, so the hazard attack
                        // starts with no leftover mirror tiles and leaves none behind.
                        freeAttackTiles.Clear();

                        // The moving entity is passed as the attacker, with the tile's effective
                        // attack power and no splash. Because attacker and victim are the same
                        // entity, Helper_DoDamageTo names the tile type as the attacker in its
                        // local message.
                        DoAttackTile_NonSystemBased(IsForAI,
                        ActingEntity, true,
                        TargetTileEffective,
                        Random, TargetTileForPreview.GetEffectiveAttackPower(),
                        AOEType.None, 0, true,
                        1, 0, TargetTileForPreview.TypeData.DamagesEntityWhenSteppedOnSoundEffects,
                        TargetTileForPreview.TypeData.DamagesEntityWhenSteppedOnParticlePattern
                        );

                        freeAttackTiles.Clear();

                        if (!IsForAI)
                        {
                            if (ActingEntity.TypeData.IsRobot && actingEntityData.GetShouldPlayRobotSounds())
                            {
                                if (Configuration.PermanentRandom.Next(0, 100) < 50)
                                    Game.Instance.QueueRandomSoundBlocking(0f, 0.75f, SoundType.VoiceLoud, 1f, Configuration.VOICE_ROBOT_STEPPED_ON_HAZARD);
                            }
                        }

                        // Single-use hazards are turned into plain floor after they deal damage.
                        if (TargetTileForPreview.TypeData.ShouldDisappearAfterDoingDamage)
                        {
                            FloorIt(ActingEntity, IsForAI, Random, TargetTileEffective, false);
                        }
                    }
                }

                // Exo-only freeze tiles add to a world-wide robot freeze counter and then become
                // floor. Example: with 1 frozen turn left and a tile adding 2, the message shows
                // 3.
                if (ActingEntity.TypeData.Category == GameEntityCategory.Exo && TargetTileForPreview.TypeData.IncreaseGlobalRobotFreezeByXWhenExoStandsOnIt > 0)
                {
                    // The counter on the copy selected by IsForAI is changed, so the simulation
                    // and the official world each count separately.
                    World.Instance.GetMutable(IsForAI).AllRobotsFrozenTurnsLeft += TargetTileForPreview.TypeData.IncreaseGlobalRobotFreezeByXWhenExoStandsOnIt;
                    if (!IsForAI)
                        ZenmevelGUIManager.Instance.AddLocalMessage(
                            string.Format(Language.Current.GetValue("GlobalRobotFreeze_XTurnsLeft"), World.Instance.GetMutable(IsForAI).AllRobotsFrozenTurnsLeft), ColorMath.LightYellow
                            );
                    FloorIt(ActingEntity, IsForAI, Random, TargetTileEffective, false);
                }
                #endregion

                #region gastrointestinal event

                // Units of this type damage the tile they just left. They also damage the tile
                // beyond it, in the direction away from their new tile. Each hit has power equal
                // to robot level × 20, so a level-3 unit deals 60 to each tile.
                if ( ActingEntity.TypeData.IsGastrointestinallyChallenged )
                {
                    // The direction from the new tile back to the old one. Continuing one more
                    // step in that direction from the old tile gives the tile behind it.
                    FourDirection Direction = TargetTileEffective.GetDirectionByNeighbor(TileToReturnTo);
                    // FourDirection.Length is returned when the two tiles are not neighbours; in
                    // that case only the old tile is hit.
                    if (Direction != FourDirection.Length)
                    {
                        WorldMapTile Neighbor = TileToReturnTo.GetNeighborByDirection(Direction);
                        if (Neighbor != null)
                        {
                            freeAttackTiles.Clear();

                            DoAttackTile_NonSystemBased(IsForAI,
                            ActingEntity, true,
                            Neighbor,
                            Random, (ActingEntity.TypeData.CalculateRobotLevel()) * 20,
                            AOEType.None, 0, true,
                            1, 0, null,
                            ParticlePattern.TileExplosion
                            );

                            freeAttackTiles.Clear();
                        }
                    }

                    freeAttackTiles.Clear();

                    DoAttackTile_NonSystemBased(IsForAI,
                    ActingEntity, true,
                    TileToReturnTo,
                    Random, (ActingEntity.TypeData.CalculateRobotLevel()) * 20,
                    AOEType.None, 0, true,
                    1, 0, null,
                    ParticlePattern.TileExplosion
                    );

                    freeAttackTiles.Clear();

                }

                #endregion

                // Bomb and EMP bots get a 50% chance of a warning voice on the official run, when
                // they end a move within one Manhattan step of the locally selected entity.
                switch (ActingEntity.TypeData.Type)
                {
                    case GameEntityType.BombBot:
                    case GameEntityType.EMPBot:
                        if (!IsForAI)
                        {
                            GameEntity SelectedEntity = World.Instance.FindGameEntityByID(World.Instance.LocalSelectedEntityID, IsForAI);
                            if ( SelectedEntity != null )
                                if ( SelectedEntity.GetMutable( IsForAI ).GetManhattanTo(ActingEntity) <= 1 )
                                {
                                    if ( Configuration.PermanentRandom.Next(0, 100) < 50 )
                                        Game.Instance.QueueRandomSoundBlocking(0, 0.75f, SoundType.VoiceLoud, 1, Configuration.VOICE_ROBOT_BOMBBOT_CLOSE);
                                }
                        }
                        break;
                }

                #endregion
                break;
            case ActionReplayType.Hack:
                #region Hack

                // A hack with no target is treated as complete.
                if (TargetTileEffective == null)
                    return true;
                if ( !IsForAI )
                    ActingEntity.RotateToFaceTile( TargetTileEffective, IsForAI );

                // The simulation, and the official run when no animation is wanted, apply the hack
                // in one step. The halfway flag stops an official instance whose hack was already
                // applied during animation from applying it twice.
                if (ExecuteImmediately || IsForAI)
                {
                    if (!this.HasDoneThePassTheHalfwayPointAction)
                    {
                        HelperDoActualHackLogic(IsForAI, actingEntityData, TargetTileForPreview, Random);
                    }
                }
                else
                {
                    // The unit lunges to the tile and back. The hack takes effect once, on the
                    // first frame where progress reaches 0.5, together with the debris effect.
                    this.LerpThereAndBackMovementToTargetTileOfficialOnly();
                    if (TimeProgressNonSim < 1)
                    {
                        // Example: frames reaching 0.3, 0.55 and 0.8 apply the hack on the 0.55
                        // frame only, and the flag stops it repeating at 0.8.
                        if (!this.HasDoneThePassTheHalfwayPointAction
                            && TimeProgressNonSim >= 0.5f)
                        {
                            this.HasDoneThePassTheHalfwayPointAction = true;

                            Game.Instance.DoStandardDebrisDropSplitInHalf(TargetTileEffective.MapTileRectangleInWorldCoordinates.CalculateCenterPoint(),
                                TargetTileEffective.MutableOfficial.TypeData.ObjectImage, true, 0);

                            HelperDoActualHackLogic(IsForAI, actingEntityData, TargetTileForPreview, Random);
                        }
                        // Returning false asks the caller to call again on the next frame.
                        return false;
                    }
                    else if ( !IsForAI)
                    {
                        // If progress jumped past 0.5 straight to 1 in a single frame (say from
                        // 0.4 with a step of 0.7), the halfway branch never ran, so the hack is
                        // applied here.
                        if (!HasDoneThePassTheHalfwayPointAction)
                        {
                            Game.Instance.DoStandardDebrisDropSplitInHalf(TargetTileEffective.MapTileRectangleInWorldCoordinates.CalculateCenterPoint(),
                                TargetTileEffective.MutableOfficial.TypeData.ObjectImage, true, 0);

                            HelperDoActualHackLogic(IsForAI, actingEntityData, TargetTileForPreview, Random);
                        }

                        float MiniPause = IsFromDirectOrder ? 0 : 0;

                        // The end-of-replay pause is divided by the playback speed. When the same
                        // entity acts next, it is also divided by 5.
                        if ( World.Instance.PeekAtNextPlaybackEntity() != ActingEntity )
                            World.Instance.PlaybackActionReplayPauseTimeAtEnd = MiniPause / Game.Instance.GameSettings.PlaybackSpeed;
                        else
                            World.Instance.PlaybackActionReplayPauseTimeAtEnd = MiniPause / (float)5 / Game.Instance.GameSettings.PlaybackSpeed;
                    }
                }
                #endregion
                break;
            case ActionReplayType.AttackTile_GroundShot:
            case ActionReplayType.AttackTile_DirectShot:
                #region AttackTile_GroundShot/DirectShot
                // A shot with no target, or without a firing system, ends immediately as complete.
                if (TargetTileEffective == null)
                    return true;
                if (ActingEntitySystem == null)
                    return true;
                // Kept for the system-specific reads below; DoAttackTileMiddle looks the system up
                // again itself.
                AIMutableSystemData ActingEntitySystemData = ActingEntitySystem.GetMutable(IsForAI);
                if (!IsForAI)
                    //make the acting entity face the attack direction
                    ActingEntity.RotateToFaceTile(TargetTileEffective, IsForAI);

                // Set when the shot leaves its intended tile. In the simulation this is what lets
                // nearby robots that react to missed shots gain an action.
                bool ReactionCausedTargetMove = false;

                #region ShouldShootRandomAdjacentTileOnNextShot
                // A miss to an adjacent tile comes either from the entity's own state, or, for
                // exos, from any alerted entity that forces player shots to miss. That entity must
                // be within a flood range of 5 around the original target; its own distance value
                // only has to be positive.
                bool ShouldShootRandomAdjacentTileOnNextShot = actingEntityData.GetEffectiveShouldShootRandomAdjacentTileOnNextShot();

                if (!ShouldShootRandomAdjacentTileOnNextShot)
                {
                    if ( ActingEntity.TypeData.Category == GameEntityCategory.Exo )
                    {
                        if (Helper_GetIsAnyEligibleEntityWithinFlood(IsForAI, TargetTileOriginal, 5,
                              delegate(GameEntity EntityToEvaluate)
                              {
                                  if ( EntityToEvaluate.TypeData.CausesAllPlayerShotsWithinXDistanceToMiss <= 0 )
                                      return false;
                                  if ( !EntityToEvaluate.GetMutable(IsForAI).GetEffectiveIsOnAlert() )
                                      return false;
                                  return true;
                              } ))
                        ShouldShootRandomAdjacentTileOnNextShot = true;
                    }
                }

                if (ShouldShootRandomAdjacentTileOnNextShot)
                {
                    // Starts from a random neighbour index from 0 to 3 inclusive and takes the
                    // first neighbour that exists and is not a wall border, wrapping around.
                    // Example: starting at 2 checks indices 2 and 3, then 0 and 1.
                    int RandomStartingIndex = Random.NextInclus(0, 3);
                    bool AtLeastOneWasFound = false;
                    for (int i = RandomStartingIndex; i < 4; i++)
                    {
                        WorldMapTile Neighbor = TargetTileEffective.GetAdjacentTileByIndex(i);
                        if (Neighbor != null && Neighbor.GetTypeData(IsForAI).TileType != WorldMapTileType.WallBorder)
                        {
                            TargetTileEffective = Neighbor;
                            TargetTileForPreview = TargetTileEffective == null ? null : TargetTileEffective.GetMutable(IsForAI);
                            AtLeastOneWasFound = true;
                            break;
                        }
                    }
                    // Reached only when the first pass found nothing, so TargetTileEffective is
                    // still the original tile for this second pass.
                    if (!AtLeastOneWasFound)
                    {
                        //try again from the start
                        for (int i = 0; i < RandomStartingIndex; i++)
                        {
                            WorldMapTile Neighbor = TargetTileEffective.GetAdjacentTileByIndex(i);
                            if (Neighbor != null && Neighbor.GetTypeData(IsForAI).TileType != WorldMapTileType.WallBorder)
                            {
                                TargetTileEffective = Neighbor;
                                TargetTileForPreview = TargetTileEffective == null ? null : TargetTileEffective.GetMutable(IsForAI);
                                AtLeastOneWasFound = true;
                                break;
                            }
                        }
                    }
                    // If every neighbour is missing or a wall border, the shot stays on its
                    // original tile and counts as on target.
                    if (AtLeastOneWasFound)
                        ReactionCausedTargetMove = true;
                    // The starting-point flag is set on the first animation frame, so the miss
                    // text and voice appear once rather than on every frame.
                    if (AtLeastOneWasFound && !IsForAI && !HasDoneTheStartingPointAction)
                    {
                        ActingEntity.AddFloatingText(Language.Current.GetValue("MissedShot"), ColorMath.White);
                        if ( ActingEntity.TypeData.Category != GameEntityCategory.Exo )
                            Game.Instance.QueueRandomSoundBlocking(0f, 0.75f, SoundType.VoiceNormal, 1f, Configuration.VOICE_ROBOT_MISS);
                    }
                }
                #endregion

                #region ShouldShootRandomOtherDirectionOnNextShot
                // A shot in a random other direction can also override the adjacent miss above. A
                // target move is counted even when no random tile is found.
                bool RandomDirectionShot = actingEntityData.GetEffectiveShouldShootRandomOtherDirectionOnNextShot();
                if (RandomDirectionShot)
                {
                    ReactionCausedTargetMove = true;

                    // With the type's flag set, the actual target is passed as the tile to avoid;
                    // otherwise no tile is excluded.
                    WorldMapTile Target = ActingEntity.TypeData.WhenShootingRandomOtherDirectionPreferNotHittingActualTarget
                        ? TargetTileEffective : null;

                    WorldMapTile RandomOtherTarget = World.Instance.FindRandomTileWithinRange( ActingEntity, Target, 2, IsForAI, Random );
                    // If avoiding the target leaves no candidate within range 2, the search is
                    // repeated with no tile excluded, so the original target can then be chosen.
                    if ( RandomOtherTarget == null
                        && Target != null )
                    {
                        Target = null;
                        RandomOtherTarget = World.Instance.FindRandomTileWithinRange(ActingEntity, Target, 2, IsForAI, Random);
                    }
                    if (RandomOtherTarget != null)
                    {
                        TargetTileEffective = RandomOtherTarget;
                        TargetTileForPreview = TargetTileEffective == null ? null : TargetTileEffective.GetMutable(IsForAI);

                        if (!IsForAI && !HasDoneTheStartingPointAction)
                        {
                            ActingEntity.AddFloatingText(Language.Current.GetValue("RandomDirectionShot"), ColorMath.White);
                            Game.Instance.QueueRandomSoundBlocking(0f, 0.75f, SoundType.VoiceNormal, 1f, Configuration.VOICE_ROBOT_TEAMHIT);
                        }

                    }
                }
                #endregion

                // Only the simulation grants these reactions, because the queued replays and the
                // action counts they create are sent from there. A robot gains one action when the
                // shot moved within its range while it was alert.
                if ( ReactionCausedTargetMove
                    && IsForAI )
                {
                    for ( int i = 0; i < World.Instance.AllGameEntities.Count; i++ )
                    {
                        GameEntity OthersEntity = World.Instance.AllGameEntities[i];
                        if ( OthersEntity.TypeData.GetsFreeActionWhenShotIsMissedWithinXRange <= 0 )
                            continue;
                        // Distance is Manhattan distance from the shooter, not from the target
                        // tile.
                        if ( actingEntityData.GetManhattanTo( OthersEntity ) > OthersEntity.TypeData.GetsFreeActionWhenShotIsMissedWithinXRange )
                            continue;
                        AIMutableGameEntityData othersEntityData = OthersEntity.GetMutable(IsForAI);
                        if ( !othersEntityData.GetEffectiveIsOnAlert() )
                            continue;

                        // Multiplayer clients do not award server-side robot actions.
                        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient )
                            continue;

                        // Incremented before the check below. A robot going from 0 to 1 gets the
                        // popup; one going from 1 to 2 or higher gets the action but no new popup.
                        OthersEntity.ServerSideRobotActionsAvailable++;
                        if ( OthersEntity.ServerSideRobotActionsAvailable >= 2 )
                            continue;

                        string Message = Language.Current.GetValue("RobotIWontMiss");

                        // The popup is attached to the shooter, and its voice clip is picked with
                        // PermanentRandom so the seeded sequence is not touched.
                        ActionReplay Replay = ActionReplay.Create_PopupMessage( ActingEntity, Message, Configuration.VOICE_ROBOT_FREE_SHOT_WHEN_ALLY_MISSES[Configuration.PermanentRandom.Next( 0, Configuration.VOICE_ROBOT_FREE_SHOT_WHEN_ALLY_MISSES.Length)], RandomSeed );
                        // Queued for sending, so the official side shows the same popup when it
                        // plays the batch.
                        World.Instance.WorkingActionReplaysToSend.Add(Replay);
                    }
                }

                //Attack
                if (!IsFreeAction)
                    actingEntityData.NumberOfActionsTaken++;

                // The simulation, or an official run with no animation, resolves the whole attack
                // at once against the possibly redirected tile.
                if ( ExecuteImmediately
                    || IsForAI )
                {
                    DoAttackTileOuter(IsForAI, ActingEntity, ActingEntitySystem, IsFreeAction, TargetTileEffective, Random, false, this.IsUsingAlternateFireMode);
                }
                else
                {
                    // Attack sounds play once, on the first official frame, before the projectile
                    // starts to travel.
                    if ( !IsForAI
                        && !HasDoneTheStartingPointAction)
                    {
                        HasDoneTheStartingPointAction = true;
                        
                        if ( ActingEntitySystem != null )
                        {
                            if (ActingEntitySystem.TypeData.SoundEffectsToPlayOnAttack != null)
                                Game.Instance.PlayRandomSoundNotPlaying(ActingEntitySystem.TypeData.SoundEffectsToPlayOnAttack);
                            if (ActingEntitySystem.TypeData.SoundEffectsToPlayOnAttackSecondary != null)
                                Game.Instance.PlayRandomSoundNotPlaying(ActingEntitySystem.TypeData.SoundEffectsToPlayOnAttackSecondary);
                        }
                    }

                    // Advances the projectile. Until it arrives Execute returns false, and damage
                    // is applied only on arrival.
                    this.LerpOneWayRangedAttackToTargetTileOfficialOnly();
                    if (TimeProgressNonSim < 1)
                    {
                        return false;
                    }
                    else if (!HasDoneThePassTheHalfwayPointAction)
                    {
                        // The voice check below reads the original target tile, not the redirected
                        // one. A value other than FlavorObjectSet.Length marks a tile with a
                        // flavor object, the same test the flavor-object potion uses.
                        if ( !IsForAI )
                        {
                            switch ( this.Type )
                            {
                                case ActionReplayType.AttackTile_GroundShot:
                                    if (TargetTileOriginal.GetMutable(false).TypeData.FlavorObjectSet != FlavorObjectSet.Length && actingEntityData.GetShouldPlayRobotSounds())
                                    {
                                        // Units that both trigger tile death attacks in any
                                        // mission and get free shots at flavor objects use their
                                        // own 50% voice. Other robots have a 25% chance to comment
                                        // on destroying cover.
                                        if (ActingEntity.TypeData.AlwaysCausesTileOnDeathAttackRegardlessOfMissionType && ActingEntity.TypeData.GetsFreeShotAtFlavorObject)
                                        {
                                            if ( Configuration.PermanentRandom.Next( 0, 100 ) < 50 )
                                                Game.Instance.QueueRandomSoundBlocking(0f, 0.15f, SoundType.VoiceLoud, 2f, Configuration.VOICE_ROBOT_THUNDERBOT);
                                        } else
                                        {
                                            if ( Configuration.PermanentRandom.Next( 0, 100 ) < 25 )
                                                Game.Instance.QueueRandomSoundBlocking(0f, 0.75f, SoundType.VoiceLoud, 1f, Configuration.VOICE_ROBOT_DESTROY_COVER);
                                        }
                                    }
                                break;
                            }
                        }

                        // Resolved once on arrival; the halfway flag set right after keeps later
                        // frames from dealing the damage again.
                        DoAttackTileOuter(IsForAI, ActingEntity, ActingEntitySystem, IsFreeAction, TargetTileEffective, Random, false, this.IsUsingAlternateFireMode);

                        this.HasDoneThePassTheHalfwayPointAction = true;

                        //random note here, the shot sounds have already played, because they occur as the emitted projectile is created, which occurs at the start
                        if ( !IsForAI
                            && ActingEntitySystem != null )
                        {
                            // Impact effects for the shot. Profiles that stay relative to the
                            // entity are placed at a zero offset; the others are placed where the
                            // projectile ended.
                            if ( ActingEntitySystem.TypeData.Shot_OnDeathNonSimEffectSpawningProfiles != null
                            && !Game.Instance.GameSettings.DisableExplosions )
                            {
                                // One start-time counter, passed by reference and shared by every
                                // profile in this loop.
                                float secondsToStartCounter = 10000;
                                for ( int i = 0; i < ActingEntitySystem.TypeData.Shot_OnDeathNonSimEffectSpawningProfiles.Count; i++ )
                                {
                                    NonSimEffectSpawningProfile NonSimEffectSpawningProfile = ActingEntitySystem.TypeData.Shot_OnDeathNonSimEffectSpawningProfiles[i];
                                    if ( NonSimEffectSpawningProfile.ShouldStayRelativeToEntity )
                                        NonSimEffectSpawningProfile.CreateEffect( ActingEntity, ZenmevelPoint.ZeroZeroPoint, 0, 0, ref secondsToStartCounter );
                                    else
                                        NonSimEffectSpawningProfile.CreateEffect( ActingEntity, ActingEntityPosition, 0, 0, ref secondsToStartCounter, false );
                                }
                            }
                        }
                    }
                    if (!IsForAI)
                    {
                        float MiniPause = IsFromDirectOrder ? 0 : 0;

                        if (World.Instance.PeekAtNextPlaybackEntity() != ActingEntity)
                            World.Instance.PlaybackActionReplayPauseTimeAtEnd = MiniPause / Game.Instance.GameSettings.PlaybackSpeed;
                        else
                            World.Instance.PlaybackActionReplayPauseTimeAtEnd = MiniPause / Game.Instance.GameSettings.PlaybackSpeed;
                    }
                }

                // Official only. Invisible robots have a 25% chance of a taunt, and any exo shot
                // sets the mission's weapon-used achievement flag.
                if ( !IsForAI )
                {
                    if ( actingEntityData.RobotOnly_GetEffectiveIsInvisible() )
                    {
                        if ( Configuration.PermanentRandom.Next( 0, 100 ) < 25 )
                            Game.Instance.QueueRandomSoundBlocking(0f, 0.75f, SoundType.VoiceLoud, 1f, Configuration.VOICE_ROBOT_ATTACK_WHILE_HIDDEN);
                    }
                    if ( ActingEntity.TypeData.Category == GameEntityCategory.Exo )
                        World.Instance.MissionAchievementData.HasStandardExoWeaponBeenUsedThisMission = true;
                }

                #region IsForAI: allies react
                // Reactions are created only in the simulation; the official side receives them as
                // queued replays.
                if (IsForAI)
                {
                    // Entities that react to gunfire do not provoke reactions themselves. The
                    // reaction shots below are executed with the reacting entity as shooter, so
                    // they reach this empty branch and cannot set off further reactions.
                    if (ActingEntity.TypeData.GetsFreeShotWheneverSomethingFiresWithinXRange > 0)
                    { }
                    else
                    {
                        bool TriggeredAtLeastOne = false;
                        // Faction is not checked: any on-map entity with the trait within its
                        // Manhattan range of the shooter reacts.
                        for (int i = 0; i < World.Instance.AllGameEntities.Count; i++)
                        {
                            GameEntity OthersEntity = World.Instance.AllGameEntities[i];
                            AIMutableGameEntityData othersData = OthersEntity.GetMutable(IsForAI);
                            if (othersData.CurrentMapTile == null)
                                continue;
                            if (OthersEntity.TypeData.GetsFreeShotWheneverSomethingFiresWithinXRange <= 0)
                                continue;
                            if (actingEntityData.GetManhattanTo(OthersEntity) > OthersEntity.TypeData.GetsFreeShotWheneverSomethingFiresWithinXRange)
                                continue;
                            // Uses the first weapon in system order that still has ammo. An entity
                            // whose weapons are all empty does not react.
                            EntitySystem firstLoadedGun = null;
                            for (int j = 0; j < OthersEntity.Systems.Count; j++)
                            {
                                EntitySystem otherSystem = OthersEntity.Systems[j];
                                if (otherSystem.TypeData.Category != EntitySystemCategory.Weapon)
                                    continue;
                                if (otherSystem.GetMutable(IsForAI).CalculateCurrentAmmo() <= 0)
                                {
                                    continue;
                                }
                                firstLoadedGun = otherSystem;
                                break;
                            }
                            if (firstLoadedGun == null)
                                continue;

                            TriggeredAtLeastOne = true;
                            // The reaction targets the shooter's current tile as a ground shot.
                            // Its seed is drawn from the replay's generator, between 1 and
                            // 1,000,000,000, so it is never negative and repeats the same way
                            // every time.
                            ActionReplay freeShotAction = ActionReplay.Create_AttackTile_GroundShot(OthersEntity, actingEntityData.CurrentMapTile, firstLoadedGun, Random.Next(1, 1000000000), false);
                            // Marked free so the reaction does not count toward the reacting
                            // entity's actions or attacks.
                            freeShotAction.IsFreeAction = true;
                            // Executed at once in the simulation. This nested call reseeds the
                            // shared generator with the new seed.
                            freeShotAction.Execute(true, true);

                            // Queued with its seed, so the official playback repeats the same
                            // shot.
                            World.Instance.WorkingActionReplaysToSend.Add(freeShotAction);
                        }
                        // A single popup is queued for all reactions, attached to the original
                        // shooter.
                        if (TriggeredAtLeastOne)
                        {
                            string Message = Language.Current.GetValue("RobotStopFighting");

                            ActionReplay Replay = ActionReplay.Create_PopupMessage(ActingEntity, Message, Configuration.VOICE_ROBOT_FREE_SHOT_AT_ANYONE_WHO_ATTACKS[Configuration.PermanentRandom.Next(0, Configuration.VOICE_ROBOT_FREE_SHOT_AT_ANYONE_WHO_ATTACKS.Length)], RandomSeed);
                            World.Instance.WorkingActionReplaysToSend.Add(Replay);
                        }
                    }
                }
                #endregion
                #endregion
                break;
            case ActionReplayType.Wait:
                #region Wait
                // A wait only records the action; it does not change the action counter.
                actingEntityData.RecordActionTaken(ActionReplayType.Wait, AbilityType.None);
                #endregion
                break;
            case ActionReplayType.PopupMessage:
                #region PopupMessage
                // Moves progress to at least 1, so any check on progress treats the popup as
                // finished after one call.
                this.TimeProgressNonSim++;
                // The voice is blanked after its roll, so repeated calls do not roll again.
                if ( !IsForAI && this.ExtraVoiceSoundEffectToPlay != "" && actingEntityData.GetShouldPlayRobotSounds() )
                {
                    if ( Configuration.PermanentRandom.Next( 0, 100) < 50 )
                        Game.Instance.QueueRandomSoundBlocking(0f, 0.75f, SoundType.VoiceNormal, 2f, ExtraVoiceSoundEffectToPlay);
                    this.ExtraVoiceSoundEffectToPlay = "";
                }
                if ( !IsForAI && this.Message != "" )
                    ActingEntity.AddFloatingText(this.Message, ColorMath.White, 1f);
                #endregion
                break;
            // Stops at zero; a timer already at 0 stays there.
            case ActionReplayType.ReduceCounters:
                #region ReduceCounters
                if ( actingEntityData.RobotOnly_RobotStealthTimeLeft > 0 )
                    actingEntityData.RobotOnly_RobotStealthTimeLeft--;
                #endregion
                break;
            // Official runs only. The simulation leaves the alerted flag unchanged for this type.
            case ActionReplayType.DoInitialAlertActions:
                #region DoInitialAlertActions
                if ( !IsForAI )
                {
                    ActingEntity.HasEverBeenAlerted = true; //ordinarily, only robots that are on alert should be doing their turns ever
                    this.TimeProgressNonSim++;
                    // Entities without AI only receive the alerted flag.
                    if (ActingEntity.TypeData.DoesNotHaveAI)
                    {
                        //nothing to do here
                    }
                    else
                    { 
                        if (actingEntityData.CurrentMapTile != null && actingEntityData.CurrentMapTile.GetMutable(true).FogOfWarStateShared != FogOfWarState.NeverSeen)
                        {
                            if ( !ActingEntity.HasEverBeenAlerted )
                            {
                                if ( ActingEntity.TypeData.Category == GameEntityCategory.BossEnemy )
                                    Game.Instance.QueueRandomSoundBlocking(0f, 0.75f, SoundType.VoiceLoud, 2f, Configuration.VOICE_BOSS_WELCOME);
                                else
                                    Game.Instance.QueueRandomSoundBlocking(0f, 0.75f, SoundType.VoiceNormal, 2f, Configuration.VOICE_ROBOT_WELCOME);
                            }
                        }
                    }
                    ActingEntity.HasEverBeenAlerted = true;
                }
                #endregion
                break;
            case ActionReplayType.DoSecondaryEveryTurnActions:
                #region DoSecondaryEveryTurnActions
                this.TimeProgressNonSim++;
                // An alerted entity of this kind alerts every entity of the same type that is not
                // yet alerted, in all factions. The floating text and voice appear only if at
                // least one entity changed.
                if (ActingEntity.TypeData.WhenAlertedForcesAllOthersOfSameTypeToAlert
                    && ActingEntity.HasEverBeenAlerted
                    )
                {
                    bool ChangeMade = false;
                    for ( int i = 0; i < World.Instance.AllGameEntities.Count; i++ )
                    {
                        GameEntity OtherEntity = World.Instance.AllGameEntities[i];
                        if ( ActingEntity.TypeData.Type != OtherEntity.TypeData.Type )
                            continue;
                        if ( OtherEntity.HasEverBeenAlerted )
                            continue;
                        OtherEntity.HasEverBeenAlerted = true;
                        ChangeMade = true;
                    }
                    if ( ChangeMade )
                    {
                        ActingEntity.AddFloatingText( Language.Current.GetValue("AlertedAllRobotsOfSameType"), ColorMath.LightRed);
                        Game.Instance.QueueRandomSoundBlocking(0f, 0.75f, SoundType.VoiceNormal, 2f, Configuration.VOICE_ROBOT_WAKING_FROM_BEING_SHOT);
                    }
                }

                // For each listed effect, one random eligible entity in range receives a copy.
                // Eligible entities have AI, share the faction, stand on a tile that has been
                // seen, and are not immune. Unless stacking is allowed, they must also not already
                // carry an effect of that type. The acting entity can be chosen too, because
                // nothing here excludes it.
                if ( ActingEntity.TypeData.OnAction_AppliesTheseToNearbyBot.Count > 0
                    && actingEntityData.CurrentMapTile != null)
                {
                    for ( int i = 0; i < ActingEntity.TypeData.OnAction_AppliesTheseToNearbyBot.Count; i++ )
                    {
                        ModuleEffect effect = ActingEntity.TypeData.OnAction_AppliesTheseToNearbyBot[i];

                        // The random pick draws from the seeded generator only when there is at
                        // least one candidate, so empty searches do not shift the sequence.
                        GameEntity Other = Helper_GetRandomEligibleEntityWithinFlood(IsForAI, actingEntityData.CurrentMapTile,
                            ActingEntity.TypeData.OnAction_AppliesToWithinRange, Random, delegate(GameEntity EntityToEvlauate)
                            {
                                if (EntityToEvlauate.TypeData.DoesNotHaveAI)
                                    return false;
                                AIMutableGameEntityData otherData = EntityToEvlauate.GetMutable(IsForAI);
                                if (otherData.FactionOwnership != actingEntityData.FactionOwnership)
                                    return false;
                                if (otherData.CurrentMapTile == null 
                                    || otherData.CurrentMapTile.GetMutable(IsForAI).FogOfWarStateShared == FogOfWarState.NeverSeen)
                                    return false;
                                if (EntityToEvlauate.TypeData.ImmuneToTheseEffects.Contains( effect.TypeData.Type ) )
                                    return false;
                                if ( !this.ActingEntity.TypeData.OnAction_EffectsMayStack )
                                {
                                    for ( int j = 0; j < otherData.EffectsAppliedForDurationOfMission.Count; j++ )
                                    {
                                        ModuleEffect eff = otherData.EffectsAppliedForDurationOfMission[j];
                                        if ( eff.TypeData.Type != effect.TypeData.Type )
                                            continue;
                                        return false;
                                    }
                                }
                                return true;
                            });
                        if ( Other == null )
                            continue;

                        // A deep copy keeps later changes to Magnitude off the shared template in
                        // the type data.
                        ModuleEffect Eff = effect.GetDeepCopy();
                        // Example: a magnitude of 10 with a shield multiplier of 1.5 gives 15.
                        if (ActingEntity.TypeData.OnAction_MultiplyMagnitudeByCurrentRobotLevelShieldExponent)
                            Eff.Magnitude *= ActingEntity.TypeData.GetShieldMultiplierForCurrentRobotLevel();
                        Other.GetMutable(IsForAI).AddMissionEffect(Eff);

                        if (!IsForAI)
                        {
                            ZenmevelGUIManager.Instance.AddLocalMessage(string.Format(Language.Current.GetValue("GainedBonusEffectFrom"), Other.TypeData.CalculateName(), Eff.GetDisplayName(), ActingEntity.TypeData.CalculateName()), ColorMath.White);

                            Other.AddFloatingText(Eff.GetDisplayName(), ColorMath.White);
                            if (ActingEntity.TypeData.OnAction_SoundEffectToPlay != null)
                            {
                                if ( Configuration.PermanentRandom.Next( 0, 100) < 50 )
                                    Game.Instance.QueueRandomSoundBlocking(0f, 0.75f, SoundType.VoiceLoud, 2f, ActingEntity.TypeData.OnAction_SoundEffectToPlay[Configuration.PermanentRandom.Next(0, ActingEntity.TypeData.OnAction_SoundEffectToPlay.Length)]);
                            }
                        }
                    }
                }


                // An entity with lost health takes that health from one random same-faction ally
                // with AI, in range, that is not itself a vamp. The ally takes it as damage, and
                // the entity's lost health goes down by the same amount.
                if ( ActingEntity.TypeData.VampRepairsFromAllies_Range > 0 )
                {
                    if ( actingEntityData.HealthLost > 0 )
                    {
                        GameEntity Other = Helper_GetRandomEligibleEntityWithinFlood( IsForAI, actingEntityData.CurrentMapTile, ActingEntity.TypeData.VampRepairsFromAllies_Range, Random,
                            delegate( GameEntity EntityToEvlauate )
                            {
                                if ( EntityToEvlauate.TypeData.DoesNotHaveAI )
                                    return false;
                                AIMutableGameEntityData otherData = EntityToEvlauate.GetMutable(IsForAI);
                                if ( otherData.FactionOwnership != actingEntityData.FactionOwnership )
                                    return false;
                                if ( EntityToEvlauate.TypeData.VampRepairsFromAllies_Range > 0 )
                                    return false;
                                return true;
                            } );

                        if ( Other != null )
                        {
                            AIMutableGameEntityData otherData = Other.GetMutable(IsForAI);
                            // Capped at the ally's current health. Example: 30 lost against an
                            // ally with 20 health moves 20; the ally is brought to 0 and the
                            // entity still has 10 lost.
                            int ToTake = actingEntityData.HealthLost;
                            if ( ToTake > otherData.CalculateCurrentHealth() )
                                ToTake = otherData.CalculateCurrentHealth();

                            // Passed with no attacker, so no on-hit effects fire for the vamp. The
                            // override name makes the message name the vamp. The damage can kill
                            // the ally.
                            Helper_DoDamageTo( null, null, IsForAI, Other, ToTake, null, ActingEntity.TypeData.CalculateName(), Random );
                            actingEntityData.HealthLost -= ToTake;
                            if ( !IsForAI )
                            {
                                ZenmevelGUIManager.Instance.AddLocalMessage(string.Format(Language.Current.GetValue("VampRepairsFromAllies"), ActingEntity.TypeData.CalculateName(), ToTake, Other.TypeData.CalculateName()), ColorMath.White);
                                ActingEntity.AddFloatingText(string.Format(Language.Current.GetValue("VampRepairsShort"), ToTake), ColorMath.White);
                            }
                        }
                    }
                }

                // Spawning happens only while the spawner's tile is in current vision. The new
                // unit goes on the first pseudo-adjacent neighbour that is open terrain and empty;
                // if there is none, nothing spawns.
                if (ActingEntity.TypeData.AutomaticallySpawnsTheseWhileActive != GameEntityType.None
                    && actingEntityData.CurrentMapTile != null
                    && actingEntityData.CurrentMapTile.GetMutable(IsForAI).FogOfWarStateShared == FogOfWarState.CurrentVision
                    )
                {
                    WorldMapTile TileWeShouldPlaceThisOn = null;
                    for ( int i = 0; i < WorldMapTile.GetPsuedoAdjacentListLength( false ); i++ )
                    {
                        WorldMapTile Neighbor = actingEntityData.CurrentMapTile.GetNeighborByPsuedoAdjacencyIndex(i, false);
                        if ( Neighbor == null )
                            continue;

                        AIMutableMapTileData NeighborData = Neighbor.GetMutable(IsForAI);
                        if ( !NeighborData.TypeData.IsOpenTerrain )
                            continue;
                        if ( NeighborData.EntityOnThisTile != null )
                            continue;
                        TileWeShouldPlaceThisOn = Neighbor;
                        break;
                    }
                    if ( TileWeShouldPlaceThisOn != null )
                    {
                        // The server simulation creates the unit and records its IDs on this
                        // replay. The official run then reuses those IDs, so both copies refer to
                        // the same entity.
                        if (Game.Instance.ProcessMode != ProcessMode.MultiplayerClient)
                        {
                            if (IsForAI)
                            {
                                GameEntity NewEntity = GameEntity.CreateNewOnServerOnly(ActingEntity.TypeData.AutomaticallySpawnsTheseWhileActive, TileWeShouldPlaceThisOn, actingEntityData.FactionOwnership, -1, IsForAI, Random);
                                NewEntity.IsSummonedEnemyUnit = true;
                                // The new entity's ID and its systems' IDs are stored on this
                                // instance for the later official run.
                                this.NewlyCreatedEntityID = NewEntity.PrimaryKeyID;
                                this.NewlyCreatedSystemIDs = new List<int>();
                                for (int i = 0; i < NewEntity.Systems.Count; i++)
                                    this.NewlyCreatedSystemIDs.Add(NewEntity.Systems[i].PrimaryKeyID);
                            }
                            else
                            {
                                // The unit made in the simulation is looked up by ID; if found, it
                                // is given the spawner's faction and placed on the official tile.
                                GameEntity NewEntity = World.Instance.FindGameEntityByID(this.NewlyCreatedEntityID, true);
                                if (NewEntity != null)
                                {
                                    NewEntity.GetMutable(IsForAI).FactionOwnership = actingEntityData.FactionOwnership;
                                    TileWeShouldPlaceThisOn.GetMutable(IsForAI).AddEntityToTile(NewEntity, Random);
                                }
                                else
                                {
                                    // Reached when the unit cannot be found by ID, for example
                                    // after it was removed; it is rebuilt with the recorded IDs.
                                    NewEntity = GameEntity.CreateNewWithExistingID(this.NewlyCreatedEntityID, this.NewlyCreatedSystemIDs, ActingEntity.TypeData.AutomaticallySpawnsTheseWhileActive, TileWeShouldPlaceThisOn, actingEntityData.FactionOwnership, IsForAI, Random);
                                }
                                NewEntity.IsSummonedEnemyUnit = true;

                                if ( NewEntity != null )
                                {
                                    switch ( NewEntity.TypeData.Type )
                                    {
                                        case GameEntityType.DumBot:
                                            if ( Configuration.PermanentRandom.Next(0, 100) < 50 )
                                                Game.Instance.QueueRandomSoundBlocking(0f, 0.15f, SoundType.VoiceLoud, 2f, Configuration.VOICE_ROBOT_SUMMON_DUMBOT);
                                            break;
                                    }
                                }
                            }
                        } else
                        {
                            // On a multiplayer client the unit is built from the received IDs with
                            // PlayerSquad ownership.
                            GameEntity NewEntity = GameEntity.CreateNewWithExistingID(this.NewlyCreatedEntityID, this.NewlyCreatedSystemIDs, ActingEntity.TypeData.AutomaticallySpawnsTheseWhileActive, TileWeShouldPlaceThisOn, FactionOwnership.PlayerSquad, IsForAI, Random);
                            NewEntity.IsSummonedEnemyUnit = true;
                            if (!IsForAI && NewEntity != null)
                            {
                                switch (NewEntity.TypeData.Type)
                                {
                                    case GameEntityType.DumBot:
                                        if (Configuration.PermanentRandom.Next(0, 100) < 50)
                                            Game.Instance.QueueRandomSoundBlocking(0f, 0.15f, SoundType.VoiceLoud, 2f, Configuration.VOICE_ROBOT_SUMMON_DUMBOT);
                                        break;
                                }
                            }
                        }
                    }
                }

                // Paralysis counts down by one per housekeeping step and stops at zero.
                if (actingEntityData.ParalysisTimeRemaining > 0)
                    actingEntityData.ParalysisTimeRemaining--;

                


                // Clears HealthLost on every same-faction ally with AI in range that is damaged,
                // other than the repairer itself. The regen tracking of those allies is left
                // unchanged.
                if ( ActingEntity.TypeData.RepairsAllAlliesWithinXRange > 0 )
                {
                    bool DidAnythingAtAll = false;
                    // IDs are gathered first and the repairs run afterwards, so repairing cannot
                    // disturb the tile list the search uses.
                    Helper_PerformLogicOnAllMatchingEntitiesInFlood( IsForAI, actingEntityData.CurrentMapTile, ActingEntity.TypeData.RepairsAllAlliesWithinXRange,
                        delegate( GameEntity EntityToProcess )
                        {
                            if ( EntityToProcess.TypeData.DoesNotHaveAI )
                                return false;
                            if ( EntityToProcess == ActingEntity )
                                return false;
                            AIMutableGameEntityData otherData = EntityToProcess.GetMutable(IsForAI);
                            if ( otherData.FactionOwnership != actingEntityData.FactionOwnership )
                                return false;
                            if ( otherData.HealthLost <= 0 )
                                return false;
                            return true;
                        },
                        delegate( GameEntity EntityToProcess )
                        {
                            AIMutableGameEntityData otherData = EntityToProcess.GetMutable(IsForAI);
                            otherData.HealthLost = 0;
                            DidAnythingAtAll = true;
                            if (!IsForAI)
                                EntityToProcess.AddFloatingText(Language.Current.GetValue("ClawBotHeal"), ColorMath.LightRed);
                        } );
                    if ( DidAnythingAtAll )
                    {
                        if ( !IsForAI )
                            if ( Configuration.PermanentRandom.Next(0, 100) < 50 )
                                Game.Instance.QueueRandomSoundBlocking(0f, 0.15f, SoundType.VoiceLoud, 2f, Configuration.VOICE_ROBOT_HEALS_ALL_NEARBY);
                    }
                }

                // Empties AmmoSpent on every weapon of each same-faction ally with AI in range,
                // other than the resupplier itself. Non-weapon systems are left alone.
                if ( ActingEntity.TypeData.ResuppliesAllAlliesWithinXRange > 0 )
                {
                    bool DidAnythingAtAll = false;
                    Helper_PerformLogicOnAllMatchingEntitiesInFlood( IsForAI, actingEntityData.CurrentMapTile, ActingEntity.TypeData.ResuppliesAllAlliesWithinXRange,
                        delegate( GameEntity EntityToEvlauate )
                        {
                            if ( EntityToEvlauate.TypeData.DoesNotHaveAI )
                                return false;
                            if ( EntityToEvlauate == ActingEntity )
                                return false;
                            AIMutableGameEntityData otherData = EntityToEvlauate.GetMutable(IsForAI);
                            if ( otherData.FactionOwnership != actingEntityData.FactionOwnership )
                                return false;
                            return true;
                        },
                        delegate( GameEntity EntityToProcess )
                        {
                            // The floating text appears only for allies where at least one weapon
                            // was actually refilled.
                            bool DidAnything = false;
                            for ( int i = 0; i < EntityToProcess.Systems.Count; i++ )
                            {
                                EntitySystem System = EntityToProcess.Systems[i];
                                if ( System.TypeData.Category != EntitySystemCategory.Weapon )
                                    continue;
                                AIMutableSystemData systemData = System.GetMutable(IsForAI);
                                if ( systemData.AmmoSpent <= 0 )
                                    continue;
                                systemData.AmmoSpent = 0;
                                DidAnything = true;
                                DidAnythingAtAll = true;
                            }
                            if (DidAnything && !IsForAI)
                                EntityToProcess.AddFloatingText(Language.Current.GetValue("AmmoBotResupply"), ColorMath.LightRed, 1f);
                        } );
                    if ( DidAnythingAtAll )
                    {
                        if ( !IsForAI )
                            Game.Instance.QueueRandomSoundBlocking(0f, 0.15f, SoundType.VoiceLoud, 2f, Configuration.VOICE_ROBOT_BUFF_GENERAL);
                    }
                }
                #endregion
                break;
            case ActionReplayType.BroadcastAlertToSentries:
                #region BroadcastAlertToSentries
                // Progress is set to at least 1 first, so the step counts as finished even when it
                // exits early below.
                this.TimeProgressNonSim++;
                if ( actingEntityData.CurrentMapTile == null )
                    break;
                // The broadcaster's own range is used for the first pass; the receiving sentries
                // only need a positive range of their own.
                if ( ActingEntity.TypeData.SentryPrimaryBroadcastAlertRange <= 0 )
                    break;

                // A shared temporary list borrowed from World; it is released at the end of this
                // case.
                List<GameEntity> FirstPassAlerted = World.Instance.GetTempUnitsList();
                // Pass one: same-faction sentries on the map within the broadcaster's Manhattan
                // range are force-alerted. The broadcaster, at distance 0, is included.
                for ( int i = 0; i < World.Instance.AllGameEntities.Count; i++ )
                {
                    GameEntity OtherEntity = World.Instance.AllGameEntities[i];
                    AIMutableGameEntityData otherData = OtherEntity.GetMutable(IsForAI);
                    if ( actingEntityData.FactionOwnership != otherData.FactionOwnership )
                        continue;
                    if ( OtherEntity.TypeData.SentryPrimaryBroadcastAlertRange <= 0 )
                        continue;
                    if ( otherData.CurrentMapTile == null )
                        continue;
                    if ( actingEntityData.GetManhattanTo(otherData) > ActingEntity.TypeData.SentryPrimaryBroadcastAlertRange )
                        continue;
                    otherData.ForcedAlertBySentry = true;
                    FirstPassAlerted.Add( OtherEntity );
                }

                // Pass two: any remaining same-faction unit on the map is force-alerted if any
                // first-pass sentry has line of sight to it. Units reached only by line of sight
                // do not pass the alert further.
                for ( int i = 0; i < World.Instance.AllGameEntities.Count; i++ )
                {
                    GameEntity OtherEntity = World.Instance.AllGameEntities[i];
                    AIMutableGameEntityData otherData = OtherEntity.GetMutable(IsForAI);
                    if ( actingEntityData.FactionOwnership != otherData.FactionOwnership )
                        continue;
                    if ( otherData.CurrentMapTile == null )
                        continue;
                    if ( otherData.ForcedAlertBySentry )
                        continue;
                    bool AlertingForLOSReasons = false;
                    for ( int j = 0; j < FirstPassAlerted.Count; j++ )
                    {
                        GameEntity OtherAlertedEntity = FirstPassAlerted[j];
                        AIMutableGameEntityData otherAlertedData = OtherAlertedEntity.GetMutable(IsForAI);
                        if ( otherAlertedData.CurrentMapTile == null )
                            continue;
                        
                        // Line of sight is tested from the sentry's tile to the unit's tile, with
                        // the sentry passed as the viewer.
                        if ( !World.Instance.IsLineOfSightBetweenPoints( IsForAI, otherAlertedData.CurrentMapTile, otherData.CurrentMapTile, OtherAlertedEntity) )
                            continue;
                        AlertingForLOSReasons = true;
                        break;
                    }
                    if ( !AlertingForLOSReasons )
                        continue;
                    otherData.ForcedAlertBySentry = true;
                }
                World.Instance.ReleaseTempUnitsList();
                #endregion
                break;
            case ActionReplayType.ExecuteAbility:
                #region ExecuteAbility
                // Progress is set to at least 1 so ability steps finish in one call.
                this.TimeProgressNonSim++;
                switch ( this.ActingEntityAbility )
                {
                    case AbilityType.Whistle:
                        if (actingEntityData.CurrentMapTile == null)
                            break;

                        Game.Instance.PlayRandomSoundNotPlaying("Whistle");
                        // Alerts everything within the exo's sensor range stat.
                        actingEntityData.AlertAllInRange(actingEntityData.GetUnitScopeStatInt(ModuleEffectType.IncreaseSensorRange));
                        break;
                    case AbilityType.Virus:
                        if (TargetTileEffective == null)
                            break;

                        Game.Instance.PlayRandomSoundNotPlaying("Whistle");
                        if ( TargetTileForPreview.EntityOnThisTile != null )
                        {
                            GameEntity TargetEntity = TargetTileForPreview.EntityOnThisTile;
                            AIMutableGameEntityData TargetEntityData = TargetEntity.GetMutable(IsForAI);
                            // Targets already owned by PlayerSquad are left untouched.
                            if ( TargetEntityData.FactionOwnership == FactionOwnership.PlayerSquad )
                                break;
                            int Cost = TargetEntity.TypeData.CalculateVirusCost();
                            int Remaining = actingEntityData.GetEffectiveVirusRemainingCapacity();
                            // When the cost exceeds remaining capacity, failure messages are shown
                            // and nothing is spent.
                            if ( Cost > Remaining )
                            {
                                TargetEntity.AddFloatingText(Language.Current.GetValue("VirusUnsuccessfulFloatingText"), ColorMath.LightRed);
                                ZenmevelGUIManager.Instance.AddLocalMessage(string.Format(Language.Current.GetValue("VirusUnsuccessfulLocalMessage"), TargetEntity.TypeData.Name, Cost, Remaining), ColorMath.LightRed );
                                break;
                            }

                            // Success moves the target to PlayerSquad, adds 2 turns of paralysis,
                            // and adds the cost to the spent virus points. Example: cost 3 adds 3
                            // to SpentVirusPoints.
                            TargetEntityData.FactionOwnership = FactionOwnership.PlayerSquad;
                            TargetEntityData.ParalysisTimeRemaining += 2;
                            if ( !IsForAI )
                            {
                                TargetEntity.AddFloatingText(Language.Current.GetValue("VirusSuccessfulFloatingText"), ColorMath.LightYellow);
                                ZenmevelGUIManager.Instance.AddLocalMessage(string.Format(Language.Current.GetValue("VirusSuccessfulLocalMessage"), TargetEntity.TypeData.Name, Cost), ColorMath.LightYellow);
                            }
                            
                            actingEntityData.SpentVirusPoints += Cost;
                            actingEntityData.RecordActionTaken(ActionReplayType.ExecuteAbility, AbilityType.Virus);
                        }
                        break;
                    case AbilityType.DeploySentryTurret:
                        if (TargetTileEffective == null
                            || TargetTileForPreview.EntityOnThisTile != null)
                            break;

                        Game.Instance.PlayRandomSoundNotPlaying("Whistle");
                        // Same pattern as auto-spawning: the server simulation creates the turret
                        // and records its IDs, and the official run and clients reuse them.
                        if (!(Game.Instance.ProcessMode == ProcessMode.MultiplayerClient))
                        {
                            if (IsForAI)
                            {
                                GameEntity NewEntity = GameEntity.CreateNewOnServerOnly(GameEntityType.PlayerTurret, TargetTileEffective, FactionOwnership.PlayerSquad, -1, IsForAI, Random);
                                // Buffs are applied when a turret object is first created, in the
                                // simulation or on rebuild. A turret found by ID already had them
                                // applied in the simulation.
                                NewEntity.ApplyTrapSkillBuffsToNewSentryTurret(actingEntityData);
                                this.NewlyCreatedEntityID = NewEntity.PrimaryKeyID;
                                this.NewlyCreatedSystemIDs = new List<int>();
                                for (int i = 0; i < NewEntity.Systems.Count; i++)
                                    this.NewlyCreatedSystemIDs.Add(NewEntity.Systems[i].PrimaryKeyID);
                            }
                            else
                            {
                                GameEntity NewEntity = World.Instance.FindGameEntityByID(this.NewlyCreatedEntityID, true);
                                if (NewEntity != null)
                                {
                                    NewEntity.GetMutable( IsForAI ).FactionOwnership = FactionOwnership.PlayerSquad;
                                    TargetTileForPreview.AddEntityToTile(NewEntity, Random);
                                }
                                else
                                {
                                    NewEntity = GameEntity.CreateNewWithExistingID(this.NewlyCreatedEntityID, this.NewlyCreatedSystemIDs, GameEntityType.PlayerTurret, TargetTileEffective, FactionOwnership.PlayerSquad, IsForAI, Random);
                                    NewEntity.ApplyTrapSkillBuffsToNewSentryTurret(actingEntityData);
                                }
                            }
                        }
                        else
                        {
                            GameEntity NewEntity = GameEntity.CreateNewWithExistingID(this.NewlyCreatedEntityID, this.NewlyCreatedSystemIDs, GameEntityType.PlayerTurret, TargetTileEffective, FactionOwnership.PlayerSquad, IsForAI, Random);
                            NewEntity.ApplyTrapSkillBuffsToNewSentryTurret(actingEntityData);
                        }

                        // One sentry point is spent on every path that passes the early break
                        // above.
                        actingEntityData.SpentSentryTurretPoints++;
                        actingEntityData.RecordActionTaken(ActionReplayType.ExecuteAbility, AbilityType.DeploySentryTurret);
                        break;
                    case AbilityType.DeployMine:
                        if (TargetTileEffective == null
                            || TargetTileForPreview.EntityOnThisTile != null)
                            break;

                        Game.Instance.PlayRandomSoundNotPlaying("Whistle");
                        // Passing true for IsFromParentTile makes a child tile detach from its
                        // parent instead of passing the switch up to it.
                        SwitchTileType(this.TargetTileEffective, WorldMapTileType.PlayerMines, ActingEntity, FactionOwnership.None, IsForAI, false, FactionOwnership.None, GameEntityType.None, true, false, Random );

                        // Example: a spawned-unit strength boost of 0.25 gives the mine a
                        // multiplier of 1.25.
                        TargetTileEffective.PercentPowerMultiplier = 1f + actingEntityData.GetEffectiveSpawnedUnitStrengthBoost();

                        actingEntityData.SpentMineLayerPoints++;
                        actingEntityData.RecordActionTaken(ActionReplayType.ExecuteAbility, AbilityType.DeployMine );
                        break;
                    case AbilityType.SelfDestruct:
                        // Power comes from the self-destruction stat; a value of 0 or less does
                        // nothing.
                        int Power = actingEntityData.GetUnitScopeStatInt( ModuleEffectType.IncreaseSelfDestructionLevel );
                        if ( Power > 0 )
                        {
                            // A radial blast of radius 4 centred on the entity's own tile. The
                            // centre takes power × 0.25 and the splash tiles take power scaled by
                            // distance. Example: power 40 gives 10 on the centre tile, where the
                            // entity stands.
                            DoAttackTile_NonSystemBased(
                            IsForAI, ActingEntity, true, actingEntityData.CurrentMapTile,
                            Random, Power,
                            AOEType.Radial, 4, true,
                            0.25f, 0, null,
                            ParticlePattern.BigTraditionalExplosiveHit
                            );
                            if ( !IsForAI )
                                Game.Instance.PlaySoundIfNotPlaying("ObjectExplosion" );
                        }
                        break;
                    case AbilityType.ToggleStealth:
                        Game.Instance.PlayRandomSoundNotPlaying("StealthSwap");
                        // Turning stealth off costs nothing and is not recorded; only turning it
                        // on is checked, recorded and counted for the achievement.
                        if ( actingEntityData.CurrentlyInStealth )
                            actingEntityData.CurrentlyInStealth = false;
                        else
                        {
                            if ( !actingEntityData.GetEffectiveCanDoAnotherStealthAction() )
                                break;
                            actingEntityData.CurrentlyInStealth = true;
                            actingEntityData.RecordActionTaken(ActionReplayType.ExecuteAbility, AbilityType.ToggleStealth);
                            if ( !IsForAI )
                                World.Instance.MissionAchievementData.HasStealthBeenUsedThisMission = true;
                        }
                        break;
                }
                #endregion
                break;
            case ActionReplayType.SwitchToExo:
                #region SwitchToExo
                // Rechecked here because state may have changed since the action was queued. An
                // invalid switch is treated as complete.
                if (!IsValidToExecute(IsForAI))
                    return true;
                // The switch is carried out on the official copy only; the simulation just
                // validates it.
                if ( !IsForAI )
                {
                    GameEntity ExoPodInMissionEntity = this.ActingEntity;
                    AIMutableGameEntityData ExoPodInMissionData = ExoPodInMissionEntity.GetMutable( false );
                    ExoPod ExoPod = World.Instance.FindExoPodByID( ExoPodInMissionEntity.ExoPodID );

                    WorldMapTile tileForPod = ExoPodInMissionData.CurrentMapTile;
                    AIMutableMapTileData tileForPodData = tileForPod.GetMutable( false );

                    ExoPod podToGoTo = World.Instance.FindExoPodByID( this.RandomSeed );
                    GameEntity entityOnPodToGoTo = podToGoTo.CurrentMissionIncarnationNotOnTheMap;
                    AIMutableGameEntityData entityOnPodToGoToData = entityOnPodToGoTo.GetMutable( false );

                    // The outgoing exo moves into its pod's off-map slot and is removed from the
                    // map.
                    ExoPod.CurrentMissionIncarnationNotOnTheMap = ExoPodInMissionEntity;
                    tileForPodData.RemoveEntityFromGame( ExoPodInMissionEntity );
                    ExoPodInMissionData.RecordActionTaken( ActionReplayType.SwitchToExo, AbilityType.None );
                    // Stealth is cleared in both copies, so neither the simulation nor playback
                    // thinks the stored exo is still stealthed.
                    ExoPodInMissionEntity.GetMutable(true).CurrentlyInStealth = false;
                    ExoPodInMissionEntity.GetMutable(false).CurrentlyInStealth = false;
                    // The incoming exo takes over the facing and the tile of the outgoing one, and
                    // its pod's off-map slot is emptied.
                    entityOnPodToGoTo.FacingDegreesOfLastOfficialAction = ExoPodInMissionEntity.FacingDegreesOfLastOfficialAction;
                    tileForPodData.AddEntityToTile( entityOnPodToGoTo, Random );
                    podToGoTo.CurrentMissionIncarnationNotOnTheMap = null;
                    Game.Instance.PlaySound("WarpExo", SoundType.GeneralSound);
                    // Every player who controlled the old pod now controls the new one. For the
                    // local player, the selection moves to the incoming exo.
                    for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ )
                    {
                        PlayerAccount Player = World.Instance.AllPlayerAccounts[i];
                        if ( Player.LastControlledExoID != ExoPod.PrimaryKeyID )
                            continue;
                        Player.LastControlledExoID = podToGoTo.PrimaryKeyID;
                        if ( Player == Game.Instance.LocalPlayerAccount )
                        {
                            Game.Instance.ClearAllSelectionFields();
                            World.Instance.LocalSelectedEntityID = entityOnPodToGoTo.PrimaryKeyID;
                        }
                    }
                    // The switched-exo achievement flag is set only after some exo action has
                    // already happened this mission.
                    if ( World.Instance.MissionAchievementData.HasAnyExoActionHappenedThisMission )
                        World.Instance.MissionAchievementData.HasExoBeenSwitchedThisMission = true;
                }
                #endregion
                break;
            // Unknown types are logged to the debug logger and reported as complete, so playback
            // does not wait on them.
            default:
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("No Execute defined for ActionReplayType " + this.Type, Verbosity.Displayed);
                return true;
        } //end ActionType switch

        // Official runs only. Any exo action marks the mission and checks action achievements, and
        // the per-action achievement data is cleared for the next action.
        if ( !IsForAI )
        {
            if (ActingEntity.TypeData.Category == GameEntityCategory.Exo)
            {
                World.Instance.MissionAchievementData.HasAnyExoActionHappenedThisMission = true;
                World.Instance.ActionAchievementData.CheckForAchievementsFromThisAction();
            }
            World.Instance.ActionAchievementData.Clear();
        }

        // Reached after every handled type once its work and any animation are done.
        return true; //we completed execution
    }
    #endregion

    #region PERF worry I: Helper_PerformLogicOnAllMatchingEntitiesInFlood, Helper_GetRandomEligibleEntityWithinFlood, Helper_GetIsAnyEligibleEntityWithinFlood, Helper_FillListOfEntityIDsInFlood
    #region Helper_PerformLogicOnAllMatchingEntitiesInFlood
    /// <summary>
    /// Collects the IDs of matching entities first and only then runs the processor, so the
    /// processor can change entities and tiles after the tile list is released. The ID list is a
    /// shared static, so a processor must not call another flood helper, which would clear it
    /// mid-loop.
    /// </summary>
    private static void Helper_PerformLogicOnAllMatchingEntitiesInFlood(
        bool IsForAI,
        WorldMapTile originTile,
        int range,
        GameEntityEvaluatorDelegate evaluatorDelegate, GameEntityProcessorDelegate processorDelegate)
    {
        tempList_GameEntityIDs.Clear();
        Helper_FillListOfEntityIDsInFlood(IsForAI, originTile, range, tempList_GameEntityIDs, evaluatorDelegate);
        for ( int i = 0; i < tempList_GameEntityIDs.Count; i++ )
        {
            // Entities are looked up by ID with the same true flag every flood helper uses. An ID
            // that no longer resolves is skipped.
            GameEntity entity = World.Instance.FindGameEntityByID(tempList_GameEntityIDs[i], true);
            if (entity == null)
                continue;
            processorDelegate.Invoke( entity );
        }
        tempList_GameEntityIDs.Clear(); //memory
    }
    #endregion

    #region Helper_GetRandomEligibleEntityWithinFlood
    /// <summary>
    /// Returns one random eligible entity, or null when none qualify. The generator is drawn from
    /// only when there are candidates, so a search that finds nothing leaves the random sequence
    /// unchanged.
    /// </summary>
    private static GameEntity Helper_GetRandomEligibleEntityWithinFlood(bool IsForAI, WorldMapTile originTile, int range, MersenneTwister random,
        GameEntityEvaluatorDelegate entityEvaluator)
    {
        tempList_GameEntityIDs.Clear();
        Helper_FillListOfEntityIDsInFlood(IsForAI, originTile, range, tempList_GameEntityIDs, entityEvaluator);
        GameEntity toReturn = null;
        if ( tempList_GameEntityIDs.Count > 0 )
            toReturn = World.Instance.FindGameEntityByID(tempList_GameEntityIDs[random.Next(0, tempList_GameEntityIDs.Count)], true);
        tempList_GameEntityIDs.Clear(); //memory
        return toReturn;
    }
    #endregion

    #region Helper_GetIsAnyEligibleEntityWithinFlood
    /// <summary>
    /// True when at least one entity in range passes the evaluator. No random draw is made.
    /// </summary>
    private static bool Helper_GetIsAnyEligibleEntityWithinFlood(bool IsForAI, WorldMapTile originTile, int range, GameEntityEvaluatorDelegate entityEvaluator)
    {
        tempList_GameEntityIDs.Clear();
        Helper_FillListOfEntityIDsInFlood(IsForAI, originTile, range, tempList_GameEntityIDs, entityEvaluator);
        bool toReturn = tempList_GameEntityIDs.Count > 0;
        tempList_GameEntityIDs.Clear(); //memory
        return toReturn;
    }
    #endregion

    #region Helper_FillListOfEntityIDsInFlood
    /// <summary>
    /// Appends, without clearing, the IDs of entities on tiles within range that pass the
    /// evaluator; callers clear the list first. The working tile list is released under its own
    /// usage key before returning.
    /// </summary>
    private static void Helper_FillListOfEntityIDsInFlood(bool IsForAI, WorldMapTile originTile, int range, List<int> TargetList, GameEntityEvaluatorDelegate entityEvaluator )
    {
        List<WorldMapTile> listOfTiles = World.Instance.FillWorkingTilesInRange(null, originTile, IsForAI, range, false, false, true, null, WorkingTilesInRangeUsage.FillListOfEntityIDsInFlood);
        for (int i = 0; i < listOfTiles.Count; i++)
        {
            WorldMapTile tile = listOfTiles[i];
            AIMutableMapTileData tileData = tile.GetMutable(IsForAI);
            GameEntity Entity = tileData.EntityOnThisTile;
            if (Entity == null)
                continue;
            if ( !entityEvaluator.Invoke(Entity) )
                continue;

            TargetList.Add(Entity.PrimaryKeyID);
        }
        World.Instance.ReleaseWorkingTilesResult(WorkingTilesInRangeUsage.FillListOfEntityIDsInFlood);
    }
    #endregion
    #endregion

    #region HelperDoActualHackLogic
    /// <summary>
    /// Applies a hack in this order: charge the cost, reveal tiles, read the potion index, switch
    /// the tile type, then run the consequence.
    /// </summary>
    private void HelperDoActualHackLogic(bool IsForAI, AIMutableGameEntityData actingEntityData, AIMutableMapTileData targetTileData, MersenneTwister random)
    {
        // The cost is read before the tile type changes, so it is the cost of the tile that was
        // hacked.
        actingEntityData.SpentHackingPoints += TargetTileEffective.GetHackingCost(IsForAI);
        // Never-seen tiles within the Manhattan range become seen without current vision. Tiles
        // already seen keep their state.
        if (targetTileData.TypeData.OnHack_RevealsAllTilesInXManhattanRange > 0)
        {
            for (int i = 0; i < World.Instance.AllMapTilesInPlay.Count; i++)
            {
                WorldMapTile OtherTile = World.Instance.AllMapTilesInPlay[i];
                AIMutableMapTileData otherData = OtherTile.GetMutable(IsForAI);
                if (otherData.FogOfWarStateShared != FogOfWarState.NeverSeen)
                    continue;
                if (OtherTile.GetManhattanTo(targetTileData.Tile) > targetTileData.TypeData.OnHack_RevealsAllTilesInXManhattanRange)
                    continue;
                otherData.FogOfWarStateShared = FogOfWarState.SeenButNoCurrentVision;
            }
        }
        // Read before SwitchTileType replaces the tile's type data, which would lose the index.
        int PotionIndex = targetTileData.TypeData.OnHackingCausesPotionConsequenceIndex;
        SwitchTileType(TargetTileEffective, targetTileData.TypeData.OnHack_SwitchesToThis, ActingEntity, FactionOwnership.None, IsForAI, false, FactionOwnership.None, GameEntityType.None, false, false, random);
        // The consequence runs after the switch, so it sees the tile in its new state.
        ExecutePotionConsequence(World.Instance.GetPotionConsequenceForIndex(PotionIndex), TargetTileEffective, this.ActingEntity, IsForAI, random);
    }
    #endregion

    #region ExecutePotionConsequence
    /// <summary>
    /// Applies one effect to the hacking exo, to robots or tiles within its sensor range, or to the
    /// whole level. None returns before anything is recorded. The consequence is added to the known
    /// list in both the simulation and official runs.
    /// </summary>
    private static void ExecutePotionConsequence(PotionConsequenceType Consequence, WorldMapTile TerminalTile, GameEntity HackingEntity, bool IsForAI, MersenneTwister Random)
    {
        if ( Consequence == PotionConsequenceType.None )
            return;
        if ( !World.Instance.PotionConsequencesAlreadyKnown.Contains(Consequence) )
            World.Instance.PotionConsequencesAlreadyKnown.Add(Consequence);

        
        AIMutableGameEntityData HackingEntityData = HackingEntity.GetMutable(IsForAI);

        AIMutableMapTileData TerminalTileData = TerminalTile.GetMutable(IsForAI);

        switch ( Consequence )
        {
            // Every door in play becomes floor. The terminal flag lets their death attacks ignore
            // mission-type limits.
            case PotionConsequenceType.OpenAllDoorsInLevel:
                for ( int i = 0; i < World.Instance.AllMapTilesInPlay.Count; i++ )
                {
                    WorldMapTile tile = World.Instance.AllMapTilesInPlay[i];
                    AIMutableMapTileData tileData = tile.GetMutable(IsForAI);
                    if ( !tileData.TypeData.IsDoor )
                        continue;
                    FloorIt(HackingEntity, IsForAI, Random, tile, true);
                }
                break;
            case PotionConsequenceType.AddLotsOfStealthToExo:
                HackingEntityData.AddMissionEffect( ModuleEffectType.IncreaseMaxStoredStealthTurns, 20 );
                break;
            case PotionConsequenceType.AddLotsOfAttackPowerToExo:
                HackingEntityData.AddMissionEffect( ModuleEffectType.IncreaseAttackPower_ExoWide, 0.5f );
                break;
            case PotionConsequenceType.AddLotsOfHealthToExo:
                // Adds the current max health as a bonus. Example: 120 max gets +120.
                HackingEntityData.AddMissionEffect( ModuleEffectType.IncreaseMaxHealth, HackingEntityData.CalculateMaxHealth() );
                break;
            case PotionConsequenceType.AddLotsOfDamageResistanceToExo:
                // Example: 200 max health gives 10 damage reduction.
                HackingEntityData.AddMissionEffect( ModuleEffectType.IncreaseDamageReduction, HackingEntityData.CalculateMaxHealth() / 20f );
                break;
            case PotionConsequenceType.AddLotsOfAttackRangeToExo:
                HackingEntityData.AddMissionEffect( ModuleEffectType.IncreaseAttackRange, 5 );
                break;
            case PotionConsequenceType.AddLotsOfSensorRangeToExo:
                // Adds the current sensor range as a bonus. Example: range 6 gets +6.
                HackingEntityData.AddMissionEffect( ModuleEffectType.IncreaseSensorRange, HackingEntityData.GetUnitScopeStatFloat(ModuleEffectType.IncreaseSensorRange) );
                break;
            case PotionConsequenceType.HealExo:
                HackingEntityData.HealthLost = 0;
                break;
            case PotionConsequenceType.ResupplyExo:
                for ( int i = 0; i < HackingEntity.Systems.Count; i++ )
                    HackingEntity.Systems[i].GetMutable( IsForAI ).AmmoSpent = 0;
                break;
            case PotionConsequenceType.RestoreHackingPointsToExo:
                HackingEntityData.SpentHackingPoints = 0;
                break;
            case PotionConsequenceType.RepairSystemDamageOnExo:
                for ( int i = 0; i < HackingEntity.Systems.Count; i++ )
                    HackingEntity.Systems[i].GetMutable( IsForAI ).IsDisabled = 0;
                break;
            case PotionConsequenceType.DisableMovementOfBotsInSensorRange:
                // Non-friendly entities within the exo's sensor range, counted from the exo, each
                // receive the effect.
                HackingEntityData.PerformLogicOnEachEntityInFlood( HackingEntityData.GetUnitScopeStatInt(ModuleEffectType.IncreaseSensorRange), delegate( GameEntity entity )
                {
                    if ( entity.GetEffectiveIsFriendlyToPlayerTeam( IsForAI ) )
                        return;
                    AIMutableGameEntityData entityData = entity.GetMutable( IsForAI );
                    entityData.AddMissionEffect( ModuleEffectType.MovementDisabled, 0 );
                } );
                break;
            case PotionConsequenceType.DisableAttackOfBotsInSensorRange:
                HackingEntityData.PerformLogicOnEachEntityInFlood( HackingEntityData.GetUnitScopeStatInt(ModuleEffectType.IncreaseSensorRange), delegate( GameEntity entity )
                {
                    if ( entity.GetEffectiveIsFriendlyToPlayerTeam( IsForAI ) )
                        return;
                    AIMutableGameEntityData entityData = entity.GetMutable( IsForAI );
                    entityData.AddMissionEffect( ModuleEffectType.AttackDisabled, 0 );
                } );
                break;
            case PotionConsequenceType.DestroyAllTrapsInSensorRange:
                // These two tile cases flood from the hacked terminal, not from the exo, using the
                // exo's sensor range.
                TerminalTileData.PerformLogicOnEachTileInFlood( HackingEntityData.GetUnitScopeStatInt(ModuleEffectType.IncreaseSensorRange), delegate( WorldMapTile tile )
                {
                    AIMutableMapTileData tileData = tile.GetMutable( IsForAI );
                    if ( !tileData.TypeData.IsTrap )
                        return;
                    FloorIt(HackingEntity, IsForAI, Random, tile, true);
                } );
                break;
            case PotionConsequenceType.BerserkAllBotsInSensorRange:
                HackingEntityData.PerformLogicOnEachEntityInFlood( HackingEntityData.GetUnitScopeStatInt(ModuleEffectType.IncreaseSensorRange), delegate( GameEntity entity )
                {
                    if ( entity.GetEffectiveIsFriendlyToPlayerTeam( IsForAI ) )
                        return;
                    AIMutableGameEntityData entityData = entity.GetMutable( IsForAI );
                    entityData.FactionOwnership = FactionOwnership.ThirdPartyAggressors;
                } );
                break;
            case PotionConsequenceType.RemoveAllAmmoFromRandomExoWeapon:
                // Only weapons that still hold ammo qualify; one is chosen with the seeded
                // generator and fully drained.
                List<EntitySystem> options = new List<EntitySystem>();
                for ( int i = 0; i < HackingEntity.Systems.Count; i++ )
                {
                    EntitySystem otherSystem = HackingEntity.Systems[i];
                    if ( otherSystem.TypeData.Category != EntitySystemCategory.Weapon )
                        continue;
                    AIMutableSystemData systemData = otherSystem.GetMutable( IsForAI );
                    if ( systemData.CalculateCurrentAmmo() <= 0 )
                        continue;
                    options.Add( otherSystem );
                }
                if ( options.Count > 0 )
                {
                    EntitySystem target = options[Random.Next( 0, options.Count )];
                    AIMutableSystemData systemData = target.GetMutable( IsForAI );
                    systemData.AmmoSpent = systemData.GetEffectiveMaxAmmo();
                }
                break;
            case PotionConsequenceType.DisableRandomExoSystem:
                // Only systems that are not immune to damage and still working qualify; one is
                // chosen with the seeded generator and disabled.
                List<EntitySystem> optionsDos = new List<EntitySystem>();
                for ( int i = 0; i < HackingEntity.Systems.Count; i++ )
                {
                    EntitySystem otherSystem = HackingEntity.Systems[i];
                    if ( otherSystem.TypeData.IsImmuneToSystemDamage )
                        continue;
                    AIMutableSystemData systemData = otherSystem.GetMutable( IsForAI );
                    if ( systemData.IsDisabled != 0 )
                        continue;
                    optionsDos.Add( otherSystem );
                }
                if ( optionsDos.Count > 0 )
                {
                    EntitySystem target = optionsDos[Random.Next( 0, optionsDos.Count )];
                    AIMutableSystemData systemData = target.GetMutable( IsForAI );
                    systemData.IsDisabled = -1;
                }
                break;
            case PotionConsequenceType.DrainAllHackingPointsFromExo:
                // Spent points are set to the maximum stat, leaving zero points available.
                HackingEntityData.SpentHackingPoints = HackingEntityData.GetUnitScopeStatInt(ModuleEffectType.IncreaseMaxHackingPoints);
                break;
            case PotionConsequenceType.DrainAllStealthPointsFromExo:
                HackingEntityData.SpentStealthTurns = HackingEntityData.GetUnitScopeStatInt(ModuleEffectType.IncreaseMaxStoredStealthTurns);
                break;
            case PotionConsequenceType.AllBotsInSensorRangeGainExtraActionPerTurn:
                HackingEntityData.PerformLogicOnEachEntityInFlood( HackingEntityData.GetUnitScopeStatInt(ModuleEffectType.IncreaseSensorRange), delegate( GameEntity entity )
                {
                    if ( entity.GetEffectiveIsFriendlyToPlayerTeam( IsForAI ) )
                        return;
                    AIMutableGameEntityData entityData = entity.GetMutable( IsForAI );
                    entityData.AddMissionEffect( ModuleEffectType.RobotOnly_ExtraActions, 1 );
                } );
                break;
            case PotionConsequenceType.AllFlavorObjejctsInSensorRangeExplode:
                TerminalTileData.PerformLogicOnEachTileInFlood( HackingEntityData.GetUnitScopeStatInt(ModuleEffectType.IncreaseSensorRange), delegate( WorldMapTile tile )
                {
                    AIMutableMapTileData tileData = tile.GetMutable( IsForAI );
                    // FlavorObjectSet.Length marks a tile without a flavor object; those are
                    // skipped.
                    if ( tileData.TypeData.FlavorObjectSet == FlavorObjectSet.Length )
                        return;
                    FloorIt(HackingEntity, IsForAI, Random, tile, true);
                } );
                break;
            case PotionConsequenceType.MakeAllBotsInSensorRangeInvisible:
                HackingEntityData.PerformLogicOnEachEntityInFlood( HackingEntityData.GetUnitScopeStatInt(ModuleEffectType.IncreaseSensorRange), delegate( GameEntity entity )
                {
                    if ( entity.GetEffectiveIsFriendlyToPlayerTeam( IsForAI ) )
                        return;
                    AIMutableGameEntityData entityData = entity.GetMutable( IsForAI );
                    entityData.AddMissionEffect( ModuleEffectType.RobotOnly_InvisibleMoreThanXDistanceFromExo, 1 );
                } );
                break;
            case PotionConsequenceType.KillExo:
                // The exo is passed as both the killer and the victim.
                KillEntity( HackingEntity, null, HackingEntity, IsForAI, FactionOwnership.None, GameEntityType.None, Random );
                break;
            case PotionConsequenceType.Explode:
                // No attacker is passed, so each tile in the radius-10 blast takes the full 1000
                // power. Damage calculated without an attacker ignores the distance multiplier.
                DoAttackTile_NonSystemBased(
                IsForAI, null, true, TerminalTile,
                Random, 1000,
                AOEType.Radial, 10, true,
                1, 0, null,
                ParticlePattern.BigTraditionalExplosiveHit
                );
                if ( !IsForAI )
                    Game.Instance.PlaySoundIfNotPlaying("ObjectExplosion" );
                break;
            case PotionConsequenceType.AlertAllBotsInLevel:
                for ( int i = 0; i < World.Instance.AllGameEntities.Count; i++ )
                {
                    GameEntity entity = World.Instance.AllGameEntities[i];
                    // Only entities not friendly to the player team are affected; the same test is
                    // used in the two level-wide buff cases below.
                    if ( entity.GetEffectiveIsFriendlyToPlayerTeam( IsForAI ) )
                        continue;
                    entity.HasEverBeenAlerted = true;
                }
                break;
            case PotionConsequenceType.AddLotsOfAttackPowerToAllBotsInLevel:
                for ( int i = 0; i < World.Instance.AllGameEntities.Count; i++ )
                {
                    GameEntity entity = World.Instance.AllGameEntities[i];
                    if ( entity.GetEffectiveIsFriendlyToPlayerTeam( IsForAI ) )
                        continue;
                    AIMutableGameEntityData entityData = entity.GetMutable( IsForAI );
                    entityData.AddMissionEffect( ModuleEffectType.IncreaseAttackPower, 0.5f );
                }
                break;
            case PotionConsequenceType.AddLotsOfAttackRangeToAllBotsInLevel:
                for ( int i = 0; i < World.Instance.AllGameEntities.Count; i++ )
                {
                    GameEntity entity = World.Instance.AllGameEntities[i];
                    if ( entity.GetEffectiveIsFriendlyToPlayerTeam( IsForAI ) )
                        continue;
                    AIMutableGameEntityData entityData = entity.GetMutable( IsForAI );
                    entityData.AddMissionEffect( ModuleEffectType.IncreaseAttackRange, 5 );
                }
                break;
            default:
                ZenmevelDebugging.ZenmevelDebugLog("Warning: ExecutePotionConsequence tried to process " + Consequence + " but had no switch case defined for it!");
                break;
        }

        // Official only; the message text is looked up by the consequence's name.
        if ( !IsForAI )
            ZenmevelGUIManager.Instance.AddLocalMessage(string.Format( Language.Current.GetValue("TriggeredPotionEffectPrefix"), Language.Current.GetValue( "TriggeredPotionEffect_" + Consequence ) ), ColorMath.LightYellow);
    }
    #endregion

    #region FloorIt, SwitchTileType, DoAttackTileOuter, DoAttackTileMiddle, DoAttackTile_NonSystemBased, DoAttackTileInner, DoAttackTileInner_NonSystemBased, Helper_DoDamageTo, DoUnitDeathSound, DoBuildingDeathSound, ChangeFactionOfBuilding
    /// <summary>
    /// Turns a tile into plain floor with no owner, no death sound and no killer. Through
    /// SwitchTileType, the tile's death attack and its parent or child links still apply.
    /// </summary>
    private static void FloorIt(GameEntity HackingEntity, bool IsForAI, MersenneTwister Random, WorldMapTile tile, bool IsFromTerminalHackEffect)
    {
        SwitchTileType(tile, WorldMapTileType.Floor, HackingEntity, FactionOwnership.None, IsForAI, false, FactionOwnership.None, GameEntityType.None, false, IsFromTerminalHackEffect, Random );
    }

    #region SwitchTileType
    /// <summary>
    /// Replaces a tile's type, keeping linked parent and child tiles in step. Logs building deaths
    /// and adds score, then fires the old type's death blast. After that it applies refill and
    /// repair effects of the new type to the causing entity, and updates lookups, manufacturing and
    /// scouting.
    /// </summary>
    public static void SwitchTileType(WorldMapTile TargetTile, WorldMapTileType TypeToChangeTo, GameEntity EntityCausingSwitch, FactionOwnership Ownership, bool IsForAI, bool DoDeathSound, FactionOwnership SpecialKillerOwnership, GameEntityType SpecialKillerEntityType, bool IsFromParentTile, bool IsFromTerminalHackEffect, MersenneTwister Random)
    {
        AIMutableMapTileData tileData = TargetTile.GetMutable(IsForAI);

        // A child tile passes the switch to its parent, which then switches every linked child.
        // When the call comes from the parent, the child leaves the link instead.
        if ( tileData.ParentTile != null )
        {
            if ( !IsFromParentTile )
            {
                SwitchTileType(tileData.ParentTile, TypeToChangeTo, EntityCausingSwitch, Ownership, IsForAI, DoDeathSound, SpecialKillerOwnership, SpecialKillerEntityType, false, IsFromTerminalHackEffect, Random );
                return;
            } else
            {
                tileData.CeaseBeingChildTile();
            }
        } else
        {
            // A root tile scans all tiles for its children. Children that must never be
            // chain-switched are detached. The others are switched with IsFromParentTile true, so
            // each one detaches itself inside that call.
            for (int i = 0; i < World.Instance.AllMapTilesInPlay.Count; i++)
            {
                WorldMapTile OtherChildTile = World.Instance.AllMapTilesInPlay[i];
                AIMutableMapTileData otherChildData = OtherChildTile.GetMutable( IsForAI );
                if (otherChildData.ParentTile != TargetTile)
                    continue;

                //do not perpetuate, and get them out of the working relationship
                if (otherChildData.TypeData.ShouldNeverBeChainSwitchedByParentTile)
                    otherChildData.CeaseBeingChildTile();
                //perpetuate a conversion from the (willing?) slave to their new master
                else
                    SwitchTileType(OtherChildTile, TypeToChangeTo, EntityCausingSwitch, Ownership, IsForAI, DoDeathSound, SpecialKillerOwnership, SpecialKillerEntityType, true, IsFromTerminalHackEffect, Random);
            }
        }

        // A building's death is logged only on the official run, and only when its owner changes.
        if ( !IsForAI )
            if ( tileData.TypeData.IsBuilding )
                if (tileData.FactionOwnership != Ownership)
                    TargetTile.LogDeathOfMyself( SpecialKillerOwnership, SpecialKillerEntityType, true );

        // The old type data is kept for scoring, the cryopod count and the death blast, all of
        // which describe what was destroyed.
        WorldMapTileTypeData OldTileData = tileData.TypeData;
        tileData.TypeData = WorldMapTileTypeData.Lookup[ (int)TypeToChangeTo ];
        // The new tile starts at full health with the given owner.
        tileData.HealthLost = 0;
        tileData.FactionOwnership = Ownership; 

        if ( !IsForAI )
        {
            //scoring
            World.Instance.TotalScore += OldTileData.OnDeath_ScoreToAdd;
            if (OldTileData.TileType == WorldMapTileType.HumanCryopod)
                World.Instance.MissionAchievementData.NumberOfCryopodsDestroyed++;
        }

        // The old type's death blast fires if its power is positive. A mission-type limit can
        // block it, unless the switch comes from a terminal hack or from an entity type that
        // always triggers such blasts.
        if ( OldTileData.OnDeathAttack_AttackPower > 0 )
        {
            bool Proceed = true;
            if ( !IsFromTerminalHackEffect && OldTileData.OnDeathAttack_OnlyInThisMissionType != CityMapNodeType.None )
            {
                if (EntityCausingSwitch != null
                    && EntityCausingSwitch.TypeData.AlwaysCausesTileOnDeathAttackRegardlessOfMissionType)
                {
                    //do nothing
                }
                else
                {

                    // The mission's node decides; if it cannot be found, the blast is skipped.
                    CityMapNode node = World.Instance.FindCityMapNodeByID(World.Instance.MissionFromCityMapNodeID);
                    if (node == null || node.TypeData.Type != OldTileData.OnDeathAttack_OnlyInThisMissionType)
                        Proceed = false;
                }
            }
            if ( Proceed )
            {
                // The death blast runs with empty mirror queues so it is isolated from any
                // surrounding attack; the pending queue is restored afterwards.
                List<WorldMapTile> savedFreeAttackTiles = new List<WorldMapTile>(freeAttackTiles);
                freeAttackTiles.Clear();

                // No attacker is passed, so every tile within the splash radius takes the full
                // power with no falloff. Example: power 50 and radius 2 give 50 to each tile
                // within 2 steps. Tiles destroyed by it pass through KillTile and this method
                // again, so blasts can chain.
                DoAttackTile_NonSystemBased(IsForAI,
                    null, true, TargetTile,
                    Random, OldTileData.OnDeathAttack_AttackPower,
                    AOEType.Radial, OldTileData.OnDeathAttack_SplashRadius, true,
                    1, 0, OldTileData.OnDeathAttack_SoundEffectsToPlay,
                    OldTileData.OnDeathAttack_ExplosionParticle
                    );

                freeAttackTiles.Clear();
                freeAttackTiles.AddRange(savedFreeAttackTiles);
            }
        }

        // Null when no entity caused the switch; the three refill effects then only play their
        // sound.
        AIMutableGameEntityData EntityCausingSwitchData = EntityCausingSwitch == null ? null : EntityCausingSwitch.GetMutable(IsForAI);

        // These effects belong to the new tile type and act on the entity that caused the switch.
        if ( tileData.TypeData.RefillsAmmoOfEntityTriggeringTypeSwitchToThis )
        {
            if ( !IsForAI )
                Game.Instance.PlaySound("AmmoRefill", SoundType.GeneralSound);
            if ( EntityCausingSwitchData != null )
            {
                for ( int i = 0; i < EntityCausingSwitch.Systems.Count; i++)
                {
                    EntitySystem NewSystem = EntityCausingSwitch.Systems[i];
                    AIMutableSystemData systemData = NewSystem.GetMutable(IsForAI);

                    systemData.AmmoSpent = 0;
                }
            }
            }
        if ( tileData.TypeData.RefillsStealthOfEntityTriggeringTypeSwitchToThis )
        {
            if ( !IsForAI )
                Game.Instance.PlaySound("AmmoRefill", SoundType.GeneralSound);
            if ( EntityCausingSwitchData != null )
            {
                EntityCausingSwitchData.SpentStealthTurns = 0; //since this is actually saying "spent" instead of how many they have available, and they only use that
                EntityCausingSwitchData.BrokeStealthLastTurn = false; //the stealth tile removes that on the next turn; this is to prevent the robot from being revealed on their next turn after visiting the stealth-recharging tile
            }
        }
        if (tileData.TypeData.RepairsHealthOfEntityTriggeringTypeSwitchToThis)
        {
            if (!IsForAI)
                Game.Instance.PlaySound("AmmoRefill", SoundType.GeneralSound);
            if (EntityCausingSwitchData != null)
            {
                // Also resets regen tracking and re-enables every system, not only lost health.
                EntityCausingSwitchData.HealthLost = 0;
                EntityCausingSwitchData.DamageTakenThatIsEligibleForRegen = 0;
                for (int i = 0; i < EntityCausingSwitch.Systems.Count; i++)
                    EntityCausingSwitch.Systems[i].GetMutable(IsForAI).IsDisabled = 0;
            }
        }

        if ( !IsForAI )
        { 
            // Secondary lookups, sounds and manufacturing changes apply to the official copy only.
            World.Instance.RecheckMembershipInSecondaryLookups(TargetTile, IsForAI);
            if (DoDeathSound)
                DoBuildingDeathSound();
            if (tileData.TypeData.ReducesManufacturingWhenSwitchingToThis)
            {
                // Tile level divided by 4, kept between 1 and 6, and capped at one below the
                // current manufacturing level. Example: tile level 10 gives 2; at manufacturing
                // level 2 it is capped at 1, leaving level 1. At level 1 the reduction is 0.
                int ManufacturingLevel = WorldMapTile.GetTileLevel() / 4;
                if ( ManufacturingLevel < 1 )
                    ManufacturingLevel = 1;
                if ( ManufacturingLevel > 6 )
                    ManufacturingLevel = 6;
                if ( ManufacturingLevel >= World.Instance.ManufacturingLevel )
                    ManufacturingLevel = World.Instance.ManufacturingLevel - 1;
                World.Instance.ManufacturingLevel -= ManufacturingLevel;
                ZenmevelGUIManager.Instance.AddLocalMessage(string.Format(Language.Current.GetValue("ManufacturingLevelReduced"), ManufacturingLevel), ColorMath.White);
            }
        }

        // Scouting is refreshed for whichever copy was changed.
        World.Instance.UpdateScouting(IsForAI);
    }
    #endregion

    #region DoAttackTileOuter, DoAttackTileMiddle
    /// <summary>Resolves the attack linearly, then any free attacks that came from the attack. Calls the middle function repeatedly.</summary>
    public static void DoAttackTileOuter(bool IsForAI, GameEntity ActingEntity, EntitySystem ActingEntitySystem, bool IsFreeAction, WorldMapTile TargetTile, MersenneTwister Random, bool IsFromMirroring, bool UsingAlternateFireMode)
    {
        // Both shared lists are emptied before and after, so each top-level attack starts fresh
        // and leaves nothing behind. Mirrored follow-up attacks all run inside the Middle call.
        tilesAttacked.Clear();

        freeAttackTiles.Clear();

        DoAttackTileMiddle(IsForAI, ActingEntity, ActingEntitySystem, IsFreeAction, TargetTile, Random, IsFromMirroring, UsingAlternateFireMode);

        freeAttackTiles.Clear();

        tilesAttacked.Clear();
    }

    /// <summary>
    /// Counts the attack (unless free or mirrored) and hits the target tile, then applies splash by
    /// shape. Unless mirrored, it spends ammo and applies its side effects. Last, it drains queued
    /// mirror tiles into free mirrored attacks. ActingEntitySystem must not be null, because its
    /// data is read unconditionally.
    /// </summary>
    private static void DoAttackTileMiddle(bool IsForAI, GameEntity ActingEntity, EntitySystem ActingEntitySystem, bool IsFreeAction, WorldMapTile TargetTile, MersenneTwister Random, bool IsFromMirroring, bool UsingAlternateFireMode)
    {
        AIMutableGameEntityData ActingEntityData = ActingEntity == null
            ? null
            : ActingEntity.GetMutable(IsForAI);

        if (ActingEntity != null
            && !IsFreeAction
            && !IsFromMirroring)
        {
            ActingEntityData.NumberOfAttacksMade++;
            ActingEntityData.RecordActionTaken(ActionReplayType.AttackTile_DirectShot, AbilityType.None );
        }

        AIMutableSystemData ActingEntitySystemData = ActingEntitySystem.GetMutable( IsForAI );

        // The main hit uses multiplier 1 and may damage friendly units.
        DoAttackTileInner(ActingEntity, ActingEntitySystem, TargetTile, IsForAI, false, false, 1, true, IsFromMirroring, Random);

        if (TargetTile != null)
        { 
            AIMutableMapTileData TargetTileData = TargetTile.GetMutable(IsForAI);

            // Splash scans the square of side 2r+1 around the target; the shape filters and the
            // Manhattan limit below trim it.
            int mainAOERadius = ActingEntitySystemData.GetEffectiveSplashDamageRadius();
            if (mainAOERadius > 0)
            {
                AOEType aoeType = ActingEntitySystemData.GetEffectiveAreaOfEffectType();

                for (int x = TargetTile.WorldMapCoordinateCol - mainAOERadius; x <= TargetTile.WorldMapCoordinateCol + mainAOERadius; x++)
                {
                    for (int y = TargetTile.WorldMapCoordinateRow - mainAOERadius; y <= TargetTile.WorldMapCoordinateRow + mainAOERadius; y++)
                    {
                        WorldMapTile tile = World.Instance.FindMapTileAtWorldMapLocationInWorldMapCoordinates(x, y);
                        if (tile == null || tile == TargetTile)
                            continue;
                        int widthDiff = tile.WorldMapCoordinateCol - TargetTile.WorldMapCoordinateCol;
                        int heightDiff = tile.WorldMapCoordinateRow - TargetTile.WorldMapCoordinateRow;
                        //we take into account the acting entity, because we only do this search if we are the acting entity attacking it this time around, not the alternately angled potential attack
                        int actingWidthDiff = ActingEntityData == null || ActingEntityData.CurrentMapTile == null ? 0 : Mathf.Abs( ActingEntityData.CurrentMapTile.WorldMapCoordinateCol - TargetTile.WorldMapCoordinateCol );
                        int actingHeightDiff = ActingEntityData == null || ActingEntityData.CurrentMapTile == null ? 0 : Mathf.Abs( ActingEntityData.CurrentMapTile.WorldMapCoordinateRow - TargetTile.WorldMapCoordinateRow );
                        int realDiff = TargetTile.GetManhattanTo(tile);
                        switch (aoeType)
                        {
                            // Example: shooter at column 5, row 2 firing at column 5, row 8 gives
                            // height 6 > width 0, so isRow is true and only tiles in column 5 are
                            // kept, along the shot. Alternate fire flips this to the target's row.
                            // Equal offsets keep the row.
                            case AOEType.Line:
                                bool isRow = actingHeightDiff > actingWidthDiff;
                                if (UsingAlternateFireMode)
                                    isRow = !isRow;
                                if (tile != TargetTile && Mathf.Abs(isRow ? widthDiff : heightDiff) != 0)
                                    continue;
                                break;
                            // Only tiles at exactly the splash radius in Manhattan distance are
                            // hit.
                            case AOEType.Ring:
                                if (realDiff != mainAOERadius)
                                    continue;
                                break;
                            // Keeps only tiles no farther from the shooter than the target is.
                            // Example: target 4 steps away keeps splash tiles within 4 of the
                            // shooter, the near side of the blast.
                            case AOEType.Conical:
                                if (ActingEntity != null && ActingEntityData.CurrentMapTile != null)
                                {
                                    if (tile.GetManhattanTo( ActingEntityData ) > TargetTile.GetManhattanTo( ActingEntityData ) )
                                        continue;
                                    //we don't bother with heightDiff, since in this logic it double-counts distance from the gun
                                }
                                break;
                            // Keeps tiles on the two diagonals through the target.
                            case AOEType.Diagonal:
                                if (tile != TargetTile && Mathf.Abs(widthDiff) != Mathf.Abs(heightDiff))
                                    continue;
                                break;
                        }
                        // Removes the corners of the square. Example: with radius 2, the offset
                        // (2,2) has Manhattan distance 4 and is skipped.
                        if (realDiff > mainAOERadius)
                            continue;

                        // The multiplier depends only on the distance in steps from the target;
                        // the table is in Configuration.
                        float damageMult = Configuration.GetSplashDamageMultiplierForDistance(realDiff);
                        // Splash hits may hurt friends only if the system allows it.
                        DoAttackTileInner(ActingEntity, ActingEntitySystem,
                            tile, IsForAI, true,
                            false, //not attacked units only
                            damageMult,
                            ActingEntitySystem.TypeData.AreaOfEffect_CanDamageFriends,
                            IsFromMirroring,
                            Random);
                    }
                }
            }
        }

        // Mirrored attacks spend no ammo and do not cause the out-of-ammo notice or the stealth
        // gain.
        if ( !IsFromMirroring )
        {
            ActingEntitySystemData.AmmoSpent++;

            if (!IsForAI)
            {
                if (ActingEntity != null
                    && ActingEntity.TypeData.Category != GameEntityCategory.Exo
                    && !ActingEntity.TypeData.DoesNotHaveAI)
                {
                    // The out-of-ammo notice is shown only when this weapon is empty and the
                    // entity has no other gun it could fire.
                    if (ActingEntitySystemData.CalculateCurrentAmmo() <= 0)
                    {
                        if (ActingEntityData.GetBiggestGunICouldFireIfNotDisabled() == null)
                        {
                            ActingEntity.AddFloatingText(Language.Current.GetValue("OutOfAmmoShort"), ColorMath.White);
                            ZenmevelGUIManager.Instance.AddLocalMessage(string.Format(Language.Current.GetValue("OutOfAmmoAdded"), ActingEntity.TypeData.CalculateName()), ColorMath.White);
                            Game.Instance.QueueRandomSoundBlocking(0, 0.15f, SoundType.VoiceLoud, 2f, Configuration.VOICE_ROBOT_OUT_OF_AMMO);
                        }
                    }
                }
            }

            // After a player-friendly attack, every entity with the trait within its range of the
            // target tile gains its set amount of robot stealth time.
            if ( ActingEntity != null && ActingEntity.GetEffectiveIsFriendlyToPlayerTeam( IsForAI ) && TargetTile != null )
            {
                for ( int i = 0; i < World.Instance.AllMapTilesInPlay.Count; i++ )
                {
                    WorldMapTile MapTile = World.Instance.AllMapTilesInPlay[i];
                    AIMutableMapTileData EntityTileData = MapTile.GetMutable(IsForAI);
                    if ( EntityTileData.EntityOnThisTile == null )
                        continue;

                    GameEntity Entity = EntityTileData.EntityOnThisTile;
                    if ( Entity.TypeData.GainRobotStealthWhenNearbyPlayerAttack_Range <= 0 )
                        continue;
                    
                    AIMutableGameEntityData EntityData = Entity.GetMutable(IsForAI);
                    if ( EntityData.CurrentMapTile == null )
                        continue;
                    if ( TargetTile.GetManhattanTo(EntityData.CurrentMapTile) > Entity.TypeData.GainRobotStealthWhenNearbyPlayerAttack_Range )
                        continue;
                    Entity.GetMutable(IsForAI).RobotOnly_RobotStealthTimeLeft += Entity.TypeData.GainRobotStealthWhenNearbyPlayerAttack_Amount;
                }
            }
        }

        // Mirror tiles queued by Inner are copied out and the shared list is cleared before
        // recursing, because the recursive calls use the same list. Mirrored calls are free and
        // marked as mirrored, and Inner queues no mirrors for them, so the recursion goes only one
        // level deep.
        if (freeAttackTiles.Count > 0)
        {
            if ( ActingEntitySystem != null && ActingEntitySystem.TypeData.CanAttackBeMirrored )
            {
                List<WorldMapTile> TempList = new List<WorldMapTile>();
                for ( int i = 0; i < freeAttackTiles.Count; i++ )
                    TempList.Add( freeAttackTiles[i] );
                freeAttackTiles.Clear();
                for ( int i = 0; i < TempList.Count; i++ )
                    DoAttackTileMiddle(
                    IsForAI, ActingEntity,
                    ActingEntitySystem, true, TempList[i],
                    Random, true, UsingAlternateFireMode);
            }
        }

    }
    #endregion

    #region DoAttackTile_NonSystemBased
    /// <summary>Non-system based attacks do not show projectiles or AoE, and are exclusively ranged: if you want them to be adjacent, that's effectively hacking someday!</summary>
    public static void DoAttackTile_NonSystemBased(bool IsForAI, GameEntity ActingEntity, bool IsFreeAction, WorldMapTile TargetTile, MersenneTwister Random, int AttackPower, AOEType AOEType, int AOERadius, bool AreaOfEffect_CanDamageFriends, float InitialTilePowerMultiplier, int PercentChanceOfSystemDamageOnHit, string[] SoundEffectsToPlayOnAttackHit, ParticlePattern ExplosionOnShotHit)
    {
        AIMutableGameEntityData ActingEntityData = ActingEntity == null
            ? null
            : ActingEntity.GetMutable(IsForAI);

        if (ActingEntity != null
            && !IsFreeAction)
        {
            ActingEntityData.NumberOfAttacksMade++;
            ActingEntityData.RecordActionTaken(ActionReplayType.AttackTile_DirectShot, AbilityType.None );
        }

        // The centre tile gets power × the initial multiplier, rounded. Example: 40 × 0.25 = 10.
        // Splash tiles use the unscaled power with their distance multiplier.
        DoAttackTileInner_NonSystemBased(ActingEntity, TargetTile, IsForAI, false, false, 1, true, Random, Mathf.RoundToInt(AttackPower * InitialTilePowerMultiplier), PercentChanceOfSystemDamageOnHit, SoundEffectsToPlayOnAttackHit, ExplosionOnShotHit );
        if (TargetTile != null)
        {
            int mainAOERadius = AOERadius;
            if (mainAOERadius > 0)
            {
                List<WorldMapTile> listOfTiles = World.Instance.FillWorkingTilesInRange(null, TargetTile, IsForAI, mainAOERadius, false, false, true, null, WorkingTilesInRangeUsage.SplashDamage);
                // The working list is copied because it is released before the splash hits run,
                // and those hits may borrow working lists again.
                List<WorldMapTile> workingTiles = new List<WorldMapTile>(); //copy since we release the list after the enumeration so this one can be longer-lived
                workingTiles.AddRange(listOfTiles);
                World.Instance.ReleaseWorkingTilesResult(WorkingTilesInRangeUsage.SplashDamage);

                // Line orientation comes from the attacker's offset; there is no alternate fire
                // mode here.
                int widthDiff = ActingEntityData == null || ActingEntityData.CurrentMapTile == null ? 0 : Mathf.Abs(ActingEntityData.CurrentMapTile.WorldMapCoordinateCol - TargetTile.WorldMapCoordinateCol);
                int heightDiff = ActingEntityData == null || ActingEntityData.CurrentMapTile == null ? 0 : Mathf.Abs(ActingEntityData.CurrentMapTile.WorldMapCoordinateRow - TargetTile.WorldMapCoordinateRow);
                // Tiles are processed in reverse list order; out-of-bounds tiles and the centre,
                // already hit, are skipped.
                for ( int i = workingTiles.Count - 1; i >= 0; i-- )
                {
                    WorldMapTile tile = workingTiles[i];
                    if (tile == TargetTile)
                        continue;
                    if ( tile.GetMutable(IsForAI).TypeData.SpecialFunction == WorldMapTileSpecialFunction.OutOfBounds )
                        continue;
                    // The distance multiplier applies only when an attacker is given; without one,
                    // the inner call uses the raw power.
                    float damageMult = Configuration.GetSplashDamageMultiplierForDistance(tile.GetManhattanTo(TargetTile));
                    int CurrentWidthDiff = tile.WorldMapCoordinateCol - TargetTile.WorldMapCoordinateCol;
                    int CurrentHeightDiff = tile.WorldMapCoordinateRow - TargetTile.WorldMapCoordinateRow;
                    switch (AOEType)
                    {
                        case AOEType.Line:
                            bool isRow = heightDiff > widthDiff;
                            if (tile != TargetTile && Mathf.Abs(isRow ? CurrentWidthDiff : CurrentHeightDiff) != 0)
                                continue;
                            break;
                        case AOEType.Diagonal:
                            if (tile != TargetTile && Mathf.Abs(CurrentWidthDiff) != Mathf.Abs(CurrentHeightDiff))
                                continue;
                            break;
                    }
                    DoAttackTileInner_NonSystemBased(ActingEntity, tile,
                            IsForAI, true,
                            false, //not attacked units only
                            damageMult,
                            AreaOfEffect_CanDamageFriends,
                            Random, AttackPower, PercentChanceOfSystemDamageOnHit, SoundEffectsToPlayOnAttackHit, ExplosionOnShotHit );
                }
            }
        }
    }
    #endregion

    #region DoAttackTileInner
    /// <summary>
    /// Hits one tile at most once per outer attack. It queues and floors mirror tiles, damages the
    /// tile, damages the entity on it after any redirection, shows effects, and alerts the area.
    /// ActingEntity must not be null here, because its data is read unconditionally.
    /// </summary>
    private static void DoAttackTileInner(GameEntity ActingEntity, EntitySystem ActingEntitySystem, WorldMapTile TargetTile, bool IsForAI, bool IsSplashDamage, bool AttacksUnitsOnly, float SplashDamageMultiplier, bool CanDamageFriends, bool IsFromMirroring, MersenneTwister Random)
    {
        if ( TargetTile == null )
            return;

        if (tilesAttacked.Contains(TargetTile))
            return;

        tilesAttacked.Add(TargetTile);

        AIMutableWorldData worldData = World.Instance.GetMutable(IsForAI);
        AIMutableGameEntityData ActingEntityData = ActingEntity.GetMutable(IsForAI);
        
        AIMutableMapTileData TargetTileData = TargetTile.GetMutable(IsForAI);
   
        
        bool DidAnything = false;
                    
        // Every hit alerts within at least 2 steps; a hit unit's own AlertOnShotRange can raise
        // this.
        int largestAlert = 2;


        #region mirror
        // Mirroring needs a mirror tile and a mirrorable system, and cannot itself come from
        // mirroring. For splash damage it also needs the acting type's permission. Other mirror
        // tiles within the radius are queued for DoAttackTileMiddle.
        if (TargetTileData.TypeData.MirrorsAttacksAgainstThisTileOutToRadius > 0
            && !IsFromMirroring
               && ActingEntitySystem.TypeData.CanAttackBeMirrored
               && (!IsSplashDamage || ActingEntity.TypeData.CanAttackBeMirroredEvenAsSplashDamage))
        {
            List<WorldMapTile> listOfTiles = World.Instance.FillWorkingTilesInRange(null, TargetTile, IsForAI, TargetTileData.TypeData.MirrorsAttacksAgainstThisTileOutToRadius, false, false, true, null, WorkingTilesInRangeUsage.ExplosiveMirroring);

            for (int i = 0; i < listOfTiles.Count; i++)
            {
                WorldMapTile tile = listOfTiles[i];
                if (tile == TargetTile)
                    continue;
                AIMutableMapTileData mirrorData = tile.GetMutable(IsForAI);
                if (mirrorData.TypeData.MirrorsAttacksAgainstThisTileOutToRadius <= 0)
                    continue;
                freeAttackTiles.Add(tile);
            }

            
            World.Instance.ReleaseWorkingTilesResult(WorkingTilesInRangeUsage.ExplosiveMirroring);

            // The target and every queued mirror tile become floor before damage is applied, so
            // the tile damage below acts on floor.
            SwitchTileType(TargetTile, WorldMapTileType.Floor, ActingEntity, FactionOwnership.None, IsForAI, false, FactionOwnership.None, GameEntityType.None, false, false, Random);
            for ( int i = 0; i < freeAttackTiles.Count; i++ )
                SwitchTileType(freeAttackTiles[i], WorldMapTileType.Floor, ActingEntity, FactionOwnership.None, IsForAI, false, FactionOwnership.None, GameEntityType.None, false, false, Random);
        }

        #endregion

        #region Damage the tile
        // Tiles immune to splash damage ignore only splash hits, not direct ones.
        if ( !IsSplashDamage
            || !TargetTileData.TypeData.IsImmuneToSplashDamage)
        {
            float DamageToBuilding = ActingEntityData.CalculateDamageIDoToThatBuilding(TargetTile, ActingEntitySystem, SplashDamageMultiplier, CanDamageFriends);
                
            if (DamageToBuilding > 0
                && !AttacksUnitsOnly
                && TargetTileData.TypeData.MaxHealth > 0)
            {
                DidAnything = true;

                // Damage is rounded up before it is applied. Example: 12.3 adds 13 to HealthLost.
                TargetTileData.HealthLost += Mathf.CeilToInt( DamageToBuilding );

                bool WillKill = TargetTileData.CalculateCurrentHealth() <= 0;

                if ( !IsForAI )
                {
                    if (Game.Instance.GameSettings.ShowBattlePopups)
                        TargetTile.AddFloatingText(string.Format(Language.Current.GetValue(WillKill ? "DamagePopupFatal" : "DamagePopup"), Mathf.CeilToInt(DamageToBuilding), TargetTileData.TypeData.Name), ColorMath.LightGreen);
                    if (!WillKill)
                        if (!IsForAI)
                            TargetTile.LogDamageToMyself( ActingEntityData.FactionOwnership, ActingEntity.TypeData.Type, Mathf.CeilToInt( DamageToBuilding ) );
                }

                // Destroying the tile goes through KillTile, which switches it to floor and may
                // set off its death blast.
                if ( WillKill )
                    KillTile( TargetTile, ActingEntity, IsForAI, ActingEntityData.FactionOwnership, ActingEntity.TypeData.Type, Random );
            }
        }
        #endregion

        #region Damage the entity on the tile

        GameEntity DamagedEntity = null;

        if ( TargetTileData != null
            && TargetTileData.EntityOnThisTile != null)
        {
            GameEntity OriginalTargetEntity = TargetTileData.EntityOnThisTile;
            AIMutableGameEntityData entityToDamageMutable = OriginalTargetEntity.GetMutable(IsForAI);
            #region Alert others of his type

            // Official only. Hitting such a unit alerts every entity of the same type, including
            // the one hit.
            if ( OriginalTargetEntity.TypeData.WhenAlertedForcesAllOthersOfSameTypeToAlert
                && !IsForAI )
            {
                bool Changed = false;
                for ( int i = 0; i < World.Instance.AllGameEntities.Count; i++)
                {
                    GameEntity other = World.Instance.AllGameEntities[i];
                    if ( OriginalTargetEntity.TypeData.Type != other.TypeData.Type)
                        continue;

                    other.HasEverBeenAlerted = true;
                    Changed = true;
                }
                if ( Changed )
                {
                    OriginalTargetEntity.AddFloatingText( Language.Current.GetValue("AlertedAllRobotsOfSameType"), ColorMath.LightRed);
                    Game.Instance.QueueRandomSoundBlocking(0f, 0.75f, SoundType.VoiceNormal, 2f, Configuration.VOICE_ROBOT_WAKING_FROM_BEING_SHOT);
                }
            }
            #endregion

            GameEntity RedirectedFrom = OriginalTargetEntity;
            GameEntity RandomRobot = null;
            #region EcclesiaBot damage redirection ally logic
            // When the hit unit is not a redirector itself, a random same-faction redirector
            // within a flood range of 5 absorbs the hit. The redirector's own range value only has
            // to be positive.
            if ( OriginalTargetEntity.TypeData.RedirectsDamageFromAlliesToSelf_Range <= 0 )
            {
                RandomRobot = Helper_GetRandomEligibleEntityWithinFlood(IsForAI, entityToDamageMutable.CurrentMapTile, 5, Random,
                  delegate( GameEntity EntityToEvaluate )
                  {
                      if ( EntityToEvaluate.TypeData.RedirectsDamageFromAlliesToSelf_Range <= 0)
                          return false;
                      AIMutableGameEntityData otherData = EntityToEvaluate.GetMutable(IsForAI);
                      if ( otherData.FactionOwnership != entityToDamageMutable.FactionOwnership )
                          return false;

                      return true;
                  } );

                if ( RandomRobot != null )
                {
                    //These next two lines are the handshake between the protocol processor and the renderer to say to show a floating text.
                    if ( IsForAI )
                    {
                        string Message = Language.Current.GetValue("RobotDamageRedirect");
                        ActionReplay Replay = ActionReplay.Create_PopupMessage(OriginalTargetEntity, Message, "", 0);
                        World.Instance.WorkingActionReplaysToSend.Add(Replay);
                    }
                    OriginalTargetEntity = RandomRobot;
                    entityToDamageMutable = OriginalTargetEntity.GetMutable(IsForAI);
                }
            }
            #endregion
            float MultToUse = 1f;
            #region AllyParasite ally carries the can
            // Checked after the redirection above. A unit that passes damage to allies sends it to
            // a random same-faction ally that does not do so itself, scaled by its percent.
            // Example: 20 damage at 0.5 gives the ally 10.
            if ( OriginalTargetEntity.TypeData.RedirectsAllDamageToAllies_Range > 0 )
            {
                RandomRobot = Helper_GetRandomEligibleEntityWithinFlood(IsForAI, entityToDamageMutable.CurrentMapTile, OriginalTargetEntity.TypeData.RedirectsAllDamageToAllies_Range, Random,
                  delegate( GameEntity EntityToEvaluate )
                  {
                      if ( EntityToEvaluate.TypeData.RedirectsAllDamageToAllies_Range > 0 )
                          return false;
                      AIMutableGameEntityData otherData = EntityToEvaluate.GetMutable(IsForAI);
                      if ( otherData.FactionOwnership != entityToDamageMutable.FactionOwnership )
                          return false;

                      return true;
                  } );

                if ( RandomRobot != null )
                {
                    MultToUse = OriginalTargetEntity.TypeData.RedirectsAllDamageToAllies_PercentToTake;
                    OriginalTargetEntity = RandomRobot;
                    entityToDamageMutable = OriginalTargetEntity.GetMutable(IsForAI);
                    if ( !IsForAI )
                        if ( Configuration.PermanentRandom.Next(0, 100) < 25 )
                            Game.Instance.QueueRandomSoundBlocking(0f, 0.15f, SoundType.VoiceLoud, 2f, Configuration.VOICE_ROBOT_TRANSFERS_DAMAGE);
                }
            }
            #endregion
            // RedirectedFrom stays set only when the damage went to another unit; the local
            // message then names the unit that was spared.
            if (RedirectedFrom == OriginalTargetEntity)
                RedirectedFrom = null; //clear that stuff out
            // Units already at 0 health take nothing more; splash-immune units ignore splash.
            if ( entityToDamageMutable.CalculateCurrentHealth() > 0
                && (!IsSplashDamage || !OriginalTargetEntity.TypeData.IsImmuneToSplashDamage))
            {
                //if we got this far, only the unit is getting damaged
                if ( OriginalTargetEntity.TypeData.AlertOnShotRange > largestAlert )
                    largestAlert = OriginalTargetEntity.TypeData.AlertOnShotRange;

                // The redirection multiplier is 1 when no ally took the hit.
                float DamageToUnit = ActingEntityData.CalculateDamageIDoToHim(OriginalTargetEntity, ActingEntitySystem, SplashDamageMultiplier, CanDamageFriends) * MultToUse;
                if ( DamageToUnit > 0 )
                {
                    DamagedEntity = OriginalTargetEntity;
                    DidAnything = true;
                    Helper_DoDamageTo(ActingEntity, ActingEntitySystem, IsForAI, OriginalTargetEntity, DamageToUnit, RedirectedFrom, null, Random );

                    //do system damage if applicable
                    if ( ActingEntitySystem.TypeData.PercentChanceOfSystemDamageOnHit > 0
                        && OriginalTargetEntity.GetEffectiveIsFriendlyToPlayerTeam( IsForAI )
                        && entityToDamageMutable.CalculateCurrentHealth() > 0
                        && entityToDamageMutable.CurrentMapTile != null )
                    {
                        // Example: a 30% chance passes on draws 0 through 29 of 0 to 99. Only
                        // damaged player-friendly units still alive on the map can lose a system.
                        if ( Random.Next( 0, 100 ) < ActingEntitySystem.TypeData.PercentChanceOfSystemDamageOnHit )
                        {
                            // A shared index list, cleared before and after use.
                            systemIndicessEligibleForDisabling.Clear();
                            for ( int i = 0; i < OriginalTargetEntity.Systems.Count; i++ )
                            {
                                EntitySystem targetSystem = OriginalTargetEntity.Systems[i];
                                if ( targetSystem.TypeData.IsImmuneToSystemDamage )
                                    continue;
                                AIMutableSystemData systemData = targetSystem.GetMutable(IsForAI);
                                if ( systemData.IsDisabled != 0 )
                                    continue;
                                systemIndicessEligibleForDisabling.Add( i );
                            }

                            if ( systemIndicessEligibleForDisabling.Count > 0 )
                            {
                                // Picks one working, non-immune system with the seeded generator;
                                // -1 marks it disabled.
                                EntitySystem targetSystem = OriginalTargetEntity.Systems[systemIndicessEligibleForDisabling[Random.Next( 0, systemIndicessEligibleForDisabling.Count )]];
                                targetSystem.GetMutable( IsForAI ).IsDisabled = -1;
                                if ( !IsForAI )
                                {
                                    ZenmevelGUIManager.Instance.AddLocalMessage(string.Format(Language.Current.GetValue("SystemDisabled_LocalMessage"), targetSystem.TypeData.Name), ColorMath.White );
                                    OriginalTargetEntity.AddFloatingText(string.Format(Language.Current.GetValue("SystemDisabled_FloatingMessage"), targetSystem.TypeData.Name), ColorMath.LightRed );
                                }
                            }
                            systemIndicessEligibleForDisabling.Clear();
                        }
                    }
                }
            }
        }

        #endregion

        // Official only, and only on tiles that have been seen. The hit sound plays only if
        // something took damage; the explosion visual plays either way.
        if ( !IsForAI
            && TargetTile != null
            && TargetTile.MutableOfficial.FogOfWarStateShared != FogOfWarState.NeverSeen)
        {
            if ( DidAnything )
                if (ActingEntitySystem.TypeData.SoundEffectsToPlayOnAttackHit != null )
                    Game.Instance.PlayRandomSoundNotPlaying(ActingEntitySystem.TypeData.SoundEffectsToPlayOnAttackHit);
            #region Explosion visual
            ParticlePatternData particlePattern = ParticlePatternData.Lookup[ (int)ActingEntitySystem.TypeData.ExplosionOnShotHit ];
            if ( particlePattern != null 
                && !Game.Instance.GameSettings.DisableExplosions)
            {
                if ( particlePattern.OnDeathNonSimEffectSpawningProfiles != null )
                {
                    float secondsToStartCounter = 10000;
                    for ( int i = 0; i < particlePattern.OnDeathNonSimEffectSpawningProfiles.Count; i++ )
                    {
                        NonSimEffectSpawningProfile NonSimEffectSpawningProfile = particlePattern.OnDeathNonSimEffectSpawningProfiles[i];
                        // The effect is tied to the damaged unit when there is one; otherwise the
                        // entity passed is null.
                        NonSimEffectSpawningProfile.CreateEffect(DamagedEntity, TargetTile.MapTileRectangleInWorldCoordinates.CalculateCenterPoint(), 0, 0, ref secondsToStartCounter, true);
                    }
                }
            }
            #endregion
        }


        // The alert radiates from the tile that was hit, using the largest range found.
        if ( largestAlert > 0 )
            TargetTileData.AlertAllInRange(largestAlert);

        return;
    }
    #endregion

    #region DoAttackTileInner_NonSystemBased
    /// <summary>
    /// The non-system version of the hit. There is no repeat-hit check, no mirroring and no
    /// nearby-redirector step; only allies taking damage for a unit apply. Tiles that cannot be
    /// damaged by weapons fire take no damage here.
    /// </summary>
    private static void DoAttackTileInner_NonSystemBased(GameEntity ActingEntity, WorldMapTile TargetTile, bool IsForAI, bool IsSplashDamage, bool AttacksUnitsOnly, float SplashDamageMultiplier, bool CanDamageFriends, MersenneTwister Random, int AttackPower, int PercentChanceOfSystemDamageOnHit, string[] SoundEffectsToPlayOnAttackHit, ParticlePattern ExplosionOnShotHit )
    {
        AIMutableWorldData worldData = World.Instance.GetMutable(IsForAI);
        AIMutableGameEntityData ActingEntityData = ActingEntity == null
            ? null
            : ActingEntity.GetMutable(IsForAI);

        AIMutableMapTileData TargetTileData = TargetTile == null
            ? null
            : TargetTile.GetMutable(IsForAI);

        GameEntityType ActingEntityType = ActingEntity == null
            ? GameEntityType.None
            : ActingEntity.TypeData.Type;

        FactionOwnership ActingEntityOwnership = ActingEntityData == null
            ? FactionOwnership.None
            : ActingEntityData.FactionOwnership;

        bool DidAnything = false;
        #region Damage the tile
        if (!IsSplashDamage
            || !TargetTileData.TypeData.IsImmuneToSplashDamage)
        {
            // With no attacker, the raw power is used as is, and the splash multiplier and friend
            // rules are ignored.
            float DamageToBuilding = ActingEntityData == null
                ? AttackPower
                : ActingEntityData.CalculateDamageIDoToThatBuilding_NonSystemBased(TargetTile, SplashDamageMultiplier, CanDamageFriends, AttackPower );
            // This check exists only in the non-system path.
            if (DamageToBuilding > 0
                && TargetTileData.TypeData.CannotBeDamagedByWeaponsFire)
                DamageToBuilding = 0;

            if (DamageToBuilding > 0
                && !AttacksUnitsOnly
                && TargetTileData.TypeData.MaxHealth > 0)
            {
                DidAnything = true;

                TargetTileData.HealthLost += Mathf.CeilToInt( DamageToBuilding );

                bool WillKill = TargetTileData.CalculateCurrentHealth() <= 0;

                if ( !IsForAI )
                {
                    if (Game.Instance.GameSettings.ShowBattlePopups)
                        TargetTile.AddFloatingText(string.Format(Language.Current.GetValue(WillKill ? "DamagePopupFatal" : "DamagePopup"), Mathf.CeilToInt(DamageToBuilding), TargetTileData.TypeData.Name), ColorMath.LightGreen);
                    if (!WillKill)
                        TargetTile.LogDamageToMyself( ActingEntityOwnership, ActingEntityType, Mathf.CeilToInt( DamageToBuilding ) );
                }

                if ( WillKill )
                    KillTile( TargetTile, ActingEntity, IsForAI, ActingEntityOwnership, ActingEntityType, Random );
            }
        }
        #endregion

        #region Damage the entity on the tile

        if ( TargetTileData.EntityOnThisTile != null)
        {
            GameEntity OriginalTargetEntity = TargetTileData.EntityOnThisTile;
            AIMutableGameEntityData otherEntityData = OriginalTargetEntity.GetMutable(IsForAI);
            GameEntity RedirectedFrom = OriginalTargetEntity;
            GameEntity RandomRobot = null;
            #region AllyParasite ally carries the can
            float MultToUse = 1f;
            // Same ally redirection as the system path; the percent scales the damage only when an
            // attacker is given.
            if ( OriginalTargetEntity.TypeData.RedirectsAllDamageToAllies_Range > 0 )
            {
                RandomRobot = Helper_GetRandomEligibleEntityWithinFlood(IsForAI, otherEntityData.CurrentMapTile, OriginalTargetEntity.TypeData.RedirectsAllDamageToAllies_Range, Random,
                  delegate( GameEntity EntityToEvaluate )
                  {
                      if ( EntityToEvaluate.TypeData.RedirectsAllDamageToAllies_Range > 0 )
                          return false;
                      AIMutableGameEntityData otherData = EntityToEvaluate.GetMutable(IsForAI);
                      if ( otherData.FactionOwnership != otherEntityData.FactionOwnership )
                          return false;

                      return true;
                  } );

                if ( RandomRobot != null )
                {
                    MultToUse = OriginalTargetEntity.TypeData.RedirectsAllDamageToAllies_PercentToTake;
                    OriginalTargetEntity = RandomRobot;
                    otherEntityData = OriginalTargetEntity.GetMutable(IsForAI);
                }
            }
            #endregion
            if (RedirectedFrom == OriginalTargetEntity)
                RedirectedFrom = null; //clear that stuff out
            // Units at 0 health, or splash-immune units hit by splash, take nothing.
            if ( otherEntityData.CalculateCurrentHealth() > 0
                && (!IsSplashDamage || !OriginalTargetEntity.TypeData.IsImmuneToSplashDamage))
            {
                //if we got this far, only the unit is getting damaged

                float DamageToUnit = ActingEntityData == null
                    ? AttackPower
                    : ActingEntityData.CalculateDamageIDoToHim_NonSystemBased(OriginalTargetEntity, SplashDamageMultiplier, CanDamageFriends, AttackPower) * MultToUse;
                if ( DamageToUnit > 0 )
                {
                    DidAnything = true;
                    Helper_DoDamageTo(ActingEntity, null, IsForAI, OriginalTargetEntity, DamageToUnit, RedirectedFrom, null, Random );

                    //do system damage if applicable
                    if ( PercentChanceOfSystemDamageOnHit > 0
                        && OriginalTargetEntity.GetEffectiveIsFriendlyToPlayerTeam( IsForAI )
                        && otherEntityData.CalculateCurrentHealth() > 0
                        && otherEntityData.CurrentMapTile != null
                        && ActingEntity != null )
                    {
                        if ( Random.Next( 0, 100 ) < PercentChanceOfSystemDamageOnHit )
                        {
                            systemIndicessEligibleForDisabling.Clear();
                            for ( int i = 0; i < OriginalTargetEntity.Systems.Count; i++ )
                            {
                                EntitySystem targetSystem = OriginalTargetEntity.Systems[i];
                                if ( targetSystem.TypeData.IsImmuneToSystemDamage )
                                    continue;
                                AIMutableSystemData systemData = targetSystem.GetMutable(IsForAI);
                                if ( systemData.IsDisabled != 0 )
                                    continue;
                                systemIndicessEligibleForDisabling.Add( i );
                            }

                            if ( systemIndicessEligibleForDisabling.Count > 0 )
                            {
                                EntitySystem targetSystem = OriginalTargetEntity.Systems[systemIndicessEligibleForDisabling[Random.Next( 0, systemIndicessEligibleForDisabling.Count )]];
                                targetSystem.GetMutable( IsForAI ).IsDisabled = -1;
                                if ( !IsForAI )
                                {
                                    ZenmevelGUIManager.Instance.AddLocalMessage(string.Format(Language.Current.GetValue("SystemDisabled_LocalMessage"), targetSystem.TypeData.Name), ColorMath.White );
                                    OriginalTargetEntity.AddFloatingText(string.Format(Language.Current.GetValue("SystemDisabled_FloatingMessage"), targetSystem.TypeData.Name), ColorMath.LightRed );
                                }
                            }
                            systemIndicessEligibleForDisabling.Clear();
                        }
                    }
                }
            }
        }

        #endregion

        // Same visuals as the system path, but the effect is never tied to an entity.
        if ( !IsForAI
            && TargetTile != null
            && TargetTile.MutableOfficial.FogOfWarStateShared != FogOfWarState.NeverSeen)
        {
            if ( DidAnything )
                if ( SoundEffectsToPlayOnAttackHit != null )
                    Game.Instance.PlayRandomSoundNotPlaying(SoundEffectsToPlayOnAttackHit);
            #region Explosion visual
            ParticlePatternData particlePattern = ParticlePatternData.Lookup[ (int)ExplosionOnShotHit ];
            if ( particlePattern != null 
                && !Game.Instance.GameSettings.DisableExplosions)
            {
                if ( particlePattern.OnDeathNonSimEffectSpawningProfiles != null )
                {
                    float secondsToStartCounter = 10000;
                    for ( int i = 0; i < particlePattern.OnDeathNonSimEffectSpawningProfiles.Count; i++ )
                    {
                        NonSimEffectSpawningProfile NonSimEffectSpawningProfile = particlePattern.OnDeathNonSimEffectSpawningProfiles[i];
                        NonSimEffectSpawningProfile.CreateEffect(null, TargetTile.MapTileRectangleInWorldCoordinates.CalculateCenterPoint(), 0, 0, ref secondsToStartCounter, false);
                    }
                }
            }
            #endregion
        }
    }
    #endregion
    #region Helper_DoDamageTo
    /// <summary>
    /// Applies rounded-up damage to a unit. Exo auto-revives, regen tracking, messages and on-hit
    /// effects follow, or death goes through KillEntity. Units invincible until they next act take
    /// nothing.
    /// </summary>
    private static void Helper_DoDamageTo(GameEntity EntityDoingTheDamage, EntitySystem WithSystem, bool IsForAI, GameEntity EntityTakingTheDamage, float Damage, GameEntity RedirectedFromEntity, string OverrideAttackerName, MersenneTwister Random)
    {
        AIMutableGameEntityData entityData = EntityTakingTheDamage.GetMutable(IsForAI);
        if ( entityData.IsInvincibleUntilNextActs )
            return;
        WorldMapTile MapTile = entityData.CurrentMapTile;
        // Example: 7.2 damage becomes 8.
        int intDamage = Mathf.CeilToInt( Damage );
        entityData.HealthLost += intDamage;
        entityData.HasBeenDamagedSinceLastAutohealCheck = true;
        bool WillKill = entityData.CalculateCurrentHealth() <= 0;

        #region exos can buy time
        // A lethal hit on an exo uses up one world auto-revive charge. The exo is fully healed,
        // its systems re-enabled and resupplied, and the kill is cancelled. With 1 charge the next
        // lethal hit after this one kills.
        if ( WillKill
            && EntityTakingTheDamage.TypeData.Category == GameEntityCategory.Exo
            && World.Instance.GetMutable(IsForAI).AllowedToAutoreviveExoDuringThisMission > 0
            )
        {
            World.Instance.GetMutable(IsForAI).AllowedToAutoreviveExoDuringThisMission--;

            entityData.HealthLost = 0;
            entityData.DamageTakenThatIsEligibleForRegen = 0;
            for ( int i = 0; i < EntityTakingTheDamage.Systems.Count; i++)
            {
                EntitySystem NewSystem = EntityTakingTheDamage.Systems[i];
                AIMutableSystemData systemData = NewSystem.GetMutable(IsForAI);
                systemData.IsDisabled = 0;
                systemData.AmmoSpent = 0;
            }
            WillKill = false;
        }
        else if ( !WillKill )
        {
            //track that we are now eligible for health regain this turn
            entityData.DamageTakenThatIsEligibleForRegen += intDamage;
            int max = entityData.GetUnitScopeStatInt(ModuleEffectType.IncreaseAutohealPerTurn);
            if ( entityData.DamageTakenThatIsEligibleForRegen > max )
                entityData.DamageTakenThatIsEligibleForRegen = max;
        }
        #endregion

        #region local message
        if ( !IsForAI )
        {
            // An override name wins. Otherwise the attacker's type name is used, and when a unit
            // hurts itself on a damaging tile, the tile's name replaces it.
            string AttackerName = "";
            if (OverrideAttackerName != null && OverrideAttackerName != "")
                AttackerName = OverrideAttackerName;
            else
            {
                if (EntityDoingTheDamage != null)
                    AttackerName = EntityDoingTheDamage.TypeData.CalculateName();
                if ( EntityDoingTheDamage == EntityTakingTheDamage )
                {
                    if ( entityData.CurrentMapTile.GetMutable(false).TypeData.DamagesEntityByAmountWhenAnyUnitStandsOnIt > 0 )
                        AttackerName = entityData.CurrentMapTile.GetMutable(false).TypeData.Name;
                }
            }


            string message = string.Format(Language.Current.GetValue("LocalMessage_Attack"), AttackerName, EntityTakingTheDamage.TypeData.CalculateName(), intDamage, WillKill ? Language.Current.GetValue("LocalMessage_AttackHasDiedSuffix") : "");
            if ( RedirectedFromEntity != null
                && RedirectedFromEntity != EntityTakingTheDamage )
                message = message + " " + string.Format(Language.Current.GetValue("LocalMessage_AttackRedirectionSuffix"), RedirectedFromEntity.TypeData.Name);
            ZenmevelGUIManager.Instance.AddLocalMessage(message , ColorMath.White );
         }
        #endregion

        // Death goes through KillEntity with the attacker and the system, so weapon-based
        // achievements can be counted.
        if (WillKill)
        {
            KillEntity(EntityDoingTheDamage, WithSystem, EntityTakingTheDamage, IsForAI, FactionOwnership.None, GameEntityType.None, Random );
        } else
        {
            #region Accruements
            if ( EntityTakingTheDamage.TypeData.OnHitTaken_ParalyzeSelfForTime > 0 )
            {
                entityData.ParalysisTimeRemaining += EntityTakingTheDamage.TypeData.OnHitTaken_ParalyzeSelfForTime;

                if ( !IsForAI )
                {
                    EntityTakingTheDamage.AddFloatingText(Language.Current.GetValue("ParalysisAddedShort"), ColorMath.White);
                    // The message shows the paralysis time minus one.
                    ZenmevelGUIManager.Instance.AddLocalMessage(string.Format(Language.Current.GetValue("ParalysisAdded"), EntityTakingTheDamage.TypeData.CalculateName(), EntityTakingTheDamage.TypeData.OnHitTaken_ParalyzeSelfForTime - 1), ColorMath.White );
                    if ( Configuration.PermanentRandom.Next( 0, 100) < 50 )
                        Game.Instance.QueueRandomSoundBlocking(0f, 0.15f, SoundType.VoiceLoud, 2f, Configuration.VOICE_ROBOT_FORGETFUL);
                }
            }
            // On-hit self effects stop once 5 mission effects have been added. A max-health
            // effect's magnitude becomes 75% of the damage; example: 8 damage gives 6.
            if ( entityData.MissionEffectsAdded < 5 )
            {
				for ( int i = 0; i < EntityTakingTheDamage.TypeData.OnHitTaken_ApplyToSelf.Count; i++ )
                {
					ModuleEffect eff = EntityTakingTheDamage.TypeData.OnHitTaken_ApplyToSelf[i];
                    ModuleEffect NewEff = eff.GetDeepCopy();
                    if ( NewEff.TypeData.Type == ModuleEffectType.IncreaseMaxHealth )
                    { 
                        NewEff.Magnitude = intDamage * 0.75f;
                        if ( !IsForAI )
                        {
                            EntityTakingTheDamage.AddFloatingText(Language.Current.GetValue("RobotHealthUp"), ColorMath.White);
                            if ( Configuration.PermanentRandom.Next( 0, 100) < 50 )
                                Game.Instance.QueueRandomSoundBlocking(0f, 0.15f, SoundType.VoiceLoud, 2f, Configuration.VOICE_ROBOT_POWER_UP_SELF);
                        }
                    }

                    entityData.AddMissionEffect(NewEff);
                }
            }
            // Effects from hitting a target apply only when the attacker is a different unit.
            if ( EntityDoingTheDamage != null && EntityDoingTheDamage != EntityTakingTheDamage )
            {
				for ( int i = 0; i < EntityDoingTheDamage.TypeData.OnIHitSomethingElse_ApplyToTarget.Count; i++ )
                {
					ModuleEffect eff = EntityDoingTheDamage.TypeData.OnIHitSomethingElse_ApplyToTarget[i];
					entityData.AddMissionEffect( eff.GetDeepCopy() );
                }

                // Takes one round from the victim's loaded weapon with the smallest max ammo,
                // keeping the earlier weapon on ties. Example: weapons with max 6 and 10 lose one
                // round from the 6.
                if ( EntityDoingTheDamage.TypeData.OnIHitSomething_ReduceTargetAmmo )
                {
                    EntitySystem Best = null;
                    for ( int i = 0; i < EntityTakingTheDamage.Systems.Count; i++ )
                    {
                        EntitySystem otherSystem = EntityTakingTheDamage.Systems[i];
                        if ( otherSystem.TypeData.Category != EntitySystemCategory.Weapon )
                            continue;
                        AIMutableSystemData systemData = otherSystem.GetMutable(IsForAI);
                        if ( systemData.CalculateCurrentAmmo() <= 0 )
                            continue;
                        if ( Best != null
                            && Best.GetMutable(IsForAI).GetEffectiveMaxAmmo() <= systemData.GetEffectiveMaxAmmo() )
                            continue;
                        Best = otherSystem;
                    }
                    if ( Best != null )
                    {
                        Best.GetMutable(IsForAI).AmmoSpent++;
                        if ( !IsForAI )
                        {
                            EntityTakingTheDamage.AddFloatingText(Language.Current.GetValue("AmmoStolen"), ColorMath.LightRed );
                            Game.Instance.QueueRandomSoundBlocking(0f, 0.15f, SoundType.VoiceLoud, 2f, Configuration.VOICE_ROBOT_STEALS);
                        }
                    }
                }
            }
            #endregion
        }

        #region Accruements - self
        // Runs even when the victim died. The attacker gains its self effects, and optionally
        // credits equal to its credit value × the percent, rounded and added only on official
        // runs.
        if ( EntityDoingTheDamage != null && EntityDoingTheDamage != EntityTakingTheDamage )
        {
            for ( int i = 0; i < EntityDoingTheDamage.TypeData.OnIHitSomethingElse_ApplyToSelf.Count; i++ )
            {
                ModuleEffect eff = EntityDoingTheDamage.TypeData.OnIHitSomethingElse_ApplyToSelf[i];
                EntityDoingTheDamage.GetMutable(IsForAI).AddMissionEffect( eff.GetDeepCopy() );
                switch ( eff.TypeData.Type )
                {
                    case ModuleEffectType.IncreaseAttackPowerCumulative:
                        if ( !IsForAI )
                        {
                            EntityDoingTheDamage.AddFloatingText(Language.Current.GetValue("RobotPowerUp"), ColorMath.White);
                            if ( Configuration.PermanentRandom.Next( 0, 100) < 50 )
                                Game.Instance.QueueRandomSoundBlocking(0f, 0.15f, SoundType.VoiceLoud, 2f, Configuration.VOICE_ROBOT_POWER_UP_SELF);
                        }
                        break;
                }
            }

            if ( EntityDoingTheDamage.TypeData.OnIHitSomethingElse_GrantXPercentOfCreditValue != 0 )
            {
                int CreditsGained = Mathf.RoundToInt( EntityDoingTheDamage.TypeData.CalculateCreditsToGrant() * EntityDoingTheDamage.TypeData.OnIHitSomethingElse_GrantXPercentOfCreditValue);
                if ( !IsForAI )
                {
                    World.Instance.Credits += CreditsGained;
                    ZenmevelGUIManager.Instance.AddLocalMessage(string.Format(Language.Current.GetValue("CreditsGained_DiamondBot"), CreditsGained), ColorMath.White );
                    if ( Configuration.PermanentRandom.Next( 0, 100) < 50 )
                        Game.Instance.QueueRandomSoundBlocking(0f, 0.15f, SoundType.VoiceLoud, 2f, Configuration.VOICE_ROBOT_DIAMONDBOT);
                }
            }
        }
        #endregion

        // The damage popup shows on official runs; the damage log only when the unit survived.
        if ( !IsForAI )
        {
            if ( Game.Instance.GameSettings.ShowBattlePopups && MapTile != null )
                MapTile.AddFloatingText( string.Format( Language.Current.GetValue(WillKill ? "DamagePopupFatal" : "DamagePopup" ), intDamage, EntityTakingTheDamage.TypeData.CalculateName() ), ColorMath.White );

            if ( !WillKill )
                if ( !IsForAI )
                    EntityTakingTheDamage.LogDamageToMyself( entityData.FactionOwnership, EntityDoingTheDamage == null ? GameEntityType.None : EntityDoingTheDamage.TypeData.Type, Mathf.CeilToInt( Damage ) );
        }
    }
    #endregion
    #region DoUnitDeathSound, DoBuildingDeathSound
    /// <summary>
    /// Exos, objects without AI and player-allied units use explosion sounds only; other robots
    /// also queue a death voice.
    /// </summary>
    public static void DoUnitDeathSound(GameEntityTypeData TypeData)
    {
        if ( TypeData.Category == GameEntityCategory.Exo )
            Game.Instance.PlaySoundIfNotPlaying("ExoExplosion" );
        else if ( TypeData.DoesNotHaveAI )
            Game.Instance.PlaySoundIfNotPlaying("ObjectExplosion" );
        else if ( TypeData.ActsLikePlayerAlly )
            Game.Instance.PlaySoundIfNotPlaying("ObjectExplosion" );
        else
        {
            Game.Instance.PlaySoundIfNotPlaying("RobotExplosion" );
            Game.Instance.QueueRandomSoundBlocking(0, 0.15f, SoundType.VoiceLoud, 2f, Configuration.VOICE_ROBOT_DEATH);
        }
    }

    public static void DoBuildingDeathSound()
    {
        Game.Instance.PlayRandomSoundNotPlaying("ObjectExplosion");
    }
    #endregion
    #endregion
    #region LerpInPlaceOfficialOnly
    /// <summary>
    /// Advances progress at half the frame delta scaled by playback speeds, without moving the
    /// entity. Unclamped progress keeps growing past 1.
    /// </summary>
    public void LerpInPlaceOfficialOnly()
    {
        float Change = (Game.Instance.GameDeltaTime / 2f) * Game.Instance.GameSettings.PlaybackSpeed * ActingEntity.TypeData.PlaybackSpeed;
        this.TimeProgressNonSim += Change;
        this.TimeProgressUnclampedNonSim += Change;
        if ( this.TimeProgressNonSim >= 1 )
            this.TimeProgressNonSim = 1;
    }

    /// <summary>
    /// Advances progress each frame, 1.3× faster for units that are not exos. Example: with a delta
    /// of 0.016 and all speeds 1, an exo needs about 63 frames and a robot about 48. The start
    /// point stays fixed because Execute moves the entity only once progress reaches 1.
    /// </summary>
    public void LerpOneWayMovementToTargetTileOfficialOnly()
    {
        float Change = Game.Instance.GameDeltaTime * Game.Instance.GameSettings.PlaybackSpeed * ActingEntity.TypeData.PlaybackSpeed * ActingEntity.TypeData.PlaybackSpeedMultiplierForMovement * (ActingEntity.TypeData.Category == GameEntityCategory.Exo ? 1 : 1.3f);
        this.TimeProgressNonSim += Change;
        this.TimeProgressUnclampedNonSim += Change;
        if ( this.TimeProgressNonSim >= 1 )
            this.TimeProgressNonSim = 1;

        // An entity already standing on the target finishes at once.
        if ( ActingEntity.GetMutable(false).CurrentMapTile == TargetTileEffective )
            this.TimeProgressNonSim = 1;

        ZenmevelPoint Point1 = ActingEntity.GetMutable(false).CurrentMapTile.CalculateCenterPoint();
        // Both endpoints are shifted by 64 units on Y before interpolation.
        Point1.Y += 64; 
        ZenmevelPoint Point2 = TargetTileEffective.CalculateCenterPoint();
        Point2.Y += 64;

        ActingEntityPosition = Mat.LerpZenmevelPoint( Point1, Point2, this.TimeProgressNonSim );

        //since we are going from work that is physics calculated to work that is forcibly transplanted, we have to set this to true to override it
        this.ActingEntityPositionHasBeenSet = true;
    }

    /// <summary>
    /// Half-speed progress. The first half moves toward the target, the second half moves back.
    /// Example: progress 0.75 interpolates back from the target at 0.5, which is halfway home.
    /// </summary>
    public void LerpThereAndBackMovementToTargetTileOfficialOnly()
    {
        float Change = (Game.Instance.GameDeltaTime / 2f) * Game.Instance.GameSettings.PlaybackSpeed * ActingEntity.TypeData.PlaybackSpeed;
        this.TimeProgressNonSim += Change;
        this.TimeProgressUnclampedNonSim += Change;
        if ( this.TimeProgressNonSim >= 1 )
            this.TimeProgressNonSim = 1;

        if ( ActingEntity.GetMutable(false).CurrentMapTile == TargetTileEffective )
            this.TimeProgressNonSim = 1;

        ZenmevelPoint Point1 = ActingEntity.GetMutable(false).CurrentMapTile.CalculateCenterPoint();
        Point1.Y += 64; 
        ZenmevelPoint Point2 = TargetTileEffective.CalculateCenterPoint();
        Point2.Y += 64;

        if ( this.TimeProgressNonSim <= 0.5f )
            ActingEntityPosition = Mat.LerpZenmevelPoint( Point1, Point2, this.TimeProgressNonSim * 2 );
        else
            ActingEntityPosition = Mat.LerpZenmevelPoint( Point2, Point1, (this.TimeProgressNonSim - 0.5f) * 2 );

        //since we are going from work that is physics calculated to work that is forcibly transplanted, we have to set this to true to override it
        this.ActingEntityPositionHasBeenSet = true;
    }

    /// <summary>
    /// Advances a projectile from the shooter's drawn centre to the target tile centre and spawns
    /// trail effects. A null target finishes immediately.
    /// </summary>
    public void LerpOneWayRangedAttackToTargetTileOfficialOnly()
    {
        //bail out early if there's no target
        if ( TargetTileEffective == null )
        {
            TimeProgressNonSim = 1;
            return;
        }

        // The angle and speed factor are worked out once per replay instance, on the first call.
        if ( !this.ActingEntityPositionHasBeenSet )
        {
            // The angle is offset by 90 degrees and wrapped into the range 0 to 360.
            AngleForProjectile = 90 + (float)Mat.AngleBetweenPointsDegreesDouble(ActingEntity.CalculateDrawLocationCenterForUnit(), TargetTileEffective.CalculateCenterPoint());
            this.ActingEntityPositionHasBeenSet = true;
            this.ActingEntityPositionIsForProjectile = true;
            if ( AngleForProjectile > 360 )
                AngleForProjectile -= 360;
            if ( AngleForProjectile < 0 )
                AngleForProjectile += 360;

            double Distance = Mat.DistanceBetweenPointsD( ActingEntity.CalculateDrawLocationCenterForUnit(), TargetTileEffective.CalculateCenterPoint() );
            // Scales progress per frame by 600 / distance, so the projectile crosses the screen at
            // a steady speed. Example: 300 units away gives 2, arriving in half the time; 1200
            // units gives 0.5.
            this.ProjectileSpeedModifier = (float)(600f / Distance);
        }

        float Change;
        // After arrival, progress uses the unscaled rate.
        if ( this.ActingEntityPositionIsForProjectile && TimeProgressNonSim < 1 )
            Change = Game.Instance.GameDeltaTime * Game.Instance.GameSettings.PlaybackSpeed * ActingEntity.TypeData.PlaybackSpeed * this.ProjectileSpeedModifier * ActingEntitySystem.TypeData.PlaybackSpeed;
        else
            Change = Game.Instance.GameDeltaTime * Game.Instance.GameSettings.PlaybackSpeed * ActingEntity.TypeData.PlaybackSpeed * ActingEntitySystem.TypeData.PlaybackSpeed;
        this.TimeProgressNonSim += Change;
        this.TimeProgressUnclampedNonSim += Change;
        if ( this.TimeProgressNonSim >= 1 )
            this.TimeProgressNonSim = 1;

        if ( ActingEntity.GetMutable(false).CurrentMapTile == TargetTileEffective )
            this.TimeProgressNonSim = 1;

        ZenmevelPoint ActingEntityPosOld = this.ActingEntityPosition;
        if ( this.ActingEntityPositionIsForProjectile )
            ActingEntityPosition = Mat.LerpZenmevelPoint( ActingEntity.CalculateDrawLocationCenterForUnit(), TargetTileEffective.CalculateCenterPoint(), this.TimeProgressNonSim );
        else
            ActingEntityPosition = Mat.LerpZenmevelPoint(ActingEntity.CalculateDrawLocation(), TargetTileEffective.CalculateCenterPoint(), this.TimeProgressNonSim);

        if ( ActingEntitySystem != null
            && ActingEntitySystem.TypeData.Shot_PerFrameNonSimEffectSpawningProfiles != null
            && ActingEntitySystem.TypeData.Shot_PerFrameNonSimEffectSpawningProfiles.Count > 0
            && ActingEntity.GetShouldRender() )
        {
            // Trail effects spawn once per frame, for each profile of the system.
            int Iterations = 1;
            // One timer per profile, created lazily with a start of 10000. Each timer is passed by
            // reference and written back, so it carries across frames for this replay.
            if ( this.PerFrameNonSimEffectSpawningProfileAccumulatedSeconds == null )
                this.PerFrameNonSimEffectSpawningProfileAccumulatedSeconds = new List<float>();
            while ( this.PerFrameNonSimEffectSpawningProfileAccumulatedSeconds.Count < ActingEntitySystem.TypeData.Shot_PerFrameNonSimEffectSpawningProfiles.Count )
                this.PerFrameNonSimEffectSpawningProfileAccumulatedSeconds.Add(10000);

            // The shooter-to-target offset, given to each effect.
            float IndividualRelativeX = TargetTileEffective.CalculateCenterPoint().X - ActingEntity.CalculateDrawLocationCenterForUnit().X;
            float IndividualRelativeY = TargetTileEffective.CalculateCenterPoint().Y - ActingEntity.CalculateDrawLocationCenterForUnit().Y;

            for ( int j = 0; j < Iterations; j++ )
            {
                for ( int i = 0; i < ActingEntitySystem.TypeData.Shot_PerFrameNonSimEffectSpawningProfiles.Count; i++ )
                {
                    NonSimEffectSpawningProfile NonSimEffectSpawningProfile = ActingEntitySystem.TypeData.Shot_PerFrameNonSimEffectSpawningProfiles[i];
                    float accumulatedSecond = this.PerFrameNonSimEffectSpawningProfileAccumulatedSeconds[i];
                    if ( NonSimEffectSpawningProfile.ShouldStayRelativeToEntity )
                        NonSimEffectSpawningProfile.CreateEffect(ActingEntity, IndividualRelativeX, IndividualRelativeY, ref accumulatedSecond );
                    else
                        NonSimEffectSpawningProfile.CreateEffect(ActingEntity, this.ActingEntityPosition, IndividualRelativeX, IndividualRelativeY, ref accumulatedSecond, false );
                    this.PerFrameNonSimEffectSpawningProfileAccumulatedSeconds[i] = accumulatedSecond;
                }
            }
        }
    }
    #endregion
    #region KillEntity, KillTile
    /// <summary>
    /// Kills a unit: sets its health below zero and updates final-battle counts and scoring. It
    /// fires death effects and death-triggered systems, then grants credits and loot and removes
    /// the unit. Afterwards it kills dependent neighbours, berserks nearby robots, and swaps in a
    /// replacement exo.
    /// </summary>
    public static void KillEntity(GameEntity EntityDoingTheKilling, EntitySystem WithSystem, GameEntity TargetEntity, bool IsForAI, FactionOwnership SpecialKillerOwnership, GameEntityType SpecialKillerEntityType, MersenneTwister Random)
    {
        AIMutableGameEntityData targetData = TargetEntity.GetMutable(IsForAI);
        WorldMapTile MapTile = targetData.CurrentMapTile;
        // Health lost is set to max + 100, so current health ends below zero. Example: max 100
        // gives 200 lost.
        targetData.HealthLost = targetData.CalculateMaxHealth() + 100;

        if ( !IsForAI )
        {
            CityMapNode node;
            switch ( TargetEntity.TypeData.Category )
            {
                // When the mission's node deducts kills, the first matching final-battle bot count
                // drops by one, never below 0. Bosses follow the same rule with their own flag.
                case GameEntityCategory.NormalEnemy:
                    node = World.Instance.FindCityMapNodeByID(World.Instance.MissionFromCityMapNodeID);
                    if ( node != null && node.TypeData.KilledNormalEnemiesAreDeductedFromFinalBattle )
                    {
                        for ( int i = 0; i < World.Instance.LastMissionBots.Length; i++ )
                        {
                            LastMissionBot bot = World.Instance.LastMissionBots[i];
                            if ( bot.TypeData.Type != TargetEntity.TypeData.Type )
                                continue;
                            bot.CountForLastMission--;
                            if ( bot.CountForLastMission < 0 )
                                bot.CountForLastMission = 0;
                            break;
                        }
                    }
                    break;
                case GameEntityCategory.BossEnemy:
                    node = World.Instance.FindCityMapNodeByID(World.Instance.MissionFromCityMapNodeID);
                    if ( node != null && node.TypeData.KilledBossEnemiesAreDeductedFromFinalBattle )
                    {
                        for ( int i = 0; i < World.Instance.LastMissionBots.Length; i++ )
                        {
                            LastMissionBot bot = World.Instance.LastMissionBots[i];
                            if ( bot.TypeData.Type != TargetEntity.TypeData.Type )
                                continue;
                            bot.CountForLastMission--;
                            if ( bot.CountForLastMission < 0 )
                                bot.CountForLastMission = 0;
                            break;
                        }
                    }
                    break;
            }
        }

        if ( !IsForAI )
        {
            //scoring
            World.Instance.TotalScore += TargetEntity.TypeData.OnDeath_ScoreToAdd;
            if ( TargetEntity.TypeData.IsRobot && !TargetEntity.GetEffectiveIsFriendlyToPlayerTeam( IsForAI ) )
                World.Instance.ActionAchievementData.NumberOfEnemiesKilled++;
            if ( TargetEntity.TypeData.Category == GameEntityCategory.BossEnemy )
            {
                if ( WithSystem != null && WithSystem.TypeData.Type == EntitySystemType.Pistol )
                    World.Instance.MissionAchievementData.NumberOfBossesKilledWithPistol++;
                else
                    World.Instance.MissionAchievementData.NumberOfBossesKilledWithNonPistol++;
            }
        }

        // Death effects need the tile the unit died on.
        if ( MapTile != null )
        {
            if ( TargetEntity.TypeData.EMPOnDeath_Range > 0 )
            {
                targetData.EMPAllInRange( TargetEntity.TypeData.EMPOnDeath_Range, TargetEntity.TypeData.EMPOnDeath_Duration );
                if ( !IsForAI )
                    Game.Instance.QueueRandomSoundBlocking(0f, 0.15f, SoundType.VoiceLoud, 2f, Configuration.VOICE_ROBOT_EMP);
            }
            if ( TargetEntity.TypeData.AlertOnDeathRange > 0 )
                targetData.AlertAllInRange( TargetEntity.TypeData.AlertOnDeathRange );

            // Systems that trigger on death fire at the dead unit's own tile as free attacks. They
            // go through DoAttackTileMiddle directly, not through DoAttackTileOuter.
            for ( int i = 0; i < TargetEntity.Systems.Count; i++ )
            {
                EntitySystem system = TargetEntity.Systems[i];
                if ( system == null )
                    continue;
                if ( !system.TypeData.TriggersOnDeath )
                    continue;
                DoAttackTileMiddle(IsForAI, TargetEntity, system, true, MapTile, Random, false, false);
            }

            // Self-destruct power is the level × 4, in radius 8. Example: level 5 gives 20.
            if ( targetData.GetUnitScopeStatInt( ModuleEffectType.IncreaseSelfDestructionLevel ) > 0 )
            {
                DoAttackTile_NonSystemBased(
                IsForAI, TargetEntity, true, MapTile,
                Random, targetData.GetUnitScopeStatInt( ModuleEffectType.IncreaseSelfDestructionLevel ) * 4,
                AOEType.Radial, 8, true,
                1, 0, null,
                ParticlePattern.BigTraditionalExplosiveHit
                );
                if ( !IsForAI )
                    Game.Instance.PlaySoundIfNotPlaying("ObjectExplosion" );
            }
        }

        if ( !IsForAI )
        {
            if ( MapTile == null || MapTile.MutableOfficial.FogOfWarStateShared != FogOfWarState.NeverSeen )
            {
                Game.Instance.DoStandardDebrisDropSplitInHalf( TargetEntity.CalculateCenterLocationPlusLerp(), TargetEntity.TypeData.Animator.Image, false, TargetEntity.FacingDegreesOfLastOfficialAction );
                DoUnitDeathSound( TargetEntity.TypeData );
            }

            // Credits go only to the player, for enemy units that are not exos, have AI and were
            // not summoned. Each such kill counts down toward a random loot drop.
            if ( TargetEntity.TypeData.Category != GameEntityCategory.Exo
                && !TargetEntity.TypeData.DoesNotHaveAI
                && !TargetEntity.IsSummonedEnemyUnit )
            {
                int CreditsGained = TargetEntity.TypeData.CalculateCreditsToGrant();
                World.Instance.Credits += CreditsGained;
                World.Instance.NumberOfRobotsLeftToKillBeforeRandomDrop--;
                // When the countdown reaches 0, the death tile becomes a small loot container,
                // rare 5% of the time. The countdown is then reset to 120 to 160 inclusive.
                if ( World.Instance.NumberOfRobotsLeftToKillBeforeRandomDrop <= 0 && MapTile != null )
                {
                    if ( Random.Next( 0, 100 ) < 5 )
                        SwitchTileType( MapTile, WorldMapTileType.LootContainerSmallRare, EntityDoingTheKilling, MapTile.GetMutable( IsForAI ).FactionOwnership, IsForAI, false, FactionOwnership.None, GameEntityType.None, false, false, Random );
                    else
                        SwitchTileType( MapTile, WorldMapTileType.LootContainerSmall, EntityDoingTheKilling, MapTile.GetMutable( IsForAI ).FactionOwnership, IsForAI, false, FactionOwnership.None, GameEntityType.None, false, false, Random );
                    World.Instance.NumberOfRobotsLeftToKillBeforeRandomDrop = Random.NextWithInclusiveUpperBound( 120, 160 );
                }
                ZenmevelGUIManager.Instance.AddLocalMessage( string.Format( Language.Current.GetValue("CreditsGained_LocalMessage"), CreditsGained, TargetEntity.TypeData.CalculateName(), World.Instance.Credits.ToString("#,##0") ), ColorMath.White );

                ZenmevelPoint DropPoint = TargetEntity.CalculateDrawLocationCenterForUnit();
                // One credit debris drop per credit gained.
                for ( int i = 0; i < CreditsGained; i++ )
                    Game.Instance.DoStandardDebrisDrop( DropPoint, Game.imgCreditsDrop, false, false, false, Configuration.PermanentRandom.Next( 0, 360 ) );
            }

            if ( TargetEntity.TypeData.OnDeathNonSimEffectSpawningProfiles != null
                && !Game.Instance.GameSettings.DisableExplosions
                && MapTile != null
                && MapTile.MutableOfficial.FogOfWarStateShared != FogOfWarState.NeverSeen )
            {
                float secondsToStartCounter = 10000;
                for ( int i = 0; i < TargetEntity.TypeData.OnDeathNonSimEffectSpawningProfiles.Count; i++ )
                {
                    NonSimEffectSpawningProfile NonSimEffectSpawningProfile = TargetEntity.TypeData.OnDeathNonSimEffectSpawningProfiles[i];
                    if ( NonSimEffectSpawningProfile.ShouldStayRelativeToEntity )
                        NonSimEffectSpawningProfile.CreateEffect( TargetEntity, ZenmevelPoint.ZeroZeroPoint, 0, 0, ref secondsToStartCounter );
                    else
                        NonSimEffectSpawningProfile.CreateEffect( TargetEntity, TargetEntity.CalculateCenterLocationPlusLerp(), 0, 0, ref secondsToStartCounter, false );
                }
            }

            // The death log names the killer's faction and type, or the given special killer when
            // there is no killer.
            if ( EntityDoingTheKilling != null && !IsForAI )
                TargetEntity.LogDeathOfMyself( EntityDoingTheKilling.GetMutable( false ).FactionOwnership, EntityDoingTheKilling.TypeData.Type );
            else
                TargetEntity.LogDeathOfMyself( SpecialKillerOwnership, SpecialKillerEntityType );
        }

        if ( MapTile != null )
        {
            // The unit is removed before its neighbours are checked. A neighbour that dies with it
            // then no longer sees it, so the kills do not bounce back and forth.
            MapTile.GetMutable( IsForAI ).RemoveEntityFromGame( TargetEntity );

            for ( int i = 0; i < WorldMapTile.GetPsuedoAdjacentListLength( false ); i++ )
            {
                WorldMapTile Neighbor = MapTile.GetNeighborByPsuedoAdjacencyIndex( i, false );
                if ( Neighbor == null )
                    continue;
                AIMutableMapTileData neighborData = Neighbor.GetMutable( IsForAI );
                if ( neighborData.EntityOnThisTile == null )
                    continue;
                GameEntity NeighborEntity = neighborData.EntityOnThisTile;
                if ( !NeighborEntity.TypeData.DiesWhenAdjacentAllyDies )
                    continue;
                // Only same-faction neighbours marked to die with an adjacent ally are killed,
                // each through this same method.
                if ( NeighborEntity.GetMutable( IsForAI ).FactionOwnership != targetData.FactionOwnership )
                    continue;
                KillEntity( EntityDoingTheKilling, null, NeighborEntity, IsForAI, SpecialKillerOwnership, SpecialKillerEntityType, Random );
            }
        }

        // Every other RobotArmy unit within range of the death tile turns into a third-party
        // aggressor.
        if ( TargetEntity.TypeData.OnDeath_BerserksBotsInXRange > 0 )
        {
            for ( int i = 0; i < World.Instance.AllGameEntities.Count; i++ )
            {
                GameEntity OtherEntity = World.Instance.AllGameEntities[i];
                if ( OtherEntity == TargetEntity )
                    continue;
                AIMutableGameEntityData otherData = OtherEntity.GetMutable( IsForAI );
                if ( otherData.FactionOwnership != FactionOwnership.RobotArmy )
                    continue;
                if ( otherData.GetManhattanTo( MapTile ) > TargetEntity.TypeData.OnDeath_BerserksBotsInXRange )
                    continue;
                otherData.FactionOwnership = FactionOwnership.ThirdPartyAggressors;
                Game.Instance.QueueRandomSoundBlocking(0f, 0.15f, SoundType.VoiceLoud, 2f, Configuration.VOICE_ROBOT_TURN_HATES_EVERYONE);
            }
        }

        // Official only. The first pod with an incarnation waiting off the map, and no unit in the
        // mission, sends it onto the dead exo's tile. The replacement is invincible until it next
        // acts, and control passes to it.
        if ( TargetEntity.TypeData.Category == GameEntityCategory.Exo && !IsForAI )
        {
            ExoPod ReplacementPod = null;
            for ( int i = 0; i < World.Instance.AllExoPods.Count; i++ )
            {
                ExoPod pod = World.Instance.AllExoPods[i];
                if ( pod.CurrentMissionIncarnationNotOnTheMap == null || World.Instance.GetEntityInMissionByExoPodID( pod.PrimaryKeyID ) != null )
                    continue;
                ReplacementPod = pod;
                break;
            }

            if ( ReplacementPod != null )
            {
                ExoPod DeadPod = World.Instance.FindExoPodByID( TargetEntity.ExoPodID );
                AIMutableMapTileData tileData = MapTile.GetMutable( IsForAI );
                GameEntity ReplacementEntity = ReplacementPod.CurrentMissionIncarnationNotOnTheMap;
                AIMutableGameEntityData replacementData = ReplacementEntity.GetMutable( IsForAI );
                tileData.AddEntityToTile( ReplacementEntity, Random );
                replacementData.IsInvincibleUntilNextActs = true;
                if ( !IsForAI )
                {
                    ReplacementPod.CurrentMissionIncarnationNotOnTheMap = null;
                    for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ )
                    {
                        PlayerAccount Player = World.Instance.AllPlayerAccounts[i];
                        if ( Player.LastControlledExoID != DeadPod.PrimaryKeyID )
                            continue;
                        Player.LastControlledExoID = ReplacementPod.PrimaryKeyID;
                        if ( Player == Game.Instance.LocalPlayerAccount )
                        {
                            Game.Instance.ClearAllSelectionFields();
                            World.Instance.LocalSelectedEntityID = ReplacementEntity.PrimaryKeyID;
                        }
                    }
                }
            }

            if ( !IsForAI )
            {
                World.Instance.CampaignAchievementData.HasAnyExoDiedThisCampaign = true;
                World.Instance.MissionAchievementData.HasAnyExoDiedThisMission = true;
                World.Instance.ActionAchievementData.ExoDiedAsAResult = true;
                World.Instance.MissionAchievementData.HasExoBeenSwitchedThisMission = true;
                // In ironman games, anywhere but a multiplayer client, an exo death saves right
                // away.
                if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerClient && World.Instance.IsIronman )
                    SaveGameWindow.Instance.DoSave( World.Instance.AutosaveName, true, false );
            }
        }
    }

    /// <summary>
    /// Destroys a tile: death effects and sound, building death log, and an optional level change
    /// for a random final-battle robot. Then it switches to floor, with the death sound and the
    /// killer passed on.
    /// </summary>
    private static void KillTile(WorldMapTile TargetTile, GameEntity EntityKiller, bool IsForAI, FactionOwnership OwnershipOfKiller, GameEntityType SpecialKillerEntityType, MersenneTwister Random)
    {
        // Null for a null tile; the reads below use tileData without a null check.
        AIMutableMapTileData tileData = TargetTile == null ? null : TargetTile.GetMutable(IsForAI);

        if ( !IsForAI )
        {
            if ( tileData.TypeData.OnDeathNonSimEffectSpawningProfiles != null
                && !Game.Instance.GameSettings.DisableExplosions
                && TargetTile != null
                && TargetTile.MutableOfficial.FogOfWarStateShared != FogOfWarState.NeverSeen )
            {
                float secondsToStartCounter = 10000;
                for ( int i = 0; i < tileData.TypeData.OnDeathNonSimEffectSpawningProfiles.Count; i++ )
                {
                    NonSimEffectSpawningProfile NonSimEffectSpawningProfile = tileData.TypeData.OnDeathNonSimEffectSpawningProfiles[i];
                    NonSimEffectSpawningProfile.CreateEffect( null, TargetTile.MapTileRectangleInWorldCoordinates.CalculateCenterPoint(), 0, 0, ref secondsToStartCounter, false );
                }
            }

            if ( TargetTile.MutableOfficial.FogOfWarStateShared != FogOfWarState.NeverSeen )
            {
                DoBuildingDeathSound();
                if ( TargetTile.MutableOfficial.TypeData.ObjectImage != null )
                    Game.Instance.DoStandardDebrisDropSplitInHalf( TargetTile.MapTileRectangleInWorldCoordinates.CalculateCenterPoint(), TargetTile.MutableOfficial.TypeData.ObjectImage, false, 0 );
            }

            if ( tileData.TypeData.IsBuilding )
                TargetTile.LogDeathOfMyself( OwnershipOfKiller, SpecialKillerEntityType, true );
        }

        // Raises or lowers one random final-battle robot's level by the tile's value. Only on
        // official runs.
        if ( tileData.TypeData.ChangeToRandomFinalBattleEnemyLevelOnDeath != 0 && !IsForAI )
        {
            List<LastMissionBot> options = new List<LastMissionBot>();
            for ( int i = 0; i < World.Instance.LastMissionBots.Length; i++ )
            {
                LastMissionBot bot = World.Instance.LastMissionBots[i];
                // For a negative change, robots at level 1 or below are skipped. Example: a change
                // of -1 never picks a level-1 robot.
                if ( tileData.TypeData.ChangeToRandomFinalBattleEnemyLevelOnDeath < 0 && World.Instance.CurrentLevelByRobotIndex[bot.TypeData.RobotLevelIndex] <= 1 )
                    continue;
                options.Add( bot );
            }
            if ( options.Count > 0 )
            {
                LastMissionBot chosen = options[Random.Next( 0, options.Count )];
                World.Instance.CurrentLevelByRobotIndex[chosen.TypeData.RobotLevelIndex] += tileData.TypeData.ChangeToRandomFinalBattleEnemyLevelOnDeath;
                if ( tileData.TypeData.ChangeToRandomFinalBattleEnemyLevelOnDeath > 0 )
                    ZenmevelGUIManager.Instance.AddLocalMessage( string.Format( Language.Current.GetValue("RobotGainedLevel"), chosen.TypeData.Name, tileData.TypeData.ChangeToRandomFinalBattleEnemyLevelOnDeath ), ColorMath.White );
                else
                    ZenmevelGUIManager.Instance.AddLocalMessage( string.Format( Language.Current.GetValue("RobotLostLevel"), chosen.TypeData.Name, -tileData.TypeData.ChangeToRandomFinalBattleEnemyLevelOnDeath ), ColorMath.White );
            }
        }

        // The death sound is requested, and the killer's faction and type are passed for the
        // building death log.
        SwitchTileType( TargetTile, WorldMapTileType.Floor, EntityKiller, FactionOwnership.None, IsForAI, true, OwnershipOfKiller, SpecialKillerEntityType, false, false, Random );
    }
    #endregion
    #region ChangeFactionOfBuilding
    /// <summary>
    /// Changes the owner of every building in the square of side 2d+1 around the point, optionally
    /// skipping the centre. Example: distance 1 covers 9 tiles, or 8 with the centre skipped.
    /// Returns true if any building changed.
    /// </summary>
    public static bool ChangeFactionOfBuilding(int TargetX, int TargetY, int Distance, FactionOwnership Ownership, bool SkipCentralTile)
    {
        bool DidAny = false;
        for ( int x = TargetX - Distance; x <= TargetX + Distance; x++ )
        {
            for ( int y = TargetY - Distance; y <= TargetY + Distance; y++ )
            {
                if ( SkipCentralTile && x == TargetX && y == TargetY )
                    continue;
                WorldMapTile tile = World.Instance.FindMapTileAtWorldMapLocationInWorldMapCoordinates( x, y );
                if ( tile == null )
                    continue;
                if ( !tile.MutableOfficial.TypeData.IsBuilding )
                    continue;
                if ( tile.MutableOfficial.FactionOwnership == Ownership )
                    continue;
                tile.MutableOfficial.FactionOwnership = Ownership;
                tile.MutableForAI.FactionOwnership = Ownership; //don't forget this! it lets an AI that switches stuff on the battlemap, when it processes those switches, later on, have knowledge of the things that it previously did

                // A building given an owner is fully healed. Setting no owner leaves it at max +
                // 100 health lost, as the note below says.
                if ( Ownership != FactionOwnership.None )
                {
                    tile.MutableOfficial.HealthLost = 0;
                    tile.MutableForAI.HealthLost = 0;
                }
                else
                {
                    tile.MutableOfficial.HealthLost = tile.MutableOfficial.CalculateMaxHealth() + 100; //useful if the last player unit ever dies, the AI unit is magically healthy (meaning you have to kill not just capture)
                    tile.MutableForAI.HealthLost = tile.MutableOfficial.HealthLost;
                }
                DidAny = true;
            }
        }
        return DidAny;
    }
    #endregion
    #region SerializeTo
    /// <summary>
    /// Used only by DeserializeFrom, which fills the fields from the buffer.
    /// </summary>
    private ActionReplay()
    {
        //blank constructor for deserialization
    }

    /// <summary>
    /// Writes a common header (entity ID, type, direct-order flag, free flag, seed, fire mode),
    /// then the fields for the type. The order must match DeserializeFrom exactly. The effective
    /// tile, progress values and animation flags are not written.
    /// </summary>
    public void SerializeTo(ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork)
    {
        //Since these don't all have the same ultimate breakdown - some have a type, some don't - we shouldn't try to subclass this, because it is being serialized through the tons of places that would require setting up shop with tons of delegates

        Buffer.AddItem(ActingEntity.PrimaryKeyID);
        Buffer.AddItem((int)Type);
        Buffer.AddItem(IsFromDirectOrder);
        Buffer.AddItem(IsFreeAction);
        Buffer.AddItem(RandomSeed);
        Buffer.AddItem(IsUsingAlternateFireMode);

        switch (Type)
        {
            #region MoveSingle/MoveMulti/Hack
            case ActionReplayType.MoveSingle:
            case ActionReplayType.MoveMulti:
            case ActionReplayType.Hack:
                // -1 stands for no target tile.
                Buffer.AddItem(TargetTileOriginal == null ? -1 : TargetTileOriginal.MapTilePrimaryKeyID );
                Buffer.AddItem(ExtraVoiceSoundEffectToPlay);
                break;
            #endregion
            #region AttackTile_GroundShot/DirectShot
            case ActionReplayType.AttackTile_GroundShot:
            case ActionReplayType.AttackTile_DirectShot:
                Buffer.AddItem(TargetTileOriginal == null ? -1 : TargetTileOriginal.MapTilePrimaryKeyID);
                // -1 stands for no system. The reader resolves the ID through the acting entity.
                Buffer.AddItem(ActingEntitySystem == null ? -1 : ActingEntitySystem.PrimaryKeyID);
                break;
            #endregion
            #region ExecuteAbility
            case ActionReplayType.ExecuteAbility:
                Buffer.AddItem((int)ActingEntityAbility);
                Buffer.AddItem(TargetTileOriginal == null ? -1 : TargetTileOriginal.MapTilePrimaryKeyID);
                // Carries the IDs of a deployed turret and its systems. The reader uses them to
                // rebuild the turret with the same identifiers.
                Buffer.AddItem(NewlyCreatedEntityID);
                Buffer.AddItem(NewlyCreatedSystemIDs != null ? NewlyCreatedSystemIDs.Count : 0 );
                if ( NewlyCreatedSystemIDs != null )
                {
                    for ( int i = 0; i < NewlyCreatedSystemIDs.Count; i++ )
                        Buffer.AddItem(NewlyCreatedSystemIDs[i] );
                }
                break;
            #endregion
            #region PopupMessage
            case ActionReplayType.PopupMessage:
                Buffer.AddItem(Message);
                Buffer.AddItem(ExtraVoiceSoundEffectToPlay);
                break;
            #endregion
            #region Wait/SwitchToExo (nothing)
            case ActionReplayType.Wait:
            // A SwitchToExo adds nothing; its pod ID travels in RandomSeed in the header.
            case ActionReplayType.SwitchToExo:
                break;
            #endregion
            #region BroadcastAlertToSentries/DoSecondaryEveryTurnActions/DoInitialAlertActions/ReduceCounters (nothing)
            case ActionReplayType.BroadcastAlertToSentries:
            case ActionReplayType.DoSecondaryEveryTurnActions:
            case ActionReplayType.DoInitialAlertActions:
            case ActionReplayType.ReduceCounters:
                break;
            #endregion
            #region LookAtUnitAfterCreation
            case ActionReplayType.LookAtUnitAfterCreation:
                Buffer.AddItem(TargetTileOriginal == null ? -1 : TargetTileOriginal.MapTilePrimaryKeyID);
                break;
            #endregion
            #region default
            default:
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("No serialization defined for ActionReplayType " + Type, Verbosity.Displayed);
                break;
            #endregion
        } //end switch
    }
    #endregion


    #region DeserializeFrom
    /// <summary>
    /// Reads the header and type fields in the order SerializeTo wrote them, then resolves the IDs
    /// against the current world. Any type-specific fields are read even when the acting entity is
    /// missing, so the buffer stays aligned for the next record before null is returned.
    /// </summary>
    public static ActionReplay DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, WorldSerializationVersion DeserializingWorldVersion, bool IsFromNetwork)
    {
        ActionReplay toReturn = new ActionReplay();

        int entityID = InputBuffer.ReadInt32(); 
        toReturn.ActingEntity = World.Instance.FindGameEntityByID( entityID, true);
        toReturn.Type = (ActionReplayType)InputBuffer.ReadInt32();
        toReturn.IsFromDirectOrder = InputBuffer.ReadBool();
        toReturn.IsFreeAction = InputBuffer.ReadBool();
        toReturn.RandomSeed = InputBuffer.ReadInt32();
        // Older saves do not contain the fire-mode flag; the field keeps its default of false.
        if ( DeserializingWorldVersion >= WorldSerializationVersion.SpecialGunModeAndExoVisionRange)
            toReturn.IsUsingAlternateFireMode = InputBuffer.ReadBool();

        switch (toReturn.Type)
        {
            #region MoveSingle/MoveMulti/Hack
            case ActionReplayType.MoveSingle:
            case ActionReplayType.MoveMulti:
            case ActionReplayType.Hack:
                toReturn.TargetTileOriginal = World.Instance.FindMapTileByPrimaryKeyID(InputBuffer.ReadInt32());
                toReturn.ExtraVoiceSoundEffectToPlay = InputBuffer.ReadString();
                break;
            #endregion
            #region AttackTile_GroundShot/DirectShot
            case ActionReplayType.AttackTile_GroundShot:
            case ActionReplayType.AttackTile_DirectShot:
                toReturn.TargetTileOriginal = World.Instance.FindMapTileByPrimaryKeyID(InputBuffer.ReadInt32());
                int systemID = InputBuffer.ReadInt32();
                // The system can only be found through the acting entity; when the entity is
                // missing, the ID is read and dropped.
                if ( toReturn.ActingEntity != null )
                    toReturn.ActingEntitySystem = toReturn.ActingEntity.FindSystemByPrimaryKeyID(systemID);
                break;
            #endregion
            #region ExecuteAbility
            case ActionReplayType.ExecuteAbility:
                toReturn.ActingEntityAbility = (AbilityType)InputBuffer.ReadInt32();
                toReturn.TargetTileOriginal = World.Instance.FindMapTileByPrimaryKeyID(InputBuffer.ReadInt32());
                toReturn.NewlyCreatedEntityID = InputBuffer.ReadInt32();
                // A count of 0 leaves the list null, matching what the writer saves for a null
                // list.
                int count = InputBuffer.ReadInt32();
                if ( count > 0 )
                {
                    toReturn.NewlyCreatedSystemIDs = new List<int>();
                    for ( int i = 0; i < count; i++ )
                        toReturn.NewlyCreatedSystemIDs.Add( InputBuffer.ReadInt32() );
                }
                break;
            #endregion
            #region PopupMessage
            case ActionReplayType.PopupMessage:
                toReturn.Message = InputBuffer.ReadString();
                toReturn.ExtraVoiceSoundEffectToPlay = InputBuffer.ReadString();
                break;
            #endregion
            #region Wait/SwitchToExo (nothing)
            case ActionReplayType.Wait:
            case ActionReplayType.SwitchToExo:
                break;
            #endregion
            #region BroadcastAlertToSentries/DoSecondaryEveryTurnActions/DoInitialAlertActions/ReduceCounters (nothing)
            case ActionReplayType.BroadcastAlertToSentries:
            case ActionReplayType.DoSecondaryEveryTurnActions:
            case ActionReplayType.DoInitialAlertActions:
            case ActionReplayType.ReduceCounters:
                break;
            #endregion
            #region LookAtUnitAfterCreation
            case ActionReplayType.LookAtUnitAfterCreation:
                toReturn.TargetTileOriginal = World.Instance.FindMapTileByPrimaryKeyID(InputBuffer.ReadInt32());
                break;
            #endregion
            #region default
            default:
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("No deserialization defined for ActionReplayType " + toReturn.Type, Verbosity.Displayed);
                break;
            #endregion
        } //end switch

        // Returned only after every field of this record has been read.
        if ( toReturn.ActingEntity == null )
            return null;
        
        //there are no effective values stored, so we just copy them from the originals
        toReturn.TargetTileEffective = toReturn.TargetTileOriginal;

        // Restores the automatic-trigger flags, which are not serialized.
        toReturn.SetTypeBasedStats();
    
        return toReturn;
    }
    #endregion
    #region SetTypeBasedStats
    /// <summary>
    /// Only sets flags to true and never clears them. Shot types match neither group, so shots
    /// never trigger automatically.
    /// </summary>
    public void SetTypeBasedStats()
    {
        switch(Type)
        {
            case ActionReplayType.LookAtUnitAfterCreation:
            case ActionReplayType.BroadcastAlertToSentries:
            case ActionReplayType.Hack:
            case ActionReplayType.ExecuteAbility:
            case ActionReplayType.Wait:
            case ActionReplayType.SwitchToExo:
            case ActionReplayType.DoSecondaryEveryTurnActions:
            case ActionReplayType.PopupMessage:
            case ActionReplayType.DoInitialAlertActions:
            case ActionReplayType.ReduceCounters:
                triggersAutomaticallyForSure = true;
                break;
            case ActionReplayType.MoveSingle:
            case ActionReplayType.MoveMulti:
                triggersAutomaticallyIfOffscreen = true;
                break;
        }            
    }

    #endregion

    #region fields
    public ActionReplayType Type;
    /// <summary>
    /// Worked out once, on the first projectile frame, with 90 degrees added and the result kept
    /// between 0 and 360.
    /// </summary>
    public float AngleForProjectile = 0f;
    private bool triggersAutomaticallyForSure = false;
    private bool triggersAutomaticallyIfOffscreen = false;
    /// <summary>
    /// True once the position describes a projectile, which goes from the shooter's centre instead
    /// of its draw location.
    /// </summary>
    public bool ActingEntityPositionIsForProjectile = false;
    /// <summary>
    /// Set by each lerp; the projectile lerp also uses it as a "set-up done" marker.
    /// </summary>
    public bool ActingEntityPositionHasBeenSet = false;
    /// <summary>
    /// The drawn position of the unit or projectile, written by the lerp methods.
    /// </summary>
    public ZenmevelPoint ActingEntityPosition = ZenmevelPoint.ZeroZeroPoint;
    /// <summary>
    /// Animation progress from 0 to 1, clamped. Bookkeeping types add 1 in one step to finish at
    /// once.
    /// </summary>
    public float TimeProgressNonSim = 0f;
    /// <summary>
    /// Progress without the clamp; it keeps growing after 1.
    /// </summary>
    public float TimeProgressUnclampedNonSim = 0f;
    public GameEntity ActingEntity = null;
    public EntitySystem ActingEntitySystem = null;
    public AbilityType ActingEntityAbility = AbilityType.None;
    /// <summary>
    /// The target as recorded and serialized.
    /// </summary>
    public WorldMapTile TargetTileOriginal = null;
    /// <summary>
    /// The tile the action actually uses; shot redirection can change it, and Execute resets it
    /// each call.
    /// </summary>
    public WorldMapTile TargetTileEffective = null;
    /// <summary>
    /// An empty string means no extra voice. The clip is cleared after its first roll.
    /// </summary>
    public string ExtraVoiceSoundEffectToPlay = "";
    /// <summary>
    /// -1 until a simulation run creates an entity.
    /// </summary>
    public int NewlyCreatedEntityID = -1;
    public List<int> NewlyCreatedSystemIDs = null;
    /// <summary>
    /// 0 or more reseeds the shared generator in Execute. For SwitchToExo it holds the destination
    /// pod ID.
    /// </summary>
    public int RandomSeed = -1;
    /// <summary>
    /// Marks the one-time midpoint work (hack, shot impact, name popup) as done for this instance.
    /// </summary>
    public bool HasDoneThePassTheHalfwayPointAction = false;
    /// <summary>
    /// Marks the one-time start of a shot (attack sounds, miss text) as done.
    /// </summary>
    public bool HasDoneTheStartingPointAction = false;
    public string Message = "";
    public bool IsFromDirectOrder = false;
    /// <summary>
    /// Free actions skip the action and attack counts; mirrored and reaction shots use it.
    /// </summary>
    public bool IsFreeAction = false;
    public bool IsUsingAlternateFireMode = false;
    /// <summary>
    /// Per-profile trail timers, kept across frames of one shot.
    /// </summary>
    public List<float> PerFrameNonSimEffectSpawningProfileAccumulatedSeconds = null;
    /// <summary>
    /// Progress scale for the projectile, 600 / distance.
    /// </summary>
    private float ProjectileSpeedModifier = 1f;

    #region tempList_GameEntityIDs, doNotUseDirectly_random, systemIndicessEligibleForDisabling
    /// <summary>
    /// Shared scratch list of entity IDs for every flood helper; it is cleared before and after
    /// each use.
    /// </summary>
    private static readonly List<int> tempList_GameEntityIDs = new List<int>();
    /// <summary>
    /// Execute reseeds this shared generator from RandomSeed before any action draws from it.
    /// </summary>
    private static readonly MersenneTwister doNotUseDirectly_random = new MersenneTwister(1);
    /// <summary>
    /// Scratch list of system indexes for the system-damage roll, cleared before and after use.
    /// </summary>
    private static readonly List<int> systemIndicessEligibleForDisabling = new List<int>();
    #endregion
    #endregion
}
