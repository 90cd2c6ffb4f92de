/// <summary>
/// Counts of web service downloads, reported beside the other download counts when the engine
/// logs an error.
/// </summary>
public static class ZenmevelWebServices
{
    public static int LoadedWebServiceWWWs = 0;
    public static int LoadedWebServiceWWWErrors = 0;
}
