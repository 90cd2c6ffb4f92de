/// <summary>
/// Digs a winding map of rooms and corridors into a Width x Height grid. gameMap is indexed
/// [x, y]: 0 is wall, 1 is floor and 2 is a door between a room and what it was dug from.
/// </summary>
public class RoguelikeMapper2
{
    public int[,] gameMap;
    public int Width = 0;
    public int Height = 0;
    /// <summary>
    /// Largest room side, in cells.
    /// </summary>
    public int MaxRoom = 10;
    /// <summary>
    /// Longest corridor, in cells.
    /// </summary>
    public int MaxCorridorLength = 10;
    /// <summary>
    /// How many times a new room or corridor is tried against the map; twice the cell count by
    /// default.
    /// </summary>
    public int Attempts = 0;

    private static readonly int[] dirX = { 0, 1, 0, -1 };
    private static readonly int[] dirY = { -1, 0, 1, 0 };

    public RoguelikeMapper2( int Width, int Height )
    {
        this.Width = Width;
        this.Height = Height;
        this.gameMap = new int[Width, Height];
        this.Attempts = Width * Height * 2;
    }

    public void build( MersenneTwister Random )
    {
        for ( int x = 0; x < this.Width; x++ )
            for ( int y = 0; y < this.Height; y++ )
                this.gameMap[x, y] = 0;

        // The first room sits in the middle; everything else grows out of it.
        int firstWidth = Random.NextWithInclusiveUpperBound( 3, System.Math.Max( 3, this.MaxRoom ) );
        int firstHeight = Random.NextWithInclusiveUpperBound( 3, System.Math.Max( 3, this.MaxRoom ) );
        int firstX = ( this.Width - firstWidth ) / 2;
        int firstY = ( this.Height - firstHeight ) / 2;
        if ( !this.TryDig( firstX, firstY, firstWidth, firstHeight ) )
            return;

        for ( int attempt = 0; attempt < this.Attempts; attempt++ )
        {
            // A wall cell next to floor, looking away from that floor.
            int x = Random.Next( 1, this.Width - 1 );
            int y = Random.Next( 1, this.Height - 1 );
            if ( this.gameMap[x, y] != 0 )
                continue;
            int dir = Random.Next( 0, 4 );
            int backX = x - dirX[dir];
            int backY = y - dirY[dir];
            if ( this.gameMap[backX, backY] != 1 )
                continue;

            if ( Random.NextBool() )
            {
                // A corridor runs straight on from the opening.
                int length = Random.NextWithInclusiveUpperBound( 2, System.Math.Max( 2, this.MaxCorridorLength ) );
                int left = dirX[dir] < 0 ? x - length + 1 : x;
                int top = dirY[dir] < 0 ? y - length + 1 : y;
                int w = dirX[dir] != 0 ? length : 1;
                int h = dirY[dir] != 0 ? length : 1;
                if ( this.IsSolid( left, top, w, h, x, y ) )
                    this.TryDig( left, top, w, h );
            }
            else
            {
                // A room opens beyond a door in the wall cell.
                int w = Random.NextWithInclusiveUpperBound( 3, System.Math.Max( 3, this.MaxRoom ) );
                int h = Random.NextWithInclusiveUpperBound( 3, System.Math.Max( 3, this.MaxRoom ) );
                int left, top;
                if ( dirX[dir] != 0 )
                {
                    left = dirX[dir] > 0 ? x + 1 : x - w;
                    top = y - Random.Next( 0, h );
                }
                else
                {
                    top = dirY[dir] > 0 ? y + 1 : y - h;
                    left = x - Random.Next( 0, w );
                }
                if ( this.IsSolid( left, top, w, h, x, y ) && this.TryDig( left, top, w, h ) )
                    this.gameMap[x, y] = 2;
            }
        }
    }

    /// <summary>
    /// True when the area and the ring of cells around it are wall and inside the map's outer
    /// border. Cells right around the opening at (OpeningX, OpeningY) may be floor, since that is
    /// where it joins.
    /// </summary>
    private bool IsSolid( int Left, int Top, int W, int H, int OpeningX, int OpeningY )
    {
        if ( Left < 1 || Top < 1 || Left + W > this.Width - 1 || Top + H > this.Height - 1 )
            return false;
        for ( int x = Left - 1; x <= Left + W; x++ )
        {
            for ( int y = Top - 1; y <= Top + H; y++ )
            {
                if ( System.Math.Abs( x - OpeningX ) <= 1 && System.Math.Abs( y - OpeningY ) <= 1
                     && ( x < Left || x >= Left + W || y < Top || y >= Top + H || ( x == OpeningX && y == OpeningY ) ) )
                    continue;
                if ( this.gameMap[x, y] != 0 )
                    return false;
            }
        }
        return true;
    }

    private bool TryDig( int Left, int Top, int W, int H )
    {
        if ( Left < 1 || Top < 1 || Left + W > this.Width - 1 || Top + H > this.Height - 1 )
            return false;
        for ( int x = Left; x < Left + W; x++ )
            for ( int y = Top; y < Top + H; y++ )
                this.gameMap[x, y] = 1;
        return true;
    }
}
