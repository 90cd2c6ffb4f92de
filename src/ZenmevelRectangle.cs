using System;
using UnityEngine;

/// <summary>
/// A whole-number rectangle. Right and Bottom are exclusive: X + Width and Y + Height, with Y
/// growing downward.
/// </summary>
public struct ZenmevelRectangle
{
    public int X;
    public int Y;
    public int Width;
    public int Height;

    public static readonly ZenmevelRectangle AllZerosInstance = Create( 0, 0, 0, 0 );
    public static readonly Rect UnityRect_Empty = new Rect( 0, 0, 0, 0 );

    public static ZenmevelRectangle Create( int X, int Y, int Width, int Height )
    {
        ZenmevelRectangle result;
        result.X = X;
        result.Y = Y;
        result.Width = Width;
        result.Height = Height;
        return result;
    }

    public static ZenmevelRectangle FromUnityRect( Rect Rect )
    {
        return Create( Mathf.RoundToInt( Rect.x ), Mathf.RoundToInt( Rect.y ), Mathf.RoundToInt( Rect.width ), Mathf.RoundToInt( Rect.height ) );
    }

    public int Left
    {
        get { return this.X; }
    }

    public int Top
    {
        get { return this.Y; }
    }

    public int Right
    {
        get { return this.X + this.Width; }
    }

    public int Bottom
    {
        get { return this.Y + this.Height; }
    }

    public int CenterX
    {
        get { return this.X + this.Width / 2; }
    }

    public int CenterY
    {
        get { return this.Y + this.Height / 2; }
    }

    public ZenmevelPoint CalculateCenterPoint()
    {
        return ZenmevelPoint.Create( this.CenterX, this.CenterY );
    }

    public bool ContainsPoint( ZenmevelPoint Point )
    {
        return Point.X >= this.X && Point.X < this.Right && Point.Y >= this.Y && Point.Y < this.Bottom;
    }

    public bool IntersectsWith( ZenmevelRectangle Other )
    {
        return this.X < Other.Right && Other.X < this.Right && this.Y < Other.Bottom && Other.Y < this.Bottom;
    }

    /// <summary>The smallest rectangle that holds both this one and Other.</summary>
    public ZenmevelRectangle GetUnionWith( ZenmevelRectangle Other )
    {
        int left = Math.Min( this.X, Other.X );
        int top = Math.Min( this.Y, Other.Y );
        int right = Math.Max( this.Right, Other.Right );
        int bottom = Math.Max( this.Bottom, Other.Bottom );
        return Create( left, top, right - left, bottom - top );
    }

    /// <summary>A copy moved Amount to the left; this rectangle is left unchanged.</summary>
    public ZenmevelRectangle MoveLeft( int Amount )
    {
        return Create( this.X - Amount, this.Y, this.Width, this.Height );
    }

    /// <summary>A copy moved Amount up; this rectangle is left unchanged.</summary>
    public ZenmevelRectangle MoveUp( int Amount )
    {
        return Create( this.X, this.Y - Amount, this.Width, this.Height );
    }
}
