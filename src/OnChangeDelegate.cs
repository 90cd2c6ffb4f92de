/// <summary>
/// Callback that receives a string value as it was before a change and as it is after.
/// </summary>
public delegate void OnChangeDelegate( string OldValue, string NewValue );
