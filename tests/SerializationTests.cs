/*
 * Three round-trip tests, each writing an object out and reading it back for comparison. A player
 * profile is saved to disk twice and then loaded by name. A module effect is written twice into
 * one text buffer, once with each flag value, and read back in the same order. A mission map is
 * generated from a seeded twister, written, read back, and compared cell by cell.
 */
using System;
using System.Linq;
using Xunit;

public class SerializationTests
{
    [Fact]
    public void ProfileSavedToDiskLoadsBackTheSame()
    {
        Player.Run( "frames 1" );
        // The GUID in "N" form (32 hex digits, no hyphens) gives each run its own profile name, so
        // a file left by an earlier run is never the one loaded.
        string name = "TestProfile_" + Guid.NewGuid().ToString( "N" );
        PlayerProfile profile = PlayerProfile.CreateBrandNew( name );
        profile.TopScore = 77;
        // 1234567890123 is far above int's limit of about 2.1 billion, so this checks that the
        // whole 64-bit value survives the disk round trip.
        profile.TotalGameSecondsPlayed = 1234567890123;
        profile.RedStats.TotalKills = 5;
        profile.BlueStats.TotalDeaths = 3;
        // This identifier holds a comma, a colon, quotes and a newline, so the check at the end
        // shows each of them comes back unchanged.
        profile.UniqueGameIdentifiersWon.Add( "a,b:3,\"c\"\nd" );
        profile.SaveToDisk();
        // The second save after changing TopScore checks that it replaces the first, because the
        // load must see 80, not 77.
        profile.TopScore = 80;
        profile.SaveToDisk();

        PlayerProfile loaded = PlayerProfile.LoadFromDisk( name );
        Assert.Equal( 80, loaded.TopScore );
        Assert.Equal( 1234567890123, loaded.TotalGameSecondsPlayed );
        Assert.Equal( 5, loaded.RedStats.TotalKills );
        Assert.Equal( 3, loaded.BlueStats.TotalDeaths );
        Assert.Equal( new[] { "a,b:3,\"c\"\nd" }, loaded.UniqueGameIdentifiersWon );
        // A name that was never saved loads as null.
        Assert.Null( PlayerProfile.LoadFromDisk( name + "_missing" ) );
    }

    [Fact]
    public void ModuleEffectWrittenToABufferReadsBackEqual()
    {
        Player.Run( "frames 1" );
        ModuleEffect effect = ModuleEffect.Create( ModuleEffectType.IncreaseAttackPower, EntitySystemCategory.Weapon, -0.375f, 7 );
        ZenmevelSerializationBuffer buffer = new ZenmevelSerializationBuffer();
        effect.SerializeTo( buffer, false );
        // The loop below reads both copies back in write order, where i == 1 gives false for the
        // first read and true for the second, matching the two writes.
        effect.SerializeTo( buffer, true );
        ZenmevelDeserializationBuffer input = ZenmevelDeserializationBuffer.Create( buffer.ToString() );
        for ( int i = 0; i < 2; i++ )
        {
            ModuleEffect read = ModuleEffect.DeserializeFrom( input, i == 1, Configuration.GetCurrentWorldVersion() );
            // Same, not Equal: the read effect must point to the very same type-data instance as
            // the original.
            Assert.Same( effect.TypeData, read.TypeData );
            Assert.Equal( EntitySystemCategory.Weapon, read.AppliesOnlyToSystemCategory );
            // -0.375 is -3/8, which a float holds exactly, so exact equality is valid after the
            // round trip.
            Assert.Equal( -0.375f, read.Magnitude );
            Assert.Equal( 7, read.OriginalItemLevelInvestment );
        }
    }

    [Fact]
    public void AMissionMapDefinitionWrittenToABufferReadsBackWithItsTilesAndEntities()
    {
        Player.StartNewWorld();
        CityMapNode node = World.Instance.AllCityMapNodes.First( n => n.TypeData.MissionMapType != MissionMapType.None );
        // Seed 5 makes the generated map repeat from run to run.
        MissionMapDefinition map = MissionMapTypeData.Lookup[(int)node.TypeData.MissionMapType].GenerateMapDefinition( node, new MersenneTwister( 5 ) );
        ZenmevelSerializationBuffer buffer = new ZenmevelSerializationBuffer();
        map.SerializeTo( buffer, true );
        MissionMapDefinition read = MissionMapDefinition.DeserializeFrom( ZenmevelDeserializationBuffer.Create( buffer.ToString() ), true, Configuration.GetCurrentWorldVersion() );
        int entities = 0;
        for ( int y = 0; y < map.GetHeight(); y++ )
            for ( int x = 0; x < map.GetWidth(); x++ )
            {
                MissionMapDefinitionCell cell = map.GetCellAtPoint( x, y ), readCell = read.GetCellAtPoint( x, y );
                Assert.Equal( cell.TileType, readCell.TileType );
                Assert.Equal( cell.EntityType, readCell.EntityType );
                Assert.Equal( cell.ParentTileOffset, readCell.ParentTileOffset );
                if ( cell.EntityType != GameEntityType.None )
                    entities++;
            }
        // This guards against a map with no entities, which would let the entity comparison pass
        // trivially.
        Assert.True( entities > 0 );
    }
}
