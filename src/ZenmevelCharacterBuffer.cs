using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// Builds a text piece by piece; each Add returns the buffer, so calls can be chained.
/// AcquireTemporaryBuffer lends a cleared shared buffer that must be given back with
/// ReleaseTemporaryBuffer (or by disposing it in a using block), last acquired first released.
/// </summary>
public class ZenmevelCharacterBuffer : IDisposable
{
    private static readonly List<ZenmevelCharacterBuffer> temporaryBuffers = new List<ZenmevelCharacterBuffer>();
    private static int temporaryBuffersInUse = 0;

    private readonly StringBuilder builder = new StringBuilder();

    public static ZenmevelCharacterBuffer AcquireTemporaryBuffer()
    {
        if ( temporaryBuffersInUse >= temporaryBuffers.Count )
            temporaryBuffers.Add( new ZenmevelCharacterBuffer() );
        ZenmevelCharacterBuffer buffer = temporaryBuffers[temporaryBuffersInUse];
        temporaryBuffersInUse++;
        buffer.Clear();
        return buffer;
    }

    public static void ReleaseTemporaryBuffer()
    {
        if ( temporaryBuffersInUse > 0 )
            temporaryBuffersInUse--;
    }

    /// <summary>Gives back the temporary buffer; for buffers taken with AcquireTemporaryBuffer only.</summary>
    public void Dispose()
    {
        ReleaseTemporaryBuffer();
    }

    public ZenmevelCharacterBuffer Add( string Text )
    {
        this.builder.Append( Text );
        return this;
    }

    public ZenmevelCharacterBuffer Add( char Character )
    {
        this.builder.Append( Character );
        return this;
    }

    public ZenmevelCharacterBuffer Add( int Number )
    {
        this.builder.Append( Number );
        return this;
    }

    public ZenmevelCharacterBuffer Add( float Number )
    {
        this.builder.Append( Number.ToString( CultureInfo.InvariantCulture ) );
        return this;
    }

    public void Clear()
    {
        this.builder.Length = 0;
    }

    public override string ToString()
    {
        return this.builder.ToString();
    }
}
