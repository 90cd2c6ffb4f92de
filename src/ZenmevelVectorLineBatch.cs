using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A set of lines built into one mesh and drawn in one call in its draw layer. Every batch in
/// lineBatches is registered with the DelayedRenderer each frame; batches only draw in the layers
/// from DrawLayer.DivisorBelowWhichSprite9PartsAndVectorBatchesCannotBeUsed up.
/// </summary>
public class ZenmevelVectorLineBatch
{
    public static List<ZenmevelVectorLineBatch> lineBatches = new List<ZenmevelVectorLineBatch>();

    public DrawLayer DrawLayer;
    public Mesh LineMesh;
    public Material LineMaterial;

    public void Draw()
    {
        if ( LineMesh == null || LineMaterial == null )
            return;
        LineMaterial.SetPass( 0 );
        Graphics.DrawMeshNow( LineMesh, Vector3.zero, Quaternion.identity );
    }
}
