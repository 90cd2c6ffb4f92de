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
    protected Vector3[] vertices = new Vector3[4];
    protected Vector2[] uvs = new Vector2[4];
    protected Color[] colors = new Color[4];
    protected int[] faces = new int[6];

    public SpriteObject(int FixedWidth, int FixedHalfWidth, int FixedHeight, int FixedHalfHeight)
    {
        this.fixedWidth = FixedWidth;
        this.fixedHalfWidth = FixedHalfWidth;
        this.fixedHeight = FixedHeight;
        this.fixedHalfHeight = FixedHalfHeight;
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
        if ((Object)this.MeshNone != (Object)null)
            return;
        this.MeshNone = new Mesh();
        this.MeshNone.Clear();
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

    public void SetUVsMeshNone()
    {
        int index1 = 0;
        int index2 = 1;
        int index3 = 2;
        int index4 = 3;
        int index5 = 0;
        int index6 = 1;
        int index7 = 2;
        int index8 = 3;
        this.uvs[index1].x = 0.0f;
        this.uvs[index5].y = 1f;
        this.uvs[index2].x = 0.0f;
        this.uvs[index6].y = 0.0f;
        this.uvs[index3].x = 1f;
        this.uvs[index7].y = 0.0f;
        this.uvs[index4].x = 1f;
        this.uvs[index8].y = 1f;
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
            int index1 = !this.BasicFlipX ? 0 : 2;
            int index2 = !this.BasicFlipX ? 1 : 3;
            int index3 = !this.BasicFlipX ? 2 : 0;
            int index4 = !this.BasicFlipX ? 3 : 1;
            int index5 = !this.BasicFlipY ? 0 : 2;
            int index6 = !this.BasicFlipY ? 1 : 3;
            int index7 = !this.BasicFlipY ? 2 : 0;
            int index8 = !this.BasicFlipY ? 3 : 1;
            this.uvs[index1].x = 0.0f;
            this.uvs[index5].y = 1f;
            this.uvs[index2].x = 0.0f;
            this.uvs[index6].y = 0.0f;
            this.uvs[index3].x = 1f;
            this.uvs[index7].y = 0.0f;
            this.uvs[index4].x = 1f;
            this.uvs[index8].y = 1f;
        }
        else
        {
            int index1 = !this.BasicFlipX ? 0 : 2;
            int index2 = !this.BasicFlipX ? 1 : 3;
            int index3 = !this.BasicFlipX ? 2 : 0;
            int index4 = !this.BasicFlipX ? 3 : 1;
            int index5 = !this.BasicFlipY ? 0 : 2;
            int index6 = !this.BasicFlipY ? 1 : 3;
            int index7 = !this.BasicFlipY ? 2 : 0;
            int index8 = !this.BasicFlipY ? 3 : 1;
            float drawWidthPercentage = this.BasicIndexer.Draw_WidthPercentage;
            float drawHeightPercentage = this.BasicIndexer.Draw_HeightPercentage;
            float num1 = (float)this.BasicIndexer.Draw_IndexX * drawWidthPercentage;
            float num2 = (float)this.BasicIndexer.Draw_IndexY * drawHeightPercentage;
            float num3 = num1 + drawWidthPercentage;
            float num4 = num2 + drawHeightPercentage;
            this.uvs[index1].x = num1;
            this.uvs[index5].y = num4;
            this.uvs[index2].x = num1;
            this.uvs[index6].y = num2;
            this.uvs[index3].x = num3;
            this.uvs[index7].y = num2;
            this.uvs[index4].x = num3;
            this.uvs[index8].y = num4;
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
        float num1 = 1f;
        float num2 = 1f;
        switch (this.ExtendedTileType)
        {
            case TileType.XY:
                if ((double)this.ExtendedDrawWidth != (double)this.fixedWidth)
                    num1 = this.ExtendedDrawWidth / (float)this.fixedWidth;
                if ((double)this.ExtendedDrawHeight != (double)this.fixedHeight)
                {
                    num2 = this.ExtendedDrawHeight / (float)this.fixedHeight;
                    break;
                }
                else
                    break;
            case TileType.X:
                if ((double)this.ExtendedDrawWidth != (double)this.fixedWidth)
                {
                    num1 = this.ExtendedDrawWidth / (float)this.fixedWidth;
                    break;
                }
                else
                    break;
            case TileType.Y:
                if ((double)this.ExtendedDrawHeight != (double)this.fixedHeight)
                {
                    num2 = this.ExtendedDrawHeight / (float)this.fixedHeight;
                    break;
                }
                else
                    break;
        }
        while ((double)this.ExtendedUVX > (double)this.fixedWidth)
            this.ExtendedUVX -= (float)this.fixedWidth;
        while ((double)this.ExtendedUVY > (double)this.fixedHeight)
            this.ExtendedUVY -= (float)this.fixedHeight;
        float num3 = 0.0f;
        float num4 = 0.0f;
        if ((double)this.ExtendedUVX != 0.0)
        {
            num3 = (double)this.ExtendedUVX != (double)this.fixedWidth ? ((float)this.fixedWidth - this.ExtendedUVX) / (float)this.fixedWidth : 1f;
        }
        if ((double)this.ExtendedUVY != 0.0)
        {
            num4 = (double)this.ExtendedUVY != (double)this.fixedHeight ? this.ExtendedUVY / (float)this.fixedHeight : 1f;
        }
        float num5 = num1 + num3;
        float num6 = num2 + num4;
        int index1 = !this.ExtendedFlipX ? 0 : 2;
        int index2 = !this.ExtendedFlipX ? 1 : 3;
        int index3 = !this.ExtendedFlipX ? 2 : 0;
        int index4 = !this.ExtendedFlipX ? 3 : 1;
        int index5 = !this.ExtendedFlipY ? 0 : 2;
        int index6 = !this.ExtendedFlipY ? 1 : 3;
        int index7 = !this.ExtendedFlipY ? 2 : 0;
        int index8 = !this.ExtendedFlipY ? 3 : 1;
        this.uvs[index1].x = num3;
        this.uvs[index5].y = num6;
        this.uvs[index2].x = num3;
        this.uvs[index6].y = num4;
        this.uvs[index3].x = num5;
        this.uvs[index7].y = num4;
        this.uvs[index4].x = num5;
        this.uvs[index8].y = num6;
        this.MeshExtended.uv = this.uvs;
        switch (this.ExtendedFadeType)
        {
            case FadeType.None:
                this.colors[index1] = Diffuse;
                this.colors[index2] = Diffuse;
                this.colors[index3] = Diffuse;
                this.colors[index4] = Diffuse;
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
