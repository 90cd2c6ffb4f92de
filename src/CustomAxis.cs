using System.Reflection.Emit;

//auto-generated on 2017-06-17 01:15:48


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum CustomAxis : int {
	/// <summary>
	/// The first two axes have direction names. Axes three through eight become Positive/Negative
	/// pairs, and the scroll wheel gets Up/Down.
	/// </summary>
	None, // = 0
	Left, // = 1
	Right, // = 2
	Up, // = 3
	Down, // = 4
	Positive3rd, // = 5
	Negative3rd, // = 6
	Positive4th, // = 7
	Negative4th, // = 8
	Positive5th, // = 9
	Negative5th, // = 10
	Positive6th, // = 11
	Negative6th, // = 12
	Positive7th, // = 13
	Negative7th, // = 14
	Positive8th, // = 15
	Negative8th, // = 16
	ScrollwheelUp, // = 17
	ScrollwheelDown, // = 18
	Length, // = 19
}
