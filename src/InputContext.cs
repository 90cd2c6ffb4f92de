
/// <summary>
/// Inputs are grouped by the context in which they are accepted. Length counts the real contexts
/// and must stay last.
/// </summary>
public enum InputContext {
    UtilityAnytime,

    InGame,

    InGameEvenWhileOnKeyboardNavigableMenu,

    OnKeyboardNavigableMenu,

    /// <summary>
    /// Used for things, like chat in multiplayer, that can happen even in game and in post-game
    /// </summary>
    InGameOrOnMultiplayerServer,

    /// <summary>
    /// Count sentinel; it is not a real context.
    /// </summary>
    Length
}
