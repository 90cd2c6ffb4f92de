// Stand-in for the engine's UnityEngine.Behaviour: a component that can be switched on and off; the
// frame loop passes over scripts that are off.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        public bool enabled = true;
    }
}
