/*
 * Holds much of the shared Game instance's state, plus the startup path that resolves the runtime
 * data folder, deletes leftover log files, builds the nine-part panel and button definitions,
 * loads settings and applies vsync. It also caches GameImage objects in two dictionaries keyed by
 * lookup name: one for clamp-wrapped textures and one shared by every other wrap mode. Repeated
 * requests therefore return the same instance, and the animation-list fillers build numbered frame
 * lists through that same cache. LoadFirstCriticalData has to run before the image loaders,
 * because they build paths from Configuration.CurrentDirectory, and it records the thread that
 * InvokeRequired compares against. Small helpers convert between non-isometric and isometric
 * world-map tile coordinates, show popups and test whether the mouse is inside the window.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Threading;

public partial class Game
{
	public System.DateTime LastPingSent = System.DateTime.Now;
	public System.DateTime LastPingRecieved = System.DateTime.Now;
	public bool WasMusicJustEnabled = false;
	public bool DisconnectedFromServer = false;
	public System.DateTime LastTriedReconnect = System.DateTime.Now;
	public bool FreezeGameLoop = false;
	public RunStatus RunStatus = RunStatus.GameStart;
	public bool IsRunningCycle = false;
	public bool IsPausing = false;
	public bool HasStartedInit = false;
	public bool HasFinishedInit = false;
	/// <summary>
	/// Starts one second before construction time, so any comparison against the current time finds
	/// it already passed.
	/// </summary>
	private System.DateTime MoreSoundsBlockedUntil = System.DateTime.Now.AddSeconds( -1 );
	/// <summary>
	/// Seeded from Configuration.PermanentRandom with the bounds 3 and 15, so the first wait is a
	/// random span in that range rather than a fixed one.
	/// </summary>
	public float TimeRemainingUntilNextAmbientSound = Configuration.PermanentRandom.NextFloat( 3f, 15f );
	public int LoadingItems = 0;
	public int LoadingHighPriorityItems = 0;
	public int LoadingImageCount = 0;
	public int CurrentNonSimCycle = 0;
	public int GameUnitsOffsetX = 0;
	public int GameUnitsOffsetY = 0;
	public int ActualWidth = 0;
	public int ActualHeight = 0;
	public bool ShowGameHUD = true;
	public UnityRenderer renderer = new UnityRenderer();
	public ColorCycle WorldMapEntityDiffuse = new ColorCycle( 0.6f, ColorMath.FromAlphaAndColor( ColorMath.White, 1f ), ColorMath.FromAlphaAndColor( ColorMath.Black, 0.5f ) );
	public ColorCycle WorldMapCorruptButEnterableDiffuse = new ColorCycle( 0.5f, ColorMath.LessDarkGray, ColorMath.DarkGray );
	public bool MouseCursorWasOverClickableElementSinceLastCheck = false;
	public float TextInterjectionCharactersToShow = 0f;
	public bool TextInterjectionHaveReachedEndOfCurrentPage = false;
	private readonly ZenmevelCharacterDoubleBuffer textInterjectionBuffer = new ZenmevelCharacterDoubleBuffer();
	public readonly List<NonSimEffect> NonSimEffectsBackground = new List<NonSimEffect>();
	public readonly List<NonSimEffect> NonSimEffectsPreCentral = new List<NonSimEffect>();
	public readonly List<NonSimEffect> NonSimEffectsPreForeground = new List<NonSimEffect>();
	public readonly List<NonSimFloatingText> NonSimFloatingTexts = new List<NonSimFloatingText>();
	public readonly List<NonSimLargeDebris> NonSimDebris = new List<NonSimLargeDebris>();
	//these are really just here so that we can highlight things we may have missed logging
	public List<RefPair<ZenmevelPoint, System.DateTime>> NonSimPointsLoggedRecently = new List<RefPair<ZenmevelPoint, System.DateTime>>();
	private readonly ZenmevelCharacterDoubleBuffer versionMessageBufferTop = new ZenmevelCharacterDoubleBuffer();
	private readonly ZenmevelCharacterDoubleBuffer versionMessageBufferBottom = new ZenmevelCharacterDoubleBuffer();
	private List<RefPair<RefPair<string, SoundType>, float>> QueuedSounds = new List<RefPair<RefPair<string, SoundType>, float>>();
	public List<UnityEngine.GameObject> audioObjects = new List<UnityEngine.GameObject>();
	private int LastWidth = 0;
	private int LastHeight = 0;
	public int relatedPlayer = 0;
	public string NextDebugText = "";
	public bool DebugOutputOn = false;
	public bool DebugShowAllMapTilesOn = false;
	public bool DebugShowCollisionBoxes = false;
	public bool DebugShowBaseTileLayerInfo = false;
	public bool DebugShowCTLTileLayerInfo = false;
	public bool DebugHideGhost = false;
	public bool NetworkOutputOn = false;

	public bool IsRendering = false;
	public bool WaitUntilAllAssetsAreLoadedBeforeTryingToDraw = false;
	private bool hasUpdatedCrossChunkEffects = false;
	public int WaitUntilAllAssetsAreLoadedBeforeTryingToDrawSuccessCount = 0;
	public List<CrossChunkEffect> QueuedCrossChunkEffects = new List<CrossChunkEffect>();
	public int MaxViewportCenterX = 0;
	public int MinViewportCenterX = 0;
	public int MaxViewportCenterY = 0;
	public int MinViewportCenterY = 0;
	public float HasCenteredViewportAccumulatedTime = 0f;
	private IGameImage imgFog = null;
	private float FogUVX = 0f;
	private float FogUVY = 0f;
	private float NextCTLUVX = 0f;
	private float NextCTLUVY = 0f;
	private System.DateTime lastDebugTextTime = System.DateTime.Now;
	private string lastDebugText = "";
	private int viewportX = 0;
	private int viewportY = 0;
	private int viewportWidth = 0;
	private int viewportHeight = 0;
	private float viewportCenterXActual = 0f;
	private float viewportCenterYActual = 0f;
	private int viewportCenterXRounded = 0;
	private int viewportCenterYRounded = 0;
	public float GameDeltaTime = 0f;
	public bool LastStepWasSkippedDueToGameDeltaTimeBeingTooSmall = false;
	public bool HasLoggedUnhandledException = false;
	public bool HasLoggedServerUnhandledException = false;

	/// <summary>
	/// Forwards the exception to the main camera's log handler as LogType.Exception, passing its
	/// full ToString text, its stack trace and the exception object itself.
	/// </summary>
	public void AddFatalError( Exception e )
	{
		MainCameraLogic.Instance.LogWritten( e.ToString(), e.StackTrace, LogType.Exception, e );
	}

	/// <summary>
	/// Scans every command-line argument for an exact, case-sensitive "steam" and sets
	/// IS_STEAM_VERSION when one is found. The flag is only ever set here, never cleared, and all
	/// other arguments are ignored. The first element, which the runtime fills with the program
	/// path, simply fails to match.
	/// </summary>
	public void DoFirstFixedUpdateInitialization()
	{
		String[] args = System.Environment.GetCommandLineArgs();
		if (args.Length > 0)
		{
			foreach (String arg in args)
			{
				switch (arg)
				{
					case "steam":
						IS_STEAM_VERSION = true;
						break;
				}
			}
		}
	}

	public float StartingScenicZoom = 0.4f;

	public ProcessMode ProcessMode = ProcessMode.SinglePlayerOrMultiplayerHost;

	public PlayerProfile CurrentLocalPlayerProfile = null;
	public MusicTypeData currentMusicTypeData = null;
	public GameMusic currentMusic = null;
	public GameAmbientTrack currentAmbientTrack = null;
	public long TotalQueuedAbilityUsesThisSession = 0;
	private readonly List<QueuedAbilityUse> queuedAbilityUses = new List<QueuedAbilityUse>();
	private readonly List<QueuedAbilityUse> queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse = new List<QueuedAbilityUse>();

	public float SecondsSinceThisHasSentHeartbeatMessage = 0f;

	private PlayerAccount localPlayerAccount = null;
	public int LocalPlayerNumber = 0;

	/// <summary>
	/// Guards LoadFirstCriticalData so that repeated calls return at once.
	/// </summary>
	private bool hasLoadedFirstCriticalData = false;
	public void LoadFirstCriticalData()
	{
		if ( this.hasLoadedFirstCriticalData )
			return;
		// The flag is set before the try block, so a call that throws partway still counts as done
		// and later calls will not retry.
		this.hasLoadedFirstCriticalData = true;

		try
		{
			// Recorded here so that InvokeRequired can later tell whether a caller is on this
			// thread.
			Instance.MainThread = Thread.CurrentThread;
			
			// Backslashes become forward slashes and a trailing slash is added, so the suffix
			// tests and LastIndexOf lookups below only have to match "/" separators.
			Configuration.CurrentDirectory = Application.dataPath;
			Configuration.CurrentDirectory = Configuration.CurrentDirectory.Replace( "\\", "/" );
			
			bool foundDirectoryToContinueToUse = false;
			if (!Configuration.CurrentDirectory.EndsWith("/"))
				Configuration.CurrentDirectory += "/";
			// Each platform branch strips a known suffix from the data path and appends
			// "RuntimeData/". Any platform not listed leaves foundDirectoryToContinueToUse false
			// and goes to the fallback below.
			switch ( Configuration.GetApplicationPlatform() )
			{
				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.WindowsEditor:
					if ( Configuration.CurrentDirectory.EndsWith( "Assets/" ) )
					{
						// LastIndexOf cuts only at the final "Assets/", so a folder of that name
						// earlier in the path stays intact.
						Configuration.CurrentDirectory = Configuration.CurrentDirectory.Substring( 0, Configuration.CurrentDirectory.LastIndexOf( "Assets/" ) );
						Configuration.CurrentDirectory += "RuntimeData/";
						foundDirectoryToContinueToUse = true;
					}
					break;
				// For example, "C:/Games/X/AVVW_Data/" becomes "C:/Games/X/RuntimeData/"; a data
				// path with any other ending falls through to the fallback.
				case RuntimePlatform.WindowsPlayer:
					if ( Configuration.CurrentDirectory.EndsWith( "AVVW_Data/" ) )
					{
						Configuration.CurrentDirectory = Configuration.CurrentDirectory.Substring( 0, Configuration.CurrentDirectory.LastIndexOf( "AVVW_Data/" ) );
						Configuration.CurrentDirectory += "RuntimeData/";
						foundDirectoryToContinueToUse = true;
					}
					break;
				case RuntimePlatform.OSXPlayer:
					if ( Configuration.CurrentDirectory.EndsWith( "AVVW.app/Contents/" ) )
					{
						Configuration.CurrentDirectory = Configuration.CurrentDirectory.Substring( 0, Configuration.CurrentDirectory.LastIndexOf( "AVVW.app/Contents/" ) );
						Configuration.CurrentDirectory += "RuntimeData/";
						foundDirectoryToContinueToUse = true;
					}
					break;
				// The Linux player keeps the data path itself, with no RuntimeData folder
				// appended.
				case RuntimePlatform.LinuxPlayer:
					foundDirectoryToContinueToUse = true;
					break;
				case RuntimePlatform.OSXWebPlayer:
				case RuntimePlatform.OSXDashboardPlayer:
				case RuntimePlatform.WindowsWebPlayer:
				case RuntimePlatform.WiiPlayer:
					foundDirectoryToContinueToUse = false;
					//Don't have anything for those
					break;
			}
			// The fallback resolves "RuntimeData/" against the process's current working
			// directory, not against the data path.
			if ( !foundDirectoryToContinueToUse )
			{
				Configuration.CurrentDirectory = System.IO.Path.GetFullPath( "RuntimeData/" );
				Configuration.CurrentDirectory = Configuration.CurrentDirectory.Replace( "\\", "/" );
			}
			// The path ends in "/", so the first pass only drops that slash. For example,
			// "/a/b/c/d/RuntimeData/" becomes "/a/b/c" after three passes and then
			// "/a/b/c/RuntimeData/". With too few slashes, LastIndexOf returns -1, Substring
			// throws, and the catch below logs the error.
			if ( !System.IO.Directory.Exists( Configuration.CurrentDirectory ) )
			{
				for ( int i = 0; i < 3; i++ )
					Configuration.CurrentDirectory = Configuration.CurrentDirectory.Substring( 0, Configuration.CurrentDirectory.LastIndexOf( "/" ) );
				Configuration.CurrentDirectory += "/RuntimeData/";
			}
			// Removes every "/RuntimeData" occurrence, so "/a/b/c/RuntimeData/" gives "/a/b/c/"; a
			// folder of that name elsewhere in the path would be removed as well.
			Configuration.CurrentBaseDirectory = Configuration.CurrentDirectory.Replace( "/RuntimeData", "" );
		}
		catch ( System.Exception e )
		{
			// Errors are only logged; every step after this block still runs with whatever value
			// CurrentDirectory holds.
			MainCameraLogic.Instance.LogWritten( "Load error: " + e.ToString(), e.StackTrace, LogType.Error, e );
		}

		//clear out old log files left by previous build
		ClearErrorFileIfExists( "LocalizationMissingErrors.txt" );
		ClearErrorFileIfExists( "MysteryErrors.txt" );
		ClearErrorFileIfExists( "DPS.txt" );
		ClearErrorFileIfExists( "AttackInfo.csv" );
		ClearErrorFileIfExists( "MonsterHealth.txt" );

		NonWindowFadeDisplayTypeData.Initialize();

		Language.Initialize( "en" );
		SpriteFont.Initialize();

		// Each definition is a separate instance even where the arguments match, so changing one
		// leaves the others untouched; Offsets and Padding are chained onto the new instance
		// before it is stored.
		defPanel = new Sprite9PartMeshDefinition( 105, 24, 24, 38 );
        defPanelDark = new Sprite9PartMeshDefinition( 105, 24, 24, 38 );
        defPanelTrans = new Sprite9PartMeshDefinition( 105, 49, 49, 65 );
        defPanelTextWhite = new Sprite9PartMeshDefinition( 8, 8, 8, 8 );
		defPanelTextWhiteFlatTop = new Sprite9PartMeshDefinition( 8, 8, 8, 8 );
        defPanelTextDarker = new Sprite9PartMeshDefinition( 8, 8, 8, 8 );
        defPanelTextBlue = new Sprite9PartMeshDefinition( 8, 8, 8, 8 );
		defPanelTextRed = new Sprite9PartMeshDefinition( 8, 8, 8, 8 );
		defPanelDarkness = new Sprite9PartMeshDefinition( 0, 0, 0, 0 );
		defPanelWhiteness = new Sprite9PartMeshDefinition( 0, 0, 0, 0 );
		defButton = new Sprite9PartMeshDefinition( 15, 15, 22, 24 ).Offsets( 0, 0 ).Padding( 14, 15, 6, 14 );
		defButtonLight = new Sprite9PartMeshDefinition( 15, 15, 22, 24 ).Offsets( 0, 0 ).Padding( 14, 15, 6, 14 );
		defButtonBlack = new Sprite9PartMeshDefinition( 15, 15, 22, 24 ).Offsets( 0, 0 ).Padding( 14, 15, 6, 14 );
		defButtonClear = new Sprite9PartMeshDefinition( 15, 15, 22, 24 ).Offsets( 0, 0 ).Padding( 14, 15, 6, 14 );
		// defButtonDark and defSingleSelectEntry pass Game.LAYER_SECONDARY as the fourth
		// constructor argument, where the other definitions pass a plain number.
		defButtonDark = new Sprite9PartMeshDefinition( 9, 12, 98, Game.LAYER_SECONDARY ).Offsets( 0, -2 ).Padding( 9, 10, 10, 9 );
		defButtonHighlighted = new Sprite9PartMeshDefinition( 15, 15, 22, 24 ).Offsets( 0, 0 ).Padding( 14, 15, 6, 14 );
		defMenuTab = new Sprite9PartMeshDefinition( 7, 12, 90, 16 ).Padding( 4, 8, 8, 8 );
		defMenuTabHighlighted = new Sprite9PartMeshDefinition( 7, 12, 90, 16 ).Padding( 4, 8, 8, 8 );
		defVerticalScrollbar = new Sprite9PartMeshDefinition( 5, 5, 23, 19 );
		defVerticalScrollbarThumb = new Sprite9PartMeshDefinition( 4, 4, 10, 8 );
		defHorizontalSlider = new Sprite9PartMeshDefinition( 0, 4, 10, 0 );
		defTextbox = new Sprite9PartMeshDefinition( 8, 8, 19, 19 );
		defSingleSelectLabel = new Sprite9PartMeshDefinition( 8, 11, 28, 36 ).Padding( 6, 12, 32, 6 );
		defSingleSelectEntry = new Sprite9PartMeshDefinition( 9, 12, 98, Game.LAYER_SECONDARY ).Offsets( 0, -2 ).Padding( 9, 10, 10, 9 );
		defCommon = new Sprite9PartMeshDefinition( 15, 15, 22, 24 ).Offsets( 0, 0 ).Padding( 14, 15, 6, 14 );
		defCommonHighlighted = new Sprite9PartMeshDefinition( 15, 15, 22, 24 ).Offsets( 0, 0 ).Padding( 14, 15, 6, 14 );
		defUncommon = new Sprite9PartMeshDefinition( 15, 15, 22, 24 ).Offsets( 0, 0 ).Padding( 14, 15, 6, 14 );
		defUncommonHighlighted = new Sprite9PartMeshDefinition( 15, 15, 22, 24 ).Offsets( 0, 0 ).Padding( 14, 15, 6, 14 );
		defRare = new Sprite9PartMeshDefinition( 15, 15, 22, 24 ).Offsets( 0, 0 ).Padding( 14, 15, 6, 14 );
		defRareHighlighted = new Sprite9PartMeshDefinition( 15, 15, 22, 24 ).Offsets( 0, 0 ).Padding( 14, 15, 6, 14 );
		defEpic = new Sprite9PartMeshDefinition( 15, 15, 22, 24 ).Offsets( 0, 0 ).Padding( 14, 15, 6, 14 );
		defEpicHighlighted = new Sprite9PartMeshDefinition( 15, 15, 22, 24 ).Offsets( 0, 0 ).Padding( 14, 15, 6, 14 );
		defLegendary = new Sprite9PartMeshDefinition( 15, 15, 22, 24 ).Offsets( 0, 0 ).Padding( 14, 15, 6, 14 );
		defLegendaryHighlighted = new Sprite9PartMeshDefinition( 15, 15, 22, 24 ).Offsets( 0, 0 ).Padding( 14, 15, 6, 14 );

		// Settings are read only after CurrentDirectory, localization and fonts are set up, and
		// the vsync choice below comes straight from them.
		this.GameSettings = GameSettings.LoadFromDisk();

		// vSyncCount becomes 1 with UseVSync on and 0 with it off, and the property is assigned
		// only when it differs from its current value.
		if ( this.GameSettings.UseVSync )
		{
			if (QualitySettings.vSyncCount != 1)
				QualitySettings.vSyncCount = 1;
		}
		else
		{
			if (QualitySettings.vSyncCount != 0)
				QualitySettings.vSyncCount = 0;
		}


		// In UI-less mode both the Steamworks initialization and the audio check are skipped.
		if ( !IsUILess )
		{
			//needed for achievements
			Steamworks.Initialize();

			// Takes its argument from the settings assigned above, so it has to stay after
			// LoadFromDisk.
			Instance.CheckAudio( Instance.GameSettings.AudioCheck );
		}
	}
	/// <summary>
	/// Builds the path by appending the file name directly to the local application data folder,
	/// adding no separator; when the file is absent nothing happens.
	/// </summary>
	public static void ClearErrorFileIfExists( string ErrorFilename )
	{
		string storagePath = Configuration.GetLocalApplicationDataFolder() + ErrorFilename;
		if ( System.IO.File.Exists( storagePath ) )
		{
			try
			{
				System.IO.File.Delete( storagePath );
			}
			catch
			{
				//if the file is still open, or it won't delete for some reason, just let it be
			}
		}
	}

	#region alerts
	public void ShowPopup( string Caption, string Text )
	{
		Popup.Instance.Show( Caption, Text, false, OptOutType.None );
	}
	/// <summary>
	/// The voice goes through PlayNewAmbientTrack only when Popup.Instance.Show returns true; on
	/// false the popup call is still made but no voice plays.
	/// </summary>
	public void ShowPopupWithVoice( string Caption, string Text, string VoiceToPlay )
	{
		if ( Popup.Instance.Show( Caption, Text, false, OptOutType.None ) )
			this.PlayNewAmbientTrack( VoiceToPlay );
	}
	/// <summary>
	/// Same flow as the overload above, except the caller's OptOutType is passed to Show instead of
	/// OptOutType.None.
	/// </summary>
	public void ShowPopupWithVoice( string Caption, string Text, string VoiceToPlay, OptOutType OptOutType )
	{
		if ( Popup.Instance.Show( Caption, Text, false, OptOutType ) )
			this.PlayNewAmbientTrack( VoiceToPlay );
	}
	public void ShowModelessPopup( string Caption, string Text )
	{
		Popup.Instance.Show( Caption, Text, false, OptOutType.None );
	}

	#endregion


	#region input
	/// <summary>
	/// The point read from ZenmevelMouseInput is overwritten straight away by Unity's raw mouse
	/// position. Bounds are inclusive, so a point exactly at ActualWidth or ActualHeight still
	/// counts as inside.
	/// </summary>
	public bool GetIsMouseCursorInsideGameWindow()
	{
		ZenmevelPoint screenPoint = ZenmevelMouseInput.Instance.ScreenPoint;
		screenPoint = ZenmevelPoint.Create( Mathf.RoundToInt(Input.mousePosition.x), Mathf.RoundToInt(Input.mousePosition.y) );
		if ( screenPoint.X < 0 )
			return false;
		if ( screenPoint.Y < 0 )
			return false;
		if ( screenPoint.X > Game.Instance.ActualWidth )
			return false;
		if ( screenPoint.Y > Game.Instance.ActualHeight )
			return false;
		return true;
	}
	#endregion

	#region isometricfunctions
	/// <summary>
	/// Converts the integer point to a Vector2 and delegates, so both overloads share one
	/// conversion path.
	/// </summary>
	public static ZenmevelPoint TranslateNonIsometricWorldMapCoordinatesToIsometricWorldMapTileCoordinates( ZenmevelPoint NonIsometricCoordinates )
	{
		return TranslateNonIsometricWorldMapCoordinatesToIsometricWorldMapTileCoordinates( new UnityEngine.Vector2( (float)NonIsometricCoordinates.X, (float)NonIsometricCoordinates.Y ) );
	}
	/// <summary>
	/// Divides both axes by 128 and, in isometric mode, rotates the result onto the tile grid
	/// before rounding. Non-isometric example: (320,192) minus 64 gives (256,128), and dividing by
	/// 128 gives (2,1). Isometric mode skips the 64 offset, so (256,128) becomes (2,1); then x =
	/// 2+1 = 3 and y = 1-2 = -1, giving tile (3,-1).
	/// </summary>
	public static ZenmevelPoint TranslateNonIsometricWorldMapCoordinatesToIsometricWorldMapTileCoordinates( UnityEngine.Vector2 NonIsometricCoordinates )
	{
		// A local set to false, so the debug log below does not run as written.
		bool logging = false;

		UnityEngine.Vector2 firstAdjustmentNonIsometric = NonIsometricCoordinates;
		if ( !Configuration.USE_ISOMETRIC_PROJECTION )
		{
			firstAdjustmentNonIsometric.x -= 64;
			firstAdjustmentNonIsometric.y -= 64;
		}
		firstAdjustmentNonIsometric.x /= 128;
		firstAdjustmentNonIsometric.y /= 128;

		UnityEngine.Vector2 secondAdjustmentNonIsometric = firstAdjustmentNonIsometric;
		if ( Configuration.USE_ISOMETRIC_PROJECTION)
		{
			// Both lines read firstAdjustmentNonIsometric, not the copy being changed, so y is
			// computed from the original x rather than the already shifted one.
			secondAdjustmentNonIsometric.x += firstAdjustmentNonIsometric.y;
			secondAdjustmentNonIsometric.y -= firstAdjustmentNonIsometric.x;
		}
		ZenmevelPoint tileCoordinateResult;
		// Mathf.RoundToInt rounds exact halves to the even neighbour, so 2.5 becomes 2 and 3.5
		// becomes 4.
		tileCoordinateResult.X = Mathf.RoundToInt( secondAdjustmentNonIsometric.x );
		tileCoordinateResult.Y = Mathf.RoundToInt( secondAdjustmentNonIsometric.y );

		if ( logging )
			ZenmevelDebugging.ZenmevelDebugLog( "TranslateNonIsometricToIsometric\nNonIsometricCoordinates:" + NonIsometricCoordinates.x + "," + NonIsometricCoordinates.y +
						 "\nfirstAdjustmentNonIsometric:" + firstAdjustmentNonIsometric.x + "," + firstAdjustmentNonIsometric.y +
						 "\nsecondAdjustmentNonIsometric:" + secondAdjustmentNonIsometric.x + "," + secondAdjustmentNonIsometric.y +
						 "\ntileCoordinateResult:" + tileCoordinateResult, Verbosity.Silent );

		return tileCoordinateResult;
	}
	public static UnityEngine.Vector2 TranslateIsometricWorldMapTileCoordinatesToNonIsometricWorldMapCoordinates( ZenmevelPoint IsometricTileCoordinates )
	{
		// Takes the centre point of the tile's rectangle, divides both axes by 128 and then shifts
		// x down by half a unit; y gets no matching shift.
		UnityEngine.Vector2 mapTileAsVector = WorldMapTile.GetMapTileRectangleFromWorldMapTileCoordinates( IsometricTileCoordinates.X, IsometricTileCoordinates.Y ).CalculateCenterPoint().ToVector2();
		mapTileAsVector.x /= 128;
		mapTileAsVector.y /= 128;
		mapTileAsVector.x -= 0.5f;

		return mapTileAsVector;
	}


	/// <summary>
	/// Uses integer arithmetic: Y is offset by 38 before both axes are divided by 128, and the
	/// division truncates toward zero. For (300,100), Y becomes 138 and the result is (2,1); for X
	/// = -100 the result is 0, not -1.
	/// </summary>
	public static ZenmevelPoint TranslateIsometricWorldMapTileCoordinatesToRowCol( ZenmevelPoint IsometricTileCoordinates )
	{
		ZenmevelPoint adjusted = IsometricTileCoordinates;
		adjusted.Y += 38;
		adjusted.X /= 128;
		adjusted.Y /= 128;
		return adjusted;
	}


	#endregion

	#region easy accessors
	public bool IsTrialModeEffective
	{
		get
		{
			if ( this.IsTrialModeBaseGame )
				return true;
			return false;
		}
	}

	#endregion

	public static void ProcessSelfChecking()
	{
	}

	/// <summary>
	/// Counts only GameImage.LoadingGameImages; the LoadingItems and LoadingImageCount fields play
	/// no part.
	/// </summary>
	public int RemainingItems
	{
		get
		{
			return GameImage.LoadingGameImages.Count;
		}
	}

	/// <summary>
	/// True on any thread other than the one that LoadFirstCriticalData stored in MainThread.
	/// </summary>
	public bool InvokeRequired
	{
		get
		{
			return this.MainThread != System.Threading.Thread.CurrentThread;
		}
	}

	public void ProcessProducerConsumerQueue()
	{
	}

	public bool PlatformSupportsInGameResolutionChanges
	{
		get
		{
			if ( !this.haveCalculated_platformSupportsInGameResolutionChanges )
			{
				this.platformSupportsInGameResolutionChanges = true;
			}
			return this.platformSupportsInGameResolutionChanges;
		}
	}

	/// <summary>
	/// Does nothing if the list already has entries or the folder under Images/ is missing. Files
	/// are counted, not listed: with three PNGs in "Fire" it requests "Images/Fire/1",
	/// "Images/Fire/2" and "Images/Fire/3". Frames therefore load in numeric order and must be
	/// named 1 to N, and the lookup names carry no extension.
	/// </summary>
	public void FillAnimationList( List<GameImage> ImageList, string FolderName, int DesiredImageSize, bool LoadImmediately, CompressionType Compression, UnityEngine.TextureWrapMode WrapMode )
	{
		if ( ImageList.Count > 0 )
			return;
		string partialPath = "Images/" + FolderName;
		string fullPath = Configuration.CurrentDirectory + partialPath;
		if ( !System.IO.Directory.Exists( fullPath ) )
			return;
		string[] filesArray = System.IO.Directory.GetFiles( fullPath, "*.png" );
		for ( int i = 1; i <= filesArray.Length; i++ )
		{
			// Passes false for ShouldLoadEvenOnServer; a name already cached for this wrap mode is
			// returned as is, without reloading.
			GameImage image = Instance.LoadImageRaw( partialPath + "/" + i, DesiredImageSize, LoadImmediately, Compression, WrapMode, false );
			ImageList.Add( image );
		}
	}
	/// <summary>
	/// Same as FillAnimationList, but FolderName is taken relative to CurrentDirectory as given,
	/// with no "Images/" prefix added.
	/// </summary>
	public void FillAnimationListRaw( List<GameImage> ImageList, string FolderName, int DesiredImageSize, bool LoadImmediately, CompressionType Compression, UnityEngine.TextureWrapMode WrapMode )
	{
		if ( ImageList.Count > 0 )
			return;
		string fullPath = Configuration.CurrentDirectory + FolderName;
		if ( !System.IO.Directory.Exists( fullPath ) )
			return;
		string[] filesArray = System.IO.Directory.GetFiles( fullPath, "*.png" );
		for ( int i = 1; i <= filesArray.Length; i++ )
		{
			GameImage image = Instance.LoadImageRaw( FolderName + "/" + i, DesiredImageSize, LoadImmediately, Compression, WrapMode, false );
			ImageList.Add( image );
		}
	}

	public GameImage LoadImage( string TextureLookupName, int DesiredImageSize, CompressionType Compression, UnityEngine.TextureWrapMode WrapMode, bool LoadImmediately )
	{
		// Defaults ShouldLoadEvenOnServer to false.
		return this.LoadImage( TextureLookupName, DesiredImageSize, Compression, WrapMode, LoadImmediately, false );
	}
	/// <summary>
	/// Checks the cache for the wrap mode first: Clamp uses GameImagesClamp and every other mode
	/// shares GameImagesRepeat. On a hit the cached image comes back unchanged, so a differing
	/// size, compression or LoadImmediately in this call has no effect. On a miss the new image is
	/// stored under its name before being returned.
	/// </summary>
	public GameImage LoadImage( string TextureLookupName, int DesiredImageSize, CompressionType Compression, UnityEngine.TextureWrapMode WrapMode, bool LoadImmediately, bool ShouldLoadEvenOnServer )
	{
		if ( WrapMode == TextureWrapMode.Clamp )
		{
			if ( GameImage.GameImagesClamp.ContainsKey( TextureLookupName ) )
				return GameImage.GameImagesClamp[TextureLookupName];
		}
		else
		{
			if ( GameImage.GameImagesRepeat.ContainsKey( TextureLookupName ) )
				return GameImage.GameImagesRepeat[TextureLookupName];
		}


		GameImage image = new GameImage( TextureLookupName, false, Compression, WrapMode, ShouldLoadEvenOnServer, LoadImmediately );
		
		image.IsHighPriorityLoad = false;
		image.DesiredImageSize = DesiredImageSize;
		if ( WrapMode == TextureWrapMode.Clamp )
			GameImage.GameImagesClamp[TextureLookupName] = image;
		else
			GameImage.GameImagesRepeat[TextureLookupName] = image;
		return image;
	}

	/// <summary>
	/// Lookup only: returns null when the name is not cached for that wrap mode, and never creates
	/// an image.
	/// </summary>
	public GameImage GetGameImage( string TextureLookupName, UnityEngine.TextureWrapMode WrapMode )
	{
		if ( WrapMode == TextureWrapMode.Clamp )
		{
			if ( GameImage.GameImagesClamp.ContainsKey( TextureLookupName ) )
				return GameImage.GameImagesClamp[TextureLookupName];
		}
		else
		{
			if ( GameImage.GameImagesRepeat.ContainsKey( TextureLookupName ) )
				return GameImage.GameImagesRepeat[TextureLookupName];
		}
		return null;
	}

	/// <summary>
	/// Like the two-argument lookup, but on a hit with LoadImmediately set it calls QueueForLoading
	/// on the cached image; a stored null is returned as is, without queueing.
	/// </summary>
	public GameImage GetGameImage( string TextureLookupName, UnityEngine.TextureWrapMode WrapMode, bool LoadImmediately )
	{
		GameImage image;
		if ( WrapMode == TextureWrapMode.Clamp )
		{
			if ( GameImage.GameImagesClamp.ContainsKey( TextureLookupName ) )
			{
				image = GameImage.GameImagesClamp[TextureLookupName];
				if ( LoadImmediately && image != null )
					image.QueueForLoading();
				return image;
			}
		}
		else
		{
			if ( GameImage.GameImagesRepeat.ContainsKey( TextureLookupName ) )
			{
				image = GameImage.GameImagesRepeat[TextureLookupName];
				if ( LoadImmediately && image != null )
					image.QueueForLoading();
				return image;
			}
		}
		return null;
	}

	/// <summary>
	/// Same cache-first flow as LoadImage, except the GameImage constructor gets true as its second
	/// argument where LoadImage passes false. Both write to the same two dictionaries, so a name
	/// created by one is returned by the other unchanged.
	/// </summary>
	public GameImage LoadImageRaw( string TextureLookupName, int DesiredImageSize, bool LoadImmediately, CompressionType Compression, UnityEngine.TextureWrapMode WrapMode, bool ShouldLoadEvenOnServer )
	{
		if ( WrapMode == TextureWrapMode.Clamp )
		{
			if ( GameImage.GameImagesClamp.ContainsKey( TextureLookupName ) )
				return GameImage.GameImagesClamp[TextureLookupName];
		}
		else
		{
			if ( GameImage.GameImagesRepeat.ContainsKey( TextureLookupName ) )
				return GameImage.GameImagesRepeat[TextureLookupName];
		}

		
		GameImage image = new GameImage( TextureLookupName, true, Compression, WrapMode, ShouldLoadEvenOnServer, LoadImmediately );

		image.IsHighPriorityLoad = false;
		image.DesiredImageSize = DesiredImageSize;
		if ( WrapMode == TextureWrapMode.Clamp )
			GameImage.GameImagesClamp[TextureLookupName] = image;
		else
			GameImage.GameImagesRepeat[TextureLookupName] = image;
		return image;
	}

	public UnityEngine.GameObject[] soundObjs = new UnityEngine.GameObject[48];
	public bool TestMode = false;
	public string DebugText = "";

	public List<VersionData> OfficialUpdates = new List<VersionData>();
	public List<VersionData> BetaUpdates = new List<VersionData>();

	public Dictionary<string, RefPair<AudioClip, DateTime>> InstantSounds = new Dictionary<string, RefPair<AudioClip, DateTime>>();

	private float accumulatedCheckZoomTicks = 0f;
	private bool hasFinishedInitializingGUI = false;
	public bool IsMenuShowing = false;
	public bool ShowMenuRegardlessOfWindowState = false;
	private bool platformSupportsInGameResolutionChanges = false;
	private bool haveCalculated_platformSupportsInGameResolutionChanges = false;

	//Automatic updater stuff
	public int inProgressWWWCount = 0;
	private bool hasExternalBeenRun = false;
	public bool UpdaterNoShell = false;
	public string UpdateCacheFolder = "";
	public string UpdaterFile = "";
	public string UpdaterArguments = "";
	public bool HasCanceledUpdate = false;
	public List<VersionData> UpdatesToDownload = new List<VersionData>();
	public List<VersionData> DownloadedUpdates = new List<VersionData>();
	public WWW UpdateWWW = null;

	public bool CanDoFullInputCheck = true;
	/// <summary>
	/// These three arrays are sized by (int)KeyBind.Length, so any KeyBind value cast to int below
	/// that length is a valid index.
	/// </summary>
	public InputSource[] ActiveKeyBinds = new InputSource[(int)KeyBind.Length];
	public InputSource[] KeyBindsActiveLastStep = new InputSource[(int)KeyBind.Length];
	public InputSource[] DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress = new InputSource[(int)KeyBind.Length];
	public List<KeyBind> KeyBindsActivatedByGUIAliasLastFrame = new List<KeyBind>();
	public bool[] ActiveKeyboardKeyCodes = new bool[410];
	private ZenmevelPoint lastMiddleDragPoint = ZenmevelPoint.Create( -9999, -9999 );
	private KeyBind lastButtonDownFirstBind = KeyBind.None;
	private DateTime lastButtonDownFirstTime = DateTime.Now;
	private KeyBind nextToLastButtonDownFirstBind = KeyBind.None;
	private DateTime nextToLastButtonDownFirstTime = DateTime.Now;
	public FourDirection MouseMovementCurrentDirection = FourDirection.North;
	public bool HadButtonMouseOver = false;
	public int PlanetPriorityLevel = -1;
	public bool IsFindByShipShipType = false;

	public float[] zoomTable = null;
	public int lastZoomTableIncrements = -1;

	private float targetZoom = 0f;
	private float targetZoomSpeed = 0f;
	private bool isTargetZooming = false;
	private bool isCenterZooming = false;
	private float zoom = 1f;

	public List<string> ServerReceivingDataLog = new List<string>();
	public System.Text.StringBuilder ClientReceivingDataLog = new System.Text.StringBuilder();
	public System.Text.StringBuilder ClientServerReceivingDataLog = new System.Text.StringBuilder();
	public System.Text.StringBuilder ClientMessagesSentToServer = new System.Text.StringBuilder();

	public MultiStageProcessType CurrentMultiStageProcess = MultiStageProcessType.None;
	public int CurrentMultiStageProcessStep = -1;
	public string CurrentMultiStageProcessMessage = "";
	//not necessarily accurate except when in the GUI
	public MultiStageProcessType LastGUIMultiStageProcess = MultiStageProcessType.None;
	public int LastGUIMultiStageProcessStep = -1;

	public bool IsApplicationExiting = false;

	public bool IsSteamVersion = false;
	public bool IsTrialModeBaseGame = false;
	public bool IsDeveloperMode = false;
	public bool IsTestingMultiplayerSerializationEvenInSinglePlayer = false;
	public bool IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing = true;
	public QueuedAbilityUse IsInAbilityDeserializationOrProcessing = null;
	public int NumberOfQueuedAbilityUsesProcessedThisStep = 0;

	public int NumberOfDebuggingStepsRemaining = -1;
	public float DebuggingStepGameDeltaTime = 0.0167f;
	/* -1:reality mode, just play the game as it happens
	 * 1+:simulate exactly this blocky of time (total seconds, roughly the number that will be run through)
	 * 0:run as quickly as possible through simulation, use absolute minimum of time consistently each step
	*/

} //Game
