/// <summary>
/// Single player and the multiplayer host share one mode; only a client differs.
/// </summary>
public enum ProcessMode {
    SinglePlayerOrMultiplayerHost,
    MultiplayerClient,
    /// <summary>
    /// Other names for the single player or host mode.
    /// </summary>
    LocalOnly = SinglePlayerOrMultiplayerHost,
    Normal = SinglePlayerOrMultiplayerHost
}
