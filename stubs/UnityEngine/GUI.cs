// Stand-in for UnityEngine.GUI immediate-mode widgets (Unity engine, not available here): prints what each frame shows, takes the host's typed text and button presses.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        internal static string s_typed, s_pressed;
        static List<string> s_shown = new List<string>(), s_frame = new List<string>();

        internal static void Clear() { s_typed = s_pressed = null; s_shown.Clear(); s_frame.Clear(); }
        internal static void BeginFrame() { s_frame.Clear(); }
        internal static void EndFrame()
        {
            if (s_frame.Count == s_shown.Count && Same()) return;
            foreach (string l in s_frame) Debug.Write(l);
            var t = s_shown; s_shown = s_frame; s_frame = t;
        }
        static bool Same()
        {
            for (int i = 0; i < s_frame.Count; i++) if (s_frame[i] != s_shown[i]) return false;
            return true;
        }

        public static void Label(Rect position, string text) { s_frame.Add("[GUI] Label " + text); }

        public static string TextField(Rect position, string text)
        {
            if (s_typed != null) { text = s_typed; s_typed = null; }
            s_frame.Add("[GUI] TextField " + text);
            return text;
        }

        /// <summary>
        /// Unlike Unity, which returns true on a mouse click inside position, this stub ignores
        /// position and returns true once when the host's pressed text equals text.
        /// </summary>
        public static bool Button(Rect position, string text)
        {
            s_frame.Add("[GUI] Button " + text);
            if (s_pressed != text) return false;
            s_pressed = null;
            return true;
        }
    }
}
