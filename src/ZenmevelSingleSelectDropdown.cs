/*
 * Keeps a list of items with one selected index and draws it as a box that opens into a list of
 * entries. RenderNonGUI records the box's screen bounds each frame. While the list is open, it
 * also recomputes the list's bounds and publishes them to ZenmevelGUIManager. OnInput reads both
 * to hit-test hovers, wheel scrolls and clicks. Whether the list is open is held in the manager's
 * ExpandedDropdown rather than here, so opening one dropdown replaces any other.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drop-down list. Closed, it shows the selected item; a click opens its list (drawn in the
/// GUI_ExpandedDropdown layer, below the box, or above it when there is no room), and a click on
/// an entry selects it, queues the selection changed delegate and closes the list. Only one
/// dropdown is open at a time: ZenmevelGUIManager.ExpandedDropdown.
/// </summary>
public class ZenmevelSingleSelectDropdown<T> : AbstractZenmevelControl
{
    /// <summary>
    /// Screen rectangle of the closed box from the last RenderNonGUI; OnInput hit-tests against it,
    /// so input before the first render sees an all-zero rect.
    /// </summary>
    public Rect lastAdjustedScreenBounds;

    private readonly List<T> items = new List<T>();
    /// <summary>
    /// Index into items, -1 for no selection; it can point past the end after items is changed
    /// through GetItems, so readers check both bounds.
    /// </summary>
    private int selectedIndex = -1;
    /// <summary>
    /// Zero or less means entries take the height from childBounds; see EffectiveItemHeight.
    /// </summary>
    private int heightPerItemPopup = -1;
    /// <summary>
    /// Index of the first item shown in the open list; reset by SetItems, clamped on wheel scroll
    /// and raised on opening so the selection shows.
    /// </summary>
    private int listScrollOffset = 0;
    /// <summary>
    /// Item under the mouse in the open list, -1 when none; written by OnInput and read by
    /// RenderNonGUI to highlight that entry.
    /// </summary>
    private int hoveredIndex = -1;

    public BitmapFontType FontType = BitmapFontType.SommetLight;
    public float CharacterSize = 14f;
    public Color TextColor = ColorMath.MenuTextColor;
    public Sprite9PartMeshDefinition Style = Game.defSingleSelectLabel;
    public Sprite9PartMeshDefinition EntryStyle = Game.defSingleSelectEntry;
    public Sprite9PartMeshDefinition HighlightedEntryStyle = Game.defButtonHighlighted;

    /// <summary>
    /// Set when a press opens or closes the list and cleared on mouse up, so one held press cannot
    /// act again on a later frame.
    /// </summary>
    public bool IsMouseDown = false;

    private readonly ZenmevelSingleSelectSelectionChangedDelegate<T> selectionChangedDelegate;
    private readonly ZenmevelSingleSelectItemDelegate<T> itemToImageDelegate;
    private readonly ZenmevelSingleSelectItemDelegate<T> itemToTextDelegate;
    private ZenmevelSingleSelectItemMouseoverDelegate<T> itemMouseoverDelegate = null;

    public ZenmevelSingleSelectDropdown( ZenmevelSingleSelectSelectionChangedDelegate<T> SelectionChangedDelegate,
        ZenmevelSingleSelectItemDelegate<T> ItemToImageDelegate, ZenmevelSingleSelectItemDelegate<T> ItemToTextDelegate )
    {
        this.IsDropdown = true;
        // The selection and item-mapping delegates are fixed for the control's lifetime; only the
        // mouseover delegate can be set later.
        this.selectionChangedDelegate = SelectionChangedDelegate;
        this.itemToImageDelegate = ItemToImageDelegate;
        this.itemToTextDelegate = ItemToTextDelegate;
    }

    #region items and selection
    /// <summary>
    /// The selection is kept when the selected item is in the new list, and cleared otherwise.
    /// </summary>
    public void SetItems( IEnumerable<T> NewItems )
    {
        // The flag keeps default(T) from GetSelectedItem from matching an item: with ints and no
        // selection, a 0 in the new list would otherwise become selected. Example: B selected in
        // [A, B, C], new items [B, D] give index 0, new items [D] give -1.
        bool hadSelection = selectedIndex >= 0;
        T selected = GetSelectedItem();
        items.Clear();
        if ( NewItems != null )
            items.AddRange( NewItems );
        selectedIndex = hadSelection ? items.IndexOf( selected ) : -1;
        // The old offset could point past the end of the new list.
        listScrollOffset = 0;
    }

    public List<T> GetItems()
    {
        // Returns the list itself, so changes made through it skip the selection and scroll
        // handling of SetItems.
        return items;
    }

    /// <summary>
    /// Selecting an item not in the list clears the selection. The changed delegate is not called.
    /// </summary>
    public void SetSelectedItem( T Item )
    {
        selectedIndex = items.IndexOf( Item );
    }

    /// <summary>
    /// The default value of T (null for classes) when nothing is selected.
    /// </summary>
    public T GetSelectedItem()
    {
        if ( selectedIndex < 0 || selectedIndex >= items.Count )
            return default( T );
        return items[selectedIndex];
    }

    public void SetSelectionToFirstItemIfCurrentlyNull()
    {
        // Also repairs an index left out of range; an empty list keeps no selection.
        if ( ( selectedIndex < 0 || selectedIndex >= items.Count ) && items.Count > 0 )
            selectedIndex = 0;
    }

    /// <summary>
    /// Height of each entry of the open list; by default the height of the closed box.
    /// </summary>
    public void SetHeightPerItemPopup( int NewHeight )
    {
        heightPerItemPopup = NewHeight;
    }

    public void SetItemMouseoverDelegate( ZenmevelSingleSelectItemMouseoverDelegate<T> NewDelegate )
    {
        itemMouseoverDelegate = NewDelegate;
    }

    public bool GetIsExpanded()
    {
        // Open state is read from the manager, so the manager closing the list or another dropdown
        // opening shows here without any call to this control.
        return ZenmevelGUIManager.Instance.ExpandedDropdown == this;
    }

    private string GetItemText( T Item )
    {
        // Without a text delegate the item's own ToString is shown; a null result gives an empty
        // string, which DrawEntry then skips.
        object result = itemToTextDelegate != null ? itemToTextDelegate( Item ) : (object)Item;
        return result == null ? "" : result.ToString();
    }

    private IGameImage GetItemImage( T Item )
    {
        if ( itemToImageDelegate == null )
            return null;
        // A delegate result that is not an IGameImage counts as no image.
        return itemToImageDelegate( Item ) as IGameImage;
    }
    #endregion

    #region list placement
    private int EffectiveItemHeight
    {
        // The fallback is rounded and at least 1, so the divisions in VisibleItemCount and OnInput
        // never divide by zero.
        get { return heightPerItemPopup > 0 ? heightPerItemPopup : Mathf.Max( 1, Mathf.RoundToInt( childBounds.height ) ); }
    }

    /// <summary>
    /// How many entries the open list shows at once: all that fit on the screen.
    /// </summary>
    private int VisibleItemCount
    {
        get
        {
            // 20 px of screen height is left spare and integer division rounds down. Example:
            // height 720 and entries of 30 give 700 / 30 = 23; with 5 items the result is 5, with
            // none it is 0.
            int fit = ( Game.Instance.ActualHeight - 20 ) / EffectiveItemHeight;
            if ( fit < 1 )
                fit = 1;
            return items.Count < fit ? items.Count : fit;
        }
    }

    /// <summary>
    /// Below the box, or above it when it would pass the bottom of the screen or
    /// RestrictExpandedDropdownToBeAboveThisY; kept on screen.
    /// </summary>
    private Rect CalculateListBounds()
    {
        float height = VisibleItemCount * EffectiveItemHeight;
        // Starts directly under the box and is as wide as it.
        Rect list = new Rect( lastAdjustedScreenBounds.x, lastAdjustedScreenBounds.yMax, lastAdjustedScreenBounds.width, height );
        float limit = Game.Instance.ActualHeight;
        // The restriction counts only when it lies on screen; a negative value leaves the screen
        // bottom as the limit.
        if ( RestrictExpandedDropdownToBeAboveThisY >= 0 && RestrictExpandedDropdownToBeAboveThisY < limit )
            limit = RestrictExpandedDropdownToBeAboveThisY;
        if ( list.yMax > limit )
            list.y = lastAdjustedScreenBounds.y - height;
        if ( list.y < 0 )
            list.y = 0;
        return list;
    }
    #endregion

    public override void OnPreShow()
    {
        IsMouseDown = false;
        // Closes this control's own list so a window shown again does not come back with it open.
        if ( GetIsExpanded() )
            ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();
    }

    public override void OnInput( Vector3 MousePositionFromTopLeft )
    {
        Event e = ZenmevelMouseInput.Instance.ExtendedUseEvent;
        // These gate only clicks on entries; hovering and wheel scrolling in the open list work
        // without them.
        bool canClick = CanReceiveMouseInput && IsEnabled;

        if ( GetIsExpanded() )
        {
            // Uses the bounds stored by the last open render or by the opening click, not a fresh
            // calculation.
            Rect list = ZenmevelGUIManager.Instance.ExpandedDropdownWindowBounds;
            hoveredIndex = -1;
            if ( list.Contains( MousePositionFromTopLeft ) )
            {
                // Row under the mouse plus the scroll offset. Example: list at y 450, mouse at y
                // 515, entries 30 high and offset 8 give 8 + 65 / 30 = 10.
                hoveredIndex = listScrollOffset + (int)( ( MousePositionFromTopLeft.y - list.y ) / EffectiveItemHeight );
                if ( hoveredIndex >= items.Count )
                    hoveredIndex = -1;
                if ( hoveredIndex >= 0 && itemMouseoverDelegate != null )
                    itemMouseoverDelegate( items[hoveredIndex] );

                if ( e.type == EventType.ScrollWheel )
                {
                    // One entry per wheel event, downward for a positive delta, then clamped so
                    // the last page still fills the list.
                    listScrollOffset += e.delta.y > 0 ? 1 : -1;
                    int maxOffset = items.Count - VisibleItemCount;
                    if ( listScrollOffset > maxOffset )
                        listScrollOffset = maxOffset;
                    if ( listScrollOffset < 0 )
                        listScrollOffset = 0;
                    // Using the event keeps it from also scrolling whatever lies beneath the list.
                    e.Use();
                }
                else if ( e.isMouse && e.type == EventType.mouseDown && canClick )
                {
                    // A press inside the list is consumed even when it lands on no entry, and then
                    // the list stays open.
                    ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
                    if ( hoveredIndex >= 0 )
                    {
                        selectedIndex = hoveredIndex;
                        if ( selectionChangedDelegate != null )
                            ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled<T>( selectionChangedDelegate, items[selectedIndex] );
                        ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();
                    }
                }
            }
            else if ( e.isMouse && e.type == EventType.mouseDown )
            {
                // A click on the closed box closes the list again; a click elsewhere closes it and
                // goes on to whatever is there.
                if ( lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft ) )
                {
                    // Held so that this press does not reopen the list once the list has closed.
                    IsMouseDown = true;
                    ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
                }
                ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();
            }
            // An open list never runs the closed-box logic below in the same call.
            return;
        }

        hoveredIndex = -1;
        bool doClick = false;
        if ( e.isMouse && e.type == EventType.mouseDown && !IsMouseDown )
            doClick = lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft );
        // A keyboard confirm aimed at this control opens it like a click; the request is cleared
        // even when the list then cannot open.
        if ( ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress == this )
        {
            doClick = true;
            ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = null;
        }
        // An empty list never opens.
        if ( doClick && canClick && items.Count > 0 )
        {
            IsMouseDown = true;
            // Only a real mouse press is consumed; a keyboard confirm has none.
            if ( e.isMouse )
                ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
            ZenmevelGUIManager.Instance.ExpandedDropdown = this;
            ZenmevelGUIManager.Instance.LastDropdownExpandedChangedTime = DateTime.Now;
            // Scrolls so the selection is the bottom row when it lies past the first page.
            // Example: selection 30 with 23 visible gives offset 8, showing 8 to 30; otherwise the
            // offset from before is kept.
            if ( selectedIndex >= VisibleItemCount )
                listScrollOffset = selectedIndex - VisibleItemCount + 1;
            // Published now so the open branch of OnInput has list bounds even before RenderNonGUI
            // recomputes them.
            ZenmevelGUIManager.Instance.ExpandedDropdownWindowBounds = CalculateListBounds();
        }
        else if ( e.type == EventType.mouseUp )
            IsMouseDown = false;

        // Mouseover on the closed box reports the selected item, when there is one, to the
        // mouseover delegate.
        if ( CanReceiveMouseInput && this.TryMouseoverEvent( lastAdjustedScreenBounds, MousePositionFromTopLeft, IsEnabled ) )
        {
            if ( itemMouseoverDelegate != null && selectedIndex >= 0 && selectedIndex < items.Count )
                itemMouseoverDelegate( items[selectedIndex] );
        }
    }

    private void DrawEntry( UnityRenderer R, Rect EntryBounds, T Item, Sprite9PartMeshDefinition Def, Color DrawColor, Color TextDrawColor, DrawLayer Layer )
    {
        // A null style draws no background, only the image and the text.
        if ( Def != null )
            R.Draw9PartSprite( Def, Mathf.RoundToInt( EntryBounds.x ), Mathf.RoundToInt( EntryBounds.y ), Mathf.RoundToInt( EntryBounds.width ), Mathf.RoundToInt( EntryBounds.height ), true, DrawIn.ScreenUnits, DrawColor, Layer );
        float textX = EntryBounds.x + 4;
        string text = GetItemText( Item );
        IGameImage image = GetItemImage( Item );
        // A box at least 64 high shows the image above the text, centred; a lower one shows the
        // image at the left with the text after it.
        bool imageAbove = image != null && EntryBounds.height >= 64;
        if ( image != null && image.SpriteWidth > 0 && image.SpriteHeight > 0 )
        {
            // Room for the image is the box height, less a text line and margins when the text
            // goes below. Example: height 80 and size 14 give 58; a 64 by 64 image in a 200-wide
            // box gets scale min(1, 58 / 64, 196 / 64), about 0.91.
            float room = imageAbove ? EntryBounds.height - CharacterSize - 8 : EntryBounds.height;
            // Capped at 1, so images shrink to fit but never grow.
            float scale = Math.Min( 1f, Math.Min( room / image.SpriteHeight, ( EntryBounds.width - 4 ) / image.SpriteWidth ) );
            if ( imageAbove )
                R.DrawImageScaled( image, Mathf.RoundToInt( EntryBounds.x + ( EntryBounds.width - image.SpriteWidth * scale ) / 2f ), Mathf.RoundToInt( EntryBounds.y + 2 ), DrawColor, ShaderType.Normal, 0f, 0f, scale, DrawFrom.UpperLeftScreen, Layer );
            else
            {
                R.DrawImageScaled( image, Mathf.RoundToInt( EntryBounds.x + 2 ), Mathf.RoundToInt( EntryBounds.y + ( EntryBounds.height - image.SpriteHeight * scale ) / 2f ), DrawColor, ShaderType.Normal, 0f, 0f, scale, DrawFrom.UpperLeftScreen, Layer );
                // Text starts after the scaled image and a 4 px gap.
                textX += image.SpriteWidth * scale + 4;
            }
        }
        if ( text.Length == 0 )
            return;
        // imageAbove depends only on there being an image and on the box height, so the text goes
        // to the bottom even when an image with a zero size was not drawn.
        if ( imageAbove )
            ZenmevelGUIManager.Instance.DrawSpriteTextNowrapViaRenderer( new Rect( EntryBounds.x, EntryBounds.yMax - CharacterSize - 6, EntryBounds.width, CharacterSize + 4 ), text, FontType, CharacterSize, true, true, TextDrawColor, Layer );
        else
            ZenmevelGUIManager.Instance.DrawSpriteTextNowrapViaRenderer( new Rect( textX, EntryBounds.y, EntryBounds.xMax - textX - 4, EntryBounds.height ), text, FontType, CharacterSize, false, true, TextDrawColor, Layer );
    }

    public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        Rect adjustedScreenBounds = this.GetBounds( ParentBounds );
        // Stored for OnInput, which hit-tests against it.
        this.lastAdjustedScreenBounds = adjustedScreenBounds;

        Color textColor = TextColor;
        // A non-white draw colour tints the text as well; a disabled control draws it at half
        // alpha.
        if ( DrawColor != ColorMath.White )
            textColor *= DrawColor;
        if ( !IsEnabled )
            textColor.a *= 0.5f;

        // The closed box shows the selected entry in Style, or an empty Style frame when nothing
        // is selected.
        if ( selectedIndex >= 0 && selectedIndex < items.Count )
            DrawEntry( R, adjustedScreenBounds, items[selectedIndex], Style, DrawColor, textColor, DrawLayer );
        else if ( Style != null )
            R.Draw9PartSprite( Style, Mathf.RoundToInt( adjustedScreenBounds.x ), Mathf.RoundToInt( adjustedScreenBounds.y ), Mathf.RoundToInt( adjustedScreenBounds.width ), Mathf.RoundToInt( adjustedScreenBounds.height ), true, DrawIn.ScreenUnits, DrawColor, DrawLayer );

        if ( !GetIsExpanded() )
        {
            DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );
            return;
        }

        // The open list takes input in its own layer, above the windows, so its entries get the
        // clicks before any control beneath them.
        DelayedRenderer.RegisterControlForInputInLayer( DrawLayer.GUI_ExpandedDropdown, this );
        // Recomputed each frame from the current box position, so the list follows a moving box,
        // and republished for OnInput.
        Rect list = CalculateListBounds();
        ZenmevelGUIManager.Instance.ExpandedDropdownWindowBounds = list;
        int visible = VisibleItemCount;
        int itemHeight = EffectiveItemHeight;
        for ( int i = 0; i < visible; i++ )
        {
            int index = listScrollOffset + i;
            // Stops early when the scroll offset leaves fewer items than visible rows.
            if ( index >= items.Count )
                break;
            Rect entry = new Rect( list.x, list.y + i * itemHeight, list.width, itemHeight );
            // Both the hovered and the selected entry are drawn highlighted.
            Sprite9PartMeshDefinition def = ( index == hoveredIndex || index == selectedIndex ) ? HighlightedEntryStyle : EntryStyle;
            DrawEntry( R, entry, items[index], def, DrawColor, textColor, DrawLayer.GUI_ExpandedDropdown );
        }
    }

    /// <summary>
    /// Draws nothing; all drawing happens in RenderNonGUI.
    /// </summary>
    public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
    }
}
