/// <summary>
/// Single player and the multiplayer host share one mode; only a client differs.
/// </summary>
public enum ProcessMode {
    SinglePlayerOrMultiplayerHost,
    MultiplayerClient
}
