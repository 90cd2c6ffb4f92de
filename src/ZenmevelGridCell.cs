/*
 * Holds one grid cell's text, font and images, and measures and draws them for its ZenmevelGrid.
 * Every change to text, font or images sets the grid's NeedsSizeRecheck flag. RecalculateSizes
 * then fills EffectiveWidth and EffectiveHeight and stores the text size that Render uses for
 * right alignment. Until RecalculateSizes runs, the effective sizes are zero.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One cell of a ZenmevelGrid row: a text and any images, drawn one over another at the cell's top
/// left, with the text aligned as its column says and centred down.
/// </summary>
public class ZenmevelGridCell
{
    public readonly ZenmevelGrid Table;

    private string text = "";
    private readonly List<IGameImage> images = new List<IGameImage>();
    private BitmapFontType fontType = BitmapFontType.SpaceExplorerBlackOutline;
    private float characterSize = 14f;
    private ZenmevelSize textSize;
    private int effectiveWidth = 0;
    private int effectiveHeight = 0;

    public Color TextColor = ColorMath.White;
    /// <summary>
    /// Called with the row and column when the cell is clicked; when null, the grid's
    /// OverallClickDelegate is.
    /// </summary>
    public ZenmevelGridClickDelegate ClickDelegate = null;

    public ZenmevelGridCell( ZenmevelGrid Table )
    {
        this.Table = Table;
        // The grid's normal font is copied once here; SetFont changes it for this cell alone.
        this.fontType = Table.FontNormal;
        this.characterSize = Table.FontNormalCharacterSize;
    }

    public string Text
    {
        get { return this.text; }
        set
        {
            if ( value == null )
                value = "";
            // Setting the same text again leaves the flag alone, so repeated identical updates
            // cause no recheck.
            if ( this.text != value )
            {
                this.text = value;
                this.Table.NeedsSizeRecheck = true;
            }
        }
    }

    public void SetFont( BitmapFontType FontType, float CharacterSize )
    {
        this.fontType = FontType;
        this.characterSize = CharacterSize;
        this.Table.NeedsSizeRecheck = true;
    }

    public void AddImage( IGameImage Image )
    {
        // Null images are dropped here, so RecalculateSizes and Render never meet a null entry.
        if ( Image == null )
            return;
        this.images.Add( Image );
        this.Table.NeedsSizeRecheck = true;
    }

    public void ClearImages()
    {
        this.images.Clear();
        this.Table.NeedsSizeRecheck = true;
    }

    public int EffectiveWidth { get { return this.effectiveWidth; } }
    public int EffectiveHeight { get { return this.effectiveHeight; } }

    /// <summary>
    /// The size of the text or of the largest image, whichever is larger.
    /// </summary>
    public void RecalculateSizes()
    {
        // Empty text is not measured and counts as zero size. Example: text 40x14 with one 32x32
        // image gives an effective size of 40x32.
        this.textSize = this.text.Length > 0 ? ZenmevelGUIManager.Instance.MeasureSpriteTextViaRenderer( this.text, this.fontType, this.characterSize ) : ZenmevelSize.ZeroZeroInstance;
        this.effectiveWidth = this.textSize.Width;
        this.effectiveHeight = this.textSize.Height;
        for ( int i = 0; i < this.images.Count; i++ )
        {
            if ( this.effectiveWidth < this.images[i].SpriteWidth ) this.effectiveWidth = this.images[i].SpriteWidth;
            if ( this.effectiveHeight < this.images[i].SpriteHeight ) this.effectiveHeight = this.images[i].SpriteHeight;
        }
    }

    public void Render( UnityRenderer R, Rect CellBounds, TextAlign Alignment, DrawLayer DrawLayer, Color DrawColor )
    {
        for ( int i = 0; i < this.images.Count; i++ )
            R.DrawImage( this.images[i], Mathf.RoundToInt( CellBounds.x ), Mathf.RoundToInt( CellBounds.y ), DrawColor, ShaderType.Normal, 0f, 0f, DrawFrom.UpperLeftScreen, DrawLayer );

        // Images are drawn before this point, so the text lies on top of them; a cell with only
        // images stops here.
        if ( this.text.Length == 0 )
            return;
        Color textColor = this.TextColor;
        // The tint multiplies the text colour only when DrawColor is not plain white.
        if ( DrawColor != ColorMath.White )
            textColor *= DrawColor;
        Rect textBounds = CellBounds;
        if ( Alignment == TextAlign.Right )
        {
            // Example: a cell with xMax 200 and text 40 wide gets text bounds starting at 160 and
            // 40 wide, so the text ends at the cell's right edge.
            textBounds.x = CellBounds.xMax - this.textSize.Width;
            textBounds.width = this.textSize.Width;
        }
        ZenmevelGUIManager.Instance.DrawSpriteTextNowrapViaRenderer( textBounds, this.text, this.fontType, this.characterSize, Alignment == TextAlign.Center, true, textColor, DrawLayer );
    }
}
