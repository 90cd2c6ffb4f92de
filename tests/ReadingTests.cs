/*
 * Opens the game's reading windows the way a player does, clicking labels found in screen dumps or
 * pressing keys. It checks both the windows' draw flags and what the screen lists. Screen runs
 * three frames and dumps the screen, and EnterLicenceKey goes through the settings menu to the
 * licence keys window. Each test carries on from the shared game that earlier tests left behind.
 * Tests that change profiles, settings, window flags or the message log scale restore them in
 * finally blocks, and save again wherever the settings file was changed.
 */
using System.Linq;
using Xunit;

/// <summary>
/// The profile, statistics and achievements windows, the bot encyclopedia, the message log, the
/// comic, the tooltips, the licence keys window and the developer window, opened and closed as a
/// player does.
/// </summary>
public class ReadingTests
{
    private static string Screen()
    {
        // The three frames let a preceding click or key take effect before the dump.
        return Player.Run( "frames 3\nscreen" );
    }

    /// <summary>
    /// Opens the licence keys window from the settings' extras tab, types Key into its emptied box
    /// and saves.
    /// </summary>
    private static void EnterLicenceKey( string Key )
    {
        // AudioCheck is where the entered key ends up, as the first call in the licence test shows
        // by reading it back; here it is emptied before the window opens.
        Game.Instance.GameSettings.AudioCheck = "";
        // The settings menu is shown by setting its flag directly rather than through the escape
        // menu, and it is hidden the same way at the end.
        SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        Player.ClickText( Screen(), "ExtrasSettings" );
        string screen = Player.ClickText( Screen(), "LicenseKeysAndExpansions", 4, 6, "frames 3\nscreen" );
        Assert.True( LicenseKeysWindow.Instance.ShouldBeDrawnNextGUIFrame );
        // The click lands 280 px right of the label, away from the label itself, and then the key
        // is typed.
        Player.ClickText( screen, "LicenseKeyMain", 280, 6, "type " + Key + "\nframes 2" );
        Player.ClickText( Screen(), "Save", 4, 6 );
        Assert.False( LicenseKeysWindow.Instance.ShouldBeDrawnNextGUIFrame );
        SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
        // These frames run after the settings menu is hidden, so the next dump no longer shows it.
        Player.Run( "frames 3" );
    }

    [Fact]
    public void SwitchingProfileFromTheStatisticsWindowMakesAndLoadsProfiles()
    {
        // This makes sure the one-time setup has run and the profile "tester" exists.
        Player.Run( "frames 1" );
        try
        {
            ProfileStatisticsWindow.Instance.Show();
            string screen = Screen();
            Assert.Contains( "Statistic_GamesPlayed", screen );
            // SwitchProfile closes the statistics window and opens the profile loading window.
            Player.ClickText( screen, "SwitchProfile" );
            Assert.False( ProfileStatisticsWindow.Instance.ShouldBeDrawnNextGUIFrame );
            screen = Screen();
            Assert.Contains( "WindowHeader_LoadProfile", screen );
            // This is the same 110,33 offset that Player's setup uses before typing a new profile
            // name.
            Player.ClickText( screen, "EnterNewProfileName", 110, 33, "type second\nframes 2" );
            // This reuses the dump taken before typing, so the CreateProfile button is expected
            // where it was.
            Player.ClickText( screen, "CreateProfile" );
            Assert.False( LoadProfileWindow.Instance.ShouldBeDrawnNextGUIFrame );
            Assert.Equal( "second", Game.Instance.CurrentLocalPlayerProfile.ProfileName );
            Assert.Equal( "second", GameSettings.LoadFromDisk().LastProfileNameSelected );

            // Reopening the window lists both profiles, with the new one showing as ": second".
            LoadProfileWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
            screen = Screen();
            Assert.Contains( ": second", screen );
            // This selects the "tester" row, then loads it with the button found in the same dump.
            Player.ClickText( screen, "tester" );
            Player.ClickText( screen, "LoadProfile" );
            Assert.False( LoadProfileWindow.Instance.ShouldBeDrawnNextGUIFrame );
            Assert.Equal( "tester", Game.Instance.CurrentLocalPlayerProfile.ProfileName );
            Assert.Equal( "tester", GameSettings.LoadFromDisk().LastProfileNameSelected );

            ProfileStatisticsWindow.Instance.Show();
            Player.ClickText( Screen(), "Close" );
            Assert.False( ProfileStatisticsWindow.Instance.ShouldBeDrawnNextGUIFrame );
        }
        finally
        {
            // The finally block hides both windows and puts "tester" back as the current and saved
            // profile, which later tests and Player's setup assume.
            ProfileStatisticsWindow.Instance.ShouldBeDrawnNextGUIFrame = false;
            LoadProfileWindow.Instance.ShouldBeDrawnNextGUIFrame = false;
            Game.Instance.CurrentLocalPlayerProfile = PlayerProfile.LoadFromDisk( "tester" );
            Game.Instance.GameSettings.LastProfileNameSelected = "tester";
            Game.Instance.GameSettings.SaveToDisk();
        }
    }

    [Fact]
    public void EachNewWorldCountsAsPlayedAndItsSecondsAddToTheProfilesTimePlayed()
    {
        Player.Run( "frames 1" );
        PlayerProfile profile = Game.Instance.CurrentLocalPlayerProfile;
        // These counts are taken before the two new worlds, and each world's unique identifier is
        // expected to be added once.
        int played = profile.UniqueGameIdentifiersPlayed.Count;
        long seconds = profile.TotalGameSecondsPlayed;
        int allTimeSeconds = Game.Instance.GameSettings.AllTimeStatistics.SecondsPlayed;
        Player.StartNewWorld();
        Player.Run( "frames 150" );
        Player.StartNewWorld();
        Player.Run( "frames 150" );
        Assert.Equal( played + 2, profile.UniqueGameIdentifiersPlayed.Count );
        // The two 150-frame runs, 300 frames in all, are expected to add between four and six
        // seconds.
        Assert.InRange( profile.TotalGameSecondsPlayed, seconds + 4, seconds + 6 );
        // The all-time statistics in the settings must grow by exactly as many seconds as the
        // profile did.
        Assert.Equal( profile.TotalGameSecondsPlayed - seconds, Game.Instance.GameSettings.AllTimeStatistics.SecondsPlayed - allTimeSeconds );

        // The escape menu writes the profile.
        Player.Run( "key Escape\nframes 5" );
        PlayerProfile saved = PlayerProfile.LoadFromDisk( "tester" );
        Assert.Equal( played + 2, saved.UniqueGameIdentifiersPlayed.Count );
        Assert.Equal( profile.TotalGameSecondsPlayed, saved.TotalGameSecondsPlayed );
        // This closes the escape menu opened above.
        Player.Run( "key Escape\nframes 5" );
    }

    [Fact]
    public void AchievementsWindowFromTheEscapeMenuListsTheAchievementsAndShowsTheClickedOnesDescription()
    {
        Player.StartNewWorld();
        Player.Run( "frames 30" );
        // The escape menu's achievements button uses the same label as the main menu's.
        Player.ClickText( Player.Run( "key Escape\nframes 3\nscreen" ), "MainMen_btnAchievements" );
        // Opening the achievements window hides the escape menu.
        Assert.False( EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame );
        string screen = Screen();
        Assert.Contains( "WindowHeader_Achievements", screen );
        Assert.Contains( "AchievementType_WinCampaign_Easy", screen );
        Player.ClickText( screen, "AchievementType_WinCampaign_Easy" );
        // Clicking an achievement adds its description text to the screen.
        Assert.Contains( "AchievementType_WinCampaign_Easy_Desc", Screen() );
        // Close is looked up in the dump taken before the entry was clicked, so the window's
        // layout must not have moved.
        Player.ClickText( screen, "Close" );
        Assert.False( AchievementsWindow.Instance.ShouldBeDrawnNextGUIFrame );
    }

    [Fact]
    public void BotEncyclopediaListsTheEnemyBotsAndClosesOnCancel()
    {
        Player.StartNewWorld();
        Player.Run( "frames 30" );
        // RobotCommandButton is a private field read by reflection, so the click can aim at the
        // button's bounds.
        ZenmevelButton robotCommand = (ZenmevelButton)typeof( CityEnemyForcesWindow ).GetField( "RobotCommandButton",
            System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance ).GetValue( CityEnemyForcesWindow.Instance );
        UnityEngine.Rect button = robotCommand.lastAdjustedScreenBounds;
        // The click aims at the button's middle; for example, a rect at x 100 with width 40 gives
        // x 120.
        Player.Run( "click " + (int)( button.x + button.width / 2 ) + " " + (int)( button.y + button.height / 2 ) + "\nframes 3" );
        Assert.True( BotOPediaWindow.Instance.ShouldBeDrawnNextGUIFrame );
        string screen = Screen();
        Assert.Contains( "BotOPedia_Name", screen );
        // Enemies by category, then by name: the first normal enemy heads the list.
        GameEntityTypeData first = GameEntityTypeData.Lookup.Where( t => t.Category == GameEntityCategory.NormalEnemy ).OrderBy( t => t.Name ).First();
        Assert.Contains( ": " + first.Name, screen );
        // Exos are not enemies, so their names stay out of the list.
        Assert.DoesNotContain( GameEntityTypeData.Lookup.First( t => t.Category == GameEntityCategory.Exo ).Name, screen );
        Assert.Contains( "GameEntityCategory_NormalEnemy", screen );
        // Escape closes the encyclopedia.
        Player.Run( "key Escape\nframes 3" );
        Assert.False( BotOPediaWindow.Instance.ShouldBeDrawnNextGUIFrame );
    }

    [Fact]
    public void AMadeUpLicenceKeyUnlocksNothingAndTheDeveloperCodeOpensTheDeveloperWindowByItsKey()
    {
        Player.StartNewWorld();
        Player.Run( "frames 30" );
        try
        {
            // A made-up key is still saved to the settings file, yet trial mode stays on and
            // developer mode stays off, so BackQuote then opens nothing.
            EnterLicenceKey( "ABCD-EFGH-1234-5678" );
            Assert.Equal( "ABCD-EFGH-1234-5678", GameSettings.LoadFromDisk().AudioCheck );
            Assert.True( Game.Instance.IsTrialModeBaseGame );
            Assert.False( Game.Instance.IsDeveloperMode );
            Player.Run( "key BackQuote\nframes 3" );
            Assert.False( DeveloperHijinksWindow.Instance.ShouldBeDrawnNextGUIFrame );

            // The second key turns developer mode on and leaves trial mode as it was, and
            // BackQuote then toggles the developer window.
            EnterLicenceKey( "grabtagyambottle" );
            Assert.True( Game.Instance.IsDeveloperMode );
            Assert.True( Game.Instance.IsTrialModeBaseGame );
            Player.Run( "key BackQuote\nframes 3" );
            Assert.True( DeveloperHijinksWindow.Instance.ShouldBeDrawnNextGUIFrame );
            Assert.Contains( "Win Mission (If In One)", Screen() );
            Player.Run( "key BackQuote\nframes 3" );
            Assert.False( DeveloperHijinksWindow.Instance.ShouldBeDrawnNextGUIFrame );

            // On the next start the saved code turns developer mode on again as the settings load.
            Game.Instance.IsDeveloperMode = false;
            // Only the side effect matters here: loading sets Game.Instance.IsDeveloperMode again
            // from the saved key.
            GameSettings.LoadFromDisk();
            Assert.True( Game.Instance.IsDeveloperMode );
        }
        finally
        {
            // The finally block closes the windows, clears developer mode and the stored key, and
            // saves, so later tests start in trial mode with no developer window.
            DeveloperHijinksWindow.Instance.Close();
            LicenseKeysWindow.Instance.ShouldBeDrawnNextGUIFrame = false;
            SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
            Game.Instance.IsDeveloperMode = false;
            Game.Instance.GameSettings.AudioCheck = "";
            Game.Instance.GameSettings.SaveToDisk();
            Player.Run( "frames 3" );
        }
    }

    [Fact]
    public void ALocalMessageShowsInTheMessageLogAndTheLogKeyStepsItsScale()
    {
        Player.StartNewWorld();
        Player.Run( "frames 30" );
        try
        {
            // Starting from Normal makes the steps below predictable.
            ZenmevelGUIManager.Instance.CurrentMessageLogScale = MessageLogScale.Normal;
            ZenmevelGUIManager.Instance.AddLocalMessage( "ReadingTestMessage", ColorMath.Gold );
            string screen = Screen();
            Assert.Contains( ": NormalMessageLog", screen );
            Assert.Contains( "ReadingTestMessage", screen );
            // Each M press steps the scale through Normal, Disappears, Full, Off and back to
            // Normal, so four presses return to the start.
            Assert.Contains( ": DisappearsMessageLog", Player.Run( "key M\nframes 3\nscreen" ) );
            Assert.Contains( ": FullMessageLog", Player.Run( "key M\nframes 3\nscreen" ) );
            Player.Run( "key M\nframes 3" );
            Assert.Equal( MessageLogScale.Off, ZenmevelGUIManager.Instance.CurrentMessageLogScale );
            // With the log Off, the message is not drawn.
            Assert.DoesNotContain( "ReadingTestMessage", Screen() );
            Assert.Contains( "ReadingTestMessage", Player.Run( "key M\nframes 3\nscreen" ) );
            Assert.Equal( MessageLogScale.Normal, ZenmevelGUIManager.Instance.CurrentMessageLogScale );
        }
        finally
        {
            // The scale is reset even on failure, because it lives on the shared GUI manager.
            ZenmevelGUIManager.Instance.CurrentMessageLogScale = MessageLogScale.Normal;
        }
    }

    [Fact]
    public void TheComicShownBeforeANewGameGoesOnToTheNewWorldPopup()
    {
        Player.Run( "frames 30" );
        try
        {
            // With this flag set, closing the comic leads on to the new-world popup.
            ComicWindow.Instance.ShouldGoToStartGameMenuOnClose = true;
            ComicWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
            Player.ClickText( Screen(), "ClickWhenFinished" );
            Assert.False( ComicWindow.Instance.ShouldBeDrawnNextGUIFrame );
            Assert.True( StartNewWorldPopup.Instance.ShouldBeDrawnNextGUIFrame );
            string screen = Screen();
            // A hot-tips window may show over the popup first; its OK dismisses it before Cancel
            // is looked for.
            if ( screen.Contains( "HotTips_Header_StartNewWorldHotTips" ) )
                Player.ClickText( screen, "OK" );
            Player.ClickText( Screen(), "Cancel" );
            Assert.False( StartNewWorldPopup.Instance.ShouldBeDrawnNextGUIFrame );

            ComicWindow.Instance.ShouldGoToStartGameMenuOnClose = false;
            ComicWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
            // With the flag off, the comic shows a Close text.
            Assert.Contains( ": Close", Screen() );
            // Escape closes the comic, and with the flag off no popup follows.
            Player.Run( "key Escape\nframes 3" );
            Assert.False( ComicWindow.Instance.ShouldBeDrawnNextGUIFrame );
            Assert.False( StartNewWorldPopup.Instance.ShouldBeDrawnNextGUIFrame );
        }
        finally
        {
            // All four flags are cleared so that no window is left open for later tests.
            ComicWindow.Instance.ShouldGoToStartGameMenuOnClose = false;
            ComicWindow.Instance.ShouldBeDrawnNextGUIFrame = false;
            StartNewWorldPopup.Instance.ShouldBeDrawnNextGUIFrame = false;
            EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
        }
    }

    [Fact]
    public void TheCityMapShowsItsHintAndTheCommanderButtonItsTooltipWhileHovered()
    {
        Player.StartNewWorld();
        Player.Run( "frames 30" );
        // btnCommander is private, and its last drawn bounds give the point to hover over.
        ZenmevelButton commander = (ZenmevelButton)typeof( CityPlayerForcesWindow ).GetField( "btnCommander",
            System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance ).GetValue( CityPlayerForcesWindow.Instance );
        UnityEngine.Rect button = commander.lastAdjustedScreenBounds;
        // This is a move rather than a click: the tooltip shows while the pointer is over the
        // button, and the city map hint is hidden meanwhile.
        string screen = Player.Run( "move " + (int)( button.x + button.width / 2 ) + " " + (int)( button.y + button.height / 2 ) + "\nframes 3\nscreen" );
        Assert.Contains( ": Commander_Name_Meg", screen );
        Assert.DoesNotContain( "OneLinerHint_CityMap", screen );
        // Moving to a point off the button hides the tooltip and brings the map hint back.
        screen = Player.Run( "move 640 300\nframes 3\nscreen" );
        Assert.DoesNotContain( "Commander_Name_Meg", screen );
        Assert.Contains( ": OneLinerHint_CityMap", screen );
    }
}
