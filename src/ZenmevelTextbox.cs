/*
 * Holds a string that is never null and is edited one key at a time. On each mouse press, OnInput
 * makes an enabled box that was hit the manager's ActiveTextbox and consumes the press; any other
 * press deactivates this box only if it was the active one. HandleKeyEvent filters each key by the
 * validation type and MaxLength, and RenderNonGUI draws the text with a caret while the box is
 * active.
 */
using System;
using UnityEngine;

/// <summary>
/// One-line text entry. A click inside makes it ZenmevelGUIManager's active textbox, and the
/// window that holds it then passes it each key pressed (HandleKeyEvent). A click elsewhere ends
/// the editing.
/// </summary>
public class ZenmevelTextbox : AbstractZenmevelControl
{
    /// <summary>
    /// Set by RenderNonGUI each frame and used by OnInput for the click test.
    /// </summary>
    public Rect lastAdjustedScreenBounds;

    /// <summary>
    /// Never null, because SetText maps null to an empty string.
    /// </summary>
    private string text = "";

    public BitmapFontType FontType = BitmapFontType.SommetLight;
    public float CharacterSize = 14f;
    public Color TextColor = ColorMath.MenuTextColor;
    public Sprite9PartMeshDefinition Style = Game.defTextbox;
    public ZenmevelTextboxValidationType ValidationType = ZenmevelTextboxValidationType.NONE;
    /// <summary>
    /// 0 means no limit.
    /// </summary>
    public int MaxLength = 0;

    public ZenmevelTextbox()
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

    public bool GetIsActive()
    {
        return ZenmevelGUIManager.Instance.ActiveTextbox == this;
    }

    /// <summary>
    /// Whether the validation type lets Character into the text: digits (and a leading minus) for
    /// INTEGER, and no field or line separators for SERIALIZATION_SAFE_TEXT.
    /// </summary>
    private bool GetIsCharacterAllowed( char Character )
    {
        // Control characters are refused for every validation type, before the switch is reached.
        if ( char.IsControl( Character ) )
            return false;
        switch ( ValidationType )
        {
            case ZenmevelTextboxValidationType.INTEGER:
                // A minus is allowed only as the first character: typing -12 works, but 1- or a
                // second minus is refused.
                return char.IsDigit( Character ) || ( Character == '-' && text.Length == 0 );
            case ZenmevelTextboxValidationType.SERIALIZATION_SAFE_TEXT:
                return Character != '|' && Character != ',' && Character != ';' && Character != '"';
        }
        // NONE accepts every non-control character.
        return true;
    }

    /// <summary>
    /// Backspace removes the last character; a typed character is appended when allowed.
    /// </summary>
    public void HandleKeyEvent( Event KeyEvent )
    {
        // A disabled box ignores every key, Backspace included.
        if ( !IsEnabled )
            return;
        if ( KeyEvent.keyCode == KeyCode.Backspace )
        {
            if ( text.Length > 0 )
                text = text.Substring( 0, text.Length - 1 );
        }
        else if ( KeyEvent.keyCode == KeyCode.Return || KeyEvent.keyCode == KeyCode.KeypadEnter || KeyEvent.keyCode == KeyCode.Escape )
        {
        }
        else if ( KeyEvent.character != ZenmevelGUIManager.NoCharacterReceived && GetIsCharacterAllowed( KeyEvent.character ) )
        {
            // Example: MaxLength 5 with text abcd appends a fifth character and then refuses more;
            // Backspace still works.
            if ( MaxLength <= 0 || text.Length < MaxLength )
                text += KeyEvent.character;
        }
    }

    public override void OnPreShow()
    {
    }

    public override void OnInput( Vector3 MousePositionFromTopLeft )
    {
        Event e = ZenmevelMouseInput.Instance.ExtendedUseEvent;
        if ( e.isMouse && e.type == EventType.mouseDown )
        {
            // A press inside a box that cannot take mouse input or is disabled goes to the else
            // branch and deactivates the box if it was active.
            if ( CanReceiveMouseInput && IsEnabled && this.lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft ) )
            {
                // The manager holds one active textbox, so this replaces any other.
                ZenmevelGUIManager.Instance.ActiveTextbox = this;
                ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
            }
            else if ( ZenmevelGUIManager.Instance.ActiveTextbox == this )
                ZenmevelGUIManager.Instance.ActiveTextbox = null;
        }
        // Mouseover is tried on every event, not only on presses.
        if ( CanReceiveMouseInput )
            this.TryMouseoverEvent( this.lastAdjustedScreenBounds, MousePositionFromTopLeft, IsEnabled );
    }

    public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        // Registers for input in its draw layer on each frame it is drawn.
        DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );
        Rect adjustedScreenBounds = this.GetBounds( ParentBounds );
        this.lastAdjustedScreenBounds = adjustedScreenBounds;

        if ( Style != null )
            R.Draw9PartSprite( Style, Mathf.RoundToInt( adjustedScreenBounds.x ), Mathf.RoundToInt( adjustedScreenBounds.y ), Mathf.RoundToInt( adjustedScreenBounds.width ), Mathf.RoundToInt( adjustedScreenBounds.height ), true, DrawIn.ScreenUnits, DrawColor, DrawLayer );

        Color textColor = TextColor;
        // Text is tinted by a non-white draw colour and drawn at half alpha when disabled.
        if ( DrawColor != ColorMath.White )
            textColor *= DrawColor;
        if ( !IsEnabled )
            textColor.a *= 0.5f;

        // The active textbox shows a caret after its text.
        string shown = GetIsActive() ? text + "_" : text;
        // An inactive empty box draws only its frame; text is inset 4 px on each side.
        if ( shown.Length > 0 )
            ZenmevelGUIManager.Instance.DrawSpriteTextNowrapViaRenderer( new Rect( adjustedScreenBounds.x + 4, adjustedScreenBounds.y, adjustedScreenBounds.width - 8, adjustedScreenBounds.height ), shown, FontType, CharacterSize, false, true, textColor, DrawLayer );
    }

    /// <summary>
    /// Draws nothing; RenderNonGUI does the drawing.
    /// </summary>
    public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
    }
}
