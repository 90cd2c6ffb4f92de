using System.Collections.Generic;

/// <summary>
/// The part picker that ExoCustomizationWindow opens beside one module slot of an exo system: the
/// inventory parts that can go in that slot, and removing the part that is there. Choosing queues
/// the same InstallSystemModule ability the exo window uses; the list is refreshed when the ability
/// has been processed. Closing brings the exo window back.
/// </summary>
public class SystemModuleSelectionWindow : AbstractZenmevelWindow
{
    public static SystemModuleSelectionWindow Instance = new SystemModuleSelectionWindow();

    private int exoID = -1;
    private int systemID = -1;
    private int moduleSlotIndex = -1;
    private ZenmevelPoint anchorPoint = ZenmevelPoint.Create( 0, 0 );
    private FourDirection openDirection = FourDirection.South;

    private ZenmevelLabel currentPartLabel = null;
    private ZenmevelButtonToggleSet<SystemModule> partsButtonSet = null;
    private ZenmevelButton removeButton = null;
    private readonly List<SystemModule> workingParts = new List<SystemModule>();

    private SystemModuleSelectionWindow()
    {
        AllowsDragging = false;
        DrawLayer = DrawLayer.PreGUI_SystemModuleSelectorPopup;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        exoID = -1;
        systemID = -1;
        moduleSlotIndex = -1;
    }

    protected override void SubclassInit()
    {
        currentPartLabel = AddLabel( 300, 20, "" );
        partsButtonSet = this.AddButtonToggleSet<SystemModule>( 300, 260, ZenmevelSize.Create( 300, 26 ), null,
            delegate( SystemModule Item, bool IsDoubleClick, bool IsRightClick )
            {
                Install( Item );
            },
            delegate( SystemModule Item )
            {
                ZenmevelGUIContent content = ZenmevelGUIContent.GetNextFree();
                content.Text = Item.GetDisplayName( true, "[#ffffff]" );
                return content;
            } );
        BeginRow();
        removeButton = AddButton( 145, 26, Language.Current.GetValue( "RemovePart" ), delegate( bool IsRightClick )
        {
            Install( null );
        } );
        AddButton( 145, 26, Language.Current.GetValue( "Close" ), delegate( bool IsRightClick )
        {
            Close();
        } );
        EndRow();
        SetFromControls();
    }

    /// <summary>
    /// Opens the picker for one slot; Point is the screen point beside the slot and Direction the
    /// side of it on which the picker opens.
    /// </summary>
    public void Show( int ExoID, int SystemID, int ModuleSlotIndex, ZenmevelPoint Point, FourDirection Direction )
    {
        exoID = ExoID;
        systemID = SystemID;
        moduleSlotIndex = ModuleSlotIndex;
        anchorPoint = Point;
        openDirection = Direction;
        if ( !ShouldBeDrawnNextGUIFrame )
            ShouldBeDrawnNextGUIFrame = true;
        else if ( HasInitialized )
            SubclassPreShow();
    }

    public void Close()
    {
        ShouldBeDrawnNextGUIFrame = false;
        exoID = -1;
        systemID = -1;
        moduleSlotIndex = -1;
        ExoCustomizationWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
    }

    /// <summary>
    /// The system and slot the picker is open for; null and -1 when it is not open.
    /// </summary>
    public void GetRelatedSystemAndModuleSlotIndex( out EntitySystem System, out int ModuleSlotIndex )
    {
        System = null;
        ModuleSlotIndex = -1;
        if ( !ShouldBeDrawnNextGUIFrame )
            return;
        ExoPod exo = World.Instance.FindExoPodByID( exoID );
        if ( exo == null )
            return;
        for ( int i = 0; i < exo.Systems.Count; i++ )
        {
            if ( exo.Systems[i] != null && exo.Systems[i].PrimaryKeyID == systemID )
            {
                System = exo.Systems[i];
                ModuleSlotIndex = moduleSlotIndex;
                return;
            }
        }
    }

    public void HandleNotificationOfChangeFromAbilityProcessing()
    {
        if ( HasInitialized )
            SubclassPreShow();
    }

    /// <summary>
    /// Refills the list with the inventory parts eligible for the system, best first.
    /// </summary>
    protected override void SubclassPreShow()
    {
        EntitySystem sys;
        int slotIndex;
        GetRelatedSystemAndModuleSlotIndex( out sys, out slotIndex );
        partsButtonSet.ClearItems();
        if ( sys == null || slotIndex < 0 || slotIndex >= sys.Modules.Count )
        {
            currentPartLabel.SetText( "" );
            removeButton.IsEnabled = removeButton.IsVisible = false;
            return;
        }
        SystemModule current = sys.Modules[slotIndex];
        currentPartLabel.SetText( current == null ? Language.Current.GetValue( "EmptySlot" ) : current.GetDisplayName( true, "[#ffffff]" ) );
        removeButton.IsEnabled = removeButton.IsVisible = current != null;

        workingParts.Clear();
        for ( int i = 0; i < World.Instance.InventoryParts.Count; i++ )
        {
            SystemModule part = World.Instance.InventoryParts[i];
            if ( part.GetIsEligibleToGoIn( sys ) )
                workingParts.Add( part );
        }
        workingParts.Sort( delegate( SystemModule m1, SystemModule m2 ) { return m1.CompareTo( m2 ); } );
        for ( int i = 0; i < workingParts.Count; i++ )
            partsButtonSet.AddItem( workingParts[i] );
    }

    /// <summary>
    /// Queues InstallSystemModule for the slot with the part, or with no part to take it out.
    /// </summary>
    private void Install( SystemModule Part )
    {
        if ( World.Instance.GetIsInMission() )
            return;
        ExoPod exo = World.Instance.FindExoPodByID( exoID );
        EntitySystem sys;
        int slotIndex;
        GetRelatedSystemAndModuleSlotIndex( out sys, out slotIndex );
        if ( exo == null || sys == null )
            return;
        QueuedAbilityUse ability = QueuedAbilityUse.Create( AbilityType.InstallSystemModule );
        ability.Magnitude = exo.PrimaryKeyID;
        ability.TargetPoint.X = exo.Systems.IndexOf( sys );
        ability.TargetPoint.Y = slotIndex;
        ability.OriginPoint.X = Part == null ? -1 : Part.PrimaryKeyID;
        Game.Instance.QueueAbilityUse( ability );
    }

    protected override bool SubclassPreRender()
    {
        int x = anchorPoint.X;
        int y = anchorPoint.Y;
        switch ( openDirection )
        {
            case FourDirection.North:
                y -= (int)Bounds.height;
                break;
            case FourDirection.West:
                x -= (int)Bounds.width;
                break;
        }
        SetX( x );
        SetY( y );
        return true;
    }

    protected override bool CustomHandleKeyboard( KeyBind Bind )
    {
        if ( Bind == KeyBind.OpenMenuSlashCancel )
        {
            Close();
            return true;
        }
        return false;
    }
}
