/// <summary>
/// Receives the toggle's new value and returns a bool answer.
/// </summary>
public delegate bool ZenmevelToggleChangedDelegate( bool NewValue);
