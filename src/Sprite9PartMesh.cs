/*
 * Draws a nine-slice image as one Unity mesh of nine quads. Corners keep their border size, edge
 * pieces stretch along one axis and the center stretches both ways. SetFromDefinition reads a
 * Sprite9PartMeshDefinition (image, border and padding sizes) and rewrites the color, UV and
 * vertex arrays the mesh was given at construction. Quads go row by row from the bottom (0 to 2
 * bottom, 3 to 5 middle, 6 to 8 top), and every quad uses the same four-corner vertex order that
 * the triangle indices depend on.
 */
using UnityEngine;

/// <summary>
/// Holds a mesh that you can use to render any old Sprite9PartMeshDefinition; just call the appropriate method on this,
/// as well as setting the proper material on the MeshRenderer if it does not already have it.
/// </summary>
public class Sprite9PartMesh
{
    /// <summary>
    /// Starts as black, so the constructor's white call always fills the color array.
    /// </summary>
    private Color lastColor = Color.black;

    public Mesh mesh;
    /// <summary>
    /// Fixed sizes: 9 quads × 4 vertices = 36, and 9 quads × 2 triangles × 3 indices = 54.
    /// </summary>
    protected int[] faces = new int[54];
    protected Vector3[] vertices = new Vector3[36];
    protected Vector2[] uvs = new Vector2[36];
    protected Color[] colors = new Color[36];

    public Sprite9PartMesh()
    {
        mesh = new Mesh();
        mesh.Clear();
        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.normals = new Vector3[36];
        for ( int i = 0; i < 9; i++ )
        {
            // Quad i uses vertices 4i to 4i+3 in top-left, bottom-left, bottom-right, top-right
            // order; triangles (0,3,1) and (3,2,1) split it along the top-right to bottom-left
            // diagonal.
            faces[i * 6] = i * 4;
            faces[i * 6 + 1] = i * 4 + 3;
            faces[i * 6 + 2] = i * 4 + 1;
            faces[i * 6 + 3] = i * 4 + 3;
            faces[i * 6 + 4] = i * 4 + 2;
            faces[i * 6 + 5] = i * 4 + 1;
        }
        mesh.triangles = faces;
        mesh.Optimize();
        this.SetColor(ColorMath.White);
    }

    /// <summary>
    /// An unchanged color skips the mesh upload; otherwise every vertex gets the same color.
    /// </summary>
    private void SetColor( Color Diffuse)
    {
        if ( Diffuse == lastColor )
            return;
        lastColor = Diffuse;

        for ( int i = 0; i < this.colors.Length; i++ )
            this.colors[i] = Diffuse;
        mesh.colors = this.colors;
    }

    /// <summary>
    /// Without an image nothing changes. If the texture is not loaded yet, loading is queued and
    /// the mesh keeps its previous geometry until a later call finds the texture.
    /// </summary>
    public void SetFromDefinition( Sprite9PartMeshDefinition Def, Color Diffuse, float X, float Y, int Width, int Height )
    {
        if ( Def.Image == null )
            return;
        if ( Def.Image.Texture == null )
        {
            Def.Image.QueueForLoading();
            return;
        }
        
        this.SetColor( Diffuse );
        this.SetUVs( Def );
        this.CalcVertices( Def, X, Y, Width, Height );
    }

    /// <summary>
    /// UVs are pixel positions divided by texture size, with v counted from the bottom: a
    /// 64-pixel-wide texture with 8-pixel left and right borders is split at u 0.125 and 0.875.
    /// </summary>
    private void SetUVs(Sprite9PartMeshDefinition Def)
    {
        SetUVForIndex(0, 0, UVXFromX(Def.BorderLeft, Def), UVYFromY(0, Def), UVYFromY(Def.BorderBottom, Def));
        SetUVForIndex(1, UVXFromX(Def.BorderLeft, Def), UVXFromX(Def.Image.Texture.width- Def.BorderRight, Def), UVYFromY(0, Def), UVYFromY(Def.BorderBottom, Def));
        SetUVForIndex(2, UVXFromX(Def.Image.Texture.width-Def.BorderRight, Def), 1, UVYFromY(0, Def), UVYFromY(Def.BorderBottom, Def));
        
        SetUVForIndex(3, 0, UVXFromX(Def.BorderLeft, Def), UVYFromY(Def.BorderBottom, Def), UVYFromY(Def.Image.Texture.height-Def.BorderTop, Def));
        SetUVForIndex(4, UVXFromX(Def.BorderLeft, Def), UVXFromX(Def.Image.Texture.width- Def.BorderRight, Def), UVYFromY(Def.BorderBottom, Def), UVYFromY(Def.Image.Texture.height-Def.BorderTop, Def));
        SetUVForIndex(5, UVXFromX(Def.Image.Texture.width-Def.BorderRight, Def), 1, UVYFromY(Def.BorderBottom, Def), UVYFromY(Def.Image.Texture.height-Def.BorderTop, Def));
        
        SetUVForIndex(6, 0, UVXFromX(Def.BorderLeft, Def), UVYFromY(Def.Image.Texture.height-Def.BorderTop, Def), UVYFromY(Def.Image.Texture.height, Def));
        SetUVForIndex(7, UVXFromX(Def.BorderLeft, Def), UVXFromX(Def.Image.Texture.width- Def.BorderRight, Def), UVYFromY(Def.Image.Texture.height-Def.BorderTop, Def), UVYFromY(Def.Image.Texture.height, Def));
        SetUVForIndex(8, UVXFromX(Def.Image.Texture.width-Def.BorderRight, Def), 1, UVYFromY(Def.Image.Texture.height-Def.BorderTop, Def), UVYFromY(Def.Image.Texture.height, Def));
        
        this.mesh.uv = this.uvs;
    }
    private void SetUVForIndex(int Index, float XStart, float XEnd, float YStart, float YEnd)
    {
        this.uvs[Index * 4].x = XStart;//top left
        this.uvs[Index * 4].y = YEnd;

        this.uvs[Index * 4 + 1].x = XStart;//bottom left
        this.uvs[Index * 4 + 1].y = YStart;

        this.uvs[Index * 4 + 2].x = XEnd;//bottom right
        this.uvs[Index * 4 + 2].y = YStart;

        this.uvs[Index * 4 + 3].x = XEnd;//top right
        this.uvs[Index * 4 + 3].y = YEnd;
    }

    /// <summary>
    /// Padding moves the start inward at left and bottom and shrinks the middle. Width 100 with
    /// borders 8 and 8 and no padding gives a middle of 84 and columns starting at X, X+8 and X+92.
    /// A negative middle is clamped to 0, so borders keep their full size even when they exceed
    /// Width.
    /// </summary>
    private void CalcVertices(Sprite9PartMeshDefinition Def, float X, float Y, int Width, int Height)
    {
        X = X + Def.PaddingLeft;
        Y = Y + Def.PaddingBottom;
        int middleWidth = Width - Def.BorderLeft - Def.BorderRight - Def.PaddingLeft - Def.PaddingRight;
        if (middleWidth < 0)
            middleWidth = 0;
        int middleHeight = Height - Def.BorderTop - Def.BorderBottom - Def.PaddingTop - Def.PaddingBottom;
        if (middleHeight < 0)
            middleHeight = 0;

        SetVertexesForIndex(0, X, Def.BorderLeft, Y, Def.BorderBottom);
        SetVertexesForIndex(1, X+Def.BorderLeft, middleWidth, Y, Def.BorderBottom);
        SetVertexesForIndex(2, X+Def.BorderLeft+middleWidth, Def.BorderRight, Y, Def.BorderBottom);
        
        SetVertexesForIndex(3, X, Def.BorderLeft, Y+Def.BorderBottom, middleHeight);
        SetVertexesForIndex(4, X+Def.BorderLeft, middleWidth, Y+Def.BorderBottom, middleHeight);
        SetVertexesForIndex(5, X+Def.BorderLeft+middleWidth, Def.BorderRight, Y+Def.BorderBottom, middleHeight);


        SetVertexesForIndex(6, X, Def.BorderLeft, Y+Def.BorderBottom+middleHeight, Def.BorderTop);
        SetVertexesForIndex(7, X+Def.BorderLeft, middleWidth, Y+Def.BorderBottom+middleHeight, Def.BorderTop);
        SetVertexesForIndex(8, X+Def.BorderLeft+middleWidth, Def.BorderRight, Y+Def.BorderBottom+middleHeight, Def.BorderTop);

        this.mesh.vertices = this.vertices;

        // Bounds are recalculated because the vertices changed, so Unity's stored mesh extent
        // matches the new quads.
        mesh.RecalculateBounds();
    }

    private void SetVertexesForIndex( int Index, float X, float Width, float Y, float Height )
    {
        this.vertices[Index * 4] = new Vector3(X, Y + Height, 0);//top left
        this.vertices[Index * 4 + 1] = new Vector3(X, Y, 0);//bottom left
        this.vertices[Index * 4 + 2] = new Vector3(X + Width, Y, 0);//bottom right
        this.vertices[Index * 4 + 3] = new Vector3(X + Width, Y + Height, 0);//top right
    }

    private float UVXFromX(float SpriteX, Sprite9PartMeshDefinition Def)
    {
        return ((SpriteX ) / ((Def.Image.Texture).width ));
    }

    private float UVYFromY(float SpriteY, Sprite9PartMeshDefinition Def)
    {
        return ((SpriteY) / ((Def.Image.Texture).height ));
    }
}

/// <summary>
/// Used like a little mesh builder
/// </summary>
public class Sprite9PartMeshDefinition
{
    /// <summary>
    /// The texture behind this image sets the UV scale; border values serve both as texture pixels
    /// for UVs and as mesh units for vertices, so corners draw at their texture size.
    /// </summary>
    public GameImage Image;
    public int BorderTop = 0;
    public int BorderLeft = 0;
    public int BorderRight = 0;
    public int BorderBottom = 0;

    ///<summary>Arbitrary X and Y amount the sprite should be offset by</summary>
    public int OffsetX = 0;
    public int OffsetY = 0;

    ///<summary>Arbitrary amount the sprite should be padded inside despite border values</summary>
    public int PaddingTop = 0, PaddingLeft = 0, PaddingRight = 0, PaddingBottom = 0;

    public Sprite9PartMeshDefinition(int BorderTop, int BorderLeft, int BorderRight, int BorderBottom)
    {
        this.BorderTop = BorderTop;
        this.BorderLeft = BorderLeft;
        this.BorderRight = BorderRight;
        this.BorderBottom = BorderBottom;
    }

    /// <summary>
    /// Both setters return this so they chain after the constructor, e.g. new
    /// Sprite9PartMeshDefinition(8, 8, 8, 8).Padding(2, 2, 2, 2).
    /// </summary>
    public Sprite9PartMeshDefinition Offsets( int OffsetX, int OffsetY )
    {
        this.OffsetX = OffsetX;
        this.OffsetY = OffsetY;
        return this;
    }

    public Sprite9PartMeshDefinition Padding( int PaddingTop, int PaddingLeft, int PaddingRight, int PaddingBottom )
    {
        this.PaddingTop = PaddingTop;
        this.PaddingLeft = PaddingLeft;
        this.PaddingRight = PaddingRight;
        this.PaddingBottom = PaddingBottom;
        return this;
    }
}
