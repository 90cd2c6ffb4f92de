/*
 * Runs the in-game pause menu as a singleton window with two pages: the outer menu and an exit
 * submenu. Each page owns a list of controls. SubclassInit builds them once, and SetMenuDisplay
 * shows one page while hiding the other and rebuilds keyboard navigation. Each frame,
 * SubclassPreRender closes the window when the game state forbids it. It also adjusts which
 * buttons appear for ironman and in-mission states, stacks the visible buttons vertically and
 * sizes the window to fit. It then refreshes the status text that SubclassCustomRender draws in
 * the screen's bottom-right corner. Quitting goes through HandleQuit, which shuts down networking
 * and queues a quit ability.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// THIS IS THE ESCAPE MENU THAT APPEARS WHEN YOU PRESS ESCAPE
/// </summary>
public class EscapeMenu : AbstractZenmevelWindow
{
    /// <summary>
    /// Length is a count marker, not a page. It sizes MenuDisplayControls and bounds the loops over
    /// pages.
    /// </summary>
    public enum EscapeMenuDisplay
    {
        OuterMenu,
        ExitMenu,

        Length,
    }

    public const int WindowPaddingHorizontal = 24;

    /// <summary>
    /// The page currently shown. SubclassPreRender and GetKeyboardNavigationMap read it to choose
    /// which control list to use.
    /// </summary>
    private EscapeMenuDisplay menuDisplay = EscapeMenuDisplay.OuterMenu;

    private ZenmevelButton btnBackToOuter = null;
    private ZenmevelButton btnManagePlayers = null;
    private ZenmevelButton btnAbandonMission = null;
    /// <summary>
    /// Neither this nor btnManagePlayers is assigned in this class.
    /// </summary>
    private ZenmevelButton btnToggleMultiplayer = null;
    private ZenmevelButton btnSave = null;
    private ZenmevelButton btnLoad = null;
    private ZenmevelButton btnExit = null;

    /// <summary>
    /// One control list per page. A control may sit in more than one list, as btnBackToOuter could
    /// if more pages are added.
    /// </summary>
    private List<AbstractZenmevelControl>[] MenuDisplayControls = new List<AbstractZenmevelControl>[(int)EscapeMenuDisplay.Length];
    /// <summary>
    /// Reused every frame to hold the visible controls of the current page, so layout does not
    /// allocate a new list.
    /// </summary>
    private List<AbstractZenmevelControl> workingButtons = new List<AbstractZenmevelControl>();

    #region statuses

    /// <summary>
    /// Cached status text and its measured size. The size is measured again only when the text
    /// changes.
    /// </summary>
    private string gameStatusString = "";
    private ZenmevelSize gameStatusSize = ZenmevelSize.ZeroZeroInstance;
 
    private string listeningStatusString = "";
    private ZenmevelSize listeningStatusSize = ZenmevelSize.ZeroZeroInstance;
 
    #endregion

    /// <summary>
    /// Single shared instance. The private constructor stops any other instance from being created.
    /// </summary>
    public static EscapeMenu Instance = new EscapeMenu();

    private EscapeMenu()
    {
        this.AllowsDragging = false;
        this.IsWindowBackgroundDrawn = true;
    }

    protected override void SubclassReinitializeForNewGame() { }

    /// <summary>
    /// Hides every control on every page first and only then shows the chosen page. That way a
    /// control shared between pages ends up visible. The keyboard map is then rebuilt to match the
    /// new page.
    /// </summary>
    public void SetMenuDisplay(EscapeMenuDisplay MenuDisplay)
    {
        menuDisplay = MenuDisplay;

        //reset the opacity to full
        FadeInAmount = 1f;

        List<AbstractZenmevelControl> type;

        for (int i = 0; i < MenuDisplayControls.Length; i++)
        {
            type = MenuDisplayControls[i];
            for (int j = 0; j < type.Count; j++ )
                type[j].IsVisible = false;
        }

        type = MenuDisplayControls[(int)MenuDisplay];
        for (int i = 0; i < type.Count; i++)
            type[i].IsVisible = true;

        SetKeyboardNavigationMap();
    }

    /// <summary>
    /// Focus starts at column 0, row 0, which is the first button of the page.
    /// </summary>
    private void SetKeyboardNavigationMap()
    {
        KeyboardNavigationMap = GetKeyboardNavigationMap();
        KeyboardNavigationMap.SetColumnManually(0);
        KeyboardNavigationMap.SetRowManually(0);
    }

    /// <summary>
    /// Creates the lists for each page before any button is added. The order in which buttons are
    /// added sets their vertical order and their keyboard rows.
    /// </summary>
    protected override void SubclassInit()
    {
        for (int i = 0; i < MenuDisplayControls.Length; i++)
            MenuDisplayControls[i] = new List<AbstractZenmevelControl>();

        int buttonWidth = 240;
        int buttonHeight = 40;

        #region OuterMenu
        MenuDisplayControls[(int)EscapeMenuDisplay.OuterMenu].Add(
            btnSave = AddButton(buttonWidth, buttonHeight, 
                Language.Current.GetValue("EscapeMen_SaveGame"), BitmapFontType.SpaceExplorerBlackOutline,
                (wasMouse) => 
                { 
                    // In ironman the save is written straight to the autosave name, and
                    // SubclassPreRender relabels this button as save-and-quit. Otherwise the save
                    // window opens.
                    if (World.Instance.IsIronman)
                        SaveGameWindow.Instance.DoSave(World.Instance.AutosaveName, false, true);
                    else
                        SaveGameWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
                }));


        MenuDisplayControls[(int)EscapeMenuDisplay.OuterMenu].Add(
            btnLoad = AddButton(buttonWidth, buttonHeight, 
                Language.Current.GetValue("MainMen_btnLoadSavegame"), BitmapFontType.SpaceExplorerBlackOutline,
                (wasMouse) => 
                {  
                    LoadGameMenu.Instance.ShouldBeDrawnNextGUIFrame = true; 
                }));

        MenuDisplayControls[(int)EscapeMenuDisplay.OuterMenu].Add(
            btnAbandonMission = AddButton(buttonWidth, buttonHeight,
                Language.Current.GetValue("btnAbandonMission"), BitmapFontType.SpaceExplorerBlackOutline,
                (wasMouse) =>
                {
                    // Hides the menu first, so that the confirm popup or the mission exit appears
                    // on its own.
                    ShouldBeDrawnNextGUIFrame = false;

                    bool hasExosWithMissionIncarnationStillPending = false;
                    // Pods are checked only when no exos are on the map. A pod with a mission
                    // incarnation still pending counts as if the mission had already ended.
                    if (World.Instance.AllExosOnMap.Count == 0)
                    {
                        for (int i = 0; i < World.Instance.AllExoPods.Count; i++)
                        {
                            if (World.Instance.AllExoPods[i].CurrentMissionIncarnationNotOnTheMap != null)
                            {
                                hasExosWithMissionIncarnationStillPending = true;
                                break;
                            }
                        }
                    }

                    // While the mission is still running, abandoning is confirmed and then queued
                    // as a DeclareMissionDefeat ability. Once an end has been detected, or an exo
                    // is pending, the mission is exited directly.
                    if (World.Instance.DetectedMissionEnd == GameEndType.None && World.Instance.DetectedCampaignEnd == GameEndType.None && !hasExosWithMissionIncarnationStillPending)
                    {
                        ConfirmPopup.Instance.Show(Language.Current.GetValue("AbandonMission_ConfirmHeader"),
                            Language.Current.GetValue("AbandonMission_ConfirmBody"),
							(fromMouse) =>
							{
								Game.Instance.QueueAbilityUse(QueuedAbilityUse.Create(AbilityType.DeclareMissionDefeat));
							},
							null);
                    }
                    else
                        MissionResultWindow.Instance.ExitCurrentMission();
                }));

        MenuDisplayControls[(int)EscapeMenuDisplay.OuterMenu].Add(
            AddButton(buttonWidth, buttonHeight, Language.Current.GetValue("MainMen_btnSetting"),
                (wasMouse) => 
                {
                    ShouldBeDrawnNextGUIFrame = false;
                    SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
                }));

        MenuDisplayControls[(int)EscapeMenuDisplay.OuterMenu].Add(
            AddButton(buttonWidth, buttonHeight, Language.Current.GetValue("MainMen_btnAchievements"),
                (wasMouse) =>
                {
                    ShouldBeDrawnNextGUIFrame = false;
                    AchievementsWindow.Instance.Show(AchievementsWindow.AchievementsWindowTab.Achievements);
                }));

        MenuDisplayControls[(int)EscapeMenuDisplay.OuterMenu].Add(
            btnExit = AddButton(buttonWidth, buttonHeight, 
                Language.Current.GetValue("EscapeMen_btnExit"),
                (wasMouse) => 
                {
                    // Switches to the exit submenu without closing the window.
                    SetMenuDisplay(EscapeMenuDisplay.ExitMenu);
                }));

        MenuDisplayControls[(int)EscapeMenuDisplay.OuterMenu].Add(
            AddButton(buttonWidth, buttonHeight, Language.Current.GetValue("EscapeMen_btnBackToGame"), 
                (wasMouse) => 
                {
                    ShouldBeDrawnNextGUIFrame = false;
                }));
        #endregion

        #region exit menu
        MenuDisplayControls[(int)EscapeMenuDisplay.ExitMenu].Add(
            AddButton(buttonWidth, buttonHeight,Language.Current.GetValue("EscapeMen_System_Quit"),
                (wasMouse) => 
                {
                    // Asks whether the player saved. The first callback quits to the menu. The
                    // second opens the save window and closes this menu.
                    ConfirmPopup.Instance.Show(Language.Current.GetValue("ExitDidYouSave_Header"),
                        Language.Current.GetValue("ExitDidYouSave_Text"),
                        (fromMouse) =>
                        {
                            HandleQuit(false);
                        },
                        (fromMouse) =>
                        {
                            SaveGameWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
                            //we need to exit
                            Instance.ShouldBeDrawnNextGUIFrame = false;
                        },
                        Language.Current.GetValue("ExitDidYouSave_Yes"),
                        Language.Current.GetValue("ExitDidYouSave_No"));
                }));

        MenuDisplayControls[(int)EscapeMenuDisplay.ExitMenu].Add(
            AddButton(buttonWidth, buttonHeight, Language.Current.GetValue("EscapeMen_System_ExitToOS"),
                (wasMouse) => 
                {
                    ConfirmPopup.Instance.Show(Language.Current.GetValue("ExitDidYouSave_Header"),
                        Language.Current.GetValue("ExitDidYouSave_Text"),
                        (fromMouse) =>
                        {
                            HandleQuit(true);
                        },
                        (fromMouse) =>
                        {
                            SaveGameWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
                            //we need to exit
                            Instance.ShouldBeDrawnNextGUIFrame = false;
                        },
                        Language.Current.GetValue("ExitDidYouSave_Yes"),
                        Language.Current.GetValue("ExitDidYouSave_No"));
                }));
        #endregion


        // Added to every page except OuterMenu, because the loop starts at index 1, so it appears
        // only in submenus.
        btnBackToOuter = AddButton(buttonWidth, buttonHeight, 
            Language.Current.GetValue("EscapeMen_btnBackToEscapeMenu"),
            (wasMouse) => SetMenuDisplay(EscapeMenuDisplay.OuterMenu));

        for (int i = 1; i < (int)EscapeMenuDisplay.Length; i++)
        {
            MenuDisplayControls[i].Add(btnBackToOuter);
        }

        // Sets the first page shown and builds the first keyboard map.
        SetMenuDisplay(EscapeMenuDisplay.OuterMenu);
    }

    /// <summary>
    /// Closes the menu before drawing if the game stopped or a multi-stage process began while it
    /// was open.
    /// </summary>
    public override void PerformPreGUILogic()
    {
        if (GetShouldNotShow())
            ShouldBeDrawnNextGUIFrame = false;
    }
    /// <summary>
    /// True when the game is not running or a multi-stage process is in progress. Show,
    /// SubclassPreShow, SubclassPreRender and PerformPreGUILogic all defer to this check.
    /// </summary>
    private static bool GetShouldNotShow()
    {
        bool rez = (Game.Instance.RunStatus == RunStatus.NotRunning ||
            Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None);
        return rez;
    }

    /// <summary>
    /// Runs before the window appears. It stops the ambient track, resets to the outer page so the
    /// exit submenu is never reopened by accident, and saves the local profile to disk.
    /// </summary>
    protected override void SubclassPreShow()
    {
        //if we are not in a state where this can be shown, cancel
        if (GetShouldNotShow())
            return;

        //kill any currently playing ambient track, if there was one
        if (Game.Instance.currentAmbientTrack != null)
        {
            Game.Instance.currentAmbientTrack.Destroy();
            Game.Instance.currentAmbientTrack = null;
        }

        SetMenuDisplay(EscapeMenuDisplay.OuterMenu);
        Game.Instance.CurrentLocalPlayerProfile.SaveToDisk();
    }

    /// <summary>
    /// Runs every frame while the window is open. It sets visibility, lays out the buttons, places
    /// the window and refreshes the status text, then defers to the base class.
    /// </summary>
    protected override bool SubclassPreRender()
    {
        //if we are not in a state where this can be shown, cancel.
        if (GetShouldNotShow())
            return false;
        else
        {
            List<AbstractZenmevelControl> currentControls = MenuDisplayControls[(int)menuDisplay];

            // Exit and Load are hidden in ironman. In ironman the Save button takes over as
            // save-and-quit.
            btnExit.IsEnabled = btnExit.IsVisible = currentControls.Contains(btnExit) && !World.Instance.IsIronman;
            btnLoad.IsEnabled = btnLoad.IsVisible = currentControls.Contains(btnLoad) && !World.Instance.IsIronman;
            btnSave.SetText(World.Instance.IsIronman ? Language.Current.GetValue("EscapeMen_SaveAndQuit") : Language.Current.GetValue("EscapeMen_SaveGame"));

            //manage players and multiplayer are disabled for now, pending a reworking of how that will work
            //set visibility
            if (btnToggleMultiplayer != null && btnManagePlayers != null)
            {
                btnManagePlayers.IsEnabled = btnManagePlayers.IsVisible = 
                    World.Instance.IsMultiplayer && currentControls.Contains(btnManagePlayers) && (Game.Instance.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost);
                   btnToggleMultiplayer.IsEnabled = btnToggleMultiplayer.IsVisible = currentControls.Contains(btnToggleMultiplayer) && (Game.Instance.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost);

                   if (btnToggleMultiplayer.IsVisible)
                       if (World.Instance.IsMultiplayer)
                           btnToggleMultiplayer.SetText(string.Format(Language.Current.GetValue("btnToggleMultiplayer_On"), Game.Instance.GameSettings.NetworkPort));
                       else
                           btnToggleMultiplayer.SetText(Language.Current.GetValue("btnToggleMultiplayer_Off"));
            }

            // Shown only during a mission, and only on the outer page.
            btnAbandonMission.IsEnabled = btnAbandonMission.IsVisible =
                World.Instance.GetIsInMission() && currentControls.Contains(btnAbandonMission);

            #region calculate visible buttons and width
            workingButtons.Clear();
            for (int i = 0; i < currentControls.Count; i++)
            {
                if (currentControls[i].IsVisible)
                    workingButtons.Add(currentControls[i]);
            }
            #endregion

            // The last visible button sets the window width and the X offset. With 240-wide
            // buttons, X = 100 - 240 = -140, which is clamped to 30.
            AbstractZenmevelControl lastButton = workingButtons[workingButtons.Count - 1];
            int ButtonX = 100;
            ButtonX -= Mathf.CeilToInt(lastButton.childBounds.width);
            if (ButtonX < 30)
                ButtonX = 30;

            float ButtonY = 0f;

            // Stacks the buttons from the top with a 4-pixel gap. Seven 40-pixel buttons leave
            // ButtonY at 7 * 44 = 308, which becomes the window height.
            for (int i = 0; i < workingButtons.Count; i++)
            {
                AlignButton(workingButtons[i], 0f, ref ButtonY);
            }

            SetWidth(Mathf.CeilToInt(lastButton.childBounds.width));
            SetHeight(Mathf.CeilToInt(ButtonY));

            //Position
            SetX(ButtonX);
            // Centers the window vertically using the current window box height.
            SetY(Mathf.RoundToInt(((float)Game.Instance.ActualHeight - windowBoxBounds.height) / 2f));
            
            //refresh some statuses
            if (!LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame)
            {
                // Always empty here. It fills the third placeholder of the GameStatus format.
                string extraStatusString_Admins = "";

                string newGameStatusString = string.Format(Language.Current.GetValue("GameStatus"),
                    World.Instance.Difficulty == null ? "???" : World.Instance.Difficulty.Name,
                    Game.Instance.CurrentLocalPlayerProfile.ProfileName,
                    extraStatusString_Admins,
                    Configuration.ToMinutesString((int)World.Instance.WorldSecondActuallyPlayed),
                    World.Instance.TotalScore);

                // Width 0 means the text has never been measured, so the first frame always
                // measures it even if the text matches the cached value.
                if (gameStatusSize.Width == 0 || newGameStatusString != gameStatusString)
                {
                    gameStatusString = newGameStatusString;
                    gameStatusSize = Game.Instance.renderer.MeasureSpriteText(gameStatusString, BitmapFontType.SpaceExplorerBlackOutline, 13f);
                }

                string newListeningStatusString;
                // The listening line is shown only to a host in a multiplayer world. Otherwise it
                // is empty and skipped when drawn.
                if (Game.Instance.ProcessMode != ProcessMode.SinglePlayerOrMultiplayerHost || !World.Instance.IsMultiplayer)
                {
                    newListeningStatusString = "";
                }
                else
                {
                    if (NetworkServerWrapper.Instance.IsServerRunning)
                        newListeningStatusString = string.Format(Language.Current.GetValue("ServerListeningStatus_Listening"), Game.Instance.GameSettings.NetworkPort);
                    else
                        newListeningStatusString = string.Format(Language.Current.GetValue("ServerListeningStatus_NotListening"), Game.Instance.GameSettings.NetworkPort);
                }

                if (listeningStatusSize.Width == 0 || newListeningStatusString != listeningStatusString)
                {
                    listeningStatusString = newListeningStatusString;
                    listeningStatusSize = Game.Instance.renderer.MeasureSpriteText(listeningStatusString, BitmapFontType.SpaceExplorerBlackOutline, 13f);
                }
            }

            return base.SubclassPreRender();
        }
    }

    /// <summary>
    /// Draws one panel in the bottom-right corner with the game status and, when present, the
    /// listening status below it. The panel is as wide as the wider line. For lines of 300x16 and
    /// 200x16 the panel is 300 by 16+4+16 = 36, placed 10 pixels in from the right and bottom
    /// edges.
    /// </summary>
    protected override void SubclassCustomRender(UnityRenderer R)
    {
        //draw the info in the bottom right
        if (!LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame)
        {
            int width = gameStatusSize.Width;
            int height = gameStatusSize.Height;
            if (listeningStatusString != "")
            {
                if (listeningStatusSize.Width > width)
                    width = listeningStatusSize.Width;
                //4 for spacing between
                height += 4 + listeningStatusSize.Height;
            }

            int x = Game.Instance.ActualWidth - width - 10; //10 for padding
            int y = Game.Instance.ActualHeight - height - 10; //10 for padding

            Game.Instance.renderer.Draw9PartSprite(Game.defPanelTextWhite, x, y, width, height,
                true, DrawIn.ScreenUnits,
                NonWindowFadeDisplayTypeData.Fade(NonWindowFadeDisplayType.EscapeMenuPlayerStats, ColorMath.White),
                DrawLayer.PreGUI_Popups);
            

            Game.Instance.renderer.DrawSpriteText(gameStatusString, x, y, 13f,
                    NonWindowFadeDisplayTypeData.Fade(NonWindowFadeDisplayType.EscapeMenuPlayerStats, ColorMath.White),
                    BitmapFontType.SpaceExplorerBlackOutline, SpriteText.Alignment_Type.Right,
                    DrawIn.ScreenUnits, DrawLayer.PreGUI_Popups);


            if (listeningStatusString != "")
                Game.Instance.renderer.DrawSpriteText(listeningStatusString, x, y + 4 + gameStatusSize.Height, 13f,
                        NonWindowFadeDisplayTypeData.Fade(NonWindowFadeDisplayType.EscapeMenuPlayerStats, ColorMath.White),
                        BitmapFontType.SpaceExplorerBlackOutline, SpriteText.Alignment_Type.Right,
                        DrawIn.ScreenUnits, DrawLayer.PreGUI_Popups);
            
        }
    }

    /// <summary>
    /// Moves the button to the given position, then advances the running Y by the button's height
    /// plus a 4-pixel gap for the next button.
    /// </summary>
    private static void AlignButton(AbstractZenmevelControl ButtonToBeAligned, float ButtonX, ref float ButtonY)
    {
        ButtonToBeAligned.childBounds.x = ButtonX;
        ButtonToBeAligned.childBounds.y = ButtonY;
        ButtonY += (ButtonToBeAligned.childBounds.height + 4f);
    }

    /// <summary>
    /// Shuts down the network client and server before queuing the quit ability. Queued uses are
    /// cancelled before the quit is added, so the cancel does not remove the quit itself.
    /// </summary>
    private static void HandleQuit(bool ExitToOS)
    {
        NetworkClientWrapper.Instance.ShutDown(ExitToOS);
        NetworkServerWrapper.Instance.ShutDown(ExitToOS);
        QueuedAbilityUse ability = QueuedAbilityUse.Create(ExitToOS ? AbilityType.QuitGameAndExitToOS : AbilityType.QuitGame);
        Game.Instance.CancelAllQueuedAbilityUses();
        Game.Instance.QueueAbilityUse(ability);
    }

    /// <summary>
    /// Puts each button of the current page in column 0. Its row is its index in the page list, and
    /// hidden buttons are included.
    /// </summary>
    private WindowKeyNavigationMap GetKeyboardNavigationMap()
    {
        WindowKeyNavigationMap rez = WindowKeyNavigationMap.Create();

        List<AbstractZenmevelControl> controls = MenuDisplayControls[(int)menuDisplay];

        for (int i = 0; i < controls.Count; i++)
        {
            if (controls[i] is ZenmevelButton)
                rez.AddControl(controls[i], 0, i, 1, 1, false);
        }

        return rez;
    }

    /// <summary>
    /// The cancel key goes back when the Back button is active, which happens only in a submenu, by
    /// routing a confirm press to it. On the outer page the cancel key closes the menu. It reports
    /// the key as unhandled only before SubclassInit has created the Back button.
    /// </summary>
    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        switch (Bind)
        {
            case KeyBind.OpenMenuSlashCancel:
                if (btnBackToOuter != null)
                {
                    if (btnBackToOuter.IsEnabled && btnBackToOuter.IsVisible)
                        ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = btnBackToOuter;
                    else
                        ShouldBeDrawnNextGUIFrame = false;

                    return true;
                }

                return false;
            default:
                return false;
        }
    }

    /// <summary>
    /// shows the escape menu, if it can currently be shown
    /// </summary>
    public void Show()
    {
        if (GetShouldNotShow())
            return;

        ShouldBeDrawnNextGUIFrame = true;
    }
}
