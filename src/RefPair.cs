/// <summary>
/// Two values kept together in one object, so an item changed through one reference (for example
/// RightItem++ on a counter in a list) is changed for every holder of that pair.
/// </summary>
public class RefPair<L, R>
{
    public L LeftItem;
    public R RightItem;

    private RefPair()
    {
    }

    public static RefPair<L, R> Create( L LeftItem, R RightItem )
    {
        RefPair<L, R> result = new RefPair<L, R>();
        result.LeftItem = LeftItem;
        result.RightItem = RightItem;
        return result;
    }
}
