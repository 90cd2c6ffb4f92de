// Stand-in for the engine's UnityEngine.RuntimePlatform: the platform the game runs on. The
// stand-in always runs as LinuxPlayer.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        OSXWebPlayer = 3,
        OSXDashboardPlayer = 4,
        WindowsWebPlayer = 5,
        WiiPlayer = 6,
        WindowsEditor = 7,
        LinuxPlayer = 13,
    }
}
