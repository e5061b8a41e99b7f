// Stand-in for Unity's legacy Animation, AnimationState, AnimationClip and AnimationEvent (Unity engine, not available here): states play for their clip's length and fire its events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum WrapMode { Default, Once, Loop, ClampForever }

    [Serializable]
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName = "";
        public int intParameter;
    }

    public sealed class AnimationClip : Object
    {
        AnimationEvent[] m_events = new AnimationEvent[0];

        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
        public AnimationEvent[] events
        {
            set { m_events = (AnimationEvent[])(value ?? new AnimationEvent[0]).Clone(); Array.Sort(m_events, (a, b) => a.time.CompareTo(b.time)); }
        }
        internal AnimationEvent[] Events { get { return m_events; } }
    }

    public class TrackedReference
    {
        public static implicit operator bool(TrackedReference r) { return r is AnimationState s ? !s.m_removed && s.m_anim : r != null; }
        public static bool operator ==(TrackedReference a, TrackedReference b) { return ReferenceEquals(a, b); }
        public static bool operator !=(TrackedReference a, TrackedReference b) { return !ReferenceEquals(a, b); }
    }

    [Serializable]
    public sealed class AnimationState : TrackedReference
    {
        internal Animation m_anim;
        internal WrapMode m_wrap;
        [NonSerialized] internal bool m_fresh, m_enabled, m_removed;
        [NonSerialized] internal float m_time;

        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
        public float speed { get; set; } = 1f;
        public int layer { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }
        public float time { set { m_time = value; m_fresh = true; } }
        public WrapMode wrapMode { set { m_wrap = value; } }

        internal WrapMode Mode
        {
            get { return m_wrap != WrapMode.Default ? m_wrap : clip != null && clip.wrapMode != WrapMode.Default ? clip.wrapMode : WrapMode.Once; }
        }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> m_states = new List<AnimationState>();
        WrapMode m_wrap;

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public AnimationClip[] clips { set { foreach (AnimationClip c in value) if (c != null) AddClip(c, c.name); } }
        public WrapMode wrapMode { set { m_wrap = value; foreach (AnimationState s in m_states) s.m_wrap = value; } }
        public AnimationState this[string name] { get { return m_states.Find(s => s.name == name); } }
        public bool isPlaying { get { return m_states.Exists(s => s.m_enabled); } }
        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.m_enabled; }
        public int GetClipCount() { return m_states.Count; }
        public IEnumerator GetEnumerator() { return m_states.ToArray().GetEnumerator(); }

        public void AddClip(AnimationClip clip, string newName)
        {
            RemoveClip(newName);
            m_states.Add(new AnimationState { m_anim = this, name = newName, clip = clip, m_wrap = m_wrap });
        }
        public void RemoveClip(AnimationClip clip) { m_states.RemoveAll(s => s.clip == clip && (s.m_removed = true)); }
        public void RemoveClip(string clipName) { m_states.RemoveAll(s => s.name == clipName && (s.m_removed = true)); }

        public bool Play()
        {
            if (clip == null) return false;
            if (this[clip.name] == null) AddClip(clip, clip.name);
            return Play(clip.name);
        }
        // As in Unity, playing a state that already plays does not rewind it.
        public bool Play(string animation)
        {
            AnimationState st = this[animation];
            if (st == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState s in m_states) if (s != st && s.layer == st.layer) Rewind(s, false);
            if (!st.m_enabled) Rewind(st, true);
            return true;
        }
        public void Stop() { foreach (AnimationState s in m_states) Rewind(s, false); }
        static void Rewind(AnimationState s, bool play) { s.m_enabled = play; s.m_time = 0f; s.m_fresh = true; }

        internal override void EngineEnable() { if (playAutomatically && clip != null) Play(); }
        internal override bool Ticks { get { return true; } }

        /// <summary>
        /// A state only advances its time and fires the clip's events, and no property of the
        /// object is ever changed, whereas Unity applies the clip's animated values each frame.
        /// </summary>
        internal override void Tick(float dt)
        {
            foreach (AnimationState s in m_states.ToArray())
            {
                if (!s.m_enabled || m_destroyed || !m_on) continue;
                float len = s.length, from = s.m_time, to = from + dt * s.speed;
                WrapMode mode = s.Mode;
                bool incl = s.m_fresh, loop = mode == WrapMode.Loop && len > 0f;
                s.m_fresh = false;
                for (int guard = 0; guard < 1000; guard++)
                {
                    Fire(s, from, Math.Min(to, len), incl);
                    if (!loop || to < len || !s.m_enabled) break;
                    to -= len; from = 0f; incl = true;
                }
                s.m_time = to;
                if (to >= len && (mode == WrapMode.Once || mode == WrapMode.Default) && s.m_enabled) Rewind(s, false);
            }
        }

        void Fire(AnimationState s, float from, float to, bool incl)
        {
            if (s.clip == null) return;
            foreach (AnimationEvent e in s.clip.Events)
                if ((incl ? e.time >= from : e.time > from) && e.time <= to && s.m_enabled && m_on) Send(e);
        }

        // The receiver takes no parameter or the event's int parameter.
        void Send(AnimationEvent e)
        {
            foreach (Component c in m_go.m_components.ToArray())
                foreach (MethodInfo m in Messages.Find(c.GetType(), e.functionName))
                {
                    ParameterInfo[] p = m.GetParameters();
                    // Receivers with a float, string, object or AnimationEvent parameter are
                    // skipped here, though Unity can pass each of those from the event.
                    if (p.Length > 1 || p.Length == 1 && p[0].ParameterType != typeof(int)) continue;
                    Messages.Invoke(m, c, p.Length == 0 ? null : new object[] { e.intParameter });
                    return;
                }
            Debug.LogWarning("'" + m_go.name + "' AnimationEvent '" + e.functionName + "' has no receiver! Are you missing a component?");
        }
    }
}
