/*
 * Models one equippable module item: its type, rarity, optional prefix and suffix, level, power
 * balance and effects, along with the static lookup tables for rarities and prefix/suffix types.
 * Modules are created on the server with a new ID from World, or rebuilt from a buffer by reading
 * fields in exactly the order SerializeTo writes them, with newer fields gated on the world
 * version. Each module owns two mutable data objects, one official and one for the AI, and a bool
 * passed through the power and stat methods chooses between them. Rarity and prefix/suffix data
 * are read by index from static Lookup arrays, so their Initialize methods must run before modules
 * are loaded or displayed.
 */
using System;
using System.Collections.Generic;

using UnityEngine;



/// <summary>
/// One module instance, identified by PrimaryKeyID. The constructor is private, so every instance
/// comes from CreateNewOnServerOnly, CreateNewWithExistingID, DeserializeFrom or GetDeepCopyFor.
/// </summary>
public class SystemModule
{
    #region variables
    /// <summary>
    /// The -1 default is always overwritten by the constructor. DeserializeFrom raises World's
    /// GlobalLastSystemModulePrimaryKeyID to at least this value.
    /// </summary>
    public readonly int PrimaryKeyID = -1;
    /// <summary>
    /// Resolved in the constructor by indexing SystemModuleTypeData.Lookup with the type enum's
    /// integer value.
    /// </summary>
    public SystemModuleTypeData TypeData = null;
    /// <summary>
    /// Returned by GetMutable(false), and the source that CopyAllMutableFromOfficialToForAI copies
    /// from.
    /// </summary>
    private AIMutableModuleData MutableOfficial = null;
    private AIMutableModuleData MutableAI = null;//AI gets its own mutable, so it has no way to do the whole dirty-tracking/optimization thing
    //required below here
    public readonly List<ModuleEffect> Effects = new List<ModuleEffect>();
    /// <summary>
    /// Positive values mean the module generates power and negative values mean it consumes power.
    /// At zero, both GetEffectivePowerGeneration and GetEffectivePowerConsumption return 0.
    /// </summary>
    public int PowerBalanceImpact = 0;
    /// <summary>
    /// Compounds the base cost by 8% per level and, from 1 to 3999, appears as a numeral in the
    /// display name.
    /// </summary>
    public int BaseItemLevel = 0;
    /// <summary>
    /// SerializeTo writes None when this is null. CalculateCurrencyCost, CompareTo and
    /// GetDisplayName with color read its members directly, so it must be set before they are
    /// called.
    /// </summary>
    public SystemModuleRarityData RarityData = null;
    /// <summary>
    /// Null means no prefix. Deprecated prefix types are turned into null on load.
    /// </summary>
    public ModulePrefixOrSuffixTypeData PrefixData = null;
    public ModulePrefixOrSuffixTypeData SuffixData = null;
    /// <summary>
    /// The last multiplier applied in CalculateCurrencyCost. It stays 1 for saves older than
    /// FluctatingEconomies because DeserializeFrom reads it only for newer versions.
    /// </summary>
    public float PriceFluctuationMultiplier = 1f;
    public bool IsOnLayaway = false;
    /// <summary>
    /// Read from saves only at or after the IsNewModules version, so it stays false for older
    /// saves.
    /// </summary>
    public bool IsNew = false;
    //used only at runtime
    private EntitySystem ParentSystem = null;
    /// <summary>
    /// Neither serialized nor copied by GetDeepCopyFor, so every new instance starts at -1.
    /// </summary>
    public int LastSortIndex = -1;

    #endregion

    #region Construction 

    /// <summary>
    /// TypeData must be set before PreloadAllImages, which calls into it. The two mutable objects
    /// each get a back-reference to this module. Cost, rarity, affixes and effects are left at
    /// defaults for the caller to fill.
    /// </summary>
    private SystemModule( int PrimaryKeyID, SystemModuleType Type, EntitySystem ParentSystem )
    {
        this.PrimaryKeyID = PrimaryKeyID;
        TypeData = SystemModuleTypeData.Lookup[(int)Type];
        MutableOfficial = new AIMutableModuleData( this, false );
        MutableAI = new AIMutableModuleData( this, true );//given its own for effeciency, I think
        SetParentSystem( ParentSystem );
        PreloadAllImages();
    }

    /// <summary>
    /// Server Only
    /// </summary>
    public static SystemModule CreateNewOnServerOnly( SystemModuleType Type, EntitySystem ParentSystem )
    {
        // Guards ID allocation so that only a server or single-player process draws a new primary
        // key from World.
        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient ) throw new Exception( "CreateNewOnServerOnly called on client!" );

        // Draws a new primary key from World and then goes through the same path as a
        // caller-supplied ID.
        SystemModule ToReturn = CreateNewWithExistingID( World.Instance.GetNextSystemModulePrimaryKeyID(), Type, ParentSystem );
        return ToReturn;
        //note: cost etc are intentionally not set here, and need to be set externally at the various spawn points
    }
    /// <summary>
    /// Used by Server Only
    /// </summary>
    public static SystemModule CreateNewWithExistingID( int ID, SystemModuleType Type, EntitySystem ParentSystem )
    {
        // Construction alone sets only the ID, type, parent and mutable objects. Every other field
        // keeps its default until the caller fills it.
        SystemModule ToReturn = new SystemModule( ID, Type, ParentSystem );

        ToReturn.CreateNewPostProcessing();

        return ToReturn;
    }

    private void CreateNewPostProcessing()
    {
    }

    #endregion

    #region serialization
    /// <summary>
    /// The write order is a contract with DeserializeFrom. Type and ID come first because the
    /// reader needs them to construct the module before reading anything else. Enums are written as
    /// ints, and a null rarity, prefix or suffix is written as None. IsForSendingOverNetwork is
    /// only passed on to the effects.
    /// </summary>
    public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
    {
        Buffer.AddItem( (int)TypeData.Type )
        .AddItem( PrimaryKeyID )
        .AddItem( PowerBalanceImpact )
        .AddItem( BaseItemLevel )
        .AddItem( (int)( this.RarityData == null ? SystemModuleRarity.None : this.RarityData.Type ) )
        .AddItem( (int)( this.PrefixData == null ? ModulePrefixOrSuffixType.None : this.PrefixData.Type ) )
        .AddItem( (int)( this.SuffixData == null ? ModulePrefixOrSuffixType.None : this.SuffixData.Type ) )
        .AddItem( this.IsOnLayaway )
        //new as of WorldSerializationVersion.FluctatingEconomies
        .AddItem( this.PriceFluctuationMultiplier )
        .AddItem( this.IsNew );

        // The count is written before the effects so that DeserializeFrom knows how many effect
        // records to read.
        Buffer.AddItem( this.Effects.Count );
        for ( int i = 0; i < this.Effects.Count; i++ )
            this.Effects[ i ].SerializeTo( Buffer, IsForSendingOverNetwork );

    }
    /// <summary>
    /// Reads fields back in SerializeTo order, skipping the price multiplier and IsNew for saves
    /// older than the versions that added them. Deprecated prefixes, suffixes and effects are still
    /// read, so the buffer position stays aligned, but they are then discarded.
    /// </summary>
    public static SystemModule DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion , EntitySystem ParentSystem )
    {
        SystemModuleType Type = (SystemModuleType)InputBuffer.ReadInt32();
        int ID = InputBuffer.ReadInt32();

        SystemModule ToReturn = new SystemModule( ID, Type, ParentSystem );
        ToReturn.PowerBalanceImpact = InputBuffer.ReadInt32();
        ToReturn.BaseItemLevel = InputBuffer.ReadInt32();
        // Indexes the table built by SystemModuleRarityData.Initialize, which must already have
        // run for this to return data.
        ToReturn.RarityData = SystemModuleRarityData.Lookup[ InputBuffer.ReadInt32() ];
        ToReturn.PrefixData = ModulePrefixOrSuffixTypeData.Lookup[ InputBuffer.ReadInt32() ];
        if ( ToReturn.PrefixData != null && ToReturn.PrefixData.IsDeprecated ) ToReturn.PrefixData = null;//if the actual type is deprecated, then get rid of it and bail.  This will be deprecated in prefix 1.3, and is only done at present to handle the loss of "strong" computers
        ToReturn.SuffixData = ModulePrefixOrSuffixTypeData.Lookup[ InputBuffer.ReadInt32() ];
        if ( ToReturn.SuffixData != null && ToReturn.SuffixData.IsDeprecated ) ToReturn.SuffixData = null;//if the actual type is deprecated, then get rid of it and bail.  This will be deprecated in prefix 1.3, and is only done at present to handle the loss of "strong" computers
        ToReturn.IsOnLayaway = InputBuffer.ReadBool();
        // Reads as "version is at or after FluctatingEconomies". Older saves never wrote this
        // float, so reading it would shift every later field.
        if ( !( DeserializingWorldVersion < WorldSerializationVersion.FluctatingEconomies ) )
        {
            ToReturn.PriceFluctuationMultiplier = InputBuffer.ReadFloat();
        }
        if ( !( DeserializingWorldVersion < WorldSerializationVersion.IsNewModules ) )
        {
            ToReturn.IsNew = InputBuffer.ReadBool();
        }

        // An effect count of 0 leaves Effects empty.
        int Count = InputBuffer.ReadInt32();
        for ( int i = 0; i < Count; i++ )
        {
            // Each effect is read in full even when it will be dropped, because skipping the read
            // would misalign every later field.
            ModuleEffect Effect = ModuleEffect.DeserializeFrom( InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion );
            if ( Effect.TypeData.IsDeprecated ) continue;
            ToReturn.Effects.Add( Effect );
        }

        // Keeps the global counter at or above every loaded module's ID. For example, loading ID
        // 57 while the counter is 40 sets the counter to 57.
        if ( ToReturn.PrimaryKeyID > World.Instance.GlobalLastSystemModulePrimaryKeyID )
            World.Instance.GlobalLastSystemModulePrimaryKeyID = ToReturn.PrimaryKeyID; // Set highest value

        return ToReturn;
    }
    #endregion

    #region images

    public void PreloadAllImages()
    {
        TypeData.PreloadAllImages();
    }

    #endregion

    #region runtime methods


    /// <summary>
    /// The AI copy and the official copy are separate objects, so AI calculations using true do not
    /// touch the official values.
    /// </summary>
    public AIMutableModuleData GetMutable( bool IsForAI )
    {
        if ( IsForAI ) return MutableAI;
        return MutableOfficial;
    }
    /// <summary>
    /// Runs the official object's CopyTo with the AI object as the destination.
    /// </summary>
    public void CopyAllMutableFromOfficialToForAI()
    {
        MutableOfficial.CopyTo( MutableAI );
    }

    /// <summary>
    /// Returns a nearly-complete deep-copy of this module, in preparation for being sold or purchased.  Note that the PrimaryKeyID will carry over; if you need a new one, you should call this.GetNextSystemModulePrimaryKeyID() after you have changed it to a new module type
    /// </summary>
    /// <returns></returns>
    public SystemModule GetDeepCopyFor ( EntitySystem ParentSystem )
    {
        // Keeps the same PrimaryKeyID, so the copy and the original tie in CompareTo. The
        // constructor gives the copy new mutable objects rather than copying the source's, and
        // sets ParentSystem to the argument. Rarity, prefix and suffix are shared references to
        // the static table entries, while effects are deep-copied one by one.
        SystemModule ToReturn = new SystemModule( this.PrimaryKeyID, TypeData.Type, ParentSystem );
        ToReturn.BaseItemLevel = this.BaseItemLevel;
        ToReturn.RarityData = this.RarityData;
        ToReturn.PrefixData = this.PrefixData;
        ToReturn.SuffixData = this.SuffixData;
        ToReturn.IsOnLayaway = this.IsOnLayaway;
        ToReturn.IsNew = this.IsNew;

        ToReturn.PowerBalanceImpact = this.PowerBalanceImpact;
        ToReturn.PriceFluctuationMultiplier = this.PriceFluctuationMultiplier;
        for ( int i = 0; i < this.Effects.Count; i++ )
        {
            ModuleEffect Effect = this.Effects[ i ];
            // Null entries in Effects are skipped, so the copy can have fewer effects than the
            // source.
            if ( Effect == null ) continue;
            ToReturn.Effects.Add( Effect.GetDeepCopy() );
        }
        return ToReturn;
    }
    public void SetParentSystem( EntitySystem System )
    {
        ParentSystem = System;
    }
    public EntitySystem GetParentSystem()
    {
        return ParentSystem;
    }

    /// <summary>
    /// Only slot 0 of the system type is checked, so ModuleSlots must have at least one entry. Any
    /// shared flag bit is enough. For example, a slot mask of 0b0101 and a module category of
    /// 0b0100 give a nonzero AND, so the result is true.
    /// </summary>
    public bool GetIsEligibleToGoIn( EntitySystem System )
    {
        SystemModuleSlot Slot = System.TypeData.ModuleSlots[ 0 ];

        if ( ( Slot.EligibleModuleCategories & this.TypeData.Category ) == 0 ) return false;

        return true;
    }
    #endregion

    #region descriptive methods

    /// <summary>
    /// Worked example: at level 3, 1400 × 1.08³ ≈ 1763.60. At Common rarity (1/32) that becomes
    /// about 55.11. With the store and fluctuation multipliers both at 1, it rounds to 55.
    /// </summary>
    public int CalculateCurrencyCost( bool IsForSellingToStore )
    {
        float BaseCost = 1400.0f;
        // The loop runs BaseItemLevel times, so a level of 0 or below leaves the base at 1400.
        for ( int i = 0; i < this.BaseItemLevel; i++ ) BaseCost *= 1.08f;
        BaseCost *= this.RarityData.CostMultiplier;

        //You get more for selling than you pay, otherwise the player could prices exploit by moving them back and forth
        if ( IsForSellingToStore )
            BaseCost *= World.Instance.CommanderData.SellingThingsToStorePriceMultiplier;
        else
            BaseCost *= World.Instance.Difficulty.StorePurchasePriceMultiplier;

        // Applied after the buy or sell multiplier. Because all steps are multiplications, the
        // order does not change the result beyond float rounding.
        BaseCost *= this.PriceFluctuationMultiplier;

        return Mathf.RoundToInt( BaseCost );
    }

    /// <summary>
    /// Turns a negative impact into a positive cost, subtracts the parent system's rounded
    /// ReducesSystemPowerUsage stat, and clamps at 0. For example, an impact of -10 with a
    /// reduction of 3.4 gives 10 − 3 = 7, and with a reduction of 12 gives 0.
    /// </summary>
    public int GetEffectivePowerConsumption( bool IsForAI )
    {
        if ( this.PowerBalanceImpact >= 0 ) return 0;

        int ToReturn = -1 * this.PowerBalanceImpact;
        if ( this.ParentSystem != null )
        {
            ToReturn -= Mathf.RoundToInt( this.ParentSystem.GetMutable( IsForAI ).GetSystemScopeStat( ModuleEffectType.ReducesSystemPowerUsage, 0f ) );
        }

        if ( ToReturn < 0 ) ToReturn = 0;

        return ToReturn;
    }

    /// <summary>
    /// Scales generation by one plus the parent system's summed IncreasePowerGeneration effects.
    /// For example, an impact of 10 with a sum of 0.3 gives 10 + 3 = 13. Without a parent, the raw
    /// impact is returned.
    /// </summary>
    public int GetEffectivePowerGeneration( bool IsForAI )
    {
        if ( this.PowerBalanceImpact <= 0 ) return 0;

        int ToReturn = this.PowerBalanceImpact;
        if ( this.ParentSystem != null )
        {
            ToReturn = Mathf.RoundToInt( ToReturn + ( ToReturn * this.ParentSystem.GetMutable( IsForAI ).GetSumOfAllEffectsOfType( ModuleEffectType.IncreasePowerGeneration ) ) );
        }


        return ToReturn;
    }

    /// <summary>
    /// Each piece is an empty string when it is absent or not requested. The six pieces fill the
    /// localized template in a fixed order: level, prefix, type name, suffix, rarity color, closing
    /// color.
    /// </summary>
    public string GetDisplayName( bool IncludeColor, string ClosingColorString )
    {
        string RarityString = "";
        if ( IncludeColor ) RarityString = this.RarityData.ColorString;

        string LevelString = "";
        // Levels from 1 through 3999 show a Roman numeral mark. A level of 0 or 4000 and above
        // shows none.
        if ( this.BaseItemLevel > 0 && this.BaseItemLevel < 4000 )//4000 is not white magic, it is net random crazybalance testing
            LevelString = string.Format( Language.Current.GetValue( "SystemModuleMarkLevel" ), Configuration.GetRomanNumeralStringForInteger( this.BaseItemLevel ) );

        string PrefixString = "";
        if ( this.PrefixData != null ) PrefixString = this.PrefixData.Name;

        string SuffixString = "";
        if ( this.SuffixData != null ) SuffixString = this.SuffixData.Name;

        string ClosingColorKeepString = "";
        if ( IncludeColor ) ClosingColorKeepString = ClosingColorString;

        string ToReturn = string.Format( Language.Current.GetValue( "SystemModuleDisplayName" ), LevelString, PrefixString, TypeData.Name, SuffixString, RarityString, ClosingColorKeepString );

        // The template places pieces between spaces and square brackets. These replacements remove
        // spaces next to brackets and collapse the double spaces left where an empty piece sat.
        ToReturn = ToReturn.Replace( "] ", "]" );
        ToReturn = ToReturn.Replace( " [", "[" );
        ToReturn = ToReturn.Replace( "  ", " " );

        return ToReturn;
    }

    /// <summary>
    /// Writes an optional name line, then one power line, then one line per effect relevant to the
    /// system category, then an optional description followed by a list of module categories. Power
    /// figures always use the official mutable data (false). NonNameColor is passed to
    /// GetDisplayName as the closing color string.
    /// </summary>
    public void WriteStatsToBuffer( ZenmevelCharacterDoubleBuffer Buffer, bool IncludeNameLine, bool IncludeDescription, bool IncludeColorInName, string NonNameColor, string DescriptionColor, EntitySystemCategory InContextOfSystemCategory, string BufferForNonDescriptionLines )
    {
        // BufferForNonDescriptionLines is added twice before the name, but once before each later
        // stat line.
        if ( IncludeNameLine )
            Buffer.Add( BufferForNonDescriptionLines ).Add( BufferForNonDescriptionLines ).Add( this.GetDisplayName( IncludeColorInName, NonNameColor ) );

        // A zero impact takes the consumed branch, so the module shows a consumption of 0.
        if ( this.PowerBalanceImpact > 0 )
            Buffer.Add( "\n" ).Add( BufferForNonDescriptionLines ).Add( string.Format( Language.Current.GetValue( "ModuleStats_PowerProduced" ), GetEffectivePowerGeneration( false ) ) );
        else
            Buffer.Add( "\n" ).Add( BufferForNonDescriptionLines ).Add( string.Format( Language.Current.GetValue( "ModuleStats_PowerConsumed" ), GetEffectivePowerConsumption( false ) ) );
        // PowerBalanceImpact - affects ship power

        for ( int i = 0; i < this.Effects.Count; i++ )
        {
            ModuleEffect Effect = this.Effects[ i ];

            //if it is a system scope category that is doesn't match tiself, you don't automatically care about this effect
            if ( InContextOfSystemCategory != EntitySystemCategory.None && Effect.AppliesOnlyToSystemCategory != EntitySystemCategory.None && InContextOfSystemCategory != Effect.AppliesOnlyToSystemCategory )
            {
                continue;
            }

            Buffer.Add( "\n" ).Add( BufferForNonDescriptionLines );
            Effect.WriteOneLineDescriptionToBuffer( Buffer, InContextOfSystemCategory );
        }

        if ( IncludeDescription )
        {
            // DescriptionColor is added before the description text and is not closed in this
            // method.
            Buffer.Add( "\n\n" ).Add( DescriptionColor ).Add( this.TypeData.Description );
            Buffer.Add( " " ).Add( Language.Current.GetValue( "CanBePlacedInPrefix" ) );

            bool IsFirst = true;
            // Tests the single-bit flags 1, 2, 4 and so on up to 128, which covers the eight low
            // bits of Category. Each set bit adds that category's localized name, with a comma
            // before every name except the first.
            for ( int Flag = 1; Flag < 256; Flag <<= 1 )
            {
                SystemModuleCategory Category = (SystemModuleCategory)Flag;

                if ( ( this.TypeData.Category & Category ) == 0 )
                    continue;

                if ( IsFirst )
                    IsFirst = false;
                else
                    Buffer.Add( ", " );

                // The localization key is built from the enum name of the single flag.
                Buffer.Add( Language.Current.GetValue( "SystemModuleCategory_Name_" + Category ) );
            }
        }
    }
    /// <summary>
    /// Orders ascending by the rarity's item-level bonus, then by base level, then by ID. For
    /// example, an Uncommon module (bonus 2) sorts before a Rare one (bonus 5) whatever their
    /// levels.
    /// </summary>
    public int CompareTo( SystemModule Other )
    {
        int Compare = this.RarityData.AmountToAddToItemLevel.CompareTo( Other.RarityData.AmountToAddToItemLevel );
        if ( Compare != 0 ) return Compare;

        Compare = this.BaseItemLevel.CompareTo( Other.BaseItemLevel );
        if ( Compare != 0 ) return Compare;

        return this.PrimaryKeyID.CompareTo( Other.PrimaryKeyID );
    }
    #endregion
}

/// <summary>
/// Per-module mutable state. SystemModule's constructor creates two of these, and IsForAI records
/// which role each one fills.
/// </summary>
public class AIMutableModuleData
{
    public SystemModule Module;

    #region sensor range multiplier (derived from various effects

    /// <summary>
    /// Returns the neutral multiplier 1.0 for every module.
    /// </summary>
    public float GetEffectiveSensorRangeMultiplier ()
    {
        float Result = 1.0f;
        return Result;
    }

    #endregion

    public bool IsForAI = false;

    #region constructors
    public AIMutableModuleData( SystemModule Module, bool IsForAI )
    {
        this.Module = Module;
        this.IsForAI = IsForAI;
    }

    public void CopyTo( AIMutableModuleData Dest )
    {
    }

    #endregion
}

/// <summary>
/// A fixed mask of module category flags that a slot accepts. GetIsEligibleToGoIn ANDs it with a
/// module's category.
/// </summary>
public class SystemModuleSlot
{
    public readonly SystemModuleCategory EligibleModuleCategories = SystemModuleCategory.None;

    #region construction

    public SystemModuleSlot( SystemModuleCategory EligibleCategories )
    {
        this.EligibleModuleCategories = EligibleCategories;
    }

    #endregion
}

/// <summary>
/// Built once per enum value by Initialize. The category and strength come from the enum name's
/// ending, and the effect templates come from the switch.
/// </summary>
public class ModulePrefixOrSuffixTypeData
{
    public ModulePrefixOrSuffixType Type;
    public string Name;
    public ModulePrefixOrSuffixCateogry Category = ModulePrefixOrSuffixCateogry.None;
    public readonly List<ModuleEffectTemplate> EffectEntries = new List<ModuleEffectTemplate>();

    /// <summary>
    /// Indexed by the enum's integer value. Initialize fills values from Ammo_Prefix_Minor upward,
    /// so lower slots stay null.
    /// </summary>
    public static ModulePrefixOrSuffixTypeData[] Lookup = new ModulePrefixOrSuffixTypeData[ (int)ModulePrefixOrSuffixType.Length ];
    private static bool HasInitialized = false;

    public bool IsDeprecated = false;
    public ModulePrefixOrSuffixTypeData( ModulePrefixOrSuffixType Type )
    {
        this.Type = Type;

        bool IsThreeEffect = false;

        // A name starting with "Deprecated" returns early, leaving Category None, no entries and
        // Name null. DeserializeFrom replaces such types with null.
        string Local = this.Type.ToString();
        if ( Local.StartsWith( "Deprecated" ) )
        {
            IsDeprecated = true;
            return;//nothing further to do here
        }

        // An ending of Major sets IsThreeEffect, which chooses a portion of 0.5 instead of 0.2. A
        // name matching none of these endings keeps Category None, which is logged after the
        // switch.
        if ( Local.EndsWith( "_Prefix_Minor" ) )
        {
            this.Category = ModulePrefixOrSuffixCateogry.Prefix;
            IsThreeEffect = false;
        }
        else if ( Local.EndsWith( "_Prefix_Major" ) )
        {
            this.Category = ModulePrefixOrSuffixCateogry.Prefix;
            IsThreeEffect = true;
        }
        else if ( Local.EndsWith( "_Suffix_Minor" ) )
        {
            this.Category = ModulePrefixOrSuffixCateogry.Suffix;
            IsThreeEffect = false;
        }
        else if ( Local.EndsWith( "_Suffix_Major" ) )
        {
            this.Category = ModulePrefixOrSuffixCateogry.Suffix;
            IsThreeEffect = true;
        }

        // None and Length return before Name is set. Any non-deprecated value without a case
        // throws.
        switch ( this.Type )
        {
            case ModulePrefixOrSuffixType.None:
            case ModulePrefixOrSuffixType.Length:
                return;

            case ModulePrefixOrSuffixType.Ammo_Prefix_Minor:
            case ModulePrefixOrSuffixType.Ammo_Prefix_Major:
            case ModulePrefixOrSuffixType.Ammo_Suffix_Minor:
            case ModulePrefixOrSuffixType.Ammo_Suffix_Major:
                // For example, Ammo_Prefix_Major adds IncreaseAmmoCapacity with portion 0.5 and a
                // budget multiplier of 1, while Ammo_Suffix_Minor adds the same effect with
                // portion 0.2.
                AddEntry( ModuleEffectType.IncreaseAmmoCapacity, EntitySystemCategory.None, ( IsThreeEffect ? 0.5f : 0.2f ), 1f );
                break;

            case ModulePrefixOrSuffixType.AOE_Prefix_Minor:
            case ModulePrefixOrSuffixType.AOE_Prefix_Major:
            case ModulePrefixOrSuffixType.AOE_Suffix_Minor:
            case ModulePrefixOrSuffixType.AOE_Suffix_Major:
                AddEntry( ModuleEffectType.IncreaseAreaOfEffect, EntitySystemCategory.None, ( IsThreeEffect ? 0.5f : 0.2f ), 1f );
                break;

            case ModulePrefixOrSuffixType.StealthTotal_Prefix_Minor:
            case ModulePrefixOrSuffixType.StealthTotal_Prefix_Major:
            case ModulePrefixOrSuffixType.StealthTotal_Suffix_Minor:
            case ModulePrefixOrSuffixType.StealthTotal_Suffix_Major:
                AddEntry( ModuleEffectType.IncreaseMaxStoredStealthTurns, EntitySystemCategory.None, ( IsThreeEffect ? 0.5f : 0.2f ), 1f );
                break;

            case ModulePrefixOrSuffixType.AttackRange_Prefix_Minor:
            case ModulePrefixOrSuffixType.AttackRange_Prefix_Major:
            case ModulePrefixOrSuffixType.AttackRange_Suffix_Minor:
            case ModulePrefixOrSuffixType.AttackRange_Suffix_Major:
                AddEntry( ModuleEffectType.IncreaseAttackRange, EntitySystemCategory.None, ( IsThreeEffect ? 0.5f : 0.2f ), 1f );
                break;

            case ModulePrefixOrSuffixType.SensorRange_Prefix_Minor:
            case ModulePrefixOrSuffixType.SensorRange_Prefix_Major:
            case ModulePrefixOrSuffixType.SensorRange_Suffix_Minor:
            case ModulePrefixOrSuffixType.SensorRange_Suffix_Major:
                AddEntry( ModuleEffectType.IncreaseSensorRange, EntitySystemCategory.None, ( IsThreeEffect ? 0.5f : 0.2f ), 1f );
                break;

            case ModulePrefixOrSuffixType.MaxHealth_Prefix_Minor:
            case ModulePrefixOrSuffixType.MaxHealth_Prefix_Major:
            case ModulePrefixOrSuffixType.MaxHealth_Suffix_Minor:
            case ModulePrefixOrSuffixType.MaxHealth_Suffix_Major:
                AddEntry( ModuleEffectType.IncreaseMaxHealth, EntitySystemCategory.None, ( IsThreeEffect ? 0.5f : 0.2f ), 1f );
                break;

            case ModulePrefixOrSuffixType.Regen_Prefix_Minor:
            case ModulePrefixOrSuffixType.Regen_Prefix_Major:
            case ModulePrefixOrSuffixType.Regen_Suffix_Minor:
            case ModulePrefixOrSuffixType.Regen_Suffix_Major:
                AddEntry( ModuleEffectType.IncreaseAutohealPerTurn, EntitySystemCategory.None, ( IsThreeEffect ? 0.5f : 0.2f ), 1f );
                break;

            case ModulePrefixOrSuffixType.DamageReduction_Prefix_Minor:
            case ModulePrefixOrSuffixType.DamageReduction_Prefix_Major:
            case ModulePrefixOrSuffixType.DamageReduction_Suffix_Minor:
            case ModulePrefixOrSuffixType.DamageReduction_Suffix_Major:
                AddEntry( ModuleEffectType.IncreaseDamageReduction, EntitySystemCategory.None, ( IsThreeEffect ? 0.5f : 0.2f ), 1f );
                break;

            case ModulePrefixOrSuffixType.AttackPower_Prefix_Minor:
            case ModulePrefixOrSuffixType.AttackPower_Prefix_Major:
            case ModulePrefixOrSuffixType.AttackPower_Suffix_Minor:
            case ModulePrefixOrSuffixType.AttackPower_Suffix_Major:
                AddEntry( ModuleEffectType.IncreaseAttackPower, EntitySystemCategory.None, ( IsThreeEffect ? 0.5f : 0.2f ), 1f );
                break;

            case ModulePrefixOrSuffixType.Hacking_Prefix_Minor:
            case ModulePrefixOrSuffixType.Hacking_Prefix_Major:
            case ModulePrefixOrSuffixType.Hacking_Suffix_Minor:
            case ModulePrefixOrSuffixType.Hacking_Suffix_Major:
                AddEntry( ModuleEffectType.IncreaseMaxHackingPoints, EntitySystemCategory.None, ( IsThreeEffect ? 0.5f : 0.2f ), 1f );
                break;

            case ModulePrefixOrSuffixType.SystemPowerReduction_Prefix_Minor:
            case ModulePrefixOrSuffixType.SystemPowerReduction_Prefix_Major:
            case ModulePrefixOrSuffixType.SystemPowerReduction_Suffix_Minor:
            case ModulePrefixOrSuffixType.SystemPowerReduction_Suffix_Major:
                AddEntry( ModuleEffectType.ReducesSystemPowerUsage, EntitySystemCategory.None, ( IsThreeEffect ? 0.5f : 0.2f ), 1f );
                break;

            case ModulePrefixOrSuffixType.ExoAttackPower_Prefix_Minor:
            case ModulePrefixOrSuffixType.ExoAttackPower_Prefix_Major:
            case ModulePrefixOrSuffixType.ExoAttackPower_Suffix_Minor:
            case ModulePrefixOrSuffixType.ExoAttackPower_Suffix_Major:
                AddEntry( ModuleEffectType.IncreaseAttackPower_ExoWide, EntitySystemCategory.None, ( IsThreeEffect ? 0.5f : 0.2f ), 1f );
                break;

            case ModulePrefixOrSuffixType.ExoShieldStats_Prefix_Minor:
            case ModulePrefixOrSuffixType.ExoShieldStats_Prefix_Major:
            case ModulePrefixOrSuffixType.ExoShieldStats_Suffix_Minor:
            case ModulePrefixOrSuffixType.ExoShieldStats_Suffix_Major:
                AddEntry( ModuleEffectType.IncreaseAllShieldStats_ExoWide, EntitySystemCategory.None, ( IsThreeEffect ? 0.5f : 0.2f ), 1f );
                break;

            case ModulePrefixOrSuffixType.ExoPropulsionStats_Prefix_Minor:
            case ModulePrefixOrSuffixType.ExoPropulsionStats_Prefix_Major:
            case ModulePrefixOrSuffixType.ExoPropulsionStats_Suffix_Minor:
            case ModulePrefixOrSuffixType.ExoPropulsionStats_Suffix_Major:
                AddEntry( ModuleEffectType.IncreaseAllPropulsionStats_ExoWide, EntitySystemCategory.None, ( IsThreeEffect ? 0.5f : 0.2f ), 1f );
                break;

            case ModulePrefixOrSuffixType.ExoComputerStats_Prefix_Minor:
            case ModulePrefixOrSuffixType.ExoComputerStats_Prefix_Major:
            case ModulePrefixOrSuffixType.ExoComputerStats_Suffix_Minor:
            case ModulePrefixOrSuffixType.ExoComputerStats_Suffix_Major:
                AddEntry( ModuleEffectType.IncreaseAllComputerStats_ExoWide, EntitySystemCategory.None, ( IsThreeEffect ? 0.5f : 0.2f ), 1f );
                break;

            case ModulePrefixOrSuffixType.SystemPowerGeneration_Prefix_Minor:
            case ModulePrefixOrSuffixType.SystemPowerGeneration_Prefix_Major:
            case ModulePrefixOrSuffixType.SystemPowerGeneration_Suffix_Minor:
            case ModulePrefixOrSuffixType.SystemPowerGeneration_Suffix_Major:
                AddEntry( ModuleEffectType.IncreasePowerGeneration, EntitySystemCategory.None, ( IsThreeEffect ? 0.5f : 0.2f ), 1f );
                break;

            case ModulePrefixOrSuffixType.TrapAvoidance_Prefix_Minor:
            case ModulePrefixOrSuffixType.TrapAvoidance_Prefix_Major:
            case ModulePrefixOrSuffixType.TrapAvoidance_Suffix_Minor:
            case ModulePrefixOrSuffixType.TrapAvoidance_Suffix_Major:
                AddEntry( ModuleEffectType.IncreaseTrapAvoidanceLevel, EntitySystemCategory.None, ( IsThreeEffect ? 0.5f : 0.2f ), 1f );
                break;

            case ModulePrefixOrSuffixType.Virus_Prefix_Minor:
            case ModulePrefixOrSuffixType.Virus_Prefix_Major:
            case ModulePrefixOrSuffixType.Virus_Suffix_Minor:
            case ModulePrefixOrSuffixType.Virus_Suffix_Major:
                AddEntry( ModuleEffectType.IncreaseVirusLevel, EntitySystemCategory.None, ( IsThreeEffect ? 0.5f : 0.2f ), 1f );
                break;

            case ModulePrefixOrSuffixType.SelfDestruction_Prefix_Minor:
            case ModulePrefixOrSuffixType.SelfDestruction_Prefix_Major:
            case ModulePrefixOrSuffixType.SelfDestruction_Suffix_Minor:
            case ModulePrefixOrSuffixType.SelfDestruction_Suffix_Major:
                AddEntry( ModuleEffectType.IncreaseSelfDestructionLevel, EntitySystemCategory.None, ( IsThreeEffect ? 0.5f : 0.2f ), 1f );
                break;

            case ModulePrefixOrSuffixType.SentryTurrets_Prefix_Minor:
            case ModulePrefixOrSuffixType.SentryTurrets_Prefix_Major:
            case ModulePrefixOrSuffixType.SentryTurrets_Suffix_Minor:
            case ModulePrefixOrSuffixType.SentryTurrets_Suffix_Major:
                AddEntry( ModuleEffectType.IncreaseMaxSentryTurretPoints, EntitySystemCategory.None, ( IsThreeEffect ? 0.5f : 0.2f ), 1f );
                break;

            case ModulePrefixOrSuffixType.Mines_Prefix_Minor:
            case ModulePrefixOrSuffixType.Mines_Prefix_Major:
            case ModulePrefixOrSuffixType.Mines_Suffix_Minor:
            case ModulePrefixOrSuffixType.Mines_Suffix_Major:
                AddEntry( ModuleEffectType.IncreaseMaxMineLayerPoints, EntitySystemCategory.None, ( IsThreeEffect ? 0.5f : 0.2f ), 1f );
                break;

            default:
                throw new Exception( "ModulePrefixOrSuffixTypeData.ctor: no switch case defined for ModulePrefixOrSuffixType '" + this.Type.ToString() + "'!" );
        }

        if ( this.Category == ModulePrefixOrSuffixCateogry.None )
            ZenmevelDebugging.ZenmevelDebugLog( "ModulePrefixOrSuffixTypeData::ctor: Error! suffix or prefix " + this.Type + " does not have a Category set!" );

        //To be as equal as possible, each line on each prefix should count for 0.5f as much as the primary to being EffectivelyThreeEffect
        //which is to say that if two lines are set, then they each count 0.25f (to equal 0.5 when halved by EffectivelyThreeEffect
        //and if only one row, it counts for 0.5f as calculated at the start for typical one-row, or 1.0 for three-row (0.5 * 0.5 + 0.5, or 1.0)
        for ( EntitySystemCategory CurrentSystemCategory = EntitySystemCategory.Weapon; CurrentSystemCategory < EntitySystemCategory.Length; CurrentSystemCategory++ )
        {
            float TotalPortion = 0f;
            for ( int i = 0; i < this.EffectEntries.Count; i++ )
            {
                ModuleEffectTemplate Template = this.EffectEntries[ i ];
                if ( Template.AppliesOnlyToSystemCategory != EntitySystemCategory.None && Template.AppliesOnlyToSystemCategory != CurrentSystemCategory )
                    continue; // not even relevant for this category

                TotalPortion += Template.PortionOfLevelsToSpendOnThis;
            }

            if ( TotalPortion > 0.5f )
                ZenmevelDebugging.ZenmevelDebugLog( "ModulePrefixOrSuffixTypeData::ctor: Warning! suffix or prefix " + this.Type + " has a total portion of " + TotalPortion + " for EntitySystemCategory." + CurrentSystemCategory + ", and it is generally unwise to have that value exceed 0.5f" );
        }

        // Looked up only after validation. The early returns above leave Name null.
        this.Name = Language.Current.GetValue( "ModulePrefixOrSuffix_Name_" + this.Type );
    }

    /// <summary>
    /// Creates the template through ModuleEffectTemplate.Create with the given effect type, portion
    /// and budget multiplier.
    /// </summary>
    private void AddEntry( ModuleEffectType effectType, EntitySystemCategory AppliesOnlyToThisCategory, float portion, float EffectiveBudgetMultiplier )
    {
        this.EffectEntries.Add( ModuleEffectTemplate.Create( effectType, EntitySystemCategory.None, portion, EffectiveBudgetMultiplier ) );
    }

    /// <summary>
    /// Repeated calls do nothing because of HasInitialized.
    /// </summary>
    public static void Initialize()
    {
        if ( HasInitialized ) return;
        HasInitialized = true;
        for ( ModulePrefixOrSuffixType Type = ModulePrefixOrSuffixType.Ammo_Prefix_Minor; Type < ModulePrefixOrSuffixType.Length; Type++ )
            Lookup[ (int)Type ] = new ModulePrefixOrSuffixTypeData( Type );
    }

    public void PreloadAllImages()
    {
    }
}

/// <summary>
/// A fixed per-rarity table of display color, font, drop chances, item-level bonus, affix chances,
/// cost multiplier and frame meshes.
/// </summary>
public class SystemModuleRarityData
{
    public SystemModuleRarity Type;
    public string Name;
    public string ColorString = ColorMath.WhiteString;
    public BitmapFontType FontType = BitmapFontType.SpaceExplorerRarityWhite;
    /// <summary>
    /// Out of 100000. For example, Rare's 2000 is 2% and Legendary's 20 is 0.02%.
    /// </summary>
    public int ChanceOutOfOneHundredThousand = 0;
    /// <summary>
    /// Compared first in SystemModule.CompareTo, so a higher rarity sorts after a lower one.
    /// </summary>
    public int AmountToAddToItemLevel = 0;
    public int ChanceOutOf100OfEitherPrefixOrSuffix = 0;
    public int ChanceOutOf100OfPrefixAndSuffix = 0;
    /// <summary>
    /// Applied to the leveled base cost. Common's 1/32 and Legendary's 1/0.5 (which is 2) make a
    /// Legendary cost 64 times a Common of the same level.
    /// </summary>
    public float CostMultiplier = 0f;

    public Sprite9PartMeshDefinition defNormal = null;
    public Sprite9PartMeshDefinition defHighlighted = null;

    public static SystemModuleRarityData[] Lookup = new SystemModuleRarityData[ (int)SystemModuleRarity.Length ];
    private static bool HasInitialized = false;
    /// <summary>
    /// None and Length return with defaults: CostMultiplier 0 and Name null.
    /// </summary>
    public SystemModuleRarityData( SystemModuleRarity Type )
    {
        this.Type = Type;
        switch ( this.Type )
        {
            case SystemModuleRarity.None:
            case SystemModuleRarity.Length: // Will never occur
                return;

            case SystemModuleRarity.Common:
                this.ColorString = ColorMath.WhiteString;
                this.FontType = BitmapFontType.SpaceExplorerRarityWhite;
                this.ChanceOutOfOneHundredThousand = 100000;
                this.CostMultiplier = 1f / 32f;
                this.defNormal = Game.defCommon;
                this.defHighlighted = Game.defCommonHighlighted;
                break;
            case SystemModuleRarity.Uncommon:
                this.ColorString = ColorMath.RarityGreenString;
                this.FontType = BitmapFontType.SpaceExplorerRarityGreen;
                this.AmountToAddToItemLevel = 2;
                this.ChanceOutOfOneHundredThousand = 20000;
                this.ChanceOutOf100OfEitherPrefixOrSuffix = 100;
                this.ChanceOutOf100OfPrefixAndSuffix = 10;
                this.CostMultiplier = 1f / 16f;
                this.defNormal = Game.defUncommon;
                this.defHighlighted = Game.defUncommonHighlighted;
                break;
            case SystemModuleRarity.Rare:
                this.ColorString = ColorMath.RarityBlueString;
                this.FontType = BitmapFontType.SpaceExplorerRarityBlue;
                this.AmountToAddToItemLevel = 5;
                this.ChanceOutOfOneHundredThousand = 2000;
                this.ChanceOutOf100OfEitherPrefixOrSuffix = 100;
                this.ChanceOutOf100OfPrefixAndSuffix = 30;
                this.CostMultiplier = 1f / 4f;
                this.defNormal = Game.defRare;
                this.defHighlighted = Game.defRareHighlighted;
                break;
            case SystemModuleRarity.Epic:
                this.ColorString = ColorMath.RarityPurpleString;
                this.FontType = BitmapFontType.SpaceExplorerRarityPurple;
                this.AmountToAddToItemLevel = 8;
                this.ChanceOutOfOneHundredThousand = 200;
                this.ChanceOutOf100OfEitherPrefixOrSuffix = 100;
                this.ChanceOutOf100OfPrefixAndSuffix = 50;
                this.CostMultiplier = 1f / 1f;
                this.defNormal = Game.defEpic;
                this.defHighlighted = Game.defEpicHighlighted;
                break;
            case SystemModuleRarity.Legendary:
                this.ColorString = ColorMath.RarityOrangeString;
                this.FontType = BitmapFontType.SpaceExplorerRarityOrange;
                this.AmountToAddToItemLevel = 12;
                this.ChanceOutOfOneHundredThousand = 20;
                this.ChanceOutOf100OfEitherPrefixOrSuffix = 100;
                this.ChanceOutOf100OfPrefixAndSuffix = 70;
                this.CostMultiplier = 1f / 0.5f;
                this.defNormal = Game.defLegendary;
                this.defHighlighted = Game.defLegendaryHighlighted;
                break;

            default:
                throw new Exception( "SystemModuleRarityData.ctor: no switch case defined for SystemModuleRarity '" + this.Type.ToString() + "'!" );
        }
        this.Name = Language.Current.GetValue( "SystemModuleRarity_Name_" + this.Type );
    }

    /// <summary>
    /// Fills entries from Common upward, so slots below Common stay null. Repeated calls do
    /// nothing.
    /// </summary>
    public static void Initialize()
    {
        if ( HasInitialized ) return;
        HasInitialized = true;
        for ( SystemModuleRarity Rarity = SystemModuleRarity.Common; Rarity < SystemModuleRarity.Length; Rarity++ )
            Lookup[ (int)Rarity ] = new SystemModuleRarityData( Rarity );
    }
    public void PreloadAllImages()
    {
    }
}
