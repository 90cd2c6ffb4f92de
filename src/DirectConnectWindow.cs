
/// <summary>
/// Lets the player type a server address and join it. SubclassInit builds the prompt, textbox and a
/// Back/Connect row once, SubclassPreShow refills the textbox with the last address that resolved,
/// and SubclassPreRender centers the window every frame. Connect resolves the address through
/// NetworkClientWrapper and either shows a popup for a known failure or saves the address and hands
/// off to ConnectionStatusWindow while the client connects.
/// </summary>
public class DirectConnectWindow : AbstractZenmevelWindow
{
    public static DirectConnectWindow Instance = new DirectConnectWindow();

    /// <summary>
    /// Null until SubclassInit assigns it; SubclassPreShow and the Connect handler both dereference
    /// it, so SubclassInit must run before the window is shown.
    /// </summary>
    private ZenmevelTextbox serverAddressTextbox = null;

    private DirectConnectWindow()
    {
        AllowsDragging = false;
    }
    protected override void SubclassReinitializeForNewGame()
    {
    }
    protected override void SubclassInit()
    {
        AddLabel( 512, 256, "" ).Image = Game.gameLogo;
        AddLabel(20, 20, "");
        AddLabel(400, 20, Language.Current.GetValue("EnterServerAddress"));
        this.serverAddressTextbox = AddTextbox(400, 26, "");
        BeginRow();
        AddLabel(200, 20, "");
        // Back hides this window and shows MultiplayerWindow on the next GUI frame; the
        // right-click flag is ignored.
        AddButton(98, 26, Language.Current.GetValue("Back"), delegate(bool IsRightClick) {
                this.ShouldBeDrawnNextGUIFrame = false;
                MultiplayerWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
            });
        AddButton(98, 26, Language.Current.GetValue("Connect"), delegate(bool IsRightClick) {
                string serverAddress = serverAddressTextbox.GetText();

                ServerAddressResolutionResult lookupResult = NetworkClientWrapper.Instance.ResolveServerAddress(serverAddress);
                if (!lookupResult.SuccessfulResolution)
                {
                    // Only the two failure types below show a popup; any other unsuccessful result
                    // leaves the window open with no message.
                    switch(lookupResult.Type)
                    {
                        case ServerAddressResolutionResultType.HOST_NOT_FOUND:
                            Popup.Instance.Show(Language.Current.GetValue("DNSResolutionFailureT"),
                                Language.Current.GetValue("DNSResolutionFailure1"), false, OptOutType.None);
                            break;
                        case ServerAddressResolutionResultType.MALFORMED_SERVER_ADDRESS:
                            Popup.Instance.Show(Language.Current.GetValue("InvalidIPT"),
                                Language.Current.GetValue("InvalidIP1"), false, OptOutType.None);
                            break;
                    }
                }
                else
                {
                    // The text is saved as typed, not the resolved IP, and it is written to disk
                    // before ConnectClient is called.
                    Game.Instance.GameSettings.LastManualServerIP = serverAddress;
                    Game.Instance.GameSettings.SaveToDisk();
                    ShouldBeDrawnNextGUIFrame = false;
                    ConnectionStatusWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
                    NetworkClientWrapper.Instance.ConnectClient(lookupResult.IPAddress.ToString(), Game.Instance.GameSettings.NetworkPort);
                }
            });
        EndRow();
        SetFromControls();
    }
    protected override void SubclassPreShow()
    {
        serverAddressTextbox.SetText( Game.Instance.GameSettings.LastManualServerIP );
    }
    protected override bool SubclassPreRender()
    {
        CenterWindow();
        return true; //always draw this window
    }
}
