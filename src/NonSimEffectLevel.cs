/// <summary>
/// Three levels for non-sim effects, Background (0) through PreForeground (2).
/// </summary>
public enum NonSimEffectLevel {
    Background,
    PreCentral,
    PreForeground,
}
