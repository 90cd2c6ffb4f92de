// Stand-in for the engine's UnityEngine.GUI: the immediate-mode GUI's skin and draw depth. The game
// draws its own windows through the renderer, so nothing is drawn here.
namespace UnityEngine
{
    public static class GUI
    {
        public static GUISkin skin = new GUISkin();
        public static int depth;
    }
}
