public class ZenmevelUtility
{
}
