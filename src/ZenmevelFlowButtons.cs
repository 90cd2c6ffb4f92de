/*
 * A control that lays out TextLine items as fixed-size tiles, flowing left to right and wrapping
 * into rows, with a vertical scrollbar, a highlighted tile and per-item click and mouseover
 * callbacks. RenderNonGUI does the layout and drawing. It stores each item's scrolled screen
 * rectangle on the item itself and the control's own rectangle in lastAdjustedScreenBounds.
 * OnInput hit-tests clicks against those stored rectangles, so clicks match what was last drawn.
 * The content height, LastMaxInnerY, is measured during one render and only becomes the
 * scrollbar's MaxScrollingOffset at the start of the next. Scroll-reset and scroll-to-bottom
 * requests are flags that the next render consumes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ZenmevelFlowButtons : AbstractZenmevelControl
{
    public Sprite9PartMeshDefinition BackgroundStyle = Game.defPanelTextWhite;
    public Sprite9PartMeshDefinition HighlightedItemStyle = Game.defButtonClear;
    /// <summary>
    /// A value of -1 highlights nothing, since no loop index matches it.
    /// </summary>
    public int HighlightedIndex = -1;

    public ZenmevelScrollbarVertical Scrollbar;
    /// <summary>
    /// Time.time of the last mouse-down that landed on an item; it is used for double-click
    /// detection.
    /// </summary>
    private float lastClicked;
    /// <summary>
    /// The control's screen rectangle from the latest render. It stays zero-sized until the first
    /// render, so OnInput ignores clicks before then.
    /// </summary>
    private Rect lastAdjustedScreenBounds;

    private List<TextLine> items = new List<TextLine>();

    //spacingish
    public int TextOffsetY = 00;
    public int SecondaryTextOffsetY = 00;
    public Boolean CenterTextHorizontally = true;
    public Boolean CenterTextVertically = false;
    public Boolean CenterSecondaryTextHorizontally = true;
    public Boolean CenterSecondaryTextVertically = true;
    public int ItemWidth = 64;
    public int ItemHeight = 64;
    public Boolean NeverShowScrollbar = false;
    public Boolean ScrollToBottomOnNextDraw = false;
    private ZenmevelButtonSetItemClicked<TextLine> itemClickedDelegate = null;
    private ZenmevelButtonSetItemMouseoverDelegate<TextLine> itemMouseoverDelegate = null;
    private ZenmevelLackOfMouseoverActivityDelegate lackOfMouseoverActivityDelegate = null;
    private bool resetScrollPositionNext = false;
    /// <summary>
    /// Top padding before the first row. RenderNonGUI also adds it once more below the last row
    /// when computing LastMaxInnerY.
    /// </summary>
    public int TopOffsetY = 12;
    /// <summary>
    /// Extra gap added below each row when the layout wraps.
    /// </summary>
    public int SpacingBetweenRowsY = 0;
    public int OverridingHeightForEmptyLines = 0;

    /// <summary>
    /// Only works properly if the faded scroll view is disabled...tl;dr manually set the Scrollbar.MaxScrollingOffset if you need to scroll to bottom
    /// </summary>
    public float LastMaxInnerY = 0;

    public ZenmevelFlowButtons ()
    {
        this.Scrollbar = new ZenmevelScrollbarVertical();
    }

    /// <summary>
    /// Replaces the list contents; a null argument leaves the list empty. CheckIfNeedsToLoad is
    /// called here on each image and overlay image, which AddItem does not do.
    /// </summary>
    public void SetItems(IEnumerable<TextLine> Items)
    {
        this.items.Clear ();
        if (Items != null)
            this.items.AddRange (Items);
        
        TextLine line;
        for(int i = 0; i < items.Count; i++)
        {
            line = items[i];
            if (line.Image != null)
            	line.Image.CheckIfNeedsToLoad();
			if (line.OverlayImage != null)
				line.OverlayImage.CheckIfNeedsToLoad();
        }
    }

    /// <summary>
    /// Returns the live list, so changes made through it appear on the next render.
    /// </summary>
    public List<TextLine> GetItems()
    {
        return this.items;
    }

    public void AddItem(TextLine NewItem)
    {
        this.items.Add (NewItem);
    }

    public void ClearItems()
    {
        this.items.Clear ();
    }

    public void RemoveItem(TextLine ItemToRemove)
    {
        // Only the first matching entry is removed.
        if (this.items.Contains(ItemToRemove))
            this.items.Remove(ItemToRemove);
    }


    public void SetItemClickedDelegate(ZenmevelButtonSetItemClicked<TextLine> NewItemClickedDelegate)
    {
        this.itemClickedDelegate = NewItemClickedDelegate;
    }

    public void SetItemMouseoverDelegate(ZenmevelButtonSetItemMouseoverDelegate<TextLine> NewItemMouseoverDelegate)
    {
        this.itemMouseoverDelegate = NewItemMouseoverDelegate;
    }

    public void SetLackOfMouseoverActivityDelegate(ZenmevelLackOfMouseoverActivityDelegate NewDelegate)
    {
        this.lackOfMouseoverActivityDelegate = NewDelegate;
    }

    public void ResetScrollPosition ()
    {
        // The reset is deferred: the offset is set to zero at the start of the next RenderNonGUI.
        this.resetScrollPositionNext = true;
    }

    public override void OnPreShow ()
    {
        this.Scrollbar.OnPreShow();
    }

    public override void OnInput(Vector3 MousePositionFromTopLeft)
    {
        if (!this.CanReceiveMouseInput)
			return;
		if (!this.IsEnabled)
			return;

        // Clicks are handled only for mouse events and only when a click delegate is set. The
        // scrollbar below still receives input either way.
        if (ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse
        && this.itemClickedDelegate != null)
        {
            if (ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseDown)
            {
                // Uses the rectangle from the last render, not the current layout.
                if (this.lastAdjustedScreenBounds.Contains(MousePositionFromTopLeft))
                {
                    bool wasDoubleClick = false;
                    // A mouse-down within 0.3 seconds of the last one that hit an item counts as a
                    // double click.
                    if (Time.time - this.lastClicked < 0.3)
                        wasDoubleClick = true;

                    bool wasMouseOver = false;
                    TextLine line;
                    for (int i = 0; i < this.items.Count; i++)
                    {
                        line = this.items[i];
                        if (line.LastAdjustedScreenBounds.Contains(MousePositionFromTopLeft))
                        {
                            wasMouseOver = true;
                            // The delegate is queued with the GUI manager rather than called here,
                            // and right-click is taken from the manager's click type. Every item
                            // whose stored rectangle contains the mouse gets queued.
                            ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled<TextLine>(this.itemClickedDelegate, line, wasDoubleClick, ZenmevelMouseInput.Instance.ForGUI_GetClickType() == ClickType.Right);
                        }
                    }

                    // Clicks that miss every item don't update lastClicked, so a click on empty
                    // space does not start a double-click window.
                    if (wasMouseOver)
                        this.lastClicked = Time.time;
                }
            }
        }

        if (!this.NeverShowScrollbar)
            this.Scrollbar.OnInput(MousePositionFromTopLeft);
    }

    /// <summary>
    /// Rendering method that goes to the new-style non-GUI rendering.
    /// </summary>
    public override void RenderNonGUI(UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
    {
        bool mouseMightBeOverAnItem = false;
        DelayedRenderer.RegisterControlForInputInLayer(DrawLayer, this);
        Rect adjustedScreenBounds = GetBounds(ParentBounds);
        this.lastAdjustedScreenBounds = adjustedScreenBounds;
        bool checkMouse = lastAdjustedScreenBounds.Contains(MousePositionFromTopLeft);
#pragma warning disable 219
        float baseX = 0, baseY = 0;
        if(this.ScrollToBottomOnNextDraw)
        {
            // Uses the MaxScrollingOffset left over from the previous frame, since that value is
            // only recomputed further down.
            this.Scrollbar.CurrentScrollingOffset = this.Scrollbar.MaxScrollingOffset;
            this.ScrollToBottomOnNextDraw = false;
            ZenmevelDebugging.ZenmevelDebugLogSingleLine ("reset 1", Verbosity.Displayed);
        }
        // Applied after the scroll-to-bottom request, so if both are pending the offset ends at 0.
        if (this.resetScrollPositionNext)
        {
            this.Scrollbar.CurrentScrollingOffset = 0;
            this.resetScrollPositionNext = false;
            ZenmevelDebugging.ZenmevelDebugLogSingleLine("reset 2", Verbosity.Displayed);
        }
#pragma warning restore 219

        if (this.BackgroundStyle != null)
            R.Draw9PartSprite (this.BackgroundStyle, Mathf.RoundToInt (adjustedScreenBounds.x), Mathf.RoundToInt (adjustedScreenBounds.y), Mathf.RoundToInt (adjustedScreenBounds.width), Mathf.RoundToInt (adjustedScreenBounds.height), true, DrawIn.ScreenUnits, DrawColor, DrawLayer);


        // LastMaxInnerY still holds the previous render's content height at this point. For
        // example, 152 units of content in a 100-high control give a maximum offset of 52.
        this.Scrollbar.MaxScrollingOffset = this.LastMaxInnerY - this.childBounds.height;
        this.Scrollbar.RenderNonGUI(R, DrawLayer, DrawColor, this.lastAdjustedScreenBounds, EffectiveScrollPosition, MousePositionFromTopLeft);

        baseY += this.TopOffsetY;

        float x = baseX;
        float y = baseY;
        // Tiles wrap before reaching a point 26 units short of the control's right edge.
        float maxX = adjustedScreenBounds.width - 26f;
		
        
        this.LastMaxInnerY = 0;
		float controlMinY = adjustedScreenBounds.y + this.TopOffsetY;
		float controlMaxY = adjustedScreenBounds.yMax;
        int rowCountSoFar = 0;

        Rect itemBounds;
        TextLine line;
        Color itemColorAlphaAdjust = ColorMath.White;
        float halfHeight;
        for (int i = 0; i < this.items.Count; i++)
        {
            line = this.items[i];

            // The tile position is in unscrolled coordinates, and LastMaxInnerY tracks the bottom
            // of the latest tile before scrolling is applied.
            itemBounds = new Rect(adjustedScreenBounds.x + x, adjustedScreenBounds.y + y, this.ItemWidth, this.ItemHeight);
            this.LastMaxInnerY = y + itemBounds.height;
            // With NeverShowScrollbar set, items are laid out unscrolled even when the scrollbar's
            // offset is nonzero.
            if(!this.NeverShowScrollbar)
                itemBounds.y -= Scrollbar.CurrentScrollingOffset;

            // Tiles that don't overlap the control vertically are not drawn, but they still
            // advance the layout and get their bounds recorded.
            if (lastAdjustedScreenBounds.y <= itemBounds.yMax && lastAdjustedScreenBounds.yMax > itemBounds.yMin)
            {
				halfHeight = itemBounds.height / 2;
                // The scrollbar decides both visibility and alpha from the tile's top and half its
                // height, compared against the region that starts below the top offset.
                if (this.Scrollbar.CalculateShouldDrawElementAtAll(itemBounds.y, halfHeight, controlMinY, controlMaxY))
                {
                    itemColorAlphaAdjust.a = this.Scrollbar.CalculateFadeColorAlpha(itemBounds.y, halfHeight, controlMinY, controlMaxY);

                    // A highlighted tile prefers its own highlight style over the control's. A
                    // tile that isn't highlighted draws its normal style if it has one.
                    if (this.HighlightedIndex == i
                    && (this.HighlightedItemStyle != null || line.defHighlighted != null))
                        R.Draw9PartSprite(  line.defHighlighted == null ? this.HighlightedItemStyle : line.defHighlighted, Mathf.RoundToInt(itemBounds.x), Mathf.RoundToInt(itemBounds.y), Mathf.RoundToInt(itemBounds.width), Mathf.RoundToInt(itemBounds.height), true, DrawIn.ScreenUnits, DrawColor * itemColorAlphaAdjust, DrawLayer);
                    else if (line.defNormal != null)
                        R.Draw9PartSprite(  line.defNormal, Mathf.RoundToInt(itemBounds.x), Mathf.RoundToInt(itemBounds.y), Mathf.RoundToInt(itemBounds.width), Mathf.RoundToInt(itemBounds.height), true, DrawIn.ScreenUnits, DrawColor * itemColorAlphaAdjust, DrawLayer);

                    if (line.DrawnText != "" && line.DrawnText != null)
                    {
                        // The text is drawn in the tile rectangle, narrowed by 2 on the right and
                        // shifted down by TextOffsetY.
                        ZenmevelGUIManager.Instance.DrawSpriteTextViaRenderer(new Rect(itemBounds.x, itemBounds.y + 0 + this.TextOffsetY, itemBounds.width - 2, itemBounds.height + 0), line.DrawnText, line.DrawnFontType, line.DrawnFontCharacterSize,
                            this.CenterTextHorizontally, this.CenterTextVertically, line.InnerColor * DrawColor * itemColorAlphaAdjust, DrawLayer);
                    }

                    // SecondaryText is read without a null check, so every item needs a non-null
                    // value there.
                    if (line.SecondaryText.Length > 0)
                    {
                        ZenmevelGUIManager.Instance.DrawSpriteTextViaRenderer(new Rect(itemBounds.x, itemBounds.y + 0 + this.SecondaryTextOffsetY, itemBounds.width - 2, itemBounds.height + 0), line.SecondaryText, line.DrawnFontType, line.DrawnFontCharacterSize,
                            this.CenterSecondaryTextHorizontally, this.CenterSecondaryTextVertically, line.InnerColor * DrawColor * itemColorAlphaAdjust, DrawLayer);
                    }

                    float theX,theY;
                    if (line.Image != null)
                    {
                        // The image follows the text-centring flags. For example, a 32-wide image
                        // centred in a 64-wide tile is drawn 16 units in.
                        theX = this.CenterTextHorizontally ? itemBounds.width / 2 - line.Image.SpriteWidth / 2 : 0f;
                        theY = this.CenterTextVertically ? itemBounds.height / 2 - line.Image.SpriteHeight / 2 : 0f;
                        Game.Instance.renderer.DrawImage(line.Image, Mathf.RoundToInt(itemBounds.x + theX), Mathf.RoundToInt(itemBounds.y + theY), DrawColor * itemColorAlphaAdjust, ShaderType.Normal, 0, 0, DrawFrom.UpperLeftScreen, DrawLayer);
                    }

                    if (line.OverlayImage != null)
                    {
                        // The overlay image is only ever centred horizontally, and it always sits
                        // at the tile's top.
                        theX = this.CenterTextHorizontally ? itemBounds.width / 2 - line.OverlayImage.SpriteWidth / 2 : 0f;
                        theY = 0f;
                        Game.Instance.renderer.DrawImage(line.OverlayImage, Mathf.RoundToInt(itemBounds.x + theX), Mathf.RoundToInt(itemBounds.y + theY), DrawColor * itemColorAlphaAdjust, ShaderType.Normal, 0, 0, DrawFrom.UpperLeftScreen, DrawLayer);
                    }
                }
            }

            x += itemBounds.width;

            // Wraps when the next tile would reach maxX. With a 300-wide control (maxX 274) and
            // 64-wide tiles, tiles sit at x 0, 64, 128 and 192, and the next one starts a new row.
            if (x + itemBounds.width >= maxX)
            {
                x = baseX;

                rowCountSoFar++;

                y += itemBounds.height;
                y += this.SpacingBetweenRowsY;
            }

            // Stored for OnInput to hit-test, including the scroll offset, even for tiles that
            // were not drawn.
            line.LastAdjustedScreenBounds = itemBounds;

			// Mouseover fires for each tile under the mouse, but only while the mouse is inside
			// the control.
			if (this.CanReceiveMouseInput
			&& checkMouse
			&& this.itemMouseoverDelegate != null
			&& itemBounds.Contains(MousePositionFromTopLeft))
			{
                this.itemMouseoverDelegate(line);
                mouseMightBeOverAnItem = true;
            }
        }

        // Called on every render in which no tile reported a mouseover.
        if (!mouseMightBeOverAnItem
        && this.lackOfMouseoverActivityDelegate != null)
            this.lackOfMouseoverActivityDelegate();

        // Adds bottom padding equal to the top offset. Two 64-high rows with TopOffsetY 12 give 12
        // + 128 + 12 = 152, and an empty list gives 12.
        this.LastMaxInnerY += this.TopOffsetY;
    }
    
    /// <summary>
    /// OLD-STYLE rendering method, doesn't work with new rendering style.
    /// </summary>
    public override void Render(Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
    {
    }
}
