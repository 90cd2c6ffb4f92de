/// <summary>
/// Shows a modal connection-status popup with a message label and a Cancel button. SetStatus opens
/// the window and stores pending text, which SubclassPreRender later copies into the label, so a
/// status can be set before the label exists. Close hides the window and, when asked and the game
/// is still at its start state, shuts down the network client and reopens the main menu.
/// </summary>
public class ConnectionStatusWindow : AbstractZenmevelWindow
{
    public static ConnectionStatusWindow Instance = new ConnectionStatusWindow();

    private ZenmevelLabel statusLabel = null;

    private string statusText = "";

    private ConnectionStatusWindow()
    {
        IsPopupAndShouldPreventOtherInput = true;
        IsPaletteStyleWindow = true;
        IsInterruptWindow = true;

        ShouldDrawUnderlyingDarkness = true;
        ShouldDrawUnderlyingBox = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }
    
    public void SetStatus(string StatusText)
    {
        // While the loading window is shown, status updates are dropped entirely, so this window
        // neither opens nor keeps the text.
        if (LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame)
            return;

        if (!ShouldBeDrawnNextGUIFrame)
            ShouldBeDrawnNextGUIFrame = true;

        statusText = StatusText;
    }

    protected override void SubclassInit()
    {
        statusLabel = AddLabel(400, 120, Language.Current.GetValue("Connecting"), BitmapFontType.SpaceExplorerBlackOutline, 14);
        statusLabel.InnerColor = ColorMath.White;

        AddButton(400, 52, Language.Current.GetValue("Cancel"), OnCancel);

        SetFromControls();
    }

    protected override bool SubclassPreRender()
    {
        // An empty pending string means there is nothing new; after copying, the string is reset
        // so the label is updated once per status change rather than every frame.
        if (statusLabel != null && statusText != "")
        {
            statusLabel.SetText(statusText);
            statusText = "";
        }

        CenterWindow();

        return true;
    }

    public void Close(bool ShutDownClientWrapperIfStillInGameStart)
    {
        ShouldBeDrawnNextGUIFrame = false;

        //just in case the player closes the window as our network connection is trying to complete, which would leave them at a strange spot
        if (ShutDownClientWrapperIfStillInGameStart && Game.Instance.RunStatus == RunStatus.GameStart)
        {
            NetworkClientWrapper.Instance.ShutDown(false);

            MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        }
    }

    private void OnCancel(bool unused)
    {
        // Passing true means a cancel during game start also shuts down the network client and
        // returns to the main menu, instead of only hiding the popup.
        Close(true);
    }
}
