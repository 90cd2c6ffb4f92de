public class ZenmevelCharacterBuffer
{
}
