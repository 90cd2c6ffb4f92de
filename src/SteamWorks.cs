/*
 * Static wrapper around the native Steam interface library that gates every call on IsRunning,
 * which only Initialize sets true and Shutdown clears. Each wrapper catches exceptions from its
 * native call and falls back to a no-op or false. Achievement and leaderboard writes are also
 * skipped in effective trial mode. PerCycleCheck is the polling loop: it pumps native callbacks,
 * refreshes IsOverlayActive and starts a stats request through GetCurrentStats. Once stats are
 * valid, it syncs achievements between the platform and the local all-time statistics, with
 * IsGettingStats and HasLoadedStats carrying the request across calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using UnityEngine;

internal class Steamworks
{
    public const string SteamInterfaceLibrary = "BionicST";
    public const string GameScoreboard = "Bionic Dues Top Scores";

    public static bool IsRunning = false;
    public static string PersonaName = "";

    /// <summary>
    /// True from a stats request until PerCycleCheck sees valid stats, or until the request throws.
    /// </summary>
    private static bool IsGettingStats = false;
    /// <summary>
    /// Once true, stats are not requested again, and GetAchievement is allowed to query.
    /// </summary>
    public static bool HasLoadedStats = false;
    public static bool IsOverlayActive = false;

    public static DateTime LastChecked = DateTime.Now;

    /// <summary>
    /// The same running and trial-mode test that the achievement and leaderboard wrappers apply
    /// inline.
    /// </summary>
    public static bool IsRunningAchievements
    {
        get
        {
            if (Steamworks.IsRunning && !Game.Instance.IsTrialModeEffective)
                return true;
            return false;
        }
    }

    /// <summary>
    /// Starts the native interface and, when a local profile exists, submits its TopScore to the
    /// leaderboard. If InitSteam throws, IsRunning keeps its earlier value.
    /// </summary>
    public static void Initialize()
    {
        ZenmevelDebugging.ZenmevelDebugLogSingleLine("Steamworks Init", Verbosity.Silent);
        try
        {
            Steamworks.IsRunning = Steamworks.InitSteam() == 1;
            if (Game.Instance.CurrentLocalPlayerProfile != null)
                Steamworks.LogScoreToLeaderboard(Steamworks.GameScoreboard, Game.Instance.CurrentLocalPlayerProfile.TopScore);
        }
        catch (Exception ex)
        {
            // A missing native library on any platform but the Linux player returns at once,
            // without logging even the IsRunning line; other exceptions, and every exception on
            // Linux, are logged.
            if (Configuration.GetApplicationPlatform() != RuntimePlatform.LinuxPlayer && ex is DllNotFoundException)
                return;
            ZenmevelDebugging.ZenmevelDebugLog(ex.ToString(), Verbosity.Silent);
        }
        ZenmevelDebugging.ZenmevelDebugLogSingleLine("Steamworks IsRunning: " + (object)Steamworks.IsRunning, Verbosity.Silent);
    }

	[DllImport("BionicST", CallingConvention = CallingConvention.Cdecl, EntryPoint="InitSteam")]
	[SuppressUnmanagedCodeSecurity]
	private static extern int InitSteam();
    
    
	[DllImport("BionicST", CallingConvention = CallingConvention.Cdecl, EntryPoint="GetIsSubscribedApp")]
	[SuppressUnmanagedCodeSecurity]
	private static extern void InitData();
	
  /// <summary>
  /// Returns an empty string on success, or a failure message. When IsSteamVersion is false, every
  /// failure also returns an empty string. The subscription check is skipped in effective trial
  /// mode. On success, PersonaName is filled and a login message is shown.
  /// </summary>
  public static string RunningCheck() {
    if ( !Steamworks.IsRunning )
            return Game.Instance.IsSteamVersion ? "InitSteam Failed!" : "";
    
        if ( !Game.Instance.IsTrialModeEffective ) {
            if (Steamworks.GetIsSubscribedApp() != 1 ) {
                ZenmevelDebugging.ZenmevelDebugLog("IsSubscribedApp Failed", Verbosity.Silent);
                return Game.Instance.IsSteamVersion ? "IsSubscribedApp Failed" : "";
            }
        }
		if( Steamworks.IsRunning ) {
			Steamworks.PersonaName = GetSteamPersona();
		}
        try {
            // A throw here returns the InitData failure message, and the login message is not
            // shown.
            Steamworks.InitData();
        } catch ( Exception theEx ) {
            ZenmevelDebugging.ZenmevelDebugLog(theEx);
            return Game.Instance.IsSteamVersion ? "InitData Failed" : "";
        }
        
        ZenmevelGUIManager.Instance.AddLocalMessage( "Steam User logged in: " + PersonaName, ColorMath.White  );
        return "";
    }

    [DllImport("BionicST", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetIsSubscribedApp")]
    [SuppressUnmanagedCodeSecurity]
    private static extern int GetIsSubscribedApp();

    [DllImport("BionicST", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetSteamPersona")]
    [SuppressUnmanagedCodeSecurity]
    private static extern IntPtr GetSteamPersonaInternal();

    /// <summary>
    /// Converts the native pointer as an ANSI string; on an exception it returns an empty string,
    /// logging only on the Linux player.
    /// </summary>
    private static string GetSteamPersona()
    {
        IntPtr stringPointer = GetSteamPersonaInternal();
        try
        {
            return Marshal.PtrToStringAnsi(stringPointer);
        }
        catch ( Exception ex )
        {
            if (Configuration.GetApplicationPlatform() == RuntimePlatform.LinuxPlayer)
                ZenmevelDebugging.ZenmevelDebugLogSingleLine(ex.ToString(), Verbosity.Displayed);
            return "";
        }
    }
    
    [DllImport("BionicST", CallingConvention = CallingConvention.Cdecl, EntryPoint = "ShutdownSteam")]
    [SuppressUnmanagedCodeSecurity]
    private static extern void ShutdownSteam();

    /// <summary>
    /// IsRunning is cleared before the native call, so every wrapper is a no-op afterward even if
    /// ShutdownSteam throws, and a second Shutdown returns at once.
    /// </summary>
    public static void Shutdown()
    {
        if (!Steamworks.IsRunning)
            return;
        Steamworks.IsRunning = false;
        try
        {
            Steamworks.ShutdownSteam();
        }
        catch (Exception)
        {
        }
    }

	[DllImport("BionicST", CallingConvention = CallingConvention.Cdecl, EntryPoint="RunCallbacks")]
	[SuppressUnmanagedCodeSecurity]
	private static extern void RunCallbacks();
    
    [DllImport("BionicST", CallingConvention = CallingConvention.Cdecl, EntryPoint="RequestCurrentStats")]
    [SuppressUnmanagedCodeSecurity]
	private static extern void RequestCurrentStats();

    /// <summary>
    /// Allows one request at a time and none after stats have loaded; if the native request throws,
    /// the flag is reset so a later call retries.
    /// </summary>
    public static void GetCurrentStats()
    {
        if (!Steamworks.IsRunning || Steamworks.IsGettingStats || Steamworks.HasLoadedStats)
            return;
        Steamworks.IsGettingStats = true;
        try
        {
            Steamworks.RequestCurrentStats();
        }
        catch (Exception)
        {
            Steamworks.IsGettingStats = false;
        }
    }

    [DllImport("BionicST", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetHasValidStats")]
    [SuppressUnmanagedCodeSecurity]
	private static extern int GetHasValidStatsInternal();

    public static bool GetHasValidStats()
    {
        if ( !Steamworks.IsRunning )
            return false;
        try
        {
            return Steamworks.GetHasValidStatsInternal() == 1;
        }
        catch ( Exception )
        {
            return false;
        }
    }

    [DllImport("BionicST", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetAchievement")]
    [SuppressUnmanagedCodeSecurity]
	private static extern void SetAchievementInternal( string AchievementName );

    public static void SetAchievement( string AchievementName )
    {
        if (!Steamworks.IsRunning || Game.Instance.IsTrialModeEffective)
            return;
        try
        {
            Steamworks.SetAchievementInternal(AchievementName);
        }
        catch (Exception)
        {
        }
    }

    [DllImport("BionicST", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FinishSetAchievements")]
    [SuppressUnmanagedCodeSecurity]
    private static extern void FinishSetAchievementsInternal();

    public static void FinishSetAchievements()
    {
        if (!Steamworks.IsRunning || Game.Instance.IsTrialModeEffective)
            return;
        try
        {
            Steamworks.FinishSetAchievementsInternal();
        }
        catch (Exception)
        {
        }
    }

    [DllImport("BionicST", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetAchievement")]
    [SuppressUnmanagedCodeSecurity]
    private static extern int GetAchievementInternal( string AchievementName );

    /// <summary>
    /// Requires HasLoadedStats, so before stats arrive it reports every achievement as not earned.
    /// </summary>
    public static bool GetAchievement(string AchievementName)
    {
        if (!Steamworks.IsRunning || !Steamworks.HasLoadedStats || Game.Instance.IsTrialModeEffective)
            return false;
        try
        {
            return Steamworks.GetAchievementInternal(AchievementName) == 1;
        }
        catch (Exception)
        {
            return false;
        }
    }

    [DllImport("BionicST", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetIsOverlayActive")]
    [SuppressUnmanagedCodeSecurity]
    private static extern int GetIsOverlayActiveInternal();

    public static bool GetIsOverlayActive()
    {
        if ( !Steamworks.IsRunning )
            return false;
        try
        {
            return Steamworks.GetIsOverlayActiveInternal() == 1;
        }
        catch ( Exception )
        {
            return false;
        }
    }
    
    [DllImport("BionicST", CallingConvention = CallingConvention.Cdecl, EntryPoint = "LogScoreToLeaderboard")]
    [SuppressUnmanagedCodeSecurity]
    private static extern void LogScoreToLeaderboardInternal( string Scoreboard, int Score );

    public static void LogScoreToLeaderboard( string Scoreboard, int Score )
    {
        if (!Steamworks.IsRunning || Game.Instance.IsTrialModeEffective)
            return;
        try
        {
            Steamworks.LogScoreToLeaderboardInternal(Scoreboard, Score);
        }
        catch ( Exception ex )
        {
            if (Configuration.GetApplicationPlatform() == RuntimePlatform.LinuxPlayer)
                ZenmevelDebugging.ZenmevelDebugLogSingleLine(ex.ToString(), Verbosity.Displayed);
        }
    }

    /// <summary>
    /// Returns until 500 ms have passed since LastChecked and until the game and its settings
    /// exist. Callbacks and overlay state refresh on each pass that gets that far. Stats work
    /// happens only while the main menu is drawn and the loading window is not.
    /// </summary>
    public static void PerCycleCheck()
    {
        if (!Steamworks.IsRunning || (DateTime.Now - Steamworks.LastChecked).TotalMilliseconds < 500.0)
            return;
        if (Game.Instance == null || Game.Instance.GameSettings == null )
            return;
        Steamworks.RunCallbacks();
        Steamworks.IsOverlayActive = Steamworks.GetIsOverlayActive();
        if (!MainMenu.Instance.ShouldBeDrawnNextGUIFrame || LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame)
            return;
        if (Steamworks.IsGettingStats)
        {
            if (!Steamworks.GetHasValidStats())
                return;
            // HasLoadedStats is set before the loop because GetAchievement returns false until it
            // is.
            Steamworks.HasLoadedStats = true;
            Steamworks.IsGettingStats = false;
            // The platform-side set is rebuilt from scratch, and achievements recorded locally but
            // missing on the platform are pushed with SetAchievement.
            Game.Instance.GameSettings.CompletedAchievementsSteam.Clear();
            bool flag = false;
            string AchievementName = "";
            foreach (Achievement achievement in Achievement.Achievements.Values)
            {
                AchievementName = achievement.Type.ToString();
                if (achievement.IsToBeDisplayed && achievement.IsValid)
                {
                    if (Steamworks.GetAchievement(AchievementName))
                        Game.Instance.GameSettings.CompletedAchievementsSteam[achievement.Type] = true;
                    else if (Game.Instance.GameSettings.AllTimeStatistics != null && Game.Instance.GameSettings.AllTimeStatistics.Achievements != null && Game.Instance.GameSettings.AllTimeStatistics.Achievements.ContainsKey(achievement.Type))
                    {
                        Steamworks.SetAchievement(AchievementName);
                        flag = true;
                    }
                }
            }
            // FinishSetAchievements runs once per sync, and only if the loop set at least one
            // achievement.
            if (!flag)
                return;
            Steamworks.FinishSetAchievements();
        }
        else
        {
            // With no request pending, a new one starts unless stats have already loaded.
            if (Steamworks.HasLoadedStats)
                return;
            Steamworks.GetCurrentStats();
        }
    }
}
