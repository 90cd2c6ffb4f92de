/*
 * Holds an on/off value and a label. OnInput turns a fresh mouse press inside the control, or a
 * keyboard confirm aimed at it, into a call to Flip, which asks the changed delegate before
 * keeping the new value. IsMouseDown makes one held press flip the value only once, until mouse
 * up. RenderNonGUI stores the bounds that OnInput hit-tests against and draws the box and the
 * label.
 */
using System;
using UnityEngine;

/// <summary>
/// Check box with its text to the right. A click anywhere on it flips it, unless the changed
/// delegate refuses the new value.
/// </summary>
public class ZenmevelToggle : AbstractZenmevelControl
{
    /// <summary>
    /// Written by RenderNonGUI each frame and read by OnInput for the click test.
    /// </summary>
    public Rect lastAdjustedScreenBounds;

    private string text = "";
    private bool isOn = false;

    public BitmapFontType FontType = BitmapFontType.SommetLight;
    public float CharacterSize = 14f;
    public Color TextColor = ColorMath.MenuTextColor;

    public Sprite9PartMeshDefinition OffStyle = Game.defButton;
    public Sprite9PartMeshDefinition OnStyle = Game.defButtonHighlighted;

    /// <summary>
    /// True from a flip until the next mouse up; while it is set, further presses do not flip
    /// again.
    /// </summary>
    public bool IsMouseDown = false;

    /// <summary>
    /// While null, every flip is kept.
    /// </summary>
    private ZenmevelToggleChangedDelegate changedDelegate = null;

    public ZenmevelToggle()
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

    public bool GetIsOn()
    {
        return isOn;
    }

    /// <summary>
    /// Sets the value without calling the changed delegate.
    /// </summary>
    public void SetIsOn( bool NewValue )
    {
        isOn = NewValue;
    }

    public void SetChangedDelegate( ZenmevelToggleChangedDelegate NewChangedDelegate )
    {
        changedDelegate = NewChangedDelegate;
    }

    /// <summary>
    /// The delegate, when set, decides: the new value is kept only when it returns true.
    /// </summary>
    public void Flip()
    {
        bool newValue = !isOn;
        // Example: a toggle that is off, with a delegate returning false, stays off; the delegate
        // was still shown the proposed value true.
        if ( changedDelegate == null || changedDelegate( newValue ) )
            isOn = newValue;
    }

    public override void OnPreShow()
    {
        // Clears a press left over from before the control was shown again, so its first click
        // counts.
        IsMouseDown = false;
    }

    public override void OnInput( Vector3 MousePositionFromTopLeft )
    {
        bool doClick = false;
        if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse &&
             ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.mouseDown &&
             !IsMouseDown )
            doClick = this.lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft );
        // Mouse permission gates only the mouse press; the keyboard confirm below can still set
        // doClick.
        doClick = !CanReceiveMouseInput ? false : doClick;
        if ( ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress == this )
        {
            doClick = true;
            // Cleared even when the control is disabled, so a refused confirm is not kept for
            // later.
            ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = null;
        }
        // A disabled control blocks both mouse and keyboard flips.
        doClick = !IsEnabled ? false : doClick;

        if ( doClick )
        {
            IsMouseDown = true;
            // Only a mouse press is consumed; a keyboard confirm has no press to consume.
            if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse )
                ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
            Flip();
        }
        else if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.mouseUp )
            IsMouseDown = false;

        // Mouseover is tried on every event while mouse input is allowed.
        if ( CanReceiveMouseInput )
            this.TryMouseoverEvent( this.lastAdjustedScreenBounds, MousePositionFromTopLeft, IsEnabled );
    }

    public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );
        Rect adjustedScreenBounds = this.GetBounds( ParentBounds );
        this.lastAdjustedScreenBounds = adjustedScreenBounds;

        // The box is a square as tall as the control, at its left; "X" marks it when on.
        int boxSize = Mathf.RoundToInt( adjustedScreenBounds.height );
        // OnStyle is drawn when on and OffStyle when off; a null style skips the box.
        Sprite9PartMeshDefinition def = isOn ? OnStyle : OffStyle;
        if ( def != null )
            R.Draw9PartSprite( def, Mathf.RoundToInt( adjustedScreenBounds.x ), Mathf.RoundToInt( adjustedScreenBounds.y ), boxSize, boxSize, true, DrawIn.ScreenUnits, DrawColor, DrawLayer );

        // A non-white draw colour tints the text, and a disabled control draws it at half alpha.
        Color textColor = TextColor;
        if ( DrawColor != ColorMath.White )
            textColor *= DrawColor;
        if ( !IsEnabled )
            textColor.a *= 0.5f;

        if ( isOn )
            ZenmevelGUIManager.Instance.DrawSpriteTextNowrapViaRenderer( new Rect( adjustedScreenBounds.x, adjustedScreenBounds.y, boxSize, boxSize ), "X", BitmapFontType.SpaceExplorerBlackOutline, CharacterSize, true, true, textColor, DrawLayer );

        // The label starts 6 px right of the box and takes the remaining width. Example: a control
        // 200 wide and 24 high gives a 24 px box and a label 170 wide at x + 30.
        if ( !String.IsNullOrEmpty( text ) )
            ZenmevelGUIManager.Instance.DrawSpriteTextNowrapViaRenderer( new Rect( adjustedScreenBounds.x + boxSize + 6, adjustedScreenBounds.y, adjustedScreenBounds.width - boxSize - 6, adjustedScreenBounds.height ), text, FontType, CharacterSize, false, true, textColor, DrawLayer );
    }

    /// <summary>
    /// Draws nothing; RenderNonGUI does the drawing.
    /// </summary>
    public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
    }
}
