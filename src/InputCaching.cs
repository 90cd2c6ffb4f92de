/// <summary>
/// The cached key states of Game.ActiveKeyBinds, read under the names below.
/// </summary>
public static class InputCaching
{
    /// <summary>
    /// Each value is the global KeyBind whose slot it reads.
    /// </summary>
    public enum KeyBind {
        ZoomIn = (int)global::KeyBind.SmoothZoomIn,
        ZoomOut = (int)global::KeyBind.SmoothZoomOut,
        /// <summary>
        /// Held, panning and keyboard zoom go twice as fast.
        /// </summary>
        ActivateSprint = (int)global::KeyBind.Ingame_SpeedUp,
        /// <summary>
        /// Held, keyboard zoom keeps the view centre instead of zooming on the cursor.
        /// </summary>
        ActivateByLayer = (int)global::KeyBind.LayawayModifier
    }
}
