using System.Reflection;
using System.Reflection.Emit;

//auto-generated on 2017-07-18 22:38:28


/// <summary>
/// this is sorted in priority order: so something that is Available is higher priority
/// than something that is TrialOnly
/// </summary>
public enum ExpansionsStatus : int {
	/// <summary>
	/// Values rise with priority, so a larger value wins: Available (4) beats TrialOnly (1).
	/// </summary>
	Missing, // = 0
	TrialOnly, // = 1
	DisabledTrial, // = 2
	DisabledFull, // = 3
	Available, // = 4
}
