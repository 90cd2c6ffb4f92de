using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Where the game's files are, the versions it writes, and small shared helpers for random order,
/// text forms of times and numbers, file names and log files.
/// </summary>
public static class Configuration
{
    #region Folders
    /// <summary>
    /// The data folder, always with forward slashes and a trailing slash so file names can be
    /// appended directly. It starts as the engine's data path; Game.LoadFirstCriticalData may
    /// adjust it at startup.
    /// </summary>
    public static string CurrentDirectory = Application.dataPath.Replace( "\\", "/" ).TrimEnd( '/' ) + "/";
    /// <summary>
    /// The folder the data folder sits in when that is named RuntimeData (the updater lives
    /// there); otherwise the data folder itself.
    /// </summary>
    public static string CurrentBaseDirectory = CurrentDirectory;

    /// <summary>
    /// The per-user folder for settings, profiles, error files and screenshots, with a trailing
    /// slash; created when missing. It is the "Zenmevel" folder inside the system's local
    /// application data folder (on Linux $XDG_DATA_HOME, else ~/.local/share).
    /// </summary>
    public static string GetLocalApplicationDataFolder()
    {
        // Create: without it an absent system folder comes back as "", which would put the
        // folder at the root of the disk.
        string folder = Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create ).Replace( "\\", "/" );
        folder = folder.TrimEnd( '/' ) + "/Zenmevel/";
        if ( !Directory.Exists( folder ) )
            Directory.CreateDirectory( folder );
        return folder;
    }

    public static RuntimePlatform GetApplicationPlatform()
    {
        return Application.platform;
    }
    #endregion

    #region Versions
    /// <summary>The newest game version: the last one before GameVersion.Next.</summary>
    public static GameVersion GetCurrentGameVersion()
    {
        return GameVersion.Next - 1;
    }

    /// <summary>The newest world save format: the last one before WorldSerializationVersion.Next.</summary>
    public static WorldSerializationVersion GetCurrentWorldVersion()
    {
        return WorldSerializationVersion.Next - 1;
    }

    /// <summary>The newest profile format: the last one before PlayerProfileSerializationVersion.Next.</summary>
    public static PlayerProfileSerializationVersion GetCurrentProfileVersion()
    {
        return PlayerProfileSerializationVersion.Next - 1;
    }

    /// <summary>
    /// The version's digits with a point after the first: GameVersion._0938 gives "0.938" and
    /// _1000 gives "1.000". A value without four digits gives its plain name.
    /// </summary>
    public static string GetStringForGameVersion( GameVersion Version )
    {
        string digits = Version.ToString().TrimStart( '_' );
        if ( digits.Length != 4 || !digits.All( char.IsDigit ) )
            return Version.ToString();
        return digits.Substring( 0, 1 ) + "." + digits.Substring( 1 );
    }

    /// <summary>
    /// The version's digits as a number (GameVersion._0938 gives 938, _1000 gives 1000), to compare
    /// with update numbers; 0 for a value without digits.
    /// </summary>
    public static int GetIntForGameVersion( GameVersion Version )
    {
        int result;
        if ( int.TryParse( Version.ToString().TrimStart( '_' ), NumberStyles.None, CultureInfo.InvariantCulture, out result ) )
            return result;
        return 0;
    }
    #endregion

    #region Random
    /// <summary>
    /// Random numbers for what does not have to repeat between machines (sounds, effects, new map
    /// seeds), seeded from the clock at startup.
    /// </summary>
    public static readonly MersenneTwister PermanentRandom = new MersenneTwister( Environment.TickCount );

    /// <summary>Shuffles the items in place, each order equally likely.</summary>
    public static void Randomize<T>( IList<T> List, MersenneTwister Random )
    {
        for ( int i = List.Count - 1; i > 0; i-- )
        {
            int j = Random.Next( 0, i + 1 );
            T swap = List[i];
            List[i] = List[j];
            List[j] = swap;
        }
    }
    #endregion

    #region Settings file values
    public static string WriteBool( bool Value )
    {
        return Value ? "1" : "0";
    }

    /// <summary>True for "1" and for "true" in any case (bool.ToString writes "True").</summary>
    public static bool ReadBool( string Value )
    {
        if ( Value == null )
            return false;
        Value = Value.Trim();
        return Value == "1" || Value.Equals( "true", StringComparison.OrdinalIgnoreCase );
    }

    /// <summary>The choices on the volume sliders: 0 to 100.</summary>
    public static readonly int[] ValidVolumes = Enumerable.Range( 0, 101 ).ToArray();
    #endregion

    #region Files
    /// <summary>Adds Text at the end of the file at FullPath, creating the file when missing.</summary>
    public static void AppendTextToFile( string FullPath, string Text )
    {
        File.AppendAllText( FullPath, Text );
    }

    /// <summary>
    /// Adds a dated entry to the named file in the local application data folder. A failure to
    /// write is ignored, since this is called while handling other errors.
    /// </summary>
    public static void WriteToErrorFile( string Filename, string Header, string Body )
    {
        try
        {
            AppendTextToFile( GetLocalApplicationDataFolder() + Filename,
                DateTime.Now.ToString( "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture ) + ( Header == "" ? "" : " " + Header ) + Environment.NewLine +
                Body + Environment.NewLine );
        }
        catch
        {
        }
    }

    /// <summary>
    /// Writes Text to the named file in the local application data folder, replacing the file
    /// unless AppendToExistingFile; MaxCharactersToWrite of 0 or more cuts the text to that length.
    /// </summary>
    public static void WriteToInfoFile( string Filename, string Text, bool AppendToExistingFile = false, int MaxCharactersToWrite = -1 )
    {
        if ( MaxCharactersToWrite >= 0 && Text.Length > MaxCharactersToWrite )
            Text = Text.Substring( 0, MaxCharactersToWrite );
        try
        {
            string path = GetLocalApplicationDataFolder() + Filename;
            if ( AppendToExistingFile )
                File.AppendAllText( path, Text );
            else
                File.WriteAllText( path, Text );
        }
        catch
        {
        }
    }

    private static readonly char[] invalidFilenameCharacters = { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };

    /// <summary>
    /// True when Filename can be used as a file name on every platform: not empty, no path or
    /// wildcard characters, no control characters.
    /// </summary>
    public static bool ValidateFilename( string Filename )
    {
        if ( Filename == null || Filename.Trim() == "" )
            return false;
        for ( int i = 0; i < Filename.Length; i++ )
        {
            if ( Filename[i] < ' ' || Array.IndexOf( invalidFilenameCharacters, Filename[i] ) >= 0 )
                return false;
        }
        return true;
    }

    /// <summary>Filename with every character that ValidateFilename refuses replaced by '_'.</summary>
    public static string MakeValidFilename( string Filename )
    {
        StringBuilder result = new StringBuilder( Filename );
        for ( int i = 0; i < result.Length; i++ )
        {
            if ( result[i] < ' ' || Array.IndexOf( invalidFilenameCharacters, result[i] ) >= 0 )
                result[i] = '_';
        }
        return result.ToString();
    }
    #endregion

    #region Text forms
    /// <summary>The time of day as "HH:mm:ss", for example "14:05:09".</summary>
    public static string ToTimeWithSecondsString( DateTime Time )
    {
        return Time.ToString( "HH:mm:ss", CultureInfo.InvariantCulture );
    }

    /// <summary>Seconds as minutes and seconds, "m:ss": 125 gives "2:05", 3725 gives "62:05".</summary>
    public static string ToMinutesString( int Seconds )
    {
        return ( Seconds / 60 ).ToString( CultureInfo.InvariantCulture ) + ":" + ( Seconds % 60 ).ToString( "00", CultureInfo.InvariantCulture );
    }

    /// <summary>Seconds as hours, minutes and seconds, "h:mm:ss": 3725 gives "1:02:05".</summary>
    public static string ToTimespanString( long Seconds )
    {
        return ( Seconds / 3600 ).ToString( CultureInfo.InvariantCulture ) + ":" + ( ( Seconds / 60 ) % 60 ).ToString( "00", CultureInfo.InvariantCulture ) + ":" +
               ( Seconds % 60 ).ToString( "00", CultureInfo.InvariantCulture );
    }

    /// <summary>Date and time for use in a file name: "yyyy-MM-dd_HH-mm-ss".</summary>
    public static string GetFormattedDateTimeStamp( DateTime Time )
    {
        return Time.ToString( "yyyy-MM-dd_HH-mm-ss", CultureInfo.InvariantCulture );
    }

    private static readonly int[] romanNumeralValues = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
    private static readonly string[] romanNumeralLetters = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };

    /// <summary>Roman numerals: 4 gives "IV", 14 gives "XIV". Numbers below 1 come back as digits.</summary>
    public static string GetRomanNumeralStringForInteger( int Number )
    {
        if ( Number < 1 )
            return Number.ToString( CultureInfo.InvariantCulture );
        StringBuilder result = new StringBuilder();
        for ( int i = 0; i < romanNumeralValues.Length; i++ )
        {
            while ( Number >= romanNumeralValues[i] )
            {
                result.Append( romanNumeralLetters[i] );
                Number -= romanNumeralValues[i];
            }
        }
        return result.ToString();
    }
    #endregion

    #region Map
    /// <summary>
    /// True: map tiles are drawn as diamonds, and world points are turned into tile coordinates
    /// with the isometric rotation.
    /// </summary>
    public const bool USE_ISOMETRIC_PROJECTION = true;

    /// <summary>
    /// Index d holds the four offsets d tiles away to the north, east, south and west (index 0 holds
    /// only the point itself).
    /// </summary>
    public static readonly List<ZenmevelPoint>[] FourCardinalAdjacencyArrays = CreateFourCardinalAdjacencyArrays( 10 );

    private static List<ZenmevelPoint>[] CreateFourCardinalAdjacencyArrays( int MaxDistance )
    {
        List<ZenmevelPoint>[] result = new List<ZenmevelPoint>[MaxDistance + 1];
        result[0] = new List<ZenmevelPoint>();
        result[0].Add( ZenmevelPoint.Create( 0, 0 ) );
        for ( int d = 1; d <= MaxDistance; d++ )
        {
            result[d] = new List<ZenmevelPoint>();
            result[d].Add( ZenmevelPoint.Create( 0, -d ) );
            result[d].Add( ZenmevelPoint.Create( d, 0 ) );
            result[d].Add( ZenmevelPoint.Create( 0, d ) );
            result[d].Add( ZenmevelPoint.Create( -d, 0 ) );
        }
        return result;
    }

    /// <summary>
    /// Share of the full damage that splash deals Distance tiles from the impact: 1 at the impact,
    /// then 1/2, 1/3, 1/4 and so on.
    /// </summary>
    public static float GetSplashDamageMultiplierForDistance( int Distance )
    {
        if ( Distance <= 0 )
            return 1f;
        return 1f / ( 1 + Distance );
    }
    #endregion

    #region Voice sounds
    // Sound names for the robots' voice lines; the sound players pick one of each list at random.
    public static readonly string[] VOICE_ROBOT_WELCOME = { "RobotWelcome" };
    public static readonly string[] VOICE_BOSS_WELCOME = { "BossWelcome" };
    public static readonly string[] VOICE_ROBOT_WAKING_FROM_BEING_SHOT = { "RobotWakingFromBeingShot" };
    public static readonly string[] VOICE_ROBOT_SUMMON_DUMBOT = { "RobotSummonDumbot" };
    public static readonly string[] VOICE_ROBOT_POWER_UP_SELF = { "RobotPowerUpSelf" };
    public static readonly string[] VOICE_ROBOT_FREE_SHOT_WHEN_ALLY_MISSES = { "RobotFreeShotWhenAllyMisses" };
    public static readonly string[] VOICE_ROBOT_FREE_SHOT_AT_ANYONE_WHO_ATTACKS = { "RobotFreeShotAtAnyoneWhoAttacks" };
    public static readonly string[] VOICE_ROBOT_ATTACK_BUFF = { "RobotAttackBuff" };
    public static readonly string[] VOICE_ROBOT_TURN_HATES_EVERYONE = { "RobotTurnHatesEveryone" };
    public static readonly string[] VOICE_ROBOT_TURNING_ON_STEALTH = { "RobotTurningOnStealth" };
    public static readonly string[] VOICE_ROBOT_TRANSFERS_DAMAGE = { "RobotTransfersDamage" };
    public static readonly string[] VOICE_ROBOT_THUNDERBOT = { "RobotThunderbot" };
    public static readonly string[] VOICE_ROBOT_TEAMHIT = { "RobotTeamhit" };
    public static readonly string[] VOICE_ROBOT_STEPPED_ON_HAZARD = { "RobotSteppedOnHazard" };
    public static readonly string[] VOICE_ROBOT_STEALTH_APPEARS = { "RobotStealthAppears" };
    public static readonly string[] VOICE_ROBOT_STEALS = { "RobotSteals" };
    public static readonly string[] VOICE_ROBOT_OUT_OF_AMMO = { "RobotOutOfAmmo" };
    public static readonly string[] VOICE_ROBOT_MISS = { "RobotMiss" };
    public static readonly string[] VOICE_ROBOT_HEALS_ALL_NEARBY = { "RobotHealsAllNearby" };
    public static readonly string[] VOICE_ROBOT_GRANT_HEALTH = { "RobotGrantHealth" };
    public static readonly string[] VOICE_ROBOT_GRANTING_DOUBLE_MOVES = { "RobotGrantingDoubleMoves" };
    public static readonly string[] VOICE_ROBOT_FORGETFUL = { "RobotForgetful" };
    public static readonly string[] VOICE_ROBOT_EMP = { "RobotEMP" };
    public static readonly string[] VOICE_ROBOT_ELECTRIFIES = { "RobotElectrifies" };
    public static readonly string[] VOICE_ROBOT_DIAMONDBOT = { "RobotDiamondbot" };
    public static readonly string[] VOICE_ROBOT_DESTROY_COVER = { "RobotDestroyCover" };
    public static readonly string[] VOICE_ROBOT_DEATH = { "RobotDeath" };
    public static readonly string[] VOICE_ROBOT_BUFF_GENERAL = { "RobotBuffGeneral" };
    public static readonly string[] VOICE_ROBOT_BOMBBOT_CLOSE = { "RobotBombbotClose" };
    public static readonly string[] VOICE_ROBOT_BLINDING = { "RobotBlinding" };
    public static readonly string[] VOICE_ROBOT_ATTACK_WHILE_HIDDEN = { "RobotAttackWhileHidden" };
    #endregion
}
