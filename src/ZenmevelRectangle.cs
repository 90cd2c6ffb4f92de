public struct ZenmevelRectangle
{
}
