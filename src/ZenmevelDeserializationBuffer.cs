public class ZenmevelDeserializationBuffer
{
}
