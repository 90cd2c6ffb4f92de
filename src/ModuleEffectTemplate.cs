
public class ModuleEffectTemplate
{
    public ModuleEffectType EffectType = ModuleEffectType.None;
    public EntitySystemCategory AppliesOnlyToSystemCategory = EntitySystemCategory.None;
    /// <summary>
    /// Share of the module's item levels spent on this effect; one prefix or suffix is expected to
    /// total at most 0.5 per system category.
    /// </summary>
    public float PortionOfLevelsToSpendOnThis = 0f;
    public float EffectiveBudgetMultiplier = 0f;//each ModuleEffect has a budget multiplier which is how much its potency is counted against the budget.  For instance, a weak effect might use 0.5 budget, et cetera.  This is separate from the portion-of-levels so that I can cap things to be worth less than what their actual portion is, so that for instance attack rate can never have an effect worth more than 1.0 budget-wise

    private ModuleEffectTemplate()
    {
    }
    /// <summary>
    /// Built only through Create; the private constructor keeps every template's four fields set
    /// together in one call.
    /// </summary>
    public static ModuleEffectTemplate Create(ModuleEffectType EffectType, EntitySystemCategory AppliesOnlyToSystemCategory, float PortionOfLevelsToSpendOnThis, float EffectiveBudgetMultiplier)
    {
        return new ModuleEffectTemplate() { EffectType = EffectType, AppliesOnlyToSystemCategory = AppliesOnlyToSystemCategory, PortionOfLevelsToSpendOnThis = PortionOfLevelsToSpendOnThis, EffectiveBudgetMultiplier = EffectiveBudgetMultiplier };
    }
}
