using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using LiteNetLib;
using LiteNetLib.Utils;

/// <summary>
/// The host's side of multiplayer, on LiteNetLib. Listens on the settings' port while
/// World.CheckForStartOrStopServerListening wants it, answers LAN discovery, and hands every
/// client message to Game.ServerReceivingData with the client's connection index (the peer's id).
/// Events are only raised from CheckServer, on the main thread.
/// </summary>
public class NetworkServerWrapper
{
    public static NetworkServerWrapper Instance = new NetworkServerWrapper();

    /// <summary>
    /// Sent by the client with its connection request; others are refused.
    /// </summary>
    public const string ConnectionKey = "ZenmevelMultiplayer";
    /// <summary>
    /// The LAN discovery broadcast and the server's answer to it.
    /// </summary>
    public const string DiscoveryRequest = "ZenmevelDiscoveryRequest";
    public const string DiscoveryResponse = "ZenmevelDiscoveryResponse";

    private NetManager server = null;
    private readonly EventBasedNetListener listener = new EventBasedNetListener();
    private readonly NetDataWriter writer = new NetDataWriter();

    /// <summary>
    /// The library's events are queued here while polling and handled after it, so the game may
    /// shut the server down from inside a handler.
    /// </summary>
    private readonly List<NetworkEvent> pendingEvents = new List<NetworkEvent>();

    private NetworkServerWrapper()
    {
        listener.ConnectionRequestEvent += delegate( ConnectionRequest Request )
        {
            Request.AcceptIfKey( ConnectionKey );
        };
        listener.PeerConnectedEvent += delegate( NetPeer Peer )
        {
            pendingEvents.Add( NetworkEvent.Create( NetworkEvent.EventKind.Connected, Peer.Id, NetworkMessageType.None, "" ) );
        };
        listener.PeerDisconnectedEvent += delegate( NetPeer Peer, DisconnectInfo Info )
        {
            pendingEvents.Add( NetworkEvent.Create( NetworkEvent.EventKind.Disconnected, Peer.Id, NetworkMessageType.None, Info.Reason.ToString() ) );
        };
        listener.NetworkReceiveEvent += delegate( NetPeer Peer, NetPacketReader Reader, byte Channel, DeliveryMethod Method )
        {
            if ( Reader.AvailableBytes > 0 )
            {
                NetworkMessageType type = (NetworkMessageType)Reader.GetByte();
                string message = Encoding.UTF8.GetString( Reader.GetRemainingBytes() );
                pendingEvents.Add( NetworkEvent.Create( NetworkEvent.EventKind.Message, Peer.Id, type, message ) );
            }
        };
        listener.NetworkReceiveUnconnectedEvent += delegate( IPEndPoint RemoteEndPoint, NetPacketReader Reader, UnconnectedMessageType MessageType )
        {
            string request;
            if ( Reader.TryGetString( out request ) && request == DiscoveryRequest && server != null )
            {
                NetDataWriter response = new NetDataWriter();
                response.Put( DiscoveryResponse );
                server.SendUnconnectedMessage( response, RemoteEndPoint );
            }
        };
    }

    public bool IsServerRunning
    {
        get { return server != null && server.IsRunning; }
    }

    /// <summary>
    /// Starts listening on the given port (the settings' NetworkPort) if not already listening.
    /// Returns whether the server is listening afterwards.
    /// </summary>
    public bool StartListening( int Port )
    {
        if ( IsServerRunning )
            return true;
        pendingEvents.Clear();
        server = new NetManager( listener );
        server.BroadcastReceiveEnabled = true;
        server.UnconnectedMessagesEnabled = true;
        server.EnableStatistics = true;
        if ( !server.Start( Port ) )
        {
            server = null;
            return false;
        }
        return true;
    }

    /// <summary>
    /// Disconnects every client and closes the port; the game learns of no disconnections from this.
    /// </summary>
    public void StopListening()
    {
        if ( server == null )
            return;
        server.Stop( true );
        server = null;
        pendingEvents.Clear();
    }

    /// <summary>
    /// Called every frame: new clients are asked for their customer ID, lost ones are reported to
    /// Game.ServerHasDisconnectedClient, and messages go to Game.ServerReceivingData.
    /// </summary>
    public void CheckServer()
    {
        if ( server == null )
            return;
        server.PollEvents();
        for ( int i = 0; i < pendingEvents.Count && server != null; i++ )
        {
            NetworkEvent netEvent = pendingEvents[i];
            switch ( netEvent.Kind )
            {
                case NetworkEvent.EventKind.Connected:
                    SendPerConnectionIndexMessage( false, NetworkMessageType.C_ReceiveRequestForCustomerID, "", netEvent.ConnectionIndex );
                    break;
                case NetworkEvent.EventKind.Disconnected:
                    Game.Instance.ServerHasDisconnectedClient( -1, netEvent.ConnectionIndex );
                    break;
                case NetworkEvent.EventKind.Message:
                    Game.Instance.ServerReceivingData( netEvent.ConnectionIndex, netEvent.Type, netEvent.Message );
                    break;
            }
        }
        pendingEvents.Clear();
    }

    /// <summary>
    /// Sends to every connected client. Messages are compressed here, and the client's
    /// Game.ClientReceivingData decompresses them. Urgent ones are sent at once rather than at the
    /// library's next update.
    /// </summary>
    public void SendGlobalMessage( bool IsUrgent, NetworkMessageType Type, string Message )
    {
        if ( server == null )
            return;
        FillWriter( Type, Message );
        server.SendToAll( writer, DeliveryMethod.ReliableOrdered );
        if ( IsUrgent )
            server.TriggerUpdate();
    }

    /// <summary>
    /// Sends to one client; a negative or unknown connection index sends nothing.
    /// </summary>
    public void SendPerConnectionIndexMessage( bool IsUrgent, NetworkMessageType Type, string Message, int ConnectionIndex )
    {
        if ( server == null || ConnectionIndex < 0 )
            return;
        LiteNetPeer peer;
        if ( !server.TryGetPeerById( ConnectionIndex, out peer ) || peer.ConnectionState != ConnectionState.Connected )
            return;
        FillWriter( Type, Message );
        peer.Send( writer, DeliveryMethod.ReliableOrdered );
        if ( IsUrgent )
            server.TriggerUpdate();
    }

    private void FillWriter( NetworkMessageType Type, string Message )
    {
        writer.Reset();
        writer.Put( (byte)Type );
        if ( Message != null && Message != "" )
            writer.Put( Encoding.UTF8.GetBytes( Compressor.CompressStringGZip( Message, true ) ) );
    }

    public string GetPerformanceString()
    {
        if ( server == null )
            return "Not running";
        StringBuilder builder = new StringBuilder();
        builder.Append( "Port: " ).Append( server.LocalPort ).Append( "  Clients: " ).Append( server.ConnectedPeersCount ).Append( '\n' );
        foreach ( NetPeer peer in server )
            builder.Append( "#" ).Append( peer.Id ).Append( ' ' ).Append( peer.Address ).Append( "  ping " ).Append( peer.Ping ).Append( " ms\n" );
        builder.Append( server.Statistics.ToString() );
        return builder.ToString();
    }

    /// <summary>
    /// Stops listening; clients are told of the disconnection whether or not the program is exiting.
    /// </summary>
    public void ShutDown( bool IsExitingToOS )
    {
        StopListening();
    }
}
