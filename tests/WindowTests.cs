using System.Linq;
using Xunit;

public class WindowTests
{
    [Fact]
    public void ConfirmPopupRunsTheClickedButtonsDelegateOnceAndCloses()
    {
        Player.Run( "frames 1" );
        int confirmed = 0, cancelled = 0;
        ConfirmPopup.Instance.Show( "TestHeader", "TestBody", b => confirmed++, b => cancelled++ );
        string screen = Player.Run( "frames 3\nscreen" );
        Assert.Contains( "TestHeader", screen );
        Assert.Contains( "TestBody", screen );
        Player.ClickText( screen, "OK" );
        Assert.Equal( 1, confirmed );
        Assert.Equal( 0, cancelled );
        Assert.False( ConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame );

        ConfirmPopup.Instance.Show( "TestHeader", "TestBody", b => confirmed++, b => cancelled++ );
        Player.ClickText( Player.Run( "frames 3\nscreen" ), "Cancel" );
        Assert.Equal( 1, confirmed );
        Assert.Equal( 1, cancelled );
        Assert.False( ConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame );
    }
}

public class SettingsTests
{
    [Fact]
    public void AToggleClickedInTheSettingsIsSavedToDiskAndReadBack()
    {
        Player.Run( "frames 1" );
        bool before = Game.Instance.GameSettings.AllowMouseMovement;
        try
        {
            SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
            string screen = Player.Run( "frames 3\nscreen" );
            Player.ClickText( screen, "allowMouseMovementToggle" );
            Player.ClickText( Player.Run( "frames 1\nscreen" ), "Save" );
            Assert.False( SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame );
            Assert.Equal( !before, Game.Instance.GameSettings.AllowMouseMovement );
            Assert.Equal( !before, GameSettings.LoadFromDisk().AllowMouseMovement );
        }
        finally
        {
            Game.Instance.GameSettings.AllowMouseMovement = before;
            Game.Instance.GameSettings.SaveToDisk();
        }
    }
}
