/*
 * Builds one configuration record per module effect type and keeps them in a static table indexed
 * by the enum's integer value. Initialize constructs the records, fixes the order in which stats
 * with a display delegate are shown, warns when that order and the delegates disagree, and writes
 * a CSV of per-level magnitudes for stats found on parts. Each constructor sets flags, a
 * localization key, an optional delegate that reads the current value from a mutable system, and
 * one of three ways to fill a 25-slot magnitude table in which -1 marks an unused level.
 * GetMagnitudeFromSpendingXLevels reads that table and falls back to the nearest lower defined
 * level. Lookup and ListByDisplayOrder stay empty until Initialize has run.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Data for each module effect type: the effect magnitude per invested item level,
/// how the stat is displayed, and the delegates that read the current value for the system stats display.
/// </summary>
public class ModuleEffectTypeData
{
#region Static

    /// <summary>
    /// Indexed by (int)ModuleEffectType and sized to Length, so every enum value has a slot. Slots
    /// stay null until Initialize fills them.
    /// </summary>
    public static readonly ModuleEffectTypeData[] Lookup = new ModuleEffectTypeData[(int)ModuleEffectType.Length];
    
    /// <summary>
    /// Guards Initialize so that the records, the display list and the CSV are built only once.
    /// </summary>
    static bool HasInitialized;

    /// <summary>
    /// Works in a fixed order: build every record, then the display order, then the cross-checks,
    /// then the CSV. The CSV step reads ListByDisplayOrder, so it must come after the list is
    /// filled.
    /// </summary>
    public static void Initialize()
    {
        if ( HasInitialized ) return;
        // The flag is set before any record is built. If a constructor throws, later calls return
        // at once and leave Lookup partly filled.
        HasInitialized = true;

        // Builds a record for each value from IncreaseAmmoCapacity up to, but not including,
        // Length. Any enum value below IncreaseAmmoCapacity keeps a null slot.
        for ( ModuleEffectType m = ModuleEffectType.IncreaseAmmoCapacity; (int)m < (int)ModuleEffectType.Length; m++ )
            Lookup[(int)m] = new ModuleEffectTypeData( m );

        // Sets the row order of the system stats display and the column order of the CSV. A type
        // is shown only if it appears here.
        List<ModuleEffectType> typeListByDisplayOrder = new List<ModuleEffectType>();
        typeListByDisplayOrder.Add( ModuleEffectType.IncreasePowerGeneration );
        typeListByDisplayOrder.Add( ModuleEffectType.IncreaseAllComputerStats_ExoWide );
        typeListByDisplayOrder.Add( ModuleEffectType.IncreaseAllPropulsionStats_ExoWide );
        typeListByDisplayOrder.Add( ModuleEffectType.IncreaseAllShieldStats_ExoWide );
        typeListByDisplayOrder.Add( ModuleEffectType.IncreaseAttackPower_ExoWide );
        typeListByDisplayOrder.Add( ModuleEffectType.IncreaseMaxHealth );
        typeListByDisplayOrder.Add( ModuleEffectType.IncreaseDamageReduction );
        typeListByDisplayOrder.Add( ModuleEffectType.IncreaseAutohealPerTurn );
        typeListByDisplayOrder.Add( ModuleEffectType.IncreaseMaxStoredStealthTurns );
        typeListByDisplayOrder.Add( ModuleEffectType.IncreaseTrapAvoidanceLevel );
        typeListByDisplayOrder.Add( ModuleEffectType.IncreaseSelfDestructionLevel );
        typeListByDisplayOrder.Add( ModuleEffectType.IncreaseSensorRange );
        typeListByDisplayOrder.Add( ModuleEffectType.IncreaseMaxHackingPoints );
        typeListByDisplayOrder.Add( ModuleEffectType.IncreaseVirusLevel );
        typeListByDisplayOrder.Add( ModuleEffectType.IncreaseMaxSentryTurretPoints );
        typeListByDisplayOrder.Add( ModuleEffectType.IncreaseMaxMineLayerPoints );
        typeListByDisplayOrder.Add( ModuleEffectType.IncreaseAttackPower );
        typeListByDisplayOrder.Add( ModuleEffectType.IncreaseAttackRange );
        typeListByDisplayOrder.Add( ModuleEffectType.IncreaseAreaOfEffect );
        typeListByDisplayOrder.Add( ModuleEffectType.IncreaseAmmoCapacity );
        
        // Warns about a type that has an int or float display delegate but no place in the order,
        // because such a stat would never be shown.
        for ( ModuleEffectType m = ModuleEffectType.IncreaseAmmoCapacity; (int)m < (int)ModuleEffectType.Length; m++ )
        {
            ModuleEffectTypeData entry = Lookup[(int)m];
            if ( entry.SystemStatsValueIntDelegate == null && entry.SystemStatsValueFloatDelegate == null ) continue;
            if ( typeListByDisplayOrder.Contains( entry.Type ) == false )
                ZenmevelDebugging.ZenmevelDebugLog(
                    "Warning! ModuleEffectType." + entry.Type + " has a system-stats-display delegate, but has no defined place in typeListByDisplayOrder!",
                    Verbosity.Displayed );
        }

        // ListByDisplayOrder is appended to only here. The HasInitialized guard keeps it from
        // getting duplicate entries.
        for ( int i = 0; i < typeListByDisplayOrder.Count; i++ )
        {
            ModuleEffectTypeData entry = Lookup[(int)typeListByDisplayOrder[i]];
            ListByDisplayOrder.Add( entry );
            // Warns about the reverse case: a listed type with no delegate gets a display row but
            // has no value to show.
            if ( entry.SystemStatsValueIntDelegate == null && entry.SystemStatsValueFloatDelegate == null )
                ZenmevelDebugging.ZenmevelDebugLog(
                    "Warning! ModuleEffectType." + entry.Type + " has a defined place in typeListByDisplayOrder, but has no system-stats-display delegate!",
                    Verbosity.Displayed );
        }

        // Builds a CSV with one column per displayed part stat and one row per item level.
        ZenmevelCharacterBuffer buffer = new ZenmevelCharacterBuffer();
        buffer.Add( "\"Level\"");
        foreach ( ModuleEffectTypeData entry in ListByDisplayOrder )
        {
            // The header and the rows use the same list and the same filter, so the value columns
            // stay aligned with the names. ReducesSystemPowerUsage is a part stat but is not in
            // the display order, so it gets no column.
            if ( entry.IsStatThatCanBeFoundOnParts == false ) continue;
            else
            {
                buffer.Add( "," );
                // Names may hold a {0} placeholder, and it is written as X in the header.
                buffer.Add( entry.Name.Replace( "{0}", "X" ) );
            }
        }
        // Prints 25 rows, one for each slot of the magnitude table. The row label is level + 1
        // because slot i holds item level i + 1.
        for ( int level = 0; level < 25; level++ )
        {
            buffer.Add( System.Environment.NewLine );
            buffer.Add( level + 1 );
            foreach ( ModuleEffectTypeData entry in ListByDisplayOrder )
            {
                if ( entry.IsStatThatCanBeFoundOnParts == false ) continue;
                else
                {
                    buffer.Add( "," );
                    // Unused levels are printed as -1, exactly as they are stored.
                    buffer.Add( entry.EffectMagnitudeByItemLevelInvestment[level] );
                }
            }
        }

        Configuration.WriteToInfoFile( "BalanceInfo_ModuleEffectType.csv", buffer.ToString() );
    }

    public void PreloadAllImages()
    {
    }
    #endregion

    /// <summary>
    /// LinearStepwise defines a value every N levels. PredefinedValues_Interpolated fills the gaps
    /// between the nonzero anchors set by a case. None leaves every slot at -1.
    /// </summary>
    private enum ItemMagnitudeComputationType { None, LinearStepwise, PredefinedValues_Interpolated }

    public ModuleEffectType Type;
    public string Name;
    
    /// <summary>
    /// Always 25 slots, allocated in the constructor. The CSV rows and the fixed indices 7, 15 and
    /// 24 in the tritile helper rely on that length.
    /// </summary>
    private float[] EffectMagnitudeByItemLevelInvestment; //keyed by ITEM LEVEL - 1. Note: we do not use all levels by default. Some levels will have a -1 value
    public bool DisplayAsWholeNumberInsteadOfPercent;
    public string SystemStatsLocaKey;
    /// <summary>
    /// Across the constructor cases, a type gets the int delegate, the float delegate, or neither,
    /// and never both. Initialize treats either one as a display row.
    /// </summary>
    public EntitySystem.HelperDelegate_GetIntValueFromMutable SystemStatsValueIntDelegate;
    public EntitySystem.HelperDelegate_GetFloatValueFromMutable SystemStatsValueFloatDelegate;
    public bool SystemStatsShowIncreaseInRed;

    /// <summary>
    /// Set for exactly the types that get the shared unit-scope int delegate after the switch.
    /// </summary>
    public bool SystemStatsLineDrawsInOverallExoStats;

    /// <summary>
    /// Defaults to true. It is cleared only for the shield, propulsion and computer exo-wide stats,
    /// and not for the exo-wide attack power stat.
    /// </summary>
    public bool StatDrawsInPartComparisonBlock;

    /// <summary>
    /// These three flags are only set here. IsSystemScopeStat is true for attack power, ammo,
    /// range, area of effect and system power usage. IsStatWithNonEffectBase is true for those same
    /// types minus power usage, plus max health and power generation.
    /// </summary>
    public bool IsIntStat;
    public bool IsStatWithNonEffectBase;
    public bool IsSystemScopeStat;

    /// <summary>
    /// For a unit-scope stat, if an exo-wide-bonus stat increases it, what are we looking for?
    /// That exo-wide-bonus stat that we're looking for, if found, will further modify our value at load.
    /// </summary>
    public ModuleEffectType IsEnhancedByThisExoScopeStat;
    /// <summary>
    /// Combines with IsEnhancedByThisExoScopeStat. If an exo-wide bonus is applied, does it apply
    /// to the already-sum-calculated value of the stat, or does it merely increase the module?
    /// This is essentially a tool to create a blended stat, combining some scopes (exo and unit)
    /// </summary>
    public bool ExoScopeEnhancementAppliesToBaseValueToo;
    /// <summary>
    /// Set only by IncreaseDamageReduction. GetMagnitudeFromSpendingXLevels scales that type's
    /// value by the world difficulty multiplier.
    /// </summary>
    public bool GetsDifficultyBasedMultiplier;
    /// <summary>
    /// Controls which types get a column in the balance CSV. It is set by every case that defines a
    /// magnitude model.
    /// </summary>
    public bool IsStatThatCanBeFoundOnParts;
    public bool IsDeprecated;
    
    /// <summary>
    /// Sets defaults first, then applies per-type settings in the switch. After that it attaches a
    /// shared display delegate if one was chosen, fills the magnitude table, and finally reads the
    /// localized name.
    /// </summary>
    public ModuleEffectTypeData( ModuleEffectType Type )
    {
        this.Type = Type;
        // All slots start at 0, and the interpolation pass depends on this because it treats 0 as
        // "not set".
        EffectMagnitudeByItemLevelInvestment = new float[25];
        DisplayAsWholeNumberInsteadOfPercent = false;
        SystemStatsLocaKey = null;
        SystemStatsValueIntDelegate = null;
        SystemStatsValueFloatDelegate = null;
        SystemStatsShowIncreaseInRed = false;
        SystemStatsLineDrawsInOverallExoStats = false;
        StatDrawsInPartComparisonBlock = true;
        IsIntStat = false;
        IsStatWithNonEffectBase = false;
        IsSystemScopeStat = false;
        IsEnhancedByThisExoScopeStat = ModuleEffectType.None;
        ExoScopeEnhancementAppliesToBaseValueToo = false;
        GetsDifficultyBasedMultiplier = false;
        IsStatThatCanBeFoundOnParts = false;
        IsDeprecated = false;

        // These locals default to None with no step, and None turns every slot into -1. A step of
        // 1 is used unless a case raises it.
        ItemMagnitudeComputationType itemMagnitudeConversionType = ItemMagnitudeComputationType.None;
        float stepwiseStartValue = -1.0f;
        int numberOfLevelsUntilLinearStepwiseIncrease = -1;
        int additionalValueOfStatAtLinearStepwiseIncrease = 1;
        
        // Set inside the switch to choose which shared delegate is built after it. The delegates
        // read Type, so they can only be built once the case is known.
        bool isSpecialCaseOptions2 = false;
        bool isSpecialCaseOptions3 = false;
        bool isSpecialCaseOptions4 = false;

        // Any type whose name starts with "Deprecated" returns here. Its table stays all zeros and
        // its Name stays null.
        IsDeprecated = Type.ToString().StartsWith( "Deprecated" );
        if ( IsDeprecated )
            return;

        switch ( this.Type )
        {
            default:
                // Adding an enum value without a case, or without the Deprecated prefix, makes
                // Initialize throw at this point.
                throw new System.Exception( "ModuleEffectTypeData.ctor: no switch case defined for ModuleEffectType '" + Type + "'!" );
            // Like deprecated types, these return before the table and Name are filled.
            case ModuleEffectType.None:
            case ModuleEffectType.Length:
                return;
            
            case ModuleEffectType.IncreaseAttackPower:
                IsStatThatCanBeFoundOnParts = true;
                IsSystemScopeStat = true;
                IsIntStat = false;
                IsStatWithNonEffectBase = true;
                IsEnhancedByThisExoScopeStat = ModuleEffectType.IncreaseAttackPower_ExoWide;
                // With base 0.10 and max 1.00, the tritile helper gives 0.25 at index 7, 0.55 at
                // index 15 and 1.00 at index 24, with no rounding.
                itemMagnitudeConversionType = Helper_SetPredefinedInterpolatedByTritileModel( 0.10f, 1.00f, false);
                
                SystemStatsLocaKey = "SystemStats_AttackPower";
                SystemStatsValueIntDelegate = (Mutable) =>
                {
                    return Mutable.GetEffectiveAttackPower();
                };
            break;

            case ModuleEffectType.IncreaseAmmoCapacity:
                IsStatThatCanBeFoundOnParts = true;
                IsSystemScopeStat = true;
                IsIntStat = false;
                IsStatWithNonEffectBase = true;
                itemMagnitudeConversionType = Helper_SetPredefinedInterpolatedByTritileModel( 0.15f, 1.50f, false);

                SystemStatsLocaKey = "SystemStats_MaxAmmo";
                SystemStatsValueIntDelegate = (Mutable) =>
                {
                    return Mutable.GetEffectiveMaxAmmo();
                };
                break;                

            case ModuleEffectType.IncreaseAttackRange:
                IsStatThatCanBeFoundOnParts = true;
                IsSystemScopeStat = true;
                IsIntStat = true;
                IsStatWithNonEffectBase = true;
                // Start 1 and a step every 4 levels: index 0 is 1, index 4 is 2, and so on up to
                // index 24, which is 7. All other slots are -1.
                itemMagnitudeConversionType = ItemMagnitudeComputationType.LinearStepwise;
                stepwiseStartValue = 1;
                numberOfLevelsUntilLinearStepwiseIncrease = 4; 
                DisplayAsWholeNumberInsteadOfPercent = true;

                SystemStatsLocaKey = "SystemStats_AttackRange";
                SystemStatsValueIntDelegate = (Mutable) =>
                {
                    return Mutable.GetEffectiveAttackRange();
                };
                break;

            case ModuleEffectType.IncreaseAreaOfEffect:
                IsStatThatCanBeFoundOnParts = true;
                IsSystemScopeStat = true;
                IsIntStat = false;
                IsStatWithNonEffectBase = true;
                itemMagnitudeConversionType = ItemMagnitudeComputationType.PredefinedValues_Interpolated;
                // Only slots 0 and 24 are anchors, so the interpolation pass fills slots 1 to 23
                // in a straight line from 0.25 to 0.75.
                EffectMagnitudeByItemLevelInvestment[0] = 0.25f;
                EffectMagnitudeByItemLevelInvestment[24] = 0.75f;

                SystemStatsLocaKey = "SystemStats_SplashDamageRadius";
                SystemStatsValueIntDelegate = (Mutable) =>
                {
                    return Mutable.GetEffectiveSplashDamageRadius();
                };
                break;
                
            case ModuleEffectType.IncreaseMaxStoredStealthTurns:
                IsStatThatCanBeFoundOnParts = true;
                IsSystemScopeStat = false;
                IsIntStat = true;
                IsEnhancedByThisExoScopeStat = ModuleEffectType.IncreaseAllPropulsionStats_ExoWide;
                itemMagnitudeConversionType = ItemMagnitudeComputationType.LinearStepwise;
                // Start 3 and a step every 3 levels gives 3 at index 0, 4 at index 3, and so on up
                // to 11 at index 24.
                stepwiseStartValue = 3;
                numberOfLevelsUntilLinearStepwiseIncrease = 3;
                DisplayAsWholeNumberInsteadOfPercent = true;

                SystemStatsLineDrawsInOverallExoStats = true;
                SystemStatsLocaKey = "SystemStats_StealthCapacityTotal";
                isSpecialCaseOptions3 = true;
                break;

            case ModuleEffectType.IncreaseTrapAvoidanceLevel:
                IsStatThatCanBeFoundOnParts = true;
                IsSystemScopeStat = false;
                IsIntStat = true;
                IsEnhancedByThisExoScopeStat = ModuleEffectType.IncreaseAllPropulsionStats_ExoWide;
                itemMagnitudeConversionType = ItemMagnitudeComputationType.LinearStepwise;
                stepwiseStartValue = 1;
                numberOfLevelsUntilLinearStepwiseIncrease = 3;
                DisplayAsWholeNumberInsteadOfPercent = true;

                SystemStatsLineDrawsInOverallExoStats = true;
                SystemStatsLocaKey = "SystemStats_TrapAvoidanceLevelTotal";
                isSpecialCaseOptions3 = true;
                break;
                
            case ModuleEffectType.IncreaseSelfDestructionLevel:
                IsStatThatCanBeFoundOnParts = true;
                IsSystemScopeStat = false;
                IsIntStat = true;
                IsEnhancedByThisExoScopeStat = ModuleEffectType.IncreaseAllPropulsionStats_ExoWide;
                DisplayAsWholeNumberInsteadOfPercent = true;
                // The tritile model with rounding spreads the value from 50 to 2000 across the 25
                // levels.
                itemMagnitudeConversionType = Helper_SetPredefinedInterpolatedByTritileModel(50f,2000f,true);
                
                SystemStatsLineDrawsInOverallExoStats = true;
                SystemStatsLocaKey = "SystemStats_SelfDestructionLevelTotal";
                isSpecialCaseOptions3 = true;
                break;

            case ModuleEffectType.IncreaseSensorRange:
                IsStatThatCanBeFoundOnParts = true;
                IsSystemScopeStat = false;
                IsIntStat = true;
                IsEnhancedByThisExoScopeStat = ModuleEffectType.IncreaseAllComputerStats_ExoWide;
                // Unlike most computer stats, the exo-wide bonus here also applies to the already
                // summed value, not only to the module's part of it.
                ExoScopeEnhancementAppliesToBaseValueToo = true;
                itemMagnitudeConversionType = ItemMagnitudeComputationType.LinearStepwise;
                stepwiseStartValue = 1;
                numberOfLevelsUntilLinearStepwiseIncrease = 4;
                DisplayAsWholeNumberInsteadOfPercent = true;

                SystemStatsLineDrawsInOverallExoStats = true;
                SystemStatsLocaKey = "SystemStats_SensorRange";
                isSpecialCaseOptions3 = true;
                break;

            case ModuleEffectType.IncreaseMaxHackingPoints:
                IsStatThatCanBeFoundOnParts = true;
                IsSystemScopeStat = false;
                IsIntStat = true;
                IsEnhancedByThisExoScopeStat = ModuleEffectType.IncreaseAllComputerStats_ExoWide;
                itemMagnitudeConversionType = ItemMagnitudeComputationType.LinearStepwise;
                stepwiseStartValue = 3;
                // A step every level means every slot is defined, rising by 1 from 3 at index 0 to
                // 27 at index 24.
                numberOfLevelsUntilLinearStepwiseIncrease = 1;
                DisplayAsWholeNumberInsteadOfPercent = true;

                SystemStatsLineDrawsInOverallExoStats = true;
                SystemStatsLocaKey = "SystemStats_HackingCapacityTotal";
                isSpecialCaseOptions3 = true;
                break;
                
            case ModuleEffectType.IncreaseVirusLevel:
                IsStatThatCanBeFoundOnParts = true;
                IsSystemScopeStat = false;
                IsIntStat = true;
                IsEnhancedByThisExoScopeStat = ModuleEffectType.IncreaseAllComputerStats_ExoWide;
                DisplayAsWholeNumberInsteadOfPercent = true;
                itemMagnitudeConversionType = Helper_SetPredefinedInterpolatedByTritileModel(15f,150f,true);
                
                SystemStatsLineDrawsInOverallExoStats = true;
                SystemStatsLocaKey = "SystemStats_VirusLevelTotal";
                isSpecialCaseOptions3 = true;
                break;
                
            case ModuleEffectType.IncreaseMaxSentryTurretPoints:
                IsStatThatCanBeFoundOnParts = true;
                IsSystemScopeStat = false;
                IsIntStat = true;
                IsEnhancedByThisExoScopeStat = ModuleEffectType.IncreaseAllComputerStats_ExoWide;
                itemMagnitudeConversionType = ItemMagnitudeComputationType.LinearStepwise;
                stepwiseStartValue = 2;
                numberOfLevelsUntilLinearStepwiseIncrease = 1;
                DisplayAsWholeNumberInsteadOfPercent = true;

                SystemStatsLineDrawsInOverallExoStats = true;
                SystemStatsLocaKey = "SystemStats_SentryTurretCapacityTotal";
                isSpecialCaseOptions3 = true;
                break;
                
            case ModuleEffectType.IncreaseMaxMineLayerPoints:
                IsStatThatCanBeFoundOnParts = true;
                IsSystemScopeStat = false;
                IsIntStat = true;
                IsEnhancedByThisExoScopeStat = ModuleEffectType.IncreaseAllComputerStats_ExoWide;
                itemMagnitudeConversionType = ItemMagnitudeComputationType.LinearStepwise;
                stepwiseStartValue = 4;
                numberOfLevelsUntilLinearStepwiseIncrease = 1;
                // A step of 2 every level gives 4, 6, 8 and so on, up to 52 at index 24.
                additionalValueOfStatAtLinearStepwiseIncrease = 2;
                DisplayAsWholeNumberInsteadOfPercent = true;

                SystemStatsLineDrawsInOverallExoStats = true;
                SystemStatsLocaKey = "SystemStats_MineCapacityTotal";
                isSpecialCaseOptions3 = true;
                break;

            case ModuleEffectType.IncreaseMaxHealth:
                IsStatThatCanBeFoundOnParts = true;
                IsSystemScopeStat = false;
                IsIntStat = true;
                IsStatWithNonEffectBase = true;
                IsEnhancedByThisExoScopeStat = ModuleEffectType.IncreaseAllShieldStats_ExoWide;
                ExoScopeEnhancementAppliesToBaseValueToo = true;
                DisplayAsWholeNumberInsteadOfPercent = true;
                itemMagnitudeConversionType = Helper_SetPredefinedInterpolatedByTritileModel(25f,500f,true);

                SystemStatsLocaKey = "SystemStats_MaxHealth";
                SystemStatsValueIntDelegate = (Mutable) =>
                {
                    // Takes the parent entity's computed max health if there is one. Otherwise it
                    // uses the parent exo's effective max health, and 0 if neither exists.
                    if ( Mutable.System.ParentEntity != null )
                        return Mutable.System.ParentEntity.GetMutable( Mutable.IsForAI ).CalculateMaxHealth();
                    else
                    {
                        ExoPod pod = Mutable.System.GetParentExo();
                        if ( pod != null )
                            return pod.GetEffectiveMaxHealth();
                        else
                            return 0;
                    }
                };
                break;

            case ModuleEffectType.IncreaseAutohealPerTurn:
                IsStatThatCanBeFoundOnParts = true;
                IsSystemScopeStat = false;
                IsIntStat = true;
                IsEnhancedByThisExoScopeStat = ModuleEffectType.IncreaseAllShieldStats_ExoWide;
                DisplayAsWholeNumberInsteadOfPercent = true;
                itemMagnitudeConversionType = Helper_SetPredefinedInterpolatedByTritileModel(10f,220f,true);

                SystemStatsLineDrawsInOverallExoStats = true;
                SystemStatsLocaKey = "SystemStats_Autoheal";
                isSpecialCaseOptions3 = true;
                break;
                
            case ModuleEffectType.IncreaseDamageReduction:
                IsStatThatCanBeFoundOnParts = true;
                IsSystemScopeStat = false;
                IsIntStat = true;
                IsEnhancedByThisExoScopeStat = ModuleEffectType.IncreaseAllShieldStats_ExoWide;
                DisplayAsWholeNumberInsteadOfPercent = true;
                // This is the only type whose magnitude is scaled by difficulty when it is read.
                GetsDifficultyBasedMultiplier = true;
                itemMagnitudeConversionType = Helper_SetPredefinedInterpolatedByTritileModel(3f,50f,true);

                SystemStatsLineDrawsInOverallExoStats = true;
                SystemStatsLocaKey = "SystemStats_DamageReduction";
                isSpecialCaseOptions3 = true;
                break;

            // This type has no loca key or delegate, so it appears neither in the display list nor
            // in the CSV. Its values run from 2 to 50 in steps of 2.
            case ModuleEffectType.ReducesSystemPowerUsage:
                IsStatThatCanBeFoundOnParts = true;
                IsSystemScopeStat = true;
                IsIntStat = true;
                itemMagnitudeConversionType = ItemMagnitudeComputationType.LinearStepwise;
                stepwiseStartValue = 2;
                numberOfLevelsUntilLinearStepwiseIncrease = 1;
                additionalValueOfStatAtLinearStepwiseIncrease = 2;
                DisplayAsWholeNumberInsteadOfPercent = true;
                break;

            case ModuleEffectType.IncreasePowerGeneration:
                IsStatThatCanBeFoundOnParts = true;
                IsSystemScopeStat = false;
                IsIntStat = false;
                IsStatWithNonEffectBase = true;
                itemMagnitudeConversionType = ItemMagnitudeComputationType.PredefinedValues_Interpolated;
                EffectMagnitudeByItemLevelInvestment[0] = .12f;
                EffectMagnitudeByItemLevelInvestment[24] = .6f;
                
                SystemStatsLocaKey = "SystemStats_PowerGeneration";
                SystemStatsValueIntDelegate = (Mutable) =>
                {
                    ExoPod pod = Mutable.System.GetParentExo();
                    if ( pod != null )
                        return Mathf.RoundToInt( pod.GetPowerGenerated() - pod.GetPowerConsumed() );
                    else
                        return 0;
                };
                break;
                
            case ModuleEffectType.IncreaseAttackPower_ExoWide:
                IsStatThatCanBeFoundOnParts = true;
                IsSystemScopeStat = false;
                IsIntStat = false;
                itemMagnitudeConversionType = ItemMagnitudeComputationType.PredefinedValues_Interpolated;
                EffectMagnitudeByItemLevelInvestment[0] = .06f;
                EffectMagnitudeByItemLevelInvestment[24] = .3f;

                SystemStatsLocaKey = "SystemStats_ExoWideAttackPowerIncrease";
                // Exo-wide stats are fractional, so they take the float delegate instead of an int
                // one.
                isSpecialCaseOptions4 = true;
                break;
            
            case ModuleEffectType.IncreaseAllShieldStats_ExoWide:
                IsStatThatCanBeFoundOnParts = true;
                IsSystemScopeStat = false;
                IsIntStat = false;
                itemMagnitudeConversionType = ItemMagnitudeComputationType.PredefinedValues_Interpolated;
                EffectMagnitudeByItemLevelInvestment[0] = .06f;
                EffectMagnitudeByItemLevelInvestment[24] = .3f;
                
                SystemStatsLocaKey = "SystemStats_ExoWideShieldStatsIncrease";
                isSpecialCaseOptions4 = true;
                StatDrawsInPartComparisonBlock = false;
                break;
                
            case ModuleEffectType.IncreaseAllPropulsionStats_ExoWide:
                IsStatThatCanBeFoundOnParts = true;
                IsSystemScopeStat = false;
                IsIntStat = false;
                itemMagnitudeConversionType = ItemMagnitudeComputationType.PredefinedValues_Interpolated;
                EffectMagnitudeByItemLevelInvestment[0] = .12f;
                EffectMagnitudeByItemLevelInvestment[24] = .6f;
                
                SystemStatsLocaKey = "SystemStats_ExoWidePropulsionStatsIncrease";
                isSpecialCaseOptions4 = true;
                StatDrawsInPartComparisonBlock = false;
                break;
                
            case ModuleEffectType.IncreaseAllComputerStats_ExoWide:
                IsStatThatCanBeFoundOnParts = true;
                IsSystemScopeStat = false;
                IsIntStat = false;
                itemMagnitudeConversionType = ItemMagnitudeComputationType.PredefinedValues_Interpolated;
                EffectMagnitudeByItemLevelInvestment[0] = .07f;
                EffectMagnitudeByItemLevelInvestment[24] = .35f;
                
                SystemStatsLocaKey = "SystemStats_ExoWideComputerStatsIncrease";
                isSpecialCaseOptions4 = true;
                StatDrawsInPartComparisonBlock = false;
                break;
            
            // These types have no magnitude model, so their table becomes all -1, and
            // GetMagnitudeFromSpendingXLevels returns 0 for them.
            case ModuleEffectType.AOEType_Diagonal:
            case ModuleEffectType.AOEType_Line:
            case ModuleEffectType.AOEType_Radial:
                break;
            case ModuleEffectType.MissesEveryXShots:
                IsSystemScopeStat = false;
                IsIntStat = true;
                DisplayAsWholeNumberInsteadOfPercent = true;
                break;
            case ModuleEffectType.RobotOnly_ExtraActions:
                IsSystemScopeStat = false;
                IsIntStat = true;
                DisplayAsWholeNumberInsteadOfPercent = true;
                break;
            case ModuleEffectType.RobotOnly_InvisibleMoreThanXDistanceFromExo:
                IsSystemScopeStat = false;
                IsIntStat = true;
                DisplayAsWholeNumberInsteadOfPercent = true;
                break;
            case ModuleEffectType.AttackDisabled:
                IsSystemScopeStat = false;
                IsIntStat = true;
                DisplayAsWholeNumberInsteadOfPercent = true;
                break;
            case ModuleEffectType.MovementDisabled:
                IsSystemScopeStat = false;
                IsIntStat = true;
                DisplayAsWholeNumberInsteadOfPercent = true;
                break;
            case ModuleEffectType.IncreaseAlertCausingRange:
                IsSystemScopeStat = false;
                IsIntStat = true;
                DisplayAsWholeNumberInsteadOfPercent = true;
                break;
            case ModuleEffectType.IncreaseAttackPowerCumulative:
                IsSystemScopeStat = false;
                IsIntStat = false;
                break;
        }

        // This is an else-if chain, so at most one shared delegate is attached. Each one captures
        // the constructor's Type argument.
        if ( isSpecialCaseOptions2 )
        {
            SystemStatsValueIntDelegate = (Mutable) =>
            {
                return Mathf.RoundToInt( Mutable.GetSumOfAllEffectsOfType( Type ) );
            };
        }
        else if ( isSpecialCaseOptions3 )
        {
            // Uses the parent entity's mutable data, chosen by the IsForAI flag, when there is a
            // parent entity. Otherwise it reads the parent exo's unit-scope stat and rounds it,
            // and returns 0 if there is no exo.
            SystemStatsValueIntDelegate = (Mutable) =>
            {
                if ( Mutable.System.ParentEntity != null )
                {
                    AIMutableGameEntityData data = Mutable.System.ParentEntity.GetMutable( Mutable.IsForAI );
                    return data.GetUnitScopeStatInt( Type );
                }
                else
                {
                    ExoPod pod = Mutable.System.GetParentExo();
                    if ( pod != null )
                        return Mathf.RoundToInt( pod.GetUnitScopeStat( Type ) );
                    else
                        return 0;
                }
            };
        }
        else if ( isSpecialCaseOptions4 )
        {
            // Follows the same path as the int variant but leaves the exo value unrounded.
            SystemStatsValueFloatDelegate = (Mutable) =>
            {
                if ( Mutable.System.ParentEntity != null )
                {
                    AIMutableGameEntityData data = Mutable.System.ParentEntity.GetMutable( Mutable.IsForAI );
                    return data.GetUnitScopeStatFloat( Type );
                }
                else
                {
                    ExoPod pod = Mutable.System.GetParentExo();
                    if ( pod != null )
                        return pod.GetUnitScopeStat( Type );
                    else
                        return 0f;
                }
            };
        }

        switch( itemMagnitudeConversionType )
        {
        case ItemMagnitudeComputationType.LinearStepwise:
            // With a step of 0 or less, this breaks before the -1 fill, so the table stays all
            // zeros.
            if ( numberOfLevelsUntilLinearStepwiseIncrease <= 0 )
            {
                ZenmevelDebugging.ZenmevelDebugLog("ModuleEffectTypeData::ctor: Error! Unable to compute magnitudes for " + Type + " because conversion type is " + itemMagnitudeConversionType+" and NumberOfLevelsBetweenLinearStepwiseIncrease is <= 0" );
                break;
            }
            for ( int i = 0; i < EffectMagnitudeByItemLevelInvestment.Length; i++ )
                EffectMagnitudeByItemLevelInvestment[i] = -1;
            // Because i is always a multiple of the step, the integer division is exact. For the
            // mine layer stat at i = 3: 4 + 3*2/1 = 10.
            for ( int i = 0; i < EffectMagnitudeByItemLevelInvestment.Length; i+= numberOfLevelsUntilLinearStepwiseIncrease )
                EffectMagnitudeByItemLevelInvestment[i] = stepwiseStartValue + i * additionalValueOfStatAtLinearStepwiseIncrease / numberOfLevelsUntilLinearStepwiseIncrease;
            break;
        case ItemMagnitudeComputationType.PredefinedValues_Interpolated:
            // athG is the index of the last anchor found. It starts at -1, so the first anchor
            // interpolates up from an implied 0 just before slot 0.
            int athG = -1;
            float priorValue = -1.0f;
            for ( int i = 0; i < EffectMagnitudeByItemLevelInvestment.Length; i++ )
            {
                float athValue = EffectMagnitudeByItemLevelInvestment[i];
                // A zero slot is not an anchor, so a real magnitude of 0 cannot be stored through
                // this path.
                if ( athValue == 0 )
                    EffectMagnitudeByItemLevelInvestment[i] = -1;
                else
                {
                    if ( priorValue < 0 )
                        priorValue = 0;
                    float valueDif = athValue - priorValue;
                    // If the first anchor sits at index k, indexDif is k+1. Slots 0 to k-1 then
                    // ramp up from athValue/(k+1). An anchor at slot 0 fills nothing.
                    int indexDif = i - athG;
                    if ( indexDif > 0 )
                    {
                        // For area of effect at i = 24: (0.75 - 0.25) / 24 is about 0.0208 per
                        // level. Slot 23 gets about 0.729 and slot 1 about 0.271.
                        float valueIncrement = valueDif / (float)indexDif;
                        float curValue = athValue;
                        // Walks backwards from the anchor, overwriting the -1 slots between the
                        // previous anchor and this one.
                        for ( int j = 1; j < indexDif; j++ )
                        {
                            int nextIndex = i - j;
                            if ( nextIndex < 0 )
                            {
                                ZenmevelDebugging.ZenmevelDebugLog( "We tried to have too many " + Type + " items!", Verbosity.Displayed );
                                break;
                            }
                            // Each write also becomes the starting point for the next step down.
                            curValue = EffectMagnitudeByItemLevelInvestment[i-j] = curValue - valueIncrement;
                        }
                    }
                    // The current anchor becomes the new start point. Anchors next to each other
                    // give an indexDif of 1 and keep their values.
                    priorValue = athValue;
                    athG = i;
                }
            }
            break;
        default:
            // With no model, every level is undefined.
            for ( int i = 0; i < EffectMagnitudeByItemLevelInvestment.Length; i++ )
                EffectMagnitudeByItemLevelInvestment[i] = -1;
            break;
        }

        // Skipped by deprecated types and by None and Length, which return earlier.
        Name = Language.Current.GetValue( "ModuleEffect_Name_" + Type );
    }
    
    /// <summary>
    /// Fills all 25 slots as three straight segments. Index 7 reaches base + range/6, index 15
    /// reaches base + range/2, and index 24 reaches max. The slopes per level are range/42,
    /// range/24 and range/18, so the gain per level grows in the later segments.
    /// </summary>
    private ItemMagnitudeComputationType Helper_SetPredefinedInterpolatedByTritileModel( float baseValue, float maxValue, bool roundToWholeNumbers )
    {
        float effectSubrange = maxValue - baseValue;
        float effectValueThreeConsideredRange = baseValue + (effectSubrange/6);
        float effectValueNineConsideredRange = baseValue + (effectSubrange/2);
        float effectValueTwentyFive = baseValue + effectSubrange;
        int indexSeven = 7;
        int indexFifteen = 15;
        int indexTwentyFour = 24;
        
        float _normal_OneThirdIncrement = (effectValueThreeConsideredRange-baseValue) / indexSeven;
        float incrementPerIndex_PostOneThird = (effectValueNineConsideredRange-effectValueThreeConsideredRange) / (indexFifteen-indexSeven);
        float incrementPerIndex_Post69 = (effectValueTwentyFive-effectValueNineConsideredRange) / (indexTwentyFour-indexFifteen);

        int index;
        float iterativeValue;
        for ( index = 0; index <= indexSeven; ++index )
        {
            iterativeValue = index;
            EffectMagnitudeByItemLevelInvestment[index] = baseValue + (iterativeValue*_normal_OneThirdIncrement);
        }
        for ( index = indexSeven + 1; index <= indexFifteen; ++index )
        {
            iterativeValue = index - indexSeven;
            EffectMagnitudeByItemLevelInvestment[index] = effectValueThreeConsideredRange + (iterativeValue*incrementPerIndex_PostOneThird);
        }
        for ( index = indexFifteen + 1; index <= indexTwentyFour; ++index )
        {
            iterativeValue = index - indexFifteen;
            EffectMagnitudeByItemLevelInvestment[index] = effectValueNineConsideredRange + (iterativeValue*incrementPerIndex_Post69);
        }

        // Rounds every slot. Mathf.RoundToInt sends exact .5 values to the even neighbour.
        if ( roundToWholeNumbers )
        {
            for ( index = 0; index < EffectMagnitudeByItemLevelInvestment.Length; index++ )
                EffectMagnitudeByItemLevelInvestment[index] = Mathf.RoundToInt( EffectMagnitudeByItemLevelInvestment[index] );
        }
        // Returning this model sends the table through the interpolation pass. Because every slot
        // is nonzero, each one is an anchor and no value changes.
        return ItemMagnitudeComputationType.PredefinedValues_Interpolated;
    }

    /// <summary>
    /// Returns the total magnitude provided for LevelsToSpend, searching backwards from that level to the nearest level that defines a value.
    /// ActualLevelsSpent is the level at which that value was found; if LevelsToSpend is below 1 or no value is found, 0 is returned for both.
    /// </summary>
    public float GetMagnitudeFromSpendingXLevels( int LevelsToSpend, out int ActualLevelsSpent )
    {
        // Slot i holds item level i + 1. A request of 0 levels or fewer returns 0 at once.
        int investmentIndex = LevelsToSpend - 1;
        if ( investmentIndex < 0 )
        {
            ActualLevelsSpent = 0;
            return 0;
        }

        // Requests above 25 levels are clamped to the last slot. For example, 30 reads slot 24.
        if ( investmentIndex >= EffectMagnitudeByItemLevelInvestment.Length )
            investmentIndex = EffectMagnitudeByItemLevelInvestment.Length-1;
        
        //search backwards until we find a value
        while ( investmentIndex >= 0 )
        {
            float currentValue = EffectMagnitudeByItemLevelInvestment[ investmentIndex ];
            // Skips unused levels. For attack range, asking for 6 levels skips slot 5 and returns
            // 2 from slot 4, with ActualLevelsSpent set to 5.
            if ( currentValue < 0 )
            {
                investmentIndex--;
                continue;
            }

            ActualLevelsSpent = investmentIndex + 1;
            // The multiplier is applied after the slot is found, so ActualLevelsSpent is not
            // affected. This path needs World.Instance.
            if ( GetsDifficultyBasedMultiplier )
                currentValue *= World.Instance.Difficulty.HealthMagnitudeDependentEffectMultiplier;
            return currentValue;
        }

        //if we get here, we found no value
        ActualLevelsSpent = 0;
        return 0;
    }

    /// <summary>
    /// Filled once by Initialize in display order. It holds the listed types, each of which is
    /// expected to carry a display delegate.
    /// </summary>
    public static readonly List<ModuleEffectTypeData> ListByDisplayOrder = new List<ModuleEffectTypeData>();
}
