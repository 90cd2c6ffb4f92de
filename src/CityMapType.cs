using System.Reflection.Emit;

//auto-generated on 2016-08-25 23:10:57


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum CityMapType : int {
	/// <summary>
	/// PortCity is the only real map type.
	/// </summary>
	None, // = 0
	PortCity, // = 1
	Length, // = 2
}
