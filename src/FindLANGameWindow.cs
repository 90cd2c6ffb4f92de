/*
 * Lists LAN hosts found by server discovery and connects to one of them. SubclassInit builds a
 * logo, a status label, a toggle set of IPAddress entries and a Back / TryAgain / Connect row, and
 * each showing of the window restarts discovery. ShowFoundServer and DiscoveryProgress are the
 * entry points through which discovery results and elapsed time reach the window. Connecting takes
 * the first selected address, stops discovery, swaps this window for ConnectionStatusWindow and
 * opens the client on the configured network port.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Net;

public class FindLANGameWindow : AbstractZenmevelWindow
{

    private ZenmevelLabel statusLabel = null;
    private ZenmevelButtonToggleSet<IPAddress> FoundHostsButtonSet = null;

    private FindLANGameWindow()
    {
        // Dragging is off, and SubclassPreRender recenters the window every frame.
        AllowsDragging = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {

    }

    protected override void SubclassInit()
    {
        AddLabel(512, 256, "").Image = Game.gameLogo;
        AddLabel(20, 20, "");

        statusLabel = AddLabel(400, 20, "");

        FoundHostsButtonSet = this.AddButtonToggleSet<IPAddress>(400, 182, ZenmevelSize.Create(400, 26), null,
         delegate (IPAddress Item, bool IsDoubleClick, bool IsRightClick) {
             // Keeps the set to a single selection: if a click leaves more than one item selected,
             // only the clicked item stays selected.
             if (FoundHostsButtonSet.SelectedItemCount > 1)
             {
                 FoundHostsButtonSet.ClearSelection();
                 FoundHostsButtonSet.AddSelectedItem(Item);
             }

             // A double-click connects at once; if the click toggled the item off and left nothing
             // selected, it is reselected so HandleActualRequestToConnect finds a selection.
             if (IsDoubleClick)
             {
                 if (FoundHostsButtonSet.SelectedItemCount == 0)
                 {
                     FoundHostsButtonSet.AddSelectedItem(Item);
                 }
                 HandleActualRequestToConnect();
             }
         },
         delegate (IPAddress Item) {
             // Each entry is labelled with the address's own string form.
             ZenmevelGUIContent content = ZenmevelGUIContent.GetNextFree();
             content.Text = Item.ToString();
             return content;
         });

        ClearServers();

        AddLabel(20, 20, "");

        BeginRow();

        AddButton(98, 26, Language.Current.GetValue("Back"), delegate (bool b) {
            StopDiscovery();
            this.ShouldBeDrawnNextGUIFrame = false;
            MultiplayerWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
        });
        AddButton(98, 26, Language.Current.GetValue("TryAgain"), delegate (bool b) {
            StopDiscovery();
            StartDiscovery();
        });
        AddButton(98, 26, Language.Current.GetValue("Connect"), delegate (bool b) {
            HandleActualRequestToConnect();
        });

        EndRow();

        SetFromControls();
    }

    protected override void SubclassPreShow()
    {
        // Runs on every showing, so the host list from any earlier visit is cleared.
        StartDiscovery();

    }
    protected override bool SubclassPreRender()
    {
        CenterWindow();

        return true;
    }

    public void StartDiscovery()
    {
        ClearServers();
        statusLabel.SetText(Language.Current.GetValue("FindingLANServers"));
        NetworkClientWrapper.Instance.StartServerDiscovery();
        // Called after the status text is set, so each restart flips the status color between
        // black and dark green.
        UpdateMessageColor();
    }

    public void StopDiscovery()
    {
        // Reports whether any host arrived, then ends discovery by clearing IsDiscovering on the
        // wrapper.
        if (FoundHostsButtonSet.GetItems().Count == 0)
        {
            statusLabel.SetText(Language.Current.GetValue("NoServersFound"));
            statusLabel.InnerColor = ColorMath.Red;
        }
        else
        {
            statusLabel.SetText(Language.Current.GetValue("SearchComplete"));
            statusLabel.InnerColor = ColorMath.Black;
        }
        NetworkClientWrapper.Instance.IsDiscovering = false;

    }

    public void UpdateMessageColor()
    {
        // Any color other than black, including the red of "no servers found", becomes black;
        // black becomes dark green.
        if (statusLabel.InnerColor == ColorMath.Black)
            statusLabel.InnerColor = ColorMath.DarkGreen;
        else
            statusLabel.InnerColor = ColorMath.Black;
    }

    public void DiscoveryProgress(int ElapsedSeconds)
    {
        // With ElapsedSeconds 5 the label reads the localized searching text followed by " (5)".
        statusLabel.SetText(Language.Current.GetValue("FindingLANServers") + " (" + ElapsedSeconds + ")");
    }

    public void ClearServers()
    {
        FoundHostsButtonSet.ClearItems();
    }
    public void ShowFoundServer(string Server, string ServerMessage)
    {
        // A host whose string already matches a stored address's ToString is dropped before the
        // sound plays or anything is added.
        foreach (IPAddress found in FoundHostsButtonSet.GetItems())
        {
            if (Server == found.ToString()) return;
        }

        Game.Instance.PlaySound("WinMission", SoundType.Interface);

        // IPAddress.Parse throws a FormatException if Server is not a valid address.
        IPAddress address = IPAddress.Parse(Server);

        FoundHostsButtonSet.AddItem(address);
        // The first host found is selected automatically, so Connect works without a click.
        if (FoundHostsButtonSet.GetItems().Count == 1)
        {
            FoundHostsButtonSet.ClearSelection();
            FoundHostsButtonSet.AddSelectedItem(address);
        }
    }

    private void HandleActualRequestToConnect()
    {
        // With nothing selected, a popup asks for a server and no connection is tried.
        if (FoundHostsButtonSet.SelectedItemCount == 0)
        {
            Game.Instance.ShowModelessPopup(Language.Current.GetValue("NoServerSelected"), Language.Current.GetValue("MustSelectServer"));
            return;
        }
        List<IPAddress> selItems = new List<IPAddress>();
        selItems.AddRange(FoundHostsButtonSet.GetSelectedItems());

        // Only the first selected address is used; the click handler normally keeps at most one
        // selected.
        IPAddress host = selItems[0];
        if (host == null) return;

        // Stopping first updates the status text and clears IsDiscovering before the window is
        // hidden.
        StopDiscovery();

        this.ShouldBeDrawnNextGUIFrame = false;

        ConnectionStatusWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
        NetworkClientWrapper.Instance.ConnectClient(host.ToString(), Game.Instance.GameSettings.NetworkPort);
    }

    public static FindLANGameWindow Instance = new FindLANGameWindow();
}
