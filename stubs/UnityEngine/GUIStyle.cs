// Stand-in for the engine's UnityEngine.GUIStyle: how a GUI element looks in each state.
namespace UnityEngine
{
    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyleState active = new GUIStyleState();
        public GUIStyleState focused = new GUIStyleState();
    }
}
