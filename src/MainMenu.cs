/*
 * The game's main menu, kept as a single shared window. SubclassInit creates the button rows once,
 * SubclassPreRender refreshes the profile, update and quick-load buttons each frame, and
 * PerformPreGUILogic decides whether the menu is visible at all. A new game runs through
 * DoStartNewWorldPopup into StartGameButton_HandleClick, which clears the old game, configures
 * World.Instance and starts the world. A saved game runs through LoadGame, LoadGameInner and
 * DoActualStartWorldWithPlayerAccount, which pick a player account and start the loaded world.
 * While the menu is drawn, a cached credits list scrolls upward below the buttons, driven by
 * storyScrollProgress.
 */
using System;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// The game's main menu
/// </summary>
public class MainMenu : AbstractZenmevelWindow
{
    /// <summary>
    /// The only instance, since the constructor is private.
    /// </summary>
    public static MainMenu Instance = new MainMenu();

    /// <summary>
    /// These buttons are kept as fields because SubclassPreRender changes their text and visibility
    /// every frame.
    /// </summary>
    private ZenmevelButton btnUpdates = null;
    private ZenmevelButton btnQuickLoad = null;
    private ZenmevelButton btnProfile = null;

    private MainMenu()
    {
        AllowsDragging = false;
        IsWindowBackgroundDrawn = true;
        ShouldDrawUnderlyingBox = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    /// <summary>
    /// Resets the fade to fully shown. It assigns the fullscreen mode only when it differs from the
    /// setting, so repeated calls leave the screen alone.
    /// </summary>
    public void SetMenuDisplay()
    {
        FadeInAmount = 1f;
        if ( UnityEngine.Screen.fullScreen != Game.Instance.GameSettings.IsFullscreen )
            UnityEngine.Screen.fullScreen = Game.Instance.GameSettings.IsFullscreen;
    }

    protected override void SubclassInit()
    {
        // Rows hold two buttons of 240 each. fullWidth, 480, lets the profile and quit buttons
        // span a whole row.
        int buttonWidth = 240;
        int smallButtonHeight = 40;
        int fullWidth = buttonWidth + buttonWidth;



        this.BeginRow();
        btnUpdates = this.AddButton(buttonWidth, 60f, Language.Current.GetValue("MainMen_btnUpdates"), BitmapFontType.SpaceExplorerBlackOutline, delegate (bool j)
        {
            UpdaterLaunchWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
        });
        this.EndRow();

        this.BeginRow();
        // Starts with empty text. SubclassPreRender later fills in the last save name, or hides
        // the button when that save file is missing.
        btnQuickLoad = this.AddButton(buttonWidth, smallButtonHeight, "",
            BitmapFontType.SpaceExplorerBlackOutline,
            delegate ( bool j ) {
                LoadGame( Game.Instance.GameSettings.LastSavegame );
            } );
        this.AddButton(buttonWidth, smallButtonHeight, Language.Current.GetValue("MainMen_btnStartNewGame"), BitmapFontType.SpaceExplorerBlackOutline, delegate (bool j)
        {
            // The first new game shows the comic instead of the popup. The comic window is told to
            // open the start-game menu when it closes. The viewed flag is saved at once, so later
            // clicks go straight to DoStartNewWorldPopup.
            if ( Game.Instance.GameSettings.HasViewedComic )
                DoStartNewWorldPopup();
            else
            {
                ComicWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
                ComicWindow.Instance.ShouldGoToStartGameMenuOnClose = true;
                Game.Instance.GameSettings.HasViewedComic = true;
                Game.Instance.GameSettings.SaveToDisk();
            }
        });
        this.EndRow();
        this.BeginRow();
        this.AddButton(buttonWidth, smallButtonHeight, Language.Current.GetValue("MainMen_btnSetting"), BitmapFontType.SpaceExplorerBlackOutline, delegate (bool j)
        {
            this.ShouldBeDrawnNextGUIFrame = false;
            SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        });
        this.AddButton(buttonWidth, smallButtonHeight, Language.Current.GetValue("MainMen_btnLoadSavegame"), BitmapFontType.SpaceExplorerBlackOutline, delegate (bool j)
        {
            LoadGameMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        });
        this.EndRow();
        this.BeginRow();
        this.AddButton(buttonWidth, smallButtonHeight, Language.Current.GetValue("MainMen_btnWhatsNew"), BitmapFontType.SpaceExplorerBlackOutline, delegate (bool j)
        {
            System.Diagnostics.Process.Start( "http://releasenotes.example/mediawiki/index.php?title=Bionic_Dues_Alpha_Release_Notes" );
        });
        this.AddButton(buttonWidth, smallButtonHeight, Language.Current.GetValue("MainMen_btnAchievements"), BitmapFontType.SpaceExplorerBlackOutline, delegate (bool j)
        {
            AchievementsWindow.Instance.Show(AchievementsWindow.AchievementsWindowTab.Achievements);
        });
        this.EndRow();
        // Text and stats overlay are filled in each frame by SubclassPreRender.
        btnProfile = this.AddButton(fullWidth, 60f, "", BitmapFontType.SpaceExplorerBlackOutline, delegate (bool j)
        {
            ProfileStatisticsWindow.Instance.Show();
        });
        //I want this button to be visually attached to the previous one, so I don't do a new row after this one:
        this.AddButton(fullWidth, 30f, Language.Current.GetValue( "MainMen_btnQuit" ), BitmapFontType.SpaceExplorerBlackOutline, delegate (bool j)
        {
            Game.Instance.ForceClose();
        });
        SetMenuDisplay();


        // Font sizes are set after creation, on the buttons whose text SubclassPreRender replaces.
        this.btnUpdates.CharacterSize = 10.5f;

        this.btnQuickLoad.CharacterSize = 12;
        this.btnQuickLoad.OverlayCharacterSize = 10.5f;
    }


    public void DoStartNewWorldPopup()
    {
        // The popup's callback forwards every chosen option to StartGameButton_HandleClick and
        // returns true.
        StartNewWorldPopup.Instance.Show( delegate ( CityMapType MapType, GeneralDifficulty GeneralDifficulty, CommanderType CommanderType, GameEntityType FirstExoType, GameEntityType SecondExoType, GameEntityType ThirdExoType, GameEntityType FourthExoType, bool IsMultiplayer, bool IsIronman )
        {
            StartGameButton_HandleClick( MapType, GeneralDifficulty, CommanderType, FirstExoType, SecondExoType, ThirdExoType, FourthExoType, IsMultiplayer, IsIronman );
            return true;
        }, null );
    }

    /// <summary>
    /// Order matters here. The previous game is cleared before any World field is set. Difficulty
    /// and commander are looked up by casting the enum to an index, so each enum value must match
    /// its position in the lookup table.
    /// </summary>
    public void StartGameButton_HandleClick( CityMapType MapType, GeneralDifficulty GeneralDifficulty, CommanderType CommanderType, GameEntityType FirstExoType, GameEntityType SecondExoType, GameEntityType ThirdExoType, GameEntityType FourthExoType, bool IsMultiplayer, bool IsIronman )
    {
        Game.Instance.ClearAllTraceOfExistingGame();
        World.Instance.UniqueGameIdentifier = Guid.NewGuid().ToString();

        World.Instance.CityMapType = MapType;
        // Each new game gets a fresh GUID as its identifier and a map seed drawn from
        // PermanentRandom.
        World.Instance.MapRandomSeed = Configuration.PermanentRandom.Next();

        World.Instance.Difficulty = GeneralDifficultyData.Lookup[(int)GeneralDifficulty];
        World.Instance.CommanderData = CommanderTypeData.Lookup[(int)CommanderType];
        World.Instance.ManufacturingLevel = World.Instance.Difficulty.StartingManufacturingLevel;

        // Unit stats are adjusted to the chosen difficulty before GenerateNewGameCity runs further
        // down.
        GameEntityTypeData.UpdateUnitStatsForDifficulty(World.Instance.Difficulty);

        World.Instance.IsMultiplayer = IsMultiplayer;
        World.Instance.IsIronman = IsIronman;
        if ( World.Instance.IsIronman )
        {
            // Probes Save/Ironman_1.save, Save/Ironman_2.save and so on, and takes the first name
            // whose file is missing as the autosave name. For example, if _1 and _2 exist, the
            // name becomes Ironman_3. Any exception is swallowed, which leaves AutosaveName as it
            // was.
            try
            {
                //We need to get a unique file name here
                string saveDir = Configuration.CurrentDirectory + "Save/";
                string iterativePart = "Ironman_";
                bool foundUnique = false;
                for ( int i = 1; !foundUnique; i++ )
                {
                    string attempt = iterativePart + i;
                    string fullPath = saveDir + attempt + ".save";
                    if ( !System.IO.File.Exists( fullPath ) )
                    {
                        World.Instance.AutosaveName = attempt;
                        foundUnique = true;
                    }
                }
            }
            catch
            {
            }
        }

        // The run status becomes Running before the account and the city are created.
        Game.Instance.SetRunStatus( RunStatus.Running );

        // The new game always gets a brand-new account named after the current profile.
        PlayerAccount playerAccount = PlayerAccount.CreateBrandNew( Game.Instance.CurrentLocalPlayerProfile.ProfileName );
        Game.Instance.SetLocalPlayerAccount( playerAccount );

        World.Instance.GenerateNewGameCity( World.Instance.CityMapType, FirstExoType, SecondExoType, ThirdExoType, FourthExoType );
        World.Instance.SelectLastMissionBots();

        //Don't show an image until we know what maps will be included
        Game.Instance.WaitUntilAllAssetsAreLoadedBeforeTryingToDraw = true;


        // Marks the start of this play session.
        World.Instance.StartedPlayingAt = DateTime.Now;

        // Runs after IsMultiplayer is set above, so the listening decision sees the chosen mode.
        World.Instance.CheckForStartOrStopServerListening();

        // Called last, once every World field above has been set.
        World.Instance.HandleLocalWorldStart();
    }

    /// <summary>
    /// Builds the path as CurrentDirectory + "Save/" + name + ".save" and checks only whether that
    /// file exists. For example, "Ironman_3" maps to Save/Ironman_3.save.
    /// </summary>
    public bool GetDoesSavegameExist( string Savename )
    {
         string saveDir = Configuration.CurrentDirectory + "Save/";
         string fullPath = saveDir + Savename + ".save";
         if ( !System.IO.File.Exists( fullPath ) )
            return false;
        return true;
    }

    /// <summary>
    /// Shows an error popup with the full expected path when the file is missing. Otherwise it
    /// loads with transitions turned on.
    /// </summary>
    public void LoadGame( string Savename )
    {
        if ( !GetDoesSavegameExist( Savename ) )
        {
            Game.Instance.ShowInternalPopup( Language.Current.GetValue( "ErrorCouldNotLoadWorld" ),
                Language.Current.GetValue( "ErrorCouldNotLoadWorldDetails" ) +
                Configuration.CurrentDirectory + "Save/" + Savename + ".save" );
        }
        else
            LoadGameInner( Savename, true );
    }

    public void LoadGameInner( string Savename, bool DoTransitions )
    {
        // Clears effects queued before the load so they do not carry into the loaded world.
        Game.Instance.QueuedCrossChunkEffects.Clear();
        if ( !World.Instance.LoadWorldFromDisk( Savename ) )
        {
            if ( !Popup.Instance.ShouldBeDrawnNextGUIFrame ) //the "unzip failed" and "this world can't open in this version" messages can pop up
            {
                Game.Instance.ShowInternalPopup( Language.Current.GetValue( "ErrorCouldNotLoadWorld" ),
                                                Language.Current.GetValue( "ErrorCouldNotLoadWorldDetails" ) +
                                                Configuration.CurrentDirectory + "Save/" + Savename + ".save" );
            }
        }
        else
        {

            // The settings are written only when the last-save name changes, so reloading the same
            // save does not rewrite the settings file.
            if ( Game.Instance.GameSettings.LastSavegame != Savename )
            {
                Game.Instance.GameSettings.LastSavegame = Savename;
                Game.Instance.GameSettings.SaveToDisk();
            }


            World.Instance.StartedPlayingAt = DateTime.Now;

            // Looks for the account matching the current profile name. If none matches, it falls
            // back to the world's first account. The result stays null only when the world has no
            // accounts.
            PlayerAccount playerAccount = World.Instance.FindPlayerAccountByCustomerIDAndUsername( Game.Instance.CurrentLocalPlayerProfile.ProfileName );
            if ( playerAccount == null && World.Instance.AllPlayerAccounts.Count > 0 )
                playerAccount = World.Instance.AllPlayerAccounts[0];
            if (playerAccount == null)
            {
                // Joins the world's usernames with ", " for the not-found popup, which shows them
                // together with the profile name.
                StringBuilder sb = new StringBuilder();
                for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++)
                {
                    if ( sb.Length > 0 )
                        sb.Append(", ");
                    sb.Append( World.Instance.AllPlayerAccounts[i].Username );
                }
                Game.Instance.ShowPopup( Language.Current.GetValue( "UsernameNotFoundHeader" ),
                                        String.Format( Language.Current.GetValue( "UsernameNotFoundBody" ), Game.Instance.CurrentLocalPlayerProfile.ProfileName, sb.ToString() ) );
                if ( Game.Instance.QueuedCrossChunkEffects.Count > 0 )
                    Game.Instance.QueuedCrossChunkEffects.Clear(); //Don't let this carry onward if we're just going to vanish this save anyway
            }
            else
                DoActualStartWorldWithPlayerAccount( DoTransitions, playerAccount );
        }
    }



    /// <summary>
    /// Pass null to create a new player account.
    /// </summary>
    static bool DoActualStartWorldWithPlayerAccount( bool DoTransitions, PlayerAccount playerAccount )
    {
        // Sets Running first. A null account is replaced by a brand-new one for the current
        // profile before it becomes the local account.
        Game.Instance.SetRunStatus( RunStatus.Running );

        if ( playerAccount == null )
        {
            playerAccount = PlayerAccount.CreateBrandNew( Game.Instance.CurrentLocalPlayerProfile.ProfileName );
            Game.Instance.SetLocalPlayerAccount( playerAccount );
        }
        else
        {
            Game.Instance.SetLocalPlayerAccount( playerAccount );
        }
        if ( Game.Instance.QueuedCrossChunkEffects.Count > 0 )
            Game.Instance.QueuedCrossChunkEffects.Clear(); //Don't let this carry onward if we're just going to vanish this save anyway

        if ( Game.Instance.LocalPlayerAccount != null )
        {
            //We arrived presumably via a save load from the main menu, so queue up the log messages about that as
            //having occurred in the prior session if needed, and clear out prior messages.
            QueuedAbilityUse maaw = QueuedAbilityUse.Create( AbilityType.PlayExitCrossChunkEffectFromMainMenu );
            // Cancelling first leaves the main-menu exit effect as the only queued ability use.
            Game.Instance.CancelAllQueuedAbilityUses();
            Game.Instance.QueueAbilityUse( maaw );
        }

        World.Instance.CheckForStartOrStopServerListening();

        // Makes sure the local account has an exo before the world starts.
        World.Instance.AssignFirstAvailableExoToPlayerIfHasNone( Game.Instance.LocalPlayerAccount );

        // Hides every window, including this menu, before the world takes over the screen.
        ZenmevelGUIManager.Instance.HideAllWindows();
        World.Instance.HandleLocalWorldStart();

        // LoadGame always passes true here, so a normal load waits for assets before drawing.
        if ( DoTransitions )
            Game.Instance.WaitUntilAllAssetsAreLoadedBeforeTryingToDraw = true;
        return true;
    }

    /// <summary>
    /// The menu is eligible only while the run status is Menu, no multi-stage process is running,
    /// nothing is loading, the loading window is not showing and init has started. Even then, any
    /// other visible window that impacts other windows hides it. Hiding resets the scroll, so the
    /// credits start again from the bottom next time. The flag is written only when it changes.
    /// </summary>
    public override void PerformPreGUILogic()
    {
        bool hideMain = !( Game.Instance.RunStatus == RunStatus.Menu &&
                        Game.Instance.CurrentMultiStageProcess == MultiStageProcessType.None &&
                        Game.Instance.LoadingItems <= 0 &&
                        !LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame ) ||
                        !Game.Instance.HasStartedInit;

        bool shouldDraw = ShouldBeDrawnNextGUIFrame;
        if ( hideMain )
        {
            storyScrollProgress = 0;
            shouldDraw = false;
        }
        else
        {
            shouldDraw = true;
            foreach ( AbstractZenmevelWindow window in ZenmevelGUIManager.Instance.AllWindows )
            {
                if (window == this)
                    continue;
                if ( window.ShouldBeDrawnNextGUIFrame && !window.DoesNotImpactOtherWindows )
                {
                    shouldDraw = false;
                    break;
                }
            }
        }
        if ( shouldDraw != ShouldBeDrawnNextGUIFrame )
            ShouldBeDrawnNextGUIFrame = shouldDraw;
    }

    /// <summary>
    /// Credits lines are 20 units apart, so at 10 units per second a new line appears every 2
    /// seconds.
    /// </summary>
    private const float storyScrollProgressStepPerSecond = 10f;
    float storyScrollProgress = 0;

    protected override void SubclassPreShow()
    {
    }

    /// <summary>
    /// Holds the measured size of the localized status text. It is measured again only while the
    /// size is still zero or the text has changed.
    /// </summary>
    string betaStatusString = "";
    ZenmevelSize betaStatusSize = ZenmevelSize.ZeroZeroInstance;

    /// <summary>
    /// Remembers which save name was last checked on disk, so the file is probed only when the name
    /// changes and not on every frame.
    /// </summary>
    string lastSavegameChecked = "";
    bool lastSavegameExisted = false;
    protected override bool SubclassPreRender()
    {
        // With no profile loaded, the profile window opens instead, and the profile button keeps
        // its old text.
        if ( Game.Instance.CurrentLocalPlayerProfile == null )
            LoadProfileWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
        else
        {
            btnProfile.SetText( String.Format( Language.Current.GetValue( "ProfileName" ), Game.Instance.CurrentLocalPlayerProfile.ProfileName ) );
            // The overlay shows games played, won and lost, and the top score with thousands
            // separators, for example 12345 as "12,345".
            btnProfile.SetOverlayText( String.Format( Language.Current.GetValue( "ProfileStats" ),
                Game.Instance.CurrentLocalPlayerProfile.UniqueGameIdentifiersPlayed.Count,
                Game.Instance.CurrentLocalPlayerProfile.UniqueGameIdentifiersWon.Count,
                Game.Instance.CurrentLocalPlayerProfile.UniqueGameIdentifiersLost.Count,
                Game.Instance.CurrentLocalPlayerProfile.TopScore.ToString( "#,##0" ) ) );
            // The negative offset lifts the name and the positive offset lowers the stats, so the
            // two lines stack inside the 60-high button.
            btnProfile.TextOffset.Y = -24;
            btnProfile.OverlayTextOffset.Y = 10;
        }

        // The updates button shows only when official or beta updates exist and none has been
        // downloaded yet. With 2 official and 1 beta update, the second line reads 2, the official
        // label, three spaces, then 1 and the beta label. The tooltip delegate is assigned again
        // on every frame.
        if ( Game.Instance.OfficialUpdates.Count > 0 || Game.Instance.BetaUpdates.Count > 0 )
        {
            if ( Game.Instance.DownloadedUpdates.Count == 0 )
            {
                this.btnUpdates.IsVisible = true;
                btnUpdates.SetText( Language.FoundUpdates + "\n" +
                        ( Game.Instance.OfficialUpdates.Count > 0 ? Game.Instance.OfficialUpdates.Count + " " + Language.Official + "   " : "" ) +
                        ( Game.Instance.BetaUpdates.Count > 0 ? Game.Instance.BetaUpdates.Count + " " + Language.Beta : "" ) );
                this.btnUpdates.SetMouseoverDelegate( delegate ()
                {
                    ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "UpdatesExplanation" ), TooltipLinePriorityType.Normal );
                } );
            }
            else
            {
                this.btnUpdates.IsVisible = false;
            }
        }
        else
        {
            this.btnUpdates.IsVisible = false;
        }

        // An empty last-save name hides quick-load without touching the disk.
        if ( Game.Instance.GameSettings.LastSavegame == "" )
            lastSavegameExisted = false;
        else if ( lastSavegameChecked != Game.Instance.GameSettings.LastSavegame )
        {
            lastSavegameChecked = Game.Instance.GameSettings.LastSavegame;
            lastSavegameExisted = GetDoesSavegameExist( Game.Instance.GameSettings.LastSavegame );
        }
        if ( lastSavegameExisted )
        {
            btnQuickLoad.IsVisible = true;
            btnQuickLoad.SetText( Game.Instance.GameSettings.LastSavegame );
            btnQuickLoad.SetOverlayText( Language.Current.GetValue( "MainMen_btnQuickLoad" ) );
            btnQuickLoad.TextOffset.Y = 12;
            btnQuickLoad.OverlayTextOffset.Y = -7;
        }
        else
            btnQuickLoad.IsVisible = false;


        // Resizes the window after the visibility changes above, then places it 30 units from the
        // left edge.
        this.SetFromControls();
        this.CenterLeftWindow(30);

        // The status text is measured only while the loading window is not showing.
        if ( !LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame )
        {
            string newStatus = Language.Current.GetValue( "BetaStatus" );
            if ( betaStatusSize.Width == 0 || newStatus != betaStatusString )
            {
                betaStatusString = newStatus;
                betaStatusSize = Game.Instance.renderer.MeasureSpriteText( betaStatusString, BitmapFontType.SpaceExplorerBlackOutline, 11 );
            }
        }


        return base.SubclassPreRender();
    }

    /// <summary>
    /// Advances the scroll only while the menu is drawn. For example, a frame delta of 0.016
    /// seconds adds 0.16 units.
    /// </summary>
    public override void SubclassUpdateNonSim( bool ShouldBeDrawnNextGUIFrame )
    {
        if (!ShouldBeDrawnNextGUIFrame)
            return;

        this.storyScrollProgress += Game.Instance.GameDeltaTime * storyScrollProgressStepPerSecond;
    }

    List<string> scrollingStrings = null;
    public const int TextScrollWidth = 500;
    public const int WindowPaddingHorizontal = 24;
    /// <summary>
    /// The first line starts 20 units above maxY, raised by the scroll progress, and each following
    /// line is 20 units lower. A line's fade value is its distance to the nearer of the window
    /// bottom (minY) and maxY. Lines at zero or less are skipped, and lines under 40 are faded in
    /// proportion. For example, with ActualHeight 800, maxY is 770 and the first line starts at
    /// 750, giving 20/40, or half opacity. Each line is centred in a 500-wide column that starts at
    /// the window's left edge.
    /// </summary>
    protected override void SubclassCustomRender( UnityRenderer R )
    {
        List<string> scrollingLines = GetScrollingStrings();
        UnityEngine.Color menuTextColor;
        float minY = this.windowBoxBounds.yMax;
        float maxY = Game.Instance.ActualHeight - 30;
        float startingY = maxY - this.storyScrollProgress - 20;
        float x = this.windowBoxBounds.x;
        for ( int i = 0; i < scrollingLines.Count; i++ )
        {
            float yFromTop = startingY - minY;
            float yFromBottom = maxY - startingY;
            float alpha = ( yFromTop > yFromBottom ? yFromBottom : yFromTop);
            if (alpha > 0)
            {
                if ( alpha < 40 )
                {
                    menuTextColor = ColorMath.FromAlphaAndColor( ColorMath.White, alpha / 40 );
                }
                else
                {
                    menuTextColor = ColorMath.White;
                }
                float width = R.MeasureSpriteText( scrollingLines[i],
                     BitmapFontType.SpaceExplorerColoredBlackOutline,
                     15 ).Width;
                float xDelta = (TextScrollWidth - width) / 2;
                int xInt = (int)(x + xDelta);
                int yInt = (int)startingY;
                R.DrawSpriteText( scrollingLines[i],
                  xInt, yInt,
                  15,
                  menuTextColor,
                  BitmapFontType.SpaceExplorerColoredBlackOutline,
                  DrawIn.ScreenUnits,
                  DrawLayer.GUI_LowestFreestandingStuff );
            }
            startingY += 20;
        }
    }

    /// <summary>
    /// Built on the first call and cached afterwards, so the localized headings are read only then.
    /// Entries of " " act as blank spacer lines.
    /// </summary>
    private List<string> GetScrollingStrings()
    {
        if ( scrollingStrings == null )
        {
            scrollingStrings = new List<string>();

            scrollingStrings.Add( "ZENMEVEL GAMES, LLC" );
            scrollingStrings.Add( " " );
            scrollingStrings.Add( Language.Current.GetValue( "Intro_creditsDesign" ) );
            scrollingStrings.Add( "Alex Rivera" );
            scrollingStrings.Add( "Morgan Blake" );
            scrollingStrings.Add( " " );
            scrollingStrings.Add( Language.Current.GetValue( "Intro_creditsProgramming" ) );
            scrollingStrings.Add( "Morgan Blake" );
            scrollingStrings.Add( "Alex Rivera" );
            scrollingStrings.Add( " " );
            scrollingStrings.Add( Language.Current.GetValue( "Intro_creditsMusicAndSound" ) );
            scrollingStrings.Add( "Dana Cruz" );
            scrollingStrings.Add( " " );
            scrollingStrings.Add( Language.Current.GetValue( "Intro_creditsArtDirector" ) );
            scrollingStrings.Add( "Riley \"Sky\" Hart" );
            scrollingStrings.Add( " " );
            scrollingStrings.Add( Language.Current.GetValue( "Intro_creditsArtwork" ) );
            scrollingStrings.Add( "Riley \"Sky\" Hart" );
            scrollingStrings.Add( "Jamie L Norland" );
            scrollingStrings.Add( "Taylor \"Quill\" Marsh" );
            scrollingStrings.Add( "PixelForge Studio" );
            scrollingStrings.Add( " " );
            scrollingStrings.Add( Language.Current.GetValue( "Intro_creditsMarketing" ) );
            scrollingStrings.Add( "Casey Holt" );
            scrollingStrings.Add( " " );
            scrollingStrings.Add( Language.Current.GetValue( "Intro_creditsQALead" ) );
            scrollingStrings.Add( "Drew Palmer" );
            scrollingStrings.Add( " " );
            scrollingStrings.Add( Language.Current.GetValue( "Intro_creditsVoiceActing" ) );
            scrollingStrings.Add( "Logan Pierce" );
            scrollingStrings.Add( " " );
            scrollingStrings.Add( Language.Current.GetValue( "Intro_creditsSpecialThanks" ) );
            scrollingStrings.Add( "Quinn Avery" );
            scrollingStrings.Add( "Reese Dalton" );
            scrollingStrings.Add( "Skyler Moss" );
            scrollingStrings.Add( "Jordan Lane" );
            scrollingStrings.Add( "Cameron Frost" );
            scrollingStrings.Add( "The Unity 3D Team" );
            scrollingStrings.Add( "Avery Stone (Networking Library)" );
            scrollingStrings.Add( " " );
            scrollingStrings.Add( Language.Current.GetValue( "Intro_creditsAlphaTest" ) );

            // Tester names are appended after the shuffle, so their order is fixed for the rest of
            // the run.
            this.PopulateAlphaTesters();
            for ( int i = 0; i < alphaTesterStrings.Count; i++ )
                scrollingStrings.Add( alphaTesterStrings[i] );

            scrollingStrings.Add( " " );
            string special = Language.Current.GetValue( "Intro_creditsSpecial" );
            // The optional localized line and its spacer are added only when that text is
            // non-empty.
            if ( special.Length > 0 )
            {
                scrollingStrings.Add( special );
                scrollingStrings.Add( " " );
            }
            scrollingStrings.Add( " " );
            scrollingStrings.Add( Language.Current.GetValue( "Intro_copyright" ) );
            scrollingStrings.Add( Language.Current.GetValue( "Intro_creditsEnd" ) );

        }
        return scrollingStrings;
    }


    /// <summary>
    /// Places the button at the given position. Only a visible button moves ButtonY down, by its
    /// height plus 4, and the updates button adds 20 more. For example, a visible 40-high button
    /// moves ButtonY down by 44.
    /// </summary>
    private void AlignButton( ZenmevelButton ButtonToBeAligned, float ButtonX, ref float ButtonY )
    {

        ButtonToBeAligned.childBounds.x = ButtonX;
        ButtonToBeAligned.childBounds.y = ButtonY;
        if ( ButtonToBeAligned.IsVisible )
        {
            ButtonY += ButtonToBeAligned.childBounds.height + 4;
            if ( btnUpdates == ButtonToBeAligned )
                ButtonY += 20; //adjust for extra height
        }
    }

    private List<string> alphaTesterStrings = new List<string>();

    /// <summary>
    /// Appends 39 entries, then shuffles the list in three passes with Configuration.Randomize and
    /// PermanentRandom.
    /// </summary>
    private void PopulateAlphaTesters()
    {
        alphaTesterStrings.Add( "Tester01" );
        alphaTesterStrings.Add( "Tester02" );
        alphaTesterStrings.Add( "Tester03" );
        alphaTesterStrings.Add( "Tester04" );
        alphaTesterStrings.Add( "Tester05" );
        alphaTesterStrings.Add( "Tester06" );
        alphaTesterStrings.Add( "Tester07" );
        alphaTesterStrings.Add( "Tester08" );
        alphaTesterStrings.Add( "Tester09" );
        alphaTesterStrings.Add( "Tester10" );
        alphaTesterStrings.Add( "Tester11" );
        alphaTesterStrings.Add( "Tester12" );
        alphaTesterStrings.Add( "Tester13" );
        alphaTesterStrings.Add( "Tester14" );
        alphaTesterStrings.Add( "Tester15" );
        alphaTesterStrings.Add( "Tester16" );
        alphaTesterStrings.Add( "Tester17" );
        alphaTesterStrings.Add( "Tester18" );
        alphaTesterStrings.Add( "Tester19" );
        alphaTesterStrings.Add( "Tester20" );
        alphaTesterStrings.Add( "Tester21" );
        alphaTesterStrings.Add( "Tester22" );
        alphaTesterStrings.Add( "Tester23" );
        alphaTesterStrings.Add( "Tester24" );
        alphaTesterStrings.Add( "Tester25" );
        alphaTesterStrings.Add( "Tester26" );
        alphaTesterStrings.Add( "Tester27" );
        alphaTesterStrings.Add( "Tester28" );
        alphaTesterStrings.Add( "Tester29" );
        alphaTesterStrings.Add( "Tester30" );
        alphaTesterStrings.Add( "Tester31" );
        alphaTesterStrings.Add( "Tester32" );
        alphaTesterStrings.Add( "Tester33" );
        alphaTesterStrings.Add( "Tester34" );
        alphaTesterStrings.Add( "Tester35" );
        alphaTesterStrings.Add( "Tester36" );
        alphaTesterStrings.Add( "Tester37" );
        alphaTesterStrings.Add( "Tester38" );
        alphaTesterStrings.Add( "Tester39" );

        Configuration.Randomize( alphaTesterStrings, Configuration.PermanentRandom );
        Configuration.Randomize( alphaTesterStrings, Configuration.PermanentRandom );
        Configuration.Randomize( alphaTesterStrings, Configuration.PermanentRandom );
    }
}
