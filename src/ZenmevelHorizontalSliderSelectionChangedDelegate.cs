/// <summary>
/// Generic callback given the slider's newly selected item, returning nothing.
/// </summary>
public delegate void ZenmevelHorizontalSliderSelectionChangedDelegate<ItemType>( ItemType NewSelection );
