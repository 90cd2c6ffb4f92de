/// <summary>
/// Line kind: Continuous (0, the default) or Discrete (1).
/// </summary>
public enum LineType {
    Continuous,
    Discrete
}
