// Stand-in for the engine's UnityEngine.SystemInfo: what .NET can tell about this machine, and plain
// stand-in words for the graphics card (there is none).
namespace UnityEngine
{
    /// <summary>
    /// Reports no graphics device: graphics values are fixed zeros, false or placeholder text,
    /// unlike Unity, which reports the real card; memory comes from the .NET GC's available-memory
    /// figure in megabytes.
    /// </summary>
    public static class SystemInfo
    {
        public static int graphicsShaderLevel { get { return 0; } }
        public static int graphicsDeviceID { get { return 0; } }
        public static string graphicsDeviceName { get { return "No graphics device (engine stand-in)"; } }
        public static string graphicsDeviceVendor { get { return "None"; } }
        public static int graphicsDeviceVendorID { get { return 0; } }
        public static string graphicsDeviceVersion { get { return "None"; } }
        public static int graphicsMemorySize { get { return 0; } }
        public static int graphicsPixelFillrate { get { return 0; } }
        public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
        public static int processorCount { get { return System.Environment.ProcessorCount; } }
        public static string processorType { get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); } }
        public static bool supportsImageEffects { get { return false; } }
        public static bool supportsRenderTextures { get { return false; } }
        public static bool supportsShadows { get { return false; } }
        public static bool supportsVertexPrograms { get { return false; } }

        public static int systemMemorySize
        {
            get { return (int)(System.GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }
    }
}
