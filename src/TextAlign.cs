
/// <summary>
/// Text alignment; Center is 0, so an unset alignment is centered.
/// </summary>
public enum TextAlign {
    Center,
    Left,
    Right,
}
