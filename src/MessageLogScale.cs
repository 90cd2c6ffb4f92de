
/// <summary>
/// Message log display modes; Off is 0 and is therefore the default.
/// </summary>
public enum MessageLogScale {
    Off,
    Normal,
    Disappears,
    Full,
}
