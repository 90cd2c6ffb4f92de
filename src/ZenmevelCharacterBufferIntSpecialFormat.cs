using System.Reflection.Emit;

//auto-generated on 2016-08-13 22:50:14


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum ZenmevelCharacterBufferIntSpecialFormat : int {
	/// <summary>
	/// None means plain integer output. The other values pick a time or grouped-digits layout.
	/// </summary>
	None, // = 0
	Timespan_HH_MM_SS, // = 1
	ThousandsCommas, // = 2
}
