using System.Reflection.Emit;

//auto-generated on 2017-06-17 01:15:48


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum CustomAxisInternal : int {
	/// <summary>
	/// Each raw axis here splits into two directions in CustomAxis. For example, a3rd gives
	/// Positive3rd and Negative3rd.
	/// </summary>
	None, // = 0
	Horizontal, // = 1
	Vertical, // = 2
	a3rd, // = 3
	a4th, // = 4
	a5th, // = 5
	a6th, // = 6
	a7th, // = 7
	a8th, // = 8
	Scrollwheel, // = 9
	Length, // = 10
}
