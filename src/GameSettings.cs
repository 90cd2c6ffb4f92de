/*
 * Holds the player's options and last-used choices, and the text format that carries them between
 * runs. SaveToDisk rotates settings.dat to settings.bak and writes one "Key:Value" line per
 * setting through WriteStateToStringBuilder, then writes key bindings to inputbindings.dat as
 * pipe-separated "KeyBinding:" lines. LoadFromDisk reads settings.dat, falls back to settings.bak
 * and then to a fresh instance, and only afterwards layers the bindings file over the instance's
 * default bindings through ReadInputBindings. Writer and reader stay in step only through matching
 * key strings, so a key renamed on one side is ignored on load and the default remains. Several
 * getters turn a binding into display text, falling back to the localized "Unbound".
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Created with defaults by the constructor, filled by DeserializeFromLines and written back by
/// SaveToDisk; any field not named in WriteStateToStringBuilder returns to its initializer on every
/// load.
/// </summary>
public class GameSettings
{
    /// <summary>
    /// Sentinel for NumberOfMinutesToAllowPlay: while the field equals -1 the save omits its line,
    /// and a file lacking that line leaves the field at -1 on load.
    /// </summary>
    private const int DEFAULT_NumberOfMinutesToAllowPlay = -1;
    /// <summary>
    /// Starting value of ZoomIncrements; that field is not among the saved keys, so each load
    /// starts again from 20.
    /// </summary>
    public const int DEFAULT_ZOOM_INCREMENTS = 20;
    /// <summary>
    /// Looks up the binding for Bind and asks it for a short description with the None display
    /// purpose; a null or empty answer is replaced by the localized "Unbound" text, so a caller has
    /// something to show for an unassigned key.
    /// </summary>
    public string GetHumanReadableBindingDescription( KeyBind Bind )
    {
        string results = "";
        // The null test reads this instance's table while the description comes from
        // Game.Instance.GameSettings; the two are the same object only when this instance is the
        // game's live settings.
        if ( Bindings.Bindings[ Bind ] != null )
            results = Game.Instance.GameSettings.Bindings.Bindings[ Bind ].GetHumanReadableDescription( true, false, BindingDisplayPurpose.None, true, ResponseType.Short );
        if ( results == null || results == "" )
            results = Language.Current.GetValue( "Unbound" );
        return results;
    }
    /// <summary>
    /// Same steps as GetHumanReadableBindingDescription, except the binding is asked to describe
    /// itself for the SecondaryKeyboardDisplay purpose.
    /// </summary>
    public string GetSecondKeyboardHumanReadableBindingDescription( KeyBind Bind )
    {
        string results = "";
        if ( Bindings.Bindings[ Bind ] != null )
            results = Game.Instance.GameSettings.Bindings.Bindings[ Bind ].GetHumanReadableDescription( true, false, BindingDisplayPurpose.SecondaryKeyboardDisplay, true, ResponseType.Short );
        if ( results == null || results == "" )
            results = Language.Current.GetValue( "Unbound" );
        return results;
    }
    /// <summary>
    /// Overload that lets the caller pick the ResponseType instead of Short; the "Unbound" fallback
    /// works the same way.
    /// </summary>
    public string GetHumanReadableBindingDescription( KeyBind Bind, ResponseType ResponseType )
    {
        string results = "";
        if ( Bindings.Bindings[ Bind ] != null )
            results = Game.Instance.GameSettings.Bindings.Bindings[ Bind ].GetHumanReadableDescription( true, false, BindingDisplayPurpose.None, true, ResponseType );
        if ( results == null || results == "" )
            results = Language.Current.GetValue( "Unbound" );
        return results;
    }
    /// <summary>
    /// Mouse variant: passes true as the second flag and false as the fourth, unlike the keyboard
    /// getters, and takes the display purpose from the caller. With ReturnEmptyStringForUnbound
    /// set, an unbound result is returned as it came back, empty or null, so the caller can hide
    /// the label instead of showing "Unbound".
    /// </summary>
    public string GetHumanReadableMouseBindingDescription( KeyBind Bind, bool ReturnEmptyStringForUnbound, BindingDisplayPurpose BindingDisplayPurpose )
    {
        string results = "";
        if ( Bindings.Bindings[ Bind ] != null )
            results = Game.Instance.GameSettings.Bindings.Bindings[ Bind ].GetHumanReadableDescription( true, true, BindingDisplayPurpose, false, ResponseType.Short );
        if ( results == null || results == "" )
        {
            if ( !ReturnEmptyStringForUnbound )
                results = Language.Current.GetValue( "Unbound" );
        }
        return results;
    }

    /// <summary>
    /// Default for UpdateCheckFilenameWithoutExtension; that field is not written by the save, so
    /// it comes back as this value after every load.
    /// </summary>
    public const string Default_UpdateCheckFilenameWithoutExtension = "BionicUpdatesList";

	#region bool misc settings
    /// <summary>
    /// Each of these is saved and reloaded under its own field name, except UseVSync, whose key is
    /// "UseVSync2".
    /// </summary>
    public bool DisableSound = false, DisableMusic = false, AutomaticallyCheckForUpdates = true,
        SizeWindow = false,
        IsFullscreen = true,
        UseVSync = true,
        DisableFog = false, DisableInternalWallMachinery = false, DisableExplosions = false;
    public bool ShowFPSInChatLog = false;
    public bool ShowImagesLoadingDuringGameplayInChatLog = false;
    /// <summary>
    /// Stored as its integer value; on load it is forced back to NoFollow unless a SettingsVersion
    /// of 1 or higher appeared earlier in the file.
    /// </summary>
    public FollowType UnitPlaybacks_FollowType = FollowType.NoFollow;
    public bool UnitPlaybacks_PauseAfterEach = false;
#endregion

    /// <summary>
    /// The constructor overwrites the window size, fullscreen size and refresh rate with
    /// Screen.currentResolution, so those literals never outlast construction. NetworkPort and
    /// TargetFramerate are saved under the keys "NetworkPort2" and "TargetFramerate2".
    /// </summary>
    public int WindowWidth = 1024, WindowHeight = 768,
        FullscreenWidth = 1024, FullscreenHeight = 768, FullscreenPreferredRefreshRate = 0,
        NetworkPort = 32327,          
        MaximumTransmissionUnit = 1400,
        FogOfWarDimness = 100,
        PlaybackSpeed = 4,
        TargetFramerate = 120,

        DoubleTapMilliseconds = 200;

    /// <summary>
    /// Last chosen chassis for each of the four slots, saved as integers and cast back without a
    /// range check, so an integer that GameEntityType does not define loads as an unnamed enum
    /// value.
    /// </summary>
    public GameEntityType LastExoType1 = GameEntityType.PlayerChassis_Assault1;
    public GameEntityType LastExoType2 = GameEntityType.PlayerChassis_Siege1;
    public GameEntityType LastExoType3 = GameEntityType.PlayerChassis_Tank1;
    public GameEntityType LastExoType4 = GameEntityType.PlayerChassis_Science1;

    /// <summary>
    /// This and the other plain strings are written raw after the colon; the reader splits only at
    /// the first colon, so colons inside survive, but a line break inside would split the value and
    /// the rest would be read as another line.
    /// </summary>
    public string LastSavegame = "";

    public CityMapType LastMapType = CityMapType.PortCity;
    public GeneralDifficulty LastGeneralDifficulty = GeneralDifficulty.Medium;
    public CommanderType LastCommanderType = CommanderType.Meg;
    public bool LastIronman = false;
    public bool LastShowSaveLoadByDate = true;
    public bool HasViewedComic = true;

    public string LastManualServerIP = "";

    /// <summary>
    /// Can stay null when no file supplies it; the save still hands it to
    /// Compressor.CompressStringGZip.
    /// </summary>
    public string LastProfileNameSelected;

    /// <summary>
    /// Written only when non-empty, GZip-compressed; LoadFromDisk passes the loaded value to
    /// Game.Instance.CheckAudio.
    /// </summary>
    public string AudioCheck = "";

    /// <summary>
    /// Always written GZip-compressed and decompressed on load.
    /// </summary>
    public string CurrentTexturePack = "";

    /// <summary>
    /// Starts as the default bindings; DeserializeFromLines never touches it, and ReadInputBindings
    /// later reassigns entries from the bindings file on top of these defaults.
    /// </summary>
    public InputBindings Bindings = InputBindings.CreateDefaultInputBindings();

    public bool ReduceVisualStimulation = false;

    /// <summary>
    /// Seven flags saved as one comma-separated line; on load, values past the seventh are ignored
    /// and missing ones stay false.
    /// </summary>
    public bool[] OptOutStatuses = new bool[ 7 ];

    public string LastServerName = "";
    /// <summary>
    /// Not written by the save; the reader accepts a "LastMaxConnectedPlayers" line but discards
    /// it, so this is 8 after every load.
    /// </summary>
    public int LastMaxConnectedPlayers = 8;
    public string AdminPassword = "";

    public int NumberOfMinutesToAllowPlay = GameSettings.DEFAULT_NumberOfMinutesToAllowPlay;

    public bool EnableChatLogOffMode = false;

    /// <summary>
    /// These view and hint toggles are all saved and reloaded under their field names.
    /// </summary>
    public bool KeyboardZoomInCenterOnCursor = false;
    public bool MouseZoomInCenterOnCursor = true;
    public bool AllowEdgePanningInMissions = true;
    public bool AllowEdgePanningInCityMap = true;
    public bool AllowMouseMovement = false;
    public bool ShowBattlePopups = false;
    public bool ShowTargetingLasers = false;
    public bool SuppressOneLineBootstrappingHints = false;
    public bool ShowRobotEndDayForcesWindowDuringMissions = false;
    public bool DoNotRecenterViewportUnnecessarily = false;

    /// <summary>
    /// Null until WriteStateToStringBuilder or DeserializeFromLines creates an empty
    /// per-installation set; an instance returned by DeserializeFromLines always has one.
    /// </summary>
    public StatisticSet AllTimeStatistics = null;

    /// <summary>
    /// The zoom and pan tuning values here, and UpdateCheckFilenameWithoutExtension below, are not
    /// among the saved keys and return to these initial values on each load; CurrentControlMode is
    /// the exception and is saved.
    /// </summary>
    public int ZoomIncrements = GameSettings.DEFAULT_ZOOM_INCREMENTS;
    public int BasePanSpeed = 400;
    public float KeyboardDirectZoomSpeed = 1f;
    public float WheelZoomSpeed = 3f;
    public float ScenicZoomSpeed = 0.5f;

    /// <summary>
    /// Saved as its integer value under "CurrentControlMode" and cast back on load.
    /// </summary>
    public ControlMode CurrentControlMode = ControlMode.KeyboardAction;

    public string UpdateCheckFilenameWithoutExtension = GameSettings.Default_UpdateCheckFilenameWithoutExtension;

    /// <summary>
    /// Field initializers run first; this body then replaces the sizes with the monitor's current
    /// resolution and sets each volume through its property.
    /// </summary>
    public GameSettings()
    {
        FullscreenWidth = Screen.currentResolution.width;
        FullscreenHeight = Screen.currentResolution.height;
        FullscreenPreferredRefreshRate = Screen.currentResolution.refreshRate;

        WindowWidth = Screen.currentResolution.width;
        WindowHeight = Screen.currentResolution.height;

        // Going through the properties rather than the private fields is what fills the Effective*
        // floats; the private initializers alone would leave them at 0.
        SoundVolume = GameSettings.SOUND_DEFAULT;
        MusicVolume = GameSettings.MUSIC_DEFAULT;
        AmbientTrackVolume = GameSettings.AMBIENT_DEFAULT;
        VoiceTrackVolume = GameSettings.VOICE_DEFAULT;
    }
    #region volume handling
    private const double MIN_VOL = -5000;
    /// <summary>
    /// Default volumes as integers; the setters divide by 100, so the music default of 70 becomes
    /// an effective 0.7.
    /// </summary>
    public const int AMBIENT_DEFAULT = 20;
    public const int MUSIC_DEFAULT = 70;
    public const int SOUND_DEFAULT = 50;
    public const int VOICE_DEFAULT = 90;
    private int musicVolume = MUSIC_DEFAULT;
    private int ambientTrackVolume = AMBIENT_DEFAULT;
    private int soundVolume = SOUND_DEFAULT;
    private int voiceTrackVolume = VOICE_DEFAULT;
    /// <summary>
    /// Recomputed by the volume setters; a value assigned here directly is overwritten the next
    /// time the matching volume property is set.
    /// </summary>
    public float EffectiveSoundVolume = 0f;
    public float EffectiveMusicVolume = 0f;
    public float EffectiveAmbientTrackVolume = 0f;
    public float EffectiveVoiceTrackVolume = 0f;
    /// <summary>
    /// Each setter stores the integer and recomputes the matching float as value / 100f with no
    /// clamping, so 150 yields 1.5 and -10 yields -0.1.
    /// </summary>
    public int SoundVolume
    {
        get
        {
            return soundVolume;
        }
        set
        {
            soundVolume = value;
            EffectiveSoundVolume = soundVolume / 100f;
        }
    }
    public int MusicVolume
    {
        get
        {
            return musicVolume;
        }
        set
        {
            musicVolume = value;
            EffectiveMusicVolume = musicVolume / 100f;
        }
    }
    public int AmbientTrackVolume
    {
        get
        {
            return ambientTrackVolume;
        }
        set
        {
            ambientTrackVolume = value;
            EffectiveAmbientTrackVolume = ambientTrackVolume / 100f;
        }
    }
    public int VoiceTrackVolume
    {
        get
        {
            return voiceTrackVolume;
        }
        set
        {
            voiceTrackVolume = value;
            EffectiveVoiceTrackVolume = voiceTrackVolume / 100f;
        }
    }
    #endregion

    /// <summary>
    /// Text placed between the data folder and every settings file name; it returns an empty
    /// string, so each path is the folder followed directly by the file name.
    /// </summary>
    public static string FileAddendum
    {
        get
        {
            ProcessMode processMode = Game.Instance.ProcessMode;
            return "";
        }
    }

    /// <summary>
    /// Rendering and network diagnostic toggles; SimulateLatency is written only while true, so a
    /// file without its line loads it as false.
    /// </summary>
    public bool DisableAdditiveBlending = false;
    public bool DestroyMaterialsBetweenFrames = false;
    public bool DestroySpriteObjectsBetweenFrames = false;
    public bool SimulateLatency = false;

    /// <summary>
    /// Neither written nor read by this class's save and load.
    /// </summary>
    public Dictionary<AchievementType, bool> CompletedAchievementsSteam = new Dictionary<AchievementType, bool>();

    /// <summary>
    /// Saves in two passes, settings and then bindings, and swallows every file error without
    /// logging, so a failed save leaves no trace and play continues.
    /// </summary>
    public void SaveToDisk()
    {
        string filename = Configuration.GetLocalApplicationDataFolder() + FileAddendum + "settings.dat";

        string backupFilename = Configuration.GetLocalApplicationDataFolder() + GameSettings.FileAddendum + "settings.bak";
        try
        {
            // Rotating the previous save to .bak first gives LoadFromDisk a fallback if the new
            // write is cut short; any old .bak is deleted because File.Move throws when the
            // destination exists.
            if ( File.Exists( filename ) )
            {
                if ( File.Exists( backupFilename ) )
                    File.Delete( backupFilename );
                File.Move( filename, backupFilename );
            }
        }
        catch
        {
        }

        StringBuilder results = new StringBuilder();
        this.WriteStateToStringBuilder( results );
            try
            {
                // Normally the file was just moved away; the delete covers a failed move so the
                // write below does not add to old contents.
                if ( System.IO.File.Exists( filename ) )
                    System.IO.File.Delete( filename );
            }
            catch
            {
            }
            try
            {
                Configuration.AppendTextToFile( filename, results.ToString() );
            }
            catch
            {
            }
        
///////////////////////////////////////////////////We've finished this one

        filename = Configuration.GetLocalApplicationDataFolder() + GameSettings.FileAddendum + "inputbindings.dat";

        backupFilename = Configuration.GetLocalApplicationDataFolder() + GameSettings.FileAddendum + "inputbindings.bak";
        try
        {
            if ( File.Exists( filename ) )
            {
                if ( File.Exists( backupFilename ) )
                    File.Delete( backupFilename );
                File.Move( filename, backupFilename );
            }
        }
        catch
        {
        }


        results = new StringBuilder();
        this.WriteInputBindingsStateToStringBuilder( results );
            try
            {
                if ( System.IO.File.Exists( backupFilename ) )
                    System.IO.File.Delete( backupFilename );
            }
            catch
            {
            }
            try
            {
                Configuration.AppendTextToFile( backupFilename, results.ToString() );
            }
            catch
            {
            }

        // The old inputbindings.dat is cleared before the write, for the same reason as
        // settings.dat.
        try
        {
            if ( System.IO.File.Exists( filename ) )
                System.IO.File.Delete( filename );
        }
        catch
        {
        }
        try
        {
            Configuration.AppendTextToFile( filename, results.ToString() );
        }
        catch
        {
        }

    }

    /// <summary>
    /// Written as the first line of every save; DeserializeFromLines compares against 1 to decide
    /// whether the saved UnitPlaybacks_FollowType is kept.
    /// </summary>
    private const int SETTINGS_VERSION = 1;
    

    /// <summary>
    /// Emits one "Key:Value" line per saved setting: SettingsVersion first, then bools, integers,
    /// enums as integers, raw strings, compressed strings, the opt-out list and the statistics
    /// block. Only SettingsVersion's position matters to the reader, because it must come before
    /// UnitPlaybacks_FollowType.
    /// </summary>
    public void WriteStateToStringBuilder( StringBuilder Builder )
    {
        Builder.AppendLine("SettingsVersion:" + SETTINGS_VERSION.ToString());
        Builder.AppendLine("DisableSound:" + Configuration.WriteBool( DisableSound ));
        Builder.AppendLine("DisableMusic:" + Configuration.WriteBool( DisableMusic ));
        Builder.AppendLine("UnitPlaybacks_PauseAfterEach:" + Configuration.WriteBool( UnitPlaybacks_PauseAfterEach ));
        Builder.AppendLine("AutomaticallyCheckForUpdates:" + Configuration.WriteBool( AutomaticallyCheckForUpdates ));
        Builder.AppendLine("SizeWindow:" + Configuration.WriteBool( SizeWindow ));
        Builder.AppendLine("UseVSync2:" + Configuration.WriteBool( UseVSync ));
        Builder.AppendLine("DisableFog:" + Configuration.WriteBool( DisableFog ));
        Builder.AppendLine("DisableInternalWallMachinery:" + Configuration.WriteBool( DisableInternalWallMachinery ));
        Builder.AppendLine("DisableExplosions:" + Configuration.WriteBool( DisableExplosions ));
        Builder.AppendLine("ShowFPSInChatLog:" + Configuration.WriteBool( ShowFPSInChatLog ));
        Builder.AppendLine( "ShowImagesLoadingDuringGameplayInChatLog:" + Configuration.WriteBool( ShowImagesLoadingDuringGameplayInChatLog ) );
        Builder.AppendLine("LastShowSaveLoadByDate:" + Configuration.WriteBool( LastShowSaveLoadByDate ) );
        Builder.AppendLine("HasViewedComic:" + Configuration.WriteBool( HasViewedComic ) );
        Builder.AppendLine("IsFullscreen:" + Configuration.WriteBool( IsFullscreen ));
        Builder.AppendLine("ReduceVisualStimulation:" + Configuration.WriteBool( ReduceVisualStimulation ));
        Builder.AppendLine("EnableChatLogOffMode:" + Configuration.WriteBool( EnableChatLogOffMode ));
        Builder.AppendLine("KeyboardZoomInCenterOnCursor:" + Configuration.WriteBool( KeyboardZoomInCenterOnCursor ) );
        Builder.AppendLine("MouseZoomInCenterOnCursor:" + Configuration.WriteBool( MouseZoomInCenterOnCursor ) );
        Builder.AppendLine("AllowEdgePanningInMissions:" + Configuration.WriteBool( AllowEdgePanningInMissions ) );
        Builder.AppendLine("AllowEdgePanningInCityMap:" + Configuration.WriteBool( AllowEdgePanningInCityMap ) );
        Builder.AppendLine("AllowMouseMovement:" + Configuration.WriteBool(AllowMouseMovement));
        Builder.AppendLine("ShowBattlePopups:" + Configuration.WriteBool( ShowBattlePopups ) );
        Builder.AppendLine("ShowTargetingLasers:" + Configuration.WriteBool(ShowTargetingLasers));
        Builder.AppendLine("ShowRobotEndDayForcesWindowDuringMissions:" + Configuration.WriteBool( ShowRobotEndDayForcesWindowDuringMissions ) );
        Builder.AppendLine("DoNotRecenterViewportUnnecessarily:" + Configuration.WriteBool( DoNotRecenterViewportUnnecessarily ) );
        Builder.AppendLine("SuppressOneLineBootstrappingHints:" + Configuration.WriteBool( SuppressOneLineBootstrappingHints ) );

        Builder.AppendLine("DisableAdditiveBlending:" + Configuration.WriteBool( DisableAdditiveBlending ));
        Builder.AppendLine("DestroyMaterialsBetweenFrames:" + Configuration.WriteBool( DestroyMaterialsBetweenFrames ));
        Builder.AppendLine("DestroySpriteObjectsBetweenFrames:" + Configuration.WriteBool( DestroySpriteObjectsBetweenFrames ));

        if ( SimulateLatency )
            Builder.AppendLine("SimulateLatency:" + Configuration.WriteBool( SimulateLatency ));

        Builder.AppendLine( "LastIronman:" + Configuration.WriteBool( LastIronman ) );

        Builder.AppendLine("WindowWidth:" + WindowWidth.ToString());
        Builder.AppendLine("WindowHeight:" + WindowHeight.ToString());
        Builder.AppendLine("NetworkPort2:" + NetworkPort.ToString());
        Builder.AppendLine("MaximumTransmissionUnit:" + MaximumTransmissionUnit.ToString());
        Builder.AppendLine("soundVolume:" + soundVolume.ToString());
        Builder.AppendLine("musicVolume:" + musicVolume.ToString());
        Builder.AppendLine("ambientTrackVolume:" + ambientTrackVolume.ToString());
        Builder.AppendLine("voiceTrackVolume:" + voiceTrackVolume.ToString());
        Builder.AppendLine("FullscreenWidth:" + FullscreenWidth.ToString());
        Builder.AppendLine("FullscreenHeight:" + FullscreenHeight.ToString());
        Builder.AppendLine("FogOfWarDimness:" + FogOfWarDimness.ToString());
        Builder.AppendLine("PlaybackSpeed:" + PlaybackSpeed.ToString());
        Builder.AppendLine("FullscreenPreferredRefreshRate:" + FullscreenPreferredRefreshRate.ToString());
        Builder.AppendLine("TargetFramerate2:" + TargetFramerate.ToString());

        Builder.AppendLine("DoubleTapMilliseconds:" + DoubleTapMilliseconds.ToString());

        // Enums are cast to int, so the file holds numbers; reordering an enum's members changes
        // what an existing file loads as.
        Builder.AppendLine( "LastMapType:" + (int)LastMapType );
        Builder.AppendLine( "LastCommanderType:" + (int)LastCommanderType );
        Builder.AppendLine( "LastExoType1:" + (int)LastExoType1 );
        Builder.AppendLine( "LastExoType2:" + (int)LastExoType2 );
        Builder.AppendLine( "LastExoType3:" + (int)LastExoType3 );
        Builder.AppendLine( "LastExoType4:" + (int)LastExoType4 );
        Builder.AppendLine( "LastGeneralDifficulty:" + (int)LastGeneralDifficulty );
        if ( NumberOfMinutesToAllowPlay != DEFAULT_NumberOfMinutesToAllowPlay )
            Builder.AppendLine( "NumberOfMinutesToAllowPlay:" + NumberOfMinutesToAllowPlay.ToString() );

        Builder.AppendLine("UnitPlaybacks_FollowType:" + (int)UnitPlaybacks_FollowType );

        Builder.AppendLine("LastManualServerIP:" + LastManualServerIP);

        Builder.AppendLine("LastSavegame:" + LastSavegame );
        Builder.AppendLine("LastServerName:" + LastServerName );
        Builder.AppendLine("AdminPassword:" + AdminPassword );

        if ( AudioCheck != null && AudioCheck != "" )
            Builder.AppendLine("AudioCheck:" + Compressor.CompressStringGZip(AudioCheck ));
        Builder.AppendLine("CurrentTexturePack:" + Compressor.CompressStringGZip(CurrentTexturePack));

        Builder.AppendLine("LastProfileNameSelected:" + Compressor.CompressStringGZip(LastProfileNameSelected));

        Builder.AppendLine("CurrentControlMode:" + ((int)CurrentControlMode).ToString());

        // Append rather than AppendLine keeps the flags on one line: with seven entries this gives
        // "OptOutStatuses:" followed by seven bool texts joined by six commas, and the first flag
        // keeps a comma off the front.
        Builder.Append("OptOutStatuses:");
        bool first = true;
        for ( int i = 0; i < OptOutStatuses.Length; i++ )
        {
            if ( first )
                first = false;
            else
                Builder.Append( ',' );
            Builder.Append( OptOutStatuses[ i ] );
        }
        Builder.AppendLine();

        // Creating the set here means saving also changes the instance, since AllTimeStatistics is
        // no longer null afterwards. It goes last; the reader hands the rest of the array to
        // StatisticSet.ReadFromStringArray when it meets a "BeginningOfStatisticSet:AllTime" line.
        if ( AllTimeStatistics == null )
            AllTimeStatistics = new StatisticSet( StatisticsSetType.PerInstallation );
        AllTimeStatistics.SerializeToStringBuilder( Builder, "AllTime" );
    }
    /// <summary>
    /// Builds settings in order of preference: settings.dat, then settings.bak, then defaults. A
    /// read or parse failure in either file is logged and falls through to the next source, because
    /// DeserializeFromLines returns null on any error rather than a partial result.
    /// </summary>
    public static GameSettings LoadFromDisk()
    {
        GameSettings results = null;

        string filename = Configuration.GetLocalApplicationDataFolder() + FileAddendum + "settings.dat";
        if ( File.Exists( filename ) )
        {
            try
            {
                string[] lines = System.IO.File.ReadAllLines( filename );
                results = GameSettings.DeserializeFromLines( lines );
            }
            catch ( Exception e )
            {
                ZenmevelDebugging.ZenmevelDebugLog( e );
            }
        }
        if ( results == null )
        {
            filename = Configuration.GetLocalApplicationDataFolder() + FileAddendum + "settings.bak";
            if ( File.Exists( filename ) )
            {
                try
                {
                    string[] lines = System.IO.File.ReadAllLines( filename );
                    results = GameSettings.DeserializeFromLines( lines );
                }
                catch ( Exception e )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( e );
                }
            }
        }

        if ( results == null )
            results = new GameSettings();

        // Runs on every path, including the default one, where AudioCheck is an empty string.
        Game.Instance.CheckAudio( results.AudioCheck );

        // In developer mode the bindings are reset to defaults before the file is read; on other
        // paths the instance already holds defaults from its field initializer, so file entries
        // are layered on defaults either way.
        if ( Game.Instance.IsDeveloperMode )
            results.Bindings = InputBindings.CreateDefaultInputBindings();
        // The empty subdirectory makes this read inputbindings.dat directly in the data folder.
        results.ReadInputBindings( "", "inputbindings" );
        return results;
    }
    /// <summary>
    /// Reassigns bindings from the named .dat file; when that file does not exist it reads
    /// inputbindings.bak from the data folder instead. Errors are logged and leave whichever
    /// bindings were applied before the failure.
    /// </summary>
    public void ReadInputBindings( string SubdirectoryName, string FilenameWithoutExtension )
    {
        string filename = Configuration.GetLocalApplicationDataFolder() + SubdirectoryName + GameSettings.FileAddendum + FilenameWithoutExtension + ".dat";
        if ( File.Exists( filename ) )
        {
            try
            {
                string[] lines = System.IO.File.ReadAllLines( filename );
                DeserializeInputBindingsStateFromLines( lines );
            }
            catch ( Exception e )
            {
                ZenmevelDebugging.ZenmevelDebugLog( e );
            }
        }
        else
        {
            filename = Configuration.GetLocalApplicationDataFolder() + GameSettings.FileAddendum + "inputbindings.bak";
            if ( File.Exists( filename ) )
            {
                try
                {
                    string[] lines = System.IO.File.ReadAllLines( filename );
                    DeserializeInputBindingsStateFromLines( lines );
                }
                catch ( Exception e )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( e );
                }
            }
        }
    }

    /// <summary>
    /// Parses "Key:Value" lines into a new instance that starts from constructor defaults; unknown
    /// keys are ignored and missing keys keep their defaults. Any exception, such as
    /// Convert.ToInt32 on a non-numeric value, abandons the whole file: it is logged with the "GS1"
    /// prefix and null is returned so LoadFromDisk can try the backup.
    /// </summary>
    public static GameSettings DeserializeFromLines( string[] Lines )
    {
        GameSettings results = new GameSettings();

        // Stays -1 until a SettingsVersion line is seen, so a file without one is treated as older
        // than version 1.
        int settingsVersion = -1;
        try
        {
            for ( int i = 0; i < Lines.Length; i++ )
            {
                string line = Lines[ i ];
                // Each line is "Key:Value", split at the first colon only, so the value may itself
                // contain colons. Lines with no colon, such as blank lines, are skipped.
                string[] components = line.Split(new char[] { ':' }, 2 );
                if ( components.Length < 2 )
                    continue;
                string first = components[ 0 ];
                string second = components[ 1 ];
                switch ( first )
                {
                    case "DisableSound": results.DisableSound = Configuration.ReadBool( second ); break;
                    case "DisableMusic": results.DisableMusic = Configuration.ReadBool( second ); break;
                    case "UnitPlaybacks_PauseAfterEach": results.UnitPlaybacks_PauseAfterEach = Configuration.ReadBool( second ); break;

                    case "AutomaticallyCheckForUpdates": results.AutomaticallyCheckForUpdates = Configuration.ReadBool( second ); break;
                    case "SizeWindow": results.SizeWindow = Configuration.ReadBool( second ); break;

                    case "UseVSync2": results.UseVSync = Configuration.ReadBool( second ); break;

                    case "DisableFog": results.DisableFog = Configuration.ReadBool( second ); break;
                    case "DisableInternalWallMachinery": results.DisableInternalWallMachinery = Configuration.ReadBool( second ); break;
                    case "DisableExplosions": results.DisableExplosions = Configuration.ReadBool( second ); break;

                    case "ShowFPSInChatLog": results.ShowFPSInChatLog = Configuration.ReadBool( second ); break;
                    case "ShowImagesLoadingDuringGameplayInChatLog": results.ShowImagesLoadingDuringGameplayInChatLog = Configuration.ReadBool( second ); break;
                    // Example: with "SettingsVersion:1" earlier in the file,
                    // "UnitPlaybacks_FollowType:2" loads as (FollowType)2; if the version line is
                    // absent or comes later, the value is parsed and then replaced with NoFollow.
                    case "UnitPlaybacks_FollowType":
                        results.UnitPlaybacks_FollowType = (FollowType)Convert.ToInt32( second );
                        if ( settingsVersion < 1 )
                            results.UnitPlaybacks_FollowType = FollowType.NoFollow;
                        break;
                    case "LastShowSaveLoadByDate": results.LastShowSaveLoadByDate = Configuration.ReadBool( second ); break;
                    case "HasViewedComic": results.HasViewedComic = Configuration.ReadBool( second ); break;

                    case "IsFullscreen": results.IsFullscreen = Configuration.ReadBool( second ); break;

                    case "ReduceVisualStimulation": results.ReduceVisualStimulation = Configuration.ReadBool( second ); break;
                    case "EnableChatLogOffMode": results.EnableChatLogOffMode = Configuration.ReadBool( second ); break;

                    case "KeyboardZoomInCenterOnCursor": results.KeyboardZoomInCenterOnCursor = Configuration.ReadBool( second ); break;
                    case "MouseZoomInCenterOnCursor": results.MouseZoomInCenterOnCursor = Configuration.ReadBool( second ); break;
                    case "AllowEdgePanningInMissions": results.AllowEdgePanningInMissions = Configuration.ReadBool(second); break;
                    case "AllowEdgePanningInCityMap": results.AllowEdgePanningInCityMap = Configuration.ReadBool(second); break;
                    case "AllowMouseMovement": results.AllowMouseMovement = Configuration.ReadBool(second); break;
                    case "ShowBattlePopups": results.ShowBattlePopups = Configuration.ReadBool(second); break;
                    case "ShowTargetingLasers": results.ShowTargetingLasers = Configuration.ReadBool(second); break;
                    case "ShowRobotEndDayForcesWindowDuringMissions": results.ShowRobotEndDayForcesWindowDuringMissions = Configuration.ReadBool(second); break;
                    case "DoNotRecenterViewportUnnecessarily": results.DoNotRecenterViewportUnnecessarily = Configuration.ReadBool(second); break;
                    case "SuppressOneLineBootstrappingHints": results.SuppressOneLineBootstrappingHints = Configuration.ReadBool(second); break;
                    
                    case "DisableAdditiveBlending": results.DisableAdditiveBlending = Configuration.ReadBool( second ); break;
                    case "DestroyMaterialsBetweenFrames": results.DestroyMaterialsBetweenFrames = Configuration.ReadBool( second ); break;
                    case "DestroySpriteObjectsBetweenFrames": results.DestroySpriteObjectsBetweenFrames = Configuration.ReadBool( second ); break;
                    
                    case "SimulateLatency": results.SimulateLatency = Configuration.ReadBool( second ); break;

                    case "LastIronman": results.LastIronman = Configuration.ReadBool( second ); break;
                    
                    // Captured in a local only; it is not kept on the instance.
                    case "SettingsVersion": settingsVersion = Convert.ToInt32( second ); break;
                    case "WindowWidth": results.WindowWidth = Convert.ToInt32( second ); break;
                    case "WindowHeight": results.WindowHeight = Convert.ToInt32( second ); break;
                    case "NetworkPort2": results.NetworkPort = Convert.ToInt32( second ); break;
                    case "MaximumTransmissionUnit": results.MaximumTransmissionUnit = Convert.ToInt32( second ); break;
                    // Assigned through the properties so the Effective* floats are recomputed from
                    // the loaded integers.
                    case "soundVolume": results.SoundVolume = Convert.ToInt32( second ); break;
                    case "musicVolume": results.MusicVolume = Convert.ToInt32( second ); break;
                    case "ambientTrackVolume": results.AmbientTrackVolume = Convert.ToInt32( second ); break;
                    case "voiceTrackVolume": results.VoiceTrackVolume = Convert.ToInt32( second ); break;
                    case "FullscreenWidth": results.FullscreenWidth = Convert.ToInt32( second ); break;
                    case "FullscreenHeight": results.FullscreenHeight = Convert.ToInt32( second ); break;
                    case "FullscreenPreferredRefreshRate": results.FullscreenPreferredRefreshRate = Convert.ToInt32( second ); break;
                    case "FogOfWarDimness": results.FogOfWarDimness = Convert.ToInt32( second ); break;
                    case "PlaybackSpeed": results.PlaybackSpeed = Convert.ToInt32( second ); break;
                    case "TargetFramerate2": results.TargetFramerate = Convert.ToInt32( second ); break;

                    case "DoubleTapMilliseconds": results.DoubleTapMilliseconds = Convert.ToInt32( second ); break;
                       
                    case "LastMaxConnectedPlayers": break;

                    case "NumberOfMinutesToAllowPlay": results.NumberOfMinutesToAllowPlay = Convert.ToInt32( second ); break;

                    case "LastMapType": results.LastMapType = (CityMapType)Convert.ToInt32( second ); break;
                    case "LastCommanderType": results.LastCommanderType = (CommanderType)Convert.ToInt32( second ); break;
                    case "LastExoType1": results.LastExoType1 = (GameEntityType)Convert.ToInt32( second ); break;
                    case "LastExoType2": results.LastExoType2 = (GameEntityType)Convert.ToInt32( second ); break;
                    case "LastExoType3": results.LastExoType3 = (GameEntityType)Convert.ToInt32( second ); break;
                    case "LastExoType4": results.LastExoType4 = (GameEntityType)Convert.ToInt32( second ); break;
                    case "LastGeneralDifficulty": results.LastGeneralDifficulty = (GeneralDifficulty)Convert.ToInt32( second ); break;

                    case "LastManualServerIP": results.LastManualServerIP = second; break;

                    case "LastSavegame": results.LastSavegame = second; break;
                    case "LastServerName": results.LastServerName = second; break;
                    case "AdminPassword": results.AdminPassword = second; break;

                    case "CurrentControlMode": results.CurrentControlMode = (ControlMode)Convert.ToInt32( second ); break;

                    // These values were GZip-compressed on save, so they are decompressed here.
                    case "AudioCheck": results.AudioCheck = Compressor.DecompressStringGZip( second ); break;
                    case "CurrentTexturePack": results.CurrentTexturePack = Compressor.DecompressStringGZip( second ); break;

                    case "LastProfileNameSelected": results.LastProfileNameSelected = Compressor.DecompressStringGZip( second ); break;

                    // Split on commas and copied up to the shorter of the saved list and the
                    // seven-entry array.
                    case "OptOutStatuses":
                        string[] statuses = second.Split( ',' );
                        int j = 0;
                        while ( j < statuses.Length && j < results.OptOutStatuses.Length )
                        {
                            results.OptOutStatuses[ j ] = Configuration.ReadBool( statuses[ j ] );
                            j++;
                        }
                        break;
                    // i is passed by reference so StatisticSet.ReadFromStringArray can move the
                    // loop past the lines it consumes; for any other set name the lines after it
                    // are read as ordinary keys.
                    case "BeginningOfStatisticSet":
                        if ( second == "AllTime" )
                            results.AllTimeStatistics = StatisticSet.ReadFromStringArray( Lines, ref i, StatisticsSetType.PerInstallation );
                        break;
                }
            }
        }
        catch ( Exception e )
        {
            MainCameraLogic.Instance.LogWritten( "GS1: " + e.ToString(), e.StackTrace, LogType.Error, e );
            return null;
        }

        // A file without a statistics block still yields a non-null, empty per-installation set.
        if ( results.AllTimeStatistics == null )
            results.AllTimeStatistics = new StatisticSet( StatisticsSetType.PerInstallation );
        return results;
    }

    /// <summary>
    /// Writes one line per binding as
    /// "KeyBinding:&lt;KeyBind&gt;|key1|key2|mod1|mod2|mouse|joystick|axis|noiseIndex", using enum
    /// names so DeserializeInputBindingsStateFromLines can Enum.Parse them back.
    /// </summary>
    private void WriteInputBindingsStateToStringBuilder( StringBuilder Builder )
    {
        foreach ( KeyValuePair<KeyBind, InputBindings.InputKeyBinding> kvp in Bindings.Bindings )
        {
            Builder.Append( "KeyBinding:" );
            Builder.Append( kvp.Key.ToString() );
            if ( kvp.Value != null )
            {
                Builder.Append( "|" ).Append( kvp.Value.KeyboardKey1.ToString() );
                Builder.Append( "|" ).Append( kvp.Value.KeyboardKey2.ToString() );
                Builder.Append( "|" ).Append( kvp.Value.KeyboardModifierKey1.ToString() );
                Builder.Append( "|" ).Append( kvp.Value.KeyboardModifierKey2.ToString() );
                Builder.Append( "|" ).Append( kvp.Value.MouseKey.ToString() );
                Builder.Append( "|" ).Append( kvp.Value.JoystickKey.ToString() );
                Builder.Append( "|" ).Append( kvp.Value.Axis.ToString() );
                Builder.Append( "|" ).Append( kvp.Value.AxisNoiseCancelingIndex );
            }
            else
            {
                // A null binding still gets all eight slots, seven "None" names and a zero index,
                // so its line has the same shape as any other.
                Builder.Append( "|" ).Append( "None" );
                Builder.Append( "|" ).Append( "None" );
                Builder.Append( "|" ).Append( "None" );
                Builder.Append( "|" ).Append( "None" );
                Builder.Append( "|" ).Append( "None" );
                Builder.Append( "|" ).Append( "None" );
                Builder.Append( "|" ).Append( "None" );
                Builder.Append( "|" ).Append( "0" );
            }
            Builder.AppendLine();

        }
    }
    /// <summary>
    /// Passes each "KeyBinding" line to Bindings.ReassignBinding in file order; lines with any
    /// other key are ignored.
    /// </summary>
    private void DeserializeInputBindingsStateFromLines( string[] Lines )
    {
        InputBindings.tempReassignBindingBuffer.Clear();
        for ( int i = 0; i < Lines.Length; i++ )
        {
            try
            {
                string line = Lines[ i ];
                // Splits on every colon, which is enough because binding values are enum names and
                // numbers; a line with no colon throws on components[1], is logged with the "IB1"
                // prefix, and the loop moves on.
                string[] components = line.Split(new char[] { ':' } );
                string first = components[ 0 ];
                string second = components[ 1 ];
                switch ( first )
                {
                    case "KeyBinding":
                        try
                        {
                            string[] keyBindingComponents = second.Split(new char[] { '|' } );
                            // At least the name and six key codes are needed; shorter lines are
                            // skipped, and this continue resumes the for loop rather than the
                            // switch.
                            if ( keyBindingComponents.Length < 7 )
                                continue;
                            KeyBind kb = (KeyBind)Enum.Parse( typeof( KeyBind ), keyBindingComponents[ 0 ] );
                            KeyCode key1 = (KeyCode)Enum.Parse( typeof( KeyCode ), keyBindingComponents[ 1 ] );
                            KeyCode key2 = (KeyCode)Enum.Parse( typeof( KeyCode ), keyBindingComponents[ 2 ] );
                            KeyCode modKey1 = (KeyCode)Enum.Parse( typeof( KeyCode ), keyBindingComponents[ 3 ] );
                            KeyCode modKey2 = (KeyCode)Enum.Parse( typeof( KeyCode ), keyBindingComponents[ 4 ] );
                            KeyCode mouseKey = (KeyCode)Enum.Parse( typeof( KeyCode ), keyBindingComponents[ 5 ] );
                            KeyCode joystickKey = (KeyCode)Enum.Parse( typeof( KeyCode ), keyBindingComponents[ 6 ] );
                            CustomAxis axis = CustomAxis.None;
                            int axisNoiseCancelIndex = 5;
                            // Lines with only seven fields lack the axis and noise index, and
                            // eight-field lines lack the index; missing values come from the
                            // current binding through GetCustomAxisForBinding and
                            // GetCustomAxisNoiseCancelingIndexForBinding.
                            if ( keyBindingComponents.Length > 7 )
                                axis = (CustomAxis)Enum.Parse( typeof( CustomAxis ), keyBindingComponents[ 7 ] );
                            else
                                axis = this.Bindings.GetCustomAxisForBinding( kb );
                            if ( keyBindingComponents.Length > 8 )
                                axisNoiseCancelIndex = Convert.ToInt32( keyBindingComponents[ 8 ] );
                            else
                                axisNoiseCancelIndex = this.Bindings.GetCustomAxisNoiseCancelingIndexForBinding( kb );

                            // Any Enum.Parse or Convert failure above lands in the empty catch, so
                            // that binding keeps its prior value and nothing is logged.
                            Bindings.ReassignBinding( kb, key1, key2, modKey1, modKey2, mouseKey, joystickKey, axis, axisNoiseCancelIndex );
                        }
                        catch
                        {
                        }
                        break;
                }
            }
            catch ( Exception e )
            {
                MainCameraLogic.Instance.LogWritten( "IB1: " + e.ToString(), e.StackTrace, LogType.Error, e );
            }
        }
    }
}
