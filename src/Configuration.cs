public class Configuration
{
}
