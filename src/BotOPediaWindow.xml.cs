/*
 * Shows a single window, kept as a static singleton, that lists enemy bot types in a grid with
 * name, level, category and how many were fought in the last mission. SubclassInit lays out a row
 * of tab labels and then a unioned area. Each control in that area is registered under a tab in
 * tabSpecificControls through StartAddingControlsToTab and AddControlToCurrentTab, and an OK
 * button comes last. Show hides every registered control and shows the requested tab's controls.
 * For the Bots tab it also rebuilds the grid from the entity-type lookup, so the list is refreshed
 * each time the window opens.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BotOPediaWindow : AbstractZenmevelWindow
{
    #region Public Singleton, and Constructor

    /// <summary> This is created once, when the game is launched </summary>
    public static BotOPediaWindow Instance = new BotOPediaWindow();

    /// <summary>
    /// The constructor is private, so Instance is the only object. Dragging is turned off here
    /// once, and the HUD suppression flag is set once here.
    /// </summary>
    private BotOPediaWindow() {
        this.AllowsDragging = false;
        this.SuppressesGameHUD = true;
    }

    #endregion Public Singleton and Constructor
    #region Types

    /// <summary>
    /// Length is not a tab but a count, used to size arrays and to bound loops over the real tabs.
    /// New tabs must go before it with consecutive values.
    /// </summary>
    public enum BotOPediaWindowTab
    {
        Bots = 0,
        Length = 1,
    }


    #endregion

    #region Fields

    private const BotOPediaWindowTab DEFAULT_TAB = BotOPediaWindowTab.Bots;
    private BotOPediaWindowTab currentTab = BotOPediaWindowTab.Bots;
    /// <summary>
    /// The array is sized from Length, so each tab value cast to int is a valid index.
    /// </summary>
    private readonly ZenmevelButton[] tabButtons = new ZenmevelButton[(int)BotOPediaWindowTab.Length];

    #region Tab-specific elements

    /// <summary>
    /// Maps each tab to the controls that belong to it, so a switch can hide them all and then show
    /// one list.
    /// </summary>
    private Dictionary<BotOPediaWindowTab, List<AbstractZenmevelControl>> tabSpecificControls = new Dictionary<BotOPediaWindowTab, List<AbstractZenmevelControl>>();
    /// <summary>
    /// AddControlToCurrentTab adds to this tab's list. It is set by StartAddingControlsToTab, so
    /// that call must come first.
    /// </summary>
    private BotOPediaWindowTab tabCurrentlyAddingControlsTo = BotOPediaWindowTab.Bots;

    #region Bots

    /// <summary>
    /// A static scratch list that PopulateGrid clears and refills on every refresh instead of
    /// allocating a new list.
    /// </summary>
    private static readonly List<GameEntityTypeData> tempStatic_entityTypeDataList = new List<GameEntityTypeData>();
    private ZenmevelGrid botsGrid = null;
    private ZenmevelButton closeButton = null;
    private const int GRID_HEIGHT = 375;
    #endregion Bots

    #endregion Tab-specific elements

    #endregion Fields

    #region Virtual overrides to implement from AbstractZenmevelWindow

    protected override void SubclassReinitializeForNewGame() {
        // ...Likely nothing to do
    }

    //Called when the tab changes.
    private void SwitchToTab(BotOPediaWindowTab NewTab, bool IsForPreShow) {
        // IsForPreShow forces a full refresh even when the tab is unchanged, so the highlight and
        // the visible controls can be rebuilt.
        if (this.currentTab != NewTab || IsForPreShow) {
            // The old tab's button is reverted before currentTab changes. Otherwise its index
            // would be lost and the button would stay yellow.
            this.tabButtons[(int)this.currentTab].RevertTextColorToDefault();
            this.currentTab = NewTab;
            this.tabButtons[(int)this.currentTab].TextColor = ColorMath.Yellow;
            this.HideAllTabSpecificElements();
            // Closing any open dropdown or active textbox stops input from staying on a control
            // that is about to be hidden.
            ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();
            this.ShowElementsForTab(this.currentTab);
        }
    }

    private void StartAddingControlsToTab(BotOPediaWindowTab Tab) {
        this.tabCurrentlyAddingControlsTo = Tab;
        // A tab gets its list the first time it is targeted. Calling this again for the same tab
        // appends to that list rather than replacing it.
        if (!this.tabSpecificControls.ContainsKey(this.tabCurrentlyAddingControlsTo))
            this.tabSpecificControls.Add(this.tabCurrentlyAddingControlsTo, new List<AbstractZenmevelControl>());
        this.StartNewAlternateContentForUnionedArea();
    }

    private void AddControlToCurrentTab(AbstractZenmevelControl Control) {
        // Throws KeyNotFoundException if StartAddingControlsToTab has not yet created a list for
        // the current target tab.
        this.tabSpecificControls[this.tabCurrentlyAddingControlsTo].Add(Control);
    }

    private void HideAllTabSpecificElements() {
        // Hides the controls of every tab, not just the current one, so no other tab's controls
        // stay visible after a switch.
        foreach (KeyValuePair<BotOPediaWindowTab, List<AbstractZenmevelControl>> kvp in this.tabSpecificControls) {
            foreach (AbstractZenmevelControl control in kvp.Value)
                control.IsVisible = false;
        }
    }

    private void ShowElementsForTab(BotOPediaWindowTab Tab) {
        // The dictionary indexer throws for a tab that never had controls registered. Showing the
        // Bots tab also rebuilds its grid, so its data refreshes every time and not only once.
        List<AbstractZenmevelControl> controlsInTab = this.tabSpecificControls[Tab];
        foreach (AbstractZenmevelControl control in controlsInTab)
            control.IsVisible = true;

        // Add special handlers for each tab
        if (Tab == BotOPediaWindowTab.Bots)
            this.PopulateGrid();
    }

    protected override void SubclassInit() {
        // Ends up holding the last label made in the tab loop. That label is centred after layout,
        // and with only Bots before Length it is the single tab label.
        ZenmevelLabel titleLabel = null;

        #region TABS

        this.BeginRow();
        // Each tab label's text comes from a language key built from the enum name, for example
        // BotOPediaWindowTab_Bots.
        for (BotOPediaWindowTab tab = BotOPediaWindowTab.Bots; tab < BotOPediaWindowTab.Length; tab++) {
            titleLabel = this.AddLabel(200, 26, Language.Current.GetValue("BotOPediaWindowTab_" + tab.ToString()),
                BitmapFontType.SpaceExplorerBlackOutline, 13f);
        }
        this.EndRow();
        this.EndLayoutHorizontalSectionAndStartAnother();

        #endregion TABS

        this.BeginUnionedArea();

        #region BOTS

        this.StartAddingControlsToTab(BotOPediaWindowTab.Bots);

        // The header labels and the grid columns share these widths, so the two line up.
        const int cellNameWidth = 200;
        const int cellLevelWidth = 70;
        const int cellCatWidth = 100;
        const int cellLastFightWidth = 120;

        #region Header

        // The header labels are not passed to AddControlToCurrentTab, so hiding tabs does not hide
        // them. The 6-pixel narrower name label and the +4 and -2 kerning nudge the header text
        // over the columns.
        this.BeginRow();
        ZenmevelLabel cellLabel = this.AddLabel(cellNameWidth - 6, 20, Language.Current.GetValue("BotOPedia_Name"), BitmapFontType.SpaceExplorerBlackOutline, 14);
        cellLabel.InnerColor = ColorMath.LightYellow;
        cellLabel.CenterHorizontally = true;

        base.KerningAdjustNextControlWithinRowXMin(4);
        cellLabel = this.AddLabel(cellLevelWidth, 20, Language.Current.GetValue("BotOPedia_Level"), BitmapFontType.SpaceExplorerBlackOutline, 14);
        cellLabel.InnerColor = ColorMath.LightYellow;
        cellLabel.CenterHorizontally = true;

        base.KerningAdjustNextControlWithinRowXMin(-2);
        cellLabel = this.AddLabel(cellCatWidth, 20, Language.Current.GetValue("BotOPedia_Category"), BitmapFontType.SpaceExplorerBlackOutline, 14);
        cellLabel.InnerColor = ColorMath.LightYellow;
        cellLabel.CenterHorizontally = true;

        cellLabel = this.AddLabel(cellLastFightWidth, 20, Language.Current.GetValue("BotOPedia_LastFightCount"), BitmapFontType.SpaceExplorerBlackOutline, 14);
        cellLabel.InnerColor = ColorMath.LightYellow;
        cellLabel.CenterHorizontally = true;
        this.EndRow();
        // spacer row
        this.AddLabel(4, 4, "");
        // Allows 2 pixels between each of the four columns: 200+2+70+2+100+2+120 = 496 pixels of
        // grid width.
        int headerWidth = cellNameWidth + 2 + cellLevelWidth + 2 + cellCatWidth + 2 + cellLastFightWidth;

        #endregion Header

        // Assigns botsGrid and registers it under the Bots tab in one step, so it is hidden and
        // shown together with that tab.
        this.AddControlToCurrentTab(this.botsGrid = this.AddZenmevelGrid(headerWidth, BotOPediaWindow.GRID_HEIGHT));
        this.botsGrid.DisableDrawingOfDividers = true;
        // PopulateGrid adds only data rows, so the first row is not frozen as a header.
        this.botsGrid.FreezeFirstRow = false;

        ZenmevelGridColumnDefinition gridColumn;
        // Columns are added in the same order as the header labels and the cells PopulateGrid adds
        // to each row. Setting the minimum equal to the maximum pins each column to its header
        // width.
        gridColumn = this.botsGrid.AddColumn();
        gridColumn.MinimumWidth = cellNameWidth;
        gridColumn.MaximumWidth = cellNameWidth;

        gridColumn = this.botsGrid.AddColumn();
        gridColumn.MinimumWidth = cellLevelWidth;
        gridColumn.MaximumWidth = cellLevelWidth;

        gridColumn = this.botsGrid.AddColumn();
        gridColumn.MinimumWidth = cellCatWidth;
        gridColumn.MaximumWidth = cellCatWidth;

        gridColumn = this.botsGrid.AddColumn();
        gridColumn.MinimumWidth = cellLastFightWidth;
        gridColumn.MaximumWidth = cellLastFightWidth;
        #endregion Bots

        #region Close Button

        // The button is not registered with any tab, so it stays visible whatever tab is shown.
        // Clicking it only clears ShouldBeDrawnNextGUIFrame, the same as Close.
        this.closeButton = this.AddButton(200, 26, Language.Current.GetValue("OK"), delegate
        {
            base.ShouldBeDrawnNextGUIFrame = false;
        });

        #endregion Close Button

        // The title is centred after this call using Bounds.width. For example, a 600-wide window
        // and a 200-wide label give x = 200.
        this.SetFromControls();

        // Center our title text
        titleLabel.childBounds.x = this.Bounds.width / 2 - titleLabel.childBounds.width / 2;
        titleLabel.CenterHorizontally = true;
    }

    //One-time calculations right before showing this window. Usually used for setting it to be specific dimensions.
    protected override void SubclassPreShow() {
        // Position close button
        this.closeButton.childBounds.y = this.Bounds.height - this.closeButton.childBounds.height;
        // Bottom-centres the button: the line above puts its bottom edge on the window's bottom,
        // and here a width of 600 with a 200-wide button gives x = 200.
        this.closeButton.childBounds.x = this.Bounds.width / 2 - this.closeButton.childBounds.width / 2;

        this.CenterWindow();
    }

    protected override bool SubclassPreRender() {
        // The window is recentred on every render as well as in SubclassPreShow.
        this.CenterWindow();
        return true;
    }

    public void Show(BotOPediaWindowTab Tab) {
        // Does nothing when the window is already open, so a second call cannot change the tab of
        // a visible window.
        if (!this.ShouldBeDrawnNextGUIFrame) {
            if (!this.HasInitialized)
                this.PreShow();
            this.ShouldBeDrawnNextGUIFrame = true;
            // currentTab is set directly rather than through SwitchToTab, so the tab button
            // colours are left unchanged.
            this.currentTab = Tab;
            this.HideAllTabSpecificElements();
            this.ShowElementsForTab(this.currentTab);
        }
    }

    private void PopulateGrid() {
        this.botsGrid.ClearRowCellContents(0, true); // clear head and data rows
        BotOPediaWindow.tempStatic_entityTypeDataList.Clear();
        // Walks every entity type between Invalid and Length and keeps only the three enemy
        // categories. The switch has no default, so all other categories are skipped.
        for (GameEntityType type = GameEntityType.Invalid + 1; type < GameEntityType.Length; type++) {
            GameEntityTypeData entityType = GameEntityTypeData.Lookup[(int)type];
            switch (entityType.Category) {
                case GameEntityCategory.NormalEnemy:
                case GameEntityCategory.SpecialSeedingEnemy:
                case GameEntityCategory.BossEnemy:
                    BotOPediaWindow.tempStatic_entityTypeDataList.Add(entityType);
                    break;
            }
        }
        // Sorts by category enum value first and then by name string comparison, so each
        // category's enemies appear together in name order.
        BotOPediaWindow.tempStatic_entityTypeDataList.Sort((Left, Right) => {
            int compare = Left.Category.CompareTo(Right.Category);

            if (compare != 0)
                return compare;

            return Left.Name.CompareTo(Right.Name);
        });

        for (int i = 0; i < BotOPediaWindow.tempStatic_entityTypeDataList.Count; i++) {
            GameEntityTypeData entityType = BotOPediaWindow.tempStatic_entityTypeDataList[i];
            ZenmevelGridRow row = this.botsGrid.AddRow();
            row.MinimumHeight = 20;
            row.MaximumHeight = 20;

            ZenmevelGridCell cell = row.AddCell(entityType.Name, BitmapFontType.SpaceExplorerBlackOutline, 13);

            cell = row.AddCell(entityType.CalculateRobotLevel().ToString(), BitmapFontType.SpaceExplorerBlackOutline, 13);

            cell = row.AddCell(Language.Current.GetValue("GameEntityCategory_" + entityType.Category), BitmapFontType.SpaceExplorerBlackOutline, 13);

            // The count stays empty when the type is absent from LastMissionBots. Special-seeding
            // enemies show a question mark, and every other type shows the count from the first
            // matching entry.
            String lastFightCount = "";
            if (entityType.Category == GameEntityCategory.SpecialSeedingEnemy)
                lastFightCount = "?";
            else {
                for (int j = 0; j < World.Instance.LastMissionBots.Length; j++) {
                    LastMissionBot lmb = World.Instance.LastMissionBots[j];
                    // Matches on Type and stops at the first match, so any later entry for the
                    // same type is ignored.
                    if (lmb.TypeData.Type != entityType.Type)
                        continue;
                    lastFightCount = lmb.CountForLastMission.ToString();
                    break;
                }
            }

            cell = row.AddCell(lastFightCount, BitmapFontType.SpaceExplorerBlackOutline, 13);
        }
    }

    public void Close() {
        // Only clears the draw flag. The tab state and grid rows are kept until the next Show.
        this.ShouldBeDrawnNextGUIFrame = false;
    }

    protected override bool CustomHandleKeyboard(KeyBind Bind) {
        // The cancel key closes the window and returns true. Any other key returns false.
        if (Bind == KeyBind.OpenMenuSlashCancel) {
            this.Close();
            return true;
        }

        return false;
    }

    #endregion Virtual overrides to implement from AbstractZenmevelWindow

}
