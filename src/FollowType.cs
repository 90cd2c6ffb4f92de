using System.Reflection.Emit;

//auto-generated on 2016-09-26 22:57:08


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum FollowType : int {
	/// <summary>
	/// AutoFollow is 0, which makes it the default.
	/// </summary>
	AutoFollow, // = 0
	JumpToUnit, // = 1
	NoFollow, // = 2
}
