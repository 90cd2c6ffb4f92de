// Stand-in for the engine's UnityEngine.GUISkin: a set of GUI styles.
namespace UnityEngine
{
    public class GUISkin : Object
    {
        public GUIStyle textField = new GUIStyle();
        public GUIStyle[] customStyles = new GUIStyle[0];
    }
}
