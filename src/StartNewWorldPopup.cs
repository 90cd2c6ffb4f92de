/*
 * Builds and runs the start-new-world popup, with four exo dropdowns, a commander dropdown, a
 * difficulty dropdown, an ironman toggle and Cancel/OK buttons. Show stores the caller's submit
 * and cancel delegates and makes the window visible. OK can first go through an ironman
 * confirmation, then hands the choices to the submit delegate. Each exo slot is passed through
 * GetEffectiveExoType, which swaps in the upgraded exo type when the Genji commander is chosen.
 * Only when the delegate returns true does the popup close and write the raw selections back to
 * GameSettings on disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StartNewWorldPopup : AbstractZenmevelWindow {

  /// <summary>
  /// The only instance, since the constructor is private; callers reach the popup through this
  /// field.
  /// </summary>
  public static StartNewWorldPopup Instance = new StartNewWorldPopup();

  private ZenmevelSingleSelectDropdown<GeneralDifficultyData> cboGeneralDifficulty;
  private ZenmevelSingleSelectDropdown<CommanderTypeData> cboCommander;
  /// <summary>
  /// Holds four exo dropdowns indexed by slot 0 to 3; slot N is preselected from LastExoType(N+1)
  /// and saved back to it.
  /// </summary>
  private readonly ZenmevelSingleSelectDropdown<GameEntityTypeData>[] cboListExoPodTypes = new ZenmevelSingleSelectDropdown<GameEntityTypeData>[4];
  private ZenmevelToggle chkIronman;
  private ZenmevelButton btnConfirm;
  private ZenmevelButton btnCancel;

  private StartNewWorldPopup() {
    this.IsPaletteStyleWindow = true;
    this.AllowsDragging = false;
    this.ShouldDrawUnderlyingBox = false;
  }

  private StartNewWorldPopupInputDelegate InputSubmittedDelegate = null;
  private ZenmevelButtonClickDelegate CancelClickedDelegate = null;

  /// <summary>
  /// Clears the callbacks so a new game never invokes delegates left over from an earlier Show
  /// call.
  /// </summary>
  protected override void SubclassReinitializeForNewGame(){
    this.InputSubmittedDelegate = null;
    this.CancelClickedDelegate = null;
  }

  protected override void SubclassInit(){
    this.CanBeAutoClosed = false;
    this.BeginRow();
    this.BeginVerticalGroupWithinRow();

    // The loop visits slots in the order 0, 2, 1, 3. Slots 0 and 2 land in the first column, and
    // after slot 2 a new column starts, so slots 1 and 3 sit beside them.
    int exoIndex=0;
    ZenmevelSingleSelectDropdown<GameEntityTypeData> cboExoPodType;
    while (true) {
      // Declared inside the loop so each iteration's delegates capture their own slot number
      // rather than the changing exoIndex.
      int indexForDelegate = exoIndex;
      cboExoPodType = this.cboListExoPodTypes[exoIndex] = AddSingleSelect<GameEntityTypeData>(256, 256, null,
             delegate(GameEntityTypeData NewSelection) {
             },
             delegate(GameEntityTypeData Item) { return GetEffectiveExoType(indexForDelegate, Item).Portrait; },
             delegate(GameEntityTypeData Item) { return GetEffectiveExoType(indexForDelegate, Item).Name; });
      cboExoPodType.SetHeightPerItemPopup(26);
      if (Game.Instance.IsDeveloperMode) {
        cboExoPodType.SetItems(GameEntityTypeData.ExoList_Full);
      } else {
        cboExoPodType.SetItems(GameEntityTypeData.ExoList_Basic);
      }
      // Slot 0 falls to the default branch and reads LastExoType1; the stored enum value is cast
      // to int to index Lookup.
      switch (exoIndex) {
        case 1: cboExoPodType.SetSelectedItem(GameEntityTypeData.Lookup[(int)Game.Instance.GameSettings.LastExoType2]); break;
        case 2: cboExoPodType.SetSelectedItem(GameEntityTypeData.Lookup[(int)Game.Instance.GameSettings.LastExoType3]); break;
        case 3: cboExoPodType.SetSelectedItem(GameEntityTypeData.Lookup[(int)Game.Instance.GameSettings.LastExoType4]); break;
        default: cboExoPodType.SetSelectedItem(GameEntityTypeData.Lookup[(int)Game.Instance.GameSettings.LastExoType1]); break;
      }
      cboExoPodType.SetItemMouseoverDelegate(delegate(GameEntityTypeData Item) {
        // Dropdown tooltips are only added while the shared Popup is not being shown.
        if (!Popup.Instance.ShouldBeDrawnNextGUIFrame)
          ZenmevelGUIManager.Instance.AddLineToNextTooltip(GetEffectiveExoType(indexForDelegate, Item).Description, TooltipLinePriorityType.DropdownItem, 650);
      });
      
      // Ends the first column after its second dropdown, which is slot 2 because of the visiting
      // order.
      if (exoIndex == 2){
        this.EndVerticalGroupWithinRow();
        this.BeginVerticalGroupWithinRow();
      }
      if (exoIndex == 0) exoIndex = 2;
      else if (exoIndex == 2) exoIndex = 1;
      else if (exoIndex == 1) exoIndex = 3;
      else break;
    }

    // Closes the second exo column and opens a third column for commander, difficulty, ironman and
    // the buttons.
    this.EndVerticalGroupWithinRow();
      this.BeginVerticalGroupWithinRow();
      this.AddLabel(5, 128, "");
    cboCommander = this.AddSingleSelect<CommanderTypeData>(256, 256, null,
           delegate(CommanderTypeData NewSelection) {
           },
           delegate(CommanderTypeData Item) { return Item.Portrait; },
           delegate(CommanderTypeData Item) { return Item.Name; });
    cboCommander.SetHeightPerItemPopup(26);
    cboCommander.SetItems(CommanderTypeData.List);
    cboCommander.SetSelectedItem(CommanderTypeData.Lookup[(int)Game.Instance.GameSettings.LastCommanderType]);
    // Falls back to the first commander in the list when the stored type yields no selection.
    cboCommander.SetSelectionToFirstItemIfCurrentlyNull();
    cboCommander.SetItemMouseoverDelegate(delegate(CommanderTypeData Item) {
          if (!Popup.Instance.ShouldBeDrawnNextGUIFrame)
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Item.Description, TooltipLinePriorityType.DropdownItem, 650);
        });
    
    cboGeneralDifficulty = this.AddSingleSelect<GeneralDifficultyData>(256, 26, null,
           delegate(GeneralDifficultyData NewSelection) {
           },
           delegate(GeneralDifficultyData Item) { return Item.Name; });
    cboGeneralDifficulty.SetItems(GeneralDifficultyData.Sorted);
    cboGeneralDifficulty.SetSelectedItem(GeneralDifficultyData.Lookup[(int)Game.Instance.GameSettings.LastGeneralDifficulty]);
    cboGeneralDifficulty.SetItemMouseoverDelegate(delegate(GeneralDifficultyData Item) {
      if (!Popup.Instance.ShouldBeDrawnNextGUIFrame)
        ZenmevelGUIManager.Instance.AddLineToNextTooltip(Item.Description, TooltipLinePriorityType.DropdownItem, 650);
    });

    chkIronman = this.AddToggle(120, 20, Language.Current.GetValue("StartNewWorld_Ironman"), null);
    chkIronman.FontType = BitmapFontType.SpaceExplorerBlackOutline;
    chkIronman.CharacterSize = 13;
    chkIronman.SetMouseoverDelegate(delegate() {
      ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("StartNewWorld_Ironman_Tooltip"), TooltipLinePriorityType.Normal);
    });
    
    this.AddLabel(5, 48, "");

    this.btnCancel = this.AddButton(120, 26, Language.Current.GetValue("Cancel"), this.StartNewWorldPopup_Cancel);
    this.btnConfirm = this.AddButton(120, 26, Language.Current.GetValue("OK"), this.StartNewWorldPopup_OK);

    this.EndVerticalGroupWithinRow();
    this.EndRow();

    SetFromControls();
    CenterWindow();
  }

  /// <summary>
  /// Returns the upgraded type's data when the selected commander is Genji and the exo has an
  /// upgrade, otherwise returns ExoData unchanged; ExoIndex does not affect the result. The
  /// dropdown's portrait, name and tooltip delegates all call this, so changing the commander
  /// changes how every exo slot is displayed.
  /// </summary>
  private GameEntityTypeData GetEffectiveExoType(int ExoIndex, GameEntityTypeData ExoData) {
    if (cboCommander.GetSelectedItem() != null && cboCommander.GetSelectedItem().Type == CommanderType.Genji &&
        ExoData.UpgradesIntoType != GameEntityType.None)
      ExoData = GameEntityTypeData.Lookup[(int)ExoData.UpgradesIntoType];
    return ExoData;
  }

  public void StartNewWorldPopup_Cancel(bool WasRightClick) {
    if (this.CancelClickedDelegate != null)
      this.CancelClickedDelegate(WasRightClick);
    this.ShouldBeDrawnNextGUIFrame = false;
  }
  
  public void StartNewWorldPopup_OK(bool WasRightClick) {
    // Before SubclassInit has run, the controls are still null, so an OK click is ignored.
    if (!HasInitialized) return;
    if ( chkIronman.GetIsOn() ) {
      // Hides this popup while the confirmation is up. Both answers show it again: a yes also runs
      // the submit logic, which hides it once more only if the delegate accepts.
      ShouldBeDrawnNextGUIFrame = false;
      ConfirmPopup.Instance.Show(Language.Current.GetValue("StartGameWithIronman_ConfirmHeader"),
          Language.Current.GetValue("StartGameWithIronman_ConfirmBody"),
          delegate ( bool wasRightClick ) {
            ShouldBeDrawnNextGUIFrame = true;
            InnerDoStartNewWorldOKLogic();
          },
          delegate ( bool wasRightClick ) {
            ShouldBeDrawnNextGUIFrame = true;
          }
      );
    } else {
      InnerDoStartNewWorldOKLogic();
    }
  }
  
  private void InnerDoStartNewWorldOKLogic() {
    // Without a submit delegate, OK just closes the popup and saves nothing.
    if (this.InputSubmittedDelegate != null) {
      // The map is always PortCity and the eighth argument is always false. A false return leaves
      // the popup open and the settings untouched.
      if (
        this.InputSubmittedDelegate(CityMapType.PortCity,
                                    cboGeneralDifficulty.GetSelectedItem().Difficulty, 
                                    cboCommander.GetSelectedItem().Type,
                                    this.GetEffectiveExoType(0, cboListExoPodTypes[0].GetSelectedItem()).Type,
                                    this.GetEffectiveExoType(1, cboListExoPodTypes[1].GetSelectedItem()).Type,
                                    this.GetEffectiveExoType(2, cboListExoPodTypes[2].GetSelectedItem()).Type,
                                    this.GetEffectiveExoType(3, cboListExoPodTypes[3].GetSelectedItem()).Type,
                                    false,
                                    chkIronman.GetIsOn())) {
        //if true was returned, then we take a little action
        this.ShouldBeDrawnNextGUIFrame = false;
        Game.Instance.GameSettings.LastMapType = CityMapType.PortCity;
        Game.Instance.GameSettings.LastCommanderType = cboCommander.GetSelectedItem().Type;
        Game.Instance.GameSettings.LastGeneralDifficulty = cboGeneralDifficulty.GetSelectedItem().Difficulty;

        // Stores the selected items rather than the effective types, so a Genji upgrade is not
        // saved and is applied again from the commander the next time the popup is shown.
        Game.Instance.GameSettings.LastExoType1 = cboListExoPodTypes[0].GetSelectedItem().Type;
        Game.Instance.GameSettings.LastExoType2 = cboListExoPodTypes[1].GetSelectedItem().Type;
        Game.Instance.GameSettings.LastExoType3 = cboListExoPodTypes[2].GetSelectedItem().Type;
        Game.Instance.GameSettings.LastExoType4 = cboListExoPodTypes[3].GetSelectedItem().Type;

        Game.Instance.GameSettings.LastIronman = chkIronman.GetIsOn(); 
        Game.Instance.GameSettings.SaveToDisk();
      }
    } else
      this.ShouldBeDrawnNextGUIFrame = false;
  }

  protected override void SubclassPreShow() {
    SetFromControls();

    // Places OK 5 units to the right of Cancel on the same row, even though both were added one
    // after another in a vertical group.
    this.btnConfirm.childBounds.x = btnCancel.childBounds.xMax + 5;
    this.btnConfirm.childBounds.y = btnCancel.childBounds.y;
  }
  
  protected override bool SubclassPreRender() {
    // Recentres before every render, so the window stays centred if its size or the screen
    // changes.
    CenterWindow();
    return base.SubclassPreRender();
  }

  public void Show(StartNewWorldPopupInputDelegate InputSubmittedDelegate, ZenmevelButtonClickDelegate CancelDelegate) {
    // A Show call while the popup is already visible is ignored, and the first caller's delegates
    // stay in place.
    if (!this.ShouldBeDrawnNextGUIFrame) {
      if (!this.HasInitialized)
        this.PreShow();
      this.ShouldBeDrawnNextGUIFrame = true;
      this.InputSubmittedDelegate = InputSubmittedDelegate;
      this.CancelClickedDelegate = CancelDelegate;
      this.SetFocus();
      // Shows the hot-tips popup each time unless the player has opted out of it.
      if (!World.Instance.GetEffectiveOptOut(OptOutType.StartNewWorldHotTips))
        Game.Instance.ShowOptOutPopup(Language.Current.GetValue("HotTips_Header_StartNewWorldHotTips"), Language.Current.GetValue("HotTips_Body_StartNewWorldHotTips"), OptOutType.StartNewWorldHotTips);
    }
  }

}
