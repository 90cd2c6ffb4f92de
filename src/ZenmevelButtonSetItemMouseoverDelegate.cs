/// <summary>
/// Generic mouseover callback given a single item of the set's type.
/// </summary>
public delegate void ZenmevelButtonSetItemMouseoverDelegate<ItemType>( ItemType Item );
