/*
 * Runs the server and client wrappers against each other over loopback inside one process. The
 * server listens on a fixed local port, and the client connects to it. Each side is polled by
 * hand, as frames would do, until an expected state appears. Chat messages are built as a
 * serialized number and text, sent in both directions, and looked for among the GUI's local
 * messages.
 */
using System;
using System.Linq;
using System.Threading;
using Xunit;

public class NetworkTests
{
    /// <summary>
    /// Polls one side at a time (as each frame does), waiting for loopback packets to arrive.
    /// </summary>
    private static bool PollUntil( Action Poll, Func<bool> Condition )
    {
        // At most 300 rounds of a 10 ms sleep and one poll, about 3 s; the condition is checked
        // once more at the end, so success on the last poll still counts.
        for ( int i = 0; i < 300 && !Condition(); i++ )
        {
            Thread.Sleep( 10 );
            Poll();
        }
        return Condition();
    }

    private static bool MessageShown( string Text )
    {
        return ZenmevelGUIManager.Instance.LocalMessages.Any( l => l.DrawnText.Contains( Text ) );
    }

    [Fact]
    public void ChatCrossesALoopbackConnectionBothWaysAndTheHostsOwnNameIsRefused()
    {
        Player.StartNewWorld();
        NetworkServerWrapper server = NetworkServerWrapper.Instance;
        NetworkClientWrapper client = NetworkClientWrapper.Instance;
        const int port = 47913;
        Assert.True( server.StartListening( port ) );
        try
        {
            client.ConnectClient( "127.0.0.1", port );
            // Both sides are polled here, because connecting needs packets to travel in both
            // directions.
            Assert.True( PollUntil( () => { server.CheckServer(); client.CheckClient(); },
                                    () => client.GetPerformanceString().Contains( "Connected" ) && server.GetPerformanceString().Contains( "Clients: 1" ) ) );

            ZenmevelSerializationBuffer buffer = new ZenmevelSerializationBuffer();
            buffer.AddItem( -57 ).AddItem( "hello from the client" );
            client.SendMessageToServer( NetworkMessageType.S_ChatMessage, buffer.ToString() );
            Assert.True( PollUntil( server.CheckServer, () => MessageShown( "hello from the client" ) ) );

            buffer = new ZenmevelSerializationBuffer();
            buffer.AddItem( -57 ).AddItem( "hello from the host" );
            server.SendGlobalMessage( true, NetworkMessageType.C_ChatMessage, buffer.ToString() );
            Assert.True( PollUntil( client.CheckClient, () => MessageShown( "hello from the host" ) ) );

            // Host and client share this process, so the client answers the host's request for its
            // customer ID with the host's own profile name, and the host turns it away.
            Assert.Equal( ProcessMode.MultiplayerClient, Game.Instance.ProcessMode );
            // Once the host refuses it, the client stops running, and the process mode must return
            // to host with only one player account left.
            Assert.True( PollUntil( () => { server.CheckServer(); client.CheckClient(); }, () => !client.IsClientRunning ) );
            Assert.Equal( ProcessMode.SinglePlayerOrMultiplayerHost, Game.Instance.ProcessMode );
            Assert.Single( World.Instance.AllPlayerAccounts );
        }
        finally
        {
            // Both sides are shut down in finally, so a failed assertion does not leave the client
            // connected or the port held.
            client.ShutDown( false );
            server.ShutDown( false );
        }
    }
}
