/*
 * Shows one shared modal message window with a caption, a word-wrapped body and an OK button, plus
 * a second button that also saves an opt-out when an opt-out category is given. Show does nothing
 * and returns false if that category is already opted out. Otherwise it closes any current
 * message, stores the caption, body and callback, and lays out the controls in SubclassPreShow. OK
 * marks the category opted out for this session, runs the optional callback, then closes unless
 * the callback set SuppressAutoCloseFromClick. Closing can then show one queued follow-up message
 * held in the NextToShowOnClose fields.
 */
using System.IO;

public class Popup : AbstractZenmevelWindow
{
    /// <summary>
    /// The constructor is private, so this is the only instance.
    /// </summary>
    public static Popup Instance = new Popup();
    private ZenmevelLabel label;
    private ZenmevelButton btnOK;
    private ZenmevelButton btnOKAndOptOut;
    /// <summary>
    /// A callback can set this to true to keep the popup open; HandleOKClick resets it to false
    /// before each callback runs.
    /// </summary>
    public bool SuppressAutoCloseFromClick;

    private string content = "";
    public bool ShouldApplyDoNotWorryConditions = false;
    private OptOutType OptOutType = OptOutType.None;
    private ZenmevelButtonClickDelegate OkClickedDelegate = null;

    /// <summary>
    /// An empty header means nothing is queued; only Close(true) reads these fields.
    /// </summary>
    public string NextToShowOnClose_Header = "";
    public string NextToShowOnClose_Body = "";
    public OptOutType NextToShowOnClose_OptOutType = OptOutType.None;
    

    private Popup()
    {
        this.IsPopupAndShouldPreventOtherInput = true;
        this.IsPaletteStyleWindow = true;
        this.IsInterruptWindow = true;
        this.ShouldDrawUnderlyingBox = true;
        this.AllowsKeyboardNavigation = true;
        this.DrawLayer = DrawLayer.GUI_MainPopupOnly;
        this.OverrideBackgroundStyle = Game.defPanelDark;
    }
    protected override void SubclassReinitializeForNewGame()
    {
        this.ToolbarText = "";
        this.content = "";
        this.ShouldBeDrawnNextGUIFrame = false;
        this.ShouldApplyDoNotWorryConditions = false;
        this.OptOutType = OptOutType.None;
    }
    protected override void SubclassInit()
    {
        // This starting layout is replaced in SubclassPreShow once the real content is known.
        label = this.AddLabel(20, 20, content);
        label.childBounds.y = 40f;
        btnOK = this.AddButton(200, 30, Language.Current.GetValue("OK"), this.HandleOKClick);
        btnOKAndOptOut = this.AddButton(100, 30, Language.Current.GetValue("OptOutAndOKButton"), this.HandleOKAndOptOutClick);
        // Sizes the button to its measured localized text plus 40 pixels of padding.
        btnOKAndOptOut.SetWidth(ZenmevelGUIManager.Instance.MeasureSpriteTextViaRenderer(Language.Current.GetValue("OptOutAndOKButton"),
            btnOKAndOptOut.FontType, btnOKAndOptOut.CharacterSize).Width + 40);

        this.SetFromControls();
        this.CenterWindow();
        this.KeyboardNavigationMap = GetKeyboardNavigationMap();
    }

    protected override void SubclassPreShow()
    {
        string textToUse = content;
        // Wraps the content in place at a width of 550; textToUse gets the line breaks and size
        // gives the label bounds.
        ZenmevelSize size = Game.Instance.renderer.MeasureAndWordWrapSpriteText(ref textToUse,
            550.0f, BitmapFontType.MirForParagraphs, 14);

        label.childBounds.x = 20f;
        label.childBounds.y = 20f;
        label.childBounds.width = size.Width;
        label.childBounds.height = size.Height;
        label.SetText(textToUse, BitmapFontType.MirForParagraphs, 14);

        btnOK.childBounds.y = label.childBounds.yMax + 10f;
        btnOK.childBounds.x = label.childBounds.x;

        btnOKAndOptOut.IsEnabled = btnOKAndOptOut.IsVisible = (this.OptOutType != OptOutType.None);
        if (btnOKAndOptOut.IsVisible)
        {
            // Centers both buttons as a pair: with a window width of 400, OK at 200 and opt-out at
            // 150, OK goes at (400-200-150-10)/2 = 20 and opt-out at 230.
            btnOK.childBounds.x = (this.Bounds.width - btnOK.childBounds.width - btnOKAndOptOut.childBounds.width - 10f) / 2;
            btnOKAndOptOut.childBounds.y = btnOK.childBounds.y;
            btnOKAndOptOut.childBounds.x = btnOK.childBounds.xMax + 10f;
        }
        else
            btnOK.childBounds.x = (this.Bounds.width - btnOK.childBounds.width) / 2;
        // Fits the window to its controls with 20 padding, then rebuilds navigation because the
        // opt-out button's visibility may have changed.
        this.SetFromControls(20, 20, true);
        this.KeyboardNavigationMap = GetKeyboardNavigationMap();
    }
    protected override bool SubclassPreRender()
    {
        CenterWindow();
        // Clears any focused textbox each frame so typing can't reach it while the popup is up.
        if (ZenmevelGUIManager.Instance.ActiveTextbox != null)
            ZenmevelGUIManager.Instance.ActiveTextbox = null;
        return base.SubclassPreRender();
    }
    
    public bool Show(string Caption, string Content, bool ApplyDoNotWorryConditions, OptOutType OptOutType)
    {
        return Show(Caption, Content, ApplyDoNotWorryConditions, OptOutType, (ZenmevelButtonClickDelegate)null, (string)null, false);
    }
    public bool Show(string Caption, string Content, bool ApplyDoNotWorryConditions, OptOutType OptOutType, ZenmevelButtonClickDelegate OkClickedDelegate)
    {
        return Show(Caption, Content, ApplyDoNotWorryConditions, OptOutType, OkClickedDelegate, (string)null, false);
    }
    public bool Show(string Caption, string Content, bool ApplyDoNotWorryConditions, OptOutType OptOutType, ZenmevelButtonClickDelegate OkClickedDelegate, string OkButtonText, bool OmitMouseSupport)
    {
        // Returning false tells callers the message was skipped because that category is opted
        // out.
        if (OptOutType != OptOutType.None && World.Instance.GetEffectiveOptOut(OptOutType)) return false;

        // Close(false) resets the previous message without showing the queued follow-up.
        this.Close(false);
        if (!this.HasInitialized)
            this.PreShow();
        this.ToolbarText = Caption;
        this.content = Content;
        this.OkClickedDelegate = OkClickedDelegate;
        ShouldBeDrawnNextGUIFrame = true;
        ShouldApplyDoNotWorryConditions = ApplyDoNotWorryConditions;
        this.OptOutType = OptOutType;
        this.btnOK.OmitMouseSupport = OmitMouseSupport;
        this.btnOKAndOptOut.OmitMouseSupport = OmitMouseSupport;
        if (OkButtonText == null)
            this.btnOK.SetText(Language.Current.GetValue("OK"));
        else
            this.btnOK.SetText(OkButtonText);

        // Lays out again so the new content and button text are measured.
        SubclassPreShow();
        return true;
    }
    
    public void Close(bool AllowNext)
    {
        // Clears caption, content, visibility and opt-out type; the stored callback is not cleared
        // here.
        this.ReinitializeForNewGame();

        if (Game.Instance.currentAmbientTrack != null)
        {
            Game.Instance.currentAmbientTrack.Destroy();
            Game.Instance.currentAmbientTrack = null;
        }

        // The queued message is shown first and cleared afterward; Show calls Close(false), so
        // this cannot chain further.
        if (AllowNext && NextToShowOnClose_Header != "")
        {
            this.Show(NextToShowOnClose_Header, NextToShowOnClose_Body, false, NextToShowOnClose_OptOutType);
            NextToShowOnClose_Header = "";
            NextToShowOnClose_Body = "";
            NextToShowOnClose_OptOutType = OptOutType.None;
        }
    }
    public void HandleOKClick(bool WasRightClick)
    {
        // This flag lasts only for the session; the saved setting is written only by
        // HandleOKAndOptOutClick.
        if (this.OptOutType != OptOutType.None)
            World.Instance.ThisSessionOptOutStatuses[(int)this.OptOutType] = true;
        SuppressAutoCloseFromClick = false;
        if (OkClickedDelegate != null)
            OkClickedDelegate(WasRightClick);
        // Close(true) lets a queued follow-up message appear.
        if (!SuppressAutoCloseFromClick)
            Popup.Instance.Close(true);
    }
    public void HandleOKAndOptOutClick(bool WasRightClick)
    {
        if (this.OptOutType == OptOutType.None)
            this.HandleOKClick(WasRightClick);
        else
        {
            // Saves to disk only when the flag actually changes.
            if (!Game.Instance.GameSettings.OptOutStatuses[(int)this.OptOutType])
            {
                Game.Instance.GameSettings.OptOutStatuses[(int)this.OptOutType] = true;
                Game.Instance.GameSettings.SaveToDisk();
            }
            this.HandleOKClick(WasRightClick);
        }
    }
    WindowKeyNavigationMap GetKeyboardNavigationMap()
    {
        WindowKeyNavigationMap WKNM = WindowKeyNavigationMap.Create();

        // OK sits at cell (0,0); the opt-out button is added at (1,0) only when visible.
        WKNM.AddControl(btnOK, 0, 0, 1, 1, true);

        if (btnOKAndOptOut.IsVisible)
            WKNM.AddControl(btnOKAndOptOut, 1, 0, 1, 1, false);

        return WKNM;
    }
    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        switch (Bind)
        {
            // Cancel acts like clicking the focused button, and falls back to plain OK when
            // nothing is focused. The key is reported as handled, and all other keys return false.
            case KeyBind.OpenMenuSlashCancel:
                AbstractZenmevelControl currCont = KeyboardNavigationMap.GetCurrentControl();
                if (currCont == null)
                    HandleOKClick(false);
                else
                    if (currCont == btnOKAndOptOut)
                        HandleOKAndOptOutClick(false);
                    else
                        HandleOKClick(false);
                return true;
        }
        return false;
    }
}
