/// <summary>
/// Two values kept together by value. RefPair is the reference-type version whose items can be
/// changed in place inside a list.
/// </summary>
public struct Pair<L, R>
{
    public L LeftItem;
    public R RightItem;
}
