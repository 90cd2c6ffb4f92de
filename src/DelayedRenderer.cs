using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One queued image draw. Instances live in per-layer pools (listsByDrawLayer), are handed out by
/// GetNextFree while the frame is drawn, and are drawn layer by layer at RenderAll. Layers below
/// DrawLayer.DivisorBelowWhichSprite9PartsAndVectorBatchesCannotBeUsed go to the engine through
/// Graphics.DrawMesh from Update; the layers from the divisor up are drawn immediately with
/// DrawMeshNow after the camera has rendered, which is why sprite9 parts and vector batches only
/// work there.
/// </summary>
public class DelayedRenderer
{
    /// <summary>
    /// Everything queued for one draw layer this frame: pooled image draws and texts (reused by
    /// index), plus the sprite9 parts, line batches and controls registered since the last
    /// ResetUsage.
    /// </summary>
    public class LayerList
    {
        public List<DelayedRenderer> Renderers = new List<DelayedRenderer>();
        public int LastUsedRendererIndex = -1;
        public List<DelayedSpriteText> SpriteTexts = new List<DelayedSpriteText>();
        public int LastUsedSpriteTextIndex = -1;
        public List<Delayed9PartSprite> Sprite9Parts = new List<Delayed9PartSprite>();
        public List<ZenmevelVectorLineBatch> LineBatches = new List<ZenmevelVectorLineBatch>();
        public List<AbstractZenmevelControl> ControlsForInput = new List<AbstractZenmevelControl>();
        /// <summary>
        /// Only the layers whose names end in Unsorted may be reordered by SortToOptimize; in the
        /// others the queue order is the overlap order.
        /// </summary>
        public bool MaySort = false;

        public DelayedRenderer GetNextFreeRenderer()
        {
            LastUsedRendererIndex++;
            if ( LastUsedRendererIndex >= Renderers.Count )
                Renderers.Add( new DelayedRenderer() );
            DelayedRenderer toUse = Renderers[LastUsedRendererIndex];
            toUse.DrawIndex = LastUsedRendererIndex;
            toUse.ShouldBeDrawn = false;
            return toUse;
        }

        public DelayedSpriteText GetNextFreeDelayedSpriteText()
        {
            LastUsedSpriteTextIndex++;
            if ( LastUsedSpriteTextIndex >= SpriteTexts.Count )
                SpriteTexts.Add( new DelayedSpriteText( LastUsedSpriteTextIndex ) );
            DelayedSpriteText toUse = SpriteTexts[LastUsedSpriteTextIndex];
            // A reused entry may still hold last frame's text; a text that is never set draws
            // nothing.
            toUse.Text = null;
            return toUse;
        }

        public void ResetUsage()
        {
            LastUsedRendererIndex = -1;
            LastUsedSpriteTextIndex = -1;
            Sprite9Parts.Clear();
            LineBatches.Clear();
            ControlsForInput.Clear();
        }
    }

    public static readonly LayerList[] listsByDrawLayer = CreateLists();

    private static LayerList[] CreateLists()
    {
        LayerList[] lists = new LayerList[(int)DrawLayer.Length];
        for ( int i = 0; i < lists.Length; i++ )
            lists[i] = new LayerList();
        // Read by name, since some layers have a second name.
        string[] names = System.Enum.GetNames( typeof( DrawLayer ) );
        for ( int i = 0; i < names.Length; i++ )
        {
            int layer = (int)System.Enum.Parse( typeof( DrawLayer ), names[i] );
            if ( names[i].EndsWith( "Unsorted" ) && layer < lists.Length )
                lists[layer].MaySort = true;
        }
        return lists;
    }

    #region counters
    public static int LastIndirect_RendererCount = 0;
    public static int LastIndirect_TextCount = 0;
    public static int LastDirect_RendererCount = 0;
    public static int LastDirect_TextCount = 0;
    public static int LastDirect_MaterialSetCount = 0;
    public static int LastExtraDrawCallCount = 0;
    /// <summary>
    /// The image whose material pass was set last by an immediate draw, so the next immediate draw
    /// of the same image skips SetPass. -1 before the first one of a frame.
    /// </summary>
    public static int LastGameImageIDForDrawMeshNow = -1;
    #endregion

    public static MaterialPropertyBlock ReusablePropertyBlock = new MaterialPropertyBlock();

    #region materials, by GameImage ID
    public static Dictionary<int, Material> matNormalVectors = new Dictionary<int, Material>();
    public static Dictionary<int, Material> matNormalDelayeds = new Dictionary<int, Material>();
    public static Dictionary<int, Material> matNormalImmediates = new Dictionary<int, Material>();
    public static Dictionary<int, Material> matAdditives = new Dictionary<int, Material>();
    public static Dictionary<int, Material> matExperimentals = new Dictionary<int, Material>();
    public static Dictionary<int, Material> matExperimentalCutoffs = new Dictionary<int, Material>();
    public static Dictionary<int, Material> matHSVs = new Dictionary<int, Material>();
    public static Dictionary<int, Material> matHSVAdditives = new Dictionary<int, Material>();
    public static Dictionary<int, Material> matInverseAdditives = new Dictionary<int, Material>();
    public static Dictionary<int, Material> matInverseAdditiveWithAlphas = new Dictionary<int, Material>();
    public static Dictionary<int, Material> matInverseSubtractives = new Dictionary<int, Material>();
    public static Dictionary<int, Material> matMultiplicatives = new Dictionary<int, Material>();
    public static Dictionary<int, Material> matPartialBlends = new Dictionary<int, Material>();
    #endregion

    public int DrawIndex = -1;
    public bool ShouldBeDrawn = false;

    private int imageID;
    private IGameImage image;
    private FinalShaderType shader;
    private Matrix4x4 matrix;
    private Mesh mesh;

    public static DelayedRenderer GetNextFree( DrawLayer Layer )
    {
        return listsByDrawLayer[(int)Layer].GetNextFreeRenderer();
    }

    private void Set( int ImageID, IGameImage Img, FinalShaderType Shader, Matrix4x4 Matrix, Mesh Mesh )
    {
        this.imageID = ImageID;
        this.image = Img;
        this.shader = Shader;
        this.matrix = Matrix;
        this.mesh = Mesh;
        this.ShouldBeDrawn = Img != null && Mesh != null && Shader != FinalShaderType.DontDrawAtAll;
    }

    public void SetUVUseTypeNone( int ImageID, IGameImage Img, FinalShaderType Shader, Matrix4x4 Matrix, SpriteObject Sprite, Color Diffuse, float HueShift )
    {
        Sprite.InitMeshNone();
        Sprite.SetColorMeshNone( Diffuse );
        Set( ImageID, Img, Shader, Matrix, Sprite.MeshNone );
    }

    public void SetUVUseTypeBasic( int ImageID, IGameImage Img, FinalShaderType Shader, Matrix4x4 Matrix, SpriteObject Sprite, Color Diffuse, bool FlipX, bool FlipY, IZenmevelSkews Skews, float HueShift )
    {
        Sprite.InitMeshBasic();
        Sprite.BasicFlipX = FlipX;
        Sprite.BasicFlipY = FlipY;
        Sprite.BasicIndexer = Img as GameImageIndexer;
        Sprite.BasicSkews = Skews;
        Sprite.SetUVsMeshBasic();
        Sprite.CalcSizeMeshBasic();
        Sprite.SetColorMeshBasic( Diffuse );
        Set( ImageID, Img, Shader, Matrix, Sprite.MeshBasic );
    }

    public void SetUVUseTypeExtended( int ImageID, IGameImage Img, FinalShaderType Shader, Matrix4x4 Matrix, SpriteObject Sprite, Color Diffuse, bool FlipX, bool FlipY, IZenmevelSkews Skews,
        float DrawWidth, float DrawHeight, float UVX, float UVY, float HueShift, TileType TileType, FadeType FadeType )
    {
        Sprite.InitMeshExtended();
        Sprite.ExtendedFlipX = FlipX;
        Sprite.ExtendedFlipY = FlipY;
        Sprite.BasicSkews = Skews;
        Sprite.ExtendedDrawWidth = DrawWidth;
        Sprite.ExtendedDrawHeight = DrawHeight;
        Sprite.ExtendedUVX = UVX;
        Sprite.ExtendedUVY = UVY;
        Sprite.ExtendedTileType = TileType;
        Sprite.ExtendedFadeType = FadeType;
        Sprite.SetUVsMeshExtended( Diffuse );
        Sprite.CalcSizeMeshExtended();
        Set( ImageID, Img, Shader, Matrix, Sprite.MeshExtended );
    }

    /// <summary>
    /// Called at the start of each draw cycle: every pool starts over and the per-frame
    /// registrations are dropped.
    /// </summary>
    public static void ResetUsage()
    {
        for ( int i = 0; i < listsByDrawLayer.Length; i++ )
            listsByDrawLayer[i].ResetUsage();
        SpriteObjectList.ResetAll();
        if ( Game.Instance.GameSettings.DestroyMaterialsBetweenFrames )
            DestroyAllMaterials();
    }

    private static void DestroyAllMaterials()
    {
        Dictionary<int, Material>[] all = new Dictionary<int, Material>[] { matNormalVectors, matNormalDelayeds, matNormalImmediates, matAdditives, matExperimentals, matExperimentalCutoffs,
            matHSVs, matHSVAdditives, matInverseAdditives, matInverseAdditiveWithAlphas, matInverseSubtractives, matMultiplicatives, matPartialBlends };
        for ( int i = 0; i < all.Length; i++ )
        {
            foreach ( Material material in all[i].Values )
                Object.Destroy( material );
            all[i].Clear();
        }
    }

    public static void RegisterControlForInputInLayer( DrawLayer Layer, AbstractZenmevelControl Control )
    {
        listsByDrawLayer[(int)Layer].ControlsForInput.Add( Control );
    }

    public static void RegisterLineBatchForDrawingInLayer( DrawLayer Layer, ZenmevelVectorLineBatch LineBatch )
    {
        listsByDrawLayer[(int)Layer].LineBatches.Add( LineBatch );
    }

    /// <summary>
    /// In the layers that allow it, groups the queued draws by shader and then by image, so fewer
    /// material changes are needed; draws that compare equal keep their queue order.
    /// </summary>
    public static void SortToOptimize()
    {
        for ( int i = 0; i < listsByDrawLayer.Length; i++ )
        {
            LayerList list = listsByDrawLayer[i];
            if ( !list.MaySort || list.LastUsedRendererIndex < 1 )
                continue;
            list.Renderers.Sort( 0, list.LastUsedRendererIndex + 1, DrawOrderComparer.Instance );
        }
    }

    private class DrawOrderComparer : IComparer<DelayedRenderer>
    {
        public static readonly DrawOrderComparer Instance = new DrawOrderComparer();

        public int Compare( DelayedRenderer A, DelayedRenderer B )
        {
            if ( A.shader != B.shader && ( A.image == null || !A.image.ShouldSkipSortingBasedOnShader ) && ( B.image == null || !B.image.ShouldSkipSortingBasedOnShader ) )
                return A.shader.CompareTo( B.shader );
            if ( A.imageID != B.imageID )
                return A.imageID.CompareTo( B.imageID );
            return A.DrawIndex.CompareTo( B.DrawIndex );
        }
    }

    /// <summary>
    /// IsPostRender false (from Update) hands the layers below the divisor to Graphics.DrawMesh;
    /// true (from OnPostRender) draws the divisor layer and above immediately, in layer order.
    /// </summary>
    public static void RenderAll( bool IsPostRender )
    {
        int firstLayer, endLayer;
        if ( IsPostRender )
        {
            firstLayer = (int)DrawLayer.DivisorBelowWhichSprite9PartsAndVectorBatchesCannotBeUsed;
            endLayer = (int)DrawLayer.Length;
            LastDirect_RendererCount = 0;
            LastDirect_TextCount = 0;
            LastDirect_MaterialSetCount = 0;
            LastExtraDrawCallCount = 0;
            LastGameImageIDForDrawMeshNow = -1;
            Delayed9PartSprite.CurrentSprite9PartIndex = -1;
        }
        else
        {
            firstLayer = 0;
            endLayer = (int)DrawLayer.DivisorBelowWhichSprite9PartsAndVectorBatchesCannotBeUsed;
            LastIndirect_RendererCount = 0;
            LastIndirect_TextCount = 0;
        }

        for ( int layer = firstLayer; layer < endLayer; layer++ )
        {
            LayerList list = listsByDrawLayer[layer];
            // Later layers are drawn nearer to the camera.
            int zIndex = (int)DrawLayer.Length - layer;

            for ( int i = 0; i <= list.LastUsedRendererIndex; i++ )
            {
                DelayedRenderer item = list.Renderers[i];
                if ( !item.ShouldBeDrawn )
                    continue;
                if ( IsPostRender )
                    item.RenderNow();
                else
                    item.RenderDelayed();
            }

            if ( IsPostRender )
            {
                for ( int i = 0; i < list.Sprite9Parts.Count; i++ )
                    list.Sprite9Parts[i].RenderUseDrawMeshNow( zIndex );
                for ( int i = 0; i < list.LineBatches.Count; i++ )
                {
                    list.LineBatches[i].Draw();
                    LastExtraDrawCallCount++;
                }
            }

            for ( int i = 0; i <= list.LastUsedSpriteTextIndex; i++ )
                list.SpriteTexts[i].Render( zIndex, layer, IsPostRender );
        }
    }

    private void RenderDelayed()
    {
        if ( !this.image.IsTextureReady )
            return;
        Material material = this.image.GetMaterial( this.shader, false );
        if ( material == null )
            return;
        LastIndirect_RendererCount++;
        ReusablePropertyBlock.Clear();
        Graphics.DrawMesh( this.mesh, this.matrix, material, 0, null, 0, ReusablePropertyBlock );
    }

    private void RenderNow()
    {
        if ( !this.image.IsTextureReady )
            return;
        Material material = this.image.GetMaterial( this.shader, true );
        if ( material == null )
            return;
        // Only switch material when the previous immediate draw used another image.
        if ( this.imageID != LastGameImageIDForDrawMeshNow )
        {
            material.SetPass( 0 );
            LastDirect_MaterialSetCount++;
        }
        LastDirect_RendererCount++;
        Graphics.DrawMeshNow( this.mesh, this.matrix );
        LastGameImageIDForDrawMeshNow = this.imageID;
    }

    /// <summary>
    /// Feeds the current GUI event to the controls that registered while being drawn, from the top
    /// layer down and, inside a layer, from the last drawn (uppermost) down, so a control that
    /// consumes a click hides it from the ones beneath.
    /// </summary>
    public static void RunInputForAll()
    {
        Vector3 mousePosition = ZenmevelMouseInput.Instance.ExtendedUseEvent.mousePosition;
        for ( int layer = listsByDrawLayer.Length - 1; layer >= 0; layer-- )
        {
            List<AbstractZenmevelControl> controls = listsByDrawLayer[layer].ControlsForInput;
            for ( int i = controls.Count - 1; i >= 0; i-- )
            {
                if ( controls[i].IsVisible )
                    controls[i].OnInput( mousePosition );
            }
        }
    }
}
