/*
 * Models one exo pod as a chassis type plus one system per chassis slot, and answers questions
 * about its systems, power and stats. Pods are made in three ways. CreateNewWithExistingID
 * registers a pod in World.Instance.AllExoPods. CreateNewOnServerOnly also takes the world's next
 * ID and fills each slot with its default system. DeserializeFrom reads back the SerializeTo
 * layout. Slot lookups and power totals go through GetEffectiveSystemList, which during a mission
 * uses the systems of the pod's mission entity when one is found. GetUnitScopeStat instead sums
 * this.Systems directly, and GetEffectiveMaxHealth builds on it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ExoPod {
    /// <summary>
    /// Used by GetEntityInMission to find this pod's entity in the current mission, and written out
    /// by SerializeTo.
    /// </summary>
    public readonly int PrimaryKeyID;
    public GameEntityTypeData ChassisTypeData;
    /// <summary>
    /// One entry per chassis slot, in slot order; a null entry is an empty slot, which the search
    /// and total methods skip.
    /// </summary>
    public readonly List<EntitySystem> Systems = new List<EntitySystem>();

    //runtime only, and what it actually is when loaded in the editor as part of a mission
    public GameEntity CurrentMissionIncarnationNotOnTheMap = null;

    /// <summary>
    /// Sizes Systems to the chassis slot count with every slot empty; it neither assigns a new ID
    /// nor adds the pod to World.Instance.AllExoPods.
    /// </summary>
    private ExoPod( int PrimaryKeyID, GameEntityType ChassisType ) {
        this.PrimaryKeyID = PrimaryKeyID;

        // The enum value indexes GameEntityTypeData.Lookup directly, so the chassis type needs an
        // entry there.
        ChassisTypeData = GameEntityTypeData.Lookup[(int)ChassisType];

        //initial set of null systems
        for ( int i = 0; i < ChassisTypeData.SystemSlots.Count; i++ )
            Systems.Add( null );

        PreloadAllImages();
    }

    /// <summary>
    /// Refuses to run on a multiplayer client and takes the world's next pod ID. It then replaces
    /// each empty slot with a new system of that slot's DefaultSystemType. The slots are filled
    /// after CreateNewWithExistingID has already added the pod to World.Instance.AllExoPods.
    /// </summary>
    public static ExoPod CreateNewOnServerOnly( GameEntityType ChassisType ) {
        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient )
            throw new Exception( "CreateNewOnServerOnly called on client!" );
        ExoPod NewExoPod = CreateNewWithExistingID( World.Instance.GetNextExoPodPrimaryKeyID(), ChassisType );

        //based on the data
        for ( int i = 0; i < NewExoPod.ChassisTypeData.SystemSlots.Count; i++ ) {
            NewExoPod.Systems[i] = EntitySystem.CreateNewOnServerOnly( NewExoPod.ChassisTypeData.SystemSlots[i].DefaultSystemType, null );
        }

        return NewExoPod;
    }
    /// <summary>
    /// Builds the pod with the caller's ID and adds it to World.Instance.AllExoPods; it does not
    /// check whether that ID is already present.
    /// </summary>
    public static ExoPod CreateNewWithExistingID( int ExoID, GameEntityType ChassisType ) {
        ExoPod NewExoPod = new ExoPod( ExoID, ChassisType );

        NewExoPod.CreateNewPostProcessing();

        World.Instance.AllExoPods.Add( NewExoPod );
        return NewExoPod;
    }
    private void CreateNewPostProcessing() {

    }

    /// <summary>
    /// Writes chassis type, ID and slot count as ints, then for each slot a presence flag followed
    /// by the system's own data when present; DeserializeFrom reads this same order, so both must
    /// change together.
    /// </summary>
    public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork ) {
        Buffer.AddItem( (int)this.ChassisTypeData.Type ).AddItem( this.PrimaryKeyID );
        Buffer.AddItem( this.Systems.Count );
        for ( int i = 0; i < this.Systems.Count; i++ ) {
            Buffer.AddItem( this.Systems[i] != null );
            if ( this.Systems[i] != null )
                this.Systems[i].SerializeTo( Buffer, IsForSendingOverNetwork );
        }

    }

    /// <summary>
    /// Reads the SerializeTo layout. Unlike CreateNewWithExistingID, it does not add the pod to
    /// World.Instance.AllExoPods.
    /// </summary>
    public static ExoPod DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion ) {
        GameEntityType ChassisType = (GameEntityType)InputBuffer.ReadInt32();
        int ExoPodPrimaryKeyID = InputBuffer.ReadInt32();
        ExoPod NewExoPod = new ExoPod( ExoPodPrimaryKeyID, ChassisType );

        int numSystems = InputBuffer.ReadInt32();
        for ( int i = 0; i < numSystems; i++ ) {
            if ( !InputBuffer.ReadBool() )
                continue;
            // The system is read before the slot-count check so the buffer advances past it even
            // when it is discarded.
            EntitySystem NewSystem = EntitySystem.DeserializeFrom( InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion, null );
            // Recorded slots beyond the current chassis slot count are dropped, and if the data
            // holds fewer slots the rest stay null. For example, 5 recorded slots on a 4-slot
            // chassis keep slots 0 to 3 and discard the fifth.
            if ( NewExoPod.Systems.Count <= i )
                continue;
            NewExoPod.Systems[i] = NewSystem;
        }

        // Raises the world's highest known pod ID to at least this one; loading pod 42 while the
        // value is 30 sets it to 42.
        if ( NewExoPod.PrimaryKeyID > World.Instance.GlobalLastExoPodPrimaryKeyID )
            World.Instance.GlobalLastExoPodPrimaryKeyID = NewExoPod.PrimaryKeyID;

        return NewExoPod;
    }

    public void PreloadAllImages() {
      this.ChassisTypeData.PreloadAllImages();
    }

    /// <summary>
    /// Index is a slot position in the effective list; an out-of-range index gives null, as does an
    /// empty slot.
    /// </summary>
    public EntitySystem GetSystemByIndex( int index ) {
        List<EntitySystem> effectiveList = GetEffectiveSystemList();
        if ( index < 0 || index >= effectiveList.Count )
            return null;
        return effectiveList[index];
    }

    /// <summary>
    /// Uses the mission entity's systems when World.Instance reports a mission and
    /// GetEntityInMission finds an entity; otherwise, or outside a mission, it returns the pod's
    /// own Systems.
    /// </summary>
    private List<EntitySystem> GetEffectiveSystemList() {
        List<EntitySystem> returnObj = null;
        if ( World.Instance.GetIsInMission() ) {
            GameEntity entityInMission = this.GetEntityInMission();
            if ( entityInMission != null )
                returnObj = entityInMission.Systems;
        }
        if ( returnObj == null )
            returnObj = this.Systems;
        return returnObj;
    }

    /// <summary>
    /// An incarnation set in CurrentMissionIncarnationNotOnTheMap takes precedence over the world's
    /// lookup by PrimaryKeyID.
    /// </summary>
    public GameEntity GetEntityInMission() {
        if ( this.CurrentMissionIncarnationNotOnTheMap != null )
            return this.CurrentMissionIncarnationNotOnTheMap;
        return World.Instance.GetEntityInMissionByExoPodID( this.PrimaryKeyID );
    }

    /// <summary>
    /// WeaponIndex counts weapons only. With slots [Shield, Weapon, Engine, Weapon], WeaponIndex 1
    /// gives slot index 3. Returns -1 when there are too few weapons. Null slots are skipped when
    /// counting weapons but still count as slot positions.
    /// </summary>
    public int GetSystemIndexFromWeaponIndex( int WeaponIndex ) {
        List<EntitySystem> effectiveList = GetEffectiveSystemList();
        int num = -1;
        // num starts at -1 so the first weapon found makes it 0; a negative WeaponIndex never
        // matches and yields -1.
        for ( int index = 0; index < effectiveList.Count; ++index ) {
            if ( effectiveList[index] != null && effectiveList[index].TypeData.Category == EntitySystemCategory.Weapon ) {
                ++num;
                if ( num == WeaponIndex )
                    return index;
            }
        }
        return -1;
    }

    /// <summary>
    /// Gives the slot index of the first system in the category, or -1 if there is none.
    /// </summary>
    public int GetSystemIndexForCategory( EntitySystemCategory Category ) {
        List<EntitySystem> effectiveList = GetEffectiveSystemList();
        for ( int index = 0; index < effectiveList.Count; ++index ) {
            if ( effectiveList[index] != null && effectiveList[index].TypeData.Category == Category )
                return index;
        }
        return -1;
    }

    /// <summary>
    /// Same search as GetSystemIndexForCategory, but returns the system itself, or null.
    /// </summary>
    internal EntitySystem GetSystemOfCategory( EntitySystemCategory Category ) {
        List<EntitySystem> effectiveList = GetEffectiveSystemList();
        for ( int index = 0; index < effectiveList.Count; ++index ) {
            if ( effectiveList[index] != null && effectiveList[index].TypeData.Category == Category )
                return effectiveList[index];
        }
        return null;
    }

    /// <summary>
    /// Matches on the system's PrimaryKeyID, searching only this pod's effective slots; the first
    /// match wins.
    /// </summary>
    public EntitySystem FindSystemByID( int ID ) {
        List<EntitySystem> effectiveList = GetEffectiveSystemList();
        for ( int index = 0; index < effectiveList.Count; ++index ) {
            if ( effectiveList[index] != null && effectiveList[index].PrimaryKeyID == ID )
                return effectiveList[index];
        }
        return null;
    }

    /// <summary>
    /// Adds each system's BasePowerBalance and the generation of its modules with positive
    /// PowerBalanceImpact. It then scales the total by one plus the unit-scope
    /// IncreasePowerGeneration stat. Example: bases of 10 plus modules of 4 give 14; a stat of 0.2
    /// gives 14 + 2.8 = 16.8, rounded to 17.
    /// </summary>
    public int GetPowerGenerated() {
        List<EntitySystem> effectiveList = GetEffectiveSystemList();
        int powerGenerated = 0;
        for ( int systemIndex = 0; systemIndex < effectiveList.Count; ++systemIndex ) {
            EntitySystem entitySystem = effectiveList[systemIndex];
            if ( entitySystem == null )
                continue;
            powerGenerated += entitySystem.TypeData.BasePowerBalance;
            for ( int moduleIndex = 0; moduleIndex < entitySystem.Modules.Count; ++moduleIndex ) {
                SystemModule module = entitySystem.Modules[moduleIndex];
                if ( module != null && module.PowerBalanceImpact > 0 )
                    powerGenerated += module.GetEffectivePowerGeneration( false );
            }
        }
        float unitScopeStat = GetUnitScopeStat( ModuleEffectType.IncreasePowerGeneration, 0.0f );
        return Mathf.RoundToInt( powerGenerated + powerGenerated * unitScopeStat );
    }

    /// <summary>
    /// Counts only modules with negative PowerBalanceImpact and adds only positive consumption
    /// values. Unlike GetPowerGenerated, it ignores system BasePowerBalance and applies no
    /// unit-scope scaling.
    /// </summary>
    public int GetPowerConsumed() {
        List<EntitySystem> effectiveList = GetEffectiveSystemList();
        int powerConsumed = 0;
        for ( int systemIndex = 0; systemIndex < effectiveList.Count; ++systemIndex ) {
            EntitySystem entitySystem = effectiveList[systemIndex];
            if ( entitySystem == null )
                continue;
            for ( int moduleIndex = 0; moduleIndex < entitySystem.Modules.Count; ++moduleIndex ) {
                SystemModule module = entitySystem.Modules[moduleIndex];
                if ( module != null && module.PowerBalanceImpact < 0 ) {
                    int consumption = module.GetEffectivePowerConsumption( false );
                    if ( consumption > 0 )
                        powerConsumed += consumption;
                }
            }
        }
        return powerConsumed;
    }

    /// <summary>
    /// Passes the chassis MaxHealth as BaseValue so an enhancement that applies to the base value
    /// can grow it. Example: MaxHealth 100 with IncreaseMaxHealth effects summing 20 and no
    /// enhancing stat gives 120.
    /// </summary>
    public int GetEffectiveMaxHealth() {
        int chassisMaxHealth = this.ChassisTypeData.MaxHealth;
        return chassisMaxHealth + Mathf.RoundToInt( this.GetUnitScopeStat( ModuleEffectType.IncreaseMaxHealth, chassisMaxHealth ) );
    }

    /// <summary>
    /// Sums the stat over every non-empty system in this.Systems, never the mission list, plus the
    /// chassis's inherent effects. If the stat names an enhancing stat, that stat is computed by
    /// recursion and multiplies the sum, and optionally BaseValue too. Example: a sum of 20, an
    /// enhancing stat of 0.5 and BaseValue 100 applying to base give 20 × 1.5 + 100 × 0.5 = 80. The
    /// chain of enhancing stat types has to end at None, since each link recurses once.
    /// </summary>
    public float GetUnitScopeStat( ModuleEffectType StatType, float BaseValue = 0f ) {
        ModuleEffectTypeData moduleEffectTypeData = ModuleEffectTypeData.Lookup[( int )StatType];
        // A system-scope stat only logs a warning; the sum is still computed.
        if ( moduleEffectTypeData.IsSystemScopeStat )
            ZenmevelDebugging.ZenmevelDebugLog( "Warning! GetUnitScopeStat called on system-scope stat " + moduleEffectTypeData.Type );
        float systemsTotal = 0.0f;
        for ( int index = 0; index < this.Systems.Count; ++index )
            if ( this.Systems[index] != null )
                systemsTotal += this.Systems[index].GetMutable( false ).GetSumOfAllEffectsOfType( StatType );
        float all = systemsTotal + this.ChassisTypeData.GetSumOfInherentEffectsOfType( StatType );
        if ( moduleEffectTypeData.IsEnhancedByThisExoScopeStat != ModuleEffectType.None ) {
            float enhancingStat = this.GetUnitScopeStat( moduleEffectTypeData.IsEnhancedByThisExoScopeStat, 0.0f );
            float enhanced = all * ( 1f + enhancingStat );
            if ( moduleEffectTypeData.ExoScopeEnhancementAppliesToBaseValueToo )
                enhanced += BaseValue * enhancingStat;
            return enhanced;
        }
        return all;
    }
}
