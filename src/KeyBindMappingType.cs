
/// <summary>
/// Kinds of mapping: two keyboard keys, two modifiers, mouse, or joystick/axis; None is the
/// default.
/// </summary>
public enum KeyBindMappingType {
    None,

    Keyboard1,
    Keyboard2,

    KeyboardModifier1,

    KeyboardModifier2,

    Mouse,
    JoystickOrAxis
}
