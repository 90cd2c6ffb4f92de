using System.Reflection.Emit;

//auto-generated on 2017-06-15 12:28:37


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum BindingDisplayPurpose : int {
	/// <summary>
	/// None is 0, meaning no binding display purpose.
	/// </summary>
	None, // = 0
	AbilityBarMouseBind, // = 1
	SecondaryKeyboardDisplay, // = 2
}
