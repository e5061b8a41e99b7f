// Stand-in for NGUI's UITweener, TweenPosition, TweenAlpha, TweenScale and EventDelegate (NGUI, not available here).
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();

    Callback mCallback;
    public bool oneShot;

    public EventDelegate(Callback call) { mCallback = call; }

    public bool Execute()
    {
        if (mCallback == null) return false;
        mCallback();
        return true;
    }

    /// <summary>Adds the callback unless the list has it already; one-shot ones go after their first call.</summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        if (list == null) return null;
        foreach (EventDelegate d in list) if (d != null && d.mCallback == callback) return d;
        EventDelegate ed = new EventDelegate(callback);
        ed.oneShot = oneShot;
        list.Add(ed);
        return ed;
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        for (int i = 0; i < list.Count; )
        {
            EventDelegate d = list[i];
            if (d != null)
            {
                d.Execute();
                if (i >= list.Count) break;
                if (list[i] != d) continue;
                if (d.oneShot) { list.RemoveAt(i); continue; }
            }
            ++i;
        }
    }
}

/// <summary>Base of the tweens: advances a factor 0..1 over duration on Update and samples it.</summary>
public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut }

    public Method method = Method.Linear;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    float mFactor;

    protected void Update()
    {
        // This always uses real time and plays once forward with no delay. NGUI's tweener also
        // offers a start delay, Loop and PingPong styles, reverse play and a choice of scaled
        // time.
        mFactor += (duration > 0f ? 1f / duration : 1000f) * RealTime.deltaTime;
        if (mFactor >= 1f)
        {
            mFactor = 1f;
            Sample(1f);
            enabled = false;
            EventDelegate.Execute(onFinished);
            return;
        }
        Sample(mFactor);
    }

    protected void Sample(float factor)
    {
        float v = Mathf.Clamp01(factor);
        // Only three methods exist here. NGUI also has EaseInOut, BounceIn and BounceOut, and it
        // then maps the value through an animation curve.
        if (method == Method.EaseIn) v = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - v));
        else if (method == Method.EaseOut) v = Mathf.Sin(0.5f * Mathf.PI * v);
        OnUpdate(v);
    }

    protected abstract void OnUpdate(float factor);

    protected static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null) comp = go.AddComponent<T>();
        comp.mFactor = 0f;
        comp.duration = duration;
        comp.enabled = true;
        return comp;
    }

    /// <summary>A zero duration jumps to the end at once, without onFinished.</summary>
    protected void EndIfInstant()
    {
        if (duration > 0f) return;
        Sample(1f);
        enabled = false;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float f) { transform.localPosition = from * (1f - f) + to * f; }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = Begin<TweenPosition>(go, duration);
        comp.from = go.transform.localPosition;
        comp.to = pos;
        comp.EndIfInstant();
        return comp;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float f) { transform.localScale = from * (1f - f) + to * f; }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = Begin<TweenScale>(go, duration);
        comp.from = go.transform.localScale;
        comp.to = scale;
        comp.EndIfInstant();
        return comp;
    }
}

/// <summary>Tweens the alpha of the widget or panel on the object (else of the first widget below it).</summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    float value
    {
        get
        {
            UIWidget w = GetComponent<UIWidget>();
            if (w != null) return w.alpha;
            UIPanel p = GetComponent<UIPanel>();
            if (p != null) return p.alpha;
            w = GetComponentInChildren<UIWidget>();
            return w != null ? w.alpha : 1f;
        }
        set
        {
            UIWidget w = GetComponent<UIWidget>();
            UIPanel p = w == null ? GetComponent<UIPanel>() : null;
            if (w == null && p == null) w = GetComponentInChildren<UIWidget>();
            if (w != null) w.alpha = value;
            else if (p != null) p.alpha = value;
        }
    }

    protected override void OnUpdate(float f) { value = Mathf.Lerp(from, to, f); }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.value;
        comp.to = alpha;
        comp.EndIfInstant();
        return comp;
    }
}
