using System;

/// <summary>
/// The in-game chat line: a textbox and a send button. Sending goes through
/// Game.ComposeAndSendIngameChat: the host shows the message (Game.AddIngameChatMessageRaw) and
/// passes it to the players; a client sends it to the host, which passes it back. The messages log
/// shows the chat in full while this is open.
/// </summary>
public class ChatPopup : AbstractZenmevelWindow
{
    public static ChatPopup Instance = new ChatPopup();

    public ZenmevelTextbox txtInput = null;
    private ZenmevelButton btnSend = null;
    private ZenmevelButton btnCancel = null;

    /// <summary>
    /// The textbox takes the keyboard from the frame after the chat opens, so the key that opened
    /// it is not typed into it.
    /// </summary>
    private bool focusPending = false;
    private float shownAtTime = 0f;

    private ChatPopup()
    {
        this.AllowsDragging = false;
        // Taking the keyboard makes the chat the modal input context while it is open.
        AllowsKeyboardNavigation = true;
        DrawLayer = DrawLayer.GUI_ChatPopup;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        if ( txtInput != null )
            txtInput.SetText( "" );
    }

    protected override void SubclassInit()
    {
        BeginRow();
        txtInput = AddTextbox( 500, 26, "" );
        btnSend = AddButton( 100, 26, Language.Current.GetValue( "Send" ), delegate( bool IsRightClick )
        {
            SendAndClose();
        } );
        btnCancel = AddButton( 100, 26, Language.Current.GetValue( "Cancel" ), delegate( bool IsRightClick )
        {
            Close();
        } );
        EndRow();
        SetFromControls();

        WindowKeyNavigationMap map = WindowKeyNavigationMap.Create();
        map.AddControl( btnSend, 0, 0, 1, 1, true );
        map.AddControl( btnCancel, 1, 0, 1, 1, false );
        KeyboardNavigationMap = map;
    }

    /// <summary>
    /// Opens the chat with the keyboard in its textbox.
    /// </summary>
    public void Show()
    {
        if ( !HasInitialized )
            PreShow();
        this.ShouldBeDrawnNextGUIFrame = true;
        focusPending = true;
        shownAtTime = UnityEngine.Time.time;
    }

    public void Close()
    {
        this.ShouldBeDrawnNextGUIFrame = false;
        if ( (object)ZenmevelGUIManager.Instance.ActiveTextbox == (object)txtInput )
            ZenmevelGUIManager.Instance.ActiveTextbox = null;
    }

    private void SendAndClose()
    {
        string text = txtInput.GetText().Trim();
        txtInput.SetText( "" );
        Close();
        if ( text != "" )
            Game.Instance.ComposeAndSendIngameChat( text );
    }

    protected override bool SubclassPreRender()
    {
        if ( focusPending && UnityEngine.Time.time > shownAtTime )
        {
            focusPending = false;
            this.SetFocus();
        }
        // The game's key binds are off while the chat is open, so it reads Enter and Escape itself.
        if ( UnityEngine.Input.GetKeyDown( UnityEngine.KeyCode.Return ) || UnityEngine.Input.GetKeyDown( UnityEngine.KeyCode.KeypadEnter ) )
            SendAndClose();
        else if ( UnityEngine.Input.GetKeyDown( UnityEngine.KeyCode.Escape ) )
            Close();
        this.CenterWindow();
        return true;
    }
}
