using System.Reflection.Emit;

//auto-generated on 2017-06-17 01:15:48


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum ZenmevelLineType : int {
	/// <summary>
	/// Normal is 0, so a zeroed value gives the Normal line type.
	/// </summary>
	Normal, // = 0
	Basic, // = 1
}
