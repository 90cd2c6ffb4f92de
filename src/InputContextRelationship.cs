/// <summary>
/// How two input contexts relate: none, overrides, or overridden by; None is the default.
/// </summary>
public enum InputContextRelationship {
    None,
    Overrides,
    OverridedBy,

}
