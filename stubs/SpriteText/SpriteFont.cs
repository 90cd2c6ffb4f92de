// Stand-in for the bitmap-text add-on's SpriteFont: a font of fixed-size glyphs. Each font has a
// native pixel size, one advance for every character and one line height, so measuring and
// word-wrapping are exact sums. Fonts are named by the game's font enum; inline colour codes such
// as [#ffcd21] take no room.
using System.Collections.Generic;
using System.Text;

public class SpriteFont
{
    private static readonly Dictionary<string, SpriteFont> fonts = new Dictionary<string, SpriteFont>();
    private static int nextImageID = -1000;

    /// <summary>
    /// The glyph height the font image was made at; a character size divided by it gives the scale.
    /// </summary>
    public float PixelSize = 32f;

    /// <summary>
    /// Advance of every character and height of a line, in pixels at PixelSize.
    /// </summary>
    internal float GlyphAdvance;
    internal float LineHeight;
    internal SpriteFontImage Image;

    public static void Initialize()
    {
        fonts.Clear();
    }

    /// <summary>
    /// The font for a value of the game's font enum, or null for its None and Length values.
    /// </summary>
    public static SpriteFont GetFont(System.Enum fontType)
    {
        string name = fontType.ToString();
        if (name == "None" || name == "Length")
            return null;
        SpriteFont font;
        if (!fonts.TryGetValue(name, out font))
        {
            font = new SpriteFont();
            // Wide display faces, narrower text faces, narrowest paragraph face.
            if (name.StartsWith("SpaceExplorer"))
                font.GlyphAdvance = 20f;
            else if (name.StartsWith("Sommet"))
                font.GlyphAdvance = 18f;
            else
                font.GlyphAdvance = 16f;
            font.LineHeight = 40f;
            font.Image = new SpriteFontImage(nextImageID--);
            fonts[name] = font;
        }
        return font;
    }

    /// <summary>
    /// Width of the widest line and (out) height of all lines, at Scale times the native size.
    /// </summary>
    public float GetWidthAndHeight(string Text, float Scale, out float Height, bool SkipColorCodes)
    {
        string[] lines = Text.Split('\n');
        float widest = 0f;
        foreach (string line in lines)
        {
            float width = LineWidth(line, Scale, SkipColorCodes);
            if (width > widest)
                widest = width;
        }
        Height = Text.Length == 0 ? 0f : lines.Length * LineHeight * Scale;
        return widest;
    }

    /// <summary>
    /// Breaks Text at spaces so no line is wider than MaxWidth (a word wider than that is broken
    /// between characters), writes the broken text back to Text, and measures it as
    /// GetWidthAndHeight does. A MaxWidth of zero or less breaks nothing.
    /// </summary>
    public float GetWidthAndHeightAndWordwrap(ref string Text, float Scale, out float Height, bool SkipColorCodes, float MaxWidth)
    {
        if (MaxWidth > 0f)
        {
            StringBuilder result = new StringBuilder();
            string[] paragraphs = Text.Split('\n');
            for (int p = 0; p < paragraphs.Length; p++)
            {
                if (p > 0)
                    result.Append('\n');
                string line = "";
                foreach (string word in paragraphs[p].Split(' '))
                {
                    string candidate = line.Length == 0 ? word : line + " " + word;
                    if (line.Length == 0 || LineWidth(candidate, Scale, SkipColorCodes) <= MaxWidth)
                    {
                        line = candidate;
                    }
                    else
                    {
                        result.Append(line).Append('\n');
                        line = word;
                    }
                    // A line holding one word still too wide is broken between characters.
                    while (LineWidth(line, Scale, SkipColorCodes) > MaxWidth && CountShown(line, SkipColorCodes) > 1)
                    {
                        int cut = line.Length - 1;
                        while (cut > 1 && LineWidth(line.Substring(0, cut), Scale, SkipColorCodes) > MaxWidth)
                            cut--;
                        result.Append(line.Substring(0, cut)).Append('\n');
                        line = line.Substring(cut);
                    }
                }
                result.Append(line);
            }
            Text = result.ToString();
        }
        return GetWidthAndHeight(Text, Scale, out Height, SkipColorCodes);
    }

    internal float LineWidth(string line, float scale, bool skipColorCodes)
    {
        return CountShown(line, skipColorCodes) * GlyphAdvance * scale;
    }

    /// <summary>
    /// The characters that take room: all but colour codes ([#rrggbb] or [#rrggbbaa]) when skipped.
    /// </summary>
    private static int CountShown(string line, bool skipColorCodes)
    {
        return skipColorCodes ? StripColorCodes(line).Length : line.Length;
    }

    internal static string StripColorCodes(string text)
    {
        if (text.IndexOf("[#") < 0)
            return text;
        StringBuilder result = new StringBuilder();
        for (int i = 0; i < text.Length; i++)
        {
            int length = ColorCodeLength(text, i);
            if (length > 0)
                i += length - 1;
            else
                result.Append(text[i]);
        }
        return result.ToString();
    }

    private static int ColorCodeLength(string text, int start)
    {
        if (start + 2 >= text.Length || text[start] != '[' || text[start + 1] != '#')
            return 0;
        int end = text.IndexOf(']', start);
        if (end < 0)
            return 0;
        int digits = end - start - 2;
        if (digits != 6 && digits != 8)
            return 0;
        for (int i = start + 2; i < end; i++)
        {
            if (!System.Uri.IsHexDigit(text[i]))
                return 0;
        }
        return end - start + 1;
    }
}
