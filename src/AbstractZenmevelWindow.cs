using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every window. A window registers itself with ZenmevelGUIManager when it is constructed,
/// builds its controls once in SubclassInit (placed automatically by the layout calls while
/// autoLayoutEnabled is on), lays them out again before each showing in SubclassPreShow, and draws
/// them through the UnityRenderer each frame. Control positions are relative to Bounds, the inner
/// area of the window; windowBoxBounds is the drawn box around it, toolbar text included.
/// </summary>
public abstract class AbstractZenmevelWindow
{
    /// <summary>
    /// Space between the drawn box and the inner area on every side.
    /// </summary>
    public const int WINDOW_BOX_PADDING = 6;
    /// <summary>
    /// Gap that automatic layout leaves between controls, across and down.
    /// </summary>
    public const int CONTROL_SPACING = 4;
    public const int DefaultButtonHeight = 26;

    public readonly List<AbstractZenmevelControl> controls = new List<AbstractZenmevelControl>();

    #region flags and looks
    public bool AllowsDragging = true;
    public bool AllowsKeyboardNavigation = false;
    public bool AllowsSettingsButton = false;
    public bool AllowsTitleScreenWindowOpeningButtons = false;
    public bool CanBeAutoClosed = true;
    public bool CanReceiveMouseInput = true;
    public bool DoesNotImpactOtherWindows = false;
    public DrawLayer DrawLayer = DrawLayer.GUI_MainWindowsUnsorted;
    public bool IsInterruptWindow = false;
    public bool IsPaletteStyleWindow = false;
    public bool IsPopupAndShouldPreventOtherInput = false;
    public bool IsTooltipStyleWindow = false;
    public bool IsWindowBackgroundDrawn = true;
    /// <summary>
    /// Box style of the window; null draws the plain panel.
    /// </summary>
    public Sprite9PartMeshDefinition OverrideBackgroundStyle = null;
    public bool ShouldConsumeMouseClicksWithinThemBeforeGameDoes = true;
    /// <summary>
    /// A darker frame drawn under the box, wider than it by the padding on every side.
    /// </summary>
    public bool ShouldDrawUnderlyingBox = true;
    /// <summary>
    /// Darkens the whole screen behind the window.
    /// </summary>
    public bool ShouldDrawUnderlyingDarkness = false;
    public bool ShowsEvenWhenHasInterruptWindow = false;
    public bool SuppressesGameHUD = false;
    public string ToolbarText = "";
    public BitmapFontType ToolbarTextFont = BitmapFontType.SpaceExplorerBlackOutline;
    public float ToolbarTextCharacterSize = 16f;
    #endregion

    #region state
    public bool HasInitialized = false;
    public bool NeedsPreShow = false;
    public bool WasDrawnLastNonInterruptRepaint = false;
    public bool ContainsDropdown = false;
    public bool ContainsTextbox = false;
    /// <summary>
    /// 0 to 1; the window is drawn with this much opacity. While shown, it rises back to 1 by
    /// FadeInSpeed per second.
    /// </summary>
    public float FadeInAmount = 1f;
    public float FadeInSpeed = 0f;
    public WindowKeyNavigationMap KeyboardNavigationMap = null;
    private bool shouldBeDrawnNextGUIFrame = false;
    private Rect bounds = new Rect( 0, 0, 0, 0 );
    private bool isBeingDragged = false;
    private Vector2 dragStartMousePosition;
    private Rect dragStartBounds;
    #endregion

    #region layout state
    public bool autoLayoutEnabled = true;
    private float layoutColumnX = 0;
    private float layoutColumnMaxX = 0;
    private float layoutY = 0;
    private float layoutSectionTopY = 0;
    private float layoutSectionMaxY = 0;
    private bool layoutInRow = false;
    private float layoutRowX = 0;
    private float layoutRowY = 0;
    private float layoutRowMaxY = 0;
    private bool layoutInVerticalGroup = false;
    private float layoutGroupY = 0;
    private float layoutGroupMaxX = 0;
    private bool layoutInUnionedArea = false;
    private float layoutUnionStartX = 0;
    private float layoutUnionStartY = 0;
    private float layoutUnionMaxX = 0;
    private float layoutUnionMaxY = 0;
    private float layoutUnionSavedSectionTopY = 0;
    private float layoutKerningForNextControl = 0;
    #endregion

    protected AbstractZenmevelWindow()
    {
        ZenmevelGUIManager.Instance.AllWindows.Add( this );
    }

    #region overridable steps
    protected virtual void SubclassInit() { }
    protected virtual void SubclassPreShow() { }
    /// <summary>
    /// Runs before every render; returning false skips drawing the window this frame.
    /// </summary>
    protected virtual bool SubclassPreRender() { return true; }
    protected virtual void SubclassPostRender() { }
    protected virtual void SubclassReinitializeForNewGame() { }
    public virtual void SubclassUpdateNonSim( bool ShouldBeDrawnNextGUIFrame ) { }
    protected virtual void SubclassCustomRender( UnityRenderer R ) { }
    public virtual bool SubclassAlwaysRunThisBeforeAnyRenderCall_MayDecideNotToRender() { return true; }
    public virtual void PerformPreGUILogic() { }
    /// <summary>
    /// Returns true when the window used the key bind.
    /// </summary>
    protected virtual bool CustomHandleKeyboard( KeyBind Bind ) { return false; }
    #endregion

    #region showing
    /// <summary>
    /// Turning the flag on marks the window for PreShow before it is next drawn; turning it off
    /// closes an open dropdown or textbox of this window.
    /// </summary>
    public bool ShouldBeDrawnNextGUIFrame
    {
        get { return shouldBeDrawnNextGUIFrame; }
        set
        {
            if ( value && !shouldBeDrawnNextGUIFrame )
            {
                NeedsPreShow = true;
                if ( !IsPaletteStyleWindow && !IsInterruptWindow && !IsTooltipStyleWindow )
                    ZenmevelGUIManager.Instance.LastShownWindow = this;
            }
            else if ( !value && shouldBeDrawnNextGUIFrame )
            {
                if ( ( ZenmevelGUIManager.Instance.ExpandedDropdown != null && ZenmevelGUIManager.Instance.ExpandedDropdown.LastDrawnInWindow == this ) ||
                     ( ZenmevelGUIManager.Instance.ActiveTextbox != null && ZenmevelGUIManager.Instance.ActiveTextbox.LastDrawnInWindow == this ) )
                    ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();
                isBeingDragged = false;
            }
            shouldBeDrawnNextGUIFrame = value;
        }
    }

    public void Init()
    {
        HasInitialized = true;
        SubclassInit();
    }

    /// <summary>
    /// Builds the controls on first use, then readies every control and the subclass for showing.
    /// </summary>
    public void PreShow()
    {
        if ( !HasInitialized )
            Init();
        NeedsPreShow = false;
        for ( int i = 0; i < controls.Count; i++ )
            controls[i].OnPreShow();
        SubclassPreShow();
    }

    /// <summary>
    /// Lets the subclass forget the state of the last game; the controls are kept.
    /// </summary>
    public void ReinitializeForNewGame()
    {
        SubclassReinitializeForNewGame();
    }

    public void UpdateNonSim()
    {
        if ( shouldBeDrawnNextGUIFrame && FadeInSpeed > 0 && FadeInAmount < 1f )
        {
            FadeInAmount += FadeInSpeed * Game.Instance.GameDeltaTime;
            if ( FadeInAmount > 1f )
                FadeInAmount = 1f;
        }
        SubclassUpdateNonSim( shouldBeDrawnNextGUIFrame );
    }

    /// <summary>
    /// Gives this window the keyboard: any open dropdown closes, and its first textbox, if it has
    /// one, becomes the active textbox.
    /// </summary>
    public void SetFocus()
    {
        ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();
        for ( int i = 0; i < controls.Count; i++ )
        {
            if ( controls[i] is ZenmevelTextbox && controls[i].IsVisible && controls[i].IsEnabled )
            {
                controls[i].LastDrawnInWindow = this;
                ZenmevelGUIManager.Instance.ActiveTextbox = controls[i];
                break;
            }
        }
    }
    #endregion

    #region placing
    /// <summary>
    /// The inner area; control bounds are relative to its top left.
    /// </summary>
    public Rect Bounds
    {
        get { return bounds; }
    }

    private int ToolbarHeight
    {
        get
        {
            if ( String.IsNullOrEmpty( ToolbarText ) )
                return 0;
            return Mathf.CeilToInt( ToolbarTextCharacterSize ) + 10;
        }
    }

    /// <summary>
    /// The drawn box: the inner area grown by the padding, with the toolbar strip on top.
    /// </summary>
    public Rect windowBoxBounds
    {
        get
        {
            int toolbarHeight = ToolbarHeight;
            return new Rect( bounds.x - WINDOW_BOX_PADDING, bounds.y - WINDOW_BOX_PADDING - toolbarHeight,
                bounds.width + WINDOW_BOX_PADDING * 2, bounds.height + WINDOW_BOX_PADDING * 2 + toolbarHeight );
        }
    }

    /// <summary>
    /// Moves the box's left edge to X.
    /// </summary>
    public void SetX( int X )
    {
        bounds.x = X + WINDOW_BOX_PADDING;
    }

    /// <summary>
    /// Moves the box's top edge to Y.
    /// </summary>
    public void SetY( int Y )
    {
        bounds.y = Y + WINDOW_BOX_PADDING + ToolbarHeight;
    }

    public void SetPosition( float X, float Y )
    {
        SetX( Mathf.RoundToInt( X ) );
        SetY( Mathf.RoundToInt( Y ) );
    }

    /// <summary>
    /// Sets the width of the inner area.
    /// </summary>
    public void SetWidth( int Width )
    {
        bounds.width = Width;
    }

    public void SetHeight( int Height )
    {
        bounds.height = Height;
    }

    public void CenterWindow()
    {
        Rect box = windowBoxBounds;
        SetX( Mathf.RoundToInt( ( Game.Instance.ActualWidth - box.width ) / 2f ) );
        SetY( Mathf.RoundToInt( ( Game.Instance.ActualHeight - box.height ) / 2f ) );
    }

    /// <summary>
    /// Centred across, with the box's top OffsetFromTop below the top of the screen.
    /// </summary>
    public void CenterTopWindow( int OffsetFromTop )
    {
        Rect box = windowBoxBounds;
        SetX( Mathf.RoundToInt( ( Game.Instance.ActualWidth - box.width ) / 2f ) );
        SetY( OffsetFromTop );
    }

    public void CenterBottomWindow( int OffsetFromBottom )
    {
        Rect box = windowBoxBounds;
        SetX( Mathf.RoundToInt( ( Game.Instance.ActualWidth - box.width ) / 2f ) );
        SetY( Mathf.RoundToInt( Game.Instance.ActualHeight - box.height - OffsetFromBottom ) );
    }

    /// <summary>
    /// Centred down, with the box's left edge OffsetFromLeft from the left of the screen.
    /// </summary>
    public void CenterLeftWindow( int OffsetFromLeft )
    {
        Rect box = windowBoxBounds;
        SetX( OffsetFromLeft );
        SetY( Mathf.RoundToInt( ( Game.Instance.ActualHeight - box.height ) / 2f ) );
    }

    public void CenterRightWindow( int OffsetFromRight )
    {
        Rect box = windowBoxBounds;
        SetX( Mathf.RoundToInt( Game.Instance.ActualWidth - box.width - OffsetFromRight ) );
        SetY( Mathf.RoundToInt( ( Game.Instance.ActualHeight - box.height ) / 2f ) );
    }

    public void CenterBottomLeftWindow( int OffsetFromLeft, int OffsetFromBottom )
    {
        Rect box = windowBoxBounds;
        SetX( OffsetFromLeft );
        SetY( Mathf.RoundToInt( Game.Instance.ActualHeight - box.height - OffsetFromBottom ) );
    }

    public void SetFromControls()
    {
        SetFromControls( 0, 0, false );
    }

    /// <summary>
    /// Sizes the inner area to reach the right and bottom edges of the controls, plus the padding
    /// given; the left and top margins are those of the controls' own positions.
    /// </summary>
    public void SetFromControls( int PaddingRight, int PaddingBottom, bool SkipInvisibleControls )
    {
        float maxX = 0;
        float maxY = 0;
        for ( int i = 0; i < controls.Count; i++ )
        {
            AbstractZenmevelControl control = controls[i];
            if ( SkipInvisibleControls && !control.IsVisible )
                continue;
            if ( control.childBounds.xMax > maxX )
                maxX = control.childBounds.xMax;
            if ( control.childBounds.yMax > maxY )
                maxY = control.childBounds.yMax;
        }
        bounds.width = Mathf.CeilToInt( maxX ) + PaddingRight;
        bounds.height = Mathf.CeilToInt( maxY ) + PaddingBottom;
    }
    #endregion

    #region layout
    public void ClearAndResetWindowContent()
    {
        if ( ZenmevelGUIManager.Instance.ExpandedDropdown != null && controls.Contains( ZenmevelGUIManager.Instance.ExpandedDropdown ) )
            ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();
        if ( ZenmevelGUIManager.Instance.ActiveTextbox != null && controls.Contains( ZenmevelGUIManager.Instance.ActiveTextbox ) )
            ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();
        controls.Clear();
        ContainsDropdown = false;
        ContainsTextbox = false;
        layoutColumnX = 0;
        layoutColumnMaxX = 0;
        layoutY = 0;
        layoutSectionTopY = 0;
        layoutSectionMaxY = 0;
        layoutInRow = false;
        layoutInVerticalGroup = false;
        layoutInUnionedArea = false;
        layoutKerningForNextControl = 0;
    }

    /// <summary>
    /// Controls added until EndRow go side by side.
    /// </summary>
    public void BeginRow()
    {
        layoutInRow = true;
        layoutRowX = layoutColumnX;
        layoutRowY = layoutY;
        layoutRowMaxY = layoutY;
    }

    public void EndRow()
    {
        layoutInRow = false;
        layoutInVerticalGroup = false;
        if ( layoutRowMaxY > layoutRowY )
            layoutY = layoutRowMaxY + CONTROL_SPACING;
    }

    /// <summary>
    /// Inside a row, the controls until EndVerticalGroupWithinRow go one under another, and the
    /// row then goes on to the right of the widest of them.
    /// </summary>
    public void BeginVerticalGroupWithinRow()
    {
        layoutInVerticalGroup = true;
        layoutGroupY = layoutRowY;
        layoutGroupMaxX = layoutRowX;
    }

    public void EndVerticalGroupWithinRow()
    {
        layoutInVerticalGroup = false;
        if ( layoutGroupMaxX > layoutRowX )
            layoutRowX = layoutGroupMaxX + CONTROL_SPACING;
    }

    /// <summary>
    /// Each alternate content of a unioned area starts at the area's top left, so the alternates
    /// (for example the tabs of a window) share one place; what follows EndUnionedArea goes below
    /// the tallest of them.
    /// </summary>
    public void BeginUnionedArea()
    {
        layoutInUnionedArea = true;
        layoutUnionStartX = layoutColumnX;
        layoutUnionStartY = layoutY;
        layoutUnionMaxX = layoutColumnX;
        layoutUnionMaxY = layoutY;
        layoutUnionSavedSectionTopY = layoutSectionTopY;
        layoutSectionTopY = layoutY;
    }

    public void StartNewAlternateContentForUnionedArea()
    {
        if ( !layoutInUnionedArea )
            return;
        layoutInRow = false;
        layoutInVerticalGroup = false;
        layoutColumnX = layoutUnionStartX;
        layoutColumnMaxX = layoutUnionStartX;
        layoutY = layoutUnionStartY;
    }

    public void EndUnionedArea()
    {
        layoutInUnionedArea = false;
        layoutInRow = false;
        layoutInVerticalGroup = false;
        layoutColumnX = layoutUnionStartX;
        if ( layoutUnionMaxX > layoutColumnMaxX )
            layoutColumnMaxX = layoutUnionMaxX;
        layoutY = layoutUnionMaxY > layoutUnionStartY ? layoutUnionMaxY + CONTROL_SPACING : layoutUnionStartY;
        layoutSectionTopY = layoutUnionSavedSectionTopY;
    }

    /// <summary>
    /// What follows goes in a new column to the right of everything in the current column, from
    /// the top of the current section (or of the current alternate of a unioned area).
    /// </summary>
    public void EndLayoutColumnAndStartAnother()
    {
        layoutInRow = false;
        layoutInVerticalGroup = false;
        if ( layoutColumnMaxX > layoutColumnX )
            layoutColumnX = layoutColumnMaxX + CONTROL_SPACING * 4;
        layoutColumnMaxX = layoutColumnX;
        layoutY = layoutInUnionedArea ? layoutUnionStartY : layoutSectionTopY;
    }

    /// <summary>
    /// What follows goes below everything placed so far in every column, starting again at the
    /// left.
    /// </summary>
    public void EndLayoutHorizontalSectionAndStartAnother()
    {
        layoutInRow = false;
        layoutInVerticalGroup = false;
        layoutColumnX = 0;
        layoutColumnMaxX = 0;
        if ( layoutSectionMaxY > layoutY )
            layoutY = layoutSectionMaxY + CONTROL_SPACING;
        layoutSectionTopY = layoutY;
    }

    /// <summary>
    /// Moves the next control placed in a row by Amount across (negative moves it left).
    /// </summary>
    public void KerningAdjustNextControlWithinRowXMin( int Amount )
    {
        layoutKerningForNextControl += Amount;
    }

    /// <summary>
    /// Adds the control to the window and, while autoLayoutEnabled, sets its position from the
    /// layout calls.
    /// </summary>
    private T AddControl<T>( T Control ) where T : AbstractZenmevelControl
    {
        controls.Add( Control );
        Control.LastDrawnInWindow = this;
        if ( !autoLayoutEnabled )
            return Control;

        float width = Control.childBounds.width;
        float height = Control.childBounds.height;
        float x, y;
        if ( layoutInRow )
        {
            x = layoutRowX + layoutKerningForNextControl;
            y = layoutInVerticalGroup ? layoutGroupY : layoutRowY;
            if ( layoutInVerticalGroup )
            {
                layoutGroupY = y + height + CONTROL_SPACING;
                if ( x + width > layoutGroupMaxX )
                    layoutGroupMaxX = x + width;
            }
            else
                layoutRowX = x + width + CONTROL_SPACING;
            if ( y + height > layoutRowMaxY )
                layoutRowMaxY = y + height;
        }
        else
        {
            x = layoutColumnX + layoutKerningForNextControl;
            y = layoutY;
            layoutY = y + height + CONTROL_SPACING;
        }
        layoutKerningForNextControl = 0;
        Control.childBounds.x = x;
        Control.childBounds.y = y;

        if ( x + width > layoutColumnMaxX )
            layoutColumnMaxX = x + width;
        if ( y + height > layoutSectionMaxY )
            layoutSectionMaxY = y + height;
        if ( layoutInUnionedArea )
        {
            if ( x + width > layoutUnionMaxX )
                layoutUnionMaxX = x + width;
            if ( y + height > layoutUnionMaxY )
                layoutUnionMaxY = y + height;
        }
        return Control;
    }
    #endregion

    #region adding controls
    public ZenmevelLabel AddLabel( float Width, float Height, string Text )
    {
        return AddLabel( Width, Height, Text, BitmapFontType.SommetLight, 14f );
    }

    public ZenmevelLabel AddLabel( float Width, float Height, string Text, BitmapFontType FontType, float CharacterSize )
    {
        ZenmevelLabel label = new ZenmevelLabel();
        label.SetText( Text, FontType, CharacterSize );
        label.SetBounds( new Rect( 0, 0, Width, Height ) );
        return AddControl( label );
    }

    /// <summary>
    /// Centred sets the text in the middle of the label both ways.
    /// </summary>
    public ZenmevelLabel AddLabel( float Width, float Height, string Text, BitmapFontType FontType, float CharacterSize, bool Centered )
    {
        ZenmevelLabel label = AddLabel( Width, Height, Text, FontType, CharacterSize );
        label.CenterHorizontally = Centered;
        label.CenterVertically = Centered;
        return label;
    }

    public ZenmevelLabel AddAutosizedOneLineLabel( string Text )
    {
        return AddAutosizedOneLineLabel( Text, BitmapFontType.SommetLight, 14f );
    }

    public ZenmevelLabel AddAutosizedOneLineLabel( string Text, BitmapFontType FontType, float CharacterSize )
    {
        ZenmevelLabel label = new ZenmevelLabel();
        label.SetText( Text, FontType, CharacterSize );
        label.SetSizeToTextForSingleLineDisplay();
        return AddControl( label );
    }

    /// <summary>
    /// The width follows the text on one line; the height is at least MinimumHeight, with the text
    /// centred down in it.
    /// </summary>
    public ZenmevelLabel AddAutosizedOneLineLabel( int MinimumHeight, string Text, BitmapFontType FontType, float CharacterSize )
    {
        ZenmevelLabel label = new ZenmevelLabel();
        label.SetText( Text, FontType, CharacterSize );
        label.SetSizeToTextForSingleLineDisplay();
        if ( label.childBounds.height < MinimumHeight )
            label.SetHeight( MinimumHeight );
        label.CenterVertically = true;
        return AddControl( label );
    }

    /// <summary>
    /// The text is wrapped to Width and the label is as tall as the wrapped text.
    /// </summary>
    public ZenmevelLabel AddAutosizedMultiLineLabel( string Text, BitmapFontType FontType, float CharacterSize, int Width )
    {
        ZenmevelLabel label = new ZenmevelLabel();
        label.SetText( Text, FontType, CharacterSize );
        label.SetWidth( Width );
        label.SetHeightToTextAndWordWrap();
        return AddControl( label );
    }

    public ZenmevelDoubleBufferedLabel AddDoubleBufferedLabel( float Width, float Height, BitmapFontType FontType, float CharacterSize )
    {
        ZenmevelDoubleBufferedLabel label = new ZenmevelDoubleBufferedLabel();
        label.SetFontType( FontType, CharacterSize );
        label.SetBounds( new Rect( 0, 0, Width, Height ) );
        return AddControl( label );
    }

    public ZenmevelButton AddButton( float Width, float Height, string Text, ZenmevelButtonClickDelegate ClickDelegate )
    {
        return AddButton( Width, Height, Text, BitmapFontType.SpaceExplorerBlackOutline, ClickDelegate );
    }

    public ZenmevelButton AddButton( float Width, float Height, string Text, BitmapFontType FontType, ZenmevelButtonClickDelegate ClickDelegate )
    {
        ZenmevelButton button = new ZenmevelButton();
        button.FontType = FontType;
        button.SetText( Text );
        button.SetClickDelegate( ClickDelegate );
        button.SetBounds( new Rect( 0, 0, Width, Height ) );
        return AddControl( button );
    }

    public ZenmevelToggle AddToggle( float Width, float Height, string Text )
    {
        return AddToggle( Width, Height, Text, null );
    }

    public ZenmevelToggle AddToggle( float Width, float Height, string Text, ZenmevelToggleChangedDelegate ChangedDelegate )
    {
        ZenmevelToggle toggle = new ZenmevelToggle();
        toggle.SetText( Text );
        toggle.SetChangedDelegate( ChangedDelegate );
        toggle.SetBounds( new Rect( 0, 0, Width, Height ) );
        return AddControl( toggle );
    }

    public ZenmevelTextbox AddTextbox( float Width, float Height, string Text )
    {
        ZenmevelTextbox textbox = new ZenmevelTextbox();
        textbox.SetText( Text );
        textbox.SetBounds( new Rect( 0, 0, Width, Height ) );
        ContainsTextbox = true;
        return AddControl( textbox );
    }

    public ZenmevelSingleSelectDropdown<T> AddSingleSelect<T>( float Width, float Height, IEnumerable<T> Items,
        ZenmevelSingleSelectSelectionChangedDelegate<T> SelectionChangedDelegate, ZenmevelSingleSelectItemDelegate<T> ItemToTextDelegate )
    {
        return AddSingleSelect<T>( Width, Height, Items, SelectionChangedDelegate, null, ItemToTextDelegate );
    }

    /// <summary>
    /// ItemToImageDelegate gives an IGameImage for each item, drawn at the left of its entry.
    /// </summary>
    public ZenmevelSingleSelectDropdown<T> AddSingleSelect<T>( float Width, float Height, IEnumerable<T> Items,
        ZenmevelSingleSelectSelectionChangedDelegate<T> SelectionChangedDelegate, ZenmevelSingleSelectItemDelegate<T> ItemToImageDelegate,
        ZenmevelSingleSelectItemDelegate<T> ItemToTextDelegate )
    {
        ZenmevelSingleSelectDropdown<T> dropdown = new ZenmevelSingleSelectDropdown<T>( SelectionChangedDelegate, ItemToImageDelegate, ItemToTextDelegate );
        dropdown.SetBounds( new Rect( 0, 0, Width, Height ) );
        if ( Items != null )
            dropdown.SetItems( Items );
        ContainsDropdown = true;
        return AddControl( dropdown );
    }

    public ZenmevelHorizontalSlider<T> AddHorizontalSlider<T>( float Width, float Height, int ValueLabelWidth, IEnumerable<T> Items )
    {
        return AddHorizontalSlider<T>( Width, Height, ValueLabelWidth, Items, null, null );
    }

    public ZenmevelHorizontalSlider<T> AddHorizontalSlider<T>( float Width, float Height, int ValueLabelWidth, IEnumerable<T> Items,
        ZenmevelHorizontalSliderSelectionChangedDelegate<T> SelectionChangedDelegate )
    {
        return AddHorizontalSlider<T>( Width, Height, ValueLabelWidth, Items, SelectionChangedDelegate, null );
    }

    /// <summary>
    /// ValueLabelWidth is the room at the right of the bar for the selected item's text; 0 shows
    /// no text.
    /// </summary>
    public ZenmevelHorizontalSlider<T> AddHorizontalSlider<T>( float Width, float Height, int ValueLabelWidth, IEnumerable<T> Items,
        ZenmevelHorizontalSliderSelectionChangedDelegate<T> SelectionChangedDelegate, ZenmevelHorizontalSliderItemDelegate<T> ItemToTextDelegate )
    {
        ZenmevelHorizontalSlider<T> slider = new ZenmevelHorizontalSlider<T>( ValueLabelWidth, SelectionChangedDelegate, ItemToTextDelegate );
        slider.SetBounds( new Rect( 0, 0, Width, Height ) );
        if ( Items != null )
            slider.SetItems( Items );
        return AddControl( slider );
    }

    public ZenmevelButtonToggleSet<T> AddButtonToggleSet<T>( float Width, float Height, ZenmevelSize ItemSize, IEnumerable<T> Items,
        ZenmevelButtonSetItemClicked<T> ItemClickedDelegate, ZenmevelButtonSetItemToGUIContentDelegate<T> ItemToGUIContentDelegate )
    {
        ZenmevelButtonToggleSet<T> set = new ZenmevelButtonToggleSet<T>( ItemSize, ItemClickedDelegate, ItemToGUIContentDelegate );
        set.SetBounds( new Rect( 0, 0, Width, Height ) );
        if ( Items != null )
            set.SetItems( Items );
        return AddControl( set );
    }

    public ZenmevelButtonFileDataSet AddButtonFileDataSet( float Width, float Height, ZenmevelSize ItemSize, IEnumerable<ZenmevelButtonFileDataSet.FileData> Items,
        ZenmevelButtonSetItemClicked<ZenmevelButtonFileDataSet.FileData> ItemClickedDelegate )
    {
        ZenmevelButtonFileDataSet set = new ZenmevelButtonFileDataSet( ItemSize, ItemClickedDelegate );
        set.SetBounds( new Rect( 0, 0, Width, Height ) );
        if ( Items != null )
            set.SetItems( Items );
        return AddControl( set );
    }

    public ZenmevelButtonTextlineSet AddButtonTextlineSet( float Width, float Height, IEnumerable<TextLine> Items, ZenmevelButtonSetItemClicked<TextLine> ItemClickedDelegate )
    {
        ZenmevelButtonTextlineSet set = new ZenmevelButtonTextlineSet();
        set.SetItemClickedDelegate( ItemClickedDelegate );
        set.SetBounds( new Rect( 0, 0, Width, Height ) );
        if ( Items != null )
            set.SetItems( Items );
        return AddControl( set );
    }

    public ZenmevelFlowButtons AddFlowButtons( float Width, float Height, int ItemWidth, int ItemHeight, IEnumerable<TextLine> Items,
        ZenmevelButtonSetItemClicked<TextLine> ItemClickedDelegate, ZenmevelButtonSetItemMouseoverDelegate<TextLine> ItemMouseoverDelegate )
    {
        ZenmevelFlowButtons flowButtons = new ZenmevelFlowButtons();
        flowButtons.ItemWidth = ItemWidth;
        flowButtons.ItemHeight = ItemHeight;
        flowButtons.SetItems( Items );
        flowButtons.SetItemClickedDelegate( ItemClickedDelegate );
        flowButtons.SetItemMouseoverDelegate( ItemMouseoverDelegate );
        flowButtons.SetBounds( new Rect( 0, 0, Width, Height ) );
        return AddControl( flowButtons );
    }

    public ZenmevelGrid AddZenmevelGrid( float Width, float Height )
    {
        ZenmevelGrid grid = new ZenmevelGrid();
        grid.SetBounds( new Rect( 0, 0, Width, Height ) );
        return AddControl( grid );
    }
    #endregion

    #region input
    /// <summary>
    /// Raw key presses while the window is shown: Tab moves the active textbox of this window to
    /// its next textbox. Typed characters reach the textbox in the GUI pass of Render.
    /// </summary>
    public void HandleKeyDown( KeyCode Key, EventModifiers Modifiers )
    {
        if ( Key != KeyCode.Tab || ZenmevelGUIManager.Instance.ActiveTextbox == null )
            return;
        int index = controls.IndexOf( ZenmevelGUIManager.Instance.ActiveTextbox );
        if ( index < 0 )
            return;
        for ( int step = 1; step < controls.Count; step++ )
        {
            AbstractZenmevelControl control = controls[( index + step ) % controls.Count];
            if ( control is ZenmevelTextbox && control.IsVisible && control.IsEnabled )
            {
                ZenmevelGUIManager.Instance.ActiveTextbox = control;
                return;
            }
        }
    }

    /// <summary>
    /// The window's own handling comes first; then the arrow binds move the keyboard cursor of
    /// KeyboardNavigationMap and the confirm bind presses the control under it.
    /// </summary>
    public bool HandleKeyboardNavigation( KeyBind Bind )
    {
        if ( CustomHandleKeyboard( Bind ) )
            return true;
        if ( KeyboardNavigationMap == null || !AllowsKeyboardNavigation )
            return false;
        switch ( Bind )
        {
            case KeyBind.Ingame_MoveViewportUp_UKB1:
                KeyboardNavigationMap.MoveCursorInDirection( WindowKeyNavigationDirection.Up );
                return true;
            case KeyBind.Ingame_MoveViewportDown_UKB1:
                KeyboardNavigationMap.MoveCursorInDirection( WindowKeyNavigationDirection.Down );
                return true;
            case KeyBind.Ingame_MoveViewportLeft_UKB1:
                KeyboardNavigationMap.MoveCursorInDirection( WindowKeyNavigationDirection.Left );
                return true;
            case KeyBind.Ingame_MoveViewportRight_UKB1:
                KeyboardNavigationMap.MoveCursorInDirection( WindowKeyNavigationDirection.Right );
                return true;
            case KeyBind.Ingame_ConfirmOrAction2_UKB1:
                AbstractZenmevelControl control = KeyboardNavigationMap.GetCurrentControl();
                if ( control == null )
                    return false;
                ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = control;
                return true;
        }
        return false;
    }
    #endregion

    #region rendering
    /// <summary>
    /// The GUI pass, once per GUI event: the active textbox of this window takes typed keys,
    /// the toolbar drags the window, and the controls get their GUI-event call. Clicks on controls
    /// reach them through DelayedRenderer, which the render pass registers them with.
    /// </summary>
    public void Render( Vector3 MousePositionFromTopLeft )
    {
        Event e = ZenmevelMouseInput.Instance.ExtendedUseEvent;
        if ( Game.IsLastOnGUICallBeforeActualRepaint && ( !ZenmevelGUIManager.Instance.GetHasOpenInterruptWindow() || IsInterruptWindow ) )
            WasDrawnLastNonInterruptRepaint = true;

        ZenmevelTextbox activeTextbox = ZenmevelGUIManager.Instance.ActiveTextbox as ZenmevelTextbox;
        if ( activeTextbox != null && e.type == EventType.KeyDown && controls.Contains( activeTextbox ) )
            activeTextbox.HandleKeyEvent( e );

        bool blockedByInterruptWindow = !IsInterruptWindow && ZenmevelGUIManager.Instance.GetHasOpenInterruptWindow();
        bool overExpandedDropdown = ZenmevelGUIManager.Instance.ExpandedDropdown != null && ZenmevelGUIManager.Instance.ExpandedDropdownWindowBounds.Contains( MousePositionFromTopLeft );
        if ( AllowsDragging && CanReceiveMouseInput && e.isMouse && !blockedByInterruptWindow && !overExpandedDropdown )
        {
            Rect box = windowBoxBounds;
            Rect dragStrip = new Rect( box.x, box.y, box.width, ToolbarHeight + WINDOW_BOX_PADDING );
            if ( e.type == EventType.MouseDown && dragStrip.Contains( MousePositionFromTopLeft ) )
            {
                isBeingDragged = true;
                dragStartMousePosition = new Vector2( MousePositionFromTopLeft.x, MousePositionFromTopLeft.y );
                dragStartBounds = bounds;
                ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
            }
            else if ( e.type == EventType.MouseDrag && isBeingDragged )
            {
                bounds.x = dragStartBounds.x + MousePositionFromTopLeft.x - dragStartMousePosition.x;
                bounds.y = dragStartBounds.y + MousePositionFromTopLeft.y - dragStartMousePosition.y;
            }
            else if ( e.type == EventType.MouseUp )
                isBeingDragged = false;
        }

        for ( int i = 0; i < controls.Count; i++ )
        {
            AbstractZenmevelControl control = controls[i];
            if ( control.IsVisible && control.IsEnabled )
                control.Render( bounds, Vector2.zero, MousePositionFromTopLeft );
        }
    }

    /// <summary>
    /// The render pass, once per frame: the box, the toolbar text and every visible control are
    /// drawn in DrawLayer, then the subclass's own drawing.
    /// </summary>
    public void Render( UnityRenderer R )
    {
        if ( NeedsPreShow )
            PreShow();
        if ( !HasInitialized )
            Init();
        if ( !SubclassPreRender() )
            return;

        Color drawColor = ColorMath.White;
        if ( FadeInAmount < 1f )
            drawColor = ColorMath.FromAlphaAndColor( ColorMath.White, FadeInAmount );
        Rect box = windowBoxBounds;

        if ( ShouldDrawUnderlyingDarkness )
            R.Draw9PartSprite( Game.defPanelDarkness, 0, 0, Game.Instance.ActualWidth, Game.Instance.ActualHeight, false, DrawIn.ScreenUnits, drawColor, DrawLayer );
        if ( ShouldDrawUnderlyingBox )
            R.Draw9PartSprite( Game.defPanelDark, Mathf.RoundToInt( box.x - WINDOW_BOX_PADDING ), Mathf.RoundToInt( box.y - WINDOW_BOX_PADDING ),
                Mathf.RoundToInt( box.width + WINDOW_BOX_PADDING * 2 ), Mathf.RoundToInt( box.height + WINDOW_BOX_PADDING * 2 ), true, DrawIn.ScreenUnits, drawColor, DrawLayer );
        if ( IsWindowBackgroundDrawn )
            R.Draw9PartSprite( OverrideBackgroundStyle == null ? Game.defPanel : OverrideBackgroundStyle, Mathf.RoundToInt( box.x ), Mathf.RoundToInt( box.y ),
                Mathf.RoundToInt( box.width ), Mathf.RoundToInt( box.height ), true, DrawIn.ScreenUnits, drawColor, DrawLayer );
        if ( !String.IsNullOrEmpty( ToolbarText ) )
            ZenmevelGUIManager.Instance.DrawSpriteTextViaRenderer( new Rect( box.x, box.y + 4, box.width, ToolbarHeight ), ToolbarText, ToolbarTextFont, ToolbarTextCharacterSize,
                true, false, drawColor, DrawLayer );

        // While an interrupt window is open, only it and windows marked to show anyway take clicks.
        bool takesMouseInput = CanReceiveMouseInput &&
            ( IsInterruptWindow || ShowsEvenWhenHasInterruptWindow || !ZenmevelGUIManager.Instance.GetHasOpenInterruptWindow() );
        Vector3 mousePosition = new Vector3( ZenmevelMouseInput.Instance.ScreenPoint.X, ZenmevelMouseInput.Instance.ScreenPoint.Y, 0 );
        for ( int i = 0; i < controls.Count; i++ )
        {
            AbstractZenmevelControl control = controls[i];
            if ( !control.IsVisible )
                continue;
            control.LastDrawnInWindow = this;
            control.CanReceiveMouseInput = takesMouseInput;
            control.RenderNonGUI( R, DrawLayer, drawColor, bounds, Vector2.zero, mousePosition );
        }

        SubclassCustomRender( R );
        SubclassPostRender();
    }
    #endregion
}
