// Stand-in for UnityEngine.PlayerPrefs (Unity engine, not available here): settings in <persistentDataPath>/PlayerPrefs.json ({"key": 1, "s": "text"}).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Only int and string values are kept here, in a JSON file. Unity also stores floats through
    /// GetFloat and SetFloat, and keeps prefs in platform storage such as the Windows registry.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly object s_lock = new object();
        static Dictionary<string, object> s_prefs;

        static string FilePath { get { return Path.Combine(EngineHost.persistentDataPath, "PlayerPrefs.json"); } }

        internal static void Load()
        {
            var d = new Dictionary<string, object>();
            try
            {
                if (File.Exists(FilePath))
                    using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
                        foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                            d[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetInt32();
            }
            catch (Exception e) { Debug.LogError("PlayerPrefs: cannot read " + FilePath + ": " + e.Message); }
            lock (s_lock) s_prefs = d;
        }

        static Dictionary<string, object> Prefs { get { if (s_prefs == null) Load(); return s_prefs; } }
        static T Get<T>(string key, T def) { lock (s_lock) return Prefs.TryGetValue(key, out object v) && v is T t ? t : def; }
        static void Set(string key, object v) { lock (s_lock) Prefs[key] = v; }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static bool HasKey(string key) { lock (s_lock) return Prefs.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (s_lock) Prefs.Remove(key); }

        public static void Save()
        {
            lock (s_lock)
            {
                var ms = new MemoryStream();
                using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
                {
                    w.WriteStartObject();
                    foreach (var kv in Prefs)
                    {
                        w.WritePropertyName(kv.Key);
                        if (kv.Value is string s) w.WriteStringValue(s);
                        else w.WriteNumberValue((int)kv.Value);
                    }
                    w.WriteEndObject();
                }
                Directory.CreateDirectory(EngineHost.persistentDataPath);
                File.WriteAllText(FilePath, Encoding.UTF8.GetString(ms.ToArray()));
            }
        }
    }
}
