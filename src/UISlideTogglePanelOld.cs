/*
 * Moves a panel each frame between its start position and start + direction * maxOffset, following
 * isOpen. Start records both positions, so the panel must be in its closed place when Start runs.
 * Lerp mode closes a fixed fraction of the remaining distance each frame. Step mode moves
 * moveSpeed per frame, tracks progress in m_fOffset and trims any overshoot.
 */
using UnityEngine;

public class UISlideTogglePanelOld : MonoBehaviour
{

    void Start()
    {
        m_fOffset = 0;
        mStartPosition = transform.localPosition;
        mDesPosition = mStartPosition + direction * maxOffset;
    }

    [HideInInspector][SerializeField] bool mIsOpen;
    public bool isOpen
    {
        get
        {
            return mIsOpen;
        }
        set
        {

            // The flag always takes the new value, so reversing mid-move is allowed; Update then
            // heads for the other end.
            mIsOpen = value;
            if (toggleActiveObject != null)
            {
                toggleActiveObject.SetActive(isOpen);
            }
        }
    }
    public bool useLerp = false;
    public GameObject toggleActiveObject;        //不为null时随开关状态激活或隐藏

    float m_fOffset;
    public float maxOffset = 800f;//记录要达到的最大偏移s
    public float moveSpeed = 500f;

    public Vector3 direction = Vector3.zero;//改变的方向 只能有一个方向

    public float moveSpeedRatio = 10f;

    Vector3 mStartPosition = Vector3.zero, mDesPosition = Vector3.zero;

    void Update()
    {
        if (isOpen == true)
        {
            if (useLerp)
            {
                // Each frame covers deltaTime * moveSpeedRatio of the remaining gap, e.g. 0.016 *
                // 10 = 16 %, approaching the target without reaching it exactly.
                // RealTime.deltaTime is used.
                transform.localPosition = Vector3.Lerp(transform.localPosition, mDesPosition, RealTime.deltaTime * moveSpeedRatio);
            }
            else
            {
                if (m_fOffset < maxOffset)
                {
                    // The step is per frame, not per second. Example: maxOffset 800 with moveSpeed
                    // 500 gives 500, then 1000.
                    transform.localPosition += direction * moveSpeed;
                    m_fOffset += moveSpeed;
                }

                if (m_fOffset > maxOffset)
                {
                    // Continuing the example: 1000 is trimmed back by 200 to exactly 800, so
                    // opening takes two frames.
                    transform.localPosition -= direction * (m_fOffset - maxOffset);
                    m_fOffset = maxOffset;
                }
            }

        }
        else
        {
            if (useLerp)
            {
                transform.localPosition = Vector3.Lerp(transform.localPosition, mStartPosition, RealTime.deltaTime * moveSpeedRatio);
            }
            else
            {
                if (m_fOffset > 0)
                {
                    transform.localPosition -= direction * moveSpeed;
                    m_fOffset -= moveSpeed;
                }

                if (m_fOffset < 0)
                {
                    // m_fOffset is negative here, so subtracting direction * m_fOffset moves
                    // forward. Example: closing from 800 gives 300, then -200, which is pushed
                    // back by 200 to 0.
                    transform.localPosition -= direction * m_fOffset;
                    m_fOffset = 0;
                }
            }
        }
    }
}
