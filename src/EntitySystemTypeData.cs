/*
 * Builds a static table of stats and assets for every entity system a unit can carry: weapons,
 * propulsion, shields, computers and reactors. Initialize creates the shared projectile animators
 * once, then constructs one entry per enum value into the static Lookup array. Because each
 * constructor copies a static animator reference into its own field, the animators must exist
 * before the entries are built. The constructor maps each variant to a family base type, fills its
 * stats and module slots, and uses that base type for the localized name and description keys and
 * the icon paths. PreloadAllImages later makes those images, the animator and any linked effect
 * profiles load.
 */
using UnityEngine;

public class EntitySystemTypeData
{
	/// <summary>
	/// Holds the exact enum value passed to the constructor. The name, description and icons use
	/// the family base type instead, so many variants share one name and one set of icons.
	/// </summary>
	public EntitySystemType Type;
	public EntitySystemCategory Category;
	public string Name;
	public string Description;
	/// <summary>
	/// Loaded only for weapon families that keep hasImages true, at size 256. It stays null for
	/// non-weapons and the self-destruct family.
	/// </summary>
	public GameImage Portrait;
	public GameImage Icon;
	public GameImage Icon_Unselected;
	public GameImage Icon_Disabled;
	/// <summary>
	/// Assigned only in the LaserRifle, GammaRayLaser and WeldingLaser families. It stays null for
	/// every other type.
	/// </summary>
	public GameImage RangedAttackBeam;
	/// <summary>
	/// These static animators are shared by all entries and stay null until Initialize creates
	/// them. The constructor copies one of these references into RangedAttackAnimator, so an entry
	/// built before Initialize would keep a null animator.
	/// </summary>
	public static OtherAnimator animPistol;
	public static OtherAnimator animMachinegun;
	public static OtherAnimator animVolatizer;
	public static OtherAnimator animDissolver;
	public static OtherAnimator animGrenade;
	public static OtherAnimator animKineticBurst;
	public static OtherAnimator animShotgun;
	public static OtherAnimator animPlasmaCannon;
	public static OtherAnimator animPlasmaRifle;
	public static OtherAnimator animRailgun;
	public static OtherAnimator animRocket;
	public static OtherAnimator animChaingun;
	public static OtherAnimator animShadowTorpedo;
	/// <summary>
	/// Set true only by the rocket, plasma rifle, plasma cannon, dissolver, grenade, shadow
	/// torpedo, volatizer and self-destruct families.
	/// </summary>
	public bool CanAttackBeMirrored = false;
	/// <summary>
	/// Left null for the self-destruct family and for all non-weapon families, because none of them
	/// assigns attack sounds.
	/// </summary>
	public string[] SoundEffectsToPlayOnAttack = null;
	/// <summary>
	/// Filled only by the MachineGun, Pistol and Shotgun families, each with the same two
	/// shell-casing keys.
	/// </summary>
	public string[] SoundEffectsToPlayOnAttackSecondary = null;
	/// <summary>
	/// The constructor replaces this with a one-entry array before its switch runs. Every
	/// constructed entry therefore has it, including None and Length, which return early.
	/// </summary>
	public string[] SoundEffectsToPlayOnAttackHit = null;
	/// <summary>
	/// Stays ShotHit for the laser, machine gun, gamma ray, kinetic burst, pistol, railgun, chain
	/// gun, shotgun and welding families. The remaining weapon families override it.
	/// </summary>
	public ParticlePattern ExplosionOnShotHit = ParticlePattern.ShotHit;
	/// <summary>
	/// Stays 1 unless a family sets it. Some variants multiply the family value instead of
	/// replacing it; for example, a railgun variant gets 6 × 0.5 = 3.
	/// </summary>
	public float PlaybackSpeed = 1f;
	/// <summary>
	/// -1 marks "not set", as it does for AttackRange and MaxAmmoCapacity. After the main switch, a
	/// weapon still holding -1 in any of the three is logged. Non-weapon families keep -1 without
	/// any log.
	/// </summary>
	public int AttackPower = -1;
	public int AttackRange = -1;
	public AOEType AreaOfEffect_Type = AOEType.None;
	/// <summary>
	/// Stays -1 for weapon families that set no area of effect, such as the laser rifle and machine
	/// gun families.
	/// </summary>
	public int AreaOfEffect_SplashDamageDistance = -1;
	public bool AreaOfEffect_CanDamageFriends = false;
	/// <summary>
	/// Ranges across the table from 1 (plasma cannon, self-destruct) to 999 (some robot variants).
	/// </summary>
	public int MaxAmmoCapacity = -1;
	/// <summary>
	/// Holds 10 only for the TethysBot/VenomBarb, ScorpionBot/VenomBile, DragonBot/VenomBreauth,
	/// ClawBot/VenomRuby and ViperBot/VenomFlamer variants, and 0 everywhere else.
	/// </summary>
	public int PercentChanceOfSystemDamageOnHit = 0;
	/// <summary>
	/// Set true by the propulsion, shields, computer and reactor families; no weapon family sets
	/// it.
	/// </summary>
	public bool IsImmuneToSystemDamage = false;
	/// <summary>
	/// True for the whole ChainGun family. In the GammaRayLaser family it is true only for types
	/// that reach the inner default, which are GammaRayLaser and Weapon_Azurite.
	/// </summary>
	public bool ShootsForFreeOnEvenNumberedAmmo = false;
	public bool IsShadowWeapon = false;
	/// <summary>
	/// Only the reactor family assigns this; every other type keeps 0.
	/// </summary>
	public int BasePowerBalance = 0;
	/// <summary>
	/// The constructor sets this to the pistol animator before its switch. Families that set no
	/// animator of their own keep the pistol one.
	/// </summary>
	public OtherAnimator RangedAttackAnimator = null;
	/// <summary>
	/// Set true only by the WeldingLaser family, alongside its beam image.
	/// </summary>
	public bool WaveAroundRangedAttackBeam = false;
	/// <summary>
	/// The list reference is readonly, but the constructor adds slots to it. Every weapon family
	/// adds three slots, the self-destruct family adds none, and the non-weapon families add a
	/// count chosen per type.
	/// </summary>
	public readonly System.Collections.Generic.List<SystemModuleSlot> ModuleSlots = new System.Collections.Generic.List<SystemModuleSlot>();
	/// <summary>
	/// Null except in the Shotgun family. There it points at the very list held by the particle
	/// pattern data, not at a copy.
	/// </summary>
	public System.Collections.Generic.List<NonSimEffectSpawningProfile> Shot_PerFrameNonSimEffectSpawningProfiles = null;
	public System.Collections.Generic.List<NonSimEffectSpawningProfile> Shot_OnDeathNonSimEffectSpawningProfiles = null;
	/// <summary>
	/// Set only by the self-destruct family (SelfDestructDevice and Weapon_MeganToxComRound).
	/// </summary>
	public bool TriggersOnDeath = false;
	public EntitySystemTypeData(EntitySystemType Type)
	{
		this.Type = Type;
		// Starts as the exact type; each family then replaces it with its root type. The
		// self-destruct family does not, so its localization keys and images use its own enum
		// name.
		EntitySystemType baseType = this.Type;
		// Assigned before the switch, so the laser, gamma ray, welding, pistol, self-destruct and
		// all non-weapon families keep this pistol animator. PreloadAllImages then preloads it for
		// them too.
		this.RangedAttackAnimator = EntitySystemTypeData.animPistol;
		// Cleared by the self-destruct family and the four non-weapon families. In those cases no
		// icon or portrait is loaded and the icon fields stay null.
		bool hasImages = true;
		this.SoundEffectsToPlayOnAttackHit = new string[]
		{
			"ShotHit"
		};
		// C# case labels may appear in any order; default catches only values not listed anywhere.
		// Each outer case fixes the family's shared settings first, then an inner switch adjusts
		// per-variant stats.
		switch (Type)
		{
		// Returns before the category check, the localization lookups and the image loads. An
		// entry built for these values keeps Category and Name at their field defaults.
		case EntitySystemType.None:
		case EntitySystemType.Length:
			return;
		case EntitySystemType.LaserRifle:
		case EntitySystemType.Robot_LaserRifle_TethysBot:
		case EntitySystemType.Robot_LaserRifle_TigerBot:
		case EntitySystemType.Robot_LaserRifle_DoomBot:
		case EntitySystemType.Weapon_Aris:
		case EntitySystemType.Robot_SplashM:
		case EntitySystemType.Robot_BullPlus:
		case EntitySystemType.Robot_VenomBarb:
			baseType = EntitySystemType.LaserRifle;
			this.Category = EntitySystemCategory.Weapon;
			// Each of the three slots accepts a combined category mask. The flags are OR'ed, so a
			// module matching any of them can be placed.
			for (int i = 0; i < 3; i++)
			{
				this.ModuleSlots.Add(new SystemModuleSlot(SystemModuleCategory.Weapons | SystemModuleCategory.EnergyWeapons));
			}
			this.SoundEffectsToPlayOnAttack = new string[]
			{
				"LaserRifle"
			};
			// The beam is loaded at size 64 with an extra true argument that the icon loads below
			// do not pass.
			this.RangedAttackBeam = Game.Instance.LoadImage("Projectiles/LaserRifle", 64, CompressionType.None, TextureWrapMode.Clamp, true);
			// LaserRifle and Weapon_Aris have no case of their own, so they fall to default and
			// get 180 power, range 8 and 35 ammo.
			switch (Type)
			{
			case EntitySystemType.Robot_LaserRifle_TethysBot:
			case EntitySystemType.Robot_VenomBarb:
				this.AttackPower = 180;
				this.AttackRange = 7;
				this.MaxAmmoCapacity = 50;
				this.PercentChanceOfSystemDamageOnHit = 10;
				break;
			case EntitySystemType.Robot_LaserRifle_TigerBot:
			case EntitySystemType.Robot_BullPlus:
				this.AttackPower = 140;
				this.AttackRange = 4;
				this.MaxAmmoCapacity = 99;
				break;
			default:
				this.AttackPower = 180;
				this.AttackRange = 8;
				this.MaxAmmoCapacity = 35;
				break;
			case EntitySystemType.Robot_LaserRifle_DoomBot:
			case EntitySystemType.Robot_SplashM:
				this.AttackPower = 90;
				this.AttackRange = 7;
				this.MaxAmmoCapacity = 20;
				break;
			}
			break;
		case EntitySystemType.MachineGun:
		case EntitySystemType.Robot_MachineGun_BlasterMaster:
		case EntitySystemType.Robot_MachineGun_BlasterBot:
		case EntitySystemType.Robot_MachineGun_DumBot:
		case EntitySystemType.Robot_MachineGun_DumBotInvigorated:
		case EntitySystemType.Robot_MachineGun_RecoilBot:
		case EntitySystemType.Robot_MachineGun_SentryBot:
		case EntitySystemType.Robot_MachineGun_Skybot:
		case EntitySystemType.Robot_MachineGun_GalaxyBot:
		case EntitySystemType.PlayerTurret_MachineGun:
		case EntitySystemType.Weapon_Scrap:
		case EntitySystemType.Weapon_Scrap3:
		case EntitySystemType.Weapon_Salvage3:
		case EntitySystemType.Robot_AnkleBullet:
		case EntitySystemType.Robot_ScyGodAndHisAngel:
		case EntitySystemType.Robot_ScyDomino:
		case EntitySystemType.Robot_KnockBack:
		case EntitySystemType.Weapon_StabilizedMachineGun:
			// Weapon_Scrap shares the MachineGun case and so gets 120 power, range 6 and 55 ammo,
			// the same as the base machine gun.
			baseType = EntitySystemType.MachineGun;
			this.Category = EntitySystemCategory.Weapon;
			for (int i = 0; i < 3; i++)
			{
				this.ModuleSlots.Add(new SystemModuleSlot(SystemModuleCategory.Weapons | SystemModuleCategory.ProjectileWeapons));
			}
			this.SoundEffectsToPlayOnAttack = new string[]
			{
				"MachineGun",
				"RobotMachineGun"
			};
			this.SoundEffectsToPlayOnAttackSecondary = new string[]
			{
				"ShellCasing",
				"ShellCasing2"
			};
			// Replaces the pistol animator set before the switch; the laser rifle family above
			// keeps the pistol one.
			this.RangedAttackAnimator = EntitySystemTypeData.animMachinegun;
			// This inner switch has no default. Each of the 18 outer labels has its own case here,
			// so a new family member added without one would keep -1 stats and trigger the
			// validation log.
			switch (Type)
			{
			case EntitySystemType.MachineGun:
			case EntitySystemType.Weapon_Scrap:
				this.AttackPower = 120;
				this.AttackRange = 6;
				this.MaxAmmoCapacity = 55;
				break;
			case EntitySystemType.Robot_MachineGun_GalaxyBot:
			case EntitySystemType.Robot_ScyDomino:
				this.AttackPower = 120;
				this.AttackRange = 2;
				this.MaxAmmoCapacity = 2;
				break;
			case EntitySystemType.Robot_MachineGun_DumBot:
			case EntitySystemType.Weapon_Scrap3:
				this.AttackPower = 10;
				this.AttackRange = 4;
				this.MaxAmmoCapacity = 10;
				break;
			case EntitySystemType.Robot_MachineGun_DumBotInvigorated:
			case EntitySystemType.Weapon_Salvage3:
				this.AttackPower = 20;
				this.AttackRange = 5;
				this.MaxAmmoCapacity = 20;
				break;
			case EntitySystemType.Robot_MachineGun_BlasterBot:
				this.AttackPower = 30;
				this.AttackRange = 5;
				this.MaxAmmoCapacity = 20;
				break;
			case EntitySystemType.Robot_MachineGun_BlasterMaster:
				this.AttackPower = 10;
				this.AttackRange = 4;
				this.MaxAmmoCapacity = 10;
				break;
			case EntitySystemType.Robot_MachineGun_RecoilBot:
			case EntitySystemType.Robot_KnockBack:
				this.AttackPower = 20;
				this.AttackRange = 4;
				this.MaxAmmoCapacity = 10;
				break;
			case EntitySystemType.Robot_MachineGun_SentryBot:
			case EntitySystemType.Robot_AnkleBullet:
				this.AttackPower = 10;
				this.AttackRange = 6;
				this.MaxAmmoCapacity = 10;
				break;
			case EntitySystemType.Robot_MachineGun_Skybot:
			case EntitySystemType.Robot_ScyGodAndHisAngel:
				this.AttackPower = 5;
				this.AttackRange = 6;
				this.MaxAmmoCapacity = 40;
				break;
			case EntitySystemType.PlayerTurret_MachineGun:
			case EntitySystemType.Weapon_StabilizedMachineGun:
				this.AttackPower = 150;
				this.AttackRange = 6;
				this.MaxAmmoCapacity = 10;
				break;
			}
			break;
		case EntitySystemType.RocketLauncher:
		case EntitySystemType.Robot_RocketLauncher_BlunderBot:
		case EntitySystemType.Robot_RocketLauncher_GaffeBot:
		case EntitySystemType.Robot_RocketLauncher_PantherBot:
		case EntitySystemType.Robot_RocketLauncher_Siege_Tier3:
		case EntitySystemType.Weapon_RocketMedium:
		case EntitySystemType.Robot_IncoFrag:
		case EntitySystemType.Robot_IncoFragUnstableM:
		case EntitySystemType.Robot_BullLaserPlus:
			baseType = EntitySystemType.RocketLauncher;
			this.Category = EntitySystemCategory.Weapon;
			// Rocket-family shots can hurt the shooter's allies and can be mirrored. Every member
			// gets a radial area of effect, set a few lines below.
			this.AreaOfEffect_CanDamageFriends = true;
			this.CanAttackBeMirrored = true;
			this.ExplosionOnShotHit = ParticlePattern.BigGreenExplosiveHit;
			for (int i = 0; i < 3; i++)
			{
				this.ModuleSlots.Add(new SystemModuleSlot(SystemModuleCategory.Weapons | SystemModuleCategory.AreaOfEffectWeapons | SystemModuleCategory.ProjectileWeapons));
			}
			this.SoundEffectsToPlayOnAttack = new string[]
			{
				"RocketLauncher"
			};
			this.AreaOfEffect_Type = AOEType.Radial;
			this.RangedAttackAnimator = EntitySystemTypeData.animRocket;
			switch (Type)
			{
			// Reached by RocketLauncher and Weapon_RocketMedium, which get 1000 power, range 9, 7
			// rockets and a splash distance of 2.
			default:
				this.AttackPower = 1000;
				this.AttackRange = 9;
				this.MaxAmmoCapacity = 7;
				this.AreaOfEffect_SplashDamageDistance = 2;
				break;
			case EntitySystemType.Robot_RocketLauncher_BlunderBot:
			case EntitySystemType.Robot_IncoFrag:
				this.AttackPower = 500;
				this.AttackRange = 6;
				this.MaxAmmoCapacity = 2;
				this.AreaOfEffect_SplashDamageDistance = 2;
				break;
			case EntitySystemType.Robot_RocketLauncher_GaffeBot:
			case EntitySystemType.Robot_IncoFragUnstableM:
				this.AttackPower = 500;
				this.AttackRange = 6;
				this.MaxAmmoCapacity = 4;
				this.AreaOfEffect_SplashDamageDistance = 1;
				break;
			case EntitySystemType.Robot_RocketLauncher_PantherBot:
			case EntitySystemType.Robot_BullLaserPlus:
				this.AttackPower = 500;
				this.AttackRange = 1;
				this.MaxAmmoCapacity = 2;
				this.AreaOfEffect_SplashDamageDistance = 3;
				break;
			case EntitySystemType.Robot_RocketLauncher_Siege_Tier3:
				this.AttackPower = 500;
				this.AttackRange = 4;
				this.MaxAmmoCapacity = 3;
				this.AreaOfEffect_SplashDamageDistance = 2;
				break;
			}
			break;
		case EntitySystemType.PlasmaRifle:
		case EntitySystemType.Robot_PlasmaRifle_CannonBot:
		case EntitySystemType.Robot_PlasmaRifle_BlasterMaster:
		case EntitySystemType.Robot_PlasmaRifle_WyvernBot:
		case EntitySystemType.Weapon_SalvageUnstableL:
		case EntitySystemType.Robot_Splash:
		case EntitySystemType.Robot_CurveScalpel:
			baseType = EntitySystemType.PlasmaRifle;
			this.Category = EntitySystemCategory.Weapon;
			this.AreaOfEffect_CanDamageFriends = true;
			this.CanAttackBeMirrored = true;
			this.ExplosionOnShotHit = ParticlePattern.MiddleBlueExplosiveHit;
			for (int i = 0; i < 3; i++)
			{
				this.ModuleSlots.Add(new SystemModuleSlot(SystemModuleCategory.Weapons | SystemModuleCategory.AreaOfEffectWeapons | SystemModuleCategory.EnergyWeapons));
			}
			this.SoundEffectsToPlayOnAttack = new string[]
			{
				"PlasmaRifle"
			};
			this.RangedAttackAnimator = EntitySystemTypeData.animPlasmaRifle;
			// The area-of-effect shape is chosen here per variant. The three robot pairs get
			// Diagonal with splash 1, while the types reaching default (PlasmaRifle) get Radial
			// with splash 3.
			switch (Type)
			{
			case EntitySystemType.Robot_PlasmaRifle_BlasterMaster:
			case EntitySystemType.Weapon_SalvageUnstableL:
				this.AttackPower = 100;
				this.AttackRange = 5;
				this.MaxAmmoCapacity = 2;
				this.AreaOfEffect_Type = AOEType.Diagonal;
				this.AreaOfEffect_SplashDamageDistance = 1;
				break;
			case EntitySystemType.Robot_PlasmaRifle_CannonBot:
			case EntitySystemType.Robot_Splash:
				this.AttackPower = 100;
				this.AttackRange = 5;
				this.MaxAmmoCapacity = 10;
				this.AreaOfEffect_Type = AOEType.Diagonal;
				this.AreaOfEffect_SplashDamageDistance = 1;
				break;
			case EntitySystemType.Robot_PlasmaRifle_WyvernBot:
			case EntitySystemType.Robot_CurveScalpel:
				this.AttackPower = 200;
				this.AttackRange = 7;
				this.MaxAmmoCapacity = 15;
				this.AreaOfEffect_Type = AOEType.Diagonal;
				this.AreaOfEffect_SplashDamageDistance = 1;
				break;
			default:
				this.AttackPower = 1000;
				this.AttackRange = 8;
				this.MaxAmmoCapacity = 3;
				this.AreaOfEffect_Type = AOEType.Radial;
				this.AreaOfEffect_SplashDamageDistance = 3;
				break;
			}
			break;
		case EntitySystemType.PlasmaCannon:
		case EntitySystemType.Robot_PlasmaCannon_Siege_Tier1:
		case EntitySystemType.Robot_PlasmaCannon_Siege_Tier2:
		case EntitySystemType.Robot_PlasmaCannon_Siege_Tier3:
			baseType = EntitySystemType.PlasmaCannon;
			this.Category = EntitySystemCategory.Weapon;
			this.AreaOfEffect_CanDamageFriends = true;
			this.CanAttackBeMirrored = true;
			this.ExplosionOnShotHit = ParticlePattern.BigBlueExplosiveHit;
			for (int i = 0; i < 3; i++)
			{
				this.ModuleSlots.Add(new SystemModuleSlot(SystemModuleCategory.Weapons | SystemModuleCategory.AreaOfEffectWeapons | SystemModuleCategory.EnergyWeapons));
			}
			this.SoundEffectsToPlayOnAttack = new string[]
			{
				"PlasmaCannon"
			};
			this.AreaOfEffect_Type = AOEType.Radial;
			this.RangedAttackAnimator = EntitySystemTypeData.animPlasmaCannon;
			// PlasmaCannon reaches default and gets 2000 power, range 13 and splash 6. The three
			// siege tiers share 1000 power, range 6 and splash 3, and every type here holds a
			// single shot.
			switch (Type)
			{
			default:
				this.AttackPower = 2000;
				this.AttackRange = 13;
				this.MaxAmmoCapacity = 1;
				this.AreaOfEffect_SplashDamageDistance = 6;
				break;
			case EntitySystemType.Robot_PlasmaCannon_Siege_Tier1:
			case EntitySystemType.Robot_PlasmaCannon_Siege_Tier2:
			case EntitySystemType.Robot_PlasmaCannon_Siege_Tier3:
				this.AttackPower = 1000;
				this.AttackRange = 6;
				this.MaxAmmoCapacity = 1;
				this.AreaOfEffect_SplashDamageDistance = 3;
				break;
			}
			break;
		case EntitySystemType.GammaRayLaser:
		case EntitySystemType.Robot_GammaRayLaser_TeslaBot:
		case EntitySystemType.Robot_GammaRayLaser_HunterBot:
		case EntitySystemType.Robot_GammaRayLaser_ThunderBot:
		case EntitySystemType.Robot_GammaRayLaser_BlasterBot:
		case EntitySystemType.Robot_GammaRayLaser_ScorpionBot:
		case EntitySystemType.Robot_GammaRayLaser_DeathBot:
		case EntitySystemType.Weapon_Azurite:
		case EntitySystemType.Weapon_SalvageUnstableS:
		case EntitySystemType.Robot_SineTeslaLimn:
		case EntitySystemType.Robot_SineStatic:
		case EntitySystemType.Robot_Concussion:
		case EntitySystemType.Robot_SplashMU:
		case EntitySystemType.Robot_VenomBile:
			baseType = EntitySystemType.GammaRayLaser;
			this.Category = EntitySystemCategory.Weapon;
			for (int i = 0; i < 3; i++)
			{
				this.ModuleSlots.Add(new SystemModuleSlot(SystemModuleCategory.Weapons | SystemModuleCategory.EnergyWeapons));
			}
			this.SoundEffectsToPlayOnAttack = new string[]
			{
				"GammaRayLaser"
			};
			// This beam is loaded at size 1024 instead of the 64 used by the laser rifle beam.
			this.RangedAttackBeam = Game.Instance.LoadImage("Projectiles/GammaRayLaser", 1024, CompressionType.None, TextureWrapMode.Clamp, true);
			switch (Type)
			{
			// GammaRayLaser and Weapon_Azurite land here, the only members that keep PlaybackSpeed
			// at 1 and get free shots on even ammo. Every listed variant sets PlaybackSpeed to
			// 0.5.
			default:
				this.AttackPower = 400;
				this.AttackRange = 12;
				this.MaxAmmoCapacity = 18;
				this.ShootsForFreeOnEvenNumberedAmmo = true;
				break;
			case EntitySystemType.Robot_GammaRayLaser_TeslaBot:
			case EntitySystemType.Robot_SineTeslaLimn:
				this.AttackPower = 25;
				this.AttackRange = 20;
				this.MaxAmmoCapacity = 3;
				this.PlaybackSpeed = 0.5f;
				break;
			case EntitySystemType.Robot_GammaRayLaser_HunterBot:
			case EntitySystemType.Robot_SineStatic:
				this.AttackPower = 20;
				this.AttackRange = 12;
				this.MaxAmmoCapacity = 5;
				this.PlaybackSpeed = 0.5f;
				break;
			case EntitySystemType.Robot_GammaRayLaser_ThunderBot:
			case EntitySystemType.Robot_Concussion:
				this.AttackPower = 35;
				this.AttackRange = 8;
				this.MaxAmmoCapacity = 40;
				this.PlaybackSpeed = 0.5f;
				break;
			case EntitySystemType.Robot_GammaRayLaser_BlasterBot:
			case EntitySystemType.Weapon_SalvageUnstableS:
				this.AttackPower = 50;
				this.AttackRange = 20;
				this.MaxAmmoCapacity = 1;
				this.PlaybackSpeed = 0.5f;
				break;
			case EntitySystemType.Robot_GammaRayLaser_ScorpionBot:
			case EntitySystemType.Robot_VenomBile:
				this.AttackPower = 100;
				this.AttackRange = 10;
				this.MaxAmmoCapacity = 99;
				this.PercentChanceOfSystemDamageOnHit = 10;
				this.PlaybackSpeed = 0.5f;
				break;
			case EntitySystemType.Robot_GammaRayLaser_DeathBot:
			case EntitySystemType.Robot_SplashMU:
				this.AttackPower = 80;
				this.AttackRange = 14;
				this.MaxAmmoCapacity = 5;
				this.PlaybackSpeed = 0.5f;
				break;
			}
			break;
		case EntitySystemType.Dissolver:
		case EntitySystemType.Robot_Dissolver_BodyBot:
		case EntitySystemType.Weapon_Abrasion:
		case EntitySystemType.Robot_SerialKiller:
			baseType = EntitySystemType.Dissolver;
			this.Category = EntitySystemCategory.Weapon;
			// The family values are written first, and the if below overwrites them for two
			// variants. Weapon_Abrasion and Dissolver keep 600 power, range 4, 30 ammo and a
			// diagonal splash of 4.
			this.AttackPower = 600;
			this.AttackRange = 4;
			this.MaxAmmoCapacity = 30;
			this.AreaOfEffect_Type = AOEType.Diagonal;
			this.AreaOfEffect_SplashDamageDistance = 4;
			this.AreaOfEffect_CanDamageFriends = true;
			this.CanAttackBeMirrored = true;
			for (int i = 0; i < 3; i++)
			{
				this.ModuleSlots.Add(new SystemModuleSlot(SystemModuleCategory.Weapons | SystemModuleCategory.AreaOfEffectWeapons));
			}
			this.SoundEffectsToPlayOnAttack = new string[]
			{
				"Volatizer"
			};
			this.RangedAttackAnimator = EntitySystemTypeData.animDissolver;
			this.ExplosionOnShotHit = ParticlePattern.DissolverShotHit;
			// BodyBot and SerialKiller drop to 40 power and 10 ammo with splash 2. Range and AOE
			// type are rewritten with the values they already had.
			if (Type == EntitySystemType.Robot_Dissolver_BodyBot || Type == EntitySystemType.Robot_SerialKiller)
			{
				this.AttackPower = 40;
				this.AttackRange = 4;
				this.MaxAmmoCapacity = 10;
				this.AreaOfEffect_Type = AOEType.Diagonal;
				this.AreaOfEffect_SplashDamageDistance = 2;
			}
			break;
		case EntitySystemType.GrenadeLauncher:
		case EntitySystemType.Robot_GrenadeLauncher_DragonBot:
		case EntitySystemType.Weapon_Thudd:
		case EntitySystemType.Robot_VenomBreauth:
			baseType = EntitySystemType.GrenadeLauncher;
			this.Category = EntitySystemCategory.Weapon;
			this.AttackPower = 300;
			this.AttackRange = 6;
			this.MaxAmmoCapacity = 14;
			this.AreaOfEffect_Type = AOEType.Radial;
			this.AreaOfEffect_SplashDamageDistance = 1;
			this.AreaOfEffect_CanDamageFriends = true;
			this.CanAttackBeMirrored = true;
			this.ExplosionOnShotHit = ParticlePattern.BigGreenExplosiveHit;
			for (int i = 0; i < 3; i++)
			{
				this.ModuleSlots.Add(new SystemModuleSlot(SystemModuleCategory.Weapons | SystemModuleCategory.AreaOfEffectWeapons | SystemModuleCategory.ProjectileWeapons));
			}
			this.SoundEffectsToPlayOnAttack = new string[]
			{
				"GrenadeLauncher"
			};
			this.RangedAttackAnimator = EntitySystemTypeData.animGrenade;
			// Two variants switch from a radial to a diagonal splash with distance 2. Weapon_Thudd
			// and GrenadeLauncher keep 300 power, range 6, 14 ammo and a radial splash of 1.
			if (Type == EntitySystemType.Robot_GrenadeLauncher_DragonBot || Type == EntitySystemType.Robot_VenomBreauth)
			{
				this.AttackPower = 50;
				this.AttackRange = 7;
				this.MaxAmmoCapacity = 16;
				this.AreaOfEffect_Type = AOEType.Diagonal;
				this.AreaOfEffect_SplashDamageDistance = 2;
				this.PercentChanceOfSystemDamageOnHit = 10;
			}
			break;
		case EntitySystemType.ShadowTorpedoLauncher:
			// A single type with no inner switch. It sets no area-of-effect type, so
			// AreaOfEffect_Type stays None even though a hit explosion pattern is set.
			baseType = EntitySystemType.ShadowTorpedoLauncher;
			this.Category = EntitySystemCategory.Weapon;
			this.AttackPower = 800;
			this.AttackRange = 50;
			this.MaxAmmoCapacity = 5;
			this.ExplosionOnShotHit = ParticlePattern.BigGreenExplosiveHit;
			this.IsShadowWeapon = true;
			this.CanAttackBeMirrored = true;
			for (int i = 0; i < 3; i++)
			{
				this.ModuleSlots.Add(new SystemModuleSlot(SystemModuleCategory.Weapons | SystemModuleCategory.ProjectileWeapons));
			}
			this.SoundEffectsToPlayOnAttack = new string[]
			{
				"GuidedTorpedo"
			};
			this.RangedAttackAnimator = EntitySystemTypeData.animShadowTorpedo;
			break;
		case EntitySystemType.KineticBurstWeapon:
		case EntitySystemType.Robot_KineticBurstWeapon_MurderBot:
		case EntitySystemType.Robot_KineticBurstWeapon_RazorBot:
		case EntitySystemType.Robot_BatBot_KineticBurstWeapon:
		case EntitySystemType.Robot_TreadBot_KineticBurstWeapon:
		case EntitySystemType.Weapon_Brimstone:
		case EntitySystemType.Robot_FastAsFuck:
		case EntitySystemType.Robot_CyberRampage:
		case EntitySystemType.Robot_ScyRazor:
		case EntitySystemType.Robot_BullLaser:
			baseType = EntitySystemType.KineticBurstWeapon;
			this.Category = EntitySystemCategory.Weapon;
			// These family values stand for types without an inner case, namely KineticBurstWeapon
			// and Weapon_Brimstone. Its module slots accept only the plain Weapons category.
			this.AttackPower = 1000;
			this.AttackRange = 2;
			this.MaxAmmoCapacity = 15;
			for (int i = 0; i < 3; i++)
			{
				this.ModuleSlots.Add(new SystemModuleSlot(SystemModuleCategory.Weapons));
			}
			this.SoundEffectsToPlayOnAttack = new string[]
			{
				"KineticBurstWeapon"
			};
			this.RangedAttackAnimator = EntitySystemTypeData.animKineticBurst;
			switch (Type)
			{
			case EntitySystemType.Robot_KineticBurstWeapon_MurderBot:
			case EntitySystemType.Robot_CyberRampage:
				// The MurderBot/CyberRampage pair hits for 8000 at range 1 with 999 ammo, the
				// highest power in the table.
				this.AttackPower = 8000;
				this.AttackRange = 1;
				this.MaxAmmoCapacity = 999;
				break;
			case EntitySystemType.Robot_KineticBurstWeapon_RazorBot:
			case EntitySystemType.Robot_ScyRazor:
				this.AttackPower = 300;
				this.AttackRange = 3;
				this.MaxAmmoCapacity = 8;
				break;
			case EntitySystemType.Robot_BatBot_KineticBurstWeapon:
			case EntitySystemType.Robot_FastAsFuck:
				this.AttackPower = 300;
				this.AttackRange = 3;
				this.MaxAmmoCapacity = 8;
				break;
			case EntitySystemType.Robot_TreadBot_KineticBurstWeapon:
			case EntitySystemType.Robot_BullLaser:
				this.AttackPower = 600;
				this.AttackRange = 2;
				this.MaxAmmoCapacity = 16;
				break;
			}
			break;
		case EntitySystemType.Pistol:
		case EntitySystemType.Robot_Pistol_Leaderbot:
		case EntitySystemType.Robot_Pistol_NotForFiring:
		case EntitySystemType.Robot_Pistol_HideBot:
		case EntitySystemType.Weapon_Teasel:
		case EntitySystemType.Robot_MagnetophonePlus:
		case EntitySystemType.Robot_MuscularlyAnimatedExplosives:
		case EntitySystemType.Weapon_WoodpeckerDint:
			// The Pistol family never assigns RangedAttackAnimator, so it relies on the pistol
			// animator set before the outer switch.
			baseType = EntitySystemType.Pistol;
			this.Category = EntitySystemCategory.Weapon;
			this.AttackPower = 40;
			this.AttackRange = 5;
			this.MaxAmmoCapacity = 32;
			for (int i = 0; i < 3; i++)
			{
				this.ModuleSlots.Add(new SystemModuleSlot(SystemModuleCategory.Weapons | SystemModuleCategory.ProjectileWeapons));
			}
			this.SoundEffectsToPlayOnAttack = new string[]
			{
				"Pistol"
			};
			this.SoundEffectsToPlayOnAttackSecondary = new string[]
			{
				"ShellCasing",
				"ShellCasing2"
			};
			// Pistol and Weapon_Teasel have no case here and keep 40 power, range 5 and 32 ammo.
			switch (Type)
			{
			case EntitySystemType.Robot_Pistol_Leaderbot:
			case EntitySystemType.Robot_MagnetophonePlus:
				this.AttackPower = 20;
				this.AttackRange = 6;
				this.MaxAmmoCapacity = 999;
				break;
			case EntitySystemType.Robot_Pistol_NotForFiring:
			case EntitySystemType.Robot_MuscularlyAnimatedExplosives:
				this.AttackPower = 1;
				this.AttackRange = 1;
				this.MaxAmmoCapacity = 999;
				break;
			case EntitySystemType.Robot_Pistol_HideBot:
			case EntitySystemType.Weapon_WoodpeckerDint:
				this.AttackPower = 20;
				this.AttackRange = 2;
				this.MaxAmmoCapacity = 4;
				break;
			}
			break;
		case EntitySystemType.Railgun:
		case EntitySystemType.Robot_Railgun_MantaBot:
		case EntitySystemType.Robot_Railgun_ClawBot:
		case EntitySystemType.Weapon_Mercurius:
		case EntitySystemType.Robot_FlapUnstab:
		case EntitySystemType.Robot_VenomRuby:
			baseType = EntitySystemType.Railgun;
			this.Category = EntitySystemCategory.Weapon;
			this.AttackPower = 1000;
			this.AttackRange = 50;
			this.MaxAmmoCapacity = 5;
			// Set before the inner switch because two variants scale it with *= rather than
			// replacing it: 6 × 0.5 gives 3.
			this.PlaybackSpeed = 6f;
			for (int i = 0; i < 3; i++)
			{
				this.ModuleSlots.Add(new SystemModuleSlot(SystemModuleCategory.Weapons | SystemModuleCategory.ProjectileWeapons));
			}
			this.SoundEffectsToPlayOnAttack = new string[]
			{
				"Railgun"
			};
			this.RangedAttackAnimator = EntitySystemTypeData.animRailgun;
			switch (Type)
			{
			case EntitySystemType.Robot_Railgun_MantaBot:
			case EntitySystemType.Robot_FlapUnstab:
				this.AttackPower = 200;
				this.AttackRange = 4;
				this.MaxAmmoCapacity = 1;
				this.PlaybackSpeed *= 0.5f;
				break;
			case EntitySystemType.Robot_Railgun_ClawBot:
			case EntitySystemType.Robot_VenomRuby:
				this.AttackPower = 50;
				this.AttackRange = 7;
				this.MaxAmmoCapacity = 99;
				this.PlaybackSpeed *= 0.5f;
				this.PercentChanceOfSystemDamageOnHit = 10;
				break;
			}
			break;
		case EntitySystemType.ChainGun:
		case EntitySystemType.Robot_ChainGun_DiamondBot:
		case EntitySystemType.Robot_ChainGun_ThiefBot:
		case EntitySystemType.Weapon_Flurry:
		case EntitySystemType.Robot_NanoCrunch:
		case EntitySystemType.Robot_Pinch:
			baseType = EntitySystemType.ChainGun;
			this.Category = EntitySystemCategory.Weapon;
			this.AttackPower = 250;
			this.AttackRange = 7;
			this.MaxAmmoCapacity = 70;
			// Applies to every chain gun variant, since no inner case resets it.
			this.ShootsForFreeOnEvenNumberedAmmo = true;
			for (int i = 0; i < 3; i++)
			{
				this.ModuleSlots.Add(new SystemModuleSlot(SystemModuleCategory.Weapons | SystemModuleCategory.ProjectileWeapons));
			}
			this.SoundEffectsToPlayOnAttack = new string[]
			{
				"SentryGun"
			};
			this.RangedAttackAnimator = EntitySystemTypeData.animChaingun;
			switch (Type)
			{
			case EntitySystemType.Robot_ChainGun_DiamondBot:
			case EntitySystemType.Robot_Pinch:
				this.AttackPower = 10;
				this.AttackRange = 5;
				this.MaxAmmoCapacity = 20;
				break;
			case EntitySystemType.Robot_ChainGun_ThiefBot:
			case EntitySystemType.Robot_NanoCrunch:
				this.AttackPower = 5;
				this.AttackRange = 3;
				this.MaxAmmoCapacity = 99;
				break;
			}
			break;
		case EntitySystemType.Shotgun:
		case EntitySystemType.Robot_Shotgun_NinjaBot:
		case EntitySystemType.Robot_Shotgun_StealthBot:
		case EntitySystemType.Robot_Shotgun_Leaderbot:
		case EntitySystemType.Weapon_Jam:
		case EntitySystemType.Robot_NinjaBeam:
		case EntitySystemType.Robot_MagnetophonePlusU:
		case EntitySystemType.Weapon_WoodpeckerDintUnstableS:
			baseType = EntitySystemType.Shotgun;
			this.Category = EntitySystemCategory.Weapon;
			// Shotgun spread uses a Conical area with splash 1. Shotgun and Weapon_Jam keep 250
			// power, range 4 and 24 ammo.
			this.AttackPower = 250;
			this.AttackRange = 4;
			this.MaxAmmoCapacity = 24;
			this.AreaOfEffect_Type = AOEType.Conical;
			this.AreaOfEffect_SplashDamageDistance = 1;
			this.AreaOfEffect_CanDamageFriends = true;
			// Links the shot effect lists from the Shotgun particle pattern. This reads
			// ParticlePatternData.Lookup at construction time, so the lists are only picked up if
			// that entry is present when Initialize runs.
			this.Shot_AddNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern.Shotgun);
			for (int i = 0; i < 3; i++)
			{
				this.ModuleSlots.Add(new SystemModuleSlot(SystemModuleCategory.Weapons | SystemModuleCategory.AreaOfEffectWeapons | SystemModuleCategory.ProjectileWeapons));
			}
			this.SoundEffectsToPlayOnAttack = new string[]
			{
				"Shotgun"
			};
			this.SoundEffectsToPlayOnAttackSecondary = new string[]
			{
				"ShellCasing",
				"ShellCasing2"
			};
			this.RangedAttackAnimator = EntitySystemTypeData.animShotgun;
			switch (Type)
			{
			case EntitySystemType.Robot_Shotgun_NinjaBot:
			case EntitySystemType.Robot_NinjaBeam:
				this.AttackPower = 50;
				this.AttackRange = 4;
				this.MaxAmmoCapacity = 5;
				this.AreaOfEffect_CanDamageFriends = true;
				break;
			case EntitySystemType.Robot_Shotgun_StealthBot:
			case EntitySystemType.Weapon_WoodpeckerDintUnstableS:
				this.AttackPower = 25;
				this.AttackRange = 5;
				this.MaxAmmoCapacity = 10;
				this.AreaOfEffect_CanDamageFriends = true;
				break;
			case EntitySystemType.Robot_Shotgun_Leaderbot:
			case EntitySystemType.Robot_MagnetophonePlusU:
				this.AttackPower = 70;
				this.AttackRange = 5;
				this.MaxAmmoCapacity = 5;
				this.AreaOfEffect_CanDamageFriends = true;
				break;
			}
			break;
		case EntitySystemType.Volatizer:
		case EntitySystemType.Robot_Volatizer_SilenceBot:
		case EntitySystemType.Robot_Volatizer_RaptorBot:
		case EntitySystemType.Robot_Volatizer_EagleBot:
		case EntitySystemType.Robot_Volatizer_AmmoBot:
		case EntitySystemType.Weapon_Blizzar4:
		case EntitySystemType.Robot_SuperSupplyBelt:
		case EntitySystemType.Robot_SuperElectroDisplace:
		case EntitySystemType.Robot_CurveVapor:
		case EntitySystemType.Weapon_WoodpeckerIsotope:
			baseType = EntitySystemType.Volatizer;
			this.Category = EntitySystemCategory.Weapon;
			this.AreaOfEffect_CanDamageFriends = true;
			// A Ring splash of distance 2 is the family default. Volatizer and Weapon_Blizzar4
			// keep it along with 300 power, range 5 and 17 ammo.
			this.AreaOfEffect_Type = AOEType.Ring;
			this.AreaOfEffect_SplashDamageDistance = 2;
			this.AttackPower = 300;
			this.AttackRange = 5;
			this.MaxAmmoCapacity = 17;
			this.CanAttackBeMirrored = true;
			for (int i = 0; i < 3; i++)
			{
				this.ModuleSlots.Add(new SystemModuleSlot(SystemModuleCategory.Weapons | SystemModuleCategory.AreaOfEffectWeapons | SystemModuleCategory.EnergyWeapons));
			}
			this.SoundEffectsToPlayOnAttack = new string[]
			{
				"Volatizer"
			};
			this.RangedAttackAnimator = EntitySystemTypeData.animVolatizer;
			this.ExplosionOnShotHit = ParticlePattern.VolatizerShotHit;
			switch (Type)
			{
			case EntitySystemType.Robot_Volatizer_SilenceBot:
			case EntitySystemType.Weapon_WoodpeckerIsotope:
				this.AreaOfEffect_SplashDamageDistance = 1;
				this.AttackPower = 100;
				this.AttackRange = 3;
				this.MaxAmmoCapacity = 4;
				break;
			case EntitySystemType.Robot_Volatizer_RaptorBot:
			case EntitySystemType.Robot_CurveVapor:
				this.AreaOfEffect_SplashDamageDistance = 4;
				this.AttackPower = 50;
				this.AttackRange = 4;
				this.MaxAmmoCapacity = 8;
				break;
			case EntitySystemType.Robot_Volatizer_EagleBot:
			case EntitySystemType.Robot_SuperElectroDisplace:
				this.AreaOfEffect_SplashDamageDistance = 2;
				this.AttackPower = 50;
				this.AttackRange = 2;
				this.MaxAmmoCapacity = 8;
				break;
			case EntitySystemType.Robot_Volatizer_AmmoBot:
			case EntitySystemType.Robot_SuperSupplyBelt:
				this.AreaOfEffect_SplashDamageDistance = 2;
				this.AttackPower = 25;
				this.AttackRange = 3;
				this.MaxAmmoCapacity = 99;
				break;
			}
			break;
		case EntitySystemType.WeldingLaser:
		case EntitySystemType.Robot_WeldingLaser_ViperBot:
		case EntitySystemType.Weapon_Combust:
		case EntitySystemType.Robot_VenomFlamer:
			baseType = EntitySystemType.WeldingLaser;
			this.Category = EntitySystemCategory.Weapon;
			this.AreaOfEffect_CanDamageFriends = true;
			this.AreaOfEffect_Type = AOEType.Line;
			this.AreaOfEffect_SplashDamageDistance = 1;
			this.AttackPower = 300;
			this.AttackRange = 3;
			this.MaxAmmoCapacity = 20;
			// Set before the variant check because ViperBot/VenomFlamer multiply it: 0.8 × 0.4 =
			// 0.32.
			this.PlaybackSpeed = 0.8f;
			for (int i = 0; i < 3; i++)
			{
				this.ModuleSlots.Add(new SystemModuleSlot(SystemModuleCategory.Weapons | SystemModuleCategory.AreaOfEffectWeapons | SystemModuleCategory.EnergyWeapons));
			}
			this.SoundEffectsToPlayOnAttack = new string[]
			{
				"WeldingLaser"
			};
			this.RangedAttackBeam = Game.Instance.LoadImage("Projectiles/WeldingLaser", 1024, CompressionType.None, TextureWrapMode.Clamp, true);
			// Only this family turns on the wave effect, together with its 1024-size beam.
			this.WaveAroundRangedAttackBeam = true;
			if (Type == EntitySystemType.Robot_WeldingLaser_ViperBot || Type == EntitySystemType.Robot_VenomFlamer)
			{
				this.PlaybackSpeed *= 0.4f;
				this.AreaOfEffect_CanDamageFriends = true;
				this.AttackPower = 200;
				this.AttackRange = 5;
				this.MaxAmmoCapacity = 20;
				this.PercentChanceOfSystemDamageOnHit = 10;
			}
			break;
		case EntitySystemType.SelfDestructDevice:
		case EntitySystemType.Weapon_MeganToxComRound:
			// The self-destruct family loads no icons and gets no module slots, sound or animator
			// of its own.
			hasImages = false;
			this.Category = EntitySystemCategory.Weapon;
			this.AttackPower = 2000;
			this.MaxAmmoCapacity = 1;
			this.AreaOfEffect_Type = AOEType.Radial;
			this.AreaOfEffect_SplashDamageDistance = 4;
			// Copies the splash distance, so range is 4. This depends on order: the copy happens
			// once, and a later change to the splash distance would not follow.
			this.AttackRange = this.AreaOfEffect_SplashDamageDistance;
			this.AreaOfEffect_CanDamageFriends = true;
			// Marks the system as firing on the carrier's death.
			this.TriggersOnDeath = true;
			this.CanAttackBeMirrored = true;
			this.ExplosionOnShotHit = ParticlePattern.BigTraditionalExplosiveHit;
			break;
		case EntitySystemType.DefaultPropulsion:
		case EntitySystemType.Propulsion_Good_NonEpic:
		case EntitySystemType.Propulsion_Good_Epic:
		case EntitySystemType.Propulsion_Average_NonEpic:
		case EntitySystemType.Propulsion_Average_Epic:
		case EntitySystemType.Propulsion_Poor_NonEpic:
		case EntitySystemType.Propulsion_Poor_Epic:
		case EntitySystemType.Propulsion_RQ:
		case EntitySystemType.Propulsion_Caterpillar:
		case EntitySystemType.Propulsion_Rol0:
		case EntitySystemType.Propulsion_Tracked2:
		case EntitySystemType.Propulsion_MiscM:
		case EntitySystemType.Propulsion_Wheeled3:
		case EntitySystemType.Robot_SystemGenericMechLegsA:
		case EntitySystemType.Movement:
		{
			this.Category = EntitySystemCategory.Propulsion;
			baseType = EntitySystemType.DefaultPropulsion;
			// Non-weapon families load no images, so PreloadAllImages finds null icons for them
			// and skips them.
			hasImages = false;
			this.IsImmuneToSystemDamage = true;
			// C# requires every path of the inner switch to assign this before the loop reads it.
			int slotCount;
			switch (Type)
			{
			case EntitySystemType.DefaultPropulsion:
			case EntitySystemType.Propulsion_RQ:
			case EntitySystemType.Propulsion_Caterpillar:
			case EntitySystemType.Propulsion_Rol0:
			case EntitySystemType.Propulsion_Tracked2:
			case EntitySystemType.Propulsion_MiscM:
			case EntitySystemType.Propulsion_Wheeled3:
			case EntitySystemType.Robot_SystemGenericMechLegsA:
			case EntitySystemType.Movement:
			case EntitySystemType.Propulsion_Good_Epic:
			case EntitySystemType.Propulsion_Good_NonEpic:
			case EntitySystemType.Propulsion_Average_Epic:
				slotCount = 3;
				break;
			// Among the types this outer case accepts, only Propulsion_Poor_NonEpic reaches
			// default, so it gets one slot.
			default:
				if (Type != EntitySystemType.Propulsion_Poor_NonEpic)
				{
					slotCount = 0;
				}
				else
				{
					slotCount = 1;
				}
				break;
			case EntitySystemType.Propulsion_Average_NonEpic:
			case EntitySystemType.Propulsion_Poor_Epic:
				slotCount = 2;
				break;
			}
			// Each slot accepts only Propulsion modules. For example, Propulsion_Average_NonEpic
			// gets 2 slots.
			for (int i = 0; i < slotCount; i++)
			{
				this.ModuleSlots.Add(new SystemModuleSlot(SystemModuleCategory.Propulsion));
			}
			break;
		}
		case EntitySystemType.DefaultShields:
		case EntitySystemType.Shields_Good_NonEpic:
		case EntitySystemType.Shields_Good_Epic:
		case EntitySystemType.Shields_Average_NonEpic:
		case EntitySystemType.Shields_Average_Epic:
		case EntitySystemType.Shields_Poor_NonEpic:
		case EntitySystemType.Shields_Poor_Epic:
		case EntitySystemType.Shields_RubbleL1:
		case EntitySystemType.Shields_BerthaJ:
		case EntitySystemType.Shields_ToleriteL1:
		case EntitySystemType.Shields_ThickL1:
		case EntitySystemType.Shields_SaltwayJ:
		case EntitySystemType.Shields_BerthaKa:
		case EntitySystemType.ShieldGeneration:
		{
			this.Category = EntitySystemCategory.Shields;
			baseType = EntitySystemType.DefaultShields;
			hasImages = false;
			this.IsImmuneToSystemDamage = true;
			int slotCount;
			// Same scheme as propulsion: 3 slots for most types, 2 for Average_NonEpic and
			// Poor_Epic, and 1 for Shields_Poor_NonEpic through default.
			switch (Type)
			{
			case EntitySystemType.DefaultShields:
			case EntitySystemType.Shields_RubbleL1:
			case EntitySystemType.Shields_BerthaJ:
			case EntitySystemType.Shields_ToleriteL1:
			case EntitySystemType.Shields_ThickL1:
			case EntitySystemType.Shields_SaltwayJ:
			case EntitySystemType.Shields_BerthaKa:
			case EntitySystemType.ShieldGeneration:
			case EntitySystemType.Shields_Good_Epic:
			case EntitySystemType.Shields_Good_NonEpic:
			case EntitySystemType.Shields_Average_Epic:
				slotCount = 3;
				break;
			default:
				if (Type != EntitySystemType.Shields_Poor_NonEpic)
				{
					slotCount = 0;
				}
				else
				{
					slotCount = 1;
				}
				break;
			case EntitySystemType.Shields_Average_NonEpic:
			case EntitySystemType.Shields_Poor_Epic:
				slotCount = 2;
				break;
			}
			for (int i = 0; i < slotCount; i++)
			{
				this.ModuleSlots.Add(new SystemModuleSlot(SystemModuleCategory.Shields));
			}
			break;
		}
		case EntitySystemType.DefaultComputer:
		case EntitySystemType.Computer_Good_NonEpic:
		case EntitySystemType.Computer_Good_Epic:
		case EntitySystemType.Computer_Average_NonEpic:
		case EntitySystemType.Computer_Average_Epic:
		case EntitySystemType.Computer_Poor_NonEpic:
		case EntitySystemType.Computer_Poor_Epic:
		case EntitySystemType.ProcessorBoard_Basic:
		case EntitySystemType.ProcessorBoard_Advanced:
		case EntitySystemType.ProcessorBoard_Multi:
		case EntitySystemType.ProcessorBoard_Master:
		case EntitySystemType.Support:
		{
			this.Category = EntitySystemCategory.Computer;
			baseType = EntitySystemType.DefaultComputer;
			hasImages = false;
			this.IsImmuneToSystemDamage = true;
			int slotCount;
			// Computers range from 1 to 5 slots. Good_Epic, the base type and the processor boards
			// get 5, Good_NonEpic 4, Average_Epic 3, Average_NonEpic and Poor_Epic 2, and
			// Poor_NonEpic 1 via default.
			switch (Type)
			{
			case EntitySystemType.DefaultComputer:
			case EntitySystemType.ProcessorBoard_Basic:
			case EntitySystemType.ProcessorBoard_Advanced:
			case EntitySystemType.ProcessorBoard_Multi:
			case EntitySystemType.ProcessorBoard_Master:
			case EntitySystemType.Support:
			case EntitySystemType.Computer_Good_Epic:
				slotCount = 5;
				break;
			default:
				if (Type != EntitySystemType.Computer_Poor_NonEpic)
				{
					slotCount = 0;
				}
				else
				{
					slotCount = 1;
				}
				break;
			case EntitySystemType.Computer_Good_NonEpic:
				slotCount = 4;
				break;
			case EntitySystemType.Computer_Average_NonEpic:
			case EntitySystemType.Computer_Poor_Epic:
				slotCount = 2;
				break;
			case EntitySystemType.Computer_Average_Epic:
				slotCount = 3;
				break;
			}
			for (int i = 0; i < slotCount; i++)
			{
				this.ModuleSlots.Add(new SystemModuleSlot(SystemModuleCategory.Computer));
			}
			break;
		}
		case EntitySystemType.DefaultReactor:
		case EntitySystemType.Reactor_Good_NonEpic:
		case EntitySystemType.Reactor_Good_Epic:
		case EntitySystemType.Reactor_Average_NonEpic:
		case EntitySystemType.Reactor_Average_Epic:
		case EntitySystemType.Reactor_Poor_NonEpic:
		case EntitySystemType.Reactor_Poor_Epic:
		case EntitySystemType.Reactor_Norm:
		case EntitySystemType.Reactor_Comp:
		case EntitySystemType.Reactor_ShortArc:
		case EntitySystemType.Reactor_Max:
		case EntitySystemType.Reactor_Overc:
		case EntitySystemType.Reactor_Mega:
		case EntitySystemType.PowerGeneration:
		{
			this.Category = EntitySystemCategory.Reactor;
			baseType = EntitySystemType.DefaultReactor;
			hasImages = false;
			this.IsImmuneToSystemDamage = true;
			// Set first as a fallback, but every type this outer case accepts has its own inner
			// case, and each replaces it. For example, Reactor_Good_Epic ends at 150 with 4 slots.
			this.BasePowerBalance = 1000;
			int slotCount;
			switch (Type)
			{
			case EntitySystemType.DefaultReactor:
			case EntitySystemType.Reactor_Norm:
			case EntitySystemType.Reactor_Comp:
			case EntitySystemType.Reactor_ShortArc:
			case EntitySystemType.Reactor_Max:
			case EntitySystemType.Reactor_Overc:
			case EntitySystemType.Reactor_Mega:
			case EntitySystemType.PowerGeneration:
				slotCount = 4;
				this.BasePowerBalance = 100;
				break;
			case EntitySystemType.Reactor_Good_NonEpic:
				slotCount = 3;
				this.BasePowerBalance = 120;
				break;
			case EntitySystemType.Reactor_Good_Epic:
				slotCount = 4;
				this.BasePowerBalance = 150;
				break;
			case EntitySystemType.Reactor_Average_NonEpic:
				slotCount = 2;
				this.BasePowerBalance = 100;
				break;
			case EntitySystemType.Reactor_Average_Epic:
				slotCount = 3;
				this.BasePowerBalance = 120;
				break;
			case EntitySystemType.Reactor_Poor_NonEpic:
				slotCount = 2;
				this.BasePowerBalance = 80;
				break;
			case EntitySystemType.Reactor_Poor_Epic:
				slotCount = 2;
				this.BasePowerBalance = 100;
				break;
			// Assigns slotCount so the loop below compiles. BasePowerBalance keeps the 1000
			// written above.
			default:
				slotCount = 0;
				break;
			}
			for (int i = 0; i < slotCount; i++)
			{
				this.ModuleSlots.Add(new SystemModuleSlot(SystemModuleCategory.Reactor));
			}
			break;
		}
		default:
			// Any enum value without a case throws. Initialize builds every value from LaserRifle
			// up, so such a value stops Initialize partway, with HasInitialized already true; a
			// second call then returns without filling the remaining Lookup entries.
			throw new System.Exception("EntitySystemTypeData.ctor: no switch case defined for EntitySystemType '" + this.Type.ToString() + "'!");
		}
		// Reached only by types that left the switch through a break, so this catches a case that
		// forgot to assign Category.
		if (this.Category == EntitySystemCategory.None)
		{
			ZenmevelDebugging.ZenmevelDebugLog("Warning: EntitySystemType." + this.Type + " has no category defined");
		}
		// Only weapons are checked, and a -1 sentinel is logged rather than thrown, so
		// construction still finishes.
		switch (this.Category)
		{
		case EntitySystemCategory.Weapon:
			if (this.AttackPower == -1)
			{
				ZenmevelDebugging.ZenmevelDebugLogSingleLine("Invalid AttackPower for weapon System " + this.Type, Verbosity.Displayed);
			}
			if (this.AttackRange == -1)
			{
				ZenmevelDebugging.ZenmevelDebugLogSingleLine("Invalid AttackRange for weapon System " + this.Type, Verbosity.Displayed);
			}
			if (this.MaxAmmoCapacity == -1)
			{
				ZenmevelDebugging.ZenmevelDebugLogSingleLine("Invalid MaxAmmoCapacity for weapon System " + this.Type, Verbosity.Displayed);
			}
			break;
		case EntitySystemCategory.Propulsion:
			break;
		case EntitySystemCategory.Computer:
			break;
		}
		// The key uses the base type's enum name. For example, Robot_BullPlus builds
		// "EntitySystem_Name_LaserRifle", so every variant shows its family's name and
		// description.
		this.Name = Language.Current.GetValue("EntitySystem_Name_" + baseType);
		this.Description = Language.Current.GetValue("EntitySystem_Desc_" + baseType);
		// Three icon states are loaded at size 64 from paths built from the base type name. Types
		// with hasImages false skip them and keep null icons.
		if (hasImages)
		{
			this.Icon = Game.Instance.LoadImage("EntitySystems/" + baseType, 64, CompressionType.None, TextureWrapMode.Clamp);
			this.Icon_Unselected = Game.Instance.LoadImage("EntitySystems/" + baseType + "_Unselected", 64, CompressionType.None, TextureWrapMode.Clamp);
			this.Icon_Disabled = Game.Instance.LoadImage("EntitySystems/" + baseType + "_Disabled", 64, CompressionType.None, TextureWrapMode.Clamp);
			// Portraits are loaded only for weapons, at size 256.
			if (this.Category == EntitySystemCategory.Weapon)
			{
				this.Portrait = Game.Instance.LoadImage("CustomizationPortraits/" + baseType, 256, CompressionType.None, TextureWrapMode.Clamp);
			}
		}
	}
	public static void Initialize()
	{
		// Makes repeated calls do nothing, so the animators and Lookup entries are built once.
		if (EntitySystemTypeData.HasInitialized)
		{
			return;
		}
		// The flag is set before any work, so a call that fails partway still counts as done.
		EntitySystemTypeData.HasInitialized = true;
		// The animators must be created before the Lookup loop, because each constructor copies
		// whichever reference these statics hold at that moment. The size argument and the
		// SpriteDict value match in each call.
		EntitySystemTypeData.animPistol = OtherAnimator.Create("Projectiles/Pistol", 1, true, 30f, CompressionType.None, TextureWrapMode.Clamp, 128, SpriteDict.d128, true);
		EntitySystemTypeData.animMachinegun = OtherAnimator.Create("Projectiles/Machinegun", 1, true, 30f, CompressionType.None, TextureWrapMode.Clamp, 128, SpriteDict.d128, true);
		EntitySystemTypeData.animChaingun = OtherAnimator.Create("Projectiles/Chaingun", 1, true, 30f, CompressionType.None, TextureWrapMode.Clamp, 128, SpriteDict.d128, true);
		EntitySystemTypeData.animShadowTorpedo = OtherAnimator.Create("Projectiles/ShadowTorpedo", 1, true, 30f, CompressionType.None, TextureWrapMode.Clamp, 128, SpriteDict.d128, true);
		EntitySystemTypeData.animVolatizer = OtherAnimator.Create("Projectiles/Volatizer", 1, true, 30f, CompressionType.None, TextureWrapMode.Clamp, 128, SpriteDict.d128, true);
		EntitySystemTypeData.animDissolver = OtherAnimator.Create("Projectiles/Dissolver", 1, true, 30f, CompressionType.None, TextureWrapMode.Clamp, 64, SpriteDict.d64, true);
		EntitySystemTypeData.animGrenade = OtherAnimator.Create("Projectiles/Grenade", 1, true, 30f, CompressionType.None, TextureWrapMode.Clamp, 64, SpriteDict.d64, true);
		EntitySystemTypeData.animKineticBurst = OtherAnimator.Create("Projectiles/KineticBurst", 1, true, 30f, CompressionType.None, TextureWrapMode.Clamp, 256, SpriteDict.d256, true);
		EntitySystemTypeData.animShotgun = OtherAnimator.Create("Projectiles/Shotgun", 1, true, 30f, CompressionType.None, TextureWrapMode.Clamp, 32, SpriteDict.d32, true);
		EntitySystemTypeData.animPlasmaCannon = OtherAnimator.Create("Projectiles/PlasmaCannon", 1, true, 30f, CompressionType.None, TextureWrapMode.Clamp, 128, SpriteDict.d128, true);
		EntitySystemTypeData.animPlasmaRifle = OtherAnimator.Create("Projectiles/PlasmaRifle", 1, true, 30f, CompressionType.None, TextureWrapMode.Clamp, 64, SpriteDict.d64, true);
		EntitySystemTypeData.animRailgun = OtherAnimator.Create("Projectiles/Railgun", 1, true, 30f, CompressionType.None, TextureWrapMode.Clamp, 64, SpriteDict.d64, true);
		EntitySystemTypeData.animRocket = OtherAnimator.Create("Projectiles/Rocket", 1, true, 30f, CompressionType.None, TextureWrapMode.Clamp, 256, SpriteDict.d256, true);
		// Builds one entry per enum value from LaserRifle up to Lookup.Length (EntitySystemType.Length);
		// values before LaserRifle, such as None, keep a null slot. A value with no case in the
		// constructor throws here.
		for (EntitySystemType entitySystemType = EntitySystemType.LaserRifle; (int)entitySystemType < EntitySystemTypeData.Lookup.Length; entitySystemType++)
		{
			EntitySystemTypeData.Lookup[(int)entitySystemType] = new EntitySystemTypeData(entitySystemType);
		}
	}
	public static void UpdateNonSim()
	{
	}
	/// <summary>
	/// Walks everything an entry can display: each linked effect profile's type data, then the
	/// attack animator, then the four images. Each is null-checked because most types have no
	/// profile lists and non-weapon types have no icons.
	/// </summary>
	public void PreloadAllImages()
	{
		if (this.Shot_PerFrameNonSimEffectSpawningProfiles != null)
		{
			for (int i = 0; i < this.Shot_PerFrameNonSimEffectSpawningProfiles.Count; i++)
			{
				// Delegates to the profile's own type data, so the particle images used by shotgun
				// shots load too.
				this.Shot_PerFrameNonSimEffectSpawningProfiles[i].TypeData.PreloadAllImages();
			}
		}
		if (this.Shot_OnDeathNonSimEffectSpawningProfiles != null)
		{
			for (int i = 0; i < this.Shot_OnDeathNonSimEffectSpawningProfiles.Count; i++)
			{
				this.Shot_OnDeathNonSimEffectSpawningProfiles[i].TypeData.PreloadAllImages();
			}
		}
		if (this.RangedAttackAnimator != null)
		{
			// Every entry that went through the constructor's switch has an animator, but only
			// after Initialize created the statics.
			this.RangedAttackAnimator.PreloadAllImages();
		}
		if (this.Icon != null)
		{
			// CheckIfNeedsToLoad is called on each of the icons and the portrait so that any not
			// yet loaded gets loaded.
			this.Icon.CheckIfNeedsToLoad();
		}
		if (this.Icon_Disabled != null)
		{
			this.Icon_Disabled.CheckIfNeedsToLoad();
		}
		if (this.Icon_Unselected != null)
		{
			this.Icon_Unselected.CheckIfNeedsToLoad();
		}
		if (this.Portrait != null)
		{
			this.Portrait.CheckIfNeedsToLoad();
		}
	}
	public bool GetIsWeapon()
	{
		EntitySystemCategory category = this.Category;
		return category == EntitySystemCategory.Weapon;
	}
	/// <summary>
	/// Stores references to the pattern's own lists, so a change made through either object is seen
	/// by both. If the Lookup entry is null, both fields stay null and PreloadAllImages skips them.
	/// </summary>
	private void Shot_AddNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern Pattern)
	{
		ParticlePatternData particlePatternData = ParticlePatternData.Lookup[(int)Pattern];
		if (particlePatternData == null)
		{
			return;
		}
		// Both lists are taken from the same entry, so per-frame and on-death effects always come
		// from one pattern.
		this.Shot_PerFrameNonSimEffectSpawningProfiles = particlePatternData.PerFrameNonSimEffectSpawningProfiles;
		this.Shot_OnDeathNonSimEffectSpawningProfiles = particlePatternData.OnDeathNonSimEffectSpawningProfiles;
	}
	/// <summary>
	/// Indexed by the int value of EntitySystemType, sized to cover every enum value.
	/// </summary>
	public static EntitySystemTypeData[] Lookup = new EntitySystemTypeData[(int)EntitySystemType.Length];
	/// <summary>
	/// Set by the first Initialize call and never cleared in this class.
	/// </summary>
	private static bool HasInitialized = false;
}
