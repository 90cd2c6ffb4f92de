// Stand-in for the engine's UnityEngine.Camera: the camera that shows the screen. Its size is the
// screen's.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public Color backgroundColor = Color.black;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public float orthographicSize = 5f;

        public float pixelWidth { get { return Screen.width; } }
        public float pixelHeight { get { return Screen.height; } }
    }
}
