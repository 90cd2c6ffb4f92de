public enum Tristate
{
}
