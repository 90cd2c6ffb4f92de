using UnityEngine;

public class ComicWindow : AbstractZenmevelWindow
{
	public static ComicWindow Instance = new ComicWindow();

	const int GRID_HEIGHT = 395; //425 default setting for v0.123
	 
	private ZenmevelGrid comicGrid = null;

	private ZenmevelButton closeButton = null;

	public bool ShouldGoToStartGameMenuOnClose = false;

	#region ConstructorsAndInitialization
	private ComicWindow()
	{
		this.AllowsDragging = false;
		this.SuppressesGameHUD = true;
		this.ShouldDrawUnderlyingBox = false;
		this.ShouldDrawUnderlyingDarkness = true;
	}
	protected override void SubclassReinitializeForNewGame()
	{
	}
	/// <summary>
	/// Layout is one row: a 130-wide spacer, the 670-wide comic grid, a 20-wide spacer, then the
	/// close button.
	/// </summary>
	protected override void SubclassInit ()
	{
		int Width = 670; //670 default setting for v0.123

		this.BeginRow();
		this.AddLabel( 130, 10, "" ); //spacer in front of the comic grid

		this.comicGrid = this.AddZenmevelGrid( Width, GRID_HEIGHT ); //425 default setting for v0.123
		this.comicGrid.FreezeFirstRow = false;
		this.comicGrid.BackgroundStyle = null;
		this.comicGrid.DisableDrawingOfDividers = true;
		this.comicGrid.UseDefinedBoundsEvenIfActualContentIsSmaller = true;
		this.comicGrid.NeverHideOrFadeOutRows = true;
        {
			{
				// Minimum and maximum width are both 670 so the single column can neither grow nor
				// shrink.
				ZenmevelGridColumnDefinition Column = this.comicGrid.AddColumn();
				Column.MinimumWidth = Width; //register with official grid system
				Column.MaximumWidth = Width; //also register with grid system
				// Loads images Comic/0 through Comic/4, one per row, each row held at exactly 1024
				// high.
				for ( int i = 0; i < 5; i++ )
				{
					ZenmevelGridRow Row = this.comicGrid.AddRow();
					Row.MinimumHeight = 1024;
					Row.MaximumHeight = 1024;

					ZenmevelGridCell Cell = Row.AddCell( Game.Instance.LoadImage( "Comic/"+i, 1024, CompressionType.None, TextureWrapMode.Clamp ) );
				}
			}
        }
		this.AddLabel( 20, 10, "" ); //spacer in front of the close button

		ZenmevelButton btn = this.AddButton( 160, 40, Language.Current.GetValue( "Close" ),
			delegate( bool rightClick ) {
				this.Close();
			} );
		this.closeButton = btn;
		btn.FontType = BitmapFontType.SpaceExplorerBlackOutline;
		btn.SelectedStyle = Game.defButtonDark;
		btn.UnselectedStyle = Game.defButtonDark;

		this.EndRow();
		this.SetFromControls();
	}
	#endregion

	protected override void SubclassPreShow()
	{
		// The button text is reset on every show because the same static instance serves both the
		// plain viewer and the new-game flow.
		if ( this.ShouldGoToStartGameMenuOnClose )
			this.closeButton.SetText( Language.Current.GetValue( "ClickWhenFinished" ) );
		else
			this.closeButton.SetText( Language.Current.GetValue( "Close" ) );
		this.CenterTopWindow( 0 );
	}

	protected override bool SubclassPreRender()
	{
		// Recentered on every render as well as on show, so the window stays centered if the
		// screen size changes.
		this.CenterTopWindow( 0 );
		return true;
	}

	// Called when the window should be closed
	public void Close()
	{
		this.ShouldBeDrawnNextGUIFrame = false;

		// The new-world popup only follows a close when the flag is set; the flag is never cleared
		// here.
		if ( this.ShouldGoToStartGameMenuOnClose )
			MainMenu.Instance.DoStartNewWorldPopup(); //can't make this an event, due to making the popup invoke this window presumably
	}

	// Makes the cancel key be treated as if the user clicked on the Close button
	protected override bool CustomHandleKeyboard( KeyBind Bind )
	{
		if ( Bind == KeyBind.OpenMenuSlashCancel )
		{
			this.Close();
			return true;
		}
		return false;
	}
}
