/// <summary>
/// Where a module is held: owned, archived, for sale, or for buyback.
/// </summary>
public enum SystemModuleStorageType {
    None,

    /// <summary>
    /// This is the one that you've got already / are sitting there with the cost of already paid for
    /// </summary>
    Inventory,

    Archive,

    Buyable,

    Buybackable
}
