/// <summary>
/// A yes/no answer that can also be left open. False is 0, so a default value reads as False.
/// </summary>
public enum Tristate
{
    False,
    True,
    Unknown
}
