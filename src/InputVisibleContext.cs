/// <summary>
/// Used to tell the user about the currently valid inputs.
/// </summary>
public enum InputVisibleContext {
    /// <summary>
    /// Groups inputs for display to the user. CurrentlyHidden is for inputs that are not shown;
    /// Length stays last.
    /// </summary>
    UtilityAnytime,

    InGameBasics,
    InGameSwitching,
    InGameAbilities,

    CurrentlyHidden,

    Length
}
