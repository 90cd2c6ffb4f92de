public class ZenmevelWebServices
{
}
