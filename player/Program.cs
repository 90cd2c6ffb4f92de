using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: does the engine's part and no more. It creates the main camera with its
/// MainCameraLogic and runs the engine's frame loop on the input script (a file named on the
/// command line, or standard input).
/// </summary>
public static class Program
{
    public static int Main( string[] args )
    {
        GameObject mainCamera = new GameObject( "Main Camera" );
        mainCamera.AddComponent<Camera>();
        mainCamera.AddComponent<MainCameraLogic>();
        using ( TextReader script = args.Length > 0 ? new StreamReader( args[0] ) : Console.In )
            EngineLoop.Run( script, Console.Out );
        return 0;
    }
}
