using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Reads back, in the same order, the items that ZenmevelSerializationBuffer wrote (see there for
/// the text form). Reading past the end or an item of another kind throws a FormatException.
/// </summary>
public class ZenmevelDeserializationBuffer
{
    private static readonly List<ZenmevelDeserializationBuffer> temporaryBuffers = new List<ZenmevelDeserializationBuffer>();
    private static int temporaryBuffersInUse = 0;

    private string text = "";
    private int position = 0;

    private ZenmevelDeserializationBuffer()
    {
    }

    public static ZenmevelDeserializationBuffer Create( string SerializedText )
    {
        ZenmevelDeserializationBuffer result = new ZenmevelDeserializationBuffer();
        result.ClearAndSwitchTo( SerializedText );
        return result;
    }

    /// <summary>
    /// Lends a shared buffer; point it at a text with ClearAndSwitchTo and give it back with
    /// ReleaseTemporaryBuffer, last acquired first released.
    /// </summary>
    public static ZenmevelDeserializationBuffer AcquireTemporaryBuffer()
    {
        if ( temporaryBuffersInUse >= temporaryBuffers.Count )
            temporaryBuffers.Add( new ZenmevelDeserializationBuffer() );
        ZenmevelDeserializationBuffer buffer = temporaryBuffers[temporaryBuffersInUse];
        temporaryBuffersInUse++;
        buffer.ClearAndSwitchTo( "" );
        return buffer;
    }

    public static void ReleaseTemporaryBuffer()
    {
        if ( temporaryBuffersInUse > 0 )
            temporaryBuffersInUse--;
    }

    /// <summary>Starts reading SerializedText from its first item.</summary>
    public void ClearAndSwitchTo( string SerializedText )
    {
        this.text = SerializedText == null ? "" : SerializedText;
        this.position = 0;
    }

    public int ReadInt32()
    {
        return int.Parse( this.ReadUntil( ',' ), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture );
    }

    public long ReadInt64()
    {
        return long.Parse( this.ReadUntil( ',' ), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture );
    }

    public bool ReadBool()
    {
        string item = this.ReadUntil( ',' );
        if ( item == "1" )
            return true;
        if ( item == "0" )
            return false;
        throw new FormatException( "Not a serialized bool: '" + item + "'" );
    }

    public float ReadFloat()
    {
        return float.Parse( this.ReadUntil( ',' ), NumberStyles.Float, CultureInfo.InvariantCulture );
    }

    public string ReadString()
    {
        int length = int.Parse( this.ReadUntil( ':' ), NumberStyles.None, CultureInfo.InvariantCulture );
        if ( this.position + length >= this.text.Length || this.text[this.position + length] != ',' )
            throw new FormatException( "Serialized string of length " + length + " does not fit at position " + this.position );
        string result = this.text.Substring( this.position, length );
        this.position += length + 1;
        return result;
    }

    /// <summary>The characters from the current position up to Separator, which is skipped.</summary>
    private string ReadUntil( char Separator )
    {
        int end = this.text.IndexOf( Separator, this.position );
        if ( end < 0 )
            throw new FormatException( "No more serialized items at position " + this.position );
        string result = this.text.Substring( this.position, end - this.position );
        this.position = end + 1;
        return result;
    }
}
