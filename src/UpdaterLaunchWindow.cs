/*
 * A single shared window lists the official and beta updates and the already-downloaded ones in
 * one label, with Cancel and a button that hides the window and calls Game.StartUpdateProcess.
 * SubclassInit builds the controls once, and each SubclassPreShow rebuilds the label text from the
 * game's lists.
 */
using System.Text;

/// <summary>
/// Lists the official and beta updates found by the update check and those already downloaded,
/// and starts the update process (Game.StartUpdateProcess), whose progress UpdateProgress shows.
/// </summary>
public class UpdaterLaunchWindow : AbstractZenmevelWindow
{
    public static UpdaterLaunchWindow Instance = new UpdaterLaunchWindow();

    private ZenmevelLabel updatesLabel = null;
    private ZenmevelButton startButton = null;
    private readonly StringBuilder workingText = new StringBuilder();

    private UpdaterLaunchWindow()
    {
        AllowsDragging = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
        ToolbarText = Language.Current.GetValue( "MainMen_btnUpdates" );
        updatesLabel = AddLabel( 450, 200, "" );
        BeginRow();
        AddButton( 200, 26, Language.Current.GetValue( "Cancel" ), delegate( bool IsRightClick )
        {
            ShouldBeDrawnNextGUIFrame = false;
        } );
        AddLabel( 50, 20, "" );
        startButton = AddButton( 200, 26, Language.Current.GetValue( "StartUpdate" ), delegate( bool IsRightClick )
        {
            ShouldBeDrawnNextGUIFrame = false;
            Game.Instance.StartUpdateProcess();
        } );
        EndRow();
        SetFromControls();
    }

    protected override void SubclassPreShow()
    {
        // Empties the reused builder so text from an earlier showing is not kept.
        workingText.Length = 0;
        AppendUpdates( Language.Official, Game.Instance.OfficialUpdates );
        AppendUpdates( Language.Beta, Game.Instance.BetaUpdates );
        AppendUpdates( Language.Current.GetValue( "DownloadedUpdates" ), Game.Instance.DownloadedUpdates );
        updatesLabel.SetText( workingText.ToString() );
        // Downloaded updates alone do not offer the button: with 0 official, 0 beta and 2
        // downloaded, it is hidden and disabled.
        startButton.IsEnabled = startButton.IsVisible = Game.Instance.OfficialUpdates.Count > 0 || Game.Instance.BetaUpdates.Count > 0;
    }

    private void AppendUpdates( string Heading, System.Collections.Generic.List<VersionData> Updates )
    {
        // An empty list adds no heading line at all.
        if ( Updates.Count == 0 )
            return;
        // Versions 5 and 7 under heading H give the line "H: 5 7" followed by a newline.
        workingText.Append( Heading ).Append( ':' );
        for ( int i = 0; i < Updates.Count; i++ )
            workingText.Append( ' ' ).Append( Updates[i].VersionNumber );
        workingText.Append( '\n' );
    }

    protected override bool SubclassPreRender()
    {
        // Recentered before every render, since dragging is turned off.
        CenterWindow();
        return true;
    }
}
