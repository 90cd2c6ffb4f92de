/// <summary>
/// Callback taking one WorldMapTile and returning nothing, so any effect is a side effect.
/// </summary>
public delegate void ProcessTileDelegate( WorldMapTile Tile );
