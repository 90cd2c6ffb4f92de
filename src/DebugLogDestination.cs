using System.Reflection.Emit;

//auto-generated on 2017-07-19 01:26:04


public enum DebugLogDestination : int {
	/// <summary>
	/// ZenmevelDebugLog is 0, so it is the default log.
	/// </summary>
	ZenmevelDebugLog, // = 0
	ChunkGenTimes, // = 1
}
