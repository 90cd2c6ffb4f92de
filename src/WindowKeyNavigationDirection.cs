/// <summary>
/// used for defining what direction a button is with this window for keyboard navigation of gamepad input
/// </summary>
public enum WindowKeyNavigationDirection {
    /// <summary>
    /// None is 0, so a default-constructed map entry reads as unused.
    /// </summary>
    None,
    Up,
    Left,
    Down,
    Right
}
