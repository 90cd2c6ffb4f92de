/*
 * A text or image label that can also act as a button. SetText sets text, font and size together,
 * and the measuring helpers read them back to resize the control to fit or to word-wrap the stored
 * text in place. RenderNonGUI draws an optional box, then the text, then the image, and saves its
 * bounds for OnInput. OnInput treats a press inside those bounds, or a keyboard confirm, as a
 * click, as ZenmevelCraftingButton does, but also consumes the mouse-down event.
 */
using System;
using System.Linq;
using UnityEngine;

public class ZenmevelLabel : AbstractZenmevelControl
{
    private string text;
    private BitmapFontType fType;
    private float characterSize;

    public int TextOffsetX;
    public int TextOffsetY;
    /// <summary>
    /// Recomputed on each render; afterward it holds the image rectangle if an image was drawn,
    /// otherwise the bounds, widened by the overflow buffer if text was drawn.
    /// </summary>
    public Rect innerRect;
    public bool ScrollToBottomOnNextDraw = false;
    public Rect lastAdjustedScreenBounds;

    public bool CenterHorizontally = false;
    public bool CenterVertically = false;
    public Color InnerColor = ColorMath.MenuTextColor;

    public IGameImage Image = null;
    public int TextureOffsetX = 0;
    public int TextureOffsetY = 0;
    public bool ShouldDrawTextEvenWhenImageNotNull = false;

    public Sprite9PartMeshDefinition CustomBoxStyle = null;

    public bool UseTextureScale = false;
    public float TextureScale = 1.0f;
    /// <summary>
    /// Added to the text area's width at draw time and not removed afterward, so it also widens the
    /// area used to center an image drawn with text.
    /// </summary>
    public float AllowedOverflowWidthBuffer = 10f;

    private ZenmevelButtonClickDelegate clickDelegate = null;
    public bool IsMouseDown = false;
    public bool OmitMouseSupport = false;

    public ZenmevelLabel() { }

    public void SetText ( string NewText )
    {
        // Keeps the current font and size; an identical string returns early.
        if ( text == NewText ) return; SetText( NewText, fType, characterSize );
    }

    public void SetText( string NewText, BitmapFontType FType, float CharacterSize )
    {
        text = NewText;
        fType = FType;
        characterSize = CharacterSize;
    }

    public void SetSizeToText()
    {
        ZenmevelSize TextSize = Game.Instance.renderer.MeasureSpriteText( text, fType, characterSize );
        this.SetWidth( TextSize.Width );
        this.SetHeight( TextSize.Height );
    }

    public void SetHeightToTextAndWordWrap()
    {
        // text is passed by ref, so the renderer can rewrite the stored string as wrapped;
        // wrapping uses the current width, so set the width first.
        ZenmevelSize TextSize = Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref text, this.childBounds.width, fType, characterSize );
        this.SetHeight( TextSize.Height );
    }

    public void SetSizeToTextForSingleLineDisplay()
    {
        // With a width of 10000, wrapping happens only past that width, so the result is measured
        // as a single line.
        ZenmevelSize TextSize = Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref text, 10000, fType, characterSize );
        this.SetWidth( TextSize.Width );
        this.SetHeight( TextSize.Height );
    }

    public void SetWidthToTextForSingleLineDisplay()
    {
        ZenmevelSize TextSize = Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref text, 10000, fType, characterSize );
        this.SetWidth( TextSize.Width );
    }

    public string GetText ()
    {
        return text;
    }

    public BitmapFontType FontType
    {
        get { return fType; }
    }

    public float CharacterSize
    {
        get { return characterSize; }
    }

    public ZenmevelSize GetTextSize()
    {
        return ZenmevelGUIManager.Instance.MeasureSpriteTextViaRenderer( text, fType, characterSize );
    }

    public void AutosizeToImage()
    {
        // With no image, the control collapses to zero size.
        if ( this.Image == null )
        {
            childBounds.width = 0;
            childBounds.height = 0;
        }
        else
        {
            childBounds.width = Image.SpriteWidth;
            childBounds.height = Image.SpriteHeight;
        }
    }

    public override void OnPreShow()
    {
        IsMouseDown = false;
    }

    public void SetClickDelegate(ZenmevelButtonClickDelegate NewClickDelegate)
    {
        clickDelegate = NewClickDelegate;
    }

    public override void OnInput(Vector3 MousePositionFromTopLeft)
    {
        bool doClick = false;

        if ( !OmitMouseSupport )
        {
            if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse &&
                 ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.mouseDown &&
                 !IsMouseDown )
                doClick = this.lastAdjustedScreenBounds.Contains(MousePositionFromTopLeft);
        }

        doClick = !CanReceiveMouseInput ? false : doClick;

        if (ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress == this)
        {
            doClick = true;
            ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = null;
        }

        doClick = !IsEnabled ? false : doClick;

        // Unlike the button, this consumes the mouse-down event on a click and for as long as the
        // press is held.
        if (doClick || IsMouseDown)
            ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();

        if ( doClick )
        {
            IsMouseDown = true;

            if (clickDelegate != null)
            {
                ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled(clickDelegate, (ZenmevelMouseInput.Instance.ExtendedUseEvent.button == 1));
            }
            else
                Game.Instance.PlaySound("Buzz", SoundType.Interface);

        }
        else if (ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.mouseUp)
            IsMouseDown = false;

        // Mouse-over is always reported as inactive here.
        TryMouseoverEvent( this.lastAdjustedScreenBounds, MousePositionFromTopLeft, false );
    }

    public override void RenderNonGUI(UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
    {
        DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );
        Rect adjustedScreenBounds = this.GetBounds( ParentBounds );
        this.lastAdjustedScreenBounds = adjustedScreenBounds;

        //if we're using the box style, render that
        if ( this.CustomBoxStyle != null )
            R.Draw9PartSprite( CustomBoxStyle, Mathf.RoundToInt(adjustedScreenBounds.x), Mathf.RoundToInt(adjustedScreenBounds.y), Mathf.RoundToInt(adjustedScreenBounds.width), Mathf.RoundToInt(adjustedScreenBounds.height), true, DrawIn.ScreenUnits, DrawColor, DrawLayer );

        innerRect = adjustedScreenBounds;

        Color EffectiveInnerColor = InnerColor;
        // Multiplying by white would change nothing, so the step is skipped; a half-alpha
        // DrawColor, for example, halves the text's alpha.
        if (DrawColor != ColorMath.White)
            EffectiveInnerColor *= DrawColor;

        // Text is drawn when there is no image, or alongside one when
        // ShouldDrawTextEvenWhenImageNotNull is set.
        if ( this.Image == null || ShouldDrawTextEvenWhenImageNotNull )
        {
            //if there is text, draw it!
            if ( !String.IsNullOrEmpty( text ) )
            {
                innerRect.y += TextOffsetY;
                innerRect.x += TextOffsetX;
                innerRect.width += AllowedOverflowWidthBuffer;

                ZenmevelGUIManager.Instance.DrawSpriteTextViaRenderer( innerRect, text, fType, characterSize, CenterHorizontally, CenterVertically, EffectiveInnerColor, DrawLayer );
                // The offsets are undone so the image below starts from the control's bounds, but
                // the width buffer stays.
                innerRect.y -= TextOffsetY;
                innerRect.x -= TextOffsetX;
            }
        }

        if ( this.Image != null )
        {
            float newWidth = Image.SpriteWidth;
            float newHeight = Image.SpriteHeight;
            if ( this.UseTextureScale )
            {
                newHeight *= TextureScale;
                newWidth *= TextureScale;
            }

            // Centers within innerRect: a width of 100 and an image 40 wide move it 30 to the
            // right. TextureOffset is added after centering.
            if ( this.CenterHorizontally ) innerRect.x += (innerRect.width - newWidth) / 2f;
            if ( this.CenterVertically ) innerRect.y += (innerRect.height - newHeight) / 2f;

            innerRect.x += TextureOffsetX;
            innerRect.y += TextureOffsetY;
            // From here on, innerRect is the image's own rectangle.
            innerRect.width = newWidth;
            innerRect.height = newHeight;

            if ( UseTextureScale )
            {
                Game.Instance.renderer.DrawImageScaled( this.Image, Mathf.RoundToInt(innerRect.x), Mathf.RoundToInt(innerRect.y), EffectiveInnerColor, ShaderType.Normal, 0f, 0f, this.TextureScale, DrawFrom.UpperLeftScreen, DrawLayer );
            }
            else
            {
                // Unscaled images are drawn at their own size with ExtendedTiled UVs.
                Game.Instance.renderer.DrawImage( this.Image, Mathf.RoundToInt(innerRect.x), Mathf.RoundToInt(innerRect.y), EffectiveInnerColor, ShaderType.Normal, 0f, 0f, false, false, 0f, 0f, innerRect.width, innerRect.height, false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftScreen, DrawLayer );
            }
        }
    }

    /// <summary>
    /// Left empty because drawing happens in RenderNonGUI.
    /// </summary>
    public override void Render(Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
    {
    }
}
