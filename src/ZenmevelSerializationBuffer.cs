using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// Writes values one after another as text; ZenmevelDeserializationBuffer reads them back in the
/// same order. Each AddItem returns the buffer, so calls can be chained. Each item ends with a
/// comma: numbers in invariant digits ("-57,"), bools as "1," or "0,", and strings as their length,
/// a colon and the characters ("5:hello,"), so a string may hold any character. Two written texts
/// joined together read as the items of both, which is what AddRaw relies on. ToString gives the
/// text that is saved to files or sent as a message.
/// </summary>
public class ZenmevelSerializationBuffer
{
    private static readonly List<ZenmevelSerializationBuffer> temporaryBuffers = new List<ZenmevelSerializationBuffer>();
    private static int temporaryBuffersInUse = 0;

    private readonly StringBuilder builder = new StringBuilder();

    /// <summary>
    /// Lends a cleared shared buffer; give it back with ReleaseTemporaryBuffer, last acquired first
    /// released.
    /// </summary>
    public static ZenmevelSerializationBuffer AcquireTemporaryBuffer()
    {
        if ( temporaryBuffersInUse >= temporaryBuffers.Count )
            temporaryBuffers.Add( new ZenmevelSerializationBuffer() );
        ZenmevelSerializationBuffer buffer = temporaryBuffers[temporaryBuffersInUse];
        temporaryBuffersInUse++;
        buffer.Clear();
        return buffer;
    }

    public static void ReleaseTemporaryBuffer()
    {
        if ( temporaryBuffersInUse > 0 )
            temporaryBuffersInUse--;
    }

    public void Clear()
    {
        this.builder.Length = 0;
    }

    public ZenmevelSerializationBuffer AddItem( int Value )
    {
        this.builder.Append( Value.ToString( CultureInfo.InvariantCulture ) ).Append( ',' );
        return this;
    }

    public ZenmevelSerializationBuffer AddItem( long Value )
    {
        this.builder.Append( Value.ToString( CultureInfo.InvariantCulture ) ).Append( ',' );
        return this;
    }

    public ZenmevelSerializationBuffer AddItem( bool Value )
    {
        this.builder.Append( Value ? "1," : "0," );
        return this;
    }

    public ZenmevelSerializationBuffer AddItem( float Value )
    {
        this.builder.Append( Value.ToString( "R", CultureInfo.InvariantCulture ) ).Append( ',' );
        return this;
    }

    /// <summary>A null string is written as an empty one.</summary>
    public ZenmevelSerializationBuffer AddItem( string Value )
    {
        if ( Value == null )
            Value = "";
        this.builder.Append( Value.Length.ToString( CultureInfo.InvariantCulture ) ).Append( ':' ).Append( Value ).Append( ',' );
        return this;
    }

    /// <summary>Appends text that another serialization buffer wrote, so its items follow these.</summary>
    public void AddRaw( string SerializedText )
    {
        this.builder.Append( SerializedText );
    }

    public override string ToString()
    {
        return this.builder.ToString();
    }
}
