/// <summary>
/// Shows the end-of-mission popup with a randomly chosen success or defeat message, a list of
/// result lines and a Close button. PerformPreGUILogic decides visibility each frame from an
/// ordered chain of game-state checks; whenever the window is hidden it forgets the last result
/// type and reruns ReinitializeForNewGame. SubclassPreShow picks a new message and ambient track
/// only when the mission end type differs from the one last shown, marks the window as open and
/// clears mission data. Close clears mission data again, stops the ambient track and may show a
/// hint popup.
/// </summary>
public class MissionResultWindow : AbstractZenmevelWindow
{
    public static MissionResultWindow Instance = new MissionResultWindow();
    private GameEndType LastGameEndType;

    private ZenmevelLabel resultLabel = null;
    private ZenmevelButtonTextlineSet resultList = null;
    private ZenmevelButton closeButton = null;

    /// <summary>
    /// False while a result is showing and has not been dismissed; in that state PerformPreGUILogic
    /// keeps the window visible past every later check.
    /// </summary>
    private bool hasBeenClosed = true;

    private MissionResultWindow()
    {
        IsPaletteStyleWindow = true;
        AllowsDragging = false;
        this.DrawLayer = DrawLayer.PreGUI_LowestWorldMapPopups;
        CanBeAutoClosed = false;

        ToolbarTextCharacterSize = 14;
        ToolbarTextFont = BitmapFontType.SpaceExplorerBlackOutline;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        ClearResultList();
        hasBeenClosed = true;
    }

    protected override void SubclassInit()
    {
        resultLabel = AddLabel(500, 200, "", BitmapFontType.SpaceExplorerBlackOutline, 14);
        resultLabel.CenterHorizontally = true;

        resultList = AddButtonTextlineSet(500, 420, null, null);
        resultList.CenterTextHorizontally = false;
        resultList.Style = Game.defPanelTextWhite;

        closeButton = AddButton(190, 26, Language.Current.GetValue("Close"), delegate (bool a) {
            hasBeenClosed = true;
            ExitCurrentMission();
            ShouldBeDrawnNextGUIFrame = false;
            if (Game.Instance.currentAmbientTrack != null)
            {
                Game.Instance.currentAmbientTrack.Destroy();
                Game.Instance.currentAmbientTrack = null;
            }
            // The final-battle hint is offered only when DaysLeft equals 49 and the player has not
            // opted out of it.
            if (World.Instance.DaysLeft == 49)
            {
                if (!World.Instance.GetEffectiveOptOut(OptOutType.FinalMissionHotTips)) Game.Instance.ShowOptOutPopup(Language.Current.GetValue("HotTips_Header_FinalBattle"), Language.Current.GetValue("HotTips_Body_FinalBattle"), OptOutType.FinalMissionHotTips);
            }
        });

        SetFromControls();
        CenterWindow();
        // Centers the Close button under the label: a label at x 100 with width 500 has its center
        // at 350, so a button 190 wide is placed at x 255.
        closeButton.childBounds.x = resultLabel.childBounds.x + resultLabel.childBounds.width / 2 - closeButton.childBounds.width / 2;
    }

    public void ClearResultList()
    {
        if (resultList != null)
        {
            resultList.ClearItems();
            resultList.ResetScrollPosition();
        }
    }

    public void AddResultListLine(string Text)
    {
        // Init runs if the list has not been built yet, so lines can be added before the window
        // first shows; the second check covers Init leaving it null.
        if (resultList == null) Init();
        if (resultList != null)
        {
            resultList.AddItem(new TextLine(Text, BitmapFontType.SpaceExplorerBlackOutline, 13f, ColorMath.White));
        }
    }

    public void ExitCurrentMission()
    {
        World.Instance.ClearAllMissionLevelData();
        World.Instance.DoCityMapCenterViewportOnHQ();

        Game.Instance.LocalPlayerAccount.HaveViewedExoCustomizationWindowSinceEndOfLastMission = false;
    }

    public override void PerformPreGUILogic()
    {
        // The first matching branch wins: game start and a detected campaign end hide even an
        // undismissed result, while an undismissed result overrides every check after it.
        if (Game.Instance.RunStatus == RunStatus.GameStart)
            ShouldBeDrawnNextGUIFrame = false;
        else if (World.Instance.DetectedCampaignEnd != GameEndType.None)
            ShouldBeDrawnNextGUIFrame = false;
        else if (!hasBeenClosed)
            ShouldBeDrawnNextGUIFrame = true;
        else if (ZenmevelGUIManager.Instance.GetHasOpenGameHUDSuppressingWindow())
            ShouldBeDrawnNextGUIFrame = false;
        else if (Game.Instance.LocalPlayerAccount == null)
            ShouldBeDrawnNextGUIFrame = false;
        else if (EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame)
            ShouldBeDrawnNextGUIFrame = false;
        else if (!Game.Instance.ShowGameHUD)
            ShouldBeDrawnNextGUIFrame = false;
        else if (!World.Instance.GetIsInMission())
            ShouldBeDrawnNextGUIFrame = false;
        else if (World.Instance.DetectedMissionEnd == GameEndType.None)
            ShouldBeDrawnNextGUIFrame = false;
        else if (Game.Instance.IsBlockingWindowShowing)
            ShouldBeDrawnNextGUIFrame = false;
        
        else
            ShouldBeDrawnNextGUIFrame = true;

        //for tracking that we should forget that we showed this for a session if, say, the window is not drawn
        if (!ShouldBeDrawnNextGUIFrame)
            LastGameEndType = GameEndType.None;
        // Every hidden frame also reruns ReinitializeForNewGame, the same reset ForceClose
        // performs.
        if (!ShouldBeDrawnNextGUIFrame)
        {
            ReinitializeForNewGame();
        }
    }

    protected override void SubclassPreShow()
    {
        base.SubclassPreShow();

        // Comparing with LastGameEndType keeps the message and music from being rolled again when
        // the window is shown again for the same result; hiding resets it to None, so the next
        // showing rolls anew.
        if (World.Instance.DetectedMissionEnd != LastGameEndType)
        {
            LastGameEndType = World.Instance.DetectedMissionEnd;
            if (World.Instance.DetectedMissionEnd == GameEndType.Win)
            {
                ToolbarText = Language.Current.GetValue("MissionResult_Success");
                // The roll builds one key for both the label and the track, e.g. a roll of 3 gives
                // Success_03.
                int success = Configuration.PermanentRandom.NextInclus(1, 8);
                resultLabel.SetText(Language.Current.GetValue("Success_0" + success));
                resultLabel.SetHeightToTextAndWordWrap();

                Game.Instance.PlayNewAmbientTrack("Success_0" + success);
            }
            else if (World.Instance.DetectedMissionEnd == GameEndType.Loss)
            {
                ToolbarText = Language.Current.GetValue("MissionResult_Defeat");
                // Defeat rolls from a smaller range, e.g. 2 gives Fail_02 for both the text and
                // the track.
                int fail = Configuration.PermanentRandom.NextInclus(1, 4);
                resultLabel.SetText(Language.Current.GetValue("Fail_0" + fail));
                resultLabel.SetHeightToTextAndWordWrap();

                Game.Instance.PlayNewAmbientTrack("Fail_0" + fail);
            }
        }

        // Marking the window open makes PerformPreGUILogic keep it visible until Close; mission
        // data is cleared as soon as the result appears, not only on Close.
        hasBeenClosed = false;
        ExitCurrentMission();
    }

    protected override bool SubclassPreRender()
    {
        // Stacks the controls every frame: the list starts 20 below the label's bottom and the
        // button sits 15 below the list, e.g. a label yMax of 220 puts the list at 240; the window
        // bounds are then refit and recentered.
        resultList.childBounds.y = resultLabel.childBounds.yMax + 20;
        closeButton.childBounds.y = resultList.childBounds.yMax + 15;

        SetFromControls();
        CenterWindow();

        return base.SubclassPreRender();
    }

    public void ForceClose()
    {
        // Resets the per-game state first, so the next showing starts with an empty list and no
        // remembered result.
        ReinitializeForNewGame();
        ShouldBeDrawnNextGUIFrame = false;
    }
}
