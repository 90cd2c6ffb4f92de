using System;

/// <summary>
/// The game's debug log. Every entry goes to the engine's log as a plain message (which the game's
/// own log callback leaves alone); a Displayed entry is also added to the in-game message log.
/// </summary>
public static class ZenmevelDebugging
{
    public static void ZenmevelDebugLog( string Message, Verbosity Verbosity = Verbosity.Displayed )
    {
        UnityEngine.Debug.Log( Message );
        if ( Verbosity == Verbosity.Displayed )
            ZenmevelGUIManager.Instance.AddLocalMessage( Message, ColorMath.LightRed );
    }

    public static void ZenmevelDebugLog( Exception e )
    {
        ZenmevelDebugLog( e.ToString(), Verbosity.Displayed );
    }

    /// <summary>
    /// Logs the whole Message, but shows only its first line in the message log (for exceptions and
    /// other texts with details on the lines after).
    /// </summary>
    public static void ZenmevelDebugLogSingleLine( string Message, Verbosity Verbosity )
    {
        UnityEngine.Debug.Log( Message );
        if ( Verbosity == Verbosity.Displayed )
        {
            int lineEnd = Message.IndexOfAny( new char[] { '\r', '\n' } );
            ZenmevelGUIManager.Instance.AddLocalMessage( lineEnd < 0 ? Message : Message.Substring( 0, lineEnd ), ColorMath.LightRed );
        }
    }

    /// <summary>A check in the code found a state that should not happen; it is logged and shown.</summary>
    public static void ProcessAssertionFailure( string Message )
    {
        ZenmevelDebugLog( Message, Verbosity.Displayed );
    }

    /// <summary>A note meant for the developer: shown in developer mode, only logged otherwise.</summary>
    public static void TellTheDeveloper( string Message )
    {
        ZenmevelDebugLog( Message, Game.Instance.IsDeveloperMode ? Verbosity.Displayed : Verbosity.Silent );
    }
}
