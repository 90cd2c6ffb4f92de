/*
 * Handles the game's local input, coordinate conversion and the host/client network messages. Key
 * presses recorded by LogKeyDown land in ActiveKeyBinds; ProcessChangesFromDirectControls reads
 * the pan binds each frame, moves the viewport and then clears them, and DoZoom reads the speed-up
 * bind. On the network side, a client answers C_ReceiveRequestForCustomerID with its profile name,
 * version and a flag. ServerReceivingData checks these, binds or creates a PlayerAccount, gives it
 * one of eight server slots and sends it the world through CalculateWorldDataString and
 * SendWorldDataInner. ClientReceivingData unpacks that world and then handles refusals, kicks,
 * ability uses, chat and pause messages.
 */
using UnityEngine;
using System;
using System.IO;

public partial class Game //note that it does not extend ZenmevelBehavior or the like
{
    #region overrideable events

    /// <summary>
    /// Ignored entirely, without recording the bind, while input is disabled or a cutscene runs.
    /// Otherwise the last device used sets the control mode. Every break inside the switch below
    /// still falls through to the final line, so the bind is recorded in ActiveKeyBinds even when
    /// no move order is given.
    /// </summary>
    public void LogKeyDown( KeyBind Bind, InputSource Source, float PositiveMagnitude )
    {
        if (ShouldDisableInput)
            return;
        if (Cutscene.CurrentScene != null)
            return;
        // Sources other than keyboard and gamepad leave the current control mode unchanged.
        if (Source == InputSource.Keyboard)
            Instance.GameSettings.CurrentControlMode = ControlMode.KeyboardAction;
        else if (Source == InputSource.Gamepad)
            Instance.GameSettings.CurrentControlMode = ControlMode.GamepadAction;

        switch (Bind)
        {
            case KeyBind.CenterOnExo:
                World.Instance.CenterOnCurrentSelectedUnit(false, true);
                break;

            case KeyBind.Ingame_MoveExoLeft:
            case KeyBind.Ingame_MoveExoRight:
            case KeyBind.Ingame_MoveExoDown:
            case KeyBind.Ingame_MoveExoUp:
            // A move order needs a running mission, no GUI blocking the game, and player actions
            // allowed on the local account.
            if (Instance.RunStatus == RunStatus.GameStart || !World.Instance.GetIsInMission())
                break;
            else if (ZenmevelGUIManager.Instance.GetShouldBlockInteractionWithGame())
                break;
            else if (!Instance.LocalPlayerAccount.ShouldDisallowPlayerActions)
            {
                if (this.RunStatus == RunStatus.GameStart) break;
                if (!World.Instance.GetIsInMission()) break;
                GameEntity exo = World.Instance.GetLocalExoEntity();
                if (exo == null) break;
                // The move normally starts from the exo's current tile.
                WorldMapTile fromTile = exo.GetMutable( false ).CurrentMapTile;
                // If the exo is replaying a single-tile move of its own and the replay is at least
                // 0.9 done, the move starts from that move's target tile instead. At 0.95
                // progress, for example, a press of Right plans the step east of the destination,
                // so quick repeated presses chain.
                if (World.Instance.PlaybackActionReplay != null
                    && World.Instance.PlaybackActionReplay.Type == ActionReplayType.MoveSingle
                    && World.Instance.PlaybackActionReplay.ActingEntity == exo
                    && World.Instance.PlaybackActionReplay.TimeProgressNonSim >= 0.9f)
                    fromTile = World.Instance.PlaybackActionReplay.TargetTileEffective;
                if (fromTile == null) break;
                // FourDirection.Length marks "no direction". The four cases below cover every bind
                // that reaches this point, so it stays only if a new bind is added to the outer
                // case list without a mapping here.
                FourDirection direction = FourDirection.Length; //the invalid case
                switch (Bind)
                {
                    case KeyBind.Ingame_MoveExoUp:
                        direction = FourDirection.North;//note that this is up in the UI, but does go increases the row count in game-world-land
                        break;
                     case KeyBind.Ingame_MoveExoDown:
                        direction = FourDirection.South;
                        break;
                     case KeyBind.Ingame_MoveExoLeft:
                        direction = FourDirection.West;
                        break;
                     case KeyBind.Ingame_MoveExoRight:
                        direction = FourDirection.East;
                        break;
                }
                if (direction == FourDirection.Length) break; //invalid
                Helper_GiveMovementOrder(direction);
            }
            break;
        }
        // Indexed by the enum's integer value; ProcessChangesFromDirectControls and DoZoom read
        // these entries.
        ActiveKeyBinds[(int)Bind] = Source;
    }
    /// <summary>
    /// Runs per frame and turns the pan binds recorded by LogKeyDown into viewport movement. It
    /// does nothing before a game is running, without a local account, or while a settings,
    /// bindings, escape or chat menu is drawn; in those cases the pan binds are not cleared either.
    /// </summary>
    public void ProcessChangesFromDirectControls()
    {
        if (Instance.RunStatus == RunStatus.GameStart)
            return;
        if (LocalPlayerAccount == null)
            return;
        // Disables camera pan whenever one of these menus is open
        if (SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame || InputBindingsMenu.Instance.ShouldBeDrawnNextGUIFrame
            || EditInputBindingWindow.Instance.ShouldBeDrawnNextGUIFrame || EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame
            || ChatPopup.Instance.ShouldBeDrawnNextGUIFrame
            )
            return;

        if ( !Instance.IsBlockingWindowShowing )
        {
            // The pan step shrinks as Zoom grows so the world moves at a similar on-screen rate.
            // With BasePanSpeed 10 and Zoom 0.5 the step is 20, and 40 with speed-up held; it is
            // then scaled by the game delta time. The minimum of 1 keeps panning from stopping at
            // high zoom.
            int baseAmount = UnityEngine.Mathf.CeilToInt(this.GameSettings.BasePanSpeed / Zoom);
            if ( baseAmount < 1 )
                baseAmount = 1;

            if ( Instance.ActiveKeyBinds[(int)KeyBind.Ingame_SpeedUp] != InputSource.None )
                baseAmount *= 2;

            // Up wins over Down and Right wins over Left when both of a pair are held.
            if ( Instance.ActiveKeyBinds[(int)KeyBind.Pan_Up] != InputSource.None ) {
                viewportCenterYActual -= (baseAmount * Instance.GameDeltaTime);
            }
            else if ( Instance.ActiveKeyBinds[(int)KeyBind.Pan_Down] != InputSource.None ) {
                viewportCenterYActual += (baseAmount * Instance.GameDeltaTime);
            }

            if ( Instance.ActiveKeyBinds[(int)KeyBind.Pan_Right] != InputSource.None ) {
                viewportCenterXActual += (baseAmount * Instance.GameDeltaTime);
            }
            else if ( Instance.ActiveKeyBinds[(int)KeyBind.Pan_Left] != InputSource.None ) {
                viewportCenterXActual -= (baseAmount * Instance.GameDeltaTime);
            }
            // The pan binds are cleared after use, so panning only continues while LogKeyDown
            // keeps recording them. This clearing happens only when no blocking window is showing.
            Instance.ActiveKeyBinds[(int)KeyBind.Pan_Down] = InputSource.None;
            Instance.ActiveKeyBinds[(int)KeyBind.Pan_Up] = InputSource.None;
            Instance.ActiveKeyBinds[(int)KeyBind.Pan_Right] = InputSource.None;
            Instance.ActiveKeyBinds[(int)KeyBind.Pan_Left] = InputSource.None;
        }
        // Clears the pending normal-layer direct-control entry every frame once the early checks
        // pass.
        if (Instance.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[LAYER_NORMAL] != InputSource.None)
        {
            Instance.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[LAYER_NORMAL] = InputSource.None;
        }
    }

    /// <summary>
    /// Wheel input counts only while running or paused. The exo customization window takes the
    /// wheel first. Otherwise, if GetHasOpenWindow reports no open window, one tick of zoom is
    /// applied: a negative delta zooms out, and the zoom centres on the cursor only when
    /// MouseZoomInCenterOnCursor is set.
    /// </summary>
    public void MouseWheel(float MouseWheelDelta)
    {
        if (this.RunStatus != RunStatus.Running && this.RunStatus != RunStatus.Paused)
            return;
        if (ExoCustomizationWindow.Instance.ShouldBeDrawnNextGUIFrame)
            ExoCustomizationWindow.Instance.HandleMouseWheel( MouseWheelDelta );
        else if (ZenmevelGUIManager.Instance.GetHasOpenWindow(false, true, true) == false)
            DoZoom(1, MouseWheelDelta < 0, !this.GameSettings.MouseZoomInCenterOnCursor, this.GameSettings.WheelZoomSpeed);
    }

    /// <summary>
    /// Moves the zoom by Ticks steps through a table of fixed zoom factors, so wheel and trackpad
    /// input land on the same set of values. The table is rebuilt only when it is missing or
    /// ZoomIncrements has changed since it was last built.
    /// </summary>
    private void DoZoom(int Ticks, bool ZoomOut, bool CenterZoom, float Speed)
    {
        //build the table
        //This sets up a set of zoom tiers which are all reflected
        //when you move the zoom, whether on a trackpad or a mouse
        //wheel.  So it's a lot more natural and consistent feeling.
        if (zoomTable == null || lastZoomTableIncrements != Instance.GameSettings.ZoomIncrements)
        {
            // The table holds ZoomIncrements + 1 descending factors starting at 1. The first sixth
            // of the entries use the fast decrement, the next two sixths the medium and the rest
            // the slow. With ZoomIncrements 23 there are 24 entries: fast for indices 0-3, medium
            // for 4-11 and slow for 12-23.
            zoomTable = new float[Instance.GameSettings.ZoomIncrements + 1];
            lastZoomTableIncrements = Instance.GameSettings.ZoomIncrements;
            int pairedZoomsCountForEachSpeed = zoomTable.Length / 6;
            int pairedZoomsCount2 = pairedZoomsCountForEachSpeed + pairedZoomsCountForEachSpeed;
            int pairedZoomsCount3 = pairedZoomsCountForEachSpeed + pairedZoomsCountForEachSpeed + pairedZoomsCountForEachSpeed;
            // Each decrement spreads its FInt range over the number of steps that use it, one, two
            // and three sixths of the table. The medium and slow decrements are held at no less
            // than FInt.Smallest.
            FInt zoomDecrementFast = ( FInt.FromParts( 1, 0 ) - FInt.FromParts( 0, 400 ) ) / pairedZoomsCountForEachSpeed;
            FInt zoomDecrementMedium = ( FInt.FromParts( 0, 400 ) - FInt.FromParts( 0, 150 ) ) / pairedZoomsCount2;
            FInt zoomDecrementSlow = ( FInt.FromParts( 0, 150 ) - FInt.FromParts( 0, 8 ) ) / pairedZoomsCount3;
            if ( zoomDecrementMedium < FInt.Smallest )
                zoomDecrementMedium = FInt.Smallest;
            if ( zoomDecrementSlow < FInt.Smallest )
                zoomDecrementSlow = FInt.Smallest;
            float count = 1f;
            for ( int i = 0; i < zoomTable.Length; i++ ) {
                zoomTable[i] = count;
                if ( i < pairedZoomsCountForEachSpeed )
                    count -= zoomDecrementFast.ToFloatNonSim();
                else if ( i < pairedZoomsCount3 )
                    count -= zoomDecrementMedium.ToFloatNonSim();
                else
                    count -= zoomDecrementSlow.ToFloatNonSim();
                // Once the running value falls below FullMaxZoom it is held there. The value is
                // also forced to FullMaxZoom after the second-to-last entry is stored, so the last
                // entry is always FullMaxZoom.
                if ( count < FullMaxZoom || i >= zoomTable.Length - 2 )
                    count = FullMaxZoom;
            }
        }
        // Finds the first table entry equal to or below the current effective factor. Because the
        // table descends, that is the nearest tier at or past the current zoom. If no entry
        // qualifies, the position stays 0, the top of the table.
        float currentZoomFactor = GetEffectiveAdditiveZoom( !ZoomOut );
        int arrayWhereWeAre = 0;
        for ( int i = 0; i < zoomTable.Length; i++ ) {
            if ( zoomTable[i] == currentZoomFactor ) {
                //found an exact match
                arrayWhereWeAre = i;
                break;
            }
            else if ( zoomTable[i] < currentZoomFactor ) {
                arrayWhereWeAre = i;
                break;
            }
        }
        // Speed-up doubles the step, so one wheel tick moves two tiers.
        if( Instance.ActiveKeyBinds[(int)KeyBind.Ingame_SpeedUp] != InputSource.None )
            Ticks *= 2;
        // Zooming out moves toward higher indices, which hold smaller factors. The result is
        // clamped into the table, so repeated ticks at either end stay on the first or last tier.
        if ( ZoomOut )
            arrayWhereWeAre += Ticks;
        else
            arrayWhereWeAre -= Ticks;
        if ( arrayWhereWeAre < 0 )
            arrayWhereWeAre = 0;
        else if ( arrayWhereWeAre >= zoomTable.Length )
            arrayWhereWeAre = zoomTable.Length - 1;
        currentZoomFactor = zoomTable[arrayWhereWeAre];

        // Only an actual change of factor calls SetZoomWithSpeed.
        if ( currentZoomFactor != Zoom )
            SetZoomWithSpeed( currentZoomFactor, false, CenterZoom, Speed );
    }

    /// <summary>
    /// Returns before a game is running or when there is no local player account, and does nothing
    /// otherwise.
    /// </summary>
    private void CheckForInvalidTextInterjection()
    {
        if (Instance.RunStatus == RunStatus.GameStart)
            return; //don't do anything if we're not currently on a running planet
        if (LocalPlayerAccount == null)
            return;//can't do anything if there's no player account
    }

    #endregion
    #region transform from cursor

    #region get point from cursor

    /// <summary>
    /// Converts a screen position to a world position by dividing by Zoom and adding the viewport
    /// origin.
    /// </summary>
    public ZenmevelPoint PointFromCursor( ZenmevelPoint P )
    {
        return this.PointFromCursor( P.X, P.Y );
    }

    public ZenmevelPoint PointFromCursor( int X, int Y )
    {
        // With Zoom 0.5, ViewportX 1000 and cursor X 100, the world X is 100 / 0.5 + 1000 = 1200.
        return ZenmevelPoint.Create( GetWorldDistanceFromScreenDistance( X ) + this.ViewportX, GetWorldDistanceFromScreenDistance( Y ) + this.ViewportY );
    }

    /// <summary>
    /// Generally do not use distances from cursor - this is a 
    /// special thing for when we're really sure though.
    /// </summary>
    public int GetWorldDistanceFromScreenDistance(int Distance)
    {
        // Rounds to the nearest whole world unit, so small screen distances at high zoom can round
        // to 0.
        return UnityEngine.Mathf.RoundToInt(Distance / this.Zoom);
    }
    #endregion
    #region get point to cursor

    /// <summary>
    /// Returns a fresh point built from the converted coordinates.
    /// </summary>
    public ZenmevelPoint PointToCursor( ZenmevelPoint P )
    {
        ZenmevelPoint toReturn = this.PointToCursor(P.X, P.Y);
            
        return ZenmevelPoint.Create( toReturn.X, toReturn.Y );
    }

    /// <summary>
    /// Inverse of PointFromCursor: subtract the viewport origin, then multiply by Zoom. World X
    /// 1200 with ViewportX 1000 and Zoom 0.5 gives screen X 100. Rounding on both sides means a
    /// round trip can differ by a unit.
    /// </summary>
    public ZenmevelPoint PointToCursor( int X, int Y )
    {
        X -= ViewportX;
        Y -= ViewportY;

        X = UnityEngine.Mathf.RoundToInt( X * Zoom );
        Y = UnityEngine.Mathf.RoundToInt( Y * Zoom );

        return ZenmevelPoint.Create( X, Y );
    }
    #endregion
    #endregion
    #region multiplayer logic

    public void DoNetworkHandling()
    {
    }
    
    #region Receiving Data

    /// <summary>
    /// Ignored before a game is running. A connection index with no bound account is ignored as
    /// well.
    /// </summary>
    public void ServerHasDisconnectedClient(int PlayerNumber, int ConnectionIndex)
    {
        if ( Instance.RunStatus == RunStatus.GameStart )
            return;
        PlayerAccount whosDisconnecting = World.Instance.GetPlayerAccountByConnectionIndex( ConnectionIndex );
        if ( whosDisconnecting != null )
            whosDisconnecting.HandleAccountHasDisconnected();
    }

    /// <summary>
    /// Resets this process after losing the server connection and returns it to the main menu as a
    /// host. wasInGame is captured first because the status and mode setters below overwrite the
    /// values it depends on. It chooses between the connection-failed popup and the disconnected
    /// popup, and both append the given message.
    /// </summary>
    public void ClientDisconnectedFromServer(string Message)
    {
        bool wasInGame = this.ProcessMode == global::ProcessMode.MultiplayerClient && Instance.RunStatus != RunStatus.GameStart;
        this.FreezeGameLoop = false;
        ClearAllTraceOfExistingGame();
        this.DisconnectedFromServer = true;
        Instance.SetRunStatus( RunStatus.GameStart );
        Instance.SetProcessMode( ProcessMode.SinglePlayerOrMultiplayerHost );
        NetworkClientWrapper.Instance.ShutDown( false );
        MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        if ( !wasInGame )
        {
            Instance.ShowModelessPopup( Language.Current.GetValue( "ConnectionFailedT" ), Language.Current.GetValue( "ConnectionFailed1" ) + "\n" + Message );
        }
        else
        {
            Instance.ShowModelessPopup( Language.Current.GetValue( "DisconnectedT" ), Language.Current.GetValue( "Disconnected1" ) + "\n" + Message );
        }
    }

    /// <summary>
    /// Dispatches one message from a client connection. Any exception is written to an error file
    /// instead of propagating, so one bad message does not break the host loop.
    /// </summary>
    public void ServerReceivingData( int ConnectionIndex, NetworkMessageType Type, string Message )
    {
        // The sender's receipt time is noted before parsing, so even a message that fails to parse
        // counts toward keeping the connection alive.
        PlayerAccount whosConnecting = World.Instance.GetPlayerAccountByConnectionIndex( ConnectionIndex );
        if ( whosConnecting != null )
        {
            //so we don't timeout
            whosConnecting.ServerOnly_NoteJustReceivedMessageFromThisAccount();
        }

        try
        {
            switch ( Type )
            {
                case NetworkMessageType.S_ReceiveCustomerID:

                // Login requests are dropped until this host's world is loaded.
                if ( !World.Instance.GetIsLoaded() )
                    return;//don't bother trying to set anything until they're actually to the point of wanting to load into a game
               
                PlayerAccount playerAccount;
                string customerID;
                GameVersion theirGameVersion = GameVersion.UnknownGameVersion;
                bool theirRunningSameWorld = false;
                // Fields are read in the order the client writes them in
                // C_ReceiveRequestForCustomerID: profile name, game version as an int, then a
                // bool. The early returns inside this try still release the pooled buffer through
                // the finally block.
                ZenmevelDeserializationBuffer dBuffer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer();
                try
                {
                    dBuffer.ClearAndSwitchTo( Message );
                    customerID = dBuffer.ReadString();
                    theirGameVersion = (GameVersion)dBuffer.ReadInt32();
                    theirRunningSameWorld = dBuffer.ReadBool();

                    if (theirGameVersion != _GameVersion)
                    {
                        // The refusal payload is the client's version string, then a comma, then
                        // the host's; the client splits on that comma to show both.
                        NetworkServerWrapper.Instance.SendPerConnectionIndexMessage(false, NetworkMessageType.C_NotifyOfRefusedLoginDueToVersionMismatch, Configuration.GetStringForGameVersion( theirGameVersion ) + "," + GameVersionString, ConnectionIndex);
                        return;
                    }
                    // A client whose profile name matches the host's own profile name is refused.
                    if ( customerID == Instance.CurrentLocalPlayerProfile.ProfileName )
                    {
                        NetworkServerWrapper.Instance.SendPerConnectionIndexMessage(false, NetworkMessageType.C_NotifyOfRefusedLoginDueToSameProfileNameAsHost, "", ConnectionIndex);
                        return;
                    }
                }
                finally
                {
                    ZenmevelDeserializationBuffer.ReleaseTemporaryBuffer();
                }

                // A returning profile takes over its existing account. If that account is still
                // marked connected, it is kicked first, then rebound to the new connection index.
                playerAccount = World.Instance.FindPlayerAccountByCustomerIDAndUsername( customerID );
                if ( playerAccount != null )
                {
                    if ( playerAccount.DoNotReferenceOnClient_IsConnected )
                        playerAccount.KickPlayer( true );
                    playerAccount.CurrentConnectionIndex = ConnectionIndex;
                    playerAccount.ServerOnly_NoteJustReceivedMessageFromThisAccount();
                }
                // The capacity check is skipped only for an account that is still marked
                // connected. It compares against the count of all accounts in the world, not only
                // the connected ones. With LastMaxConnectedPlayers 4 and four accounts present, a
                // new profile is refused.
                if ( playerAccount == null || !playerAccount.DoNotReferenceOnClient_IsConnected )
                {
                    if ( World.Instance.AllPlayerAccounts.Count >= Instance.GameSettings.LastMaxConnectedPlayers )
                    {
                        NetworkServerWrapper.Instance.SendPerConnectionIndexMessage( false, NetworkMessageType.C_NotifyOfRefusedLoginDueToLackOfRoom, "", ConnectionIndex );
                        return;
                    }
                }

                if (playerAccount == null)
                {
                    // A new account gets the first available exo. It is then serialized once into
                    // a pooled buffer and announced to every other account as
                    // C_NotifyOfNewPlayerAccount.
                    playerAccount = PlayerAccount.CreateBrandNew(customerID);
                    playerAccount.CurrentConnectionIndex = ConnectionIndex;
                    World.Instance.AssignFirstAvailableExoToPlayerIfHasNone( playerAccount );
                    ZenmevelSerializationBuffer buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
                    try
                    {
                        playerAccount.SerializeTo( buffer, true );
                        for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ )
                        {
                            PlayerAccount otherAccount = World.Instance.AllPlayerAccounts[i];
                            if ( otherAccount == playerAccount )
                                continue;//don't bother
                            otherAccount.ServerOnlySendMessageToThisAccount( NetworkMessageType.C_NotifyOfNewPlayerAccount, buffer );
                        }
                    }
                    finally
                    {
                        ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
                    }
                }
                if ( playerAccount != null )
                {
                    playerAccount.SetIsConnected( true );

                    //now find an available server slot
                    playerAccount.SlotOnServer = -1;
                    // Takes the lowest of the eight slots that is empty or held by a disconnected
                    // account. SlotOnServer was set to -1 just before, so a failed search leaves
                    // -1.
                    for ( int i = 0; i < 8; i++ )
                    {
                        PlayerAccount alreadyInSlot = World.Instance.GetPlayerAccountBySlotOnServer( i );
                        if ( alreadyInSlot == null || !alreadyInSlot.DoNotReferenceOnClient_IsConnected )
                        {
                            playerAccount.SlotOnServer = i;
                            break;
                        }
                    }
                    // With all eight slots taken by connected accounts, the account is marked
                    // disconnected again and an assertion failure is reported. No world data is
                    // sent.
                    if ( playerAccount.SlotOnServer < 0 )
                    {
                        //uh oh, they didn't get a slot
                        playerAccount.SetIsConnected( false );
                        ZenmevelDebugging.ProcessAssertionFailure( "ServerReceivingData:S_SendCredentials: no available player slots!" );
                        return;
                    }

                    Instance.ComposeAndSendIngameChat( string.Format( Language.Current.GetValue( "PlayerConnected" ), playerAccount.GetNameForShowingToOtherPlayers() ) );

                    // A first-time send carries this account's key ID and slot, so the client can
                    // bind its local account.
                    SendWorldDataForFirstTime(playerAccount);
                }
                break;

                // The counter is incremented even when the payload decodes to nothing usable.
                case NetworkMessageType.S_RequestAbilityUse:
                QueuedAbilityUse abilityUse = null;
                ZenmevelDeserializationBuffer abilityDBuffer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer();
                try
                {
                    abilityDBuffer.ClearAndSwitchTo( Message );
                    abilityUse = QueuedAbilityUse.DeserializeFrom( abilityDBuffer );
                }
                finally
                {
                    ZenmevelDeserializationBuffer.ReleaseTemporaryBuffer();
                }
                NumberAbilityUsesInMultiplayer++;
                if ( abilityUse == null || abilityUse.AbilityTypeData == null ) break;
                // Connection index -1 marks a request raised by this process itself. It is handed
                // directly to ClientReceivingData as an ability-use notice.
                if ( ConnectionIndex == -1 )
                {
                    //must be the server here forwarding things in SINGLEPLAYER so its all instant
                    Instance.ClientReceivingData( NetworkMessageType.C_NotifyOfAbilityUse, Message );
                } else
                {
                    //regular multiplayer path, through a client
                    //a client may only request ability uses for the player account bound to its own connection
                    if ( whosConnecting == null || whosConnecting.PlayerPrimaryKeyID != abilityUse.SendingPlayerAccountID )
                        break;
                    abilityUse.CameFromMultiplayerClientConnectionIndex = ConnectionIndex;
                    Instance.QueueAbilityUse( abilityUse );
                }
                break;

            case NetworkMessageType.S_ChatMessage:
                // The raw chat payload is copied into a pooled serialization buffer and passed on
                // through SendIngameChat.
                ZenmevelSerializationBuffer serBuffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
                try
                {
                    serBuffer.AddRaw( Message );
                    SendIngameChat( serBuffer );
                }
                finally
                {
                    ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
                }
                break;

            //For when we want to send a pause event to clients
            case NetworkMessageType.S_ReportPause:
                // A pause report from a client is relayed to all clients as C_ReportPause with the
                // same payload.
                NetworkServerWrapper.Instance.SendGlobalMessage(true,NetworkMessageType.C_ReportPause, Message);
                break;

            //We don't do anything with heartbeats right now, just affirm it keeps existing as a message type
            case NetworkMessageType.S_Heartbeat:
                break;
            default:
                // Unrecognized types are logged with the type and payload, separated by a pipe.
                Configuration.WriteToErrorFile("ServerReceivingData.txt", "Unknown server message type", Type + "|" + Message);
                break;
            }
        }
        catch ( Exception e )
        {
            Configuration.WriteToErrorFile( "ServerReceivingData.txt", "Server Receiving Data",
                e.ToString() );
        }
    }

    /// <summary>
    /// Re-sends the current world to every connected remote account. The world string is built
    /// lazily, at most once, and only if at least one such account exists. It carries -1 for key ID
    /// and slot and true for the same-world flag, so clients keep their own account binding and
    /// skip first-load steps.
    /// </summary>
    public void SendWorldDataToAllConnectedPlayers()
    {
        if ( Instance.ProcessMode == ProcessMode.MultiplayerClient )
            return;
        string compressedWorldData = "";
        for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ )
        {
            PlayerAccount account = World.Instance.AllPlayerAccounts[i];
            if ( account == Instance.LocalPlayerAccount )
                continue;
            if ( !account.DoNotReferenceOnClient_IsConnected )
                continue;
            if ( compressedWorldData == "" )
                compressedWorldData = CalculateWorldDataString( -1, -1, true );
            SendWorldDataInner( compressedWorldData, account );
        }
    }

    /// <summary>
    /// Builds a world string specific to this account and sends it. The false flag makes the client
    /// run its first-load steps.
    /// </summary>
    public void SendWorldDataForFirstTime(PlayerAccount playerAccount)
    {
        if ( Instance.ProcessMode == ProcessMode.MultiplayerClient )
            return;
        string compressedWorldData = CalculateWorldDataString( playerAccount.PlayerPrimaryKeyID, playerAccount.SlotOnServer, false );
        SendWorldDataInner( compressedWorldData, playerAccount );
    }

    /// <summary>
    /// Sends the compressed world as a single string item in C_SendWorldData. If this host has
    /// logged an unhandled exception, it also sends C_NotifyOfServerHadFatalError.
    /// </summary>
    private void SendWorldDataInner( string compressedWorldData, PlayerAccount playerAccount )
    {
        if ( Instance.ProcessMode == ProcessMode.MultiplayerClient )
            return;

        ZenmevelSerializationBuffer buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
        try
        {
            buffer.AddItem( compressedWorldData );
            playerAccount.ServerOnlySendMessageToThisAccount( NetworkMessageType.C_SendWorldData, buffer );

            if (Instance.HasLoggedUnhandledException)
            {
                // A separate new buffer is used here because the pooled temporary buffer is still
                // held until the finally block.
                ZenmevelSerializationBuffer buffer1 = new ZenmevelSerializationBuffer();
                playerAccount.ServerOnlySendMessageToThisAccount(NetworkMessageType.C_NotifyOfServerHadFatalError, buffer1);
            }
        }
        finally
        {
            ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
        }
    }

    /// <summary>
    /// Payload layout: key ID as int32, slot as int32, the same-world bool, then the world
    /// metadata; the whole buffer is GZip-compressed. The C_SendWorldData branch of
    /// ClientReceivingData reads back in exactly this order. Clients get an empty string back.
    /// </summary>
    public string CalculateWorldDataString( int PlayerPrimaryKeyID, int SlotOnServer, bool WasRunningSameWorld )
    {
        if ( Instance.ProcessMode == ProcessMode.MultiplayerClient )
            return "";
        string toReturn;
        ZenmevelSerializationBuffer buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
        try
        {
            buffer.AddItem( PlayerPrimaryKeyID );
            buffer.AddItem( SlotOnServer );
            buffer.AddItem( WasRunningSameWorld );
            World.Instance.SerializeWorldMetadataTo( buffer, true );
            toReturn = Compressor.CompressStringGZip( buffer.ToString(), false );
        }
        finally
        {
            ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
        }
        return toReturn;
    }

    /// <summary>
    /// Parses an encoded message of the form "type|payload", splitting only at the first pipe. The
    /// type must be all digits and at most 255. For example, "12|abc" dispatches type 12 with
    /// payload "abc", while "x|abc" or "300|abc" is dropped.
    /// </summary>
    public void ClientReceivingEncodedData(string EncodedMessage)
    {
        if ( EncodedMessage == "" || EncodedMessage.IndexOf( "|" ) < 0 )
            return;
        string encodedType = EncodedMessage.Substring(0,EncodedMessage.IndexOf("|"));
        string messageToPass = EncodedMessage.Substring(EncodedMessage.IndexOf("|") + 1);
        NetworkMessageType Type = NetworkMessageType.None;
        for ( int i = 0; i < encodedType.Length; i++ )
            if ( !char.IsDigit( encodedType[i] ) )
                return;//invalid number
        int intType = Convert.ToInt32(encodedType);
        if ( intType > 255 )
            return;//invalid number
        Type = (NetworkMessageType)(byte)intType;
        ClientReceivingData( Type, messageToPass );
    }

    public void ClientReceivingData(NetworkMessageType Type, string Message)
    {
        // Every non-empty payload is GZip-decompressed before dispatch. Exceptions in any branch
        // are written to an error file together with the type and payload.
        if (Message != "")
            Message = Compressor.DecompressStringGZip( Message, true );


        try
        {
            switch ( Type )
            {
                case NetworkMessageType.C_ReceiveRequestForCustomerID:
                // Receiving this request switches the process into client mode. The reply fields
                // must stay in the order the S_ReceiveCustomerID branch reads them.
                Instance.SetProcessMode(ProcessMode.MultiplayerClient);
                Instance.DisconnectedFromServer = false;
                string authenticationMessage;
                ZenmevelSerializationBuffer sBuffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
                try
                {
                    sBuffer.AddItem( Instance.CurrentLocalPlayerProfile.ProfileName);
                    sBuffer.AddItem( (int)_GameVersion);
                    sBuffer.AddItem( IsDeveloperMode );

                    authenticationMessage = sBuffer.ToString();
                }
                finally
                {
                    ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
                }
                NetworkClientWrapper.Instance.SendMessageToServer( NetworkMessageType.S_ReceiveCustomerID, authenticationMessage );
                break;

                case NetworkMessageType.C_NotifyOfRefusedLoginDueToPlayerAccountAlreadyInUse:
                string messageShown = string.Format( Language.Current.GetValue( "MessageToShowFor_C_NotifyOfRefusedLoginDueToPlayerAccountAlreadyInUse" ), Message );
                ZenmevelGUIManager.Instance.AddLocalMessage( messageShown, ColorMath.LightRed );
                ConnectionStatusWindow.Instance.SetStatus( messageShown );
                Instance.SetProcessMode(ProcessMode.SinglePlayerOrMultiplayerHost);
                this.DisconnectedFromServer = true;
                NetworkClientWrapper.Instance.ShutDown(false);
                break;

                case NetworkMessageType.C_NotifyOfRefusedLoginDueToVersionMismatch:
                // Missing fields fall back to a placeholder version string. The first field is the
                // client version the host received, and the second is the host's own version
                // string.
                string[] versionMessage = Message.Split(',');
                string theirVersionString = "?.???";
                if ( versionMessage.Length > 0 )
                    theirVersionString = versionMessage[0];
                string yourVersionString = "?.???";
                if ( versionMessage.Length > 1 )
                    yourVersionString = versionMessage[1];
                messageShown = string.Format( Language.Current.GetValue( "MessageToShowFor_C_NotifyOfRefusedLoginDueToVersionMismatch" ),
                    theirVersionString, yourVersionString );
                ZenmevelGUIManager.Instance.AddLocalMessage( messageShown,  ColorMath.LightRed );
                ConnectionStatusWindow.Instance.SetStatus( messageShown );
                Instance.SetProcessMode(ProcessMode.SinglePlayerOrMultiplayerHost);
                this.DisconnectedFromServer = true;
                NetworkClientWrapper.Instance.ShutDown(false);
                break;

                case NetworkMessageType.C_NotifyOfRefusedLoginDueToLackOfRoom:
                case NetworkMessageType.C_NotifyOfRefusedLoginDueToBan:
                case NetworkMessageType.C_NotifyOfRefusedLoginDueToTrialPlayer:
                case NetworkMessageType.C_NotifyOfRefusedLoginDueToSameProfileNameAsHost:
                // These refusals share one path. The text comes from a localization key built from
                // "MessageToShowFor_" plus the enum name. Each refusal path returns the process to
                // host mode and shuts the client down.
                messageShown = Language.Current.GetValue("MessageToShowFor_" + Type);
                ZenmevelGUIManager.Instance.AddLocalMessage( messageShown,  ColorMath.LightRed );
                ConnectionStatusWindow.Instance.SetStatus( messageShown );
                Instance.SetProcessMode(ProcessMode.SinglePlayerOrMultiplayerHost);
                this.DisconnectedFromServer = true;
                NetworkClientWrapper.Instance.ShutDown(false);
                break;

                case NetworkMessageType.C_NotifyOfAdminKick:
                case NetworkMessageType.C_NotifyOfAdminKickDueToSomeoneElseConnectingWithSameName:
                // The disconnected flag is set before quitting, and the kick message is added
                // after the game has been cleared and the main menu shown.
                this.DisconnectedFromServer = true;
                QuitGameAndTransitionToMainMenu();
                messageShown = Language.Current.GetValue("MessageToShowFor_" + Type);
                ZenmevelGUIManager.Instance.AddLocalMessage( messageShown, ColorMath.LightRed );
                break;

                case NetworkMessageType.C_SendWorldData:

                // The world payload is wrapped twice: the outer message, already decompressed
                // above, holds a string that is itself the GZip output of
                // CalculateWorldDataString.
                ZenmevelDeserializationBuffer wholeMessageDBuffer = ZenmevelDeserializationBuffer.Create( Message );
                string compressedWorldData = wholeMessageDBuffer.ReadString();
                ZenmevelDeserializationBuffer dBuffer = ZenmevelDeserializationBuffer.Create( Compressor.DecompressStringGZip( compressedWorldData, false ) );
                int assignedPlayerAccountPrimaryKeyID = dBuffer.ReadInt32();
                int assignedSlotOnServer = dBuffer.ReadInt32();
                bool wasRunningSameWorld = dBuffer.ReadBool();
                // Negative IDs or slots, as sent by SendWorldDataToAllConnectedPlayers, mean "keep
                // the current local values".
                if ( assignedPlayerAccountPrimaryKeyID < 0 && Instance.LocalPlayerAccount != null )
                    assignedPlayerAccountPrimaryKeyID = Instance.LocalPlayerAccount.PlayerPrimaryKeyID;
                if ( assignedSlotOnServer < 0 && Instance.LocalPlayerAccount != null )
                    assignedSlotOnServer = Instance.LocalPlayerAccount.SlotOnServer;

                //clear everything for now, or else it's way too powerful a desync factor
                World.Instance.ClearAllState();
                // 550 * 1024 * 1024 is 576,716,800 bytes. A full garbage collection runs only
                // above that.
                if ( System.GC.GetTotalMemory( false ) > 550 * 1024 * 1024 )
                    System.GC.Collect(); //collect when above 550 MB before we load, just to try to make room in RAM

                World.Instance.DeserializeWorldMetadataFrom( dBuffer, true );
                if ( Instance.RunStatus != RunStatus.Running )
                    Instance.SetRunStatus( RunStatus.Running );
                // The local account is looked up after deserialization because the accounts come
                // from the world metadata just read.
                if ( assignedPlayerAccountPrimaryKeyID >= 0 )
                    SetLocalPlayerAccount( World.Instance.GetPlayerAccountByPrimaryID( assignedPlayerAccountPrimaryKeyID ) );
                if ( assignedSlotOnServer >= 0 )
                    Instance.LocalPlayerAccount.SlotOnServer = assignedSlotOnServer;

                World.Instance.PerformPostWorldDeserializationDataPatchup();
                World.Instance.CenterViewportOnCurrentExo();

                if ( Instance.QueuedCrossChunkEffects.Count > 0 )
                    Instance.QueuedCrossChunkEffects.Clear();
                // Only a first-time load clears pending ability uses, queues the exit effect,
                // starts the local world, blocks drawing until assets load and hides all windows.
                // A same-world refresh skips these steps.
                if ( !wasRunningSameWorld )
                {
                    QueuedAbilityUse sendExitEffect = QueuedAbilityUse.Create( AbilityType.PlayExitCrossChunkEffectFromMainMenu );
                    Instance.CancelAllQueuedAbilityUses();
                    Instance.QueueAbilityUse( sendExitEffect );

                    World.Instance.HandleLocalWorldStart();

                    Instance.WaitUntilAllAssetsAreLoadedBeforeTryingToDraw = true; //blocks drawing until all effects have loaded

                    ZenmevelGUIManager.Instance.HideAllWindows();
                }
                break;

                case NetworkMessageType.C_NotifyOfNewPlayerAccount:
                PlayerAccount newPlayerAccount;
                ZenmevelDeserializationBuffer accountDBuffer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer();
                try
                {
                    accountDBuffer.ClearAndSwitchTo( Message );
                    // The new account is read with the current world and game versions and
                    // appended to the account list as received.
                    newPlayerAccount = PlayerAccount.DeserializeFrom( accountDBuffer, Configuration.GetCurrentWorldVersion(), true, Configuration.GetCurrentGameVersion() );
                }
                finally
                {
                    ZenmevelDeserializationBuffer.ReleaseTemporaryBuffer();
                }
                World.Instance.AllPlayerAccounts.Add( newPlayerAccount );
                break;
                
                case NetworkMessageType.C_NotifyOfAbilityUse:
                QueuedAbilityUse receivedAbilityUse;
                ZenmevelDeserializationBuffer abilityDBuffer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer();
                try
                {
                    abilityDBuffer.ClearAndSwitchTo( Message );
                    receivedAbilityUse = QueuedAbilityUse.DeserializeFrom( abilityDBuffer );
                }
                finally
                {
                    ZenmevelDeserializationBuffer.ReleaseTemporaryBuffer();
                }
                if ( receivedAbilityUse == null )
                {
                    break;
                }
                // Marked as already processed before queuing.
                receivedAbilityUse.HasAlreadyBeenProcessed = true;
                NumberAbilityUsesInMultiplayer++;
                Instance.QueueAbilityUse(receivedAbilityUse); //continue travelling down the chain

                //we need to remove this from our list of waiting on responses if it's ours
                if ( Instance.ProcessMode == ProcessMode.MultiplayerClient
                    && Instance.LocalPlayerAccount.PlayerPrimaryKeyID == receivedAbilityUse.SendingPlayerAccountID )
                {
                    for ( int i = 0; i < Instance.queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse.Count; i++ )
                    {
                        QueuedAbilityUse inList = Instance.queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse[i];
                        if ( inList.MessageID == receivedAbilityUse.MessageID )
                        {
                            Instance.queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse.RemoveAt( i );
                            i--;
                        }
                    }
                }

                break;

                case NetworkMessageType.C_ChatMessage:
                ZenmevelDeserializationBuffer chatDBuffer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer();
                try
                {
                    chatDBuffer.ClearAndSwitchTo( Message );
                    AddIngameChatMessageRaw( chatDBuffer );
                }
                finally
                {
                    ZenmevelDeserializationBuffer.ReleaseTemporaryBuffer();
                }
                break;

                //For when we're signaling a client to be 'paused' either through manual or automatic
                case NetworkMessageType.C_ReportPause:

                    //If we've told the host to pause, we should pause them on our end now so we're
                    //not sitting ahead of their ticks.
                    if (Message == "1")
                    {
                        Game.Instance.IsPausing = true;
                    }

                    //If we've told the host to unpause, we should unpause them on our end
                    else
                    {
                        Instance.SetRunStatus(RunStatus.Running);
                    }
                    break;

                //Tells the server to request a specific ID from the server - kind of like creating
                //a new instance of this specific player's macbook and creating the specific player 
                //account
                //
                // Honestly, this is never sent right now and is more of a place-holder for when we want to 
                // support having the game remember you. For now, each new session just asks for ID zero.
                case NetworkMessageType.C_ReconnectPlayer:
                // The first pipe-separated field becomes LocalPlayerNumber. Only a non-negative
                // number is sent back to the server as a string.
                string[] messageStrings = Message.Split('|');
                LocalPlayerNumber = Convert.ToInt32(messageStrings[0]);
                if(LocalPlayerNumber >= 0)
                {
                    NetworkClientWrapper.Instance.SendMessageToServer(NetworkMessageType.S_ReconnectPlayer, "" + LocalPlayerNumber);
                }
                break;

                case NetworkMessageType.C_PingResponse:
                    break;
                    
                //To notify the client that the server has thrown a fatal error.
                case NetworkMessageType.C_NotifyOfServerHadFatalError:
                // Records that the host reported a fatal error; SendWorldDataInner sends this
                // notice when the host has logged an unhandled exception.
                Instance.HasLoggedServerUnhandledException = true;
                break;

                case NetworkMessageType.C_Heartbeat:
                break;

                default:
                    Configuration.WriteToErrorFile("ClientReceivingData.txt", "Unknown client message type", Type + "|" + Message);
                    break;
            }
        }
        catch ( Exception e )
        {
            Configuration.WriteToErrorFile( "ClientReceivingData.txt", "Client Receiving Data:" + Type.ToString(), Message + "\n\n" + e.ToString() );
        }
    }

    #endregion
    /// <summary>
    /// Static, and works on Instance. It clears the game, returns to the start status and main
    /// menu, and shuts down both the client and server wrappers. Only a client is switched back to
    /// host mode.
    /// </summary>
    public static void QuitGameAndTransitionToMainMenu()
    {
        Instance.ClearAllTraceOfExistingGame();
        Instance.SetRunStatus( RunStatus.GameStart );
        if ( Instance.ProcessMode == ProcessMode.MultiplayerClient )
            Instance.SetProcessMode( ProcessMode.SinglePlayerOrMultiplayerHost );
        MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        NetworkClientWrapper.Instance.ShutDown( false );
        NetworkServerWrapper.Instance.ShutDown( false );
    }
    /// <summary>
    /// Reads the sender account ID as int32, then the text, in the order the payload was written.
    /// </summary>
    public void AddIngameChatMessageRaw( ZenmevelDeserializationBuffer InputBuffer )
    {
        int fromPlayerAccountID = InputBuffer.ReadInt32();
        string chatMessage = InputBuffer.ReadString();
        this.AddIngameChatMessageRaw( fromPlayerAccountID, chatMessage );
    }
    /// <summary>
    /// Drops the message when there is no renderer or no running game. Sender ID -57 is labelled
    /// with the localized "ServerConsole" name, and an unknown ID shows "?".
    /// </summary>
    private void AddIngameChatMessageRaw(int FromPlayerAccountID, string ChatMessage)
    {
        if (this.renderer == null || this.RunStatus == RunStatus.GameStart)
            return;
        PlayerAccount playerAccount = World.Instance.GetPlayerAccountByPrimaryID( FromPlayerAccountID );
        string playerName;
        if ( FromPlayerAccountID == -57 )
            playerName = Language.Current.GetValue( "ServerConsole" );
        else if ( playerAccount == null )
            playerName = "?";
        else
            playerName = playerAccount.GetNameForShowingToOtherPlayers();
        // The line starts with the local time in seconds, followed by the sender's name and the
        // text, each introduced by its own bracketed markup tag.
        string toShow = "[#999999]" + Configuration.ToTimeWithSecondsString( DateTime.Now ) + " [#26ff26]" + playerName + ": [#ffffff]" + ChatMessage;
        TextLine tm = new TextLine( toShow, BitmapFontType.MirForParagraphs, 14.0f, ColorMath.White );
        tm.IsDisplayUntilSet = true;
        // The line stays on screen until 30 seconds after it arrives.
        tm.DisplayUntil = DateTime.Now.AddSeconds( 30 );
        ZenmevelGUIManager.Instance.AddLocalMessage( tm );
    }
    #endregion
}
