/*
 * Builds one shared description per potion consequence and grades it into a category from very
 * nice to very mean. Initialize fills the static Lookup array once, indexed by each consequence's
 * integer value, and the constructor's switch chooses the category. Lookup entries stay null until
 * Initialize has run, so callers must call it before reading the table.
 */
using System;

/// <summary>
/// Defines some static properties for 'PotionConsequenceType'.
/// </summary>
public class PotionConsequenceTypeData
{
	// Static lookup table.
	public static PotionConsequenceTypeData[] Lookup = new PotionConsequenceTypeData[ (int) PotionConsequenceType.Length ];
	
	// Flags.
	private static bool HasInitialized = false;
	
	// Values.
	public PotionConsequenceType Type;
	/// <summary>
	/// Stays None for the None and Length values, since their case leaves it untouched.
	/// </summary>
	public PotionConsequenceCategory Category = PotionConsequenceCategory.None;
	
	/// <summary>
	/// Creates a new instance for the specified 'PotionConsequenceType'.
	/// </summary>
	public PotionConsequenceTypeData( PotionConsequenceType Type )
	{
		this.Type = Type;
		
		// Any consequence without a case here reaches the default and throws, so adding a
		// PotionConsequenceType value needs a matching case or Initialize will fail.
		switch ( this.Type )
		{
			case PotionConsequenceType.None:
			case PotionConsequenceType.Length:
				// Do nothing.
				break;
			case PotionConsequenceType.OpenAllDoorsInLevel:
			case PotionConsequenceType.AddLotsOfStealthToExo:
			case PotionConsequenceType.AddLotsOfAttackPowerToExo:
			case PotionConsequenceType.AddLotsOfHealthToExo:
			case PotionConsequenceType.AddLotsOfDamageResistanceToExo:
			case PotionConsequenceType.AddLotsOfAttackRangeToExo:
			case PotionConsequenceType.AddLotsOfSensorRangeToExo:
				this.Category = PotionConsequenceCategory.VeryNice;
				break;
			case PotionConsequenceType.HealExo:
			case PotionConsequenceType.ResupplyExo:
			case PotionConsequenceType.RestoreHackingPointsToExo:
			case PotionConsequenceType.RepairSystemDamageOnExo:
			case PotionConsequenceType.DisableMovementOfBotsInSensorRange:
			case PotionConsequenceType.DisableAttackOfBotsInSensorRange:
			case PotionConsequenceType.DestroyAllTrapsInSensorRange:
			case PotionConsequenceType.BerserkAllBotsInSensorRange:
				this.Category = PotionConsequenceCategory.Nice;
				break;
			case PotionConsequenceType.RemoveAllAmmoFromRandomExoWeapon:
			case PotionConsequenceType.DisableRandomExoSystem:
			case PotionConsequenceType.DrainAllHackingPointsFromExo:
			case PotionConsequenceType.DrainAllStealthPointsFromExo:
			case PotionConsequenceType.AllBotsInSensorRangeGainExtraActionPerTurn:
			case PotionConsequenceType.AllFlavorObjejctsInSensorRangeExplode:
			case PotionConsequenceType.Explode:
				this.Category = PotionConsequenceCategory.Mean;
				break;
			case PotionConsequenceType.MakeAllBotsInSensorRangeInvisible:
			case PotionConsequenceType.KillExo:
			case PotionConsequenceType.AlertAllBotsInLevel:
			case PotionConsequenceType.AddLotsOfAttackPowerToAllBotsInLevel:
			case PotionConsequenceType.AddLotsOfAttackRangeToAllBotsInLevel:
				this.Category = PotionConsequenceCategory.VeryMean;
				break;
			default:
				throw new Exception( "PotionConsequenceTypeData.ctor: no switch case defined for PotionConsequenceType '" + this.Type + "'!" );
		}
	}
	
	/// <summary>
	/// Creates all pooled instances.
	/// </summary>
	public static void Initialize()
	{
		// Repeat calls return at once, so each consequence gets exactly one instance and existing
		// references stay valid.
		if ( HasInitialized )
			return;
		
		HasInitialized = true;

		// Starts at OpenAllDoorsInLevel, so slots with a lower integer value stay null, and stops
		// before Length because the array has exactly Length slots; for example, with Length at 30
		// the last slot filled is index 29.
		for ( PotionConsequenceType Index = PotionConsequenceType.OpenAllDoorsInLevel; Index < PotionConsequenceType.Length; ++Index )
			Lookup[ (int) Index ] = new PotionConsequenceTypeData( Index );
	}

	/// <summary>
	/// Preloads all images referenced by this class.
	/// </summary>
	public void PreloadAllImages()
	{
		// None required.
	}
}
