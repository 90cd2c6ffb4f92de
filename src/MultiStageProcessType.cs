
/// <summary>
/// Multi-stage process kinds; None is the 0 default and GameInit is 1.
/// </summary>
public enum MultiStageProcessType {
    None,

    GameInit
}
