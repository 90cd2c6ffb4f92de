/// <summary>
/// A full-screen fade between places: fading out covers the screen before the game moves on,
/// fading in uncovers it afterward. Game keeps them in a queue and plays the first one.
/// </summary>
public class CrossChunkEffect
{
    /// <summary>
    /// Seconds a fade takes from start to end.
    /// </summary>
    public const float FadeSeconds = 0.5f;

    /// <summary>
    /// How much of the screen is covered now, 0 to 1, as set from the effect being played.
    /// </summary>
    public static float CurrentCoverAlpha = 0f;
    private static CrossChunkEffect lastEffect = null;

    public readonly bool IsFadingOut;
    public float TimeElapsed = 0f;

    public CrossChunkEffect( bool IsFadingOut )
    {
        this.IsFadingOut = IsFadingOut;
    }

    /// <summary>
    /// 0 to 1 over the fade: rising while fading out, falling while fading in.
    /// </summary>
    public float GetCoverAlpha()
    {
        float progress = this.TimeElapsed / FadeSeconds;
        if ( progress > 1f )
            progress = 1f;
        return this.IsFadingOut ? progress : 1f - progress;
    }

    /// <summary>
    /// Advances the fade; returns true once it has finished, so the queue can drop it.
    /// </summary>
    public bool UpdateNonSim()
    {
        this.TimeElapsed += Game.Instance.GameDeltaTime;
        return this.TimeElapsed >= FadeSeconds;
    }

    /// <summary>
    /// Notes which effect is at the head of the queue, or none.
    /// </summary>
    public static void UpdateStaticNonSim()
    {
        if ( Game.Instance.QueuedCrossChunkEffects.Count > 0 )
            lastEffect = Game.Instance.QueuedCrossChunkEffects[0];
        else
            lastEffect = null;
    }

    /// <summary>
    /// Sets the screen cover from the effect being played; with none queued the screen is clear.
    /// </summary>
    public static void SetRenderVariablesFromLastCrossChunkEffect()
    {
        CurrentCoverAlpha = lastEffect == null ? 0f : lastEffect.GetCoverAlpha();
    }
}
