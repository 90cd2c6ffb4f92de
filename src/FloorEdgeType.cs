using System.Reflection.Emit;

//auto-generated on 2016-10-03 02:49:58


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum FloorEdgeType : int {
	/// <summary>
	/// None is 0. Length is 4.
	/// </summary>
	None, // = 0
	Wires, // = 1
	Pipes, // = 2
	SmallRibbed, // = 3
	Length, // = 4
}
