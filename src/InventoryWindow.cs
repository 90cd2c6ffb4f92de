/*
 * Lists the player's parts in one of three views: unequipped inventory, parts fitted to pods, or
 * archived. The parts appear as a grid of icon buttons, filtered and sorted by the chosen
 * comparison. Show builds the controls on first use and calls ReinitializeSlots. ReinitializeSlots
 * rebuilds the comparison choices for the current parts, keeps the previous choice if it is still
 * offered, applies its filter and sort, and refills the grid. The view buttons, the sort dropdown
 * and HandleNotificationOfChangeFromAbilityProcessing repeat that rebuild. Right-clicking a part
 * queues an ability that carries the part's PrimaryKeyID, and the bottom buttons leave for other
 * screens.
 */
using System.Collections.Generic;

public class InventoryWindow : AbstractZenmevelWindow
{
    public static InventoryWindow Instance = new InventoryWindow();

    /// <summary>
    /// This is a reused buffer for the Equipped view. GetDisplayedPartsList fills and returns it,
    /// and ReinitializeSlots clears it after copying the contents into its own list.
    /// </summary>
    private static readonly List<SystemModule> stored_EquippedModules = new List<SystemModule>();

    private InventoryWindow.ListType ShowingListType = InventoryWindow.ListType.Unequipped;
    /// <summary>
    /// Holds one button per ListType value before Length, indexed by the enum's integer value.
    /// </summary>
    private readonly ZenmevelButton[] listPickingButtons = new ZenmevelButton[3];
    private ZenmevelFlowButtons flowButtons = null;
    private ZenmevelSingleSelectDropdown<SystemModuleComparison> comparisonSelect = null;

    private ZenmevelButton cityMapButton = null;
    private ZenmevelButton customizationButton = null;
    private ZenmevelButton inventoryButton = null;
    private ZenmevelButton storeButton = null;

    private InventoryWindow()
    {
        this.IsPaletteStyleWindow = true;
        this.AllowsDragging = false;
        this.DrawLayer = DrawLayer.PreGUI_LowestWorldMapPopups;
        this.CanBeAutoClosed = false;
        this.OverrideBackgroundStyle = Game.defPanelTextWhite;
        this.ToolbarTextCharacterSize = 14f;
        this.ToolbarTextFont = BitmapFontType.SpaceExplorerBlackOutline;
        this.ShouldDrawUnderlyingBox = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        this.ShowingListType = InventoryWindow.ListType.Unequipped;
        InventoryWindow.stored_EquippedModules.Clear();
        if ( this.HasInitialized )
        {
            // The guard is needed because comparisonSelect is created only in SubclassInit and is
            // still null before then.
            this.comparisonSelect.SetItems( null );
        }
    }

    protected override void SubclassInit()
    {
        AddLabel( 922, 40, Language.Current.GetValue( "Inventory" ), BitmapFontType.SpaceExplorerGiant, 26f ).CenterHorizontally = true;

        // Empty labels here and below only add spacing.
        AddLabel( 20, 10, "" );

        BeginRow();
        for ( InventoryWindow.ListType listType = InventoryWindow.ListType.Unequipped; listType < InventoryWindow.ListType.Length; listType++ )
        {
            // The copy gives each delegate its own value; a captured for-loop variable is shared,
            // so without it every button would set Length.
            InventoryWindow.ListType listTypeForDelegate = listType;
            // The label key is built from the enum name, for example "InventoryListType_Archived".
            this.listPickingButtons[(int)listType] = AddButton( 313, 26, Language.Current.GetValue( "InventoryListType_" + listType ), delegate ( bool userClicked )
            {
                this.ShowingListType = listTypeForDelegate;
                ReinitializeSlots();
            } );
        }
        EndRow();

        AddLabel( 20, 10, "" );

        BeginRow();
        AddLabel( 14, 10, "" );
        this.flowButtons = AddFlowButtons( 890, 548, 74, 74, null,
            delegate ( TextLine line, bool IsDoubleClick, bool IsRightClick )
            {
                // Only right clicks act, and only on lines whose Tag is a SystemModule.
                if ( !IsRightClick )
                    return;
                if ( line.Tag == null || !( line.Tag is SystemModule ) )
                    return;
                SystemModule systemModule = (SystemModule)line.Tag;
                AbilityType rightAction = this.GetRightClickAction();
                // The Equipped view maps to None, so right clicks there do nothing.
                if ( rightAction == AbilityType.None )
                    return;
                QueuedAbilityUse queuedAbilityUse = QueuedAbilityUse.Create( rightAction );
                // The part is identified by its PrimaryKeyID; the grid is not refreshed here but
                // through the change notification.
                queuedAbilityUse.IntMagnitude = systemModule.PrimaryKeyID;
                Game.Instance.QueueAbilityUse( queuedAbilityUse );
            } ,
            delegate ( TextLine line )
            {
                // Hovering passes the part to ExoCustomizationWindow for its mouseover display.
                if ( line.Tag == null || !( line.Tag is SystemModule ) )
                    return;
                SystemModule systemModule = (SystemModule)line.Tag;
                ExoCustomizationWindow.Instance.ModuleMouseover( systemModule );
            }
            );
        this.flowButtons.SpacingBetweenRowsY = 20;
        this.flowButtons.TextOffsetY = -22;
        AddLabel( 14, 10, "" );
        EndRow();

        AddLabel( 20, 12, "" );

        BeginRow();
        AddAutosizedOneLineLabel( Language.Current.GetValue( "SortBy" ), BitmapFontType.SpaceExplorerBlackOutline, 13f );
        this.comparisonSelect = this.AddSingleSelect<SystemModuleComparison>( 350, 26, null, delegate ( SystemModuleComparison NewSelection )
        {
            ReinitializeSlots();
        }, delegate ( SystemModuleComparison Item )
        {
            return Item.GetName();
        } );
        EndRow();

        AddLabel( 20, 20, "" );

        BeginRow();
        this.cityMapButton = AddButton( 110, 26, Language.Current.GetValue( "ReturnToCityMap" ), delegate ( bool a )
        {
            Close();
        } );
        this.customizationButton = AddButton( 110, 26, Language.Current.GetValue( "ReturnToCustomization" ), delegate ( bool a )
        {
            Close();
            ExoCustomizationWindow.Instance.ReShow();
        } );
        this.inventoryButton = AddButton( 110, 26, Language.Current.GetValue( "OpenInventory" ), delegate ( bool a ) 
        {
        } );
        // This screen's own button does nothing and is always drawn highlighted.
        this.inventoryButton.UnselectedStyle = this.inventoryButton.SelectedStyle = Game.defButtonHighlighted;
        this.storeButton = AddButton( 110, 26, Language.Current.GetValue( "SwitchToStore" ), delegate ( bool a )
        {
            Close();
            StoreWindow.Instance.Show();
        } );
        EndRow();

        SetFromControls();
        CenterWindow();
    }

    /// <summary>
    /// Closing also resets the view to Unequipped, clears the buffer and empties the dropdown.
    /// </summary>
    private void Close()
    {
        this.ShouldBeDrawnNextGUIFrame = false;
        ReinitializeForNewGame();
    }

    protected override bool SubclassPreRender()
    {
        CenterWindow();
        float start = 0f;
        // The bottom buttons are laid out left to right, each starting 7 units after the previous
        // one's xMax. The store button is hidden and disabled during a mission.
        this.cityMapButton.childBounds.x = start;
        this.cityMapButton.SetText( Language.Current.GetValue( World.Instance.GetIsInMission() ? "ReturnToMission" : "ReturnToCityMap" ) );
        this.customizationButton.childBounds.x = this.cityMapButton.childBounds.xMax + 7f;
        this.inventoryButton.childBounds.x = this.customizationButton.childBounds.xMax + 7f;
        this.storeButton.childBounds.x = this.inventoryButton.childBounds.xMax + 7f;
        this.storeButton.IsEnabled = this.storeButton.IsVisible = !World.Instance.GetIsInMission();
        return base.SubclassPreRender();
    }

    public void Show()
    {
        if ( !this.HasInitialized )
            Init();
        // While the mission result window is open, Show returns after initializing and displays
        // nothing.
        if ( MissionResultWindow.Instance.ShouldBeDrawnNextGUIFrame ) return;
        ReinitializeSlots();
        this.ShouldBeDrawnNextGUIFrame = true;
    }

    private void ReinitializeSlots()
    {
        SystemModuleComparison oldComparison = this.comparisonSelect.GetSelectedItem();
        // The dropdown is emptied before WorkingComparisonsList is rebuilt for the new parts.
        this.comparisonSelect.SetItems( null );
        // Filter and Sort receive this copy rather than the world's own lists.
        List<SystemModule> DisplayedParts = new List<SystemModule>();
        DisplayedParts.AddRange( this.GetDisplayedPartsList() );
        SystemModuleComparison.SetWorkingComparisonsListForModules( DisplayedParts, EntitySystemCategory.None );
        // The previous comparison survives only if the rebuilt list still offers it; otherwise the
        // first item is selected.
        if ( !SystemModuleComparison.WorkingComparisonsList.Contains( oldComparison ) )
            oldComparison = null;
        this.comparisonSelect.SetItems( SystemModuleComparison.WorkingComparisonsList );
        this.comparisonSelect.SetSelectedItem( oldComparison );
        this.comparisonSelect.SetSelectionToFirstItemIfCurrentlyNull();
        this.comparisonSelect.GetSelectedItem().Filter( DisplayedParts, EntitySystemCategory.None );
        this.comparisonSelect.GetSelectedItem().Sort( DisplayedParts, EntitySystemCategory.None, true );
        List<TextLine> TextToDisplay = new List<TextLine>();
        for ( int index = 0; index < DisplayedParts.Count; ++index )
        {
            SystemModule systemModule = DisplayedParts[index];
            string text = systemModule.RarityData.ColorString + this.comparisonSelect.GetSelectedItem().GetDisplayStringFor( systemModule, EntitySystemCategory.None );
            TextLine textLine = new TextLine( (IGameImage)systemModule.TypeData.Icon, text, BitmapFontType.SpaceExplorerBlackOutline, 13f, ColorMath.White, 500, systemModule );
            // Parts flagged as new get the "new" overlay image.
            if ( systemModule.IsNew )
                textLine.OverlayImage = Game.imgNewText;
            // The background boxes follow the part's rarity for normal and highlighted states.
            textLine.AddBackgroundBoxTypes( systemModule.RarityData.defNormal, systemModule.RarityData.defHighlighted );
            TextToDisplay.Add( textLine );
        }
        this.flowButtons.SetItems( TextToDisplay);
        InventoryWindow.stored_EquippedModules.Clear();
        for ( InventoryWindow.ListType listType = InventoryWindow.ListType.Unequipped; listType < InventoryWindow.ListType.Length; listType++ )
        {
            ZenmevelButton listPickingButton = this.listPickingButtons[(int)listType];
            // Only the button of the current view is highlighted.
            listPickingButton.UnselectedStyle = listPickingButton.SelectedStyle = this.ShowingListType == listType ? Game.defButtonHighlighted : Game.defButton;
        }
    }

    public void HandleNotificationOfChangeFromAbilityProcessing()
    {
        // Rebuilds the grid from the current world lists so that changes, such as a part being
        // archived, appear.
        ReinitializeSlots();
    }

    private AbilityType GetRightClickAction()
    {
        switch ( this.ShowingListType )
        {
            case InventoryWindow.ListType.Unequipped:
                return AbilityType.ArchivePart;
            case InventoryWindow.ListType.Equipped:
                return AbilityType.None;
            case InventoryWindow.ListType.Archived:
                return AbilityType.UnarchivePart;
            default:
                return AbilityType.None;
        }
    }

    /// <summary>
    /// Unequipped and Archived return World's lists directly, while Equipped gathers the modules
    /// from every pod into the shared buffer.
    /// </summary>
    private List<SystemModule> GetDisplayedPartsList()
    {
        switch ( this.ShowingListType )
        {
            case InventoryWindow.ListType.Unequipped:
                return World.Instance.InventoryParts;
            case InventoryWindow.ListType.Equipped:
                InventoryWindow.stored_EquippedModules.Clear();
                // Walks every pod's systems and their modules; empty system and module slots are
                // null and are skipped.
                for ( int podIndex = 0; podIndex < World.Instance.AllExoPods.Count; ++podIndex )
                {
                    ExoPod pod = World.Instance.AllExoPods[podIndex];
                    for ( int systemIndex = 0; systemIndex < pod.Systems.Count; ++systemIndex )
                    {
                        EntitySystem system = pod.Systems[systemIndex];
                        if ( system == null )
                            continue;
                        for ( int moduleIndex = 0; moduleIndex < system.Modules.Count; ++moduleIndex )
                        {
                            SystemModule module = system.Modules[moduleIndex];
                            if ( module != null )
                                InventoryWindow.stored_EquippedModules.Add( module );
                        }
                    }
                }
                return InventoryWindow.stored_EquippedModules;
            case InventoryWindow.ListType.Archived:
                return World.Instance.ArchivedParts;
            default:
                return null;
        }
    }

    protected override bool CustomHandleKeyboard( KeyBind Bind )
    {
        switch ( Bind )
        {
            // The cancel key closes the window; other keys return false and are left to other
            // handling.
            case KeyBind.OpenMenuSlashCancel:
                Close();
                return true;
            default:
                return false;
        }
    }

    private enum ListType
    {
        Unequipped,
        Equipped,
        Archived,
        /// <summary>
        /// Length is a count sentinel, used as the loop bound and matching the three-button array.
        /// </summary>
        Length,
    }
}
