using UnityEngine;


/// <summary>
/// Keeps a scroll list snapped to the child nearest the panel centre, springing the panel there.
/// </summary>
public class UICenterScaleList : MonoBehaviour
{
    public SpringPanel.OnFinished onFinished;

    public float springStrength = 8.0f;

    public float scaleDuration = 0.5f;

    /// <summary>
    /// Not read in this class.
    /// </summary>
    public float scale = 1.2f;
    public bool isDragOnCenter = false;

    public bool isCheckbox = false;
    UIScrollView mDrag;
    GameObject mCenteredObject;

    public GameObject centeredObject { get { return mCenteredObject; } }


    /// <summary>
    /// Recenter the draggable list on the center-most child.
    /// </summary>

    void OnEnable() { Recenter(); }

    void OnDragFinished()
    {
        if (isDragOnCenter)
        {
            Recenter();
        }
    }

    /// <summary>
    /// Lazily binds to the parent scroll view and takes over its drag-finished callbacks, replacing
    /// any handler set there before.
    /// </summary>
    public void Recenter()
    {
        if (mDrag == null)
        {
            mDrag = NGUITools.FindInParents<UIScrollView>(gameObject);

            if (mDrag == null)
            {
                Tk.LogWarning(GetType() + " requires " + typeof(UIScrollView) + " on a parent object in order to work", this);
                // Disables itself so later calls stop warning.
                enabled = false;
                return;
            }
            else
            {
                mDrag.onDragFinished = OnDragFinished;

                if (mDrag.horizontalScrollBar != null) mDrag.horizontalScrollBar.onDragFinished = OnDragFinished;
                if (mDrag.verticalScrollBar != null)
                    mDrag.verticalScrollBar.onDragFinished = OnDragFinished;
            }
        }
        if (mDrag.panel == null) return;

        // Calculate the panel's center in world coordinates

        Vector3[] corners = mDrag.panel.worldCorners;
        // Corners 0 and 2 are opposite corners, so their midpoint is the centre.
        Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;

        // Offset this value by the momentum
        Vector3 pickingPoint = panelCenter - mDrag.currentMomentum * (mDrag.momentumAmount * 0.1f);
        mDrag.currentMomentum = Vector3.zero;


        // Determine the closest child to the panel's center
        float min = float.MaxValue;
        Transform closest = null;
        Transform myTrans = transform;

        for (int i = 0, imax = myTrans.childCount; i < imax; ++i)
        {
            Transform t = myTrans.GetChild(i);
            // Squared distance gives the same ordering as distance without a square root; on equal
            // distance the earlier child wins.
            float sqrDist = Vector3.SqrMagnitude(t.position - pickingPoint);

            if (sqrDist < min)
            {
                min = sqrDist;
                closest = t;
            }
        }

        // Center the panel on the closest child
        CenterOn(closest, panelCenter);

    }

    /// <summary>
    /// Center the panel on the specified target.
    /// </summary>

    void CenterOn(Transform target, Vector3 panelCenter)
    {
        if (target != null && mDrag != null && mDrag.panel != null)
        {
            Transform panelTrans = mDrag.panel.cachedTransform;

            mCenteredObject = target.gameObject;

            // Figure out the difference between the chosen child and the panel's center in local coordinates
            Vector3 cp = panelTrans.InverseTransformPoint(target.position);
            Vector3 cc = panelTrans.InverseTransformPoint(panelCenter);
            Vector3 offset = cp - cc;

            // Offset shouldn't occur if blocked
            if (!mDrag.canMoveHorizontally) offset.x = 0f;
            if (!mDrag.canMoveVertically) offset.y = 0f;
            // Depth is never shifted, so only x and y move.
            offset.z = 0f;

            // Spring the panel to this calculated position
            SpringPanel.Begin(mDrag.panel.cachedGameObject,
                panelTrans.localPosition - offset, springStrength).onFinished = onFinished;

            if (isCheckbox)
            {
                // Each child is expected to carry a UICheckbox when isCheckbox is set.
                mCenteredObject.GetComponent<UICheckbox>().forceIsChecked = true;
            }

        }
        else
        {
            mCenteredObject = null;
        }
    }

    /// <summary>
    /// Centres a given item; toItem must not be null.
    /// </summary>
    public void CenterToItem(GameObject toItem, bool useLerp)
    {

        if (mDrag == null)
        {
            mDrag = NGUITools.FindInParents<UIScrollView>(gameObject);

            if (mDrag == null)
            {
                Tk.LogWarning(GetType() + " requires " + typeof(UIScrollView) + " on a parent object in order to work", this);
                enabled = false;
                return;
            }
            else
            {
                mDrag.onDragFinished = OnDragFinished;

                if (mDrag.horizontalScrollBar != null) mDrag.horizontalScrollBar.onDragFinished = OnDragFinished;
                if (mDrag.verticalScrollBar != null)
                    mDrag.verticalScrollBar.onDragFinished = OnDragFinished;
            }
        }

        if (mDrag.panel == null) return;

        Vector3[] corners = mDrag.panel.worldCorners;
        Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;
        mDrag.currentMomentum = Vector3.zero;

        Transform panelTrans = mDrag.panel.cachedTransform;

        mCenteredObject = toItem;

        // Figure out the difference between the chosen child and the panel's center in local coordinates
        Vector3 cp = panelTrans.InverseTransformPoint(toItem.transform.position);
        Vector3 cc = panelTrans.InverseTransformPoint(panelCenter);
        Vector3 offset = cp - cc;

        // Offset shouldn't occur if blocked
        if (!mDrag.canMoveHorizontally) offset.x = 0f;
        if (!mDrag.canMoveVertically) offset.y = 0f;
        offset.z = 0f;

        // Spring the panel to this calculated position
        if (!useLerp)
        {
            SpringPanel.Begin(mDrag.panel.cachedGameObject,
                panelTrans.localPosition - offset, springStrength).onFinished = onFinished;
            // Without lerp the view is also moved instantly, so the spring starts at its target.
            Translate(-offset);
        }
        else
        {
            SpringPanel.Begin(mDrag.panel.cachedGameObject,
                panelTrans.localPosition - offset, springStrength).onFinished = onFinished;
        }
    }


    /// <summary>
    /// Translate the scroll view by the specified amount.
    /// </summary>

    public void Translate(Vector3 offset)
    {
        // The clip range moves opposite to the transform so the visible area stays fixed on
        // screen.
        mDrag.transform.localPosition += offset;
        Vector4 cr = mDrag.panel.clipRange;
        cr.x -= offset.x;
        cr.y -= offset.y;
        mDrag.panel.clipRange = cr;
    }

}
