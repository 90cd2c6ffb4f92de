using UnityEngine;

/// <summary>
/// Contract for a drawable image: it exposes its material, texture, sprite sizes and texture
/// lifetime (load, repair, unload).
/// </summary>
public interface IGameImage {

    int ID { get; }

    /// <summary>
    /// The material depends on both the shader type and whether the draw is immediate, so one image
    /// can return different materials.
    /// </summary>
    Material GetMaterial( FinalShaderType ShaderType, bool IsForImmediateDraw );
    Texture2D GetTexture();
    bool CheckIfNeedsToLoad();
    bool IsImmuneToOverallRotations { get; set; }

    /// <summary>
    /// Returns false right now ONLY if texture loading is in progress.
    /// </summary>
    bool IsTextureReady { get; }

    bool ShouldSkipSortingBasedOnShader { get; set; }

    /// <summary>
    /// Some shaders will only have one pass per team that they go through, so the 
    /// ordering doesn't matter. For others, that order can make a big difference.
    /// This is used to know which kind of sorting algorithm should be used.
    /// </summary>
    bool ShouldInvertSortingBasedOnDrawOrder { get; set; }

    /// <summary>
    /// The half sizes sit beside the full sizes as separate members, so anything implementing this
    /// must keep each pair consistent.
    /// </summary>
    int SpriteWidth { get; }
    int SpriteHalfWidth { get; }
    int SpriteHeight { get; }
    int SpriteHalfHeight { get; }

    string ImageDisplayName { get; }

    void TryToRepairMissingTexture();

    void UnloadTexture();
    TextureWrapMode WrapMode { get; }

    bool UseTextureScale { get; }
    float TextureScale { get; set; }
}
