// Stand-in for the engine's UnityEngine.Transform: the position, rotation and scale of a game
// object.
namespace UnityEngine
{
    public class Transform : Component
    {
        public Vector3 position = Vector3.zero;
    }
}
