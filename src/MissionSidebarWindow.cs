/*
 * Drives the fixed left-hand sidebar shown during a mission, with a 2x2 grid of exo portraits, the
 * local exo's second-bar abilities, mission, commander and menu buttons, five weapon-system slots,
 * whistle and end turn. SubclassInit builds the layout once and wires click and mouseover
 * delegates that look up World state only when they fire. SubclassPreRender then refreshes every
 * button's images, counts and texts each frame from the world and the local exo entity.
 * PerformPreGUILogic decides visibility each frame, and any hidden frame reinitializes the window.
 * This clears the game's selection fields and the two public hover fields that the mouseover
 * delegates set.
 */
using UnityEngine;

public class MissionSidebarWindow : AbstractZenmevelWindow {

    /// <summary>
    /// Created eagerly as the single instance; the constructor is private, so no other instance can
    /// be made.
    /// </summary>
    public static MissionSidebarWindow Instance = new MissionSidebarWindow();

    /// <summary>
    /// Sizes switchToExoButtons; SubclassPreRender and the click delegates index
    /// World.Instance.AllExoPods with 0 to 3 without a bounds check, so that list must hold at
    /// least this many pods.
    /// </summary>
    private const int MAX_NUMBER_OF_EXOS = 4;
    /// <summary>
    /// Both weapon switches map only indices 0 to 4 onto UseSystem1 to UseSystem5. In SubclassInit
    /// any higher index hits the default branch, which returns out of the whole method, so this
    /// count must match those switches.
    /// </summary>
    private const int MAX_NUMBER_OF_WEAPON_SYSTEMS = 5;
    private const int MAX_NUMBER_OF_SECOND_BAR_ABILITIES = 5;

    private readonly ZenmevelButton[] switchToExoButtons = new ZenmevelButton[MAX_NUMBER_OF_EXOS];
    private readonly ZenmevelButton[] weaponSystemButtons = new ZenmevelButton[MAX_NUMBER_OF_WEAPON_SYSTEMS];
    private ZenmevelButton whistleButton = null;
    private ZenmevelButton btnEndTurn = null;
    private ZenmevelButton btnMission = null;
    private ZenmevelButton btnCommander = null;
    private ZenmevelButton MenuButton = null;
    private readonly ZenmevelButton[] abilityButtons = new ZenmevelButton[MAX_NUMBER_OF_SECOND_BAR_ABILITIES];

    public IGameImage imgWarpCore = null;
    public IGameImage imgWarpCoreEmpty = null;

    /// <summary>
    /// Set from the ability and whistle mouseover delegates; None means no hover has been recorded.
    /// It is reset to None whenever the window is reinitialized.
    /// </summary>
    public AbilityType HadAbilityMouseoverSinceLastCheck = AbilityType.None;
    /// <summary>
    /// RingMenuItemType.Length serves as the "nothing hovered" value, the same sentinel
    /// SubclassPreRender uses for an unmapped weapon slot.
    /// </summary>
    public RingMenuItemType HadWeaponIndexMouseoverSinceLastCheck = RingMenuItemType.Length;

    #region SubclassInit
    #region Constructor
    /// <summary>
    /// Configures a palette-style window that cannot be dragged or auto-closed and is drawn in the
    /// lowest world-map popup layer, without the usual underlying box.
    /// </summary>
    private MissionSidebarWindow() {
        IsPaletteStyleWindow = true;
        AllowsDragging = false;
        this.DrawLayer = DrawLayer.PreGUI_LowestWorldMapPopups;
        this.CanBeAutoClosed = false;
        this.OverrideBackgroundStyle = Game.defPanelTextWhite;
        this.ShouldDrawUnderlyingBox = false;
    }
    #endregion

    #region SubclassReinitializeForNewGame
    /// <summary>
    /// Reached on every hidden frame through PerformPreGUILogic, so selections and both hover
    /// fields are cleared while the sidebar is not shown.
    /// </summary>
    protected override void SubclassReinitializeForNewGame() {
        Game.Instance.ClearAllSelectionFields();
        this.HadAbilityMouseoverSinceLastCheck = AbilityType.None;
        this.HadWeaponIndexMouseoverSinceLastCheck = (RingMenuItemType)RingMenuItemType.Length;
    }
    #endregion

    #region SubclassInit
    /// <summary>
    /// Lays out the window in order: a spacer, two rows of two exo buttons, a spacer, then one row
    /// holding two vertical groups. The first group holds the abilities, mission, commander and
    /// menu buttons, and the second holds the weapon slots, whistle and end turn. SetFromControls
    /// must follow the last EndRow so the window is sized from the finished controls before it is
    /// centered.
    /// </summary>
    protected override void SubclassInit() {
        this.imgWarpCore = Game.Instance.LoadImage("Misc/WarpCore", 64, CompressionType.None, TextureWrapMode.Clamp, true);
        this.imgWarpCoreEmpty = Game.Instance.LoadImage("Misc/WarpCoreEmpty", 64, CompressionType.None, TextureWrapMode.Clamp, true);

        this.AddLabel(128, 10, "");
        this.BeginRow();
        for (int i = 0; i < switchToExoButtons.Length; i++) {
            // C# for-loop variables are shared across iterations, so each delegate needs its own
            // copy; capturing i directly would leave every button using the final value, 4.
            int indexForDelegate = i;
            switchToExoButtons[i] = this.AddButton(64, 64, "",
                delegate(bool WasRightClick) {
                    if (ZenmevelGUIManager.Instance.GetShouldBlockInteractionWithGame()) return;

                    // Prefers the pod's off-map incarnation and falls back to the on-map entity
                    // with the pod's ID; if neither exists, the pod has no unit in this mission
                    // and the click is ignored.
                    ExoPod relevantPod = World.Instance.AllExoPods[indexForDelegate];
                    GameEntity relevantInMissionEntity = relevantPod.CurrentMissionIncarnationNotOnTheMap;
                    if (relevantInMissionEntity == null) relevantInMissionEntity = World.Instance.GetEntityInMissionByExoPodID(relevantPod.PrimaryKeyID);
                
                    if (relevantInMissionEntity == null) return;

                    // Left click switches control to the exo, and right click opens the
                    // customization window at the pod's index.
                    if (!WasRightClick)
                        Game.Helper_DoSwitchToExo(relevantPod);
                    else
                        ExoCustomizationWindow.Instance.Show(indexForDelegate);
                }
            );

            // Breaking the row after the second button, with a 10-pixel spacer, turns the four exo
            // buttons into a 2x2 grid.
            if (i == 1) {
                this.EndRow();
                this.AddLabel(128, 10, "");
                this.BeginRow();
            }
        }
        this.EndRow();

        this.AddLabel(128, 5, "");
        this.BeginRow();

        this.BeginVerticalGroupWithinRow();
        for (int i = 0; i < abilityButtons.Length; i++) {
            int indexForDelegate = i;
            abilityButtons[i] = this.AddButton(64, 64, "",
                delegate(bool WasRightClick) {
                    if (ZenmevelGUIManager.Instance.GetShouldBlockInteractionWithGame()) return;

                    GameEntity ent = World.Instance.GetLocalExoEntity();
                    if (ent == null) return;

                    // A None slot on the local exo's second bar makes the button inert;
                    // SubclassPreRender draws such slots as empty.
                    AbilityType type = ent.GetSecondBarAbilityTypeByIndex(indexForDelegate);
                    if (type == AbilityType.None) return;

                    Game.Helper_DoActualLocalSecondBarAbilityLogic(type);
                }
               
            );
            abilityButtons[i].SetMouseoverDelegate(delegate() {
                GameEntity ent = World.Instance.GetLocalExoEntity();
                if (ent == null) return;

                AbilityType type = ent.GetSecondBarAbilityTypeByIndex(indexForDelegate);
                if (type == AbilityType.None) return;
                // The tooltip is shown even while interaction is blocked; only the hover record is
                // suppressed then.
                if (!ZenmevelGUIManager.Instance.GetShouldBlockInteractionWithGame())
                    HadAbilityMouseoverSinceLastCheck = type;

                SpecialtyTooltip.Instance.ShowDataFor(type, abilityButtons[indexForDelegate], AnchorLocation.DownRight, true);
            });
        }

        // Has no click action; SubclassPreRender sets its icon and count text every frame, and a Y
        // offset of 50 puts that text near the bottom of the 64-pixel button.
        this.btnMission = this.AddButton(64, 64, "", null);
        this.btnMission.SetMouseoverDelegate(delegate() {
            SpecialtyTooltip.Instance.ShowDataFor(SpecialtyTooltipEdgeCaseType.MissionButton, btnMission, AnchorLocation.DownRight, true);
        });
        this.btnMission.TextOffset.Y = 50;

        #region BtnCommander
        this.btnCommander = this.AddButton(64, 64, "", 
            delegate(bool WasRightClick) {
                if (ZenmevelGUIManager.Instance.GetShouldBlockInteractionWithGame()) return;

                // Opens the same customization view, index 0, that a right click on the first exo
                // button opens.
                ExoCustomizationWindow.Instance.Show(0);
            }   
        );
        this.btnCommander.SetMouseoverDelegate(delegate() {
            SpecialtyTooltip.Instance.ShowDataFor(SpecialtyTooltipEdgeCaseType.CommanderButton, btnCommander, AnchorLocation.DownRight, true);
        });
        // Set here for the first frame; SubclassPreRender reassigns it every frame, along with the
        // revive text and its vertical offset.
        this.btnCommander.MiddleImage = World.Instance.CommanderData.PortraitSmall;
        this.btnCommander.FontType = BitmapFontType.SpaceExplorerBlackOutline;
        this.btnCommander.CharacterSize = 13;
        this.btnCommander.SuppressNormalFontDrawOffset = true;
        this.btnCommander.TextOffset.X = 10;
        #endregion

        #region BtnMenu
        // Unlike the other buttons, this one does not check GetShouldBlockInteractionWithGame, so
        // the escape menu can open even while game interaction is blocked.
        this.MenuButton = this.AddButton(64, 44, "", (WasRightClick) => {
            EscapeMenu.Instance.Show();
        });
        this.MenuButton.SetMouseoverDelegate(delegate() {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("MenuButtonTooltip"));
        });
        this.MenuButton.MiddleImage = Game.imgMenu;
        this.MenuButton.IsMiddleImageCentered = false;
        this.MenuButton.UnselectedStyle = null;
        this.MenuButton.SelectedStyle = null;
        this.MenuButton.childBounds.x += this.MenuButton.childBounds.width / 2;
        #endregion

        this.EndVerticalGroupWithinRow();

        this.BeginVerticalGroupWithinRow();
        for (int i = 0; i < weaponSystemButtons.Length; i++) {
            // The LookAround initial value is always overwritten for indices 0 to 4, and any other
            // index leaves SubclassInit through the default branch.
            RingMenuItemType menuItemTypeForDelegate = RingMenuItemType.LookAround;
            switch (i) {
                case 0:
                    menuItemTypeForDelegate = RingMenuItemType.UseSystem1;
                    break;
                case 1:
                    menuItemTypeForDelegate = RingMenuItemType.UseSystem2;
                    break;
                case 2:
                    menuItemTypeForDelegate = RingMenuItemType.UseSystem3;
                    break;
                case 3:
                    menuItemTypeForDelegate = RingMenuItemType.UseSystem4;
                    break;
                case 4:
                    menuItemTypeForDelegate = RingMenuItemType.UseSystem5;
                    break;
                default:
                    return;
            }

            int indexForDelegate = i;
            weaponSystemButtons[i] = this.AddButton(64, 64, "", delegate(bool WasRightClick) {
                if (ZenmevelGUIManager.Instance.GetShouldBlockInteractionWithGame()) return;

                GameEntity ent = World.Instance.GetLocalExoEntity();
                if (ent == null) return;

                // The click only records the system as the entity's LastRingMenuItemType and does
                // nothing when the system does not apply to the current exo.
                if (!menuItemTypeForDelegate.GetIsApplicableTo(ent)) return;

                ent.LastRingMenuItemType = menuItemTypeForDelegate;
                
            });
            weaponSystemButtons[i].SetMouseoverDelegate(delegate() {
                GameEntity ent = World.Instance.GetLocalExoEntity();
                if (ent == null) return;

                if (!menuItemTypeForDelegate.GetIsApplicableTo(ent)) return;
                // As with abilities, a hover is recorded only when interaction is not blocked, but
                // the tooltip is still shown.
                if (!ZenmevelGUIManager.Instance.GetShouldBlockInteractionWithGame())
                    this.HadWeaponIndexMouseoverSinceLastCheck = menuItemTypeForDelegate;

                SpecialtyTooltip.Instance.ShowDataFor(ent, menuItemTypeForDelegate, weaponSystemButtons[indexForDelegate], AnchorLocation.DownRight, false);
            });
        }
        this.whistleButton = this.AddButton(64, 64, "", (WasRightClick) => {
            if (ZenmevelGUIManager.Instance.GetShouldBlockInteractionWithGame()) return;

            Game.Helper_DoActualLocalWhistleLogic();
        });
        this.whistleButton.SetMouseoverDelegate(delegate() {
            // Unlike the ability and weapon buttons, the whistle records its hover even while
            // interaction is blocked.
            this.HadAbilityMouseoverSinceLastCheck = AbilityType.Whistle;
            SpecialtyTooltip.Instance.ShowDataFor(AbilityType.Whistle, whistleButton, AnchorLocation.DownRight, true);
        });
        // Always shows the whistle's selected icon; SubclassPreRender never changes this image.
        this.whistleButton.MiddleImage = AbilityTypeData.Lookup[(int)AbilityType.Whistle].Icon_Selected;

        this.btnEndTurn = this.AddButton(64, 64, "", BitmapFontType.SpaceExplorerBlackOutline, (WasRightClick) => {
            if (ZenmevelGUIManager.Instance.GetShouldBlockInteractionWithGame()) return;

            // Two gates apply: the GUI must not be blocking interaction, and the local player
            // account must allow actions.
            if (!Game.Instance.LocalPlayerAccount.ShouldDisallowPlayerActions)
                Game.Helper_DoActualLocalWaitLogic();
        });
        // Loaded at size 32 for the first layout; SubclassPreRender replaces it every frame with
        // the size-64 load of the same path.
        this.btnEndTurn.MiddleImage = Game.Instance.LoadImage("Unusual/EndTurn", 32, CompressionType.None, UnityEngine.TextureWrapMode.Clamp, true);
        this.btnEndTurn.SetMouseoverDelegate(delegate() {
            SpecialtyTooltip.Instance.ShowDataFor(SpecialtyTooltipEdgeCaseType.WaitButton, btnEndTurn, AnchorLocation.DownRight, true);
        });
        this.btnEndTurn.UnselectedStyle = Game.defButtonDark;
        this.btnEndTurn.SelectedStyle = Game.defButtonDark;
        this.EndRow();

        this.SetFromControls();
        this.CenterLeftWindow(5);
    }
    #endregion
    #endregion

    #region PerformPreGUILogic
    /// <summary>
    /// Checks run in order and the first match hides the window. It is drawn only when the game has
    /// started and a local account exists. It also needs an active mission with no detected end, a
    /// shown HUD, and no HUD-suppressing window, escape menu, blocking window or expired trial.
    /// </summary>
    public override void PerformPreGUILogic() {
        if (Game.Instance.RunStatus == RunStatus.GameStart)
            this.ShouldBeDrawnNextGUIFrame = false;
        else if (ZenmevelGUIManager.Instance.GetHasOpenGameHUDSuppressingWindow())
            this.ShouldBeDrawnNextGUIFrame = false;
        else if (Game.Instance.LocalPlayerAccount == null)
            this.ShouldBeDrawnNextGUIFrame = false;
        else if (EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame)
            this.ShouldBeDrawnNextGUIFrame = false;
        else if (World.Instance.DetectedMissionEnd != GameEndType.None)
            this.ShouldBeDrawnNextGUIFrame = false;
        else if (!World.Instance.GetIsInMission())
            this.ShouldBeDrawnNextGUIFrame = false;
        else if (!Game.Instance.ShowGameHUD)
            this.ShouldBeDrawnNextGUIFrame = false;
        else if (World.Instance.HasTrialExpiredForThisGame)
            this.ShouldBeDrawnNextGUIFrame = false;
        else if (Game.Instance.IsBlockingWindowShowing)
            this.ShouldBeDrawnNextGUIFrame = false;
        else
            this.ShouldBeDrawnNextGUIFrame = true;

        // Every hidden frame reinitializes, so hover records and selection fields never survive a
        // period in which the sidebar is not shown.
        if (!this.ShouldBeDrawnNextGUIFrame)
            this.ReinitializeForNewGame();

    }
    #endregion

    #region SubclassPreRender
    /// <summary>
    /// Refreshes all button state each frame from current world data. exoEnt is read once, so every
    /// slot below reflects the same local exo.
    /// </summary>
    protected override bool SubclassPreRender() {
        GameEntity exoEnt = World.Instance.GetLocalExoEntity();
        for (int i = 0; i < switchToExoButtons.Length; i++ ) {
            ExoPod relevantPod = World.Instance.AllExoPods[i];
            ZenmevelButton button = this.switchToExoButtons[i];
            GameEntity relevantInMissionEntity = relevantPod.CurrentMissionIncarnationNotOnTheMap;
            // Uses the same incarnation-then-on-map lookup as the click delegate, so a button's
            // look and its click handling agree on which entity it represents.
            if (relevantInMissionEntity == null) relevantInMissionEntity = World.Instance.GetEntityInMissionByExoPodID(relevantPod.PrimaryKeyID);
                
            MissionSidebarWindow.Helper_SetupButtonToDisplayEntity(button, relevantInMissionEntity);

            // Highlights only the exo whose entity is the locally selected one; a pod with no
            // entity is never highlighted.
            if (relevantInMissionEntity != null && relevantInMissionEntity.PrimaryKeyID == World.Instance.LocalSelectedEntityID)
                button.OverridingIsHighlighted = true;
            else
                button.OverridingIsHighlighted = false;
        }

        // Recentering each frame keeps the window anchored five pixels from the left edge if its
        // size or the screen size changes.
        this.CenterLeftWindow(5);

        // Replaces the white panel style set in the constructor on every frame.
        this.OverrideBackgroundStyle = Game.defPanelTextRed;
        
        this.btnEndTurn.MiddleImage = Game.Instance.LoadImage("Unusual/EndTurn", 64, CompressionType.None, UnityEngine.TextureWrapMode.Clamp, true);

        // The node is used without a null check, so the mission's MissionFromCityMapNodeID must
        // name an existing city map node.
        CityMapNode node = World.Instance.FindCityMapNodeByID(World.Instance.MissionFromCityMapNodeID);

        // Switches to the node type's "complete" sidebar icon once the victory condition holds
        // under IgnoreIfExitingNotOnlyCondition.
        if (World.Instance.GetIsMissionVictoryConditionSatisfied(IgnoreExoExitType.IgnoreIfExitingNotOnlyCondition))
            this.btnMission.MiddleImage = node.TypeData.IconSidebarComplete;
        else
            this.btnMission.MiddleImage = node.TypeData.IconSidebar;

        switch (node.TypeData.Type) {
            case CityMapNodeType.HostageRescue:
            case CityMapNodeType.Firefight:
            case CityMapNodeType.Blockade:
            case CityMapNodeType.TrainingGround:
            case CityMapNodeType.HomeCommandDefense:
            case CityMapNodeType.LastStandHQ:
                // The "#,##0" format groups thousands with the current culture's separator, so
                // 12345 becomes "12,345" under an English culture, and zero shows as "0".
                btnMission.SetText(World.Instance.RobotPopulation.ToString("#,##0"));
                break;
            case CityMapNodeType.Assassination:
                btnMission.SetText(World.Instance.RobotBossPopulation.ToString("#,##0"));
                break;
            case CityMapNodeType.Factory:
            case CityMapNodeType.Destruction:
                WorldMapTileType tileType = WorldMapTileType.None;
                // Maps the mission type to the tile type whose remaining instances are counted:
                // energy reactors for Destruction and fabrication machines for Factory.
                switch (node.TypeData.Type) {
                    case CityMapNodeType.Destruction:
                        tileType = WorldMapTileType.EnergyReactor;
                        break;
                    case CityMapNodeType.Factory:
                        tileType = WorldMapTileType.RobotFabricationMachine;
                        break;
                }
                if (tileType == WorldMapTileType.None) break;

                btnMission.SetText(
                World.Instance.GetCountOfMapTilesThatMeet(delegate(WorldMapTile Tile) {
                        if (Tile.MutableOfficial.TypeData.TileType != tileType) return false;
                        if (Tile.MutableOfficial.ParentTile != null) return false;
                        return true;
                    }).ToString());

                break;
            default:
                // Node types without a count get empty text; comparing first skips a redundant
                // SetText when the text is already empty.
                if (btnMission.GetText() != "")
                    btnMission.SetText("");
                break;
        }

        btnCommander.MiddleImage = World.Instance.CommanderData.PortraitSmall;
        string textToSetOnCommander = "";
        AIMutableWorldData data = World.Instance.GetMutable();
        // The remaining auto-revive count is shown only when the commander has free respawns per
        // mission; otherwise the text is cleared.
        if (World.Instance.CommanderData.FreeRespawnsPerMission > 0) {
            textToSetOnCommander = data.AllowedToAutoreviveExoDuringThisMission.ToString();
        }
        btnCommander.SetText(textToSetOnCommander);
        if (textToSetOnCommander != "") {
            ZenmevelSize size = ZenmevelGUIManager.Instance.MeasureSpriteTextViaRenderer( textToSetOnCommander, 
                btnCommander.FontType, btnCommander.CharacterSize);
            // Bottom-aligns the text: with a childBounds height of 64 and a measured height of 13,
            // the offset is 51.
            btnCommander.TextOffset.Y = Mathf.RoundToInt(btnCommander.childBounds.height - size.Height);
        }

        // Runs before the weapon slots are read, on every frame the sidebar is drawn.
        World.Instance.CheckForAutomaticUnitSelection();
        for (int i = 0; i < weaponSystemButtons.Length; i++ ) {            
            ZenmevelButton button = this.weaponSystemButtons[i];

            bool couldBeRelevant = false;

            // Length marks an index with no mapping; such a slot is treated as irrelevant and
            // drawn as empty.
            RingMenuItemType itemType = RingMenuItemType.Length;
            switch (i) {
                case 0:
                    itemType = RingMenuItemType.UseSystem1;
                    break;
                case 1:
                    itemType = RingMenuItemType.UseSystem2;
                    break;
                case 2:
                    itemType = RingMenuItemType.UseSystem3;
                    break;
                case 3:
                    itemType = RingMenuItemType.UseSystem4;
                    break;
                case 4:
                    itemType = RingMenuItemType.UseSystem5;
                    break;
            }
            if (itemType != RingMenuItemType.Length) {
                if (exoEnt != null) {
                    if (itemType.GetIsApplicableTo(exoEnt)) {
                        couldBeRelevant = true;

                        RingMenuItemStatus status = itemType.GetRingMenuItemStatus(exoEnt);
                        IGameImage newImage = itemType.GetImageFor(exoEnt, status);
                        if (newImage != null) {
                            button.OverlayImage = newImage;
                            EntitySystem sys = itemType.GetSystemFrom(exoEnt);
                            if (sys != null) {
                                AIMutableSystemData sysMut = sys.GetMutable();
                                string text = "";
                                // Only weapon systems show an ammo count; other systems get no
                                // overlay text from this branch.
                                if (sys.TypeData.GetIsWeapon())
                                    text = sysMut.CalculateCurrentAmmo().ToString();

                                if (text != "") {
                                    ZenmevelSize measuredSize = ZenmevelGUIManager.Instance.MeasureSpriteTextViaRenderer(text,
                                        BitmapFontType.SpaceExplorerBlackOutline, 13);

                                    ZenmevelPoint childOffset = ZenmevelPoint.ZeroZeroPoint;
                                    // Centers the ammo text horizontally and places it 18 pixels
                                    // above the bottom. For a 64x64 childBounds and text measuring
                                    // 20x13, the offset is (22, 33).
                                    childOffset.X = Mathf.RoundToInt(button.childBounds.width / 2 - measuredSize.Width / 2);
                                    childOffset.Y = Mathf.RoundToInt(button.childBounds.height - measuredSize.Height) - 18;


                                    button.SetOverlayText(text);
                                    button.OverlayCharacterSize = 13;
                                    button.OverlayFontType = BitmapFontType.SpaceExplorerBlackOutline;
                                    button.OverlayTextOffset = childOffset;
                                }

                                string extraText = "";
                                // IsDisabled is both the condition and the formatted value, so a
                                // system disabled for 2 gets the localized note filled with 2.
                                if (sysMut.IsDisabled > 0) extraText = string.Format(Language.Current.GetValue("EMPWeaponNote"), sysMut.IsDisabled);
                                if (extraText != "") {
                                    ZenmevelSize measuredSize = ZenmevelGUIManager.Instance.MeasureSpriteTextViaRenderer(extraText,
                                        BitmapFontType.SpaceExplorerBlackOutline, 13);

                                    ZenmevelPoint childOffset = ZenmevelPoint.ZeroZeroPoint;
                                    childOffset.X = Mathf.RoundToInt(button.childBounds.width / 2 - measuredSize.Width / 2);
                                    // Puts the disabled note at the top, centered like the ammo
                                    // text, so the two texts do not overlap.
                                    childOffset.Y = 0;


                                    button.CharacterSize = 13;
                                    button.FontType = BitmapFontType.SpaceExplorerBlackOutline;
                                    button.TextOffset = childOffset;
                                    button.SuppressNormalFontDrawOffset = true;
                                }
                                // Called even with empty text, so the note is cleared once the
                                // system is no longer disabled.
                                button.SetText(extraText);
                            }
                        }
                    }
                }
            }

            // A slot with no local exo, or with a system that does not apply, shows the shared
            // empty-slot image with both texts cleared.
            if (!couldBeRelevant) {
                if (imgEmptySlot == null)
                    imgEmptySlot = Game.Instance.LoadImage("EntitySystems/EmptySlot", 64, CompressionType.None, TextureWrapMode.Clamp);
                button.OverlayImage = imgEmptySlot;
                button.SetOverlayText("");
                button.SetText("");
            }
        }

        for (int i = 0; i < abilityButtons.Length; i++) {
            ZenmevelButton button = this.abilityButtons[i];

            bool couldBeRelevant = false;

            if (exoEnt != null) {
                AbilityType type = exoEnt.GetSecondBarAbilityTypeByIndex(i);

                if (type != AbilityType.None) {
                    couldBeRelevant = true;

                    RingMenuItemStatus status = exoEnt.GetMenuItemStatusOfAbility(type);
                    AbilityTypeData typeData = AbilityTypeData.Lookup[(int)type];

                    // Selected and Unselected statuses pick their own icons, and every other
                    // status falls back to the disabled icon.
                    button.MiddleImage = status == RingMenuItemStatus.Selected ? typeData.Icon_Selected :
                                            (status == RingMenuItemStatus.Unselected ? typeData.Icon_Unselected :
                                            typeData.Icon_Disabled);

                    string text = exoEnt.GetAbilityButtonText(type);
                    if (text == "")
                        button.SetText("");
                    else {
                        ZenmevelSize measuredSize = ZenmevelGUIManager.Instance.MeasureSpriteTextViaRenderer(text,
                            BitmapFontType.SpaceExplorerBlackOutline, 13);

                        button.SetText(text);
                        button.FontType = BitmapFontType.SpaceExplorerBlackOutline;
                        button.CharacterSize = 13;
                        // Aligns the ability text to the bottom-right corner: a 64x64 childBounds
                        // and 18x13 text give an offset of (46, 51).
                        button.TextOffset.X = Mathf.RoundToInt(button.childBounds.width - measuredSize.Width);
                        button.TextOffset.Y = Mathf.RoundToInt(button.childBounds.height - measuredSize.Height);
                    }
                }
            }

            // Empty or ownerless ability slots are fully reset, so nothing from a previously shown
            // ability remains.
            if (!couldBeRelevant)
                Helper_ClearButtonState(button);
        }
        

        return base.SubclassPreRender();
    }

    /// <summary>
    /// Static cache shared by the weapon-slot refresh and Helper_ClearButtonState, and loaded
    /// lazily on first use.
    /// </summary>
    private static GameImage imgEmptySlot = null;

    /// <summary>
    /// Resets every overlay, text, offset and highlight on a button and puts the empty-slot image
    /// in the middle. A null button is ignored.
    /// </summary>
    private static void Helper_ClearButtonState(ZenmevelButton btn) {
        if (btn == null) return;
        
        if (imgEmptySlot == null)
            imgEmptySlot = Game.Instance.LoadImage("EntitySystems/EmptySlot", 64, CompressionType.None, TextureWrapMode.Clamp);

        btn.OverlayImageScale = -1;
        btn.OverridingIsHighlighted = false;
        btn.OverlayImage = null;
        btn.OverlayImage2 = null;
        btn.OverlayImage2Offset = ZenmevelPoint.ZeroZeroPoint;
        btn.SetOverlayText("");
        btn.OverlayTextOffset = ZenmevelPoint.ZeroZeroPoint;
        btn.SetText("");
        btn.MiddleImage = imgEmptySlot;
    }

    /// <summary>
    /// Called every frame for each exo button. A null entity restores the default style and removes
    /// the portrait, health bar, text and tooltip delegate, but leaves the highlight to the caller.
    /// </summary>
    public static void Helper_SetupButtonToDisplayEntity(ZenmevelButton Button, GameEntity Entity) {
        if (Entity == null) {            
            Button.UnselectedStyle = Button.SelectedStyle = Game.defButton;
            Button.OverlayImage = null;
            Button.SetMouseoverDelegate(null);
            Button.OverlayImage2 = null;
            Button.SetText("");
            return;
        }
        GameEntityTypeData entityType = Entity.TypeData;
        ExoPod pod = World.Instance.FindExoPodByID(Entity.ExoPodID);
        // Chooses the style: default when the pod is missing or has an off-map incarnation, black
        // for exos that are not the local one, and light for the local exo.
        if (pod == null || pod.CurrentMissionIncarnationNotOnTheMap != null) {
            Button.UnselectedStyle = Button.SelectedStyle = Game.defButton;
        } else if (Entity != World.Instance.GetLocalExoEntity())
            Button.UnselectedStyle = Button.SelectedStyle = Game.defButtonBlack;
        else
            Button.UnselectedStyle = Button.SelectedStyle = Game.defButtonLight;
        Button.OverlayImage = entityType.Portrait;
        Button.OverlayImageScale = 0.25f;
        // Replaced every frame along with the entity it captures. It shows no tooltip for an
        // entity at zero or lower health, or while the tooltip is already being drawn.
        Button.SetMouseoverDelegate(delegate() {
            if (Entity.GetMutable().CalculateCurrentHealth() <= 0) return;
            if (!SpecialtyTooltip.Instance.ShouldBeDrawnNextGUIFrame)
                SpecialtyTooltip.Instance.ShowDataFor(Entity, Button, AnchorLocation.DownRight, true);
        });

        AIMutableGameEntityData entityMutable = Entity.GetMutable();

        // The health bar becomes the second overlay, drawn 10 pixels up and reflecting damage that
        // is eligible for regeneration.
        Button.OverlayImage2 = Entity.GetHealthBarImage(0, entityMutable.DamageTakenThatIsEligibleForRegen);
        Button.OverlayImage2Offset.Y = -10;
        
        Button.TextOffset.X = 0;
        // A Y offset equal to the full childBounds height puts any button text at the bottom edge
        // of the portrait area.
        Button.TextOffset.Y = Mathf.RoundToInt(Button.childBounds.height);
    }
    #endregion
}
