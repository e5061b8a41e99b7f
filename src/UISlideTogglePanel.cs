/*
 * A panel that slides by direction * maxOffset from its current position when isOpen changes. The
 * setter accepts a change only while the panel rests in Open or Closed, and then marks it as
 * needing a move. The next Update starts a TweenPosition, and its one-shot onFinished calls
 * ResetStatus to return to a rest state. Each move is relative, so the panel must start in the
 * layout that matches isOpenAtBeginning.
 */
using UnityEngine;

public class UISlideTogglePanel : MonoBehaviour
{
    private enum PanelStatus
    {
        Open,
        Closed,
        NeedsOpenning,
        IsOpenning,
        NeedsClosing,
        IsClosing
    }

    void Start()
    {
        // Start only sets the flag and state; the panel is not moved.
        mIsOpen = isOpenAtBeginning;
        if (isOpenAtBeginning)
        {
            status = PanelStatus.Open;
        }
        else
        {
            status = PanelStatus.Closed;
        }
    }

    [HideInInspector]
    [SerializeField]
    bool mIsOpen;
    public bool isOpen
    {
        get
        {
            return mIsOpen;
        }
        set
        {
            // Changes are taken only from rest in the opposite state. Setting the same value again
            // or changing it mid-slide does nothing.
            if ((status == PanelStatus.Open && value == false) || (status == PanelStatus.Closed && value == true))
            {
                mIsOpen = value;
                if (toggleActiveObject != null)
                {
                    // toggleActiveObject switches at the start of the slide, not when it finishes.
                    toggleActiveObject.SetActive(isOpen);
                }

                if (mIsOpen)
                {
                    status = PanelStatus.NeedsOpenning;
                }
                else
                {
                    status = PanelStatus.NeedsClosing;
                }
            }
        }
    }
    public bool useLerp = false;
    public GameObject toggleActiveObject;        //不为null时随开关状态激活或隐藏
    public bool isOpenAtBeginning = false;
    PanelStatus status;
    public float maxOffset = 800f;//记录要达到的最大偏移s
    public float moveSpeed = 500f;

    public Vector3 direction = Vector3.zero;//改变的方向 只能有一个方向

    public float moveSpeedRatio = 10f;

    public void ResetStatus()
    {

        // IsOpenning ends as Open; any other state, including IsClosing, ends as Closed.
        if (status == PanelStatus.IsOpenning)
        {
            status = PanelStatus.Open;
        }
        else
        {
            status = PanelStatus.Closed;
        }
    }

    void Update()
    {
        if (status == PanelStatus.NeedsOpenning)
        {
            // The end point is relative to where the panel is now, e.g. x 0 with direction (1,0,0)
            // and maxOffset 800 gives x 800.
            Vector3 endPos = transform.localPosition + direction * maxOffset;
            status=PanelStatus.IsOpenning;
            // moveSpeed is in milliseconds here: 500 gives a 0.5 s tween.
            TweenPosition tweenPos = TweenPosition.Begin(this.gameObject, moveSpeed / 1000, endPos);
            // The true argument makes the callback one-shot, so it is removed after it fires.
            EventDelegate.Add(tweenPos.onFinished, ResetStatus, true);
        }
        else if (status == PanelStatus.NeedsClosing)
        {
            Vector3 endPos = transform.localPosition - direction * maxOffset;
            status=PanelStatus.IsClosing;
            TweenPosition tweenPos =TweenPosition.Begin(this.gameObject, moveSpeed / 1000, endPos);
            EventDelegate.Add(tweenPos.onFinished, ResetStatus, true);
        }

    }
}
