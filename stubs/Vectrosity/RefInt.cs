// Stand-in for the line-drawing add-on's RefInt: an int shared by reference.
public class RefInt
{
    public int i;

    public RefInt(int value)
    {
        i = value;
    }
}
