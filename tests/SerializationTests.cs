/*
 * Round-trips player profiles through disk and module effects through the serialization buffers,
 * comparing each field read back with what was written. Both tests first run a frame so the game's
 * one-time setup has happened.
 */
using System;
using Xunit;

public class SerializationTests
{
    [Fact]
    public void ProfileSavedToDiskLoadsBackTheSame()
    {
        Player.Run( "frames 1" );
        // A GUID in the name keeps this profile apart from any others on disk.
        string name = "TestProfile_" + Guid.NewGuid().ToString( "N" );
        PlayerProfile profile = PlayerProfile.CreateBrandNew( name );
        profile.TopScore = 77;
        // This value is larger than int.MaxValue, so it must survive as a 64-bit number.
        profile.TotalGameSecondsPlayed = 1234567890123;
        profile.RedStats.TotalKills = 5;
        profile.BlueStats.TotalDeaths = 3;
        // The identifier holds a comma, a colon, quotes and a newline, all of which must come back
        // unchanged.
        profile.UniqueGameIdentifiersWon.Add( "a,b:3,\"c\"\nd" );
        profile.SaveToDisk();
        profile.TopScore = 80;
        // The second save overwrites the first, so 80 is read back rather than 77.
        profile.SaveToDisk();

        PlayerProfile loaded = PlayerProfile.LoadFromDisk( name );
        Assert.Equal( 80, loaded.TopScore );
        Assert.Equal( 1234567890123, loaded.TotalGameSecondsPlayed );
        Assert.Equal( 5, loaded.RedStats.TotalKills );
        Assert.Equal( 3, loaded.BlueStats.TotalDeaths );
        Assert.Equal( new[] { "a,b:3,\"c\"\nd" }, loaded.UniqueGameIdentifiersWon );
        Assert.Null( PlayerProfile.LoadFromDisk( name + "_missing" ) );
    }

    [Fact]
    public void ModuleEffectWrittenToABufferReadsBackEqual()
    {
        Player.Run( "frames 1" );
        ModuleEffect effect = ModuleEffect.Create( ModuleEffectType.IncreaseAttackPower, EntitySystemCategory.Weapon, -0.375f, 7 );
        ZenmevelSerializationBuffer buffer = new ZenmevelSerializationBuffer();
        effect.SerializeTo( buffer, false );
        // The effect is written twice, first with the flag false and then true, and it is read
        // back in that order with the matching flag.
        effect.SerializeTo( buffer, true );
        ZenmevelDeserializationBuffer input = ZenmevelDeserializationBuffer.Create( buffer.ToString() );
        for ( int i = 0; i < 2; i++ )
        {
            ModuleEffect read = ModuleEffect.DeserializeFrom( input, i == 1, Configuration.GetCurrentWorldVersion() );
            Assert.Same( effect.TypeData, read.TypeData );
            Assert.Equal( EntitySystemCategory.Weapon, read.AppliesOnlyToSystemCategory );
            // -0.375 is -3/8, which binary floating point holds exactly, so an exact comparison
            // works.
            Assert.Equal( -0.375f, read.Magnitude );
            Assert.Equal( 7, read.OriginalItemLevelInvestment );
        }
    }
}
