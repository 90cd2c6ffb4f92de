// Stand-in for the line-drawing add-on's Vector: line switches and the camera the lines draw with.
// Nothing is drawn.
public static class Vector
{
    public static void Active(VectorLine line, bool active)
    {
        if (line != null)
            line.active = active;
    }

    public static void DestroyLine(ref VectorLine line)
    {
        line = null;
    }

    /// <summary>
    /// Sets up the camera the lines are drawn with; there is no drawing, so nothing is kept.
    /// </summary>
    public static void SetCamera(bool useOrthographic)
    {
    }
}
