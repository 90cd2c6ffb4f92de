/*
 * A single dialog edits one input binding's keyboard, modifier, mouse, joystick or axis
 * assignments. Show stores the binding, and SubclassPreShow builds the rows through SetUpControls
 * and snapshots the binding's values. Each change button starts or ends a capture kept in the
 * shared Game.Instance.GameSettings.Bindings state (CurrentMapping and CurrentMappingType).
 * SubclassPreRender repaints the button texts and the prompt from the binding every frame.
 * FinishMappingSelection ends a capture and rebuilds the rows; Cancel writes the snapshot back,
 * Save writes the settings to disk, and both hand over to InputBindingsMenu.
 */
using UnityEngine;
using System;

public class EditInputBindingWindow : AbstractZenmevelWindow
{
  /// <summary>
  /// The one shared instance; the constructor is private, so callers reach the dialog through this
  /// field.
  /// </summary>
  public static EditInputBindingWindow Instance = new EditInputBindingWindow();

  /// <summary>
  /// Must be set through Show before the window is shown, because SetUpControls and SubclassPreShow
  /// dereference it without a null check, unlike the button delegates.
  /// </summary>
  public InputBindings.InputKeyBinding bindingToEdit = null;

  private ZenmevelLabel bindingNameLabel = null;
  private ZenmevelLabel bindingDescriptionLabel = null;

  private ZenmevelButton primaryKeyboardChangeButton = null;
  private ZenmevelButton alternateKeyboardChangeButton = null;
  private ZenmevelButton keybordModifier1ChangeButton = null;
  private ZenmevelButton keybordModifier2ChangeButton = null;
  private ZenmevelButton mouseChangeButton = null;
  private ZenmevelButton joystickChangeButton = null;
  private ZenmevelButton axisChangeButton = null;
  private ZenmevelHorizontalSlider<int> axisNoiseCancelingIndexSlider = null;
  private ZenmevelLabel changingMessageLabel = null;

  /// <summary>
  /// Snapshot of the binding taken in SubclassPreShow; only the Cancel button copies these back
  /// into the binding.
  /// </summary>
  private KeyCode temporaryKeyboardModifier1 = KeyCode.None;
  private KeyCode temporaryKeyboardModifier2 = KeyCode.None;
  private KeyCode temporaryPrimaryKey = KeyCode.None;
  private KeyCode temporaryAlternateKey = KeyCode.None;
  private KeyCode temporaryMouseKey = KeyCode.None;
  private KeyCode temporaryJoystickKey = KeyCode.None;
  private CustomAxis temporaryAxis = CustomAxis.None;
  private int temporaryAxisNoiseCancelingIndex = 0;

  /// <summary>
  /// Set in FinishMappingSelection. The mouse button will not start a capture within 500 ms of this
  /// time, and since it starts at construction time, that also holds for the first 500 ms after the
  /// instance is created.
  /// </summary>
  DateTime LastMappingEnded = DateTime.Now;

  private EditInputBindingWindow()
  {
    this.AllowsDragging = false;
    this.SuppressesGameHUD = true;
  }

  protected override void SubclassReinitializeForNewGame()
  {
  }

  protected override void SubclassInit()
  {
  }

  /// <summary>
  /// Rebuilds the whole window content. UtilityAnytime bindings get two modifier rows and no mouse
  /// row; other contexts get a mouse row instead. A binding whose Axis is None gets a joystick row,
  /// and any other axis gets an axis row plus a noise-canceling slider. The modifier and mouse
  /// buttons are set to null when their rows are not built, so SubclassPreRender skips them. The
  /// name and description labels are created empty and filled by the caller.
  /// </summary>
  private void SetUpControls()
  {
    this.ClearAndResetWindowContent();
    this.ToolbarText = Language.Current.GetValue("WindowHeader_EditInputBinding");
    bindingNameLabel = AddLabel(700, 20, "", BitmapFontType.SpaceExplorerBlackOutline, 14);
    bindingNameLabel.InnerColor = ColorMath.LightYellow;
    bindingDescriptionLabel = AddLabel(700, 180, "", BitmapFontType.SpaceExplorerBlackOutline, 12);

    AddLabel(20, 30, "");
    
    this.BeginRow();
    AddLabel(200, 20, Language.Current.GetValue("EditInputBinding_PrimaryKey"), BitmapFontType.SpaceExplorerBlackOutline, 14);
    // Clicking this button while it is already capturing Keyboard1 for this binding ends the
    // capture, and a right click also clears the key to None. Otherwise the click points the
    // shared capture at this binding's Keyboard1, replacing any capture in progress. The other
    // change buttons follow the same pattern for their own slots.
    primaryKeyboardChangeButton = this.AddButton(200, 26, "", delegate(bool a)
    {
      if (this.bindingToEdit == null || this.bindingToEdit.PreventNonMouseBinding)
        return;
      if (Game.Instance.GameSettings.Bindings.CurrentMapping == this.bindingToEdit && Game.Instance.GameSettings.Bindings.CurrentMappingType == KeyBindMappingType.Keyboard1)
      {
        if (ZenmevelMouseInput.Instance.ForGUI_GetClickType() == ClickType.Right)
        {
          this.bindingToEdit.KeyboardKey1 = KeyCode.None;
        }
        this.FinishMappingSelection();
      }
      else
      {
        Game.Instance.GameSettings.Bindings.CurrentMapping = this.bindingToEdit;
        Game.Instance.GameSettings.Bindings.CurrentMappingType = KeyBindMappingType.Keyboard1;
      }
    });
    this.EndRow();
    this.BeginRow();
    AddLabel(200, 20, Language.Current.GetValue("EditInputBinding_AlternateKey"), BitmapFontType.SpaceExplorerBlackOutline, 14);
    alternateKeyboardChangeButton = this.AddButton(200, 26, "", delegate(bool a)
    {
      if (this.bindingToEdit == null || this.bindingToEdit.PreventNonMouseBinding)
        return;
      if (Game.Instance.GameSettings.Bindings.CurrentMapping == this.bindingToEdit && Game.Instance.GameSettings.Bindings.CurrentMappingType == KeyBindMappingType.Keyboard2)
      {
        if (ZenmevelMouseInput.Instance.ForGUI_GetClickType() == ClickType.Right)
        {
          this.bindingToEdit.KeyboardKey2 = KeyCode.None;
        }
        this.FinishMappingSelection();
      }
      else
      {
        Game.Instance.GameSettings.Bindings.CurrentMapping = this.bindingToEdit;
        Game.Instance.GameSettings.Bindings.CurrentMappingType = KeyBindMappingType.Keyboard2;
      }
    });
    this.EndRow();
    if (this.bindingToEdit.InputContext == InputContext.UtilityAnytime)
    {
      this.BeginRow();
      AddLabel(200, 20, Language.Current.GetValue("EditInputBinding_Modifier1"), BitmapFontType.SpaceExplorerBlackOutline, 14);
      keybordModifier1ChangeButton = this.AddButton(200, 26, "", delegate(bool a)
      {
        if (this.bindingToEdit == null || this.bindingToEdit.PreventNonMouseBinding)
          return;
        if (Game.Instance.GameSettings.Bindings.CurrentMapping == this.bindingToEdit && Game.Instance.GameSettings.Bindings.CurrentMappingType == KeyBindMappingType.KeyboardModifier1)
        {
          if (ZenmevelMouseInput.Instance.ForGUI_GetClickType() == ClickType.Right)
            this.bindingToEdit.KeyboardModifierKey1 = KeyCode.None;
          this.FinishMappingSelection();
        }
        else
        {
          Game.Instance.GameSettings.Bindings.CurrentMapping = this.bindingToEdit;
          Game.Instance.GameSettings.Bindings.CurrentMappingType = KeyBindMappingType.KeyboardModifier1;
        }
      });
      this.EndRow();
      this.BeginRow();
      AddLabel(200, 20, Language.Current.GetValue("EditInputBinding_Modifier2"), BitmapFontType.SpaceExplorerBlackOutline, 14);
      keybordModifier2ChangeButton = this.AddButton(200, 26, "", delegate(bool a)
      {
        if (this.bindingToEdit == null || this.bindingToEdit.PreventNonMouseBinding)
          return;
        if (Game.Instance.GameSettings.Bindings.CurrentMapping == this.bindingToEdit && Game.Instance.GameSettings.Bindings.CurrentMappingType == KeyBindMappingType.KeyboardModifier2)
        {
          if (ZenmevelMouseInput.Instance.ForGUI_GetClickType() == ClickType.Right)
          {
            this.bindingToEdit.KeyboardModifierKey2 = KeyCode.None;
          }
          this.FinishMappingSelection();
        }
        else
        {
          Game.Instance.GameSettings.Bindings.CurrentMapping = this.bindingToEdit;
          Game.Instance.GameSettings.Bindings.CurrentMappingType = KeyBindMappingType.KeyboardModifier2;
        }
      });
      this.EndRow();
    }
    else
    {
      keybordModifier1ChangeButton = null;
      keybordModifier2ChangeButton = null;
    }
    if (this.bindingToEdit.InputContext != InputContext.UtilityAnytime)
    {
      this.BeginRow();
      AddLabel(200, 20, Language.Current.GetValue("EditInputBinding_MouseKey"), BitmapFontType.SpaceExplorerBlackOutline, 14);
      // Unlike the keyboard buttons, this one checks PreventMouseBinding and has no right-click
      // clear. It also refuses to start a capture within 500 ms after any capture ended. Example:
      // if a capture ended and the button is clicked 300 ms later, nothing happens; a click at 600
      // ms starts mouse capture.
      mouseChangeButton = this.AddButton(200, 26, "", delegate(bool a)
      {
        if (this.bindingToEdit == null || this.bindingToEdit.PreventMouseBinding)
          return;
        if (Game.Instance.GameSettings.Bindings.CurrentMapping == this.bindingToEdit && Game.Instance.GameSettings.Bindings.CurrentMappingType == KeyBindMappingType.Mouse)
        {
          this.FinishMappingSelection();
        }
        else
        {
          if ((DateTime.Now - this.LastMappingEnded).TotalMilliseconds > 500)
          {
            Game.Instance.GameSettings.Bindings.CurrentMapping = this.bindingToEdit;
            Game.Instance.GameSettings.Bindings.CurrentMappingType = KeyBindMappingType.Mouse;
          }
        }
      });
      this.EndRow();
    }
    else
    {
      mouseChangeButton = null;
    }
    if (this.bindingToEdit.Axis == CustomAxis.None)
    {
      this.BeginRow();
      AddLabel(200, 20, Language.Current.GetValue("EditInputBinding_JoystickKey"), BitmapFontType.SpaceExplorerBlackOutline, 14);
      // A right click during capture clears both JoystickKey and Axis, because joystick keys and
      // axes share the single JoystickOrAxis capture slot.
      joystickChangeButton = this.AddButton(200, 26, "", delegate(bool a)
      {
        if (this.bindingToEdit == null || this.bindingToEdit.PreventNonMouseBinding)
          return;
        if (Game.Instance.GameSettings.Bindings.CurrentMapping == this.bindingToEdit && Game.Instance.GameSettings.Bindings.CurrentMappingType == KeyBindMappingType.JoystickOrAxis)
        {
          if (ZenmevelMouseInput.Instance.ForGUI_GetClickType() == ClickType.Right)
          {
            this.bindingToEdit.JoystickKey = KeyCode.None;
            this.bindingToEdit.Axis = CustomAxis.None;
          }
          this.FinishMappingSelection();
        }
        else
        {
          Game.Instance.GameSettings.Bindings.CurrentMapping = this.bindingToEdit;
          Game.Instance.GameSettings.Bindings.CurrentMappingType = KeyBindMappingType.JoystickOrAxis;
        }
      });
      this.EndRow();
    }
    else
    {
      this.BeginRow();
      AddLabel(200, 20, Language.Current.GetValue("EditInputBinding_Axis"), BitmapFontType.SpaceExplorerBlackOutline, 14);
      // Uses the same JoystickOrAxis capture as the joystick button. Clearing Axis to None here
      // makes the rebuild in FinishMappingSelection show the joystick row in place of this row and
      // drop the slider.
      axisChangeButton = this.AddButton(200, 26, "", delegate(bool a)
      {
        if (this.bindingToEdit == null || this.bindingToEdit.PreventNonMouseBinding)
          return;
        if (Game.Instance.GameSettings.Bindings.CurrentMapping == this.bindingToEdit && Game.Instance.GameSettings.Bindings.CurrentMappingType == KeyBindMappingType.JoystickOrAxis)
        {
          if (ZenmevelMouseInput.Instance.ForGUI_GetClickType() == ClickType.Right)
          {
            this.bindingToEdit.JoystickKey = KeyCode.None;
            this.bindingToEdit.Axis = CustomAxis.None;
          }
          this.FinishMappingSelection();
        }
        else
        {
          Game.Instance.GameSettings.Bindings.CurrentMapping = this.bindingToEdit;
          Game.Instance.GameSettings.Bindings.CurrentMappingType = KeyBindMappingType.JoystickOrAxis;
        }
      });
      this.EndRow();
      this.BeginRow();
      AddLabel(200, 20, Language.Current.GetValue("EditInputBinding_AxisNoiseCanceling"), BitmapFontType.SpaceExplorerBlackOutline, 14);
      // The slider offers indices 0 to 19, and the label shows index × 0.05; for example, index 7
      // shows 0.35 and index 19 shows 0.95. The chosen index is written to the binding at once,
      // not on Save, and Cancel restores it.
      int[] items = new int[20];
      for (int i = 0; i < items.Length; i++ )
        items[i] = i;
      axisNoiseCancelingIndexSlider = this.AddHorizontalSlider<int>(300, 20, 50, items, delegate(int value)
      {
        if (this.bindingToEdit != null)
          this.bindingToEdit.AxisNoiseCancelingIndex = value;
      }, delegate(int value)
      {
        return (value * 0.05f).ToString();
      });
      axisNoiseCancelingIndexSlider.SetMouseoverDelegate(delegate()
      {
        ZenmevelGUIManager.Instance.AddLineToNextTooltip(
          Language.Current.GetValue("EditInputBinding_AxisNoiseCanceling_Tooltip"),
          TooltipLinePriorityType.Normal);
      });
      this.EndRow();
    }

    AddLabel(20, 30, "");
    // This prompt's text and visibility are set every frame in SubclassPreRender.
    changingMessageLabel = AddLabel(350, 50, "");
    AddLabel(20, 30, "");

    this.BeginRow();
    AddButton(150, 26, Language.Current.GetValue("Cancel"), delegate(bool a)
    {
      // Capture is ended first so no further key is routed to this binding while the values saved
      // at show time are put back in the lines below.
      this.FinishMappingSelection();
      bindingToEdit.KeyboardKey1 = temporaryPrimaryKey;
      bindingToEdit.KeyboardKey2 = temporaryAlternateKey;
      bindingToEdit.KeyboardModifierKey1 = temporaryKeyboardModifier1;
      bindingToEdit.KeyboardModifierKey2 = temporaryKeyboardModifier2;
      if (this.bindingToEdit.PreventMouseBinding)
        bindingToEdit.MouseKey = KeyCode.None;
      else
        bindingToEdit.MouseKey = temporaryMouseKey;
      bindingToEdit.JoystickKey = temporaryJoystickKey;
      bindingToEdit.Axis = temporaryAxis;
      bindingToEdit.AxisNoiseCancelingIndex = temporaryAxisNoiseCancelingIndex;
      this.ShouldBeDrawnNextGUIFrame = false;
      InputBindingsMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
    });
    AddLabel(20, 20, "");
    // Save keeps the edited values as they stand in the binding; nothing is copied from the
    // snapshot.
    AddButton(150, 26, Language.Current.GetValue("Save"), delegate(bool a)
    {
      this.FinishMappingSelection();
      // If only the second modifier is set, it moves into the first slot. For example, Modifier1
      // None with Modifier2 LeftControl becomes Modifier1 LeftControl with Modifier2 None.
      if (bindingToEdit.KeyboardModifierKey1 == KeyCode.None && bindingToEdit.KeyboardModifierKey2 != KeyCode.None)
      {
        bindingToEdit.KeyboardModifierKey1 = bindingToEdit.KeyboardModifierKey2;
        bindingToEdit.KeyboardModifierKey2 = KeyCode.None;
      }
      Game.Instance.GameSettings.SaveToDisk();
      this.ShouldBeDrawnNextGUIFrame = false;
      InputBindingsMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
    });
    this.EndRow();
    this.SetFromControls();
  }

  /// <summary>
  /// Runs on every show. The temporary fields therefore hold the binding's values from when the
  /// dialog was shown; a finished capture does not overwrite them.
  /// </summary>
  protected override void SubclassPreShow()
  {
    this.SetUpControls();

    // SetUpControls leaves the name and description labels empty, so they are filled here from the
    // bind's KeyBindData.
    KeyBindData data = KeyBindData.GetDataForBind(bindingToEdit.Bind);
    bindingNameLabel.SetText(data.Name);
    bindingDescriptionLabel.SetText(data.Description);
    temporaryPrimaryKey = bindingToEdit.KeyboardKey1;
    temporaryAlternateKey = bindingToEdit.KeyboardKey2;
    temporaryKeyboardModifier1 = bindingToEdit.KeyboardModifierKey1;
    temporaryKeyboardModifier2 = bindingToEdit.KeyboardModifierKey2;
    temporaryMouseKey = bindingToEdit.MouseKey;
    temporaryJoystickKey = bindingToEdit.JoystickKey;
    temporaryAxis = bindingToEdit.Axis;
    temporaryAxisNoiseCancelingIndex = bindingToEdit.AxisNoiseCancelingIndex;
  }

  /// <summary>
  /// Runs before each draw. It recenters the window and repaints every control from the binding's
  /// current values, so any change to the binding shows up without a rebuild.
  /// </summary>
  protected override bool SubclassPreRender()
  {
    this.CenterWindow();

    primaryKeyboardChangeButton.SetText(InputBindings.GetKeyCodeText(bindingToEdit.KeyboardKey1));
    alternateKeyboardChangeButton.SetText(InputBindings.GetKeyCodeText(bindingToEdit.KeyboardKey2));
    if (keybordModifier1ChangeButton != null)
      keybordModifier1ChangeButton.SetText(InputBindings.GetKeyCodeText(bindingToEdit.KeyboardModifierKey1));
    if (keybordModifier2ChangeButton != null)
      keybordModifier2ChangeButton.SetText(InputBindings.GetKeyCodeText(bindingToEdit.KeyboardModifierKey2));
    if (mouseChangeButton != null)
      mouseChangeButton.SetText(InputBindings.GetKeyCodeText(bindingToEdit.MouseKey));
    if (joystickChangeButton != null)
      joystickChangeButton.SetText(InputBindings.GetKeyCodeText(bindingToEdit.JoystickKey));
    if (axisChangeButton != null)
      axisChangeButton.SetText(CustomAxisData.Lookup[(int)bindingToEdit.Axis].GetName(ResponseType.Normal));
    if (axisNoiseCancelingIndexSlider != null)
      axisNoiseCancelingIndexSlider.SetSelectedItem(bindingToEdit.AxisNoiseCancelingIndex);

    // The prompt shows only while the shared capture targets this binding. Keyboard1, Keyboard2
    // and both modifier capture types all fall through to the keyboard prompt.
    changingMessageLabel.IsVisible =
      Game.Instance.GameSettings.Bindings.CurrentMapping == this.bindingToEdit;
    if (changingMessageLabel.IsVisible)
    {
      if (Game.Instance.GameSettings.Bindings.CurrentMappingType == KeyBindMappingType.JoystickOrAxis)
        changingMessageLabel.SetText(Language.Current.GetValue("EditInputBinding_PressDesiredJoystickKey"));
      else if (Game.Instance.GameSettings.Bindings.CurrentMappingType == KeyBindMappingType.Mouse)
        changingMessageLabel.SetText(Language.Current.GetValue("EditInputBinding_PressDesiredMouseKey"));
      else
        changingMessageLabel.SetText(Language.Current.GetValue("EditInputBinding_PressDesiredKeyboardKey"));
    }

    return base.SubclassPreRender();
  }

  /// <summary>
  /// Only records the binding and requests drawing; the controls and the snapshot are built in
  /// SubclassPreShow.
  /// </summary>
  public void Show(InputBindings.InputKeyBinding BindingToEdit)
  {
    this.ShouldBeDrawnNextGUIFrame = true;
    bindingToEdit = BindingToEdit;
  }

  /// <summary>
  /// Ends whatever capture is active, even one for another binding, since it clears the shared
  /// state without checking it. The rebuild is needed because a capture can change Axis, which
  /// decides whether the joystick row or the axis row exists. The name and description are refilled
  /// because the rebuild empties them.
  /// </summary>
  public void FinishMappingSelection()
  {
    LastMappingEnded = DateTime.Now;
    Game.Instance.GameSettings.Bindings.CurrentMapping = null;
    Game.Instance.GameSettings.Bindings.CurrentMappingType = KeyBindMappingType.None;
    this.SetUpControls();
    KeyBindData data = KeyBindData.GetDataForBind(bindingToEdit.Bind);
    bindingNameLabel.SetText(data.Name);
    bindingDescriptionLabel.SetText(data.Description);
  }
}
