using System.Reflection.Emit;

//auto-generated on 2016-09-07 22:46:04


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum FourDirection : int {
	/// <summary>
	/// The values go clockwise from North at 0, so (d+2)%4 gives the opposite direction.
	/// </summary>
	North, // = 0
	East, // = 1
	South, // = 2
	West, // = 3
	Length, // = 4
	/// <summary>
	/// Num is another name for Length, the number of directions.
	/// </summary>
	Num = Length,
}
