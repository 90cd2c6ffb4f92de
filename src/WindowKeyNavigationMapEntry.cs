/// <summary>
/// used for defining what direction a button is with this window for keyboard navigation of gamepad input
/// </summary>
public struct WindowKeyNavigationMapEntry {
    /// <summary>
    /// Built with the default constructor, so Control is null and ShuntingDirection is None (0),
    /// the marker for an unused entry.
    /// </summary>
    public static WindowKeyNavigationMapEntry EmptyInstance = new WindowKeyNavigationMapEntry();

    /// <summary>
    /// May be null; an entry whose direction is None is unused whatever this holds.
    /// </summary>
    public AbstractZenmevelControl Control;
    /// <summary>
    /// use WindowKeyNavigationDirection.None for unused entries in the map
    /// </summary>
    public WindowKeyNavigationDirection ShuntingDirection;
}
