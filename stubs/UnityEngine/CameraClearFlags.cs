// Stand-in for the engine's UnityEngine.CameraClearFlags: how a camera clears the screen.
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4,
    }
}
