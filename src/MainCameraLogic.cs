/*
 * Runs the game's startup, error logging, GUI drawing and per-frame rendering from the main camera
 * object. Start and OnEnable hook the engine's log callback, and StartInternal, reached through
 * Proxy_StartInternal, does the one-time setup before loading critical data. Engine messages go
 * from LogWrittenFromUnity to LogWritten, which writes errors and warnings of faults to the debug
 * log and error files. Update, ActuallyRender, OnPostRender and OnApplicationFocus share static
 * counters on Game to detect lost focus: several Updates without a PostRender mark the application
 * unfocused, and a PostRender marks it focused again. OnGUI draws only after StartInternal has run
 * and while no error is flagged.
 */
using UnityEngine;

public class MainCameraLogic : MonoBehaviour
{
    /// <summary>
    /// Every engine log string seen in this run; outside the Windows and OSX editors a string
    /// already in the list is not logged again.
    /// </summary>
    private readonly System.Collections.Generic.List<string> errorMessagesReceivedFromUnityDuringThisExecution = new System.Collections.Generic.List<string>();

    /// <summary>
    /// Set by StartInternal and checked by OnGUI, OnPostRender and ActuallyRender, so none of them
    /// do work before setup; it also makes StartInternal run at most once.
    /// </summary>
    public static bool HasStarted = false;
    public static MainCameraLogic Instance = null;

    public GUIStyle StyleLightNormal;
    public GUIStyle StyleLightNormalNowrap;
    public GUIStyle StyleLightSmall;
    public GUIStyle StyleBlackSemiSmall;
    public GUIStyle StyleBlackSmall;
    public GUIStyle StyleBlackTiny;
    public GUIStyle StyleBlackSemiTiny;
    public GUIStyle StyleChatText;
    public GUISkin CurrentSkin;
    /// <summary>
    /// When true, StartInternal and OnGUI return at once.
    /// </summary>
    public bool HasHadError = false;

    // Use this for initialization
    void Start()
    {
        // Instance is set here and again in StartInternal, so it is available from either entry
        // point.
        Instance = this;
        RegisterLogCallback();
        // Keeps the game updating while unfocused, and gives asynchronous background loading high
        // priority.
        Application.runInBackground = true;
        Application.backgroundLoadingPriority = ThreadPriority.High;
    }
    void OnEnable()
    {
        // Unity calls OnEnable before Start, so Steamworks is initialized before the log hook in
        // Start and before any setup.
        Steamworks.Initialize();
        RegisterLogCallback();
    }
    void RegisterLogCallback()
    {
        Application.RegisterLogCallback(LogWrittenFromUnity);
    }
    /// <summary>
    /// Public wrappers that let other code call the private RegisterLogCallback and StartInternal.
    /// </summary>
    public void Proxy_RegisterLogCallback()
    {
        RegisterLogCallback();
    }
    public void Proxy_StartInternal()
    {
        StartInternal();
    }
    void StartInternal()
    {
        // Returns early on a second call or after an error, so the setup below runs only once.
        if (HasStarted || HasHadError)
            return;

        // Writes the graphics, processor and memory details of this machine to the log once at
        // startup.
        Debug.Log("graphicsShaderLevel:" + SystemInfo.graphicsShaderLevel +
                 "\ngraphicsDeviceID:" + SystemInfo.graphicsDeviceID +
                 "\ngraphicsDeviceName:" + SystemInfo.graphicsDeviceName +
                 "\ngraphicsDeviceVendor:" + SystemInfo.graphicsDeviceVendor +
                 "\ngraphicsDeviceVendorID:" + SystemInfo.graphicsDeviceVendorID +
                 "\ngraphicsDeviceVersion:" + SystemInfo.graphicsDeviceVersion +
                 "\ngraphicsMemorySize:" + SystemInfo.graphicsMemorySize +
                 "\ngraphicsPixelFillrate:" + SystemInfo.graphicsPixelFillrate +
                 "\noperatingSystem:" + SystemInfo.operatingSystem +
                 "\nprocessorCount:" + SystemInfo.processorCount +
                 "\nprocessorType:" + SystemInfo.processorType +
                 "\nsupportsImageEffects:" + SystemInfo.supportsImageEffects +
                 "\nsupportsRenderTextures:" + SystemInfo.supportsRenderTextures +
                 "\nsupportsShadows:" + SystemInfo.supportsShadows +
                 "\nsupportsVertexPrograms:" + SystemInfo.supportsVertexPrograms +
                 "\nsystemMemorySize:" + SystemInfo.systemMemorySize
            );
        Instance = this;
        // Set before the try, so even if setup throws, StartInternal will not repeat and OnGUI
        // starts drawing.
        HasStarted = true;
        try
        {
            Game.Instance.DoFirstFixedUpdateInitialization();
            // Each list gets the two sizes from its field name, each followed by its half:
            // sn64x128 gets 64, 32, 128, 64.
            Game.Instance.sn2x2 = new SpriteObjectList(2, 1, 2, 1);
            Game.Instance.sn4x4 = new SpriteObjectList(4, 2, 4, 2);
            Game.Instance.sn4x128 = new SpriteObjectList(4, 2, 128, 64);
            Game.Instance.sn8x8 = new SpriteObjectList(8, 4, 8, 4);
            Game.Instance.sn16x16 = new SpriteObjectList(16, 8, 16, 8);
            Game.Instance.sn16x32 = new SpriteObjectList(16, 8, 32, 16);
            Game.Instance.sn32x32 = new SpriteObjectList(32, 16, 32, 16);
            Game.Instance.sn32x64 = new SpriteObjectList(32, 16, 64, 32);
            Game.Instance.sn32x128 = new SpriteObjectList(32, 16, 128, 64);
            Game.Instance.sn48x48 = new SpriteObjectList(48, 24, 48, 24);
            Game.Instance.sn64x8 = new SpriteObjectList(64, 32, 8, 4);
            Game.Instance.sn64x32 = new SpriteObjectList(64, 32, 32, 16);
            Game.Instance.sn64x64 = new SpriteObjectList(64, 32, 64, 32);
            Game.Instance.sn64x128 = new SpriteObjectList(64, 32, 128, 64);
            Game.Instance.sn64x256 = new SpriteObjectList(64, 32, 256, 128);
            Game.Instance.sn64x512 = new SpriteObjectList(64, 32, 512, 256);
            Game.Instance.sn96x96 = new SpriteObjectList(96, 48, 96, 48);
            Game.Instance.sn128x4 = new SpriteObjectList(128, 64, 4, 2);
            Game.Instance.sn128x128 = new SpriteObjectList(128, 64, 128, 64);
            Game.Instance.sn128x64 = new SpriteObjectList(128, 64, 64, 32);
            Game.Instance.sn128x72 = new SpriteObjectList(128, 64, 72, 36);
            Game.Instance.sn128x16 = new SpriteObjectList(128, 64, 16, 8);
            Game.Instance.sn128x32 = new SpriteObjectList(128, 64, 32, 16);
            Game.Instance.sn128x256 = new SpriteObjectList(128, 64, 256, 128);
            Game.Instance.sn128x512 = new SpriteObjectList(128, 64, 512, 256);
            Game.Instance.sn256x256 = new SpriteObjectList(256, 128, 256, 128);
            Game.Instance.sn256x128 = new SpriteObjectList(256, 128, 128, 64);
            Game.Instance.sn256x64 = new SpriteObjectList(256, 128, 64, 32);
            Game.Instance.sn256x32 = new SpriteObjectList(256, 128, 32, 16);
            Game.Instance.sn256x512 = new SpriteObjectList(256, 128, 512, 256);
            Game.Instance.sn256x1024 = new SpriteObjectList(256, 128, 1024, 512);
            Game.Instance.sn512x512 = new SpriteObjectList(512, 256, 512, 256);
            Game.Instance.sn512x256 = new SpriteObjectList(512, 256, 256, 128);
            Game.Instance.sn512x128 = new SpriteObjectList(512, 256, 128, 64);
            Game.Instance.sn512x16 = new SpriteObjectList(512, 256, 16, 8);
            Game.Instance.sn512x32 = new SpriteObjectList(512, 256, 32, 16);
            Game.Instance.sn512x64 = new SpriteObjectList(512, 256, 64, 32);
            Game.Instance.sn512x1024 = new SpriteObjectList(512, 256, 1024, 512);
            Game.Instance.sn1024x1024 = new SpriteObjectList(1024, 512, 1024, 512);
            Game.Instance.sn1024x512 = new SpriteObjectList(1024, 512, 512, 256);
            Game.Instance.sn664x1024 = new SpriteObjectList(664, 332, 1024, 512);
            Game.Instance.sn1024x256 = new SpriteObjectList(1024, 512, 256, 128);
            Game.Instance.sn1024x64 = new SpriteObjectList(1024, 512, 64, 32);
            Game.Instance.sn1284x1284 = new SpriteObjectList(1284, 642, 1284, 642);
            Game.Instance.sn1536x1536 = new SpriteObjectList(1536, 768, 1536, 768);
            Game.Instance.sn1920x1080 = new SpriteObjectList(1920, 960, 1080, 540);
            Game.Instance.sn1920x1280 = new SpriteObjectList(1920, 960, 1280, 640);
            Game.Instance.sn1280x1280 = new SpriteObjectList(1280, 640, 1280, 640);
            Game.Instance.sn2048x2048 = new SpriteObjectList(2048, 1024, 2048, 1024);
            Game.Instance.sn768x512 = new SpriteObjectList(768, 384, 512, 256);
            Game.Instance.sn768x384 = new SpriteObjectList(768, 384, 384, 192);
            Game.Instance.sn768x768 = new SpriteObjectList(768, 384, 768, 384);
            Game.Instance.sn512x768 = new SpriteObjectList(512, 256, 768, 384);
            Game.Instance.sn256x768 = new SpriteObjectList(256, 128, 768, 384);
            Game.Instance.sn768x256 = new SpriteObjectList(768, 384, 256, 128);
            Game.Instance.sn384x128 = new SpriteObjectList(384, 192, 128, 64);
            Game.Instance.sn384x384 = new SpriteObjectList(384, 192, 384, 192);
            Game.Instance.sn768x180 = new SpriteObjectList(768, 384, 180, 90);
            Game.Instance.sn4096x2400 = new SpriteObjectList(4096, 2048, 2400, 1200);
            Game.Instance.sn768x1280 = new SpriteObjectList(768, 384, 1280, 640);
            Game.Instance.sn768x128 = new SpriteObjectList(768, 384, 128, 64);
            Game.Instance.sn128x768 = new SpriteObjectList(128, 64, 768, 384);
            Game.Instance.sn640x640 = new SpriteObjectList(640, 320, 640, 320);

            //find the shaders
            Game.Instance.ssNormal = Shader.Find("Sprite Shader Main");
            // Shader.Find returns null for a name it cannot find, so a missing shader leaves that
            // field null instead of throwing here.
            Game.Instance.ssAdditive = Shader.Find("Sprite Shader Additive");
            Game.Instance.ssPartialBlend = Shader.Find("Sprite Shader Partial Blend");
            Game.Instance.ssMultiplicative = Shader.Find("Sprite Shader Multiplicative");
            Game.Instance.ssInverseAdditive = Shader.Find("Sprite Shader Inverse Additive");
            Game.Instance.ssInverseAdditiveWithAlpha = Shader.Find("Sprite Shader Inverse Additive With Alpha");
            Game.Instance.ssInverseSubtractive = Shader.Find("Sprite Shader Inverse Subtractive");
            Game.Instance.ssExperimental = Shader.Find("Sprite Shader Experimental");
            Game.Instance.ssExperimentalCutoff = Shader.Find("Sprite Shader Experimental Cutoff");
            Game.Instance.ssHSV = Shader.Find("Sprite Shader HSV");
            Game.Instance.ssHSVAdditive = Shader.Find("Sprite Shader HSV Additive");

            // The object named "audio" becomes the music object, and each slot of soundObjs gets
            // its own clone of it, so the array length sets how many sound objects exist.
            Game.Instance.musicObj = GameObject.Find("audio");
            for (int i = 0; i < Game.Instance.soundObjs.Length; i++)
            {
                Game.Instance.soundObjs[i] = (GameObject)Object.Instantiate(Game.Instance.musicObj);
            }

            // The camera clears to solid black each frame instead of drawing a skybox.
            Game.Instance.MainCameraCamera = gameObject.camera;
            Game.Instance.MainCameraCamera.backgroundColor = Color.black;
            Game.Instance.MainCameraCamera.clearFlags = CameraClearFlags.SolidColor;
        }
        catch (System.Exception er)
        {
            // Passing the exception as Cause sends this to UnhandledErrors.txt, not the engine
            // error file.
            LogWritten("StartInternal: " + er.ToString(), er.StackTrace, LogType.Error, er);
        }

        // Outside the try, so critical data loads even if the setup above failed, and its own
        // exceptions are not caught here.
        Game.Instance.LoadFirstCriticalData();
    }

    /// <summary>
    /// In the editors every message is logged; in builds a repeated message is dropped, so an error
    /// raised each frame is written once. The string is added in both cases.
    /// </summary>
    public void LogWrittenFromUnity(string LogString, string StackTrace, LogType Type)
    {
        if (Configuration.GetApplicationPlatform() != RuntimePlatform.WindowsEditor && Configuration.GetApplicationPlatform() != RuntimePlatform.OSXEditor)
        {
            if (errorMessagesReceivedFromUnityDuringThisExecution.Contains(LogString))
                return;
        }
        errorMessagesReceivedFromUnityDuringThisExecution.Add(LogString);
        LogWritten(LogString, StackTrace, Type, null, true);
    }
    public void LogWritten(string LogString, string StackTrace, LogType Type, System.Exception Cause)
    {
        LogWritten(LogString, StackTrace, Type, Cause, false);
    }
    /// <summary>
    /// Plain logs and warnings are ignored; errors, asserts and exceptions fall to the default
    /// branch.
    /// </summary>
    public void LogWritten(string LogString, string StackTrace, LogType Type, System.Exception Cause, bool CameFromUnity)
    {
        switch (Type)
        {
            case LogType.Warning:
            case LogType.Log:
                break;
            default:
                //this has been breaking a lot, which randomly throws lock errors later...
                if (LogString.Contains("pthread_getschedparam"))
                {
                    if (!Game.HasHadPThreadError)
                    {
                        LogString = LogString + " (audioObjects: "
                            + Game.Instance.audioObjects.Count
                            + ", inProgressWWWs: "
                            + Game.Instance.inProgressWWWCount
                            + ", GC.GetTotalMemory: "
                            + System.GC.GetTotalMemory(false).ToString("#,##0")
                            + ", LoadedTextureWWWs: "
                            + GameImage.LoadedTextureWWWs.ToString("#,##0")
                            + " ["
                            + GameImage.LoadedTextureWWWErrors.ToString("#,##0")
                            + "]"
                            + ", LoadedMusicWWWs: "
                            + GameMusic.LoadedMusicWWWs.ToString("#,##0")
                            + " ["
                            + GameMusic.LoadedMusicWWWErrors.ToString("#,##0")
                            + "]"
                            + ", LoadedAmbientWWWs: "
                            + GameAmbientTrack.LoadedAmbientWWWs.ToString("#,##0")
                            + " ["
                            + GameAmbientTrack.LoadedAmbientWWWErrors.ToString("#,##0")
                            + "]"
                            + ", LoadedWebServiceWWWs: "
                            + ZenmevelWebServices.LoadedWebServiceWWWs.ToString("#,##0")
                            + " ["
                            + ZenmevelWebServices.LoadedWebServiceWWWErrors.ToString("#,##0")
                            + "]"
                            + ", LoadedUpdateWWWs: "
                            + Game.LoadedUpdateWWWs.ToString("#,##0")
                            + " ["
                            + Game.LoadedUpdateWWWErrors.ToString("#,##0")
                            + "])";
                        Game.HasHadPThreadError = true;
                        ZenmevelGUIManager.Instance.AddLocalMessage("Sound disabled by pthread_getschedparam error!  Advice: save your game and restart the program asap.", ColorMath.LightRed);
                    }
                    else
                        break;
                }

                // Each entry starts with a dashed separator, and a null message or stack trace is
                // written as empty text.
                string LogToWrite =  "-----------\r\n" + (LogString == null ? "" : LogString + "\r\n") + "Stack Trace: " + (StackTrace == null ? "" : StackTrace) + "\r\n";
                ZenmevelDebugging.ZenmevelDebugLog(LogToWrite, Verbosity.Silent);
                // Messages from the engine go to ErrorsReportedByEngine.txt; errors raised by the
                // game's own code go to UnhandledErrors.txt.
                if (CameFromUnity)
                    Configuration.WriteToErrorFile("ErrorsReportedByEngine.txt", "ErrorsReportedByEngine", LogToWrite);
                else
                {
                    // Only the first game error of the run, and only on a single-player or hosting
                    // process, tells all players through an empty C_NotifyOfServerHadFatalError
                    // message that the server had a fatal error.
                    if (!Game.Instance.HasLoggedUnhandledException)
                    {
                        Game.Instance.HasLoggedUnhandledException = true;
                        if (Game.Instance.ProcessMode == ProcessMode.SinglePlayerOrMultiplayerHost)
                        {
                            ZenmevelSerializationBuffer buffer = new ZenmevelSerializationBuffer();
                            World.Instance.ServerOnlySendToAllPlayers(NetworkMessageType.C_NotifyOfServerHadFatalError, buffer);
                        }
                    }
                    Configuration.WriteToErrorFile("UnhandledErrors.txt", "", LogToWrite);
                }
                break;
        }
    }
    /// <summary>
    /// Shared by AlertAndClose across calls: the first call only sets it, and each later call
    /// exits.
    /// </summary>
    static bool hasAlerted = false;
    static void AlertAndClose(string LogString, LogType Type)
    {
        if (hasAlerted)
        {
            ExitAndOpen();
        }
        else
            hasAlerted = true;
    }
    static void ExitAndOpen()
    {
        // Tries to open the error file with the system's default program; any failure is ignored
        // so the close below still happens.
        try
        {
            System.Diagnostics.Process.Start(Configuration.GetLocalApplicationDataFolder() + "UnhandledErrors.txt");
        }
        catch
        {
            //fine!
        }
        Game.Instance.ForceClose();
    }

    void OnGUI()
    {
        // While unfocused, input is cleared on each GUI call and nothing is drawn.
        if (!Game.ApplicationHasFocus)
        {
            Game.Instance.ClearAllInputDueToHavingRecentlyRegainedFocus();
            return;
        }

        // While the Steam overlay is open, input is cleared each call so clicks meant for the
        // overlay do not reach the game, though drawing goes on.
        if (Steamworks.IsOverlayActive)
            Game.Instance.ClearAllInputDueToHavingRecentlyRegainedFocus();

        GUI.depth = 1;

        if (!Game.ApplicationHasFocus)
            return;

        if (!HasStarted || HasHadError)
            return;

        Game.Instance.InitializeGUIIfNotInitialized();

        // Unity calls OnGUI several times per frame, once per event; Layout comes first and
        // Repaint last, which these flags mark.
        Game.IsFirstOnGUICallOfGUIFrame = Event.current.rawType == EventType.Layout;
        Game.IsLastOnGUICallBeforeActualRepaint = Event.current.rawType == EventType.Repaint;
        if (Game.IsLastOnGUICallBeforeActualRepaint)
            Game.Instance.SetLastGUIMultiStageProcess();

        // The mouse checks before and after DrawGUI run only after more than 20 OnGUI calls since
        // focus was regained, as OnApplicationFocus resets the counter to 0.
        if (Game.OnGUICallsSinceApplicationLastGotFocus > 20)
            Game.Instance.CheckMouseInputFromGUIBeforeDrawGUI();
        Screen.showCursor = true;

        try
        {
            // The GUI is drawn only once game settings and a language are loaded; an exception is
            // logged and drawing is tried again on the next call.
            if (Game.Instance.GameSettings != null && Language.Current != null)
            {
                ZenmevelGUIManager.Instance.EnsureSkinIsSet(this.CurrentSkin);

                ZenmevelGUIManager.Instance.DrawGUI();
                DelayedRenderer.RunInputForAll();
            }
        }
        catch (System.Exception e)
        {
            LogWritten("OnGUI: " + e.ToString(), e.StackTrace, LogType.Error, e);
        }

        if (Game.OnGUICallsSinceApplicationLastGotFocus > 20)
        {
            Game.Instance.CheckMouseInputFromGUIAfterDrawGUI();
        }

        // Outlines every enabled screen zone when the raw GUI debug display is on.
        if (ZenmevelRawGUIManager.Instance.DebugDisplayOn)
            ZenmevelRawGUIManager.Instance.DrawAllEnabledScreenZones(Game.Instance.renderer);

        // Capped at 10000 so the counter stays above 20 and cannot overflow during a long run.
        Game.OnGUICallsSinceApplicationLastGotFocus++;
        if (Game.OnGUICallsSinceApplicationLastGotFocus > 10000)
            Game.OnGUICallsSinceApplicationLastGotFocus = 10000;
    }

    /// <summary>
    /// Game logic runs before rendering, and the self-check runs last each frame.
    /// </summary>
    void Update()
    {
        ZenmevelMainCameraImplementations.MainUpdateLogic();
        ActuallyRender();
        Game.ProcessSelfChecking();
    }
    /// <summary>
    /// Unity calls this only after the camera has rendered, so reaching here proves the window is
    /// drawing: the Update counter drops to 0 and focus is marked true, with input cleared first if
    /// focus had been lost.
    /// </summary>
    void OnPostRender()
    {
        if (!HasStarted || Game.Instance == null)
        {
            Game.NumberSkippedCallsWhileApplicationDoesNotHaveFocus++;
            return;
        }

        if (!Game.ApplicationHasFocus)
            Game.Instance.ClearAllInputDueToHavingRecentlyRegainedFocus();
        Game.NumberUpdateCallsSinceLastPostRender = 0;
        Game.ApplicationHasFocus = true;
        DelayedRenderer.RenderAll(true);
        return;
    }
    /// <summary>
    /// Trace: each Update adds 1 to the counter and each PostRender resets it to 0. From 0, two
    /// Updates with no PostRender bring it to 2, and the third sees 2 &gt; 1 and marks the
    /// application unfocused. After that this returns at the first check until OnPostRender or
    /// OnApplicationFocus restores focus.
    /// </summary>
    void ActuallyRender()
    {
        if (!Game.ApplicationHasFocus)
        {
            Game.NumberSkippedCallsWhileApplicationDoesNotHaveFocus++;
            return;
        }
        if (!HasStarted || Game.Instance == null)
            return;

        if (Game.NumberUpdateCallsSinceLastPostRender > 1)
        {
            //hey, it's been a full frame and we haven't received a PostRender message
            Game.NumberSkippedCallsWhileApplicationDoesNotHaveFocus++;
            Game.ApplicationHasFocus = false;
            return;
        }
        Game.NumberUpdateCallsSinceLastPostRender++;

        // Slot 0 counts frames in the current clock second; when the second changes, every slot
        // shifts up one, the oldest drops off and slot 0 restarts at 0.
        if (Game.lastUpdateSecond != System.DateTime.Now.Second)
        {
            Game.lastUpdateSecond = System.DateTime.Now.Second;
            for (int i = Game.FramesPerSecond.Length - 1; i > 0; i--)
                Game.FramesPerSecond[i] = Game.FramesPerSecond[i - 1];
            Game.FramesPerSecond[0] = 0;
        }
        Game.FramesPerSecond[0]++;
        float total = 0, runSize = 0; int val = 0;
        // The average skips slot 0, which is still counting, and any empty slot: slots [12, 60, 0,
        // 58] give (60 + 58) / 2 = 59.
        for (int i = 1; i < Game.FramesPerSecond.Length; i++)
        {
            val = Game.FramesPerSecond[i];
            if (val == 0)
                continue;

            total += val;
            runSize += 1;
        }
        // With no finished second yet, the previous average is kept.
        if (runSize > 0)
            Game.AverageFramesPerSecond = total / runSize;

        // The mouse position is refreshed before rendering, and RenderAll gets false here and true
        // from OnPostRender.
        ZenmevelMouseInput.Instance.UpdateMouseLocationFromUpdate();
        DelayedRenderer.RenderAll(false);
    }
    void OnApplicationPause()
    {
    }
    void OnApplicationFocus()
    {
        // Whenever this is called, focus is set true, and resetting the counter pauses the mouse
        // checks in OnGUI for its next 20 calls.
        Game.ApplicationHasFocus = true;
        Game.OnGUICallsSinceApplicationLastGotFocus = 0;
        Game.Instance.ClearAllInputDueToHavingRecentlyRegainedFocus();
    }
    void OnApplicationQuit()
    {
    }
}
