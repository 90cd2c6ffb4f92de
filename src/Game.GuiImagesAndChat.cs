/*
 * Holds the game's static GUI image handles, frame, focus and memory counters, and version and
 * vendor settings. It also holds chat routing, a multi-stage process stepper and an update
 * download coroutine. ComposeAndSendIngameChat packs a sender key and the text into a buffer for
 * SendIngameChat. On the host, SendIngameChat either runs a "cmd:" admin command or adds the
 * message locally and relays the buffer to all players; a client forwards the buffer's string form
 * to the server. A multi-stage process advances one step per ContinueMultiStageProcess call, and
 * only after SetLastGUIMultiStageProcess has recorded that the GUI drew the current step.
 * DownloadUpdates takes queued updates one at a time and writes each to the cache folder as a zip.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;

public partial class Game
{
    #region Self-Check
    /// <summary>
    /// Set 100 seconds before the type initializes, so the time elapsed since it is already at
    /// least 100 seconds at the first comparison.
    /// </summary>
    private static DateTime lastProcessSelfCheck = DateTime.Now.AddSeconds( -100 );
    #endregion
    #region Vendor
    public static string[] VendorLines = null;
    public static string VendorURL = "http://www.store.example/buy";
    #endregion
    public static bool DEBUG_MODE = true;
    public static string StartingDirectory = "";
    public static bool HasHadPThreadError = false;
    public static bool COMMAND_LOG = false;
    #region gui sprites

    #region GameImages
    public static GameImage imgPercentageBarSmallBackground = null;
    public static GameImage imgPercentageBarSmallForeground = null;
    public static GameImage imgPercentageBarBackground = null;
    public static GameImage imgPercentageBarForeground = null;
    public static GameImage imgMainMenu = null;
    public static GameImage imgInventoryScreen = null;
    public static GameImage imgNextToInventory = null;
    public static GameImage imgCreditsDrop = null;
    /// <summary>
    /// Animation state for the main menu image, kept in static fields so it persists from one GUI
    /// call to the next.
    /// </summary>
    public static float MainMenuImageAlpha = 0;
    public static float MainMenuImageOffset = 0;
    public static bool MainMenuImageIsMovingLeft = false;
    public static GameImage imgDirectionArrow = null;
    public static GameImage imgNewText = null;
    public static GameImage imgEmptyTileOverlay = null;
    public static GameImage imgAttackableTileOverlay = null;
    public static GameImage imgEnemyAttackOverlay = null;
    public static GameImage imgAreaOfEffectSplashOverlay = null;
    public static GameImage imgWouldBeShootableIfInRangeOverlay = null;
    public static GameImage imgHomeBase = null;
    public static GameImage imgRobotCommandCenter = null;
    public static GameImage imgStore = null;
    public static GameImage imgMenu = null;
    public static GameImage imgMissionComplete_Cratered = null;
    public static GameImage imgMissionComplete_Failed = null;
    public static GameImage imgMissionComplete_Success = null;
    public static GameImage imgCustomizeArrow = null;

    //images:
    //buttons
    public static GameImage guiButton, guiButtonLight, guiButtonBlack, guiButtonClear, guiButtonDark, guiHighlightedButton;
    //tabs
    public static GameImage guiMenuTab, guiHighlighedMenuTab,
    //scrollbars
                           guiHorizontalScrollbar, guiHorizontalScrollbarThumb,
    //sliders
                           guiHorizontalSlider, guiHorizontalSliderThumb, guiHorizontalSliderThumbActive,
    //panels
                           guiPanel, guiPanelDark, guiPanelDarkness, guiPanelWhiteness,
                           guiPanelTextWhite, guiPanelTextWhiteFlatTop, guiPanelTextDarker, guiPanelTextBlue, guiPanelTextRed,

    //other
                           guiSingleSelectEntry, guiSingleSelectLabel, guiTextBox, guiTextboxActive, guiToggle, guiToggleOn,
    //scrollbars
                           guiVerticalScrollbar, guiVerticalScrollbarThumb,

    //Gear Item Frames
                          guiCommon, guiCommonHighlighted, guiUncommon, guiUncommonHighlighted, guiRare, guiRareHighlighted, guiEpic, guiEpicHighlighted, guiLegendary, guiLegendaryHighlighted;

    #region sprite9parts
    /// <summary>
    /// Nine-part mesh definitions, named after the matching gui images declared above.
    /// </summary>
    public static Sprite9PartMeshDefinition defButton, defButtonLight, defButtonBlack, defButtonClear, defButtonDark, defButtonHighlighted, defMenuTab, defMenuTabHighlighted, defVerticalScrollbar, defVerticalScrollbarThumb, defHorizontalSlider, defTextbox, defSingleSelectLabel, defSingleSelectEntry, defPanel, defPanelDark, defPanelTrans,
        defPanelTextWhite, defPanelTextWhiteFlatTop, defPanelTextDarker, defPanelTextBlue, defPanelTextRed, defPanelDarkness, defPanelWhiteness;
    //Gear Item Frames
    public static Sprite9PartMeshDefinition defCommon = null, defCommonHighlighted = null, defUncommon = null, defUncommonHighlighted = null, defRare = null, defRareHighlighted = null, defEpic = null, defEpicHighlighted = null, defLegendary = null, defLegendaryHighlighted = null;

    #endregion sprite9parts



    #endregion GameImages



    public static GameImage mainMenuSketch = null;
    public static GameImage gameLogo = null;
    public static GameImage zenmevelLogo = null;
    public static GameImage vendorLogo = null;

    #endregion gui sprites




    private static int drawCycleNonSim = 0;
    public static FloorTypeData CurrentFloorData = null;
    public static FloorEdgeTypeData CurrentFloorEdgeData = null;

    public static GameImage imgUnexploredBoundary = null;
    public static GameImage imgWallBoundary = null;

    private static List<WorldMapTile> tilesToDraw = new List<WorldMapTile>();
    private static List<WorldMapTile> workingTilesA = new List<WorldMapTile>();
    private static List<WorldMapTile> workingTilesB = new List<WorldMapTile>();


    public static bool IsFirstOnGUICallOfGUIFrame = false;
    public static bool IsLastOnGUICallBeforeActualRepaint = false;

    /// <summary>
    /// Starts one minute in the past, so the time since the last cursor move is at least a minute
    /// before the cursor has moved at all.
    /// </summary>
    public static DateTime lastCursorMovedTime = DateTime.Now.AddMinutes( -1 );
    public static ZenmevelPoint lastCursorPoint = ZenmevelPoint.ZeroZeroPoint;

    public static bool IS_STEAM_VERSION = false;
    public static bool IsUILess = false;

    public static string VendorCode = "";
    /// <summary>
    /// Static initializers in one file run in textual order, so _GameVersion is already set when
    /// GameVersionString is computed from it on the next line.
    /// </summary>
    public static GameVersion _GameVersion = Configuration.GetCurrentGameVersion();
    public static string GameVersionString = Configuration.GetStringForGameVersion( _GameVersion );

    public static int numberOfFrames = 0;
    public static float AverageFramesPerSecond = 0;

    public static int[] FramesPerSecond = new int[4];
    public static int lastUpdateSecond = 0;


    /// <summary>
    /// Readonly fixes only the list reference; its contents can still be added to and cleared.
    /// </summary>
    public static readonly List<float> perfLog_RecentAITimes = new List<float>();




    public static bool ApplicationHasFocus = true;
    public static int NumberUpdateCallsSinceLastPostRender = 0;
    public static long NumberSkippedCallsWhileApplicationDoesNotHaveFocus = 0;
    public static long NumberEntityUpdatesInMultiplayer = 0;
    public static long NumberAbilityUsesInMultiplayer = 0;
    public static int OnGUICallsSinceApplicationLastGotFocus = 0;




    /// <summary>
    /// Both stay at -1 until a measurement is assigned.
    /// </summary>
    public static long MaxWorkingSetOfProcess = -1;
    public static long WorkingSetSize = -1;




    /// <summary>
    /// The single shared instance, created during static initialization; static helpers such as
    /// IfServerThenSendStringAsChatMessageToPlayer reach the instance state through it.
    /// </summary>
    public static readonly Game Instance = new Game();

    public void SendIngameChat( ZenmevelSerializationBuffer Buffer )
    {
        if ( this.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost )
        {
            bool cmd = false;
            // The temporary buffer is released in the finally block. This also happens when the
            // method returns early for an unknown or disconnected sender, and that early return
            // skips the broadcast below as well.
            ZenmevelDeserializationBuffer tempBuffer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer();
            try
            {
                // Re-reads the outgoing buffer from its string form; the layout is an Int32 sender
                // key followed by the message string.
                tempBuffer.ClearAndSwitchTo( Buffer.ToString() );
                int playerAccountPrimaryKeyID = tempBuffer.ReadInt32();
                string message = tempBuffer.ReadString();
                string commandPrefix = "cmd:";
                //Server commands here
                if ( message.StartsWith( commandPrefix ) )
                {
                    cmd = true;
                    PlayerAccount senderAcct = World.Instance.GetPlayerAccountByPrimaryID( playerAccountPrimaryKeyID );
                    if ( senderAcct == null || !senderAcct.DoNotReferenceOnClient_IsConnected )
                        return;
                    string commandString = message.Substring( commandPrefix.Length );
                    // Splits on single spaces, then trims and drops empty pieces. For example
                    // "kick_player  12 " becomes ["kick_player", "12"].
                    string[] daSplit = commandString.Split( ' ' );
                    List<string> daSplitList = new List<string>();
                    for ( int i = 0; i < daSplit.Length; i++ )
                    {
                        daSplit[i] = daSplit[i].Trim();
                        if ( daSplit[i].Length > 0 )
                            daSplitList.Add( daSplit[i] );
                    }
                    if ( daSplitList.Count > 0 )
                    {
                        string inputCommand = daSplitList[0];
                        AdminCommandType type = AdminCommandType.None;
                        // Matches the first word against each enum name by exact, case-sensitive
                        // comparison. An unknown word leaves type as None, so the switch does
                        // nothing and, because cmd is true, nothing is broadcast or answered.
                        for ( AdminCommandType eachType = AdminCommandType.None; eachType < AdminCommandType.Length; eachType++ )
                        {
                            if ( inputCommand.Equals( eachType.ToString() ) )
                            {
                                type = eachType;
                                break;
                            }
                        }
                        switch ( type )
                        {
                            case AdminCommandType.kick_player:
                                // The command name alone counts as one entry, so a count of one
                                // means no target id was given.
                                if ( daSplitList.Count <= 1 )
                                    IfServerThenSendStringAsChatMessageToPlayer( senderAcct, Language.Current.GetValue( "CmdResponse_" + type + "_Failure_TargetParameterMissing" ) );
                                else
                                {
                                    int victimAccountPrimaryKeyID;
                                    // The target must parse as an integer primary key. For example
                                    // "kick_player abc" is rejected here before any account
                                    // lookup.
                                    if ( !int.TryParse( daSplitList[1], out victimAccountPrimaryKeyID ) )
                                        IfServerThenSendStringAsChatMessageToPlayer( senderAcct, Language.Current.GetValue( "CmdResponse_" + type + "_Failure_TargetParameterNotInteger" ) );
                                    else if ( type == AdminCommandType.kick_player && !World.Instance.IsMultiplayer )
                                    {
                                        // Kicking is refused when the world is not multiplayer.
                                        IfServerThenSendStringAsChatMessageToPlayer( senderAcct, Language.Current.GetValue( "CmdResponse_" + type + "_Failure_ProcessModeIsSinglePlayer" ) );
                                    }
                                    else
                                    {
                                        PlayerAccount victimAcct = World.Instance.GetPlayerAccountByPrimaryID( victimAccountPrimaryKeyID );
                                        if ( victimAcct == null )
                                            IfServerThenSendStringAsChatMessageToPlayer( senderAcct, Language.Current.GetValue( "CmdResponse_" + type + "_Failure_TargetPlayerAccountDoesNotExist" ) );
                                        else
                                        {
                                            // Set when the target exists but is not connected, so
                                            // the failure reply is sent in place of the success
                                            // reply.
                                            bool hasError = false;
                                            switch ( type )
                                            {
                                                case AdminCommandType.kick_player:
                                                    if ( !victimAcct.DoNotReferenceOnClient_IsConnected )
                                                    {
                                                        IfServerThenSendStringAsChatMessageToPlayer( senderAcct, Language.Current.GetValue( "CmdResponse_" + type + "_Failure_TargetPlayerAccountIsNotConnected" ) );
                                                        hasError = true;
                                                    }
                                                    else
                                                        victimAcct.KickPlayer( false );
                                                    break;
                                            }
                                            if ( !hasError )
                                                IfServerThenSendStringAsChatMessageToPlayer( senderAcct, Language.Current.GetValue( "CmdResponse_" + type + "_Success" ) );
                                        }
                                    }
                                }
                                break;
                            case AdminCommandType.reset_all_achievements:
                                // Clears the Steam achievement list and all achievements, then
                                // replaces the all-time statistics with a fresh per-installation
                                // set. The result is saved to disk, and no reply is sent to the
                                // sender.
                                Instance.GameSettings.CompletedAchievementsSteam.Clear();
                                StatisticSet.ClearAllAchievements();
                                Instance.GameSettings.AllTimeStatistics = new StatisticSet( StatisticsSetType.PerInstallation );
                                Instance.GameSettings.SaveToDisk();
                                break;
                        }
                    }
                }
                else
                {
                    // Plain messages go straight into the host's own chat log with the sender key
                    // they were sent with.
                    this.AddIngameChatMessageRaw( playerAccountPrimaryKeyID, message );
                }
            }
            finally
            {
                ZenmevelDeserializationBuffer.ReleaseTemporaryBuffer();
            }
            //second part of message send (send to all the clients)
            if ( this.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost && !cmd )
                World.Instance.ServerOnlySendToAllPlayers( NetworkMessageType.C_ChatMessage, Buffer );
        }
        else
        {
            if ( this.ProcessMode == ProcessMode.MultiplayerClient )
            {
                // Sends the same string form that the host path parses back at the start of its
                // handling.
                NetworkClientWrapper.Instance.SendMessageToServer( NetworkMessageType.S_ChatMessage, Buffer.ToString() );
            }
        }
    }

    /// <summary>
    /// Only the host acts here, and every message is sent with the sender key -57, the same key
    /// ComposeAndSendIngameChat uses while the run status is GameStart. The message goes to the one
    /// account and is also added to the host's own chat. The shared static buffer is cleared on
    /// each call, so one call must finish before the next reuses it.
    /// </summary>
    public static void IfServerThenSendStringAsChatMessageToPlayer( PlayerAccount playerAccount, string Message )
    {
        if ( Instance.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost )
        {
            tempBuffer_IfServerThenSendStringAsChatMessageToPlayer.Clear();
            tempBuffer_IfServerThenSendStringAsChatMessageToPlayer.AddItem( -57 );
            tempBuffer_IfServerThenSendStringAsChatMessageToPlayer.AddItem( Message );
            playerAccount.ServerOnlySendMessageToThisAccount( NetworkMessageType.C_ChatMessage, tempBuffer_IfServerThenSendStringAsChatMessageToPlayer );
            Instance.AddIngameChatMessageRaw( -57, Message );
        }
    }


    public void ComposeAndSendIngameChat( string InputText )
    {
        // Null or empty input sends nothing.
        if ( InputText != null && InputText != "") {
            ZenmevelSerializationBuffer buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
            try {
                // While the run status is GameStart, the sender key is -57 in place of the local
                // account's primary key.
                if ( Instance.RunStatus != RunStatus.GameStart )
                    buffer.AddItem( Instance.LocalPlayerAccount.PlayerPrimaryKeyID );
                else
                    buffer.AddItem( -57 );
                buffer.AddItem( InputText );
                SendIngameChat( buffer );
            }
            finally
            {
                // Released only after SendIngameChat returns, since both the host and client paths
                // read the buffer during that call.
                ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
            }
        }
    }


    public static bool HasGivenOrderThisFrame = false;






    public void StartMultiStageProcess( MultiStageProcessType Process )
    {
        // A second process cannot start while one is running; the request is answered with a buzz
        // sound and dropped.
        if ( this.CurrentMultiStageProcess != MultiStageProcessType.None )
        {
            Instance.PlaySound( "Buzz", SoundType.Interface );
            return;
        }

        this.CurrentMultiStageProcess = Process;
        this.CurrentMultiStageProcessStep = 0;
        // Setting the recorded GUI state to None and -1 makes it differ from step 0.
        // ContinueMultiStageProcess therefore waits until SetLastGUIMultiStageProcess runs after a
        // draw.
        this.LastGUIMultiStageProcess = MultiStageProcessType.None;
        this.LastGUIMultiStageProcessStep = -1;
    }

    public void StopMultiStageProcess()
    {
        this.CurrentMultiStageProcess = MultiStageProcessType.None;
        // Step -1 marks no active step.
        this.CurrentMultiStageProcessStep = -1;
    }

    public void ContinueMultiStageProcess()
    {
        // Steps advance only once the GUI has recorded the exact process and step now current, so
        // each step is drawn at least once before the next runs.
        if ( this.LastGUIMultiStageProcess != this.CurrentMultiStageProcess
             || this.LastGUIMultiStageProcessStep != this.CurrentMultiStageProcessStep ) // The GUI must have drawn the screen before we continue
            return;
        switch ( this.CurrentMultiStageProcess )
        {
            case MultiStageProcessType.GameInit:
                // ContinueInitializeGame returning false ends the process.
                if ( !this.ContinueInitializeGame() )
                    this.StopMultiStageProcess();
                break;
            default:
                // Any other value throws, including None. If the GUI has recorded the idle state
                // after a stop, a call here reaches this throw.
                throw new Exception( this.CurrentMultiStageProcess + " not defined!" );
        }
        // The step counter does not advance after a stop, so it stays at -1.
        if ( CurrentMultiStageProcess != MultiStageProcessType.None )
            this.CurrentMultiStageProcessStep++;


        //every time we step to the next step, also check the memory threshold
        if ( System.GC.GetTotalMemory( false ) > 576716800 /*550 MB*/ )
            System.GC.Collect( 0 );
    }

    /// <summary>
    /// Called by the GUI after drawing; it copies the current process and step so the gate in
    /// ContinueMultiStageProcess opens.
    /// </summary>
    public void SetLastGUIMultiStageProcess()
    {
        this.LastGUIMultiStageProcess = this.CurrentMultiStageProcess;
        this.LastGUIMultiStageProcessStep = this.CurrentMultiStageProcessStep;
    }

    #region update checking


    public System.Collections.IEnumerator DownloadUpdates()
    {
        // A non-null UpdateWWW means a download is already running, so at most one runs at a time.
        if ( UpdatesToDownload.Count > 0 && UpdateWWW == null )
        {
            VersionData versionData = UpdatesToDownload[0];
            // The entry is removed before downloading, so a failed update is not retried by the
            // next call.
            UpdatesToDownload.RemoveAt( 0 );
            using ( WWW www = UpdateWWW = new WWW( versionData.DownloadLocation ) )
            {
                // The count is raised before the yield and lowered after the using block, on both
                // the success and failure paths.
                Game.Instance.inProgressWWWCount++;
                yield return UpdateWWW;
                bool goodUpdate = false;
                // If UpdateWWW was set to null while this coroutine waited, the rest of the queue
                // is dropped. The using block still disposes the request through its local www
                // variable.
                if ( UpdateWWW == null )
                    UpdatesToDownload.Clear();
                else
                {
                    try
                    {
                        if ( UpdateWWW.error == null )
                            goodUpdate = true;
                    }
                    catch
                    {
                        // An exception while reading the error state also drops the rest of the
                        // queue.
                        UpdatesToDownload.Clear();
                    }
                }


                // A cancelled update is downloaded but neither written to disk nor recorded.
                if ( goodUpdate && !HasCanceledUpdate )
                {
                    if ( UpdateWWW.error == null )
                    {
                        // The file is named from the cache folder path, the version number and
                        // ".zip". FileMode.Create overwrites any file of the same name.
                        using ( FileStream stream = new FileStream( UpdateCacheFolder + versionData.VersionNumber + ".zip", FileMode.Create ) )
                        {
                            stream.Write( UpdateWWW.bytes, 0, UpdateWWW.bytes.Length );
                            stream.Close();
                        }
                        // Only updates written to disk are added to DownloadedUpdates.
                        DownloadedUpdates.Add( versionData );
                    }
                    else
                    {
                        UpdatesToDownload.Clear();
                    }
                }
            }
            Game.Instance.inProgressWWWCount--;
            // Clearing the field lets the next call start the next queued update.
            UpdateWWW = null;
        }
    }

    public static int LoadedUpdateWWWs = 0;
    public static int LoadedUpdateWWWErrors = 0;

    #endregion

    #region memory and self process checks


    private static bool wasBlockedLastCheck = false;
    #endregion memory and self process checks

    /// <summary>
    /// The single buffer reused by IfServerThenSendStringAsChatMessageToPlayer, which clears it at
    /// the start of each call.
    /// </summary>
    private static ZenmevelSerializationBuffer tempBuffer_IfServerThenSendStringAsChatMessageToPlayer = new ZenmevelSerializationBuffer();
}
