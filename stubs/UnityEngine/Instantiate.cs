// Stand-in for Unity's serialisation and Object.Instantiate (Unity engine, not available here): which fields Unity keeps, deep clone with references remapped.
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    // Unity's rules: public or [SerializeField] fields, not static/const/readonly/[NonSerialized], of a serialisable type.
    // The engine stand-ins here keep their state in fields of any access level.
    internal static class Serial
    {
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
        static readonly HashSet<Type> s_stop = new HashSet<Type>
            { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(object), typeof(ValueType) };


        internal static FieldInfo[] Fields(Type type)
        {
            lock (s_fields)
            {
                if (s_fields.TryGetValue(type, out FieldInfo[] r)) return r;
                var l = new List<FieldInfo>();
                for (Type t = type; t != null && !s_stop.Contains(t); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField), true) || t.Assembly == typeof(Object).Assembly) && Kept(f.FieldType, 0))
                            l.Add(f);
                return s_fields[type] = l.ToArray();
            }
        }

        internal static FieldInfo Field(Type type, string name)
        {
            foreach (FieldInfo f in Fields(type)) if (f.Name == name) return f;
            return null;
        }

        /// <summary>
        /// The depth limit lets one level of nesting through, so int[][] is kept: Kept(int[][], 0)
        /// goes to Kept(int[], 1), then Kept(int, 2), which is true. Unity's serializer skips
        /// jagged arrays and nested lists.
        /// </summary>
        static bool Kept(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (depth > 1 || typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t.IsInterface || t.IsAbstract) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && Kept(t.GetElementType(), depth + 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Kept(t.GetGenericArguments()[0], depth + 1);
            if (t.IsGenericType || (t.Namespace ?? "").StartsWith("System")) return false;
            return (t.Attributes & TypeAttributes.Serializable) != 0 || t.IsValueType && t.Assembly == typeof(Object).Assembly;
        }

        internal static object New(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        internal static object Copy(object v, Dictionary<object, object> map, int depth)
        {
            // A null field stays null in the copy, whereas Unity's serializer gives a fresh
            // instance for a null field of a serializable class.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is Array a)
            {
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                return r;
            }
            if (v is IList l)
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (object x in l) r.Add(Copy(x, map, depth + 1));
                return r;
            }
            if (depth > 7) return t.IsValueType ? v : null;
            object c = New(t);
            foreach (FieldInfo f in Fields(t)) f.SetValue(c, Copy(f.GetValue(v), map, depth + 1));
            return c;
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            if (src is Behaviour b) ((Behaviour)dst).m_enabled = b.m_enabled;
            foreach (FieldInfo f in Fields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), map, 0));
        }
    }

    internal static class Cloner
    {
        internal static Object Clone(Object original, Vector3? pos, Quaternion? rot)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.m_go;
            if (src == null) return CloneAsset(original);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var comps = new List<Component>();
            GameObject root = Tree(src, null, map, comps);
            Transform st = src.m_transform, rt = root.m_transform;
            rt.m_pos = pos ?? st.position;
            rt.m_rot = rot ?? st.rotation;
            root.name = src.name + "(Clone)";
            foreach (Component c in comps) Serial.CopyFields(c, map[c], map);
            if (root.Live) EngineHost.Activate(root);
            return (Object)map[original];
        }

        static GameObject Tree(GameObject s, Transform parent, Dictionary<object, object> map, List<Component> comps)
        {
            var g = new GameObject(s.name) { m_activeSelf = s.m_activeSelf, tag = s.tag, layer = s.layer };
            Transform t = g.m_transform, st = s.m_transform;
            map[s] = g;
            map[st] = t;
            t.m_pos = st.m_pos; t.m_rot = st.m_rot; t.m_scale = st.m_scale;
            if (parent != null) { t.m_parent = parent; parent.m_children.Add(t); }
            foreach (Component c in s.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                EngineHost.Attach(g, n);
                map[c] = n;
                comps.Add(c);
            }
            foreach (Transform ch in st.m_children) if (!ch.m_destroyed) Tree(ch.m_go, t, map, comps);
            return g;
        }

        static Object CloneAsset(Object original)
        {
            Object copy;
            if (original is Material m) copy = new Material(m);
            else
            {
                copy = (Object)Serial.New(original.GetType());
                Serial.CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
            }
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject so) so.Created();
            return copy;
        }
    }
}
