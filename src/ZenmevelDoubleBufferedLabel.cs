using UnityEngine;

/// <summary>
/// A label whose text is written each frame into Buffer; sizing the label (SizeTextLabel) takes
/// the buffered text as the label's text and fits the label to it. An unchanged text reuses the
/// string of the frame before, so a label rebuilt every frame makes no new strings.
/// </summary>
public class ZenmevelDoubleBufferedLabel : ZenmevelLabel
{
    public readonly ZenmevelCharacterDoubleBuffer Buffer = new ZenmevelCharacterDoubleBuffer();

    public ZenmevelDoubleBufferedLabel()
    {
    }

    public void SetFontType( BitmapFontType FontType, float CharacterSize )
    {
        SetText( GetText(), FontType, CharacterSize );
    }

    private void TakeTextFromBuffer()
    {
        SetText( Buffer.GetStringAndResetForNextUpdate(), FontType, CharacterSize );
    }

    /// <summary>
    /// One line, as wide and tall as the text.
    /// </summary>
    public ZenmevelSize SizeTextLabel( Rect ParentBounds )
    {
        return SizeTextLabel( ParentBounds, 0 );
    }

    /// <summary>
    /// One line, as wide as the text but at least MinWidth.
    /// </summary>
    public ZenmevelSize SizeTextLabel( Rect ParentBounds, int MinWidth )
    {
        TakeTextFromBuffer();
        SetSizeToTextForSingleLineDisplay();
        if ( childBounds.width < MinWidth )
            SetWidth( MinWidth );
        return ZenmevelSize.Create( Mathf.RoundToInt( childBounds.width ), Mathf.RoundToInt( childBounds.height ) );
    }

    /// <summary>
    /// Wrapped to MaxWidth, and at least MinWidth wide.
    /// </summary>
    public ZenmevelSize SizeTextLabel( int MinWidth, int MaxWidth )
    {
        TakeTextFromBuffer();
        string text = GetText();
        ZenmevelSize size = ZenmevelGUIManager.Instance.MeasureAndWordWrapSpriteTextViaRenderer( ref text, FontType, CharacterSize, MaxWidth );
        SetText( text, FontType, CharacterSize );
        if ( size.Width < MinWidth )
            size.Width = MinWidth;
        SetWidth( size.Width );
        SetHeight( size.Height );
        return size;
    }
}
