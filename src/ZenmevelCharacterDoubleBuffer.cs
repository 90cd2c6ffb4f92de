using System.Text;

/// <summary>
/// A text rebuilt every frame. Text is added to the current side; GetStringAndResetForNextUpdate
/// hands it out and starts the next frame's text empty. When a frame builds the same text as the
/// one before, the string handed out before is returned again instead of a new one.
/// </summary>
public class ZenmevelCharacterDoubleBuffer
{
    private readonly StringBuilder current = new StringBuilder();
    private string lastString = "";

    public ZenmevelCharacterDoubleBuffer Add( string Text )
    {
        this.current.Append( Text );
        return this;
    }

    public ZenmevelCharacterDoubleBuffer Add( char Character )
    {
        this.current.Append( Character );
        return this;
    }

    public ZenmevelCharacterDoubleBuffer Add( int Number )
    {
        this.current.Append( Number );
        return this;
    }

    /// <summary>Length of the text added since the last reset.</summary>
    public int GetLength()
    {
        return this.current.Length;
    }

    public string GetStringAndResetForNextUpdate()
    {
        if ( !this.GetCurrentEqualsLastString() )
            this.lastString = this.current.ToString();
        this.current.Length = 0;
        return this.lastString;
    }

    /// <summary>Drops any text added since the last reset, so the next text starts empty.</summary>
    public void EnsureResetForNextUpdate()
    {
        this.current.Length = 0;
    }

    /// <summary>Drops both the text being built and the one handed out last.</summary>
    public void Clear()
    {
        this.current.Length = 0;
        this.lastString = "";
    }

    private bool GetCurrentEqualsLastString()
    {
        if ( this.current.Length != this.lastString.Length )
            return false;
        for ( int i = 0; i < this.lastString.Length; i++ )
        {
            if ( this.current[i] != this.lastString[i] )
                return false;
        }
        return true;
    }
}
