public class ZenmevelDebugging
{
}
