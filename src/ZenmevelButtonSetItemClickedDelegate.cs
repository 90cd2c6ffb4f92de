/// <summary>
/// Generic per-item click callback carrying double-click and right-click flags beside the item.
/// </summary>
public delegate void ZenmevelButtonSetItemClicked<ItemType>( ItemType ClickedItem, bool IsDoubleClick, bool IsRightClick  );
