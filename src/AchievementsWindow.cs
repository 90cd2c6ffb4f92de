/*
 * Lists the player's achievements and counts how many are done. SubclassInit builds the controls
 * once: a summary label, a toggle set of achievements, a description label and a Close button.
 * SubclassPreShow refills the set from Achievement.AchievementTypesInDisplayOrder. The set's label
 * delegate looks up each item's completion whenever it builds that item's text, so dates come
 * straight from the statistics. Show opens the window or, when it is already up and initialized,
 * refills it at once.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The achievements in their display order, each marked done (with its date) or not, from the
/// statistics kept for this installation's player. Clicking one shows its description.
/// </summary>
public class AchievementsWindow : AbstractZenmevelWindow
{
    public enum AchievementsWindowTab
    {
        Achievements
    }

    public static AchievementsWindow Instance = new AchievementsWindow();

    private AchievementsWindowTab currentTab = AchievementsWindowTab.Achievements;
    private ZenmevelLabel summaryLabel = null;
    private ZenmevelButtonToggleSet<Achievement> achievementsButtonSet = null;
    private ZenmevelLabel descriptionLabel = null;

    private AchievementsWindow()
    {
        AllowsDragging = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
        ToolbarText = Language.Current.GetValue( "WindowHeader_Achievements" );
        summaryLabel = AddLabel( 600, 20, "" );
        achievementsButtonSet = this.AddButtonToggleSet<Achievement>( 600, 400, ZenmevelSize.Create( 590, 22 ), null,
            delegate( Achievement Item, bool IsDoubleClick, bool IsRightClick )
            {
                // Clearing first keeps exactly one achievement selected. The description label
                // then shows that one's name and description on two lines.
                achievementsButtonSet.ClearSelection();
                achievementsButtonSet.AddSelectedItem( Item );
                descriptionLabel.SetText( Item.Name + "\n" + Item.Description );
            },
            delegate( Achievement Item )
            {
                ZenmevelGUIContent content = ZenmevelGUIContent.GetNextFree();
                DateTime completedAt;
                // A completed entry gets its short date in light green, and any other entry is
                // grey. "[#ffffff]" switches the colour back to white for whatever text follows.
                if ( GetCompletedAchievements().TryGetValue( Item.Type, out completedAt ) )
                    content.Text = Item.Name + "  [#80ff80](" + completedAt.ToShortDateString() + ")[#ffffff]";
                else
                    content.Text = "[#808080]" + Item.Name + "[#ffffff]";
                return content;
            } );
        descriptionLabel = AddLabel( 600, 60, "" );
        BeginRow();
        // This empty 500-wide label pushes the 100-wide Close button to the right edge of the
        // 600-wide rows above.
        AddLabel( 500, 20, "" );
        AddButton( 100, 26, Language.Current.GetValue( "Close" ), delegate( bool IsRightClick )
        {
            ShouldBeDrawnNextGUIFrame = false;
        } );
        EndRow();
        SetFromControls();
    }

    public void Show( AchievementsWindowTab Tab )
    {
        currentTab = Tab;
        // When the window is already visible, the list is rebuilt so new completions appear.
        // Before initialization there are no controls to refill.
        if ( !ShouldBeDrawnNextGUIFrame )
            ShouldBeDrawnNextGUIFrame = true;
        else if ( HasInitialized )
            SubclassPreShow();
    }

    private static Dictionary<AchievementType, DateTime> GetCompletedAchievements()
    {
        return Game.Instance.GameSettings.AllTimeStatistics.Achievements;
    }

    protected override void SubclassPreShow()
    {
        achievementsButtonSet.ClearItems();
        descriptionLabel.SetText( "" );
        int shown = 0;
        int done = 0;
        for ( int i = 0; i < Achievement.AchievementTypesInDisplayOrder.Count; i++ )
        {
            Achievement achievement;
            if ( !Achievement.Achievements.TryGetValue( Achievement.AchievementTypesInDisplayOrder[i], out achievement ) )
                continue;
            // Skipped entries count in neither total. With 10 types in order, 2 not displayed and
            // 3 of the rest completed, the summary gets done 3 and shown 8.
            if ( !achievement.IsValid || !achievement.IsToBeDisplayed )
                continue;
            achievementsButtonSet.AddItem( achievement );
            shown++;
            if ( GetCompletedAchievements().ContainsKey( achievement.Type ) )
                done++;
        }
        summaryLabel.SetText( string.Format( Language.Current.GetValue( "AchievementsCompleted" ), done, shown ) );
    }

    protected override bool SubclassPreRender()
    {
        CenterWindow();
        return true;
    }
}
