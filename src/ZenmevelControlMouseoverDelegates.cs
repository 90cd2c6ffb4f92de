/// <summary>
/// Parameterless void callback; any information must come from captured state.
/// </summary>
public delegate void ZenmevelControlMouseoverDelegate();
