/// <summary>
/// Receives the clicked item and its previous value, and returns a bool.
/// </summary>
public delegate bool ZenmevelButtonSetItemClickedReversible<ItemType>( ItemType ClickedItem, bool PreviousValue );
