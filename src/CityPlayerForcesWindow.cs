/*
 * Builds the left-docked palette that lets the player center the map on HQ, open customization for
 * the commander or one of four exo slots, open the store, and open the escape menu. SubclassInit
 * creates the buttons once, in a fixed top-to-bottom order, then sizes the window from them.
 * PerformPreGUILogic decides each frame whether the window is drawn. SubclassPreRender then
 * refreshes portraits, the HQ health bar and the customize arrow before each draw. Each click
 * handler returns at once while the GUI manager says game interaction is blocked.
 */
using UnityEngine;

/// <summary>
/// This is the combined 'orders/store' window shown to the player during the player's
/// normal turn when a city combat is not going on.
/// </summary>
public class CityPlayerForcesWindow : AbstractZenmevelWindow
{
  /// <summary>
  /// The private constructor makes this the only instance.
  /// </summary>
  public static CityPlayerForcesWindow Instance = new CityPlayerForcesWindow();

  #region private variables
  /// <summary>
  /// Sizes switchToExoButtons, and SubclassPreRender reads World.Instance.AllExoPods at the same
  /// indices 0 to 3, so that list must hold at least this many entries, which may be null.
  /// </summary>
  private const int MAX_NUMBER_OF_EXOS = 4;
  private ZenmevelButton
    HomeCommandButton = null,
    StoreButton = null,
    MenuButton = null,
    btnCommander = null;
  private readonly ZenmevelButton[] switchToExoButtons = new ZenmevelButton[MAX_NUMBER_OF_EXOS];
  #endregion


  #region constructor
  private CityPlayerForcesWindow()
  {
    this.IsPaletteStyleWindow = true;
    this.AllowsDragging = false;

    this.DrawLayer = DrawLayer.PreGUI_LowestWorldMapPopups;

    this.CanBeAutoClosed = false;
    this.OverrideBackgroundStyle = Game.defPanelTextWhite;
    this.ShouldDrawUnderlyingBox = false;
  }
  #endregion


  #region reinitialization
  protected override void SubclassReinitializeForNewGame()
  {
  }
  protected override void SubclassInit()
  {
    this.HomeCommandButton = base.AddButton(64, 64, "", new ZenmevelButtonClickDelegate(delegate(bool executeNow)
    {
      if (ZenmevelGUIManager.Instance.GetShouldBlockInteractionWithGame()) return;
      World.Instance.DoCityMapCenterViewportOnHQ();
    }));
    this.HomeCommandButton.SetMouseoverDelegate(new ZenmevelControlMouseoverDelegate(delegate()
    {
      SpecialtyTooltip.Instance.ShowDataFor(SpecialtyTooltipEdgeCaseType.HQButton, this.HomeCommandButton, AnchorLocation.DownRight, true);
    }));
    this.HomeCommandButton.MiddleImage = Game.imgHomeBase;
    this.HomeCommandButton.UnselectedStyle = null;
    this.HomeCommandButton.SelectedStyle = null;

    this.btnCommander = base.AddButton(64, 64, "", new ZenmevelButtonClickDelegate(
      delegate(bool executeNow)
      {
        if (ZenmevelGUIManager.Instance.GetShouldBlockInteractionWithGame()) return;
        // Opens customization at index 0, the same index the first exo button passes.
        ExoCustomizationWindow.Instance.Show(0);
      })
    );
    btnCommander.SetMouseoverDelegate(new ZenmevelControlMouseoverDelegate(delegate()
    {
      SpecialtyTooltip.Instance.ShowDataFor(SpecialtyTooltipEdgeCaseType.CommanderButton, btnCommander, AnchorLocation.DownRight, true);
    })
    );
    btnCommander.MiddleImage = World.Instance.CommanderData.PortraitSmall; 

    // Blank 64x10 labels act as spacers between the button groups.
    this.AddLabel(64, 10, "");
    for(int i = 0; i < this.switchToExoButtons.Length; i++)
    {
      // A for loop shares one variable across iterations, so without this copy every delegate
      // would see the final value 4 instead of its own slot.
      int indexForDelegate = i;
      this.switchToExoButtons[i] = base.AddButton(64, 64, "", new ZenmevelButtonClickDelegate(delegate(bool executeNow)
      {
        if (ZenmevelGUIManager.Instance.GetShouldBlockInteractionWithGame()) return;
        ExoCustomizationWindow.Instance.Show(indexForDelegate);
      }));
    }

    this.AddLabel(64, 10, "");
    
    this.StoreButton = base.AddButton(64, 64, "", new ZenmevelButtonClickDelegate(delegate(bool executeNow)
    {
      if (ZenmevelGUIManager.Instance.GetShouldBlockInteractionWithGame()) return;
      StoreWindow.Instance.Show();
    }));
    this.StoreButton.SetMouseoverDelegate(new ZenmevelControlMouseoverDelegate(delegate()
    {
      SpecialtyTooltip.Instance.ShowDataFor(SpecialtyTooltipEdgeCaseType.StoreButton, this.StoreButton, AnchorLocation.DownRight, true);
    }));
    this.StoreButton.MiddleImage = Game.imgStore;

    this.AddLabel(64, 10, "");
    
    this.MenuButton = base.AddButton(64, 44, "", new ZenmevelButtonClickDelegate(delegate(bool executeNow)
    {
      if (ZenmevelGUIManager.Instance.GetShouldBlockInteractionWithGame()) return;
      EscapeMenu.Instance.Show();
    }));
    this.MenuButton.SetMouseoverDelegate(new ZenmevelControlMouseoverDelegate(delegate()
    {
      ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("MenuButtonTooltip"), TooltipLinePriorityType.Normal);
    }));
    this.MenuButton.MiddleImage = Game.imgMenu;
    this.MenuButton.IsMiddleImageCentered = false;
    this.MenuButton.UnselectedStyle = null;
    this.MenuButton.SelectedStyle = null;

    // The window is sized from its controls, trimmed by 10 pixels, then docked 5 pixels from the
    // left edge.
    this.SetFromControls();
    this.SetWidth(Mathf.RoundToInt(this.Bounds.width) - 10);
    this.CenterLeftWindow(5);
  }
  #endregion


  #region logic
  /// <summary>
  /// Any one matching condition hides the window, and only when none match is it shown.
  /// </summary>
  public override void PerformPreGUILogic()
  {
    //super simple:
    if (Game.Instance.RunStatus == RunStatus.GameStart)
      this.ShouldBeDrawnNextGUIFrame = false;
    else if (ZenmevelGUIManager.Instance.GetHasOpenGameHUDSuppressingWindow())
      this.ShouldBeDrawnNextGUIFrame = false;
    else if (Game.Instance.LocalPlayerAccount == null)
      this.ShouldBeDrawnNextGUIFrame = false;
    else if (EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame)
      this.ShouldBeDrawnNextGUIFrame = false;
    else if (World.Instance.DetectedCampaignEnd != GameEndType.None)
      this.ShouldBeDrawnNextGUIFrame = false;
    else if (World.Instance.GetIsInMission())
      this.ShouldBeDrawnNextGUIFrame = false;
    else if (!Game.Instance.ShowGameHUD)
      this.ShouldBeDrawnNextGUIFrame = false;
    else if (World.Instance.HasTrialExpiredForThisGame)
      this.ShouldBeDrawnNextGUIFrame = false;
    else if (Game.Instance.IsBlockingWindowShowing)
      this.ShouldBeDrawnNextGUIFrame = false;
    else
      this.ShouldBeDrawnNextGUIFrame = true;

    
    // While hidden the window is reset every frame. SubclassReinitializeForNewGame is empty here,
    // so this does nothing extra for this class.
    if (!this.ShouldBeDrawnNextGUIFrame)
      this.ReinitializeForNewGame();
  }
  protected override bool SubclassPreRender()
  {
    this.btnCommander.MiddleImage = World.Instance.CommanderData.PortraitSmall;

    for (int i = 0; i < this.switchToExoButtons.Length; i++)
    {
      // An empty slot gives null, which Helper_SetupButtonToDisplayEntity turns into a blank
      // button.
      ExoPod exo = World.Instance.AllExoPods[i];
      ZenmevelButton Button = this.switchToExoButtons[i];
      Helper_SetupButtonToDisplayEntity(Button, exo);
    }

    // The bar width scales HQ health to a 64-pixel button: HQHealth 50 of MaxHQHealth 100 gives
    // 50*64/100 = 32.
    this.HomeCommandButton.OverlayImage = ColorMath.GetUnitHealthBarTexture(Mathf.RoundToInt((float)World.Instance.HQHealth * 64 / (float)World.Instance.Difficulty.MaxHQHealth), 0);

    // Until the player views the customization window after a mission, an arrow sits 70 pixels
    // right of the first exo button, just past its 64-pixel width.
    if (!Game.Instance.LocalPlayerAccount.HaveViewedExoCustomizationWindowSinceEndOfLastMission)
    {
      this.switchToExoButtons[0].OverlayImage2 = Game.imgCustomizeArrow;
      this.switchToExoButtons[0].OverlayImage2Offset.X = 70;
    }
    else this.switchToExoButtons[0].OverlayImage2 = null;


    // Recentered each frame, and the red background replaces the white style set in the
    // constructor.
    this.CenterLeftWindow(5);
    this.OverrideBackgroundStyle = Game.defPanelTextRed;

    return base.SubclassPreRender();
  }
  #endregion

  /// <summary>
  /// Shared by any caller. A null exo restores the default style and clears the overlays, the
  /// tooltip and the text. Otherwise it shows the chassis portrait at quarter scale and leaves
  /// OverlayImage2 for the caller to set.
  /// </summary>
  public static void Helper_SetupButtonToDisplayEntity(ZenmevelButton Button, ExoPod exo)
  {
    if (exo == null)
    {
      Button.SelectedStyle =
      Button.UnselectedStyle = Game.defButton;
      Button.OverlayImage = null;
      Button.SetMouseoverDelegate(null);
      Button.OverlayImage2 = null;
      Button.SetText("");

      return;
    }


    GameEntityTypeData data = exo.ChassisTypeData;

    Button.OverlayImage = data.Portrait;
    Button.OverlayImageScale = 0.25f;

    Button.SetMouseoverDelegate(new ZenmevelControlMouseoverDelegate(
    delegate()
    {
      // Skips the call when a specialty tooltip is already set to draw this frame, so it is not
      // replaced.
      if (!SpecialtyTooltip.Instance.ShouldBeDrawnNextGUIFrame)
        SpecialtyTooltip.Instance.ShowDataFor(exo, Button, AnchorLocation.DownRight, true);
    })
    );
  }
}
