/*
 * Numbers the achievements: apart from None and the closing Length/Count pair, members come in
 * runs of five that share one condition and step through the tiers Casual, Easy, Medium, Hard and
 * Expert in that order. Every value is implicit, so a member's number is 1 + 5 × (run index) +
 * (tier index). Inserting, removing or reordering any member renumbers everything after it and
 * moves Length.
 */
using System.Reflection.Emit;

//auto-generated on 2016-10-10 01:35:29


public enum AchievementType : int {
	/// <summary>
	/// None is 0 and belongs to no run, so the run arithmetic starts at 1.
	/// </summary>
	None, // = 0
	/// <summary>
	/// This is the first of six single-exo-type runs, ordered Assault, Siege, Sniper, Ninja,
	/// Brawler, Science, so a run starts at 1 + 5 × type index; e.g. Ninja (index 3) starts at 16
	/// and its Hard tier (offset 3) is 19.
	/// </summary>
	WinMissionWithOnlyExo_Assault_Casual, // = 1
	WinMissionWithOnlyExo_Assault_Easy, // = 2
	WinMissionWithOnlyExo_Assault_Medium, // = 3
	WinMissionWithOnlyExo_Assault_Hard, // = 4
	WinMissionWithOnlyExo_Assault_Expert, // = 5
	WinMissionWithOnlyExo_Siege_Casual, // = 6
	WinMissionWithOnlyExo_Siege_Easy, // = 7
	WinMissionWithOnlyExo_Siege_Medium, // = 8
	WinMissionWithOnlyExo_Siege_Hard, // = 9
	WinMissionWithOnlyExo_Siege_Expert, // = 10
	WinMissionWithOnlyExo_Sniper_Casual, // = 11
	WinMissionWithOnlyExo_Sniper_Easy, // = 12
	WinMissionWithOnlyExo_Sniper_Medium, // = 13
	WinMissionWithOnlyExo_Sniper_Hard, // = 14
	WinMissionWithOnlyExo_Sniper_Expert, // = 15
	WinMissionWithOnlyExo_Ninja_Casual, // = 16
	WinMissionWithOnlyExo_Ninja_Easy, // = 17
	WinMissionWithOnlyExo_Ninja_Medium, // = 18
	WinMissionWithOnlyExo_Ninja_Hard, // = 19
	WinMissionWithOnlyExo_Ninja_Expert, // = 20
	WinMissionWithOnlyExo_Brawler_Casual, // = 21
	WinMissionWithOnlyExo_Brawler_Easy, // = 22
	WinMissionWithOnlyExo_Brawler_Medium, // = 23
	WinMissionWithOnlyExo_Brawler_Hard, // = 24
	WinMissionWithOnlyExo_Brawler_Expert, // = 25
	WinMissionWithOnlyExo_Science_Casual, // = 26
	WinMissionWithOnlyExo_Science_Easy, // = 27
	WinMissionWithOnlyExo_Science_Medium, // = 28
	WinMissionWithOnlyExo_Science_Hard, // = 29
	WinMissionWithOnlyExo_Science_Expert, // = 30
	/// <summary>
	/// The tier offset counts from Casual = 0 to Expert = 4, which is not GeneralDifficulty's
	/// numbering (there Easy is 0 and Casual 4), and GeneralDifficulty's Misery has no tier here;
	/// e.g. WinMissionWithoutUsingStealth_Hard is 31 + 3 = 34, while GeneralDifficulty.Hard is 2.
	/// </summary>
	WinMissionWithoutUsingStealth_Casual, // = 31
	WinMissionWithoutUsingStealth_Easy, // = 32
	WinMissionWithoutUsingStealth_Medium, // = 33
	WinMissionWithoutUsingStealth_Hard, // = 34
	WinMissionWithoutUsingStealth_Expert, // = 35
	WinMissionWithoutUsingStandardWeapon_Casual, // = 36
	WinMissionWithoutUsingStandardWeapon_Easy, // = 37
	WinMissionWithoutUsingStandardWeapon_Medium, // = 38
	WinMissionWithoutUsingStandardWeapon_Hard, // = 39
	WinMissionWithoutUsingStandardWeapon_Expert, // = 40
	/// <summary>
	/// Values 41 through 120 are all campaign-level runs; mission-level runs resume at 121, and one
	/// more campaign run closes the list at 146.
	/// </summary>
	WinCampaignWithoutEpicExos_Casual, // = 41
	WinCampaignWithoutEpicExos_Easy, // = 42
	WinCampaignWithoutEpicExos_Medium, // = 43
	WinCampaignWithoutEpicExos_Hard, // = 44
	WinCampaignWithoutEpicExos_Expert, // = 45
	/// <summary>
	/// Campaign exo-type runs repeat the Assault-to-Science order of the mission runs 45 values
	/// later: Sniper starts at 56 here and at 11 there, so WinCampaignWithOnlyExoType_Sniper_Expert
	/// = 46 + 10 + 4 = 60.
	/// </summary>
	WinCampaignWithOnlyExoType_Assault_Casual, // = 46
	WinCampaignWithOnlyExoType_Assault_Easy, // = 47
	WinCampaignWithOnlyExoType_Assault_Medium, // = 48
	WinCampaignWithOnlyExoType_Assault_Hard, // = 49
	WinCampaignWithOnlyExoType_Assault_Expert, // = 50
	WinCampaignWithOnlyExoType_Siege_Casual, // = 51
	WinCampaignWithOnlyExoType_Siege_Easy, // = 52
	WinCampaignWithOnlyExoType_Siege_Medium, // = 53
	WinCampaignWithOnlyExoType_Siege_Hard, // = 54
	WinCampaignWithOnlyExoType_Siege_Expert, // = 55
	WinCampaignWithOnlyExoType_Sniper_Casual, // = 56
	WinCampaignWithOnlyExoType_Sniper_Easy, // = 57
	WinCampaignWithOnlyExoType_Sniper_Medium, // = 58
	WinCampaignWithOnlyExoType_Sniper_Hard, // = 59
	WinCampaignWithOnlyExoType_Sniper_Expert, // = 60
	WinCampaignWithOnlyExoType_Ninja_Casual, // = 61
	WinCampaignWithOnlyExoType_Ninja_Easy, // = 62
	WinCampaignWithOnlyExoType_Ninja_Medium, // = 63
	WinCampaignWithOnlyExoType_Ninja_Hard, // = 64
	WinCampaignWithOnlyExoType_Ninja_Expert, // = 65
	WinCampaignWithOnlyExoType_Brawler_Casual, // = 66
	WinCampaignWithOnlyExoType_Brawler_Easy, // = 67
	WinCampaignWithOnlyExoType_Brawler_Medium, // = 68
	WinCampaignWithOnlyExoType_Brawler_Hard, // = 69
	WinCampaignWithOnlyExoType_Brawler_Expert, // = 70
	WinCampaignWithOnlyExoType_Science_Casual, // = 71
	WinCampaignWithOnlyExoType_Science_Easy, // = 72
	WinCampaignWithOnlyExoType_Science_Medium, // = 73
	WinCampaignWithOnlyExoType_Science_Hard, // = 74
	WinCampaignWithOnlyExoType_Science_Expert, // = 75
	WinCampaignWithoutTakingHQDamage_Casual, // = 76
	WinCampaignWithoutTakingHQDamage_Easy, // = 77
	WinCampaignWithoutTakingHQDamage_Medium, // = 78
	WinCampaignWithoutTakingHQDamage_Hard, // = 79
	WinCampaignWithoutTakingHQDamage_Expert, // = 80
	WinCampaignWithoutLosingAnyExos_Casual, // = 81
	WinCampaignWithoutLosingAnyExos_Easy, // = 82
	WinCampaignWithoutLosingAnyExos_Medium, // = 83
	WinCampaignWithoutLosingAnyExos_Hard, // = 84
	WinCampaignWithoutLosingAnyExos_Expert, // = 85
	/// <summary>
	/// The plain campaign win, with no extra condition, sits in the middle at 86 to 90 rather than
	/// first.
	/// </summary>
	WinCampaign_Casual, // = 86
	WinCampaign_Easy, // = 87
	WinCampaign_Medium, // = 88
	WinCampaign_Hard, // = 89
	WinCampaign_Expert, // = 90
	/// <summary>
	/// Commander runs follow CommanderType's order Axis (1) to Rey (6), so a run starts at 91 + 5 ×
	/// (commander − 1); e.g. Genji (5) starts at 111 and Genji Medium is 111 + 2 = 113.
	/// </summary>
	WinCampaignWithCommander_Axis_Casual, // = 91
	WinCampaignWithCommander_Axis_Easy, // = 92
	WinCampaignWithCommander_Axis_Medium, // = 93
	WinCampaignWithCommander_Axis_Hard, // = 94
	WinCampaignWithCommander_Axis_Expert, // = 95
	WinCampaignWithCommander_Emma_Casual, // = 96
	WinCampaignWithCommander_Emma_Easy, // = 97
	WinCampaignWithCommander_Emma_Medium, // = 98
	WinCampaignWithCommander_Emma_Hard, // = 99
	WinCampaignWithCommander_Emma_Expert, // = 100
	WinCampaignWithCommander_Meg_Casual, // = 101
	WinCampaignWithCommander_Meg_Easy, // = 102
	WinCampaignWithCommander_Meg_Medium, // = 103
	WinCampaignWithCommander_Meg_Hard, // = 104
	WinCampaignWithCommander_Meg_Expert, // = 105
	WinCampaignWithCommander_Tuck_Casual, // = 106
	WinCampaignWithCommander_Tuck_Easy, // = 107
	WinCampaignWithCommander_Tuck_Medium, // = 108
	WinCampaignWithCommander_Tuck_Hard, // = 109
	WinCampaignWithCommander_Tuck_Expert, // = 110
	WinCampaignWithCommander_Genji_Casual, // = 111
	WinCampaignWithCommander_Genji_Easy, // = 112
	WinCampaignWithCommander_Genji_Medium, // = 113
	WinCampaignWithCommander_Genji_Hard, // = 114
	WinCampaignWithCommander_Genji_Expert, // = 115
	WinCampaignWithCommander_Rey_Casual, // = 116
	WinCampaignWithCommander_Rey_Easy, // = 117
	WinCampaignWithCommander_Rey_Medium, // = 118
	WinCampaignWithCommander_Rey_Hard, // = 119
	WinCampaignWithCommander_Rey_Expert, // = 120
	DoAllAssassinationsInMissionWithPistol_Casual, // = 121
	DoAllAssassinationsInMissionWithPistol_Easy, // = 122
	DoAllAssassinationsInMissionWithPistol_Medium, // = 123
	DoAllAssassinationsInMissionWithPistol_Hard, // = 124
	DoAllAssassinationsInMissionWithPistol_Expert, // = 125
	WinHostageMissionWithoutLosingACryopod_Casual, // = 126
	WinHostageMissionWithoutLosingACryopod_Easy, // = 127
	WinHostageMissionWithoutLosingACryopod_Medium, // = 128
	WinHostageMissionWithoutLosingACryopod_Hard, // = 129
	WinHostageMissionWithoutLosingACryopod_Expert, // = 130
	/// <summary>
	/// The three bot-count runs carry 20, 50 and 100 in their names and start at 131, 136 and 141;
	/// the count lives only in the name, not as data.
	/// </summary>
	Destroy20BotsInOneAction_Casual, // = 131
	Destroy20BotsInOneAction_Easy, // = 132
	Destroy20BotsInOneAction_Medium, // = 133
	Destroy20BotsInOneAction_Hard, // = 134
	Destroy20BotsInOneAction_Expert, // = 135
	Destroy50BotsInOneAction_Casual, // = 136
	Destroy50BotsInOneAction_Easy, // = 137
	Destroy50BotsInOneAction_Medium, // = 138
	Destroy50BotsInOneAction_Hard, // = 139
	Destroy50BotsInOneAction_Expert, // = 140
	Destroy100BotsInOneAction_Casual, // = 141
	Destroy100BotsInOneAction_Easy, // = 142
	Destroy100BotsInOneAction_Medium, // = 143
	Destroy100BotsInOneAction_Hard, // = 144
	Destroy100BotsInOneAction_Expert, // = 145
	WinCampaignOnIronman_Casual, // = 146
	WinCampaignOnIronman_Easy, // = 147
	WinCampaignOnIronman_Medium, // = 148
	WinCampaignOnIronman_Hard, // = 149
	WinCampaignOnIronman_Expert, // = 150
	/// <summary>
	/// Length is 151, one past the final Expert tier at 150, so it also counts None as a member.
	/// </summary>
	Length, // = 151
	/// <summary>
	/// Count is another name for Length.
	/// </summary>
	Count = Length,
}
