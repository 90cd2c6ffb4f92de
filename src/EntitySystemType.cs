/*
 * Numbers every entity system kind, from generic weapons through bot-specific weapons, graded part
 * grids and named parts, ending with Length at 179. Related kinds are not kept contiguous: Robot_
 * members sit at 22–40, 65–94 and 130–173, and Weapon_ parts are spread from 95 to 174, so a
 * kind's group must be read from its name rather than from a value range.
 */
using System.Reflection.Emit;

//auto-generated on 2017-01-21 22:24:15


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum EntitySystemType : int {
	/// <summary>
	/// None is 0, so a zero or default-initialised field means no system.
	/// </summary>
	None, // = 0
	LaserRifle, // = 1
	MachineGun, // = 2
	RocketLauncher, // = 3
	PlasmaRifle, // = 4
	PlasmaCannon, // = 5
	GammaRayLaser, // = 6
	/// <summary>
	/// DefaultPropulsion, DefaultShields, DefaultComputer and DefaultReactor take 7, 9, 10 and 11;
	/// SelfDestructDevice at 8 breaks the run, so 7–11 is not a range of defaults only.
	/// </summary>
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
	/// <summary>
	/// Robot weapons here follow Robot_&lt;weapon&gt;_&lt;bot&gt;, where the weapon part matches a
	/// generic weapon above; e.g. Robot_GammaRayLaser_TeslaBot at 37 pairs GammaRayLaser (6) with
	/// TeslaBot.
	/// </summary>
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
	/// Graded parts form four six-member blocks starting at 41, 47, 53 and 59 for Computer,
	/// Propulsion, Shields and Reactor, an order unlike EntitySystemCategory's (Propulsion 2,
	/// Shields 3, Computer 4, Reactor 5). Within a block, value = base + 2 × grade + epic, with
	/// Good 0, Average 1, Poor 2 and NonEpic 0, Epic 1; e.g. Shields_Average_Epic = 53 + 2 + 1 =
	/// 56.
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
	Reactor_Average_Epic, // = 62
	Reactor_Poor_NonEpic, // = 63
	Reactor_Poor_Epic, // = 64
	/// <summary>
	/// Robot_ names resume here after the graded grid; some, such as
	/// Robot_BatBot_KineticBurstWeapon at 68, put the bot before the weapon, reversing the pattern
	/// at 22–40.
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
	/// <summary>
	/// Named parts from 95 to 129 interleave weapons, propulsion, shields, processor boards and
	/// reactors rather than grouping them by category.
	/// </summary>
	Weapon_Teasel, // = 95
	Weapon_Jam, // = 96
	Propulsion_RQ, // = 97
	Shields_RubbleL1, // = 98
	ProcessorBoard_Basic, // = 99
	Reactor_Norm, // = 100
	Weapon_Flurry, // = 101
	Propulsion_Caterpillar, // = 102
	Shields_BerthaJ, // = 103
	ProcessorBoard_Advanced, // = 104
	Reactor_Comp, // = 105
	Weapon_Scrap, // = 106
	Weapon_Blizzar4, // = 107
	Propulsion_Rol0, // = 108
	Shields_ToleriteL1, // = 109
	ProcessorBoard_Multi, // = 110
	Weapon_RocketMedium, // = 111
	Weapon_Thudd, // = 112
	Propulsion_Tracked2, // = 113
	Shields_ThickL1, // = 114
	ProcessorBoard_Master, // = 115
	Weapon_Mercurius, // = 116
	Reactor_ShortArc, // = 117
	Weapon_Azurite, // = 118
	Reactor_Max, // = 119
	Propulsion_MiscM, // = 120
	Shields_SaltwayJ, // = 121
	Propulsion_Wheeled3, // = 122
	Shields_BerthaKa, // = 123
	Weapon_Brimstone, // = 124
	Weapon_Combust, // = 125
	Reactor_Overc, // = 126
	Weapon_Aris, // = 127
	Reactor_Mega, // = 128
	Weapon_Abrasion, // = 129
	Robot_SystemGenericMechLegsA, // = 130
	Weapon_Scrap3, // = 131
	Weapon_Salvage3, // = 132
	Weapon_SalvageUnstableS, // = 133
	Weapon_SalvageUnstableL, // = 134
	Robot_NanoCrunch, // = 135
	Robot_SuperSupplyBelt, // = 136
	Robot_FastAsFuck, // = 137
	Robot_SuperElectroDisplace, // = 138
	Robot_NinjaBeam, // = 139
	Robot_MagnetophonePlus, // = 140
	Robot_MagnetophonePlusU, // = 141
	Weapon_MeganToxComRound, // = 142
	Robot_MuscularlyAnimatedExplosives, // = 143
	Weapon_WoodpeckerDint, // = 144
	Weapon_WoodpeckerDintUnstableS, // = 145
	Weapon_WoodpeckerIsotope, // = 146
	Robot_IncoFrag, // = 147
	Robot_IncoFragUnstableM, // = 148
	Robot_Splash, // = 149
	Robot_SplashM, // = 150
	Robot_SplashMU, // = 151
	Robot_BullLaser, // = 152
	Robot_BullLaserPlus, // = 153
	Robot_BullPlus, // = 154
	Robot_SineTeslaLimn, // = 155
	Robot_SineStatic, // = 156
	Robot_Concussion, // = 157
	Robot_CurveScalpel, // = 158
	Robot_CurveVapor, // = 159
	Robot_AnkleBullet, // = 160
	Robot_ScyGodAndHisAngel, // = 161
	Robot_ScyDomino, // = 162
	Robot_CyberRampage, // = 163
	Robot_ScyRazor, // = 164
	Robot_SerialKiller, // = 165
	Robot_Pinch, // = 166
	Robot_KnockBack, // = 167
	Robot_FlapUnstab, // = 168
	Robot_VenomFlamer, // = 169
	Robot_VenomBarb, // = 170
	Robot_VenomBile, // = 171
	Robot_VenomBreauth, // = 172
	Robot_VenomRuby, // = 173
	Weapon_StabilizedMachineGun, // = 174
	/// <summary>
	/// Support, ShieldGeneration, PowerGeneration and Movement take 175–178, the last four before
	/// Length.
	/// </summary>
	Support, // = 175
	ShieldGeneration, // = 176
	PowerGeneration, // = 177
	Movement, // = 178
	/// <summary>
	/// Length is 179, one past Movement; appending a kind just above it keeps every existing number
	/// unchanged.
	/// </summary>
	Length, // = 179
}
