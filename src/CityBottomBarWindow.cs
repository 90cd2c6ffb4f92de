/*
 * Shows a bar near the bottom of the city map with the days left, the manufacturing level and the
 * credits. Each value gets a 48-unit icon label and a text label, and both carry the same tooltip.
 * SubclassInit builds the single row once and loads the icons. PerformPreGUILogic decides each
 * frame whether the bar is drawn. SubclassPreRender rewrites the three texts from World.Instance,
 * then refits the window and places it 20 units from the bottom, so the text labels stay empty
 * until the first render.
 */
using UnityEngine;

public class CityBottomBarWindow : AbstractZenmevelWindow
{
    /// <summary>
    /// Eagerly created singleton; the private constructor keeps other code from creating a second
    /// bar.
    /// </summary>
    public static CityBottomBarWindow Instance = new CityBottomBarWindow();

    /// <summary>
    /// The text labels are kept as fields because SubclassPreRender rewrites them every frame; the
    /// icon labels stay local to SubclassInit because nothing changes them after setup.
    /// </summary>
    private ZenmevelLabel lblDaysLeftText;
    private ZenmevelLabel lblManufacturingLevelText;
    private ZenmevelLabel lblCreditsText;

    /// <summary>
    /// These stay null until SubclassInit loads them.
    /// </summary>
    public IGameImage imgDaysLeft = null;
    public IGameImage imgManufacturingLevel = null;
    public IGameImage imgCredits = null;

    private CityBottomBarWindow()
    {
        IsPaletteStyleWindow = true;
        AllowsDragging = false; //force it to the bottom of the screen
        DrawLayer = DrawLayer.PreGUI_LowestWorldMapPopups;
        CanBeAutoClosed = false;
        OverrideBackgroundStyle = Game.defPanelTextWhite;
        ToolbarTextCharacterSize = 14f;
        ToolbarTextFont = BitmapFontType.SpaceExplorerBlackOutline;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
        //we don't want to do this more than once; if it's ever opened then closed, then it'll be redundant
        //because the daysleft won't be something that resets
        if ( this.lblDaysLeftText != null )
            return;

        imgDaysLeft = Game.Instance.LoadImage(@"Misc/DaysLeft", 48, CompressionType.None, TextureWrapMode.Clamp, true);

        imgManufacturingLevel = Game.Instance.LoadImage(@"Misc/ManufacturingLevel", 48, CompressionType.None, TextureWrapMode.Clamp, true);

        imgCredits = Game.Instance.LoadImage(@"Misc/Credits", 48, CompressionType.None, TextureWrapMode.Clamp, true);

        // All six labels sit in one row, as an icon then its text for days, manufacturing and
        // credits; the text widths are 200, 180 and 140.
        BeginRow();

        var lblDaysLeftImage = AddLabel(48, 48, "");
        lblDaysLeftImage.Image = imgDaysLeft;
        // The icon and its text label each register the same tooltip key, so hovering either one
        // shows the same line.
        lblDaysLeftImage.SetMouseoverDelegate(delegate () {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue( "DaysLeft_Tooltip" ), TooltipLinePriorityType.Normal);
        });
        lblDaysLeftText = AddLabel(200, 48, "", BitmapFontType.SpaceExplorerBlackOutline, 13f);
        lblDaysLeftText.CenterVertically = true;
        lblDaysLeftText.SetMouseoverDelegate(delegate () {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue( "DaysLeft_Tooltip" ), TooltipLinePriorityType.Normal);
        });

        var lblManufacturingLevelImage = AddLabel(48, 48, "");
        lblManufacturingLevelImage.Image = imgManufacturingLevel;
        lblManufacturingLevelImage.SetMouseoverDelegate(delegate () {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue( "Manufacturing_Tooltip" ), TooltipLinePriorityType.Normal);
        });
        lblManufacturingLevelText = AddLabel(180, 48, "", BitmapFontType.SpaceExplorerBlackOutline, 13f);
        lblManufacturingLevelText.CenterVertically = true;
        lblManufacturingLevelText.SetMouseoverDelegate(delegate () {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue( "Manufacturing_Tooltip" ), TooltipLinePriorityType.Normal);
        });
    
        var lblCreditsImageImage = AddLabel(48, 48, "");
        lblCreditsImageImage.Image = imgCredits;
        lblCreditsImageImage.SetMouseoverDelegate(delegate () {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue( "Credits_Tooltip" ), TooltipLinePriorityType.Normal);
        });
        lblCreditsText = AddLabel(140, 48, "", BitmapFontType.SpaceExplorerBlackOutline, 13f);
        lblCreditsText.CenterVertically = true;
        lblCreditsText.SetMouseoverDelegate(delegate () {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue( "Credits_Tooltip" ), TooltipLinePriorityType.Normal);
        });

        EndRow();

        // The window is sized to its controls before CenterBottomWindow runs, so the centering
        // uses the final width.
        SetFromControls();
        CenterBottomWindow(20);
    }

    public override void PerformPreGUILogic()
    {
        // The first matching condition hides the bar: game start, a HUD-suppressing window, no
        // local account, the escape menu, a hidden HUD, the city map not drawn, or a blocking
        // window. Only when none applies is the bar drawn.
        if ( Game.Instance.RunStatus == RunStatus.GameStart )
            this.ShouldBeDrawnNextGUIFrame = false;
        else if ( ZenmevelGUIManager.Instance.GetHasOpenGameHUDSuppressingWindow() )
            this.ShouldBeDrawnNextGUIFrame = false;
        else if ( Game.Instance.LocalPlayerAccount == null )
            this.ShouldBeDrawnNextGUIFrame = false;
        else if ( EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame )
            this.ShouldBeDrawnNextGUIFrame = false;
        else if ( !Game.Instance.ShowGameHUD )
            this.ShouldBeDrawnNextGUIFrame = false;
        else if ( !Game.ShouldDrawCityMap)
            this.ShouldBeDrawnNextGUIFrame = false;
        else if ( Game.Instance.IsBlockingWindowShowing )
            this.ShouldBeDrawnNextGUIFrame = false;
        else
            this.ShouldBeDrawnNextGUIFrame = true;
        
        // This runs on every frame the bar is hidden. The subclass reset hook above is empty, and
        // the early return in SubclassInit keeps the row from being built twice.
        if ( !this.ShouldBeDrawnNextGUIFrame )
            this.ReinitializeForNewGame();
    }

    protected override bool SubclassPreRender()
    {
        // Each localized format string receives its value as the first argument.
        lblDaysLeftText.SetText(string.Format(Language.Current.GetValue( "DaysLeft" ), World.Instance.DaysLeft ));
        lblManufacturingLevelText.SetText(string.Format(Language.Current.GetValue( "Manufacturing" ), World.Instance.ManufacturingLevel ));
        // Credits are preformatted with group separators; for example 1234567 becomes "1,234,567",
        // and 0 becomes "0".
        lblCreditsText.SetText(string.Format(Language.Current.GetValue( "Credits" ), World.Instance.Credits.ToString("#,##0" ) ));

        // The window is refitted and re-centered every frame so its placement follows any change
        // in its controls.
        this.SetFromControls(0, 0, true );
        CenterBottomWindow(20);

        return base.SubclassPreRender();
    }
}
