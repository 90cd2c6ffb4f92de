/*
 * Keeps a list of items and a selected index, and maps that index to and from a position along a
 * bar. RenderNonGUI registers the control for input, draws the bar, thumb and value text, and
 * saves the bar's rectangle. OnInput reads that saved rectangle, so hit tests use the bar as last
 * drawn. A mouse-down on the bar starts a drag that follows mouse-drag events until any mouse-up.
 * SelectFromMouseX calls the changed delegate only when the index really moves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bar with a thumb that picks one of a list of items, the first at the left end and the last at
/// the right. A click on the bar moves the thumb there, and dragging it follows the mouse; each
/// change calls the selection changed delegate. The selected item's text is shown to the right of
/// the bar when ValueLabelWidth is above 0.
/// </summary>
public class ZenmevelHorizontalSlider<T> : AbstractZenmevelControl
{
    public const int THUMB_WIDTH = 10;

    public Rect lastAdjustedScreenBounds;
    /// <summary>
    /// The bar part of the bounds, without the value label; RenderNonGUI writes it, and OnInput and
    /// SelectFromMouseX read it.
    /// </summary>
    private Rect lastBarBounds;

    private readonly List<T> items = new List<T>();
    private int selectedIndex = 0;

    public int ValueLabelWidth;
    public BitmapFontType FontType = BitmapFontType.SommetLight;
    public float CharacterSize = 14f;
    public Color TextColor = ColorMath.MenuTextColor;
    public Sprite9PartMeshDefinition BarStyle = Game.defHorizontalSlider;
    public Sprite9PartMeshDefinition ThumbStyle = Game.defButton;

    /// <summary>
    /// True while the thumb is being dragged.
    /// </summary>
    public bool IsMouseDown = false;

    private readonly ZenmevelHorizontalSliderSelectionChangedDelegate<T> selectionChangedDelegate;
    private readonly ZenmevelHorizontalSliderItemDelegate<T> itemToTextDelegate;

    public ZenmevelHorizontalSlider( int ValueLabelWidth, ZenmevelHorizontalSliderSelectionChangedDelegate<T> SelectionChangedDelegate, ZenmevelHorizontalSliderItemDelegate<T> ItemToTextDelegate )
    {
        this.ValueLabelWidth = ValueLabelWidth;
        this.selectionChangedDelegate = SelectionChangedDelegate;
        this.itemToTextDelegate = ItemToTextDelegate;
    }

    public void SetItems( IEnumerable<T> NewItems )
    {
        items.Clear();
        if ( NewItems != null )
            items.AddRange( NewItems );
        // A shorter list moves the selection to its last item. An empty list gives -1, which the
        // next check lifts to 0, so GetSelectedItem then returns default(T).
        if ( selectedIndex >= items.Count )
            selectedIndex = items.Count - 1;
        if ( selectedIndex < 0 )
            selectedIndex = 0;
    }

    /// <summary>
    /// Returns the list itself, so changes made through it skip the clamping that SetItems does.
    /// </summary>
    public List<T> GetItems()
    {
        return items;
    }

    /// <summary>
    /// An item not in the list leaves the selection as it was. The changed delegate is not called.
    /// </summary>
    public void SetSelectedItem( T Item )
    {
        int index = items.IndexOf( Item );
        if ( index >= 0 )
            selectedIndex = index;
    }

    public T GetSelectedItem()
    {
        if ( selectedIndex < 0 || selectedIndex >= items.Count )
            return default( T );
        return items[selectedIndex];
    }

    private string GetItemText( T Item )
    {
        if ( itemToTextDelegate != null )
            return itemToTextDelegate( Item );
        return Item == null ? "" : Item.ToString();
    }

    /// <summary>
    /// The item nearest to X along the bar.
    /// </summary>
    private void SelectFromMouseX( float X )
    {
        if ( items.Count == 0 )
            return;
        // The thumb's left edge can travel the bar width minus THUMB_WIDTH, and X is measured from
        // the thumb's centre. Example: a bar at x 100 and width 210 gives a travel of 200. X 205
        // then gives (205 - 100 - 5) / 200 = 0.5, which with 5 items is index 2.
        float travel = lastBarBounds.width - THUMB_WIDTH;
        float fraction = travel <= 0 ? 0 : ( X - lastBarBounds.x - THUMB_WIDTH / 2f ) / travel;
        if ( fraction < 0 )
            fraction = 0;
        if ( fraction > 1 )
            fraction = 1;
        int index = Mathf.RoundToInt( fraction * ( items.Count - 1 ) );
        // The delegate is not called while the mouse stays over the selected item, so a drag
        // reports each change once.
        if ( index == selectedIndex )
            return;
        selectedIndex = index;
        if ( selectionChangedDelegate != null )
            selectionChangedDelegate( items[selectedIndex] );
    }

    public override void OnPreShow()
    {
        // Each showing starts with no drag in progress.
        IsMouseDown = false;
    }

    public override void OnInput( Vector3 MousePositionFromTopLeft )
    {
        Event e = ZenmevelMouseInput.Instance.ExtendedUseEvent;
        if ( CanReceiveMouseInput && IsEnabled && e.isMouse )
        {
            // Only a mouse-down inside the bar starts a drag, and it is consumed so nothing else
            // acts on it. A mouse-up anywhere ends the drag, even off the bar.
            if ( e.type == EventType.mouseDown && lastBarBounds.Contains( MousePositionFromTopLeft ) )
            {
                IsMouseDown = true;
                ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
                SelectFromMouseX( MousePositionFromTopLeft.x );
            }
            else if ( e.type == EventType.mouseDrag && IsMouseDown )
                SelectFromMouseX( MousePositionFromTopLeft.x );
            else if ( e.type == EventType.mouseUp )
                IsMouseDown = false;
        }
        // Mouseover is tried over the whole bounds, including the value label, even when the
        // control is disabled.
        if ( CanReceiveMouseInput )
            this.TryMouseoverEvent( lastAdjustedScreenBounds, MousePositionFromTopLeft, IsEnabled );
    }

    public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );
        Rect adjustedScreenBounds = this.GetBounds( ParentBounds );
        this.lastAdjustedScreenBounds = adjustedScreenBounds;

        Rect bar = adjustedScreenBounds;
        // The value label and a 4-pixel gap are taken from the right of the bounds.
        if ( ValueLabelWidth > 0 )
            bar.width -= ValueLabelWidth + 4;
        this.lastBarBounds = bar;

        // The bar is drawn as a 4-pixel strip centred vertically in the bounds.
        if ( BarStyle != null )
            R.Draw9PartSprite( BarStyle, Mathf.RoundToInt( bar.x ), Mathf.RoundToInt( bar.y + bar.height / 2f - 2 ), Mathf.RoundToInt( bar.width ), 4, true, DrawIn.ScreenUnits, DrawColor, DrawLayer );

        if ( items.Count > 0 )
        {
            // This is the inverse of SelectFromMouseX: index 2 of 5 puts the thumb's left edge
            // halfway along the travel. A single item sits at the left end.
            float fraction = items.Count > 1 ? selectedIndex / (float)( items.Count - 1 ) : 0f;
            float thumbX = bar.x + fraction * ( bar.width - THUMB_WIDTH );
            if ( ThumbStyle != null )
                R.Draw9PartSprite( ThumbStyle, Mathf.RoundToInt( thumbX ), Mathf.RoundToInt( bar.y ), THUMB_WIDTH, Mathf.RoundToInt( bar.height ), true, DrawIn.ScreenUnits, DrawColor, DrawLayer );

            if ( ValueLabelWidth > 0 )
            {
                Color textColor = TextColor;
                // The text is tinted only when the draw colour is not white.
                if ( DrawColor != ColorMath.White )
                    textColor *= DrawColor;
                string text = GetItemText( items[selectedIndex] );
                if ( !String.IsNullOrEmpty( text ) )
                    ZenmevelGUIManager.Instance.DrawSpriteTextNowrapViaRenderer( new Rect( bar.xMax + 4, adjustedScreenBounds.y, ValueLabelWidth, adjustedScreenBounds.height ), text, FontType, CharacterSize, false, true, textColor, DrawLayer );
            }
        }
    }

    public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
    }
}
