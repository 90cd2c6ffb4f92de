/*
 * Holds the fixed rules for each world map tile type: how it draws, whether it blocks sight,
 * shots, sensors and pathing, how it reacts to units standing on or next to it, whether it can be
 * hacked, and what it does when destroyed. Initialize runs the constructor for every enum value
 * from Floor up to Length and stores each result in Lookup. It groups flavor objects by set in
 * FlavorObjectsBySet, then makes a second pass that flags the types other types depend on for
 * invincibility. The constructor starts from shared defaults and overrides them in one large
 * switch on the tile type. It then takes the image path, rotation and localized names from the
 * enum name and a text key. Language.Current, ParticlePatternData.Lookup and Game.Instance are
 * read while it runs, so whatever they hold at that moment is what gets stored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WorldMapTileTypeData
{
	/// <summary>
	/// The four fog-of-war tints are copied into entries as the constructor runs. Color is a
	/// struct, so changing these statics after Initialize leaves entries that are already built
	/// unchanged.
	/// </summary>
	public static Color DarkObjectColor = ColorMath.Blue;

	public static Color GoodObjectColor = ColorMath.LeafGreen;

	public static Color DoorObjectColor = ColorMath.LeafGreen;

	public static Color BadObjectColor = ColorMath.Red;

	/// <summary>
	/// Indexed by (int)WorldMapTileType. Initialize fills only the slots from Floor up to Length
	/// minus one, so every slot below Floor stays null.
	/// </summary>
	public static WorldMapTileTypeData[] Lookup = new WorldMapTileTypeData[(int)WorldMapTileType.Length];

	/// <summary>
	/// Set at the start of Initialize, before any entry is built. Later calls therefore do nothing,
	/// and if a constructor throws partway through, Lookup stays partly filled and a repeat call
	/// will not retry.
	/// </summary>
	private static bool HasInitialized = false;

	/// <summary>
	/// Indexed by (int)FlavorObjectSet. A slot gets a list only when some tile type belongs to that
	/// set; other slots stay null. The array has seven slots, so every set value in use must cast
	/// to a number below 7.
	/// </summary>
	public static List<WorldMapTileTypeData>[] FlavorObjectsBySet = new List<WorldMapTileTypeData>[7];

	public WorldMapTileType TileType;

	public WorldMapTileSpecialFunction SpecialFunction;

	public string Name;

	public string ShortName;

	public string Description;

	public GameImage ObjectImage;

	public GameImage AlternateImage;

	/// <summary>
	/// Filled from the number after "_Rotation" in the image's enum name, for example 90 for
	/// Door_Normal_Rotation90. It stays 0 when the name has no such suffix.
	/// </summary>
	public int StandardImageRotation;

	public DrawLayer DrawLayer;

	public bool NeverDraws;

	public bool IsConsideredWall;

	public bool IsBuilding;

	public bool BlocksLineOfSightMain;

	public bool BlocksLineOfSightForSecondaryAlerts;

	public bool BlocksShots;

	public bool ShouldShowFormerTileType;

	public bool SuppressTooltip;

	public bool RenderCeilingInsteadOfFloor;

	public bool FlavorObjectMustRotateToStraightDirections;

	public Color DiffuseToUseWhenInFogOfWar;

	public ShaderType ShaderToUseWhenInFogOfWar;

	public bool IsBlockingForAIPathing;

	/// <summary>
	/// A value of 0 counts as unset. A type that ends up as a building or a Blockade with 0 here
	/// gets a debug log line at the end of the constructor.
	/// </summary>
	public int MaxHealth;

	/// <summary>
	/// Points at a particle pattern's own list, so the same list object is shared by every tile
	/// type that uses that pattern. It stays null for types that never apply a pattern.
	/// </summary>
	public List<NonSimEffectSpawningProfile> OnDeathNonSimEffectSpawningProfiles;

	public int MirrorsAttacksAgainstThisTileOutToRadius;

	public WorldMapTileType SwitchesToThisWhenAllHaveExosStandingOnThem;

	public WorldMapTileType SwitchesToThisWhenAnyEntityStandingOnIt;

	public WorldMapTileType SwitchesToThisWhenExoStandingOnIt;

	public WorldMapTileType SwitchesToThisIfAnyUnitStandsNextToIt;

	public WorldMapTileType SwitchesToThisIfExoStandsNextToIt;

	public bool RefillsAmmoOfEntityTriggeringTypeSwitchToThis;

	public bool RefillsStealthOfEntityTriggeringTypeSwitchToThis;

	public bool RepairsHealthOfEntityTriggeringTypeSwitchToThis;

	public SystemModuleRarity GrantsRandomPartToEntityTriggeringTypeSwitchToThis;

	/// <summary>
	/// The default of -1 marks types with no step-on damage. GetEffectiveAttackPower uses this
	/// value as its base and multiplies it.
	/// </summary>
	public float DamagesEntityByAmountWhenAnyUnitStandsOnIt;

	public int AlertsEnemiesWithinXFloodRangeWhenExoStandsOnIt;

	public bool ReducesManufacturingWhenSwitchingToThis;

	public bool IncreasesScavengingWhenSwitchingToThis;

	public int IncreaseGlobalRobotFreezeByXWhenExoStandsOnIt;

	public bool TeleportToTwinWhenAnyEntityStandsOnIt;

	public int ChangeToRandomFinalBattleEnemyLevelOnDeath;

	public bool ShouldShowTileLevel;

	public bool IsMissionGoalForCommanderPurposes;

	public bool DrawAlternateImageIfMissionVictoryConditionsMet;

	public bool ShouldDisappearAfterDoingDamage;

	public ParticlePattern DamagesEntityWhenSteppedOnParticlePattern;

	/// <summary>
	/// Read by Initialize's second pass, which indexes Lookup with each listed type. Every type
	/// listed here must therefore be Floor or later, because lower slots are null.
	/// </summary>
	public readonly List<WorldMapTileType> InvincibleAsLongAsAnyOfTheseExist;

	/// <summary>
	/// Only Initialize's second pass sets this, on each type named in another type's
	/// InvincibleAsLongAsAnyOfTheseExist.
	/// </summary>
	public bool ProvidesInvincibilityToSomeKindOfTile;

	public string[] DamagesEntityWhenSteppedOnSoundEffects;

	public FactionOwnership FactionOwnershipOverride;

	public string LocalMessageWhenConvertingToType;

	public string FloatingMessageWhenConvertingToType;

	/// <summary>
	/// Cell offsets from the anchor tile, one per cell of the footprint, starting with (0, 0). The
	/// list stays empty for types that never call AddChildTileOffsetsForRectangularMultiTile.
	/// </summary>
	public readonly List<ZenmevelPoint> OffsetsToPlaceOtherPartsOfMultiTilePiece;

	public string LocaKeyForHackConfirmation;

	public string LocaKeyForHackRequiredButTooExpensive;

	public bool IsTrap;

	public bool HighlightsOnMouseOver;

	public bool IsBlockingSensors;

	public bool IsDoor;

	public bool MustBeHacked;

	public bool IsHackableComputer;

	/// <summary>
	/// Stays -1 unless one of the twelve robot debuff terminals sets it to a value from 0 to 11.
	/// </summary>
	public int OnHackingCausesPotionConsequenceIndex;

	public WorldMapTileType OnHack_SwitchesToThis;

	/// <summary>
	/// Scales the hacking cost. The ammo chest, repair bay and stealth bay use 0, the intel and
	/// debuff terminals use 0.25, the scavenging and manufacturing terminals use 2, and every other
	/// type keeps 1.
	/// </summary>
	public float HackingCostMultiplier;

	public int OnHack_RevealsAllTilesInXManhattanRange;

	public bool CannotBeDamagedByWeaponsFire;

	public bool OverridesAttackerWhenAttackeeOnThisTile;

	public bool IsRoom;

	public bool IsHallway;

	/// <summary>
	/// This and MultiTileHeight are written only by AddChildTileOffsetsForRectangularMultiTile and
	/// otherwise stay 1.
	/// </summary>
	public int MultiTileWidth;

	public int MultiTileHeight;

	/// <summary>
	/// Set only for None and Length, which return from the constructor early.
	/// </summary>
	public bool IsNotValidForActualMapTile;

	/// <summary>
	/// FlavorObjectSet.Length serves as the "no set" value. Both Initialize and the image path code
	/// test against it.
	/// </summary>
	public FlavorObjectSet FlavorObjectSet;

	public bool CanOverridingBeEnteredByRobot;

	public bool ShouldBeTargetableByPlayer;

	public bool ShouldNeverBeAutoTargeted;

	public bool ShouldBeSpeciallyTargetedByAI;

	public bool ShouldNeverBeChainSwitchedByParentTile;

	public int OnDeathAttack_AttackPower;

	public int OnDeathAttack_SplashRadius;

	public string[] OnDeathAttack_SoundEffectsToPlay;

	public ParticlePattern OnDeathAttack_ExplosionParticle;

	public CityMapNodeType OnDeathAttack_OnlyInThisMissionType;

	public int OnDeath_ScoreToAdd;

	public bool IsOpenTerrain;

	public bool CannotBeAttackBoosted;

	public bool IsImmuneToSplashDamage;

	public bool CannotBeAttackedBeforeIsSeen;

	/// <summary>
	/// The switch below overrides only the values that differ from these defaults, so a type that
	/// sets nothing keeps exactly what is assigned here.
	/// </summary>
	public WorldMapTileTypeData(WorldMapTileType TileType)
	{
		SpecialFunction = WorldMapTileSpecialFunction.None;
		Name = string.Empty;
		ShortName = string.Empty;
		Description = string.Empty;
		ObjectImage = null;
		AlternateImage = null;
		StandardImageRotation = 0;
		DrawLayer = DrawLayer.WorldMap_LandBackgroundUnsorted;
		NeverDraws = false;
		IsConsideredWall = false;
		IsBuilding = false;
		BlocksLineOfSightMain = false;
		BlocksLineOfSightForSecondaryAlerts = false;
		BlocksShots = false;
		ShouldShowFormerTileType = false;
		SuppressTooltip = false;
		RenderCeilingInsteadOfFloor = false;
		FlavorObjectMustRotateToStraightDirections = false;
		// Reads the static tint at construction time, so an entry gets whatever GoodObjectColor
		// holds when Initialize runs.
		DiffuseToUseWhenInFogOfWar = WorldMapTileTypeData.GoodObjectColor;
		ShaderToUseWhenInFogOfWar = ShaderType.PartialBlend;
		IsBlockingForAIPathing = false;
		MaxHealth = 0;
		OnDeathNonSimEffectSpawningProfiles = null;
		MirrorsAttacksAgainstThisTileOutToRadius = 0;
		SwitchesToThisWhenAllHaveExosStandingOnThem = WorldMapTileType.None;
		SwitchesToThisWhenAnyEntityStandingOnIt = WorldMapTileType.None;
		SwitchesToThisWhenExoStandingOnIt = WorldMapTileType.None;
		SwitchesToThisIfAnyUnitStandsNextToIt = WorldMapTileType.None;
		SwitchesToThisIfExoStandsNextToIt = WorldMapTileType.None;
		RefillsAmmoOfEntityTriggeringTypeSwitchToThis = false;
		RefillsStealthOfEntityTriggeringTypeSwitchToThis = false;
		RepairsHealthOfEntityTriggeringTypeSwitchToThis = false;
		GrantsRandomPartToEntityTriggeringTypeSwitchToThis = SystemModuleRarity.None;
		DamagesEntityByAmountWhenAnyUnitStandsOnIt = -1f;
		AlertsEnemiesWithinXFloodRangeWhenExoStandsOnIt = 0;
		ReducesManufacturingWhenSwitchingToThis = false;
		IncreasesScavengingWhenSwitchingToThis = false;
		IncreaseGlobalRobotFreezeByXWhenExoStandsOnIt = 0;
		TeleportToTwinWhenAnyEntityStandsOnIt = false;
		ChangeToRandomFinalBattleEnemyLevelOnDeath = 0;
		ShouldShowTileLevel = false;
		IsMissionGoalForCommanderPurposes = false;
		DrawAlternateImageIfMissionVictoryConditionsMet = false;
		ShouldDisappearAfterDoingDamage = false;
		DamagesEntityWhenSteppedOnParticlePattern = ParticlePattern.TileExplosion;
		DamagesEntityWhenSteppedOnSoundEffects = null;
		FactionOwnershipOverride = FactionOwnership.None;
		LocalMessageWhenConvertingToType = null;
		FloatingMessageWhenConvertingToType = null;
		LocaKeyForHackConfirmation = string.Empty;
		LocaKeyForHackRequiredButTooExpensive = string.Empty;
		// Both readonly lists are created per instance. Offsets or invincibility sources added for
		// one type therefore never appear on another, and the lists are never null.
		InvincibleAsLongAsAnyOfTheseExist = new List<WorldMapTileType>();
		ProvidesInvincibilityToSomeKindOfTile = false;
		OffsetsToPlaceOtherPartsOfMultiTilePiece = new List<ZenmevelPoint>();
		IsTrap = false;
		// On by default; only ElectricFloor and the explosive runes turn it off.
		HighlightsOnMouseOver = true;
		IsBlockingSensors = false;
		IsDoor = false;
		MustBeHacked = false;
		IsHackableComputer = false;
		OnHackingCausesPotionConsequenceIndex = -1;
		// A hack turns the tile into Floor unless a case names another result, as the ammo chest
		// and the terminals do.
		OnHack_SwitchesToThis = WorldMapTileType.Floor;
		HackingCostMultiplier = 1f;
		OnHack_RevealsAllTilesInXManhattanRange = 0;
		CannotBeDamagedByWeaponsFire = false;
		OverridesAttackerWhenAttackeeOnThisTile = false;
		IsRoom = false;
		IsHallway = false;
		MultiTileWidth = 1;
		MultiTileHeight = 1;
		IsNotValidForActualMapTile = false;
		FlavorObjectSet = FlavorObjectSet.Length;
		CanOverridingBeEnteredByRobot = false;
		ShouldBeTargetableByPlayer = false;
		ShouldNeverBeAutoTargeted = false;
		ShouldBeSpeciallyTargetedByAI = false;
		ShouldNeverBeChainSwitchedByParentTile = false;
		OnDeathAttack_AttackPower = 0;
		OnDeathAttack_SplashRadius = 0;
		OnDeathAttack_SoundEffectsToPlay = null;
		OnDeathAttack_ExplosionParticle = ParticlePattern.None;
		OnDeathAttack_OnlyInThisMissionType = CityMapNodeType.None;
		OnDeath_ScoreToAdd = 0;
		IsOpenTerrain = false;
		CannotBeAttackBoosted = false;
		IsImmuneToSplashDamage = false;
		CannotBeAttackedBeforeIsSeen = false;
		// Assigned after the defaults because the switch and the name derivation below both read
		// it.
		this.TileType = TileType;
		// tileType: the enum name the image path comes from. text: the suffix for localization keys.
		bool loadsImage = true;
		WorldMapTileType tileType = this.TileType;
		string text = this.TileType.ToString();
		int multiTileLength = 0;
		bool scaleAlreadySet = false;
		// Cleared for floor-like tiles and the wall border, so their ObjectImage stays null while
		// names and rotation are still derived.
		bool loadsObjectImage = true;
		// Each case sets its type's rules. Any enum value without a case reaches default and
		// throws, so a new WorldMapTileType needs a case here before Initialize can finish.
		switch (this.TileType)
		{
		// Returns before image loading, the Blockade check and localization, so these entries keep
		// empty names and a null image.
		case WorldMapTileType.None:
		case WorldMapTileType.Length:
			loadsImage = false;
			IsNotValidForActualMapTile = true;
			return;
		case WorldMapTileType.FlavorObject1:
		case WorldMapTileType.FlavorObject2:
		case WorldMapTileType.FlavorObject3:
		case WorldMapTileType.FlavorObject4:
		case WorldMapTileType.FlavorObject5:
		case WorldMapTileType.FlavorObject6:
		case WorldMapTileType.FlavorObject7:
		case WorldMapTileType.FlavorObject8:
		case WorldMapTileType.FlavorObject9:
		case WorldMapTileType.FlavorObject10:
		case WorldMapTileType.FlavorObject11:
		case WorldMapTileType.FlavorObject12:
		case WorldMapTileType.FlavorObject13:
		case WorldMapTileType.FlavorObject14:
		case WorldMapTileType.FlavorObject15:
		case WorldMapTileType.FlavorObject16:
		case WorldMapTileType.FlavorObject17:
		case WorldMapTileType.FlavorObject18:
		case WorldMapTileType.FlavorObject19:
		case WorldMapTileType.FlavorObject20:
		case WorldMapTileType.FlavorObject21:
		case WorldMapTileType.FlavorObject22:
		case WorldMapTileType.FlavorObject23:
		case WorldMapTileType.FlavorObject24:
		case WorldMapTileType.FlavorObject25:
		case WorldMapTileType.FlavorObject26:
		case WorldMapTileType.FlavorObject27:
		case WorldMapTileType.FlavorObject28:
		case WorldMapTileType.FlavorObject29:
		case WorldMapTileType.FlavorObject30:
		case WorldMapTileType.FlavorObject31:
		case WorldMapTileType.FlavorObject32:
		case WorldMapTileType.FlavorObject33:
		case WorldMapTileType.FlavorObject34:
		case WorldMapTileType.FlavorObject35:
		case WorldMapTileType.FlavorObject36:
		case WorldMapTileType.FlavorObject37:
		case WorldMapTileType.FlavorObject38:
		case WorldMapTileType.FlavorObject39:
		case WorldMapTileType.FlavorObject40:
		case WorldMapTileType.FlavorObject41:
		case WorldMapTileType.FlavorObject42:
		case WorldMapTileType.FlavorObject43:
		case WorldMapTileType.FlavorObject44:
		case WorldMapTileType.FlavorObject45:
		case WorldMapTileType.FlavorObject46:
		case WorldMapTileType.FlavorObject47:
			// All 47 flavor objects share one set of localization keys, yet each keeps its own
			// image because tileType still holds the exact value.
			text = "FlavorObject";
			MaxHealth = 10;
			ShouldBeTargetableByPlayer = true;
			ShouldNeverBeAutoTargeted = true;
			BlocksLineOfSightMain = true;
			BlocksLineOfSightForSecondaryAlerts = true;
			BlocksShots = true;
			CanOverridingBeEnteredByRobot = true;
			SwitchesToThisWhenAnyEntityStandingOnIt = WorldMapTileType.Floor;
			SpecialFunction = WorldMapTileSpecialFunction.Blockade;
			AddNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern.ObjectDustyExplosion);
			// When destroyed, a flavor object attacks with power 2000 in a radius of 2, but only
			// in Destruction missions.
			OnDeathAttack_AttackPower = 2000;
			OnDeathAttack_SplashRadius = 2;
			OnDeathAttack_SoundEffectsToPlay = null;
			OnDeathAttack_ExplosionParticle = ParticlePattern.TileExplosion;
			OnDeathAttack_OnlyInThisMissionType = CityMapNodeType.Destruction;
			DiffuseToUseWhenInFogOfWar = WorldMapTileTypeData.DarkObjectColor;
			// Sorts each flavor object into a set, for example FlavorObject12 into Mainframes.
			// Every set except Junk also forces rotation to straight directions.
			switch (this.TileType)
			{
			case WorldMapTileType.FlavorObject1:
			case WorldMapTileType.FlavorObject2:
			case WorldMapTileType.FlavorObject3:
			case WorldMapTileType.FlavorObject4:
			case WorldMapTileType.FlavorObject5:
			case WorldMapTileType.FlavorObject6:
			case WorldMapTileType.FlavorObject7:
			case WorldMapTileType.FlavorObject8:
				FlavorObjectSet = FlavorObjectSet.Junk;
				break;
			case WorldMapTileType.FlavorObject9:
			case WorldMapTileType.FlavorObject10:
			case WorldMapTileType.FlavorObject11:
			case WorldMapTileType.FlavorObject12:
			case WorldMapTileType.FlavorObject13:
			case WorldMapTileType.FlavorObject14:
			case WorldMapTileType.FlavorObject15:
			case WorldMapTileType.FlavorObject16:
				FlavorObjectSet = FlavorObjectSet.Mainframes;
				FlavorObjectMustRotateToStraightDirections = true;
				break;
			case WorldMapTileType.FlavorObject17:
				FlavorObjectSet = FlavorObjectSet.TrainingGround;
				FlavorObjectMustRotateToStraightDirections = true;
				break;
			case WorldMapTileType.FlavorObject18:
			case WorldMapTileType.FlavorObject19:
			case WorldMapTileType.FlavorObject20:
			case WorldMapTileType.FlavorObject21:
			case WorldMapTileType.FlavorObject22:
			case WorldMapTileType.FlavorObject23:
				FlavorObjectSet = FlavorObjectSet.TestTubes;
				FlavorObjectMustRotateToStraightDirections = true;
				break;
			case WorldMapTileType.FlavorObject24:
			case WorldMapTileType.FlavorObject25:
			case WorldMapTileType.FlavorObject26:
			case WorldMapTileType.FlavorObject27:
			case WorldMapTileType.FlavorObject28:
			case WorldMapTileType.FlavorObject29:
			case WorldMapTileType.FlavorObject30:
			case WorldMapTileType.FlavorObject31:
				FlavorObjectSet = FlavorObjectSet.ScienceLab;
				FlavorObjectMustRotateToStraightDirections = true;
				break;
			case WorldMapTileType.FlavorObject32:
			case WorldMapTileType.FlavorObject33:
			case WorldMapTileType.FlavorObject34:
			case WorldMapTileType.FlavorObject35:
			case WorldMapTileType.FlavorObject36:
			case WorldMapTileType.FlavorObject37:
			case WorldMapTileType.FlavorObject38:
			case WorldMapTileType.FlavorObject39:
				FlavorObjectSet = FlavorObjectSet.Armory;
				FlavorObjectMustRotateToStraightDirections = true;
				break;
			case WorldMapTileType.FlavorObject40:
			case WorldMapTileType.FlavorObject41:
			case WorldMapTileType.FlavorObject42:
			case WorldMapTileType.FlavorObject43:
			case WorldMapTileType.FlavorObject44:
			case WorldMapTileType.FlavorObject45:
			case WorldMapTileType.FlavorObject46:
			case WorldMapTileType.FlavorObject47:
				FlavorObjectSet = FlavorObjectSet.RobotConstruction;
				FlavorObjectMustRotateToStraightDirections = true;
				break;
			}
			break;
		// These walkable tiles never show a tooltip or load an object image, and a parent tile
		// never chain-switches them.
		case WorldMapTileType.Floor:
		case WorldMapTileType.LandingZone:
		case WorldMapTileType.BotSpot:
		case WorldMapTileType.BotSpotSpecial:
			SuppressTooltip = true;
			loadsObjectImage = false;
			ShouldNeverBeChainSwitchedByParentTile = true;
			IsOpenTerrain = true;
			break;
		// The wall border blocks pathing, sensors, sight and shots, is marked OutOfBounds, and
		// renders a ceiling instead of a floor.
		case WorldMapTileType.WallBorder:
			IsBlockingForAIPathing = true;
			IsBlockingSensors = true;
			SuppressTooltip = true;
			loadsObjectImage = false;
			RenderCeilingInsteadOfFloor = true;
			SpecialFunction = WorldMapTileSpecialFunction.OutOfBounds;
			BlocksLineOfSightMain = true;
			BlocksLineOfSightForSecondaryAlerts = true;
			BlocksShots = true;
			IsConsideredWall = true;
			break;
		// All twenty variants share the "Blockade" localization keys and turn into Floor when any
		// entity stands on them. In the inner switch, Rotation0 pieces run along the width and
		// Rotation90 pieces along the height. The one-tile and Traversable variants match no inner
		// case, so they keep an empty offset list and a 1 by 1 size.
		case WorldMapTileType.Blockade_TwoTile_Rotation0:
		case WorldMapTileType.Blockade_FourTile_Rotation0:
		case WorldMapTileType.Blockade_SixTile_Rotation0:
		case WorldMapTileType.Blockade_TwoTile_Rotation90:
		case WorldMapTileType.Blockade_FourTile_Rotation90:
		case WorldMapTileType.Blockade_SixTile_Rotation90:
		case WorldMapTileType.Blockade_FourTile2_Rotation0:
		case WorldMapTileType.Blockade_FourTile2_Rotation90:
		case WorldMapTileType.Blockade_OneTile_Rotation0:
		case WorldMapTileType.Blockade_OneTile_Rotation90:
		case WorldMapTileType.Blockade_OneTile2_Rotation0:
		case WorldMapTileType.Blockade_OneTile2_Rotation90:
		case WorldMapTileType.Blockade_Six_TopLeft3Tiles:
		case WorldMapTileType.Blockade_Six_TopLeft5Tiles:
		case WorldMapTileType.Blockade_Six_TopLeft3Tiles_Rotate90:
		case WorldMapTileType.Blockade_Six_TopLeft5Tiles_Rotate90:
		case WorldMapTileType.Traversable_Hallway_BlockadedSouth1:
		case WorldMapTileType.Traversable_Hallway_BlockadedSouth2:
		case WorldMapTileType.Traversable_Room_BlockadedSouth1:
		case WorldMapTileType.Traversable_Room_BlockadedSouth2:
			MaxHealth = 100;
			ShouldBeTargetableByPlayer = true;
			BlocksLineOfSightMain = true;
			BlocksLineOfSightForSecondaryAlerts = true;
			IsBlockingSensors = true;
			BlocksShots = true;
			CanOverridingBeEnteredByRobot = true;
			SpecialFunction = WorldMapTileSpecialFunction.Blockade;
			DrawLayer = DrawLayer.WorldMap_Doors;
			DiffuseToUseWhenInFogOfWar = WorldMapTileTypeData.DoorObjectColor;
			SwitchesToThisWhenAnyEntityStandingOnIt = WorldMapTileType.Floor;
			text = "Blockade";
			AddNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern.ObjectDustyExplosion);
			switch (this.TileType)
			{
			case WorldMapTileType.Blockade_TwoTile_Rotation0:
				AddChildTileOffsetsForRectangularMultiTile(2, 1);
				// Setting multiTileLength to a nonzero value stops the "_Scale" parse below from
				// changing it.
				multiTileLength = 2;
				break;
			case WorldMapTileType.Blockade_FourTile_Rotation0:
			case WorldMapTileType.Blockade_FourTile2_Rotation0:
			// These four share the plain four-tile footprint. The _Rotate90 pair contain no
			// "_Rotation" text, so the later parse leaves their StandardImageRotation at 0.
			case WorldMapTileType.Blockade_Six_TopLeft3Tiles:
			case WorldMapTileType.Blockade_Six_TopLeft5Tiles:
				AddChildTileOffsetsForRectangularMultiTile(4, 1);
				multiTileLength = 4;
				break;
			case WorldMapTileType.Blockade_SixTile_Rotation0:
				AddChildTileOffsetsForRectangularMultiTile(6, 1);
				multiTileLength = 6;
				break;
			case WorldMapTileType.Blockade_TwoTile_Rotation90:
				AddChildTileOffsetsForRectangularMultiTile(1, 2);
				multiTileLength = 2;
				break;
			case WorldMapTileType.Blockade_FourTile_Rotation90:
			case WorldMapTileType.Blockade_FourTile2_Rotation90:
			case WorldMapTileType.Blockade_Six_TopLeft3Tiles_Rotate90:
			case WorldMapTileType.Blockade_Six_TopLeft5Tiles_Rotate90:
				AddChildTileOffsetsForRectangularMultiTile(1, 4);
				multiTileLength = 4;
				break;
			case WorldMapTileType.Blockade_SixTile_Rotation90:
				AddChildTileOffsetsForRectangularMultiTile(1, 6);
				multiTileLength = 6;
				break;
			}
			break;
		// The shared door rules are set first. Two inner switches then set the footprint and the
		// per-kind values, and those values win because they run later.
		case WorldMapTileType.Door_Normal_Rotation0:
		case WorldMapTileType.Door_Normal_Rotation90:
		case WorldMapTileType.Door_Normal_Half_Rotation0:
		case WorldMapTileType.Door_Normal_Half_Rotation90:
		case WorldMapTileType.Door_Auto_Rotation0:
		case WorldMapTileType.Door_Auto_Rotation90:
		case WorldMapTileType.Door_Auto_Half_Rotation0:
		case WorldMapTileType.Door_Auto_Half_Rotation90:
		case WorldMapTileType.Door_Locked_Rotation0:
		case WorldMapTileType.Door_Locked_Rotation90:
		case WorldMapTileType.Door_Locked_Half_Rotation0:
		case WorldMapTileType.Door_Locked_Half_Rotation90:
		case WorldMapTileType.Door_Blast_Rotation0:
		case WorldMapTileType.Door_Blast_Rotation90:
		case WorldMapTileType.Door_Blast_Half_Rotation0:
		case WorldMapTileType.Door_Blast_Half_Rotation90:
		case WorldMapTileType.Door_Glass_Rotation0:
		case WorldMapTileType.Door_Glass_Rotation90:
		case WorldMapTileType.Door_Glass_Half_Rotation0:
		case WorldMapTileType.Door_Glass_Half_Rotation90:
			MaxHealth = 10;
			ShouldBeTargetableByPlayer = true;
			BlocksLineOfSightMain = true;
			BlocksLineOfSightForSecondaryAlerts = true;
			IsBlockingSensors = true;
			BlocksShots = true;
			DiffuseToUseWhenInFogOfWar = ColorMath.DarkerGray;
			ShaderToUseWhenInFogOfWar = ShaderType.Normal;
			SpecialFunction = WorldMapTileSpecialFunction.Blockade;
			DrawLayer = DrawLayer.WorldMap_Doors;
			SwitchesToThisWhenAnyEntityStandingOnIt = WorldMapTileType.Floor;
			LocaKeyForHackConfirmation = "Hack_ConfirmBody";
			LocaKeyForHackRequiredButTooExpensive = "LocalMessage_DoorBlocked";
			AddNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern.ObjectDustyExplosion);
			// Full doors span two cells: 2 by 1 at Rotation0 and 1 by 2 at Rotation90. Half doors
			// fall to default and get a single (0, 0) offset.
			switch (this.TileType)
			{
			case WorldMapTileType.Door_Normal_Rotation0:
			case WorldMapTileType.Door_Auto_Rotation0:
			case WorldMapTileType.Door_Locked_Rotation0:
			case WorldMapTileType.Door_Blast_Rotation0:
			case WorldMapTileType.Door_Glass_Rotation0:
				multiTileLength = 2;
				AddChildTileOffsetsForRectangularMultiTile(2, 1);
				break;
			case WorldMapTileType.Door_Normal_Rotation90:
			case WorldMapTileType.Door_Auto_Rotation90:
			case WorldMapTileType.Door_Locked_Rotation90:
			case WorldMapTileType.Door_Blast_Rotation90:
			case WorldMapTileType.Door_Glass_Rotation90:
				multiTileLength = 2;
				AddChildTileOffsetsForRectangularMultiTile(1, 2);
				break;
			default:
				AddChildTileOffsetsForRectangularMultiTile(1, 1);
				break;
			}
			IsDoor = true;
			// The text is looked up through Language.Current now, so the stored string stays in
			// whatever language was loaded when Initialize ran.
			LocalMessageWhenConvertingToType = Language.Current.GetValue("LocalMessage_DoorOpened");
			switch (this.TileType)
			{
			case WorldMapTileType.Door_Normal_Rotation0:
			case WorldMapTileType.Door_Normal_Rotation90:
			case WorldMapTileType.Door_Normal_Half_Rotation0:
			case WorldMapTileType.Door_Normal_Half_Rotation90:
				text = "NormalDoor";
				break;
			case WorldMapTileType.Door_Auto_Rotation0:
			case WorldMapTileType.Door_Auto_Rotation90:
			case WorldMapTileType.Door_Auto_Half_Rotation0:
			case WorldMapTileType.Door_Auto_Half_Rotation90:
				// Health of 500 replaces the shared 10. Any unit standing next to an auto door
				// turns it into Floor, and it does not block sensors.
				MaxHealth = 500;
				IsBlockingSensors = false;
				text = "AutoDoor";
				SwitchesToThisIfAnyUnitStandsNextToIt = WorldMapTileType.Floor;
				break;
			// Locked doors must be hacked and ignore weapons fire. Their health of 10000 replaces
			// the shared 10.
			case WorldMapTileType.Door_Locked_Rotation0:
			case WorldMapTileType.Door_Locked_Rotation90:
			case WorldMapTileType.Door_Locked_Half_Rotation0:
			case WorldMapTileType.Door_Locked_Half_Rotation90:
				text = "LockedDoor";
				IsBlockingSensors = true;
				MustBeHacked = true;
				CannotBeDamagedByWeaponsFire = true;
				MaxHealth = 10000;
				break;
			case WorldMapTileType.Door_Blast_Rotation0:
			case WorldMapTileType.Door_Blast_Rotation90:
			case WorldMapTileType.Door_Blast_Half_Rotation0:
			case WorldMapTileType.Door_Blast_Half_Rotation90:
				text = "BlastDoor";
				MaxHealth = -1;
				MaxHealth = 10000;
				MustBeHacked = true;
				CannotBeDamagedByWeaponsFire = true;
				break;
			// A glass door still blocks main line of sight and shots, but not secondary alerts or
			// sensors, and has 1 point of health.
			case WorldMapTileType.Door_Glass_Rotation0:
			case WorldMapTileType.Door_Glass_Rotation90:
			case WorldMapTileType.Door_Glass_Half_Rotation0:
			case WorldMapTileType.Door_Glass_Half_Rotation90:
				MaxHealth = 1;
				text = "GlassDoor";
				BlocksLineOfSightForSecondaryAlerts = false;
				IsBlockingSensors = false;
				break;
			}
			break;
		// Each full container turns into its empty form when an exo stands next to it. The empty
		// form carries the part grant, with rarity set by size: Uncommon for the large container,
		// Common for the small one and Rare for the small rare one.
		case WorldMapTileType.LootContainer:
			SwitchesToThisIfExoStandsNextToIt = WorldMapTileType.LootContainerEmpty;
			SpecialFunction = WorldMapTileSpecialFunction.Blockade;
			MaxHealth = 10000;
			CannotBeDamagedByWeaponsFire = true;
			ShouldBeTargetableByPlayer = true;
			ShouldNeverBeAutoTargeted = true;
			IsMissionGoalForCommanderPurposes = true;
			IsBlockingForAIPathing = true;
			break;
		case WorldMapTileType.LootContainerEmpty:
			GrantsRandomPartToEntityTriggeringTypeSwitchToThis = SystemModuleRarity.Uncommon;
			SpecialFunction = WorldMapTileSpecialFunction.Blockade;
			MaxHealth = 60;
			ShouldBeTargetableByPlayer = true;
			ShouldNeverBeAutoTargeted = true;
			IsBlockingForAIPathing = true;
			DiffuseToUseWhenInFogOfWar = WorldMapTileTypeData.DarkObjectColor;
			break;
		case WorldMapTileType.LootContainerSmall:
			SwitchesToThisIfExoStandsNextToIt = WorldMapTileType.LootContainerSmallEmpty;
			SpecialFunction = WorldMapTileSpecialFunction.Blockade;
			MaxHealth = 10000;
			ShouldBeTargetableByPlayer = true;
			ShouldNeverBeAutoTargeted = true;
			IsMissionGoalForCommanderPurposes = true;
			IsBlockingForAIPathing = true;
			break;
		case WorldMapTileType.LootContainerSmallEmpty:
			GrantsRandomPartToEntityTriggeringTypeSwitchToThis = SystemModuleRarity.Common;
			SpecialFunction = WorldMapTileSpecialFunction.Blockade;
			MaxHealth = 60;
			ShouldBeTargetableByPlayer = true;
			ShouldNeverBeAutoTargeted = true;
			IsBlockingForAIPathing = true;
			DiffuseToUseWhenInFogOfWar = WorldMapTileTypeData.DarkObjectColor;
			break;
		case WorldMapTileType.LootContainerSmallRare:
			SwitchesToThisIfExoStandsNextToIt = WorldMapTileType.LootContainerSmallRareEmpty;
			SpecialFunction = WorldMapTileSpecialFunction.Blockade;
			MaxHealth = 10000;
			ShouldBeTargetableByPlayer = true;
			ShouldNeverBeAutoTargeted = true;
			IsMissionGoalForCommanderPurposes = true;
			IsBlockingForAIPathing = true;
			break;
		case WorldMapTileType.LootContainerSmallRareEmpty:
			GrantsRandomPartToEntityTriggeringTypeSwitchToThis = SystemModuleRarity.Rare;
			SpecialFunction = WorldMapTileSpecialFunction.Blockade;
			MaxHealth = 60;
			ShouldBeTargetableByPlayer = true;
			ShouldNeverBeAutoTargeted = true;
			IsBlockingForAIPathing = true;
			DiffuseToUseWhenInFogOfWar = WorldMapTileTypeData.DarkObjectColor;
			break;
		// Hacking costs nothing here (multiplier 0) and switches the chest to AmmoChestEmpty.
		// Reaching that type refills the triggering entity's ammo. The repair bay and stealth bay
		// below follow the same pattern for health and stealth.
		case WorldMapTileType.AmmoChest:
			OnHack_SwitchesToThis = WorldMapTileType.AmmoChestEmpty;
			LocalMessageWhenConvertingToType = Language.Current.GetValue("AmmoChest_Opening_LocalMessage");
			FloatingMessageWhenConvertingToType = Language.Current.GetValue("AmmoChest_Opening_FloatingText");
			SpecialFunction = WorldMapTileSpecialFunction.Blockade;
			MaxHealth = 10000;
			CannotBeDamagedByWeaponsFire = true;
			LocaKeyForHackConfirmation = "HackConfirm_AmmoChest";
			IsHackableComputer = true;
			HackingCostMultiplier = 0f;
			ShouldBeTargetableByPlayer = true;
			ShouldNeverBeAutoTargeted = true;
			IsMissionGoalForCommanderPurposes = true;
			IsBlockingForAIPathing = true;
			break;
		case WorldMapTileType.AmmoChestEmpty:
			RefillsAmmoOfEntityTriggeringTypeSwitchToThis = true;
			SpecialFunction = WorldMapTileSpecialFunction.Blockade;
			MaxHealth = 60;
			ShouldBeTargetableByPlayer = true;
			ShouldNeverBeAutoTargeted = true;
			IsBlockingForAIPathing = true;
			DiffuseToUseWhenInFogOfWar = WorldMapTileTypeData.DarkObjectColor;
			break;
		// Hacking costs twice the base and switches the terminal to its Disabled form, which
		// carries the scavenging increase. The manufacturing terminal below works the same way
		// with a manufacturing reduction.
		case WorldMapTileType.ComputerTerminal_Scavenging:
			OnHack_SwitchesToThis = WorldMapTileType.ComputerTerminal_Scavenging_Disabled;
			SpecialFunction = WorldMapTileSpecialFunction.Blockade;
			MaxHealth = 200;
			ShouldBeTargetableByPlayer = true;
			ShouldNeverBeAutoTargeted = true;
			LocaKeyForHackConfirmation = "HackConfirm_ComputerTerminal_Scavenging";
			LocaKeyForHackRequiredButTooExpensive = "HackImpossibleLocalMessage_ComputerTerminal";
			IsHackableComputer = true;
			HackingCostMultiplier = 2f;
			IsMissionGoalForCommanderPurposes = true;
			IsBlockingForAIPathing = true;
			break;
		case WorldMapTileType.ComputerTerminal_Scavenging_Disabled:
			IncreasesScavengingWhenSwitchingToThis = true;
			SpecialFunction = WorldMapTileSpecialFunction.Blockade;
			MaxHealth = 60;
			ShouldBeTargetableByPlayer = true;
			ShouldNeverBeAutoTargeted = true;
			IsBlockingForAIPathing = true;
			break;
		case WorldMapTileType.ComputerTerminal_Manufacturing:
			OnHack_SwitchesToThis = WorldMapTileType.ComputerTerminal_Manufacturing_Disabled;
			SpecialFunction = WorldMapTileSpecialFunction.Blockade;
			MaxHealth = 200;
			ShouldBeTargetableByPlayer = true;
			ShouldNeverBeAutoTargeted = true;
			LocaKeyForHackConfirmation = "HackConfirm_ComputerTerminal_Manufacturing";
			LocaKeyForHackRequiredButTooExpensive = "HackImpossibleLocalMessage_ComputerTerminal";
			IsHackableComputer = true;
			HackingCostMultiplier = 2f;
			IsMissionGoalForCommanderPurposes = true;
			IsBlockingForAIPathing = true;
			break;
		case WorldMapTileType.ComputerTerminal_Manufacturing_Disabled:
			ReducesManufacturingWhenSwitchingToThis = true;
			SpecialFunction = WorldMapTileSpecialFunction.Blockade;
			MaxHealth = 60;
			ShouldBeTargetableByPlayer = true;
			ShouldNeverBeAutoTargeted = true;
			IsBlockingForAIPathing = true;
			DiffuseToUseWhenInFogOfWar = WorldMapTileTypeData.DarkObjectColor;
			break;
		// Hacking costs a quarter of the base, turns the terminal straight into Floor and reveals
		// every tile within Manhattan distance 20.
		case WorldMapTileType.ComputerTerminal_Intel:
			OnHack_SwitchesToThis = WorldMapTileType.Floor;
			OnHack_RevealsAllTilesInXManhattanRange = 20;
			SpecialFunction = WorldMapTileSpecialFunction.Blockade;
			MaxHealth = 200;
			ShouldBeTargetableByPlayer = true;
			ShouldNeverBeAutoTargeted = true;
			LocaKeyForHackConfirmation = "HackConfirm_ComputerTerminalIntel";
			LocaKeyForHackRequiredButTooExpensive = "HackImpossibleLocalMessage_ComputerTerminal";
			IsHackableComputer = true;
			HackingCostMultiplier = 0.25f;
			IsMissionGoalForCommanderPurposes = true;
			IsBlockingForAIPathing = true;
			break;
		case WorldMapTileType.ComputerTerminal_RobotDebuffs:
		case WorldMapTileType.ComputerTerminal_RobotDebuffs2:
		case WorldMapTileType.ComputerTerminal_RobotDebuffs3:
		case WorldMapTileType.ComputerTerminal_RobotDebuffs4:
		case WorldMapTileType.ComputerTerminal_RobotDebuffs5:
		case WorldMapTileType.ComputerTerminal_RobotDebuffs6:
		case WorldMapTileType.ComputerTerminal_RobotDebuffs7:
		case WorldMapTileType.ComputerTerminal_RobotDebuffs8:
		case WorldMapTileType.ComputerTerminal_RobotDebuffs9:
		case WorldMapTileType.ComputerTerminal_RobotDebuffs10:
		case WorldMapTileType.ComputerTerminal_RobotDebuffs11:
		case WorldMapTileType.ComputerTerminal_RobotDebuffs12:
			// All twelve terminals share one key set and one Disabled result, but each loads its
			// own image. The inner switch maps ComputerTerminal_RobotDebuffsN to index N - 1, so
			// RobotDebuffs5 gets 4.
			text = "ComputerTerminal_RobotDebuffs";
			OnHack_SwitchesToThis = WorldMapTileType.ComputerTerminal_RobotDebuffs_Disabled;
			SpecialFunction = WorldMapTileSpecialFunction.Blockade;
			MaxHealth = 200;
			ShouldBeTargetableByPlayer = true;
			ShouldNeverBeAutoTargeted = true;
			LocaKeyForHackConfirmation = "HackConfirm_ComputerTerminal_Potion";
			LocaKeyForHackRequiredButTooExpensive = "HackImpossibleLocalMessage_ComputerTerminal";
			IsHackableComputer = true;
			HackingCostMultiplier = 0.25f;
			IsMissionGoalForCommanderPurposes = true;
			IsBlockingForAIPathing = true;
			switch (this.TileType)
			{
			case WorldMapTileType.ComputerTerminal_RobotDebuffs:
				OnHackingCausesPotionConsequenceIndex = 0;
				break;
			case WorldMapTileType.ComputerTerminal_RobotDebuffs2:
				OnHackingCausesPotionConsequenceIndex = 1;
				break;
			case WorldMapTileType.ComputerTerminal_RobotDebuffs3:
				OnHackingCausesPotionConsequenceIndex = 2;
				break;
			case WorldMapTileType.ComputerTerminal_RobotDebuffs4:
				OnHackingCausesPotionConsequenceIndex = 3;
				break;
			case WorldMapTileType.ComputerTerminal_RobotDebuffs5:
				OnHackingCausesPotionConsequenceIndex = 4;
				break;
			case WorldMapTileType.ComputerTerminal_RobotDebuffs6:
				OnHackingCausesPotionConsequenceIndex = 5;
				break;
			case WorldMapTileType.ComputerTerminal_RobotDebuffs7:
				OnHackingCausesPotionConsequenceIndex = 6;
				break;
			case WorldMapTileType.ComputerTerminal_RobotDebuffs8:
				OnHackingCausesPotionConsequenceIndex = 7;
				break;
			case WorldMapTileType.ComputerTerminal_RobotDebuffs9:
				OnHackingCausesPotionConsequenceIndex = 8;
				break;
			case WorldMapTileType.ComputerTerminal_RobotDebuffs10:
				OnHackingCausesPotionConsequenceIndex = 9;
				break;
			case WorldMapTileType.ComputerTerminal_RobotDebuffs11:
				OnHackingCausesPotionConsequenceIndex = 10;
				break;
			case WorldMapTileType.ComputerTerminal_RobotDebuffs12:
				OnHackingCausesPotionConsequenceIndex = 11;
				break;
			}
			break;
		case WorldMapTileType.ComputerTerminal_RobotDebuffs_Disabled:
			SpecialFunction = WorldMapTileSpecialFunction.Blockade;
			MaxHealth = 60;
			ShouldBeTargetableByPlayer = true;
			ShouldNeverBeAutoTargeted = true;
			IsBlockingForAIPathing = true;
			DiffuseToUseWhenInFogOfWar = WorldMapTileTypeData.DarkObjectColor;
			break;
		case WorldMapTileType.HullRepairBay:
			OnHack_SwitchesToThis = WorldMapTileType.HullRepairBay_Empty;
			LocalMessageWhenConvertingToType = Language.Current.GetValue("HullRepairBay_Opening_LocalMessage");
			FloatingMessageWhenConvertingToType = Language.Current.GetValue("HullRepairBay_Opening_FloatingText");
			SpecialFunction = WorldMapTileSpecialFunction.Blockade;
			MaxHealth = 10000;
			CannotBeDamagedByWeaponsFire = true;
			LocaKeyForHackConfirmation = "HackConfirm_HullRepairBay";
			IsHackableComputer = true;
			HackingCostMultiplier = 0f;
			IsMissionGoalForCommanderPurposes = true;
			ShouldNeverBeAutoTargeted = true;
			IsBlockingForAIPathing = true;
			break;
		case WorldMapTileType.HullRepairBay_Empty:
			RepairsHealthOfEntityTriggeringTypeSwitchToThis = true;
			SpecialFunction = WorldMapTileSpecialFunction.Blockade;
			MaxHealth = 60;
			ShouldBeTargetableByPlayer = true;
			ShouldNeverBeAutoTargeted = true;
			DiffuseToUseWhenInFogOfWar = WorldMapTileTypeData.DarkObjectColor;
			IsBlockingForAIPathing = true;
			break;
		case WorldMapTileType.StealthGeneratorBay:
			OnHack_SwitchesToThis = WorldMapTileType.StealthGeneratorBay_Empty;
			SpecialFunction = WorldMapTileSpecialFunction.Blockade;
			MaxHealth = 10000;
			CannotBeDamagedByWeaponsFire = true;
			LocaKeyForHackConfirmation = "HackConfirm_StealthGeneratorBay";
			IsHackableComputer = true;
			HackingCostMultiplier = 0f;
			IsMissionGoalForCommanderPurposes = true;
			ShouldNeverBeAutoTargeted = true;
			IsBlockingForAIPathing = true;
			break;
		case WorldMapTileType.StealthGeneratorBay_Empty:
			RefillsStealthOfEntityTriggeringTypeSwitchToThis = true;
			SpecialFunction = WorldMapTileSpecialFunction.Blockade;
			MaxHealth = 60;
			ShouldBeTargetableByPlayer = true;
			ShouldNeverBeAutoTargeted = true;
			DiffuseToUseWhenInFogOfWar = WorldMapTileTypeData.DarkObjectColor;
			IsBlockingForAIPathing = true;
			break;
		// IsBuilding is set directly here rather than through the Blockade check. The 50 is the
		// base that GetEffectiveAttackPower multiplies by tile level, and the mine disappears once
		// it has done its damage.
		case WorldMapTileType.Mines:
		case WorldMapTileType.PlayerMines:
		case WorldMapTileType.Mine:
			IsTrap = true;
			ShouldShowTileLevel = true;
			MaxHealth = 400;
			IsBuilding = true;
			DiffuseToUseWhenInFogOfWar = WorldMapTileTypeData.BadObjectColor;
			ShouldBeTargetableByPlayer = true;
			ShouldNeverBeAutoTargeted = true;
			DamagesEntityByAmountWhenAnyUnitStandsOnIt = 50f;
			ShouldDisappearAfterDoingDamage = true;
			OverridesAttackerWhenAttackeeOnThisTile = true;
			DamagesEntityWhenSteppedOnParticlePattern = ParticlePattern.TileExplosion;
			DamagesEntityWhenSteppedOnSoundEffects = new string[1] { "ObjectExplosion" };
			break;
		// CannotBeAttackBoosted keeps this floor's base damage of 5 out of the Overdrive tenfold
		// boost in GetEffectiveAttackPower.
		case WorldMapTileType.ElectricFloor:
			DiffuseToUseWhenInFogOfWar = ColorMath.DarkerGray;
			ShaderToUseWhenInFogOfWar = ShaderType.Normal;
			IsTrap = true;
			ShouldShowTileLevel = true;
			HighlightsOnMouseOver = false;
			DamagesEntityByAmountWhenAnyUnitStandsOnIt = 5f;
			CannotBeAttackBoosted = true;
			OverridesAttackerWhenAttackeeOnThisTile = true;
			DamagesEntityWhenSteppedOnParticlePattern = ParticlePattern.ElectricalExplosion;
			DamagesEntityWhenSteppedOnSoundEffects = new string[1] { "Dissolver" };
			break;
		// An exo standing on a tripwire alerts enemies within a flood range of 20.
		case WorldMapTileType.Tripwire:
			DiffuseToUseWhenInFogOfWar = WorldMapTileTypeData.BadObjectColor;
			IsTrap = true;
			ShouldShowTileLevel = true;
			AlertsEnemiesWithinXFloodRangeWhenExoStandsOnIt = 20;
			break;
		case WorldMapTileType.ExplosiveRune1:
		case WorldMapTileType.ExplosiveRune2:
		case WorldMapTileType.ExplosiveRune3:
		case WorldMapTileType.ExplosiveRune4:
		case WorldMapTileType.ExplosiveRune5:
		case WorldMapTileType.ExplosiveRune6:
		case WorldMapTileType.ExplosiveRune7:
		case WorldMapTileType.ExplosiveRune8:
			DiffuseToUseWhenInFogOfWar = ColorMath.DarkerGray;
			ShaderToUseWhenInFogOfWar = ShaderType.Normal;
			HighlightsOnMouseOver = false;
			// All eight runes share one key set but keep their own images. Attacks against a rune
			// are mirrored out to radius 5.
			text = "ExplosiveRune";
			MirrorsAttacksAgainstThisTileOutToRadius = 5;
			break;
		case WorldMapTileType.Switchplate:
			DiffuseToUseWhenInFogOfWar = WorldMapTileTypeData.GoodObjectColor;
			// An exo standing on a switchplate raises the global robot freeze by 20.
			IncreaseGlobalRobotFreezeByXWhenExoStandsOnIt = 20;
			break;
		case WorldMapTileType.MissionExit:
			IsMissionGoalForCommanderPurposes = true;
			DrawAlternateImageIfMissionVictoryConditionsMet = true;
			// The alternate image is loaded here from "WorldMapTiles/MissionExit_Activated". Only
			// ObjectImage goes through the name parsing below.
			AlternateImage = Game.Instance.LoadImage("WorldMapTiles/" + this.TileType + "_Activated", 128, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false);
			break;
		case WorldMapTileType.Teleporter:
		case WorldMapTileType.Teleporter2:
		case WorldMapTileType.Teleporter3:
		case WorldMapTileType.Teleporter4:
		case WorldMapTileType.Teleporter5:
		case WorldMapTileType.Teleporter6:
		case WorldMapTileType.Teleporter7:
		case WorldMapTileType.Teleporter8:
		case WorldMapTileType.Teleporter9:
		case WorldMapTileType.Teleporter10:
			DiffuseToUseWhenInFogOfWar = WorldMapTileTypeData.GoodObjectColor;
			text = "Teleporter";
			// Setting tileType makes all ten teleporters load the Teleporter image, while TileType
			// keeps the exact value.
			tileType = WorldMapTileType.Teleporter;
			TeleportToTwinWhenAnyEntityStandsOnIt = true;
			break;
		// These structures have 999999 health and ignore weapons fire. The inner switch sets the
		// footprint, for example 6 by 3 for ArmoryStructure, which gives 18 offsets.
		case WorldMapTileType.ArmoryStructure:
		case WorldMapTileType.ScienceStation:
		case WorldMapTileType.BahamutDevice:
		case WorldMapTileType.ConstructionVehicle:
		case WorldMapTileType.PartsFabricator:
		case WorldMapTileType.PropulsionLab:
		case WorldMapTileType.ReactorFabricator:
		case WorldMapTileType.Shieldworks:
			SpecialFunction = WorldMapTileSpecialFunction.Blockade;
			MaxHealth = 999999;
			CannotBeDamagedByWeaponsFire = true;
			AddNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern.ObjectDustyExplosion);
			IsMissionGoalForCommanderPurposes = true;
			IsBlockingForAIPathing = true;
			switch (this.TileType)
			{
			case WorldMapTileType.ArmoryStructure:
				AddChildTileOffsetsForRectangularMultiTile(6, 3);
				break;
			case WorldMapTileType.ScienceStation:
				AddChildTileOffsetsForRectangularMultiTile(2, 2);
				break;
			case WorldMapTileType.BahamutDevice:
				AddChildTileOffsetsForRectangularMultiTile(5, 3);
				break;
			case WorldMapTileType.ConstructionVehicle:
				AddChildTileOffsetsForRectangularMultiTile(2, 2);
				break;
			case WorldMapTileType.PartsFabricator:
				AddChildTileOffsetsForRectangularMultiTile(2, 2);
				break;
			case WorldMapTileType.PropulsionLab:
				AddChildTileOffsetsForRectangularMultiTile(3, 3);
				break;
			case WorldMapTileType.ReactorFabricator:
				AddChildTileOffsetsForRectangularMultiTile(3, 3);
				break;
			case WorldMapTileType.Shieldworks:
				AddChildTileOffsetsForRectangularMultiTile(3, 3);
				break;
			}
			break;
		// These tiles are owned by the player squad, the player cannot target them, and the AI
		// targets them specially. Destroying either one adds -50 score.
		case WorldMapTileType.HumanCryopod:
		case WorldMapTileType.HumanReactor:
			SpecialFunction = WorldMapTileSpecialFunction.Blockade;
			AddNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern.ObjectDustyExplosion);
			ShouldBeTargetableByPlayer = false;
			FactionOwnershipOverride = FactionOwnership.PlayerSquad;
			DiffuseToUseWhenInFogOfWar = WorldMapTileTypeData.GoodObjectColor;
			IsMissionGoalForCommanderPurposes = true;
			IsBlockingForAIPathing = true;
			ShouldBeSpeciallyTargetedByAI = true;
			switch (this.TileType)
			{
			case WorldMapTileType.HumanCryopod:
				MaxHealth = 70;
				OnDeath_ScoreToAdd = -50;
				IsImmuneToSplashDamage = true;
				CannotBeAttackedBeforeIsSeen = true;
				break;
			case WorldMapTileType.HumanReactor:
				MaxHealth = 300;
				// The reactor sets ChangeToRandomFinalBattleEnemyLevelOnDeath to 1, while
				// RobotFabricationMachine below uses -1.
				ChangeToRandomFinalBattleEnemyLevelOnDeath = 1;
				OnDeath_ScoreToAdd = -50;
				CannotBeAttackedBeforeIsSeen = true;
				break;
			}
			break;
		// These objectives share 1000 health and the bad-object fog tint. EnergyReactor,
		// ChaseSequenceCommandComputer, LargeFuelDepotTank and RobotCommandComputer differ only in
		// footprint and RobotFabricationMachine also in
		// ChangeToRandomFinalBattleEnemyLevelOnDeath.
		case WorldMapTileType.EnergyReactor:
		case WorldMapTileType.RobotFabricationMachine:
		case WorldMapTileType.ChaseSequenceCommandComputer:
		case WorldMapTileType.RobotCommandComputer:
		case WorldMapTileType.LargeFuelDepotTank:
			SpecialFunction = WorldMapTileSpecialFunction.Blockade;
			IsMissionGoalForCommanderPurposes = true;
			MaxHealth = 1000;
			ShouldBeTargetableByPlayer = true;
			IsBlockingForAIPathing = true;
			DiffuseToUseWhenInFogOfWar = WorldMapTileTypeData.BadObjectColor;
			AddNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern.ObjectDustyExplosion);
			switch (this.TileType)
			{
			case WorldMapTileType.RobotFabricationMachine:
				AddChildTileOffsetsForRectangularMultiTile(3, 3);
				ChangeToRandomFinalBattleEnemyLevelOnDeath = -1;
				break;
			case WorldMapTileType.ChaseSequenceCommandComputer:
				AddChildTileOffsetsForRectangularMultiTile(2, 2);
				break;
			case WorldMapTileType.RobotCommandComputer:
				AddChildTileOffsetsForRectangularMultiTile(4, 4);
				break;
			case WorldMapTileType.LargeFuelDepotTank:
				AddChildTileOffsetsForRectangularMultiTile(2, 2);
				break;
			case WorldMapTileType.EnergyReactor:
				AddChildTileOffsetsForRectangularMultiTile(2, 2);
				break;
			}
			break;
		// Reached by any enum value that has no case, which stops Initialize at that type.
		default:
			throw new Exception("WorldMapTileTypeData.ctor: no switch case defined for ItemType '" + this.TileType.ToString() + "'!");
		}
		// NeverDraws keeps its false default unless a case sets it. When it is true, all image
		// loading is skipped.
		if (NeverDraws)
		{
			loadsImage = false;
		}
		if (loadsImage)
		{
			// Parses the enum name. For example, Door_Normal_Rotation90 gives rotation 90 and
			// imageName "Door_Normal", and Blockade_TwoTile_Rotation0 gives rotation 0 and
			// "Blockade_TwoTile".
			string imageName = tileType.ToString();
			string rotationSuffix = "_Rotation";
			int rotationSuffixIndex = imageName.IndexOf(rotationSuffix);
			if (rotationSuffixIndex >= 0)
			{
				string rotationText = imageName.Substring(rotationSuffixIndex + rotationSuffix.Length);
				// When parsing fails, TryParse writes 0 into StandardImageRotation and imageName
				// stays whole.
				if (int.TryParse(rotationText, out StandardImageRotation))
				{
					imageName = imageName.Substring(0, rotationSuffixIndex);
					// "_Scale" is read only when multiTileLength is still 0. Since scaleAlreadySet is
					// never set to true, the case setup alone decides whether it gets read.
					if (!scaleAlreadySet && multiTileLength == 0)
					{
						string scaleSuffix = "_Scale";
						int scaleSuffixIndex = imageName.IndexOf(scaleSuffix);
						if (scaleSuffixIndex >= 0)
						{
							string scaleText = imageName.Substring(scaleSuffixIndex + scaleSuffix.Length);
							// A tail that is not a number resets the length to 0.
							if (!int.TryParse(scaleText, out multiTileLength))
							{
								multiTileLength = 0;
							}
						}
					}
				}
			}
			if (loadsObjectImage)
			{
				// Flavor objects load from a subfolder. For example, "FlavorObject12" becomes
				// "WorldMapTiles/FlavorObjects/12".
				if (FlavorObjectSet != FlavorObjectSet.Length)
				{
					ObjectImage = Game.Instance.LoadImage("WorldMapTiles/" + imageName.Replace("FlavorObject", "FlavorObjects/"), 128, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false);
				}
				else
				{
					ObjectImage = Game.Instance.LoadImage("WorldMapTiles/" + imageName, 128, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false);
				}
			}
		}
		switch (SpecialFunction)
		{
		// Every Blockade type counts as a building, so the building check further down also
		// applies to it. A Blockade left with MaxHealth 0 therefore logs both messages.
		case WorldMapTileSpecialFunction.Blockade:
			IsBuilding = true;
			if (MaxHealth == 0)
			{
				ZenmevelDebugging.ZenmevelDebugLogSingleLine("Invalid MaxHealth for " + this.TileType, Verbosity.Displayed);
			}
			break;
		}
		if (!SuppressTooltip)
		{
			// Keys are built from text, so Door_Locked_Rotation90 reads
			// "WorldMapTileType_Name_LockedDoor" and "WorldMapTileType_Desc_LockedDoor".
			Name = Language.Current.GetValue("WorldMapTileType_Name_" + text);
			Description = Language.Current.GetValue("WorldMapTileType_Desc_" + text);
			ShortName = Language.Current.GetValueIfExists("WorldMapTileType_ShortName_" + text);
			// When no short-name key resolves, the full name is used, so ShortName is never left
			// empty for a type that shows a tooltip.
			if (ShortName == string.Empty)
			{
				ShortName = Name;
			}
		}
		// This also catches buildings such as mines that set IsBuilding without being a Blockade.
		if (IsBuilding && MaxHealth == 0)
		{
			ZenmevelDebugging.ZenmevelDebugLogSingleLine("Blank MaxHealth for " + this.TileType, Verbosity.Displayed);
		}
	}

	/// <summary>
	/// Appends Width times Height offsets, with i running over Width and j over Height, then
	/// records the size. For example, (2, 1) adds (0, 0) and (1, 0), and (3, 3) adds nine. It
	/// appends without clearing, and each constructor path calls it at most once.
	/// </summary>
	private void AddChildTileOffsetsForRectangularMultiTile(int Width, int Height)
	{
		for (int i = 0; i < Width; i++)
		{
			for (int j = 0; j < Height; j++)
			{
				OffsetsToPlaceOtherPartsOfMultiTilePiece.Add(ZenmevelPoint.Create(i, j));
			}
		}
		MultiTileWidth = Width;
		MultiTileHeight = Height;
	}

	/// <summary>
	/// Builds every entry once. The first loop constructs and files each type, and the second loop
	/// runs only after all of Lookup exists because it writes to entries other than the one it is
	/// reading.
	/// </summary>
	public static void Initialize()
	{
		if (!HasInitialized)
		{
			HasInitialized = true;
			// Starts at Floor, so None and every enum value below Floor stay null in Lookup.
			// Lookup is sized by WorldMapTileType.Length.
			for (WorldMapTileType worldMapTileType = WorldMapTileType.Floor; worldMapTileType < WorldMapTileType.Length; worldMapTileType++)
			{
				WorldMapTileTypeData worldMapTileTypeData = new WorldMapTileTypeData(worldMapTileType);
				Lookup[(int)worldMapTileType] = worldMapTileTypeData;
				// Only types with a real set are grouped, and each slot's list is created the
				// first time a type of that set appears.
				if (worldMapTileTypeData.FlavorObjectSet != FlavorObjectSet.Length)
				{
					if (FlavorObjectsBySet[(int)worldMapTileTypeData.FlavorObjectSet] == null)
					{
						FlavorObjectsBySet[(int)worldMapTileTypeData.FlavorObjectSet] = new List<WorldMapTileTypeData>();
					}
					FlavorObjectsBySet[(int)worldMapTileTypeData.FlavorObjectSet].Add(worldMapTileTypeData);
				}
			}
			// The second pass flags every type named in another type's
			// InvincibleAsLongAsAnyOfTheseExist list. A type named more than once is simply set to
			// true again.
			for (WorldMapTileType worldMapTileType = WorldMapTileType.Floor; worldMapTileType < WorldMapTileType.Length; worldMapTileType++)
			{
				WorldMapTileTypeData worldMapTileTypeData = Lookup[(int)worldMapTileType];
				for (int i = 0; i < worldMapTileTypeData.InvincibleAsLongAsAnyOfTheseExist.Count; i++)
				{
					WorldMapTileTypeData worldMapTileTypeData2 = Lookup[(int)worldMapTileTypeData.InvincibleAsLongAsAnyOfTheseExist[i]];
					worldMapTileTypeData2.ProvidesInvincibilityToSomeKindOfTile = true;
				}
			}
		}
	}

	/// <summary>
	/// Walks the type data of each on-death effect profile first, then asks ObjectImage to load if
	/// it still needs to. It returns quietly when either one is null.
	/// </summary>
	public void PreloadAllImages()
	{
		if (OnDeathNonSimEffectSpawningProfiles != null)
		{
			for (int i = 0; i < OnDeathNonSimEffectSpawningProfiles.Count; i++)
			{
				OnDeathNonSimEffectSpawningProfiles[i].TypeData.PreloadAllImages();
			}
		}
		if (ObjectImage != null)
		{
			ObjectImage.CheckIfNeedsToLoad();
		}
	}

	/// <summary>
	/// Shares the pattern's list object rather than building a new one. If
	/// ParticlePatternData.Lookup holds null for the pattern, the field keeps its previous value,
	/// which is null from the defaults.
	/// </summary>
	private void AddNonSimEffectSpawningProfileListsFromParticlePattern(ParticlePattern Pattern)
	{
		ParticlePatternData particlePatternData = ParticlePatternData.Lookup[(int)Pattern];
		if (particlePatternData != null)
		{
			OnDeathNonSimEffectSpawningProfiles = particlePatternData.OnDeathNonSimEffectSpawningProfiles;
		}
	}

	/// <summary>
	/// Returns tile level times base damage times powerMultiplier, rounded to an int, with the base
	/// multiplied by 10 in Overdrive missions unless CannotBeAttackBoosted is set. For example, a
	/// mine (50) at level 2 with multiplier 1 gives 100, or 1000 in Overdrive, and electric floor
	/// (5) at level 2 with multiplier 1.5 gives 15 in either mission. A type left at -1, at level 3
	/// with multiplier 1, gives -3.
	/// </summary>
	public int GetEffectiveAttackPower(float powerMultiplier)
	{
		// The level comes from WorldMapTile's static method, not from any tile instance.
		int tileLevel = WorldMapTile.GetTileLevel();
		float damage = DamagesEntityByAmountWhenAnyUnitStandsOnIt;
		if (!CannotBeAttackBoosted)
		{
			// Looks up the node the current mission came from. If no node is found, the boost is
			// skipped.
			CityMapNode cityMapNode = World.Instance.FindCityMapNodeByID(World.Instance.MissionFromCityMapNodeID);
			if (cityMapNode != null)
			{
				CityMapNodeType type = cityMapNode.TypeData.Type;
				if (type == CityMapNodeType.Overdrive)
				{
					damage *= 10f;
				}
			}
		}
		return Mathf.RoundToInt(tileLevel * damage * powerMultiplier);
	}
}
