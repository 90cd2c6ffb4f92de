/// <summary>
/// Response length choices: Normal is 0, Short 1, VeryShort 2.
/// </summary>
public enum ResponseType {
    Normal,
    Short,
    VeryShort,
}
