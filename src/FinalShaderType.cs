using System.Reflection.Emit;

//auto-generated on 2016-09-12 21:43:48


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum FinalShaderType : int {
	/// <summary>
	/// The zero value is DontDrawAtAll, so an unset shader type hides the object.
	/// </summary>
	DontDrawAtAll, // = 0
	Normal, // = 1
	Additive, // = 2
	Experimental, // = 3
	ExperimentalCutoff, // = 4
	InverseAdditive, // = 5
	InverseAdditiveWithAlpha, // = 6
	Multiplicative, // = 7
	HSV, // = 8
	HSVAdditive, // = 9
	PartialBlend, // = 10
	InverseSubtractive, // = 11
}
