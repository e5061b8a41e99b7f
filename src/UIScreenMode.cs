using UnityEngine;

/// <summary>
/// Scales the content according to the aspect ratio of the UI camera.
/// </summary>

[ExecuteInEditMode]
public class UIScreenMode : MonoBehaviour
{
    public Camera uiCamera;

    public bool runOnlyOnce = true;

    public GameObject container;

    public Vector2 ipadScale = new Vector2(0.5f, 0.5f);

    public Vector2 iphoneScale = new Vector2(0.7f, 0.7f);

    public Vector3 iphoneOffset = Vector3.zero;

    public float modeThreshold = 1.4f;
    
    /// <summary>
    /// Current screen mode.
    /// </summary>

    public UI.Mode mode;

    Transform mTrans;

    UIRoot mRoot;

    Rect mRect;

    /// <summary>
    /// Cache the transform and the UI camera, and listen to screen resizes.
    /// </summary>

    void Awake()
    {
        // Cache the values
        mTrans = transform;

        // Listen to screen changing events
        UICamera.onScreenResize += ScreenSizeChanged;

        // Save the UICamera, unless one is set
        if (uiCamera == null)
            uiCamera = UICamera.currentCamera;
    }

    void OnDestroy()
    {
        UICamera.onScreenResize -= ScreenSizeChanged;
    }

    void ScreenSizeChanged ()
    {
        // With runOnlyOnce the component disables itself after the first pass, so resizes call
        // Update directly to re-evaluate the scale.
        if (runOnlyOnce) Update();
    }

    /// <summary>
    /// Find the UI camera if none is set.
    /// </summary>

    void Start ()
    {
        if (uiCamera == null)
        {
            uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
        }
        Update();
    }

    /// <summary>
    /// Adjust the scale accordingly.
    /// </summary>

    void Update ()
    {
        if (!uiCamera)
            return;
        
        // The scale is written only when the mode flips, so a mode value that already matches the
        // aspect leaves the current scale as it is.
        if (uiCamera.aspect  > modeThreshold && mode == UI.Mode.iPad)
        {
            mode = UI.Mode.iPhone;
            // Z scale is set to 0, which flattens depth. This matters only if children rely on z.
            gameObject.transform.localScale = new Vector3(iphoneScale.x, iphoneScale.y, 0);
        }
        else if (uiCamera.aspect <= modeThreshold && mode == UI.Mode.iPhone)
        {
            mode = UI.Mode.iPad;
            gameObject.transform.localScale = new Vector3(ipadScale.x, ipadScale.y, 0);
        }

        if (runOnlyOnce && Application.isPlaying)
            enabled = false;
    }
}
