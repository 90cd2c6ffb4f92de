/// <summary>
/// Shown while a multi-stage process runs (game start-up) or while the game waits for its images
/// to load before drawing; it counts the images still loading.
/// </summary>
public class LoadingWindow : AbstractZenmevelWindow
{
    public static LoadingWindow Instance = new LoadingWindow();

    private ZenmevelLabel statusLabel = null;

    private LoadingWindow()
    {
        AllowsDragging = false;
        IsPopupAndShouldPreventOtherInput = true;
        ShouldDrawUnderlyingDarkness = true;
        DrawLayer = DrawLayer.GUI_MainPopupOnly;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
        statusLabel = AddLabel( 400, 40, Language.Current.GetValue( "Loading" ), BitmapFontType.SpaceExplorerBlackOutline, 14 );
        SetFromControls();
    }

    /// <summary>
    /// True while there is loading to show; the simulation holds back its updates meanwhile, even
    /// when a fading cross-chunk effect keeps the window itself hidden.
    /// </summary>
    public bool WouldBeShownIfNotBlocked
    {
        get
        {
            return Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None
                || Game.Instance.WaitUntilAllAssetsAreLoadedBeforeTryingToDraw;
        }
    }

    public override void PerformPreGUILogic()
    {
        bool shouldDraw = WouldBeShownIfNotBlocked && !Game.Instance.IsCrossChunkEffectExit;
        // The flag is written only when the decision changes.
        if ( shouldDraw != ShouldBeDrawnNextGUIFrame )
            ShouldBeDrawnNextGUIFrame = shouldDraw;
    }

    protected override bool SubclassPreRender()
    {
        int remainingItems = Game.Instance.RemainingItems;
        if ( remainingItems > 0 )
            statusLabel.SetText( Language.Current.GetValue( "Loading" ) + " (" + remainingItems + ")" );
        else
            statusLabel.SetText( Language.Current.GetValue( "Loading" ) );
        CenterWindow();
        return true;
    }
}
