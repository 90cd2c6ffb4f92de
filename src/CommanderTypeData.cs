using System;
using System.Collections.Generic;

/// <summary>
/// Defines some static properties for 'CommanderType'.
/// </summary>
public class CommanderTypeData
{
	// Static lookup table.
	public static CommanderTypeData[] Lookup = new CommanderTypeData[ (int) CommanderType.Length ];
	public static readonly List<CommanderTypeData> List = new List<CommanderTypeData>();
	
	// Flags.
	private static bool HasInitialized = false;
	
	// Values.
	public CommanderType Type;
	public String Name;
	public String Description;
	public GameImage Portrait;
	public GameImage PortraitSmall;
	public int CityMapScoutingRangeBeyondDirect = 2;	// The distance the scouting status will extend from the direct links of a controlled chapter site.
	public int CityMapDeploymentRange = 1;				// The distance the deployment status will extend from the direct links of a controlled chapter site.
	public float LootQualityMultiplier = 1.0f;			// Percentage effect on loot that you find in missions.
	public float ExpeditionaryForceMultiplier = 1.0f;		// Percentage effect on the chance to gain an extra expeditionary force member per mission.
	private int StoreUncommonItemCount = 0;
	private int StoreRareItemCount = 5;
	private int StoreEpicItemCount = 7;
	private int StoreLegendaryItemCount = 0;
	public bool GetsBetterVarietyFromStore = false;		// If this is set to true then every time you buy something from the store, it will never give you anything that you've already bought previously.
	public float SellingThingsToStorePriceMultiplier = 0.75f;	// Percentage effect on the price you get for selling or scrapping system modules and other things.
	public bool CanSeeGoalsInMissions = false;
	public int FreeRespawnsPerMission = 0;				// Set this to something greater than zero if you want this commander to have non-standard respawns per mission in the expeditionary force.

	/// <summary>
	/// Creates a new instance for the specified 'CommanderType'.
	/// </summary>
	public CommanderTypeData( CommanderType Type )
	{
		this.Type = Type;
		
		switch ( this.Type )
		{
			case CommanderType.None:
			case CommanderType.Length:
				// Do nothing.
				return;
			case CommanderType.Axis:
				// Raises the defaults by one, to a scouting range of 3 and a deployment range of
				// 2.
				++CityMapScoutingRangeBeyondDirect;
				++CityMapDeploymentRange;
				break;
			case CommanderType.Emma:
				StoreUncommonItemCount = 9;
				StoreRareItemCount = 9;
				StoreEpicItemCount = 9;
				StoreLegendaryItemCount = 9;
				GetsBetterVarietyFromStore = true;
				SellingThingsToStorePriceMultiplier = 1.0f;
				break;
			case CommanderType.Meg:
				// Multiplies the default, giving 1.0 * 1.5 = 1.5.
				LootQualityMultiplier *= 1.5f;
				break;
			case CommanderType.Tuck:
				CanSeeGoalsInMissions = true;
				break;
			case CommanderType.Genji:
				break;
			case CommanderType.Rey:
				FreeRespawnsPerMission = 2;
				break;
			default:
				throw new Exception( "CommanderTypeData.ctor: no switch case defined for CommanderType '" + this.Type + "'!" );
		}
		
		// Keys and image paths are built from the enum name, so renaming a CommanderType also
		// needs matching language keys and portrait files.
		this.Name = Language.Current.GetValue( "Commander_Name_" + this.Type );
		this.Description = Language.Current.GetValue( "Commander_Desc_" + this.Type );
		this.Portrait = Game.Instance.LoadImage( "Portraits/" + this.Type, 256, CompressionType.None, UnityEngine.TextureWrapMode.Clamp );
		this.PortraitSmall = Game.Instance.LoadImage( "Portraits/" + this.Type + "_Small", 64, CompressionType.None, UnityEngine.TextureWrapMode.Clamp );
	}
	
	/// <summary>
	/// Creates all pooled instances.
	/// </summary>
	public static void Initialize()
	{
		if ( HasInitialized )
			return;
		
		// Set before any constructor runs; if one throws, later calls return early with Lookup and
		// List partly filled.
		HasInitialized = true;

		// Starts at Axis, so Lookup[None] stays null and List holds only real commanders, in enum
		// order.
		for ( CommanderType Index = CommanderType.Axis; Index < CommanderType.Length; ++Index )
		{
			Lookup[ (int) Index ] = new CommanderTypeData( Index );
			List.Add( Lookup[ (int) Index ] );
		}
	}

	/// <summary>
	/// Preloads all images referenced by this class.
	/// </summary>
	public void PreloadAllImages()
	{
		// Only the large portrait is checked; PortraitSmall is not touched here.
		if ( this.Portrait != null) this.Portrait.CheckIfNeedsToLoad();
	}
	
	/// <summary>
	/// Returns the maximum possible amount of system modules and other unlockable parts that can be bought from the store.
	/// </summary>
	public int GetMaxNumberOfStoreParts()
	{
		// Defaults give 0 + 5 + 7 + 0 = 12; Emma's counts give 9 * 4 = 36.
		return StoreUncommonItemCount + StoreRareItemCount + StoreEpicItemCount + StoreLegendaryItemCount;
	}
	
	public SystemModuleRarity GetRarityOfNextStoreItem()
	{
		int LegendaryCount = 0;
		int EpicCount = 0;
		int RareCount = 0;
		int UncommonCount = 0;
		
		// Counts only parts in World.Instance.BuyableParts; other rarities fall through the switch
		// uncounted.
		for ( int Index = 0; Index < World.Instance.BuyableParts.Count; ++Index )
		{
			SystemModule SM = World.Instance.BuyableParts[ Index ];
			
			switch ( SM.RarityData.Type )
			{
				case SystemModuleRarity.Uncommon:
					UncommonCount++;
					break;
				case SystemModuleRarity.Rare:
					RareCount++;
					break;
				case SystemModuleRarity.Epic:
					EpicCount++;
					break;
				case SystemModuleRarity.Legendary:
					LegendaryCount++;
					break;
			}
		}
		
		// Rarities are tried from highest to lowest, so each tier fills up to its quota before a
		// lower tier is offered. With default quotas, five Epic buyable parts and none Rare give
		// Epic, then Rare once Epic reaches seven.
		if ( LegendaryCount < this.StoreLegendaryItemCount ) return SystemModuleRarity.Legendary;
		if ( EpicCount < this.StoreEpicItemCount ) return SystemModuleRarity.Epic;
		if ( RareCount < this.StoreRareItemCount ) return SystemModuleRarity.Rare;
		if ( UncommonCount < this.StoreUncommonItemCount ) return SystemModuleRarity.Uncommon;

		// None means every quota is reached; with Emma that happens at 36 parts, with the defaults
		// at 12.
		return SystemModuleRarity.None;
	}
}
