using System.Reflection.Emit;

//auto-generated on 2017-01-21 22:24:15


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum EntitySystemType : int {
	/// <summary>
	/// Player gear, robot weapons, and graded parts are interleaved by value. Code cannot find a
	/// group by checking a numeric range.
	/// </summary>
	None, // = 0
	LaserRifle, // = 1
	MachineGun, // = 2
	RocketLauncher, // = 3
	PlasmaRifle, // = 4
	PlasmaCannon, // = 5
	GammaRayLaser, // = 6
	DefaultPropulsion, // = 7
	SelfDestructDevice, // = 8
	DefaultShields, // = 9
	DefaultComputer, // = 10
	DefaultReactor, // = 11
	Dissolver, // = 12
	GrenadeLauncher, // = 13
	ShadowTorpedoLauncher, // = 14
	KineticBurstWeapon, // = 15
	Pistol, // = 16
	Railgun, // = 17
	ChainGun, // = 18
	Shotgun, // = 19
	Volatizer, // = 20
	WeldingLaser, // = 21
	Robot_MachineGun_BlasterMaster, // = 22
	Robot_MachineGun_BlasterBot, // = 23
	Robot_MachineGun_DumBot, // = 24
	Robot_MachineGun_DumBotInvigorated, // = 25
	Robot_MachineGun_RecoilBot, // = 26
	Robot_MachineGun_SentryBot, // = 27
	Robot_MachineGun_Skybot, // = 28
	Robot_MachineGun_GalaxyBot, // = 29
	Robot_RocketLauncher_BlunderBot, // = 30
	Robot_RocketLauncher_GaffeBot, // = 31
	Robot_RocketLauncher_PantherBot, // = 32
	Robot_RocketLauncher_Siege_Tier3, // = 33
	Robot_PlasmaCannon_Siege_Tier1, // = 34
	Robot_PlasmaCannon_Siege_Tier2, // = 35
	Robot_PlasmaCannon_Siege_Tier3, // = 36
	Robot_GammaRayLaser_TeslaBot, // = 37
	Robot_GammaRayLaser_HunterBot, // = 38
	Robot_GammaRayLaser_ThunderBot, // = 39
	Robot_PlasmaRifle_CannonBot, // = 40
	/// <summary>
	/// The graded parts come in six blocks, one each for Computer, Propulsion, Shields and Reactor,
	/// from 41 to 64. Each block runs Good, Average, Poor, and each grade has NonEpic before Epic.
	/// </summary>
	Computer_Good_NonEpic, // = 41
	Computer_Good_Epic, // = 42
	Computer_Average_NonEpic, // = 43
	Computer_Average_Epic, // = 44
	Computer_Poor_NonEpic, // = 45
	Computer_Poor_Epic, // = 46
	Propulsion_Good_NonEpic, // = 47
	Propulsion_Good_Epic, // = 48
	Propulsion_Average_NonEpic, // = 49
	Propulsion_Average_Epic, // = 50
	Propulsion_Poor_NonEpic, // = 51
	Propulsion_Poor_Epic, // = 52
	Shields_Good_NonEpic, // = 53
	Shields_Good_Epic, // = 54
	Shields_Average_NonEpic, // = 55
	Shields_Average_Epic, // = 56
	Shields_Poor_NonEpic, // = 57
	Shields_Poor_Epic, // = 58
	Reactor_Good_NonEpic, // = 59
	Reactor_Good_Epic, // = 60
	Reactor_Average_NonEpic, // = 61
	/// <summary>
	/// Example: Reactor_Average_Epic = 59 + 2*1 + 1 = 62.
	/// </summary>
	Reactor_Average_Epic, // = 62
	Reactor_Poor_NonEpic, // = 63
	Reactor_Poor_Epic, // = 64
	/// <summary>
	/// Robot weapons resume after the parts blocks, so the robot entries are split into two
	/// separate runs.
	/// </summary>
	Robot_KineticBurstWeapon_MurderBot, // = 65
	Robot_KineticBurstWeapon_RazorBot, // = 66
	PlayerTurret_MachineGun, // = 67
	Robot_BatBot_KineticBurstWeapon, // = 68
	Robot_TreadBot_KineticBurstWeapon, // = 69
	Robot_PlasmaRifle_BlasterMaster, // = 70
	Robot_GammaRayLaser_BlasterBot, // = 71
	Robot_Pistol_Leaderbot, // = 72
	Robot_Pistol_NotForFiring, // = 73
	Robot_Pistol_HideBot, // = 74
	Robot_Volatizer_SilenceBot, // = 75
	Robot_Volatizer_RaptorBot, // = 76
	Robot_PlasmaRifle_WyvernBot, // = 77
	Robot_Shotgun_NinjaBot, // = 78
	Robot_Dissolver_BodyBot, // = 79
	Robot_LaserRifle_TethysBot, // = 80
	Robot_LaserRifle_TigerBot, // = 81
	Robot_WeldingLaser_ViperBot, // = 82
	Robot_LaserRifle_DoomBot, // = 83
	Robot_GammaRayLaser_ScorpionBot, // = 84
	Robot_Railgun_MantaBot, // = 85
	Robot_GrenadeLauncher_DragonBot, // = 86
	Robot_ChainGun_DiamondBot, // = 87
	Robot_Volatizer_EagleBot, // = 88
	Robot_Railgun_ClawBot, // = 89
	Robot_Shotgun_StealthBot, // = 90
	Robot_ChainGun_ThiefBot, // = 91
	Robot_Volatizer_AmmoBot, // = 92
	Robot_GammaRayLaser_DeathBot, // = 93
	Robot_Shotgun_Leaderbot, // = 94
	Length, // = 95
}
