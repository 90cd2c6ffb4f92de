/// <summary>
/// Click types as the GUI compares them.
/// </summary>
public static class GUIClickType
{
    /// <summary>
    /// No recognised mouse button.
    /// </summary>
    public const ClickType None = ClickType.Unrecognized;
}
