/*
 * Turns a UISlider into a two-state sliding button. Hide(true) starts a slide toward value 0 in
 * Update, fades the content out, shows the tip, plays the flash and disables the collider. It also
 * sets UICamera.mBlockEvent, adds mLinkObject to UICamera.mActiveObjList and subscribes
 * CancelDelegate to UICamera.OnLockDelegate. Hide(false) slides back toward 1, and the block is
 * lifted once Update passes 0.99. When another object fires OnLockDelegate, CancelDelegate clears
 * the whole active list, unsubscribes and shows the button again. Reset and OnDestroy also undo
 * this shared UICamera state.
 */
using UnityEngine;

/// <summary>
/// [UI]滑式按钮
/// 区域按钮，放置在某一区域最顶端，左右两侧划进出该区域。
/// 注意：此按钮其实为滑动条
/// </summary>
public class UISlideBtn : MonoBehaviour
{
    #region 私有变量
    // 整体的碰撞盒子
    private GameObject boxColiderGameObj;

    // slider对象
    private UISlider mSelf;

    //各状态的容器 用于控制内容的显示
    [SerializeField]
    private GameObject[] mContents;

    //是否滑动中
    private bool mIsActive;
    #endregion

    #region 公开变量

    //是否隐藏 用于判断滑动方
    private bool mIsHide;


    //滑动中的偏移值
    private float mOffsetVal = 0.05f;

    /// <summary>
    /// 配置目标Label
    /// 滑动结束后显示指定Label
    /// </summary>
    public GameObject m_targetLabel;
    #endregion

    #region 序列化变量
    [SerializeField]
    GameObject mLinkObject = null;

    [SerializeField]
    GameObject m_boxColiderGameObj;

    [SerializeField]
    Animation m_flash;
    #endregion

    #region 组件变量
    public UILabel mTipContent;
    public UILabel[] mTipContents;
    public UISprite mTipBg;
    public UISprite mTipCover;
    #endregion

    #region 生命周期函数

    /// <summary>
    /// Update reads mSelf every frame while sliding, so the object must carry a UISlider. When no
    /// collider object is assigned, this object's own BoxCollider is used.
    /// </summary>
    void Awake()
    {
        mSelf = gameObject.GetComponent<UISlider>();
        boxColiderGameObj = m_boxColiderGameObj;
        if (!boxColiderGameObj)
        {
            boxColiderGameObj = gameObject;
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// A button destroyed while hidden releases the lock registration and input block it took.
    /// </summary>
    void OnDestroy()
    {
        // Removing a handler that was never added does nothing, so this line runs whatever the
        // state. The list entry and the block exist only after a hide, so they are undone only in
        // that case.
        UICamera.OnLockDelegate -= CancelDelegate;
        if (mIsHide)
        {
            UICamera.mActiveObjList.Remove(mLinkObject);
            UICamera.mBlockEvent = false;
        }
    }

    /// <summary>
    /// Each frame moves the slider value by mOffsetVal until it passes 0.01 or 0.99. At 0.05 a
    /// step, a full slide takes about 20 frames.
    /// </summary>
    void Update()
    {
        // Nothing moves until Hide sets mIsActive. Each frame then steps the value by mOffsetVal
        // (0.05), so a full slide takes about 20 frames.
        if (mIsActive)
        {
            //显示状态
            if (mIsHide)
            {
                // A hidden button slides toward 0 and a shown one toward 1.
                mSelf.value -= mOffsetVal;
            }
            else//隐藏状态
            {
                mSelf.value += mOffsetVal;
            }

            //是否到达最终状态 结束滑动
            if (mSelf.value < 0.01f)
            {
                // At the low end only the target label is shown. mBlockEvent stays set until the
                // button is shown again, reaches the top, or Reset or OnDestroy runs.
                mIsActive = false;
                if (m_targetLabel != null)
                {
                    NGUITools.SetActive(m_targetLabel, true);
                }
            }
            if (mSelf.value > 0.99f)
            {
                mIsActive = false;
                // The top is reached only after Hide(false), so the block set by Hide(true) lasts
                // until the slide back has finished.
                UICamera.mBlockEvent = false;
                if (m_targetLabel != null)
                {
                    NGUITools.SetActive(m_targetLabel, false);
                }
            }
        }
    }
    #endregion

    #region public function

    /// <summary>
    /// 隐藏 or 显示
    /// </summary>
    /// <param name="hide">是否隐藏</param>
    public void Hide(bool hide)
    {
        // Repeated calls with the same state return here. Without this, a second Hide(true) would
        // add mLinkObject again and subscribe CancelDelegate twice.
        if (mIsHide == hide) 
        { 
            return; 
        }

        if (hide)
        {
            // Only hiding sets the block; showing leaves it on until Update passes 0.99.
            UICamera.mBlockEvent = hide;
        }

        if (m_targetLabel != null && !hide)
        {
            NGUITools.SetActive(m_targetLabel, false);
        }

        mIsHide = hide;
        mIsActive = true;
        HideContent(hide);
        // Disabling the collider is also what registers the lock (see ActiveBoxColider).
        ActiveBoxColider(!hide);
        HideTip(!hide, true);
        Flash(hide);

    }

    /// <summary>
    /// 重置按钮状态
    /// </summary>
    public void Reset()
    {
        // Passing null never matches a live collider object, so this always clears the active list
        // and calls Hide(false). Hide(false) returns at once if the button is already shown.
        CancelDelegate(null);
        UICamera.mBlockEvent = false;
        HideTip(true, false);
    }


    /// <summary>
    /// 管理碰撞盒子触发状态
    /// </summary>
    /// <param name="active"></param>
    private void ActiveBoxColider(bool active)
    {
        // The collider object must have a BoxCollider.
        boxColiderGameObj.GetComponent<BoxCollider>().enabled = active;
        if (!active)
        {
            // Only the disable path registers. Showing again does not unregister; that is done by
            // CancelDelegate's Clear or by OnDestroy.
            UICamera.mActiveObjList.Add(mLinkObject);
            UICamera.OnLockDelegate += CancelDelegate;
        }
    }

    /// <summary>
    /// 控制内容显示 内容指 label sprite 动效
    /// </summary>
    /// <param name="hide">是否隐藏</param>
    private void HideContent(bool hide)
    {
        foreach(GameObject content in mContents)
        {
            TweenAlpha.Begin(content, 0.2f, hide ? 0 : 1);
        }
    }

    /// <summary>
    /// 其它按钮销毁
    /// </summary>
    private void CancelDelegate(GameObject go)
    {
        // A lock raised by this button's own collider object is ignored, so the button does not
        // cancel itself.
        if( go == boxColiderGameObj)
        {
            return;
        }
        // Clear empties the whole shared list, including entries added by other objects.
        UICamera.mActiveObjList.Clear();
        UICamera.OnLockDelegate -= CancelDelegate;
        Hide(false);
    }

    public void Flash(bool flash)
    {
        if (m_flash == null)
        {
            return;
        }

        if (flash)
        {
            m_flash.Play();
        }
        else
        {
            m_flash.Stop();
        }
    }

    /// <summary>
    /// 显示Tip信息
    /// </summary>
    /// <param name="hide"></param>
    public void HideTip(bool hide, bool animation)
    {
        // With animation the tip fades over 0.3 s; without it, alpha is set at once. mTipContents
        // is iterated with no null check, so it must be assigned, even if empty.
        if (animation == true) 
        {
            if (mTipContent != null) TweenAlpha.Begin(mTipContent.gameObject, 0.3f, hide ? 0 : 1);
            foreach (UILabel c in mTipContents)
                TweenAlpha.Begin(c.gameObject, 0.3f, hide ? 0 : 1);
            if (mTipBg != null) TweenAlpha.Begin(mTipBg.gameObject, 0.3f, hide ? 0 : 1);
            if (mTipCover != null) TweenAlpha.Begin(mTipCover.gameObject, 0.3f, hide ? 0 : 1);
        }
        else 
        {
            if (mTipContent != null)
                mTipContent.alpha = hide ? 0 : 1;
            foreach (UILabel c in mTipContents)
                c.alpha = hide ? 0 : 1;
            if (mTipBg != null) mTipBg.alpha = hide ? 0 : 1;
            if (mTipCover != null) mTipCover.alpha = hide ? 0 : 1;
        }
    }
    #endregion
}
