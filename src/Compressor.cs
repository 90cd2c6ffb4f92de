public class Compressor
{
}
