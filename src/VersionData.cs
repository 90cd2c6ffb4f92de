/// <summary>
/// One entry of the update list: the update's number and the address its download comes from.
/// </summary>
public class VersionData
{
    public int VersionNumber;
    public string DownloadLocation;

    private VersionData()
    {
    }

    public static VersionData Create( int VersionNumber, string DownloadLocation )
    {
        VersionData result = new VersionData();
        result.VersionNumber = VersionNumber;
        result.DownloadLocation = DownloadLocation;
        return result;
    }
}
