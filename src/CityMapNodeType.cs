using System.Reflection.Emit;

//auto-generated on 2016-10-02 22:51:19


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum CityMapNodeType : int {
	/// <summary>
	/// HomeCommand (1) and HomeCommandDefense (23) are separate values. Length, 26, sizes per-type
	/// tables, so new types go before it.
	/// </summary>
	None, // = 0
	HomeCommand, // = 1
	Factory, // = 2
	OfficeBuilding, // = 3
	Hacker, // = 4
	Destruction, // = 5
	HostageRescue, // = 6
	Firefight, // = 7
	Outrun, // = 8
	Overdrive, // = 9
	Armory, // = 10
	ScienceStation, // = 11
	PartsFab, // = 12
	Shieldworks, // = 13
	ReactorFab, // = 14
	PropulsionLab, // = 15
	Salvage, // = 16
	Blockade, // = 17
	Assassination, // = 18
	FuelDepot, // = 19
	TrainingGround, // = 20
	Bahamut, // = 21
	RobotCommandCenter, // = 22
	HomeCommandDefense, // = 23
	H7, // = 24
	LastStandHQ, // = 25
	Length, // = 26
}
