// Stand-in for UnityEngine.Object (Unity engine, not available here): identity, destroyed-equals-null, Destroy, Instantiate, Find.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;
        [NonSerialized] internal readonly int m_id = Interlocked.Increment(ref s_nextId);
        [NonSerialized] internal bool m_destroyed, m_isAsset;
        [NonSerialized] string m_name = "";

        public HideFlags hideFlags { get; set; }
        public virtual string name { get { return m_name; } set { m_name = value ?? ""; } }
        public int GetInstanceID() { return m_id; }

        internal static bool Alive(Object o) { return (object)o != null && !o.m_destroyed; }
        static bool Same(Object a, Object b)
        {
            bool an = !Alive(a), bn = !Alive(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator ==(Object a, Object b) { return Same(a, b); }
        public static bool operator !=(Object a, Object b) { return !Same(a, b); }
        public static implicit operator bool(Object o) { return Alive(o); }
        public override bool Equals(object o) { return o is Object x ? Same(this, x) : o == null && m_destroyed; }
        public override int GetHashCode() { return m_id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { EngineHost.Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { EngineHost.Destroy(obj, t); }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (Alive(obj) && obj.m_isAsset && !allowDestroyingAssets)
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
            else
                EngineHost.DestroyNow(obj);
        }

        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, position, rotation);
        }

        /// <summary>
        /// A child object here marks its whole root hierarchy as kept. Unity accepts only root
        /// GameObjects or components on them. For any other object, Unity logs a warning and keeps
        /// nothing.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (Alive(go)) go.transform.root.gameObject.m_dontDestroy = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = Find(type, true, false);
            return all.Length > 0 ? all[0] : null;
        }
        public static Object[] FindObjectsOfType(Type type) { return Find(type, false, false); }

        internal static Object[] Find(Type type, bool first, bool inactive)
        {
            var r = new List<Object>();
            foreach (GameObject go in EngineHost.s_objects.ToArray())
            {
                if (go.m_destroyed || !(inactive || go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) r.Add(go);
                else foreach (Component c in go.m_components) if (type.IsInstanceOfType(c)) r.Add(c);
                if (first && r.Count > 0) break;
            }
            return r.ToArray();
        }
    }
}
