using System.Reflection.Emit;

//auto-generated on 2016-08-18 01:45:55


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum DisplayOverlayType : int {
	/// <summary>
	/// The player values are not contiguous: RangeDisplay (5) comes after EnemyAttack (4).
	/// </summary>
	None, // = 0
	PlayerAttack_EligibleButOutOfRange, // = 1
	PlayerAttack_EligibleAndInRange, // = 2
	PlayerAttack_AOESplash, // = 3
	EnemyAttack, // = 4
	PlayerAttack_RangeDisplay, // = 5
}
