// Stand-in for the engine's UnityEngine.Input: keyboard and mouse state for the current frame,
// fed by EngineLoop from the input script.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>
        /// Mouse position in pixels from the bottom left of the screen.
        /// </summary>
        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        /// <summary>
        /// There is no joystick and no key is mapped to an axis, so every axis reads 0.
        /// </summary>
        public static float GetAxisRaw(string axisName)
        {
            return 0f;
        }

        /// <summary>
        /// Axes always read 0, so there is nothing to reset.
        /// </summary>
        public static void ResetInputAxes()
        {
        }
    }
}
