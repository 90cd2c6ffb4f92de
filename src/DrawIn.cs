using System.Reflection.Emit;

//auto-generated on 2016-08-12 22:17:08


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum DrawIn : int {
	/// <summary>
	/// Screen units are 0, so they are the default.
	/// </summary>
	ScreenUnits, // = 0
	GameUnits, // = 1
}
