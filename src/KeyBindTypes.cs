/// <summary>
/// KeyBind slots read under a display name; each value is the KeyBind it reads.
/// </summary>
public enum KeyBindTypes {
    /// <summary>
    /// Held, the tooltips step aside, as the small text tooltip does for the same bind.
    /// </summary>
    HideGUI = (int)KeyBind.ShowDetailedTextTooltips
}
