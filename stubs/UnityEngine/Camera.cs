// Stand-in for UnityEngine.Camera (Unity engine, not available here): projection values and screen/viewport/world conversions; nothing is drawn.
using System;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        float m_aspect = -1f;

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        /// <summary>
        /// This stub makes it read-only and fixed at 60, whereas Unity's fieldOfView can also be
        /// set.
        /// </summary>
        public float fieldOfView { get; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public Rect pixelRect { get { Rect r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); } }
        public float aspect { get { Rect r = pixelRect; return m_aspect > 0f ? m_aspect : r.width / r.height; } set { m_aspect = value; } }

        public static Camera main { get { return EngineHost.s_cameras.Find(c => c.m_go.CompareTag("MainCamera")); } }

        internal override void EngineEnable() { EngineHost.s_cameras.Add(this); }
        internal override void EngineDisable() { EngineHost.s_cameras.Remove(this); }

        float HalfHeight(float z) { return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f) * z; }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Transform t = transform;
            Vector3 l = Quaternion.Inverse(t.rotation) * (p - t.position);
            float h = HalfHeight(l.z);
            return new Vector3(l.x / (h * aspect) * 0.5f + 0.5f, l.y / h * 0.5f + 0.5f, l.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Transform t = transform;
            float h = HalfHeight(v.z);
            return t.position + t.rotation * new Vector3((v.x - 0.5f) * 2f * h * aspect, (v.y - 0.5f) * 2f * h, v.z);
        }
        public Vector3 ViewportToScreenPoint(Vector3 v) { Rect r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
        public Vector3 ScreenToViewportPoint(Vector3 p) { Rect r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }
        public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }

        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 v = ScreenToViewportPoint(p);
            v.z = nearClipPlane;
            Vector3 o = ViewportToWorldPoint(v);
            return new Ray(o, orthographic ? transform.forward : o - transform.position);
        }
    }
}
