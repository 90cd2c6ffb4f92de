public class Pair<L, R>
{
}
