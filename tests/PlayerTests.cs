/*
 * Drives the game through scripted frames for the game tests. Player.Run feeds a script of frames,
 * screen, click, key, type and move lines to EngineLoop.Run and returns what it wrote; a screen
 * dump lists texts as "x,y: text" lines. The first Run, from whichever test comes first, creates a
 * user folder and the main camera, runs 300 frames and creates the profile "tester"; later calls
 * only run their script. The game and its settings on disk are shared by every test, so parallel
 * runs are turned off and tests that change settings put them back in finally blocks.
 */
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

/// <summary>
/// Runs the game as player/ does: the main camera with MainCameraLogic, driven by the engine
/// stand-in's frame loop. The game starts once per test run; each script goes on from where the
/// last one left it.
/// </summary>
public static class Player
{
    /// <summary>
    /// It is set before the nested Run and ClickText calls below, which re-enter Run; without that,
    /// those calls would start the setup again.
    /// </summary>
    private static bool started = false;
    /// <summary>
    /// What the screen showed after the first 300 frames, and after a profile was made there.
    /// </summary>
    public static string FirstScreen, ScreenAfterProfile;
    public static string UserFolder;

    public static string Run( string Script )
    {
        if ( !started )
        {
            started = true;
            // Settings, profiles and error files go to a folder of this run's own.
            UserFolder = Path.Combine( Path.GetTempPath(), "gametests-" + System.Guid.NewGuid().ToString( "N" ) );
            Directory.CreateDirectory( UserFolder );
            // It is set before the camera and its logic are created, so it is in place before the
            // first frame runs.
            System.Environment.SetEnvironmentVariable( "XDG_DATA_HOME", UserFolder );
            GameObject mainCamera = new GameObject( "Main Camera" );
            mainCamera.AddComponent<Camera>();
            mainCamera.AddComponent<MainCameraLogic>();
            FirstScreen = Run( "frames 300\nscreen" );
            // An offset of 110,33 rather than the default 4,6 clicks away from the label itself
            // before the name is typed.
            ClickText( FirstScreen, "EnterNewProfileName", 110, 33 );
            Run( "type tester" );
            // This reuses FirstScreen's coordinates, so the profile window must still be laid out
            // as in that dump; the 30 frames and the screen dump after the click fill
            // ScreenAfterProfile.
            ScreenAfterProfile = ClickText( FirstScreen, "CreateProfile", 4, 6, "frames 30\nscreen" );
        }
        // A fresh writer per call means the returned text holds only this script's output.
        StringWriter output = new StringWriter();
        EngineLoop.Run( new StringReader( Script ), output );
        return output.ToString();
    }

    /// <summary>
    /// Clicks at an offset from the first text that the screen shows with this content, then runs
    /// the script that follows.
    /// </summary>
    public static string ClickText( string Screen, string Text, int OffsetX = 4, int OffsetY = 6, string Then = "frames 3" )
    {
        // The match is on the trimmed line's ending, so "C" finds a line ending ": C" but not one
        // ending "Name:  C", which has two spaces after its colon. First throws
        // InvalidOperationException when no line matches.
        string line = System.Linq.Enumerable.First( Screen.Split( '\n' ), l => l.TrimEnd().EndsWith( ": " + Text ) );
        // The coordinates run up to the first colon, so texts that contain colons still parse. For
        // example, "40,120: CreateProfile" with the default offset clicks at 44 126.
        string[] xy = line.Substring( 0, line.IndexOf( ':' ) ).Split( ',' );
        return Run( "click " + ( int.Parse( xy[0] ) + OffsetX ) + " " + ( int.Parse( xy[1] ) + OffsetY ) + "\n" + Then );
    }

    public static readonly GameEntityType[] Exos = { GameEntityType.PlayerChassis_Assault1, GameEntityType.PlayerChassis_Siege1,
                                                       GameEntityType.PlayerChassis_Tank1, GameEntityType.PlayerChassis_Science1 };

    /// <summary>
    /// A new world as the new-world popup's OK starts it.
    /// </summary>
    public static void StartNewWorld()
    {
        // One frame through Run comes first, so the one-time setup has happened before
        // MainMenu.Instance is used.
        Player.Run( "frames 1" );
        // The last argument is false here, while the ironman test passes true.
        MainMenu.Instance.StartGameButton_HandleClick( CityMapType.PortCity, GeneralDifficulty.Medium, CommanderType.Meg,
                                                       Exos[0], Exos[1], Exos[2], Exos[3], false, false );
        Player.Run( "frames 5" );
    }
}

public class PlayerTests
{
    [Fact]
    public void FirstStartAsksForAProfileThenShowsTheMainMenu()
    {
        // This makes sure setup has run, because FirstScreen and ScreenAfterProfile are only
        // filled then.
        Player.Run( "frames 1" );
        Assert.Contains( "WindowHeader_LoadProfile", Player.FirstScreen );
        Assert.DoesNotContain( "MainMen_btnStartNewGame", Player.FirstScreen );
        Assert.Equal( "tester", GameSettings.LoadFromDisk().LastProfileNameSelected );
        Assert.NotNull( PlayerProfile.LoadFromDisk( "tester" ) );
        string screen = Player.ScreenAfterProfile;
        Assert.Contains( "MainMen_btnStartNewGame", screen );
        Assert.Contains( "MainMen_btnSetting", screen );
        Assert.Contains( "MainMen_btnLoadSavegame", screen );
        Assert.Contains( "MainMen_btnAchievements", screen );
        Assert.Contains( "MainMen_btnQuit", screen );
        Assert.Contains( "Start_trial", screen );
    }
}

public class KeyBindingTests
{
    [Fact]
    public void EscapeOpensAndClosesTheEscapeMenuAndAReassignedKeyIsSavedAndFires()
    {
        Player.StartNewWorld();
        Player.Run( "frames 30" );
        Assert.False( EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame );
        Player.Run( "key Escape\nframes 5" );
        Assert.True( EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame );
        Player.Run( "key Escape\nframes 5" );
        Assert.False( EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame );

        // This is the live bindings object, so reassigning it changes what the running game reacts
        // to.
        InputBindings bindings = Game.Instance.GameSettings.Bindings;
        try
        {
            bindings.ReassignBinding( KeyBind.OpenMenuSlashCancel, KeyCode.P, KeyCode.None, KeyCode.None, KeyCode.None, KeyCode.None, KeyCode.None, CustomAxis.None, 5 );
            Game.Instance.GameSettings.SaveToDisk();
            GameSettings loaded = GameSettings.LoadFromDisk();
            Assert.Equal( KeyCode.P, loaded.Bindings.Bindings[KeyBind.OpenMenuSlashCancel].KeyboardKey1 );
            // Escape now opens nothing, since the menu key is P alone.
            Player.Run( "key Escape\nframes 5" );
            Assert.False( EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame );
            Player.Run( "key P\nframes 5" );
            Assert.True( EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame );
            // Pressing P again closes the menu before the binding is restored.
            Player.Run( "key P\nframes 5" );
        }
        finally
        {
            // The binding is restored and saved even when an assertion fails, because later tests
            // share the game and its settings file and expect Escape.
            bindings.ReassignBinding( KeyBind.OpenMenuSlashCancel, KeyCode.Escape, KeyCode.None, KeyCode.None, KeyCode.None, KeyCode.None, KeyCode.None, CustomAxis.None, 5 );
            Game.Instance.GameSettings.SaveToDisk();
        }
    }

    [Fact]
    public void AKeyCapturedInTheEditWindowIsPutBackByCancel()
    {
        Player.StartNewWorld();
        // The binding is read before the edit window opens; the key captured there shows in this
        // same object at once, and Cancel puts the old key back into it.
        InputBindings.InputKeyBinding binding = Game.Instance.GameSettings.Bindings.Bindings[KeyBind.CenterOnExo];
        string screen = Player.ClickText( Player.Run( "frames 30\nkey Escape\nframes 5\nscreen" ), "MainMen_btnSetting", 4, 6, "frames 3\nscreen" );
        screen = Player.ClickText( screen, "ViewControls", 4, 6, "frames 3\nscreen" );
        // The row text contains a colon, but ClickText splits the coordinates at the first colon,
        // so the click still lands.
        screen = Player.ClickText( screen, "KeyBind_CenterOnExo_Name:  C", 4, 6, "frames 3\nscreen" );
        screen = Player.ClickText( screen, "C", 4, 6, "frames 3\nkey P\nframes 3\nscreen" );
        Assert.Equal( KeyCode.P, binding.KeyboardKey1 );
        screen = Player.ClickText( screen, "Cancel", 4, 6, "frames 3\nscreen" );
        Assert.Equal( KeyCode.C, binding.KeyboardKey1 );
        Assert.False( EditInputBindingWindow.Instance.ShouldBeDrawnNextGUIFrame );
        // Back leaves the controls view, then Cancel closes the settings menu.
        Player.ClickText( Player.ClickText( screen, "Back", 4, 6, "frames 3\nscreen" ), "Cancel" );
        Assert.False( SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame );
    }
}
