/*
 * Shows a list of items of any type as a column of fixed-size toggle buttons, with one scrollbar
 * and a selection that can hold many items. RenderNonGUI draws only the items that fit entirely in
 * view. It also rebuilds lastItemScreenBounds so that entry i holds item i's rectangle, or a zero
 * one when the item is hidden. OnInput runs after a render, hit-tests against that list, flips the
 * clicked item's selection and queues the click delegate through the GUI manager. Item text comes
 * from the item-to-content delegate when one is set, otherwise from ToString.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scrolling column of toggle buttons, one per item, each ItemSize big. A click flips the item's
/// selection and then queues the item clicked delegate (with the double-click flag for a second
/// click on the same item within 0.3 seconds); any number of items may be selected.
/// </summary>
public class ZenmevelButtonToggleSet<T> : AbstractZenmevelControl
{
    public Rect lastAdjustedScreenBounds;

    /// <summary>
    /// Protected so derived sets can read the items; duplicates are allowed, and duplicated values
    /// share one selection state because selection is looked up with Contains.
    /// </summary>
    protected readonly List<T> items = new List<T>();
    /// <summary>
    /// Kept in the order items were selected; AddSelectedItem keeps it free of duplicates.
    /// </summary>
    private readonly List<T> selectedItems = new List<T>();
    /// <summary>
    /// Matches items by index and is rebuilt on every render; after the list changes, it can be
    /// shorter or longer than items until the next render.
    /// </summary>
    private readonly List<Rect> lastItemScreenBounds = new List<Rect>();

    public ZenmevelSize ItemSize;
    public ZenmevelScrollbarVertical Scrollbar;
    public BitmapFontType FontType = BitmapFontType.SommetLight;
    public float CharacterSize = 14f;
    public Color TextColor = ColorMath.MenuTextColor;
    public bool CenterTextHorizontally = false;
    public Sprite9PartMeshDefinition BackgroundStyle = Game.defPanelTextWhite;
    public Sprite9PartMeshDefinition ItemStyle = Game.defButtonClear;
    public Sprite9PartMeshDefinition SelectedItemStyle = Game.defButtonHighlighted;

    private readonly ZenmevelButtonSetItemClicked<T> itemClickedDelegate;
    /// <summary>
    /// Not readonly, so a derived constructor can replace it after the base constructor runs, as
    /// the file data set does.
    /// </summary>
    protected ZenmevelButtonSetItemToGUIContentDelegate<T> itemToGUIContentDelegate;
    private ZenmevelButtonSetItemMouseoverDelegate<T> itemMouseoverDelegate = null;

    /// <summary>
    /// -1 means there was no previous click; with lastClickedTime starting at -100, the first click
    /// is never a double click.
    /// </summary>
    private int lastClickedIndex = -1;
    private float lastClickedTime = -100f;

    public ZenmevelButtonToggleSet( ZenmevelSize ItemSize, ZenmevelButtonSetItemClicked<T> ItemClickedDelegate, ZenmevelButtonSetItemToGUIContentDelegate<T> ItemToGUIContentDelegate )
    {
        this.ItemSize = ItemSize;
        this.itemClickedDelegate = ItemClickedDelegate;
        this.itemToGUIContentDelegate = ItemToGUIContentDelegate;
        this.Scrollbar = new ZenmevelScrollbarVertical();
    }

    #region items and selection
    /// <summary>
    /// Selected items that are not in the new list are dropped from the selection.
    /// </summary>
    public void SetItems( IEnumerable<T> NewItems )
    {
        items.Clear();
        if ( NewItems != null )
            items.AddRange( NewItems );
        // Walks backward so RemoveAt does not skip the entry that follows each removal.
        for ( int i = selectedItems.Count - 1; i >= 0; i-- )
        {
            if ( !items.Contains( selectedItems[i] ) )
                selectedItems.RemoveAt( i );
        }
        // Reset so that a click after the list changes is not paired with an earlier click on a
        // different item that sat at the same index.
        lastClickedIndex = -1;
    }

    public List<T> GetItems()
    {
        return items;
    }

    public void AddItem( T Item )
    {
        // Leaves the selection and the double-click index as they are.
        items.Add( Item );
    }

    public void ClearItems()
    {
        items.Clear();
        selectedItems.Clear();
        lastClickedIndex = -1;
    }

    public int SelectedItemCount
    {
        get { return selectedItems.Count; }
    }

    public List<T> GetSelectedItems()
    {
        // Returns the live list; changing it changes which items are drawn as selected.
        return selectedItems;
    }

    public void AddSelectedItem( T Item )
    {
        if ( !selectedItems.Contains( Item ) )
            selectedItems.Add( Item );
    }

    public void RemoveSelectedItem( T Item )
    {
        selectedItems.Remove( Item );
    }

    public void ClearSelection()
    {
        selectedItems.Clear();
    }

    public bool GetIsSelected( T Item )
    {
        return selectedItems.Contains( Item );
    }

    public void SetItemMouseoverDelegate( ZenmevelButtonSetItemMouseoverDelegate<T> NewDelegate )
    {
        itemMouseoverDelegate = NewDelegate;
    }

    public void ResetScrollPosition()
    {
        Scrollbar.CurrentScrollingOffset = 0;
    }

    public void HandleMouseWheel( float MouseWheelDelta )
    {
        Scrollbar.HandleMouseWheel( MouseWheelDelta );
    }

    /// <summary>
    /// The item's text, from the GUI content delegate when there is one.
    /// </summary>
    protected ZenmevelGUIContent GetContent( T Item )
    {
        if ( itemToGUIContentDelegate != null )
            return itemToGUIContentDelegate( Item );
        ZenmevelGUIContent content = ZenmevelGUIContent.GetNextFree();
        // A null item shows as empty text.
        content.Text = Item == null ? "" : Item.ToString();
        return content;
    }
    #endregion

    public override void OnPreShow()
    {
        Scrollbar.OnPreShow();
    }

    public override void OnInput( Vector3 MousePositionFromTopLeft )
    {
        if ( !CanReceiveMouseInput || !IsEnabled )
            return;
        Event e = ZenmevelMouseInput.Instance.ExtendedUseEvent;
        if ( lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft ) )
        {
            if ( e.type == EventType.ScrollWheel )
            {
                Scrollbar.HandleMouseWheel( -e.delta.y * 4 );
                e.Use();
            }
            // Both counts bound the loop because the item list may have changed since the last
            // render rebuilt the bounds.
            for ( int i = 0; i < lastItemScreenBounds.Count && i < items.Count; i++ )
            {
                if ( !lastItemScreenBounds[i].Contains( MousePositionFromTopLeft ) )
                    continue;
                if ( itemMouseoverDelegate != null )
                    itemMouseoverDelegate( items[i] );
                if ( e.isMouse && e.type == EventType.mouseDown )
                {
                    ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
                    T item = items[i];
                    // The same index clicked again within 0.3 seconds counts as a double click,
                    // whatever its selection state.
                    bool isDoubleClick = lastClickedIndex == i && Time.time - lastClickedTime < 0.3f;
                    lastClickedIndex = i;
                    lastClickedTime = Time.time;
                    // The toggle happens before the delegate is queued, and even when there is no
                    // delegate, so the delegate sees the new selection.
                    if ( selectedItems.Contains( item ) )
                        selectedItems.Remove( item );
                    else
                        selectedItems.Add( item );
                    if ( itemClickedDelegate != null )
                        ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled<T>( itemClickedDelegate, item, isDoubleClick, ZenmevelMouseInput.Instance.ForGUI_GetClickType() == ClickType.Right );
                }
                break;
            }
        }
        Scrollbar.OnInput( MousePositionFromTopLeft );
    }

    public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );
        Rect adjustedScreenBounds = this.GetBounds( ParentBounds );
        this.lastAdjustedScreenBounds = adjustedScreenBounds;

        if ( BackgroundStyle != null )
            R.Draw9PartSprite( BackgroundStyle, Mathf.RoundToInt( adjustedScreenBounds.x ), Mathf.RoundToInt( adjustedScreenBounds.y ), Mathf.RoundToInt( adjustedScreenBounds.width ), Mathf.RoundToInt( adjustedScreenBounds.height ), true, DrawIn.ScreenUnits, DrawColor, DrawLayer );

        // Ten items 24 high in a list 200 high give a maximum of 240 - 200 = 40.
        Scrollbar.MaxScrollingOffset = items.Count * ItemSize.Height - adjustedScreenBounds.height;
        Scrollbar.RenderNonGUI( R, DrawLayer, DrawColor, adjustedScreenBounds, EffectiveScrollPosition, MousePositionFromTopLeft );

        Color textColor = TextColor;
        if ( DrawColor != ColorMath.White )
            textColor *= DrawColor;

        // Cleared and refilled here so that each index lines up with items for OnInput.
        lastItemScreenBounds.Clear();
        // Items are at most 26 pixels narrower than the list, so an ItemSize width of 400 in a
        // list 300 wide becomes 274.
        float itemWidth = ItemSize.Width < adjustedScreenBounds.width - 26 ? ItemSize.Width : adjustedScreenBounds.width - 26;
        for ( int i = 0; i < items.Count; i++ )
        {
            // With offset 40 and height 24, item 0 sits at -40 and item 1 at -16 relative to the
            // top, so both are hidden; item 2, at 8, is the first drawn.
            Rect itemBounds = new Rect( adjustedScreenBounds.x, adjustedScreenBounds.y + i * ItemSize.Height - Scrollbar.CurrentScrollingOffset, itemWidth, ItemSize.Height );
            // Items scrolled even partly out of the list are neither drawn nor clickable.
            if ( itemBounds.y < adjustedScreenBounds.y || itemBounds.yMax > adjustedScreenBounds.yMax )
            {
                // A zero rectangle keeps the index alignment and never matches the mouse.
                lastItemScreenBounds.Add( new Rect( 0, 0, 0, 0 ) );
                continue;
            }
            lastItemScreenBounds.Add( itemBounds );

            Sprite9PartMeshDefinition def = selectedItems.Contains( items[i] ) ? SelectedItemStyle : ItemStyle;
            if ( def != null )
                R.Draw9PartSprite( def, Mathf.RoundToInt( itemBounds.x ), Mathf.RoundToInt( itemBounds.y ), Mathf.RoundToInt( itemBounds.width ), Mathf.RoundToInt( itemBounds.height ), true, DrawIn.ScreenUnits, DrawColor, DrawLayer );

            ZenmevelGUIContent content = GetContent( items[i] );
            float textX = itemBounds.x + 4;
            if ( content.Image != null )
            {
                R.DrawImage( content.Image, Mathf.RoundToInt( textX ), Mathf.RoundToInt( itemBounds.y ), DrawColor, ShaderType.Normal, 0f, 0f, DrawFrom.UpperLeftScreen, DrawLayer );
                // The text starts 4 pixels past the image, or 4 pixels from the item's edge when
                // there is no image.
                textX += content.Image.SpriteWidth + 4;
            }
            if ( !String.IsNullOrEmpty( content.Text ) )
                ZenmevelGUIManager.Instance.DrawSpriteTextNowrapViaRenderer( new Rect( textX, itemBounds.y, itemBounds.xMax - textX - 4, itemBounds.height ), content.Text, FontType, CharacterSize, CenterTextHorizontally, true, textColor, DrawLayer );
            if ( !String.IsNullOrEmpty( content.SecondaryText ) )
            {
                // The secondary text is measured so it can be right-aligned 4 pixels in from the
                // item's right edge.
                int secondaryWidth = ZenmevelGUIManager.Instance.MeasureSpriteTextViaRenderer( content.SecondaryText, FontType, CharacterSize ).Width;
                ZenmevelGUIManager.Instance.DrawSpriteTextNowrapViaRenderer( new Rect( itemBounds.xMax - secondaryWidth - 4, itemBounds.y, secondaryWidth, itemBounds.height ), content.SecondaryText, FontType, CharacterSize, false, true, textColor, DrawLayer );
            }
        }
    }

    public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
    }
}
