/*
 * Handles several per-frame and maintenance jobs for the game singleton. It picks a pooled sprite
 * object whose pool matches an image's exact pixel size. It shuts the application down on player
 * builds. It parses an update feed into official and beta lists, queues and downloads those
 * updates, writes a version list and launches an external updater. It also turns each frame's
 * keyboard and GUI mouse events into input contexts, map panning, entity selection, mission starts
 * and attack orders. Mouse handling is split into a pass before the GUI draws and a pass after it.
 * The second pass only acts on clicks that no GUI zone consumed.
 */
using System.IO;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public partial class Game
{
    #region SpriteObjectHelpers

    /// <summary>
    /// Returns the next object from the sprite pool whose size exactly equals the image's width by
    /// height. It returns null if the image is null or its texture is not ready, or if the size is
    /// still non-positive after one repair attempt. It also returns null, after logging, if no pool
    /// has that size. Matching is by width first and then height, so orientation matters: 128x72
    /// gets the sn128x72 pool, but 72x128 matches no width case and falls through to the log.
    /// </summary>
    public SpriteObject GetSpriteForImage( IGameImage Img )
    {
        if ( Img == null || !Img.IsTextureReady )
            return null;

        // A zero or negative size gets exactly one repair call. It is then checked again, so a
        // texture that stays broken returns null instead of reaching the size switch.
        if ( Img.SpriteWidth <= 0 || Img.SpriteHeight <= 0 )
        {
            Img.TryToRepairMissingTexture();
            //second attempt at fixing width/height stuff...
            if ( Img.SpriteWidth <= 0 || Img.SpriteHeight <= 0 )
                return null;
        }

        // A width with no matching height breaks out of its case rather than returning. Every
        // unmatched size therefore ends at the shared logging below. To support a new size, add a
        // pool field and a case here.
        switch ( Img.SpriteWidth )
        {
            case 2:
                if ( Img.SpriteHeight == 2 )
                    return sn2x2.GetNextSpriteObject();
                break;
            case 4:
                switch ( Img.SpriteHeight )
                {
                    case 4:
                        return sn4x4.GetNextSpriteObject();
                    case 128:
                        return sn4x128.GetNextSpriteObject();
                }
                break;
            case 8:
                if ( Img.SpriteHeight == 8 )
                    return sn8x8.GetNextSpriteObject();
                break;
            case 16:
                switch ( Img.SpriteHeight )
                {
                    case 16:
                        return sn16x16.GetNextSpriteObject();
                    case 32:
                        return sn16x32.GetNextSpriteObject();
                }
                break;
            case 32:
                switch ( Img.SpriteHeight )
                {
                    case 32:
                        return sn32x32.GetNextSpriteObject();
                    case 64:
                        return sn32x64.GetNextSpriteObject();
                    case 128:
                        return sn32x128.GetNextSpriteObject();
                }
                break;
            case 48:
                if ( Img.SpriteHeight == 48 )
                    return sn48x48.GetNextSpriteObject();
                break;
            case 64:
                switch ( Img.SpriteHeight )
                {
                    case 8:
                        return sn64x8.GetNextSpriteObject();
                    case 32:
                        return sn64x32.GetNextSpriteObject();
                    case 64:
                        return sn64x64.GetNextSpriteObject();
                    case 128:
                        return sn64x128.GetNextSpriteObject();
                    case 256:
                        return sn64x256.GetNextSpriteObject();
                    case 512:
                        return sn64x512.GetNextSpriteObject();
                }
                break;
            case 96:
                if ( Img.SpriteHeight == 96 )
                    return sn96x96.GetNextSpriteObject();
                break;
            case 128:
                switch ( Img.SpriteHeight )
                {
                    case 4:
                        return sn128x4.GetNextSpriteObject();
                    case 16:
                        return sn128x16.GetNextSpriteObject();
                    case 32:
                        return sn128x32.GetNextSpriteObject();
                    case 64:
                        return sn128x64.GetNextSpriteObject();
                    case 72:
                        return sn128x72.GetNextSpriteObject();
                    case 128:
                        return sn128x128.GetNextSpriteObject();
                    case 256:
                        return sn128x256.GetNextSpriteObject();
                    case 512:
                        return sn128x512.GetNextSpriteObject();
                    case 768:
                        return sn128x768.GetNextSpriteObject();
                }
                break;
            case 256:
                switch ( Img.SpriteHeight )
                {
                    case 32:
                        return sn256x32.GetNextSpriteObject();
                    case 64:
                        return sn256x64.GetNextSpriteObject();
                    case 128:
                        return sn256x128.GetNextSpriteObject();
                    case 256:
                        return sn256x256.GetNextSpriteObject();
                    case 512:
                        return sn256x512.GetNextSpriteObject();
                    case 768:
                        return sn256x768.GetNextSpriteObject();
                    case 1024:
                        return sn256x1024.GetNextSpriteObject();
                }
                break;
            case 384:
                switch ( Img.SpriteHeight )
                {
                    case 128:
                        return sn384x128.GetNextSpriteObject();
                    case 384:
                        return sn384x384.GetNextSpriteObject();
                }
                break;
            case 512:
                switch ( Img.SpriteHeight )
                {
                    case 16:
                        return sn512x16.GetNextSpriteObject();
                    case 32:
                        return sn512x32.GetNextSpriteObject();
                    case 64:
                        return sn512x64.GetNextSpriteObject();
                    case 128:
                        return sn512x128.GetNextSpriteObject();
                    case 256:
                        return sn512x256.GetNextSpriteObject();
                    case 512:
                        return sn512x512.GetNextSpriteObject();
                    case 768:
                        return sn512x768.GetNextSpriteObject();
                    case 1024:
                        return sn512x1024.GetNextSpriteObject();
                }
                break;
            case 640:
                if ( Img.SpriteHeight == 640 )
                    return sn640x640.GetNextSpriteObject();
                break;
            // Width 664 is only accepted with height 1024. Any other height breaks to the log.
            case 664:
                if ( Img.SpriteHeight == 1024 )
                    return sn664x1024.GetNextSpriteObject();
                break;
            case 768:
                switch ( Img.SpriteHeight )
                {
                    case 128:
                        return sn768x128.GetNextSpriteObject();
                    case 180:
                        return sn768x180.GetNextSpriteObject();
                    case 256:
                        return sn768x256.GetNextSpriteObject();
                    case 384:
                        return sn768x384.GetNextSpriteObject();
                    case 512:
                        return sn768x512.GetNextSpriteObject();
                    case 768:
                        return sn768x768.GetNextSpriteObject();
                    case 1280:
                        return sn768x1280.GetNextSpriteObject();
                }
                break;
            case 1024:
                switch ( Img.SpriteHeight )
                {
                    case 64:
                        return sn1024x64.GetNextSpriteObject();
                    case 256:
                        return sn1024x256.GetNextSpriteObject();
                    case 512:
                        return sn1024x512.GetNextSpriteObject();
                    case 1024:
                        return sn1024x1024.GetNextSpriteObject();
                }
                break;
            case 1280:
                if ( Img.SpriteHeight == 1280 )
                    return sn1280x1280.GetNextSpriteObject();
                break;
            case 1284:
                if ( Img.SpriteHeight == 1284 )
                    return sn1284x1284.GetNextSpriteObject();
                break;
            case 1536:
                if ( Img.SpriteHeight == 1536 )
                    return sn1536x1536.GetNextSpriteObject();
                break;
            case 1920:
                switch ( Img.SpriteHeight )
                {
                    case 1080:
                        return sn1920x1080.GetNextSpriteObject();
                    case 1280:
                        return sn1920x1280.GetNextSpriteObject();
                }
                break;
            case 2048:
                if ( Img.SpriteHeight == 2048 )
                    return sn2048x2048.GetNextSpriteObject();
                break;
            // Width 4096 is only accepted with height 2400.
            case 4096:
                if ( Img.SpriteHeight == 2400 )
                    return sn4096x2400.GetNextSpriteObject();
                break;
        }

        // Only reached for sizes with no pool. The message goes to the debug log and to the
        // on-screen DebugText so the size can be seen in a running build.
        ZenmevelDebugging.ZenmevelDebugLog(
            "Cannot Get Sprite for texture '" + Img.ImageDisplayName + "' because No standard image size " +
            Img.SpriteWidth + "x" + Img.SpriteHeight + "!", Verbosity.Displayed );
        Instance.DebugText = "No standard image size " + Img.SpriteWidth + "x" + Img.SpriteHeight + "!";
        return null;
    }

    #endregion

    /// <summary>
    /// Does nothing in the editor and the web player, so callers such as the updater launch keep
    /// running there. On every other platform it saves settings if they exist, shuts down
    /// Steamworks, and only then quits. This order means settings are written before the process
    /// ends.
    /// </summary>
    public void ForceClose()
    {
        switch ( Configuration.GetApplicationPlatform() )
        {
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.WindowsWebPlayer:
            case RuntimePlatform.OSXWebPlayer:
                //Can't quit from the editor or the web player
                break;
            default:
                if ( Instance.GameSettings != null )
                    Instance.GameSettings.SaveToDisk();
                Steamworks.Shutdown();
                Application.Quit();
                break;
        }
    }

    #region UpdaterLogic

    public void CheckForUpdates( MonoBehaviour Behavior )
    {
    }

    /// <summary>
    /// Rebuilds OfficialUpdates and BetaUpdates from XML text. Both lists are cleared first, so
    /// unreadable XML or a missing root leaves them empty. Each update element's text is expected
    /// as an ID, a pipe, then a payload, with a leading B marking a beta. Only IDs above the
    /// current game version are kept. A beta is dropped if it is older than the highest official ID
    /// seen so far, so document order matters. With version 100 and entries 105, B103, B107 in that
    /// order, 105 and B107 are kept. If B103 came before 105, it would be kept too.
    /// </summary>
    private void ParseUpdatesIntoList( string Data )
    {
        OfficialUpdates.Clear();
        BetaUpdates.Clear();
        XmlDocument xmlDoc = null;
        XmlElement root = null;
        try
        {
            using ( var sReader = new System.IO.StringReader( Data ) )
            {
                xmlDoc = new XmlDocument();
                // Clearing the resolver stops XmlDocument from fetching external DTDs or entities
                // named in the downloaded text while it loads.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load( sReader );
                root = xmlDoc.DocumentElement;
            }
        }
        catch
        {
            //Something bad happened...
            return;
        }

        // Any exception in the load above returns early, and an empty document gives a null root.
        // Either way the lists stay cleared.
        if ( root == null )
            return;

        // The running game version, as an integer, is the baseline. It also seeds the
        // highest-official tracker used for beta filtering.
        int ActualNews = Configuration.GetIntForGameVersion( _GameVersion );

        int OfficialVersion = ActualNews;
        int BetaVersion = ActualNews;

        int ThisUpdateID;
        bool IsBeta = false;
        string[] split;
        foreach ( XmlNode updateNode in ( root.GetElementsByTagName( "update" ) ) )
        {
            try
            {
                // An entry with no pipe throws when split[1] is read. A non-numeric ID throws in
                // Convert.ToInt32. The empty catch below skips just that entry, and parsing goes
                // on with the next one.
                split = updateNode.InnerText.Split( '|' );
                IsBeta = split[0].StartsWith( "B" );
                // Replace strips every B in the field, not only the leading one, before the number
                // is parsed.
                ThisUpdateID = Convert.ToInt32( split[0].Replace( "B", "" ) );

                //Need to know if we want to actually add this update to the updates list...
                if ( ThisUpdateID > ActualNews )
                {
                    if ( IsBeta )
                    {
                        // Compares against the highest official ID found in earlier entries only,
                        // so later official entries do not remove a beta that was already added.
                        if ( ThisUpdateID < OfficialVersion )
                            continue;
                        if ( ThisUpdateID > BetaVersion )
                            BetaVersion = ThisUpdateID;
                        BetaUpdates.Add( VersionData.Create( ThisUpdateID, split[1] ) );
                    }
                    else
                    {
                        if ( ThisUpdateID > OfficialVersion )
                            OfficialVersion = ThisUpdateID;
                        OfficialUpdates.Add( VersionData.Create( ThisUpdateID, split[1] ) );
                    }
                }
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Fills the updater command for the current platform and makes sure the local update cache
    /// folder exists. Windows player and editor builds start the executable in the base directory
    /// directly, with shell execution. Every other platform runs the system open command against an
    /// app bundle, with arguments and without shell execution. StartUpdateProcess calls this first
    /// because it lists files in the folder this creates.
    /// </summary>
    public void SetUpdaterVariables()
    {
        //Init updater variables...
        string BaseDir = "";
        if ( Configuration.GetApplicationPlatform() == RuntimePlatform.WindowsPlayer ||
             Configuration.GetApplicationPlatform() == RuntimePlatform.WindowsEditor )
        {
            BaseDir = Configuration.CurrentBaseDirectory;
            UpdaterFile = BaseDir + "BionicAutoupdater-windows.exe";
            UpdaterArguments = "";
            UpdaterNoShell = false;
        }
        else
        {
            BaseDir = Configuration.CurrentBaseDirectory;
            UpdaterFile = "open";
            // The trailing --args passes everything after it to the launched app.
            // RunExternalUpdater later appends the updates directory argument to this string.
            UpdaterArguments =
                "-a '" + BaseDir + "BionicAutoUpdater-osx.app' -n --args ";
            UpdaterNoShell = true;
        }

        if ( UpdaterFile == "" )
        {
            Instance.ShowInternalPopup( Language.Current.GetValue( "Err_GeneralH" ),
                                        Language.Current.GetValue( "Err_NoUpdater" ) );
            return;
        }

        // The cache sits under the local application-data folder. CreateDirectory runs only when
        // the folder is missing.
        UpdateCacheFolder = Configuration.GetLocalApplicationDataFolder() + "updates/";
        if ( !Directory.Exists( UpdateCacheFolder ) )
            Directory.CreateDirectory( UpdateCacheFolder );
    }

    /// <summary>
    /// Prepares a fresh download run. Official updates take precedence: beta updates are queued
    /// only when the official list is empty, and the two are never mixed. The chosen list is sorted
    /// by version ascending, so 107, 105 downloads as 105 then 107. The cancel flag is reset so
    /// StartDownloadingNextUpdate will act again.
    /// </summary>
    public void StartUpdateProcess()
    {
        //Perform variable initialization
        SetUpdaterVariables();

        //Queue for all our updates...
        HasCanceledUpdate = false;

        UpdatesToDownload.Clear();
        VersionData vData;
        if ( Instance.OfficialUpdates.Count > 0 )
        {
            Instance.OfficialUpdates.Sort( ( v1, v2 ) => v1.VersionNumber.CompareTo( v2.VersionNumber ) );
            foreach ( var versionData in Instance.OfficialUpdates )
            {
                vData = versionData;
                UpdatesToDownload.Add( vData );
            }
        }
        else if ( Instance.BetaUpdates.Count > 0 )
        {
            Instance.BetaUpdates.Sort( ( v1, v2 ) => v1.VersionNumber.CompareTo( v2.VersionNumber ) );
            foreach ( var versionData in Instance.BetaUpdates )
            {
                vData = versionData;
                UpdatesToDownload.Add( vData );
            }
        }

        //Clear any and all existing update files...
        string[] fileNames = Directory.GetFiles( UpdateCacheFolder );
        foreach ( string fileName in fileNames ) File.Delete( fileName );
    }

    /// <summary>
    /// Meant to be called repeatedly. It does nothing without an updater path or cache folder, or
    /// after a cancel. While items remain queued and no download is in flight, it starts the
    /// DownloadUpdates coroutine on the main camera's behaviour, unless a pthread error was
    /// recorded earlier. Once the queue is empty and something was downloaded, it writes the list
    /// file and launches the updater.
    /// </summary>
    public void StartDownloadingNextUpdate()
    {
        if ( UpdaterFile == "" || UpdateCacheFolder == "" || HasCanceledUpdate )
            return;

        if ( UpdatesToDownload.Count > 0 )
        {
            if ( UpdateWWW == null )
            {
                // When this flag is set, no coroutine is started. A local warning is posted
                // instead, and the queue stays as it is.
                if ( HasHadPThreadError )
                {
                    ZenmevelGUIManager.Instance.AddLocalMessage(
                                                             "Could not download update because of pthread_getschedparam error!  Advice: save your game and restart the program asap.",
                                                             ColorMath.LightRed );
                }
                else
                    MainCameraLogic.Instance.StartCoroutine( DownloadUpdates() );
            }
        }
        else if ( DownloadedUpdates.Count > 0 )
        {
            //all done - generate the updates list and then run the external program - but only if the www object is not in use

            if ( UpdateWWW == null )
            {
                // The list is written in ascending order with single spaces between versions.
                // Downloads of 107 and 105 produce the text 105 107.
                DownloadedUpdates.Sort( ( v1, v2 ) => v1.VersionNumber.CompareTo( v2.VersionNumber ) );
                {
                    bool first = true;
                    // Passing false as the append argument makes the writer overwrite any earlier
                    // list instead of adding to it.
                    using ( StreamWriter sr = new StreamWriter( UpdateCacheFolder + "updatelist.txt", false ) )
                    {
                        foreach ( VersionData vData in DownloadedUpdates )
                        {
                            if ( first )
                                first = false;
                                else
                                sr.Write( " " );
                            sr.Write( vData.VersionNumber.ToString() );
                        }
                        sr.Close();
                    }
                }

                // Clearing the list keeps a later call from rewriting the file and trying to
                // launch again.
                DownloadedUpdates.Clear();

                RunExternalUpdater( false );
            }
        }
    }

    /// <summary>
    /// Launches the updater with the cache folder as its updates directory, then asks the game to
    /// close. Unless ForceRun is set, it runs at most once. The flag is set before the launch
    /// attempt, so a failed launch is not retried automatically. Because ForceClose does nothing in
    /// the editor or web player, the game keeps running there after a successful launch.
    /// </summary>
    public void RunExternalUpdater( bool ForceRun )
    {
        if ( !ForceRun )
        {
            if ( hasExternalBeenRun )
                return;
        }


        hasExternalBeenRun = true;

        // In the no-shell path the stored arguments come first and the updates directory is
        // appended after them. A failure shows a popup that includes the attempted command.
        if ( UpdaterNoShell )
        {
            try
            {
                System.Diagnostics.Process.Start(
                                                 new ProcessStartInfo( UpdaterFile,
                                                                       UpdaterArguments + " --updatesdir \"" +
                                                                       UpdateCacheFolder + "\"" )
                                                 {UseShellExecute = false} );

                //Close us down...
                Instance.ForceClose();
            }
            catch
            {
                Instance.ShowInternalPopup( Language.Current.GetValue( "Err_GeneralH" ),
                                            Language.Current.GetValue( "UpdatePackageFailed1" ) + UpdaterFile +
                                            UpdaterArguments + "\n\n" +
                                            Language.Current.GetValue( "UpdatePackageFailed2" ) );
            }
        }
        else
        {
            try
            {
                // The shell path passes only the updates directory argument. A failure here is
                // swallowed, and no message is shown.
                System.Diagnostics.Process.Start( UpdaterFile,
                                                  " --updatesdir \"" + UpdateCacheFolder + "\"" );

                //Close us down...
                Instance.ForceClose();
            }
            catch
            {
                //Should never happen; mono should be set up properly for this to work...
            }
        }
    }

    #endregion

    /// <summary>
    /// Per-frame keyboard step. It refreshes the mouse position and resets the once-per-frame order
    /// flag. While the Steam overlay is open, the loading window is due to draw, or cross-chunk
    /// effects are queued, it wipes all input state and stops, so keys held across those moments do
    /// not fire afterwards. It also stops if there are no settings or bindings. Otherwise it
    /// rebuilds the context flags from scratch and lets the bindings check keys against them.
    /// </summary>
    public void CheckInput()
    {
        ZenmevelMouseInput.Instance.UpdateMouseLocationFromUpdate();
        HasGivenOrderThisFrame = false;

        if ( Steamworks.IsOverlayActive ||
             LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame ||
             Instance.QueuedCrossChunkEffects.Count > 0 )
        {
            ClearAllInputDueToHavingRecentlyRegainedFocus();
            return;
        }

        //Probably shouldn't check for input if we're in the menu...
        if ( Instance.GameSettings == null || Instance.GameSettings.Bindings == null )
            return;



        // Every context is reset each call, so a context stays active only if a rule below sets it
        // again this frame.
        for ( int i = 0; i < (int) InputContext.Length; i++ )
            InputBindings.ActiveInputContexts[i] = false;

        InputBindings.ActiveInputContexts[(int) InputContext.Default] = true;
        InputBindings.ActiveInputContexts[(int) InputContext.ModalChat] = ZenmevelGUIManager.Instance.WindowTakingKeyboardInput != null;
        if (Instance.RunStatus != RunStatus.GameStart)
        {
            InputBindings.ActiveInputContexts[(int) InputContext.Play] = true;
            // Text-input UI bindings are active only while playing and no window takes keyboard
            // input. If a chat window is open, ModalChat is true and both this flag and the one
            // mirroring it are false. During GameStart only Default, and ModalChat when it
            // applies, can be active.
            InputBindings.ActiveInputContexts[(int) InputContext.ModalTextInputUI] =
                InputBindings.ActiveInputContexts[(int) InputContext.Play]
                && !InputBindings.ActiveInputContexts[(int) InputContext.ModalChat];

            InputBindings.ActiveInputContexts[(int) InputContext.ButUIDoesntAllowModalTextInput] =
                InputBindings.ActiveInputContexts[(int) InputContext.ModalTextInputUI];
        }

        Instance.GameSettings.Bindings.CheckKeys();
    }

    /// <summary>
    /// Drops every trace of held input. That covers the context flags, current and last-step binds,
    /// pending direct-control presses, GUI alias activations, raw key flags, Unity's input axes,
    /// and the working lists that CheckKeys fills. Clearing the last-step binds too means nothing
    /// looks like a continuing hold on the next step.
    /// </summary>
    public void ClearAllInputDueToHavingRecentlyRegainedFocus()
    {
        int i;
        for ( i = 0; i < (int) InputContext.Length; i++ )
            InputBindings.ActiveInputContexts[i] = false;

        for ( i = 0; i < ActiveKeyBinds.Length; i++ )
        {
            ActiveKeyBinds[i] = InputSource.None;
            KeyBindsActiveLastStep[i] = InputSource.None;
        }

        for ( i = 0; i < DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress.Length; i++ )
            DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[i] = InputSource.None;

        KeyBindsActivatedByGUIAliasLastFrame.Clear();

        for ( i = 0; i < ActiveKeyboardKeyCodes.Length; i++ )
            ActiveKeyboardKeyCodes[i] = false;

        Input.ResetInputAxes();

        InputBindings.CheckKeys_keyboardBindingsToFire.Clear();
        InputBindings.CheckKeys_keyBindsSuppressedByOverridingSpecificityOrContextBindingThisCall.Clear();
    }

    /// <summary>
    /// First GUI-pass mouse step. It refreshes the mouse position from the GUI event and forwards
    /// wheel movement with its sign flipped, so a delta.y of 3 calls MouseWheel with -3. Non-mouse
    /// events stop after the wheel check. Because of that, the dropdown closing and middle-drag
    /// panning below only run on mouse events.
    /// </summary>
    public void CheckMouseInputFromGUIBeforeDrawGUI()
    {
        ZenmevelMouseInput.Instance.UpdateMouseLocationFromGUI();

        if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.scrollWheel )
        {
            float MouseWheel = -ZenmevelMouseInput.Instance.ExtendedUseEvent.delta.y;
            if ( MouseWheel != 0 )
                Instance.MouseWheel( MouseWheel );
        }

        if ( !ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse )
            return;

        // A press outside the expanded dropdown's bounds closes it together with the active
        // textbox. A press inside leaves both open for the GUI to handle.
        if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.mouseDown )
        {
            //clicked, everything would be in front of a catcher precisely if it's open
            if ( ZenmevelGUIManager.Instance.ExpandedDropdown != null &&
                 !ZenmevelGUIManager.Instance.ExpandedDropdownWindowBounds.Contains(
                                                                                 ZenmevelMouseInput.Instance.ScreenPoint
                                                                                     .ToVector2() ) )
            {
                ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();
            }
        }



        // While the middle-drag bind is held, the viewport center moves opposite to the cursor's
        // screen movement, converted to world units, so the map follows the cursor. Moving 10
        // pixels right subtracts the world distance of 10 pixels from the center X. The -9999
        // point marks that no previous position exists. The first event of a drag therefore only
        // records a position and does not jump the view.
        if ( Instance.ActiveKeyBinds[(int) InputCommand.MapMiddleDrag] != InputSource.None )
        {
            if ( lastMiddleDragPoint != ZenmevelMouseInput.Instance.ScreenPoint &&
                 lastMiddleDragPoint.X != -9999 )
            {
                int dX = ZenmevelMouseInput.Instance.ScreenPoint.X - lastMiddleDragPoint.X;
                int dY = ZenmevelMouseInput.Instance.ScreenPoint.Y - lastMiddleDragPoint.Y;
                if ( dX != 0 || dY != 0 )
                    SetViewportCenter( ViewportCenterX - GetWorldDistanceFromScreenDistance( dX ),
                                       ViewportCenterY -
                                       GetWorldDistanceFromScreenDistance( dY ) );
            }
            lastMiddleDragPoint = ZenmevelMouseInput.Instance.ScreenPoint;
        }
        else
            lastMiddleDragPoint = ZenmevelPoint.Create( -9999, -9999 );
    }

    /// <summary>
    /// Second GUI-pass mouse step. GUI zones get the event first. If one uses it, all four
    /// unhandled-button flags are cleared, so the click cannot also act on the game world. First
    /// left presses go to OnLeftMouseDownFirst. A held left button acts only on Repaint events, so
    /// it runs once per GUI frame instead of once for every event. On a mouse-up with a click type
    /// that no zone used, the registered mouse-up listeners get a turn.
    /// </summary>
    public void CheckMouseInputFromGUIAfterDrawGUI()
    {
        bool EventWasUsed = ZenmevelRawGUIManager.Instance.LetZonesProcessMouseInput( ZenmevelMouseInput.Instance );
        if ( EventWasUsed )
        {
            ZenmevelMouseInput.Instance.IsUnhandledLeftMouseDownFirstEvent = false;
            ZenmevelMouseInput.Instance.IsUnhandledLeftMouseDownOngoingEvent = false;
            ZenmevelMouseInput.Instance.IsUnhandledRightMouseDownFirstEvent = false;
            ZenmevelMouseInput.Instance.IsUnhandledRightMouseDownOngoingEvent = false;
        }
        if ( ZenmevelMouseInput.Instance.IsUnhandledLeftMouseDownFirstEvent )
            OnLeftMouseDownFirst();
        else if ( ZenmevelMouseInput.Instance.IsUnhandledLeftMouseDownOngoingEvent && Event.current.type == EventType.Repaint )
            OnLeftMouseDownOngoing();
        if ( ZenmevelMouseInput.Instance.IsUnhandledRightMouseDownFirstEvent )
            OnRightMouseDownFirst();

        if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse &&
             ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.mouseUp &&
             ZenmevelMouseInput.Instance.ForGUI_GetClickType() != GUIClickType.None &&
             !EventWasUsed )
        {
            if ( ZenmevelRawGUIManager.Instance.LetNextMouseUpListenersProcessMouseUp( ZenmevelMouseInput.Instance ) )
                return;
        }
    }

    /// <summary>
    /// Starts a new input step. The current binds are copied into the last-step array before the
    /// current array is cleared. Comparing the two later tells a new press from a held one, which
    /// only works if the copy comes before the clear. Raw key flags are cleared for the step as
    /// well.
    /// </summary>
    public void ClearKeyDownsForBeginningOfNewStep()
    {
        for ( int i = 0; i < (int)KeyBind.Length; i++ )
        {
            KeyBindsActiveLastStep[i] = ActiveKeyBinds[i];
            ActiveKeyBinds[i] = InputSource.None;
        }

        for ( int i = 0; i < ActiveKeyboardKeyCodes.Length; i++ )
            ActiveKeyboardKeyCodes[i] = false;
    }

    public void OnAnyKeyDown()
    {
    }

    /// <summary>
    /// True while the game menu shows or any of the loading, binding-edit or chat windows is due to
    /// draw next GUI frame.
    /// </summary>
    public bool ShouldDisableInput
    {
        get
        {
            return Instance.IsMenuShowing
               || LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame
               || EditInputBindingWindow.Instance.ShouldBeDrawnNextGUIFrame
               || ChatPopup.Instance.ShouldBeDrawnNextGUIFrame;
        }
    }
    
    /// <summary>
    /// Handles a new left click on the game world, but only while the game is running. An open
    /// quick-confirm popup treats the click as cancel and consumes it. An open window, or a cursor
    /// inside a GUI window, returns without consuming. After that, the first matching case wins.
    /// Clicking the local exo, while mouse movement is allowed and no direction is active, runs the
    /// wait logic. Clicking a friendly entity selects it. Otherwise a left click action is tried,
    /// and if none applies the selection is cleared. Every branch after the window check consumes
    /// the event.
    /// </summary>
    public void OnLeftMouseDownFirst()
    {
        if ( Instance.RunStatus != RunStatus.Running )
            return;

        if ( QuickConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame )
        {
            QuickConfirmPopup.Instance.HandleCancelClick();
            if ( ZenmevelMouseInput.Instance.IsUnhandledLeftMouseDownFirstEvent )
                ZenmevelMouseInput.Instance.ConsumeMouseDownEvent( false, true );
            return;
        }


        if ( ZenmevelGUIManager.Instance.GetHasOpenWindow( false, true, true ) ||
             ZenmevelMouseInput.Instance.InsideGUIWindow )
            return;

        // MouseMovementCurrentDirection equal to FourDirection.Length means no movement direction
        // is active, as the inverse check in OnLeftMouseDownOngoing also shows.
        if ( ZenmevelMouseInput.Instance.IsUnhandledLeftMouseDownFirstEvent &&
             Instance.GetEffectiveAllowMouseMovement() &&
            Instance.MouseMovementCurrentDirection == FourDirection.Length &&
            World.Instance.GetLocalExoEntity() != null &&
            WorldMapTile.EntityBeingHoveredOver == World.Instance.GetLocalExoEntity())
        {
            Helper_DoActualLocalWaitLogic();
            ZenmevelMouseInput.Instance.ConsumeMouseDownEvent( false, false );
        }
        else if ( ZenmevelMouseInput.Instance.IsUnhandledLeftMouseDownFirstEvent &&
             WorldMapTile.EntityBeingHoveredOver != null &&
             WorldMapTile.EntityBeingHoveredOver.GetEffectiveIsFriendlyToPlayerTeam(false) )
        {

            // Selection stores the entity's primary key. A right click later looks it up to issue
            // attack orders.
            World.Instance.LocalSelectedEntityID = WorldMapTile.EntityBeingHoveredOver.PrimaryKeyID;
            ZenmevelMouseInput.Instance.ConsumeMouseDownEvent( false, false );
        }
        else if ( ZenmevelMouseInput.Instance.IsUnhandledLeftMouseDownFirstEvent &&
                  CheckForClickAction(true) )
        {
            ZenmevelMouseInput.Instance.ConsumeMouseDownEvent( false, false );
        }
        else
        {
            World.Instance.LocalSelectedEntityID = -1;
            ZenmevelMouseInput.Instance.ConsumeMouseDownEvent( false, false );
        }
    }

    /// <summary>
    /// Runs once per GUI repaint while the left button is held. It keeps giving a movement order in
    /// the current direction, but only in a mission, with mouse movement allowed and a direction
    /// set.
    /// </summary>
    public void OnLeftMouseDownOngoing()
    {
        if ( Instance.RunStatus != RunStatus.Running )
            return;

        if ( !World.Instance.GetIsInMission() )
            return;

        if ( Instance.GetEffectiveAllowMouseMovement() &&
             Instance.MouseMovementCurrentDirection != FourDirection.Length )
            Helper_GiveMovementOrder( Instance.MouseMovementCurrentDirection );
    }

    /// <summary>
    /// Mouse movement needs the settings option, no GUI blocking game interaction, and an active
    /// mission. A failing check returns false at once.
    /// </summary>
    public bool GetEffectiveAllowMouseMovement()
    {
        if ( !Instance.GameSettings.AllowMouseMovement )
            return false;
        if ( ZenmevelGUIManager.Instance.GetShouldBlockInteractionWithGame() )
            return false;
        if ( !World.Instance.GetIsInMission() )
            return false;
        return true;
    }

    public void ClearAllSelectionFields()
    {
        World.Instance.LocalSelectedEntityID = -1;
    }

    /// <summary>
    /// Handles a new right click. It needs a running game and a player allowed to act. An open
    /// quick-confirm popup treats the right click as confirm, which mirrors the left-click cancel.
    /// Open windows block it. If the right-click action gives no order, the selection is cleared.
    /// Unlike the left-click path, this method does not consume the event itself after the popup
    /// check.
    /// </summary>
    public void OnRightMouseDownFirst()
    {
        if ( Instance.RunStatus != RunStatus.Running )
            return;
        if ( Instance.LocalPlayerAccount.ShouldDisallowPlayerActions )
            return;

        if ( QuickConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame )
        {
            QuickConfirmPopup.Instance.HandleConfirmClick();
            if ( ZenmevelMouseInput.Instance.IsUnhandledRightMouseDownFirstEvent )
                ZenmevelMouseInput.Instance.ConsumeMouseDownEvent( false, true );
            return;
        }

        if ( ZenmevelGUIManager.Instance.GetHasOpenWindow( false, true, true ) ||
             ZenmevelMouseInput.Instance.InsideGUIWindow )
            return;


        bool hasActualOrder = false;

        if ( CheckForClickAction( false ) )
            hasActualOrder = true;
        
        if (!hasActualOrder)
            Instance.ClearAllSelectionFields();
    }

    /// <summary>
    /// Performs the click action. GetAbilityTypeThatWouldResultFromClicking runs the same checks
    /// with execution turned off, so a preview and an actual click cannot disagree about the
    /// outcome.
    /// </summary>
    public bool CheckForClickAction( bool IsLeft )
    {
        AbilityType damnItCsharpGivesErrors;
        return InnerCheckForClickAction( IsLeft, false, out damnItCsharpGivesErrors );
    }

    public AbilityType GetAbilityTypeThatWouldResultFromClicking( bool IsLeft )
    {
        AbilityType ThingThatWouldResult;
        InnerCheckForClickAction( IsLeft, true, out ThingThatWouldResult );
        return ThingThatWouldResult;
    }

    /// <summary>
    /// Decides what a click would do and returns true when it counts as an order. When
    /// DoNotActuallyExecuteAction is false, it also carries the order out. A left click on an
    /// eligible city map node starts a mission there. A right click with a selected entity fires
    /// that entity's last ring-menu system at the hovered entity's tile or at the hovered tile.
    /// AbilityTypeThatWouldResult is None whenever a block, missing selection or failed check stops
    /// the action.
    /// </summary>
    public bool InnerCheckForClickAction( bool IsLeft, bool DoNotActuallyExecuteAction,
                                          out AbilityType AbilityTypeThatWouldResult )
    {
        AbilityTypeThatWouldResult = AbilityType.None;
        if ( ZenmevelGUIManager.Instance.GetShouldBlockInteractionWithGame() )
            return false;
        if ( Instance.LocalPlayerAccount.ShouldDisallowPlayerActions )
            return false;

        AbilityTypeThatWouldResult = AbilityType.None;
        bool hasActualOrder = false;

        if ( IsLeft && WorldMapTile.CityMapNodeBeingHoveredOver != null )
        {
            // A node is eligible only if the campaign has not ended, it was never attempted, it
            // lies within the commander's deployment range and no mission result window is
            // showing. Once these hold, the click counts as an order even if the power check below
            // stops the launch.
            if ( World.Instance.DetectedCampaignEnd == GameEndType.None &&
                WorldMapTile.CityMapNodeBeingHoveredOver.State == CityMapNodeState.NotAttempted &&
                 WorldMapTile.CityMapNodeBeingHoveredOver.GetFogOfWarDistance() <= World.Instance.CommanderData.CityMapDeploymentRange
                 && !MissionResultWindow.Instance.ShouldBeDrawnNextGUIFrame)
            {
                hasActualOrder = true;
                AbilityTypeThatWouldResult = AbilityType.StartMissionAtCityMapNode;
                if ( !DoNotActuallyExecuteAction )
                {
                    // The shared temporary buffer collects the power-imbalance text for the popup.
                    // Releasing it in finally means it is freed even if the check or popup throws.
                    ZenmevelCharacterBuffer errorBuffer = ZenmevelCharacterBuffer.AcquireTemporaryBuffer();
                    try
                    {
                        if ( !World.Instance.GetAreAllExosPowerBalanced( errorBuffer ) )
                        {
                            Popup.Instance.Show(
                                                Language.Current.GetValue(
                                                                          "CannotStartMission_PowerImbalance_Header" ),
                                                Language.Current.GetValue(
                                                                          "CannotStartMission_PowerImbalance_Body" ) +
                                                "\n" + errorBuffer.ToString(), false, OptOutType.None );
                        }
                        else
                        {
                            QueuedAbilityUse qAbilUse = QueuedAbilityUse.Create( AbilityType.StartMissionAtCityMapNode );
                            // The queued ability carries the node's primary key in Magnitude,
                            // which tells the handler which node to deploy to.
                            qAbilUse.Magnitude = WorldMapTile.CityMapNodeBeingHoveredOver.PrimaryKeyID;
                            Instance.QueueAbilityUse( qAbilUse );
                        }
                    }
                    finally
                    {
                        ZenmevelCharacterBuffer.ReleaseTemporaryBuffer();
                    }
                }
            }
        }
        else if ( !IsLeft && World.Instance.LocalSelectedEntityID != -1 )
        {
            GameEntity selectedEntity =
                World.Instance.FindGameEntityByID( World.Instance.LocalSelectedEntityID, false );
            if ( selectedEntity != null )
            {
                // The firing system is the one that the entity's last ring-menu item type resolves
                // to. Its mutable data supplies the ammo and disabled state checked below.
                AIMutableGameEntityData ent = selectedEntity.GetMutable( false );
                EntitySystem originSys = selectedEntity.LastRingMenuItemType.GetSystemFrom( selectedEntity, false );
                AIMutableSystemData sys = originSys.GetMutable( false );

                // The out-of-ammo sound and floating text only play in execute mode. They do not
                // end the method, so a click on a target still counts as an order.
                if ( sys.CalculateCurrentAmmo() <= 0 && !DoNotActuallyExecuteAction )
                {
                    Instance.PlaySound( "OutOfAmmo", SoundType.GeneralSound );
                    selectedEntity.AddFloatingText( Language.Current.GetValue( "OutOfAmmo" ), ColorMath.White );
                }
                //If we clicked on a valid tile, try to fire!
                if ( WorldMapTile.EntityBeingHoveredOver != null && WorldMapTile.EntityBeingHoveredOver.GetMutable( false ).CurrentMapTile != null )
                {
                    // A hovered entity standing on a tile takes priority over a bare hovered tile.
                    // The click counts as an order even when the weapon turns out to be disabled
                    // or the shot is not allowed.
                    hasActualOrder = true;
                    if ( sys.IsDisabled != 0 )
                    {
                        ZenmevelGUIManager.Instance.AddLocalMessage(
                                                                 string.Format(
                                                                               Language.Current.GetValue(
                                                                                                         "CannotUseDisabledWeapon" ),
                                                                               originSys.TypeData.Name ),
                                                                 ColorMath.LightRed );
                    }
                    else if ( sys.CalculateCurrentAmmo() > 0 &&
                              World.Instance.GetCanEntityShootAtTileNow( selectedEntity, originSys,
                                                                         WorldMapTile.EntityBeingHoveredOver.GetMutable( false ).CurrentMapTile,
                                                                         false, false, false, false ) )
                    {
                        // Holding the place-mine modifier turns the order into a ground shot.
                        // Without it the order is a direct shot.
                        if ( Instance.ActiveKeyBinds[(int) InputCommand.AbilityModPlaceMine] != InputSource.None )
                            AbilityTypeThatWouldResult = AbilityType.DirectAttackOrderFromPlayer_GroundShot;
                        else
                            AbilityTypeThatWouldResult = AbilityType.DirectAttackOrderFromPlayer_DirectShot;


                        WorldMapTile tileToTarget =
                            WorldMapTile.EntityBeingHoveredOver.GetMutable( false ).CurrentMapTile;
                        if ( !DoNotActuallyExecuteAction )
                            Helper_DoClickAttackOrderLogic( originSys, selectedEntity, tileToTarget);
                    }
                }
                else if ( WorldMapTile.TileBeingHoveredOver != null )
                {
                    // The tile branch passes the place-mine modifier state into the shot check.
                    // Unlike the entity branch, it does not check ammo before that call.
                    hasActualOrder = true;
                    if ( sys.IsDisabled != 0 )
                        ZenmevelGUIManager.Instance.AddLocalMessage(
                                                                 string.Format(
                                                                               Language.Current.GetValue(
                                                                                                         "CannotUseDisabledWeapon" ),
                                                                               originSys.TypeData.Name ),
                                                                 ColorMath.LightRed );
                    else if ( World.Instance.GetCanEntityShootAtTileNow( selectedEntity, originSys,
                                                                         WorldMapTile.TileBeingHoveredOver,
                                                                         false,
                                                                         Instance.ActiveKeyBinds[(int) InputCommand.AbilityModPlaceMine] != InputSource.None,
                                                                         true, false ) )
                    {
                        if ( Instance.ActiveKeyBinds[(int) InputCommand.AbilityModPlaceMine] != InputSource.None )
                            AbilityTypeThatWouldResult = AbilityType.DirectAttackOrderFromPlayer_GroundShot;
                        else
                            AbilityTypeThatWouldResult = AbilityType.DirectAttackOrderFromPlayer_DirectShot;

                        WorldMapTile tileToTarget = WorldMapTile.TileBeingHoveredOver;
                        if ( !DoNotActuallyExecuteAction )
                            Helper_DoClickAttackOrderLogic( originSys, selectedEntity, tileToTarget );
                    }
                }
            }
        }


        return hasActualOrder;
    }
}
