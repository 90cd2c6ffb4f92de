using System.Reflection.Emit;

//auto-generated on 2017-06-15 12:28:37


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum ControlMode : int {
	/// <summary>
	/// Keyboard is 0, which makes it the default.
	/// </summary>
	KeyboardAction, // = 0
	GamepadAction, // = 1
}
