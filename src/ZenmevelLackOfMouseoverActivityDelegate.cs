/// <summary>
/// Parameterless void callback; it carries no detail about the inactivity.
/// </summary>
public delegate void ZenmevelLackOfMouseoverActivityDelegate();
