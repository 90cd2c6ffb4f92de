using System.Reflection.Emit;

//auto-generated on 2016-09-03 01:07:12


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum FactionOwnership : int {
	/// <summary>
	/// None is 0, meaning no owner.
	/// </summary>
	None, // = 0
	PlayerSquad, // = 1
	RobotArmy, // = 2
	ThirdPartyAggressors, // = 3
}
