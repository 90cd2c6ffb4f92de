
/// <summary>
/// Precipitation directions; Down is 0, the default, and Length is 6.
/// </summary>
public enum PrecipitationDirection {
    Down,
    DiagonalLeft,
    DiagonalRight,
    Right,
    Left,
    Up,

    Length
}
