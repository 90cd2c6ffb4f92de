public class VersionData
{
}
