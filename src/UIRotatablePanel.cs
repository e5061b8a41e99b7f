/*
 * Turns drags on the panel's contents into rotations instead of movement. Press and Drag come from
 * UIRotatableContents. Drag projects the touch onto a plane set at press time, masks the offset
 * per axis, adds to momentum and calls MoveAbsolute, which turns the offset into an angle passed
 * to OnRotate. After release, LateUpdate spends the momentum. RestrictWithinBounds asks
 * ConstraintOffset(0) how far the angle is out of range and either snaps back or starts the
 * one-step-per-frame slide in Update. OnRotate and ConstraintOffset are invoked without null
 * checks.
 */
using UnityEngine;

/// <summary>
/// Turns drags on the panel's contents into rotations, with momentum and spring back into bounds.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(UIPanel))]
public class UIRotatablePanel : MonoBehaviour
{
    /// <summary>
    /// Only MomentumAndSpring slides back gradually. The other values snap back at once.
    /// </summary>
    public enum DragEffect
    {
        None,
        Momentum,
        MomentumAndSpring,
    }

    public enum ShowCondition
    {
        Always,
        OnlyIfNeeded,
        WhenDragging,
    }
    
    public delegate void OnDragFinished ();
    public delegate void OnRotateDelegate (float angle);
    /// <summary>
    /// Given 0, returns the angle that brings the rotation back within limits, or 0 when it is
    /// already inside.
    /// </summary>
    public delegate float ConstraintOffsetDelegate (float angle);

    public DragEffect dragEffect = DragEffect.MomentumAndSpring;
    public bool restrictWithinPanel = true;
    public bool smoothDragStart = true;
    public bool iOSDragEmulation = true;
    /// <summary>
    /// Controls how much each drag step adds to momentum, at 0.01 * momentumAmount per step.
    /// </summary>
    public float momentumAmount = 35f;

    // Slide functionality.
    public OnRotateDelegate OnRotate;

    public ConstraintOffsetDelegate ConstraintOffset;

    private bool m_isSliding = false;
    private float m_SlidingDistance = 0;

    /// <summary>
    /// Per-axis mask on drag offsets. The default keeps only x.
    /// </summary>
    public Vector3 scale = new Vector3(1f, 0f, 0f);

    /// <summary>
    /// Weights that turn an offset into an angle: x * translateParams.x + y * translateParams.y.
    /// </summary>
    public Vector2 translateParams = Vector2.zero;

    public bool disableDragIfFits = false;

    /// <summary>
    /// A one-shot flag that LateUpdate consumes to force the bounds to be recalculated.
    /// </summary>
    public bool repositionClipping = false;

    public OnDragFinished onDragFinished;

    Transform mTrans;
    UIPanel mPanel;
    Plane mPlane;
    Vector3 mLastPos;
    bool mPressed;
    Vector3 mMomentum = Vector3.zero;
    float mScroll = 0f;
    Bounds mBounds;
    bool mCalculatedBounds = false;
    /// <summary>
    /// Recomputed on every Press. While false, Drag and momentum do nothing.
    /// </summary>
    bool mShouldMove = false;
    bool mDragStarted = false;
    /// <summary>
    /// -10 means no touch owns the drag.
    /// </summary>
    int mDragID = -10;

    // Momentum support
    Vector2 mDragStartOffset = Vector2.zero;

    public UIPanel panel { get { return mPanel; } }

    /// <summary>
    /// Calculate the bounds used by the widgets.
    /// </summary>

    public Bounds bounds
    {
        get
        {
            // Cached until Press or repositionClipping clears mCalculatedBounds.
            if (!mCalculatedBounds)
            {
                mCalculatedBounds = true;
                mBounds = NGUIMath.CalculateRelativeWidgetBounds(mTrans, mTrans);
            }
            return mBounds;
        }
    }

    /// <summary>
    /// Whether the panel will actually be able to move anywhere.
    /// </summary>

    bool shouldMove
    {
        get
        {
            if (!disableDragIfFits) return true;

            if (mPanel == null)
            {
                mPanel = GetComponent<UIPanel>();
            }
            Vector4 clip = mPanel.clipRange;
            Bounds b = bounds;
            // A zero clip size falls back to the full screen. Otherwise half the clip size is
            // used, for example a clip width of 400 gives hx 200.
            float hx = (clip.z == 0f) ? Screen.width : clip.z * 0.5f;
            float hy = (clip.w == 0f) ? Screen.height : clip.w * 0.5f;

            if (!Mathf.Approximately(scale.x, 0f))
            {
                if (b.min.x < clip.x - hx) return true;
                if (b.max.x > clip.x + hx) return true;
            }
            
            if (!Mathf.Approximately(scale.y, 0f))
            {
                if (b.min.y < clip.y - hy) return true;
                if (b.max.y > clip.y + hy) return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Current momentum, exposed just in case it's needed.
    /// </summary>

    public Vector3 currentMomentum { get { return mMomentum; } set { mMomentum = value; mShouldMove = true; } }

    /// <summary>
    /// Cache the transform and the reference to the panel.
    /// </summary>

    void Awake()
    {
        mTrans = transform;
        mPanel = GetComponent<UIPanel>();
    }

    void OnDestroy()
    {

    }

    void Start()
    {
    }

    void Update()
    {
        float step = 1;

        // Example: an offset of 3.4 rotates by 1, 1 and 1 on three frames, then by the last 0.4,
        // rechecking the offset each frame.
        if (m_isSliding)
        {
            // ConstraintOffset(0) returns the rotation that brings the angle back inside the
            // limits. Zero means it is inside.
            m_SlidingDistance = ConstraintOffset(0);

            // When less than one step remains, the leftover is applied exactly and sliding stops;
            // otherwise one step is taken towards the limits.
            if (Mathf.Abs(m_SlidingDistance) < step)
            {
                // Final pos.
                OnRotate(m_SlidingDistance);

                m_SlidingDistance = 0;
                m_isSliding = false;
            }

            // Trace.
            else if (m_SlidingDistance < 0)
            {
                OnRotate(-step);
            }
            else
            {
                OnRotate(step);
            }
        }
    }

    /// <summary>
    /// Returns true if the angle was outside the limits by more than 0.001.
    /// </summary>
    public bool RestrictWithinBounds(bool instant)
    {
        float angle = ConstraintOffset(0);

        if (Mathf.Abs(angle) > 0.001f)
        {
            if (!instant && dragEffect == DragEffect.MomentumAndSpring)
            {
                m_isSliding = true;
            }
            else
            {
                OnRotate(angle);
                mMomentum = Vector3.zero;
                mScroll = 0f;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Move absolute.
    /// </summary>

    public void MoveAbsolute(Vector3 absolute)
    {
        // Example: offset (2, 5) with translateParams (0.5, 0) rotates by 1.
        OnRotate((absolute.x * translateParams.x) + (absolute.y * translateParams.y));
    }

    /// <summary>
    /// Start or finish dragging the contents.
    /// </summary>

    public void Press(bool pressed)
    {
        if (smoothDragStart && pressed)
        {
            mDragStarted = false;
            mDragStartOffset = Vector2.zero;
        }

        if (enabled && NGUITools.GetActive(gameObject))
        {
            // Only the touch that claimed the drag can release the ID.
            if (!pressed && mDragID == UICamera.currentTouchID) mDragID = -10;

            // Runs on both press and release. When nothing needs to move, it returns before
            // mPressed is updated.
            mCalculatedBounds = false;
            mShouldMove = shouldMove;
            if (!mShouldMove) return;
            mPressed = pressed;

            if (pressed)
            {
                // Remove all momentum on press
                mMomentum = Vector3.zero;
                mScroll = 0f;
                // A new press cancels any slide back into bounds.
                m_isSliding = false;
                m_SlidingDistance = 0;

                // Remember the hit position
                mLastPos = UICamera.lastHit.point;

                // Create the plane to drag along
                mPlane = new Plane(mTrans.rotation * Vector3.back, mLastPos);
            }
            // If the object should support the dragging of the contents, do so
            else if (UICamera.currentTouch.clickNotification == UICamera.ClickNotification.None)
            {
                // Springing back only happens when the released touch is no longer treated as a
                // click.
                if (restrictWithinPanel && dragEffect == DragEffect.MomentumAndSpring)
                    RestrictWithinBounds(false);

                if (onDragFinished != null) onDragFinished();
            }
        }
    }

    /// <summary>
    /// Drag the object along the plane.
    /// </summary>

    public void Drag()
    {
        if (enabled && NGUITools.GetActive(gameObject) && mShouldMove)
        {
            if (mDragID == -10) mDragID = UICamera.currentTouchID;
            // Lets NGUI decide from the amount of movement whether this touch still counts as a
            // click.
            UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;

            // Prevents the drag "jump".
            if (smoothDragStart && !mDragStarted)
            {
                mDragStarted = true;
                // The movement made before the first Drag call is subtracted from every later
                // position, so the rotation starts from zero instead of jumping.
                mDragStartOffset = UICamera.currentTouch.totalDelta;
            }

            Ray ray = smoothDragStart ?
                UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos - mDragStartOffset) :
                UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);

            float dist = 0f;

            if (mPlane.Raycast(ray, out dist))
            {
                Vector3 currentPos = ray.GetPoint(dist);
                Vector3 offset = currentPos - mLastPos;
                mLastPos = currentPos;

                // The mask is applied in local space and then converted back to world space.
                if (offset.x != 0f || offset.y != 0f)
                {
                    offset = mTrans.InverseTransformDirection(offset);
                    offset.Scale(scale);
                    offset = mTrans.TransformDirection(offset);
                }

                // Adjust the momentum
                mMomentum = Vector3.Lerp(mMomentum, mMomentum + offset * (0.01f * momentumAmount), 0.67f);
                
                // Move the panel
                if (!iOSDragEmulation)
                {
                    MoveAbsolute(offset);
                }
                else
                {
                    // When the panel's widgets lie outside its clip area, drags move at half speed
                    // and momentum is halved.
                    Vector3 constraint = mPanel.CalculateConstrainOffset(bounds.min, bounds.max);

                    if (constraint.magnitude > 0.001f)
                    {
                        MoveAbsolute(offset * 0.5f);
                        mMomentum *= 0.5f;
                    }
                    else
                    {
                        MoveAbsolute(offset);
                    }
                }

                // We want to constrain the UI to be within bounds
                if (restrictWithinPanel &&
                    mPanel.clipping != UIDrawCall.Clipping.None &&
                    dragEffect != DragEffect.MomentumAndSpring)
                {
                    RestrictWithinBounds(true);
                }
            }
        }
    }

    /// <summary>
    /// Apply the dragging momentum.
    /// </summary>

    void LateUpdate()
    {
        if (repositionClipping)
        {
            repositionClipping = false;
            mCalculatedBounds = false;
        }

        // Only the clipping refresh runs in edit mode.
        if (!Application.isPlaying) return;
        float dt = RealTime.deltaTime;

        if (mShouldMove && !mPressed)
        {
            // Momentum
            mMomentum -= scale * (mScroll * 0.05f);

            // Apply the momentum
            if (mMomentum.magnitude > 0.0001f)
            {
                // SpringDampen returns this frame's share of the momentum and decays mMomentum in
                // place.
                mScroll = NGUIMath.SpringLerp(mScroll, 0f, 20f, dt);
                Vector3 offset = NGUIMath.SpringDampen(ref mMomentum, 9f, dt);
                MoveAbsolute(offset);

                if (restrictWithinPanel && mPanel.clipping != UIDrawCall.Clipping.None)
                    RestrictWithinBounds(false);
                // onDragFinished fires on the frame the momentum runs out.
                if (mMomentum.magnitude < 0.0001f)
                    if (onDragFinished != null) onDragFinished();

                return;
            }

            mScroll = 0f;
            mMomentum = Vector3.zero;
        }
        else
        {
            mScroll = 0f;
        }

        // Momentum keeps decaying even while pressed.
        NGUIMath.SpringDampen(ref mMomentum, 9f, dt);
    }
}
