/// <summary>
/// Maps one generic item to a value typed only as object.
/// </summary>
public delegate object ZenmevelSingleSelectItemDelegate<ItemType>( ItemType Item );
