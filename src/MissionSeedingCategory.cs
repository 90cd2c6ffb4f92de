
/// <summary>
/// Seeding frequency tiers, from CommonFrequent (1) to Rare (4); Length is 5.
/// </summary>
public enum MissionSeedingCategory {
    None,

    CommonFrequent,
    CommonInfrequent,
    Uncommon,
    Rare,

    Length
}
