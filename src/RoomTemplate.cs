/*
 * Builds a character grid for a map by tiling rectangular room templates in horizontal bands from
 * top to bottom. For each band, RoguelikeMapper.GenerateCoordinates draws fitting templates until
 * a draw finds none. It then shuffles them, spreads the leftover width as padding and copies each
 * room in, sometimes mirrored. Each band is as tall as its tallest room, and an 'F' border is
 * painted last. RoomTemplate holds the rows and a use budget that placement consumes, and
 * RoomToApply wraps one placement with its padding.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class RoguelikeMapper
{
    /// <summary>
    /// Indexed [row][column] with every row Width long; cells hold '\0' until ClearCodedCoordinates
    /// or GenerateCoordinates runs.
    /// </summary>
    public char[][] CodedCoordinates = null;

    public List<RoomTemplate> OpenRoomTemplates = null;
    public List<RoomTemplate> BlockedRoomTemplates = null;

    public int Width = 0;
    public int Height = 0;
    public int FloorBorderSize = 2;
    /// <summary>
    /// Chance out of 100, tested against MapRandom.Next(0, 100), that a draw in a band takes from
    /// BlockedRoomTemplates instead of OpenRoomTemplates.
    /// </summary>
    public int PercentChanceOfBlockedRoomTemplate = 60;
    public char ClearTo = ' ';


    /// <summary>
    /// The template lists are held by reference. GenerateCoordinates lowers their use counts and
    /// clears their try-hard flags, so another map built from the same templates starts from what
    /// this one left.
    /// </summary>
    public RoguelikeMapper( int Width, int Height, char ClearTo, int FloorBorderSize, 
                            List<RoomTemplate> OpenRoomTemplates, List<RoomTemplate> BlockedRoomTemplates, int PercentChanceOfBlockedRoomTemplate )
    {
        this.Width = Width;
        this.Height = Height;
        this.OpenRoomTemplates = OpenRoomTemplates;
        this.BlockedRoomTemplates = BlockedRoomTemplates;
        this.ClearTo = ClearTo;
        this.FloorBorderSize = FloorBorderSize;
        this.PercentChanceOfBlockedRoomTemplate = PercentChanceOfBlockedRoomTemplate;
        this.CodedCoordinates = new char[this.Height][];
        for ( int y = 0; y < this.Height; y++ )
            this.CodedCoordinates[y] = new char[this.Width];
    }

    public void ClearCodedCoordinates()
    {
        for ( int y = 0; y < this.Height; y++ )
        {
            for ( int x = 0; x < this.Width; x++ )
                this.CodedCoordinates[y][x] = this.ClearTo;
        }
    }

    /// <summary>
    /// Scratch lists reused across bands; workingRoomPossibilities is empty whenever a band starts,
    /// because the band loop only exits once it is empty.
    /// </summary>
    private List<RoomTemplate> workingRoomPossibilities = new List<RoomTemplate>();
    private List<RoomToApply> workingRooms = new List<RoomToApply>();


    /// <summary>
    /// Walks backwards so RemoveAt does not shift entries still to be checked.
    /// </summary>
    public void RemoveWorkingRoomPossibilitiesAboveWidthOrUseCount( int Width, int Height )
    {
        for ( int j = this.workingRoomPossibilities.Count-1; j >= 0; j-- )
        {
            RoomTemplate testRoom = this.workingRoomPossibilities[j];
            if ( testRoom.Width > Width || testRoom.Height > Height || testRoom.RemainingTimesCanBeUsed <= 0 )
                this.workingRoomPossibilities.RemoveAt( j );
        }
    }

    /// <summary>
    /// When a band can place nothing, generation stops and every cell below it keeps ClearTo, apart
    /// from the border.
    /// </summary>
    public void GenerateCoordinates( MersenneTwister MapRandom )
    {
        int maxHeight = 0;
        int maxWidth = 0; //we don't actually use these, since we are going to fill to the ENTIRE width and height, but still...

        this.ClearCodedCoordinates();

        //first find maximum room height and width
        RoomTemplate testRoom;
        for ( int i = 0; i < this.OpenRoomTemplates.Count; i++ )
        {
            testRoom = this.OpenRoomTemplates[i];
            if ( testRoom.Width > maxWidth )
                maxWidth = testRoom.Width;
            if ( testRoom.Height > maxHeight )
                maxHeight = testRoom.Height;
        }
        for ( int i = 0; i < this.BlockedRoomTemplates.Count; i++ )
        {
            testRoom = this.BlockedRoomTemplates[i];
            if ( testRoom.Width > maxWidth )
                maxWidth = testRoom.Width;
            if ( testRoom.Height > maxHeight )
                maxHeight = testRoom.Height;
        }

        int workingX = 0; //0 is the far left edge of the entire map, not the map minus border
        int workingY = 0; //this is the top edge of what is currently being processed
        int nextY = 0;
        int remainingX = 0;
        int remainingY = 0;
        int distanceToNextPossibility = 0;
        int fullMapWorkingX = 0;  //these are for the actual map
        int fullMapWorkingY = 0;
        int momentRoomHeight = 0;
        char targetCharacter = ' ';
        RoomToApply roomToApply;
        while ( workingY < this.Height )
        {
            remainingX = this.Width;
            momentRoomHeight = 0;
            this.workingRooms.Clear();

            this.workingRoomPossibilities.AddRange( this.OpenRoomTemplates );
            //start with the open ones, just so that we always have something, no matter what gets removed
            this.RemoveWorkingRoomPossibilitiesAboveWidthOrUseCount( remainingX, this.Height - workingY );

            // The first list only decides whether the band starts. Each pass then redraws from one
            // list, so the band ends on the first draw whose chosen list has nothing that fits,
            // even if the other list would.
            while ( this.workingRoomPossibilities.Count > 0 )
            {
                this.workingRoomPossibilities.Clear();

                if ( MapRandom.Next( 0, 100 ) < this.PercentChanceOfBlockedRoomTemplate )
                    this.workingRoomPossibilities.AddRange( this.BlockedRoomTemplates );
                else
                    this.workingRoomPossibilities.AddRange( this.OpenRoomTemplates );

                this.RemoveWorkingRoomPossibilitiesAboveWidthOrUseCount( remainingX, this.Height - workingY );

                if ( this.workingRoomPossibilities.Count > 0 )
                {
                    roomToApply = null;

                    //first try to look for something we have to use
                    for ( int i = 0; i < this.workingRoomPossibilities.Count; i++ )
                    {
                        testRoom = this.workingRoomPossibilities[i];
                        // Takes the first flagged template near the map bottom. Example: Height
                        // 40, workingY 30, a flagged 8-row template has padding 8/4 = 2, and 8 + 2
                        // + 30 = 40 >= 40, so it is chosen over a random pick.
                        if ( testRoom.TryHardToUseAtLeastOnce &&
                             ( momentRoomHeight + testRoom.TryHardToUseAtLeastOnceBottomPadding + workingY >= this.Height ||
                              //if this would be the last room in our column, and we're at the bottom of the map, then let's just choose this
                              testRoom.Height + testRoom.TryHardToUseAtLeastOnceBottomPadding + workingY >= this.Height ) )
                              //if the room is bigger than the bottom padding plus the current level, then it is forced, no matter what
                        {
                            roomToApply = new RoomToApply( testRoom );
                            break;
                        }
                    }

                    if ( roomToApply == null )
                        roomToApply = new RoomToApply( this.workingRoomPossibilities[MapRandom.Next( 0, this.workingRoomPossibilities.Count )] );

                    // These changes stay on the shared template, so they carry into later bands
                    // and later calls; at zero uses the filter drops it.
                    roomToApply.Template.RemainingTimesCanBeUsed--;
                    roomToApply.Template.TryHardToUseAtLeastOnce = false; //turn this off now that we've processed and applied it


                    this.workingRooms.Add( roomToApply );
                    // Cannot go negative, since only templates no wider than remainingX passed the
                    // filter.
                    remainingX -= roomToApply.Template.Width;
                    if ( roomToApply.Template.Height > momentRoomHeight )
                        momentRoomHeight = roomToApply.Template.Height;
                }
            }


            // Also guarantees workingRooms is non-empty for the random index in the padding step
            // below.
            if ( this.workingRooms.Count == 0 )
            {
                break;
            }


            //now to re-arrange our workingRooms, enough times that they will end up in a random order
            Configuration.Randomize( this.workingRooms, MapRandom );
            Configuration.Randomize( this.workingRooms, MapRandom );
            Configuration.Randomize( this.workingRooms, MapRandom );


            //there may be some wasted space on the right side of the map, so it is time to add that to the rooms
            while ( remainingX > 0 )
            {
                roomToApply = this.workingRooms[MapRandom.Next( 0, this.workingRooms.Count )];
                // Leftover width goes out in small random steps, each capped at what remains, to a
                // random room's left or right, until the band is exactly Width wide.
                distanceToNextPossibility = MapRandom.Next( 1, 3 );
                if ( distanceToNextPossibility > remainingX )
                    distanceToNextPossibility = remainingX;

                if ( MapRandom.NextBool() )
                    roomToApply.PaddingToLeft += distanceToNextPossibility;
                else
                    roomToApply.PaddingToRight += distanceToNextPossibility;

                remainingX -= distanceToNextPossibility;
            }


            fullMapWorkingX = 0;
            for ( int i = 0; i < this.workingRooms.Count; i++ )
            {
                roomToApply = this.workingRooms[i];
                fullMapWorkingY = workingY;

                // A room shorter than the band gets a random vertical offset, drawn below the
                // height difference, so it stays inside the band.
                if ( roomToApply.Template.Height < momentRoomHeight )
                    fullMapWorkingY += MapRandom.Next( 0, momentRoomHeight - roomToApply.Template.Height );

                fullMapWorkingX += roomToApply.PaddingToLeft;

                //this is some hacky stuff to have it be mirrored, if need be
                if ( MapRandom.NextBool() )
                {
                    // Mirrored copy: column x reads the template's last column minus x, so a row
                    // "ABCDE" is written as "EDCBA".
                    for ( int y = 0; y < roomToApply.Template.Height; y++ )
                    {
                        // Cells past the grid edge are dropped, not wrapped.
                        if ( fullMapWorkingY + y >= this.Height )
                            break;

                        for ( int x = 0; x < roomToApply.Template.Width; x++ )
                        {
                            if ( fullMapWorkingX + x >= this.Width )
                                break;

                            targetCharacter = roomToApply.Template.CodedCoordinates[y][roomToApply.Template.CodedCoordinates[0].Length - 1 - x];

                            this.CodedCoordinates[fullMapWorkingY + y][fullMapWorkingX + x] = targetCharacter;
                        }
                    }
                }
                else
                {
                    for ( int y = 0; y < roomToApply.Template.Height; y++ )
                    {
                        if ( fullMapWorkingY + y >= this.Height )
                            break;

                        for ( int x = 0; x < roomToApply.Template.Width; x++ )
                        {
                            if ( fullMapWorkingX + x >= this.Width )
                                break;

                            targetCharacter = roomToApply.Template.CodedCoordinates[y][x];

                            this.CodedCoordinates[fullMapWorkingY + y][fullMapWorkingX + x] = targetCharacter;
                        }
                    }
                }

                // Moving past the room and its right padding keeps each band's rooms summing to
                // Width.
                fullMapWorkingX += roomToApply.Template.Width + roomToApply.PaddingToRight;
            }

            // The next band starts below this band's tallest room, so shorter rooms leave ClearTo
            // cells above or below them.
            workingY += momentRoomHeight;
        }

        // Painted after the rooms, so it overwrites room cells in the outer rows and columns; with
        // size 2, a 10x10 map keeps only its inner 6x6 from the rooms.
        if ( this.FloorBorderSize > 0 )
        {
            //left
            for ( int x = 0; x < this.FloorBorderSize; x++ )
            {
                for ( int y = 0; y < this.Height; y++ )
                    this.CodedCoordinates[y][x] = 'F';
            }
            //top
            for ( int x = 0; x < this.Width; x++ )
            {
                for ( int y = 0; y < this.FloorBorderSize; y++ )
                    this.CodedCoordinates[y][x] = 'F';
            }
            //right
            for ( int x = this.Width - this.FloorBorderSize; x < this.Width; x++ )
            {
                for ( int y = 0; y < this.Height; y++ )
                    this.CodedCoordinates[y][x] = 'F';
            }
            //bottom
            for ( int x = 0; x < this.Width; x++ )
            {
                for ( int y = this.Height - this.FloorBorderSize; y < this.Height; y++ )
                    this.CodedCoordinates[y][x] = 'F';
            }
        }
    }

    public override string ToString()
    {
        StringBuilder outBuilder = new StringBuilder( this.Width * this.Height );
        for ( int y = 0; y < this.Height; y++ )
        {
            for ( int x = 0; x < this.Width; x++ )
            {
                outBuilder.Append( this.CodedCoordinates[y][x] );
            }
            outBuilder.AppendLine();
        }

        return outBuilder.ToString();
    }
}



/// <summary>
/// One placement of a template in the current band; a template placed twice gets separate padding.
/// </summary>
public class RoomToApply
{
    public RoomTemplate Template = null;
    public int PaddingToLeft = 0;
    public int PaddingToRight = 0;
    public RoomToApply( RoomTemplate Template )
    {
        this.Template = Template;
    }
}

public class RoomTemplate
{
    public char[][] CodedCoordinates = null;

    public int Height = 0;
    public int Width = 0;

    /// <summary>
    /// Lowered by each placement; at zero or below the template is no longer offered.
    /// </summary>
    public int RemainingTimesCanBeUsed;
    /// <summary>
    /// Cleared after the template's first placement.
    /// </summary>
    public bool TryHardToUseAtLeastOnce;
    public int TryHardToUseAtLeastOnceBottomPadding = 0;

    /// <summary>
    /// Defaults to 100 uses with no try-hard preference.
    /// </summary>
    public RoomTemplate( params string[] Rows ) : this( 100, false, Rows )
    {
    }
    public RoomTemplate( int NumberTimesCanBeUsed, bool TryHardToUseAtLeastOnce, params string[] Rows )
    {
        this.RemainingTimesCanBeUsed = NumberTimesCanBeUsed;
        this.TryHardToUseAtLeastOnce = TryHardToUseAtLeastOnce;

        this.Height = Rows.Length;
        // Integer quarter of the height: 8 rows give 2, 3 rows give 0.
        this.TryHardToUseAtLeastOnceBottomPadding = this.Height / 4;

        // An empty Rows array throws here, and a row of any other length throws below.
        this.Width = Rows[0].Length;
        int testWidth = 0;
        //first sanity check, to make sure we're not going to violate our bounds
        for ( int y = 0; y < Rows.Length; y++ )
        {
            testWidth = Rows[y].Length;
            if ( testWidth != this.Width )
                throw new Exception( "Invalid Room template definition!" );
        }

        this.CodedCoordinates = new char[this.Height][];
        char[] row;
        string candidateRow;
        char targetCharacter;
        for ( int y = 0; y < this.Height; y++ )
        {
            this.CodedCoordinates[y] = row = new char[this.Width];
            candidateRow = Rows[y];
            for ( int x = 0; x < this.Width; x++ )
            {
                if ( x < candidateRow.Length )
                    targetCharacter = candidateRow[x];
                else
                    targetCharacter = ' ';

                row[x] = targetCharacter;
            }
        }
    }
}
