using UnityEngine;

/// <summary>
/// One square sprite cut from a sprite sheet (a GameImage). Sprites are numbered left to right,
/// then top to bottom; the sheet's texture, material and loading are shared by all its sprites.
/// </summary>
public class GameImageIndexer : IGameImage
{
    public GameImage Sheet;
    public int SpriteImageSize;
    public int Index;

    public bool IsImmuneToOverallRotations { get; set; }
    public bool ShouldSkipSortingBasedOnShader { get; set; }
    public bool ShouldInvertSortingBasedOnDrawOrder { get; set; }
    public float TextureScale { get; set; } = 1f;

    public GameImageIndexer( GameImage Sheet, int SpriteImageSize, int Index )
    {
        this.Sheet = Sheet;
        this.SpriteImageSize = SpriteImageSize;
        this.Index = Index;
    }

    private int SpritesPerRow
    {
        get
        {
            int perRow = Sheet.ImageWidth / SpriteImageSize;
            return perRow < 1 ? 1 : perRow;
        }
    }

    private int SpritesPerColumn
    {
        get
        {
            int perColumn = Sheet.ImageHeight / SpriteImageSize;
            return perColumn < 1 ? 1 : perColumn;
        }
    }

    /// <summary>
    /// Share of the sheet's width that one sprite covers, in texture coordinates.
    /// </summary>
    public float Draw_WidthPercentage
    {
        get { return 1f / SpritesPerRow; }
    }

    public float Draw_HeightPercentage
    {
        get { return 1f / SpritesPerColumn; }
    }

    public int Draw_IndexX
    {
        get { return Index % SpritesPerRow; }
    }

    /// <summary>
    /// Counted from the bottom, as texture coordinates are; sprite rows are counted from the top.
    /// </summary>
    public int Draw_IndexY
    {
        get { return SpritesPerColumn - 1 - ( Index / SpritesPerRow ) % SpritesPerColumn; }
    }

    public int ID
    {
        get { return Sheet.ID; }
    }

    public Material GetMaterial( FinalShaderType ShaderType, bool IsForImmediateDraw )
    {
        return Sheet.GetMaterial( ShaderType, IsForImmediateDraw );
    }

    public Texture2D GetTexture()
    {
        return Sheet.GetTexture();
    }

    public bool CheckIfNeedsToLoad()
    {
        return Sheet.CheckIfNeedsToLoad();
    }

    public bool IsTextureReady
    {
        get { return Sheet.IsTextureReady; }
    }

    public int SpriteWidth
    {
        get { return SpriteImageSize; }
    }

    public int SpriteHalfWidth
    {
        get { return SpriteImageSize / 2; }
    }

    public int SpriteHeight
    {
        get { return SpriteImageSize; }
    }

    public int SpriteHalfHeight
    {
        get { return SpriteImageSize / 2; }
    }

    public string ImageDisplayName
    {
        get { return Sheet.ImageDisplayName + "#" + Index; }
    }

    public void TryToRepairMissingTexture()
    {
        Sheet.TryToRepairMissingTexture();
    }

    public void UnloadTexture()
    {
        Sheet.UnloadTexture();
    }

    public TextureWrapMode WrapMode
    {
        get { return Sheet.WrapMode; }
    }

    public bool UseTextureScale
    {
        get { return TextureScale != 1f; }
    }
}
