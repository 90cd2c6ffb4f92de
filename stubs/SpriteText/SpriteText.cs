// Stand-in for the bitmap-text add-on's SpriteText: a piece of text in a sprite font, laid out into
// a mesh. The stand-in keeps the text, its lines, alignment and visibility on its mesh; when the game
// draws the mesh (Graphics.DrawMesh*), the engine stand-in lists the lines for the `screen` view.
using UnityEngine;

public class SpriteText
{
    public enum Alignment_Type
    {
        Left,
        Center,
        Right,
    }

    public Mesh mesh = new Mesh();
    public SpriteFontImage fontImage;
    public bool removeUnsupportedCharacters = true;
    public bool hasEverSetPixelToUV;

    private SpriteFont font;
    private string text = "";
    private float characterSize = 16f;
    private Color color = Color.white;
    private Alignment_Type alignment = Alignment_Type.Left;

    /// <summary>
    /// Each Set returns true when the value changed; with Relayout the text is laid out again at once.
    /// </summary>
    public bool SetFont(System.Enum FontType, bool Relayout)
    {
        SpriteFont newFont = SpriteFont.GetFont(FontType);
        if (newFont == font)
            return false;
        font = newFont;
        fontImage = font == null ? null : font.Image;
        if (Relayout)
            LayoutText(removeUnsupportedCharacters);
        return true;
    }

    /// <summary>
    /// Starts loading the font image if it is not loaded yet.
    /// </summary>
    public void EnsureHasBeenStarted()
    {
        if (fontImage != null && fontImage.Texture == null)
            fontImage.QueueForLoading();
    }

    public bool SetCharacterSize(float CharacterSize, bool Relayout)
    {
        if (characterSize == CharacterSize)
            return false;
        characterSize = CharacterSize;
        if (Relayout)
            LayoutText(removeUnsupportedCharacters);
        return true;
    }

    public bool SetColor(Color NewColor, bool Relayout)
    {
        if (color == NewColor)
            return false;
        color = NewColor;
        if (Relayout)
            LayoutText(removeUnsupportedCharacters);
        return true;
    }

    public bool SetAlignment(Alignment_Type Alignment, bool Relayout)
    {
        if (alignment == Alignment)
            return false;
        alignment = Alignment;
        if (Relayout)
            LayoutText(removeUnsupportedCharacters);
        return true;
    }

    /// <summary>
    /// Returns false (and lays out nothing) when the text is unchanged; otherwise lays it out.
    /// </summary>
    public bool SetText(string NewText)
    {
        if (NewText == null)
            NewText = "";
        if (text == NewText)
            return false;
        text = NewText;
        LayoutText(removeUnsupportedCharacters);
        return true;
    }

    /// <summary>
    /// The font maps each pixel of its image to texture coordinates once.
    /// </summary>
    public void SetPixelToUV()
    {
        hasEverSetPixelToUV = true;
    }

    /// <summary>
    /// Splits the text into lines without colour codes (and, with RemoveUnsupported, without control
    /// characters other than line breaks) and places them: top to bottom one line height apart, and
    /// within the block as wide as the widest line by the alignment. Text that is empty, has no
    /// font or is fully transparent shows nothing.
    /// </summary>
    public void LayoutText(bool RemoveUnsupported)
    {
        string shown = SpriteFont.StripColorCodes(text);
        if (RemoveUnsupported)
        {
            System.Text.StringBuilder kept = new System.Text.StringBuilder();
            foreach (char c in shown)
            {
                if (c == '\n' || c >= ' ')
                    kept.Append(c);
            }
            shown = kept.ToString();
        }
        if (font == null || shown.Length == 0 || color.a <= 0f)
        {
            mesh.textLines = null;
            return;
        }
        float scale = characterSize / font.PixelSize;
        string[] lines = shown.Split('\n');
        float blockWidth = 0f;
        foreach (string line in lines)
            blockWidth = System.Math.Max(blockWidth, font.LineWidth(line, scale, false));
        float[] lineX = new float[lines.Length];
        float[] lineY = new float[lines.Length];
        for (int i = 0; i < lines.Length; i++)
        {
            float width = font.LineWidth(lines[i], scale, false);
            if (alignment == Alignment_Type.Right)
                lineX[i] = blockWidth - width;
            else if (alignment == Alignment_Type.Center)
                lineX[i] = (blockWidth - width) / 2f;
            lineY[i] = i * font.LineHeight * scale;
        }
        mesh.textLines = lines;
        mesh.textLineX = lineX;
        mesh.textLineY = lineY;
    }
}
