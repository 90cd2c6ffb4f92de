/// <summary>
/// Game run states: start, running and paused.
/// </summary>
public enum RunStatus {
    GameStart,
    Running,
    Paused,
    None,
    NotRunning,
    ShutdownForEndOfRun,
    /// <summary>
    /// Other names for GameStart, the state in which the main menu shows.
    /// </summary>
    MainMenu = GameStart,
    Menu = GameStart,
}
