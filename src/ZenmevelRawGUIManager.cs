using System.Collections.Generic;

/// <summary>
/// Screen zones that take raw GUI mouse events before the game world does (for odd scenarios such
/// as dragging over grid tiles), and listeners waiting for the next mouse-up.
/// </summary>
public class ZenmevelRawGUIManager
{
    public static readonly ZenmevelRawGUIManager Instance = new ZenmevelRawGUIManager();

    public bool DebugDisplayOn = false;

    private List<ZenmevelScreenZone> zones = new List<ZenmevelScreenZone>();
    private List<RawGUIMouseEventHandler> nextMouseUpListeners = new List<RawGUIMouseEventHandler>();

    private ZenmevelRawGUIManager() { }

    /// <summary>
    /// A screen rectangle and the handler for mouse events inside it.
    /// </summary>
    private class ZenmevelScreenZone
    {
        public UnityEngine.Rect Bounds;
        public bool IsEnabled = true;
        public RawGUIMouseEventHandler Handler;
    }

    public void ReinitializeForNewGame()
    {
        zones.Clear();
        nextMouseUpListeners.Clear();
    }

    /// <summary>
    /// Gives the event to each enabled zone under the mouse until one uses it; true if one did.
    /// </summary>
    public bool LetZonesProcessMouseInput( ZenmevelMouseInput MouseInput )
    {
        for ( int i = 0; i < zones.Count; i++ )
        {
            ZenmevelScreenZone zone = zones[i];
            if ( !zone.IsEnabled || !zone.Bounds.Contains( MouseInput.ScreenPoint.ToVector2() ) )
                continue;
            if ( zone.Handler( MouseInput ) )
                return true;
        }
        return false;
    }

    /// <summary>
    /// Each waiting listener hears one mouse-up and is then dropped; true if any used it.
    /// </summary>
    public bool LetNextMouseUpListenersProcessMouseUp( ZenmevelMouseInput MouseInput )
    {
        if ( nextMouseUpListeners.Count == 0 )
            return false;
        List<RawGUIMouseEventHandler> listeners = new List<RawGUIMouseEventHandler>( nextMouseUpListeners );
        nextMouseUpListeners.Clear();
        bool wasUsed = false;
        for ( int i = 0; i < listeners.Count; i++ )
        {
            if ( listeners[i]( MouseInput ) )
                wasUsed = true;
        }
        return wasUsed;
    }

    public void DrawAllEnabledScreenZones( UnityRenderer R )
    {
        for ( int i = 0; i < zones.Count; i++ )
        {
            if ( zones[i].IsEnabled )
                R.DrawUnityRect( zones[i].Bounds, ZenmevelLineType.Basic, 1f, ColorMath.White, DrawIn.ScreenUnits );
        }
    }
}
