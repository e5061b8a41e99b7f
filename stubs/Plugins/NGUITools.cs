// Stand-in for NGUI's NGUITools, NGUIMath, NGUIDebug, RealTime and BetterList (NGUI, not available here).
using System;
using UnityEngine;

public static class NGUITools
{
    /// <summary>Activates go (and, when none of its children is active, them too, recursively) or deactivates it.</summary>
    public static void SetActive(GameObject go, bool state)
    {
        if (go == null) return;
        if (!state) { go.SetActive(false); return; }
        Activate(go.transform);
    }

    static void Activate(Transform t)
    {
        t.gameObject.SetActive(true);
        for (int i = 0; i < t.childCount; ++i) if (t.GetChild(i).gameObject.activeSelf) return;
        for (int i = 0; i < t.childCount; ++i) Activate(t.GetChild(i));
    }

    public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }

    public static void Destroy(UnityEngine.Object obj)
    {
        if (obj == null) return;
        GameObject go = obj as GameObject;
        if (go != null) go.transform.parent = null;
        UnityEngine.Object.Destroy(obj);
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null) return null;
        T comp = go.GetComponent<T>();
        for (Transform t = go.transform.parent; t != null && comp == null; t = t.parent) comp = t.gameObject.GetComponent<T>();
        return comp;
    }

    public static Camera FindCameraForLayer(int layer)
    {
        int mask = 1 << layer;
        foreach (UICamera uc in UICamera.list)
        {
            Camera cam = uc.GetComponent<Camera>();
            if (cam != null && (cam.cullingMask & mask) != 0) return cam;
        }
        Camera main = Camera.main;
        return main != null && (main.cullingMask & mask) != 0 ? main : null;
    }
}

public static class NGUIMath
{
    /// <summary>Bounds of the active widgets under content, in relativeTo's local space.</summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
    {
        UIWidget[] widgets = content.GetComponentsInChildren<UIWidget>();
        if (widgets.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
        Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
        foreach (UIWidget w in widgets)
        {
            if (!w.enabled) continue;
            // Corners are taken as centred on the widget's transform, ignoring its pivot, unlike
            // NGUI, which uses the widget's pivot-aware world corners.
            float hx = w.width * 0.5f, hy = w.height * 0.5f;
            for (int i = 0; i < 4; ++i)
            {
                Vector3 p = relativeTo.InverseTransformPoint(w.transform.TransformPoint(new Vector3(i < 2 ? -hx : hx, (i & 1) == 0 ? -hy : hy, 0f)));
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
        }
        if (min.x > max.x) return new Bounds(Vector3.zero, Vector3.zero);
        return new Bounds((min + max) * 0.5f, max - min);
    }

    /// <summary>Moves from toward to by the share strength * deltaTime of the distance left.</summary>
    public static float SpringLerp(float from, float to, float strength, float deltaTime)
    {
        // This stub lerps by strength * deltaTime capped at 1, unlike NGUI, which compounds the
        // step per millisecond: strength 8 over 0.1 s moves 80% of the way here, about 55% in
        // NGUI.
        return Mathf.Lerp(from, to, Mathf.Clamp01(strength * deltaTime));
    }

    internal static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
    {
        return Vector3.Lerp(from, to, Mathf.Clamp01(strength * deltaTime));
    }

    /// <summary>Returns velocity as this step's distance, then damps it by the share strength * deltaTime.</summary>
    public static Vector3 SpringDampen(ref Vector3 velocity, float strength, float deltaTime)
    {
        Vector3 travelled = velocity;
        velocity = velocity * (1f - Mathf.Clamp01(strength * deltaTime));
        return travelled;
    }

    internal static Vector2 ConstrainRect(Vector2 minRect, Vector2 maxRect, Vector2 minArea, Vector2 maxArea)
    {
        Vector2 offset = Vector2.zero;
        float cx = maxRect.x - minRect.x, cy = maxRect.y - minRect.y, ax = maxArea.x - minArea.x, ay = maxArea.y - minArea.y;
        if (cx > ax) { minArea.x -= cx - ax; maxArea.x += cx - ax; }
        if (cy > ay) { minArea.y -= cy - ay; maxArea.y += cy - ay; }
        if (minRect.x < minArea.x) offset.x += minArea.x - minRect.x;
        if (maxRect.x > maxArea.x) offset.x -= maxRect.x - maxArea.x;
        if (minRect.y < minArea.y) offset.y += minArea.y - minRect.y;
        if (maxRect.y > maxArea.y) offset.y -= maxRect.y - maxArea.y;
        return offset;
    }
}

public static class NGUIDebug
{
    public static void Log(string text) { Debug.Log(text); }
}

/// <summary>Unscaled time, following the engine's loop.</summary>
public class RealTime : MonoBehaviour
{
    /// <summary>
    /// Returns the scaled Time.deltaTime, so it slows or stops with Time.timeScale, unlike NGUI's
    /// RealTime, whose delta ignores the time scale.
    /// </summary>
    public static float deltaTime { get { return Time.deltaTime; } }
}

public class BetterList<T>
{
    public T[] buffer = new T[8];
    public int size = 0;

    public void Add(T item)
    {
        if (size == buffer.Length) Array.Resize(ref buffer, size * 2);
        buffer[size++] = item;
    }

    public void Clear() { size = 0; }
}
