// Stand-in for NGUI's UICamera and UIEventListener (NGUI, not available here): host input to NGUI messages.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public enum ClickNotification { None, Always, BasedOnDelta }
    public delegate void OnScreenResize();

    public class MouseOrTouch
    {
        public Vector2 pos;
        public Vector2 delta;
        public Vector2 totalDelta;
        public GameObject current;
        public GameObject pressed;
        public ClickNotification clickNotification = ClickNotification.Always;
    }

    public static Camera currentCamera;
    public static RaycastHit lastHit;
    public static MouseOrTouch currentTouch = new MouseOrTouch();
    public static int currentTouchID = -100;
    public static OnScreenResize onScreenResize;
    /// <summary>While set, input reaches only mActiveObjList (and their children); a blocked press calls OnLockDelegate.</summary>
    public static bool mBlockEvent;
    public static List<GameObject> mActiveObjList = new List<GameObject>();
    public static Action<GameObject> OnLockDelegate;
    internal static readonly List<UICamera> list = new List<UICamera>();
    // A drag shorter than a quarter of a settings knob's 80-pixel travel (UISlideSetting.maxOffset) is still a tap.
    const float clickThreshold = 20f;
    static bool mDown;

    /// <summary>Touches down; the one being released still counts during its release.</summary>
    public static int touchCount { get { return mDown ? 1 : 0; } }

    void OnEnable() { list.Add(this); }
    void OnDisable() { list.Remove(this); }

    /// <summary>Host input: OnPress(pressed) to go; a release after a press on go without a drag also sends OnClick.</summary>
    public static void Press(GameObject go, bool pressed)
    {
        if (go == null || (pressed && !Hittable(go)) || Blocked(go, pressed)) { if (!pressed) EndTouch(); return; }
        Begin(go);
        if (pressed)
        {
            currentTouch.pressed = go;
            currentTouch.delta = currentTouch.totalDelta = Vector2.zero;
            currentTouch.clickNotification = ClickNotification.Always;
            // pos is the pressed object's screen position rather than a pointer position as in
            // NGUI, and lastHit carries only its point.
            currentTouch.pos = currentCamera != null ? (Vector2)currentCamera.WorldToScreenPoint(go.transform.position) : Vector2.zero;
            RaycastHit hit = new RaycastHit();
            hit.point = go.transform.position;
            lastHit = hit;
            mDown = true;
            Notify(go, "OnPress", true);
            return;
        }
        Notify(go, "OnPress", false);
        if (currentTouch.pressed == go && currentTouch.clickNotification != ClickNotification.None && Hit(go)) Notify(go, "OnClick", null);
        EndTouch();
    }

    public static void Click(GameObject go)
    {
        Press(go, true);
        Press(go, false);
    }

    /// <summary>Host input: OnDrag(delta) to go. A drag cancels the click, or with BasedOnDelta once it passes the threshold.</summary>
    public static void Drag(GameObject go, Vector2 delta)
    {
        if (!Hittable(go) || Blocked(go, false)) return;
        Begin(go);
        currentTouch.delta = delta;
        currentTouch.totalDelta += delta;
        currentTouch.pos += delta;
        Notify(go, "OnDrag", delta);
        if (currentTouch.clickNotification == ClickNotification.Always ||
            (currentTouch.clickNotification == ClickNotification.BasedOnDelta && currentTouch.totalDelta.magnitude > clickThreshold))
            currentTouch.clickNotification = ClickNotification.None;
    }

    static bool Hit(GameObject go)
    {
        Collider col = go.GetComponent<Collider>();
        return go.activeInHierarchy && (col == null || col.enabled);
    }

    static bool Hittable(GameObject go)
    {
        if (go != null && Hit(go)) return true;
        Debug.LogWarning("UICamera: no input to " + (go != null ? go.name + " (inactive or collider off)" : "null"));
        return false;
    }

    static bool Blocked(GameObject go, bool press)
    {
        if (!mBlockEvent) return false;
        for (Transform t = go.transform; t != null; t = t.parent) if (mActiveObjList.Contains(t.gameObject)) return false;
        if (press && OnLockDelegate != null) OnLockDelegate(go);
        return true;
    }

    static void Begin(GameObject go)
    {
        // Always 0 here, whereas NGUI uses negative ids for mouse buttons and the finger id for
        // touches.
        currentTouchID = 0;
        currentTouch.current = go;
        currentCamera = NGUITools.FindCameraForLayer(go.layer);
        if (currentCamera == null) currentCamera = list.Count > 0 ? list[0].GetComponent<Camera>() : Camera.main;
    }

    static void EndTouch()
    {
        currentTouch.pressed = null;
        mDown = false;
    }

    static void Notify(GameObject go, string funcName, object arg)
    {
        if (!NGUITools.GetActive(go)) return;
        if (arg == null) go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
        else go.SendMessage(funcName, arg, SendMessageOptions.DontRequireReceiver);
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);

    public VoidDelegate onClick;
    public BoolDelegate onPress;
    public VectorDelegate onDrag;

    void OnClick() { if (onClick != null) onClick(gameObject); }
    void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
    void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener l = go.GetComponent<UIEventListener>();
        if (l == null) l = go.AddComponent<UIEventListener>();
        return l;
    }
}
