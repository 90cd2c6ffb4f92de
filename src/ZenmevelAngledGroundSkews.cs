/// <summary>
/// Holds four corner offsets and uses them only in SkewVertices to move the corners of a
/// width-by-height quad; the calculation, bounding and offset hooks do nothing here. Equals and
/// GetHashCode both use all four values, so equal instances also hash alike.
/// </summary>
public class ZenmevelAngledGroundSkews : IZenmevelSkews
{
    public int NWYSkew = 0;
    public int SWYSkew = 0;
    public int NEYSkew = 0;
    public int SEYSkew = 0;
    public ZenmevelAngledGroundSkews(int NWYSkew, int SWYSkew, int NEYSkew, int SEYSkew)
    {
        this.NWYSkew = NWYSkew;
        this.SWYSkew = SWYSkew;
        this.NEYSkew = NEYSkew;
        this.SEYSkew = SEYSkew;
    }
    /// <summary>
    /// Returns true only for another instance of this type whose four skews all match; null or any
    /// other type gives false.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null || !(obj is ZenmevelAngledGroundSkews))
            return false;
        else
        {
            ZenmevelAngledGroundSkews other = (ZenmevelAngledGroundSkews)obj;
            return (NWYSkew == other.NWYSkew
                && SWYSkew == other.SWYSkew
                && NEYSkew == other.NEYSkew
                && SEYSkew == other.SEYSkew);
        }
    }
    public override int GetHashCode()
    {
        // Combines all four skews, so equal instances hash alike.
        unchecked
        {
            int hash = 17;
            hash = hash * 31 + NWYSkew;
            hash = hash * 31 + SWYSkew;
            hash = hash * 31 + NEYSkew;
            hash = hash * 31 + SEYSkew;
            return hash;
        }
    }
    public void CalculateSkews()
    {

    }
    public void SkewBoundingValues(ref float x, ref float y, ref float right, ref float bottom)
    {
    }
    public void SkewOffsetValues(ref int OffsetWest, ref int OffsetNorth, ref int OffsetEast, ref int OffsetSouth)
    {
    }
    /// <summary>
    /// Writes array entries 0 to 3, starting from (0, height), (0, 0), (width, 0) and (width,
    /// height), each moved diagonally by its own skew, with z set to 0. For example, NWYSkew 2 with
    /// height 10 puts vertex 0 at (2, 8).
    /// </summary>
    public void SkewVertices(ref UnityEngine.Vector3[] vertices, float width, float height)
    {
		vertices[0].x = (float)NWYSkew;     vertices[0].y = height - NWYSkew;       vertices[0].z = 0f;
		vertices[1].x = -(float)SWYSkew;    vertices[1].y = -(float)SWYSkew;        vertices[1].z = 0f;
		vertices[2].x = 0f + width + SEYSkew;   vertices[2].y = -SEYSkew;           vertices[2].z = 0f;
		vertices[3].x = 0f + width - (float)NEYSkew;    vertices[3].y = height - (float)NEYSkew;        vertices[3].z = 0f;
    }
}
