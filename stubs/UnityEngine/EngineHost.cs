// Stand-in for the Unity player loop (Unity engine, not available here): scene objects, life cycle, frames, destroy, host input. Used by Player/ and tests only.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static float frameStep = 1f / 60f;
        public static Action loadScene0;
        public static string persistentDataPath = Environment.GetEnvironmentVariable("UCIV_DATA_PATH") is string p && p != ""
            ? p : Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
        public static SystemLanguage systemLanguage = Enum.TryParse(Environment.GetEnvironmentVariable("UCIV_LANGUAGE"), true, out SystemLanguage l)
            ? l : SystemLanguage.English;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string[] joystickNames = new string[0];

        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<Component> s_tickers = new List<Component>();
        internal static readonly List<Camera> s_cameras = new List<Camera>();
        internal static readonly List<AsyncOperation> s_asyncOps = new List<AsyncOperation>();
        static readonly List<KeyValuePair<Object, double>> s_pendingDestroy = new List<KeyValuePair<Object, double>>();
        internal static double s_time;
        internal static int s_frame;

        public static void Reset()
        {
            for (int pass = 0; pass < 8; pass++)
            {
                List<GameObject> roots = RootObjects();
                if (roots.Count == 0) break;
                foreach (GameObject go in roots) DestroyNow(go);
            }
            foreach (GameObject go in s_objects) { go.m_destroyed = true; foreach (Component c in go.m_components) c.m_destroyed = true; }
            s_objects.Clear(); s_behaviours.Clear(); s_tickers.Clear(); s_cameras.Clear(); s_asyncOps.Clear();
            s_pendingDestroy.Clear(); Coroutine.s_all.Clear();
            s_time = 0; s_frame = 0;
            Input.Clear(); GUI.Clear(); Resources.Clear(); Random.Reseed(); PlayerPrefs.Load(); WWW.CancelAll();
        }

        public static void LoadScene0()
        {
            foreach (GameObject go in RootObjects()) if (!go.m_dontDestroy) DestroyNow(go);
            loadScene0?.Invoke();
        }

        /// <summary>
        /// Each frame advances time by the fixed frameStep and never sends FixedUpdate, which
        /// Unity's player loop runs on its own fixed timestep.
        /// </summary>
        public static void Frame()
        {
            foreach (AsyncOperation op in s_asyncOps.ToArray()) op.Step();
            s_asyncOps.RemoveAll(op => op.isDone);
            int n = s_behaviours.Count;
            for (int i = 0; i < n; i++)
            {
                MonoBehaviour b = s_behaviours[i];
                if (!b.m_destroyed && b.m_on && !b.m_started) CallStart(b);
            }
            Run("Update", n);
            Coroutine.RunPhase(false);
            foreach (Component c in s_tickers.ToArray()) if (c.m_on && !c.m_destroyed) c.Tick(frameStep);
            Run("LateUpdate", s_behaviours.Count);
            GUI.BeginFrame();
            // OnGUI is sent once per frame here, whereas Unity sends it at least twice, for the
            // layout and repaint events, plus once for each input event.
            Run("OnGUI", s_behaviours.Count);
            GUI.EndFrame();
            Coroutine.RunPhase(true);
            for (int i = 0; i < s_pendingDestroy.Count; i++)
            {
                if (s_pendingDestroy[i].Value > s_time + 1e-7) continue;
                Object o = s_pendingDestroy[i].Key;
                s_pendingDestroy.RemoveAt(i--);
                DestroyNow(o);
            }
            s_objects.RemoveAll(o => o.m_destroyed);
            s_behaviours.RemoveAll(o => o.m_destroyed);
            s_tickers.RemoveAll(o => o.m_destroyed);
            Coroutine.s_all.RemoveAll(c => c.m_done);
            s_frame++;
            s_time += frameStep;
        }

        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done()) return true;
                Frame();
            }
            return done();
        }

        public static void SetKey(KeyCode key, bool down) { if (down) Input.s_held.Add(key); else Input.s_held.Remove(key); }
        public static void SetAxis(string axis, float v) { Input.s_axes[axis] = v; }
        public static void TypeText(string text) { GUI.s_typed = text; }
        public static void PressButton(string label) { GUI.s_pressed = label; }

        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour b in s_behaviours.ToArray()) if (b.m_on && !b.m_destroyed) Messages.Send(b, "OnApplicationPause", paused);
        }

        public static void Quit()
        {
            foreach (MonoBehaviour b in s_behaviours.ToArray()) if (b.m_on && !b.m_destroyed) Messages.Call(b, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        public static List<GameObject> RootObjects()
        {
            return s_objects.FindAll(go => !go.m_destroyed && go.m_transform.m_parent == null);
        }

        static void Run(string message, int n)
        {
            for (int i = 0; i < n && i < s_behaviours.Count; i++)
            {
                MonoBehaviour b = s_behaviours[i];
                if (b.m_destroyed || !b.m_on) continue;
                if (!b.m_started) CallStart(b);
                if (b.m_on && Messages.Has(b.GetType(), message)) Messages.Call(b, message);
            }
        }

        static void CallStart(MonoBehaviour b)
        {
            b.m_started = true;
            // As the engine does on a device's start: after Awake, each script hears it is not paused.
            Messages.Send(b, "OnApplicationPause", false);
            if (Messages.Call(b, "Start") is System.Collections.IEnumerator e && b.m_on) b.StartCoroutine(e);
        }

        // Life cycle: a component becomes live when its object is in the scene and active in the hierarchy.
        internal static Component AddComponent(GameObject go, Type type, bool lifecycle, bool required)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
            {
                Debug.LogError("AddComponent: cannot add " + type + " to " + go.name);
                return null;
            }
            if (required) AddRequired(go, type, lifecycle);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(go, c);
            if (lifecycle && go.Live) Enable(c);
            return c;
        }

        internal static void AddRequired(GameObject go, Type type, bool lifecycle)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!r.m_Type0.IsAbstract && go.GetComponent(r.m_Type0) == null) AddComponent(go, r.m_Type0, lifecycle, true);
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.m_go = go;
            c.m_isAsset = go.m_isAsset;
            go.m_components.Add(c);
            if (!go.m_inScene) return;
            if (c is MonoBehaviour b) s_behaviours.Add(b);
            if (c.Ticks) s_tickers.Add(c);
        }

        static void Enable(Component c)
        {
            if (!c.m_awoken) { c.m_awoken = true; c.EngineAwake(); }
            if (!c.m_destroyed && c.m_go.Live && c.EnabledFlag && !c.m_on) { c.m_on = true; c.EngineEnable(); }
        }

        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (!go.Live) return;
                if (!c.m_destroyed) Enable(c);
            }
            foreach (Transform ch in go.m_transform.m_children.ToArray())
                if (go.Live && ch.m_go.m_activeSelf && !ch.m_destroyed) Activate(ch.m_go);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (c.m_on) { c.m_on = false; c.EngineDisable(); }
                if (c is MonoBehaviour b) b.StopAllCoroutines();
            }
            foreach (Transform ch in go.m_transform.m_children.ToArray())
                if (ch.m_go.m_activeSelf) Deactivate(ch.m_go);
        }

        internal static void Destroy(Object o, float t)
        {
            if (!Object.Alive(o)) return;
            if (o.m_isAsset) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
            s_pendingDestroy.Add(new KeyValuePair<Object, double>(o, s_time + t));
        }

        internal static void DestroyNow(Object o)
        {
            if (!Object.Alive(o)) return;
            if (o is GameObject go)
            {
                if (go.Live) Deactivate(go);
                DestroyTree(go);
                Transform t = go.m_transform;
                if (t.m_parent != null) t.m_parent.m_children.Remove(t);
            }
            else if (o is Transform) Debug.LogError("Can't destroy Transform component of '" + o.name + "'. Destroy the game object instead.");
            else if (o is Component c)
            {
                if (c.m_on) { c.m_on = false; c.EngineDisable(); }
                if (c is MonoBehaviour b) b.StopAllCoroutines();
                if (c.m_awoken) c.EngineDestroy();
                c.m_destroyed = true;
                c.m_go.m_components.Remove(c);
            }
            else
            {
                if (o is ScriptableObject) { Messages.Call(o, "OnDisable"); Messages.Call(o, "OnDestroy"); }
                o.m_destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray()) if (c.m_awoken && !c.m_destroyed) c.EngineDestroy();
            foreach (Transform ch in go.m_transform.m_children.ToArray()) DestroyTree(ch.m_go);
            foreach (Component c in go.m_components) { c.m_destroyed = true; if (c is MonoBehaviour b) b.StopAllCoroutines(); }
            go.m_destroyed = true;
        }
    }
}
