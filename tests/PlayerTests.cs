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

    public static string Run( string Script )
    {
        if ( !started )
        {
            started = true;
            GameObject mainCamera = new GameObject( "Main Camera" );
            mainCamera.AddComponent<Camera>();
            mainCamera.AddComponent<MainCameraLogic>();
            Run( "frames 300" );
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
        string screen = Player.Run( "frames 5\nscreen" );
        Assert.Contains( "MainMen_btnStartNewGame", screen );
        Assert.Contains( "MainMen_btnSetting", screen );
        Assert.Contains( "MainMen_btnLoadSavegame", screen );
        Assert.Contains( "MainMen_btnAchievements", screen );
        Assert.Contains( "MainMen_btnQuit", screen );
        Assert.Contains( "Start_trial", screen );
    }
}
