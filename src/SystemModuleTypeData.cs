/*
 * Builds a static table with one SystemModuleTypeData per SystemModuleType value and fills it
 * through Initialize. Each constructor maps a type to its category flags, its family base type, a
 * list of fixed effects with their share of the level budget, an optional power generator rating,
 * and two weighted bags of prefixes and suffixes. It then checks that the budget shares add up for
 * each system category and reports any mismatch without stopping. Last, it loads text keyed by the
 * family base and an icon keyed by the exact type. The affix helpers read Category, so each branch
 * sets Category before calling them, and AddPrefix and AddSuffix read
 * ModulePrefixOrSuffixTypeData.Lookup, which must be filled before Initialize runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Each instance describes one SystemModuleType, and callers normally reach it through
/// Lookup[(int)type] after Initialize has run. The constructor does all the setup, so an instance
/// is complete once its constructor returns, and nothing in the class changes it afterwards.
/// </summary>
public class SystemModuleTypeData
{
    /// <summary>
    /// Indexed by (int)SystemModuleType and sized by the Length sentinel, so every enum value below
    /// Length has a slot. Slots stay null until Initialize runs. Initialize starts at
    /// AuxiliaryMultiStorage, so any enum value ordered before it keeps a null slot; callers must
    /// not assume every index holds an instance.
    /// </summary>
    public static SystemModuleTypeData[] Lookup = new SystemModuleTypeData[(int)SystemModuleType.Length];

    /// <summary>
    /// Makes Initialize run its build at most once. It is set before the build loop starts, so a
    /// second call returns at once even if the first call stopped with an exception partway through
    /// and left later slots null.
    /// </summary>
    private static bool HasInitialized = false;

    /// <summary>
    /// The exact variant, for example LaserScope3. The icon path is built from this value, so each
    /// variant can have its own image file.
    /// </summary>
    public SystemModuleType Type;
    /// <summary>
    /// Starts equal to Type, and each family branch overwrites it with the family's first member.
    /// All variants of a family then compare equal here: LaserScope2, LaserScope3 and LaserScope4
    /// all hold LaserScope. The budget-share rule in the AlwaysPresentEffects summary relies on
    /// this grouping.
    /// </summary>
    public SystemModuleType TypeForVarietyComparisons;

    /// <summary>
    /// Bit flags, since several branches OR categories together. PowerAdapter sets four flags, and
    /// PowerAmplifier and AuxiliaryCoolantTank set five. The non-weapon affix helper tests this
    /// with ==, so a combined value never matches a single-flag test there.
    /// </summary>
    public SystemModuleCategory Category;

    /// <summary>
    /// Looked up from the family base, not the exact variant, so LaserScope and LaserScope4 get the
    /// same name. It stays null when the constructor returns early for a deprecated type, None or
    /// Length.
    /// </summary>
    public string Name;
    /// <summary>
    /// Uses the same family-base key scheme as Name, so every variant of a family shares one
    /// description. It stays null on the early-return paths.
    /// </summary>
    public string Description;

    /// <summary>
    /// Loaded for the exact Type, unlike Name and Description, so variants can look different while
    /// sharing text. It is null for types that returned early, which is why PreloadAllImages checks
    /// it.
    /// </summary>
    public GameImage Icon;

    /// <summary>
    /// The sum of all of these values for an EntitySystem of a specific category, across all modules with the same TypeForVarietyComparisons,
    /// Must be exactly 1f -- otherwise, tweaking upwards by 5%, then tweaking all of that system's variantspuulled from the same TypeForVarietyComparisons downwards by 5%, will actually have an effect
    /// </summary>
    public readonly List<ModuleEffectTemplate> AlwaysPresentEffects = new List<ModuleEffectTemplate>();

    /// <summary>
    /// Stays 1f for families focused on one stat. Families whose effects are bound to several
    /// system categories raise it: EmitterMatrix and MagneticContainmentChamber (two bound effects
    /// each) set 2f, and PowerAmplifier and AuxiliaryCoolantTank (five bound effects each) set 5f.
    /// This class does not read it again after setting it.
    /// </summary>
    public float OverallEffectBudgetMultiplier = 1f;

    /// <summary>
    /// Zero means the type is not a generator. Any value above zero exempts the type from the
    /// budget-share check in the constructor. AuxiliaryReactor, SlaveReactor, Capacitor and
    /// PowerAdapter set it. The base variants of AuxiliaryReactor, SlaveReactor and Capacitor add
    /// no effects at all, so their whole value lies here.
    /// </summary>
    public float PowerGeneratorQuality = 0f;

    /// <summary>
    /// Weighted draw bags filled by AddPrefix and AddSuffix. In every group the helpers add the
    /// minor affix at twice the weight of the major one. The sizes of these bags drive
    /// GetDistinctNumberOfPrefixSuffixCombinations.
    /// </summary>
    public readonly ZenmevelRandomDrawBag<ModulePrefixOrSuffixType> PossiblePrefixes = ZenmevelRandomDrawBag<ModulePrefixOrSuffixType>.Create(),
                                                        PossibleSuffixes = ZenmevelRandomDrawBag<ModulePrefixOrSuffixType>.Create();

    /// <summary>
    /// Defaults to 10. PulseOvercharger and MagneticContainmentChamber lower it to 8, Hacker raises
    /// it to 15 and PlayerTurret to 20. AuxiliaryReactor and SlaveReactor assign 10 explicitly,
    /// which equals the default.
    /// </summary>
    public int RewardBagSeedingCount = 10;

    /// <summary>
    /// Set from the enum name text, so giving a value a name that starts with Deprecated retires it
    /// without any case in the switch. Initialize skips the combination count for such types, and
    /// their instance stays otherwise empty.
    /// </summary>
    public bool IsDeprecated = false;

    /// <summary>
    /// The work runs in a fixed order: the deprecated check, one switch that fills category,
    /// family, effects and affixes, the budget-share check, the category warning, then text and
    /// icon loading. The order matters. The affix helpers read Category, and the check reads
    /// AlwaysPresentEffects and PowerGeneratorQuality, and the switch must set all three first.
    /// </summary>
    public SystemModuleTypeData(SystemModuleType Type)
    {
        this.Type = Type;
        // This default only holds for the early-return paths. Every family case below replaces it
        // with the family's base variant.
        TypeForVarietyComparisons = Type;
        // Local family base, used only for the localization keys at the end. The icon uses the
        // exact Type instead.
        SystemModuleType actualType = Type;

        // A deprecated type returns here, before the switch. It gets no Category, effects,
        // affixes, name, description or icon. It also never reaches the default case, which would
        // otherwise throw for a value that has no case.
        IsDeprecated = Type.ToString().StartsWith("Deprecated");
        if (IsDeprecated)
            return;

        // Outer switch: one case group per family. Inside each group an inner switch on the same
        // Type picks the variant's effects. An enum value that matches no case falls to the
        // default case and throws.
        switch (Type)
        {
            // These two are not real modules. Returning here leaves the instance empty, the same
            // as a deprecated type, and skips the category warning and all loading.
            case SystemModuleType.None:
            case SystemModuleType.Length:
                return; // invalid type, skip this
            #region
            //weapon based
            case SystemModuleType.AuxiliaryMultiStorage:
            // Each family branch follows this pattern. It sets Category, points
            // TypeForVarietyComparisons and actualType at the base variant, adds effects per
            // variant, then adds affixes while excluding the family's main effect. Here the base
            // spends its whole share, 1f, on ammo capacity, and variants 2 and 3 spend .8f on it
            // and .2f on a secondary stat, so every variant sums to 1f.
            case SystemModuleType.AuxiliaryMultiStorage2:
            case SystemModuleType.AuxiliaryMultiStorage3:
                // Set before the helper call at the end of the branch. The weapon helper ignores
                // it, but the non-weapon helper reads it, and every branch keeps this order.
                Category = SystemModuleCategory.Weapons;                
                TypeForVarietyComparisons = SystemModuleType.AuxiliaryMultiStorage;
                actualType = SystemModuleType.AuxiliaryMultiStorage;
                switch (Type)
                {
                    case SystemModuleType.AuxiliaryMultiStorage:
                        // The AddEntry arguments are the effect, the system category it is bound
                        // to (None means every category counts it), its share of the level budget,
                        // and a per-effect budget multiplier. For this family the bound category
                        // is always None and the multiplier always 1f.
                        AddEntry(ModuleEffectType.IncreaseAmmoCapacity, EntitySystemCategory.None, 1f, 1f);
                        break;
                    case SystemModuleType.AuxiliaryMultiStorage2:
                        AddEntry(ModuleEffectType.IncreaseAmmoCapacity, EntitySystemCategory.None, .8f, 1f);
                        // The .8f main share plus this .2f gives 1f. In single precision .8f + .2f
                        // rounds to exactly 1f, so the exact equality test in the share check
                        // passes.
                        AddEntry(ModuleEffectType.IncreaseAttackPower, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.AuxiliaryMultiStorage3:
                        AddEntry(ModuleEffectType.IncreaseAmmoCapacity, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAttackRange, EntitySystemCategory.None, .2f, 1f);
                        break;
                }
                //PowerGeneratorQuality is left at 0f, and is not in the category of "generator"
                Helper_AddStandardWeaponPartPrefixesAndSuffixes(ModuleEffectType.IncreaseAmmoCapacity);
                // Without the break, C# rejects falling into the next case group. Every family
                // branch ends this way.
                break;
            case SystemModuleType.AuxiliaryMagazine:
            case SystemModuleType.AuxiliaryMagazine2:
            case SystemModuleType.AuxiliaryMagazine3:
            case SystemModuleType.AuxiliaryMagazine4:
                // This family has the same shape as the multi-storage one, but it is limited to
                // ProjectileWeapons and has a fourth variant. That variant moves its .2f to lower
                // power use.
                Category = SystemModuleCategory.ProjectileWeapons;                
                TypeForVarietyComparisons = SystemModuleType.AuxiliaryMagazine;
                actualType = SystemModuleType.AuxiliaryMagazine;
                switch (Type)
                {
                    case SystemModuleType.AuxiliaryMagazine:
                        AddEntry(ModuleEffectType.IncreaseAmmoCapacity, EntitySystemCategory.None, 1f, 1f);
                        break;
                    case SystemModuleType.AuxiliaryMagazine2:
                        AddEntry(ModuleEffectType.IncreaseAmmoCapacity, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAttackPower, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.AuxiliaryMagazine3:
                        AddEntry(ModuleEffectType.IncreaseAmmoCapacity, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAttackRange, EntitySystemCategory.None, .2f, 1f);                        
                        break;
                    case SystemModuleType.AuxiliaryMagazine4:
                        AddEntry(ModuleEffectType.IncreaseAmmoCapacity, EntitySystemCategory.None, .8f, 1f);
                        // Variant 4 already reduces power use as a fixed effect. The helper below
                        // excludes only ammo capacity, so the power-reduction affixes still go
                        // into the bags for this variant.
                        AddEntry(ModuleEffectType.ReducesSystemPowerUsage, EntitySystemCategory.None, .2f, 1f);                        
                        break;
                }                
                // All four variants share one affix pool, because the exclusion is the family's
                // main effect and not the variant's secondary one.
                Helper_AddStandardWeaponPartPrefixesAndSuffixes(ModuleEffectType.IncreaseAmmoCapacity);
                break;
            case SystemModuleType.AuxiliaryEnergyCell:
            case SystemModuleType.AuxiliaryEnergyCell2:
            case SystemModuleType.AuxiliaryEnergyCell3:
            case SystemModuleType.AuxiliaryEnergyCell4:
                // The EnergyWeapons counterpart of the magazine family, with identical shares and
                // the same secondary stats per variant.
                Category = SystemModuleCategory.EnergyWeapons;                
                TypeForVarietyComparisons = SystemModuleType.AuxiliaryEnergyCell;
                actualType = SystemModuleType.AuxiliaryEnergyCell;
                switch (Type)
                {
                    case SystemModuleType.AuxiliaryEnergyCell:
                        AddEntry(ModuleEffectType.IncreaseAmmoCapacity, EntitySystemCategory.None, 1f, 1f);
                        break;
                    case SystemModuleType.AuxiliaryEnergyCell2:
                        AddEntry(ModuleEffectType.IncreaseAmmoCapacity, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAttackPower, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.AuxiliaryEnergyCell3:
                        AddEntry(ModuleEffectType.IncreaseAmmoCapacity, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAttackRange, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.AuxiliaryEnergyCell4:
                        AddEntry(ModuleEffectType.IncreaseAmmoCapacity, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.ReducesSystemPowerUsage, EntitySystemCategory.None, .2f, 1f);
                        break;
                }                
                // Like the magazine branch, this excludes only ammo capacity. Variant 4's
                // power-reduction effect can therefore also appear as an affix.
                Helper_AddStandardWeaponPartPrefixesAndSuffixes(ModuleEffectType.IncreaseAmmoCapacity);
                break;
            case SystemModuleType.NanoRifledBarrel:
            case SystemModuleType.NanoRifledBarrel2:
            case SystemModuleType.NanoRifledBarrel3:
            case SystemModuleType.NanoRifledBarrel4:
                // Attack power is the main stat here at 1f or .8f. The .2f secondary picks ammo
                // capacity, attack range or lower power use, depending on the variant.
                Category = SystemModuleCategory.Weapons;                
                TypeForVarietyComparisons = SystemModuleType.NanoRifledBarrel;
                actualType = SystemModuleType.NanoRifledBarrel;
                switch (Type)
                {
                    case SystemModuleType.NanoRifledBarrel:
                        AddEntry(ModuleEffectType.IncreaseAttackPower, EntitySystemCategory.None, 1f, 1f);
                        break;
                    case SystemModuleType.NanoRifledBarrel2:
                        AddEntry(ModuleEffectType.IncreaseAttackPower, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAmmoCapacity, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.NanoRifledBarrel3:
                        AddEntry(ModuleEffectType.IncreaseAttackPower, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAttackRange, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.NanoRifledBarrel4:
                        AddEntry(ModuleEffectType.IncreaseAttackPower, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.ReducesSystemPowerUsage, EntitySystemCategory.None, .2f, 1f);
                        break;
                }                
                // Excluding IncreaseAttackPower keeps attack-power affixes off a part whose fixed
                // effect already raises it. Ammo, area, range, power-reduction and exo attack
                // groups stay in.
                Helper_AddStandardWeaponPartPrefixesAndSuffixes(ModuleEffectType.IncreaseAttackPower);
                break;
            case SystemModuleType.PulseOvercharger:
            case SystemModuleType.PulseOvercharger2:
            case SystemModuleType.PulseOvercharger3:
            case SystemModuleType.PulseOvercharger4:
            case SystemModuleType.PulseOvercharger5:
                // The overchargers are Reactor parts whose main effect is an _ExoWide stat. They
                // use the non-weapon helper, and Category == Reactor matches neither the
                // Propulsion-only nor the Computer-only tests there, so those groups are left out.
                Category = SystemModuleCategory.Reactor;                
                TypeForVarietyComparisons = SystemModuleType.PulseOvercharger;
                actualType = SystemModuleType.PulseOvercharger;
                switch (Type)
                {
                    case SystemModuleType.PulseOvercharger:
                        // The base variant spends its whole 1f on exo-wide attack power. Variants
                        // 2 to 5 keep .8f of it and add one .2f defensive or sensor stat.
                        AddEntry(ModuleEffectType.IncreaseAttackPower_ExoWide, EntitySystemCategory.None, 1f, 1f);
                        break;
                    case SystemModuleType.PulseOvercharger2:
                        AddEntry(ModuleEffectType.IncreaseAttackPower_ExoWide, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAutohealPerTurn, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.PulseOvercharger3:
                        AddEntry(ModuleEffectType.IncreaseAttackPower_ExoWide, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseMaxHealth, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.PulseOvercharger4:
                        AddEntry(ModuleEffectType.IncreaseAttackPower_ExoWide, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseSensorRange, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.PulseOvercharger5:
                        AddEntry(ModuleEffectType.IncreaseAttackPower_ExoWide, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseDamageReduction, EntitySystemCategory.None, .2f, 1f);
                        break;
                }                
                // Only the exo attack group is excluded. Sensor, health, regeneration and
                // damage-reduction affixes stay even where a variant already has that stat as its
                // .2f secondary.
                Helper_AddStandardNonWeaponPartPrefixesAndSuffixes(ModuleEffectType.IncreaseAttackPower_ExoWide);
                // Assigned after the helper. The helper does not read it, so where it sits inside
                // the branch makes no difference.
                RewardBagSeedingCount = 8;
                break;
            case SystemModuleType.ShieldOvercharger:
            case SystemModuleType.ShieldOvercharger2:
            case SystemModuleType.ShieldOvercharger3:
            case SystemModuleType.ShieldOvercharger4:

                // Reactor category again, and like the other overchargers it gets no
                // Propulsion-only or Computer-only affix groups.
                Category = SystemModuleCategory.Reactor;                
                TypeForVarietyComparisons = SystemModuleType.ShieldOvercharger;
                actualType = SystemModuleType.ShieldOvercharger;
                switch (Type)
                {
                    case SystemModuleType.ShieldOvercharger:
                        // Each shield overcharger variant splits its budget as 1f, or .8f plus
                        // .2f, like the other single-focus families.
                        AddEntry(ModuleEffectType.IncreaseAllShieldStats_ExoWide, EntitySystemCategory.None, 1f, 1f);
                        break;
                    case SystemModuleType.ShieldOvercharger2:
                        AddEntry(ModuleEffectType.IncreaseAllShieldStats_ExoWide, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseMaxHealth, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.ShieldOvercharger3:
                        AddEntry(ModuleEffectType.IncreaseAllShieldStats_ExoWide, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseDamageReduction, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.ShieldOvercharger4:
                        AddEntry(ModuleEffectType.IncreaseAllShieldStats_ExoWide, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAutohealPerTurn, EntitySystemCategory.None, .2f, 1f);
                        break;
                }                
                // Excludes the exo shield group. The exo attack, propulsion and computer groups
                // stay in the pool.
                Helper_AddStandardNonWeaponPartPrefixesAndSuffixes(ModuleEffectType.IncreaseAllShieldStats_ExoWide);
                break;
            case SystemModuleType.ThrusterOvercharger:
            case SystemModuleType.ThrusterOvercharger2:
            case SystemModuleType.ThrusterOvercharger3:
            case SystemModuleType.ThrusterOvercharger4:

                // Same layout as the other overchargers, with exo-wide propulsion as the main
                // stat.
                Category = SystemModuleCategory.Reactor;                
                TypeForVarietyComparisons = SystemModuleType.ThrusterOvercharger;
                actualType = SystemModuleType.ThrusterOvercharger;
                
                switch (Type)
                {
                    case SystemModuleType.ThrusterOvercharger:
                        AddEntry(ModuleEffectType.IncreaseAllPropulsionStats_ExoWide, EntitySystemCategory.None, 1f, 1f);
                        break;
                    case SystemModuleType.ThrusterOvercharger2:
                        AddEntry(ModuleEffectType.IncreaseAllPropulsionStats_ExoWide, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseSensorRange, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.ThrusterOvercharger3:
                        AddEntry(ModuleEffectType.IncreaseAllPropulsionStats_ExoWide, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseDamageReduction, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.ThrusterOvercharger4:
                        AddEntry(ModuleEffectType.IncreaseAllPropulsionStats_ExoWide, EntitySystemCategory.None, .8f, 1f);
                        // Trap avoidance appears here as a fixed secondary. The non-weapon helper
                        // still adds trap-avoidance affixes, because only the exo propulsion
                        // effect is excluded.
                        AddEntry(ModuleEffectType.IncreaseTrapAvoidanceLevel, EntitySystemCategory.None, .2f, 1f);
                        break;
                }                
                Helper_AddStandardNonWeaponPartPrefixesAndSuffixes(ModuleEffectType.IncreaseAllPropulsionStats_ExoWide);
                break;
            case SystemModuleType.CpuOvercharger:
            case SystemModuleType.CpuOvercharger2:
            case SystemModuleType.CpuOvercharger3:

                // Three variants. The main stat is exo-wide computer stats, with regeneration or
                // sensor range as the .2f secondary.
                Category = SystemModuleCategory.Reactor;                
                TypeForVarietyComparisons = SystemModuleType.CpuOvercharger;
                actualType = SystemModuleType.CpuOvercharger;
                
                switch (Type)
                {
                    case SystemModuleType.CpuOvercharger:
                        AddEntry(ModuleEffectType.IncreaseAllComputerStats_ExoWide, EntitySystemCategory.None, 1f, 1f);
                        break;
                    case SystemModuleType.CpuOvercharger2:
                        AddEntry(ModuleEffectType.IncreaseAllComputerStats_ExoWide, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAutohealPerTurn, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.CpuOvercharger3:
                        AddEntry(ModuleEffectType.IncreaseAllComputerStats_ExoWide, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseSensorRange, EntitySystemCategory.None, .2f, 1f);
                        break;
                }                
                Helper_AddStandardNonWeaponPartPrefixesAndSuffixes(ModuleEffectType.IncreaseAllComputerStats_ExoWide);
                break;
            case SystemModuleType.GeneralOvercharger:
            case SystemModuleType.GeneralOvercharger2:
            case SystemModuleType.GeneralOvercharger3:
                // General overchargers spread their budget over several exo-wide stats instead of
                // one main stat.
                Category = SystemModuleCategory.Reactor;                
                TypeForVarietyComparisons = SystemModuleType.GeneralOvercharger;
                actualType = SystemModuleType.GeneralOvercharger;
                
                switch (Type)
                {
                    case SystemModuleType.GeneralOvercharger:
                        // The base splits its share four ways at .25f each, which sums exactly to
                        // 1f. Variants 2 and 3 split it five ways at .2f each, and five .2f terms
                        // also round to exactly 1f in single precision.
                        AddEntry(ModuleEffectType.IncreaseAllShieldStats_ExoWide, EntitySystemCategory.None, .25f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAttackPower_ExoWide, EntitySystemCategory.None, .25f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAllPropulsionStats_ExoWide, EntitySystemCategory.None, .25f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAllComputerStats_ExoWide, EntitySystemCategory.None, .25f, 1f);
                        break;
                    case SystemModuleType.GeneralOvercharger2:
                        AddEntry(ModuleEffectType.IncreaseAllShieldStats_ExoWide, EntitySystemCategory.None, .2f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAttackPower_ExoWide, EntitySystemCategory.None, .2f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAllPropulsionStats_ExoWide, EntitySystemCategory.None, .2f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAllComputerStats_ExoWide, EntitySystemCategory.None, .2f, 1f);
                        AddEntry(ModuleEffectType.IncreaseSensorRange, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.GeneralOvercharger3:
                        AddEntry(ModuleEffectType.IncreaseAllShieldStats_ExoWide, EntitySystemCategory.None, .2f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAttackPower_ExoWide, EntitySystemCategory.None, .2f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAllPropulsionStats_ExoWide, EntitySystemCategory.None, .2f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAllComputerStats_ExoWide, EntitySystemCategory.None, .2f, 1f);
                        AddEntry(ModuleEffectType.IncreaseMaxHealth, EntitySystemCategory.None, .2f, 1f);
                        break;
                }                
                // Passing None excludes nothing, because the helper never tests for
                // ModuleEffectType.None. This family can therefore roll every exo-wide affix,
                // including the stats it already has as fixed effects.
                Helper_AddStandardNonWeaponPartPrefixesAndSuffixes(ModuleEffectType.None);
                break;
            case SystemModuleType.SplitterMirrorArray:
            case SystemModuleType.SplitterMirrorArray2:
            case SystemModuleType.SplitterMirrorArray3:
            case SystemModuleType.SplitterMirrorArray4:
                // AreaOfEffectWeapons category. The area-of-effect main stat is paired with attack
                // power, ammo capacity or attack range as the secondary.
                Category = SystemModuleCategory.AreaOfEffectWeapons;                
                TypeForVarietyComparisons = SystemModuleType.SplitterMirrorArray;
                actualType = SystemModuleType.SplitterMirrorArray;
                
                switch (Type)
                {
                    case SystemModuleType.SplitterMirrorArray:
                        AddEntry(ModuleEffectType.IncreaseAreaOfEffect, EntitySystemCategory.None, 1f, 1f);
                        break;
                    case SystemModuleType.SplitterMirrorArray2:
                        AddEntry(ModuleEffectType.IncreaseAreaOfEffect, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAttackPower, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.SplitterMirrorArray3:
                        AddEntry(ModuleEffectType.IncreaseAreaOfEffect, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAmmoCapacity, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.SplitterMirrorArray4:
                        AddEntry(ModuleEffectType.IncreaseAreaOfEffect, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAttackRange, EntitySystemCategory.None, .2f, 1f);
                        break;
                }
                //PowerGeneratorQuality is left at 0f, and is not in the category of "generator"                
                Helper_AddStandardWeaponPartPrefixesAndSuffixes(ModuleEffectType.IncreaseAreaOfEffect);
                break;
            case SystemModuleType.LaserScope:
            case SystemModuleType.LaserScope2:
            case SystemModuleType.LaserScope3:
            case SystemModuleType.LaserScope4:
                // Weapons category with attack range as the main stat. Variant 4 adds area of
                // effect as its .2f secondary.
                Category = SystemModuleCategory.Weapons;                
                TypeForVarietyComparisons = SystemModuleType.LaserScope;
                actualType = SystemModuleType.LaserScope;
                
                switch (Type)
                {
                    case SystemModuleType.LaserScope:
                        AddEntry(ModuleEffectType.IncreaseAttackRange, EntitySystemCategory.None, 1f, 1f);
                        break;
                    case SystemModuleType.LaserScope2:
                        AddEntry(ModuleEffectType.IncreaseAttackRange, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAttackPower, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.LaserScope3:
                        AddEntry(ModuleEffectType.IncreaseAttackRange, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAmmoCapacity, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.LaserScope4:
                        AddEntry(ModuleEffectType.IncreaseAttackRange, EntitySystemCategory.None, .8f, 1f);
                        // The helper below excludes only attack range, so the area-of-effect group
                        // is still added even for variant 4, which already has it fixed.
                        AddEntry(ModuleEffectType.IncreaseAreaOfEffect, EntitySystemCategory.None, .2f, 1f);
                        break;
                }                
                //PowerGeneratorQuality is left at 0f, and is not in the category of "generator"                
                Helper_AddStandardWeaponPartPrefixesAndSuffixes(ModuleEffectType.IncreaseAttackRange);
                break;

            //propulsion based
            case SystemModuleType.StealthGenerator:
            // Propulsion family. Its Category is exactly Propulsion, so both Propulsion-only
            // blocks in the non-weapon helper apply. Stealth affixes are removed by the exclusion
            // below, but self-destruction affixes are added.
            case SystemModuleType.StealthGenerator2:
            case SystemModuleType.StealthGenerator3:
            case SystemModuleType.StealthGenerator4:
                Category = SystemModuleCategory.Propulsion;                
                TypeForVarietyComparisons = SystemModuleType.StealthGenerator;
                actualType = SystemModuleType.StealthGenerator;
                
                switch (Type)
                {
                    case SystemModuleType.StealthGenerator:
                        // The base variant puts the full 1f into stealth storage. The later
                        // variants keep .8f and add damage reduction, sensor range or trap
                        // avoidance.
                        AddEntry(ModuleEffectType.IncreaseMaxStoredStealthTurns, EntitySystemCategory.None, 1f, 1f);
                        break;
                    case SystemModuleType.StealthGenerator2:
                        AddEntry(ModuleEffectType.IncreaseMaxStoredStealthTurns, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseDamageReduction, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.StealthGenerator3:
                        AddEntry(ModuleEffectType.IncreaseMaxStoredStealthTurns, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseSensorRange, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.StealthGenerator4:
                        AddEntry(ModuleEffectType.IncreaseMaxStoredStealthTurns, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseTrapAvoidanceLevel, EntitySystemCategory.None, .2f, 1f);
                        break;
                }
                
                // Excludes stealth, the family's main effect, so the Propulsion-only stealth block
                // adds nothing for this family.
                Helper_AddStandardNonWeaponPartPrefixesAndSuffixes(ModuleEffectType.IncreaseMaxStoredStealthTurns);
                break;

            //computer based
            case SystemModuleType.Hacker:
            // Computer family. Category is exactly Computer, so the Computer-only groups in the
            // helper run: virus, sentry turrets and mines are added, and hacking is removed by the
            // exclusion.
            case SystemModuleType.Hacker2:
            case SystemModuleType.Hacker3:
            case SystemModuleType.Hacker4:
                Category = SystemModuleCategory.Computer;                
                TypeForVarietyComparisons = SystemModuleType.Hacker;
                actualType = SystemModuleType.Hacker;
                
                switch (Type)
                {
                    case SystemModuleType.Hacker:
                        AddEntry(ModuleEffectType.IncreaseMaxHackingPoints, EntitySystemCategory.None, 1f, 1f);
                        break;
                    case SystemModuleType.Hacker2:
                        AddEntry(ModuleEffectType.IncreaseMaxHackingPoints, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseSensorRange, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.Hacker3:
                        AddEntry(ModuleEffectType.IncreaseMaxHackingPoints, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseVirusLevel, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.Hacker4:
                        AddEntry(ModuleEffectType.IncreaseMaxHackingPoints, EntitySystemCategory.None, .8f, 1f);
                        // Sentry turret points appear here as a fixed .2f secondary. The helper
                        // still adds sentry-turret affixes, because the exclusion covers only
                        // hacking points.
                        AddEntry(ModuleEffectType.IncreaseMaxSentryTurretPoints, EntitySystemCategory.None, .2f, 1f);
                        break;
                }
                
                // Replaces the default of 10 with 15. It is assigned before the helper call, and
                // the helper does not read it.
                RewardBagSeedingCount = 15;
                Helper_AddStandardNonWeaponPartPrefixesAndSuffixes(ModuleEffectType.IncreaseMaxHackingPoints);
                break;
            case SystemModuleType.PlayerTurret:
            // Two-variant Computer family. The base spends 1f on sentry turret points, and variant
            // 2 moves .2f to sensor range.
            case SystemModuleType.PlayerTurret2:
                Category = SystemModuleCategory.Computer;                
                TypeForVarietyComparisons = SystemModuleType.PlayerTurret;
                actualType = SystemModuleType.PlayerTurret;
                
                switch (Type)
                {
                    case SystemModuleType.PlayerTurret:
                        AddEntry(ModuleEffectType.IncreaseMaxSentryTurretPoints, EntitySystemCategory.None, 1f, 1f);
                        break;
                    case SystemModuleType.PlayerTurret2:
                        AddEntry(ModuleEffectType.IncreaseMaxSentryTurretPoints, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseSensorRange, EntitySystemCategory.None, .2f, 1f);
                        break;
                }
                
                // 20 is the highest seeding count set in this class.
                RewardBagSeedingCount = 20;
                // With Category exactly Computer and sentry turrets excluded, this family gets the
                // hacking, virus and mine groups along with the general ones.
                Helper_AddStandardNonWeaponPartPrefixesAndSuffixes(ModuleEffectType.IncreaseMaxSentryTurretPoints);
                break;
            case SystemModuleType.Minelayer:
            case SystemModuleType.Minelayer2:
            case SystemModuleType.Minelayer3:
            case SystemModuleType.Minelayer4:
                // Computer family with mine-layer points as the main stat. Variant 3 adds hacking
                // points and variant 4 adds virus level as the secondary.
                Category = SystemModuleCategory.Computer;                
                TypeForVarietyComparisons = SystemModuleType.Minelayer;
                actualType = SystemModuleType.Minelayer;
                
                switch (Type)
                {
                    case SystemModuleType.Minelayer:
                        AddEntry(ModuleEffectType.IncreaseMaxMineLayerPoints, EntitySystemCategory.None, 1f, 1f);
                        break;
                    case SystemModuleType.Minelayer2:
                        AddEntry(ModuleEffectType.IncreaseMaxMineLayerPoints, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseSensorRange, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.Minelayer3:
                        AddEntry(ModuleEffectType.IncreaseMaxMineLayerPoints, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseMaxHackingPoints, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.Minelayer4:
                        AddEntry(ModuleEffectType.IncreaseMaxMineLayerPoints, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseVirusLevel, EntitySystemCategory.None, .2f, 1f);
                        break;
                }
                
                // Excluding mine-layer points drops only the mines group. The hacking, virus and
                // sentry-turret groups are still added.
                Helper_AddStandardNonWeaponPartPrefixesAndSuffixes(ModuleEffectType.IncreaseMaxMineLayerPoints);
                break;
            case SystemModuleType.Virus:
            case SystemModuleType.Virus2:
            case SystemModuleType.Virus3:
                // Three-variant Computer family with virus level as the main stat. Sensor range or
                // hacking points are the .2f secondaries.
                Category = SystemModuleCategory.Computer;                
                TypeForVarietyComparisons = SystemModuleType.Virus;
                actualType = SystemModuleType.Virus;
                
                switch (Type)
                {
                    case SystemModuleType.Virus:
                        AddEntry(ModuleEffectType.IncreaseVirusLevel, EntitySystemCategory.None, 1f, 1f);
                        break;
                    case SystemModuleType.Virus2:
                        AddEntry(ModuleEffectType.IncreaseVirusLevel, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseSensorRange, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.Virus3:
                        AddEntry(ModuleEffectType.IncreaseVirusLevel, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseMaxHackingPoints, EntitySystemCategory.None, .2f, 1f);
                        break;
                }
                
                // Only the virus group is excluded, so hacking, sentry-turret and mine affixes
                // stay available.
                Helper_AddStandardNonWeaponPartPrefixesAndSuffixes(ModuleEffectType.IncreaseVirusLevel);
                break;    
            case SystemModuleType.OverloadCircuit:
            case SystemModuleType.OverloadCircuit2:
            case SystemModuleType.OverloadCircuit3:
                // Exactly Propulsion. Excluding self-destruction below leaves the stealth group
                // in, which is the reverse of the StealthGenerator branch.
                Category = SystemModuleCategory.Propulsion;                
                TypeForVarietyComparisons = SystemModuleType.OverloadCircuit;
                actualType = SystemModuleType.OverloadCircuit;
                
                switch (Type)
                {
                    case SystemModuleType.OverloadCircuit:
                        // The base spends 1f on self-destruction level. Variants 2 and 3 keep .8f
                        // and move .2f to trap avoidance or stealth storage.
                        AddEntry(ModuleEffectType.IncreaseSelfDestructionLevel, EntitySystemCategory.None, 1f, 1f);
                        break;
                    case SystemModuleType.OverloadCircuit2:
                        AddEntry(ModuleEffectType.IncreaseSelfDestructionLevel, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseTrapAvoidanceLevel, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.OverloadCircuit3:
                        AddEntry(ModuleEffectType.IncreaseSelfDestructionLevel, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseMaxStoredStealthTurns, EntitySystemCategory.None, .2f, 1f);
                        break;
                }
                
                Helper_AddStandardNonWeaponPartPrefixesAndSuffixes(ModuleEffectType.IncreaseSelfDestructionLevel);
                break;
            case SystemModuleType.HoverThruster:
            case SystemModuleType.HoverThruster2:
            case SystemModuleType.HoverThruster3:
                // Propulsion family with trap avoidance as the main stat. Because Category is
                // exactly Propulsion, the helper adds both stealth and self-destruction groups
                // here.
                Category = SystemModuleCategory.Propulsion;                
                TypeForVarietyComparisons = SystemModuleType.HoverThruster;
                actualType = SystemModuleType.HoverThruster;
                
                switch (Type)
                {
                    case SystemModuleType.HoverThruster:
                        AddEntry(ModuleEffectType.IncreaseTrapAvoidanceLevel, EntitySystemCategory.None, 1f, 1f);
                        break;
                    case SystemModuleType.HoverThruster2:
                        AddEntry(ModuleEffectType.IncreaseTrapAvoidanceLevel, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseDamageReduction, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.HoverThruster3:
                        AddEntry(ModuleEffectType.IncreaseTrapAvoidanceLevel, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseMaxStoredStealthTurns, EntitySystemCategory.None, .2f, 1f);
                        break;
                }
                
                // Trap avoidance is excluded, so the only general group left out is the one
                // matching this family's fixed main effect.
                Helper_AddStandardNonWeaponPartPrefixesAndSuffixes(ModuleEffectType.IncreaseTrapAvoidanceLevel);
                break;
            //shield/propulsion/reactor
            case SystemModuleType.AuxiliaryReactor:
            // The combined value Propulsion | Shields fails both == Propulsion tests in the
            // non-weapon helper. This branch therefore gets no stealth or self-destruction affixes
            // despite its Propulsion flag.
            case SystemModuleType.AuxiliaryReactor2:
            case SystemModuleType.AuxiliaryReactor3:
            case SystemModuleType.AuxiliaryReactor4:
            case SystemModuleType.AuxiliaryReactor5:
                Category = SystemModuleCategory.Propulsion | SystemModuleCategory.Shields;
                TypeForVarietyComparisons = SystemModuleType.AuxiliaryReactor;
                actualType = SystemModuleType.AuxiliaryReactor;                
                switch (Type)
                {
                    case SystemModuleType.AuxiliaryReactor:
                        // The base variant has no effects, and its value is a
                        // PowerGeneratorQuality of 1f. Variants 2 to 5 keep .8f of that and add
                        // one .2f effect. Because the quality is above zero, the share check is
                        // skipped, so a lone .2f entry is not reported.
                        PowerGeneratorQuality = 1f;
                        break;
                    case SystemModuleType.AuxiliaryReactor2:
                        PowerGeneratorQuality = .8f;
                        AddEntry(ModuleEffectType.IncreaseMaxHealth, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.AuxiliaryReactor3:
                        PowerGeneratorQuality = .8f;
                        AddEntry(ModuleEffectType.IncreaseDamageReduction, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.AuxiliaryReactor4:
                        PowerGeneratorQuality = .8f;
                        AddEntry(ModuleEffectType.IncreaseAutohealPerTurn, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.AuxiliaryReactor5:
                        PowerGeneratorQuality = .8f;
                        AddEntry(ModuleEffectType.IncreaseSensorRange, EntitySystemCategory.None, .2f, 1f);
                        break;
                }                
                // None excludes nothing, so every general non-weapon group is added.
                Helper_AddStandardNonWeaponPartPrefixesAndSuffixes(ModuleEffectType.None);
                // Explicitly repeats the default of 10.
                RewardBagSeedingCount = 10;
                break;
            //reactor
            case SystemModuleType.SlaveReactor:
            // Same layout as AuxiliaryReactor, but with Category set to Reactor only. It generates
            // more power: 1.5f for the base and 1.2f for the variants.
            case SystemModuleType.SlaveReactor2:
            case SystemModuleType.SlaveReactor3:
            case SystemModuleType.SlaveReactor4:
            case SystemModuleType.SlaveReactor5:
                Category = SystemModuleCategory.Reactor;                
                TypeForVarietyComparisons = SystemModuleType.SlaveReactor;
                actualType = SystemModuleType.SlaveReactor;
                
                switch (Type)
                {
                    case SystemModuleType.SlaveReactor:
                        // The highest PowerGeneratorQuality in this class. With no effects, the
                        // base relies entirely on generation.
                        PowerGeneratorQuality = 1.5f;
                        break;
                    case SystemModuleType.SlaveReactor2:
                        PowerGeneratorQuality = 1.2f;
                        AddEntry(ModuleEffectType.IncreaseMaxHealth, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.SlaveReactor3:
                        PowerGeneratorQuality = 1.2f;
                        AddEntry(ModuleEffectType.IncreaseDamageReduction, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.SlaveReactor4:
                        PowerGeneratorQuality = 1.2f;
                        AddEntry(ModuleEffectType.IncreaseAutohealPerTurn, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.SlaveReactor5:
                        PowerGeneratorQuality = 1.2f;
                        AddEntry(ModuleEffectType.IncreaseSensorRange, EntitySystemCategory.None, .2f, 1f);
                        break;
                }                
                // Reactor matches neither single-flag test in the helper, so only the general
                // groups are added, none of them excluded.
                Helper_AddStandardNonWeaponPartPrefixesAndSuffixes(ModuleEffectType.None);
                RewardBagSeedingCount = 10;
                break;
            //computer/reactor
            case SystemModuleType.Capacitor:
            // Computer | Reactor is not equal to Computer, so the helper adds no hacking, virus,
            // sentry or mine affixes for this family.
            case SystemModuleType.Capacitor2:
            case SystemModuleType.Capacitor3:
            case SystemModuleType.Capacitor4:
                Category = SystemModuleCategory.Computer | SystemModuleCategory.Reactor;                
                TypeForVarietyComparisons = SystemModuleType.Capacitor;
                actualType = SystemModuleType.Capacitor;
                
                switch (Type)
                {
                    case SystemModuleType.Capacitor:
                        PowerGeneratorQuality = 1f;
                        break;
                    case SystemModuleType.Capacitor2:
                        PowerGeneratorQuality = .8f;
                        // Capacitor2 splits .5f and .5f, while Capacitor3 and Capacitor4 put a
                        // full 1f into one stat on top of .8f generation. These sums are not
                        // checked, because the quality is above zero.
                        AddEntry(ModuleEffectType.IncreaseAutohealPerTurn, EntitySystemCategory.None, .5f, 1f);
                        AddEntry(ModuleEffectType.IncreaseSensorRange, EntitySystemCategory.None, .5f, 1f);
                        break;
                    case SystemModuleType.Capacitor3:
                        PowerGeneratorQuality = .8f;
                        AddEntry(ModuleEffectType.IncreaseSensorRange, EntitySystemCategory.None, 1f, 1f);
                        break;
                    case SystemModuleType.Capacitor4:
                        PowerGeneratorQuality = .8f;
                        AddEntry(ModuleEffectType.IncreaseMaxHealth, EntitySystemCategory.None, 1f, 1f);
                        break;
                }
                
                Helper_AddStandardNonWeaponPartPrefixesAndSuffixes(ModuleEffectType.None);
                break;
            //shields
            case SystemModuleType.AblativeFieldEmitter:
            case SystemModuleType.AblativeFieldEmitter2:
            case SystemModuleType.AblativeFieldEmitter3:
            case SystemModuleType.AblativeFieldEmitter4:
                // Shields family with max health as the main stat. Shields matches neither
                // single-flag test in the helper, so only the general groups apply.
                Category = SystemModuleCategory.Shields;                
                TypeForVarietyComparisons = SystemModuleType.AblativeFieldEmitter;
                actualType = SystemModuleType.AblativeFieldEmitter;
                
                switch (Type)
                {
                    case SystemModuleType.AblativeFieldEmitter:
                        AddEntry(ModuleEffectType.IncreaseMaxHealth, EntitySystemCategory.None, 1f, 1f);
                        break;
                    case SystemModuleType.AblativeFieldEmitter2:
                        AddEntry(ModuleEffectType.IncreaseMaxHealth, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseSensorRange, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.AblativeFieldEmitter3:
                        AddEntry(ModuleEffectType.IncreaseMaxHealth, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseDamageReduction, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.AblativeFieldEmitter4:
                        AddEntry(ModuleEffectType.IncreaseMaxHealth, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAutohealPerTurn, EntitySystemCategory.None, .2f, 1f);
                        break;
                }
                
                // Excluding max health removes the health group. The sensor, regeneration and
                // damage-reduction groups stay even where a variant has one of them as its
                // secondary.
                Helper_AddStandardNonWeaponPartPrefixesAndSuffixes(ModuleEffectType.IncreaseMaxHealth);
                break;
            case SystemModuleType.HardenedFieldEmitter:
            case SystemModuleType.HardenedFieldEmitter2:
            case SystemModuleType.HardenedFieldEmitter3:
            case SystemModuleType.HardenedFieldEmitter4:
                // Shields family with damage reduction as the main stat and sensor range, max
                // health or regeneration as the .2f secondary.
                Category = SystemModuleCategory.Shields;                
                TypeForVarietyComparisons = SystemModuleType.HardenedFieldEmitter;
                actualType = SystemModuleType.HardenedFieldEmitter;
                
                switch (Type)
                {
                    case SystemModuleType.HardenedFieldEmitter:
                        AddEntry(ModuleEffectType.IncreaseDamageReduction, EntitySystemCategory.None, 1f, 1f);
                        break;
                    case SystemModuleType.HardenedFieldEmitter2:
                        AddEntry(ModuleEffectType.IncreaseDamageReduction, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseSensorRange, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.HardenedFieldEmitter3:
                        AddEntry(ModuleEffectType.IncreaseDamageReduction, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseMaxHealth, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.HardenedFieldEmitter4:
                        AddEntry(ModuleEffectType.IncreaseDamageReduction, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAutohealPerTurn, EntitySystemCategory.None, .2f, 1f);
                        break;
                }
                
                Helper_AddStandardNonWeaponPartPrefixesAndSuffixes(ModuleEffectType.IncreaseDamageReduction);
                break;
            case SystemModuleType.NanoMistEmitter:
            case SystemModuleType.NanoMistEmitter2:
            case SystemModuleType.NanoMistEmitter3:
            case SystemModuleType.NanoMistEmitter4:
                // Shields family with regeneration per turn as the main stat. Its secondaries
                // mirror the other emitter families.
                Category = SystemModuleCategory.Shields;                
                TypeForVarietyComparisons = SystemModuleType.NanoMistEmitter;
                actualType = SystemModuleType.NanoMistEmitter;
                
                switch (Type)
                {
                    case SystemModuleType.NanoMistEmitter:
                        AddEntry(ModuleEffectType.IncreaseAutohealPerTurn, EntitySystemCategory.None, 1f, 1f);
                        break;
                    case SystemModuleType.NanoMistEmitter2:
                        AddEntry(ModuleEffectType.IncreaseAutohealPerTurn, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseSensorRange, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.NanoMistEmitter3:
                        AddEntry(ModuleEffectType.IncreaseAutohealPerTurn, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseMaxHealth, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.NanoMistEmitter4:
                        AddEntry(ModuleEffectType.IncreaseAutohealPerTurn, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseDamageReduction, EntitySystemCategory.None, .2f, 1f);
                        break;
                }
                
                // Excluding regeneration removes the Regen group only. The damage-reduction and
                // health groups stay in the pool.
                Helper_AddStandardNonWeaponPartPrefixesAndSuffixes(ModuleEffectType.IncreaseAutohealPerTurn);
                break;
            //propulsion/shield/reactor
            case SystemModuleType.AuxiliaryShieldGenerator:
            // Three flags are set, but PowerGeneratorQuality stays 0f. Unlike the reactor
            // families, this one goes through the share check, and each variant sums to 1f using
            // unbound entries.
            case SystemModuleType.AuxiliaryShieldGenerator2:
            case SystemModuleType.AuxiliaryShieldGenerator3:
            case SystemModuleType.AuxiliaryShieldGenerator4:
                
                Category = SystemModuleCategory.Propulsion | SystemModuleCategory.Shields | SystemModuleCategory.Reactor;                
                TypeForVarietyComparisons = SystemModuleType.AuxiliaryShieldGenerator;
                actualType = SystemModuleType.AuxiliaryShieldGenerator;
                
                switch (Type)
                {
                    case SystemModuleType.AuxiliaryShieldGenerator:
                        AddEntry(ModuleEffectType.IncreaseMaxHealth, EntitySystemCategory.None, 1f, 1f);
                        break;
                    case SystemModuleType.AuxiliaryShieldGenerator2:
                        AddEntry(ModuleEffectType.IncreaseMaxHealth, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseSensorRange, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.AuxiliaryShieldGenerator3:
                        AddEntry(ModuleEffectType.IncreaseMaxHealth, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseDamageReduction, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.AuxiliaryShieldGenerator4:
                        AddEntry(ModuleEffectType.IncreaseMaxHealth, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAutohealPerTurn, EntitySystemCategory.None, .2f, 1f);
                        break;
                }
                
                // The combined Category matches no single-flag test in the helper, so no stealth,
                // self-destruction or Computer-only groups are added.
                Helper_AddStandardNonWeaponPartPrefixesAndSuffixes(ModuleEffectType.IncreaseMaxHealth);
                break;
            //computer
            case SystemModuleType.Scanner:
            case SystemModuleType.Scanner2:
            case SystemModuleType.Scanner3:
            case SystemModuleType.Scanner4:
                // Exactly Computer, so the Computer-only groups apply. Scanner3 still gets hacking
                // affixes even though it has a fixed .2f hacking effect, because only sensor range
                // is excluded.
                Category = SystemModuleCategory.Computer;                
                TypeForVarietyComparisons = SystemModuleType.Scanner;
                actualType = SystemModuleType.Scanner;
                
                switch (Type)
                {
                    case SystemModuleType.Scanner:
                        AddEntry(ModuleEffectType.IncreaseSensorRange, EntitySystemCategory.None, 1f, 1f);
                        break;
                    case SystemModuleType.Scanner2:
                        AddEntry(ModuleEffectType.IncreaseSensorRange, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseDamageReduction, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.Scanner3:
                        AddEntry(ModuleEffectType.IncreaseSensorRange, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseMaxHackingPoints, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.Scanner4:
                        AddEntry(ModuleEffectType.IncreaseSensorRange, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseVirusLevel, EntitySystemCategory.None, .2f, 1f);
                        break;
                }
                
                
                // With sensor range excluded, the rest of the general pool and all four
                // Computer-only groups go into the bags.
                Helper_AddStandardNonWeaponPartPrefixesAndSuffixes(ModuleEffectType.IncreaseSensorRange);
                break;
            //all categories
            case SystemModuleType.PowerAdapter:
            // PowerAdapter sets four flags but not Reactor, and the combined value matches no
            // single-flag test in the helper.
            case SystemModuleType.PowerAdapter2:
            case SystemModuleType.PowerAdapter3:
            case SystemModuleType.PowerAdapter4:
                Category = SystemModuleCategory.Weapons | SystemModuleCategory.Propulsion | SystemModuleCategory.Shields | SystemModuleCategory.Computer;
                // A small rating, but any value above zero skips the share check, even though
                // every PowerAdapter variant's shares already sum to 1f.
                PowerGeneratorQuality = .1f;
                TypeForVarietyComparisons = SystemModuleType.PowerAdapter;
                actualType = SystemModuleType.PowerAdapter;
                
                switch (Type)
                {
                    case SystemModuleType.PowerAdapter:
                        AddEntry(ModuleEffectType.ReducesSystemPowerUsage, EntitySystemCategory.None, 1f, 1f);
                        break;
                    case SystemModuleType.PowerAdapter2:
                        AddEntry(ModuleEffectType.ReducesSystemPowerUsage, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseDamageReduction, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.PowerAdapter3:
                        AddEntry(ModuleEffectType.ReducesSystemPowerUsage, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAutohealPerTurn, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.PowerAdapter4:
                        AddEntry(ModuleEffectType.ReducesSystemPowerUsage, EntitySystemCategory.None, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseMaxHealth, EntitySystemCategory.None, .2f, 1f);
                        break;
                }
                
                // The exclusion covers only power-use reduction. Variants with fixed damage
                // reduction, regeneration or health can still roll those affixes.
                Helper_AddStandardNonWeaponPartPrefixesAndSuffixes(ModuleEffectType.ReducesSystemPowerUsage);
                break;
            case SystemModuleType.EmitterMatrix:
            // The effects here are bound to a system category. Shield health counts only for
            // Shields, and attack power counts only for Weapon. Each of those categories must
            // reach 1f by itself, which is why both bound entries carry a full share and not half
            // of one.
            case SystemModuleType.EmitterMatrix2:
            case SystemModuleType.EmitterMatrix3:
            case SystemModuleType.EmitterMatrix4:
                Category = SystemModuleCategory.Weapons | SystemModuleCategory.Shields;                
                // Doubles the overall budget, which matches having two bound main effects, each at
                // a full share.
                OverallEffectBudgetMultiplier = 2f;
                TypeForVarietyComparisons = SystemModuleType.EmitterMatrix;
                actualType = SystemModuleType.EmitterMatrix;
                
                switch (Type)
                {
                    case SystemModuleType.EmitterMatrix:
                        AddEntry(ModuleEffectType.IncreaseMaxHealth, EntitySystemCategory.Shields, 1f, 1f);
                        // For the base, Weapon sums 1f, from this entry only, and Shields sums 1f
                        // from the health entry. A category with no bound entry passes through the
                        // second test in the share check.
                        AddEntry(ModuleEffectType.IncreaseAttackPower, EntitySystemCategory.Weapon, 1f, 1f);
                        break;
                    case SystemModuleType.EmitterMatrix2:
                        AddEntry(ModuleEffectType.IncreaseMaxHealth, EntitySystemCategory.Shields, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAttackPower, EntitySystemCategory.Weapon, .8f, 1f);
                        // For EmitterMatrix2, the Shields sum is .8f (bound) + .2f (this unbound
                        // entry) = 1f, and Weapon works out the same way. The unbound .2f is
                        // counted in every category.
                        AddEntry(ModuleEffectType.IncreaseSensorRange, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.EmitterMatrix3:
                        AddEntry(ModuleEffectType.IncreaseMaxHealth, EntitySystemCategory.Shields, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAttackPower, EntitySystemCategory.Weapon, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseDamageReduction, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.EmitterMatrix4:
                        AddEntry(ModuleEffectType.IncreaseMaxHealth, EntitySystemCategory.Shields, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAttackPower, EntitySystemCategory.Weapon, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAutohealPerTurn, EntitySystemCategory.None, .2f, 1f);
                        break;
                }
                
                // Two exclusions, one per main effect. The params array lets the helper take any
                // number of exclusions.
                Helper_AddStandardNonWeaponPartPrefixesAndSuffixes(ModuleEffectType.IncreaseMaxHealth, ModuleEffectType.IncreaseAttackPower);
                break;
            case SystemModuleType.PowerAmplifier:
            // Carries all five flags and one effect bound to each system category. Together with
            // the 5f overall multiplier, each category gets a full-share main effect.
            case SystemModuleType.PowerAmplifier2:
            case SystemModuleType.PowerAmplifier3:
                Category = SystemModuleCategory.Weapons | SystemModuleCategory.Propulsion | SystemModuleCategory.Shields | SystemModuleCategory.Computer | SystemModuleCategory.Reactor;
                OverallEffectBudgetMultiplier = 5f;
                TypeForVarietyComparisons = SystemModuleType.PowerAmplifier;
                actualType = SystemModuleType.PowerAmplifier;
                
                switch (Type)
                {
                    case SystemModuleType.PowerAmplifier:
                        // The reactor-bound power entry uses a per-effect multiplier of 1.2f.
                        // Every other entry in this family keeps 1f.
                        AddEntry(ModuleEffectType.IncreasePowerGeneration, EntitySystemCategory.Reactor, 1f, 1.2f);
                        AddEntry(ModuleEffectType.IncreaseMaxHealth, EntitySystemCategory.Shields, 1f, 1f);
                        AddEntry(ModuleEffectType.IncreaseMaxStoredStealthTurns, EntitySystemCategory.Propulsion, 1f, 1f);
                        AddEntry(ModuleEffectType.IncreaseSensorRange, EntitySystemCategory.Computer, 1f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAttackPower, EntitySystemCategory.Weapon, 1f, 1f);
                        break;
                    case SystemModuleType.PowerAmplifier2:
                        AddEntry(ModuleEffectType.IncreasePowerGeneration, EntitySystemCategory.Reactor, .8f, 1.2f);
                        AddEntry(ModuleEffectType.IncreaseMaxHealth, EntitySystemCategory.Shields, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseMaxStoredStealthTurns, EntitySystemCategory.Propulsion, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseSensorRange, EntitySystemCategory.Computer, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAttackPower, EntitySystemCategory.Weapon, .8f, 1f);
                        // Here the extra .2f is unbound, so each bound category sums to .8f + .2f
                        // = 1f. For example, Propulsion sums its .8f stealth entry plus this
                        // entry.
                        AddEntry(ModuleEffectType.IncreaseAllPropulsionStats_ExoWide, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.PowerAmplifier3:
                        AddEntry(ModuleEffectType.IncreasePowerGeneration, EntitySystemCategory.Reactor, .8f, 1.2f);
                        AddEntry(ModuleEffectType.IncreaseMaxHealth, EntitySystemCategory.Shields, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseMaxStoredStealthTurns, EntitySystemCategory.Propulsion, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseSensorRange, EntitySystemCategory.Computer, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAttackPower, EntitySystemCategory.Weapon, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAllShieldStats_ExoWide, EntitySystemCategory.None, .2f, 1f);
                        break;
                }
                
                // Excludes all five bound main effects, leaving the exo-wide groups, regeneration,
                // damage reduction, power reduction and trap avoidance in the pool.
                Helper_AddStandardNonWeaponPartPrefixesAndSuffixes(ModuleEffectType.IncreasePowerGeneration, ModuleEffectType.IncreaseMaxHealth, ModuleEffectType.IncreaseMaxStoredStealthTurns, ModuleEffectType.IncreaseSensorRange, ModuleEffectType.IncreaseAttackPower);
                break;
            case SystemModuleType.MagneticContainmentChamber:
            // Binds power generation to Reactor and area of effect to Weapon. The Category flags
            // are AreaOfEffectWeapons and Reactor.
            case SystemModuleType.MagneticContainmentChamber2:
            case SystemModuleType.MagneticContainmentChamber3:
            case SystemModuleType.MagneticContainmentChamber4:
            case SystemModuleType.MagneticContainmentChamber5:

                Category = SystemModuleCategory.AreaOfEffectWeapons | SystemModuleCategory.Reactor;
                OverallEffectBudgetMultiplier = 2f;
                TypeForVarietyComparisons = SystemModuleType.MagneticContainmentChamber;
                actualType = SystemModuleType.MagneticContainmentChamber;
                
                switch (Type)
                {
                    case SystemModuleType.MagneticContainmentChamber:
                        AddEntry(ModuleEffectType.IncreasePowerGeneration, EntitySystemCategory.Reactor, 1f, 1f);
                        // The base gives each bound category a full 1f. Variants keep .8f on each
                        // and add an unbound .2f, which completes the 1f for both bound
                        // categories.
                        AddEntry(ModuleEffectType.IncreaseAreaOfEffect, EntitySystemCategory.Weapon, 1f, 1f);
                        break;
                    case SystemModuleType.MagneticContainmentChamber2:
                        AddEntry(ModuleEffectType.IncreasePowerGeneration, EntitySystemCategory.Reactor, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAreaOfEffect, EntitySystemCategory.Weapon, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseSensorRange, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.MagneticContainmentChamber3:
                        AddEntry(ModuleEffectType.IncreasePowerGeneration, EntitySystemCategory.Reactor, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAreaOfEffect, EntitySystemCategory.Weapon, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAttackPower_ExoWide, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.MagneticContainmentChamber4:
                        AddEntry(ModuleEffectType.IncreasePowerGeneration, EntitySystemCategory.Reactor, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAreaOfEffect, EntitySystemCategory.Weapon, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseMaxHealth, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.MagneticContainmentChamber5:
                        AddEntry(ModuleEffectType.IncreasePowerGeneration, EntitySystemCategory.Reactor, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAreaOfEffect, EntitySystemCategory.Weapon, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseDamageReduction, EntitySystemCategory.None, .2f, 1f);
                        break;
                }
                
                // Both bound main effects are excluded. This branch also lowers the seeding count
                // to 8, after the helper call.
                Helper_AddStandardNonWeaponPartPrefixesAndSuffixes(ModuleEffectType.IncreasePowerGeneration, ModuleEffectType.IncreaseAreaOfEffect);
                RewardBagSeedingCount = 8;
                break;
            case SystemModuleType.AuxiliaryCoolantTank:
            // Mirrors the PowerAmplifier layout, but moves the 1.2f per-effect multiplier from
            // power generation to the shield, propulsion and computer entries.
            case SystemModuleType.AuxiliaryCoolantTank2:
            case SystemModuleType.AuxiliaryCoolantTank3:
            case SystemModuleType.AuxiliaryCoolantTank4:
                
                Category = SystemModuleCategory.Weapons | SystemModuleCategory.Propulsion | SystemModuleCategory.Shields | SystemModuleCategory.Computer | SystemModuleCategory.Reactor;
                OverallEffectBudgetMultiplier = 5f;
                TypeForVarietyComparisons = SystemModuleType.AuxiliaryCoolantTank;
                actualType = SystemModuleType.AuxiliaryCoolantTank;
                
                switch (Type)
                {
                    case SystemModuleType.AuxiliaryCoolantTank:
                        AddEntry(ModuleEffectType.IncreasePowerGeneration, EntitySystemCategory.Reactor, 1f, 1f);
                        // Shares still sum to 1f per bound category. The 1.2f multiplier is a
                        // separate argument and takes no part in the share check.
                        AddEntry(ModuleEffectType.IncreaseMaxHealth, EntitySystemCategory.Shields, 1f, 1.2f);
                        AddEntry(ModuleEffectType.IncreaseMaxStoredStealthTurns, EntitySystemCategory.Propulsion, 1f, 1.2f);
                        AddEntry(ModuleEffectType.IncreaseSensorRange, EntitySystemCategory.Computer, 1f, 1.2f);
                        AddEntry(ModuleEffectType.IncreaseAttackPower, EntitySystemCategory.Weapon, 1f, 1f);
                        break;
                    case SystemModuleType.AuxiliaryCoolantTank2:
                        AddEntry(ModuleEffectType.IncreasePowerGeneration, EntitySystemCategory.Reactor, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseMaxHealth, EntitySystemCategory.Shields, .8f, 1.2f);
                        AddEntry(ModuleEffectType.IncreaseMaxStoredStealthTurns, EntitySystemCategory.Propulsion, .8f, 1.2f);
                        AddEntry(ModuleEffectType.IncreaseSensorRange, EntitySystemCategory.Computer, .8f, 1.2f);
                        AddEntry(ModuleEffectType.IncreaseAttackPower, EntitySystemCategory.Weapon, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAllPropulsionStats_ExoWide, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.AuxiliaryCoolantTank3:
                        AddEntry(ModuleEffectType.IncreasePowerGeneration, EntitySystemCategory.Reactor, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseMaxHealth, EntitySystemCategory.Shields, .8f, 1.2f);
                        AddEntry(ModuleEffectType.IncreaseMaxStoredStealthTurns, EntitySystemCategory.Propulsion, .8f, 1.2f);
                        AddEntry(ModuleEffectType.IncreaseSensorRange, EntitySystemCategory.Computer, .8f, 1.2f);
                        AddEntry(ModuleEffectType.IncreaseAttackPower, EntitySystemCategory.Weapon, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAllShieldStats_ExoWide, EntitySystemCategory.None, .2f, 1f);
                        break;
                    case SystemModuleType.AuxiliaryCoolantTank4:
                        AddEntry(ModuleEffectType.IncreasePowerGeneration, EntitySystemCategory.Reactor, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseMaxHealth, EntitySystemCategory.Shields, .8f, 1.2f);
                        AddEntry(ModuleEffectType.IncreaseMaxStoredStealthTurns, EntitySystemCategory.Propulsion, .8f, 1.2f);
                        AddEntry(ModuleEffectType.IncreaseSensorRange, EntitySystemCategory.Computer, .8f, 1.2f);
                        AddEntry(ModuleEffectType.IncreaseAttackPower, EntitySystemCategory.Weapon, .8f, 1f);
                        AddEntry(ModuleEffectType.IncreaseAttackPower_ExoWide, EntitySystemCategory.None, .2f, 1f);
                        break;
                }
                
                // Uses the same five exclusions as PowerAmplifier, so the two families roll from
                // the same affix groups.
                Helper_AddStandardNonWeaponPartPrefixesAndSuffixes(ModuleEffectType.IncreasePowerGeneration, ModuleEffectType.IncreaseMaxHealth, ModuleEffectType.IncreaseMaxStoredStealthTurns, ModuleEffectType.IncreaseSensorRange, ModuleEffectType.IncreaseAttackPower);
                break;
            #endregion
            // Reached by any value that has no case and is not deprecated, None or Length.
            // Initialize does not catch this, so adding a SystemModuleType needs a matching case
            // or a name starting with Deprecated.
            default:
                throw new Exception("SystemModuleTypeData.ctor: no switch case defined for SystemModuleType '" + Type + "'!");
        }

        // Generators are exempt because part of their value comes from PowerGeneratorQuality.
        // Their effect shares may sum below 1f, as with the lone .2f entries in AuxiliaryReactor2
        // to 5.
        if (PowerGeneratorQuality <= 0f)
        {
            //as long as this is not a generator, then each system category must have a total positive level portion of exactly 1f
            //So let's verify that        

            for (EntitySystemCategory category = EntitySystemCategory.Weapon; category <= EntitySystemCategory.Computer; category++)
            {
                // The enclosing loop increments the enum from Weapon to Computer, so it visits
                // every value whose number lies between those two. For each category, the sum
                // takes unbound (None) entries plus the entries bound to that category.
                float totalLevelPortion = 0f;

                // The first flag is set by any bound entry, including one bound to the current
                // category. In effect it means the type has at least one bound entry at all.
                bool hasEffectSpecificToOtherCategory = false;
                bool hasEffectSpecificToThisCategory = false;
                for (int i = 0; i < AlwaysPresentEffects.Count; i++)
                {
                    ModuleEffectTemplate entry = AlwaysPresentEffects[i];
                    if (entry.AppliesOnlyToSystemCategory != EntitySystemCategory.None)
                    {
                        hasEffectSpecificToOtherCategory = true;
                        if (entry.AppliesOnlyToSystemCategory == category)
                            hasEffectSpecificToThisCategory = true;
                    }

                    // Skips entries bound to some other category. For example, on EmitterMatrix
                    // while checking Weapon, the Shields-bound health entry is skipped and the
                    // Weapon-bound attack entry is summed.
                    if (entry.AppliesOnlyToSystemCategory != EntitySystemCategory.None &&
                        entry.AppliesOnlyToSystemCategory != category)
                        continue;

                    totalLevelPortion += entry.PortionOfLevelsToSpendOnThis;
                }

                // An exact float comparison. The shares used above reach exactly 1f in single
                // precision. Zero also passes, which covers a category that a type with only bound
                // entries does not touch.
                if (totalLevelPortion == 1f || totalLevelPortion == 0f)
                    continue; //all good!
                // A type with bound entries may leave a category without one at any sum. For
                // example, EmitterMatrix2 sums only its unbound .2f for a category with no bound
                // entry, and it still passes here because its bound entries target Shields and
                // Weapon.
                if (hasEffectSpecificToOtherCategory &&
                    hasEffectSpecificToThisCategory == false)
                    continue; //also fine

                //if we get here, this has a serious problem
                ZenmevelDebugging.ZenmevelDebugLog("SystemModuleType.ctor: Erorr, type " + Type + " has a total PortionOfLevelsToSpendOnThis of " + totalLevelPortion + " for EntitySystemCategory." + category + ", but needs to be exactly 1f or 0f (unless PowerGeneratorQuality > 0f)");
            }
        }

        // Every case above sets Category, so this warning only fires for a new case that forgets
        // to. The early returns never reach it.
        if (Category == SystemModuleCategory.None)
            ZenmevelDebugging.ZenmevelDebugLog("Warning: SystemModuleType." + Type + " has no category defined");

        // The key uses the family base's enum name, so LaserScope3 reads the key
        // SystemModule_Name_LaserScope.
        Name = Language.Current.GetValue("SystemModule_Name_" + actualType);
        // Uses the same family-base scheme as Name, with the SystemModule_Desc_ prefix.
        Description = Language.Current.GetValue("SystemModule_Desc_" + actualType);
        // The path uses the exact Type, for example ExoParts/LaserScope3, with 64, no compression
        // and clamped texture wrapping passed to LoadImage.
        Icon = Game.Instance.LoadImage("ExoParts/" + Type, 64, CompressionType.None, UnityEngine.TextureWrapMode.Clamp);
    }

    /// <summary>
    /// Adds the weapon affix pool in six groups. Ammo, area, attack power and range use weights of
    /// 20 minor and 10 major, power reduction uses 6 and 3, and exo attack power uses 2 and 1. A
    /// group is skipped when its effect appears anywhere in ExcludeThisEffectType. Unlike the
    /// non-weapon helper, this one ignores Category.
    /// </summary>
    private void Helper_AddStandardWeaponPartPrefixesAndSuffixes(params ModuleEffectType[] ExcludeThisEffectType)
    {
        // Each group that runs adds two prefixes and two suffixes. With one exclusion, five groups
        // run, giving ten prefix additions and ten suffix additions.
        if (!ZenmevelArrayMethods.Contains(ExcludeThisEffectType, ModuleEffectType.IncreaseAmmoCapacity))
        {
            AddPrefix(ModulePrefixOrSuffixType.Ammo_Prefix_Minor, 20);
            AddPrefix(ModulePrefixOrSuffixType.Ammo_Prefix_Major, 10);
            AddSuffix(ModulePrefixOrSuffixType.Ammo_Suffix_Minor, 20);
            AddSuffix(ModulePrefixOrSuffixType.Ammo_Suffix_Major, 10);
        }

        if (!ZenmevelArrayMethods.Contains(ExcludeThisEffectType, ModuleEffectType.IncreaseAreaOfEffect))
        {
            AddPrefix(ModulePrefixOrSuffixType.AOE_Prefix_Minor, 20);
            AddPrefix(ModulePrefixOrSuffixType.AOE_Prefix_Major, 10);
            AddSuffix(ModulePrefixOrSuffixType.AOE_Suffix_Minor, 20);
            AddSuffix(ModulePrefixOrSuffixType.AOE_Suffix_Major, 10);
        }

        if (!ZenmevelArrayMethods.Contains(ExcludeThisEffectType, ModuleEffectType.IncreaseAttackPower))
        {
            AddPrefix(ModulePrefixOrSuffixType.AttackPower_Prefix_Minor, 20);
            AddPrefix(ModulePrefixOrSuffixType.AttackPower_Prefix_Major, 10);
            AddSuffix(ModulePrefixOrSuffixType.AttackPower_Suffix_Minor, 20);
            AddSuffix(ModulePrefixOrSuffixType.AttackPower_Suffix_Major, 10);
        }

        if (!ZenmevelArrayMethods.Contains(ExcludeThisEffectType, ModuleEffectType.IncreaseAttackRange))
        {
            AddPrefix(ModulePrefixOrSuffixType.AttackRange_Prefix_Minor, 20);
            AddPrefix(ModulePrefixOrSuffixType.AttackRange_Prefix_Major, 10);
            AddSuffix(ModulePrefixOrSuffixType.AttackRange_Suffix_Minor, 20);
            AddSuffix(ModulePrefixOrSuffixType.AttackRange_Suffix_Major, 10);
        }

        if (!ZenmevelArrayMethods.Contains(ExcludeThisEffectType, ModuleEffectType.ReducesSystemPowerUsage))
        {
            // Power reduction is rarer on weapon parts, at 6 and 3 against 20 and 10 for the core
            // weapon stats. The non-weapon helper uses 2 and 1 for the same group.
            AddPrefix(ModulePrefixOrSuffixType.SystemPowerReduction_Prefix_Minor, 6);
            AddPrefix(ModulePrefixOrSuffixType.SystemPowerReduction_Prefix_Major, 3);
            AddSuffix(ModulePrefixOrSuffixType.SystemPowerReduction_Suffix_Minor, 6);
            AddSuffix(ModulePrefixOrSuffixType.SystemPowerReduction_Suffix_Major, 3);
        }

        if (!ZenmevelArrayMethods.Contains(ExcludeThisEffectType, ModuleEffectType.IncreaseAttackPower_ExoWide))
        {
            // The rarest weapon group. Its weights of 2 and 1 match those the non-weapon helper
            // uses for the same group.
            AddPrefix(ModulePrefixOrSuffixType.ExoAttackPower_Prefix_Minor, 2);
            AddPrefix(ModulePrefixOrSuffixType.ExoAttackPower_Prefix_Major, 1);
            AddSuffix(ModulePrefixOrSuffixType.ExoAttackPower_Suffix_Minor, 2);
            AddSuffix(ModulePrefixOrSuffixType.ExoAttackPower_Suffix_Major, 1);
        }
    }

    /// <summary>
    /// Adds the non-weapon affix pool at weights of 2 minor and 1 major for every group, minus the
    /// excluded effects. Some groups test Category with ==, so they run only when Category is
    /// exactly one flag: stealth and self-destruction for Propulsion, and hacking, virus, sentry
    /// turrets and mines for Computer.
    /// </summary>
    private void Helper_AddStandardNonWeaponPartPrefixesAndSuffixes(params ModuleEffectType[] ExcludeThisEffectType)
    {
        // StealthGenerator is exactly Propulsion but excludes stealth, so it skips this block and
        // still gets self-destruction further down. OverloadCircuit gets the reverse, and
        // AuxiliaryReactor, which is Propulsion | Shields, gets neither.
        if (Category == SystemModuleCategory.Propulsion)
        {
            if (!ZenmevelArrayMethods.Contains(ExcludeThisEffectType, ModuleEffectType.IncreaseMaxStoredStealthTurns))
            {
                AddPrefix(ModulePrefixOrSuffixType.StealthTotal_Prefix_Minor, 2);
                AddPrefix(ModulePrefixOrSuffixType.StealthTotal_Prefix_Major, 1);
                AddSuffix(ModulePrefixOrSuffixType.StealthTotal_Suffix_Minor, 2);
                AddSuffix(ModulePrefixOrSuffixType.StealthTotal_Suffix_Major, 1);
            }
        }

        // The general groups from here on run for every caller unless excluded. They include
        // sensor, health, regeneration, damage reduction, power reduction, the exo-wide stats,
        // power generation and trap avoidance.
        if (!ZenmevelArrayMethods.Contains(ExcludeThisEffectType, ModuleEffectType.IncreaseSensorRange))
        {
            AddPrefix(ModulePrefixOrSuffixType.SensorRange_Prefix_Minor, 2);
            AddPrefix(ModulePrefixOrSuffixType.SensorRange_Prefix_Major, 1);
            AddSuffix(ModulePrefixOrSuffixType.SensorRange_Suffix_Minor, 2);
            AddSuffix(ModulePrefixOrSuffixType.SensorRange_Suffix_Major, 1);
        }

        if (!ZenmevelArrayMethods.Contains(ExcludeThisEffectType, ModuleEffectType.IncreaseMaxHealth))
        {
            AddPrefix(ModulePrefixOrSuffixType.MaxHealth_Prefix_Minor, 2);
            AddPrefix(ModulePrefixOrSuffixType.MaxHealth_Prefix_Major, 1);
            AddSuffix(ModulePrefixOrSuffixType.MaxHealth_Suffix_Minor, 2);
            AddSuffix(ModulePrefixOrSuffixType.MaxHealth_Suffix_Major, 1);
        }

        if (!ZenmevelArrayMethods.Contains(ExcludeThisEffectType, ModuleEffectType.IncreaseAutohealPerTurn))
        {
            AddPrefix(ModulePrefixOrSuffixType.Regen_Prefix_Minor, 2);
            AddPrefix(ModulePrefixOrSuffixType.Regen_Prefix_Major, 1);
            AddSuffix(ModulePrefixOrSuffixType.Regen_Suffix_Minor, 2);
            AddSuffix(ModulePrefixOrSuffixType.Regen_Suffix_Major, 1);
        }

        if (!ZenmevelArrayMethods.Contains(ExcludeThisEffectType, ModuleEffectType.IncreaseDamageReduction))
        {
            AddPrefix(ModulePrefixOrSuffixType.DamageReduction_Prefix_Minor, 2);
            AddPrefix(ModulePrefixOrSuffixType.DamageReduction_Prefix_Major, 1);
            AddSuffix(ModulePrefixOrSuffixType.DamageReduction_Suffix_Minor, 2);
            AddSuffix(ModulePrefixOrSuffixType.DamageReduction_Suffix_Major, 1);
        }

        // Scanner is exactly Computer and excludes only sensor range, so it gets hacking affixes
        // here even though Scanner3 has a fixed .2f hacking effect.
        if (Category == SystemModuleCategory.Computer)
        {
            if (!ZenmevelArrayMethods.Contains(ExcludeThisEffectType, ModuleEffectType.IncreaseMaxHackingPoints))
            {
                AddPrefix(ModulePrefixOrSuffixType.Hacking_Prefix_Minor, 2);
                AddPrefix(ModulePrefixOrSuffixType.Hacking_Prefix_Major, 1);
                AddSuffix(ModulePrefixOrSuffixType.Hacking_Suffix_Minor, 2);
                AddSuffix(ModulePrefixOrSuffixType.Hacking_Suffix_Major, 1);
            }
        }

        // Uses weights of 2 and 1 here, against 6 and 3 in the weapon helper, so power reduction
        // is much less likely on non-weapon parts.
        if (!ZenmevelArrayMethods.Contains(ExcludeThisEffectType, ModuleEffectType.ReducesSystemPowerUsage))
        {
            AddPrefix(ModulePrefixOrSuffixType.SystemPowerReduction_Prefix_Minor, 2);
            AddPrefix(ModulePrefixOrSuffixType.SystemPowerReduction_Prefix_Major, 1);
            AddSuffix(ModulePrefixOrSuffixType.SystemPowerReduction_Suffix_Minor, 2);
            AddSuffix(ModulePrefixOrSuffixType.SystemPowerReduction_Suffix_Major, 1);
        }

        if (!ZenmevelArrayMethods.Contains(ExcludeThisEffectType, ModuleEffectType.IncreaseAttackPower_ExoWide))
        {
            AddPrefix(ModulePrefixOrSuffixType.ExoAttackPower_Prefix_Minor, 2);
            AddPrefix(ModulePrefixOrSuffixType.ExoAttackPower_Prefix_Major, 1);
            AddSuffix(ModulePrefixOrSuffixType.ExoAttackPower_Suffix_Minor, 2);
            AddSuffix(ModulePrefixOrSuffixType.ExoAttackPower_Suffix_Major, 1);
        }

        if (!ZenmevelArrayMethods.Contains(ExcludeThisEffectType, ModuleEffectType.IncreaseAllShieldStats_ExoWide))
        {
            AddPrefix(ModulePrefixOrSuffixType.ExoShieldStats_Prefix_Minor, 2);
            AddPrefix(ModulePrefixOrSuffixType.ExoShieldStats_Prefix_Major, 1);
            AddSuffix(ModulePrefixOrSuffixType.ExoShieldStats_Suffix_Minor, 2);
            AddSuffix(ModulePrefixOrSuffixType.ExoShieldStats_Suffix_Major, 1);
        }

        if (!ZenmevelArrayMethods.Contains(ExcludeThisEffectType, ModuleEffectType.IncreaseAllPropulsionStats_ExoWide))
        {
            AddPrefix(ModulePrefixOrSuffixType.ExoPropulsionStats_Prefix_Minor, 2);
            AddPrefix(ModulePrefixOrSuffixType.ExoPropulsionStats_Prefix_Major, 1);
            AddSuffix(ModulePrefixOrSuffixType.ExoPropulsionStats_Suffix_Minor, 2);
            AddSuffix(ModulePrefixOrSuffixType.ExoPropulsionStats_Suffix_Major, 1);
        }

        if (!ZenmevelArrayMethods.Contains(ExcludeThisEffectType, ModuleEffectType.IncreaseAllComputerStats_ExoWide))
        {
            AddPrefix(ModulePrefixOrSuffixType.ExoComputerStats_Prefix_Minor, 2);
            AddPrefix(ModulePrefixOrSuffixType.ExoComputerStats_Prefix_Major, 1);
            AddSuffix(ModulePrefixOrSuffixType.ExoComputerStats_Suffix_Minor, 2);
            AddSuffix(ModulePrefixOrSuffixType.ExoComputerStats_Suffix_Major, 1);
        }

        // Power generation affixes stay available to non-weapon parts unless excluded, as
        // PowerAmplifier, MagneticContainmentChamber and AuxiliaryCoolantTank do.
        if (!ZenmevelArrayMethods.Contains(ExcludeThisEffectType, ModuleEffectType.IncreasePowerGeneration))
        {
            AddPrefix(ModulePrefixOrSuffixType.SystemPowerGeneration_Prefix_Minor, 2);
            AddPrefix(ModulePrefixOrSuffixType.SystemPowerGeneration_Prefix_Major, 1);
            AddSuffix(ModulePrefixOrSuffixType.SystemPowerGeneration_Suffix_Minor, 2);
            AddSuffix(ModulePrefixOrSuffixType.SystemPowerGeneration_Suffix_Major, 1);
        }

        if (!ZenmevelArrayMethods.Contains(ExcludeThisEffectType, ModuleEffectType.IncreaseTrapAvoidanceLevel))
        {
            AddPrefix(ModulePrefixOrSuffixType.TrapAvoidance_Prefix_Minor, 2);
            AddPrefix(ModulePrefixOrSuffixType.TrapAvoidance_Prefix_Major, 1);
            AddSuffix(ModulePrefixOrSuffixType.TrapAvoidance_Suffix_Minor, 2);
            AddSuffix(ModulePrefixOrSuffixType.TrapAvoidance_Suffix_Major, 1);
        }

        // Split from the stealth block at the top, so for a Propulsion part the order in which
        // affixes enter the bags runs stealth first and self-destruction last.
        if (Category == SystemModuleCategory.Propulsion)
        {
            if (!ZenmevelArrayMethods.Contains(ExcludeThisEffectType, ModuleEffectType.IncreaseSelfDestructionLevel))
            {
                AddPrefix(ModulePrefixOrSuffixType.SelfDestruction_Prefix_Minor, 2);
                AddPrefix(ModulePrefixOrSuffixType.SelfDestruction_Prefix_Major, 1);
                AddSuffix(ModulePrefixOrSuffixType.SelfDestruction_Suffix_Minor, 2);
                AddSuffix(ModulePrefixOrSuffixType.SelfDestruction_Suffix_Major, 1);
            }
        }

        // The three remaining Computer-only groups. Hacking is handled earlier, so a Computer
        // part's bags receive hacking, then the general groups, then these.
        if (Category == SystemModuleCategory.Computer)
        {
            if (!ZenmevelArrayMethods.Contains(ExcludeThisEffectType, ModuleEffectType.IncreaseVirusLevel))
            {
                AddPrefix(ModulePrefixOrSuffixType.Virus_Prefix_Minor, 2);
                AddPrefix(ModulePrefixOrSuffixType.Virus_Prefix_Major, 1);
                AddSuffix(ModulePrefixOrSuffixType.Virus_Suffix_Minor, 2);
                AddSuffix(ModulePrefixOrSuffixType.Virus_Suffix_Major, 1);
            }

            if (!ZenmevelArrayMethods.Contains(ExcludeThisEffectType, ModuleEffectType.IncreaseMaxSentryTurretPoints))
            {
                AddPrefix(ModulePrefixOrSuffixType.SentryTurrets_Prefix_Minor, 2);
                AddPrefix(ModulePrefixOrSuffixType.SentryTurrets_Prefix_Major, 1);
                AddSuffix(ModulePrefixOrSuffixType.SentryTurrets_Suffix_Minor, 2);
                AddSuffix(ModulePrefixOrSuffixType.SentryTurrets_Suffix_Major, 1);
            }

            if (!ZenmevelArrayMethods.Contains(ExcludeThisEffectType, ModuleEffectType.IncreaseMaxMineLayerPoints))
            {
                AddPrefix(ModulePrefixOrSuffixType.Mines_Prefix_Minor, 2);
                AddPrefix(ModulePrefixOrSuffixType.Mines_Prefix_Major, 1);
                AddSuffix(ModulePrefixOrSuffixType.Mines_Suffix_Minor, 2);
                AddSuffix(ModulePrefixOrSuffixType.Mines_Suffix_Major, 1);
            }
        }
    }

    /// <summary>
    /// Looks up the affix's data to confirm it is a prefix. A suffix passed here is reported and
    /// dropped, so PossiblePrefixes never receives the wrong kind.
    /// ModulePrefixOrSuffixTypeData.Lookup must hold an entry for fixType before this runs.
    /// </summary>
    private void AddPrefix(ModulePrefixOrSuffixType fixType, int frequency)
    {
        ModulePrefixOrSuffixTypeData data = ModulePrefixOrSuffixTypeData.Lookup[(int)fixType];
        if (data.Category != ModulePrefixOrSuffixCateogry.Prefix)
        {
            ZenmevelDebugging.ZenmevelDebugLog("SystemModuleTypeData.AddPrefix: Error! Tried to add " + data.Type + ", which is a suffix, not a prefix.");
            return;
        }
        // frequency is the draw weight inside the bag. The helpers pass the minor affix at twice
        // the weight of the major one.
        PossiblePrefixes.AddItem(fixType, frequency);
    }

    /// <summary>
    /// Mirror of AddPrefix. A prefix passed here is reported and dropped instead of reaching
    /// PossibleSuffixes.
    /// </summary>
    private void AddSuffix(ModulePrefixOrSuffixType fixType, int frequency)
    {
        ModulePrefixOrSuffixTypeData data = ModulePrefixOrSuffixTypeData.Lookup[(int)fixType];
        if (data.Category != ModulePrefixOrSuffixCateogry.Suffix)
        {
            ZenmevelDebugging.ZenmevelDebugLog("SystemModuleTypeData.AddSuffix: Error! Tried to add " + data.Type + ", which is a prefix, not a suffix.");
            return;
        }
        PossibleSuffixes.AddItem(fixType, frequency);
    }

    /// <summary>
    /// Entries keep their call order in AlwaysPresentEffects. The constructor's share check later
    /// reads AppliesOnlyToSystemCategory and PortionOfLevelsToSpendOnThis back from each created
    /// template.
    /// </summary>
    private void AddEntry(ModuleEffectType effectType, EntitySystemCategory AppliesOnlyToSystemCategory, float portion, float EffectiveBudgetMultiplier)
    {
        AlwaysPresentEffects.Add(ModuleEffectTemplate.Create(effectType, AppliesOnlyToSystemCategory, portion, EffectiveBudgetMultiplier));
    }

    /// <summary>
    /// Fills Lookup once, building each type in enum order from AuxiliaryMultiStorage up to the
    /// Length sentinel. An exception from a constructor, such as the default case, propagates out,
    /// and the slots after it stay null.
    /// </summary>
    public static void Initialize()
    {
        if (HasInitialized)
            return;
        HasInitialized = true;

        int prefixSuffixCombosCount = 0;
        // Incrementing the enum visits every integer between the bounds, so a gap in the enum's
        // numbering would reach the default case and throw.
        for (SystemModuleType type = SystemModuleType.AuxiliaryMultiStorage; type < SystemModuleType.Length; type++)
        {
            // Stores the new instance in the table and keeps a local reference in one step.
            // Deprecated types are still stored, as empty instances.
            SystemModuleTypeData data = Lookup[(int)type] = new SystemModuleTypeData(type);

            // Deprecated types have empty bags, so they are left out of the combination count.
            if (data.IsDeprecated)
                continue;

            prefixSuffixCombosCount += data.GetDistinctNumberOfPrefixSuffixCombinations();
        }
    }

    /// <summary>
    /// Icon is null for types that returned early from the constructor, hence the null check before
    /// CheckIfNeedsToLoad.
    /// </summary>
    public void PreloadAllImages()
    {
        if (Icon != null)
            Icon.CheckIfNeedsToLoad();
    }

    /// <summary>
    /// Counts pairs in which either side may be absent, with the +1 on each side standing for no
    /// prefix or no suffix. Bag sizes of 4 and 6 give 5 * 7 = 35, and two empty bags give 1.
    /// </summary>
    public int GetDistinctNumberOfPrefixSuffixCombinations()
    {
        return (PossiblePrefixes.InternalListSize + 1) * (PossibleSuffixes.InternalListSize + 1);
    }
}
