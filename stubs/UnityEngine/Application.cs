// Stand-in for UnityEngine.Time, Application, Screen and AsyncOperation (Unity engine, not available here): simulated time, platform facts, scene reload.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get { return (float)EngineHost.s_time; } }
        public static float deltaTime { get { return EngineHost.frameStep; } }
        /// <summary>
        /// This follows simulated frame time, so it always equals Time.time; in Unity it is real
        /// elapsed time since startup.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)EngineHost.s_time; } }
    }

    public static class Application
    {
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static SystemLanguage systemLanguage { get { return EngineHost.systemLanguage; } }
        public static NetworkReachability internetReachability { get { return EngineHost.internetReachability; } }
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(EngineHost.persistentDataPath); return EngineHost.persistentDataPath; }
        }

        // The build holds scene 0 only.
        public static AsyncOperation LoadLevelAsync(int index) { return new AsyncOperation(EngineHost.LoadScene0); }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed sizes, whereas Unity reports the actual screen or window resolution.
        /// </summary>
        public static int width { get { return 1024; } }
        public static int height { get { return 768; } }
    }

    // Scene loading reports progress over three frames, then reloads scene 0 on the fourth and is done.
    public class AsyncOperation : YieldInstruction
    {
        readonly Action m_load;
        int m_steps;

        internal AsyncOperation(Action load)
        {
            m_load = load;
            if (load == null) { isDone = true; progress = 1f; }
            else EngineHost.s_asyncOps.Add(this);
        }

        public bool isDone { get; private set; }
        public float progress { get; private set; }

        internal void Step()
        {
            if (isDone) return;
            if (++m_steps < 4) { progress = 0.3f * m_steps; return; }
            m_load();
            progress = 1f;
            isDone = true;
        }
    }

    public enum RuntimePlatform { IPhonePlayer, Android }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage { Chinese, English, French, German, Italian, Japanese, Korean, Russian, Spanish }
}
