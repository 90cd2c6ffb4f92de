/// <summary>
/// Which axes a tile appears along. None means neither.
/// </summary>
public enum TileType {
    None,

    /// <summary>
    /// This is used if it spawns both horizontally and vertically.
    /// </summary>
    XY,

    /// <summary>
    /// This is used if it appears only horizontally.
    /// </summary>
    X,

    /// <summary>
    /// This is used if it appears only vertically.
    /// </summary>
    Y
}
