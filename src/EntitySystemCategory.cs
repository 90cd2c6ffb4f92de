using System.Reflection.Emit;

//auto-generated on 2016-09-07 22:46:04


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum EntitySystemCategory : int {
	/// <summary>
	/// None is 0. Length is 6.
	/// </summary>
	None, // = 0
	Weapon, // = 1
	Propulsion, // = 2
	Shields, // = 3
	Computer, // = 4
	Reactor, // = 5
	Length, // = 6
}
