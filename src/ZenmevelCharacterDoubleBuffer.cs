public class ZenmevelCharacterDoubleBuffer
{
}
