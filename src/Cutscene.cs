/// <summary>
/// A scene that takes over the screen: while one runs, the game draws only it and takes no input
/// but cancel, which ends it.
/// </summary>
public class Cutscene
{
    public static Cutscene CurrentScene = null;

    /// <summary>
    /// Seconds the scene runs before it ends by itself.
    /// </summary>
    public float Duration = 0f;
    public float TimeElapsed = 0f;

    public void End()
    {
        if ( CurrentScene == this )
            CurrentScene = null;
    }

    public static void ProcessSimForCurrentCutscene()
    {
        if ( CurrentScene == null )
            return;
        CurrentScene.TimeElapsed += Game.Instance.GameDeltaTime;
        if ( CurrentScene.TimeElapsed >= CurrentScene.Duration )
            CurrentScene.End();
    }

    /// <summary>
    /// The scene has no images of its own; the letterboxing drawn after it is the frame.
    /// </summary>
    public static void DrawCutscene( UnityRenderer R )
    {
    }
}
