
/// <summary>
/// Scroll directions; None is 0, Up 1 through Right 4, and Length 5.
/// </summary>
public enum ScrollingDirection {
    None,
    Up,
    Down,
    Left,
    Right,
    Length
}
