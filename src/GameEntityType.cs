using System.Reflection.Emit;

//auto-generated on 2016-09-09 02:04:50


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum GameEntityType : int {
	/// <summary>
	/// The player chassis entries are not contiguous. Tier 1 is at 1 and 7 to 11, and tier 2 is at
	/// 13 to 18, mixed in with the bots.
	/// </summary>
	None, // = 0
	PlayerChassis_Science1, // = 1
	DumBot, // = 2
	BlunderBot, // = 3
	CannonBot, // = 4
	HunterBot, // = 5
	SentryBot, // = 6
	PlayerChassis_Siege1, // = 7
	PlayerChassis_Sniper1, // = 8
	PlayerChassis_Assault1, // = 9
	PlayerChassis_Brawler1, // = 10
	PlayerChassis_Tank1, // = 11
	FuelTank, // = 12
	PlayerChassis_Science2, // = 13
	PlayerChassis_Siege2, // = 14
	PlayerChassis_Sniper2, // = 15
	PlayerChassis_Assault2, // = 16
	PlayerChassis_Brawler2, // = 17
	PlayerChassis_Tank2, // = 18
	TeslaBot, // = 19
	ThunderBot, // = 20
	BlasterBot, // = 21
	BlasterMaster, // = 22
	SkyBot, // = 23
	GalaxyBot, // = 24
	DoomBot, // = 25
	DumBotInvigorated, // = 26
	MurderBot, // = 27
	RazorBot, // = 28
	PlayerTurret, // = 29
	ViperBot, // = 30
	TethysBot, // = 31
	FuelTank2, // = 32
	ClawBot, // = 33
	BatBot, // = 34
	EagleBot, // = 35
	NinjaBot, // = 36
	TreadBot, // = 37
	PantherBot, // = 38
	TigerBot, // = 39
	ScorpionBot, // = 40
	LeaderBot, // = 41
	CommandBot, // = 42
	MastermindBot, // = 43
	WyvernBot, // = 44
	RaptorBot, // = 45
	DragonBot, // = 46
	BombBot, // = 47
	EMPBot, // = 48
	AvalancheBot, // = 49
	HideBot, // = 50
	StealthBot, // = 51
	SilenceBot, // = 52
	RadarBot, // = 53
	BodyBot, // = 54
	ShieldBot, // = 55
	DiamondBot, // = 56
	RecoilBot, // = 57
	MantaBot, // = 58
	ThiefBot, // = 59
	AmmoBot, // = 60
	GaffeBot, // = 61
	DeathBot, // = 62
	AbsentmindedLeaderBot, // = 63
	BotScouterController, // = 64
	BotDruidPuppetController, // = 65
	BotHealerController, // = 66
	BotShieldGenController, // = 67
	BotScouter, // = 68
	BotFrierL1, // = 69
	BotMagicMisotL1, // = 70
	BotMortarL1, // = 71
	BotRetFlingerL1, // = 72
	BotMagicMortarL1, // = 73
	BotSniperL1, // = 74
	BotSlicerL1, // = 75
	BotTankL1, // = 76
	BotTankL2, // = 77
	BotLascrawlerL1, // = 78
	BotChainGunnerL1, // = 79
	BotRetZapperL1, // = 80
	BotLongarmL1, // = 81
	BotLascalierL1, // = 82
	BotRespondersL1, // = 83
	BotSlimeTongueL1, // = 84
	BotManySlashesL1, // = 85
	JumboFuelTank, // = 86
	/// <summary>
	/// Length is 87, and new types go before it.
	/// </summary>
	Length, // = 87
	/// <summary>
	/// Invalid is another name for None, so the first real type is Invalid + 1.
	/// </summary>
	Invalid = None,
}
