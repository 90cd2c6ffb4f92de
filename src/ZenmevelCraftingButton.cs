/*
 * A clickable menu button drawn as a nine-part sprite, with an optional icon at the left and main,
 * error and secondary text to its right. RenderNonGUI stores the bounds it draws at, and OnInput
 * tests the next mouse press against those stored bounds, so input always uses the last rendered
 * position. A keyboard confirm aimed at this control also counts as a click. A click hands the
 * delegate to the GUI manager to call, or plays a buzz when none is set.
 */
using UnityEngine;

public class ZenmevelCraftingButton : AbstractZenmevelControl
{
    #region instance variables
    /// <summary>
    /// Keeps its default zero-size value until the first render, so no mouse press can hit before
    /// then.
    /// </summary>
    private Rect lastAdjustedScreenBounds;

    public string MainText = "";
    public string SecondaryText = "";
    public string ErrorText = "";

    public IGameImage Image = null;
    /// <summary>
    /// Values of zero or less draw the image unscaled.
    /// </summary>
    public float ImageScale = -1;

    /// <summary>
    /// Used while the control has keyboard focus; setting either style to null hides the
    /// background.
    /// </summary>
    public Sprite9PartMeshDefinition SelectedStyle = Game.defButtonHighlighted;
    public Sprite9PartMeshDefinition UnselectedStyle = Game.defButton;
    /// <summary>
    /// Set on a click and cleared on mouse-up, so holding the button down fires only once.
    /// </summary>
    public bool IsMouseDown = false;

    public BitmapFontType MainTextFont = BitmapFontType.SpaceExplorerBlackOutline;
    public float MainTextCharacterSize = 14.5f;
    public int MainTextXOffset = 0;

    public Color ErrorColor = ColorMath.LightRed;

    public BitmapFontType SecondaryTextFont = BitmapFontType.SpaceExplorerBlackOutline;
    public float SecondaryTextCharacterSize = 14.5f;
    public int SecondaryTextXOffset = 0;

    private ZenmevelButtonClickDelegate clickDelegate = null;

    public bool OmitMouseSupport = false;
    #endregion

    public ZenmevelCraftingButton()
    {
    }

    public void SetClickDelegate( ZenmevelButtonClickDelegate NewClickDelegate )
    {
        clickDelegate = NewClickDelegate;
    }

    public override void OnPreShow()
    {
        IsMouseDown = false;
    }

    public override void OnInput(Vector3 MousePositionFromTopLeft)
    {
        bool doClick = false;

        if ( !OmitMouseSupport )
        {
            if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse && 
                 ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.mouseDown &&
                 !IsMouseDown )
                doClick = this.lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft );
        }

        // The keyboard confirm below overrides CanReceiveMouseInput but not IsEnabled, and it is
        // cleared so it fires only once.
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

            if (clickDelegate != null)
            {
                // Tells the manager whether the event came from mouse button 1, the right button.
                ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled( clickDelegate, ( ZenmevelMouseInput.Instance.ExtendedUseEvent.button == 1 ) );
            }
            else
                Game.Instance.PlaySound("Buzz", SoundType.Interface);

        }
        else if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.mouseUp )
            IsMouseDown = false;

        // Mouse-over counts as active only when the button could actually fire; unlike
        // ZenmevelLabel, the mouse-down event is never consumed here.
        if ( !OmitMouseSupport )
            this.TryMouseoverEvent( this.lastAdjustedScreenBounds, MousePositionFromTopLeft, (CanReceiveMouseInput && IsEnabled && clickDelegate != null) );

    }

    public override void RenderNonGUI(UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
    {
        DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );

        Rect adjustedScreenBounds = this.GetBounds( ParentBounds );
        this.lastAdjustedScreenBounds = adjustedScreenBounds;

        Sprite9PartMeshDefinition def;
        if ( ZenmevelGUIManager.Instance.GetDoesThisControlHaveKeyboardFocus( this ) )
            def = SelectedStyle;
        else
            def = UnselectedStyle;
        //means we can hide it with a null
        if (def != null)
            R.Draw9PartSprite(def, Mathf.RoundToInt(adjustedScreenBounds.x), Mathf.RoundToInt(adjustedScreenBounds.y), Mathf.RoundToInt(adjustedScreenBounds.width), Mathf.RoundToInt(adjustedScreenBounds.height), true, DrawIn.ScreenUnits, DrawColor, DrawLayer);

        //if there is an image, draw it
        if ( this.Image != null )
        {
            //to center it vertically
            if (ImageScale > 0)
            {
                // Centers the icon vertically using childBounds height; for example, height 64 and
                // sprite 32 at scale 1.5 give 32 - 24 = 8 pixels down, with the icon 10 pixels in
                // from the left.
                float y = this.childBounds.height / 2f - Image.SpriteHeight * ImageScale / 2;
                Game.Instance.renderer.DrawImageScaled(this.Image, Mathf.RoundToInt(adjustedScreenBounds.x + 10), Mathf.RoundToInt(adjustedScreenBounds.y + y), ColorMath.White, ShaderType.Normal, 0f, 0f, ImageScale, DrawFrom.UpperLeftScreen, DrawLayer);
            }
            else
            {
                float y = this.childBounds.height / 2f - Image.SpriteHeight / 2;
                Game.Instance.renderer.DrawImage(this.Image, Mathf.RoundToInt(adjustedScreenBounds.x + 10), Mathf.RoundToInt(adjustedScreenBounds.y + y), DrawFrom.UpperLeftScreen, DrawLayer);
            }
        }

        //if there is main text, draw it
        if ( MainText != "" )
        {
            // Text starts 72 pixels in, leaving room for the icon, and wraps within the width
            // minus 82. The error line sits 30 pixels lower in a fixed size-11 font and shows only
            // together with main text.
            Game.Instance.renderer.DrawSpriteText( this.MainText, (int)Mathf.Round(adjustedScreenBounds.x + 72) + MainTextXOffset, (int)Mathf.Round(adjustedScreenBounds.y + 16), Mathf.RoundToInt(adjustedScreenBounds.width - 82), 100000, MainTextCharacterSize, ColorMath.MenuTextColor, this.MainTextFont, DrawIn.ScreenUnits, DrawLayer );
            if ( ErrorText != "" )
            {
                Game.Instance.renderer.DrawSpriteText( this.ErrorText, (int)Mathf.Round(adjustedScreenBounds.x + 72) + MainTextXOffset, (int)Mathf.Round(adjustedScreenBounds.y + 46), Mathf.RoundToInt(adjustedScreenBounds.width - 82), 100000, 11f, ErrorColor, BitmapFontType.SpaceExplorerBlackOutline, DrawIn.ScreenUnits, DrawLayer );
            }
        }

        //if there is secondary text, draw it
        if ( SecondaryText != "" )
        {
            // Secondary text uses the same origin as main text and differs only by its own offset,
            // font and size.
            Game.Instance.renderer.DrawSpriteText( this.SecondaryText, (int)Mathf.Round(adjustedScreenBounds.x + 72) + SecondaryTextXOffset, (int)Mathf.Round(adjustedScreenBounds.y + 16), Mathf.RoundToInt(adjustedScreenBounds.width - 82), 100000, SecondaryTextCharacterSize, ColorMath.MenuTextColor, this.SecondaryTextFont, DrawIn.ScreenUnits, DrawLayer );
        }
    }

    /// <summary>
    /// Left empty because all drawing happens in RenderNonGUI.
    /// </summary>
    public override void Render(Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
    {
    }
}
