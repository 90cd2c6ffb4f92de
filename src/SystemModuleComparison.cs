/*
 * Provides the ways a list of system modules can be compared, filtered, sorted and labelled: by
 * level with rarity, by type name, by power impact, or by the summed magnitude of one effect type.
 * Initialize builds the full set once, one comparison per effect type in display order, and must
 * run before SetWorkingComparisonsListForModules, which copies into the public
 * WorkingComparisonsList only those comparisons that apply to the given modules. A chosen
 * comparison then sorts a module list in place, drops modules it cannot rank, and formats each
 * module's value for display. GetValueFor is the shared source of the values that the display,
 * filter and sort paths use.
 */
using System;
using System.Collections.Generic;

public class SystemModuleComparison
{
    private static readonly List<SystemModuleComparison> AllComparisonsList = new List<SystemModuleComparison>();

    public static readonly List<SystemModuleComparison> WorkingComparisonsList = new List<SystemModuleComparison>();

    private SystemModuleComparisonType Type = SystemModuleComparisonType.None;

    private ModuleEffectType RelatedEffectType = ModuleEffectType.None;

    private SystemModuleComparison()
    {
    }

    private static SystemModuleComparison Create(SystemModuleComparisonType Type, ModuleEffectType RelatedEffectType)
    {
        SystemModuleComparison systemModuleComparison = new SystemModuleComparison();
        systemModuleComparison.Type = Type;
        systemModuleComparison.RelatedEffectType = RelatedEffectType;
        return systemModuleComparison;
    }

    public string GetDisplayStringFor(SystemModule Module, EntitySystemCategory SystemCategoryContext)
    {
        switch (Type)
        {
            // Normal and Type both show the base item level as a Roman numeral, even though Type
            // sorts by name.
            case SystemModuleComparisonType.Normal:
                return Configuration.GetRomanNumeralStringForInteger(Module.BaseItemLevel);
            case SystemModuleComparisonType.Type:
                return Configuration.GetRomanNumeralStringForInteger(Module.BaseItemLevel);
            case SystemModuleComparisonType.Power:
                return Module.PowerBalanceImpact.ToString();
            case SystemModuleComparisonType.EffectMagnitude:
                // Fractions display as percents unless the effect type asks for whole numbers, so
                // 0.25 shows as "25" and a whole-number effect of 3 shows as "3"; the "0" format
                // rounds away decimals.
                float magnitude = (float)GetValueFor(Module, SystemCategoryContext);
                if (!ModuleEffectTypeData.Lookup[(int)RelatedEffectType].DisplayAsWholeNumberInsteadOfPercent)
                {
                    magnitude *= 100f;
                }

                return magnitude.ToString("0");
            default:
                return Module.BaseItemLevel.ToString();
        }
    }

    private bool GetPassesFilter(SystemModule Module, EntitySystemCategory SystemCategoryContext)
    {
        switch (Type)
        {
            case SystemModuleComparisonType.Normal:
            case SystemModuleComparisonType.Type:
            case SystemModuleComparisonType.Power:
                return true;
            // A module whose matching effects sum to zero (or that has none) has nothing to rank
            // by this effect and is filtered out.
            case SystemModuleComparisonType.EffectMagnitude:
                IComparable valueFor = GetValueFor(Module, SystemCategoryContext);
                // The cast through object unboxes the float that GetValueFor returns for this
                // comparison type.
                return !((float)(object)valueFor == 0f);
            default:
                return true;
        }
    }

    private IComparable GetValueFor(SystemModule Module, EntitySystemCategory SystemCategoryContext)
    {
        switch (Type)
        {
            // Rarity is weighted by 100 so it outranks base level while levels stay below 100: a
            // rarity adding 2 with level 15 gives 215, which beats rarity 1 with level 90 (190).
            case SystemModuleComparisonType.Normal:
                return Module.RarityData.AmountToAddToItemLevel * 100 + Module.BaseItemLevel;
            case SystemModuleComparisonType.Type:
                return Module.TypeData.Name;
            case SystemModuleComparisonType.Power:
                return Module.PowerBalanceImpact;
            // Sums every effect of the related type that applies in this category, so two +0.1
            // effects give 0.2.
            case SystemModuleComparisonType.EffectMagnitude:
                {
                    float magnitude = 0f;
                    for (int i = 0; i < Module.Effects.Count; i++)
                    {
                        ModuleEffect moduleEffect = Module.Effects[i];
                        if (moduleEffect.TypeData.Type != RelatedEffectType)
                        {
                            continue;
                        }

                        // A category of 0 on either the effect or the context acts as a wildcard;
                        // only two different non-zero categories exclude the effect.
                        if (moduleEffect.AppliesOnlyToSystemCategory != 0 && SystemCategoryContext != 0 && moduleEffect.AppliesOnlyToSystemCategory != SystemCategoryContext)
                        {
                            continue;
                        }

                        magnitude += moduleEffect.Magnitude;
                    }

                    return magnitude;
                }
            default:
                return 0;
        }
    }

    public string GetName()
    {
        switch (Type)
        {
            case SystemModuleComparisonType.EffectMagnitude:
                // Effect names carry a "{0}" placeholder for the amount, shown as "X" when naming
                // the comparison.
                return ModuleEffectTypeData.Lookup[(int)RelatedEffectType].Name.Replace("{0}", "X");
        }

        // Other comparison names come from the language table, keyed by the comparison type's enum
        // name.
        return Language.Current.GetValue("SystemModuleComparisonType_Name_" + Type);
    }

    public static void Initialize()
    {
        AllComparisonsList.Add(Create(SystemModuleComparisonType.Normal, ModuleEffectType.None));
        AllComparisonsList.Add(Create(SystemModuleComparisonType.Type, ModuleEffectType.None));
        AllComparisonsList.Add(Create(SystemModuleComparisonType.Power, ModuleEffectType.None));
        for (int i = 0; i < ModuleEffectTypeData.ListByDisplayOrder.Count; i++)
        {
            AllComparisonsList.Add(Create(SystemModuleComparisonType.EffectMagnitude, ModuleEffectTypeData.ListByDisplayOrder[i].Type));
        }
    }

    /// <summary>
    /// Rebuilds the working list from scratch on each call, keeping all non-effect comparisons and
    /// only those effect comparisons where at least one module has a non-zero effect of that type
    /// in this category, using the same wildcard rule as GetValueFor.
    /// </summary>
    public static void SetWorkingComparisonsListForModules(List<SystemModule> Modules, EntitySystemCategory SystemCategoryContext)
    {
        WorkingComparisonsList.Clear();
        for (int i = 0; i < AllComparisonsList.Count; i++)
        {
            SystemModuleComparison systemModuleComparison = AllComparisonsList[i];
            if (systemModuleComparison.Type == SystemModuleComparisonType.EffectMagnitude)
            {
                bool anyModuleHasTheEffect = false;
                for (int j = 0; j < Modules.Count; j++)
                {
                    SystemModule systemModule = Modules[j];
                    for (int effectIndex = 0; effectIndex < systemModule.Effects.Count; effectIndex++)
                    {
                        ModuleEffect moduleEffect = systemModule.Effects[effectIndex];
                        if (moduleEffect.TypeData.Type != systemModuleComparison.RelatedEffectType)
                        {
                            continue;
                        }

                        if (moduleEffect.AppliesOnlyToSystemCategory != 0 && SystemCategoryContext != 0 && moduleEffect.AppliesOnlyToSystemCategory != SystemCategoryContext)
                        {
                            continue;
                        }

                        if (moduleEffect.Magnitude == 0f)
                        {
                            continue;
                        }

                        anyModuleHasTheEffect = true;
                        break;
                    }

                    if (anyModuleHasTheEffect)
                    {
                        break;
                    }
                }

                if (!anyModuleHasTheEffect)
                {
                    continue;
                }
            }

            WorkingComparisonsList.Add(systemModuleComparison);
        }
    }

    /// <summary>
    /// Sorts in place by this comparison's value, and on ties by the order left by the previous
    /// Sort, so switching comparisons keeps earlier ordering among equal modules.
    /// </summary>
    public void Sort(List<SystemModule> Modules, EntitySystemCategory SystemCategoryContext, bool IsDescending)
    {
        Modules.Sort((SystemModule Left, SystemModule Right) =>
        {
            SystemModule originalLeft = Left;
            SystemModule originalRight = Right;
            // Descending order is produced by swapping the operands of the value comparison, and
            // of the final CompareTo fallback.
            if (IsDescending)
            {
                Left = originalRight;
                Right = originalLeft;
            }

            int e = GetValueFor(Left, SystemCategoryContext).CompareTo(GetValueFor(Right, SystemCategoryContext));
            if (e != 0)
            {
                return e;
            }

            // The tie-break uses the unswapped modules, so the previous order is kept in both
            // directions; -1 marks a module not yet placed by any Sort.
            if (originalLeft.LastSortIndex != -1 && originalRight.LastSortIndex != -1)
            {
                e = originalLeft.LastSortIndex.CompareTo(originalRight.LastSortIndex);
                if (e != 0)
                {
                    return e;
                }
            }

            return Left.CompareTo(Right);
        });
        // Stores each module's new position for the next Sort's tie-break.
        for (int sortIndex = 0; sortIndex < Modules.Count; sortIndex++)
        {
            Modules[sortIndex].LastSortIndex = sortIndex;
        }
    }

    public void Filter(List<SystemModule> Modules, EntitySystemCategory SystemCategoryContext)
    {
        // Removes in place; i is stepped back after RemoveAt so the element that shifted into the
        // slot is checked too.
        for (int i = 0; i < Modules.Count; i++)
        {
            SystemModule module = Modules[i];
            if (!GetPassesFilter(module, SystemCategoryContext))
            {
                Modules.RemoveAt(i);
                i--;
            }
        }
    }
}
