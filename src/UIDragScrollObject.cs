/*
 * One item of a drag-scrolled list that also runs in edit mode. It forwards press and drag events
 * to the UIDragScrollPanel found among its parents. UpdateView turns an accumulated offset into
 * the item's local position, scale, rotation, UIPanel alpha and depth. Within threshold the item
 * only shrinks slightly; beyond it, it also fades, tilts and drops in depth.
 */
using UnityEngine;
using u3d_std;

[ExecuteInEditMode]
public class UIDragScrollObject : MonoBehaviour {

    public UIDragScrollPanel scrollPanel;

    public float mOffset = 0;

    private float mScaleRatio = 1;
    private float mAlphaRatio = 1;
    private Vector3 mRotateRatio = Vector3.zero;

    public float threshold = 110f;
    public float positionScale = 1.2f;
    public float rotateYThresRatio = 40.0f;

    public bool needRotateYZ = false;

    public float alphaRatio { get { return mAlphaRatio; } }
	// Use this for initialization
	void Start () {
        if (scrollPanel == null)
        {
            scrollPanel = NGUITools.FindInParents<UIDragScrollPanel>(gameObject);
        }
	}

    /// <summary>
    /// Forwards only while the component is enabled, the object is active and Start found a panel.
    /// </summary>
    void OnPress(bool pressed)
    {
        if (enabled && NGUITools.GetActive(gameObject) && scrollPanel != null)
        {
            scrollPanel.Press(pressed);
        }
    }



    void OnDrag(Vector2 delta)
    {
        if (enabled && NGUITools.GetActive(gameObject) && scrollPanel != null)
        {
            scrollPanel.Drag();
        }
    }


    public void UpdateView(float offset)
    {
        // offset is a delta, and mOffset keeps the running total, so repeated calls move the item
        // cumulatively.
        mOffset += offset;
        if (Mathf.Abs(mOffset) < threshold)
        {
            mScaleRatio = 1f - Mathf.Clamp01(Mathf.Abs(mOffset / 1200f));

            mAlphaRatio = 1f;            

            mRotateRatio = Vector3.zero;

        }
        else
        {
            // Matches the inner branch at the boundary, where both give 1 - threshold/1200. With
            // threshold 110 and mOffset 310, scale is about 0.742, alpha is 0 and the x tilt is
            // about 66.7 degrees.
            mScaleRatio = 1f - threshold / 1200f - Mathf.Clamp01((Mathf.Abs(mOffset) - threshold) / 1200f);

            mAlphaRatio = 1f - Mathf.Clamp01((Mathf.Abs(mOffset) - threshold) / 200f);
            
            
            if (mOffset > 0)
            {
                mRotateRatio.x = Mathf.Clamp((Mathf.Abs(mOffset) - threshold) / 3f, 0, 90f);
            }
            else 
			{
                mRotateRatio.x = - Mathf.Clamp((Mathf.Abs(mOffset) - threshold) / 3f, 0, 90f);
            }
            
			if (needRotateYZ)
            {
                mRotateRatio.y = Mathf.Clamp((Mathf.Abs(mOffset) - threshold) / rotateYThresRatio, 0, 10.0f);
                if (mOffset > 0)
                {
                    mRotateRatio.z = -Mathf.Clamp((Mathf.Abs(mOffset) - threshold) / 150f, 0, 10.0f);
                }
                else
                {
                    mRotateRatio.z = Mathf.Clamp((Mathf.Abs(mOffset) - threshold) / 150f, 0, 10.0f);
                }
            }
        }      


        transform.localPosition = new Vector3(0.0f, mOffset / positionScale, 0.0f);            

        transform.localScale= new Vector3(mScaleRatio,mScaleRatio,1);        
        
        transform.localRotation = Quaternion.Euler(mRotateRatio);

        // A UIPanel must be on the same object; it is fetched on every call.
        UIPanel panel = gameObject.GetComponent<UIPanel>();
        panel.alpha = mAlphaRatio;
        // Depth falls with distance: |mOffset| 0 gives 30, 100 gives 20, and 200 or more gives 10.
        panel.depth = Mathf.Clamp((int)((200f - Mathf.Abs(mOffset)) * 0.1), 0, 20) + 10;
    }
}
