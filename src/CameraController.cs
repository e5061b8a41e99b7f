using System.Collections;
using UnityEngine;

/// <summary>
/// Map camera (on the Main Camera). It keeps its rotation and looks at <c>focus</c> from
/// <c>distance</c>; focus moves smoothly (MoveToFocus), by user pans, or follows an object.
/// </summary>
public class CameraController : MonoBehaviour
{
    public bool allowUserMove = true;
    public bool enableTilePickUp = true;
    public float distance = 20f;
    public float moveTime = 0.4f;
    /// <summary>World units per second of MoveDelta at amount 1.</summary>
    public float panSpeed = 20f;
    /// <summary>World units per pixel of a touch drag.</summary>
    public float dragSpeed = 0.05f;
    /// <summary>World distance from the screen centre to its edge; tolerances are fractions of it.</summary>
    public float viewRadius = 12f;
    public float focusTolerance = 0.3f;
    public Vector3 focus;

    Vector3 mFrom;
    Vector3 mTo;
    float mTime;
    float mDuration;
    bool mMoving;
    GameObject mFollow;

    void Awake()
    {
        focus = transform.position + transform.forward * distance;
    }

    void LateUpdate()
    {
        if (mFollow)
        {
            focus = mFollow.transform.position;
        }
        else if (mMoving)
        {
            mTime += Time.deltaTime;
            float t = Mathf.Clamp01(mTime / mDuration);
            focus = Vector3.Lerp(mFrom, mTo, t * t * (3f - 2f * t));
            mMoving = t < 1f;
        }
        transform.position = focus - transform.forward * distance;
    }

    /// <summary>
    /// Moves the view centre to target, unless it is already within tolerance (a fraction of
    /// viewRadius; &lt;0 = focusTolerance). duration &lt;0 = moveTime. stopAnimation ends a
    /// follow; with force false a running move or follow is not interrupted.
    /// </summary>
    public void MoveToFocus(Vector3 target, bool smooth = true, float tolerance = -1f, float duration = -1f, bool stopAnimation = true, bool force = true)
    {
        if (!force && (mMoving || mFollow))
        {
            return;
        }
        if (stopAnimation)
        {
            mFollow = null;
        }
        mMoving = false;
        if ((target - focus).magnitude <= (tolerance < 0f ? focusTolerance : tolerance) * viewRadius)
        {
            return;
        }
        if (!smooth)
        {
            focus = target;
            return;
        }
        mFrom = focus;
        mTo = target;
        mTime = 0f;
        mDuration = duration < 0f ? moveTime : duration;
        mMoving = true;
    }

    public IEnumerator MoveToFocusAndWait(Vector3 target, float tolerance = 0.1f)
    {
        MoveToFocus(target, true, tolerance);
        while (mMoving)
        {
            yield return null;
        }
    }

    /// <summary>User pan (gamepad stick): dir in world space, amount = stick value.</summary>
    public void MoveDelta(Vector3 dir, float amount)
    {
        if (!allowUserMove)
        {
            return;
        }
        mMoving = false;
        focus += dir * (amount * panSpeed * Time.deltaTime);
    }

    /// <summary>User pan by a touch drag on the map.</summary>
    public void Drag(Vector2 delta)
    {
        if (!allowUserMove)
        {
            return;
        }
        mMoving = false;
        focus -= new Vector3(delta.x, 0f, delta.y) * dragSpeed;
    }

    /// <summary>Keeps follow at the view centre (every caller passes no clip).</summary>
    public void StartCameraAnimation(string clipName, GameObject follow)
    {
        mFollow = follow;
        mMoving = false;
    }

    /// <summary>Ends the follow and brings the view back down to the ground.</summary>
    public void StopCameraAnimation()
    {
        mFollow = null;
        MoveToFocus(new Vector3(focus.x, 0f, focus.z), true, 0f);
    }
}
