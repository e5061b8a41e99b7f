/*
 * A row of options with an indicator that follows the selection. The row `target` can be dragged
 * horizontally using NGUI's OnPress and OnDrag messages on this object. The drag keeps two
 * offsets: m_offset adds up the raw drag, while m_realOffset and the target stop at 0 and
 * maxOffset. On release, the point under the touch is snapped to the nearest option, which moves
 * the indicator and raises OnValueChange. OnGridClick does the same for a given option. SetValue
 * selects by index without raising the event.
 */
using UnityEngine;

using Debug = UnityEngine.Debug;

/// <summary>
/// [施政选项 - 功能按钮切换使用控件]
/// 滑动排列多个点击按钮，以指示器跟随点击
/// </summary>
public class UISlideButton : MonoBehaviour
{
    #region 委托
    /// <summary>
    /// 选中按钮变化事件
    /// </summary>
    public delegate void OnValueChangeDelegate(int newValue);
    #endregion

    #region 生命周期函数
    /// <summary>
    /// A drag always starts counting from offset 0.
    /// </summary>
    void Start()
    {
        m_offset = 0;
    }

    void Update()
    {
    }
    #endregion
    
    #region 公开变量
    /// <summary>
    /// 滑动最大值
    /// <remarks>
    /// 数值 = UIScrollView.panel.width / 滑动区域的宽度
    /// </remarks>
    /// </summary>
    public float maxOffset = 80;

    /// <summary>
    /// 缩放值
    /// </summary>
    public UnityEngine.Vector3 scale = UnityEngine.Vector3.one;

    /// <summary>
    /// 滑动对象
    ///- 不实际滑动当前脚本依附的物体，而是此对象
    /// </summary>
    public Transform target;

    /// <summary>
    /// 指示器
    /// </summary>
    public GameObject indicator;

    /// <summary>
    /// 偏移值
    /// </summary>
    public float m_realOffset;

    /// <summary>
    /// 偏移值
    /// </summary>
    public float m_offset;

    /// <summary>
    /// 选项列表
    /// </summary>
    public GameObject[] options;

    /// <summary>
    /// 选中选项的ID
    /// </summary>
    public int selectedIndex;

    /// <summary>
    /// 选中选项的变化
    /// </summary>
    public OnValueChangeDelegate OnValueChange;

    /// <summary>
    /// 是否可以滑动
    /// </summary>
    public bool isEnabled = true; 
    #endregion

    #region 私有变量
    /// <summary>
    /// 点击开始与结束修改时间变量
    /// </summary>
    bool mPressed = false;

    /// <summary>
    /// 拖动门，上次鼠标点击点
    /// </summary>
    Vector3 mLastPos;

    /// <summary>
    /// panel属性变量
    /// </summary>
    UIPanel mPanel;

    /// <summary>
    /// 平行于Panel的屏幕，与屏幕的距离为物体在Panel上的深度
    /// </summary>
    Plane mPlane;
    #endregion

    #region 响应事件
    /// <summary>
    /// 分开选项滑动的系统时间
    /// </summary>
    void OnPress(bool pressed)
    {
        // Input is ignored while the component is disabled, the object is inactive or no target is
        // set. The isEnabled flag is not part of this check.
        if (enabled && NGUITools.GetActive(gameObject) && target != null)
        {
            //是否按压状态
            mPressed = pressed;
            //按压
            if (pressed)
            {
                //按压后物体的世界坐标
                mLastPos = UICamera.lastHit.point;

                // The drag plane faces back along mPanel's rotation when it is set, otherwise
                // along the camera's, and passes through the pressed point. OnDrag projects
                // touches onto this plane, so a press must happen before any drag.
                Transform thisCameraTransform = UICamera.currentCamera.transform;
                mPlane = new Plane(((mPanel != null) ? mPanel.cachedTransform.rotation : thisCameraTransform.rotation) * Vector3.back, mLastPos);
                isEnabled = true;
            }
            //释放
            else
            {
                // On release, the current touch is projected onto the plane. What gets snapped is
                // the release point, not the indicator.
                Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
                float dist;
                // If the ray runs parallel to the plane, Raycast returns false and the release
                // does not snap.
                if (mPlane.Raycast(ray, out dist))
                {
                    // 获取距离限制的世界坐标
                    Vector3 newLoc = ray.GetPoint(dist);
                    // 世界位置，转换为本区域的逻辑坐标
                    Vector3 localLoc = gameObject.transform.InverseTransformPoint(newLoc);

                    // centerOn sets m_realOffset to the nearest option's x. Copying it into
                    // m_offset makes the next drag start from the snapped value and drops any
                    // overshoot.
                    centerOn(localLoc.x);

                    m_offset = m_realOffset;
                }
            }


            //播放触碰到各元素时的声音
            TkAudioSystem.PlayResource("Audio/Source/UI/Advance_confirm");
        }
    }

    /// <summary>
    /// 实现拖动操作
    /// </summary>
    void OnDrag(Vector2 vec)
    {
        // A drag frame does nothing if the touch ray misses mPlane.
        if (enabled && NGUITools.GetActive(gameObject) && target != null)
        {
            //修改拖动方式
            UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
            //当前点击的觉视野界面射线
            Ray currentRay = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);

            float dist = 0;
            if (mPlane.Raycast(currentRay, out dist))
            {
                // 获取距离限制的世界坐标
                Vector3 newLoc = currentRay.GetPoint(dist);
                // 世界位置，转换为本区域的逻辑坐标
                Vector3 newLocalLoc = gameObject.transform.InverseTransformPoint(newLoc);
                // mLastPos is stored in world space, so both points are converted here. That makes
                // move use this object's local units.
                Vector3 lastLocalLoc = gameObject.transform.InverseTransformPoint(mLastPos);
                //物体轨迹最大值
                Vector3 move = newLocalLoc - lastLocalLoc;
                //跟新为最后的移动的位置
                mLastPos = newLoc;
                //逻辑区域进行缩放
                if (move.x != 0 || move.y != 0)
                    move.Scale(scale);

                #region 滑动赋值
                //防止滑动超出范围
                if (m_offset + move.x > maxOffset)
                {
                    // Example with maxOffset 80, both offsets at 70 and move.x 20: 90 > 80, so the
                    // target moves only 10 and m_realOffset becomes 80. m_offset still grows to 90
                    // below. Once past the edge, this check fails and the target stays put.
                    if (m_offset < maxOffset)
                    {
                        target.localPosition += new Vector3(maxOffset - m_realOffset, 0, 0);
                        m_realOffset = maxOffset;
                    }
                }
                else if (m_offset + move.x < 0)
                {
                    // This is the mirror case at 0: the target moves back by m_realOffset exactly
                    // once, and m_offset keeps counting below 0.
                    if (m_offset > 0)
                    {
                        target.localPosition += new Vector3(-m_realOffset, 0, 0);
                        m_realOffset = 0;
                    }
                }
                //复位系统中的最大值
                else if (m_offset < 0)
                {
                    // Reached when an earlier overshoot left m_offset below 0 but this move lands
                    // the sum back inside [0, maxOffset].
                    target.localPosition += new Vector3(move.x + m_offset, 0, 0);
                    m_realOffset = move.x + m_offset;
                }
                else if (m_offset > maxOffset)
                {
                    // Reached when m_offset was left above maxOffset and this move brings the sum
                    // back inside the range.
                    m_realOffset = move.x + m_offset;
                    target.localPosition += new Vector3(m_realOffset - maxOffset, 0, 0);
                }
                //正常滑动
                else
                {
                    // Inside the range the whole move vector is applied, including y, while only x
                    // is added to the offsets.
                    target.localPosition += move;
                    m_realOffset += move.x;
                }
                #endregion

                //记录本次滑动系统中数值
                m_offset += move.x;
            }
        }
    }
    #endregion

    #region public function
    /// <summary>
    ///  选项点击之后，指示光标移动到该按钮上
    /// </summary>
    private void OnGridClick(GameObject go)
    {
        // The indicator eases to the clicked option's local position over 0.1 s.
        TweenPosition.Begin(indicator, 0.1f, go.transform.localPosition).method = UITweener.Method.EaseOut;
        changeOffset(go.transform.localPosition.x);

        // If go is not in options, selectedIndex keeps its old value and OnValueChange still fires
        // with it.
        for (int i = 0; i < options.Length; i++)
            if (options[i] == go)
            {
                selectedIndex = i;
                break;
            }
        if (OnValueChange != null)
            OnValueChange(selectedIndex);
    }


    /// <summary>
    /// 使当前选择按钮为指定按钮
    /// </summary>
    /// <param name="x"></param>
    void changeOffset(float x)
    {
        // Both offsets are set to the same value with no range clamp.
        m_offset = x;
        m_realOffset = x;
    }

    /// <summary>
    /// 点击页面空白处时，自动移动到能显示最全的按钮位置
    /// </summary>
    /// <param name="x">模拟位置，类似点击</param>
    void centerOn(float x)
    {
        // This is a linear search for the option whose x is closest to x. Because the test is
        // strict, ties keep the earlier index. Example: options at 0, 100 and 200 with x = 140
        // give distances 140, 40 and 60, so index 1 is chosen. With an empty array nothing changes
        // and no event fires.
        Transform nearest = null;
        float minDis = float.MaxValue;
        for (int i = 0; i < options.Length; i++)
        {
            Transform btn = options[i].transform;
            float dis = Mathf.Abs(btn.localPosition.x - x);
            if (dis < minDis)
            {
                minDis = dis;
                nearest = btn;
                selectedIndex = i;
            }
        }
        if (nearest != null)
        {
            TweenPosition.Begin(indicator, 0.1f, nearest.localPosition).method = UITweener.Method.EaseOut;
            changeOffset(nearest.localPosition.x);
            if (OnValueChange != null)
                OnValueChange(selectedIndex);
        }
    }

    /// <summary>
    /// 外部修改选项使用
    /// - 立即修改指示窗口位置
    /// - 立即修改滑动值
    /// 注：没有点击事件
    /// </summary>
    /// <param name="newValue"></param>
    public void SetValue(int newValue)
    {
        // An index outside the array is ignored.
        if (newValue < 0 || newValue >= options.Length)
            return;
        selectedIndex = newValue;
        indicator.transform.localPosition = options[selectedIndex].transform.localPosition;
        // Only m_offset follows the new indicator x; m_realOffset and target are not touched.
        m_offset = indicator.transform.localPosition.x;
    }

    #endregion
}
