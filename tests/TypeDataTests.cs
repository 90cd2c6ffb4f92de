/*
 * Checks that each type-data Lookup table is filled for every value of its enum, and that one
 * module effect's magnitude curve gives the expected values. Each test runs a frame through
 * Player.Run before reading the tables.
 */
using System;
using Xunit;

public class TypeDataTests
{
    /// <summary>
    /// Passes when Lookup has exactly as many slots as the enum's Length value, and each slot from
    /// 1 up holds an entry whose type converts back to its own index, so Lookup[3] must report type
    /// 3.
    /// </summary>
    private static void AssertBuilt<T, E>( T[] Lookup, E Length, Func<T, E> TypeOf ) where E : struct, Enum
    {
        Assert.Equal( Convert.ToInt32( Length ), Lookup.Length );
        // Slot 0 is None; some tables leave it empty.
        for ( int i = 1; i < Lookup.Length; i++ )
        {
            // The message names the element type and the index, so a failure shows which table and
            // slot is empty.
            Assert.True( Lookup[i] != null, typeof( T ).Name + " " + i );
            Assert.Equal( i, Convert.ToInt32( TypeOf( Lookup[i] ) ) );
        }
    }

    [Fact]
    public void EveryTypeDataTableBuildsForAllItsValues()
    {
        Player.Run( "frames 1" );
        AssertBuilt( EntitySystemTypeData.Lookup, EntitySystemType.Length, d => d.Type );
        AssertBuilt( GameEntityTypeData.Lookup, GameEntityType.Length, d => d.Type );
        AssertBuilt( CityMapNodeTypeData.Lookup, CityMapNodeType.Length, d => d.Type );
        AssertBuilt( AbilityTypeData.Lookup, AbilityType.Length, d => d.Type );
        AssertBuilt( ModuleEffectTypeData.Lookup, ModuleEffectType.Length, d => d.Type );
        AssertBuilt( SystemModuleTypeData.Lookup, SystemModuleType.Length, d => d.Type );
        AssertBuilt( CommanderTypeData.Lookup, CommanderType.Length, d => d.Type );
        AssertBuilt( PotionConsequenceTypeData.Lookup, PotionConsequenceType.Length, d => d.Type );
        AssertBuilt( TextInterjectionTypeData.Lookup, TextInterjectionType.Length, d => d.Type );
        AssertBuilt( FloorTypeData.Lookup, FloorType.Length, d => d.Type );
        AssertBuilt( FloorEdgeTypeData.Lookup, FloorEdgeType.Length, d => d.Type );
        AssertBuilt( NonWindowFadeDisplayTypeData.Lookup, NonWindowFadeDisplayType.Length, d => d.Type );
        // These four tables are checked only for null entries after slot 0, not for their length
        // or type order.
        Assert.DoesNotContain( null, WorldMapTileTypeData.Lookup[1..] );
        Assert.DoesNotContain( null, MissionMapTypeData.Lookup[1..] );
        Assert.DoesNotContain( null, GeneralDifficultyData.Lookup[1..] );
        Assert.DoesNotContain( null, CityMapTypeData.Lookup[1..] );
    }

    [Fact]
    public void InterpolatedModuleMagnitudesRiseEvenlyBetweenAnchors()
    {
        Player.Run( "frames 1" );
        ModuleEffectTypeData data = ModuleEffectTypeData.Lookup[(int)ModuleEffectType.IncreaseAreaOfEffect];
        int spent;
        Assert.Equal( 0.25f, data.GetMagnitudeFromSpendingXLevels( 1, out spent ), 3 );
        Assert.Equal( 1, spent );
        Assert.Equal( 0.5f, data.GetMagnitudeFromSpendingXLevels( 13, out spent ), 3 );
        Assert.Equal( 13, spent );
        // Offering 40 levels spends only 25, so the method can spend fewer levels than it is given
        // and reports the actual count through spent.
        Assert.Equal( 0.75f, data.GetMagnitudeFromSpendingXLevels( 40, out spent ), 3 );
        Assert.Equal( 25, spent );
        Assert.Equal( 0f, data.GetMagnitudeFromSpendingXLevels( 0, out spent ) );
    }
}
