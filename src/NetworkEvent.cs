/// <summary>
/// One event from the network library, kept by NetworkServerWrapper and NetworkClientWrapper
/// between polling and handing it to the game.
/// </summary>
public class NetworkEvent
{
    public enum EventKind
    {
        Connected,
        Disconnected,
        Message,
        FoundServer
    }

    public EventKind Kind = EventKind.Message;
    /// <summary>
    /// The peer's id on the server; unused on the client.
    /// </summary>
    public int ConnectionIndex = -1;
    public NetworkMessageType Type = NetworkMessageType.None;
    /// <summary>
    /// The message, the reason for a disconnection, or the address of a found server.
    /// </summary>
    public string Message = "";

    public static NetworkEvent Create( EventKind Kind, int ConnectionIndex, NetworkMessageType Type, string Message )
    {
        NetworkEvent netEvent = new NetworkEvent();
        netEvent.Kind = Kind;
        netEvent.ConnectionIndex = ConnectionIndex;
        netEvent.Type = Type;
        netEvent.Message = Message;
        return netEvent;
    }
}
