using System.Reflection.Emit;

//auto-generated on 2016-08-12 22:17:08


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum Alignment : int {
	/// <summary>
	/// The corners come after the four straight directions. Center is 0, so a zeroed value means
	/// centered.
	/// </summary>
	Center, // = 0
	N, // = 1
	S, // = 2
	E, // = 3
	W, // = 4
	NE, // = 5
	NW, // = 6
	SE, // = 7
	SW, // = 8
	Length, // = 9
}
