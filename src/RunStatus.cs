/// <summary>
/// Game run states: start, running and paused.
/// </summary>
public enum RunStatus {
    GameStart,
    Running,
    Paused,
}
