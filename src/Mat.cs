public class Mat
{
}
