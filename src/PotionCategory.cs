/// <summary>
/// Potion kinds, grouped for the per-difficulty counts. Length counts the categories.
/// </summary>
public enum PotionCategory {
    Basic,
    Mainline,
    Special,
    Ultra,
    Length
}
