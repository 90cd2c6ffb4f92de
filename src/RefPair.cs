public class RefPair<L, R>
{
}
