/// <summary>
/// Generic mouseover callback given one item of the list's type.
/// </summary>
public delegate void ZenmevelSingleSelectItemMouseoverDelegate<ItemType>( ItemType Item );
