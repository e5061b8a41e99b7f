// Stand-in for UnityEngine.Input and KeyCode (Unity engine, not available here): keys, axes and joysticks set by EngineHost.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();

        internal static void Clear() { s_held.Clear(); s_axes.Clear(); }

        public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
        /// <summary>
        /// An axis name the host never set gives 0 here, unlike Unity, which throws for an axis
        /// that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) { return s_axes.TryGetValue(axisName, out float v) ? v : 0f; }
        public static string[] GetJoystickNames() { return EngineHost.joystickNames; }
    }

    public enum KeyCode
    {
        JoystickButton0, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
        JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11
    }
}
