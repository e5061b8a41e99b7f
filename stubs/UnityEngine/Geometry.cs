// Stand-in for UnityEngine.Rect, Bounds, Plane, Ray and RaycastHit (Unity engine, not available here): geometry values.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

        /// <summary>
        /// Both properties are read-only in this stub and xMin, xMax, position and size are absent.
        /// In Unity, setting yMin or yMax moves that edge and changes the height to match.
        /// </summary>
        public float yMin { get { return y; } }
        public float yMax { get { return y + height; } }
    }

    [Serializable]
    public struct Bounds
    {
        public Vector3 center, extents;

        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
    }

    public struct Ray
    {
        Vector3 m_origin, m_direction;

        public Ray(Vector3 origin, Vector3 direction) { m_origin = origin; m_direction = direction.normalized; }

        public Vector3 origin { get { return m_origin; } }
        public Vector3 direction { get { return m_direction; } }
        public Vector3 GetPoint(float distance) { return m_origin + m_direction * distance; }
    }

    public struct Plane
    {
        Vector3 m_normal;
        float m_distance;

        public Plane(Vector3 inNormal, Vector3 inPoint) { m_normal = inNormal.normalized; m_distance = -Vector3.Dot(m_normal, inPoint); }

        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, m_normal), ndot = -Vector3.Dot(ray.origin, m_normal) - m_distance;
            if (Mathf.Approximately(vdot, 0f)) { enter = 0f; return false; }
            enter = ndot / vdot;
            return enter > 0f;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
    }
}
