/// <summary>
/// KeyBind slots read as input layers (modifiers held over other input); each value is the KeyBind
/// it reads.
/// </summary>
public enum InputLayer {
    /// <summary>
    /// Held, an attack order becomes a ground shot.
    /// </summary>
    Ingame_WeaponAdjustments = (int)KeyBind.HoldToSeeAttackRangesAndGroundFire,
    /// <summary>
    /// Held, the attack uses the alternate fire mode (slot 12, the force-fire slot).
    /// </summary>
    Ingame_HoldSecondaryAlt_Special = (int)KeyBind.HoldToSeeEnemyAttackRanges
}
