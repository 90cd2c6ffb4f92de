/// <summary>
/// Statistics scope: per installation (0, the default) or per world (1).
/// </summary>
public enum StatisticsSetType {
    PerInstallation,
    PerWorld
}
