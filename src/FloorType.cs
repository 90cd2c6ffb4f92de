using System.Reflection.Emit;

//auto-generated on 2016-10-02 22:51:19


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum FloorType : int {
	/// <summary>
	/// The Factory variants run from 1 to 4. Length is 8.
	/// </summary>
	None, // = 0
	Factory, // = 1
	FactoryDark, // = 2
	FactoryRed, // = 3
	FactoryPoisonGas, // = 4
	MutedMachinery, // = 5
	GlassRed, // = 6
	GlassPurple, // = 7
	Length, // = 8
}
