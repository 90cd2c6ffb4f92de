/*
 * A modal confirmation dialog kept as one shared instance. Callers pass a header, text and click
 * callbacks to Show. If the given opt-out is in effect, Show fires the confirm callback at once;
 * otherwise it stores the text and callbacks, relabels the buttons and marks the window to draw.
 * SubclassPreShow then word-wraps the text, stacks the label and two or three buttons vertically,
 * and builds a keyboard map over the buttons. Mouse clicks and the confirm or cancel keys all end
 * in the click handlers, which run the stored callback and then hide the window.
 */
using UnityEngine;

public class ConfirmPopup : AbstractZenmevelWindow
{
    /// <summary>
    /// This is the only instance, since the constructor is private, so every caller shares this
    /// popup and whatever callbacks it currently holds.
    /// </summary>
    public static ConfirmPopup Instance = new ConfirmPopup();

    ZenmevelLabel label;
    ZenmevelButton btnConfirm;
    ZenmevelButton btnCancel;
    ZenmevelButton btnConfirmAndOptOut;

    /// <summary>
    /// Holds the text shown in the label; SubclassPreShow measures and wraps it on each layout, and
    /// Show overwrites it on every display.
    /// </summary>
    public string Content = "";

    /// <summary>
    /// None hides the third button and turns off all opt-out bookkeeping in the click handlers.
    /// </summary>
    private OptOutType OptOutType = OptOutType.None;

    private ZenmevelButtonClickDelegate ConfirmClickedDelegate = null;
    private ZenmevelButtonClickDelegate CancelClickedDelegate = null;

    /// <summary>
    /// Show fills this with every other window marked to draw at that moment, and it is cleared on
    /// a new game.
    /// </summary>
    private readonly System.Collections.Generic.List<AbstractZenmevelWindow> windowsVisibleOnLastShow = new System.Collections.Generic.List<AbstractZenmevelWindow>();

    private ConfirmPopup()
    {
        this.IsPopupAndShouldPreventOtherInput = true;
        IsPaletteStyleWindow = true;
        IsInterruptWindow = true;
        ShouldDrawUnderlyingBox = true;
        AllowsKeyboardNavigation = true;
        DrawLayer = DrawLayer.GUI_ConfirmPopups;

        OverrideBackgroundStyle = Game.defPanelDark;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        Content = "";
        windowsVisibleOnLastShow.Clear();
        OptOutType = OptOutType.None;
    }

    protected override void SubclassInit()
    {
        // The controls are created once here with initial text; Show later swaps the button
        // labels, and SubclassPreShow does the real layout.
        label = AddLabel(20, 20, Content);
        btnConfirm = AddButton(450, 26, Language.Current.GetValue("OK"), this.HandleConfirmClick);
        btnCancel = AddButton(450, 26, Language.Current.GetValue("Cancel"), this.HandleCancelClick);
        btnConfirmAndOptOut = AddButton(450, 26, Language.Current.GetValue("OptOutAndOKButton"), this.HandleConfirmAndOptOutClick);
        SetFromControls();
        CenterWindow();
    }

    protected override void SubclassPreShow()
    {
        string localContent = Content;

        // The ref argument is a local copy, so the wrapped text lands in localContent and Content
        // keeps its unwrapped form for the next measure; the 450 pixel width matches the 450 wide
        // buttons.
        ZenmevelSize titleSize = Game.Instance.renderer.MeasureAndWordWrapSpriteText(ref localContent, 450f, BitmapFontType.SpaceExplorerBlackOutline, 13f);
        label.childBounds.x = 20f;
        label.childBounds.y = 20f;
        label.childBounds.width = (float)titleSize.Width;
        label.childBounds.height = (float)titleSize.Height;
        label.SetText(localContent, BitmapFontType.SpaceExplorerBlackOutline, 13f);

        // The buttons stack below the label with 10 pixel gaps, in the order confirm, cancel,
        // opt-out; each x is provisional until the window width is known.
        btnConfirm.childBounds.y = label.childBounds.yMax + 10f;
        btnConfirm.childBounds.x = label.childBounds.x;
        btnCancel.childBounds.y = btnConfirm.childBounds.yMax + 10f;
        btnCancel.childBounds.x = btnConfirm.childBounds.x;
        
        // When OptOutType is None the opt-out button is both hidden and disabled, and its position
        // is left as it was.
        btnConfirmAndOptOut.IsEnabled = btnConfirmAndOptOut.IsVisible = OptOutType != OptOutType.None;
        if(btnConfirmAndOptOut.IsVisible)
        {
            btnConfirmAndOptOut.childBounds.y = btnCancel.childBounds.yMax + 10f;
            btnConfirmAndOptOut.childBounds.x = btnCancel.childBounds.x;
        }

        SetFromControls(20, 20, true);

        // Centering needs the Bounds.width set by SetFromControls just above; for example, a 490
        // wide window and a 450 wide button give x = (490 - 450) / 2 = 20.
        btnConfirm.childBounds.x = (Bounds.width - btnConfirm.childBounds.width) / 2;
        btnCancel.childBounds.x = (Bounds.width - btnCancel.childBounds.width) / 2;

        if (btnConfirmAndOptOut.IsVisible)
            btnConfirmAndOptOut.childBounds.x = (Bounds.width - btnConfirmAndOptOut.childBounds.width) / 2;

        // The map is rebuilt on each show because the opt-out button may enter or leave it.
        KeyboardNavigationMap = GetKeyboardNavigationMap();
    }
    
    protected override bool SubclassPreRender()
    {
        // The window is recentred before each render, not only once at init.
        CenterWindow();
        return base.SubclassPreRender();
    }

    /// <summary>
    /// Plain confirm dialog whose Cancel only closes it.
    /// </summary>
    public void Show(string Header, string Content,
                     ZenmevelButtonClickDelegate ConfirmClickedDelegate)
    {
        // A three-argument call binds here rather than to the next overload, because C# prefers
        // the candidate that needs no default argument filled in.
        this.Show(Header, Content, OptOutType.None, ConfirmClickedDelegate, null, null, null, false);
    }

    public void Show(string Header, string Content,
                     ZenmevelButtonClickDelegate ConfirmClickedDelegate,
                     ZenmevelButtonClickDelegate CancelClickedDelegate = null)
    {
        this.Show(Header, Content, OptOutType.None, ConfirmClickedDelegate, CancelClickedDelegate, null, null, false);
    }

    public void Show(string Header, string Content,
                     ZenmevelButtonClickDelegate ConfirmClickedDelegate,
                     ZenmevelButtonClickDelegate CancelClickedDelegate,
                     string CustomConfirmButtonContent,
                     string CustomCancelButtonContent)
    {
        this.Show(Header, Content, OptOutType.None, ConfirmClickedDelegate, CancelClickedDelegate, CustomConfirmButtonContent, CustomCancelButtonContent, false);
    }

    public void Show(string Header, string Content,
                     OptOutType OptOutType,
                     ZenmevelButtonClickDelegate ConfirmClickedDelegate,
                     ZenmevelButtonClickDelegate CancelClickedDelegate,
                     string CustomConfirmButtonContent,
                     string CustomCancelButtonContent,
                     bool OmitMouseSupport)
    {
        // A Show while the popup is already up is ignored, so the first caller's text and
        // callbacks stay in place.
        if (this.ShouldBeDrawnNextGUIFrame)
            return;
        ToolbarText = Header;
        if (!HasInitialized)
            PreShow();

        // When the opt-out is in effect the dialog is skipped entirely: the confirm callback runs
        // at once with WasRightClick false, and cancel is never called on this path.
        if (OptOutType != OptOutType.None && World.Instance.GetEffectiveOptOut(OptOutType))
        {
            if (ConfirmClickedDelegate != null)
                ConfirmClickedDelegate(false);
        }
        else
        {
            windowsVisibleOnLastShow.Clear();
            foreach (AbstractZenmevelWindow window in ZenmevelGUIManager.Instance.AllWindows)
                if (window.ShouldBeDrawnNextGUIFrame && window != this)
                    windowsVisibleOnLastShow.Add(window);

            this.Content = Content;
            this.ConfirmClickedDelegate = ConfirmClickedDelegate;
            this.CancelClickedDelegate = CancelClickedDelegate;
            // A null custom label restores the localized default, so labels from a previous call
            // do not carry over.
            if (CustomConfirmButtonContent == null)
                btnConfirm.SetText(Language.Current.GetValue("OK"));
            else
                btnConfirm.SetText(CustomConfirmButtonContent);
            if (CustomCancelButtonContent == null)
                btnCancel.SetText(Language.Current.GetValue("Cancel"));
            else
                btnCancel.SetText(CustomCancelButtonContent);
            btnConfirm.OmitMouseSupport = OmitMouseSupport;
            btnCancel.OmitMouseSupport = OmitMouseSupport;
            btnConfirmAndOptOut.OmitMouseSupport = OmitMouseSupport;
            // Content and OptOutType must be stored before SubclassPreShow runs, because it reads
            // both to lay out the label and the opt-out button.
            this.ShouldBeDrawnNextGUIFrame = true;
            this.OptOutType = OptOutType;
            if (HasInitialized)
                SubclassPreShow();
        }
    }

    public void HandleConfirmAndOptOutClick(bool WasRightClick)
    {
        if(OptOutType == OptOutType.None)
        {
            HandleConfirmClick(WasRightClick);
        }
        else
        {
            // The persistent opt-out is written and saved only when it changes, so repeated clicks
            // do not rewrite the settings file.
            if(!Game.Instance.GameSettings.OptOutStatuses[(int)OptOutType])
            {
                Game.Instance.GameSettings.OptOutStatuses[(int)OptOutType] = true;
                Game.Instance.GameSettings.SaveToDisk();
            }
            HandleConfirmClick(WasRightClick);
        }
    }

    public void HandleConfirmClick(bool WasRightClick)
    {
        // Any confirm of an opt-out dialog sets the session-only flag for that type, including a
        // plain OK. This happens before the visibility check, so it applies even when the popup is
        // already closed.
        if(OptOutType != OptOutType.None)
            World.Instance.ThisSessionOptOutStatuses[(int)OptOutType] = true;
            
        // This guards against a second click or key after the popup has closed. The callback runs
        // before hiding, so inside the callback the popup is still marked to draw.
        if (!ShouldBeDrawnNextGUIFrame)
            return;
        if (ConfirmClickedDelegate != null)
            ConfirmClickedDelegate(WasRightClick);
        ShouldBeDrawnNextGUIFrame = false;
    }
    public void HandleCancelClick(bool WasRightClick)
    {
        if (!ShouldBeDrawnNextGUIFrame)
            return;
        if (CancelClickedDelegate != null)
            CancelClickedDelegate(WasRightClick);
        ShouldBeDrawnNextGUIFrame = false;
    }

    private WindowKeyNavigationMap GetKeyboardNavigationMap()
    {
        WindowKeyNavigationMap map = WindowKeyNavigationMap.Create();
        // The map is one column: confirm in row 0, cancel in row 1 as the default cursor, and
        // opt-out in row 2 only when it is shown.
        map.AddControl(btnConfirm, 0, 0, 1, 1, false);
        map.AddControl(btnCancel, 0, 1, 1, 1, true);
        if(btnConfirmAndOptOut.IsVisible)
            map.AddControl(btnConfirmAndOptOut, 0, 2, 1, 1, false);
        return map;
    }

    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        switch (Bind)
        {
            case KeyBind.Ingame_ConfirmOrAction2_UKB1:
                {
                    AbstractZenmevelControl currentControl = KeyboardNavigationMap.GetCurrentControl();
                    // With no current control the confirm key acts as OK; any control other than
                    // confirm or opt-out is treated as cancel.
                    if (currentControl == null)
                        HandleConfirmClick(false);
                    else
                    {
                        if (currentControl == btnConfirm)
                            HandleConfirmClick(false);
                        else if (currentControl == btnConfirmAndOptOut)
                            HandleConfirmAndOptOutClick(false);
                        else
                            HandleCancelClick(false);
                    }
                    return true;
                }
            case KeyBind.OpenMenuSlashCancel:
                HandleCancelClick(false);
                return true;
        }
        // Key binds not handled above return false.
        return false;
    }


}
