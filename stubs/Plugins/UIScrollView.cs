// Stand-in for NGUI's UIScrollView, UIProgressBar, UISlider and SpringPanel (NGUI, not available here).
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical }
    public delegate void OnDragFinished();

    public Movement movement = Movement.Horizontal;
    public float momentumAmount = 35f;
    public UIProgressBar horizontalScrollBar;
    public UIProgressBar verticalScrollBar;
    public OnDragFinished onDragFinished;
    const float kCoastDamping = 8f;
    Vector3 mMomentum = Vector3.zero;
    UIPanel mPanel;

    public UIPanel panel { get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; } }
    public Vector3 currentMomentum { get { return mMomentum; } set { mMomentum = value; } }
    public bool canMoveHorizontally { get { return movement != Movement.Vertical; } }
    public bool canMoveVertically { get { return movement != Movement.Horizontal; } }

    /// <summary>Coasts with the momentum (world units), shifting the clip the other way, until it dies out.</summary>
    void LateUpdate()
    {
        // Unlike NGUI's scroll view, nothing here takes drags or springs the content back inside
        // the panel. Only momentum that was set from outside is spent.
        if (mMomentum.magnitude <= 0.0001f) return;
        Vector3 step = NGUIMath.SpringDampen(ref mMomentum, kCoastDamping, RealTime.deltaTime);
        Vector3 d = transform.InverseTransformPoint(step) - transform.InverseTransformPoint(Vector3.zero);
        if (!canMoveHorizontally) d.x = 0f;
        if (!canMoveVertically) d.y = 0f;
        d.z = 0f;
        transform.localPosition += d;
        if (panel != null) panel.clipOffset -= new Vector2(d.x, d.y);
        UpdateScrollbars();
        if (mMomentum.magnitude <= 0.0001f)
        {
            mMomentum = Vector3.zero;
            if (onDragFinished != null) onDragFinished();
        }
    }

    internal void UpdateScrollbars()
    {
        if (panel == null || (horizontalScrollBar == null && verticalScrollBar == null)) return;
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, transform);
        Vector4 r = panel.finalClipRegion;
        if (horizontalScrollBar != null) horizontalScrollBar.value = Fraction(b.min.x, b.max.x, r.x - r.z * 0.5f, r.z);
        if (verticalScrollBar != null) verticalScrollBar.value = 1f - Fraction(b.min.y, b.max.y, r.y - r.w * 0.5f, r.w);
    }

    static float Fraction(float min, float max, float viewMin, float viewSize)
    {
        float range = max - min - viewSize;
        return range > 0f ? Mathf.Clamp01((viewMin - min) / range) : 0f;
    }
}

public class UIProgressBar : MonoBehaviour
{
    public delegate void OnDragFinished();

    public UIWidget foregroundWidget;
    public OnDragFinished onDragFinished;
    [SerializeField] float mValue = 1f;

    /// <summary>0..1; shown as the fill of the foreground sprite.</summary>
    public float value
    {
        get { return mValue; }
        set
        {
            // Only a UISprite foreground is updated, through fillAmount. NGUI also resizes a
            // foreground that is not filled, moves the thumb and fires onChange.
            mValue = Mathf.Clamp01(value);
            UISprite fg = foregroundWidget as UISprite;
            if (fg != null) fg.fillAmount = mValue;
        }
    }

    public float alpha
    {
        get { return foregroundWidget != null ? foregroundWidget.alpha : 1f; }
        set { if (foregroundWidget != null) foregroundWidget.alpha = value; }
    }
}

/// <summary>
/// Adds nothing to the progress bar here. NGUI's UISlider also sets its value from presses and
/// drags.
/// </summary>
public class UISlider : UIProgressBar
{
}

/// <summary>Springs a panel's transform to a target, shifting its clip the other way, then calls onFinished.</summary>
public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public Vector3 target = Vector3.zero;
    public float strength;
    public OnFinished onFinished;

    void Update()
    {
        Transform t = transform;
        Vector3 before = t.localPosition;
        // Within one unit of the target, the spring lands on it.
        bool done = (target - before).magnitude < 1f;
        Vector3 after = done ? target : NGUIMath.SpringLerp(before, target, strength, RealTime.deltaTime);
        if (done) enabled = false;
        t.localPosition = after;
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null) panel.clipOffset -= new Vector2(after.x - before.x, after.y - before.y);
        UIScrollView sv = GetComponent<UIScrollView>();
        if (sv != null) sv.UpdateScrollbars();
        if (done && onFinished != null) onFinished();
    }

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}
