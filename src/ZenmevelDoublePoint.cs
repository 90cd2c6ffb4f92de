/*
 * Defines a mutable value type holding a pair of double coordinates, with exact field-by-field
 * equality operators, a text form "(X,Y)" and a helper that shifts Y down by half a given height.
 * Equality uses plain double comparison, so a NaN coordinate makes two points unequal.
 */
using System;

public struct ZenmevelDoublePoint
{
    public double X;
    public double Y;

    public static ZenmevelDoublePoint ZeroZeroPoint = Create(0, 0);

    public static ZenmevelDoublePoint Create(double X, double Y)
    {
        ZenmevelDoublePoint rez;
        rez.X = X;
        rez.Y = Y;

        return rez;
    }
    public override bool Equals(Object obj)
    {
        if (obj == null || !(obj is ZenmevelDoublePoint))
            return false;

        ZenmevelDoublePoint other = (ZenmevelDoublePoint)obj;

        return (X == other.X &&
                Y == other.Y);
    }
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
    public static bool operator ==(ZenmevelDoublePoint one, ZenmevelDoublePoint other)
    {
        return (one.X == other.X &&
                one.Y == other.Y);
    }
    public static bool operator !=(ZenmevelDoublePoint one, ZenmevelDoublePoint other)
    {
        return (one.X != other.X ||
                one.Y != other.Y);
    }

    /// <summary>
    /// Adds HeightToCenterOn &gt;&gt; 1 to Y and returns a copy. A height of 64 adds 32, and a
    /// height of 7 adds 3 because the shift rounds down.
    /// </summary>
    public ZenmevelDoublePoint CalculateCenterOfMass(int HeightToCenterOn)
    {
        Y += HeightToCenterOn >> 1;

        return this;
    }

    public override string ToString()
    {
        return "(" + X.ToString() + "," + Y.ToString() + ")";
    }
}
