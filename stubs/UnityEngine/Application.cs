// Stand-in for the engine's UnityEngine.Application: where the game's data is, its log callback,
// and quitting. dataPath is the repository's data/ folder, found by walking up from the current
// directory (then from the program's folder) to the first folder holding both data/ and src/.
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static LogCallback logCallback;
        internal static bool quitRequested;
        private static string foundDataPath;

        public static bool runInBackground;
        public static ThreadPriority backgroundLoadingPriority = ThreadPriority.BelowNormal;

        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        public static string dataPath
        {
            get
            {
                if (foundDataPath == null)
                    foundDataPath = FindDataFolder(Directory.GetCurrentDirectory()) ?? FindDataFolder(System.AppContext.BaseDirectory) ?? Path.GetFullPath("data");
                return foundDataPath;
            }
        }

        private static string FindDataFolder(string start)
        {
            for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                if (Directory.Exists(Path.Combine(dir.FullName, "data")) && Directory.Exists(Path.Combine(dir.FullName, "src")))
                    return Path.Combine(dir.FullName, "data").Replace("\\", "/");
            }
            return null;
        }

        /// <summary>
        /// The one log callback; registering again replaces it.
        /// </summary>
        public static void RegisterLogCallback(LogCallback handler)
        {
            logCallback = handler;
        }

        /// <summary>
        /// Ends the frame loop after the current frame.
        /// </summary>
        public static void Quit()
        {
            quitRequested = true;
        }

        /// <summary>
        /// Nothing is drawn, so no screenshot is written.
        /// </summary>
        public static void CaptureScreenshot(string filename)
        {
        }
    }
}
