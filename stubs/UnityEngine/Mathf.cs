// Stand-in for UnityEngine.Mathf and UnityEngine.Random (Unity engine, not available here): float maths and seeded random numbers.
using System;
using System.Globalization;

namespace UnityEngine
{
    public static class Mathf
    {
        internal static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        public const float PI = 3.14159274f, Deg2Rad = PI / 180f, Rad2Deg = 57.29578f;

        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int v) { return Math.Abs(v); }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
        public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
        public static float Clamp01(float v) { return v < 0f ? 0f : v > 1f ? 1f : v; }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Tan(float f) { return (float)Math.Tan(f); }
        public static float Round(float f) { return (float)Math.Round(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
        // Callers compare UI scales, camera sizes and ray/plane dot products: equal within 1e-5.
        public static bool Approximately(float a, float b)
        {
            // Unity's tolerance grows with the inputs, about a millionth of the larger magnitude,
            // so large values that Unity treats as equal can differ here.
            return Math.Abs(b - a) < 1E-05f;
        }
    }

    public static class Random
    {
        /// <summary>
        /// Unity seeds its generator differently on each run, but this stub always starts from this
        /// fixed seed, so every run gives the same sequence, and Reseed starts it over.
        /// </summary>
        const int DefaultSeed = 12345;
        static System.Random s_rng = new System.Random(DefaultSeed);

        internal static void Reseed() { s_rng = new System.Random(DefaultSeed); }

        public static float value { get { return s_rng.Next(0, 16777217) / 16777216f; } }
        public static int Range(int min, int max) { return max > min ? s_rng.Next(min, max) : min; }
        public static float Range(float min, float max) { return min + (max - min) * value; }
    }

    public struct LayerMask
    {
        static readonly System.Collections.Generic.List<string> s_names = new System.Collections.Generic.List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", ""
        };
        // Built-in layers keep Unity's numbers; the project's layer names get 8, 9, ... in the order first asked.
        public static int NameToLayer(string name)
        {
            if (string.IsNullOrEmpty(name)) return -1;
            lock (s_names)
            {
                int i = s_names.IndexOf(name);
                if (i >= 0) return i;
                if (s_names.Count >= 32) return -1;
                s_names.Add(name);
                return s_names.Count - 1;
            }
        }
    }
}
