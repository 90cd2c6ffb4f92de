/// <summary>
/// Maps one generic slider item to a string for that item.
/// </summary>
public delegate string ZenmevelHorizontalSliderItemDelegate<ItemType>( ItemType Item );
