/// <summary>
/// Converts one generic item into a ZenmevelGUIContent value for it.
/// </summary>
public delegate ZenmevelGUIContent ZenmevelButtonSetItemToGUIContentDelegate<ItemType>( ItemType Item );
