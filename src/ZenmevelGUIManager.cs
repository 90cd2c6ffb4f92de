/*
 * Coordinates the game's immediate-mode GUI for each frame through one shared instance. It holds
 * every registered window and floating control, and it tracks which of them are visible through
 * each window's ShouldBeDrawnNextGUIFrame flag. It answers queries about open windows, interrupt
 * popups, keyboard focus and whether a screen point is covered by GUI. DrawGUI handles input and
 * layout, and it turns the tooltip lines staged through AddLineToNextTooltip into a positioned
 * box. It also runs the single queued click delegate and posts world hover hints. Render then
 * draws the windows, a fading central message and that tooltip box, and UpdateNonSim counts down
 * the message timer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ZenmevelGUIManager
{
    /// <summary>
    /// The skin most recently assigned through EnsureSkinIsSet. It starts null, so the first call
    /// with any non-null skin always assigns it.
    /// </summary>
    private GUISkin lastSkinSet = null;

    /// <summary>
    /// Assigns GUI.skin when either the cached skin or the live GUI.skin differs from Skin.
    /// Checking the live value as well means that if other code replaces GUI.skin, the next call
    /// puts Skin back even though the cache still matches.
    /// </summary>
    public void EnsureSkinIsSet( GUISkin Skin )
    {
        if ( lastSkinSet != Skin || GUI.skin != Skin )
        {
            GUI.skin = Skin;
            lastSkinSet = Skin;
        }
    }

    public const int SCROLLBAR_INNER_PADDING = 6;
    public const int SCROLLBAR_INNER_WIDTH = 14;
    /// <summary>
    /// Works out to 6 * 2 + 14 = 26 pixels: the inner bar plus padding on both sides.
    /// </summary>
    public const int SCROLLBAR_FULL_WIDTH = SCROLLBAR_INNER_PADDING * 2 + SCROLLBAR_INNER_WIDTH;
    /// <summary>
    /// Also used by Render as the extra height of the central message's dark band, making it 20
    /// pixels taller than the text.
    /// </summary>
    public const int SCROLLBAR_HEIGHT = 20;
    public const int NECESSARY_SPACE_BETWEEN_SCREEN_EDGE_AND_WINDOW = 10;
    public const int NECESSARY_SPACE_BETWEEN_WINDOWS = 15;
    /// <summary>
    /// Screen rectangle of the open dropdown list. It is read by the hit test and the tooltip code
    /// only while ExpandedDropdown is non-null.
    /// </summary>
    public Rect ExpandedDropdownWindowBounds;
    /// <summary>
    /// DrawGUI resets this to zero on the last GUI call before a repaint.
    /// </summary>
    public float DeltaTimeSinceLastRepaint = 0;

    /// <summary>
    /// When non-null, ShowLastShownWindowOrThis reopens this window instead of the one passed in.
    /// </summary>
    public AbstractZenmevelWindow LastShownWindow = null;

    /// <summary>
    /// Controls drawn outside any window. DrawGUI gives them input before the windows, and the hit
    /// test checks them unless they are hidden.
    /// </summary>
    public List<AbstractZenmevelControl> FloatingControls = new List<AbstractZenmevelControl>();
    /// <summary>
    /// Registry that every loop in this class walks. The list order decides draw order and which
    /// window wins keyboard input when several qualify.
    /// </summary>
    public List<AbstractZenmevelWindow> AllWindows = new List<AbstractZenmevelWindow>();

    /// <summary>
    /// Snapshot taken by PushCurrentVisibleWindowSet and consumed by PopAndShowLastPushedWindowSet.
    /// </summary>
    private readonly List<AbstractZenmevelWindow> lastPushedWindowSet = new List<AbstractZenmevelWindow>();

    /// <summary>
    /// The private constructor keeps construction inside this class, so code elsewhere reaches the
    /// manager through Instance.
    /// </summary>
    private ZenmevelGUIManager(){}
    public static ZenmevelGUIManager Instance = new ZenmevelGUIManager();

    /// <summary>
    /// When false, DrawGUI returns at once and the point hit test reports no GUI anywhere. Render
    /// does not check this flag.
    /// </summary>
    public bool ShouldRenderAnyGUI = true;
    /// <summary>
    /// Toggled by HideFloatingControls and ShowFloatingControls. While false, floating controls are
    /// neither drawn nor hit-tested.
    /// </summary>
    private bool shouldShowFloatingControls = true;

    /// <summary>
    /// Only raises the window's visibility flag; nothing is drawn until the next DrawGUI and
    /// Render. A null window is ignored.
    /// </summary>
    public void ShowWindow( AbstractZenmevelWindow Window )
    {
        if ( Window == null )
            return;
        Window.ShouldBeDrawnNextGUIFrame = true;
    }
    /// <summary>
    /// Mostly for use in the 90 different things that open to the confirm popup
    /// </summary>
    public void ShowLastShownWindowOrThis( AbstractZenmevelWindow Window )
    {
        // Window is only read when LastShownWindow is null, and it must then be non-null.
        if ( LastShownWindow != null )
            LastShownWindow.ShouldBeDrawnNextGUIFrame = true;
        else
            Window.ShouldBeDrawnNextGUIFrame = true;
    }
    /// <summary>
    /// Replaces any earlier snapshot with the windows that are visible right now. Nothing is
    /// hidden, so callers that want a clean screen hide windows separately.
    /// </summary>
    public void PushCurrentVisibleWindowSet()
    {
        lastPushedWindowSet.Clear();
        foreach ( AbstractZenmevelWindow Window in AllWindows )
        {
            if ( Window.ShouldBeDrawnNextGUIFrame )
                lastPushedWindowSet.Add( Window );
        }
    }
    /// <summary>
    /// Re-shows every snapshotted window without hiding anything else that is open. The snapshot is
    /// then cleared, so a second pop without a new push does nothing.
    /// </summary>
    public void PopAndShowLastPushedWindowSet()
    {
        foreach ( AbstractZenmevelWindow Window in lastPushedWindowSet )
        {
            ShowWindow( Window );
        }
        lastPushedWindowSet.Clear();
    }
    public void HideAllWindows()
    {
        HideAllWindows( false );
    }
    /// <summary>
    /// Windows whose CanBeAutoClosed is false stay open unless ReallyForceCloseEverything is true.
    /// The expanded dropdown and active textbox are always cleared, and if a dropdown was open, its
    /// change time is stamped.
    /// </summary>
    public void HideAllWindows( bool ReallyForceCloseEverything )
    {
        foreach ( AbstractZenmevelWindow Window in AllWindows )
        {
            if ( Window.ShouldBeDrawnNextGUIFrame && ( Window.CanBeAutoClosed || ReallyForceCloseEverything ) )
                Window.ShouldBeDrawnNextGUIFrame = false;
        }
        CloseExpandedDropdownAndActiveTextbox();
    }
    /// <summary>
    /// Hides only interrupt windows and leaves the dropdown and textbox state alone, unlike
    /// HideAllWindows.
    /// </summary>
    public void HideAnyVisibleInterruptWindows()
    {
        foreach ( AbstractZenmevelWindow Window in AllWindows )
        {
            if ( Window.ShouldBeDrawnNextGUIFrame && Window.IsInterruptWindow )
                Window.ShouldBeDrawnNextGUIFrame = false;
        }
    }
    /// <summary>
    /// True as soon as any visible window is flagged as a popup that prevents other input.
    /// </summary>
    public bool GetIsPopupBlockingOtherInput()
    {
        foreach ( AbstractZenmevelWindow Window in AllWindows )
        {
            if ( Window.ShouldBeDrawnNextGUIFrame && Window.IsPopupAndShouldPreventOtherInput )
                return true;
        }
        return false;
    }

    /// <summary>
    /// Picks one visible window that allows keyboard navigation. The first interrupt window in
    /// AllWindows order wins; failing that, the first non-interrupt one does. For example, with
    /// visible navigable windows A (normal), B (interrupt) and C (interrupt), A is taken first, B
    /// replaces it, and C is passed over because B is already an interrupt.
    /// </summary>
    public AbstractZenmevelWindow GetWindowThatIsTakingKeyboardInput()
    {
        AbstractZenmevelWindow result = null;
        foreach ( AbstractZenmevelWindow Window in AllWindows )
        {
            if ( Window.ShouldBeDrawnNextGUIFrame && Window.AllowsKeyboardNavigation )
            {
                if ( result == null || ( !result.IsInterruptWindow && Window.IsInterruptWindow ) )
                    result = Window;
                else if ( result != null && result.IsInterruptWindow && !Window.IsInterruptWindow )
                {
                    //continue
                }
                else
                    continue;
            }
        }

        return result;
    }

    /// <summary>
    /// Reads WindowTakingKeyboardInput, which DrawGUI refreshes at the start of each call, so the
    /// answer reflects the most recent DrawGUI. A focused window without a navigation map is logged
    /// and treated as having no focused control.
    /// </summary>
    public bool GetDoesThisControlHaveKeyboardFocus( AbstractZenmevelControl Control )
    {
        if ( this.WindowTakingKeyboardInput == null )
            return false;
        WindowKeyNavigationMap nav = this.WindowTakingKeyboardInput.KeyboardNavigationMap;
        if ( nav == null )
        {
            ZenmevelDebugging.ZenmevelDebugLog( "Missing keyboard navigation map! " + this.WindowTakingKeyboardInput.GetType(), Verbosity.Displayed );
            return false;
        }
        return nav.GetCurrentControl() == Control;
    }
    public void HideFloatingControls()
    {
        this.shouldShowFloatingControls = false;
    }

    public void ShowFloatingControls()
    {
        this.shouldShowFloatingControls = true;
    }
    /// <summary>
    /// Tooltip-style windows never count. Each flag, when false, also excludes windows of that
    /// kind: palette-style windows, windows that allow title-screen buttons, and windows that allow
    /// the settings button.
    /// </summary>
    public bool GetHasOpenWindow( bool IncludePaletteStyleWindows, bool IncludeWindowsThatAllowTitleScreenWindowOpeningButtons, bool IncludeWindwosThatAllowSettingsButton )
    {
        foreach ( AbstractZenmevelWindow Window in AllWindows )
        {
            if ( Window.ShouldBeDrawnNextGUIFrame
                    && !Window.IsTooltipStyleWindow
                    && ( IncludePaletteStyleWindows || !Window.IsPaletteStyleWindow )
                    && ( IncludeWindowsThatAllowTitleScreenWindowOpeningButtons || !Window.AllowsTitleScreenWindowOpeningButtons )
                    && ( IncludeWindwosThatAllowSettingsButton || !Window.AllowsSettingsButton )
                    )
                return true;
        }
        return false;
    }
    public bool GetHasOpenInterruptWindow()
    {
        foreach ( AbstractZenmevelWindow Window in AllWindows )
        {
            if ( Window.ShouldBeDrawnNextGUIFrame && Window.IsInterruptWindow )
                return true;
        }
        return false;
    }
    public bool GetHasOpenTextboxWindow()
    {
        foreach ( AbstractZenmevelWindow Window in AllWindows )
        {
            if ( Window.ShouldBeDrawnNextGUIFrame && Window.ContainsTextbox )
                return true;
        }
        return false;
    }
    public bool GetHasOpenTextboxOrDropdownWindow()
    {
        foreach ( AbstractZenmevelWindow Window in AllWindows )
        {
            if ( Window.ShouldBeDrawnNextGUIFrame && ( Window.ContainsTextbox || Window.ContainsDropdown ) )
                return true;
        }
        return false;
    }
    public bool GetHasOpenGameHUDSuppressingWindow()
    {
        foreach ( AbstractZenmevelWindow Window in AllWindows )
        {
            if ( Window.ShouldBeDrawnNextGUIFrame && Window.SuppressesGameHUD )
                return true;
        }
        return false;
    }
    /// <summary>
    /// Each open window's flag is written false and then true again, with no other change. Windows
    /// that are not open are untouched.
    /// </summary>
    public void ReOpenOpenWindows()
    {
        foreach ( AbstractZenmevelWindow Window in AllWindows )
        {
            if ( Window.ShouldBeDrawnNextGUIFrame )
            {
                Window.ShouldBeDrawnNextGUIFrame = false;
                Window.ShouldBeDrawnNextGUIFrame = true;
            }
        }
    }

    /// <summary>
    /// Tests, in order, visible windows that consume clicks, the expanded dropdown, and visible
    /// floating controls. Window bounds are padded by 30 pixels on every side: a window at (100,
    /// 100) sized 200 x 150 is tested as (70, 70) sized 260 x 210, so clicks just outside its frame
    /// still count as GUI.
    /// </summary>
    public bool GetIsPointWithinAShownWindow( Vector2 Point )
    {
        if ( !ShouldRenderAnyGUI )
            return false;
        for ( int i = 0; i < AllWindows.Count; i++ )
        {
            AbstractZenmevelWindow Window = AllWindows[ i ];
            if ( !Window.ShouldBeDrawnNextGUIFrame )
                continue;
            if ( !Window.ShouldConsumeMouseClicksWithinThemBeforeGameDoes )
                continue;
            Rect bounds = Window.Bounds;
            bounds.x -= 30;
            bounds.y -= 30;
            bounds.width += 60;
            bounds.height += 60;

            if ( bounds.Contains( Point ) )
                return true;
        }

        if ( this.ExpandedDropdown != null && this.ExpandedDropdownWindowBounds.Contains( Point ) )
        {
            return true;
        }

        // The dropdown is checked above this return, so an open dropdown still blocks the point
        // even while floating controls are hidden.
        if ( !this.shouldShowFloatingControls )
            return false;
        foreach ( AbstractZenmevelControl Control in FloatingControls )
        {
            if ( !Control.IsVisible )
                continue;
            if ( Control.childBounds.Contains( Point ) )
                return true;
        }
        return false;
    }

    /// <summary>
    /// Converts the point to a Vector2 and applies the same test as GetIsPointWithinAShownWindow.
    /// </summary>
    public bool GetIsZenmevelPointWithinAShownWindow( ZenmevelPoint ZenmevelPoint )
    {
        return GetIsPointWithinAShownWindow( new Vector2( ZenmevelPoint.X, ZenmevelPoint.Y ) );
    }

    public void CloseExpandedDropdownAndActiveTextbox()
    {
        // The timestamp changes only when a dropdown was actually open, so repeated calls with
        // nothing expanded leave it unchanged.
        if ( this.ExpandedDropdown != null )
            ZenmevelGUIManager.Instance.LastDropdownExpandedChangedTime = System.DateTime.Now;
        this.ExpandedDropdown = null;
        this.ActiveTextbox = null;
    }

    /// <summary>
    /// Starts at construction time and is reset whenever CloseExpandedDropdownAndActiveTextbox
    /// collapses an open dropdown.
    /// </summary>
    public DateTime LastDropdownExpandedChangedTime = System.DateTime.Now;
    public AbstractZenmevelControl ActiveTextbox = null;
    public AbstractZenmevelControl ExpandedDropdown = null;
    /// <summary>
    /// Set near the end of each DrawGUI. During the following frame, AddLineToNextTooltip uses it
    /// to turn away every non-dropdown tooltip line.
    /// </summary>
    public bool RenderedExpandedDropdownLastFrame = false;

    /// <summary>
    /// Next* fields stage the tooltip that controls build during the current frame. DrawGUI copies
    /// them into the Current* fields when the text has content, then clears NextToolTipText.
    /// </summary>
    private string NextToolTipText = "";
    private BitmapFontType NextToolTipFont = DefaultTooltipFont;
    private float NextToolTipCharacterSize = DefaultTooltipCharacterSize;
    private Color NextToolTipColor = ColorMath.White;
    private TooltipAnchoringType NextTooltipAnchoringType = TooltipAnchoringType.None;
    private int NextToolTipAnchorX = 0;
    private int NextToolTipAnchorY = 0;
    private int NextToolTipMaximumWidth = 0;

    /// <summary>
    /// Current* fields hold the tooltip that was last laid out. Render draws from these values, so
    /// they stay stable while the next frame's lines are being collected.
    /// </summary>
    private string CurrentToolTipText = "";
    private string CurrentWrappedToolTipText = "";
    private BitmapFontType CurrentToolTipFont = DefaultTooltipFont;
    private float CurrentToolTipCharacterSize = DefaultTooltipCharacterSize;
    private Color CurrentToolTipColor = ColorMath.White;
    private TooltipAnchoringType CurrentTooltipAnchoringType = TooltipAnchoringType.None;
    private int CurrentToolTipAnchorX = 0;
    private int CurrentToolTipAnchorY = 0;
    private int CurrentToolTipMaximumWidth = 0;

    /// <summary>
    /// The tooltip box in screen pixels, recomputed by DrawGUI. Its starting value of -1 on every
    /// side is overwritten before the first draw.
    /// </summary>
    private Rect tooltipWindowBoxBounds = new Rect( -1, -1, -1, -1 );
    private ZenmevelSize tooltipSize;
    private bool shouldDrawTooltip = false;
    /// <summary>
    /// Starts true so that the first DrawGUI clears shouldDrawTooltip. Once Render draws a tooltip
    /// it sets this true again, and the next DrawGUI then drops the box unless new text arrives.
    /// Several DrawGUI calls between two Renders therefore keep the same tooltip.
    /// </summary>
    private bool haveActuallyDrawnTooltipSinceLastTimeItWasDecidedToDoSo = true;

    private const BitmapFontType DefaultTooltipFont = BitmapFontType.MirForParagraphs;
    private const float DefaultTooltipCharacterSize = 13;
    public void AddLineToNextTooltip( string Line )
    {
        AddLineToNextTooltip( Line, TooltipLinePriorityType.Normal );
    }
    /// <summary>
    /// Like the other convenience overloads, this uses the default font, size and white color, no
    /// anchor, and a wrap limit of 500 unless a width is supplied.
    /// </summary>
    public void AddLineToNextTooltip( string Line, TooltipLinePriorityType PriorityType )
    {
        AddLineToNextTooltip( Line, DefaultTooltipFont, DefaultTooltipCharacterSize, ColorMath.White, PriorityType, 0, 0, TooltipAnchoringType.None, 500 );
    }
    public void AddLineToNextTooltip( string Line, TooltipLinePriorityType PriorityType, int MaximumWidth )
    {
        AddLineToNextTooltip( Line, DefaultTooltipFont, DefaultTooltipCharacterSize, ColorMath.White, PriorityType, 0, 0, TooltipAnchoringType.None, MaximumWidth );
    }
    /// <summary>
    /// The anchor coordinates are passed with TooltipAnchoringType.None. Any non-zero anchor still
    /// switches DrawGUI to anchored placement.
    /// </summary>
    public void AddLineToNextTooltip( string Line, TooltipLinePriorityType PriorityType, int AnchorX, int AnchorY )
    {
        AddLineToNextTooltip( Line, DefaultTooltipFont, DefaultTooltipCharacterSize, ColorMath.White, PriorityType, AnchorX, AnchorY, TooltipAnchoringType.None, 500 );
    }
    public void AddLineToNextTooltip( string Line, Color Color, TooltipLinePriorityType PriorityType )
    {
        AddLineToNextTooltip( Line, DefaultTooltipFont, DefaultTooltipCharacterSize, Color, PriorityType, 0, 0, TooltipAnchoringType.None, 500 );
    }
    public void AddLineToNextTooltip( string Line, BitmapFontType Font, float CharacterSize, TooltipLinePriorityType PriorityType )
    {
        AddLineToNextTooltip( Line, Font, CharacterSize, ColorMath.White, PriorityType, 0, 0, TooltipAnchoringType.None, 500 );
    }
    public void AddLineToNextTooltip( string Line, BitmapFontType Font, float CharacterSize, TooltipLinePriorityType PriorityType, TooltipAnchoringType AnchoringType )
    {
        AddLineToNextTooltip( Line, Font, CharacterSize, ColorMath.White, PriorityType, 0, 0, AnchoringType, 500 );
    }
    public void AddLineToNextTooltip( string Line, BitmapFontType Font, float CharacterSize, TooltipLinePriorityType PriorityType, int AnchorX, int AnchorY, TooltipAnchoringType AnchoringType, int MaximumWidth )
    {
        AddLineToNextTooltip( Line, Font, CharacterSize, ColorMath.White, PriorityType, AnchorX, AnchorY, AnchoringType, MaximumWidth );
    }
    /// <summary>
    /// Ordinary lines are first-come: once any text is staged this frame, further non-dropdown
    /// lines are dropped, and all of them are dropped while a dropdown was drawn last frame.
    /// DropdownItem lines always append after a newline. Each accepted line overwrites the font,
    /// color, anchor and width settings, so the last accepted line styles the whole tooltip. An
    /// empty line is ignored.
    /// </summary>
    private void AddLineToNextTooltip( string Line, BitmapFontType Font, float CharacterSize, Color Color, TooltipLinePriorityType PriorityType, int AnchorX, int AnchorY, TooltipAnchoringType AnchoringType, int MaximumWidth )
    {
        if ( PriorityType != TooltipLinePriorityType.DropdownItem && NextToolTipText != null && NextToolTipText != "" )
            return;
        if ( PriorityType != TooltipLinePriorityType.DropdownItem && this.RenderedExpandedDropdownLastFrame )
            return;
        if ( Line == "" )
            return;

        NextToolTipFont = Font;
        NextToolTipCharacterSize = CharacterSize;
        NextToolTipColor = Color;
        NextTooltipAnchoringType = AnchoringType;
        NextToolTipAnchorX = AnchorX;
        NextToolTipAnchorY = AnchorY;
        NextToolTipMaximumWidth = MaximumWidth;
        // A null or empty buffer takes the line as is, so the text never starts with a stray
        // newline.
        if ( NextToolTipText == null || NextToolTipText.Length == 0 )
        { //first line
            NextToolTipText = Line;
        }
        else
        { //add a new line for every successive line
            NextToolTipText = NextToolTipText + "\n" + Line;
        }
    }

    /// <summary>
    /// Only space, newline and tab count as blank, so a carriage return or any other character
    /// counts as content. An empty string returns false.
    /// </summary>
    private bool ContainsNonWhitespace( string text )
    {
        for ( int i = 0; i < text.Length; i++ )
        {
            switch(text[i])
            {
                case ' ':
                case '\n':
                case '\t':
                    break;
                default:
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// While this is true, the dropdown snapping branch in DrawGUI is skipped and tooltips over a
    /// dropdown follow the mouse like any other.
    /// </summary>
    private static bool DISABLE_DROPDOWN_TOOLTIP_SNAPPING = true;

    /// <summary>
    /// These three fields snapshot the extended input event's type, key and character at the start
    /// of each DrawGUI call.
    /// </summary>
    public UnityEngine.EventType InitialEventType = EventType.Ignore;
    public KeyCode InitialKeyCode = KeyCode.None;
    public char InitialCharacter = NoCharacterReceived;
    /// <summary>
    /// Recomputed once per DrawGUI with GetWindowThatIsTakingKeyboardInput and read by
    /// GetDoesThisControlHaveKeyboardFocus.
    /// </summary>
    public AbstractZenmevelWindow WindowTakingKeyboardInput = null;
    public AbstractZenmevelControl ControlLastReceivingKeyboardConfirmPress = null;

    /// <summary>
    /// A zero scroll offset passed to every floating control's Render, since floating controls are
    /// laid out against the whole screen.
    /// </summary>
    private readonly Vector2 FloatingControlsScrollArea = new Vector2( 0, 0 );

    public MessageLogScale CurrentMessageLogScale = MessageLogScale.Normal;
    /// <summary>
    /// Newest message first. AddLocalMessage inserts at index 0 and trims from the end.
    /// </summary>
    public readonly List<TextLine> LocalMessages = new List<TextLine>();

    #region Central Screen Message
    /// <summary>
    /// Zeroing both timers stops Render from drawing the message at once, because Render requires
    /// both to be positive.
    /// </summary>
    public void ClearCentralScreenMessage()
    {
        CentralScreenMessageRemainingSeconds = 0;
        CentralScreenMessageTotalSeconds = 0;
        CentralScreenMessage = "";
    }

    public const float CRAFTING_SUCCESSFUL_MESSAGE_TIME = 3f;
    public const BitmapFontType CRAFTING_SUCCESSFUL_MESSAGE_FONT_TYPE = BitmapFontType.SpaceExplorerGiant;
    public const float CRAFTING_SUCCESSFUL_MESSAGE_FONT_SIZE = 32;

    /// <summary>
    /// The ratio of remaining to total seconds is the message's fade alpha in Render.
    /// </summary>
    private float CentralScreenMessageRemainingSeconds = 0;
    private float CentralScreenMessageTotalSeconds = 0;
    private string CentralScreenMessage = "";
    #endregion

    public void DrawSpriteTextViaRenderer( Rect Bounds, string Text, BitmapFontType FontType, float CharacterSize, bool CenterHorizontally, bool CenterVertically, DrawLayer Layer )
    {
        DrawSpriteTextViaRenderer( Bounds, Text, FontType, CharacterSize, CenterHorizontally, CenterVertically, ColorMath.MenuTextColor, Layer );
    }
    /// <summary>
    /// The renderer wraps Text in place to the bounds width, and the returned size is used for
    /// centering. For example, bounds at x = 100 with width 300 and wrapped text 200 wide give
    /// startX = 100 + (300 - 200) / 2 = 150. The width passed to the draw call is the bounds width
    /// plus 100 pixels.
    /// </summary>
    public void DrawSpriteTextViaRenderer( Rect Bounds, string Text, BitmapFontType FontType, float CharacterSize, bool CenterHorizontally, bool CenterVertically, Color Inner, DrawLayer Layer )
    {
        ZenmevelSize textSize = Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref Text, Mathf.RoundToInt( Bounds.width ), FontType, CharacterSize );
        int startX;
        if ( CenterHorizontally )
            startX = (int)Mathf.Round( Bounds.x + (Bounds.width - textSize.Width) / 2 );
        else
            startX = (int)Mathf.Round( Bounds.x );

        int startY;
        if ( CenterVertically )
            startY = (int)Mathf.Round( Bounds.y + (Bounds.height - textSize.Height) / 2);
        else
            startY = (int)Mathf.Round( Bounds.y );

        Game.Instance.renderer.DrawSpriteText( Text, startX, startY, Mathf.RoundToInt(Bounds.width) + 100, Mathf.RoundToInt(Bounds.height), CharacterSize, Inner, FontType, SpriteText.Alignment_Type.Left, DrawIn.ScreenUnits, Layer );
    }
    public void DrawSpriteTextNowrapViaRenderer( Rect Bounds, string Text, BitmapFontType FontType, float CharacterSize, bool CenterHorizontally, bool CenterVertically, DrawLayer Layer )
    {
        DrawSpriteTextNowrapViaRenderer( Bounds, Text, FontType, CharacterSize, CenterHorizontally, CenterVertically, ColorMath.MenuTextColor, Layer );
    }
    /// <summary>
    /// Measures the text without wrapping, so text wider than the bounds starts left of them when
    /// centered. For example, a width of 100 and text 140 wide gives startX = Bounds.x - 20.
    /// </summary>
    public void DrawSpriteTextNowrapViaRenderer( Rect Bounds, string Text, BitmapFontType FontType, float CharacterSize, bool CenterHorizontally, bool CenterVertically, Color Inner, DrawLayer Layer )
    {
        ZenmevelSize textSize = Game.Instance.renderer.MeasureSpriteText( Text, FontType, CharacterSize );
        int startX;
        if ( CenterHorizontally )
            startX = (int)Mathf.Round( Bounds.x + (Bounds.width - textSize.Width) / 2 );
        else
            startX = (int)Mathf.Round( Bounds.x );

        int startY;
        if ( CenterVertically )
            startY = (int)Mathf.Round( Bounds.y + (Bounds.height - textSize.Height) / 2 );
        else
            startY = (int)Mathf.Round( Bounds.y );

        Game.Instance.renderer.DrawSpriteText( Text, startX, startY, Mathf.RoundToInt( Bounds.width ), Mathf.RoundToInt( Bounds.height ), CharacterSize, Inner, FontType, SpriteText.Alignment_Type.Left, DrawIn.ScreenUnits, Layer );
    }

    public ZenmevelSize MeasureSpriteTextViaRenderer( string Text, BitmapFontType FontType, float CharacterSize )
    {
        return Game.Instance.renderer.MeasureSpriteText( Text, FontType, CharacterSize );
    }
    /// <summary>
    /// Text is passed by ref, so the caller receives the wrapped string along with its size.
    /// </summary>
    public ZenmevelSize MeasureAndWordWrapSpriteTextViaRenderer( ref string Text, BitmapFontType FontType, float CharacterSize, int MaxWidth )
    {
        return Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref Text, MaxWidth, FontType, CharacterSize );
    }

    /// <summary>
    /// Runs one GUI pass. The order of its steps matters: input is captured and focus is chosen
    /// before anything draws; floating controls come before windows; the staged tooltip is laid out
    /// after every window has had the chance to add lines; and the queued click runs only after all
    /// windows have rendered.
    /// </summary>
    public void DrawGUI()
    {
        if ( !ShouldRenderAnyGUI )
            return;

        if ( Cutscene.CurrentScene != null )
            return; //doing full screen cutscene, so never draw GUI

        // A textbox whose last host window has been hidden loses its active state, so typing does
        // not go to an invisible control.
        if ( ActiveTextbox != null && ActiveTextbox.LastDrawnInWindow != null && !ActiveTextbox.LastDrawnInWindow.ShouldBeDrawnNextGUIFrame )
            ActiveTextbox = null;

        InitialEventType = ZenmevelMouseInput.Instance.ExtendedUseEvent.type;
        InitialKeyCode = ZenmevelMouseInput.Instance.ExtendedUseEvent.keyCode;
        InitialCharacter = ZenmevelMouseInput.Instance.ExtendedUseEvent.character;

        // Computed before any window renders, so every control in this pass sees the same focused
        // window.
        WindowTakingKeyboardInput = GetWindowThatIsTakingKeyboardInput();

        // Drops last frame's tooltip once Render has drawn it. If Render has not run since the
        // tooltip was chosen, it is kept.
        if ( haveActuallyDrawnTooltipSinceLastTimeItWasDecidedToDoSo )
            shouldDrawTooltip = false;


        Vector3 MousePosition = ZenmevelMouseInput.Instance.ExtendedUseEvent.mousePosition;
        bool hasInterrupt = GetHasOpenInterruptWindow();
        // Floating controls receive neither input nor drawing while an interrupt window is open.
        if ( this.shouldShowFloatingControls && !hasInterrupt )
        {
            Rect entireScreenRect = new Rect( 0, 0, Game.Instance.ActualWidth, Game.Instance.ActualHeight );
            for ( int i = 0; i < FloatingControls.Count; i++ )
            {
                AbstractZenmevelControl Control = FloatingControls[ i ];
                if ( Control.IsVisible )
                {
                    Control.OnInput( MousePosition );
                    Control.Render( entireScreenRect, FloatingControlsScrollArea, MousePosition );
                }
            }
        }

        // The per-window PerformPreGUILogic steps, which update tooltips among other things, run
        // only on the last GUI call before a repaint, not on every event.
        if ( Game.IsLastOnGUICallBeforeActualRepaint )
        {
            //update tooltips, etc
            LoadingWindow.Instance.PerformPreGUILogic();
            MessagesWindow.Instance.PerformPreGUILogic();
            MissionSidebarWindow.Instance.PerformPreGUILogic();
            CityPlayerForcesWindow.Instance.PerformPreGUILogic();
            CityEnemyForcesWindow.Instance.PerformPreGUILogic();
            CityBottomBarWindow.Instance.PerformPreGUILogic();
            ManagePlayersMenu.Instance.PerformPreGUILogic();
            MissionResultWindow.Instance.PerformPreGUILogic();
            MainMenu.Instance.PerformPreGUILogic();
        }

        foreach ( AbstractZenmevelWindow Window in AllWindows )
        {
            // On the first GUI call of a frame, each window's WasDrawnLastNonInterruptRepaint is
            // reset, but only when no interrupt window is open.
            if ( Game.IsFirstOnGUICallOfGUIFrame )
            {
                if ( !hasInterrupt )
                    Window.WasDrawnLastNonInterruptRepaint = false;
            }
            if ( Window.ShouldBeDrawnNextGUIFrame )
            {
                // A window prepares in this order: PreShow runs when requested, then Init runs
                // once until HasInitialized is set.
                if ( Window.NeedsPreShow )
                    Window.PreShow();

                if ( !Window.HasInitialized )
                    Window.Init();

                // Clamps the window's top-left corner to between 0 and 30 pixels short of the
                // screen's far edge. For example, on a 1080-pixel-high screen a window with y =
                // 1200 is moved to y = 1050, so part of it stays reachable.
                if ( Window.Bounds.y < 0 )
                    Window.SetY( 0 );
                else if ( Window.Bounds.y > Game.Instance.ActualHeight - 30 )
                    Window.SetY( Game.Instance.ActualHeight - 30 );

                if ( Window.Bounds.x < 0 )
                    Window.SetX( 0 );
                else if ( Window.Bounds.x > Game.Instance.ActualWidth - 30 )
                    Window.SetX( Game.Instance.ActualWidth - 30 );
                Window.Render( MousePosition );

                // Every visible window renders, but while an interrupt window is open, key presses
                // reach only interrupt windows and those flagged to show anyway.
                if ( !hasInterrupt || Window.IsInterruptWindow || Window.ShowsEvenWhenHasInterruptWindow )
                {
                    if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.keyCode != KeyCode.None )
                    {
                        Window.HandleKeyDown( ZenmevelMouseInput.Instance.ExtendedUseEvent.keyCode, ZenmevelMouseInput.Instance.ExtendedUseEvent.modifiers );
                    }
                }
            }
        }

        // A dropdown counts as rendered when no interrupt is open or its host window is itself the
        // interrupt. The dropdown's LastDrawnInWindow is only read when an interrupt is open.
        if ( this.ExpandedDropdown != null &&
                ( !hasInterrupt || ExpandedDropdown.LastDrawnInWindow.IsInterruptWindow )
            )
        {
            this.RenderedExpandedDropdownLastFrame = true;
        }
        else
        {
            this.RenderedExpandedDropdownLastFrame = false;
        }

        // Blank or whitespace-only staged text does not replace the current tooltip.
        bool shouldRenderTooltipThisFrame = this.NextToolTipText != null && ContainsNonWhitespace( this.NextToolTipText );
        if ( shouldRenderTooltipThisFrame )
        {
            CurrentToolTipText = NextToolTipText;
            CurrentToolTipFont = NextToolTipFont;
            CurrentToolTipCharacterSize = NextToolTipCharacterSize;
            CurrentToolTipColor = NextToolTipColor;
            CurrentTooltipAnchoringType = NextTooltipAnchoringType;
            CurrentToolTipAnchorX = NextToolTipAnchorX;
            CurrentToolTipAnchorY = NextToolTipAnchorY;
            CurrentToolTipMaximumWidth = NextToolTipMaximumWidth;

            if ( Game.Instance.renderer == null )
                Game.Instance.renderer = new UnityRenderer();

            // Any non-zero anchor coordinate forces anchored placement, so an anchor at exactly
            // (0, 0) behaves as no anchor.
            bool forceAnchored = CurrentToolTipAnchorX != 0 || CurrentToolTipAnchorY != 0;
            //By default, show to the left
            bool reversed = true;
            int maxAvailableWidth = -1;
            int wrapWidth;

            // Anchored tooltips extend to the left of the anchor unless anchoring is Right.
            if ( CurrentTooltipAnchoringType == TooltipAnchoringType.Right )
                reversed = false;

            if ( !forceAnchored )
            {
                bool anchorToDropdown = false;
                Rect dropdownBounds = ZenmevelRectangle.UnityRect_Empty;
                if ( this.ExpandedDropdown != null && this.ExpandedDropdownWindowBounds.Contains( MousePosition ) )
                {
                    if ( !DISABLE_DROPDOWN_TOOLTIP_SNAPPING )
                    {
                        anchorToDropdown = true;
                        dropdownBounds = ExpandedDropdownWindowBounds;
                    }
                }

                if ( anchorToDropdown )
                {
                    forceAnchored = true;
                    // Snapping places the tooltip on whichever side of the dropdown has more room
                    // and uses that room as the wrap limit.
                    int availableSpaceToLeft = (int)dropdownBounds.x - NECESSARY_SPACE_BETWEEN_SCREEN_EDGE_AND_WINDOW;
                    int availableSpaceToRight = Game.Instance.ActualWidth - NECESSARY_SPACE_BETWEEN_SCREEN_EDGE_AND_WINDOW - (int)dropdownBounds.xMax;
                    if ( availableSpaceToRight > availableSpaceToLeft )
                    {
                        CurrentToolTipAnchorX = ((int)dropdownBounds.xMax) + 5;
                        reversed = false;
                        maxAvailableWidth = availableSpaceToRight;
                    }
                    else
                    {
                        CurrentToolTipAnchorX = ((int)dropdownBounds.x) - 5;
                        reversed = true;
                        maxAvailableWidth = availableSpaceToLeft;
                    }
                    CurrentToolTipAnchorY = (int)MousePosition.y;
                }
            }

            // An anchored box starts 30 pixels below the anchor with a 250-pixel wrap. When it
            // extends left, x starts at anchor - 256 and is corrected below once the real width is
            // known.
            if ( forceAnchored )
            {
                if ( reversed )
                    tooltipWindowBoxBounds.x = CurrentToolTipAnchorX - 250 - 6;
                else
                    tooltipWindowBoxBounds.x = CurrentToolTipAnchorX;

                tooltipWindowBoxBounds.y = CurrentToolTipAnchorY + 30;

                wrapWidth = 250;
                if ( maxAvailableWidth >= 0 && wrapWidth > maxAvailableWidth )
                    wrapWidth = maxAvailableWidth;
            }
            else
            {
                // An unanchored box starts just left of the cursor and 30 pixels below it. It
                // wraps to the space remaining on the right, with a minimum of 250. For example,
                // on a 1920-pixel screen with the mouse at x = 1000, x = 994 and the wrap width is
                // 1920 - 994 - 12 = 914.
                tooltipWindowBoxBounds.x = MousePosition.x - 6;
                tooltipWindowBoxBounds.y = MousePosition.y + 30;
                wrapWidth = Game.Instance.ActualWidth - Mathf.RoundToInt( tooltipWindowBoxBounds.x ) - 6 - 6;
                if ( wrapWidth < 250 )
                    wrapWidth = 250;
            }
            // A positive maximum width overrides both computed widths. Every public overload
            // passes one (500 unless given), so this usually applies.
            if ( CurrentToolTipMaximumWidth > 0 )
                wrapWidth = CurrentToolTipMaximumWidth;

            // Wrapping works on a copy, so CurrentToolTipText keeps the unwrapped original for the
            // rewraps below.
            CurrentWrappedToolTipText = CurrentToolTipText;
            tooltipSize = Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref CurrentWrappedToolTipText, wrapWidth, CurrentToolTipFont, CurrentToolTipCharacterSize );

            // Only without a maximum width, a tall result triggers one rewrap at a wider width,
            // trying 500, then 400, then 300, and only if the wider width fits the available room.
            // For example, text 450 pixels tall at a wrap of 250 is rewrapped at 400.
            if ( CurrentToolTipMaximumWidth <= 0 )
            {
                if ( tooltipSize.Height > 500 && wrapWidth < 500 && ( maxAvailableWidth < 0 || maxAvailableWidth >= 500 ) )
                {
                    wrapWidth = 500;
                    CurrentWrappedToolTipText = CurrentToolTipText;
                    tooltipSize = Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref CurrentWrappedToolTipText, wrapWidth, CurrentToolTipFont, CurrentToolTipCharacterSize );
                }
                else if ( tooltipSize.Height > 400 && wrapWidth < 400 && ( maxAvailableWidth < 0 || maxAvailableWidth >= 400 ) )
                {
                    wrapWidth = 400;
                    CurrentWrappedToolTipText = CurrentToolTipText;
                    tooltipSize = Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref CurrentWrappedToolTipText, wrapWidth, CurrentToolTipFont, CurrentToolTipCharacterSize );
                }
                else if ( tooltipSize.Height > 300 && wrapWidth < 300 && ( maxAvailableWidth < 0 || maxAvailableWidth >= 300 ) )
                {
                    wrapWidth = 300;
                    CurrentWrappedToolTipText = CurrentToolTipText;
                    tooltipSize = Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref CurrentWrappedToolTipText, wrapWidth, CurrentToolTipFont, CurrentToolTipCharacterSize );
                }
            }

            tooltipWindowBoxBounds.width = tooltipSize.Width;
            tooltipWindowBoxBounds.height = tooltipSize.Height;
            if ( forceAnchored )
            {
                if ( reversed )
                {
                    // For left-extending boxes whose right edge passes the anchor, the box is
                    // moved to end exactly at the anchor. For example, with the anchor at 800 and
                    // a width of 300, x goes from 544 to 500.
                    if ( tooltipWindowBoxBounds.xMax > CurrentToolTipAnchorX )
                        tooltipWindowBoxBounds.x = CurrentToolTipAnchorX - tooltipWindowBoxBounds.width;
                }
                else
                {
                    //tooltip going right is fine
                }

                // Up anchoring places the box 30 pixels above the anchor instead of below it.
                if ( this.CurrentTooltipAnchoringType == TooltipAnchoringType.Up )
                    tooltipWindowBoxBounds.y = CurrentToolTipAnchorY - 30 - tooltipWindowBoxBounds.height;
            }
            else
            {
                // Unanchored boxes keep a 50-pixel margin from the right screen edge. Up anchoring
                // moves the box from 30 pixels below the cursor to end at the cursor's height.
                if ( tooltipWindowBoxBounds.xMax + 50 > Game.Instance.ActualWidth )
                    tooltipWindowBoxBounds.x = Game.Instance.ActualWidth - 50 - tooltipWindowBoxBounds.width;
                if ( this.CurrentTooltipAnchoringType == TooltipAnchoringType.Up )
                    tooltipWindowBoxBounds.y -= tooltipWindowBoxBounds.height + 30;
            }
            // Clamps the box 10 pixels above the screen bottom, then to the top.
            if ( tooltipWindowBoxBounds.yMax + 10 > Game.Instance.ActualHeight )
                tooltipWindowBoxBounds.y = Game.Instance.ActualHeight - tooltipWindowBoxBounds.height - 10;
            if ( tooltipWindowBoxBounds.y < 0 )
                tooltipWindowBoxBounds.y = 0;
            // With None anchoring, if the clamping pushed the box up to where the cursor is, the
            // box flips to end 30 pixels above the cursor, or to y = 0 when there is no room. This
            // check applies to anchored boxes with None anchoring as well.
            if ( tooltipWindowBoxBounds.y < MousePosition.y + 30 && this.CurrentTooltipAnchoringType == TooltipAnchoringType.None )
            {
                float flipY = MousePosition.y - 30 - tooltipWindowBoxBounds.height;
                if ( flipY > 0 )
                    tooltipWindowBoxBounds.y = flipY;
                else
                    tooltipWindowBoxBounds.y = 0;
            }

            // This anchoring overrides every earlier position: the box is flush with the right
            // screen edge and centered vertically.
            if ( CurrentTooltipAnchoringType == TooltipAnchoringType.RightEdgeOfTheScreenCenteredVertically )
            {
                tooltipWindowBoxBounds.x = Game.Instance.ActualWidth - tooltipWindowBoxBounds.width;
                tooltipWindowBoxBounds.y = ( Game.Instance.ActualHeight >> 1 ) - tooltipWindowBoxBounds.height / 2;
            }
        }

        // Cleared every pass, so controls must re-add their lines each frame for a tooltip to stay
        // up.
        NextToolTipText = "";
        if ( shouldRenderTooltipThisFrame )
        {
            //only draw the box if we've actually painted anything into it
            this.shouldDrawTooltip = true;
            this.haveActuallyDrawnTooltipSinceLastTimeItWasDecidedToDoSo = false;
        }

        if ( Game.IsLastOnGUICallBeforeActualRepaint )
            DeltaTimeSinceLastRepaint = 0;

        // At most one click delegate is pending, and it runs here after all windows have rendered
        // this pass. The delegate is then dropped by ClearQueuedDelegates at the end of the
        // method.
        if ( queuedClickDelegate != null )
            queuedClickDelegate.Execute();

        // World hover hints are skipped while any non-palette window is open, while the mouse is
        // over a GUI window, or while the game HUD is hidden.
        bool skipHoverHints = ( ZenmevelGUIManager.Instance.GetHasOpenWindow( false, true, true ) || ZenmevelMouseInput.Instance.InsideGUIWindow ) || !Game.Instance.ShowGameHUD;
        if ( !skipHoverHints )
        {
            if ( WorldMapTile.EntityBeingHoveredOver != null )
            {
                // Hovered entities take priority over tiles, and tiles over city map nodes.
                // Entities in the Exo category show no specialty tooltip.
                if ( WorldMapTile.EntityBeingHoveredOver.TypeData.Category != GameEntityCategory.Exo )
                    SpecialtyTooltip.Instance.ShowDataFor( WorldMapTile.EntityBeingHoveredOver, false );
            }
            else if ( WorldMapTile.TileBeingHoveredOver != null )
                SpecialtyTooltip.Instance.ShowDataFor( WorldMapTile.TileBeingHoveredOver, false );
            else if ( WorldMapTile.CityMapNodeBeingHoveredOver != null )
                SpecialtyTooltip.Instance.ShowDataFor( WorldMapTile.CityMapNodeBeingHoveredOver, true );

            if ( !Game.Instance.GameSettings.SuppressOneLineBootstrappingHints )
            {
                // A one-line hint is shown only when no specialty tooltip is visible and the run
                // is past GameStart. Outside a mission the city-map hint is used.
                if ( !SpecialtyTooltip.Instance.ShouldBeDrawnNextGUIFrame && Game.Instance.RunStatus != RunStatus.GameStart )
                {
                    if ( !World.Instance.GetIsInMission() )
                    {
                        if ( !Game.Instance.IsBlockingWindowShowing )
                            SmallTextTooltip.Instance.ShowDataFor( Language.Current.GetValue( "OneLinerHint_CityMap" ) );
                    }
                    else
                    {
                        // When no tile is hovered directly, the hovered entity's tile is used
                        // instead.
                        WorldMapTile hoveredTile = WorldMapTile.TileBeingHoveredOver;
                        if ( hoveredTile == null && WorldMapTile.EntityBeingHoveredOver != null )
                            hoveredTile = WorldMapTile.EntityBeingHoveredOver.GetMutable( false ).CurrentMapTile;

                        bool isOverExploratoryCrosshair = false;
                        // The exploratory crosshair is looked up only when nothing is hovered, by
                        // converting the mouse's world point into isometric tile coordinates.
                        if ( hoveredTile == null )
                        {
                            ZenmevelPoint tileCoordinates = Game.TranslateNonIsometricWorldMapCoordinatesToIsometricWorldMapTileCoordinates( ZenmevelMouseInput.Instance.WorldPoint );
                            WorldMapTile tileUnderMouse = World.Instance.FindMapTileAtWorldMapLocationInWorldMapCoordinates( tileCoordinates );
                            isOverExploratoryCrosshair = tileUnderMouse != null && tileUnderMouse.GetShouldHaveExploratoryCrosshair();
                        }

                        if ( !Game.Instance.IsBlockingWindowShowing )
                        {
                            // The conditions are checked in order and only the first match posts a
                            // hint, so the key-bind case outranks the crosshair, empty-tile,
                            // movement and targeting cases.
                            if ( Game.Instance.ActiveKeyBinds[ 11 ] != InputSource.None )
                                SmallTextTooltip.Instance.ShowDataFor( Language.Current.GetValue( "OneLinerHint_MissionWithShiftHeld" ) );
                            else if ( isOverExploratoryCrosshair )
                                SmallTextTooltip.Instance.ShowDataFor( Language.Current.GetValue( "OneLinerHint_MissionWithExploratoryCrosshairHovered" ) );
                            else if ( hoveredTile == null && WorldMapTile.EntityBeingHoveredOver == null )
                                SmallTextTooltip.Instance.ShowDataFor( Language.Current.GetValue( "OneLinerHint_MissionWithNoTileHovered" ) );
                            else if ( WorldMapTile.EntityBeingHoveredOver != null && (object)WorldMapTile.EntityBeingHoveredOver == (object)World.Instance.GetLocalExoEntity() && Game.Instance.GetEffectiveAllowMouseMovement() )
                                SmallTextTooltip.Instance.ShowDataFor( Language.Current.GetValue( "OneLinerHint_MissionWithMouseMovementWaiting" ) );
                            else if ( hoveredTile != null && hoveredTile.WasLastFrameDrawnWithOutOfRangeTargetingReticle )
                                SmallTextTooltip.Instance.ShowDataFor( Language.Current.GetValue( "OneLinerHint_MissionWithOutOfRangeTargetHovered" ) );
                            else if ( hoveredTile != null && hoveredTile.WasLastFrameDrawnWithInRangeTargetingReticle )
                                SmallTextTooltip.Instance.ShowDataFor( Language.Current.GetValue( "OneLinerHint_MissionWithInRangeTargetHovered" ) );
                            else if ( hoveredTile != null && !hoveredTile.WasLastFrameDrawnWithInRangeTargetingReticle && !hoveredTile.WasLastFrameDrawnWithOutOfRangeTargetingReticle )
                                SmallTextTooltip.Instance.ShowDataFor( Language.Current.GetValue( "OneLinerHint_MissionWithNoTileHovered" ) );
                        }
                    }
                }
            }
        }

        // Runs at the end of every pass, so a delegate queued during this pass but after the
        // execution point above is discarded too.
        ClearQueuedDelegates();
    }
    /// <summary>
    /// Draws windows that are visible and whose pre-render check agrees, then the central message,
    /// then the tooltip. The tooltip is therefore drawn last among the three in this method.
    /// </summary>
    public void Render( UnityRenderer R )
    {
        if ( Cutscene.CurrentScene != null )
            return; //doing full screen cutscene, so never draw GUI

        foreach ( AbstractZenmevelWindow Window in AllWindows )
        {
            // This check runs for every window, visible or not, and a false result skips that
            // window even when it is shown.
            if (!Window.SubclassAlwaysRunThisBeforeAnyRenderCall_MayDecideNotToRender())
                continue;
            if ( Window.ShouldBeDrawnNextGUIFrame )
                Window.Render( R );
        }

        // The message fades as it counts down. For example, with a total of 3 seconds and 1.5
        // remaining, both the band and the text draw at alpha 0.5.
        if ( CentralScreenMessageRemainingSeconds > 0f && CentralScreenMessageTotalSeconds > 0f )
        {
            // _time = how much value to go for the alpha_ 
            float _time = (float)CentralScreenMessageRemainingSeconds / (float)CentralScreenMessageTotalSeconds;

            string Text = CentralScreenMessage;
            ZenmevelSize size = Game.Instance.renderer.MeasureSpriteText( Text, BitmapFontType.SpaceExplorerGiant, CRAFTING_SUCCESSFUL_MESSAGE_FONT_SIZE );

            // The text is horizontally centered on the screen, 100 pixels from the top.
            ZenmevelRectangle textBounds = new ZenmevelRectangle
            {
                X = ( Game.Instance.ActualWidth >> 1 ) - ( size.Width >> 1 ),
                Y = 100,
                Width = size.Width,
                Height = size.Height
            };

            // The dark band starts 10 pixels left of the screen and is 20 pixels wider than it,
            // since X << 1 is -20. It is 20 pixels taller than the text and vertically centered on
            // it.
            ZenmevelRectangle shadowBounds = new ZenmevelRectangle
            {
                X = -10
            };
            shadowBounds.Width = Game.Instance.ActualWidth - ( shadowBounds.X << 1 );
            shadowBounds.Height = textBounds.Height + SCROLLBAR_HEIGHT;
            shadowBounds.Y = textBounds.CenterY - ( shadowBounds.Height >> 1 );

            Game.Instance.renderer.DrawLineHorizontal( shadowBounds.Left, shadowBounds.Right, shadowBounds.CenterY, ZenmevelLineType.Normal, (float)( shadowBounds.Height >> 1 ), ColorMath.FromAlphaAndColor( ColorMath.Black, _time ), DrawIn.ScreenUnits, DrawLayer.GUI_CentralScreenMessage );

            Game.Instance.renderer.DrawSpriteText( Text, textBounds.X, textBounds.Y, CRAFTING_SUCCESSFUL_MESSAGE_FONT_SIZE, ColorMath.FromAlphaAndColor( ColorMath.White, _time ), BitmapFontType.SpaceExplorerGiant, DrawIn.ScreenUnits, DrawLayer.GUI_CentralScreenMessage );
        }

        // The box is drawn whenever a tooltip was chosen; the text is drawn inside it only when it
        // has visible content. Setting the drawn flag lets the next DrawGUI drop the box unless
        // new text arrives.
        if ( this.shouldDrawTooltip )
        {
            R.Draw9PartSprite( Game.defPanelTextDarker, Mathf.RoundToInt( tooltipWindowBoxBounds.x ), Mathf.RoundToInt( tooltipWindowBoxBounds.y ), Mathf.RoundToInt( tooltipWindowBoxBounds.width ), Mathf.RoundToInt( tooltipWindowBoxBounds.height ), true, DrawIn.ScreenUnits, ColorMath.White, DrawLayer.GUI_TooltipWindows );
            if ( this.CurrentToolTipText != null && this.CurrentToolTipText != "" && ContainsNonWhitespace( this.CurrentToolTipText ) )
            {
                Game.Instance.renderer.DrawSpriteText( this.CurrentWrappedToolTipText, Mathf.RoundToInt( tooltipWindowBoxBounds.x ), Mathf.RoundToInt( tooltipWindowBoxBounds.y ), CurrentToolTipCharacterSize, this.CurrentToolTipColor, this.CurrentToolTipFont, DrawIn.ScreenUnits, DrawLayer.GUI_TooltipWindows );
            }

            this.haveActuallyDrawnTooltipSinceLastTimeItWasDecidedToDoSo = true;
        }
    }

    /// <summary>
    /// Clears the message log, then reinitializes and hides every window regardless of
    /// CanBeAutoClosed, then collapses the dropdown and textbox.
    /// </summary>
    public void ReinitializeForNewGame()
    {
        this.LocalMessages.Clear();
        foreach ( AbstractZenmevelWindow Window in AllWindows )
        {
            Window.ReinitializeForNewGame();
            Window.ShouldBeDrawnNextGUIFrame = false;
        }
        CloseExpandedDropdownAndActiveTextbox();
    }

    /// <summary>
    /// True if any stored message is still marked new.
    /// </summary>
    public bool HasNewMessage
    {
        get
        {
            foreach ( TextLine Line in this.LocalMessages )
            {
                if ( Line.IsNew )
                    return true;
            }
            return false;
        }
    }
    /// <summary>
    /// The line is marked new. The oldest entries are trimmed while more than 200 remain, before
    /// the insert at the front, so the list settles at 201 entries.
    /// </summary>
    public void AddLocalMessage( TextLine MessageTextLine )
    {
        MessageTextLine.IsNew = true;
        while ( LocalMessages.Count > 200 )
            LocalMessages.RemoveAt( LocalMessages.Count - 1 );
        LocalMessages.Insert( 0, MessageTextLine );
    }
    /// <summary>
    /// A null or empty text is ignored. Other text is prefixed with a grey timestamp and a color
    /// reset, then stored in the paragraph font at size 14.
    /// </summary>
    public void AddLocalMessage( string MessageText, Color TextColor )
    {
        if ( MessageText == "" || MessageText == null )
            return;

        TextLine MessageTextLine = new TextLine( "[#999999]" + Configuration.ToTimeWithSecondsString( DateTime.Now ) + ":[#ffffff] " + MessageText, BitmapFontType.MirForParagraphs, 14, TextColor );

        AddLocalMessage( MessageTextLine );
    }

    private ZenmevelQueuedClickDelegate queuedClickDelegate = null;
    /// <summary>
    /// Queues the click instead of running it, so it fires in DrawGUI after every window has
    /// rendered. Each overload discards any earlier pending delegate, so only the last click set
    /// before that point runs.
    /// </summary>
    public void SetClickDelegateToBeCalled( ZenmevelButtonClickDelegate Delegate, bool WasRightClick )
    {
        ClearQueuedDelegates();
        queuedClickDelegate = new ZenmevelQueuedButtonClickDelegate( Delegate, WasRightClick );
    }
    public void SetClickDelegateToBeCalled<T>( ZenmevelButtonSetItemClicked<T> Delegate, T Item, bool IsDoubleClick, bool IsRightClick )
    {
        ClearQueuedDelegates();
        queuedClickDelegate = new ZenmevelQueuedButtonSetItemClickDelegate<T>( Delegate, Item, IsDoubleClick, IsRightClick );
    }
    public void SetClickDelegateToBeCalled<T>( ZenmevelSingleSelectSelectionChangedDelegate<T> Delegate, T Item )
    {
        ClearQueuedDelegates();
        queuedClickDelegate = new ZenmevelQueuedSingleSelectItemClickDelegate<T>( Delegate, Item );
    }
    private void ClearQueuedDelegates()
    {
        queuedClickDelegate = null;
    }

    #region Utility Methods
    /// <summary>
    /// Total and remaining are set to the same value, so the fade starts at full alpha. A value of
    /// zero or less shows nothing, because Render needs both timers to be positive.
    /// </summary>
    public void StartCentralScreenMessage( string Message, float SecondsToShow )
    {
        CentralScreenMessage = Message;
        CentralScreenMessageTotalSeconds = CentralScreenMessageRemainingSeconds = SecondsToShow;
    }

    /// <summary>
    /// Block Mouse/Key input for Player if there is confirm popup or popup.
    /// </summary>
    public bool GetShouldBlockInteractionWithGame()
    {
        // Only the confirm popup and the general popup are considered. Other interrupt windows do
        // not block game interaction through this check.
        return ConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame ||
                    Popup.Instance.ShouldBeDrawnNextGUIFrame;
    }
    #endregion

    /// <summary>
    /// Skipped entirely during a cutscene, which also pauses the central message countdown.
    /// Otherwise every window, visible or not, gets UpdateNonSim.
    /// </summary>
    public void UpdateNonSim()
    {
        if ( Cutscene.CurrentScene != null )
            return; //doing full screen cutscene, so never draw GUI
        foreach ( AbstractZenmevelWindow Window in AllWindows )
        {
            Window.UpdateNonSim();
        }
        #region Central Screen Message
        if (CentralScreenMessageRemainingSeconds > 0f)
        {
            // Counts down by game delta time. On reaching zero all message state is reset, as
            // ClearCentralScreenMessage does.
            CentralScreenMessageRemainingSeconds -= Game.Instance.GameDeltaTime;
            if ( CentralScreenMessageRemainingSeconds <= 0 )
            {
                CentralScreenMessageRemainingSeconds = 0;
                CentralScreenMessageTotalSeconds = 0;
                CentralScreenMessage = "";
            }
        }
        #endregion
    }

    /// <summary>
    /// Default for InitialCharacter, meaning no character arrived with the event.
    /// </summary>
    public const char NoCharacterReceived = '\0';


}
