using System;
using System.IO;
using System.IO.Compression;
using System.Text;

/// <summary>
/// Packs text into GZip data written as Base64, so the result is plain text again and can go into
/// a settings line, a buffer item or a network message.
/// </summary>
public static class Compressor
{
    /// <summary>
    /// With OnlyIfSmaller, the text comes back as it is unless packing it makes it shorter;
    /// DecompressStringGZip with MayBeUncompressed reads either form.
    /// </summary>
    public static string CompressStringGZip( string Text, bool OnlyIfSmaller = false )
    {
        if ( Text == null )
            Text = "";
        byte[] bytes = Encoding.UTF8.GetBytes( Text );
        string result;
        using ( MemoryStream output = new MemoryStream() )
        {
            using ( GZipStream gzip = new GZipStream( output, CompressionMode.Compress ) )
            {
                gzip.Write( bytes, 0, bytes.Length );
            }
            result = Convert.ToBase64String( output.ToArray() );
        }
        if ( OnlyIfSmaller && result.Length >= Text.Length )
            return Text;
        return result;
    }

    /// <summary>
    /// With MayBeUncompressed, text that is not GZip data in Base64 is returned as it is.
    /// Otherwise such text throws.
    /// </summary>
    public static string DecompressStringGZip( string Text, bool MayBeUncompressed = false )
    {
        if ( Text == null || Text == "" )
            return "";
        byte[] bytes;
        try
        {
            bytes = Convert.FromBase64String( Text );
        }
        catch ( FormatException )
        {
            if ( MayBeUncompressed )
                return Text;
            throw;
        }
        // Every GZip stream starts with the bytes 1F 8B.
        if ( MayBeUncompressed && ( bytes.Length < 2 || bytes[0] != 0x1F || bytes[1] != 0x8B ) )
            return Text;
        using ( MemoryStream input = new MemoryStream( bytes ) )
        using ( GZipStream gzip = new GZipStream( input, CompressionMode.Decompress ) )
        using ( StreamReader reader = new StreamReader( gzip, Encoding.UTF8 ) )
        {
            return reader.ReadToEnd();
        }
    }
}
