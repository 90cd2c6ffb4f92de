// Stand-in for the engine's UnityEngine.GUIStyleState: the background and text colour of one state
// of a GUI style.
namespace UnityEngine
{
    public class GUIStyleState
    {
        public Texture2D background;
    }
}
