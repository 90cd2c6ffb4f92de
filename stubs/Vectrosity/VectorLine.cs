// Stand-in for the line-drawing add-on's VectorLine: a line made of points. Nothing is drawn.
public class VectorLine
{
    public bool active = true;
}
