/*
 * Shows one line of hover text in a small darkened panel. It is placed beside a button or label
 * set as the alignment target; otherwise it goes above the city bottom bar or at the bottom left.
 * ShowDataFor rebuilds the content and places the window, SubclassPreRender places it again every
 * frame, and SubclassPostRender clears the draw request. The tooltip therefore stays up only while
 * ShowDataFor keeps being called each frame.
 */
using UnityEngine;

/// <summary>
/// Extra small window. No frills, no titles, etc. Solely for hovering over a label and getting a notice.
/// </summary>
public class SmallTextTooltip : AbstractZenmevelWindow
{
    public static SmallTextTooltip Instance = new SmallTextTooltip();

    public const float STARTING_FADE_IN_AMOUNT = 1.0f;
    public const int MAIN_WIDTH = 650;
    public const int EXTENDED_WIDTH = 700;
    public const float WAIT_TIME = 0.0f;
    private ZenmevelLabel parentTextLabel;
    public string ParentString = "";
    public ZenmevelLabel LabelToAlignTo = null;
    public ZenmevelButton ButtonToAlignTo = null;
    public AnchorLocation ButtonAnchorType = AnchorLocation.Center;
    /// <summary>
    /// Passive window in the special tooltip layer: it neither receives mouse input nor consumes
    /// clicks inside it.
    /// </summary>
    private SmallTextTooltip() : base()
    {
        this.IsPaletteStyleWindow = true;
        this.AllowsDragging = false;
        this.DrawLayer = DrawLayer.GUI_TooltipSpecial;
        this.CanBeAutoClosed = false;
        this.OverrideBackgroundStyle = Game.defPanelTextDarker;

        this.ToolbarTextCharacterSize = 14;
        this.ToolbarTextFont = BitmapFontType.SpaceExplorerBlackOutline;

        this.ShouldConsumeMouseClicksWithinThemBeforeGameDoes = false;
        this.CanReceiveMouseInput = false;

        this.FadeInSpeed = 3;
        this.OverrideBackgroundStyle = Game.defPanelTextDarker;
    }
    /// <summary>
    /// Drops the text and both alignment targets and restores the starting fade-in amount for a new
    /// game.
    /// </summary>
    protected override void SubclassReinitializeForNewGame()
    {
        this.ParentString = "";
        ButtonToAlignTo = null;
        LabelToAlignTo = null;
        this.FadeInAmount = STARTING_FADE_IN_AMOUNT;
    }
    protected override void SubclassInit()
    {
    }
    /// <summary>
    /// Clears both alignment targets, so placement uses the bottom-bar or bottom-left branch unless
    /// a target is assigned afterwards, which SubclassPreRender then picks up.
    /// </summary>
    public void ShowDataFor(string ParentString)
    {
        this.LabelToAlignTo = null;
        this.ButtonToAlignTo = null;
        this.ShowDataFor(ParentString, AnchorLocation.DownRight);
    }
    private void ShowDataFor(string ParentString, AnchorLocation ButtonAnchorType)
    {
        // No tooltip while the HUD is hidden, while the ShowDetailedTextTooltips binding reports
        // an input source, or while the mouse is outside the game window; these returns leave the
        // earlier draw request as it was.
        if ( !Game.Instance.ShowGameHUD || ( Game.Instance.ActiveKeyBinds[(int)KeyBind.ShowDetailedTextTooltips] != InputSource.None) )
            return;
        if ( !ZenmevelMouseInput.Instance.InsideGameWindow ) return;
        this.ShouldBeDrawnNextGUIFrame = true;
        // Empty text cancels the draw request that was just set.
        if (ParentString == "")
        {
            ShouldBeDrawnNextGUIFrame = false;
            return;
        }
        this.ParentString = ParentString;
        this.ButtonAnchorType = ButtonAnchorType;

        // Content is cleared and a fresh autosized label added on each call, so the window's size
        // follows the new text before placement.
        this.ClearAndResetWindowContent();

        this.parentTextLabel = this.AddAutosizedOneLineLabel(26, this.ParentString, BitmapFontType.SpaceExplorerBlackOutline, 15);
        

        this.SetFromControls();
        this.DoWindowPlacement();
    }
    /// <summary>
    /// The tooltip sits 12 pixels (6 + 6) from its target: DownRight under a button ending at x
    /// 100, y 40 puts the window at (112, 52). Up leaves the position unchanged. Afterwards, a
    /// window past the right or bottom screen edge is pulled back to 6 pixels inside it.
    /// </summary>
    public void DoWindowPlacement()
    {
        if (ButtonToAlignTo != null)
        {
            switch (ButtonAnchorType)
            {
                case AnchorLocation.Down:
                    this.SetX(Mathf.RoundToInt(ButtonToAlignTo.lastAdjustedScreenBounds.x));
                    this.SetY(Mathf.RoundToInt(ButtonToAlignTo.lastAdjustedScreenBounds.yMax + 6f + 6f));
                    break;
                case AnchorLocation.Right:
                    this.SetX(Mathf.RoundToInt(ButtonToAlignTo.lastAdjustedScreenBounds.xMax + 6f + 6f));
                    this.SetY(Mathf.RoundToInt(ButtonToAlignTo.lastAdjustedScreenBounds.y));
                    break;
                case AnchorLocation.DownRight:
                    this.SetX(Mathf.RoundToInt(ButtonToAlignTo.lastAdjustedScreenBounds.xMax + 6f + 6f));
                    this.SetY(Mathf.RoundToInt(ButtonToAlignTo.lastAdjustedScreenBounds.yMax + 6f + 6f));
                    break;
                case AnchorLocation.Up:
                    break;
            }
            if ( this.windowBoxBounds.xMax > Game.Instance.ActualWidth ) this.SetX( Game.Instance.ActualWidth - Mathf.RoundToInt(this.windowBoxBounds.width) - 6);
            if ( this.windowBoxBounds.yMax > Game.Instance.ActualHeight ) this.SetY( Game.Instance.ActualHeight - Mathf.RoundToInt(this.windowBoxBounds.height) - 6);
        }
        else if (LabelToAlignTo != null)
        {
            switch (ButtonAnchorType)
            {
                case AnchorLocation.Down:
                    this.SetX(Mathf.RoundToInt(LabelToAlignTo.lastAdjustedScreenBounds.x));
                    this.SetY(Mathf.RoundToInt(LabelToAlignTo.lastAdjustedScreenBounds.yMax + 6f + 6f));
                    break;
                case AnchorLocation.Right:
                    this.SetX(Mathf.RoundToInt(LabelToAlignTo.lastAdjustedScreenBounds.xMax + 6f + 6f));
                    this.SetY(Mathf.RoundToInt(LabelToAlignTo.lastAdjustedScreenBounds.y));
                    break;
                case AnchorLocation.DownRight:
                    this.SetX(Mathf.RoundToInt(LabelToAlignTo.lastAdjustedScreenBounds.xMax + 6f + 6f));
                    this.SetY(Mathf.RoundToInt(LabelToAlignTo.lastAdjustedScreenBounds.yMax + 6f + 6f));
                    break;
                case AnchorLocation.Up:
                    break;
            }
            if (this.windowBoxBounds.xMax > Game.Instance.ActualWidth) this.SetX(Game.Instance.ActualWidth - Mathf.RoundToInt(this.windowBoxBounds.width) - 6);
            if (this.windowBoxBounds.yMax > Game.Instance.ActualHeight) this.SetY(Game.Instance.ActualHeight - Mathf.RoundToInt(this.windowBoxBounds.height) - 6);
        }
        else
        {
            // With no target, the tooltip sits 20 pixels above the city bottom bar when that bar
            // is showing. Otherwise it goes to the bottom left, 10 pixels right of the mission
            // sidebar.
            if (CityBottomBarWindow.Instance.ShouldBeDrawnNextGUIFrame)
            {
                this.SetX(Mathf.RoundToInt(CityBottomBarWindow.Instance.Bounds.x));
                this.SetY(Mathf.RoundToInt(CityBottomBarWindow.Instance.Bounds.y - this.Bounds.height - 20f));
            }
            else
            {
                this.CenterBottomLeftWindow(10 + Mathf.RoundToInt(MissionSidebarWindow.Instance.Bounds.xMax), 10);
            }
        }
    }
    protected override bool SubclassPreRender()
    {
        this.SetFromControls();
        this.DoWindowPlacement();
        return true;
    }
    public override void SubclassUpdateNonSim(bool ShouldBeDrawnNextGUIFrame)
    {

    }
    protected override void SubclassPostRender()
    {
        //clear out the request now that we aren't drawing anymore
        ShouldBeDrawnNextGUIFrame = false;
    }
    private static readonly ZenmevelCharacterDoubleBuffer entityMissionEffectsBuffer = new ZenmevelCharacterDoubleBuffer();
    
}
