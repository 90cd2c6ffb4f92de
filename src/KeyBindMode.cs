/// <summary>
/// KeyBind slots read under a playback name; each value is the KeyBind it reads.
/// </summary>
public enum KeyBindMode {
    /// <summary>
    /// Held, enemy moves play back quickly (their animations are skipped).
    /// </summary>
    QuickPlayback = (int)KeyBind.HoldToSkipAnimationOfEnemyMoves
}
