using System.Reflection.Emit;

//auto-generated on 2016-08-30 01:58:40


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum CityMapNodeState : int {
	/// <summary>
	/// NotAttempted is 0, so a fresh or zeroed node counts as not attempted.
	/// </summary>
	NotAttempted, // = 0
	Won, // = 1
	Lost, // = 2
	Destroyed, // = 3
}
