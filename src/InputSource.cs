/// <summary>
/// Input device kinds, stored as a short; None = 0 is the default value.
/// </summary>
public enum InputSource : short {
    None = 0,
    Mouse,
    Keyboard,
    Gamepad
}
