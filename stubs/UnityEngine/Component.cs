// Stand-in for UnityEngine.Component and Behaviour (Unity engine, not available here): component base, shortcuts, enabled.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_go;
        [NonSerialized] internal bool m_awoken, m_on;

        public GameObject gameObject { get { return m_go; } }
        public Transform transform { get { return m_go != null ? m_go.m_transform : null; } }
        /// <summary>
        /// If there is no game object, the name is kept on the component itself. In Unity, a
        /// component always belongs to a game object and always has that object's name.
        /// </summary>
        public override string name { get { return m_go != null ? m_go.name : base.name; } set { if (m_go != null) m_go.name = value; else base.name = value; } }
        public string tag { get { return m_go.tag; } set { m_go.tag = value; } }

        public Component GetComponent(Type type) { return m_go.GetComponent(type); }
        public T GetComponent<T>() { return m_go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_go.GetComponentsInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_go.GetComponentsInChildren<T>(false); }
        public T GetComponentInParent<T>() { return m_go.GetComponentInParent<T>(); }

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_go.BroadcastMessage(methodName, value, options); }

        public Animation animation { get { return m_go.animation; } }
        public Camera camera { get { return m_go.camera; } }

        // Engine side of the life cycle (MonoBehaviour sends the script messages; engine parts react here).
        internal virtual bool EnabledFlag { get { return true; } }
        internal virtual void EngineAwake() { }
        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable() { }
        internal virtual void EngineDestroy() { }
        internal virtual bool Ticks { get { return false; } }
        internal virtual void Tick(float dt) { }
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool m_enabled = true;

        internal override bool EnabledFlag { get { return m_enabled; } }
        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (m_go == null || !m_awoken || !m_go.Live) return;
                if (value && !m_on) { m_on = true; EngineEnable(); }
                else if (!value && m_on) { m_on = false; EngineDisable(); }
            }
        }
    }
}
