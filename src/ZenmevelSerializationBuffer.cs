public class ZenmevelSerializationBuffer
{
}
