using System.Reflection.Emit;

//auto-generated on 2016-08-16 00:39:00


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum FadeType : int {
	/// <summary>
	/// None is 0, meaning no fade.
	/// </summary>
	None, // = 0
	Top, // = 1
}
