/*
 * Holds the mutable combat state of one entity (health lost, stealth, spend counters, paralysis,
 * mission effects) and computes values derived from it: stats summed from systems, mission effects
 * and inherent type effects, damage against units and buildings, alert status, invisibility, and
 * movement and attack blocks. IsForAI is passed into every GetMutable call, so each query reads
 * tiles, systems and other entities from the same mutable data as this object. Health is kept as
 * HealthLost, so current health is always derived from a freshly computed maximum.
 * RecordActionTaken is the per-action tick that counts down system disables, spends or ends
 * stealth, and applies autoheal. EMPAllInRange and AlertAllInRange push changes onto other
 * entities through a tile flood.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A very important note here: do NOT copy this into the As-Of-Turn start TempState.  That is handled directly in TempState.cs, copy-pasted as there are of course additional per-turn values
/// </summary>
public class AIMutableGameEntityData {
    /// <summary>
    /// Passed to every GetMutable call here, so tiles, systems and other entities are read from the
    /// same mutable data as this object; when false, the EMP and alert spreading also post
    /// messages, floating text and sounds.
    /// </summary>
    public bool IsForAI = false;
	public GameEntity Entity;
	/// <summary>
	/// Compared directly against other entities' and tiles' ownership for the friend checks in the
	/// damage, alert and adjacency code.
	/// </summary>
	public FactionOwnership FactionOwnership = FactionOwnership.None;

    /// <summary>
    /// PlayerSquad and RobotArmy map to each other; any other ownership, such as
    /// ThirdPartyAggressors, yields None.
    /// </summary>
    public FactionOwnership EnemyFactionCalculated {
        get {
            switch ( FactionOwnership ) {
                case FactionOwnership.PlayerSquad: return FactionOwnership.RobotArmy;
                case FactionOwnership.RobotArmy: return FactionOwnership.PlayerSquad;
            }
            return FactionOwnership.None;
        }
    }
    //Entity-scope mutable stats
    public WorldMapTile CurrentMapTile = null;
	/// <summary>
	/// Health is stored as damage taken rather than as a current value, so CalculateCurrentHealth
	/// re-derives it from CalculateMaxHealth; a max-health bonus therefore raises current health by
	/// the same amount.
	/// </summary>
	public int HealthLost = 0;
	public bool IsInvincibleUntilNextActs = false;
	public bool ForcedAlertBySentry = false;
	/// <summary>
	/// Both counters are read with modulo in the every-X checks below; at 0 both count as a hit of
	/// the cycle.
	/// </summary>
	public int NumberOfActionsTaken = 0;
	public int NumberOfAttacksMade = 0;
	/// <summary>
	/// Stealth turns consumed so far, compared against the IncreaseMaxStoredStealthTurns stat.
	/// </summary>
	public int SpentStealthTurns = 0;
    /// <summary>
    /// Set when an action breaks stealth and cleared by the next action taken outside stealth, so
    /// it blocks stealth for that one intervening check.
    /// </summary>
    public bool BrokeStealthLastTurn = false;
	/// <summary>
	/// Each spent counter is subtracted from its matching max stat in the
	/// GetEffective...RemainingCapacity methods.
	/// </summary>
	public int SpentHackingPoints = 0;
	public int SpentSentryTurretPoints = 0;
    public int SpentMineLayerPoints = 0;
	public bool CurrentlyInStealth = false;
	/// <summary>
	/// Caps how much autoheal can restore; each heal subtracts what it actually restored, so health
	/// lost beyond this pool is not regenerated by autoheal.
	/// </summary>
	public int DamageTakenThatIsEligibleForRegen = 0;
	/// <summary>
	/// The reference is readonly; CopyTo clears and refills this list instead of replacing it.
	/// </summary>
	public readonly List<ModuleEffect> EffectsAppliedForDurationOfMission = new List<ModuleEffect>();
    /// <summary>
    /// Incremented on every AddMissionEffect call, including calls merged into an existing entry,
    /// so it can exceed the list count.
    /// </summary>
    public int MissionEffectsAdded = 0;
    /// <summary>
    /// Raised by EMPAllInRange for robots; any positive value blocks moving and attacking.
    /// </summary>
    public int ParalysisTimeRemaining = 0;
    /// <summary>
    /// Defaults to FourDirection.Length, the enum's end value rather than one of the four
    /// directions.
    /// </summary>
    public FourDirection CanOnlyMoveInXDirection = FourDirection.Length;
	/// <summary>
	/// While this is positive, RobotOnly_GetEffectiveIsInvisible takes its stealth branch.
	/// </summary>
	public int RobotOnly_RobotStealthTimeLeft = 0;
    public int SpentVirusPoints = 0;
    /// <summary>
    /// When true, the next out-of-stealth RecordActionTaken skips autoheal; that same call then
    /// clears it.
    /// </summary>
    public bool HasBeenDamagedSinceLastAutohealCheck = false;

    public bool GetShouldPlayRobotSounds() {
        // True only when the entity has a tile and that tile's shared fog state is current vision;
        // off-map entities stay silent.
        return this.CurrentMapTile != null && this.CurrentMapTile.GetMutable( IsForAI ).FogOfWarStateShared == FogOfWarState.CurrentVision;
    }

	/// <summary>
	/// Only Entity and IsForAI are set; all other state starts at the field defaults.
	/// </summary>
	public AIMutableGameEntityData( GameEntity Entity, bool IsForAI ) {
        this.Entity = Entity;
        this.IsForAI = IsForAI;
	}
	/// <summary>
	/// Copies every mutable value except Entity and IsForAI, which stay with the destination. The
	/// map tile is copied as a reference, while mission effects are rebuilt from GetDeepCopy
	/// results, so later magnitude merges in AddMissionEffect act on separate objects.
	/// </summary>
	public void CopyTo( AIMutableGameEntityData Dest ) {
        Dest.FactionOwnership = this.FactionOwnership;
        Dest.CurrentMapTile = CurrentMapTile;
        Dest.HealthLost = HealthLost;
        Dest.HasBeenDamagedSinceLastAutohealCheck = HasBeenDamagedSinceLastAutohealCheck;
        Dest.ForcedAlertBySentry = ForcedAlertBySentry;
        Dest.NumberOfAttacksMade = NumberOfAttacksMade;
        Dest.NumberOfActionsTaken = NumberOfActionsTaken;
        Dest.SpentStealthTurns = SpentStealthTurns;
        Dest.BrokeStealthLastTurn = BrokeStealthLastTurn;
        Dest.SpentHackingPoints = SpentHackingPoints;
        Dest.SpentSentryTurretPoints = SpentSentryTurretPoints;
        Dest.SpentMineLayerPoints = SpentMineLayerPoints;
        Dest.CurrentlyInStealth = CurrentlyInStealth;
        Dest.DamageTakenThatIsEligibleForRegen = DamageTakenThatIsEligibleForRegen;
        Dest.ParalysisTimeRemaining = ParalysisTimeRemaining;
        Dest.MissionEffectsAdded = MissionEffectsAdded;
        Dest.CanOnlyMoveInXDirection = CanOnlyMoveInXDirection;
        Dest.RobotOnly_RobotStealthTimeLeft = RobotOnly_RobotStealthTimeLeft;
        Dest.SpentVirusPoints = SpentVirusPoints;
        // Clearing first means the destination ends with exactly the source's effects rather than
        // an accumulation.
        Dest.EffectsAppliedForDurationOfMission.Clear();
        for ( int i = 0; i < EffectsAppliedForDurationOfMission.Count; i++ )
            Dest.EffectsAppliedForDurationOfMission.Add( EffectsAppliedForDurationOfMission[i].GetDeepCopy() );
	}

	/// <summary>
	/// Example: a type max of 10 with a shield multiplier of 1.3 rounds to 13. IncreaseMaxHealth
	/// effects are then computed with 13 as their base and added on top, so any enhancement that
	/// applies to the base scales the shield-adjusted figure.
	/// </summary>
	public int CalculateMaxHealth() {
		int MaxHealth = this.Entity.TypeData.MaxHealth;
		MaxHealth = Mathf.RoundToInt( MaxHealth * this.Entity.TypeData.GetShieldMultiplierForCurrentRobotLevel() );
		MaxHealth += this.GetUnitScopeStatIntWithBase( ModuleEffectType.IncreaseMaxHealth, MaxHealth );
		return MaxHealth;
	}
	/// <summary>
	/// Returns the type's base sight distance unchanged; no effects are applied.
	/// </summary>
	public int CalculateExoSightRange() {
		int OvershootRange = this.Entity.TypeData.ExoBaseLineOfSightDistance;
		return OvershootRange;
	}
	/// <summary>
	/// Returns only the effect total, not the base plus the effects. BaseValue feeds just the
	/// enhancement step in InnerGetUnitScopeStat, so callers add the base themselves, as
	/// CalculateMaxHealth does. The kind checks only log and the value is still computed.
	/// </summary>
	public int GetUnitScopeStatIntWithBase( ModuleEffectType StatType, float BaseValue ) {
		ModuleEffectTypeData Data = ModuleEffectTypeData.Lookup[(int)StatType];
		if ( !Data.IsIntStat )
			ZenmevelDebugging.ZenmevelDebugLog( "Warning! GetUnitScopeStatIntWithBase called on non-int stat " + Data.Type );
		if ( !Data.IsStatWithNonEffectBase )
			ZenmevelDebugging.ZenmevelDebugLog( "Warning! GetUnitScopeStatIntWithBase called on no-non-effect-base stat " + Data.Type ); //Safety on except where calculating for on-station display.  This is fine
		// Mathf.RoundToInt rounds the float sum, and halves go to the even neighbour, so 2.5
		// becomes 2.
		return Mathf.RoundToInt( this.InnerGetUnitScopeStat( StatType, BaseValue ) );
	}
	/// <summary>
	/// Same as the base form with a base of 0, so enhancement never adds a base share; stats
	/// flagged as having a non-effect base only log a warning here.
	/// </summary>
	public int GetUnitScopeStatInt( ModuleEffectType StatType ) {
		ModuleEffectTypeData Data = ModuleEffectTypeData.Lookup[(int)StatType];
		if ( !Data.IsIntStat )
			ZenmevelDebugging.ZenmevelDebugLog( "Warning! GetUnitScopeStatInt called on non-int stat " + Data.Type );
		if ( Data.IsStatWithNonEffectBase )
			ZenmevelDebugging.ZenmevelDebugLog( "Warning! GetUnitScopeStatInt called on non-effect-base stat " + Data.Type + " (i.e. should use GetUnitScopeStatIntWithBase instead)" ); //Safety on except where calculating for on-station display.  This is fine
		return Mathf.RoundToInt( this.InnerGetUnitScopeStat( StatType, 0 ) );
	}
	/// <summary>
	/// Float counterpart of GetUnitScopeStatIntWithBase, without rounding.
	/// </summary>
	public float GetUnitScopeStatFloatWithBase( ModuleEffectType StatType, float BaseValue ) {
		ModuleEffectTypeData Data = ModuleEffectTypeData.Lookup[(int)StatType];
		if ( Data.IsIntStat )
			ZenmevelDebugging.ZenmevelDebugLog( "Warning! GetUnitScopeStatFloatWithBase called on non-float stat " + Data.Type );
		if ( !Data.IsStatWithNonEffectBase )
			ZenmevelDebugging.ZenmevelDebugLog( "Warning! GetUnitScopeStatFloatWithBase called on no-non-effect-base stat " + Data.Type );
		return this.InnerGetUnitScopeStat( StatType, BaseValue );
	}
	/// <summary>
	/// Float read with a base of 0. InnerGetUnitScopeStat calls this for the enhancing stat, so
	/// enhancement can chain through several stats.
	/// </summary>
	public float GetUnitScopeStatFloat( ModuleEffectType StatType ) {
		ModuleEffectTypeData Data = ModuleEffectTypeData.Lookup[(int)StatType];
		if ( Data.IsIntStat )
			ZenmevelDebugging.ZenmevelDebugLog( "Warning! GetUnitScopeStatFloat called on non-float stat " + Data.Type );
		if ( Data.IsStatWithNonEffectBase )
			ZenmevelDebugging.ZenmevelDebugLog( "Warning! GetUnitScopeStatFloat called on non-effect-base stat " + Data.Type + " (i.e. should use GetUnitScopeStatIntWithBase instead)" ); //Safety on except where calculating for on-station display.  This is fine
		return this.InnerGetUnitScopeStat( StatType, 0 );
	}
	/// <summary>
	/// Sums the stat from three sources: each non-null system's mutable effects, this entity's
	/// mission effects and the type's inherent effects. If the stat names an enhancing stat, that
	/// stat is read recursively and scales the sum. For example, a sum of 4 with an enhancement of
	/// 0.5 becomes 6; if the enhancement also applies to the base, a base of 10 adds another 5, for
	/// 11.
	/// </summary>
	private float InnerGetUnitScopeStat( ModuleEffectType StatType, float BaseValue ) {
		ModuleEffectTypeData StatTypeData = ModuleEffectTypeData.Lookup[(int)StatType];
		// Missing lookup data, a missing entity or a missing systems list all return 0 rather than
		// throwing.
		if ( StatTypeData == null || this.Entity == null || this.Entity.Systems == null ) //added null check to avoid super edge case crash
			return 0;
		// System-scope stats only log a warning; they are still summed here.
		if ( StatTypeData.IsSystemScopeStat )
			ZenmevelDebugging.ZenmevelDebugLog( "Warning! GetUnitScopeStat called on system-scope stat " + StatTypeData.Type );
		float SumOfEffects = 0;
		EntitySystem CurrentSystem; AIMutableSystemData CurrentSystemData;
		// Systems that are null or have no mutable data for this IsForAI are skipped and
		// contribute nothing.
		for ( int i = 0; i < this.Entity.Systems.Count; i++ ) {
			CurrentSystem = this.Entity.Systems[i];
			if ( CurrentSystem == null )
				continue;
			CurrentSystemData = CurrentSystem.GetMutable( IsForAI );
			if ( CurrentSystemData != null )
				SumOfEffects += CurrentSystemData.GetSumOfAllEffectsOfType( StatType );
		}
		SumOfEffects += this.GetSumOfAllMissionEffectsOfType( StatType );
		SumOfEffects += this.Entity.TypeData.GetSumOfInherentEffectsOfType( StatType );
		//ENHANCEMENT
		if ( StatTypeData.IsEnhancedByThisExoScopeStat != ModuleEffectType.None ) {
			float StrengthModMagnitude = this.GetUnitScopeStatFloat( StatTypeData.IsEnhancedByThisExoScopeStat );
			// The enhancement is multiplicative: 0 leaves the sum unchanged and a negative value
			// shrinks it.
			SumOfEffects = SumOfEffects * ( 1 + StrengthModMagnitude );
			if ( StatTypeData.ExoScopeEnhancementAppliesToBaseValueToo )
				SumOfEffects += BaseValue * StrengthModMagnitude;
		}
		return SumOfEffects;
	}
	public bool GetHasMissionOrInherentEffect( ModuleEffectType StatType ) {
		for ( int i = 0; i < this.EffectsAppliedForDurationOfMission.Count; i++ ) {
			if ( this.EffectsAppliedForDurationOfMission[i].TypeData.Type == StatType )
				return true;
		}
		for ( int i = 0; i < this.Entity.TypeData.InherentEffects.Count; i++ ) {
			if ( this.Entity.TypeData.InherentEffects[i].TypeData.Type == StatType )
				return true;
		}
		return false;
	}
	public int CalculateCurrentHealth() {
		int MaxHealth = this.CalculateMaxHealth();
		int FinalHealth = MaxHealth - this.HealthLost;
		if ( FinalHealth < 0 )
			FinalHealth = 0;
		return FinalHealth;
	}
	/// <summary>
	/// Order matters: unit checks come first, then the ghost mode overrides, then system power and
	/// range, faction, victim health and position, and only then the damage math. Example: attack
	/// 20 with splash 0.5 gives 10, and at range multiplier 1 the floor is 1 (10% of 10). A damage
	/// reduction of 3 leaves 7, while a reduction of 15 reaches 0 and is lifted back to the floor
	/// of 1.
	/// </summary>
	public float CalculateDamageIDoToHim( GameEntity TargetEntity, EntitySystem WithSystem, float SplashDamageMultiplier, bool CanDamageFriends ) {
		if ( this.Entity == null || TargetEntity == null )
			return 0;
		if ( !this.Entity.TypeData.IsUnit || !TargetEntity.TypeData.IsUnit )
			return 0;
		// In ghost mode a target friendly to the player team takes nothing. Otherwise a friendly
		// attacker deals 999999, skipping the range, faction, reduction and floor logic. When
		// neither side is friendly, it falls through to the normal path.
		if ( World.Instance.IsGhostModeActive ) {
			if ( TargetEntity.GetEffectiveIsFriendlyToPlayerTeam(this.IsForAI) )
				return 0;
			else if ( this.Entity.GetEffectiveIsFriendlyToPlayerTeam(this.IsForAI) )
				return 999999;
		}
		// WithSystem must be non-null, since its mutable data is read directly; its effective
		// power and range gate the whole calculation.
		AIMutableSystemData FromSystem = WithSystem.GetMutable( IsForAI );
		int FinalDamage = FromSystem.GetEffectiveAttackPower();
		if ( FinalDamage <= 0 )
			return 0;
		if ( FromSystem.GetEffectiveAttackRange() <= 0 )
			return 0;
		AIMutableGameEntityData Victim = TargetEntity.GetMutable( IsForAI );
		// The same faction is blocked unless CanDamageFriends is set. None-owned entities are
		// compared the same way, so two None entities count as friends.
		if ( this.FactionOwnership == Victim.FactionOwnership && !CanDamageFriends )
			return 0;
		if ( Victim.CalculateCurrentHealth() <= 0 )
			return 0;

		// Checked before the math because GetDamageMultiplierFromRange takes the victim's tile.
		if ( Victim.CurrentMapTile == null ) //VERY deep edge case, like maybe an edge case of clone damage, but definitely hitting here
			return 0;
		float Damage = FinalDamage;
		if ( SplashDamageMultiplier != 1 )
			Damage *= SplashDamageMultiplier;
		float DamageMultiplierFromDistance = FromSystem.GetDamageMultiplierFromRange( Victim.CurrentMapTile );
		if ( DamageMultiplierFromDistance != 1 )
			Damage *= DamageMultiplierFromDistance;

		// The floor is taken from the damage before reduction: 10% of it, but at least 1 whenever
		// any damage remains after the multipliers. Example: 50 damage against a reduction of 60
		// still deals 5. If the multipliers brought damage to 0, IDoDamage is false and the floor
		// stays 0.
		bool IDoDamage = ( Damage > 0 );
        float MinimumDamage = Damage / 10f; //10%
        if ( IDoDamage )
			if ( MinimumDamage < 1 )
				MinimumDamage = 1;

		// Reduction is read as an int stat with base 0 and subtracted flat, then clamped so it can
		// only take damage down to zero before the floor lifts it.
		Damage -= Victim.GetUnitScopeStatInt(ModuleEffectType.IncreaseDamageReduction);
		if ( Damage < 0 ) Damage = 0;

		if ( Damage < MinimumDamage )
			Damage = MinimumDamage;

		// The take-1-damage world flags only ever lower damage above 1; damage at or below 1, such
		// as a floor of 1, is left as is.
		if ( Damage > 1 ) {
            //check the flags
            if ( World.Instance.IsExosAlwaysTake1DamageActive && TargetEntity.GetEffectiveIsFriendlyToPlayerTeam( IsForAI ) ) Damage = 1;
			if ( World.Instance.IsBotsAlwaysTake1DamageActive && ! TargetEntity.GetEffectiveIsFriendlyToPlayerTeam( IsForAI ) ) Damage = 1;
		}

		return Damage;
	}
	/// <summary>
	/// Mirrors CalculateDamageIDoToHim with AttackPower given directly instead of a system. There
	/// is no range check and no range multiplier, but the ghost mode, faction, health, 10% floor,
	/// reduction and one-damage flag rules are the same.
	/// </summary>
	public float CalculateDamageIDoToHim_NonSystemBased( GameEntity TargetEntity, float SplashDamageMultiplier, bool CanDamageFriends, int AttackPower ) {
		//This is the edge case, called from ProjectileDelayedAttackManager
		if ( this.Entity == null || TargetEntity == null )
			return 0;
		if ( !this.Entity.TypeData.IsUnit || !TargetEntity.TypeData.IsUnit )
			return 0;
		if ( World.Instance.IsGhostModeActive ) {
			if ( TargetEntity.GetEffectiveIsFriendlyToPlayerTeam(this.IsForAI) )
				return 0;
			else if ( this.Entity.GetEffectiveIsFriendlyToPlayerTeam(this.IsForAI) )
				return 999999;
		}

		int FinalDamage = AttackPower;
		if ( FinalDamage <= 0 )
			return 0;
        AIMutableGameEntityData Victim = TargetEntity.GetMutable( IsForAI );
        // Like the system-based version, this one checks factions, and same-faction hits return
        // 0 unless CanDamageFriends is set.
        if ( this.FactionOwnership == Victim.FactionOwnership && !CanDamageFriends )
			return 0;
		if ( Victim.CalculateCurrentHealth() <= 0 )
			return 0;

		if ( Victim.CurrentMapTile == null ) //VERY deep edge case, like maybe an edge case of clone damage, but definitely hitting here
			return 0;
		float Damage = FinalDamage;
		if ( SplashDamageMultiplier != 1 )
			Damage *= SplashDamageMultiplier;

		bool IDoDamage = ( Damage > 0 );
		float MinimumDamage = Damage / 10f; //10%
		if ( IDoDamage )
			if ( MinimumDamage < 1 )
				MinimumDamage = 1;

		Damage -= Victim.GetUnitScopeStatInt(ModuleEffectType.IncreaseDamageReduction);
		if ( Damage < 0 ) Damage = 0;

		if ( Damage < MinimumDamage )
			Damage = MinimumDamage;

		if ( Damage > 1 ) {
			//check the flags
			if ( World.Instance.IsExosAlwaysTake1DamageActive && TargetEntity.GetEffectiveIsFriendlyToPlayerTeam( IsForAI ) ) Damage = 1;
			if ( World.Instance.IsBotsAlwaysTake1DamageActive && ! TargetEntity.GetEffectiveIsFriendlyToPlayerTeam( IsForAI ) ) Damage = 1;
		}

		return Damage;
	}
	/// <summary>
	/// Any unit can pick up the target except when the picker is ThirdPartyAggressors and the
	/// target type does not allow CanBePickedUpByBandits; the target's own unit status is not
	/// checked.
	/// </summary>
	public bool CalculateCanIPickUpThisBonus( GameEntity TargetEntity ) {
		if ( this.Entity == null || TargetEntity == null )
			return false;
		if ( !this.Entity.TypeData.IsUnit )
			return false;

		if ( ! TargetEntity.TypeData.CanBePickedUpByBandits && this.FactionOwnership == FactionOwnership.ThirdPartyAggressors )
			return false;

		return true;
	}
	/// <summary>
	/// Building damage skips the 10% floor, damage reduction and one-damage flags: it is attack
	/// power times splash times the range multiplier. Unlike unit damage it also requires ammo, and
	/// ghost mode has only the friendly-attacker 999999 case. Example: power 8, splash 0.5 and a
	/// range multiplier of 0.75 give 3.
	/// </summary>
	public float CalculateDamageIDoToThatBuilding( WorldMapTile Tile, EntitySystem WithSystem, float SplashDamageMultiplier, bool CanDamageFriends ) {
		if ( Tile == null )
			return 0;
		AIMutableMapTileData TileData = Tile.GetMutable( IsForAI );
		if ( !this.Entity.TypeData.IsUnit || !TileData.TypeData.IsBuilding || TileData.TypeData.CannotBeDamagedByWeaponsFire )
			return 0;
		if ( World.Instance.IsGhostModeActive ) {
			if ( this.Entity.GetEffectiveIsFriendlyToPlayerTeam(this.IsForAI) )
				return 999999;
		}
        AIMutableSystemData FromSystem = WithSystem.GetMutable( IsForAI );
        int FinalDamage = FromSystem.GetEffectiveAttackPower();
		if ( FinalDamage <= 0 )
			return 0;
        if ( FromSystem.CalculateCurrentAmmo() <= 0 )
            return 0;
		// Unowned buildings (None) are treated like friendly ones: both are skipped unless
		// CanDamageFriends is set.
		if ( ( this.FactionOwnership == TileData.FactionOwnership ||
			 TileData.FactionOwnership == FactionOwnership.None ) &&
			 ! CanDamageFriends
		)
			return 0;
		if ( TileData.CalculateCurrentHealth() <= 0 )
			return 0;

		float Damage = FinalDamage;
		if ( SplashDamageMultiplier != 1 )
			Damage *= SplashDamageMultiplier;
		float DamageMultiplierFromDistance = FromSystem.GetDamageMultiplierFromRange( Tile );
		if ( DamageMultiplierFromDistance != 1 )
			Damage *= DamageMultiplierFromDistance;

		return Damage;
	}
	/// <summary>
	/// Same rules as the system-based building damage minus the ammo check and the range
	/// multiplier; Tile is read straight away, so it must not be null.
	/// </summary>
	public float CalculateDamageIDoToThatBuilding_NonSystemBased( WorldMapTile Tile, float SplashDamageMultiplier, bool CanDamageFriends, int AttackPower ) {
		//This is the edge case, called from ProjectileDelayedAttackManager
		AIMutableMapTileData TileData = Tile.GetMutable( IsForAI );
		if ( !this.Entity.TypeData.IsUnit || !TileData.TypeData.IsBuilding || TileData.TypeData.CannotBeDamagedByWeaponsFire )
			return 0;
		if ( World.Instance.IsGhostModeActive ) {
			if ( this.Entity.GetEffectiveIsFriendlyToPlayerTeam(this.IsForAI) )
				return 999999;
		}

		int FinalDamage = AttackPower;
		if ( FinalDamage <= 0 )
			return 0;
		if ( ( this.FactionOwnership == TileData.FactionOwnership ||
			 TileData.FactionOwnership == FactionOwnership.None ) &&
			 ! CanDamageFriends
		)
			return 0;
		if ( TileData.CalculateCurrentHealth() <= 0 )
			return 0;

		float Damage = FinalDamage;
		if ( SplashDamageMultiplier != 1 )
			Damage *= SplashDamageMultiplier;

		return Damage;
	}
	/// <summary>
	/// Fires on action counts divisible by the type's X, but only half the time, drawn from
	/// Configuration.PermanentRandom, so two calls with the same state can disagree. Example: with
	/// an X of 3, 6 actions taken gives a 50% chance and 7 actions gives false. At 0 actions the
	/// modulo also matches.
	/// </summary>
	public bool GetEffectiveShouldSkipMovementNextTurn_NonDeterministic() {
		if ( this.Entity.TypeData.DoesNothingEveryXActions <= 0 )
			return false;
        return NumberOfActionsTaken % this.Entity.TypeData.DoesNothingEveryXActions == 0 && Configuration.PermanentRandom.Next( 0, 100 ) < 50;
	}
	public bool GetEffectiveShouldShootRandomAdjacentTileOnNextShot() {
        // X comes from the MissesEveryXShots stat rather than from the type; with an X of 4,
        // attack counts of 0, 4 and 8 return true. A stat of 0 or less turns the behaviour off.
        int ThisNumber = GetUnitScopeStatInt( ModuleEffectType.MissesEveryXShots );
        if ( ThisNumber <= 0 )
			return false;
        return NumberOfAttacksMade % ThisNumber == 0;
	}
	public bool GetEffectiveShouldShootRandomOtherDirectionOnNextShot() {
		// Same modulo pattern, but with the type's fixed interval rather than a stat.
		if ( this.Entity.TypeData.ShootsRandomOtherDirectionEveryXShots <= 0 )
			return false;
        return NumberOfAttacksMade % this.Entity.TypeData.ShootsRandomOtherDirectionEveryXShots == 0;
	}
    /// <summary>
    /// Additive sum of the matching magnitudes; no match gives 0.
    /// </summary>
    public float GetSumOfAllMissionEffectsOfType(ModuleEffectType Type) {
        float Sum = 0;
        for ( int i = 0; i < this.EffectsAppliedForDurationOfMission.Count; i++ ) {
            ModuleEffect Effect = this.EffectsAppliedForDurationOfMission[i];
            if ( Effect.TypeData.Type != Type )
                continue;
            Sum += Effect.Magnitude;
        }
        return Sum;
    }
    /// <summary>
    /// Starts from BaseAmount and multiplies by each matching magnitude; no match returns
    /// BaseAmount. Entries added through AddMissionEffect are merged by type with summed
    /// magnitudes, so adding 1.5 and then 2 leaves one 3.5 entry, and a base of 10 becomes 35, not
    /// 30.
    /// </summary>
    public float CumulativeMultiplyByEffectsOfType(float BaseAmount, ModuleEffectType Type) {
        float Sum = BaseAmount;
        for ( int i = 0; i < this.EffectsAppliedForDurationOfMission.Count; i++ ) {
            ModuleEffect Effect = this.EffectsAppliedForDurationOfMission[i];
            if ( Effect.TypeData.Type != Type )
                continue;
            Sum *= Effect.Magnitude;
        }
        return Sum;
    }
    public bool GetEffectiveIsOnAlert() {
        // None means no restriction: every alert condition of the type is checked.
        return GetEffectiveIsOnAlert( AlertConditionType.None );
    }
	/// <summary>
	/// Checks run cheapest first and return on the first match. The player squad is always alerted.
	/// Ghost mode, having no usable gun or having no tile all mean not alerted.
	/// IsAbsolutelyAlwaysAlerted means alerted regardless of the restriction. Then the type's
	/// flags, narrowed to RestrictToThese, are tested against this entity's own state, and only
	/// then is every other entity scanned for line-of-sight triggers. DebugText codes are written
	/// only in developer debug mode, for entities never alerted before.
	/// </summary>
	public bool GetEffectiveIsOnAlert( AlertConditionType RestrictToThese ) {
		bool Log = Game.Instance.DebugOutputOn && Game.Instance.IsDeveloperMode && !this.Entity.HasEverBeenAlerted;
		if ( this.FactionOwnership == FactionOwnership.PlayerSquad ) {
			if ( Log )
				this.Entity.DebugText = "_alerted_1_";
			return true;
		}
        if ( World.Instance.IsGhostModeActive ) {
            if ( Log )
                this.Entity.DebugText = "_notAlerted_1_";
            return false;
        }
		//quick regardless of alert flags
		if ( this.GetBiggestGunICouldFireIfNotDisabled() == null ) {
			if ( Log )
				this.Entity.DebugText = "_notAlerted_2_";
			return false;  //no weapons
		}
		if ( this.CurrentMapTile == null ) {
			if ( Log )
				this.Entity.DebugText = "_notAlerted_3_";
			return false; //off the map
		}
		AlertConditionType AlertType = this.GetEffectiveAlertConditionType();
		if ( ( AlertType & AlertConditionType.IsAbsolutelyAlwaysAlerted ) != 0 ) {
			if ( Log )
				this.Entity.DebugText = "_alerted_2_";
			return true;
		}
		// Masking here means a restricted call never passes on a condition the caller did not ask
		// about, and an empty intersection makes every bit in the scan below skip.
		if ( RestrictToThese != AlertConditionType.None )
			AlertType &= RestrictToThese; //only check what we have in common, that way we can exit early in the below
		if ( ( AlertType & AlertConditionType.OutsideNeverSeenSpace ) != 0 && CurrentMapTile != null && CurrentMapTile.GetMutable( IsForAI ).FogOfWarStateShared != FogOfWarState.NeverSeen ) {
			if ( Log )
				this.Entity.DebugText = "_alerted_3_";
			return true;
		}
		if ( ( AlertType & AlertConditionType.HasEverBeenAlerted ) != 0 && this.Entity.HasEverBeenAlerted ) {
			if ( Log )
				this.Entity.DebugText = "_alerted_4_";
			return true;
		}
		if ( ( AlertType & AlertConditionType.HasTakenDamage ) != 0 && this.HealthLost > 0 ) {
			if ( Log )
				this.Entity.DebugText = "_alerted_5_";
			return true;
		}
		if ( ( AlertType & AlertConditionType.ForcedAlertBySentry ) != 0 && this.ForcedAlertBySentry ) {
			if ( Log )
				this.Entity.DebugText = "_alerted_6_";
			return true;
		}
		// Quick note - I added this earlier for code clarity, and for the eariler possible exit above, but it does both increase the number of
		// looks for starting the check, and moves some off the worker thread.  I don't think it has any measurable impact, but if down the
		// road there is... consider refactoring.
		GameEntity Other; AIMutableGameEntityData OtherMutable;
        // A trigger needs a Manhattan distance of at most the difficulty's alert range plus the
        // other entity's IncreaseAlertCausingRange; with 5 and 2, an entity 7 tiles away can
        // trigger and one 8 away cannot.
        int AlertRange = World.Instance.Difficulty.EnemyAlertRange;
		int UnitAlertMod;
		for ( int i = 0; i < World.Instance.AllGameEntities.Count; i++ ) {
			Other = World.Instance.AllGameEntities[i];
			if ( Other == null )
				continue; //edge case from short lists apparently, but deemed safe
			if ( Other == this.Entity )
				continue; //never check on myself, if somebody is using a crack in the space/time continuum
			OtherMutable = Other.GetMutable( IsForAI );
			if ( OtherMutable == null )
				continue; //edge case from short lists apparently, but deemed safe
			// Walks the single-bit flags from LineOfSightOnPlayerUnit upward by doubling until
			// Length, examining only bits present in AlertType. A continue inside the switch moves
			// on to the next bit, while a break leaves the switch and reaches the alerted return.
			for ( AlertConditionType IterType = AlertConditionType.LineOfSightOnPlayerUnit; IterType < AlertConditionType.Length; IterType = (AlertConditionType)( (int)IterType << 1 ) ) {
				if ( ( AlertType & IterType ) == 0 )
					continue;
				//within a given interator, we are actually expecting them to fall through
				switch ( IterType ) {
					case AlertConditionType.LineOfSightOnPlayerUnit:
                    case AlertConditionType.LineOfSightOnFriendThatHasTakenDamage:
						// Per-condition filter: the player-unit case counts any entity of another
						// faction, and the damaged-friend case needs the same faction and health
						// lost above 0.
						switch ( IterType ) {
							case AlertConditionType.LineOfSightOnPlayerUnit:
								if ( OtherMutable.FactionOwnership == this.FactionOwnership )
									continue;
								break;
							case AlertConditionType.LineOfSightOnFriendThatHasTakenDamage:
								if ( OtherMutable.FactionOwnership != this.FactionOwnership )
									continue;
								if ( OtherMutable.HealthLost <= 0 )
									continue;
								break;
						}
						//calculate if it has line of sight -- handled the same way for both
						if ( OtherMutable.CurrentMapTile == null || OtherMutable.CurrentlyInStealth )
							continue;
						UnitAlertMod = AlertRange + OtherMutable.GetUnitScopeStatInt(ModuleEffectType.IncreaseAlertCausingRange );
						if ( this.GetManhattanTo( OtherMutable ) > UnitAlertMod )
							continue;
						// Either the normal line of sight or the secondary alerts line of sight is
						// enough; the entity is skipped only when both fail.
						if ( !World.Instance.IsLineOfSightBetweenPoints( this.IsForAI, CurrentMapTile, OtherMutable.CurrentMapTile, this.Entity ) &&
						     !World.Instance.IsSecondaryAlertsLineOfSightBetweenPoints( this.IsForAI, CurrentMapTile, OtherMutable.CurrentMapTile ) )
							continue;
						break;
					default:
						continue; //this is an unknown type, going to just skip rather than throw.  Lack of consistent visuals is better than the game crashing, and this is only a visual change anyway
				}
				if ( Log )
					this.Entity.DebugText = "_alerted_7_";
				return true;
			}
		}
		if ( Log )
			this.Entity.DebugText = "_notAlerted_4_";
		return false;
	}
	/// <summary>
	/// Returns the first system in list order with positive base type attack power and ammo above
	/// 0. It reads TypeData.AttackPower rather than the effective value, so a system counts even if
	/// its effective power or range is 0; GetEffectiveIsOnAlert uses this to decide whether the
	/// entity is armed at all.
	/// </summary>
	public EntitySystem GetBiggestGunICouldFireIfNotDisabled() {
		EntitySystem Biggest = null;
		AIMutableGameEntityData Mutable = this.Entity.GetMutable( IsForAI );
		for ( int i = 0; i < this.Entity.Systems.Count; i++ ) {
			EntitySystem System = this.Entity.Systems[i];
			if ( System == null )
				continue;
			AIMutableSystemData SystemData = System.GetMutable( IsForAI );
			if ( System.TypeData.AttackPower <= 0 )
				continue;
			if ( SystemData.CalculateCurrentAmmo() <= 0 )
				continue;
			if ( Biggest == null )
				Biggest = System;
		}
		return Biggest;
	}
	/// <summary>
	/// Stricter variant: effective power, effective range and ammo must all be positive, and again
	/// the first match in list order wins.
	/// </summary>
	public EntitySystem GetBiggestGunICanFire() {
		EntitySystem Biggest = null;
		AIMutableGameEntityData Mutable = this.Entity.GetMutable( IsForAI );
		for ( int i = 0; i < this.Entity.Systems.Count; i++ ) {
			EntitySystem System = this.Entity.Systems[i];
			if ( System == null )
				continue;
			AIMutableSystemData SystemData = System.GetMutable( IsForAI );
			if ( SystemData.GetEffectiveAttackPower() <= 0 )
				continue;
			if ( SystemData.GetEffectiveAttackRange() <= 0 )
				continue;
			if ( SystemData.CalculateCurrentAmmo() <= 0 )
				continue;
			if ( Biggest == null )
				Biggest = System;
		}
		return Biggest;
	}
	/// <summary>
	/// Returns 0 when no system qualifies, so in these four helpers 0 also stands for having no
	/// gun, whether for range, ammo, max ammo or power.
	/// </summary>
	public int GetRangeOnBiggestGunICouldFireIfNotDisabled() {
		EntitySystem GetBiggestGunICouldFireIfNotDisabled = this.GetBiggestGunICouldFireIfNotDisabled();
		if ( GetBiggestGunICouldFireIfNotDisabled == null )
			return 0;
		else
			return GetBiggestGunICouldFireIfNotDisabled.GetMutable( IsForAI ).GetEffectiveAttackRange();
	}
	public int GetCurrentAmmoOnBiggestGunICouldFireIfNotDisabled() {
		EntitySystem GetBiggestGunICouldFireIfNotDisabled = this.GetBiggestGunICouldFireIfNotDisabled();
		if ( GetBiggestGunICouldFireIfNotDisabled == null )
			return 0;
		else
			return GetBiggestGunICouldFireIfNotDisabled.GetMutable( IsForAI ).CalculateCurrentAmmo();
	}
	public int GetMaxAmmoOnBiggestGunICouldFireIfNotDisabled() {
		EntitySystem GetBiggestGunICouldFireIfNotDisabled = this.GetBiggestGunICouldFireIfNotDisabled();
		if ( GetBiggestGunICouldFireIfNotDisabled == null )
			return 0;
		else
			return GetBiggestGunICouldFireIfNotDisabled.GetMutable( IsForAI ).GetEffectiveMaxAmmo();
	}
	public int GetAttackPowerOnBiggestGunICouldFireIfNotDisabled() {
		EntitySystem GetBiggestGunICouldFireIfNotDisabled = this.GetBiggestGunICouldFireIfNotDisabled();
		if ( GetBiggestGunICouldFireIfNotDisabled == null )
			return 0;
		else
			return GetBiggestGunICouldFireIfNotDisabled.GetMutable( IsForAI ).GetEffectiveAttackPower();
	}
	/// <summary>
	/// Ignores ammo and every mutable value, so tooltips still show a weapon whose ammo is empty;
	/// returns the first system with positive base power.
	/// </summary>
	public EntitySystem GetBiggestGunICouldFireForTooltipsOnly() {
		for ( int i = 0; i < this.Entity.Systems.Count; i++ ) {
			EntitySystem System = this.Entity.Systems[i];
			if ( System == null )
				continue;
			if ( System.TypeData.AttackPower <= 0 )
				continue;
			return System;
		}
		return null;
	}
	/// <summary>
	/// The tooltip helpers read effective values from that system and return 0 when there is none.
	/// </summary>
	public int GetRangeOnBiggestGunICouldFireForTooltipsOnly() {
		EntitySystem GetBiggestGunICouldFireIfNotDisabled = this.GetBiggestGunICouldFireForTooltipsOnly();
		if ( GetBiggestGunICouldFireIfNotDisabled == null )
			return 0;
		else
			return GetBiggestGunICouldFireIfNotDisabled.GetMutable( IsForAI ).GetEffectiveAttackRange();
	}
	public int GetCurrentAmmoOnBiggestGunICouldFireForTooltipsOnly() {
		EntitySystem GetBiggestGunICouldFireIfNotDisabled = this.GetBiggestGunICouldFireForTooltipsOnly();
		if ( GetBiggestGunICouldFireIfNotDisabled == null )
			return 0;
		else
			return GetBiggestGunICouldFireIfNotDisabled.GetMutable( IsForAI ).CalculateCurrentAmmo();
	}
	public int GetMaxAmmoOnBiggestGunICouldFireForTooltipsOnly() {
		EntitySystem GetBiggestGunICouldFireIfNotDisabled = this.GetBiggestGunICouldFireForTooltipsOnly();
		if ( GetBiggestGunICouldFireIfNotDisabled == null )
			return 0;
		else
			return GetBiggestGunICouldFireIfNotDisabled.GetMutable( IsForAI ).GetEffectiveMaxAmmo();
	}
	public int GetAttackPowerOnBiggestGunICouldFireForTooltipsOnly() {
		EntitySystem GetBiggestGunICouldFireIfNotDisabled = this.GetBiggestGunICouldFireForTooltipsOnly();
		if ( GetBiggestGunICouldFireIfNotDisabled == null )
			return 0;
		else
			return GetBiggestGunICouldFireIfNotDisabled.GetMutable( IsForAI ).GetEffectiveAttackPower();
	}
	/// <summary>
	/// Capacity is the stat total minus what has been spent, floored at 0: a max of 3 with 5 spent
	/// gives 0, not -2.
	/// </summary>
	public int GetEffectiveHackingRemainingCapacity() {
		int Max = this.GetUnitScopeStatInt( ModuleEffectType.IncreaseMaxHackingPoints );
		Max = Max - this.SpentHackingPoints;
		if ( Max < 0 )
			Max = 0;
		return Max;
	}
    /// <summary>
    /// Virus, sentry turret and mine capacity use the same max-minus-spent rule, each floored at 0.
    /// </summary>
    public int GetEffectiveVirusRemainingCapacity() {
        int Max = GetUnitScopeStatInt( ModuleEffectType.IncreaseVirusLevel );
        Max = Max - SpentVirusPoints;
        if ( Max < 0 )
            Max = 0;
        return Max;
    }
    public int GetEffectiveSentryTurretRemainingCapacity() {
		int Max = this.GetUnitScopeStatInt( ModuleEffectType.IncreaseMaxSentryTurretPoints );
		Max = Max - this.SpentSentryTurretPoints;
		if ( Max < 0 )
			Max = 0;
		return Max;
	}
    public int GetEffectiveMineRemainingCapacity() {
        int Max = GetUnitScopeStatInt( ModuleEffectType.IncreaseMaxMineLayerPoints );
        Max = Max - this.SpentMineLayerPoints;
        if ( Max < 0 )
            Max = 0;
        return Max;
    }
    /// <summary>
    /// Read straight from the type; no effects alter the alert conditions.
    /// </summary>
    public AlertConditionType GetEffectiveAlertConditionType() {
		return this.Entity.TypeData.AlertConditionType;
    }
	/// <summary>
	/// Either limit blocks: the stored-turn total already reached, or stealth broken on the
	/// previous action.
	/// </summary>
	public bool GetEffectiveCanDoAnotherStealthAction() {
		if ( this.SpentStealthTurns >= this.GetUnitScopeStatInt( ModuleEffectType.IncreaseMaxStoredStealthTurns ) )
			return false; //if you've used them all up
		if ( BrokeStealthLastTurn )
			return false; //if you can't stealth again
		return true;
	}

	/// <summary>
	/// Per-action tick. An inherently stealthy action that does not break stealth returns at once,
	/// leaving disable counters, stealth spending and autoheal untouched. Otherwise positive system
	/// disable counters drop by one, then stealth is spent or ended, or, when out of stealth,
	/// autoheal is tried once and the damaged flag is reset.
	/// </summary>
	public void RecordActionTaken( ActionReplayType ReplayType, AbilityType AbilityType ) {
		if ( ActionReplay.GetIsInherentlyStealthy( ReplayType, AbilityType ) &&
		     ! ActionReplay.GetBreaksStealth( ReplayType, AbilityType, Entity ) ) 
			return;
		//done shooting, so recalculate systems
		for ( int i = 0; i < this.Entity.Systems.Count; i++ ) {
			EntitySystem System = this.Entity.Systems[i];
			AIMutableSystemData SystemData = System.GetMutable( IsForAI );
			// Only positive counters tick down, so zero and the negative values that EMPAllInRange
			// also leaves alone are preserved.
			if ( SystemData.IsDisabled <= 0 )
				continue;
			SystemData.IsDisabled--;
		}
		if ( this.CurrentlyInStealth ) {
			// Breaking stealth spends a turn only if one remains, then ends stealth and sets
			// BrokeStealthLastTurn so the next stealth check fails. A non-breaking action with no
			// turns left simply drops out of stealth; otherwise it spends one turn.
			if ( ActionReplay.GetBreaksStealth( ReplayType, AbilityType, Entity ) ) {
				//this action broke stealth
				if ( GetEffectiveCanDoAnotherStealthAction() )
					this.SpentStealthTurns++; //update this in case somebody reloads
				this.CurrentlyInStealth = false;
                this.BrokeStealthLastTurn = true;
			} else if ( !GetEffectiveCanDoAnotherStealthAction() ) {
				//we don't have enough to actually stealth
				//so, fall out
				this.CurrentlyInStealth = false;
			} else {
				this.SpentStealthTurns++;
			}
		} else {
			// Clearing here means the broken-stealth block lasts only until the first action taken
			// out of stealth.
			this.BrokeStealthLastTurn = false;
			//autoheal
			if ( this.CalculateCurrentHealth() > 0 && CurrentMapTile != null && !HasBeenDamagedSinceLastAutohealCheck ) {
				int Autoheal = this.GetUnitScopeStatInt( ModuleEffectType.IncreaseAutohealPerTurn );
				if ( Autoheal > 0 ) {
					// The stat is divided by 5 with a minimum of 1, then capped by the
					// regen-eligible pool. Example: a stat of 12 heals 2; with HealthLost 1 and a
					// pool of 3, HealthLost becomes 0 and the pool drops by the 1 actually healed,
					// to 2.
					Autoheal /= 5;
					if ( Autoheal < 1 ) Autoheal = 1;
					int LimitingHealth = DamageTakenThatIsEligibleForRegen;
					if ( Autoheal > LimitingHealth ) Autoheal = LimitingHealth;
					if ( Autoheal > 0 ) {
						int ThisHealLost = HealthLost;
						//heal now
						HealthLost -= Autoheal;
						if ( HealthLost < 0 )
							HealthLost = 0;
						DamageTakenThatIsEligibleForRegen -= ( ThisHealLost - HealthLost );
					}
				}
			}
			// Reset even when no heal happened, so a hit suppresses exactly one out-of-stealth
			// autoheal opportunity.
			HasBeenDamagedSinceLastAutohealCheck = false;
		}
	}
    /// <summary>
    /// An EMP over the tile flood. Exo systems gain Duration on their disable counter unless the
    /// counter is negative or the system is immune, robots gain Duration of paralysis, and other
    /// entities are unchanged. Durations add, so two blasts of 2 give 4. When not for AI, a message
    /// and floating text are posted for every entity found, whether or not it was changed.
    /// </summary>
    public void EMPAllInRange( int Range, int Duration ) {
        PerformLogicOnEachEntityInFlood( Range, delegate ( GameEntity entity ) {
            if ( entity.TypeData.Category == GameEntityCategory.Exo ) {
                for ( int j = 0; j < entity.Systems.Count; j++ ) {
                    EntitySystem System = entity.Systems[j];
                    AIMutableSystemData SystemMutable = System.GetMutable( IsForAI );
                    if ( SystemMutable.IsDisabled < 0 || System.TypeData.IsImmuneToSystemDamage )
                        continue;
                    //systems that are disabled as a matter of game behavior are at -10. We don't want to overwrite that.  However, gimmick
					//systems can be paralyzed
                    SystemMutable.IsDisabled += Duration;
                }
            } else if ( entity.TypeData.IsRobot ){
				//robots can be paralyzed, which is basically the robot version of disabling
                AIMutableGameEntityData RobotData = entity.GetMutable( IsForAI );
                RobotData.ParalysisTimeRemaining += Duration;
            }
            if ( !IsForAI ) {
                ZenmevelGUIManager.Instance.AddLocalMessage( string.Format( Language.Current.GetValue( "EMPBlastDisabledSystems" ), entity.TypeData.CalculateName(), Duration), ColorMath.White );
                entity.AddFloatingText( Language.Current.GetValue( "EMPBlastShort" ), ColorMath.White );
            }
        } );
	}
	/// <summary>
	/// Marks every entity in range that is not friendly to the player team as ever alerted,
	/// skipping entities already alerted so their sounds and messages play only once. The flag is
	/// set even on entities without AI; they just get no sound or message.
	/// </summary>
	public void AlertAllInRange( int Range ) {
		PerformLogicOnEachEntityInFlood( Range, delegate ( GameEntity entity ) {
			if ( entity.GetEffectiveIsFriendlyToPlayerTeam(this.IsForAI) )
				return;
			if ( entity.HasEverBeenAlerted )
				return; //was alerted already
			entity.HasEverBeenAlerted = true;
			if ( entity.TypeData.DoesNotHaveAI )
				return;
			if ( ! IsForAI ) {
				if ( entity.TypeData.Category == GameEntityCategory.BossEnemy )
					Game.Instance.QueueRandomSoundBlocking( 0, .75f, SoundType.VoiceLoud, 2, Configuration.VOICE_BOSS_WELCOME );
				else
					Game.Instance.QueueRandomSoundBlocking( 0, .75f, SoundType.VoiceNormal, 2, Configuration.VOICE_ROBOT_WELCOME );
				ZenmevelGUIManager.Instance.AddLocalMessage(string.Format(Language.Current.GetValue( "EnemyAlertedByOtherEntity" ), entity.TypeData.CalculateName(), this.Entity.TypeData.CalculateName() ), ColorMath.White );
			}
		} );
	}
	public void PerformLogicOnEachEntityInFlood( int Range, GameEntityProcessorDelegate LogicToPerformOnEachEntity ) {
        // FillWorkingTilesInRange returns a working list tied to this usage key. The logic runs
        // for each tile's occupant, tiles without an entity are skipped, and the list is then
        // released with the same key.
        List<WorldMapTile> ToDrill = World.Instance.FillWorkingTilesInRange( this.Entity, CurrentMapTile, IsForAI, Range, false, false, true, null, WorkingTilesInRangeUsage.Entity_PerformLogicOnEachEntityInFlood );
		for ( int i = 0; i < ToDrill.Count; i++ ) {
			GameEntity OnTheTile = ToDrill[i].GetMutable(IsForAI).EntityOnThisTile;
			if ( OnTheTile != null )
				LogicToPerformOnEachEntity( OnTheTile );
		}
		World.Instance.ReleaseWorkingTilesResult( WorkingTilesInRangeUsage.Entity_PerformLogicOnEachEntityInFlood );
	}
	/// <summary>
	/// True if the type has any trait listed here or the entity is paralysed; any one of them is
	/// enough.
	/// </summary>
	public bool GetEffectiveDoesSecondaryEveryTurnActions() {
		if ( this.Entity.TypeData.WhenAlertedForcesAllOthersOfSameTypeToAlert )
			return true;
		if ( this.Entity.TypeData.OnAction_AppliesTheseToNearbyBot.Count > 0 )
			return true;
		if ( this.Entity.TypeData.VampRepairsFromAllies_Range > 0 )
			return true;
		if ( this.Entity.TypeData.AutomaticallySpawnsTheseWhileActive != GameEntityType.None )
			return true;
		if ( this.Entity.TypeData.RepairsAllAlliesWithinXRange > 0 )
			return true;
        if ( this.Entity.TypeData.ResuppliesAllAlliesWithinXRange > 0 )
            return true;
        if ( this.ParalysisTimeRemaining > 0 )
			return true;
		return false;
	}
	/// <summary>
	/// Returns -1 when either side has no tile. Callers that test for greater than a range
	/// therefore treat -1 as within range.
	/// </summary>
	public int GetManhattanTo( GameEntity OtherEntity ) {
		if ( this.CurrentMapTile == null )
			return -1;
		AIMutableGameEntityData Mutable = OtherEntity.GetMutable( IsForAI );
		if ( Mutable.CurrentMapTile == null )
			return -1;
		return Mat.ManhattanDistance( CurrentMapTile.GetWorldCoordinatesAsZenmevelPoint(), Mutable.CurrentMapTile.GetWorldCoordinatesAsZenmevelPoint() );
	}
	/// <summary>
	/// Delegates through the wrapped Entity, so the other side is reread through its GetMutable for
	/// this IsForAI rather than taken from the passed object.
	/// </summary>
	public int GetManhattanTo( AIMutableGameEntityData OtherEntityMutable ) {
        return GetManhattanTo( OtherEntityMutable.Entity );
	}
	public int GetManhattanTo( WorldMapTile OtherTile ) {
		if ( this.CurrentMapTile == null )
			return -1;
		if ( OtherTile == null )
			return -1;
		return Mat.ManhattanDistance( CurrentMapTile.GetWorldCoordinatesAsZenmevelPoint(), OtherTile.GetWorldCoordinatesAsZenmevelPoint() );
	}
	/// <summary>
	/// Starts at 1 plus the RobotOnly_ExtraActions stat, then adds one per full step of missing
	/// health fraction. Example: with a step of 0.25, max 20 and HealthLost 11, the fraction 0.55
	/// passes 0.25 twice, so with no stat bonus the result is 3.
	/// </summary>
	public int RobotOnly_GetEffectiveActionCountMultiplier() {
		int MovementCount = 1;
		MovementCount += GetUnitScopeStatInt( ModuleEffectType.RobotOnly_ExtraActions );
		if ( Entity.TypeData.GainExtraActionPerXPercentMissingHealth > 0 ) {
			int MaxHealth = CalculateMaxHealth();
			if ( MaxHealth > 0 ) {
				float HealthPercentage = (float)HealthLost / (float)MaxHealth;
				while ( HealthPercentage >= Entity.TypeData.GainExtraActionPerXPercentMissingHealth ) {
					MovementCount++;
					HealthPercentage -= Entity.TypeData.GainExtraActionPerXPercentMissingHealth;
				}
			}
		}
		return MovementCount;
	}
	/// <summary>
	/// Never invisible while unable to attack or move. With stealth time left, it is invisible
	/// unless an exo stands on a cardinal neighbour. Otherwise, with a positive
	/// InvisibleMoreThanXDistanceFromExo stat, it needs some non-player-squad entity that permits
	/// invisibility, and is then invisible if its tile is not in current vision or if no exo is
	/// within that distance.
	/// </summary>
	public bool RobotOnly_GetEffectiveIsInvisible() {
		//VERY IMPORTANT NOTE
		//if you change this, also update AkiDisplay.GetWhatMonsterSeesMeAs
		if ( GetEffectiveShouldNotAttack( false ) || GetEffectiveShouldNotMove() )
			return false;
		if ( this.RobotOnly_RobotStealthTimeLeft > 0 ) {
			//can't be stealthed while in an exo's abilities, even if they would normally
			if ( CurrentMapTile != null ) {
				// Only the four cardinal neighbours are checked, not the diagonals.
				if ( CurrentMapTile.MapTileToEast != null && CurrentMapTile.MapTileToEast.GetMutable(IsForAI).GetExoOnThisTile() != null )
					return false;
				if ( CurrentMapTile.MapTileToWest != null && CurrentMapTile.MapTileToWest.GetMutable(IsForAI).GetExoOnThisTile() != null )
					return false;
				if ( CurrentMapTile.MapTileToNorth != null && CurrentMapTile.MapTileToNorth.GetMutable(IsForAI).GetExoOnThisTile() != null )
					return false;
				if ( CurrentMapTile.MapTileToSouth != null && CurrentMapTile.MapTileToSouth.GetMutable(IsForAI).GetExoOnThisTile() != null )
					return false;
			}
			return true; //this should clearly always trigger unless I did something silly
		} else {
			int MaxDistanceAllowed = GetUnitScopeStatInt( ModuleEffectType.RobotOnly_InvisibleMoreThanXDistanceFromExo );
			if ( MaxDistanceAllowed > 0 ) {
				bool HasAPermittingAlly = false;
				for ( int i = 0; i < World.Instance.AllGameEntities.Count; i++ ) {
					GameEntity GE = World.Instance.AllGameEntities[i];
					// Any entity not owned by the player squad can serve as the permitting entity,
					// whatever its faction.
					if ( GE.GetMutable(IsForAI).FactionOwnership == FactionOwnership.PlayerSquad )
						continue;
					if ( GE.TypeData.PermitsInvisibilityByAllies ) {
						HasAPermittingAlly = true;
						break; //no need to keep looking
					}
				}
				if ( HasAPermittingAlly ) {
					//check if we are close enough
					if ( CurrentMapTile != null && CurrentMapTile.GetMutable( IsForAI ).FogOfWarStateShared != FogOfWarState.CurrentVision )
						return true;
					bool CloseEnough = false;
					// Invisibility holds only if every exo is farther away than
					// MaxDistanceAllowed; one close exo ends the search.
					for ( int i = 0; i < World.Instance.AllExosOnMap.Count; i++ ) {
						if ( GetManhattanTo( World.Instance.AllExosOnMap[i] ) > MaxDistanceAllowed )
							continue;
						CloseEnough = true;
						break; //found one, increase performance
					}
					if ( !CloseEnough )
						return true; //all that for it to be true
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Blocked by a MovementDisabled mission or inherent effect of any magnitude, by any paralysis,
	/// by lacking a required adjacent ally, or by an adjacent same-faction entity whose type
	/// prevents allies from moving.
	/// </summary>
	public bool GetEffectiveShouldNotMove() {
		if ( GetHasMissionOrInherentEffect( ModuleEffectType.MovementDisabled ) )
			return true;
		if ( ParalysisTimeRemaining > 0 )
			return true;
		if ( Entity.TypeData.RefusesToActIfNotAdjacentToAlly ) {
			if ( !GetHasAdjacentAlly() )
				return true;
		}
		if ( GetIsAdjacentToAllyThatPreventsMovement() )
			return true;
		return false;
	}
	/// <summary>
	/// Like the movement check but without the movement-preventing neighbour test.
	/// IgnoreOneTurnParalysis lets a paralysis of exactly 1 pass, so only 2 or more blocks.
	/// </summary>
	public bool GetEffectiveShouldNotAttack( bool IgnoreOneTurnParalysis ) {
		if ( GetHasMissionOrInherentEffect( ModuleEffectType.AttackDisabled ) )
			return true;
		if ( ParalysisTimeRemaining > ( IgnoreOneTurnParalysis ? 1 : 0 ) )
			return true;
		if ( Entity.TypeData.RefusesToActIfNotAdjacentToAlly ) {
			if ( !GetHasAdjacentAlly() )
				return true;
		}
		return false;
	}
	/// <summary>
	/// Walks the neighbours given by the pseudo-adjacency list with argument false; inside the loop
	/// the local Entity hides this class's Entity field.
	/// </summary>
	private bool GetIsAdjacentToAllyThatPreventsMovement() {
		if ( CurrentMapTile == null )
			return false;
		for ( int i = 0; i < WorldMapTile.GetPsuedoAdjacentListLength(false); i++ ) {
			WorldMapTile Neighbor = CurrentMapTile.GetNeighborByPsuedoAdjacencyIndex( i, false );
			if ( Neighbor == null )
				continue;
			AIMutableMapTileData NeighborData = Neighbor.GetMutable( IsForAI );
			if ( NeighborData.EntityOnThisTile != null ) {
				GameEntity Entity = NeighborData.EntityOnThisTile;
				if ( !Entity.TypeData.PreventAdjacentAlliesFromMoving )
					continue;
				if ( Entity.GetMutable( IsForAI ).FactionOwnership != this.FactionOwnership )
					continue;
				//at this point we're match
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Needs a same-faction neighbour whose type has AI; the loop does not stop at the first match,
	/// but the result is the same.
	/// </summary>
	private bool GetHasAdjacentAlly() {
		if ( CurrentMapTile == null )
			return false;
		bool HasAdjacentAlly = false;
		for ( int i = 0; i < WorldMapTile.GetPsuedoAdjacentListLength(false); i++ ) {
			WorldMapTile Neighbor = CurrentMapTile.GetNeighborByPsuedoAdjacencyIndex( i, false );
			if ( Neighbor == null )
				continue;
			AIMutableMapTileData NeighborData = Neighbor.GetMutable( IsForAI );
			GameEntity Entity = NeighborData.EntityOnThisTile;
			if ( Entity == null )
				continue;
			AIMutableGameEntityData OtherEntityData = Entity.GetMutable( IsForAI );
			if ( OtherEntityData.FactionOwnership != this.FactionOwnership )
				continue;
			if ( Entity.TypeData.DoesNotHaveAI ) //if they don't have an AI, they can't provide assistance
				continue;
			HasAdjacentAlly = true;
		}
		return HasAdjacentAlly;
	}
	/// <summary>
	/// Counts the call, then merges into an existing entry of the same type by adding magnitudes,
	/// in which case the passed object is not stored; only an effect of a new type is appended.
	/// </summary>
	public void AddMissionEffect( ModuleEffect Effect ) {
		MissionEffectsAdded++;
		for ( int i = 0; i < EffectsAppliedForDurationOfMission.Count; i++ ) {
			ModuleEffect EffectAlreadyHere = EffectsAppliedForDurationOfMission[i];
			if ( EffectAlreadyHere.TypeData.Type != Effect.TypeData.Type )
				continue;
			//if already here, we can just add to the effect in-place, rather than adding another effect
			EffectAlreadyHere.Magnitude += Effect.Magnitude; //add the magnitude to it instead
			return; //and we're done
		}
		EffectsAppliedForDurationOfMission.Add( Effect );
	}

	public void AddMissionEffect( ModuleEffectType EffectType, float Magnitude ) {
		// Builds the effect with category None and hands it to the merging overload.
		AddMissionEffect( ModuleEffect.Create( EffectType, EntitySystemCategory.None, Magnitude, -1 ) );
	}
	/// <summary>
	/// These three scale with the IncreaseTrapAvoidanceLevel stat: at level 4 they give strength
	/// +0.8, ammo +0.2 and range +1, since 4/3 truncates.
	/// </summary>
	public float GetEffectiveSpawnedUnitStrengthBoost() {
		return .2f * this.GetUnitScopeStatInt( ModuleEffectType.IncreaseTrapAvoidanceLevel );
	}
	public float GetEffectiveSpawnedUnitAmmoBoost() {
		return .05f * this.GetUnitScopeStatInt( ModuleEffectType.IncreaseTrapAvoidanceLevel );
	}
	public int GetEffectiveSpawnedUnitRangeBoost() {
		return this.GetUnitScopeStatInt( ModuleEffectType.IncreaseTrapAvoidanceLevel ) / 3;
	}
	/// <summary>
	/// Stealth counts for any entity, while the robot invisibility rules are consulted only for
	/// robot types.
	/// </summary>
	public bool GetHasInvisibilityOfAnyKind() {
		if ( this.CurrentlyInStealth )
			return true;
		if ( this.Entity.TypeData.IsRobot && this.RobotOnly_GetEffectiveIsInvisible() )
			return true;
		return false;
	}
}
