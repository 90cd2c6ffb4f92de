
/// <summary>
/// Mission map kinds; Length is 2, counting None and Standard.
/// </summary>
public enum MissionMapType {
    None,

    Standard,

    Length
}
