/*
 * Shows the local player's profile statistics in a centred window that cannot be dragged.
 * SubclassInit builds two side-by-side labels, one for statistic names and one for values, plus
 * switch and close buttons. SubclassPreShow refills both labels from the current profile, joining
 * entries with newlines so the nth name sits beside the nth value. Show opens the window if it is
 * hidden, or refreshes the text in place if it is already open and initialized.
 */
using System.Collections.Generic;

/// <summary>
/// The current profile's statistics (time played, games played, won and lost, top score), with the
/// way to switch to another profile.
/// </summary>
public class ProfileStatisticsWindow : AbstractZenmevelWindow
{
    public static ProfileStatisticsWindow Instance = new ProfileStatisticsWindow();

    private ZenmevelLabel namesLabel = null;
    private ZenmevelLabel valuesLabel = null;
    /// <summary>
    /// Reused buffers, cleared on each refresh; rows pair up only if both lists get the same number
    /// of entries.
    /// </summary>
    private readonly List<string> workingLabels = new List<string>();
    private readonly List<string> workingValues = new List<string>();

    private ProfileStatisticsWindow()
    {
        AllowsDragging = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
        ToolbarText = Language.Current.GetValue( "WindowHeader_ProfileStatistics" );
        BeginRow();
        namesLabel = AddLabel( 250, 140, "" );
        valuesLabel = AddLabel( 200, 140, "" );
        EndRow();
        BeginRow();
        AddButton( 200, 26, Language.Current.GetValue( "SwitchProfile" ), delegate( bool IsRightClick )
        {
            ShouldBeDrawnNextGUIFrame = false;
            LoadProfileWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
        } );
        AddLabel( 50, 20, "" );
        AddButton( 200, 26, Language.Current.GetValue( "Close" ), delegate( bool IsRightClick )
        {
            ShouldBeDrawnNextGUIFrame = false;
        } );
        EndRow();
        SetFromControls();
    }

    public void Show()
    {
        if ( !ShouldBeDrawnNextGUIFrame )
            ShouldBeDrawnNextGUIFrame = true;
        else if ( HasInitialized )
            SubclassPreShow();
    }

    protected override void SubclassPreShow()
    {
        PlayerProfile profile = Game.Instance.CurrentLocalPlayerProfile;
        workingLabels.Clear();
        workingValues.Clear();
        // With no profile, both lists stay empty, so the labels are blanked and the toolbar keeps
        // its earlier text.
        if ( profile != null )
        {
            ToolbarText = string.Format( Language.Current.GetValue( "ProfileName" ), profile.ProfileName );
            profile.PopulateLabels( workingLabels, true, false );
            profile.PopulateValues( workingValues, true, false, false, false );
            workingLabels.Add( Language.Current.GetValue( "Statistic_TopScore" ) );
            // "#,##0" groups thousands, so 1234567 becomes 1,234,567 with the current culture's
            // separator.
            workingValues.Add( profile.TopScore.ToString( "#,##0" ) );
        }
        namesLabel.SetText( string.Join( "\n", workingLabels.ToArray() ) );
        valuesLabel.SetText( string.Join( "\n", workingValues.ToArray() ) );
    }

    protected override bool SubclassPreRender()
    {
        CenterWindow();
        return true;
    }
}
