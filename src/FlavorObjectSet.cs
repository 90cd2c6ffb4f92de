using System.Reflection.Emit;

//auto-generated on 2016-10-02 22:51:19


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum FlavorObjectSet : int {
	/// <summary>
	/// Junk is 0, which makes it the default set.
	/// </summary>
	Junk, // = 0
	Mainframes, // = 1
	TrainingGround, // = 2
	TestTubes, // = 3
	ScienceLab, // = 4
	Armory, // = 5
	RobotConstruction, // = 6
	Length, // = 7
}
