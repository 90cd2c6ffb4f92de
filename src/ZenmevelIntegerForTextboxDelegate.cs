/// <summary>
/// Supplies an int for the ZenmevelTextbox passed in as requestor.
/// </summary>
public delegate int ZenmevelIntegerForTextboxDelegate( ZenmevelTextbox Requestor );
