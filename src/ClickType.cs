using System.Reflection.Emit;

//auto-generated on 2016-08-14 13:47:16


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum ClickType : int {
	/// <summary>
	/// Unrecognized is 0, so an unset click type never reads as Left.
	/// </summary>
	Unrecognized, // = 0
	Left, // = 1
	Right, // = 2
	Middle, // = 3
}
