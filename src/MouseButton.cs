/// <summary>
/// KeyBind slots read under a mouse name; each value is the KeyBind it reads.
/// </summary>
public enum MouseButton {
    /// <summary>
    /// Held, the shot previewed under the mouse is a ground shot.
    /// </summary>
    Left = (int)KeyBind.HoldToSeeAttackRangesAndGroundFire
}
