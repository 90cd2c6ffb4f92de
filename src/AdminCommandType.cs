using System.Reflection.Emit;

//auto-generated on 2017-06-21 13:13:42


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum AdminCommandType : int {
	/// <summary>
	/// Members use snake_case, so their names may be read or shown as literal command text.
	/// </summary>
	None, // = 0
	kick_player, // = 1
	reset_all_achievements, // = 2
	Length, // = 3
}
