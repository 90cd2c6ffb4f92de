public class ColorMath
{
}
