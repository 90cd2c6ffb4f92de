
/// <summary>
/// Module rarity tiers, Common (1) to Legendary (5); Length is 6.
/// </summary>
public enum SystemModuleRarity {
    None,
    Common,
    Uncommon,
    Rare,
    Epic,
    Legendary,
    Length
}
