using System;

public static class ZenmevelUtility
{
    /// <summary>
    /// The lowest value defined in the enum T after its None marker, so a loop can run from
    /// GetMinValue to GetMaxValue over the entries that the enum's lookup tables fill.
    /// </summary>
    public static T GetMinValue<T>() where T : struct
    {
        Array values = Enum.GetValues( typeof( T ) );
        T result = (T)values.GetValue( values.Length - 1 );
        for ( int i = 0; i < values.Length; i++ )
        {
            if ( values.GetValue( i ).ToString() == "None" || values.GetValue( i ).ToString() == "Invalid" )
                continue;
            if ( Convert.ToInt64( values.GetValue( i ) ) < Convert.ToInt64( result ) )
                result = (T)values.GetValue( i );
        }
        return result;
    }

    /// <summary>
    /// The highest value defined in the enum T, leaving out a Length count marker, so the value
    /// still indexes the lookup tables sized by Length.
    /// </summary>
    public static T GetMaxValue<T>() where T : struct
    {
        Array values = Enum.GetValues( typeof( T ) );
        T result = (T)values.GetValue( 0 );
        for ( int i = 1; i < values.Length; i++ )
        {
            if ( values.GetValue( i ).ToString() == "Length" )
                continue;
            if ( Convert.ToInt64( values.GetValue( i ) ) > Convert.ToInt64( result ) )
                result = (T)values.GetValue( i );
        }
        return result;
    }
}
