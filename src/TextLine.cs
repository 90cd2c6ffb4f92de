using System;
using UnityEngine;

/// <summary>
/// One line (or wrapped paragraph) of text for the message log and the button sets, with its
/// font, colour, optional images and background boxes, and a Tag for the caller's own object.
/// </summary>
public class TextLine
{
    private string drawnText = "";
    private bool needsMeasuring = true;
    private ZenmevelSize textSize;

    public BitmapFontType DrawnFontType;
    public float DrawnFontCharacterSize;
    public Color InnerColor;
    /// <summary>
    /// Width the text is wrapped to when measured.
    /// </summary>
    public int MaxWidth = 500;
    public string SecondaryText = "";
    public IGameImage Image = null;
    public IGameImage OverlayImage = null;
    public Sprite9PartMeshDefinition defNormal = null;
    public Sprite9PartMeshDefinition defHighlighted = null;
    public object Tag = null;

    /// <summary>
    /// Where the line was last drawn on screen, for hit tests.
    /// </summary>
    public Rect LastAdjustedScreenBounds;

    /// <summary>
    /// Message log state: new messages are marked until the log has seen them, and each is shown
    /// until DisplayUntil once that is set.
    /// </summary>
    public bool IsNew = false;
    public bool IsDisplayUntilSet = false;
    public DateTime DisplayUntil = DateTime.MaxValue;

    public TextLine( string Text, BitmapFontType FontType, float CharacterSize, Color InnerColor )
        : this( null, Text, FontType, CharacterSize, InnerColor, 500, null )
    {
    }

    public TextLine( string Text, BitmapFontType FontType, float CharacterSize, Color InnerColor, object Tag )
        : this( null, Text, FontType, CharacterSize, InnerColor, 500, Tag )
    {
    }

    public TextLine( IGameImage Image, string Text, BitmapFontType FontType, float CharacterSize, Color InnerColor, int MaxWidth, object Tag )
    {
        this.Image = Image;
        this.drawnText = Text == null ? "" : Text;
        this.DrawnFontType = FontType;
        this.DrawnFontCharacterSize = CharacterSize;
        this.InnerColor = InnerColor;
        this.MaxWidth = MaxWidth;
        this.Tag = Tag;
    }

    public string DrawnText
    {
        get { return drawnText; }
    }

    public void SetDrawnText( string NewText )
    {
        if ( NewText == null )
            NewText = "";
        if ( NewText == drawnText )
            return;
        drawnText = NewText;
        needsMeasuring = true;
    }

    /// <summary>
    /// Size of the text wrapped to MaxWidth, measured again after each change of text.
    /// </summary>
    public ZenmevelSize TextSize
    {
        get
        {
            if ( needsMeasuring )
            {
                string wrapped = drawnText;
                textSize = ZenmevelGUIManager.Instance.MeasureAndWordWrapSpriteTextViaRenderer( ref wrapped, DrawnFontType, DrawnFontCharacterSize, MaxWidth );
                needsMeasuring = false;
            }
            return textSize;
        }
    }

    /// <summary>
    /// Sets the boxes drawn behind the line normally and when highlighted; returns the line so the
    /// call can follow the constructor.
    /// </summary>
    public TextLine AddBackgroundBoxTypes( Sprite9PartMeshDefinition Normal, Sprite9PartMeshDefinition Highlighted )
    {
        this.defNormal = Normal;
        this.defHighlighted = Highlighted;
        return this;
    }

    public override string ToString()
    {
        return drawnText;
    }
}
