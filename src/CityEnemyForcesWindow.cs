/*
 * Shows a row of entity images with counts taken from World.Instance.LastMissionBots, next to a
 * button that opens BotOPediaWindow on its Bots tab. SubclassInit builds the fixed set of buttons
 * once. PerformPreGUILogic decides each frame whether the window is drawn. SubclassPreRender
 * refills every entry button through Helper_SetupButtonToDisplayEntity, then lays the window out
 * again. The helper is public and static, so it can set up any button to show an entity image with
 * an "x"+count label.
 */
using UnityEngine;
using System;

public class CityEnemyForcesWindow : AbstractZenmevelWindow
{
    public static CityEnemyForcesWindow Instance = new CityEnemyForcesWindow();

    /// <summary>
    /// Fixed number of entry buttons. SubclassPreRender reads this many slots of
    /// World.Instance.LastMissionBots, so that list needs at least this many entries.
    /// </summary>
    private const int MAX_NUMBER_OF_ENTRIES = 7;

    private ZenmevelButton RobotCommandButton;
    private readonly ZenmevelButton[] entryButtons = new ZenmevelButton[MAX_NUMBER_OF_ENTRIES];

    private CityEnemyForcesWindow()
    {
        this.IsPaletteStyleWindow = true;
        this.AllowsDragging = false;

        this.DrawLayer = DrawLayer.PreGUI_LowestWorldMapPopups;
        this.CanBeAutoClosed = false; //also, this is the default. Just being explicit

        this.OverrideBackgroundStyle = Game.defPanelTextWhite;
        this.ShouldDrawUnderlyingBox = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
        // enemy forces
        this.RobotCommandButton = this.AddButton(64, 64, "", (Boolean a) =>
        {
            // Clicks are ignored while the GUI manager reports that interaction with the game is
            // blocked.
            if (ZenmevelGUIManager.Instance.GetShouldBlockInteractionWithGame())
                return;

            BotOPediaWindow.Instance.Show(BotOPediaWindow.BotOPediaWindowTab.Bots);
        });
        this.RobotCommandButton.SetMouseoverDelegate(() =>
        {
            SpecialtyTooltip.Instance.ShowDataFor(SpecialtyTooltipEdgeCaseType.EnemyForcesButton, this.RobotCommandButton, AnchorLocation.DownRight, true);
        });
        this.RobotCommandButton.MiddleImage = Game.imgRobotCommandCenter;
        this.RobotCommandButton.UnselectedStyle = null;
        this.RobotCommandButton.SelectedStyle = null;

        // entry buttons
        for (var i = 0; i < this.entryButtons.Length; i++)
        {
            // Entry buttons get no click delegate. Their image, text, visibility and tooltip are
            // all assigned every frame in SubclassPreRender.
            var btn = this.entryButtons[i] = this.AddButton(64, 64, "", null);
            btn.FontType = BitmapFontType.SpaceExplorerBlackOutline;
            btn.CharacterSize = 13;
        }

        this.SetFromControls();
        this.CenterRightWindow(5);
    }

    /// <summary>
    /// Conditions are checked in order and the first one that holds hides the window; the window is
    /// drawn only when none of them hold.
    /// </summary>
    public override void PerformPreGUILogic()
    {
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
    	else if (World.Instance.GetIsInMission() && !Game.Instance.GameSettings.ShowRobotEndDayForcesWindowDuringMissions)
    		this.ShouldBeDrawnNextGUIFrame = false;
    	else if (!Game.Instance.ShowGameHUD)
    		this.ShouldBeDrawnNextGUIFrame = false;
    	else if (World.Instance.HasTrialExpiredForThisGame)
    		this.ShouldBeDrawnNextGUIFrame = false;
    	else if (Game.Instance.IsBlockingWindowShowing)
			this.ShouldBeDrawnNextGUIFrame = false;
        else
    		this.ShouldBeDrawnNextGUIFrame = true;
    
    	// On every frame the window is hidden it calls ReinitializeForNewGame; this class's own
    	// SubclassReinitializeForNewGame hook does nothing.
    	if (!this.ShouldBeDrawnNextGUIFrame)
    		this.ReinitializeForNewGame();
    }
    
    protected override bool SubclassPreRender()
    {
        for (int i = 0; i < entryButtons.Length; i++)
        {
            var entryButton = this.entryButtons[i];
            // Slot i of LastMissionBots feeds entry button i. The slot's type enum value indexes
            // GameEntityTypeData.Lookup, and a null lookup result hides the button.
            Helper_SetupButtonToDisplayEntity(entryButton, GameEntityTypeData.Lookup[(int)World.Instance.LastMissionBots[i].TypeData.Type], World.Instance.LastMissionBots[i].CountForLastMission);
        }

        // Layout is recomputed after the buttons' visibility has changed, then the window is
        // placed again with the same CenterRightWindow(5) call used in SubclassInit.
        this.SetFromControls(0, 0, true);
        this.CenterRightWindow(5);
        // The background switches to the red panel on every render, replacing the white one set in
        // the constructor.
        this.OverrideBackgroundStyle = Game.defPanelTextRed;
        return base.SubclassPreRender();
    }

    public static void Helper_SetupButtonToDisplayEntity(ZenmevelButton Button, GameEntityTypeData entityData, int Count)
    {
        // The button is hidden when there is no type data or when its animator image still reports
        // that it needs to load.
        if (entityData == null || entityData.Animator.Image.CheckIfNeedsToLoad())
        {
            //not a robot, so hide this button
            Button.SelectedStyle = Button.UnselectedStyle = Game.defButton;
            Button.OverlayImage = null;
            Button.SetMouseoverDelegate(null);
            Button.OverlayImage2 = null;
            Button.SetText("");
            Button.IsEnabled = Button.IsVisible = false;
        }
        else
        {
            Button.IsEnabled = Button.IsVisible = true;
            Button.OverlayImage = entityData.Animator.Image;
            // The scale is the button width divided by 128, so a 64-wide button gives 0.5.
            Button.OverlayImageScale = Button.childBounds.width / 128;
            // These are copied into locals so the mouseover closure keeps this button and this
            // type.
            GameEntityTypeData type = entityData;
            ZenmevelButton buttonForDelegate = Button;
            Button.SetMouseoverDelegate(() =>
            {
                if (!SpecialtyTooltip.Instance.ShouldBeDrawnNextGUIFrame) //so we don't show if the kompendium already wrote over us!
                    SpecialtyTooltip.Instance.ShowDataFor(type, buttonForDelegate, AnchorLocation.DownRight, true);
            });

            // The count label is measured first so it can be centred horizontally and placed on
            // the bottom edge. For example, a 64x64 button with text measured at 20x13 gives
            // offsets of X 22 and Y 51.
            String drawThis = "x" + Count;
            ZenmevelSize size = ZenmevelGUIManager.Instance.MeasureSpriteTextViaRenderer(drawThis, Button.FontType, Button.CharacterSize);
            Button.SetText(drawThis);
            Button.SuppressNormalFontDrawOffset = true;
            Button.TextOffset.X = Mathf.RoundToInt(Button.childBounds.width / 2 - size.Width / 2);
            Button.TextOffset.Y = Mathf.RoundToInt(Button.childBounds.height - size.Height);
        }
    }
}
