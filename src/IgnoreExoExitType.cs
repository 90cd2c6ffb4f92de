
/// <summary>
/// Three ways of handling an exo exit; DoNotIgnore is 0, so it is the default.
/// </summary>
public enum IgnoreExoExitType {
    DoNotIgnore,
    CompletelyIgnore,
    IgnoreIfExitingNotOnlyCondition,
}
