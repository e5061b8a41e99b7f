// Stand-in for NGUI's UIPanel, UIDrawCall (clipping modes) and UIRoot (NGUI, not available here).
using System.Collections.Generic;
using UnityEngine;

public class UIDrawCall
{
    public enum Clipping { None, SoftClip }
}

public class UIPanel : MonoBehaviour
{
    [SerializeField] float mAlpha = 1f;
    [SerializeField] int mDepth = 0;
    [SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
    [SerializeField] Vector4 mClipRange = Vector4.zero;
    [SerializeField] Vector2 mClipOffset = Vector2.zero;

    public float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public UIDrawCall.Clipping clipping { get { return mClipping; } set { mClipping = value; } }
    /// <summary>The clip region before the offset: centre x, y and size z, w.</summary>
    public Vector4 clipRange { get { return mClipRange; } set { mClipRange = value; } }
    public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }
    public Transform cachedTransform { get { return transform; } }
    public GameObject cachedGameObject { get { return gameObject; } }

    /// <summary>The clip region with the offset applied; without clipping, the screen.</summary>
    public Vector4 finalClipRegion
    {
        get
        {
            if (mClipping == UIDrawCall.Clipping.None) return new Vector4(mClipOffset.x, mClipOffset.y, Screen.width, Screen.height);
            return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
        }
    }

    public Vector3[] worldCorners
    {
        get
        {
            Vector4 r = finalClipRegion;
            float x0 = r.x - r.z * 0.5f, y0 = r.y - r.w * 0.5f, x1 = r.x + r.z * 0.5f, y1 = r.y + r.w * 0.5f;
            Transform t = transform;
            return new Vector3[] { t.TransformPoint(new Vector3(x0, y0, 0f)), t.TransformPoint(new Vector3(x0, y1, 0f)),
                t.TransformPoint(new Vector3(x1, y1, 0f)), t.TransformPoint(new Vector3(x1, y0, 0f)) };
        }
    }

    /// <summary>The offset that brings the rectangle min..max (panel space) inside the clip region.</summary>
    public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
    {
        Vector4 r = finalClipRegion;
        Vector2 half = new Vector2(r.z * 0.5f, r.w * 0.5f);
        return NGUIMath.ConstrainRect(min, max, new Vector2(r.x, r.y) - half, new Vector2(r.x, r.y) + half);
    }
}

public class UIRoot : MonoBehaviour
{
    static readonly List<UIRoot> list = new List<UIRoot>();

    /// <summary>The UI's height in its own units: the root is scaled so that the UI camera's view (2 units high) spans it.</summary>
    public int manualHeight = 720;

    void Awake() { transform.localScale = Vector3.one * (2f / manualHeight); }
    void OnEnable() { list.Add(this); }
    void OnDisable() { list.Remove(this); }

    /// <summary>BroadcastMessage to every active UI root.</summary>
    internal static void Broadcast(string funcName, object param)
    {
        foreach (UIRoot r in list.ToArray()) if (r != null) r.BroadcastMessage(funcName, param, SendMessageOptions.DontRequireReceiver);
    }
}
