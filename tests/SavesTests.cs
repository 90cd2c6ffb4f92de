/*
 * Saves, loads and deletes games through the escape menu's windows, and checks the numbered
 * autosaves of ironman games. Save files are read where SavePath puts them. Both tests start new
 * worlds on the shared game. The ironman test quits to the main menu and deletes its first
 * autosave in a finally block.
 */
using System.IO;
using Xunit;

public class SavesTests
{
    private static string SavePath( string Name )
    {
        // For "TestSaves1" the path is Configuration.CurrentDirectory followed by
        // Save/TestSaves1.save.
        return Configuration.CurrentDirectory + "Save/" + Name + ".save";
    }

    [Fact]
    public void SaveChangeLoadAndDeleteThroughTheEscapeMenusWindows()
    {
        // This removes a file left by an earlier run; File.Delete does nothing when the file is
        // absent.
        File.Delete( SavePath( "TestSaves1" ) );
        Player.StartNewWorld();
        string gameID = World.Instance.UniqueGameIdentifier;
        string screen = Player.Run( "frames 60\nkey Escape\nframes 5\nscreen" );
        screen = Player.ClickText( screen, "EscapeMen_SaveGame", 4, 6, "frames 5\nscreen" );
        // The name box sits above the button row, over the Cancel button.
        Player.ClickText( screen, "Cancel", 20, -25, "frames 3\ntype TestSaves1\nframes 3" );
        // A fresh dump is taken after typing, before the Save button is looked up.
        screen = Player.ClickText( Player.Run( "screen" ), "Save", 4, 6, "frames 5\nscreen" );
        Assert.True( File.Exists( SavePath( "TestSaves1" ) ) );
        Assert.False( SaveGameWindow.Instance.ShouldBeDrawnNextGUIFrame );
        Assert.Equal( "TestSaves1", Game.Instance.GameSettings.LastSavegame );
        int credits = World.Instance.Credits;

        // The credits change after saving, so the load below must bring back the saved value.
        World.Instance.Credits += 777;
        int played = Game.Instance.CurrentLocalPlayerProfile.UniqueGameIdentifiersPlayed.Count;
        screen = Player.ClickText( screen, "MainMen_btnLoadSavegame", 4, 6, "frames 5\nscreen" );
        screen = Player.ClickText( screen, "TestSaves1", 4, 6, "frames 3\nscreen" );
        // Two hundred frames give the load time to finish before the world is checked.
        Player.ClickText( screen, "Load", 4, 6, "frames 200" );
        Assert.Equal( credits, World.Instance.Credits );
        Assert.Equal( gameID, World.Instance.UniqueGameIdentifier );
        // A game loaded again is not counted again as played.
        Assert.Equal( played, Game.Instance.CurrentLocalPlayerProfile.UniqueGameIdentifiersPlayed.Count );
        Assert.Equal( RunStatus.Running, Game.Instance.RunStatus );
        Assert.False( LoadGameMenu.Instance.ShouldBeDrawnNextGUIFrame );

        screen = Player.Run( "key Escape\nframes 5\nscreen" );
        screen = Player.ClickText( screen, "MainMen_btnLoadSavegame", 4, 6, "frames 5\nscreen" );
        screen = Player.ClickText( screen, "TestSaves1", 4, 6, "frames 3\nscreen" );
        // Delete asks for confirmation, naming the save, and OK then removes both the file and its
        // row.
        screen = Player.ClickText( screen, "Delete", 4, 6, "frames 5\nscreen" );
        Assert.Contains( "DeleteSave 'TestSaves1'?", screen );
        screen = Player.ClickText( screen, "OK", 4, 6, "frames 5\nscreen" );
        Assert.False( File.Exists( SavePath( "TestSaves1" ) ) );
        Assert.DoesNotContain( ": TestSaves1", screen );
        // Cancel closes the load menu, then Escape closes the escape menu.
        Player.ClickText( screen, "Cancel", 4, 6, "frames 5\nkey Escape\nframes 5" );
        Assert.False( LoadGameMenu.Instance.ShouldBeDrawnNextGUIFrame );
        Assert.False( EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame );
    }

    [Fact]
    public void IronmanSavesAndQuitsToItsOwnNumberedAutosaveAndTheNextIronmanGameTakesTheNextNumber()
    {
        // This finds the first number with no Ironman file yet, which the new ironman game is
        // expected to take.
        int n = 1;
        while ( File.Exists( SavePath( "Ironman_" + n ) ) )
            n++;
        try
        {
            Player.Run( "frames 1" );
            // The last argument is true, which starts an ironman game.
            MainMenu.Instance.StartGameButton_HandleClick( CityMapType.PortCity, GeneralDifficulty.Medium, CommanderType.Meg,
                                                           Player.Exos[0], Player.Exos[1], Player.Exos[2], Player.Exos[3], false, true );
            Assert.Equal( "Ironman_" + n, World.Instance.AutosaveName );
            string screen = Player.Run( "frames 60\nkey Escape\nframes 5\nscreen" );
            // An ironman game's escape menu has no load button.
            Assert.DoesNotContain( "MainMen_btnLoadSavegame", screen );
            screen = Player.ClickText( screen, "EscapeMen_SaveAndQuit", 4, 6, "frames 60\nscreen" );
            Assert.True( File.Exists( SavePath( "Ironman_" + n ) ) );
            Assert.Equal( RunStatus.GameStart, Game.Instance.RunStatus );
            Assert.Contains( ": Ironman_" + n, screen );

            // With Ironman_n now on disk, the next ironman game moves on to n + 1.
            MainMenu.Instance.StartGameButton_HandleClick( CityMapType.PortCity, GeneralDifficulty.Medium, CommanderType.Meg,
                                                           Player.Exos[0], Player.Exos[1], Player.Exos[2], Player.Exos[3], false, true );
            Assert.Equal( "Ironman_" + ( n + 1 ), World.Instance.AutosaveName );
        }
        finally
        {
            // This leaves the game at the main menu and removes the autosave even when an
            // assertion fails.
            Game.QuitGameAndTransitionToMainMenu();
            Player.Run( "frames 5" );
            File.Delete( SavePath( "Ironman_" + n ) );
        }
    }
}
