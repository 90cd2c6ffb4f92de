/*
 * Shows and edits the installed modules of one exo at a time in a single shared window, chosen by
 * an index into World.Instance.AllExoPods. SubclassInit builds 64x64 slot buttons (three for each
 * of five weapon positions, plus blocks for the reactor, shield, propulsion and computer systems)
 * and lays them out on a 74-pixel grid. Clicking a slot opens SystemModuleSelectionWindow anchored
 * beside it; while that picker is open, SubclassPreRender hides the other blocks and highlights
 * the chosen slot. ReinitializeSlotsFromCurrentlyViewedExo refreshes icons and visibility when the
 * viewed exo changes or ability processing reports a change. Stripping parts queues uninstall
 * abilities rather than editing modules here.
 */
using System;

public class ExoCustomizationWindow : AbstractZenmevelWindow
{
    /// <summary>
    /// Only instance of the window, since the constructor is private; the four backdrop images
    /// below are static and are assigned in SubclassInit.
    /// </summary>
    public static ExoCustomizationWindow Instance = new ExoCustomizationWindow();
    /// <summary>
    /// Portraits drawn by RenderBackdrops behind the first slot of each non-weapon block; they stay
    /// null until SubclassInit loads them.
    /// </summary>
    private static GameImage imgReactorCore;
    private static GameImage imgShields;
    private static GameImage imgPropulsionSystem;
    private static GameImage imgComputerSystem;

    #region Fields
    /// <summary>
    /// Index into World.Instance.AllExoPods; it is not range-checked when set, so every read goes
    /// through GetCurrentlyViewedExo, which yields null for an out-of-range value.
    /// </summary>
    private int CurrentlyViewingExoIndex = 0;

    /// <summary>
    /// One inner array per weapon position 0 to 4, each filled with three buttons in SubclassInit;
    /// a position maps to an actual system through ExoPod.GetSystemIndexFromWeaponIndex, which
    /// returns -1 when the exo has none.
    /// </summary>
    private readonly ZenmevelButton[][] WeaponSystemModuleSlots = new ZenmevelButton[5][];
    /// <summary>
    /// The array lengths set how many slot buttons each block has, and every loop in this class
    /// uses them; a system with fewer modules gets its extra buttons hidden by
    /// ReinitializeSlotsFromCurrentlyViewedExo.
    /// </summary>
    private readonly ZenmevelButton[] ReactorSystemModuleSlots = new ZenmevelButton[4];
    private readonly ZenmevelButton[] ShieldSystemModuleSlots = new ZenmevelButton[3];
    private readonly ZenmevelButton[] PropulsionSystemModuleSlots = new ZenmevelButton[3];
    private readonly ZenmevelButton[] ComputerSystemModuleSlots = new ZenmevelButton[5];
    private ZenmevelButtonTextlineSet StatsButtonSet = null;
    private ZenmevelLabel CurrentExoLabel = null;
    private ZenmevelButton NextExoButton = null;
    private ZenmevelButton PreviousExoButton = null;
    private ZenmevelButton CustomizationButton = null;
    private ZenmevelButton InventoryButton = null;
    private ZenmevelButton StoreButton = null;
    private ZenmevelButton StripExoButton = null;
    private ZenmevelButton WarpInExoButton = null;
    private ZenmevelButton cityMapButton = null;

    /// <summary>
    /// Reactor slot positions recorded at the end of SubclassInit; SubclassPreRender moves the
    /// reactor slots up and back relative to these each frame, and the reactor click handler
    /// anchors the picker from them.
    /// </summary>
    private ZenmevelPoint[] originalChildBoundsTopLeftOfReactorSlots = new ZenmevelPoint[4];

    /// <summary>
    /// The static buffer collects module tooltip text in ModuleMouseover, and tooltipBuffer
    /// collects inherent-effect lines while the stats list is rebuilt.
    /// </summary>
    private static readonly ZenmevelCharacterDoubleBuffer moduleMouseoverBuffer = new ZenmevelCharacterDoubleBuffer();
    private readonly ZenmevelCharacterDoubleBuffer tooltipBuffer = new ZenmevelCharacterDoubleBuffer();
    #endregion
    #region lightweight methods
    /// <summary>
    /// Fixed window style: not draggable, not closed automatically, drawn on the world-map popup
    /// layer without the usual underlying box.
    /// </summary>
    private ExoCustomizationWindow()
    {
        IsPaletteStyleWindow = true;
        AllowsDragging = false;
        DrawLayer = DrawLayer.PreGUI_LowestWorldMapPopups;
        CanBeAutoClosed = false;
        OverrideBackgroundStyle = Game.defPanelTextWhite;
        ToolbarTextCharacterSize = 14f;
        ToolbarTextFont = BitmapFontType.SpaceExplorerBlackOutline;
        ShouldDrawUnderlyingBox = false;
    }

    /// <summary>
    /// Only the viewed index is reset; buttons, images and layout built by SubclassInit are kept
    /// for the next game.
    /// </summary>
    protected override void SubclassReinitializeForNewGame()
    {
        CurrentlyViewingExoIndex = 0;
    }

    #endregion
    #region Init
    /// <summary>
    /// Runs once, when Show finds HasInitialized false. Controls are created first, then
    /// positioned, then the window is sized from them; the positioning reads widths and heights of
    /// already-created controls, and SetFromControls has to follow placement.
    /// </summary>
    protected override void SubclassInit()
    {
        // Load Images
        imgReactorCore = Game.Instance.LoadImage("CustomizationPortraits/ReactorCore", 256, CompressionType.None, UnityEngine.TextureWrapMode.Clamp);
        imgShields = Game.Instance.LoadImage("CustomizationPortraits/Shields", 256, CompressionType.None, UnityEngine.TextureWrapMode.Clamp);
        imgPropulsionSystem = Game.Instance.LoadImage("CustomizationPortraits/PropulsionSystem", 256, CompressionType.None, UnityEngine.TextureWrapMode.Clamp);
        imgComputerSystem = Game.Instance.LoadImage("CustomizationPortraits/ComputerSystem", 256, CompressionType.None, UnityEngine.TextureWrapMode.Clamp);

        // Initialize block of weapon module slot buttons. Polulate buttons on early because they are using engine code for 'grid' aspect
        for (int i = 0; i < WeaponSystemModuleSlots.Length; i++)
        {
            // Each weapon position gets exactly three slots; a weapon system with fewer modules
            // has the rest hidden later.
            WeaponSystemModuleSlots[i] = new ZenmevelButton[3];
        }
        for (int i = 0; i < WeaponSystemModuleSlots.Length; i++)
        {
            for (int j = 0; j < WeaponSystemModuleSlots[i].Length; j++)
            {
                // Per-iteration copies, because a delegate capturing the for-loop variables
                // directly would see their final values (5 and 3) on every click.
                int weaponIndexForDelegate = i;
                int moduleIndexForDelegate = j;
                ZenmevelButton button = WeaponSystemModuleSlots[i][j] = AddButton(64, 64, "", delegate
                {
                    // Modules cannot be changed during a mission, so the click does nothing then.
                    if (World.Instance.GetIsInMission()) return;

                    ExoPod exo = GetCurrentlyViewedExo();
                    if (exo == null) return;
                    // -1 means the exo has no weapon system at this position, so there is nothing
                    // to pick a part for.
                    int systemIndex = exo.GetSystemIndexFromWeaponIndex(weaponIndexForDelegate);
                    if (systemIndex == -1) return;
                    EntitySystem sys = exo.GetSystemByIndex(systemIndex);
                    if (sys == null) return;

                    EntitySystem alreadyHandledSys;
                    int alreadyHandledIndex;
                    // The picker reports the system and slot it currently serves; clicking that
                    // same slot again closes it, so the button toggles the picker.
                    SystemModuleSelectionWindow.Instance.GetRelatedSystemAndModuleSlotIndex(out alreadyHandledSys, out alreadyHandledIndex);
                    if (alreadyHandledSys == sys && alreadyHandledIndex == moduleIndexForDelegate)
                    {
                        SystemModuleSelectionWindow.Instance.Close();
                        return;
                    }

                    ZenmevelButton btn = WeaponSystemModuleSlots[weaponIndexForDelegate][moduleIndexForDelegate];
                    // childBounds are relative to the window, so the window's Bounds origin is
                    // added to get the screen point the picker is anchored to.
                    ZenmevelPoint point = ZenmevelPoint.Create(UnityEngine.Mathf.RoundToInt(btn.childBounds.x + Bounds.x), UnityEngine.Mathf.RoundToInt(btn.childBounds.y + Bounds.y));
                    FourDirection dir;

                    // The picker opens away from the slot's side of the layout: the top row
                    // (positions 0 to 2) opens south 80 px below, the left column (3) opens east
                    // 80 px to the right, the right column (4) opens west with a 20 px shift.
                    // Example: position 0, slot 1 has childBounds (138, 64); in a window at (100,
                    // 50) the anchor is (238, 114) and after +80 becomes (238, 194).
                    switch (weaponIndexForDelegate)
                    {
                        case 0:
                        case 1:
                        case 2:
                            dir = FourDirection.South;
                            point.Y += 80;
                            break;
                        case 3:
                            dir = FourDirection.East;
                            point.X += 80;
                            break;
                        case 4:
                            dir = FourDirection.West;
                            point.X -= 20;
                            break;
                        default:
                            return;
                    }

                    // This window's draw flag is cleared before the picker is shown, the same step
                    // the Inventory and Store buttons take before opening their windows.
                    ShouldBeDrawnNextGUIFrame = false;
                    // The picker receives primary key IDs of the exo and system, not object
                    // references, plus the slot index, anchor point and direction.
                    SystemModuleSelectionWindow.Instance.Show(exo.PrimaryKeyID, sys.PrimaryKeyID, moduleIndexForDelegate, point, dir);
                });
                // Hover shows the module's stats; an empty slot (null module) returns early, so no
                // tooltip is added from here for it.
                button.SetMouseoverDelegate(delegate
                {
                    ExoPod exo = GetCurrentlyViewedExo();
                    if (exo == null) return;
                    int systemIndex = exo.GetSystemIndexFromWeaponIndex(weaponIndexForDelegate);
                    if (systemIndex == -1) return;
                    EntitySystem sys = exo.GetSystemByIndex(systemIndex);
                    if (sys == null) return;
                    // Modules holds null entries for empty slots, which is why the null check
                    // follows.
                    SystemModule module = sys.Modules[moduleIndexForDelegate];
                    if (module == null) return;
                    ModuleMouseover(module);
                });
            }
        }

        //create each block of buttons
        Helper_InitSystemButtons(ReactorSystemModuleSlots, EntitySystemCategory.Reactor);
        Helper_InitSystemButtons(ShieldSystemModuleSlots, EntitySystemCategory.Shields);
        Helper_InitSystemButtons(PropulsionSystemModuleSlots, EntitySystemCategory.Propulsion);
        Helper_InitSystemButtons(ComputerSystemModuleSlots, EntitySystemCategory.Computer);

        // The chassis portrait is assigned to this label's Image each frame in SubclassPreRender;
        // the offsets position its texture and any text inside the 256x290 area.
        CurrentExoLabel = AddLabel(256, 290, "");
        CurrentExoLabel.TextureOffsetX = 24;
        CurrentExoLabel.TextureOffsetY = 10;
        CurrentExoLabel.ShouldDrawTextEvenWhenImageNotNull = true;
        CurrentExoLabel.CenterHorizontally = true;
        CurrentExoLabel.TextOffsetX = 64;
        CurrentExoLabel.TextOffsetY = 20;

        // List of stat lines rebuilt every frame by SubclassPreRender; a line's Tag carries its
        // description string, which becomes the hover tooltip.
        StatsButtonSet = AddButtonTextlineSet(280, 220, null, null);
        StatsButtonSet.SetItemMouseoverDelegate((TextLine Item) =>
        {
            // Header and blank lines are created without a tag, so they produce no tooltip.
            if ( Item.Tag == null || !( Item.Tag is string ))
                return;

            // The tooltip is added only while the mouse point lies inside the set's last adjusted
            // screen bounds; its text is the line, a blank line, then the description, at width
            // 600.
            var mousePos = new UnityEngine.Vector2();
            mousePos.x = ZenmevelMouseInput.Instance.ScreenPoint.X;//less risk of errors for now
            mousePos.y = ZenmevelMouseInput.Instance.ScreenPoint.Y;
            if ( StatsButtonSet.lastAdjustedScreenBounds.Contains( mousePos ))
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Item.DrawnText + "\n\n" + Item.Tag + "\n", BitmapFontType.MirForParagraphs, 13f, TooltipLinePriorityType.Normal, 0, 0, TooltipAnchoringType.None, 600 );
        } );
        StatsButtonSet.CenterTextHorizontally = false;

        // Add Control buttons at bottom
        NextExoButton = AddButton(130, 26, Language.Current.GetValue("NextExo"), (bool a) =>
        {
            // Wraps to the first exo after the last; with three exos, index 2 goes to 0. With no
            // exos the index stays 0 and GetCurrentlyViewedExo returns null.
            CurrentlyViewingExoIndex++;
            if (CurrentlyViewingExoIndex >= World.Instance.AllExoPods.Count)
                CurrentlyViewingExoIndex = 0;
            // Needed after any index change, because SubclassPreRender only restyles and hides
            // slots and never fills icons or makes slots visible again.
            ReinitializeSlotsFromCurrentlyViewedExo();
        });
        PreviousExoButton = AddButton(130, 26, Language.Current.GetValue("PreviousExo"), (bool a) =>
        {
            // Wraps to the last exo; with an empty list this gives -1, which GetCurrentlyViewedExo
            // treats as no exo.
            CurrentlyViewingExoIndex--;
            if (CurrentlyViewingExoIndex < 0)
                CurrentlyViewingExoIndex = World.Instance.AllExoPods.Count - 1;
            ReinitializeSlotsFromCurrentlyViewedExo();
        });
        cityMapButton = AddButton(110, 26, Language.Current.GetValue("ReturnToCityMap"), (bool a) =>
        {
            // Close clears the draw flag and then calls ReinitializeForNewGame.
            Close();
        });
        CustomizationButton = AddButton(110, 26, Language.Current.GetValue("ReturnToCustomization"), (bool a) =>
        {
            // Doesn't do anything, we're already at the Customization page
        });
        // Both styles are set to the highlighted style so this button permanently marks the
        // current page.
        CustomizationButton.UnselectedStyle = CustomizationButton.SelectedStyle = Game.defButtonHighlighted;
        InventoryButton = AddButton(110, 26, Language.Current.GetValue("OpenInventory"), (bool a) =>
        {
            ShouldBeDrawnNextGUIFrame = false;
            InventoryWindow.Instance.Show();
        });
        StoreButton = AddButton(110, 26, Language.Current.GetValue("SwitchToStore"), (bool a) =>
        {
            ShouldBeDrawnNextGUIFrame = false;
            StoreWindow.Instance.Show();
        });
        WarpInExoButton = AddButton(250, 52, Language.Current.GetValue("WarpInExo"), BitmapFontType.SpaceExplorerGiant, (bool a) =>
        {
            // Only acts when the exo has a mission incarnation that is not on the map;
            // SubclassPreRender hides this button in all other cases.
            ExoPod pod = GetCurrentlyViewedExo();
            if ( pod.CurrentMissionIncarnationNotOnTheMap == null )
                return;
            Game.Helper_DoSwitchToExo( pod );
            ShouldBeDrawnNextGUIFrame = false;
        } );
        // Larger text with a raised offset to fit the 250x52 button.
        WarpInExoButton.CharacterSize = 30f;
        WarpInExoButton.TextOffset.Y = -18;

        StripExoButton = AddButton(160, 26, Language.Current.GetValue("RemoveAllParts"), (bool a) =>
        {
            // The removal runs in the confirmation callback, not on the click itself.
            ConfirmPopup.Instance.Show(Language.Current.GetValue("RemoveAllParts_Confirm_Header"), Language.Current.GetValue("RemoveAllParts_Confirm_Body"), (bool b) =>
            {
                // Mission state and the viewed exo are read again inside the callback, since they
                // can change between the click and the confirmation.
                if (World.Instance.GetIsInMission()) return;
                ExoPod exo = GetCurrentlyViewedExo();
                if (exo == null) return;

                // Queues one InstallSystemModule ability per occupied slot: Magnitude carries the
                // exo key, TargetPoint carries (system index, slot index) and OriginPoint.X of -1
                // marks an uninstall. Example: a module in system 2, slot 1 queues TargetPoint (2,
                // 1). Nothing is removed here directly; slots are refreshed when
                // HandleNotificationOfChangeFromAbilityProcessing is called.
                for (int i = 0; i < exo.Systems.Count; i++)
                {
                    EntitySystem system = exo.GetSystemByIndex(i);
                    for (int j = 0; j < system.Modules.Count; j++)
                    {
                        SystemModule module = system.Modules[j];
                        if (module == null) continue;
                        QueuedAbilityUse ability = QueuedAbilityUse.Create(AbilityType.InstallSystemModule);
                        ability.Magnitude = exo.PrimaryKeyID;
                        ability.TargetPoint.X = i;
                        ability.TargetPoint.Y = j;
                        ability.OriginPoint.X = -1;// uninstall
                        Game.Instance.QueueAbilityUse(ability);
                    }
                }
            }, null);
        });
        #endregion
        #region Positioning
        // Grid cell pitch is 74 px (64 slot plus 10 gap) from origin (64, 64): column n sits at x
        // = 64 + 74n and row m at y = 64 + 74m.
        ZenmevelPoint topLeftOfButtonBlock = ZenmevelPoint.Create(64, 64);
        int buttonSlotSize = 64;
        int buttonSeparation = 10;

        for (int i = 0; i < WeaponSystemModuleSlots.Length; i++)
        {
            for (int j = 0; j < WeaponSystemModuleSlots[i].Length; j++)
            {
                ZenmevelButton button = WeaponSystemModuleSlots[i][j];
                ZenmevelPoint buttonPos = ZenmevelPoint.ZeroZeroPoint;
                // Weapon positions 0, 1 and 2 fill the top row at columns 0-2, 4-6 and 8-10;
                // position 3 is column 0, rows 2-4; position 4 is column 10, rows 2-4. Example:
                // position 1, slot 2 lands at x = 64 + 74*6 = 508, y = 64.
                switch (i)
                {
                    case 0:
                        buttonPos.X = topLeftOfButtonBlock.X + (buttonSeparation + buttonSlotSize) * (j + 0);
                        buttonPos.Y = topLeftOfButtonBlock.Y;
                        break;
                    case 1:
                        buttonPos.X = topLeftOfButtonBlock.X + (buttonSeparation + buttonSlotSize) * (j + 4);
                        buttonPos.Y = topLeftOfButtonBlock.Y;
                        break;
                    case 2:
                        buttonPos.X = topLeftOfButtonBlock.X + (buttonSeparation + buttonSlotSize) * (j + 8);
                        buttonPos.Y = topLeftOfButtonBlock.Y;
                        break;
                    case 3:
                        buttonPos.X = topLeftOfButtonBlock.X + (buttonSeparation + buttonSlotSize) * (0);
                        buttonPos.Y = topLeftOfButtonBlock.Y + (buttonSeparation + buttonSlotSize) * (j + 2);
                        break;
                    case 4:
                        buttonPos.X = topLeftOfButtonBlock.X + (buttonSeparation + buttonSlotSize) * 10;
                        buttonPos.Y = topLeftOfButtonBlock.Y + (buttonSeparation + buttonSlotSize) * (j + 2);
                        break;
                    default:
                        break;
                }
                button.childBounds.x = buttonPos.X;
                button.childBounds.y = buttonPos.Y;
            }
        }
        for (int i = 0; i < ReactorSystemModuleSlots.Length; i++)
        {
            ZenmevelButton button = ReactorSystemModuleSlots[i];
            ZenmevelPoint buttonPos = ZenmevelPoint.ZeroZeroPoint;
            // Reactor slots form a 2x2 block at columns 4 and 6, rows 2 and 4, leaving a one-cell
            // gap between them; slot 3 lands at (508, 360).
            switch (i)
            {
                case 0:
                    buttonPos.X = topLeftOfButtonBlock.X + (buttonSeparation + buttonSlotSize) * 4;
                    buttonPos.Y = topLeftOfButtonBlock.Y + (buttonSeparation + buttonSlotSize) * 2;
                    break;
                case 1:
                    buttonPos.X = topLeftOfButtonBlock.X + (buttonSeparation + buttonSlotSize) * 6;
                    buttonPos.Y = topLeftOfButtonBlock.Y + (buttonSeparation + buttonSlotSize) * 2;
                    break;
                case 2:
                    buttonPos.X = topLeftOfButtonBlock.X + (buttonSeparation + buttonSlotSize) * 4;
                    buttonPos.Y = topLeftOfButtonBlock.Y + (buttonSeparation + buttonSlotSize) * 4;
                    break;
                case 3:
                    buttonPos.X = topLeftOfButtonBlock.X + (buttonSeparation + buttonSlotSize) * 6;
                    buttonPos.Y = topLeftOfButtonBlock.Y + (buttonSeparation + buttonSlotSize) * 4;
                    break;
            }
            button.childBounds.x = buttonPos.X;
            button.childBounds.y = buttonPos.Y;
        }
        for (int i = 0; i < ShieldSystemModuleSlots.Length; i++)
        {
            ZenmevelButton button = ShieldSystemModuleSlots[i];
            ZenmevelPoint buttonPos = ZenmevelPoint.ZeroZeroPoint;
            // Shields occupy column 2, rows 2-4, next to the left weapon column; propulsion below
            // uses column 8 in the same rows.
            buttonPos.X = topLeftOfButtonBlock.X + (buttonSeparation + buttonSlotSize) * 2;
            buttonPos.Y = topLeftOfButtonBlock.Y + (buttonSeparation + buttonSlotSize) * (2 + i);
            button.childBounds.x = buttonPos.X;
            button.childBounds.y = buttonPos.Y;
        }
        for (int i = 0; i < PropulsionSystemModuleSlots.Length; i++)
        {
            ZenmevelButton button = PropulsionSystemModuleSlots[i];
            ZenmevelPoint buttonPos = ZenmevelPoint.ZeroZeroPoint;
            buttonPos.X = topLeftOfButtonBlock.X + (buttonSeparation + buttonSlotSize) * 8;
            buttonPos.Y = topLeftOfButtonBlock.Y + (buttonSeparation + buttonSlotSize) * (2 + i);
            button.childBounds.x = buttonPos.X;
            button.childBounds.y = buttonPos.Y;
        }
        for (int i = 0; i < ComputerSystemModuleSlots.Length; i++)
        {
            ZenmevelButton button = ComputerSystemModuleSlots[i];
            ZenmevelPoint buttonPos = ZenmevelPoint.ZeroZeroPoint;

            // Computer slots form row 6, columns 3-7, with an extra 40 px shift right: slot 0 is
            // at x = 40 + 64 + 222 = 326, y = 64 + 444 = 508.
            buttonPos.X = 40 + topLeftOfButtonBlock.X + (buttonSeparation + buttonSlotSize) * (i + 3);
            buttonPos.Y = topLeftOfButtonBlock.Y + (buttonSeparation + buttonSlotSize) * 6;
            button.childBounds.x = buttonPos.X;
            button.childBounds.y = buttonPos.Y;
        }
        //top right
        CurrentExoLabel.childBounds.x = WeaponSystemModuleSlots[4][2].childBounds.xMax - CurrentExoLabel.childBounds.width + 80;
        CurrentExoLabel.childBounds.y = WeaponSystemModuleSlots[4][2].childBounds.yMax;
        //bottom left
        cityMapButton.childBounds.x = 0;
        // The bottom bar row lies 270 px below weapon position 3's last slot (yMax 424 gives y =
        // 694), and the 220-tall stats list ends 15 px above it at y = 459.
        cityMapButton.childBounds.y = WeaponSystemModuleSlots[3][2].childBounds.yMax + 270;
        StatsButtonSet.childBounds.x = cityMapButton.childBounds.x;
        StatsButtonSet.childBounds.y = cityMapButton.childBounds.y - 15 - StatsButtonSet.childBounds.height;
        //bottom border line
        int borderSpacing = 7;
        // Tab buttons are chained left to right with 7 px gaps, each x taken from the previous
        // button's xMax, so they must be placed in this order.
        CustomizationButton.childBounds.x = cityMapButton.childBounds.xMax + borderSpacing;
        CustomizationButton.childBounds.y = cityMapButton.childBounds.y;
        InventoryButton.childBounds.x = CustomizationButton.childBounds.xMax + borderSpacing;
        InventoryButton.childBounds.y = CustomizationButton.childBounds.y;
        StoreButton.childBounds.x = InventoryButton.childBounds.xMax + borderSpacing;
        StoreButton.childBounds.y = cityMapButton.childBounds.y;
        // Warp button starts 10 px right of Inventory and is bottom-aligned with it, so its taller
        // 52 px body extends upward.
        WarpInExoButton.childBounds.x = InventoryButton.childBounds.xMax + 10;
        WarpInExoButton.childBounds.y = InventoryButton.childBounds.yMax - WarpInExoButton.childBounds.height;
        //bottom right
        NextExoButton.childBounds.x = WeaponSystemModuleSlots[4][2].childBounds.xMax + topLeftOfButtonBlock.X - NextExoButton.childBounds.width;
        NextExoButton.childBounds.y = cityMapButton.childBounds.y;
        PreviousExoButton.childBounds.x = NextExoButton.childBounds.x - PreviousExoButton.childBounds.width - 3;
        PreviousExoButton.childBounds.y = cityMapButton.childBounds.y;
        StripExoButton.childBounds.x = PreviousExoButton.childBounds.x - StripExoButton.childBounds.width - 3;
        StripExoButton.childBounds.y = cityMapButton.childBounds.y;

        // Window size is derived from the placed controls, trimmed by 15 px in height, then
        // centered.
        SetFromControls();
        SetHeight(UnityEngine.Mathf.RoundToInt(Bounds.height - 15));//little adjustment
        CenterWindow();

        // Recorded after all placement; since childBounds are window-relative, these values stay
        // valid when CenterWindow moves the window each frame.
        for (int i = 0; i < ReactorSystemModuleSlots.Length; i++)
        {
            originalChildBoundsTopLeftOfReactorSlots[i].X = UnityEngine.Mathf.RoundToInt(ReactorSystemModuleSlots[i].childBounds.x);
            originalChildBoundsTopLeftOfReactorSlots[i].Y = UnityEngine.Mathf.RoundToInt(ReactorSystemModuleSlots[i].childBounds.y);
        }
    }

    private void Close()
    {
        // Hides the window and calls ReinitializeForNewGame; the keyboard cancel path and the city
        // map button both come here.
        ShouldBeDrawnNextGUIFrame = false;
        ReinitializeForNewGame();
    }
    //Support to init the button block for non-weapon modules
    private void Helper_InitSystemButtons(ZenmevelButton[] buttonArray, EntitySystemCategory systemCategory)
    {
        // Builds one button per array entry for a non-weapon block, capturing the slot index and
        // category per iteration so each closure keeps its own values.
        for (int i = 0; i < buttonArray.Length; i++)
        {
            int moduleIndexForDelegate = i;
            EntitySystemCategory systemCategoryForDelegate = systemCategory;
            ZenmevelButton button = buttonArray[i] = AddButton(64, 64, "", delegate
            {
                // Same guards and toggle logic as the weapon slot handler, but the system is
                // looked up by category.
                if (World.Instance.GetIsInMission()) return;
                ExoPod exo = GetCurrentlyViewedExo();
                if (exo == null) return;
                EntitySystem sys = exo.GetSystemOfCategory(systemCategoryForDelegate);
                if (sys == null) return;

                EntitySystem alreadyHandledSys;
                int alreadyHandledIndex;
                SystemModuleSelectionWindow.Instance.GetRelatedSystemAndModuleSlotIndex(out alreadyHandledSys, out alreadyHandledIndex);
                if (alreadyHandledSys == sys && alreadyHandledIndex == moduleIndexForDelegate)
                {
                    SystemModuleSelectionWindow.Instance.Close();
                    return;
                }

                // Reads the field array captured by the closure, so the button's bounds at click
                // time are used, including any reactor shift applied that frame.
                ZenmevelButton btn = buttonArray[moduleIndexForDelegate];
                ZenmevelPoint point = ZenmevelPoint.Create(UnityEngine.Mathf.RoundToInt(btn.childBounds.x + Bounds.x), UnityEngine.Mathf.RoundToInt(btn.childBounds.y + Bounds.y));
                FourDirection dir;
                // Direction follows where the block sits: computer (bottom row) opens north 40 px
                // up, propulsion (right side) opens west with a 20 px shift, shields (left side)
                // opens east 80 px over, reactor opens south.
                switch (systemCategoryForDelegate)
                {
                    case EntitySystemCategory.Computer:
                        dir = FourDirection.North;
                        point.Y -= 40;
                        break;
                    case EntitySystemCategory.Propulsion:
                        dir = FourDirection.West;
                        point.X -= 20;
                        break;
                    case EntitySystemCategory.Reactor:
                        dir = FourDirection.South;
                        // Reactor anchor uses the recorded top-row Y (index % 2 picks slot 0 or 1,
                        // both in row 2) instead of current childBounds, because SubclassPreRender
                        // moves reactor slots 150 px up while the picker is open. Example: row 2
                        // is y = 212; with the window at y = 50 every reactor slot, including 2
                        // and 3 in the lower row, anchors at 212 + 80 + 50 = 342.
                        point.Y = originalChildBoundsTopLeftOfReactorSlots[moduleIndexForDelegate % 2].Y + 80 + UnityEngine.Mathf.RoundToInt(Bounds.y);
                        break;
                    case EntitySystemCategory.Shields:
                        dir = FourDirection.East;
                        point.X += 80;
                        break;
                    default:
                        return;
                }

                ShouldBeDrawnNextGUIFrame = false;
                SystemModuleSelectionWindow.Instance.Show(exo.PrimaryKeyID, sys.PrimaryKeyID, moduleIndexForDelegate, point, dir);
            });
            button.SetMouseoverDelegate(delegate
            {
                ExoPod exo = GetCurrentlyViewedExo();
                if (exo == null) return;
                EntitySystem sys = exo.GetSystemOfCategory(systemCategoryForDelegate);
                if (sys == null) return;
                SystemModule module = sys.Modules[moduleIndexForDelegate];
                if (module == null) return;
                ModuleMouseover(module);
            });
        }
    }
    #endregion
    #region GetCurrentlyViewedExo
    private ExoPod GetCurrentlyViewedExo()
    {
        // Returns null for an empty list or an index left over from a list that has since shrunk,
        // instead of throwing.
        if (CurrentlyViewingExoIndex < 0 || CurrentlyViewingExoIndex >= World.Instance.AllExoPods.Count)
            return null;

        return World.Instance.AllExoPods[CurrentlyViewingExoIndex];
    }
    #endregion
    #region Draw Backdrops
    /// <summary>
    /// Draws each block's portrait up and to the left of its first slot; checking slot 0's
    /// visibility means a block hidden during part picking also hides its portrait.
    /// </summary>
    public void RenderBackdrops(UnityRenderer R)
    {
        // reactor core image
        if (ReactorSystemModuleSlots[0].IsVisible)
        {
            int x1 = UnityEngine.Mathf.RoundToInt(Bounds.x + ReactorSystemModuleSlots[0].childBounds.x - 24);
            int y1 = UnityEngine.Mathf.RoundToInt(Bounds.y + ReactorSystemModuleSlots[0].childBounds.y - 32);
            R.DrawImage(imgReactorCore, x1, y1, DrawFrom.UpperLeftScreen, DrawLayer.PreGUI_FreestandingStuffUnsorted2);
        }

        // computer system image
        if (ComputerSystemModuleSlots[0].IsVisible)
            R.DrawImage(imgComputerSystem,
                UnityEngine.Mathf.RoundToInt(Bounds.x + ComputerSystemModuleSlots[0].childBounds.x - 72),
                UnityEngine.Mathf.RoundToInt(Bounds.y + ComputerSystemModuleSlots[0].childBounds.y - 8),
                DrawFrom.UpperLeftScreen, DrawLayer.PreGUI_FreestandingStuffUnsorted2);

        // shield system image
        if (ShieldSystemModuleSlots[0].IsVisible)
            R.DrawImage(imgShields,
                UnityEngine.Mathf.RoundToInt(Bounds.x + ShieldSystemModuleSlots[0].childBounds.x - 34),
                UnityEngine.Mathf.RoundToInt(Bounds.y + ShieldSystemModuleSlots[0].childBounds.y - 32),
                DrawFrom.UpperLeftScreen, DrawLayer.PreGUI_FreestandingStuffUnsorted2);

        // propulsion system image
        if (PropulsionSystemModuleSlots[0].IsVisible)
            R.DrawImage(imgPropulsionSystem,
                UnityEngine.Mathf.RoundToInt(Bounds.x + PropulsionSystemModuleSlots[0].childBounds.x - 34),
                UnityEngine.Mathf.RoundToInt(Bounds.y + PropulsionSystemModuleSlots[0].childBounds.y - 32),
                DrawFrom.UpperLeftScreen, DrawLayer.PreGUI_FreestandingStuffUnsorted2);

        // weapon images
        RenderBackdropForWeapon(R, 0, true);
        RenderBackdropForWeapon(R, 1, true);
        RenderBackdropForWeapon(R, 2, true);
        RenderBackdropForWeapon(R, 3, false);
        RenderBackdropForWeapon(R, 4, false);
    }

    /// <summary>
    /// Draws the portrait of the weapon system at one position and, when the mouse is over it,
    /// queues a stat tooltip; it returns without drawing if the position has no system, the system
    /// has no portrait, or its first slot is hidden.
    /// </summary>
    public void RenderBackdropForWeapon(UnityRenderer R, int WeaponIndex, bool IsHorizontal)
    {
        ExoPod exo = GetCurrentlyViewedExo();
        if (exo == null) return;
        int systemIndex = exo.GetSystemIndexFromWeaponIndex(WeaponIndex);
        if (systemIndex == -1) return;
        EntitySystem sys = exo.GetSystemByIndex(systemIndex);
        if (sys == null) return;
        if (sys.TypeData.Portrait == null) return;
        if (!WeaponSystemModuleSlots[WeaponIndex][0].IsVisible) return;
        // Rotated portraits are offset 64 px left and 64 px down from the horizontal placement.
        int mainX = UnityEngine.Mathf.RoundToInt(Bounds.x + WeaponSystemModuleSlots[WeaponIndex][0].childBounds.x - 34 + (IsHorizontal ? 0 : -64));
        int mainY = UnityEngine.Mathf.RoundToInt(Bounds.y + WeaponSystemModuleSlots[WeaponIndex][0].childBounds.y - 32 + (IsHorizontal ? 0 : 64));

        // For the rotated case width and height are swapped, so the hit rectangle matches the
        // turned image's footprint.
        int imageWidth = IsHorizontal ? sys.TypeData.Portrait.ImageWidth : sys.TypeData.Portrait.ImageHeight;
        int imageHeight = IsHorizontal ? sys.TypeData.Portrait.ImageHeight : sys.TypeData.Portrait.ImageWidth;

        ZenmevelRectangle imageBounds = ZenmevelRectangle.Create(mainX, mainY, imageWidth, imageHeight);
        if (!IsHorizontal)
        {
            // The hit rectangle alone is shifted right and up by the portrait's half height; the
            // draw call still uses mainX and mainY.
            imageBounds.X += sys.TypeData.Portrait.ImageHalfHeight;
            imageBounds.Y -= sys.TypeData.Portrait.ImageHalfHeight;
        }

        R.DrawImage(sys.TypeData.Portrait, mainX, mainY, ShaderType.Normal, IsHorizontal ? 0 : 90, 0, DrawFrom.UpperLeftScreen, DrawLayer.PreGUI_FreestandingStuffUnsorted2);

        // Mouse over tooltip for weapon image
        if (imageBounds.ContainsPoint(ZenmevelMouseInput.Instance.ScreenPoint))
        {
            AIMutableSystemData data = sys.GetMutable(false);

            // Stat lines
            int aoe = data.GetEffectiveSplashDamageRadius();
            string str;
            if (aoe > 0)
                str = string.Format(Language.Current.GetValue("ExoCustomizationWindow_WeaponMouseoverTooltip_WithAOE"),
                    sys.TypeData.Name,
                    data.GetEffectiveAttackPower(),
                    data.GetEffectiveAttackRange(),
                    aoe,
                    data.GetEffectiveAreaOfEffectType(),
                    data.GetEffectiveMaxAmmo());
            else
                str = string.Format(Language.Current.GetValue("ExoCustomizationWindow_WeaponMouseoverTooltip_WithoutAOE"),
                    sys.TypeData.Name,
                    data.GetEffectiveAttackPower(),
                    data.GetEffectiveAttackRange(),
                    data.GetEffectiveMaxAmmo());

            // Categorization lines
            if (sys.TypeData.ModuleSlots.Count > 0)
            {
                // Eligible weapon categories are read from the system type's first module slot
                // only.
                SystemModuleSlot firstSlot = sys.TypeData.ModuleSlots[0];

                // The temporary buffer must be released after use; the finally block releases it
                // even if a language lookup throws.
                ZenmevelCharacterBuffer buffer = ZenmevelCharacterBuffer.AcquireTemporaryBuffer();
                try
                {
                    int numWeaponCategories = 0;
                    // Walks single-bit flag values 1, 2, 4 up to 128 and keeps only the three
                    // weapon categories allowed in the slot, joining their names with ", ".
                    // Example: energy and projectile allowed gives two names and the plural
                    // header; a single one uses the singular header.
                    for (int i = 1; i < 256; i <<= 1)
                    {
                        SystemModuleCategory category = (SystemModuleCategory)i;
                        switch (category)
                        {
                            case SystemModuleCategory.AreaOfEffectWeapons:
                            case SystemModuleCategory.EnergyWeapons:
                            case SystemModuleCategory.ProjectileWeapons:
                                if ((firstSlot.EligibleModuleCategories & category) == 0)
                                    continue;//not allowed in this slot; skip
                                else
                                {
                                    if (numWeaponCategories > 0)
                                        buffer.Add(", ");
                                    ++numWeaponCategories;
                                    buffer.Add(Language.Current.GetValue("SystemModuleCategory_Name_" + category));
                                }
                                break;
                            default:
                                continue;//not a weapon type
                        }
                    }

                    if (numWeaponCategories > 0)
                    {
                        str += "\n";
                        if (numWeaponCategories == 1)
                            str += Language.Current.GetValue("ExoCustomizationWindow_WeaponCategorization_Singular");
                        else
                            str += Language.Current.GetValue("ExoCustomizationWindow_WeaponCategorization");
                        str += buffer.ToString();
                    }
                }
                finally
                {
                    ZenmevelCharacterBuffer.ReleaseTemporaryBuffer();
                }
            }

            ZenmevelGUIManager.Instance.AddLineToNextTooltip(str, TooltipLinePriorityType.Normal);
        }
    }
    #endregion
    #region SubclassPreRender
    /// <summary>
    /// Runs each frame: returns false without calling the base when there is no exo, otherwise
    /// rebuilds the stats list, re-applies slot visibility and highlighting for the picker state,
    /// toggles the bottom buttons and re-centers.
    /// </summary>
    protected override bool SubclassPreRender()
    {
        ExoPod exo = GetCurrentlyViewedExo();
        if (exo == null)
            return false;

        // Null system and -1 slot mean no picker; they are read from the picker only while it is
        // drawn.
        EntitySystem partPickerSystem = null;
        int partPickerSlotIndex = -1;
        if (SystemModuleSelectionWindow.Instance.ShouldBeDrawnNextGUIFrame)
            SystemModuleSelectionWindow.Instance.GetRelatedSystemAndModuleSlotIndex(out partPickerSystem, out partPickerSlotIndex);

        bool noPartPickerPresent = partPickerSystem == null;

        CurrentExoLabel.Image = exo.ChassisTypeData.Portrait;

        BitmapFontType font = BitmapFontType.MirForParagraphs;
        float fontSize = 13f;
        StatsButtonSet.ClearItems();
        tooltipBuffer.Clear();

        //stat block

        //health
        //prefer the mission version if any on this exo right now
        GameEntity entity = null;
        // In a mission the mission entity's health is preferred, with a lookup by exo key as
        // fallback.
        if (World.Instance.GetIsInMission())
        {
            entity = exo.CurrentMissionIncarnationNotOnTheMap;
            //can happen in some edge cases, especially right after a mission
            if (entity == null)
                entity = World.Instance.GetEntityInMissionByExoPodID(exo.PrimaryKeyID);//ok, let's hope we just missed a frame somewhere
        }

        int health, maxHealth;
        if (entity == null)
        {
            //defaults to this
            maxHealth = exo.GetEffectiveMaxHealth();
            // With no mission entity, a mission shows 0 of max health, while outside a mission the
            // exo shows full health, e.g. 120 of 120.
            health = World.Instance.GetIsInMission() ? 0 : maxHealth;//if we're in a mission and don't have the guy, 0 health! if we aren't, show his real data
        }
        else
        {
            health = entity.GetMutable(false).CalculateCurrentHealth();
            maxHealth = entity.GetMutable(false).CalculateMaxHealth();
        }

        StatsButtonSet.AddItem(new TextLine(string.Format(Language.Current.GetValue("ExoStats_Health"), health, maxHealth), font, fontSize, ColorMath.White, Language.Current.GetValue("ExoStats_Health_Desc")));

        //power
        int powerGenerated = exo.GetPowerGenerated();
        int powerConsumed = exo.GetPowerConsumed();
        // Line turns light red when consumption exceeds generation, e.g. 12 consumed against 10
        // generated.
        StatsButtonSet.AddItem(new TextLine(string.Format(Language.Current.GetValue("ExoStats_PowerBalance"), powerConsumed, powerGenerated), font, fontSize, powerConsumed <= powerGenerated ? ColorMath.White : ColorMath.LightRed, Language.Current.GetValue("ExoStats_PowerBalance_Desc")));

        //inherents
        if (exo.ChassisTypeData.InherentEffects.Count > 0)
        {
            // Blank separator lines carry no tag, so they produce no tooltip.
            StatsButtonSet.AddItem(new TextLine(" ", font, fontSize, ColorMath.White));
            StatsButtonSet.AddItem(new TextLine(Language.Current.GetValue("InherentEffectPrefix"), font, fontSize, ColorMath.White));
            for (int i = 0; i < exo.ChassisTypeData.InherentEffects.Count; i++)
            {
                ModuleEffect effect = exo.ChassisTypeData.InherentEffects[i];
                //these all ignore systemcategory, so just pass in nones
                effect.WriteOneLineDescriptionToBuffer(tooltipBuffer, EntitySystemCategory.None);
                // Each inherent effect is written into tooltipBuffer and taken back out as one
                // line's text, with its localized description as the tag.
                StatsButtonSet.AddItem(new TextLine(tooltipBuffer.GetStringAndResetForNextUpdate(), font, fontSize, ColorMath.White, Language.Current.GetValue("ModuleEffect_Desc_" + effect.TypeData.Type)));
            }
        }

        //shield-related stats
        StatsButtonSet.AddItem(new TextLine(" ", font, fontSize, ColorMath.White));
        StatsButtonSet.AddItem(new TextLine(Language.Current.GetValue("ExoCustomizationWindow_StatsBlock_ShieldRelatedSectionHeader"), font, fontSize, ColorMath.White));
        // Exo-wide stats are read through Helper_WriteStatLine_Int; one line per effect type, in
        // this order.
        Helper_WriteStatLine_Int(exo, font, fontSize, ModuleEffectType.IncreaseDamageReduction);
        Helper_WriteStatLine_Int(exo, font, fontSize, ModuleEffectType.IncreaseAutohealPerTurn);

        //propulsion-related stats
        StatsButtonSet.AddItem(new TextLine(" ", font, fontSize, ColorMath.White));
        StatsButtonSet.AddItem(new TextLine(Language.Current.GetValue("ExoCustomizationWindow_StatsBlock_PropulsionRelatedSectionHeader"), font, fontSize, ColorMath.White));
        Helper_WriteStatLine_Int(exo, font, fontSize, ModuleEffectType.IncreaseMaxStoredStealthTurns);
        Helper_WriteStatLine_Int(exo, font, fontSize, ModuleEffectType.IncreaseTrapAvoidanceLevel);
        Helper_WriteStatLine_Int(exo, font, fontSize, ModuleEffectType.IncreaseSelfDestructionLevel);

        //computer-related stats
        StatsButtonSet.AddItem(new TextLine(" ", font, fontSize, ColorMath.White));
        StatsButtonSet.AddItem(new TextLine(Language.Current.GetValue("ExoCustomizationWindow_StatsBlock_ComputerRelatedSectionHeader"), font, fontSize, ColorMath.White));
        Helper_WriteStatLine_Int(exo, font, fontSize, ModuleEffectType.IncreaseSensorRange);
        Helper_WriteStatLine_Int(exo, font, fontSize, ModuleEffectType.IncreaseMaxHackingPoints);
        Helper_WriteStatLine_Int(exo, font, fontSize, ModuleEffectType.IncreaseVirusLevel);
        Helper_WriteStatLine_Int(exo, font, fontSize, ModuleEffectType.IncreaseMaxSentryTurretPoints);
        Helper_WriteStatLine_Int(exo, font, fontSize, ModuleEffectType.IncreaseMaxMineLayerPoints);

        //weapons
        for (int i = 0; i < exo.Systems.Count; i++)
        {
            // Each weapon system gets a gray header (the [#666666] markup) and lines for power,
            // range, ammo, plus area of effect only when the system type has a base splash
            // distance above 0.
            EntitySystem sys = exo.GetSystemByIndex(i);
            if (sys.TypeData.Category != EntitySystemCategory.Weapon) continue;
            StatsButtonSet.AddItem(new TextLine(" ", font, fontSize, ColorMath.White));
            StatsButtonSet.AddItem(new TextLine("[#666666]" + sys.TypeData.Name + ":", font, fontSize, ColorMath.White));
            Helper_WriteSystemStatLine_Int(sys, font, fontSize, ModuleEffectType.IncreaseAttackPower);
            Helper_WriteSystemStatLine_Int(sys, font, fontSize, ModuleEffectType.IncreaseAttackRange);
            if (sys.TypeData.AreaOfEffect_SplashDamageDistance > 0)
                Helper_WriteSystemStatLine_Int(sys, font, fontSize, ModuleEffectType.IncreaseAreaOfEffect);
            Helper_WriteSystemStatLine_Int(sys, font, fontSize, ModuleEffectType.IncreaseAmmoCapacity);
        }
        #endregion
        #region Slot Filling
        //parts slots
        Helper_PerFrameLogicForNonWeaponSystems(partPickerSystem, partPickerSlotIndex, ReactorSystemModuleSlots, EntitySystemCategory.Reactor, exo);
        Helper_PerFrameLogicForNonWeaponSystems(partPickerSystem, partPickerSlotIndex, PropulsionSystemModuleSlots, EntitySystemCategory.Propulsion, exo);
        Helper_PerFrameLogicForNonWeaponSystems(partPickerSystem, partPickerSlotIndex, ShieldSystemModuleSlots, EntitySystemCategory.Shields, exo);
        Helper_PerFrameLogicForNonWeaponSystems(partPickerSystem, partPickerSlotIndex, ComputerSystemModuleSlots, EntitySystemCategory.Computer, exo);


        // Move the reactor slots down if picking a reactor part
        for (int i = 0; i < ReactorSystemModuleSlots.Length; i++)
        {
            // Reactor slot 0 stays visible during picking only when the picker is for the reactor,
            // so the block moves 150 px up while a reactor part is picked and returns otherwise;
            // row 2 goes from y 212 to 62.
            ReactorSystemModuleSlots[i].childBounds.y = ReactorSystemModuleSlots[0].IsVisible && partPickerSystem != null
                ? originalChildBoundsTopLeftOfReactorSlots[i].Y - 150
                : originalChildBoundsTopLeftOfReactorSlots[i].Y;
        }

        //slots for weapons
        for (int i = 0; i < WeaponSystemModuleSlots.Length; i++)
        {
            int systemIndex = exo.GetSystemIndexFromWeaponIndex(i);
            if (systemIndex == -1) continue;
            EntitySystem sys = exo.GetSystemByIndex(systemIndex);
            // While picking, only the picked system keeps its slots. The ternary can only hide a
            // button: one already hidden stays hidden, and only
            // ReinitializeSlotsFromCurrentlyViewedExo shows slots again.
            bool visibilityForNonPresentSlots = partPickerSystem == null || partPickerSystem == sys;
            for (int j = 0; j < WeaponSystemModuleSlots[i].Length; j++)
            {
                ZenmevelButton btn = WeaponSystemModuleSlots[i][j];
                btn.IsVisible = btn.IsEnabled = btn.IsVisible ? visibilityForNonPresentSlots : false;
                if (!btn.IsVisible) continue;
                // The picked slot gets its module's rarity highlight (or the generic highlight
                // when empty); other slots get the rarity normal style, or the clear style when
                // empty.
                btn.SelectedStyle = btn.UnselectedStyle =
                    partPickerSystem != null && partPickerSlotIndex == j
                    ? sys.Modules[j] != null ?
                            sys.Modules[j].RarityData.defHighlighted : Game.defButtonHighlighted
                    : sys.Modules[j] != null ?
                            sys.Modules[j].RarityData.defNormal : Game.defButtonClear;// Empty slot background
            }
            if (!WeaponSystemModuleSlots[i][0].IsVisible) continue;
            // Slot 0 of each visible weapon shows the system name and current/max ammo.
            SetTextForSystemFirstSlotButton(sys, WeaponSystemModuleSlots[i][0]);
        }
        #endregion
        #region Disable Buttons
            // Button disabling logic
            WarpInExoButton.IsEnabled = WarpInExoButton.IsVisible = noPartPickerPresent && World.Instance.GetIsInMission() && exo.CurrentMissionIncarnationNotOnTheMap != null;
            StripExoButton.IsEnabled = StripExoButton.IsVisible = !World.Instance.GetIsInMission();
            StoreButton.IsVisible = StripExoButton.IsEnabled = !World.Instance.GetIsInMission();
            NextExoButton.IsEnabled = NextExoButton.IsVisible = noPartPickerPresent;
            PreviousExoButton.IsEnabled = PreviousExoButton.IsVisible = noPartPickerPresent;
            // The same button reads "return to mission" during a mission and "return to city map"
            // otherwise; both close this window.
            cityMapButton.SetText(Language.Current.GetValue(World.Instance.GetIsInMission() ? "ReturnToMission" : "ReturnToCityMap"));
            cityMapButton.IsEnabled = cityMapButton.IsVisible = noPartPickerPresent;
            InventoryButton.IsEnabled = InventoryButton.IsVisible = noPartPickerPresent;
            #endregion
        // Re-centered every frame so the window stays centered.
        CenterWindow();
        return base.SubclassPreRender();
    }
    #region PreRender Helpers
    /// <summary>
    /// Writes one exo-wide stat line. Types whose base is not an effect sum are read through the
    /// type's delegate from system 0's mutable data; others come from GetUnitScopeStat. The value
    /// is rounded, e.g. 3.6 becomes "4", and the effect description becomes the line's tooltip.
    /// </summary>
    private void Helper_WriteStatLine_Int(ExoPod exo, BitmapFontType font, float fontSize, ModuleEffectType effectType)
    {
        ModuleEffectTypeData effectTypeData = ModuleEffectTypeData.Lookup[(int)effectType];

        float stat;

        if (effectTypeData.IsStatWithNonEffectBase)
            stat = effectTypeData.SystemStatsValueIntDelegate(exo.GetSystemByIndex(0).GetMutable(false));
        else
            stat = exo.GetUnitScopeStat(effectType, 0);

        string statStr = UnityEngine.Mathf.RoundToInt(stat).ToString();
        string fullString = string.Format(Language.Current.GetValue(effectTypeData.SystemStatsLocaKey), statStr);
        StatsButtonSet.AddItem(new TextLine(fullString, font, fontSize, ColorMath.White, Language.Current.GetValue("ModuleEffect_Desc_" + effectType)));
    }
    /// <summary>
    /// Same as the exo-wide helper but scoped to one system: delegate stats read from that system,
    /// others from its GetSystemScopeStat.
    /// </summary>
    private void Helper_WriteSystemStatLine_Int(EntitySystem system, BitmapFontType font, float fontSize, ModuleEffectType effectType)
    {
        ModuleEffectTypeData effectTypeData = ModuleEffectTypeData.Lookup[(int)effectType];

        float stat;

        if (effectTypeData.IsStatWithNonEffectBase)
            stat = effectTypeData.SystemStatsValueIntDelegate(system.GetMutable(false));
        else
            stat = system.GetMutable(false).GetSystemScopeStat(effectType, 0);

        string statStr = UnityEngine.Mathf.RoundToInt(stat).ToString();
        string fullString = string.Format(Language.Current.GetValue(effectTypeData.SystemStatsLocaKey), statStr);
        StatsButtonSet.AddItem(new TextLine(fullString, font, fontSize, ColorMath.White, Language.Current.GetValue("ModuleEffect_Desc_" + effectType)));
    }

    /// <summary>
    /// Sets slot 0's text: a weapon shows its name and current/max ammo on two lines, other systems
    /// their localized category name. A disabled system gets a suffix and red text. The text is
    /// measured and shifted up by its height, with the normal font offset turned off.
    /// </summary>
    private static void SetTextForSystemFirstSlotButton(EntitySystem system, ZenmevelButton button)
    {
        AIMutableSystemData mutable = system.GetMutable(false);
        button.FontType = BitmapFontType.SpaceExplorerBlackOutline;
        button.CharacterSize = 13;

        string text;
        if (system.TypeData.Category == EntitySystemCategory.Weapon)
        {
            int curAmmo = mutable.CalculateCurrentAmmo();
            int maxAmmo = mutable.GetEffectiveMaxAmmo();
            string ammoString = string.Format(Language.Current.GetValue("ExoStats_Ammo"), curAmmo, maxAmmo);
            text = system.TypeData.Name + "\n" + ammoString;
        }
        else
        {
            text = Language.Current.GetValue("EntitySystemCategory_" + system.TypeData.Category);
        }
        if (mutable.IsDisabled != 0)
        {
            text += Language.Current.GetValue("SystemDisabledSuffix");
            button.TextColor = ColorMath.LightRed;
        }
        else
        {
            button.TextColor = ColorMath.White;
        }

        ZenmevelSize charSize = ZenmevelGUIManager.Instance.MeasureSpriteTextViaRenderer(text, button.FontType, button.CharacterSize);
        button.SetText(text);
        button.TextOffset.X = 0;
        button.TextOffset.Y = -charSize.Height;
        button.SuppressNormalFontDrawOffset = true;
    }

    /// <summary>
    /// Static per-frame pass for one non-weapon block. Slots stay visible with no picker or when
    /// the picker's system has this block's category; styles follow the same highlight rule as
    /// weapons. Slot 0 text is set only when the block remains visible and the exo has a system of
    /// this category.
    /// </summary>
    private static void Helper_PerFrameLogicForNonWeaponSystems(EntitySystem partPickerSystem, int partPickerSlotIndex, ZenmevelButton[] buttonArray, EntitySystemCategory systemCategory, ExoPod exo)
    {
        EntitySystem system = exo.GetSystemOfCategory(systemCategory);
        bool visibilityForNonPresentSlots = partPickerSystem == null || partPickerSystem.TypeData.Category == systemCategory;
        for (int i = 0; i < buttonArray.Length; i++)
        {
            ZenmevelButton btn = buttonArray[i];
            // Modified to display navigation buttons during part picking. If an exo doesn't have a weapon set on it, will allow players to fix that
            btn.IsVisible = btn.IsEnabled = btn.IsVisible ? visibilityForNonPresentSlots : false;
            if (!btn.IsVisible) continue;
            btn.SelectedStyle = btn.UnselectedStyle =
                partPickerSystem != null && partPickerSlotIndex == i
                ? system != null && system.Modules[i] != null ?
                        system.Modules[i].RarityData.defHighlighted : Game.defButtonHighlighted
                : system != null && system.Modules[i] != null ?
                        system.Modules[i].RarityData.defNormal : Game.defButtonClear;// Empty slot background
        }
        if (!visibilityForNonPresentSlots || system == null) return;
        SetTextForSystemFirstSlotButton(system, buttonArray[0]);
    }

    #endregion
    #region Show/ReShow
    /// <summary>
    /// Reopens at the index last viewed, which Close resets to 0.
    /// </summary>
    public void ReShow()
    {
        Show(CurrentlyViewingExoIndex);
    }

    public void Show(int ExoIndex)
    {
        // Lazy Init; Show is refused while the mission result window is drawn. The index is stored
        // unchecked, and GetCurrentlyViewedExo handles out-of-range values.
        if (!HasInitialized) Init();
        if (MissionResultWindow.Instance.ShouldBeDrawnNextGUIFrame) return;
        CurrentlyViewingExoIndex = ExoIndex;

        ReinitializeSlotsFromCurrentlyViewedExo();

        ShouldBeDrawnNextGUIFrame = true;
        // "Hot Tips" for customization and loot
        if (!World.Instance.GetEffectiveOptOut(OptOutType.CustomizationAndLootHotTips))
            Game.Instance.ShowOptOutPopup(
                Language.Current.GetValue("HotTips_Header_CustomizationAndLoot"),
                Language.Current.GetValue("HotTips_Body_CustomizationAndLoot"),
                OptOutType.CustomizationAndLootHotTips);

        // This flag is set on every successful Show.
        Game.Instance.LocalPlayerAccount.HaveViewedExoCustomizationWindowSinceEndOfLastMission = true;
    }
    #endregion
    #region Reinitialize Slots
    /// <summary>
    /// Full refresh of icons and visibility. visibilityForNonPresentSlots is always false here, so
    /// slots of a missing system, or beyond the system's module count, are hidden. Existing slots
    /// become visible: filled ones show the module icon, rarity style and level as a Roman numeral;
    /// empty ones use the clear style. Example: a weapon with two module slots hides its third
    /// button.
    /// </summary>
    private void ReinitializeSlotsFromCurrentlyViewedExo()
    {
        ExoPod exo = GetCurrentlyViewedExo();
        if (exo == null)
            return;

        //default to generics
        //weapon slots
        bool visibilityForNonPresentSlots = false;
        for (int i = 0; i < WeaponSystemModuleSlots.Length; i++)
        {
            int systemIndex = exo.GetSystemIndexFromWeaponIndex(i);
            //generic slot
            if (systemIndex == -1)
            {
                for (int j = 0; j < WeaponSystemModuleSlots[i].Length; j++)
                {
                    ZenmevelButton btn = WeaponSystemModuleSlots[i][j];
                    btn.MiddleImage = null;
                    btn.IsVisible = btn.IsEnabled = visibilityForNonPresentSlots;
                    btn.SelectedStyle = null;
                    btn.UnselectedStyle = null;
                    btn.SetOverlayText("");
                }
            }
            else
            {
                EntitySystem sys = exo.GetSystemByIndex(systemIndex);
                for (int j = 0; j < WeaponSystemModuleSlots[i].Length; j++)
                {
                    ZenmevelButton btn = WeaponSystemModuleSlots[i][j];
                    //used to have generic icon handling here
                    if (j >= sys.Modules.Count)
                    {
                        btn.MiddleImage = null;
                        btn.IsVisible = btn.IsEnabled = visibilityForNonPresentSlots;
                        btn.SelectedStyle = null;
                        btn.UnselectedStyle = null;
                        btn.SetOverlayText("");
                        continue;
                    }
                    btn.IsVisible = btn.IsEnabled = true;
                    if (sys.Modules[j] != null)
                    {
                        btn.MiddleImage = sys.Modules[j].TypeData.Icon;
                        btn.SelectedStyle = sys.Modules[j].RarityData.defNormal;
                        btn.UnselectedStyle = sys.Modules[j].RarityData.defNormal;
                        // Level shown as a Roman numeral overlay, lowered 25 px in the button.
                        btn.SetOverlayText(Configuration.GetRomanNumeralStringForInteger(sys.Modules[j].BaseItemLevel));
                        btn.OverlayTextOffset.Y = 25;
                    }
                    else
                    {
                        btn.MiddleImage = null;
                        btn.SelectedStyle = Game.defButtonClear;
                        btn.UnselectedStyle = Game.defButtonClear;
                        btn.SetOverlayText("");
                    }
                }
            }
        }


        //forklift it out to subfunctions
        Helper_PopulateSlotsForSystem(exo, visibilityForNonPresentSlots, EntitySystemCategory.Reactor, ReactorSystemModuleSlots);
        Helper_PopulateSlotsForSystem(exo, visibilityForNonPresentSlots, EntitySystemCategory.Shields, ShieldSystemModuleSlots);
        Helper_PopulateSlotsForSystem(exo, visibilityForNonPresentSlots, EntitySystemCategory.Propulsion, PropulsionSystemModuleSlots);
        Helper_PopulateSlotsForSystem(exo, visibilityForNonPresentSlots, EntitySystemCategory.Computer, ComputerSystemModuleSlots);
    }

    //support to reduce the number of 'magic numbers' in the reinit function
    private static void Helper_PopulateSlotsForSystem(ExoPod exo, bool visibilityForNonPresentSlots, EntitySystemCategory systemCategory, ZenmevelButton[] buttonArray)
    {
        // Non-weapon version of the weapon loop; it also clears main text on hidden and empty
        // buttons, since slot 0's text is written each frame by SetTextForSystemFirstSlotButton
        // and would otherwise stay from a previous exo.
        int systemIndex = exo.GetSystemIndexForCategory(systemCategory);
        if (systemIndex == -1) // Fill with generic icons
        {
            for (int j = 0; j < buttonArray.Length; j++)
            {
                ZenmevelButton btn = buttonArray[j];
                btn.MiddleImage = null;
                btn.IsVisible = btn.IsEnabled = visibilityForNonPresentSlots;
                btn.SelectedStyle = null;
                btn.UnselectedStyle = null;
                btn.SetText("");
                btn.SetOverlayText("");
            }
        }
        else
        {
            EntitySystem system = exo.GetSystemByIndex(systemIndex);
            for (int j = 0; j < buttonArray.Length; j++)
            {
                ZenmevelButton btn = buttonArray[j];
                //used to generic icon code here
                if (j >= system.Modules.Count)
                {
                    btn.MiddleImage = null;
                    btn.IsVisible = btn.IsEnabled = visibilityForNonPresentSlots;
                    btn.SelectedStyle = null;
                    btn.UnselectedStyle = null;
                    btn.SetText("");
                    btn.SetOverlayText("");
                    continue;
                }
                btn.IsVisible = btn.IsEnabled = true;
                if (system.Modules[j] != null)
                {
                    btn.MiddleImage = system.Modules[j].TypeData.Icon;
                    btn.SelectedStyle = system.Modules[j].RarityData.defNormal;
                    btn.UnselectedStyle = system.Modules[j].RarityData.defNormal;
                    btn.OverlayTextOffset.Y = 25;
                    btn.SetOverlayText(Configuration.GetRomanNumeralStringForInteger(system.Modules[j].BaseItemLevel));
                }
                else
                {
                    btn.MiddleImage = null;
                    btn.SelectedStyle = Game.defButtonClear;
                    btn.UnselectedStyle = Game.defButtonClear;
                    btn.SetText("");
                    btn.SetOverlayText("");
                }
            }
        }
    }
    #endregion
    #region External Update Notifications
    public void HandleNotificationOfChangeFromAbilityProcessing()
    {
        // Called after ability processing, e.g. the uninstalls queued by the strip button, so
        // slots reflect the new modules.
        ReinitializeSlotsFromCurrentlyViewedExo();
    }
    #endregion
    #region Tooltips in action
    public void ModuleMouseover(SystemModule Item)
    {
        // Writes the module's stats, or "NoModule" for null, into the shared static buffer and
        // hands the text to the next tooltip.
        const TooltipLinePriorityType priority = TooltipLinePriorityType.Normal;
        if ( Item == null )
            moduleMouseoverBuffer.Add( Language.Current.GetValue( "NoModule" ));
        else
            Item.WriteStatsToBuffer(
                moduleMouseoverBuffer,
                true,
                true,
                true,
                ColorMath.WhiteString,
                ColorMath.GrayString,
                EntitySystemCategory.None,
                "" );
        ZenmevelGUIManager.Instance.AddLineToNextTooltip( moduleMouseoverBuffer.GetStringAndResetForNextUpdate(), priority );
    }
    #endregion
    #region > Invasive Functions <
    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        // Keyboard input is ignored while the inventory or the part picker is open; cancel
        // otherwise closes this window.
        if (InventoryWindow.Instance.ShouldBeDrawnNextGUIFrame) return false;
        if (SystemModuleSelectionWindow.Instance.ShouldBeDrawnNextGUIFrame) return false;//only let it do our boolean check
        switch (Bind)
        {
            case KeyBind.OpenMenuSlashCancel:
                Close();
                return true;
        }
        return false;
    }

    public void HandleMouseWheel(float MouseWheelDelta)
    {
        // StatsButtonSet is created only in SubclassInit, so wheel input before Init is ignored.
        if (!HasInitialized) return;
        StatsButtonSet.HandleMouseWheel(MouseWheelDelta);
    }
    #endregion
}
