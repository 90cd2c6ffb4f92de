using System;

/// <summary>
/// A fixed-point number: a long counting 1/4096ths, so the same sums give the same results on
/// every machine. The NonSim conversions to and from floating point are for display and loading
/// only.
/// </summary>
public struct FInt
{
    private const int SHIFT_AMOUNT = 12;
    private const long ONE_RAW = 1L << SHIFT_AMOUNT;

    public long RawValue;

    /// <summary>The smallest step above zero (1/4096).</summary>
    public static readonly FInt Smallest = FromRaw( 1 );

    public static FInt FromRaw( long RawValue )
    {
        FInt result;
        result.RawValue = RawValue;
        return result;
    }

    /// <summary>
    /// Whole part plus thousandths: FromParts( 0, 400 ) is 0.4 and FromParts( 1, 0 ) is 1.
    /// </summary>
    public static FInt FromParts( int PreDecimal, int PostDecimalThousandths )
    {
        return FromRaw( ( (long)PreDecimal << SHIFT_AMOUNT ) + ( ( (long)PostDecimalThousandths << SHIFT_AMOUNT ) / 1000 ) );
    }

    public static FInt CreateFromDoubleNonSim( double Value )
    {
        return FromRaw( (long)Math.Round( Value * ONE_RAW ) );
    }

    public double ToDoubleNonSim()
    {
        return (double)this.RawValue / ONE_RAW;
    }

    public float ToFloatNonSim()
    {
        return (float)this.RawValue / ONE_RAW;
    }

    public static implicit operator FInt( int Value )
    {
        return FromRaw( (long)Value << SHIFT_AMOUNT );
    }

    public static FInt operator +( FInt One, FInt Other )
    {
        return FromRaw( One.RawValue + Other.RawValue );
    }

    public static FInt operator -( FInt One, FInt Other )
    {
        return FromRaw( One.RawValue - Other.RawValue );
    }

    public static FInt operator *( FInt One, FInt Other )
    {
        return FromRaw( ( One.RawValue * Other.RawValue ) >> SHIFT_AMOUNT );
    }

    public static FInt operator /( FInt One, FInt Other )
    {
        return FromRaw( ( One.RawValue << SHIFT_AMOUNT ) / Other.RawValue );
    }

    public static bool operator ==( FInt One, FInt Other )
    {
        return One.RawValue == Other.RawValue;
    }

    public static bool operator !=( FInt One, FInt Other )
    {
        return One.RawValue != Other.RawValue;
    }

    public static bool operator <( FInt One, FInt Other )
    {
        return One.RawValue < Other.RawValue;
    }

    public static bool operator >( FInt One, FInt Other )
    {
        return One.RawValue > Other.RawValue;
    }

    public override bool Equals( object obj )
    {
        return obj is FInt && ( (FInt)obj ).RawValue == this.RawValue;
    }

    public override int GetHashCode()
    {
        return this.RawValue.GetHashCode();
    }
}
