using System.Net;

/// <summary>
/// What NetworkClientWrapper.ResolveServerAddress made of a typed server address: the address
/// found, or why there is none.
/// </summary>
public class ServerAddressResolutionResult
{
    public ServerAddressResolutionResultType Type = ServerAddressResolutionResultType.MALFORMED_SERVER_ADDRESS;
    public IPAddress IPAddress = null;

    public bool SuccessfulResolution
    {
        get
        {
            return Type == ServerAddressResolutionResultType.VALID_LITERAL_IP_ADDRESS
                || Type == ServerAddressResolutionResultType.FOUND_IP_ADDRESS_FROM_DNS_LOOKUP;
        }
    }

    public static ServerAddressResolutionResult Create( ServerAddressResolutionResultType Type, IPAddress IPAddress )
    {
        ServerAddressResolutionResult result = new ServerAddressResolutionResult();
        result.Type = Type;
        result.IPAddress = IPAddress;
        return result;
    }
}
