/*
 * An integer 2D grid point with value equality, offsetting, direction steps, conversions to other
 * point and vector types, and helpers that build rectangles around one or two points. North lowers
 * Y and South raises it, so Y grows downward.
 */
using UnityEngine;

public struct ZenmevelPoint
{
    public int X;

    public int Y;

    public static readonly ZenmevelPoint ZeroZeroPoint = Create(0, 0);

    public static ZenmevelPoint Create(int X, int Y)
    {
        ZenmevelPoint result = default(ZenmevelPoint);
        result.X = X;
        result.Y = Y;
        return result;
    }

    public override bool Equals(object obj)
    {
        if (obj == null || !(obj is ZenmevelPoint))
        {
            return false;
        }

        ZenmevelPoint zenmevelPoint = (ZenmevelPoint)obj;
        return X == zenmevelPoint.X && Y == zenmevelPoint.Y;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    /// <summary>
    /// Mutates this point; on a copy held elsewhere the change is not seen.
    /// </summary>
    public void Offset(int X, int Y)
    {
        this.X += X;
        this.Y += Y;
    }

    public static bool operator ==(ZenmevelPoint one, ZenmevelPoint other)
    {
        return one.X == other.X && one.Y == other.Y;
    }

    public static bool operator !=(ZenmevelPoint one, ZenmevelPoint other)
    {
        return one.X != other.X || one.Y != other.Y;
    }

    public ZenmevelPoint GetPointInDirection(FourDirection Direction, int Distance)
    {
        // A direction outside the four cases returns the point unchanged.
        ZenmevelPoint result = this;
        switch (Direction)
        {
            case FourDirection.North:
                result.Y -= Distance;
                break;
            case FourDirection.East:
                result.X += Distance;
                break;
            case FourDirection.South:
                result.Y += Distance;
                break;
            case FourDirection.West:
                result.X -= Distance;
                break;
        }

        return result;
    }

    public override string ToString()
    {
        return "(" + X + "," + Y + ")";
    }

    public ZenmevelDoublePoint ToZenmevelDoublePoint()
    {
        ZenmevelDoublePoint result = default(ZenmevelDoublePoint);
        result.X = X;
        result.Y = Y;
        return result;
    }

    public Vector2 ToVector2()
    {
        Vector2 result = default(Vector2);
        result.x = X;
        result.y = Y;
        return result;
    }

    /// <summary>
    /// The int casts truncate toward zero, so (1.9, -1.5) becomes (1, -1).
    /// </summary>
    public static ZenmevelPoint FromUnityVector2(Vector2 UnityVector)
    {
        ZenmevelPoint result = default(ZenmevelPoint);
        result.X = (int)UnityVector.x;
        result.Y = (int)UnityVector.y;
        return result;
    }

    /// <summary>
    /// The offset is (size - 1) / 2, so width 5 at X 10 spans 8 to 12, and an even width 4 spans 9
    /// to 12, leaving the extra column to the right and below.
    /// </summary>
    public ZenmevelRectangle GetRectangleCenteredOnThis(int Width, int Height)
    {
        int offsetX = (Width - 1) / 2;
        int offsetY = (Height - 1) / 2;
        ZenmevelRectangle allZerosInstance = ZenmevelRectangle.AllZerosInstance;
        allZerosInstance.X = X - offsetX;
        allZerosInstance.Y = Y - offsetY;
        allZerosInstance.Width = Width;
        allZerosInstance.Height = Height;
        return allZerosInstance;
    }

    /// <summary>
    /// Bounds are inclusive, so (2,3) and (5,1) give X 2, Y 1, width 4, height 3; one point twice
    /// gives a 1×1 rectangle.
    /// </summary>
    public ZenmevelRectangle GetRectangleEncapsulatingThisAnd(ZenmevelPoint Other)
    {
        int minX = System.Math.Min(X, Other.X);
        int minY = System.Math.Min(Y, Other.Y);
        int maxX = System.Math.Max(X, Other.X);
        int maxY = System.Math.Max(Y, Other.Y);
        return ZenmevelRectangle.Create(minX, minY, maxX - minX + 1, maxY - minY + 1);
    }
}
