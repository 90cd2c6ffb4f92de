/*
 * Checks that MersenneTwister is a repeatable seeded generator whose ranged draws stay in bounds.
 * The same seed gives the same sequence on two instances and again after ReinitializeWithSeed, and
 * a different seed must differ somewhere within fifty draws.
 */
using Xunit;

public class MersenneTwisterTests
{
    [Fact]
    public void SameSeedGivesSameSequenceAndReseedingRepeatsIt()
    {
        MersenneTwister a = new MersenneTwister( 1234 );
        MersenneTwister b = new MersenneTwister( 1234 );
        int[] first = new int[50];
        for ( int i = 0; i < first.Length; i++ )
        {
            first[i] = a.Next( 0, 1000 );
            Assert.Equal( first[i], b.Next( 0, 1000 ) );
        }
        a.ReinitializeWithSeed( 1234 );
        for ( int i = 0; i < first.Length; i++ )
            Assert.Equal( first[i], a.Next( 0, 1000 ) );
        MersenneTwister other = new MersenneTwister( 4321 );
        bool anyDifferent = false;
        for ( int i = 0; i < first.Length; i++ )
            anyDifferent |= other.Next( 0, 1000 ) != first[i];
        // One differing draw out of fifty is enough, since two seeds can agree on single draws by
        // chance.
        Assert.True( anyDifferent );
    }

    [Fact]
    public void BoundsAreKept()
    {
        MersenneTwister r = new MersenneTwister( 7 );
        for ( int i = 0; i < 2000; i++ )
        {
            int v = r.Next( 3, 6 );
            // Next leaves out its upper bound, so Next(3, 6) gives only 3, 4 or 5, while
            // NextWithInclusiveUpperBound(3, 6) may also give 6.
            Assert.InRange( v, 3, 5 );
            Assert.InRange( r.NextWithInclusiveUpperBound( 3, 6 ), 3, 6 );
            Assert.InRange( r.NextFloat( 2f, 4f ), 2f, 4f );
        }
    }
}
