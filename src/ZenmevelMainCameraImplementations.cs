/*
 * Per-frame driver that updates the mouse position, starts the camera logic and the game on first
 * use, and tracks the screen size. It then runs input, Steam and network checks before the
 * simulation step and the display update. Game time builds up across frames until at least 0.01
 * seconds has accumulated; until then, the simulation and display parts are skipped. Exceptions in
 * the resize, simulation and display sections are caught separately and passed to LogWritten, so a
 * failure in one section does not stop the others.
 */
using System;
using UnityEngine;

public static class ZenmevelMainCameraImplementations
{
	#region MainUpdateLogic
	public static void MainUpdateLogic()
	{
		ZenmevelMouseInput.Instance.UpdateMouseLocationFromUpdate();
		// Once the camera logic has recorded an error, the update stops right after refreshing the
		// mouse.
		if ( MainCameraLogic.Instance.HasHadError )
			return;
		if ( !MainCameraLogic.HasStarted )
			MainCameraLogic.Instance.Proxy_StartInternal();
		if ( Game.Instance == null ) return;
		Game.Instance.UpdateStreaming();
		if ( Game.Instance.MainCameraCamera.clearFlags != CameraClearFlags.SolidColor )
			Game.Instance.MainCameraCamera.clearFlags = CameraClearFlags.SolidColor;
		try
		{
			int width = Mathf.CeilToInt( MainCameraLogic.Instance.camera.pixelWidth );
			int height = Mathf.CeilToInt( MainCameraLogic.Instance.camera.pixelHeight );
			if ( Game.Instance.ActualWidth != width || Game.Instance.ActualHeight != height )
			{
				Game.Instance.ActualWidth = width;
				Game.Instance.ActualHeight = height;
				// The offsets centre a 1024x768 game area within the actual pixel size. A
				// 1920x1080 view gives (1920-1024)/2 = 448 and (1080-768)/2 = 156, and integer
				// division drops any odd half pixel.
				Game.Instance.GameUnitsOffsetX = ( Game.Instance.ActualWidth - 1024 ) / 2;
				Game.Instance.GameUnitsOffsetY = ( Game.Instance.ActualHeight - 768 ) / 2;
			}
			Game.Instance.SetOrthographicPerfect();
		}
		catch ( Exception e )
		{
			Log( "FixedUpdate: " + e.ToString(), e.StackTrace, LogType.Error, e );
		}
		// While a multi-stage process is running, it advances once per frame, and any music and
		// ambient track are paused with a 0.2 argument.
		if ( Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None )
		{
			Game.Instance.ContinueMultiStageProcess();
			if ( Game.Instance.currentMusic != null )
				Game.Instance.currentMusic.Pause( 0.2f );
			if ( Game.Instance.currentAmbientTrack != null )
				Game.Instance.currentAmbientTrack.Pause( 0.2f );
		}
		// The log callback is registered again on each of the first four frames.
		if ( Game.numberOfFrames < 4 )
		{
			Game.numberOfFrames++;
			MainCameraLogic.Instance.Proxy_RegisterLogCallback();
		}
		if ( !Game.Instance.HasStartedInit )
			Game.Instance.InitializeGame();


		// The remaining-item count is captured before the simulation step and the display update
		// run.
		int RemainingItems = Game.Instance.RemainingItems;
		// Delta time is reset only after a step that actually ran; after a skipped step, it keeps
		// accumulating. For example, frames of 0.004 s build up 0.004, 0.008 and 0.012, and only
		// the third passes the 0.01 threshold.
		if ( !Game.Instance.LastStepWasSkippedDueToGameDeltaTimeBeingTooSmall )
			Game.Instance.GameDeltaTime = 0;
		Game.Instance.GameDeltaTime += Time.deltaTime;
		if ( Game.Instance.GameDeltaTime < 0.01f )
			Game.Instance.LastStepWasSkippedDueToGameDeltaTimeBeingTooSmall = true;
		else
			Game.Instance.LastStepWasSkippedDueToGameDeltaTimeBeingTooSmall = false;

		//The OnGUI (well, anything that can get input) check limits the input check chain.
		if (Game.OnGUICallsSinceApplicationLastGotFocus > 20)
		{
			//If we can say that a good few OnGUI calls have happened since we regained focus
			//there must be no queued events from when we lost or regained it so we can
			//full input check.
			Game.Instance.CanDoFullInputCheck = true;
			Game.Instance.CheckInput();
		}
		else
		{
			Game.Instance.ClearAllInputDueToHavingRecentlyRegainedFocus();
		}

		if ( !Game.IsUILess )
		{
			Steamworks.PerCycleCheck();
			NetworkClientWrapper.Instance.CheckClient();
			NetworkServerWrapper.Instance.CheckServer();
			NetworkClientWrapper.Instance.DiscoveryStatusCheck();
		}
		// Skipped frames still ran the input and network checks above, but they stop here.
		if ( Game.Instance.LastStepWasSkippedDueToGameDeltaTimeBeingTooSmall )
			return;

		bool isDebuggingRunning = true;
		// NumberOfDebuggingStepsRemaining controls stepping: 0 halts the simulation, and a
		// positive count runs one step per frame using the debugging delta. A negative value runs
		// normally.
		if ( Game.Instance.NumberOfDebuggingStepsRemaining == 0 )
			isDebuggingRunning = false;
		if ( Game.Instance.NumberOfDebuggingStepsRemaining > 0 )
		{
			Game.Instance.NumberOfDebuggingStepsRemaining--;
			Game.Instance.GameDeltaTime = Game.Instance.DebuggingStepGameDeltaTime;
		}

		Game.Instance.UpdateNonFixedAnimations();
		Game.Instance.DoNetworkHandling();

		Steamworks.PerCycleCheck();
		Game.Instance.PingHandling();

		// The repaint delta gets the uncapped time; the simulation delta is capped at 0.5 seconds
		// only afterwards.
		ZenmevelGUIManager.Instance.DeltaTimeSinceLastRepaint += Game.Instance.GameDeltaTime;
		if ( Game.Instance.GameDeltaTime > 0.5f )
			Game.Instance.GameDeltaTime = 0.5f;
		try
		{
			if ( isDebuggingRunning )
			{
				if ( Game.Instance.RunStatus != RunStatus.GameStart )
				{
					// A heartbeat goes out every 3 seconds of game time outside GameStart. A
					// client sends it to the server; any other process mode sends it globally.
					Game.Instance.SecondsSinceThisHasSentHeartbeatMessage += Game.Instance.GameDeltaTime;
					if ( Game.Instance.SecondsSinceThisHasSentHeartbeatMessage >= 3f )
					{
						Game.Instance.SecondsSinceThisHasSentHeartbeatMessage = 0;
						if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient )
							NetworkClientWrapper.Instance.SendMessageToServer( NetworkMessageType.S_Heartbeat, "" );
						else
							NetworkServerWrapper.Instance.SendGlobalMessage( true, NetworkMessageType.C_Heartbeat, "" );
					}
				}
				{
					Boolean isRunning;
					// A simulation step runs only when the status is Running or Paused, the world
					// reports loaded, and FreezeGameLoop is off. A pending pause is applied after
					// the step.
					if ( Game.Instance.RunStatus == RunStatus.Running || Game.Instance.RunStatus == RunStatus.Paused )
						isRunning = World.Instance.GetIsLoaded();
					else
						isRunning = false;
					if ( isRunning )
					{
						if ( !Game.Instance.FreezeGameLoop )
							Game.Instance.ProcessSimStep();
					}
					else
					{
					}
					if ( Game.Instance.IsPausing )
					{
						Game.Instance.IsPausing = false;
						Game.Instance.SetRunStatus( RunStatus.Paused );
					}
				}
			}
		}
		catch ( Exception e )
		{
			Log( "FixedUpdate: " + e.ToString(), e.StackTrace, LogType.Error, e );
		}

		try
		{
			// Loading mode lasts while LoadingItems is set or more than 100 items remain. During
			// it, LoadingItems keeps the largest remaining count seen and drops to 0 once none
			// remain. UpdateDisplay receives false in loading mode and true otherwise.
			if ( Game.Instance.LoadingItems > 0 || RemainingItems > 100 )
			{
				if ( Game.Instance.LoadingItems < RemainingItems )
					Game.Instance.LoadingItems = RemainingItems;
				if ( RemainingItems == 0 )
					Game.Instance.LoadingItems = 0;
				Game.Instance.UpdateDisplay( false );
			}
			else
			{
				Game.Instance.LoadingItems = 0;
				Game.Instance.UpdateDisplay( true );
			}

		}
		catch ( Exception e )
		{
			Log( "Update: " + e.ToString(), e.StackTrace, LogType.Error, e );
		}
	}
	static void Log( string LogString, string StackTrace, LogType Type, Exception Cause )
	{
		MainCameraLogic.Instance.LogWritten( LogString, StackTrace, Type, Cause );
	}
	#endregion
}
