// Stand-in for UnityEngine rendering and art types (Unity engine, not available here): Renderer, Material, Shader, Texture, Font, Gizmos keep values only.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_materials = new Material[0];
        [NonSerialized] bool m_instanced;

        public Material sharedMaterial { set { m_materials = new[] { value }; m_instanced = false; } }
        // Like Unity, the first use of materials gives this renderer its own copies.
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
        }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float time { get; set; } = 5f;
    }

    public class Material : Object
    {
        Dictionary<string, Color> m_props = new Dictionary<string, Color>();

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_props = new Dictionary<string, Color>(source.m_props);
        }

        public Shader shader { get; set; }
        public void SetColor(string propertyName, Color color) { m_props[propertyName] = color; }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here. Unity returns null when no shader of that name is
        /// found.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Texture : Object { }

    public sealed class Font : Object { }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
    }

    public sealed class ParticleSystem : Component
    {
        public bool enableEmission { get; set; } = true;
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }
        /// <summary>
        /// These draw calls do nothing here. In Unity they draw in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
