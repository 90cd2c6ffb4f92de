// Stand-in for the bitmap-text add-on's font image (SpriteText.fontImage): the texture of a font's
// glyphs and its material. Nothing is drawn, so the texture is a blank one.
using UnityEngine;

public class SpriteFontImage
{
    public readonly int ID;
    public Texture2D Texture;

    private Material material;

    /// <summary>
    /// IDs are negative, apart from the game's own image IDs.
    /// </summary>
    internal SpriteFontImage(int id)
    {
        ID = id;
    }

    public void QueueForLoading()
    {
        if (Texture == null)
            Texture = new Texture2D(512, 512);
    }

    /// <summary>
    /// One material for every shader type and draw kind, since nothing is drawn.
    /// </summary>
    public Material GetMaterial(System.Enum shaderType, bool isForImmediateDraw)
    {
        if (material == null)
        {
            material = new Material(Shader.Find("Sprite Shader Main"));
            material.mainTexture = Texture;
        }
        return material;
    }
}
