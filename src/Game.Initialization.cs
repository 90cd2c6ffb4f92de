/*
 * Loads the game in numbered steps, one per call to ContinueInitializeGame, after InitializeGame
 * starts the GameInit multi-stage process. The steps read the vendor file and trial flag, load the
 * GUI and menu images through the cached LoadImage, and set up screen resolution and the data
 * tables in GameForm_Load. They then check for updates, restore the last profile and finally
 * switch the run status to GameStart. The same partial class also holds screen-size limits and
 * render-layer constants, the reset used between games, and helpers that pick, play or queue a
 * random sound from a list of file names.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

public partial class Game {
    /// <summary>
    /// DateTime.MinValue means no pause, since every real current time is later than it;
    /// PauseMusicForDuration moves it forward.
    /// </summary>
    public DateTime MusicPausedUntil = DateTime.MinValue;

    public int MainMenuViewportCenterX;
    public int MainMenuViewportCenterY;
    public ZenmevelRectangle ViewportRectangle = new ZenmevelRectangle();
    public ZenmevelPoint nonCenterZoomScreenPoint = new ZenmevelPoint();
    public const int MAX_XY_VIEWPORT = 999999999;
    const int VIEWPORT_SCROLL_CUTOFF = 100;
    public const float FullMaxZoom = 0.2f;

    public GameSettings GameSettings = null;

    /// <summary>
    /// SetScreenResolution clamps the requested width and height into these ranges before applying
    /// them.
    /// </summary>
    public const int MIN_HEIGHT = 600;
    public const int MAX_HEIGHT = 10000;
    public const int MIN_WIDTH = 800;
    public const int MAX_WIDTH = 10000;
    /// <summary>
    /// Layer numbers are Unity layer indices, which run from 0 to 31, so LAYER_HIDDEN uses the
    /// highest one.
    /// </summary>
    public const int LAYER_NORMAL = 20;
    public const int LAYER_CLIPPED_TO_GAMEPLAY = 21;
    public const int LAYER_SECONDARY = 26;
    public const int LAYER_HIDDEN = 31;

    public const int MAX_INPROGRESS_WWW = 140;

    public const KeyCode KeyCode_MAX_VALUE = KeyCode.Joystick3Button19;
    /// <summary>
    /// These values match Unity's mouse button indices for Input.GetMouseButton: 0 left, 1 right, 2
    /// middle.
    /// </summary>
    public const int MOUSE_BUTTON_LEFT = 0;
    public const int MOUSE_BUTTON_RIGHT = 1;
    public const int MOUSE_BUTTON_MIDDLE = 2;

    public SpriteObjectList sn2x2 = null;
    public SpriteObjectList sn4x4 = null;
    public SpriteObjectList sn4x128 = null;
    public SpriteObjectList sn8x8 = null;
    public SpriteObjectList sn16x16 = null;
    public SpriteObjectList sn16x32 = null;
    public SpriteObjectList sn32x32 = null;
    public SpriteObjectList sn32x64 = null;
    public SpriteObjectList sn32x128 = null;
    public SpriteObjectList sn48x48 = null;
    public SpriteObjectList sn64x8 = null;
    public SpriteObjectList sn64x32 = null;
    public SpriteObjectList sn64x64 = null;
    public SpriteObjectList sn64x128 = null;
    public SpriteObjectList sn64x256 = null;
    public SpriteObjectList sn64x512 = null;
    public SpriteObjectList sn96x96 = null;
    public SpriteObjectList sn128x128 = null;
    public SpriteObjectList sn128x4 = null;
    public SpriteObjectList sn128x16 = null;
    public SpriteObjectList sn128x32 = null;
    public SpriteObjectList sn128x64 = null;
    public SpriteObjectList sn128x256 = null;
    public SpriteObjectList sn128x512 = null;
    public SpriteObjectList sn128x72 = null;
    public SpriteObjectList sn256x256 = null;
    public SpriteObjectList sn256x128 = null;
    public SpriteObjectList sn256x64 = null;
    public SpriteObjectList sn256x32 = null;
    public SpriteObjectList sn256x512 = null;
    public SpriteObjectList sn256x1024 = null;
    public SpriteObjectList sn512x512 = null;
    public SpriteObjectList sn512x256 = null;
    public SpriteObjectList sn512x16 = null;
    public SpriteObjectList sn512x32 = null;
    public SpriteObjectList sn512x64 = null;
    public SpriteObjectList sn512x128 = null;
    public SpriteObjectList sn512x1024 = null;
    public SpriteObjectList sn1024x1024 = null;
    public SpriteObjectList sn1024x512 = null;
    public SpriteObjectList sn664x1024 = null;
    public SpriteObjectList sn1024x256 = null;
    public SpriteObjectList sn1024x64 = null;
    public SpriteObjectList sn1920x1080 = null;
    public SpriteObjectList sn1920x1280 = null;
    public SpriteObjectList sn1284x1284 = null;
    public SpriteObjectList sn1536x1536 = null;
    public SpriteObjectList sn2048x2048 = null;
    public SpriteObjectList sn768x512 = null;
    public SpriteObjectList sn768x384 = null;
    public SpriteObjectList sn768x768 = null;
    public SpriteObjectList sn512x768 = null;
    public SpriteObjectList sn256x768 = null;
    public SpriteObjectList sn384x128 = null;
    public SpriteObjectList sn384x384 = null;
    public SpriteObjectList sn640x640 = null;
    public SpriteObjectList sn768x256 = null;
    public SpriteObjectList sn4096x2400 = null;
    public SpriteObjectList sn768x180 = null;
    public SpriteObjectList sn1280x1280 = null;
    public SpriteObjectList sn768x1280 = null;
    public SpriteObjectList sn768x128 = null;
    public SpriteObjectList sn128x768 = null;

    public Shader ssNormal = null;
    public Shader ssAdditive = null;
    public Shader ssPartialBlend = null;
    public Shader ssMultiplicative = null;
    public Shader ssInverseAdditive = null;
    public Shader ssInverseAdditiveWithAlpha = null;
    public Shader ssInverseSubtractive = null;
    public Shader ssExperimental = null;
    public Shader ssExperimentalCutoff = null;
    public Shader ssHSV = null;
    public Shader ssHSVAdditive = null;

    public GameObject musicObj = null;
    public Camera MainCameraCamera = new Camera();
    public Thread MainThread;

    /// <summary>
    /// Only sets up the process; the real work happens in later calls to ContinueInitializeGame,
    /// which checks that GameInit is the current process. HasStartedInit turns true at once, while
    /// HasFinishedInit waits for the last step.
    /// </summary>
    public void InitializeGame() {
        StartMultiStageProcess( MultiStageProcessType.GameInit );
        HasStartedInit = true;
    }

    /// <summary>
    /// Allocates 1024 × MegabytesToAllocate arrays of 1024 bytes each, so 100 gives 102,400
    /// KB-sized arrays, about 100 MB plus object overhead. It drops them all and collects again,
    /// leaving the managed heap grown but empty.
    /// </summary>
    public void StretchTheGC( int MegabytesToAllocate )
    {
        // Collecting first frees existing garbage, so the junk below adds to live memory rather
        // than sharing space with it.
        System.GC.Collect();
        object[] Junk = new object[1024 * MegabytesToAllocate];
        for (int i = 0; i < Junk.Length; i++)
            Junk[i] = new byte[1024];
        // Clearing the only reference makes every junk array unreachable before the final
        // collection.
        Junk = null;
        System.GC.Collect();
    }

    /// <summary>
    /// Runs the single step matching CurrentMultiStageProcessStep and returns true while there is
    /// more to do, or false when GameInit is not the current process or step 10 has finished. Steps
    /// 5 and 6 match no case, so they do nothing and return true.
    /// </summary>
    bool ContinueInitializeGame() {
        // Guards against running init steps while a different multi-stage process is active.
        if ( this.CurrentMultiStageProcess != MultiStageProcessType.GameInit ) return false;
        switch( CurrentMultiStageProcessStep ) {
            case 0:
                // Step 0 grows the heap by about 100 MB before any assets are loaded.
                StretchTheGC( 100 );
                break;
            case 1:
                try {
                    // Step 1: if vendor.dat is missing, VendorLines keeps whatever value it had. A
                    // read failure is swallowed so startup goes on.
                    string vendorFile = Configuration.GetLocalApplicationDataFolder() + "vendor.dat";
                    if ( File.Exists( vendorFile ) )
                        VendorLines = File.ReadAllLines( vendorFile );
                } catch {
                }
                try {
                    // Each line is tested on its own; with several lines starting with "http", the
                    // last one becomes VendorURL.
                    if ( VendorLines != null )
                        foreach ( string line in VendorLines ) {
                            if ( line.StartsWith( "http" ) )
                                VendorURL = line;
                            else if ( line.StartsWith( "Steamworks" ) )
                                Instance.IsSteamVersion = true;
                        }
                } catch {
                }
                // Trial mode is decided by one file alone: if that image is absent from the
                // install folder, the base game counts as the trial.
                if ( !File.Exists( Configuration.CurrentDirectory+"/Images/ExoParts/SecondarySubmunitionAmmo.png" ) )
                    IsTrialModeBaseGame = true;
                break;
            case 2:
                // Step 2 loads every AudioClip under the InstantSounds resources folder and logs
                // only how many there are.
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("audio load: "+Resources.LoadAll( "InstantSounds", typeof(AudioClip) ).Length, Verbosity.Silent );
                break;
            case 3:
                try {
                    // Step 3 loads the logo and all GUI skin images at size 32 with clamp
                    // wrapping. Any exception stops the rest of this step, so images after the
                    // failing one stay unassigned.
                    gameLogo = Instance.LoadImage("Logo", 512, CompressionType.None, TextureWrapMode.Clamp, true, true);
                    // The "*png" pattern lists every PNG in the sketches folder. One is chosen at
                    // random and loaded by its name without the extension, because LoadImage adds
                    // the path prefix itself.
                    string[] sketches = Directory.GetFiles( Configuration.CurrentDirectory+"Images/MainMenuSketches", "*png" );
                    if ( sketches.Length > 0 )
                        mainMenuSketch = Instance.LoadImage("MainMenuSketches/"+Path.GetFileNameWithoutExtension(sketches[Configuration.PermanentRandom.Next(0,sketches.Length)]), 512, CompressionType.None, TextureWrapMode.Clamp, true, true);

                    guiButton = Instance.LoadImage("GUI/Button", 32, CompressionType.None, TextureWrapMode.Clamp, true, true);
                    guiButtonLight = Instance.LoadImage("GUI/ButtonLight", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiButtonBlack = Instance.LoadImage("GUI/ButtonBlack", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiButtonClear = Instance.LoadImage("GUI/ButtonClear", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiButtonDark = Instance.LoadImage("GUI/ButtonDark", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiHighlighedMenuTab = Instance.LoadImage("GUI/HighlighedMenuTab", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiHighlightedButton = Instance.LoadImage("GUI/HighlightedButton", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiHorizontalScrollbar = Instance.LoadImage("GUI/HorizontalScrollbar", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiHorizontalScrollbarThumb = Instance.LoadImage("GUI/HorizontalScrollbarThumb", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiHorizontalSlider = Instance.LoadImage("GUI/HorizontalSlider", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiHorizontalSliderThumb = Instance.LoadImage("GUI/HorizontalSliderThumb", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiHorizontalSliderThumbActive = Instance.LoadImage("GUI/HorizontalSliderThumbActive", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiMenuTab = Instance.LoadImage("GUI/MenuTab", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiPanel = Instance.LoadImage("GUI/Panel", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiPanelDark = Instance.LoadImage("GUI/PanelDark", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiPanelDarkness = Instance.LoadImage("GUI/PanelDarkness", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiPanelWhiteness = Instance.LoadImage("GUI/PanelWhiteness", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiPanelTextWhite = Instance.LoadImage("GUI/PanelTextWhite", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiPanelTextWhiteFlatTop = Instance.LoadImage("GUI/PanelTextWhiteFlatTop", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiPanelTextDarker = Instance.LoadImage("GUI/PanelTextDarker", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiPanelTextBlue = Instance.LoadImage("GUI/PanelTextBlue", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiPanelTextRed = Instance.LoadImage("GUI/PanelTextRed", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiSingleSelectEntry = Instance.LoadImage("GUI/SingleSelectEntry", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiSingleSelectLabel = Instance.LoadImage("GUI/SingleSelectLabel", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiTextBox = Instance.LoadImage("GUI/TextBox", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiTextboxActive = Instance.LoadImage("GUI/TextboxActive", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiToggle = Instance.LoadImage("GUI/Toggle", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiToggleOn = Instance.LoadImage("GUI/ToggleOn", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiVerticalScrollbar = Instance.LoadImage("GUI/VerticalScrollbar", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiVerticalScrollbarThumb = Instance.LoadImage("GUI/VerticalScrollbarThumb", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    
                    guiCommon = Instance.LoadImage("GUI/ItemRarities/Common", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiCommonHighlighted = Instance.LoadImage("GUI/ItemRarities/CommonHighlighted", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiUncommon = Instance.LoadImage("GUI/ItemRarities/Uncommon", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiUncommonHighlighted = Instance.LoadImage("GUI/ItemRarities/UncommonHighlighted", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiRare = Instance.LoadImage("GUI/ItemRarities/Rare", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiRareHighlighted = Instance.LoadImage("GUI/ItemRarities/RareHighlighted", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiEpic = Instance.LoadImage("GUI/ItemRarities/Epic", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiEpicHighlighted = Instance.LoadImage("GUI/ItemRarities/EpicHighlighted", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiLegendary = Instance.LoadImage("GUI/ItemRarities/Legendary", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    guiLegendaryHighlighted = Instance.LoadImage("GUI/ItemRarities/LegendaryHighlighted", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
                    
                    // Each style definition is pointed at its loaded image. defPanelTrans shares
                    // guiPanel with defPanel, so a change to that texture shows in both.
                    defPanel.Image = guiPanel;
                    defPanelDark.Image = guiPanelDark;
                    defPanelTrans.Image = guiPanel;
                    defPanelTextWhite.Image = guiPanelTextWhite;
                    defPanelTextWhiteFlatTop.Image = guiPanelTextWhiteFlatTop;
                    defPanelTextDarker.Image = guiPanelTextDarker;
                    defPanelTextBlue.Image = guiPanelTextBlue;
                    defPanelTextRed.Image = guiPanelTextRed;
                    defPanelDarkness.Image = guiPanelDarkness;
                    defPanelWhiteness.Image = guiPanelWhiteness;
                    defButton.Image = guiButton;
                    defButtonLight.Image = guiButtonLight;
                    defButtonBlack.Image = guiButtonBlack;
                    defButtonClear.Image = guiButtonClear;
                    defButtonDark.Image = guiButtonDark;
                    defButtonHighlighted.Image = guiHighlightedButton;
                    defMenuTab.Image = guiMenuTab;
                    defMenuTabHighlighted.Image = guiHighlighedMenuTab;
                    defVerticalScrollbar.Image = guiVerticalScrollbar;
                    defVerticalScrollbarThumb.Image = guiVerticalScrollbarThumb;
                    defHorizontalSlider.Image = guiHorizontalSlider;
                    defTextbox.Image = guiTextBox;
                    defSingleSelectLabel.Image = guiSingleSelectLabel;
                    defSingleSelectEntry.Image = guiSingleSelectEntry;

                    // Rarity styles get a normal and a highlighted image for each of the five
                    // tiers, Common through Legendary.
                    defCommon.Image = guiCommon;
                    defCommonHighlighted.Image = guiCommonHighlighted;
                    defUncommon.Image = guiUncommon;
                    defUncommonHighlighted.Image = guiUncommonHighlighted;
                    defRare.Image = guiRare;
                    defRareHighlighted.Image = guiRareHighlighted;
                    defEpic.Image = guiEpic;
                    defEpicHighlighted.Image = guiEpicHighlighted;
                    defLegendary.Image = guiLegendary;
                    defLegendaryHighlighted.Image = guiLegendaryHighlighted;
                } catch ( Exception e ) {
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine( e.Message + "\n-------------\n" + e.StackTrace, Verbosity.Displayed );
                    MainCameraLogic.Instance.LogWritten( "Load error: " + e.ToString(), e.StackTrace, LogType.Error, e );
                }

                break;
            case 4:
                try {
                    // Step 4 order: resolution data, then GameForm_Load, which loads the data
                    // tables, then SetScreenResolution, which reads GameSettings. A failure is
                    // logged, and the method still moves on to later steps.
                    ScreenResolutionData.Initialize(); //has to come before the GameSettingsWindow makes the int selection dropdowns
                    Instance.GameForm_Load();
                    SetScreenResolution();
                    Instance.CheckAudio( Instance.GameSettings.AudioCheck );
                } catch ( Exception e ) {
                    MainCameraLogic.Instance.LogWritten( "Load error: " + e.ToString(), e.StackTrace, LogType.Error, e );
                }
                break;
            case 7:
                try {
                    // Step 7 loads screen and overlay images. The boundary images use repeat
                    // wrapping, so they sit in the separate repeat cache and can tile.
                    imgMainMenu = Instance.LoadImage("MainMenu", 1024, CompressionType.None, TextureWrapMode.Clamp, true);
                    imgInventoryScreen = Instance.LoadImage("InventoryScreen", 1024, CompressionType.None, TextureWrapMode.Clamp, true);
                    imgNextToInventory = Instance.LoadImage("NextToInventory", 1024, CompressionType.None, TextureWrapMode.Clamp, true);
                    imgCreditsDrop = Instance.LoadImage("Misc/CreditsDrop", 32, CompressionType.None, TextureWrapMode.Clamp, true);
                    imgDirectionArrow = Instance.LoadImage("Misc/DirectionArrow", 128, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, true);
                    imgNewText = Instance.LoadImage("Misc/NewText", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, true );
                    imgPercentageBarBackground = Instance.LoadImage("Misc/PercentageBarBackground", 128, CompressionType.None, TextureWrapMode.Clamp, false );
                    imgPercentageBarForeground = Instance.LoadImage("Misc/PercentageBarForeground", 128, CompressionType.None, TextureWrapMode.Clamp, false );
                    imgPercentageBarSmallBackground = Instance.LoadImage("Misc/PercentageBarSmallBackground", 64, CompressionType.None, TextureWrapMode.Clamp, false );
                    imgPercentageBarSmallForeground = Instance.LoadImage("Misc/PercentageBarSmallForeground", 64, CompressionType.None, TextureWrapMode.Clamp, false );
                    imgEmptyTileOverlay = Instance.LoadImage("Misc/EmptyTileOverlay", 128, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, true);
                    imgAttackableTileOverlay = Instance.LoadImage("Misc/AttackableTileOverlay", 128, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, true);
                    imgEnemyAttackOverlay = Instance.LoadImage("Misc/EnemyAttackOverlay", 128, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, true);
                    imgAreaOfEffectSplashOverlay = Instance.LoadImage("Misc/AreaOfEffectSplashOverlay", 128, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, true);
                    imgWouldBeShootableIfInRangeOverlay = Instance.LoadImage("Misc/WouldBeShootableIfInRangeOverlay", 128, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, true);
                    imgHomeBase = Instance.LoadImage("Misc/HomeBase", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, true);
                    imgRobotCommandCenter = Instance.LoadImage("Misc/RobotCommandCenter", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, true);
                    imgStore = Instance.LoadImage("Misc/Store", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, true);
                    imgMenu = Instance.LoadImage("Misc/Menu", 64, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, true);
                    imgMissionComplete_Cratered = Instance.LoadImage("CityMap/MissionComplete_Cratered", 48, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, true );
                    imgMissionComplete_Failed = Instance.LoadImage("CityMap/MissionComplete_Failed", 48, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, true );
                    imgMissionComplete_Success = Instance.LoadImage("CityMap/MissionComplete_Success", 48, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, true );
                    imgUnexploredBoundary = Instance.LoadImage("Misc/UnexploredBoundary", 128, CompressionType.OptionalCompressed, TextureWrapMode.Repeat, true );
                    imgWallBoundary = Instance.LoadImage("Misc/WallBoundary", 128, CompressionType.OptionalCompressed, TextureWrapMode.Repeat, true );
                    imgCustomizeArrow = Instance.LoadImage("Misc/CustomizeArrow", 128, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, true );

                    // The line textures go into UnityRenderer's static fields, so the renderer can
                    // draw lines without going through Game.
                    UnityRenderer.imgLine = Instance.LoadImage("Line", 8, CompressionType.None, TextureWrapMode.Repeat, true );
                    UnityRenderer.imgLineDashed = Instance.LoadImage("LineDashed", 8, CompressionType.None, TextureWrapMode.Clamp, true );
                    UnityRenderer.imgBasicLine = Instance.LoadImage("BasicLine", 2, CompressionType.None, TextureWrapMode.Repeat, true );
                    
                    // Half the space by which a 2048-wide menu image is wider than the screen. At
                    // 1280 wide this is (2048 − 1280) >> 1 = 384, so the offset is picked at
                    // random between -384 and 384.
                    int DistanceToTheSideToRandomizeBetween = ( 2048 - GetScreenWidth() ) >> 1;
                    MainMenuImageOffset = Configuration.PermanentRandom.Next( -DistanceToTheSideToRandomizeBetween, DistanceToTheSideToRandomizeBetween );
                } catch {
                    //Because we null check all these images everywhere, sometimes they don't exist on the server,
                    //so we just let them be and handle it gracefully
                }
                break;
            case 8:
                try {
                    // Step 8 is the only update check during GameInit; GameForm_Load skips its own
                    // check while this process is running, so it does not check twice.
                    if ( Instance.GameSettings.AutomaticallyCheckForUpdates )
                        Instance.CheckForUpdates( MainCameraLogic.Instance );
                } catch ( Exception e ) {
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine( e.ToString(), Verbosity.Displayed );
                }
                break;
            case 9:
                // Step 9: a null or empty saved profile name skips loading. If no profile ends up
                // loaded, the profile window is shown on the next GUI frame.
                if ( Instance.GameSettings.LastProfileNameSelected != null && Instance.GameSettings.LastProfileNameSelected != "" )
                    Instance.CurrentLocalPlayerProfile = PlayerProfile.LoadFromDisk( Instance.GameSettings.LastProfileNameSelected );
                if ( Instance.CurrentLocalPlayerProfile == null )
                    LoadProfileWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
                break;
            case 10:
                // Step 10 marks init finished and returns false, which ends the GameInit process.
                Instance.WaitUntilAllAssetsAreLoadedBeforeTryingToDraw = true;
                SetRunStatus( global::RunStatus.GameStart );
                Instance.HasFinishedInit = true;
                return false;
        }
        return true;
    }

    /// <summary>
    /// Applies the saved resolution only on platforms that allow in-game changes. Fullscreen uses
    /// the fullscreen size and refresh rate; windowed mode uses the window size. Both are clamped
    /// first, so a saved 700×500 window opens at 800×600.
    /// </summary>
    public static void SetScreenResolution() {
        if ( !Instance.PlatformSupportsInGameResolutionChanges ) return;
        bool isFullscreen = Instance.GameSettings.IsFullscreen;
        int width = Instance.GameSettings.FullscreenWidth;
        int height = Instance.GameSettings.FullscreenHeight;
        int refreshRate = Instance.GameSettings.FullscreenPreferredRefreshRate;
        if ( !isFullscreen ) {
            width = Instance.GameSettings.WindowWidth;
            height = Instance.GameSettings.WindowHeight;
        }
        if ( width < MIN_WIDTH ) width = MIN_WIDTH;
        if ( height < MIN_HEIGHT ) height = MIN_HEIGHT;
        if ( width > MAX_WIDTH ) width = MAX_WIDTH;
        if ( height > MAX_HEIGHT ) height = MAX_HEIGHT;
        // Screen.SetResolution is called only when something differs. The refresh rate is compared
        // only in fullscreen, so a windowed game is never reset over refresh rate.
        if ( width != GetScreenWidth() || height != GetScreenHeight() || isFullscreen != Screen.fullScreen ||
            ( isFullscreen && refreshRate != Screen.currentResolution.refreshRate ) ) {
            if ( isFullscreen )
                Screen.SetResolution( width, height, isFullscreen, refreshRate );
            else
                Screen.SetResolution( width, height, isFullscreen );
            // The offsets center a 1024×768 game area on the real screen: at 1920×1080 they are
            // 448 and 156. At the minimum 800 width the X offset is -112, because the area is
            // wider than the screen.
            Instance.ActualWidth = GetScreenWidth();
            Instance.ActualHeight = GetScreenHeight();
            Instance.GameUnitsOffsetX = ( Instance.ActualWidth - 1024 ) / 2;
            Instance.GameUnitsOffsetY = ( Instance.ActualHeight - 768 ) / 2;
            Instance.SetOrthographicPerfect();
        }
    }

    /// <summary>
    /// Loads the static data tables used during play. Outside UILess mode it first checks Steam and
    /// quits the app if the check returns any error text.
    /// </summary>
    private void GameForm_Load() {
        if ( !IsUILess ) {
            string steamError = Steamworks.RunningCheck();
            // Quitting here returns before any table is initialized, so nothing below runs.
            if ( steamError != "" ) {
                Application.Quit();
                return;
            }
        }


        if ( !IsUILess ) {
            KeyBindData.Initialize();
        }

        if ( !IsUILess ) {
            MusicTypeData.Initialize();

        }
        // This call always runs, even in UILess mode, at size 2 with repeat wrapping. Because the
        // cache key is the name, it fixes the repeat-mode "Line" image before step 7 asks for it
        // at size 8.
        LoadImage( "Line", 2, CompressionType.None, TextureWrapMode.Repeat );

        // The tables initialize in this order, and AbilityTypeData.PostInitializeAll comes last,
        // after every other table is built.
        if ( !IsUILess ) {
            CustomAxisInternalData.Initialize();
            CustomAxisData.Initialize();
            NonSimEffectTypeData.Initialize();
            ParticlePatternData.Initialize();
            MissionMapTypeData.Initialize();
            WorldMapTileTypeData.Initialize();
            AbilityTypeData.Initialize();
            TextInterjectionTypeData.Initialize();
            ModuleEffectTypeData.Initialize();
            SystemModuleComparison.Initialize();
            GameEntityTypeData.Initialize();
            GeneralDifficultyData.Initialize();
            Achievement.Initialize();
            EntitySystemTypeData.Initialize();
            SystemModuleRarityData.Initialize();
            ModulePrefixOrSuffixTypeData.Initialize();
            SystemModuleTypeData.Initialize();
            CityMapNodeTypeData.Initialize();
            CityMapTypeData.Initialize();
            CommanderTypeData.Initialize();
            PotionConsequenceTypeData.Initialize();
            FloorTypeData.Initialize();
            FloorEdgeTypeData.Initialize();
            AbilityTypeData.PostInitializeAll();


            Instance.CheckAudio( Instance.GameSettings.AudioCheck );



            // Run status is set to GameStart here and again in step 10 of GameInit.
            SetRunStatus( global::RunStatus.GameStart );

            if (Instance.GameSettings.AutomaticallyCheckForUpdates && this.CurrentMultiStageProcess != MultiStageProcessType.GameInit)
                CheckForUpdates( MainCameraLogic.Instance );
        }
    }
    
    /// <summary>
    /// Returns at once on null or empty input. One exact setting value switches on developer mode,
    /// and any other value changes nothing.
    /// </summary>
    public void CheckAudio( string AudioCheck ) {
        if ( AudioCheck == null || AudioCheck == "" ) return;
        switch( AudioCheck ) {
            case "grabtagyambottle":
                Instance.IsDeveloperMode = true;
                break;

        }
    }

    public bool IsValidExpansionKey( string LicenseKey, int ExpansionNumber, bool IsFirstCall ) {
        return true;
    }
    
    /// <summary>
    /// Both short overloads pass ShouldLoadEvenOnServer as false; this first one also uses no
    /// expansion (0).
    /// </summary>
    public GameImage LoadImage( string ImageName, int SizeWidthHeight, CompressionType Compression, TextureWrapMode WrapMode ) {
        return LoadImage( ImageName, SizeWidthHeight, Compression, WrapMode, 0, false );
    }
    public GameImage LoadImage( string ImageName, int SizeWidthHeight, CompressionType Compression, TextureWrapMode WrapMode, int ExpansionNumber ) {
        return LoadImage( ImageName, SizeWidthHeight, Compression, WrapMode, ExpansionNumber, false );
    }
    /// <summary>
    /// Attempts to load the specified image name from disk, if no cached version of it already exists
    /// </summary>
    /// <param name="ImageName">The name of the image, without a .png at the end, and with any folders leading in from images as needed (e.g. "Cargo/Anything")</param>
    /// <returns></returns>
    public GameImage LoadImage( string ImageName, int SizeWidthHeight, CompressionType Compression, TextureWrapMode WrapMode, int ExpansionNumber, bool ShouldLoadEvenOnServer ) {
        // Clamp and repeat images are cached in separate dictionaries, so the same name can be
        // loaded once in each wrap mode.
        if ( WrapMode == TextureWrapMode.Clamp ) {
            // The cache key is the image name alone, so a later request with a different size,
            // compression or expansion number gets back the image first loaded under that name.
            if ( GameImage.GameImagesClamp.ContainsKey( ImageName ) )
                return GameImage.GameImagesClamp[ImageName];
        } else {
            if ( GameImage.GameImagesRepeat.ContainsKey( ImageName ) )
                return GameImage.GameImagesRepeat[ImageName];
        }
        // A positive expansion number moves the lookup into that expansion's folder: expansion 2
        // with "Misc/Store" reads "Expansions/2/Images/Misc/Store".
        string incomingSlash = "Images/";
        if ( ExpansionNumber > 0 )
            incomingSlash = "Expansions/" + ExpansionNumber + "/"+incomingSlash;

        GameImage toReturn = LoadImageRaw( incomingSlash + ImageName, SizeWidthHeight, false, Compression, WrapMode, ShouldLoadEvenOnServer );
        // DesiredImageSize is the size asked for, stored on the image after loading.
        toReturn.DesiredImageSize = SizeWidthHeight;
        if ( WrapMode == TextureWrapMode.Clamp )
            GameImage.GameImagesClamp[ImageName] = toReturn;
        else
            GameImage.GameImagesRepeat[ImageName] = toReturn;

        return toReturn;
    }

    /// <summary>
    /// Resets state between games. A multiplayer client is switched back to single-player or host
    /// mode before the server check, so the check sees the new mode.
    /// </summary>
    public void ClearAllTraceOfExistingGame() {
        if ( Instance == null ) return;
        this.DisconnectedFromServer = false;
        
        World.Instance.ClearAllState();
        if ( this.ProcessMode == global::ProcessMode.MultiplayerClient )
            SetProcessMode( global::ProcessMode.SinglePlayerOrMultiplayerHost );
        World.Instance.CheckForStartOrStopServerListening();
        LastStepWasSkippedDueToGameDeltaTimeBeingTooSmall = false;
        this.TextInterjectionCharactersToShow = 0f;
        this.TextInterjectionHaveReachedEndOfCurrentPage = false;
        ZenmevelGUIManager.Instance.ReinitializeForNewGame();
        ZenmevelRawGUIManager.Instance.ReinitializeForNewGame();

        // A full collection runs only when the managed heap is over 550 MB (576,716,800 bytes)
        // without forcing a collection to measure it.
        if ( GC.GetTotalMemory( false ) > 550 * 1024 *1024 )
            GC.Collect();
    }


    /// <summary>
    /// Sets the pause end to now plus the given time, replacing any earlier end, so a shorter later
    /// call can shorten a running pause.
    /// </summary>
    public void PauseMusicForDuration( int Milliseconds ) {
        this.MusicPausedUntil = DateTime.Now.AddMilliseconds( Milliseconds );
    }
    
    /// <summary>
    /// After Randomize reorders Filenames, each name is tried in turn until PlaySound reports
    /// success; an empty list plays nothing. When the caller passes an array, the reorder happens
    /// on that same array.
    /// </summary>
    public void PlayRandomSound(SoundType Type, params string[] Filenames)
    {
        if (GameSettings.DisableSound || Filenames == null) return;
        Configuration.Randomize(Filenames, Configuration.PermanentRandom);
        foreach (string filename in Filenames)
            if (PlaySound(filename, Type))
                return;
    }

    /// <summary>
    /// Only one blocking sound can be queued at a time. While MoreSoundsBlockedUntil lies in the
    /// future, further calls return without queuing anything.
    /// </summary>
    public void QueueRandomSoundBlocking(float MinDelay, float MaxDelay, SoundType Type, float SecondsToBlockFor, params string[] Filenames)
    {
        if (GameSettings.DisableSound || Filenames == null || Filenames.Length <= 0) return;
        if (DateTime.Now < MoreSoundsBlockedUntil) return;

        Configuration.Randomize(Filenames, Configuration.PermanentRandom);
        string chosenFilename = Filenames[0];
        // The clip is initialized before the lookup so its length can be read. If it did not load,
        // the method returns without setting the block.
        InitializeSound(chosenFilename);
        RefPair<AudioClip,DateTime> refPair = InstantSounds[chosenFilename];
        if (refPair == null || refPair.LeftItem == null) return;
        // The block lasts as long as the chosen clip: a 2.5-second clip blocks further calls for
        // 2.5 seconds.
        MoreSoundsBlockedUntil = DateTime.Now.AddSeconds(refPair.LeftItem.length);

        // The queued entry has a delay of zero, so this sound goes out at the next queue check
        // with no random wait.
        QueuedSounds.Add(RefPair<RefPair<string, SoundType>, float>.Create(RefPair<string, SoundType>.Create(chosenFilename,Type), 0f));
    }

    /// <summary>
    /// Queues the first name after shuffling, with a random delay between MinDelay and MaxDelay.
    /// Nothing is played here, so whether the file exists is not checked yet.
    /// </summary>
    public void QueueRandomSound(float MinDelay, float MaxDelay, SoundType Type, params string[] Filenames)
    {
        if (GameSettings.DisableSound || Filenames == null || Filenames.Length <= 0) return;
        Configuration.Randomize(Filenames, Configuration.PermanentRandom);
        string chosenFilename = Filenames[0];
        QueuedSounds.Add(RefPair<RefPair<string, SoundType>, float>.Create(RefPair<string, SoundType>.Create(chosenFilename, Type), Configuration.PermanentRandom.NextFloat( MinDelay, MaxDelay )));
    }
    
    /// <summary>
    /// Like PlayRandomSound, but each candidate goes through PlaySoundIfNotPlaying, so a name
    /// already playing is skipped in favor of the next.
    /// </summary>
    public void PlayRandomSoundNotPlaying(params string[] Filenames)
    {
        if (GameSettings.DisableSound || Filenames == null) return;
        Configuration.Randomize(Filenames, Configuration.PermanentRandom);
        foreach (string filename in Filenames)
            if (PlaySoundIfNotPlaying(filename))
                return;
    }

    /// <summary>
    /// Plays nothing if any name in the list may already be playing. Otherwise it picks one index
    /// at random and makes a single attempt, without trying other names if that one fails.
    /// </summary>
    public void PlayRandomSoundIfNoneInListArePlaying(params string[] Filenames)
    {
        if (GameSettings.DisableSound || Filenames == null) return;
        foreach (string filename in Filenames)
        {
            if (IsSoundPotentiallyPlaying(filename))
                return;
        }
        int index = Configuration.PermanentRandom.Next(0, Filenames.Length);

        PlaySoundIfNotPlaying(Filenames[index]);
    }
    
    /// <summary>
    /// Always uses SoundType.GeneralSound and fixes the other PlaySound arguments at false and 10.
    /// </summary>
    public bool PlaySoundIfNotPlaying( string Filename )
    {
        return PlaySound(Filename, SoundType.GeneralSound, false, 10);
    }
}
