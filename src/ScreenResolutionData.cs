public class ScreenResolutionData
{
}
