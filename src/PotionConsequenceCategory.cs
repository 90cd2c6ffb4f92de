
/// <summary>
/// Potion consequence tiers, from VeryNice (1) to VeryMean (4); Length is 5.
/// </summary>
public enum PotionConsequenceCategory {
    None,
    VeryNice,
    Nice,
    Mean,
    VeryMean,

    Length
}
