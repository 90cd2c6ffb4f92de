using System.Reflection.Emit;

//auto-generated on 2016-08-12 22:17:08


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum AnchorLocation : int {
	/// <summary>
	/// CenterLeft and CenterRight sit after the corners. Length is 11.
	/// </summary>
	Center, // = 0
	Left, // = 1
	Right, // = 2
	Up, // = 3
	Down, // = 4
	UpLeft, // = 5
	UpRight, // = 6
	DownLeft, // = 7
	DownRight, // = 8
	CenterLeft, // = 9
	CenterRight, // = 10
	Length, // = 11
}
