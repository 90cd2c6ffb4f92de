using System.Reflection.Emit;

//auto-generated on 2016-08-12 22:17:08


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum FontType : int {
	/// <summary>
	/// There is no None entry, so 0 picks BlackSemiSmall.
	/// </summary>
	BlackSemiSmall, // = 0
	ChatText, // = 1
	LightNormal, // = 2
	LightSmall, // = 3
	BlackSmall, // = 4
	BlackTiny, // = 5
	LightNormalNowrap, // = 6
	BlackSemiTiny, // = 7
}
