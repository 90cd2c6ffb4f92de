using System.Reflection.Emit;

//auto-generated on 2016-08-12 22:17:08


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum DrawFrom : int {
	/// <summary>
	/// Screen and game-unit values are interleaved, so the unit system cannot be found from a value
	/// range.
	/// </summary>
	UpperLeftScreen, // = 0
	CenterScreen, // = 1
	UpperLeftGameUnits, // = 2
	CenterGameUnits, // = 3
	BottomCenterGameUnits, // = 4
	BottomCenterScreen, // = 5
}
