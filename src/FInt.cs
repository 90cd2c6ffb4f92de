public struct FInt
{
}
