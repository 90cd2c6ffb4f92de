/*
 * A window with one row per player slot, each holding a name textbox and a Kick button, used to
 * rename disconnected players and kick connected ones. SubclassInit builds a fixed number of rows
 * once from LastMaxConnectedPlayers, and SubclassPreShow refills them from
 * World.Instance.AllPlayerAccounts each time the window opens, pairing row i with account i. Save
 * first checks every name and only then queues RenamePlayer ability uses for changed names of
 * disconnected accounts. On a multiplayer client the window hides itself before drawing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

    public class ManagePlayersMenu : AbstractZenmevelWindow
    {
        /// <summary>
        /// Created eagerly as the single instance; the constructor is private.
        /// </summary>
        public static ManagePlayersMenu Instance = new ManagePlayersMenu();
        /// <summary>
        /// Rows in slot order; index i is paired with AllPlayerAccounts[i] in Save, SubclassPreShow
        /// and the Kick handler.
        /// </summary>
        private readonly List<ManagePlayersLineItem> lineItems = new List<ManagePlayersLineItem>();
        private ManagePlayersMenu()
            : base()
        {
            this.AllowsDragging = false;
            this.SuppressesGameHUD = true;
        }
        protected override void SubclassReinitializeForNewGame()
        {

        }
        protected override void SubclassInit()
        {
            AddLabel( 300, 20, Language.Current.GetValue( "ManagePlayers" ) );
            AddLabel( 300, 90, Language.Current.GetValue( "ManagePlayersInstructions" ) );

            // The row count is fixed here. If there are more accounts than rows, the extra
            // accounts are never shown or renamed, and rows without an account are hidden by
            // SubclassPreShow.
            int max = Game.Instance.GameSettings.LastMaxConnectedPlayers;
            for ( int i = 0; i < max; i++ )
            {
                BeginRow();
                    this.lineItems.Add( new ManagePlayersLineItem( this, i ) );
                EndRow();
            }

            BeginRow();
                AddLabel( 76, 20, "" ); //spacer
                AddButton( 100, 40, Language.Current.GetValue( "Cancel" ), delegate( bool IsLeftButton )
                {
                    // Closes without applying; edited textbox text is overwritten by
                    // SubclassPreShow the next time the window opens.
                    this.ShouldBeDrawnNextGUIFrame = false;
                } );
                AddButton( 100, 40, Language.Current.GetValue( "Save" ), delegate( bool IsLeftButton )
                {
                    // Save works in two passes: the first only checks and rejects everything on
                    // any problem, and the second applies the renames.
                    bool HasDupeNames = false;
                    bool ConnectedPlayerRenameAttempted = false;
                    string ConnectedPlayerName_Original = "";
                    string ConnectedPlayerName_NewName = "";
                    Dictionary<string,bool> checkedNewNames = new Dictionary<string,bool>();
                    Dictionary<Color,bool> checkedNewColors = new Dictionary<Color,bool>();
                    for ( int i = 0;
                            i < this.lineItems.Count && i < World.Instance.AllPlayerAccounts.Count;
                            i++ )
                    {
                        PlayerAccount Account = World.Instance.AllPlayerAccounts[ i ];
                        ManagePlayersLineItem LineItem = this.lineItems[ i ];
                        string newName = LineItem.NameTextbox.GetText();
                        // Exact, case-sensitive text match across the rows paired with accounts;
                        // rows "Ann", "Bob", "Ann" set HasDupeNames on the third row.
                        if ( checkedNewNames.ContainsKey( newName ) )
                            HasDupeNames = true;
                        checkedNewNames[ LineItem.NameTextbox.GetText() ] = true;
                        // Only the first row that renames a connected player is recorded for the
                        // popup and has its textbox reset to the current name. This reset happens
                        // even if duplicates are also found.
                        if ( !ConnectedPlayerRenameAttempted
                          && Account.Username != newName
                          && Account.DoNotReferenceOnClient_IsConnected )
                        {
                            ConnectedPlayerRenameAttempted = true;
                            ConnectedPlayerName_Original = Account.Username;
                            ConnectedPlayerName_NewName = newName;
                            LineItem.NameTextbox.SetText( Account.Username ); //doing it here refreshes the screen too
                        }
                    }
                    // The duplicate message takes priority over the connected-rename message; in
                    // both cases nothing is renamed and the window stays open.
                    if ( HasDupeNames )
                    {
                        Game.Instance.ShowModelessPopup( Language.Current.GetValue("ManagePlayers_DupeNamesHeader"),
                                Language.Current.GetValue("ManagePlayers_DupeNamesText") );
                        return;
                    }
                    else if ( ConnectedPlayerRenameAttempted )
                    {
                        Game.Instance.ShowModelessPopup( Language.Current.GetValue("ManagePlayers_TriedToRenameConnectedPlayerHeader"),
                                string.Format( Language.Current.GetValue("ManagePlayers_TriedToRenameConnectedPlayerText"),
                                                                    ConnectedPlayerName_Original, ConnectedPlayerName_NewName ) );
                        return;
                    }
                    else
                    {
                        for ( int i = 0;
                                i < this.lineItems.Count && i < World.Instance.AllPlayerAccounts.Count;
                                i++ )
                        {
                            PlayerAccount Account = World.Instance.AllPlayerAccounts[ i ];
                            ManagePlayersLineItem LineItem = this.lineItems[ i ];

                            // Connected accounts are skipped when applying; their textboxes are
                            // also disabled by SubclassPreShow.
                            if ( Account.DoNotReferenceOnClient_IsConnected )
                                continue; //don't do this to connected players
                            string newName = LineItem.NameTextbox.GetText();
                            // An unchanged name sends nothing.
                            if ( newName == Account.Username )
                                continue;

                            //send updated account name to the server; he will pass it around to everybody
                            QueuedAbilityUse QAU = QueuedAbilityUse.Create( AbilityType.RenamePlayer );
                            // Each renamed account becomes one queued ability use carrying the
                            // account's ID and the new name.
                            QAU.TargetPlayerAccountID = Account.PlayerPrimaryKeyID;
                            QAU.StringValueToActOn = newName;
                            Game.Instance.QueueAbilityUse( QAU );
                        }

                        // The window closes only after all renames are queued.
                        this.ShouldBeDrawnNextGUIFrame = false;
                        return;
                    }
                } );
            EndRow();
            SetFromControls();
        }
        public override void PerformPreGUILogic()
        {
            // Runs before each GUI frame, so a multiplayer client can never keep this window open.
            if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient )
                this.ShouldBeDrawnNextGUIFrame = false;
        }
        protected override void SubclassPreShow()
        {
            for ( int i = 0; i < lineItems.Count; i++ )
            {
                ManagePlayersLineItem LineItem = lineItems[ i ];
                // Rows beyond the number of accounts are hidden and disabled.
                bool Exists = i < World.Instance.AllPlayerAccounts.Count;
                LineItem.NameTextbox.IsEnabled = LineItem.NameTextbox.IsVisible = Exists;
                LineItem.KickButton.IsEnabled = LineItem.KickButton.IsVisible = Exists;
                if ( Exists )
                {
                    PlayerAccount Account = World.Instance.AllPlayerAccounts[ i ];
                    LineItem.NameTextbox.SetText( Account.Username );
                    // A connected player's name is read-only here, which matches the check in
                    // Save.
                    LineItem.NameTextbox.IsEnabled = !Account.DoNotReferenceOnClient_IsConnected;
                    // Kick appears only for connected accounts other than the local player, so the
                    // local player cannot kick themselves.
                    LineItem.KickButton.IsEnabled = LineItem.KickButton.IsVisible = Account.DoNotReferenceOnClient_IsConnected
                                                                      && Account.PlayerPrimaryKeyID != Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID;
                }
            }
        }
        protected override bool SubclassPreRender()
        {
            // Re-centred before every render, then the base pre-render decides the return value.
            CenterWindow();

            return base.SubclassPreRender();
        }
    }

    /// <summary>
    /// The controls of one row, added to the parent window inside the row the caller opened with
    /// BeginRow.
    /// </summary>
    public class ManagePlayersLineItem
    {
        public readonly ZenmevelTextbox NameTextbox;
        public readonly ZenmevelButton KickButton;
        public ManagePlayersLineItem( AbstractZenmevelWindow ParentWindow, int Index )
        {
            //name
            this.NameTextbox = ParentWindow.AddTextbox( 150, 27, "" );
            
            // Looks up the account by the captured Index when clicked, so it acts on whoever holds
            // that slot at that moment, and does nothing if the slot is gone or the player is not
            // connected.
            this.KickButton = ParentWindow.AddButton( 150, 26, Language.Current.GetValue("Kick"), delegate( bool IsLeftButton )
            {
                if ( Index < 0 || Index >= World.Instance.AllPlayerAccounts.Count )
                    return;
                PlayerAccount player = World.Instance.AllPlayerAccounts[ Index ];
                if ( !player.DoNotReferenceOnClient_IsConnected )
                    return; //shouldn't have been able to get here

                // Hides the menu while the confirmation is shown; confirming kicks the player and
                // keeps it hidden, and cancelling shows it again.
                ParentWindow.ShouldBeDrawnNextGUIFrame = false; //close current menu temporarily

                ConfirmPopup.Instance.Show( Language.Current.GetValue("ConfirmKickHeader"),
                                            string.Format(Language.Current.GetValue("ConfirmKickContent"),player.Username),
				        delegate( bool IsLeftButton2 )
				        {
                            player.KickPlayer( false ); //without destructive reset
                            ParentWindow.ShouldBeDrawnNextGUIFrame = false; //close the current menu forever
                        },
			    		delegate( bool IsLeftButton2 )
				        {
                            ParentWindow.ShouldBeDrawnNextGUIFrame = true; //back to the manage players screen
                        } );
            } );
            // Moves the button down by one after it is created; the button is 26 high and the
            // textbox 27.
            this.KickButton.childBounds.y += 1;
        }
    }
