using System.Reflection.Emit;

//auto-generated on 2016-09-16 02:24:19


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum GameEndType : int {
	/// <summary>
	/// None is 0, meaning the game has not ended.
	/// </summary>
	None, // = 0
	Win, // = 1
	Loss, // = 2
}
