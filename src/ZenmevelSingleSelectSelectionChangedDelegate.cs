/// <summary>
/// Generic callback given the newly selected item, returning nothing.
/// </summary>
public delegate void ZenmevelSingleSelectSelectionChangedDelegate<ItemType>( ItemType NewSelection );
