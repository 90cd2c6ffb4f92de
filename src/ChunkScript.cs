/*
 * Defines a variable that pairs a character with display text, and a stamp grid cell holding a
 * variable, scratch state, its coordinates and links to four neighbouring cells. Cells can only be
 * built through the two factory methods, which set position and the variable; empty cells get
 * InteriorGenerator.NotYetDefined.
 */
using System;

public class ChunkScriptVariable
{    
    public string Char;
    public string DisplayAs;

    public ChunkScriptVariable(string Char, string DisplayAs)
    {
        this.Char = Char;
        this.DisplayAs = DisplayAs;
    }
    public override string ToString()
    {
        // With Char "#" and DisplayAs "Wall" this returns "Wall (#)".
        return this.DisplayAs + " (" + this.Char + ")";
    }
}

public class ChunkScriptStampCell
{
    public ChunkScriptVariable Variable;
    public ChunkScriptVariable WorkingVariable = null;

    public bool WorkingBool = false;
    public bool HaveLayersBeenPlaced = false;
    public int WorkingInt = -1;
    public int GroupNumber = -1;

    public int NumberToShow = -10;

    /// <summary>
    /// Both coordinates start at -1 until a factory method sets them.
    /// </summary>
    public int X = -1, Y = -1;

    /// <summary>
    /// Neighbour links start null and are not filled in by this class.
    /// </summary>
    public ChunkScriptStampCell CellAbove = null;
    public ChunkScriptStampCell CellBelow = null;
    public ChunkScriptStampCell CellToLeft = null;
    public ChunkScriptStampCell CellToRight = null;

    /// <summary>
    /// Private so that every cell goes through CreateEmpty or Create.
    /// </summary>
    private ChunkScriptStampCell()
    {
    }

    public static ChunkScriptStampCell CreateEmpty(int X, int Y)
    {
        ChunkScriptStampCell toReturn = new ChunkScriptStampCell();
        toReturn.Variable = InteriorGenerator.NotYetDefined;
        toReturn.X = X;
        toReturn.Y = Y;

        return toReturn;
    }
    public static ChunkScriptStampCell Create(ChunkScriptVariable Variable, int X, int Y)
    {
        ChunkScriptStampCell toReturn = new ChunkScriptStampCell();
        toReturn.Variable = Variable; ;
        toReturn.X = X;
        toReturn.Y = Y;

        return toReturn;
    }
}
