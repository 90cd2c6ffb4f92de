/*
 * Lays out a list of TextLine objects in a scrolling panel and turns mouse input over them into
 * delegate calls. RenderNonGUI wraps and measures every line and stacks the lines downward from
 * TopOffsetY. It stores each visible line's screen rectangle on the line itself and records the
 * total height in LastMaxInnerY. OnInput runs after a render and hit-tests against those stored
 * rectangles, so input acts on what was last drawn. The scrollbar's range also lags one render
 * behind the content.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scrolling column of text lines, each wrapped to the width of the set and as tall as its wrapped
/// text. Lines under the mouse get the mouseover delegate; a click on one queues the item clicked
/// delegate.
/// </summary>
public class ZenmevelButtonTextlineSet : AbstractZenmevelControl
{
    public Rect lastAdjustedScreenBounds;

    /// <summary>
    /// Lines are held by reference, and rendering writes LastAdjustedScreenBounds into each
    /// TextLine, so a TextLine shown by two sets at once keeps only the later set's bounds.
    /// </summary>
    private readonly List<TextLine> items = new List<TextLine>();

    public ZenmevelScrollbarVertical Scrollbar;
    public Sprite9PartMeshDefinition Style = Game.defPanelTextDarker;
    public bool CenterTextHorizontally = true;
    public int TopOffsetY = 4;
    public int SpacingBetweenLinesY = 0;
    /// <summary>
    /// One-shot request: the next render scrolls to the end as measured on the previous render and
    /// then clears the flag.
    /// </summary>
    public bool ScrollToBottomOnNextDraw = false;
    /// <summary>
    /// Height of all the lines as of the last render, top offset included.
    /// </summary>
    public float LastMaxInnerY = 0;

    private ZenmevelButtonSetItemClicked<TextLine> itemClickedDelegate = null;
    private ZenmevelButtonSetItemMouseoverDelegate<TextLine> itemMouseoverDelegate = null;
    private TextLine lastClickedLine = null;
    /// <summary>
    /// Starts far in the past so the first click can never count as a double click.
    /// </summary>
    private float lastClickedTime = -100f;

    public ZenmevelButtonTextlineSet()
    {
        this.Scrollbar = new ZenmevelScrollbarVertical();
    }

    public void SetItems( IEnumerable<TextLine> Items )
    {
        this.items.Clear();
        if ( Items != null )
            this.items.AddRange( Items );
    }

    /// <summary>
    /// Returns the live list, so additions or removals through it show on the next render.
    /// </summary>
    public List<TextLine> GetItems()
    {
        return this.items;
    }

    public void AddItem( TextLine NewItem )
    {
        this.items.Add( NewItem );
    }

    public void ClearItems()
    {
        this.items.Clear();
    }

    public void SetItemClickedDelegate( ZenmevelButtonSetItemClicked<TextLine> NewDelegate )
    {
        this.itemClickedDelegate = NewDelegate;
    }

    public void SetItemMouseoverDelegate( ZenmevelButtonSetItemMouseoverDelegate<TextLine> NewDelegate )
    {
        this.itemMouseoverDelegate = NewDelegate;
    }

    public void ResetScrollPosition()
    {
        this.Scrollbar.CurrentScrollingOffset = 0;
    }

    public void HandleMouseWheel( float MouseWheelDelta )
    {
        this.Scrollbar.HandleMouseWheel( MouseWheelDelta );
    }

    public override void OnPreShow()
    {
        this.Scrollbar.OnPreShow();
    }

    public override void OnInput( Vector3 MousePositionFromTopLeft )
    {
        // A disabled set ignores the wheel and clicks, and it also skips the scrollbar's own
        // input.
        if ( !this.CanReceiveMouseInput || !this.IsEnabled )
            return;
        Event e = ZenmevelMouseInput.Instance.ExtendedUseEvent;
        if ( this.lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft ) )
        {
            if ( e.type == EventType.ScrollWheel )
            {
                // The wheel delta is negated and scaled by four before the scrollbar gets it;
                // using the event stops other controls from handling the same scroll.
                this.Scrollbar.HandleMouseWheel( -e.delta.y * 4 );
                e.Use();
            }
            // Only the first line whose bounds from the last render contain the mouse is handled;
            // lines culled in that render have zero-size bounds and never match.
            for ( int i = 0; i < this.items.Count; i++ )
            {
                TextLine line = this.items[i];
                if ( !line.LastAdjustedScreenBounds.Contains( MousePositionFromTopLeft ) )
                    continue;
                // Called on every input pass while the mouse stays over the line, not only when it
                // enters.
                if ( this.itemMouseoverDelegate != null )
                    this.itemMouseoverDelegate( line );
                if ( this.itemClickedDelegate != null && e.isMouse && e.type == EventType.mouseDown )
                {
                    ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
                    // A double click is the same TextLine object clicked again within 0.3 seconds;
                    // a click on another line starts a new pair.
                    bool isDoubleClick = this.lastClickedLine == line && Time.time - this.lastClickedTime < 0.3f;
                    this.lastClickedLine = line;
                    this.lastClickedTime = Time.time;
                    // The delegate is queued through the GUI manager rather than called here; the
                    // last argument is true for a right click.
                    ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled<TextLine>( this.itemClickedDelegate, line, isDoubleClick, ZenmevelMouseInput.Instance.ForGUI_GetClickType() == ClickType.Right );
                }
                break;
            }
        }
        this.Scrollbar.OnInput( MousePositionFromTopLeft );
    }

    public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );
        Rect adjustedScreenBounds = this.GetBounds( ParentBounds );
        this.lastAdjustedScreenBounds = adjustedScreenBounds;

        if ( this.Style != null )
            R.Draw9PartSprite( this.Style, Mathf.RoundToInt( adjustedScreenBounds.x ), Mathf.RoundToInt( adjustedScreenBounds.y ), Mathf.RoundToInt( adjustedScreenBounds.width ), Mathf.RoundToInt( adjustedScreenBounds.height ), true, DrawIn.ScreenUnits, DrawColor, DrawLayer );

        // The maximum comes from the content height of the previous frame.
        this.Scrollbar.MaxScrollingOffset = this.LastMaxInnerY - adjustedScreenBounds.height;
        // Because the maximum comes from the last frame's height, lines added since then are not
        // yet part of the bottom this jumps to.
        if ( this.ScrollToBottomOnNextDraw )
        {
            this.Scrollbar.CurrentScrollingOffset = this.Scrollbar.MaxScrollingOffset;
            this.ScrollToBottomOnNextDraw = false;
        }
        this.Scrollbar.RenderNonGUI( R, DrawLayer, DrawColor, adjustedScreenBounds, EffectiveScrollPosition, MousePositionFromTopLeft );

        // Lines are 26 pixels narrower than the set and start 4 pixels in, so a set 300 wide wraps
        // its text to 274.
        float textWidth = adjustedScreenBounds.width - 26;
        float y = this.TopOffsetY;
        for ( int i = 0; i < this.items.Count; i++ )
        {
            TextLine line = this.items[i];
            string text = line.DrawnText;
            // The text is passed by ref, so the measured, word-wrapped version is what gets drawn
            // below.
            ZenmevelSize size = ZenmevelGUIManager.Instance.MeasureAndWordWrapSpriteTextViaRenderer( ref text, line.DrawnFontType, line.DrawnFontCharacterSize, Mathf.RoundToInt( textWidth ) );
            // A zero-height measurement still takes one character height, so blank lines keep
            // their row.
            float height = size.Height > 0 ? size.Height : line.DrawnFontCharacterSize;
            Rect lineBounds = new Rect( adjustedScreenBounds.x + 4, adjustedScreenBounds.y + y - this.Scrollbar.CurrentScrollingOffset, textWidth, height );
            // The running y grows before the visibility check, so hidden lines still take up space
            // and later lines keep their place.
            y += height + this.SpacingBetweenLinesY;

            // Lines reaching outside the set are neither drawn nor clickable.
            if ( lineBounds.y < adjustedScreenBounds.y || lineBounds.yMax > adjustedScreenBounds.yMax )
            {
                // A zero rectangle keeps OnInput from matching a line that is not shown.
                line.LastAdjustedScreenBounds = new Rect( 0, 0, 0, 0 );
                continue;
            }
            line.LastAdjustedScreenBounds = lineBounds;

            if ( line.defNormal != null )
                R.Draw9PartSprite( line.defNormal, Mathf.RoundToInt( lineBounds.x ), Mathf.RoundToInt( lineBounds.y ), Mathf.RoundToInt( lineBounds.width ), Mathf.RoundToInt( lineBounds.height ), true, DrawIn.ScreenUnits, DrawColor, DrawLayer );
            if ( text.Length > 0 )
            {
                Color textColor = line.InnerColor;
                if ( DrawColor != ColorMath.White )
                    textColor *= DrawColor;
                ZenmevelGUIManager.Instance.DrawSpriteTextViaRenderer( lineBounds, text, line.DrawnFontType, line.DrawnFontCharacterSize, this.CenterTextHorizontally, false, textColor, DrawLayer );
            }
        }
        // The top offset is added again as bottom padding: the example lines above end with y at
        // 38, which gives LastMaxInnerY 42.
        this.LastMaxInnerY = y + this.TopOffsetY;
    }

    public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
    }
}
