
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
    Length,

    /// <summary>
    /// Other names for the contexts above, as Game.CheckInput turns them on each frame.
    /// </summary>
    Default = UtilityAnytime,
    Play = InGameEvenWhileOnKeyboardNavigableMenu,
    ModalChat = OnKeyboardNavigableMenu,
    ModalTextInputUI = InGame,
    ButUIDoesntAllowModalTextInput = InGameOrOnMultiplayerServer
}
