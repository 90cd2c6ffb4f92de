/// <summary>
/// Profile format versions. New versions go before Next so Next stays one past the latest.
/// </summary>
public enum PlayerProfileSerializationVersion {
    None,
    _1,
    /// <summary>
    /// Sentinel; never use it as a real version.
    /// </summary>
    Next //insert new versions BEFORE this one
}
