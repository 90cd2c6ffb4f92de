/// <summary>
/// KeyBind slots read under a command name; each value is the KeyBind it reads.
/// </summary>
public enum InputCommand {
    /// <summary>
    /// Held, moving the mouse drags the map.
    /// </summary>
    MapMiddleDrag = (int)KeyBind.HoldToPanViaMouse,
    /// <summary>
    /// Held, an attack order becomes a ground shot.
    /// </summary>
    AbilityModPlaceMine = (int)KeyBind.HoldToSeeAttackRangesAndGroundFire
}
