/*
 * Builds and updates up to three Unity quad meshes for one sprite of fixed pixel size. One maps
 * the plain full texture; a basic one can flip, pick a cell from an indexed sheet and skew; an
 * extended one can tile, scroll and fade. Each mesh is created lazily by its Init method, which
 * sets UVs and then vertices. All three meshes share one set of scratch vertex, UV and colour
 * arrays, which every setter overwrites and then assigns to its mesh, so the arrays hold whatever
 * was written last.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteObject
{
    public static List<SpriteObject> AllSpriteObjects = new List<SpriteObject>();
    public int fixedWidth = 0;
    public int fixedHalfWidth = 0;
    public int fixedHeight = 0;
    public int fixedHalfHeight = 0;
    public float ExtendedUVX;
    public float ExtendedUVY;
    public Mesh MeshNone = (Mesh)null;
    public Mesh MeshBasic = (Mesh)null;
    public Mesh MeshExtended = (Mesh)null;
    public float ExtendedDrawWidth = 0.0f;
    public float ExtendedDrawHeight = 0.0f;
    public bool ExtendedFlipX = false;
    public bool ExtendedFlipY = false;
    public TileType ExtendedTileType = TileType.XY;
    public FadeType ExtendedFadeType = FadeType.None;
    public bool BasicFlipX = false;
    public bool BasicFlipY = false;
    public GameImageIndexer BasicIndexer = (GameImageIndexer)null;
    public IZenmevelSkews BasicSkews = (IZenmevelSkews)null;
    /// <summary>
    /// Quad layout used throughout: vertex 0 is top-left (0, h), 1 bottom-left (0, 0), 2
    /// bottom-right (w, 0) and 3 top-right (w, h), so the origin is the bottom-left corner.
    /// </summary>
    protected Vector3[] vertices = new Vector3[4];
    protected Vector2[] uvs = new Vector2[4];
    protected Color[] colors = new Color[4];
    /// <summary>
    /// Two triangles, 0-3-1 and 3-2-1, cover the quad. They are filled once in the constructor and
    /// shared by all three meshes.
    /// </summary>
    protected int[] faces = new int[6];

    public SpriteObject(int FixedWidth, int FixedHalfWidth, int FixedHeight, int FixedHalfHeight)
    {
        this.fixedWidth = FixedWidth;
        this.fixedHalfWidth = FixedHalfWidth;
        this.fixedHeight = FixedHeight;
        this.fixedHalfHeight = FixedHalfHeight;
        // The extended size defaults to the fixed size, which means one tile in each direction.
        this.ExtendedDrawWidth = (float)this.fixedWidth;
        this.ExtendedDrawHeight = (float)this.fixedHeight;
        this.faces[0] = 0;
        this.faces[1] = 3;
        this.faces[2] = 1;
        this.faces[3] = 3;
        this.faces[4] = 2;
        this.faces[5] = 1;
    }

    public void InitMeshNone()
    {
        // Creation happens once; later calls leave an existing mesh untouched.
        if ((Object)this.MeshNone != (Object)null)
            return;
        this.MeshNone = new Mesh();
        this.MeshNone.Clear();
        // Vertices are assigned before triangles because Unity rejects triangle indices beyond the
        // current vertex count. CalcSizeMeshNone below replaces these placeholder positions.
        this.MeshNone.vertices = this.vertices;
        this.MeshNone.uv = this.uvs;
        this.MeshNone.triangles = this.faces;
        this.SetUVsMeshNone();
        this.MeshNone.Optimize();
        this.CalcSizeMeshNone();
    }

    public void InitMeshBasic()
    {
        if ((Object)this.MeshBasic != (Object)null)
            return;
        this.MeshBasic = new Mesh();
        this.MeshBasic.Clear();
        this.MeshBasic.vertices = this.vertices;
        this.MeshBasic.uv = this.uvs;
        this.MeshBasic.triangles = this.faces;
        this.SetUVsMeshBasic();
        this.MeshBasic.Optimize();
        this.CalcSizeMeshBasic();
    }

    public void InitMeshExtended()
    {
        if ((Object)this.MeshExtended != (Object)null)
            return;
        this.MeshExtended = new Mesh();
        this.MeshExtended.Clear();
        this.MeshExtended.vertices = this.vertices;
        this.MeshExtended.uv = this.uvs;
        this.MeshExtended.triangles = this.faces;
        this.SetUVsMeshExtended(ColorMath.White);
        this.MeshExtended.Optimize();
        this.CalcSizeMeshExtended();
    }

    /// <summary>
    /// Maps the whole texture, 0 to 1 in U and V, onto the quad with no flipping.
    /// </summary>
    public void SetUVsMeshNone()
    {
        int leftUVertexA = 0;
        int leftUVertexB = 1;
        int rightUVertexA = 2;
        int rightUVertexB = 3;
        int topVVertexA = 0;
        int bottomVVertexA = 1;
        int bottomVVertexB = 2;
        int topVVertexB = 3;
        this.uvs[leftUVertexA].x = 0.0f;
        this.uvs[topVVertexA].y = 1f;
        this.uvs[leftUVertexB].x = 0.0f;
        this.uvs[bottomVVertexA].y = 0.0f;
        this.uvs[rightUVertexA].x = 1f;
        this.uvs[bottomVVertexB].y = 0.0f;
        this.uvs[rightUVertexB].x = 1f;
        this.uvs[topVVertexB].y = 1f;
        this.MeshNone.uv = this.uvs;
    }

    public void SetColorMeshNone(Color Diffuse)
    {
        this.colors[0] = Diffuse;
        this.colors[1] = Diffuse;
        this.colors[2] = Diffuse;
        this.colors[3] = Diffuse;
        this.MeshNone.colors = this.colors;
    }

    /// <summary>
    /// Uses only the fixed size. RecalculateBounds keeps the mesh bounds in step with the new
    /// corners.
    /// </summary>
    public void CalcSizeMeshNone()
    {
        float x = (float)this.fixedWidth;
        float y = (float)this.fixedHeight;
        this.vertices[0].x = 0.0f;
        this.vertices[0].y = y;
        this.vertices[0].z = 0.0f;
        this.vertices[1].x = 0.0f;
        this.vertices[1].y = 0.0f;
        this.vertices[1].z = 0.0f;
        this.vertices[2].x = x;
        this.vertices[2].y = 0.0f;
        this.vertices[2].z = 0.0f;
        this.vertices[3].x = x;
        this.vertices[3].y = y;
        this.vertices[3].z = 0.0f;
        this.MeshNone.vertices = this.vertices;
        this.MeshNone.RecalculateBounds();
    }

    public void SetUVsMeshBasic()
    {
        if (this.BasicIndexer == null)
        {
            // Flipping X swaps which vertex pair receives the left U: with BasicFlipX, vertices 2
            // and 3 (the right edge) get U 0, mirroring the image. BasicFlipY does the same for V,
            // sending the top V to vertices 1 and 2.
            int leftUVertexA = !this.BasicFlipX ? 0 : 2;
            int leftUVertexB = !this.BasicFlipX ? 1 : 3;
            int rightUVertexA = !this.BasicFlipX ? 2 : 0;
            int rightUVertexB = !this.BasicFlipX ? 3 : 1;
            int topVVertexA = !this.BasicFlipY ? 0 : 2;
            int bottomVVertexA = !this.BasicFlipY ? 1 : 3;
            int bottomVVertexB = !this.BasicFlipY ? 2 : 0;
            int topVVertexB = !this.BasicFlipY ? 3 : 1;
            this.uvs[leftUVertexA].x = 0.0f;
            this.uvs[topVVertexA].y = 1f;
            this.uvs[leftUVertexB].x = 0.0f;
            this.uvs[bottomVVertexA].y = 0.0f;
            this.uvs[rightUVertexA].x = 1f;
            this.uvs[bottomVVertexB].y = 0.0f;
            this.uvs[rightUVertexB].x = 1f;
            this.uvs[topVVertexB].y = 1f;
        }
        else
        {
            int leftUVertexA = !this.BasicFlipX ? 0 : 2;
            int leftUVertexB = !this.BasicFlipX ? 1 : 3;
            int rightUVertexA = !this.BasicFlipX ? 2 : 0;
            int rightUVertexB = !this.BasicFlipX ? 3 : 1;
            int topVVertexA = !this.BasicFlipY ? 0 : 2;
            int bottomVVertexA = !this.BasicFlipY ? 1 : 3;
            int bottomVVertexB = !this.BasicFlipY ? 2 : 0;
            int topVVertexB = !this.BasicFlipY ? 3 : 1;
            // Selects one cell of a sheet. The cell spans Draw_WidthPercentage by
            // Draw_HeightPercentage in UV space, starting at index times size. For a width
            // percentage of 0.25 and Draw_IndexX 2, U runs from 0.5 to 0.75.
            float drawWidthPercentage = this.BasicIndexer.Draw_WidthPercentage;
            float drawHeightPercentage = this.BasicIndexer.Draw_HeightPercentage;
            float uLeft = (float)this.BasicIndexer.Draw_IndexX * drawWidthPercentage;
            float vBottom = (float)this.BasicIndexer.Draw_IndexY * drawHeightPercentage;
            float uRight = uLeft + drawWidthPercentage;
            float vTop = vBottom + drawHeightPercentage;
            this.uvs[leftUVertexA].x = uLeft;
            this.uvs[topVVertexA].y = vTop;
            this.uvs[leftUVertexB].x = uLeft;
            this.uvs[bottomVVertexA].y = vBottom;
            this.uvs[rightUVertexA].x = uRight;
            this.uvs[bottomVVertexB].y = vBottom;
            this.uvs[rightUVertexB].x = uRight;
            this.uvs[topVVertexB].y = vTop;
        }
        this.MeshBasic.uv = this.uvs;
    }

    public void SetColorMeshBasic(Color Diffuse)
    {
        this.colors[0] = Diffuse;
        this.colors[1] = Diffuse;
        this.colors[2] = Diffuse;
        this.colors[3] = Diffuse;
        this.MeshBasic.colors = this.colors;
    }

    public void CalcSizeMeshBasic()
    {
        float x = (float)this.fixedWidth;
        float y = (float)this.fixedHeight;
        // When a skew object is present, it positions all four vertices itself from the width and
        // height; otherwise the flat rectangle is used.
        if (this.BasicSkews != null)
        {
            this.BasicSkews.SkewVertices(ref this.vertices, x, y);
        }
        else
        {
            this.vertices[0].x = 0.0f;
            this.vertices[0].y = y;
            this.vertices[0].z = 0.0f;
            this.vertices[1].x = 0.0f;
            this.vertices[1].y = 0.0f;
            this.vertices[1].z = 0.0f;
            this.vertices[2].x = x;
            this.vertices[2].y = 0.0f;
            this.vertices[2].z = 0.0f;
            this.vertices[3].x = x;
            this.vertices[3].y = y;
            this.vertices[3].z = 0.0f;
        }
        this.MeshBasic.vertices = this.vertices;
        this.MeshBasic.RecalculateBounds();
    }

    public void SetUVsMeshExtended(Color Diffuse)
    {
        // Tile counts are the draw size divided by the fixed size, along the axes the tile type
        // allows; other axes stay at 1. A 96-wide draw of a 32-wide sprite under XY or X gives
        // tilesX 3, so U spans three texture widths.
        float tilesX = 1f;
        float tilesY = 1f;
        switch (this.ExtendedTileType)
        {
            case TileType.XY:
                if ((double)this.ExtendedDrawWidth != (double)this.fixedWidth)
                    tilesX = this.ExtendedDrawWidth / (float)this.fixedWidth;
                if ((double)this.ExtendedDrawHeight != (double)this.fixedHeight)
                {
                    tilesY = this.ExtendedDrawHeight / (float)this.fixedHeight;
                    break;
                }
                else
                    break;
            case TileType.X:
                if ((double)this.ExtendedDrawWidth != (double)this.fixedWidth)
                {
                    tilesX = this.ExtendedDrawWidth / (float)this.fixedWidth;
                    break;
                }
                else
                    break;
            case TileType.Y:
                if ((double)this.ExtendedDrawHeight != (double)this.fixedHeight)
                {
                    tilesY = this.ExtendedDrawHeight / (float)this.fixedHeight;
                    break;
                }
                else
                    break;
        }
        // Offsets above the fixed size are reduced by whole sprite sizes and stored back into the
        // field. For example, an ExtendedUVX of 70 with width 32 becomes 6.
        while ((double)this.ExtendedUVX > (double)this.fixedWidth)
            this.ExtendedUVX -= (float)this.fixedWidth;
        while ((double)this.ExtendedUVY > (double)this.fixedHeight)
            this.ExtendedUVY -= (float)this.fixedHeight;
        float uStart = 0.0f;
        float vStart = 0.0f;
        // The U start counts back from the right edge: an offset of 6 on width 32 gives (32 - 6) /
        // 32 = 0.8125. V instead divides the offset directly, so 8 on height 32 gives 0.25. An
        // offset equal to the size yields a start of 1.
        if ((double)this.ExtendedUVX != 0.0)
        {
            uStart = (double)this.ExtendedUVX != (double)this.fixedWidth ? ((float)this.fixedWidth - this.ExtendedUVX) / (float)this.fixedWidth : 1f;
        }
        if ((double)this.ExtendedUVY != 0.0)
        {
            vStart = (double)this.ExtendedUVY != (double)this.fixedHeight ? this.ExtendedUVY / (float)this.fixedHeight : 1f;
        }
        // The ends add the tile counts to the starts, so the quad spans tilesX by tilesY texture
        // repeats from the scrolled origin.
        float uEnd = tilesX + uStart;
        float vEnd = tilesY + vStart;
        int leftUVertexA = !this.ExtendedFlipX ? 0 : 2;
        int leftUVertexB = !this.ExtendedFlipX ? 1 : 3;
        int rightUVertexA = !this.ExtendedFlipX ? 2 : 0;
        int rightUVertexB = !this.ExtendedFlipX ? 3 : 1;
        int topVVertexA = !this.ExtendedFlipY ? 0 : 2;
        int bottomVVertexA = !this.ExtendedFlipY ? 1 : 3;
        int bottomVVertexB = !this.ExtendedFlipY ? 2 : 0;
        int topVVertexB = !this.ExtendedFlipY ? 3 : 1;
        this.uvs[leftUVertexA].x = uStart;
        this.uvs[topVVertexA].y = vEnd;
        this.uvs[leftUVertexB].x = uStart;
        this.uvs[bottomVVertexA].y = vStart;
        this.uvs[rightUVertexA].x = uEnd;
        this.uvs[bottomVVertexB].y = vStart;
        this.uvs[rightUVertexB].x = uEnd;
        this.uvs[topVVertexB].y = vEnd;
        this.MeshExtended.uv = this.uvs;
        // FadeType.Top colours vertices 0 and 3, the top corners, transparent, and the bottom
        // corners Diffuse.
        switch (this.ExtendedFadeType)
        {
            case FadeType.None:
                this.colors[leftUVertexA] = Diffuse;
                this.colors[leftUVertexB] = Diffuse;
                this.colors[rightUVertexA] = Diffuse;
                this.colors[rightUVertexB] = Diffuse;
                break;
            case FadeType.Top:
                this.colors[0] = ColorMath.Transparent;
                this.colors[1] = Diffuse;
                this.colors[2] = Diffuse;
                this.colors[3] = ColorMath.Transparent;
                break;
        }
        this.MeshExtended.colors = this.colors;
    }

    public void CalcSizeMeshExtended()
    {
        // Sized from the extended draw size rather than the fixed size, and shares BasicSkews with
        // the basic mesh.
        float x = (float)this.ExtendedDrawWidth;
        float y = (float)this.ExtendedDrawHeight;
        if (this.BasicSkews != null)
        {
            this.BasicSkews.SkewVertices(ref this.vertices, x, y);
        }
        else
        {
            this.vertices[0].x = 0.0f;
            this.vertices[0].y = y;
            this.vertices[0].z = 0.0f;
            this.vertices[1].x = 0.0f;
            this.vertices[1].y = 0.0f;
            this.vertices[1].z = 0.0f;
            this.vertices[2].x = x;
            this.vertices[2].y = 0.0f;
            this.vertices[2].z = 0.0f;
            this.vertices[3].x = x;
            this.vertices[3].y = y;
            this.vertices[3].z = 0.0f;
        }
        this.MeshExtended.vertices = this.vertices;
        this.MeshExtended.RecalculateBounds();
    }

    /// <summary>
    /// Unity meshes must be destroyed explicitly, so this is where each mesh that was created gets
    /// freed.
    /// </summary>
    public void DestroyInternals()
    {
        if ((Object)this.MeshBasic != (Object)null)
            Object.Destroy((Object)this.MeshBasic);
        if ((Object)this.MeshExtended != (Object)null)
            Object.Destroy((Object)this.MeshExtended);
        if (!((Object)this.MeshNone != (Object)null))
            return;
        Object.Destroy((Object)this.MeshNone);
    }
}
