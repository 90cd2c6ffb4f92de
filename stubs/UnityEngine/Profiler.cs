// Stand-in for the engine's UnityEngine.Profiler: named timing samples for the engine's profiler
// window. There is no profiler here, so samples are not recorded.
namespace UnityEngine
{
    public static class Profiler
    {
        public static void BeginSample(string name)
        {
        }

        public static void EndSample()
        {
        }
    }
}
