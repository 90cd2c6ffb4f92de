/*
 * Drives the game through Player.Run scripts (frames, key, type, click, screen) and clicks on text
 * found in screen dumps to test three behaviours. The confirm popup runs one delegate per click
 * and closes. Settings changes reach the settings file on Save, while a previewed volume is
 * dropped by Escape. Chat posts a line on Return and discards it on Escape. The settings test puts
 * its original values back and saves them in finally, so the settings file is left as it was
 * found.
 */
using System.Linq;
using Xunit;

public class WindowTests
{
    [Fact]
    public void ConfirmPopupRunsTheClickedButtonsDelegateOnceAndCloses()
    {
        Player.Run( "frames 1" );
        // The lambdas passed to Show capture these counters, so each click's effect can be
        // counted.
        int confirmed = 0, cancelled = 0;
        ConfirmPopup.Instance.Show( "TestHeader", "TestBody", b => confirmed++, b => cancelled++ );
        string screen = Player.Run( "frames 3\nscreen" );
        Assert.Contains( "TestHeader", screen );
        Assert.Contains( "TestBody", screen );
        Player.ClickText( screen, "OK" );
        Assert.Equal( 1, confirmed );
        // With confirmed at 1 and cancelled at 0, exactly one delegate ran, and it was the OK one.
        Assert.Equal( 0, cancelled );
        Assert.False( ConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame );

        ConfirmPopup.Instance.Show( "TestHeader", "TestBody", b => confirmed++, b => cancelled++ );
        Player.ClickText( Player.Run( "frames 3\nscreen" ), "Cancel" );
        // Confirmed stays at 1 after the second popup's Cancel, so Cancel did not run the OK
        // delegate.
        Assert.Equal( 1, confirmed );
        Assert.Equal( 1, cancelled );
        Assert.False( ConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame );
    }
}

public class SettingsTests
{
    [Fact]
    public void AToggleAndTheSpeedSliderSetInTheSettingsAreSavedToDiskAndReadBack()
    {
        Player.StartNewWorld();
        // These originals are saved here so the finally block can write them back.
        bool before = Game.Instance.GameSettings.AllowMouseMovement;
        int speedBefore = Game.Instance.GameSettings.PlaybackSpeed;
        bool hintsBefore = Game.Instance.GameSettings.SuppressOneLineBootstrappingHints;
        // As read from a settings file where the player turned the hints off earlier.
        Game.Instance.GameSettings.SuppressOneLineBootstrappingHints = true;
        try
        {
            // After 30 frames, Escape opens the menu that holds the settings button, and the dump
            // after that click is where the controls below are found.
            string screen = Player.ClickText( Player.Run( "frames 30\nkey Escape\nframes 5\nscreen" ), "MainMen_btnSetting", 4, 6, "frames 3\nscreen" );
            // The click flips AllowMouseMovement, so !before is the expected value afterwards.
            Player.ClickText( screen, "allowMouseMovementToggle" );
            // The slider's bar starts under its label; 14 of its 16 speeds sit here.
            Player.ClickText( screen, "PlaybackSpeedSlider", 213, 37 );
            Player.ClickText( Player.Run( "frames 1\nscreen" ), "Save" );
            Assert.False( SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame );
            Assert.Equal( !before, Game.Instance.GameSettings.AllowMouseMovement );
            // Each check reads a fresh object from disk, so the saved file is tested and not the
            // in-memory settings.
            Assert.Equal( !before, GameSettings.LoadFromDisk().AllowMouseMovement );
            Assert.Equal( 14, GameSettings.LoadFromDisk().PlaybackSpeed );
            // The hints flag was never touched in the menu, so this checks that Save still writes
            // the value set before the menu opened.
            Assert.True( GameSettings.LoadFromDisk().SuppressOneLineBootstrappingHints );

            // A volume previewed on the audio tab is thrown away by the cancel key, as by Cancel.
            int music = Game.Instance.GameSettings.MusicVolume;
            screen = Player.ClickText( Player.Run( "key Escape\nframes 5\nscreen" ), "MainMen_btnSetting", 4, 6, "frames 3\nscreen" );
            Player.ClickText( Player.ClickText( screen, "AudioSettings", 4, 6, "frames 3\nscreen" ), "MusicVolume", 217 );
            // The volume changes while the tab is still open, so there is a preview for Escape to
            // throw away.
            Assert.NotEqual( music, Game.Instance.GameSettings.MusicVolume );
            Player.Run( "key Escape\nframes 3" );
            Assert.False( SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame );
            Assert.Equal( music, Game.Instance.GameSettings.MusicVolume );
        }
        finally
        {
            // This runs even when an assert has failed, so the original values are restored and
            // saved.
            Game.Instance.GameSettings.SuppressOneLineBootstrappingHints = hintsBefore;
            Game.Instance.GameSettings.AllowMouseMovement = before;
            Game.Instance.GameSettings.PlaybackSpeed = speedBefore;
            Game.Instance.GameSettings.SaveToDisk();
        }
    }
}

public class ChatTests
{
    [Fact]
    public void EnterSendsTheTypedLineToTheMessageLogAndEscapeClosesTheChatWithNothingSent()
    {
        Player.StartNewWorld();
        // T opens the chat and "type" enters the text into it.
        Player.Run( "frames 30\nkey T\nframes 3\ntype hello chat" );
        Assert.True( ChatPopup.Instance.ShouldBeDrawnNextGUIFrame );
        string screen = Player.Run( "key Return\nframes 3\nscreen" );
        Assert.False( ChatPopup.Instance.ShouldBeDrawnNextGUIFrame );
        // Only the part after "): " is matched, so the text before it on the log line is not
        // checked.
        Assert.Contains( "): hello chat", screen );

        Player.Run( "key T\nframes 3\ntype not sent" );
        Assert.True( ChatPopup.Instance.ShouldBeDrawnNextGUIFrame );
        screen = Player.Run( "key Escape\nframes 3\nscreen" );
        Assert.False( ChatPopup.Instance.ShouldBeDrawnNextGUIFrame );
        // Escape closes only the chat and does not go on to open the escape menu.
        Assert.False( EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame );
        Assert.DoesNotContain( "not sent", screen );
    }
}
