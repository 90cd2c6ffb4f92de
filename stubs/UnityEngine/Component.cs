// Stand-in for the engine's UnityEngine.Component: something attached to a game object.
namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }
        public Camera camera { get { return gameObject.camera; } }
    }
}
