// Stand-in for the engine's UnityEngine.Screen: the window. 1280x800 unless the player or the
// game's own SetResolution says otherwise.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; internal set; } = 1280;
        public static int height { get; internal set; } = 800;
        public static bool fullScreen;
        public static bool showCursor = true;

        /// <summary>
        /// The display's own mode; the player may set it before the loop starts.
        /// </summary>
        public static Resolution currentResolution = new Resolution(1280, 800, 60);

        /// <summary>
        /// The display's full-screen modes, smallest first: two common smaller modes and its own.
        /// </summary>
        public static Resolution[] resolutions
        {
            get
            {
                System.Collections.Generic.List<Resolution> modes = new System.Collections.Generic.List<Resolution>();
                foreach (Resolution mode in new Resolution[] { new Resolution(1024, 768, currentResolution.refreshRate), new Resolution(1280, 720, currentResolution.refreshRate) })
                {
                    if (mode.width <= currentResolution.width && mode.height <= currentResolution.height && (mode.width != currentResolution.width || mode.height != currentResolution.height))
                        modes.Add(mode);
                }
                modes.Add(currentResolution);
                return modes.ToArray();
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            SetResolution(width, height, fullscreen, 0);
        }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }
}
