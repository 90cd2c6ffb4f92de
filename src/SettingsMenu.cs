/*
 * Builds and runs a tabbed settings window that edits the shared Game.Instance.GameSettings
 * object. SubclassInit lays out four tabs of controls and registers each control under its tab, so
 * SwitchToTab can hide them all and then reveal one tab's set. Each time the window is shown,
 * SubclassPreShow copies the stored settings into the controls, records the current volumes and
 * opens the Game tab. Volume sliders write straight into the settings while they are moved, so the
 * player hears the change at once. Cancel, the cancel key and the View Controls button restore the
 * recorded volumes; Save checks the window size, copies every control back, writes to disk and
 * applies the resolution and vSync.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// This menu lets players customize their game settings.
/// </summary>
public class SettingsMenu : AbstractZenmevelWindow
{
    #region Singleton 
    /// <summary>
    /// The single window object, built when the class is first used; the constructor is private, so
    /// code outside the class reaches the window only through this field.
    /// </summary>
    public static SettingsMenu Instance = new SettingsMenu();
    #endregion


    #region SetupAndReinitializeData

    /// <summary>
    /// Behaviour flags are set once at construction: the game HUD is hidden while this window is
    /// open and keyboard navigation between controls is off; position is handled by recentring in
    /// SubclassPreRender.
    /// </summary>
    SettingsMenu()
    {
        this.AllowsDragging = false; //we'll manage our own positioning
        this.SuppressesGameHUD = true;
        this.AllowsKeyboardNavigation = false;
    }
    /// <summary>
    /// Nothing needs resetting for a new game, because SubclassPreShow refills every control from
    /// GameSettings each time the window opens.
    /// </summary>
    protected override void SubclassReinitializeForNewGame()
    {
    }
    #endregion

    #region ManageTabs
    
    /// <summary>
    /// Tab that opens every time the window is shown, through the forced SwitchToTab call in
    /// SubclassPreShow.
    /// </summary>
    const SettingsWindowTab DEFAULT_TAB = SettingsWindowTab.Game;
    /// <summary>
    /// Tab whose button is highlighted and whose controls are visible; it keeps its value while the
    /// window is hidden, so the next showing must restyle that button away from the highlight.
    /// </summary>
    SettingsWindowTab currentTab = SettingsWindowTab.Game;
    /// <summary>
    /// Values double as array indices for tabButtons: Game=0, Graphics=1, Audio=2, Extras=3.
    /// Length=4 is a count sentinel, not a real tab, and it also bounds the button-creation loop in
    /// SubclassInit.
    /// </summary>
    enum SettingsWindowTab
    {
        Game,
        Graphics,
        Audio,
        Extras,
        Length
    }
    /// <summary>
    /// One button per real tab, indexed by (int)tab and filled in SubclassInit.
    /// </summary>
    readonly ZenmevelButton[] tabButtons = new ZenmevelButton[(int)SettingsWindowTab.Length];
    /// <summary>
    /// Every control that belongs to a tab, grouped by tab. Controls not passed to
    /// AddControlToCurrentTab, such as the data directory row and Cancel/Save, are not in it, so
    /// tab switches never hide them.
    /// </summary>
    Dictionary<SettingsWindowTab, List<AbstractZenmevelControl>> tabSpecificControls = new Dictionary<SettingsWindowTab, List<AbstractZenmevelControl>>();
    /// <summary>
    /// Write cursor used only during layout. AddControlToCurrentTab appends to the list for this
    /// tab, so StartAddingControlsToTab must run first; otherwise there is no list under Game yet
    /// and the lookup throws KeyNotFoundException.
    /// </summary>
    SettingsWindowTab tabCurrentlyAddingControlsTo = SettingsWindowTab.Game; //a little hackish, I admit, but a lot easier than the alternative


    /// <summary>
    /// Restyles the old and new tab buttons and swaps the visible controls. Without IsForPreShow,
    /// clicking the tab that is already active does nothing; with it, the full hide-then-show pass
    /// runs even when NewTab equals currentTab, whichever tab was left active.
    /// </summary>
    void SwitchToTab(SettingsWindowTab NewTab, bool IsForPreShow)
    {

        if ( currentTab != NewTab || IsForPreShow )
        {
            // The previous tab's button has to be restyled before currentTab is overwritten,
            // because only here is the old index still known. Example: the window was last closed
            // on Audio and is reopened, so Audio's button loses its yellow and Game's gains it.
            // When old and new are the same tab, the highlight below redoes this revert at once.
            tabButtons[(int)currentTab].RevertTextColorToDefault();
            tabButtons[(int)currentTab].UnselectedStyle = Game.defMenuTab;
            
            currentTab = NewTab;

            tabButtons[(int)currentTab].TextColor = ColorMath.Yellow; //highlighted in yellow to show that you're currently ON this tab
            tabButtons[(int)currentTab].UnselectedStyle = Game.defMenuTabHighlighted;

            // Everything is hidden first and then one tab is shown, so the controls of the tab
            // being left disappear whichever tab that was.
            HideAllTabSpecificElements();
            // Closes any expanded dropdown or active textbox, such as the fullscreen resolution
            // list, so it does not stay open for a control that is about to be hidden.
            ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();
            ShowElementsForTab(currentTab);

        }
    }
    /// <summary>
    /// Begins a tab's block in SubclassInit. It points the write cursor at Tab, creates that tab's
    /// list on first use (a second call for the same tab appends to the existing list), and starts
    /// a new alternate content in the unioned area so this tab's controls share the others' space.
    /// </summary>
    void StartAddingControlsToTab(SettingsWindowTab Tab)
    {
        tabCurrentlyAddingControlsTo = Tab;
        if ( !this.tabSpecificControls.ContainsKey( this.tabCurrentlyAddingControlsTo ) )
            this.tabSpecificControls.Add( this.tabCurrentlyAddingControlsTo, new List<AbstractZenmevelControl>() );

        StartNewAlternateContentForUnionedArea();
    }
    /// <summary>
    /// Only registers the control for tab show/hide; the control itself is created and placed by
    /// the Add* call passed in.
    /// </summary>
    void AddControlToCurrentTab(AbstractZenmevelControl Control)
    {
        this.tabSpecificControls[this.tabCurrentlyAddingControlsTo].Add(Control);
    }

    /// <summary>
    /// Sets every registered control of every tab invisible; SwitchToTab calls it before revealing
    /// one tab.
    /// </summary>
    void HideAllTabSpecificElements()
    {
        foreach ( KeyValuePair<SettingsWindowTab, List<AbstractZenmevelControl>> kv in tabSpecificControls )
        {
            foreach ( AbstractZenmevelControl control in kv.Value )
                control.IsVisible = false;
        }
    }
    /// <summary>
    /// Indexes the dictionary directly, so StartAddingControlsToTab must have been called for Tab
    /// during layout; SubclassInit does this for all four tabs.
    /// </summary>
    void ShowElementsForTab( SettingsWindowTab Tab )
    {
        List<AbstractZenmevelControl> controls = tabSpecificControls[Tab];
        foreach ( AbstractZenmevelControl control in controls )
            control.IsVisible = true;
    }

    #endregion


    #region Init

    //Game
    ZenmevelTextbox gameDataDirectoryTextbox = null; //VERY important!
    /// <summary>
    /// These control fields are assigned in SubclassInit, loaded from GameSettings in
    /// SubclassPreShow and copied back by Save. They stay null until SubclassInit has run, so it
    /// must come before SubclassPreShow.
    /// </summary>
    ZenmevelToggle allowMouseMovementToggle = null;

    //Graphics
    ZenmevelToggle useGameWindowSizeToggle = null;
    ZenmevelTextbox gameWindowWidthTextbox = null;
    ZenmevelTextbox gameWindowHeightTextbox = null;
    ZenmevelToggle isFullscreenToggle = null;
    /// <summary>
    /// Items are supplied in SubclassPreShow from ScreenResolutionData.List, and the dropdown's
    /// change callback mirrors the chosen entry into currentlySelectedFullscreenResolutionData.
    /// </summary>
    ZenmevelSingleSelectDropdown<ScreenResolutionData> fullscreenResolutionDropdown = null;
    /// <summary>
    /// Items run from 0 to 299, built in SubclassInit.
    /// </summary>
    ZenmevelHorizontalSlider<int> fullscreenRefreshSlider = null;
    /// <summary>
    /// Items run from 50 to 100, built in SubclassInit.
    /// </summary>
    ZenmevelHorizontalSlider<int> fogOfWarDimnessSlider = null;
    /// <summary>
    /// Items run from 1 to 16, built in SubclassInit.
    /// </summary>
    ZenmevelHorizontalSlider<int> PlaybackSpeedSlider = null;
    ZenmevelToggle useVSyncToggle = null;
    ZenmevelToggle disableFogToggle = null;
    ZenmevelToggle disableInternalWallMachineryToggle = null;
    ZenmevelToggle disableAdditiveBlendingToggle = null;
    ZenmevelToggle disableExplosionsToggle = null;
    ZenmevelToggle destroyMaterialsBetweenFramesToggle = null;
    ZenmevelToggle destroySpriteObjectsBetweenFramesToggle = null;
    ZenmevelToggle showFPSInChatLogToggle = null;

    //Extra
    ZenmevelToggle chkAllowEdgePanningInMissions = null;
    ZenmevelToggle chkAllowEdgePanningInCityMap = null;
    ZenmevelToggle chkMouseZoomInCenterOnCursor = null;
    ZenmevelToggle chkKeyboardZoomInCenterOnCursor = null;
    ZenmevelToggle chkShowBattlePopups = null;
    ZenmevelToggle chkShowTargetingLasers = null;
    ZenmevelToggle chkShowRobotEndDayForcesWindowDuringMissions = null;
    ZenmevelToggle chkDoNotRecenterViewportUnnecessarily = null;
    ZenmevelToggle chkSuppressOneLineBootstrappingHints = null;
    //Audio
    ZenmevelHorizontalSlider<int> musicVolumeSlider = null;
    /// <summary>
    /// The audio sliders take their items from Configuration.ValidVolumes. Moving any one of them
    /// writes all four slider values into GameSettings at once.
    /// </summary>
    ZenmevelHorizontalSlider<int> ambientTrackVolumeSlider = null;
    ZenmevelHorizontalSlider<int> voiceTrackVolumeSlider = null;
    ZenmevelHorizontalSlider<int> soundVolumeSlider = null;
    ZenmevelToggle disableMusicToggle = null;
    ZenmevelToggle disableSoundToggle = null;

    //Cancel memory
    private int StartingSoundVolume = 0;
    /// <summary>
    /// Volumes that GameSettings held when the window opened or was last saved.
    /// RevertToStartingVolume restores them, because the sliders change the real settings live.
    /// </summary>
    private int StartingMusicVolume = 0;
    private int StartingAmbientTrackVolume = 0;
    private int StartingVoiceTrackVolume = 0;

    /// <summary>
    /// Snapshot taken at the end of SubclassPreShow, after the sliders are filled; Save refreshes
    /// it.
    /// </summary>
    private void RememberStartingVolume()
    {
        this.StartingSoundVolume = Game.Instance.GameSettings.SoundVolume;
        this.StartingMusicVolume = Game.Instance.GameSettings.MusicVolume;
        this.StartingAmbientTrackVolume = Game.Instance.GameSettings.AmbientTrackVolume;
        this.StartingVoiceTrackVolume = Game.Instance.GameSettings.VoiceTrackVolume;
    }

    /// <summary>
    /// Undoes the live slider previews by writing the snapshot back into GameSettings; Cancel, the
    /// cancel key and the View Controls button use it. Only the four volumes are touched, since the
    /// disable-music and disable-sound toggles are never written before Save.
    /// </summary>
    private void RevertToStartingVolume()
    {
        Game.Instance.GameSettings.SoundVolume = this.StartingSoundVolume;
        Game.Instance.GameSettings.MusicVolume = this.StartingMusicVolume;
        Game.Instance.GameSettings.AmbientTrackVolume = this.StartingAmbientTrackVolume;
        Game.Instance.GameSettings.VoiceTrackVolume = this.StartingVoiceTrackVolume;

    }

    /// <summary>
    /// Reflect on change to the volumes, for live testing purpose.
    /// </summary>
    private void TemporarilyChangeRealVolume()
    {
        // All four values are written on any single slider change, so one body serves every audio
        // slider callback and the Set Default Levels button.
        Game.Instance.GameSettings.SoundVolume = soundVolumeSlider.GetSelectedItem();
        Game.Instance.GameSettings.MusicVolume = musicVolumeSlider.GetSelectedItem();
        Game.Instance.GameSettings.AmbientTrackVolume = ambientTrackVolumeSlider.GetSelectedItem();
        Game.Instance.GameSettings.VoiceTrackVolume = voiceTrackVolumeSlider.GetSelectedItem();
    }

    
    /// <summary>
    /// Last resolution picked in the dropdown, or the match found in SubclassPreShow. Null means no
    /// list entry matched, and Save then leaves FullscreenWidth and FullscreenHeight unchanged.
    /// </summary>
    ScreenResolutionData currentlySelectedFullscreenResolutionData = null;
    /// <summary>
    /// Lays out the window: a row of tab buttons, a unioned area holding each tab's controls, then
    /// always-visible rows for the data directory and for Cancel and Save. Controls are created
    /// here but get their values in SubclassPreShow.
    /// </summary>
    protected override void SubclassInit()
    {
        
        this.ToolbarText = Language.Current.GetValue("WindowHeader_Settings");

        BeginRow();
        // Makes one button per tab value below Length. The label key is the enum name plus
        // "Settings"; for example, Graphics gives the key "GraphicsSettings" and the button is
        // stored at index 1.
        for ( SettingsWindowTab tab = SettingsWindowTab.Game; tab < SettingsWindowTab.Length; tab++ ) 
        {
            SettingsWindowTab tabForDelegate = tab; //the lambda needs to capture its own copy, since the loop variable changes
            this.tabButtons[(int) tabForDelegate] = this.AddButton( 140, 26, Language.Current.GetValue( tabForDelegate.ToString() + "Settings" ), delegate 
            {
                this.SwitchToTab( tabForDelegate, false );
            } );
            // Every button starts in the plain style; SwitchToTab applies the yellow highlight to
            // the current one when the window is shown.
            this.tabButtons[(int)tabForDelegate].UnselectedStyle = Game.defMenuTab;
            this.tabButtons[(int)tabForDelegate].TextColor = ColorMath.AlmostWhite;
        }
        this.EndRow();



        this.EndLayoutHorizontalSectionAndStartAnother(); //FIRST COLUMN ^^^
        #region FirstColumn
        // Each StartAddingControlsToTab below begins a new alternate content of this area, and
        // EndUnionedArea after the Extras block closes it.
        BeginUnionedArea();



        StartAddingControlsToTab( SettingsWindowTab.Game );
            this.AddControlToCurrentTab( AddLabel( 30, 30, "" ) ); //spacer

            // Leaving for the bindings menu counts as cancelling the audio preview, so volumes are
            // restored before this window hides and the bindings menu opens.
            this.AddControlToCurrentTab( AddButton( 360, 40, Language.Current.GetValue( "ViewControls" ), delegate ( bool a )
            {
                RevertToStartingVolume();
                 
                this.ShouldBeDrawnNextGUIFrame = false;
                InputBindingsMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
            } ) );
            // Hides this window, then clears every opt-out flag, both in the stored settings and
            // in the current world session.
            this.AddControlToCurrentTab( AddButton( 360, 40, Language.Current.GetValue( "ResetTutorialMessages" ), delegate ( bool a )
            {
                this.ShouldBeDrawnNextGUIFrame = false;

                for ( int i = 0; i < Game.Instance.GameSettings.OptOutStatuses.Length; i++ )
                    Game.Instance.GameSettings.OptOutStatuses[i] = false;
                for ( int i = 0; i < World.Instance.ThisSessionOptOutStatuses.Length; i++ )
                    World.Instance.ThisSessionOptOutStatuses[i] = false;

            } ) );
            AddControlToCurrentTab( AddLabel( 300, 26, Language.Current.GetValue( "PlaybackSpeedSlider" ) ) );
            // Playback speeds 1 through 16: index i holds i + 1.
            int[] Speeds = new int[16];
            for ( int i = 0; i < Speeds.Length; i++ )
                Speeds[i] = i + 1;
            this.AddControlToCurrentTab( this.PlaybackSpeedSlider = this.AddHorizontalSlider<int>( 300, 20, 50, Speeds ) );
            this.PlaybackSpeedSlider.SetMouseoverDelegate( delegate
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "PlaybackSpeedSlider_Tooltip" ), TooltipLinePriorityType.Normal );
            } );

            AddControlToCurrentTab( AddLabel( 30, 30, "" ) ); //spacer
            AddControlToCurrentTab( this.allowMouseMovementToggle = AddToggle( 360, 20, Language.Current.GetValue( "allowMouseMovementToggle" ) ) );
            this.allowMouseMovementToggle.SetMouseoverDelegate( delegate
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "allowMouseMovementToggle_Tooltip" ), TooltipLinePriorityType.Normal );
            } );



        // Graphics spans two layout columns. The column break further down does not move the write
        // cursor, so controls after it still register under Graphics.
        StartAddingControlsToTab(SettingsWindowTab.Graphics);

            AddControlToCurrentTab( AddLabel( 30, 15, "" ) ); //spacer
            AddControlToCurrentTab( AddLabel( 300, 20, Language.Current.GetValue( "WindowSettings" ) ) );
            // Row order is size-window toggle, width box, "x" label, height box. Both boxes accept
            // only integers, and Save checks their range.
            BeginRow();
            AddControlToCurrentTab( this.useGameWindowSizeToggle = AddToggle( 170, 20, Language.Current.GetValue( "SizeWindow" ) ) );
            AddControlToCurrentTab( this.gameWindowWidthTextbox = AddTextbox( 80, 26, "" ) );
            this.gameWindowWidthTextbox.ValidationType = ZenmevelTextboxValidationType.INTEGER;
            AddControlToCurrentTab( AddLabel( 20, 26, "x", BitmapFontType.SommetLight, 14f, true ) );
            this.gameWindowHeightTextbox = AddTextbox( 80, 26, "" );
            AddControlToCurrentTab( this.gameWindowHeightTextbox );
            this.gameWindowHeightTextbox.ValidationType = ZenmevelTextboxValidationType.INTEGER;
            this.EndRow();

            AddControlToCurrentTab( AddLabel( 300, 26, Language.Current.GetValue( "Settings_FullscreenResolution" ) ) );
            // Built with no items; SubclassPreShow supplies ScreenResolutionData.List and the
            // first selection. The second delegate gives each entry's display text.
            AddControlToCurrentTab( this.fullscreenResolutionDropdown = this.AddSingleSelect<ScreenResolutionData>( 360, 26, null, delegate(ScreenResolutionData NewSelection )
            {
                this.currentlySelectedFullscreenResolutionData = NewSelection;
            }, delegate(ScreenResolutionData Item )
            {
                return Item.Name;
            } ) );

            AddControlToCurrentTab( this.isFullscreenToggle = AddToggle( 360, 20, Language.Current.GetValue( "Settings_chkIsFullscreen" ) ) );
            

            this.isFullscreenToggle.SetMouseoverDelegate( delegate
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "Settings_chkIsFullscreen_ToolTip" ), TooltipLinePriorityType.Normal );
            } );

            AddControlToCurrentTab( AddLabel( 300, 26, Language.Current.GetValue( "Settings_FullscreenRefresh" ) ) );
            // Index i holds i, so refresh rates from 0 to 299 can be picked.
            int[] ValidRefreshRates = new int[300];
            for ( int i = 0; i < ValidRefreshRates.Length; i++ )
                ValidRefreshRates[i] = i;
            this.AddControlToCurrentTab( this.fullscreenRefreshSlider = this.AddHorizontalSlider<int>( 300, 20, 50, ValidRefreshRates ) );
            this.fullscreenRefreshSlider.SetMouseoverDelegate( delegate
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "Settings_FullscreenRefresh_Tooltip" ), TooltipLinePriorityType.Normal );
            } );

            AddControlToCurrentTab( AddLabel( 300, 26, Language.Current.GetValue( "fogOfWarDimnessSlider" ) ) );
            // Dimness values 50 through 100, which is 51 entries: index i holds i + 50.
            int[] DimnessValues = new int[51];
            for ( int i = 0; i < DimnessValues.Length; i++ )
                DimnessValues[i] = i + 50;
            this.AddControlToCurrentTab( this.fogOfWarDimnessSlider = this.AddHorizontalSlider<int>( 300, 20, 50, DimnessValues ) );
            this.fogOfWarDimnessSlider.SetMouseoverDelegate( delegate
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "fogOfWarDimnessSlider_Tooltip" ), TooltipLinePriorityType.Normal );
            } );






        // Only a layout column break; the write cursor stays on Graphics.
        EndLayoutColumnAndStartAnother(); //SECOND COLUMN ^^^
        #region SecondColumn
            AddControlToCurrentTab( AddLabel( 30, 15, "" ) ); //spacer
            AddControlToCurrentTab( this.useVSyncToggle = AddToggle( 360, 20, Language.Current.GetValue( "Settings_UseVSync" ) ) );
            this.useVSyncToggle.SetMouseoverDelegate( delegate
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "Settings_UseVSync_Tooltip" ), TooltipLinePriorityType.Normal );
            } );
            this.AddControlToCurrentTab( this.disableFogToggle = AddToggle( 360, 20, Language.Current.GetValue( "Settings_DisableFog" ) ) );
            this.disableFogToggle.SetMouseoverDelegate( delegate
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "Settings_DisableFog_Tooltip" ), TooltipLinePriorityType.Normal );
            } );
            this.AddControlToCurrentTab( this.disableInternalWallMachineryToggle = AddToggle( 360, 20, Language.Current.GetValue( "Settings_DisableInternalWallMachinery" ) ) );
            this.disableInternalWallMachineryToggle.SetMouseoverDelegate( delegate
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "Settings_DisableInternalWallMachinery_Tooltip" ), TooltipLinePriorityType.Normal );
            } );
            this.AddControlToCurrentTab( this.disableAdditiveBlendingToggle = AddToggle( 360, 20, Language.Current.GetValue( "disableAdditiveBlendingToggle" ) ) );
            this.disableAdditiveBlendingToggle.SetMouseoverDelegate( delegate
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "disableAdditiveBlendingToggle_Tooltip" ), TooltipLinePriorityType.Normal );
            } );
            this.AddControlToCurrentTab( this.disableExplosionsToggle = AddToggle( 360, 20, Language.Current.GetValue( "disableExplosionsToggle" ) ) );
            this.disableExplosionsToggle.SetMouseoverDelegate( delegate
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "disableExplosionsToggle_Tooltip" ), TooltipLinePriorityType.Normal );
            } );
            this.AddControlToCurrentTab( this.destroyMaterialsBetweenFramesToggle = AddToggle( 360, 20, Language.Current.GetValue( "destroyMaterialsBetweenFramesToggle" ) ) );
            this.destroyMaterialsBetweenFramesToggle.SetMouseoverDelegate( delegate
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "destroyMaterialsBetweenFramesToggle_Tooltip" ), TooltipLinePriorityType.Normal );
            } );
            this.AddControlToCurrentTab( this.destroySpriteObjectsBetweenFramesToggle = AddToggle( 360, 20, Language.Current.GetValue( "destroySpriteObjectsBetweenFramesToggle" ) ) );
            this.destroySpriteObjectsBetweenFramesToggle.SetMouseoverDelegate( delegate
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "destroySpriteObjectsBetweenFramesToggle_Tooltip" ), TooltipLinePriorityType.Normal );
            } );
            this.AddControlToCurrentTab( this.showFPSInChatLogToggle = AddToggle( 360, 20, Language.Current.GetValue( "Settings_ShowFPSInChatLog" ) ) );
            this.showFPSInChatLogToggle.SetMouseoverDelegate( delegate
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "Settings_ShowFPSInChatLog_Tooltip" ), TooltipLinePriorityType.Normal );
            } );

        #endregion SecondColumn

        // Each audio row pairs a label with a slider. The slider's change callback pushes all four
        // slider values into GameSettings at once, so the player hears the change before saving.
        StartAddingControlsToTab( SettingsWindowTab.Audio );

            AddControlToCurrentTab( AddLabel( 30, 15, "" ) ); //spacer
            BeginRow();
            AddControlToCurrentTab( AddLabel( 200, 20, Language.Current.GetValue( "MusicVolume" ) ) );
            this.AddControlToCurrentTab( this.musicVolumeSlider = this.AddHorizontalSlider<int>(360, 20, 0, Configuration.ValidVolumes, delegate(int NewItem )
                                        {
                                            TemporarilyChangeRealVolume();
                                        } ) );
            this.EndRow();
            BeginRow();
            AddControlToCurrentTab( AddLabel( 200, 20, Language.Current.GetValue( "AmbientTrackVolume" ) ) );
            this.AddControlToCurrentTab( this.ambientTrackVolumeSlider = this.AddHorizontalSlider<int>( 360, 20, 0, Configuration.ValidVolumes, delegate(int NewItem )
                                        {
                                            TemporarilyChangeRealVolume();
                                        } ) );
            this.EndRow();
            BeginRow();
            AddControlToCurrentTab( AddLabel( 200, 20, Language.Current.GetValue( "VoiceTrackVolume" ) ) );
            this.AddControlToCurrentTab( this.voiceTrackVolumeSlider = this.AddHorizontalSlider<int>( 360, 20, 0, Configuration.ValidVolumes, delegate(int NewItem )
                                        {
                                            TemporarilyChangeRealVolume();
                                        } ) );
            this.EndRow();
            BeginRow();
            AddControlToCurrentTab( AddLabel( 200, 20, Language.Current.GetValue( "MasterSoundVolume" ) ) );
            this.AddControlToCurrentTab( this.soundVolumeSlider = this.AddHorizontalSlider<int>( 360, 20, 0, Configuration.ValidVolumes, delegate(int NewItem )
                                        {
                                            TemporarilyChangeRealVolume();
                                        } ) );
            this.EndRow();

            BeginRow();
            // Sets preset levels (music 70, ambient 20, voice 90, master sound 50) and applies
            // them live, so Cancel still restores the starting volumes afterwards.
            AddControlToCurrentTab( AddButton( 200, 26, Language.Current.GetValue( "SetDefaultLevels" ), delegate(bool a )
            {
                this.musicVolumeSlider.SetSelectedItem( 70 );
                this.ambientTrackVolumeSlider.SetSelectedItem( 20 );
                this.voiceTrackVolumeSlider.SetSelectedItem( 90 );
                this.soundVolumeSlider.SetSelectedItem( 50 );
                TemporarilyChangeRealVolume();
            } ) );

            // These two toggles take effect only on Save; unlike the sliders, they are not
            // previewed live.
            AddControlToCurrentTab( this.disableMusicToggle = AddToggle( 175, 20, Language.Current.GetValue( "DisableMusic" ) ) );
            AddControlToCurrentTab( this.disableSoundToggle = AddToggle( 175, 20, Language.Current.GetValue( "DisableSound" ) ) );

            EndRow();


        // Extras also spans two columns; the column break below keeps the write cursor on Extras.
        StartAddingControlsToTab( SettingsWindowTab.Extras );

            AddControlToCurrentTab( AddLabel( 30, 30, "" ) ); //spacer
            AddControlToCurrentTab( this.chkAllowEdgePanningInMissions = AddToggle( 360, 20, Language.Current.GetValue( "chkAllowEdgePanningInMissions" ) ) );
            this.chkAllowEdgePanningInMissions.SetMouseoverDelegate( delegate
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "chkAllowEdgePanningInMissions_Tooltip" ), TooltipLinePriorityType.Normal );
            } );
            AddControlToCurrentTab( this.chkAllowEdgePanningInCityMap = AddToggle( 360, 20, Language.Current.GetValue( "chkAllowEdgePanningInCityMap" ) ) );
            this.chkAllowEdgePanningInCityMap.SetMouseoverDelegate( delegate
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "chkAllowEdgePanningInCityMap_Tooltip" ), TooltipLinePriorityType.Normal );
            } );
            AddControlToCurrentTab( this.chkMouseZoomInCenterOnCursor = AddToggle( 360, 20, Language.Current.GetValue( "chkMouseZoomInCenterOnCursor" ) ) );
            this.chkMouseZoomInCenterOnCursor.SetMouseoverDelegate( delegate
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "chkMouseZoomInCenterOnCursor_Tooltip" ), TooltipLinePriorityType.Normal );
            } );
            AddControlToCurrentTab( this.chkKeyboardZoomInCenterOnCursor = AddToggle( 360, 20, Language.Current.GetValue( "chkKeyboardZoomInCenterOnCursor" ) ) );
            this.chkKeyboardZoomInCenterOnCursor.SetMouseoverDelegate( delegate
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "chkKeyboardZoomInCenterOnCursor_Tooltip" ), TooltipLinePriorityType.Normal );
            } );

        EndLayoutColumnAndStartAnother(); //SECOND COLUMN ^^^
        #region SecondColumn for Extras

            AddControlToCurrentTab( AddLabel( 30, 30, "" ) ); //spacer
            // Opens the license window without hiding this one.
            AddControlToCurrentTab( AddButton( 360, 40, Language.Current.GetValue( "LicenseKeysAndExpansions" ), delegate ( bool a )
            {
                LicenseKeysWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
            } ) );
            AddControlToCurrentTab( this.chkShowRobotEndDayForcesWindowDuringMissions = AddToggle( 360, 20, Language.Current.GetValue( "chkShowRobotEndDayForcesWindowDuringMissions" ) ) );
            this.chkShowRobotEndDayForcesWindowDuringMissions.SetMouseoverDelegate( delegate
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "chkShowRobotEndDayForcesWindowDuringMissions_Tooltip" ), TooltipLinePriorityType.Normal );
            } );
            AddControlToCurrentTab( this.chkDoNotRecenterViewportUnnecessarily = AddToggle( 360, 20, Language.Current.GetValue( "chkDoNotRecenterViewportUnnecessarily" ) ) );
            this.chkDoNotRecenterViewportUnnecessarily.SetMouseoverDelegate( delegate
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "chkDoNotRecenterViewportUnnecessarily_Tooltip" ), TooltipLinePriorityType.Normal );
            } );
            AddControlToCurrentTab( this.chkShowTargetingLasers = AddToggle( 360, 20, Language.Current.GetValue( "chkShowTargetingLasers" ) ) );
            this.chkShowTargetingLasers.SetMouseoverDelegate( delegate
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "chkShowTargetingLasers_Tooltip" ), TooltipLinePriorityType.Normal );
            } );
            AddControlToCurrentTab( this.chkSuppressOneLineBootstrappingHints = AddToggle( 360, 20, Language.Current.GetValue( "chkSuppressOneLineBootstrappingHints" ) ) );
            this.chkSuppressOneLineBootstrappingHints.SetMouseoverDelegate( delegate
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "chkSuppressOneLineBootstrappingHints_Tooltip" ), TooltipLinePriorityType.Normal );
            } );
            AddControlToCurrentTab( this.chkShowBattlePopups = AddToggle( 360, 20, Language.Current.GetValue( "chkShowBattlePopups" ) ) );
            this.chkShowBattlePopups.SetMouseoverDelegate( delegate
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "chkShowBattlePopups_Tooltip" ), TooltipLinePriorityType.Normal );
            } );


        // Closes the area shared by all four tabs.
        EndUnionedArea();
        #endregion SecondColumn
        #endregion FirstColumn


        // Controls from here on are registered with no tab, so they stay visible whichever tab is
        // selected.
        AddLabel( 20, 10, "" ); //spacer
        this.BeginRow();
        AddLabel( 300, 26, Language.Current.GetValue( "GameDataDir" ) ).CenterVertically = true;
        gameDataDirectoryTextbox = AddTextbox( 450, 26, "" );
        // Disabled, so it only displays Configuration.CurrentDirectory, which SubclassPreShow
        // fills in.
        this.gameDataDirectoryTextbox.IsEnabled = false;
        this.EndRow();

        this.BeginRow();
        AddLabel( 440, 20, "" ); //spacer

        // Cancel discards every unsaved edit: previewed volumes are reverted here, and the other
        // controls are reloaded from GameSettings the next time SubclassPreShow runs.
        AddButton( 150, 26, Language.Current.GetValue( "Cancel" ), delegate ( bool a )
        {
            this.RevertToStartingVolume();
            this.ShouldBeDrawnNextGUIFrame = false;
            // During RunStatus.GameStart only this window hides.
            if ( Game.Instance.RunStatus != RunStatus.GameStart )
                EscapeMenu.Instance.Show(); //if we got here, then we escaped from there
        } );
        // Save checks the window size first. On a failed check a popup is shown, nothing is
        // written and the window stays open.
        AddButton( 150, 26, Language.Current.GetValue( "Save" ), delegate ( bool a )
        {

            GameSettings settings = Game.Instance.GameSettings;

            int gameWidth;
            int gameHeight;
            // TryParse leaves 0 for text it cannot parse, so empty or non-numeric text fails the
            // minimum checks below. Example: width "abc" gives 0, and 0 < 800 raises the
            // InvalidWindowWidth popup.
            int.TryParse( gameWindowWidthTextbox.GetText(), out gameWidth );
            int.TryParse( gameWindowHeightTextbox.GetText(), out gameHeight );

            // Width must lie in 800–6000 and height in 600–6000. Width is checked first, so only
            // one popup appears even when both are wrong; for example, 1920×500 passes the width
            // check and fails the height check.
            if ( gameWidth > 6000 || gameWidth < 800 )
            {
                Game.Instance.ShowPopup( Language.Current.GetValue( "InvalidSettings" ), Language.Current.GetValue( "InvalidWindowWidth" ) ); 
            }
            else if ( gameHeight > 6000 || gameHeight < 600 )
            {
                Game.Instance.ShowPopup( Language.Current.GetValue( "InvalidSettings" ), Language.Current.GetValue( "InvalidWindowHeight" ) ); 
            }
            else
            {

                // This comparison must run before DisableMusic is overwritten further down; after
                // that assignment it would compare the toggle with its own new value.
                if ( !disableMusicToggle.GetIsOn() && settings.DisableMusic == true )//check if music will be enabled for the first time before saving settings
                    Game.Instance.WasMusicJustEnabled = true;

                settings.AllowMouseMovement = allowMouseMovementToggle.GetIsOn();

                settings.SizeWindow = useGameWindowSizeToggle.GetIsOn();
                // The same text was already parsed and range-checked above, so this conversion
                // yields the checked value.
                settings.WindowWidth = Convert.ToInt32( gameWindowWidthTextbox.GetText() );
                settings.WindowHeight = Convert.ToInt32( gameWindowHeightTextbox.GetText() );
                // A null selection keeps the fullscreen size already stored.
                if ( this.currentlySelectedFullscreenResolutionData != null )
                {
                    settings.FullscreenWidth = this.currentlySelectedFullscreenResolutionData.Width;
                    settings.FullscreenHeight = this.currentlySelectedFullscreenResolutionData.Height;
                }
                settings.FullscreenPreferredRefreshRate = this.fullscreenRefreshSlider.GetSelectedItem();
                settings.FogOfWarDimness = this.fogOfWarDimnessSlider.GetSelectedItem();
                settings.PlaybackSpeed = this.PlaybackSpeedSlider.GetSelectedItem();
                settings.IsFullscreen = this.isFullscreenToggle.GetIsOn();
                settings.UseVSync = this.useVSyncToggle.GetIsOn();
                settings.DisableFog = this.disableFogToggle.GetIsOn();
                settings.DisableInternalWallMachinery = this.disableInternalWallMachineryToggle.GetIsOn();
                settings.DisableAdditiveBlending = this.disableAdditiveBlendingToggle.GetIsOn();
                settings.DisableExplosions = this.disableExplosionsToggle.GetIsOn();
                settings.DestroyMaterialsBetweenFrames = this.destroyMaterialsBetweenFramesToggle.GetIsOn();
                settings.DestroySpriteObjectsBetweenFrames = this.destroySpriteObjectsBetweenFramesToggle.GetIsOn();
                settings.ShowFPSInChatLog = this.showFPSInChatLogToggle.GetIsOn();

                //Audio

                settings.MusicVolume = musicVolumeSlider.GetSelectedItem();
                settings.AmbientTrackVolume = ambientTrackVolumeSlider.GetSelectedItem();
                settings.VoiceTrackVolume = voiceTrackVolumeSlider.GetSelectedItem();
                settings.SoundVolume = soundVolumeSlider.GetSelectedItem();

                settings.DisableMusic = disableMusicToggle.GetIsOn();
                settings.DisableSound = disableSoundToggle.GetIsOn();



                settings.AllowEdgePanningInCityMap = this.chkAllowEdgePanningInCityMap.GetIsOn();
                settings.AllowEdgePanningInMissions = this.chkAllowEdgePanningInMissions.GetIsOn();
                settings.MouseZoomInCenterOnCursor = this.chkMouseZoomInCenterOnCursor.GetIsOn();
                settings.KeyboardZoomInCenterOnCursor = this.chkKeyboardZoomInCenterOnCursor.GetIsOn();
                settings.ShowTargetingLasers = this.chkShowTargetingLasers.GetIsOn();
                settings.ShowRobotEndDayForcesWindowDuringMissions = this.chkShowRobotEndDayForcesWindowDuringMissions.GetIsOn();
                settings.DoNotRecenterViewportUnnecessarily = this.chkDoNotRecenterViewportUnnecessarily.GetIsOn();
                settings.ShowBattlePopups = this.chkShowBattlePopups.GetIsOn();
                settings.SuppressOneLineBootstrappingHints = this.chkSuppressOneLineBootstrappingHints.GetIsOn();


                // Settings are written to disk first, and then the resolution is applied.
                settings.SaveToDisk();
                Game.SetScreenResolution();

                //StartingVolume
                StartingSoundVolume = settings.SoundVolume;
                // Together with the assignment just above, this makes the saved volumes the new
                // baseline, so a later Cancel reverts to them rather than to the levels from
                // before this save.
                StartingMusicVolume = settings.MusicVolume;
                StartingAmbientTrackVolume = settings.AmbientTrackVolume;
                StartingVoiceTrackVolume = settings.VoiceTrackVolume;

                // The window hides only after a successful save.
                this.ShouldBeDrawnNextGUIFrame = false;

                


                // vSyncCount 1 syncs to every vertical blank and 0 turns vSync off; the value is
                // assigned only when it differs from the current one.
                if ( Game.Instance.GameSettings.UseVSync )
                {
                    if ( QualitySettings.vSyncCount != 1 )
                        QualitySettings.vSyncCount = 1;
                }
                else
                {
                    if ( QualitySettings.vSyncCount != 0 )
                        QualitySettings.vSyncCount = 0;
                }
            }
        } );
        EndRow();

        
        SetFromControls();
    }
    /// <summary>
    /// Runs before each showing. It fills every control from GameSettings, which discards edits
    /// left unsaved at the last opening, records the volume baseline and opens the Game tab.
    /// </summary>
    protected override void SubclassPreShow()
    {
        GameSettings settings = Game.Instance.GameSettings;
        this.gameDataDirectoryTextbox.SetText( Configuration.CurrentDirectory );
        this.allowMouseMovementToggle.SetIsOn( settings.AllowMouseMovement );
        this.useGameWindowSizeToggle.SetIsOn( settings.SizeWindow );
        this.isFullscreenToggle.SetIsOn(settings.IsFullscreen);

        //Start: getting this select initialized
        this.currentlySelectedFullscreenResolutionData = null;
        // Resolution selection first looks for an exact match of the stored fullscreen size, then
        // for the game's actual width and height; if neither is in ScreenResolutionData.List, the
        // selection stays null. Example: stored 0×0 while the game runs at 1280×720 selects the
        // 1280×720 entry if it is listed.
        foreach ( ScreenResolutionData data in ScreenResolutionData.List )
        {
            if ( settings.FullscreenWidth == data.Width && settings.FullscreenHeight == data.Height )
            {
                this.currentlySelectedFullscreenResolutionData = data;
                break;
            }
        }
        if ( this.currentlySelectedFullscreenResolutionData == null )
        {
            foreach ( ScreenResolutionData data in ScreenResolutionData.List )
            {
                if ( Game.Instance.ActualWidth == data.Width && Game.Instance.ActualHeight == data.Height )
                {
                    this.currentlySelectedFullscreenResolutionData = data;
                    break;
                }
            }
        }
        // Items are set before the selection so that the chosen entry is among them.
        this.fullscreenResolutionDropdown.SetItems( ScreenResolutionData.List );
        this.fullscreenResolutionDropdown.SetSelectedItem( this.currentlySelectedFullscreenResolutionData );
        //End setting up the resolution select


        string texDirectory = Configuration.CurrentDirectory + "/TexturePacks";
        if ( System.IO.Directory.Exists( texDirectory ) )
        {
            string[] directories = System.IO.Directory.GetDirectories( texDirectory );
            List<string> validDirs = new List<string>();
            validDirs.Add( "" ); //the top level no-one is automatically added

            for ( int i = 0; i < directories.Length; i++ )
            {
                string name = System.IO.Path.GetFileName( directories[i] );
                if ( name.StartsWith( "." ) )
                    continue; //skip things like .git

                validDirs.Add( name );
            }
        }

        this.fullscreenRefreshSlider.SetSelectedItem( settings.FullscreenPreferredRefreshRate );
        this.fogOfWarDimnessSlider.SetSelectedItem( settings.FogOfWarDimness );
        this.PlaybackSpeedSlider.SetSelectedItem( settings.PlaybackSpeed );

        this.gameWindowWidthTextbox.SetText( settings.WindowWidth.ToString() );
        this.gameWindowHeightTextbox.SetText( settings.WindowHeight.ToString() );

        this.useVSyncToggle.SetIsOn( settings.UseVSync );

        this.disableFogToggle.SetIsOn( settings.DisableFog );
        this.disableInternalWallMachineryToggle.SetIsOn( settings.DisableInternalWallMachinery );
        this.disableAdditiveBlendingToggle.SetIsOn( settings.DisableAdditiveBlending );
        this.disableExplosionsToggle.SetIsOn( settings.DisableExplosions );
        this.destroyMaterialsBetweenFramesToggle.SetIsOn( settings.DestroyMaterialsBetweenFrames );
        this.destroySpriteObjectsBetweenFramesToggle.SetIsOn( settings.DestroySpriteObjectsBetweenFrames );
        this.showFPSInChatLogToggle.SetIsOn( settings.ShowFPSInChatLog );

        musicVolumeSlider.SetSelectedItem( settings.MusicVolume );
        ambientTrackVolumeSlider.SetSelectedItem( settings.AmbientTrackVolume );
        voiceTrackVolumeSlider.SetSelectedItem( settings.VoiceTrackVolume );
        soundVolumeSlider.SetSelectedItem( settings.SoundVolume );

        this.disableMusicToggle.SetIsOn( settings.DisableMusic );
        this.disableSoundToggle.SetIsOn( settings.DisableSound );


        this.chkAllowEdgePanningInMissions.SetIsOn( settings.AllowEdgePanningInMissions );
        this.chkAllowEdgePanningInCityMap.SetIsOn( settings.AllowEdgePanningInCityMap );
        this.chkMouseZoomInCenterOnCursor.SetIsOn( settings.MouseZoomInCenterOnCursor );
        this.chkKeyboardZoomInCenterOnCursor.SetIsOn( settings.KeyboardZoomInCenterOnCursor );
        this.chkShowTargetingLasers.SetIsOn( settings.ShowTargetingLasers );
        this.chkShowRobotEndDayForcesWindowDuringMissions.SetIsOn( settings.ShowRobotEndDayForcesWindowDuringMissions );
        this.chkDoNotRecenterViewportUnnecessarily.SetIsOn( settings.DoNotRecenterViewportUnnecessarily );
        this.chkShowBattlePopups.SetIsOn( settings.ShowBattlePopups );
        this.chkSuppressOneLineBootstrappingHints.SetIsOn( settings.SuppressOneLineBootstrappingHints );
        // Taken after the audio sliders are loaded, so the baseline matches the stored volumes the
        // player starts from.
        RememberStartingVolume();

        // Forced refresh, so the button left highlighted at the last closing is restyled and only
        // Game's controls show.
        SwitchToTab(DEFAULT_TAB, true);
    }


    /// <summary>
    /// Recentres the window before every render, since dragging is turned off, and passes the base
    /// result through.
    /// </summary>
    protected override bool SubclassPreRender()
    {
        CenterWindow();

        return base.SubclassPreRender();
    }
    #endregion Init

    #region Helper Methods
    /// <summary>
    /// Hides the window without touching volumes, so callers that may have live previews, such as
    /// the cancel-key handler, revert first.
    /// </summary>
    public void Close()
    {
        this.ShouldBeDrawnNextGUIFrame = false;
    }
    #endregion

    #region HandleKeyboard

    /// <summary>
    /// The cancel key throws away previewed volumes as the Cancel button does, but only hides the
    /// window: it does not reopen the escape menu the way the Cancel button does.
    /// </summary>
    protected override bool CustomHandleKeyboard( KeyBind Bind )
    {
        // Every other bind returns false and is left unhandled here.
        if ( Bind == KeyBind.OpenMenuSlashCancel )
        {
            RevertToStartingVolume();
            Close();
            return true;
        }
        else
            return false;
    }
    #endregion
}
