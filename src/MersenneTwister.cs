/*
 * Seeded pseudo-random generator that keeps a 624-word state table in mt and produces tempered
 * 32-bit values from it, regenerating the whole table whenever mti runs past its end. Every public
 * Next, NextFloat and NextDouble overload that draws at all draws through GenerateUInt. So
 * GenerationCount, and the sequence produced from a given seed, depend on the number and order of
 * those calls.
 */
using System;

public class MersenneTwister
{

  /// <summary>
  /// Holds the seed after normalization, not the value passed in.
  /// </summary>
  public int LastSeed = 0;

  /// <summary>
  /// Increments once per GenerateUInt call, whichever public method made it.
  /// </summary>
  public int GenerationCount = 0;

  public MersenneTwister( int seed )
  {
    this.ReinitializeWithSeed( seed );
  }

  /// <summary>
  /// Zero becomes 1 and negatives are negated, so seeds 5 and -5 give the same sequence. Each later
  /// word is the previous word times 69069, kept to 32 bits. The loop leaves mti at 624, so the
  /// first draw regenerates the table.
  /// </summary>
  public void ReinitializeWithSeed( int seed )
  {
    if ( seed == 0 )
      seed = 1;
    else if ( seed < 0 )
      seed = -seed;
    this.LastSeed = seed;
    this.mt[0] = (long) seed & (long) uint.MaxValue;
    this.mti = (short) 1;
    for(; mti < 624; mti++)
      {
        mt[(int)mti] = 69069L * mt[(int)mti - 1] & (long) uint.MaxValue;
      }
  }

  protected long GenerateUInt()
  {
    long upperAndLowerBits;
    if ( mti >= 624 )
    {
        // Words 0 to 226 mix with word i + 397, which still holds its old value. Words 227 to 622
        // mix with word i - 227, already rewritten in this pass, and word 623 wraps to word 0.
        for (short i = 0; i < 227; i++)
        {
          // Takes the top bit of word i and the low 31 bits of the next word; mag01 adds MATRIX_A
          // only when the low bit is set.
          upperAndLowerBits = ( this.mt[(int)i] & (long) int.MinValue | this.mt[(int)i+1] & (long) int.MaxValue);
          this.mt[(int)i] = this.mt[(int)i + 397] ^ upperAndLowerBits >> 1 ^ MersenneTwister.mag01[(int)(upperAndLowerBits & 1L)];
        }
        for (short i = 227; i < 623; i++)
        {  
          upperAndLowerBits = ( this.mt[(int)i] & (long) int.MinValue | this.mt[(int)i+1] & (long) int.MaxValue);
          this.mt[(int)i] = this.mt[(int)i - 227] ^ upperAndLowerBits >> 1 ^ MersenneTwister.mag01[(int)(upperAndLowerBits & 1L)];
        }
        upperAndLowerBits = ( this.mt[623] & (long) int.MinValue | this.mt[0] & (long) int.MaxValue);
        this.mt[623] = this.mt[396] ^ upperAndLowerBits >> 1 ^ MersenneTwister.mag01[(int)(upperAndLowerBits & 1L)];
      this.mti = 0;
    }
    short index;
    this.mti = (short) ((index = this.mti) + 1);
    long word = mt[index];
    // The literals on the S and T steps equal TEMPERING_MASK_B and TEMPERING_MASK_C. Because &
    // binds tighter than ^, each mask applies only to the shifted term, keeping the result within
    // 32 bits.
    long temperedU = word ^ MersenneTwister.TEMPERING_SHIFT_U( word );
    long temperedS = temperedU ^ MersenneTwister.TEMPERING_SHIFT_S( temperedU ) & 2636928640L;
    long temperedT = temperedS ^ MersenneTwister.TEMPERING_SHIFT_T( temperedS ) & 4022730752L;
    long tempered = temperedT ^ MersenneTwister.TEMPERING_SHIFT_L( temperedT );
    ++this.GenerationCount;
    return tempered;
  }

  public int Next()
  {
    return this.Next( int.MaxValue );
  }

  /// <summary>
  /// Reduces the 32-bit value modulo maxValue, giving 0 to maxValue - 1; 0 and 1 return 0 without
  /// drawing, and negatives throw.
  /// </summary>
  public int Next( int maxValue )
  {
    if ( maxValue <= 1 )
    {
      if ( maxValue < 0 )
      {
        throw new ArgumentOutOfRangeException();
      }
      return 0;
    }
    return (int) ( (ulong) GenerateUInt() % (ulong) maxValue);
  }

  /// <summary>
  /// Exclusive upper bound: Next(5, 10) draws Next(5) and adds 5, giving 5 to 9. An empty or
  /// inverted range returns minValue without drawing.
  /// </summary>
  public int Next( int minValue, int maxValue )
  {
    if ( maxValue <= minValue )
    {
      return minValue;
    }
    return this.Next( maxValue - minValue ) + minValue;
  }

  /// <summary>
  /// Inclusive upper bound: NextInclus(1, 6) becomes Next(1, 7), giving 1 to 6;
  /// NextWithInclusiveUpperBound does the same.
  /// </summary>
  public int NextInclus( int minValue, int maxValue )
  {
    return this.Next( minValue, maxValue + 1 );
  }

  public int NextWithInclusiveUpperBound( int minValue, int maxValue )
  {
    return this.Next( minValue, maxValue + 1 );
  }

  public bool NextBool()
  {
    return this.Next( 0, 2 ) == 1;
  }

  public float NextFloat( float MaxValue )
  {
    if ( MaxValue < 0f )
    {
      throw new ArgumentOutOfRangeException();
    }
    // Divides the raw value by BaseFloatDivisor and wraps it modulo MaxValue; a raw 123456789 with
    // MaxValue 100 gives 12345.6789 % 100 = 45.6789.
    return (float) ( GenerateUInt() / (double) BaseFloatDivisor % MaxValue );
  }

  public float NextFloat( float MinValue, float MaxValue )
  {
    if ( MaxValue <= MinValue )
    {
      return MinValue;
    }
    return this.NextFloat( MaxValue - MinValue ) + MinValue;
  }

  public double NextDouble( double MaxValue )
  {
    if ( MaxValue < 0.0 )
    {
      throw new ArgumentOutOfRangeException();
    }
    return (double) ( GenerateUInt() / (double) BaseFloatDivisor % MaxValue );
  }

  public double NextDouble( double MinValue, double MaxValue )
  {
    if ( MaxValue <= MinValue )
    {
      return MinValue;
    }
    return this.NextDouble( MaxValue - MinValue ) + MinValue;
  }

  private const int N = 624;

  private const int M = 397;

  private const long MATRIX_A = 2567483615L;

  private const long UPPER_MASK = 2147483648L;

  private const long LOWER_MASK = 2147483647L;

  private const long TEMPERING_MASK_B = 2636928640L;

  private const long TEMPERING_MASK_C = 4022730752L;

  private const float BaseFloatDivisor = 10000f;

  private readonly long[] mt = new long[624];

  private short mti;

  private static long[] mag01 = new long[] { 0, MATRIX_A };
  private static long TEMPERING_SHIFT_U(long y){
    return y >> 11;
  }
  private static long TEMPERING_SHIFT_S(long y){
    return y << 7;
  }
  private static long TEMPERING_SHIFT_T(long y){
    return y << 15;
  }
  private static long TEMPERING_SHIFT_L(long y){
    return y >> 18;
  }
}
