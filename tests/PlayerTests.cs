using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

/// <summary>
/// Runs the game as player/ does: the main camera with MainCameraLogic, driven by the engine
/// stand-in's frame loop. The game starts once per test run; each script goes on from where the
/// last one left it.
/// </summary>
public static class Player
{
    private static bool started = false;
    /// <summary>
    /// What the screen showed after the first 300 frames.
    /// </summary>
    public static string FirstScreen;

    public static string Run( string Script )
    {
        if ( !started )
        {
            started = true;
            GameObject mainCamera = new GameObject( "Main Camera" );
            mainCamera.AddComponent<Camera>();
            mainCamera.AddComponent<MainCameraLogic>();
            FirstScreen = Run( "frames 300\nscreen" );
        }
        StringWriter output = new StringWriter();
        EngineLoop.Run( new StringReader( Script ), output );
        return output.ToString();
    }
}

public class PlayerTests
{
    [Fact]
    public void StartShowsTheMainMenu()
    {
        Player.Run( "frames 1" );
        string screen = Player.FirstScreen;
        Assert.Contains( "MainMen_btnStartNewGame", screen );
        Assert.Contains( "MainMen_btnSetting", screen );
        Assert.Contains( "MainMen_btnLoadSavegame", screen );
        Assert.Contains( "MainMen_btnAchievements", screen );
        Assert.Contains( "MainMen_btnQuit", screen );
        Assert.Contains( "Start_trial", screen );
    }
}
