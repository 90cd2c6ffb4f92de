
/// <summary>
/// Shader kinds for drawing. Invalid is 0, so an unset ShaderType reads as Invalid; there is no
/// Length member.
/// </summary>
public enum ShaderType {
    Invalid,
	Normal,
    Additive,
    PartialBlend,
    Multiplicative,
    InverseAdditive,
    InverseAdditiveWithAlpha,
    AdditiveAffectsLighting,
    Experimental,
    ExperimentalCutoff,
    NormalAffectsLighting,
    HSV,
    HSVAdditive,
    NormalImmuneToDiffuseOffsets,
    InvisibleAffectsLighting,
    InverseSubtractive,
    FadeTo,
    RadialOutline2px,
    RadialOutlineThick
}
