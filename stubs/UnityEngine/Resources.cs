// Stand-in for UnityEngine.Resources (Unity engine, not available here): loads prefabs and assets from <app>/Resources/<path>.json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
        internal static bool s_building;

        internal static void Clear() { s_cache.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            string file = Find(path + ".json");
            if (file == null) return null;
            if (!s_cache.TryGetValue(file, out Object a))
            {
                try
                {
                    using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
                        a = new Loader(path).Load(doc.RootElement, o => s_cache[file] = o);
                }
                catch (Exception e)
                {
                    Debug.LogError("Resources.Load(\"" + path + "\"): " + e.Message);
                    s_cache.Remove(file);
                    return null;
                }
            }
            if (a == null || type == null || type.IsInstanceOfType(a)) return a;
            return a is GameObject g && typeof(Component).IsAssignableFrom(type) ? g.GetComponent(type) : null;
        }

        // Unity's resource paths ignore case.
        static string Find(string path)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            foreach (string part in path.Split('/'))
            {
                string next = Path.Combine(dir, part);
                if (!File.Exists(next) && !Directory.Exists(next))
                {
                    next = null;
                    if (Directory.Exists(dir))
                        foreach (string e in Directory.EnumerateFileSystemEntries(dir))
                            if (string.Equals(Path.GetFileName(e), part, StringComparison.OrdinalIgnoreCase)) { next = e; break; }
                    if (next == null) return null;
                }
                dir = next;
            }
            return File.Exists(dir) ? dir : null;
        }

        /// <summary>The scene's objects of the type, inactive ones included.</summary>
        public static Object[] FindObjectsOfTypeAll(Type type) { return Object.Find(type, false, true); }

        /// <summary>
        /// Nothing is unloaded here, and loaded resources stay in the cache. Unity frees assets
        /// that nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(null); }

        internal static Type FindType(string name)
        {
            lock (s_types)
            {
                if (s_types.TryGetValue(name, out Type t)) return t;
                for (int pass = 0; pass < 2 && t == null; pass++)
                {
                    foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        t = asm.GetType(name) ?? asm.GetType("UnityEngine." + name);
                        if (t != null) break;
                    }
                    // As in the player, every script assembly beside the game is loaded.
                    if (t == null && pass == 0)
                        foreach (string dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                            try { Assembly.LoadFrom(dll); } catch (Exception) { }
                }
                return s_types[name] = t;
            }
        }
    }

    // Builds one resource file: a prefab (GameObject tree, outside the scene) or an asset with "$type".
    internal sealed class Loader
    {
        readonly string m_path;
        GameObject m_root;

        internal Loader(string path) { m_path = path; }

        internal Object Load(JsonElement e, Action<Object> cache)
        {
            string name = Path.GetFileName(m_path);
            if (e.TryGetProperty("$type", out JsonElement tn) && tn.GetString() != "GameObject")
            {
                Object a = NewAsset(Type(tn.GetString()));
                a.name = name;
                a.m_isAsset = true;
                cache(a);
                Fill(a, e);
                if (a is ScriptableObject so) so.Created();
                return a;
            }
            var comps = new List<KeyValuePair<Component, JsonElement>>();
            Resources.s_building = true;
            try { m_root = Build(e, null, comps); }
            finally { Resources.s_building = false; }
            if (!e.TryGetProperty("name", out _)) m_root.name = name;
            cache(m_root);
            foreach (var kv in comps) Fill(kv.Key, kv.Value);
            return m_root;
        }

        GameObject Build(JsonElement e, Transform parent, List<KeyValuePair<Component, JsonElement>> comps)
        {
            var g = new GameObject(e.TryGetProperty("name", out JsonElement n) ? n.GetString() : "GameObject");
            Transform t = g.transform;
            if (parent != null) { t.m_parent = parent; parent.m_children.Add(t); }
            if (e.TryGetProperty("active", out JsonElement v)) g.m_activeSelf = v.GetBoolean();
            if (e.TryGetProperty("tag", out v)) g.tag = v.GetString();
            if (e.TryGetProperty("layer", out v)) g.layer = v.ValueKind == JsonValueKind.Number ? v.GetInt32() : LayerMask.NameToLayer(v.GetString());
            if (e.TryGetProperty("pos", out v)) t.m_pos = (Vector3)Conv(v, typeof(Vector3));
            if (e.TryGetProperty("rot", out v)) t.m_rot = Quaternion.Euler((Vector3)Conv(v, typeof(Vector3)));
            if (e.TryGetProperty("scale", out v)) t.m_scale = (Vector3)Conv(v, typeof(Vector3));
            var added = new List<Type>();
            if (e.TryGetProperty("components", out v))
                foreach (JsonElement ce in v.EnumerateArray())
                {
                    Type ct = Type(ce.GetProperty("$type").GetString());
                    Component c = ct == typeof(Transform) ? t : EngineHost.AddComponent(g, ct, false, false);
                    if (c == null) continue;
                    added.Add(ct);
                    comps.Add(new KeyValuePair<Component, JsonElement>(c, ce));
                }
            foreach (Type ct in added) EngineHost.AddRequired(g, ct, false);
            if (e.TryGetProperty("children", out v))
                foreach (JsonElement ch in v.EnumerateArray()) Build(ch, t, comps);
            return g;
        }

        Type Type(string name)
        {
            Type t = Resources.FindType(name);
            if (t == null) throw new Exception("unknown type " + name);
            return t;
        }

        static Object NewAsset(Type t)
        {
            return (Object)Serial.New(t);
        }

        void Fill(object o, JsonElement e)
        {
            Type t = o.GetType();
            foreach (JsonProperty p in e.EnumerateObject())
            {
                if (p.Name.StartsWith("$")) continue;
                FieldInfo f = Serial.Field(t, p.Name);
                if (f != null) { f.SetValue(o, Conv(p.Value, f.FieldType)); continue; }
                PropertyInfo pi = t.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public);
                if (pi != null && pi.GetSetMethod(true) != null) pi.SetValue(o, Conv(p.Value, pi.PropertyType));
                else Debug.LogWarning("Resources " + m_path + ": " + t.Name + " has no serialised member " + p.Name);
            }
        }

        object Conv(JsonElement v, Type t)
        {
            if (typeof(Object).IsAssignableFrom(t))
            {
                Expect(v, JsonValueKind.Object, t);
                if (v.TryGetProperty("$ref", out JsonElement r)) return Resolve(r.GetString(), t);
                if (v.TryGetProperty("$asset", out r))
                {
                    Object a = Resources.Load(r.GetString(), t);
                    if (a == null) Debug.LogWarning("Resources " + m_path + ": no " + t.Name + " at " + r.GetString());
                    return a;
                }
                Object o = NewAsset(v.TryGetProperty("$type", out r) ? Type(r.GetString()) : t);
                o.m_isAsset = true;
                Fill(o, v);
                if (o is ScriptableObject so) so.Created();
                return o;
            }
            if (t == typeof(string)) return v.GetString();
            if (t == typeof(bool)) return v.GetBoolean();
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
            if (t.IsPrimitive) return v.TryGetInt64(out long i) ? Convert.ChangeType(i, t) : Convert.ChangeType(v.GetDouble(), t);
            if (v.ValueKind == JsonValueKind.Array && (t.IsValueType || t.IsArray || typeof(IList).IsAssignableFrom(t)))
            {
                var items = new List<JsonElement>(v.EnumerateArray());
                if (t.IsValueType)
                {
                    float F(int k, float d) => k < items.Count ? (float)items[k].GetDouble() : d;
                    if (t == typeof(Vector2)) return new Vector2(F(0, 0), F(1, 0));
                    if (t == typeof(Vector3)) return new Vector3(F(0, 0), F(1, 0), F(2, 0));
                    if (t == typeof(Vector4)) return new Vector4(F(0, 0), F(1, 0), F(2, 0), F(3, 0));
                    if (t == typeof(Quaternion)) return new Quaternion(F(0, 0), F(1, 0), F(2, 0), F(3, 1));
                    if (t == typeof(Color)) return new Color(F(0, 0), F(1, 0), F(2, 0), F(3, 1));
                    if (t == typeof(Rect)) return new Rect(F(0, 0), F(1, 0), F(2, 0), F(3, 0));
                    throw new Exception("cannot read an array as " + t.Name);
                }
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                if (t.IsArray)
                {
                    Array a = Array.CreateInstance(et, items.Count);
                    for (int k = 0; k < items.Count; k++) a.SetValue(Conv(items[k], et), k);
                    return a;
                }
                var l = (IList)Activator.CreateInstance(t);
                foreach (JsonElement x in items) l.Add(Conv(x, et));
                return l;
            }
            Expect(v, JsonValueKind.Object, t);
            object obj = Serial.New(v.TryGetProperty("$type", out JsonElement ty) ? Type(ty.GetString()) : t);
            Fill(obj, v);
            return obj;
        }

        static void Expect(JsonElement v, JsonValueKind k, Type t)
        {
            if (v.ValueKind != k) throw new Exception("cannot read " + v.GetRawText() + " as " + t.Name);
        }

        Object Resolve(string path, Type t)
        {
            Transform tr = m_root == null ? null : path == "" ? m_root.transform : m_root.transform.Find(path);
            Object r = tr == null ? null : t.IsAssignableFrom(typeof(GameObject)) ? tr.gameObject : tr.GetComponent(t);
            if (r == null) Debug.LogWarning("Resources " + m_path + ": $ref \"" + path + "\" finds no " + t.Name);
            return r;
        }
    }
}
