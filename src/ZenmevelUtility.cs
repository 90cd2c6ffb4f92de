using System;

public static class ZenmevelUtility
{
    /// <summary>
    /// The lowest value defined in the enum T, so a loop can run from GetMinValue to GetMaxValue.
    /// </summary>
    public static T GetMinValue<T>() where T : struct
    {
        Array values = Enum.GetValues( typeof( T ) );
        T result = (T)values.GetValue( 0 );
        for ( int i = 1; i < values.Length; i++ )
        {
            if ( Convert.ToInt64( values.GetValue( i ) ) < Convert.ToInt64( result ) )
                result = (T)values.GetValue( i );
        }
        return result;
    }

    /// <summary>
    /// The highest value defined in the enum T (for enums that end in a Length or Next marker, that
    /// marker).
    /// </summary>
    public static T GetMaxValue<T>() where T : struct
    {
        Array values = Enum.GetValues( typeof( T ) );
        T result = (T)values.GetValue( 0 );
        for ( int i = 1; i < values.Length; i++ )
        {
            if ( Convert.ToInt64( values.GetValue( i ) ) > Convert.ToInt64( result ) )
                result = (T)values.GetValue( i );
        }
        return result;
    }
}
