using System.Reflection.Emit;

//auto-generated on 2016-09-07 22:46:03


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum CompressionType : int {
	/// <summary>
	/// These values control whether data is compressed. Both the writer and the reader must map
	/// each value the same way.
	/// </summary>
	None, // = 0
	AlwaysCompressed, // = 1
	AlwaysCompressedUnlessLowCompression, // = 2
	UsuallyCompressed, // = 3
	OptionalCompressed, // = 4
}
