using System;
using UnityEngine;

/// <summary>
/// Clickable box with centred text, an optional second (overlay) text and up to three images. A
/// left or right mouse-down inside it, or a keyboard confirm while it has the keyboard cursor,
/// queues its click delegate once through ZenmevelGUIManager.
/// </summary>
public class ZenmevelButton : AbstractZenmevelControl
{
    /// <summary>
    /// Bounds from the most recent render, used for hit tests and by tooltips to anchor to the
    /// button.
    /// </summary>
    public Rect lastAdjustedScreenBounds;

    private string text = "";
    private string overlayText = "";

    public BitmapFontType FontType = BitmapFontType.SpaceExplorerBlackOutline;
    public float CharacterSize = 14f;
    public BitmapFontType OverlayFontType = BitmapFontType.SpaceExplorerBlackOutline;
    public float OverlayCharacterSize = 12f;

    /// <summary>
    /// Moves the text from its centred place; with SuppressNormalFontDrawOffset the offset is from
    /// the top left corner instead.
    /// </summary>
    public ZenmevelPoint TextOffset = ZenmevelPoint.Create( 0, 0 );
    public ZenmevelPoint OverlayTextOffset = ZenmevelPoint.Create( 0, 0 );
    public bool SuppressNormalFontDrawOffset = false;

    public static readonly Color DefaultTextColor = ColorMath.MenuTextColor;
    public Color TextColor = DefaultTextColor;
    public Color OverlayTextColor = DefaultTextColor;

    /// <summary>
    /// Drawn when the button has keyboard focus or the mouse is over it. Setting it to null hides
    /// the background in that state.
    /// </summary>
    public Sprite9PartMeshDefinition SelectedStyle = Game.defButtonHighlighted;
    public Sprite9PartMeshDefinition UnselectedStyle = Game.defButton;

    /// <summary>
    /// Drawn centred under the text, or at the top left when IsMiddleImageCentered is off.
    /// </summary>
    public IGameImage MiddleImage = null;
    public bool IsMiddleImageCentered = true;
    /// <summary>
    /// Drawn centred over the middle image, scaled by OverlayImageScale.
    /// </summary>
    public IGameImage OverlayImage = null;
    public float OverlayImageScale = 1f;
    /// <summary>
    /// Drawn at the top left corner moved by OverlayImage2Offset, over the other images.
    /// </summary>
    public IGameImage OverlayImage2 = null;
    public ZenmevelPoint OverlayImage2Offset = ZenmevelPoint.Create( 0, 0 );
    /// <summary>
    /// Draws the button in its selected style whatever the mouse and keyboard do.
    /// </summary>
    public bool OverridingIsHighlighted = false;

    public bool IsMouseDown = false;
    public bool OmitMouseSupport = false;

    private ZenmevelButtonClickDelegate clickDelegate = null;
    private bool mouseIsOver = false;

    public ZenmevelButton()
    {
    }

    public void SetText( string NewText )
    {
        text = NewText == null ? "" : NewText;
    }

    public string GetText()
    {
        return text;
    }

    public void SetOverlayText( string NewText )
    {
        overlayText = NewText == null ? "" : NewText;
    }

    public string GetOverlayText()
    {
        return overlayText;
    }

    public void RevertTextColorToDefault()
    {
        TextColor = DefaultTextColor;
    }

    public void SetClickDelegate( ZenmevelButtonClickDelegate NewClickDelegate )
    {
        clickDelegate = NewClickDelegate;
    }

    public override void OnPreShow()
    {
        IsMouseDown = false;
    }

    public override void OnInput( Vector3 MousePositionFromTopLeft )
    {
        bool doClick = false;

        if ( !OmitMouseSupport )
        {
            if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse &&
                 ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.mouseDown &&
                 !IsMouseDown )
                doClick = this.lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft );
        }

        doClick = !CanReceiveMouseInput ? false : doClick;
        if ( ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress == this )
        {
            doClick = true;
            ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = null;
        }

        doClick = !IsEnabled ? false : doClick;

        if ( doClick )
        {
            IsMouseDown = true;
            // The press is taken here so windows and the game beneath do not also react to it.
            if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse )
                ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();

            if ( clickDelegate != null )
                ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled( clickDelegate, ( ZenmevelMouseInput.Instance.ExtendedUseEvent.button == 1 ) );
            else
                Game.Instance.PlaySound( "Buzz", SoundType.Interface );
        }
        else if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.mouseUp )
            IsMouseDown = false;

        if ( !OmitMouseSupport && CanReceiveMouseInput )
            mouseIsOver = this.TryMouseoverEvent( this.lastAdjustedScreenBounds, MousePositionFromTopLeft, ( IsEnabled && clickDelegate != null ) );
        else
            mouseIsOver = false;
    }

    public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );

        Rect adjustedScreenBounds = this.GetBounds( ParentBounds );
        this.lastAdjustedScreenBounds = adjustedScreenBounds;

        Sprite9PartMeshDefinition def;
        if ( OverridingIsHighlighted || ZenmevelGUIManager.Instance.GetDoesThisControlHaveKeyboardFocus( this ) || ( mouseIsOver && IsEnabled && clickDelegate != null ) )
            def = SelectedStyle;
        else
            def = UnselectedStyle;
        if ( def != null )
            R.Draw9PartSprite( def, Mathf.RoundToInt( adjustedScreenBounds.x ), Mathf.RoundToInt( adjustedScreenBounds.y ), Mathf.RoundToInt( adjustedScreenBounds.width ), Mathf.RoundToInt( adjustedScreenBounds.height ), true, DrawIn.ScreenUnits, DrawColor, DrawLayer );

        if ( MiddleImage != null )
        {
            if ( IsMiddleImageCentered )
                R.DrawImage( MiddleImage, Mathf.RoundToInt( adjustedScreenBounds.x + ( adjustedScreenBounds.width - MiddleImage.SpriteWidth ) / 2f ),
                    Mathf.RoundToInt( adjustedScreenBounds.y + ( adjustedScreenBounds.height - MiddleImage.SpriteHeight ) / 2f ), DrawColor, ShaderType.Normal, 0f, 0f, DrawFrom.UpperLeftScreen, DrawLayer );
            else
                R.DrawImage( MiddleImage, Mathf.RoundToInt( adjustedScreenBounds.x ), Mathf.RoundToInt( adjustedScreenBounds.y ), DrawColor, ShaderType.Normal, 0f, 0f, DrawFrom.UpperLeftScreen, DrawLayer );
        }
        if ( OverlayImage != null )
            R.DrawImageScaled( OverlayImage, Mathf.RoundToInt( adjustedScreenBounds.x + ( adjustedScreenBounds.width - OverlayImage.SpriteWidth * OverlayImageScale ) / 2f ),
                Mathf.RoundToInt( adjustedScreenBounds.y + ( adjustedScreenBounds.height - OverlayImage.SpriteHeight * OverlayImageScale ) / 2f ), DrawColor, ShaderType.Normal, 0f, 0f, OverlayImageScale, DrawFrom.UpperLeftScreen, DrawLayer );
        if ( OverlayImage2 != null )
            R.DrawImage( OverlayImage2, Mathf.RoundToInt( adjustedScreenBounds.x + OverlayImage2Offset.X ), Mathf.RoundToInt( adjustedScreenBounds.y + OverlayImage2Offset.Y ), DrawColor, ShaderType.Normal, 0f, 0f, DrawFrom.UpperLeftScreen, DrawLayer );

        Color textColor = TextColor;
        if ( DrawColor != ColorMath.White )
            textColor *= DrawColor;
        if ( !IsEnabled )
            textColor.a *= 0.5f;

        if ( !String.IsNullOrEmpty( text ) )
        {
            Rect textRect = adjustedScreenBounds;
            textRect.x += TextOffset.X;
            textRect.y += TextOffset.Y;
            if ( SuppressNormalFontDrawOffset )
                ZenmevelGUIManager.Instance.DrawSpriteTextNowrapViaRenderer( textRect, text, FontType, CharacterSize, false, false, textColor, DrawLayer );
            else
                ZenmevelGUIManager.Instance.DrawSpriteTextViaRenderer( textRect, text, FontType, CharacterSize, true, true, textColor, DrawLayer );
        }

        if ( !String.IsNullOrEmpty( overlayText ) )
        {
            Color overlayColor = OverlayTextColor;
            if ( DrawColor != ColorMath.White )
                overlayColor *= DrawColor;
            Rect overlayRect = adjustedScreenBounds;
            overlayRect.x += OverlayTextOffset.X;
            overlayRect.y += OverlayTextOffset.Y;
            ZenmevelGUIManager.Instance.DrawSpriteTextViaRenderer( overlayRect, overlayText, OverlayFontType, OverlayCharacterSize, true, true, overlayColor, DrawLayer );
        }
    }

    /// <summary>
    /// Left empty on purpose. All drawing happens in RenderNonGUI.
    /// </summary>
    public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
    }
}
