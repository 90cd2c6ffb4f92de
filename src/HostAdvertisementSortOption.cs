using System.Reflection.Emit;

//auto-generated on 2017-05-19 01:25:03


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum HostAdvertisementSortOption : int {
	/// <summary>
	/// None is 0. Length is 8, and new sort options go before it.
	/// </summary>
	None, // = 0
	ServerName, // = 1
	NumberOfConnectedPlayers, // = 2
	NumberOfPlayerAccounts, // = 3
	WorldLevel, // = 4
	TurnNumber, // = 5
	GameVersion, // = 6
	ActionDifficulty, // = 7
	Length, // = 8
}
