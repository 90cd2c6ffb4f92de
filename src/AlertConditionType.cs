using System;
using System.Reflection.Emit;

//auto-generated on 2017-03-29 01:21:32


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
[FlagsAttribute]
public enum AlertConditionType : int {
	/// <summary>
	/// Each member is a single bit, so conditions combine with bitwise OR. Length, 128, is the next
	/// free bit rather than a count.
	/// </summary>
	None = 0,
	LineOfSightOnPlayerUnit = 1,
	HasTakenDamage = 2,
	ForcedAlertBySentry = 4,
	LineOfSightOnFriendThatHasTakenDamage = 8,
	HasEverBeenAlerted = 16,
	IsAbsolutelyAlwaysAlerted = 32,
	OutsideNeverSeenSpace = 64,
	Length = 128,
}
