
/// <summary>
/// Outcomes of resolving a server address: literal IP, DNS lookup hit, host not found, or
/// malformed.
/// </summary>
public enum ServerAddressResolutionResultType {

    VALID_LITERAL_IP_ADDRESS, FOUND_IP_ADDRESS_FROM_DNS_LOOKUP, HOST_NOT_FOUND, MALFORMED_SERVER_ADDRESS
}
