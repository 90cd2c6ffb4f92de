using System;
using System.Collections.Generic;

/// <summary>
/// This represents a single connected player, PER GAME, NOT per computer! Players have their own missions, and shared influence, and a shared world.
/// Note that this is different than an Actor -- look at the Actor class to understand the difference. An actor is an LO, an MO, an alien, a commander... a player does not
/// have an MO, for instance.
/// </summary>
public class PlayerAccount
{
    public int PlayerPrimaryKeyID;
    public String Username = null;

    public int LastControlledExoID = -1;
    public ZenmevelPoint LastControlledExoLocation = ZenmevelPoint.ZeroZeroPoint;
    public bool HaveViewedExoCustomizationWindowSinceEndOfLastMission = false;

    public int PlayerRandomSeed;

    /// <summary>
    /// Don't reference this during your turn or anything if you're a client. Also, note that you probably want to NOT use this anyway - use
    /// ServerSaysThisPlayerAccountIsActiveNonSim instead.
    /// </summary>
    /// <returns></returns>
    public bool DoNotReferenceOnClient_IsConnected
    {
        get
        {
            if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient)
            {
                ZenmevelDebugging.ProcessAssertionFailure("Unsupported use: PlayerAccount.IsConnected referenced when ProcessMode==MultiplayerClient");
                return false;
            }

            //if this player is you, we'll allow it on the host too, since the server is always active when you are
            if (Game.Instance.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost)
            {
                if (Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID == this.PlayerPrimaryKeyID)
                    return true;

                if (!World.Instance.IsMultiplayer)
                    return false;
            }

            return this.isConnected;
        }
    }

    public bool ServerSaysThisPlayerAccountIsActiveNonSim = false;

    public int CurrentConnectionIndex = -1;
    private bool isConnected = false;
    /// <summary>
    /// Setting the same value twice returns early, so the host's active flag is only copied on a
    /// real change.
    /// </summary>
    public void SetIsConnected( bool IsConnected )
    {
        if ( this.isConnected == IsConnected )
            return;

        this.isConnected = IsConnected;

        //do this right away, because the client waits a moment to go back to non-sim clock mode for other reasons
        if ( Game.Instance.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost )
            this.ServerSaysThisPlayerAccountIsActiveNonSim = IsConnected;
    }
    public int SlotOnServer = -1;

    private System.DateTime serverOnly_TimeOfLastMessageReceivedFromThisAccount = System.DateTime.Now;
    private int numberOfChecksSinceTimeOfLastMessageWasInActiveRange = 0;
    /// <summary>
    /// Any message resets the inactivity clock and the check counter and marks the account
    /// connected again.
    /// </summary>
    public void ServerOnly_NoteJustReceivedMessageFromThisAccount()
    {
        if ( Game.Instance.ProcessMode != ProcessMode.SinglePlayerOrMultiplayerHost )
            ZenmevelDebugging.TellTheDeveloper( "PlayerAccount.ServerOnly_NoteJustReceivedMessageFromThisAccount called when not on server!" );

        this.serverOnly_TimeOfLastMessageReceivedFromThisAccount = System.DateTime.Now;
        this.numberOfChecksSinceTimeOfLastMessageWasInActiveRange = 0;

        this.SetIsConnected( true );
    }
    /// <summary>
    /// Returns true only when no message has arrived for over 30 seconds and this is the 101st or
    /// later check in that state; the counter grows only while the account is stale. The local
    /// account is never booted.
    /// </summary>
    public bool ServerOnly_CheckForNeedToAutoDisconnectDueToInactivity()
    {
        if ( Game.Instance.ProcessMode != ProcessMode.SinglePlayerOrMultiplayerHost )
            ZenmevelDebugging.TellTheDeveloper( "PlayerAccount.ServerOnly_CheckForNeedToAutoDisconnectDueToInactivity called when not on server!" );

        //never count you
        if ( Game.Instance.LocalPlayerAccount == this )
            return false;

        if ( this.serverOnly_TimeOfLastMessageReceivedFromThisAccount.CompareTo( System.DateTime.Now.AddSeconds( -30 ) ) < 0 )
        {
            this.numberOfChecksSinceTimeOfLastMessageWasInActiveRange++;

            //after NN ticks (ie, 10 seconds or so), we boot this account
            if ( this.numberOfChecksSinceTimeOfLastMessageWasInActiveRange > 100 )
                return true;
        }

        return false;
    }



    /// <summary>
    /// True when a blocking window is open or when more than one move or attack replay is queued; a
    /// single one still allows input.
    /// </summary>
    public bool ShouldDisallowPlayerActions
    {
        get
        {
            if (ZenmevelGUIManager.Instance.GetHasOpenWindow(false, true, true))
                return true;

            //if something is moving already, then we should not allow this move to run
            int numberOfMatchingReplaysSoFar = 0;
            for ( int i = 0; i < World.Instance.OfficialActionReplaysToPlay.Count; i++ )
            {
                ActionReplay replay = World.Instance.OfficialActionReplaysToPlay[i];

                switch ( replay.Type )
                {
                    case ActionReplayType.MoveSingle:
                    case ActionReplayType.MoveMulti:
                    case ActionReplayType.AttackTile_GroundShot:
                    case ActionReplayType.AttackTile_DirectShot:
                        numberOfMatchingReplaysSoFar++;
                        if ( numberOfMatchingReplaysSoFar > 1 )
                            return true;
                        break;
                }
            }

            return false;
        }
    }


    public FactionOwnership CurrentPhaseFactionOwnership
    {
        get
        {
            return FactionOwnership.PlayerSquad;
        }
    }


    
    private List<ActionReplay> QueuedActionReplaysForAccount_ServerOnly = new List<ActionReplay>();
    public void QueuedActionReplaysForAccount_ServerOnly_Clear()
    {
        this.QueuedActionReplaysForAccount_ServerOnly.Clear();
    }
    /// <summary>
    /// Safe on an empty queue, where it returns false; GetFirst and RemoveFirst below throw on an
    /// empty list instead.
    /// </summary>
    public bool QueuedActionReplaysForAccount_ServerOnly_GetFirstMatchesType( ActionReplayType Type )
    {
        if ( this.QueuedActionReplaysForAccount_ServerOnly.Count <= 0 )
            return false;

        ActionReplay replay = this.QueuedActionReplaysForAccount_ServerOnly[0];

        return replay.Type == Type;
    }
    public ActionReplay QueuedActionReplaysForAccount_ServerOnly_GetFirst()
    {
        return this.QueuedActionReplaysForAccount_ServerOnly[0];
    }
    public int QueuedActionReplaysForAccount_ServerOnly_Count()
    {
        return this.QueuedActionReplaysForAccount_ServerOnly.Count;
    }
    public void QueuedActionReplaysForAccount_ServerOnly_RemoveFirst()
    {
        this.QueuedActionReplaysForAccount_ServerOnly.RemoveAt( 0 );
    }
    public void QueuedActionReplaysForAccount_ServerOnly_LogUsage()
    {

    }
    public void QueuedActionReplaysForAccount_ServerOnly_Add( ActionReplay Replay )
    {
        this.QueuedActionReplaysForAccount_ServerOnly.Add( Replay );
    }
    public bool QueuedActionReplaysForAccount_ServerOnly_CanAdd()
    {
        return true;
    }




    private PlayerAccount() //force use of factory
    {
    }

    /// <summary>
    /// Takes the next primary key from the world and registers the account in AllPlayerAccounts
    /// right away.
    /// </summary>
    public static PlayerAccount CreateBrandNew( String Username )
    {
        PlayerAccount newAccount = new PlayerAccount();
        newAccount.PlayerPrimaryKeyID = World.Instance.GetNextPlayerPrimaryKeyID();
        newAccount.Username = Username;
        newAccount.PlayerRandomSeed = Configuration.PermanentRandom.Next();
        World.Instance.AllPlayerAccounts.Add( newAccount );
        return newAccount;
    }

    /// <summary>
    /// The field order here must match DeserializeFrom exactly. The active flag is written only for
    /// network sends, so disk and network data differ in layout.
    /// </summary>
    public void SerializeTo( ZenmevelSerializationBuffer OutputBuffer, bool IsForSendingOverNetwork )
    {
        OutputBuffer.AddItem( this.PlayerPrimaryKeyID );
        OutputBuffer.AddItem( this.Username );
        OutputBuffer.AddItem( this.PlayerRandomSeed );

        OutputBuffer.AddItem( this.LastControlledExoID );
        OutputBuffer.AddItem( this.HaveViewedExoCustomizationWindowSinceEndOfLastMission );

        if ( IsForSendingOverNetwork )
        {
            OutputBuffer.AddItem( this.ServerSaysThisPlayerAccountIsActiveNonSim );

            //note that bot IDs and the exo coords and such are not given out here, since those are sent when an exo becomes visible, which is harder for a player account to keep track of
        }
    }
    
    /// <summary>
    /// Raises GlobalLastPlayerPrimaryKeyID to at least this ID, so accounts created after a load
    /// never reuse a loaded key.
    /// </summary>
    public static PlayerAccount DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, WorldSerializationVersion WorldDeserializationVersion,
                                           bool IsLoadingFromNetwork, GameVersion GameVersionIfLoadingPlayerOrNPCFromDisk )
    {
        PlayerAccount newAccount = new PlayerAccount();
        newAccount.PlayerPrimaryKeyID = InputBuffer.ReadInt32();
        newAccount.Username = InputBuffer.ReadString();
        newAccount.PlayerRandomSeed = InputBuffer.ReadInt32();
        newAccount.LastControlledExoID = InputBuffer.ReadInt32();
        newAccount.HaveViewedExoCustomizationWindowSinceEndOfLastMission = InputBuffer.ReadBool();
        if ( IsLoadingFromNetwork )
        {
            newAccount.ServerSaysThisPlayerAccountIsActiveNonSim = InputBuffer.ReadBool();
        }

        if ( World.Instance.GlobalLastPlayerPrimaryKeyID < newAccount.PlayerPrimaryKeyID )
            World.Instance.GlobalLastPlayerPrimaryKeyID = newAccount.PlayerPrimaryKeyID;

        return newAccount;
    }

    //you MUST be server on this call
    public void ServerOnlySendMessageToThisAccount( NetworkMessageType NetworkMessageType, ZenmevelSerializationBuffer OutputBuffer )
    {
        NetworkServerWrapper.Instance.SendPerConnectionIndexMessage( false, NetworkMessageType, OutputBuffer.ToString(),
                                                                     this.CurrentConnectionIndex );
    }

    /// <summary>
    /// Resets the connection index and slot to -1 and clears the inactivity counter, so a later
    /// reconnect starts fresh.
    /// </summary>
    public void HandleAccountHasDisconnected()
    {
        this.SetIsConnected( false );
        this.CurrentConnectionIndex = -1;
        this.SlotOnServer = -1;
        this.numberOfChecksSinceTimeOfLastMessageWasInActiveRange = 0;
    }

    public String GetNameForShowingToOtherPlayers()
    {
        return this.Username + " (#" + this.PlayerPrimaryKeyID + ")";
    }

    //you MUST be server on this call
    public void KickPlayer( bool IsDueToSomeoneElseConnectingWithSameName )
    {
        NetworkServerWrapper.Instance.SendPerConnectionIndexMessage( false, 
                IsDueToSomeoneElseConnectingWithSameName ? NetworkMessageType.C_NotifyOfAdminKickDueToSomeoneElseConnectingWithSameName : NetworkMessageType.C_NotifyOfAdminKick, "",
                                                                     this.CurrentConnectionIndex );

        if (!IsDueToSomeoneElseConnectingWithSameName)
            this.HandleAccountHasDisconnected();
    }
}
