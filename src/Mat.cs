using System;

/// <summary>
/// Shared maths on points and fixed-point numbers.
/// </summary>
public static class Mat
{
    public static readonly FInt Zero = 0;
    public static readonly FInt One = 1;

    public static int ManhattanDistance( ZenmevelPoint Point1, ZenmevelPoint Point2 )
    {
        return ManhattanDistance( Point1.X, Point1.Y, Point2.X, Point2.Y );
    }

    public static int ManhattanDistance( int X1, int Y1, int X2, int Y2 )
    {
        return Math.Abs( X2 - X1 ) + Math.Abs( Y2 - Y1 );
    }

    /// <summary>Straight-line distance, rounded to the nearest whole number.</summary>
    public static int DistanceBetweenPoints( ZenmevelPoint Point1, ZenmevelPoint Point2 )
    {
        return (int)Math.Round( DistanceBetweenPointsD( Point1, Point2 ) );
    }

    public static double DistanceBetweenPointsD( ZenmevelPoint Point1, ZenmevelPoint Point2 )
    {
        return DistanceBetweenPointsD( Point1.X, Point1.Y, Point2.X, Point2.Y );
    }

    public static double DistanceBetweenPointsD( double X1, double Y1, double X2, double Y2 )
    {
        double dX = X2 - X1;
        double dY = Y2 - Y1;
        return Math.Sqrt( dX * dX + dY * dY );
    }

    /// <summary>
    /// Direction from the first point to the second in degrees: 0 points along +X and 90 along +Y.
    /// </summary>
    public static double AngleBetweenPointsDegreesDouble( ZenmevelPoint Point1, ZenmevelPoint Point2 )
    {
        return AngleBetweenPointsDegreesDouble( Point1.X, Point1.Y, Point2.X, Point2.Y );
    }

    public static double AngleBetweenPointsDegreesDouble( double X1, double Y1, double X2, double Y2 )
    {
        return Math.Atan2( Y2 - Y1, X2 - X1 ) * 180.0 / Math.PI;
    }

    public static double DegreesToRadiansD( double Degrees )
    {
        return Degrees * Math.PI / 180.0;
    }

    /// <summary>
    /// The point Progress of the way from Point1 to Point2 (0 gives Point1, 1 gives Point2),
    /// rounded to whole units.
    /// </summary>
    public static ZenmevelPoint LerpZenmevelPoint( ZenmevelPoint Point1, ZenmevelPoint Point2, float Progress )
    {
        return ZenmevelPoint.Create( (int)Math.Round( Point1.X + ( Point2.X - Point1.X ) * (double)Progress ),
                                     (int)Math.Round( Point1.Y + ( Point2.Y - Point1.Y ) * (double)Progress ) );
    }

    /// <summary>The multiple of Multiple nearest to Value; 59 to a multiple of 40 gives 40, 61 gives 80.</summary>
    public static int RoundToMultiple( int Value, int Multiple )
    {
        return (int)Math.Round( (double)Value / Multiple, MidpointRounding.AwayFromZero ) * Multiple;
    }
}
