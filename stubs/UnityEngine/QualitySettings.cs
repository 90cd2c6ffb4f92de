// Stand-in for the engine's UnityEngine.QualitySettings: drawing quality settings, kept but unused.
namespace UnityEngine
{
    public static class QualitySettings
    {
        public static int vSyncCount = 1;
    }
}
