/*
 * Contract for adjusting bounds, edge offsets and mesh vertices in place through ref parameters;
 * CalculateSkews takes none.
 */
using UnityEngine;

public interface IZenmevelSkews {
    void CalculateSkews();
    void SkewBoundingValues( ref float x, ref float y, ref float right, ref float bottom );
    void SkewOffsetValues( ref int OffsetWest, ref int OffsetNorth, ref int OffsetEast, ref int OffsetSouth );
    void SkewVertices( ref Vector3[] vertices, float width, float height );
}
