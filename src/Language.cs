using System.Collections.Generic;
using System.IO;
using System.Xml;

/// <summary>
/// The game's texts in one language, read from the XML files directly inside the data folder's
/// Language/&lt;name&gt;/ folder (the TextInterjection subfolder there is read elsewhere). Each
/// element with a key attribute gives one text, for example
/// &lt;language&gt;&lt;text key="Start_version"&gt;Version&lt;/text&gt;&lt;/language&gt;.
/// A key that no file holds comes back as the key itself.
/// </summary>
public class Language
{
    public static Language Current = new Language();

    // Read once per Initialize, because the version line and the FPS line are drawn every frame.
    public static string Start_version = "Start_version";
    public static string Start_trial = "Start_trial";
    public static string Start_server = "Start_server";
    public static string Start_client = "Start_client";
    public static string Start_Steam = "Start_Steam";
    public static string Official = "Official";
    public static string Beta = "Beta";
    public static string FoundUpdates = "FoundUpdates";
    public static string FPS = "FPS";

    private readonly Dictionary<string, string> texts = new Dictionary<string, string>();
    private readonly HashSet<string> reportedMissingKeys = new HashSet<string>();

    private Language()
    {
    }

    /// <summary>
    /// Makes the named language Current. A missing folder gives a language with no texts; a file
    /// that cannot be read is logged and skipped.
    /// </summary>
    public static void Initialize( string LanguageName )
    {
        Language language = new Language();
        string folder = Configuration.CurrentDirectory + "Language/" + LanguageName + "/";
        if ( Directory.Exists( folder ) )
        {
            string[] files = Directory.GetFiles( folder, "*.xml" );
            System.Array.Sort( files );
            for ( int i = 0; i < files.Length; i++ )
                language.ReadFile( files[i] );
        }
        Current = language;

        Start_version = Current.GetValue( "Start_version" );
        Start_trial = Current.GetValue( "Start_trial" );
        Start_server = Current.GetValue( "Start_server" );
        Start_client = Current.GetValue( "Start_client" );
        Start_Steam = Current.GetValue( "Start_Steam" );
        Official = Current.GetValue( "Official" );
        Beta = Current.GetValue( "Beta" );
        FoundUpdates = Current.GetValue( "FoundUpdates" );
        FPS = Current.GetValue( "FPS" );
    }

    private void ReadFile( string Filename )
    {
        XmlDocument xmlDoc = new XmlDocument();
        // A null resolver keeps the loader from fetching external DTDs or entities named in the file.
        xmlDoc.XmlResolver = null;
        try
        {
            xmlDoc.Load( Filename );
        }
        catch ( System.Exception e )
        {
            ZenmevelDebugging.ZenmevelDebugLog( "ErrorReadingLanguageFile:" + Filename + "\n" + e, Verbosity.Displayed );
            return;
        }
        if ( xmlDoc.DocumentElement == null )
            return;
        foreach ( XmlNode node in xmlDoc.DocumentElement.ChildNodes )
        {
            XmlElement element = node as XmlElement;
            if ( element == null || !element.HasAttribute( "key" ) )
                continue;
            // A key given twice keeps the text read last.
            this.texts[element.GetAttribute( "key" )] = element.InnerText;
        }
    }

    /// <summary>
    /// The text for Key, or Key itself when no file holds it; each missing key is noted once in
    /// LocalizationMissingErrors.txt.
    /// </summary>
    public string GetValue( string Key )
    {
        string result;
        if ( this.texts.TryGetValue( Key, out result ) )
            return result;
        if ( this.reportedMissingKeys.Add( Key ) )
            Configuration.WriteToErrorFile( "LocalizationMissingErrors.txt", "Missing key", Key );
        return Key;
    }

    /// <summary>The text for Key, or "" when no file holds it (for optional texts).</summary>
    public string GetValueIfExists( string Key )
    {
        string result;
        if ( this.texts.TryGetValue( Key, out result ) )
            return result;
        return "";
    }
}
