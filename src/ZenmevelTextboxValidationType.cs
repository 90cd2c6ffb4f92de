using System.Reflection.Emit;

//auto-generated on 2016-08-28 00:35:14


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum ZenmevelTextboxValidationType : int {
	/// <summary>
	/// Members are upper case, unlike the other enums.
	/// </summary>
	NONE, // = 0
	INTEGER, // = 1
	SERIALIZATION_SAFE_TEXT, // = 2
}
