// Stand-in for UnityEngine rendering and art types (Unity engine, not available here): Renderer, Material, Shader, Texture, Font, Gizmos keep values only.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_materials = new Material[0];
        [NonSerialized] bool m_instanced;

        public bool enabled { get; set; } = true;
        public Material sharedMaterial
        {
            get { return m_materials.Length > 0 ? m_materials[0] : null; }
            set { m_materials = new[] { value }; m_instanced = false; }
        }
        public Material[] sharedMaterials { get { return (Material[])m_materials.Clone(); } set { m_materials = (Material[])value.Clone(); m_instanced = false; } }
        public Material material
        {
            get { return materials.Length > 0 ? m_materials[0] : null; }
            set { m_materials = new[] { value }; m_instanced = true; }
        }
        // Like Unity, the first use of material(s) gives this renderer its own copies.
        public Material[] materials
        {
            get
            {
                if (!m_instanced)
                {
                    m_materials = Array.ConvertAll(m_materials, m => m == null ? null : new Material(m) { name = m.name + " (Instance)" });
                    m_instanced = true;
                }
                return (Material[])m_materials.Clone();
            }
            set { m_materials = (Material[])value.Clone(); m_instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float time { get; set; } = 5f;
        public bool autodestruct { get; set; }
    }

    public class Material : Object
    {
        Dictionary<string, object> m_props = new Dictionary<string, object> { { "_Color", Color.white }, { "_MainTex", null } };

        Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_props = new Dictionary<string, object>(source.m_props);
        }

        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public bool HasProperty(string propertyName) { return m_props.ContainsKey(propertyName); }
        public Color GetColor(string propertyName) { return m_props.TryGetValue(propertyName, out object v) && v is Color c ? c : Color.clear; }
        public void SetColor(string propertyName, Color color) { m_props[propertyName] = color; }
        public float GetFloat(string propertyName) { return m_props.TryGetValue(propertyName, out object v) && v is float f ? f : 0f; }
        public void SetFloat(string propertyName, float value) { m_props[propertyName] = value; }
        public Texture GetTexture(string propertyName) { return m_props.TryGetValue(propertyName, out object v) ? v as Texture : null; }
        public void SetTexture(string propertyName, Texture texture) { m_props[propertyName] = texture; }
    }

    public sealed class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public sealed class Font : Object { }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
        public override Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 e = size * 0.5f;
                var b = new Bounds(t.TransformPoint(center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(t.TransformPoint(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                return b;
            }
        }
    }

    public sealed class ParticleSystem : Component
    {
        public bool enableEmission { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public bool loop { get; set; } = true;
        [field: NonSerialized] public bool isPlaying { get; private set; }
        public bool isStopped { get { return !isPlaying; } }

        internal override void EngineEnable() { if (playOnAwake) isPlaying = true; }
        internal override void EngineDisable() { isPlaying = false; }

        public void Play() { Play(true); }
        public void Play(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) p.isPlaying = true; }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) p.isPlaying = false; }
        ParticleSystem[] Systems(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}
