/*
 * Main-menu multiplayer chooser: a singleton window with three stacked 300x60 buttons for direct
 * connect, LAN search and cancel. Each button hands control to another window by clearing this
 * window's ShouldBeDrawnNextGUIFrame and setting the target window's. The two connection buttons
 * first check trial mode; when it is in effect they show an explanatory popup and leave this
 * window open.
 */
using System;

public class MultiplayerWindow : AbstractZenmevelWindow
{
	public static MultiplayerWindow Instance = new MultiplayerWindow();
	private MultiplayerWindow()
	{
		// Dragging is turned off; SubclassPreRender recenters the window every frame in any case.
		this.AllowsDragging = false;
	}
	protected override void SubclassReinitializeForNewGame()
	{
	}
	protected override void SubclassInit()
	{
		ToolbarText = Language.Current.GetValue( "MainMen_btnMultiPlayer" );
		int width = 300;
		int height = 60;

		AddButton( width, height, Language.Current.GetValue( "MainMen_btnMultiPlayerServerDirectConnect" ), BitmapFontType.SpaceExplorerBlackOutline,
			delegate ( Boolean Check )
			{
				if ( Game.Instance.IsTrialModeEffective )
				{
					Popup.Instance.Show( Language.Current.GetValue( "NoMultiplayerInTrialMode_Header" ),
						Language.Current.GetValue( "NoMultiplayerInTrialMode_Explanation" ), false, OptOutType.None );
				}
				else
				{
					// This window is hidden before the direct-connect window is shown, so only one
					// of the two is drawn on the next GUI frame.
					ShouldBeDrawnNextGUIFrame = false;
					DirectConnectWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
				}
			}
		);
		AddButton( width, height, Language.Current.GetValue( "MainMen_btnMultiPlayerServerOnLAN" ), BitmapFontType.SpaceExplorerBlackOutline,
			delegate ( Boolean Check )
			{
				if ( Game.Instance.IsTrialModeEffective )
				{
					Popup.Instance.Show( Language.Current.GetValue( "NoMultiplayerInTrialMode_Header" ),
						Language.Current.GetValue( "NoMultiplayerInTrialMode_Explanation" ), false, OptOutType.None );
				}
				else
				{
					ShouldBeDrawnNextGUIFrame = false;
					FindLANGameWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
				}
			}
		);
		AddButton( width, height, Language.Current.GetValue( "Cancel" ), BitmapFontType.SpaceExplorerBlackOutline, delegate ( Boolean Check )
		{
			ShouldBeDrawnNextGUIFrame = false;
			MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
		} );

		SetFromControls();
	}
	protected override bool SubclassPreRender()
	{
		CenterWindow();
		return true;
	}
}
