using System.Reflection.Emit;

//auto-generated on 2016-09-06 01:57:05


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum Brightness : int {
	/// <summary>
	/// Fog is 0, so a zeroed value means fogged, not None.
	/// </summary>
	Fog, // = 0
	None, // = 1
}
