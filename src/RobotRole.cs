/// <summary>
/// Values are explicit and not contiguous, from None at 0 up to Boss at 50, with no Length member.
/// </summary>
public enum RobotRole {
    None,

    SuperFrequent = 2,
    Tiny = 4,
    Small = 16,
    Uncommon = 28,
    Rare = 40,
    RareBackup = 45,
    Boss = 50

}
