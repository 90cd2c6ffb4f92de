/// <summary>
/// Buttons that need special tooltip handling; None is 0, the default.
/// </summary>
public enum SpecialtyTooltipEdgeCaseType {
    None,
    MissionButton,
    WaitButton,
    CommanderButton,
    StoreButton,
    HQButton,
    EnemyForcesButton,
}
