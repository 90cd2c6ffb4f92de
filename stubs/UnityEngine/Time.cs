// Stand-in for the engine's UnityEngine.Time: a fixed step of 1/60 s per frame, so runs repeat
// exactly. EngineLoop advances it.
namespace UnityEngine
{
    public static class Time
    {
        internal const float Step = 1f / 60f;

        public static float time { get; internal set; }
        public static float deltaTime { get { return Step; } }
        public static int frameCount { get; set; }
    }
}
