
/// <summary>
/// Three join modes; Fill is 0, so an unset Joins value reads as Fill.
/// </summary>
public enum Joins {
    Fill,
    Weld,
    None,
}
