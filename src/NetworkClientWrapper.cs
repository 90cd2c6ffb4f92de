using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using LiteNetLib;
using LiteNetLib.Utils;

/// <summary>
/// The joining player's side of multiplayer, on LiteNetLib: one connection to the host, whose
/// messages go to Game.ClientReceivingData and whose loss goes to Game.ClientDisconnectedFromServer,
/// and the LAN discovery broadcast for FindLANGameWindow. Events are only raised from CheckClient,
/// on the main thread.
/// </summary>
public class NetworkClientWrapper
{
    public static NetworkClientWrapper Instance = new NetworkClientWrapper();

    /// <summary>
    /// How long one LAN search lasts; the request is broadcast again every second until then.
    /// </summary>
    public const int DiscoverySeconds = 10;

    public int LastPort = 0;
    public string LastAddress = "";
    public bool IsDiscovering = false;

    private NetManager client = null;
    private NetPeer serverPeer = null;
    private readonly EventBasedNetListener listener = new EventBasedNetListener();
    private readonly NetDataWriter writer = new NetDataWriter();
    private readonly List<NetworkEvent> pendingEvents = new List<NetworkEvent>();

    private DateTime discoveryStartedAt = DateTime.Now;
    private int lastDiscoverySecond = -1;

    private NetworkClientWrapper()
    {
        listener.PeerConnectedEvent += delegate( NetPeer Peer )
        {
            pendingEvents.Add( NetworkEvent.Create( NetworkEvent.EventKind.Connected, -1, NetworkMessageType.None, "" ) );
        };
        listener.PeerDisconnectedEvent += delegate( NetPeer Peer, DisconnectInfo Info )
        {
            if ( Peer == serverPeer )
                pendingEvents.Add( NetworkEvent.Create( NetworkEvent.EventKind.Disconnected, -1, NetworkMessageType.None, Info.Reason.ToString() ) );
        };
        listener.NetworkReceiveEvent += delegate( NetPeer Peer, NetPacketReader Reader, byte Channel, DeliveryMethod Method )
        {
            if ( Reader.AvailableBytes > 0 )
            {
                NetworkMessageType type = (NetworkMessageType)Reader.GetByte();
                string message = Encoding.UTF8.GetString( Reader.GetRemainingBytes() );
                pendingEvents.Add( NetworkEvent.Create( NetworkEvent.EventKind.Message, -1, type, message ) );
            }
        };
        listener.NetworkReceiveUnconnectedEvent += delegate( IPEndPoint RemoteEndPoint, NetPacketReader Reader, UnconnectedMessageType MessageType )
        {
            string response;
            if ( Reader.TryGetString( out response ) && response == NetworkServerWrapper.DiscoveryResponse )
                pendingEvents.Add( NetworkEvent.Create( NetworkEvent.EventKind.FoundServer, -1, NetworkMessageType.None, RemoteEndPoint.Address.ToString() ) );
        };
    }

    /// <summary>
    /// True while connecting to or connected to a host.
    /// </summary>
    public bool IsClientRunning
    {
        get { return client != null && serverPeer != null; }
    }

    private void StartManager()
    {
        if ( client != null )
            return;
        pendingEvents.Clear();
        client = new NetManager( listener );
        client.UnconnectedMessagesEnabled = true;
        client.EnableStatistics = true;
        client.Start();
    }

    /// <summary>
    /// Drops any earlier connection and connects to the host; the host then asks for the customer
    /// ID (C_ReceiveRequestForCustomerID). A failed attempt ends in Game.ClientDisconnectedFromServer.
    /// </summary>
    public void ConnectClient( string Address, int Port )
    {
        ShutDown( false );
        LastAddress = Address;
        LastPort = Port;
        StartManager();
        serverPeer = client.Connect( Address, Port, NetworkServerWrapper.ConnectionKey );
        if ( serverPeer == null )
        {
            ShutDown( false );
            Game.Instance.ClientDisconnectedFromServer( "" );
        }
    }

    /// <summary>
    /// Connects again to the last host; offered by the reconnect prompt.
    /// </summary>
    public void TryReconnect( bool IsRightClick )
    {
        if ( LastAddress == "" )
            return;
        ConnectionStatusWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
        ConnectClient( LastAddress, LastPort );
    }

    /// <summary>
    /// A literal IP address is taken as it is; anything else that could be a host name is looked up
    /// (an IPv4 address preferred).
    /// </summary>
    public ServerAddressResolutionResult ResolveServerAddress( string ServerAddress )
    {
        ServerAddress = ServerAddress == null ? "" : ServerAddress.Trim();
        IPAddress address;
        if ( IPAddress.TryParse( ServerAddress, out address ) )
            return ServerAddressResolutionResult.Create( ServerAddressResolutionResultType.VALID_LITERAL_IP_ADDRESS, address );
        // Digits and dots alone that are no IP address are a mistyped address, not a host name.
        if ( Uri.CheckHostName( ServerAddress ) != UriHostNameType.Dns || ServerAddress.Trim( "0123456789.".ToCharArray() ) == "" )
            return ServerAddressResolutionResult.Create( ServerAddressResolutionResultType.MALFORMED_SERVER_ADDRESS, null );
        try
        {
            IPAddress[] found = Dns.GetHostAddresses( ServerAddress );
            for ( int i = 0; i < found.Length; i++ )
                if ( found[i].AddressFamily == AddressFamily.InterNetwork )
                    return ServerAddressResolutionResult.Create( ServerAddressResolutionResultType.FOUND_IP_ADDRESS_FROM_DNS_LOOKUP, found[i] );
            if ( found.Length > 0 )
                return ServerAddressResolutionResult.Create( ServerAddressResolutionResultType.FOUND_IP_ADDRESS_FROM_DNS_LOOKUP, found[0] );
        }
        catch ( SocketException )
        {
        }
        catch ( ArgumentException )
        {
            return ServerAddressResolutionResult.Create( ServerAddressResolutionResultType.MALFORMED_SERVER_ADDRESS, null );
        }
        return ServerAddressResolutionResult.Create( ServerAddressResolutionResultType.HOST_NOT_FOUND, null );
    }

    /// <summary>
    /// Called every frame: messages from the host go to Game.ClientReceivingData, its loss to
    /// Game.ClientDisconnectedFromServer, and hosts found on the LAN to FindLANGameWindow.
    /// </summary>
    public void CheckClient()
    {
        if ( client == null )
            return;
        client.PollEvents();
        for ( int i = 0; i < pendingEvents.Count && client != null; i++ )
        {
            NetworkEvent netEvent = pendingEvents[i];
            switch ( netEvent.Kind )
            {
                case NetworkEvent.EventKind.Disconnected:
                    ShutDown( false );
                    Game.Instance.ClientDisconnectedFromServer( netEvent.Message );
                    break;
                case NetworkEvent.EventKind.Message:
                    Game.Instance.ClientReceivingData( netEvent.Type, netEvent.Message );
                    break;
                case NetworkEvent.EventKind.FoundServer:
                    if ( IsDiscovering )
                        FindLANGameWindow.Instance.ShowFoundServer( netEvent.Message, "" );
                    break;
            }
        }
        pendingEvents.Clear();
    }

    /// <summary>
    /// Messages to the host go uncompressed, as Game.ServerReceivingData reads them.
    /// </summary>
    public void SendMessageToServer( NetworkMessageType Type, string Message )
    {
        if ( serverPeer == null || serverPeer.ConnectionState != ConnectionState.Connected )
            return;
        writer.Reset();
        writer.Put( (byte)Type );
        if ( Message != null && Message != "" )
            writer.Put( Encoding.UTF8.GetBytes( Message ) );
        serverPeer.Send( writer, DeliveryMethod.ReliableOrdered );
    }

    /// <summary>
    /// Starts a LAN search; DiscoveryStatusCheck carries it on.
    /// </summary>
    public void StartServerDiscovery()
    {
        StartManager();
        IsDiscovering = true;
        discoveryStartedAt = DateTime.Now;
        lastDiscoverySecond = -1;
    }

    /// <summary>
    /// Called every frame: while searching, broadcasts the discovery request to the settings' port
    /// once a second, shows the elapsed seconds, and ends the search after DiscoverySeconds. A
    /// search that has ended closes the socket unless a connection uses it.
    /// </summary>
    public void DiscoveryStatusCheck()
    {
        if ( !IsDiscovering )
        {
            if ( client != null && serverPeer == null )
                ShutDown( false );
            return;
        }
        StartManager();
        int elapsedSeconds = (int)( DateTime.Now - discoveryStartedAt ).TotalSeconds;
        if ( elapsedSeconds == lastDiscoverySecond )
            return;
        lastDiscoverySecond = elapsedSeconds;
        if ( elapsedSeconds >= DiscoverySeconds )
        {
            FindLANGameWindow.Instance.StopDiscovery();
            IsDiscovering = false;
            return;
        }
        FindLANGameWindow.Instance.DiscoveryProgress( elapsedSeconds );
        NetDataWriter request = new NetDataWriter();
        request.Put( NetworkServerWrapper.DiscoveryRequest );
        client.SendBroadcast( request, Game.Instance.GameSettings.NetworkPort );
    }

    public string GetPerformanceString()
    {
        if ( client == null )
            return "Not running";
        StringBuilder builder = new StringBuilder();
        if ( serverPeer != null )
            builder.Append( "Server: " ).Append( LastAddress ).Append( ':' ).Append( LastPort ).Append( "  " )
                .Append( serverPeer.ConnectionState ).Append( "  ping " ).Append( serverPeer.Ping ).Append( " ms\n" );
        builder.Append( client.Statistics.ToString() );
        return builder.ToString();
    }

    /// <summary>
    /// Disconnects from the host and closes the socket; the game learns of no disconnection from
    /// this. The host is told whether or not the program is exiting.
    /// </summary>
    public void ShutDown( bool IsExitingToOS )
    {
        IsDiscovering = false;
        if ( client == null )
            return;
        client.Stop( true );
        client = null;
        serverPeer = null;
        pendingEvents.Clear();
    }
}
