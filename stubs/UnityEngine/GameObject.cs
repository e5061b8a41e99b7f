// Stand-in for UnityEngine.GameObject (Unity engine, not available here): components, activation, tags, layers, messages, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal readonly Transform m_transform;
        internal bool m_activeSelf = true, m_inScene, m_dontDestroy;
        string m_tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_inScene = !Resources.s_building;
            m_isAsset = !m_inScene;
            m_transform = new Transform { m_go = this, m_isAsset = m_isAsset };
            m_components.Add(m_transform);
            if (m_inScene) EngineHost.s_objects.Add(this);
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here, with null or empty turned into Untagged, whereas Unity
        /// rejects a tag that is not defined in the project.
        /// </summary>
        public string tag { get { return m_tag; } set { m_tag = string.IsNullOrEmpty(value) ? "Untagged" : value; } }
        public bool CompareTag(string t) { return m_tag == t; }

        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.m_parent) if (!t.m_go.m_activeSelf) return false;
                return true;
            }
        }
        internal bool Live { get { return m_inScene && !m_destroyed && activeInHierarchy; } }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool was = Live;
            m_activeSelf = value;
            bool now = Live;
            if (now && !was) EngineHost.Activate(this);
            else if (was && !now) EngineHost.Deactivate(this);
        }

        public Component AddComponent(Type type) { return EngineHost.AddComponent(this, type, true, true); }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components) if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component[] GetComponents(Type type) { var r = new List<Component>(); Collect(type, false, true, false, r); return r.ToArray(); }
        public T[] GetComponents<T>() { return Cast<T>(GetComponents(typeof(T))); }

        /// <summary>
        /// Unity returns a component only from an active object, but this stub checks this object's
        /// own components even when it is inactive and only skips inactive children.
        /// </summary>
        public Component GetComponentInChildren(Type type)
        {
            var r = new List<Component>();
            Collect(type, false, false, true, r);
            return r.Count > 0 ? r[0] : null;
        }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var r = new List<Component>();
            if (includeInactive || activeInHierarchy) Collect(type, includeInactive, false, false, r);
            return r.ToArray();
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Cast<T>(GetComponentsInChildren(typeof(T), includeInactive)); }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                Component c = t.m_go.activeInHierarchy ? t.m_go.GetComponent(type) : null;
                if (c != null) return c;
            }
            return null;
        }
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

        void Collect(Type type, bool includeInactive, bool selfOnly, bool firstOnly, List<Component> r)
        {
            foreach (Component c in m_components)
            {
                if (!c.m_destroyed && type.IsInstanceOfType(c)) { r.Add(c); if (firstOnly) return; }
            }
            if (selfOnly) return;
            foreach (Transform ch in m_transform.m_children)
            {
                if (!includeInactive && !ch.m_go.m_activeSelf) continue;
                ch.m_go.Collect(type, includeInactive, false, firstOnly, r);
                if (firstOnly && r.Count > 0) return;
            }
        }
        static T[] Cast<T>(Component[] a) { return Array.ConvertAll(a, c => (T)(object)c); }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!activeInHierarchy) return;
            bool found = false;
            foreach (Component c in m_components.ToArray()) if (!c.m_destroyed) found |= Messages.Send(c, methodName, value);
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!activeInHierarchy) return;
            var r = new List<Component>();
            Collect(typeof(Component), false, false, false, r);
            bool found = false;
            foreach (Component c in r) if (!c.m_destroyed) found |= Messages.Send(c, methodName, value);
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        public Animation animation { get { return GetComponent<Animation>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }

        // A name without '/' matches any active object; "A/B" finds B under an active A.
        public static GameObject Find(string name)
        {
            string[] parts = name.Split(new[] { '/' }, 2);
            foreach (GameObject go in EngineHost.s_objects)
            {
                if (go.m_destroyed || go.name != parts[0] || !go.activeInHierarchy) continue;
                if (parts.Length == 1) return go;
                Transform t = go.m_transform.Find(parts[1]);
                if (t != null && t.m_go.activeInHierarchy) return t.m_go;
            }
            return null;
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "Default-Diffuse" };
            // Every primitive gets a BoxCollider and no MeshFilter here, whereas Unity adds a
            // MeshFilter and a collider shaped to the type, such as a SphereCollider for a sphere.
            go.AddComponent<BoxCollider>();
            return go;
        }
    }
}
