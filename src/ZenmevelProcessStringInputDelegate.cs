/// <summary>
/// Handles one input string and returns a bool for it.
/// </summary>
public delegate bool ZenmevelProcessStringInputDelegate( string Input);
