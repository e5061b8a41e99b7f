/*
 * A two-position slider for the Music or Sound setting: the indicator can be dragged, or either
 * end (minGrid or maxGrid) clicked. Offsets are local x divided by 768, and maxOffset is converted
 * to that unit in Start. Every offset set through changeOffset also passes the raw x to
 * OnOffsetChange. For an object named "Music" or "Sound", that mutes or unmutes through UCivGame:
 * x rounding to a nonzero multiple of 80 mutes. A drag only moves `target` and the offsets; the
 * setting changes when a release snaps to the nearest child of optionRoot.
 */
using UnityEngine;

using Debug = UnityEngine.Debug;

/// <summary>
/// [音量条控件]
/// </summary>
public class UISlideSetting : MonoBehaviour
{
    #region 生命周期函数
    // Use this for initialization
    void Start()
    {
        //可拖动的滑块对象
        UCivGameUI.instance.AddDragListener(indicator, OnDrag);
        // Only the indicator receives press and drag, so go in OnPress is the indicator.
        UCivGameUI.instance.AddPressListener(indicator, OnPress);
        //可点击的两侧的滑动两极 对象
        UCivGameUI.instance.AddClickListener(minGrid, OnGridClick);
        // Both ends share OnGridClick, so clicking either one jumps the indicator there.
        UCivGameUI.instance.AddClickListener(maxGrid, OnGridClick);
        m_offset = 0;

        // Example: the default 80 becomes 80 / 768 ≈ 0.104 in offset units.
        maxOffset /= 768;

        //如果是BGM则初始化
        if (this.gameObject.name == "Music" && UCivGame.persistentData.enableMusic == false
            || this.gameObject.name == "Sound" && UCivGame.persistentData.enableSound == false)
        {
            // && binds tighter than ||, so this runs for Music with music off or Sound with sound
            // off. Both offsets start at the max end.
            m_offset = m_realOffset = maxOffset;

            Vector3 position = indicator.transform.localPosition;
            // Multiplying by 768 gives back the inspector value, e.g. x 80. This path does not
            // call changeOffset, so nothing is muted here.
            position.x = maxOffset * 768;
            indicator.transform.localPosition = position;
        }
    }
   
    // Update is called once per frame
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

    public UnityEngine.Transform target;	//滑动对象

    /// <summary>
    /// 滑动对象
    ///- 不实际滑动当前脚本依附的物体，而是此对象
    /// </summary>
    public UnityEngine.GameObject indicator;	

    /// <summary>
    /// 配置选项父物体
    /// </summary>
    public UnityEngine.GameObject optionRoot;

    /// <summary>
    /// 最小限制
    /// </summary>
    public UnityEngine.GameObject minGrid;

    /// <summary>
    /// 最大限制
    /// </summary>
    public UnityEngine.GameObject maxGrid;

    /// <summary>
    /// 偏移值
    /// </summary>
    public float m_realOffset;

    /// <summary>
    /// 偏移值
    /// </summary>
    public float m_offset;

    /// <summary>
    /// 选中选项的ID
    /// </summary>
    public int selectedIndex;

    public UnityEngine.GameObject audioManager;
    #endregion

    #region 私有变量
    /// <summary>
    /// 点击开始与结束修改时间变量
    /// </summary>
    private bool mPressed = false;

    /// <summary>
    /// 拖动门，上次鼠标点击点
    /// </summary>
    private Vector3 mLastPos;

    /// <summary>
    /// panel属性变量
    /// </summary>
    private UIPanel mPanel;

    /// <summary>
    /// 平行于Panel的屏幕，与屏幕的距离为物体在Panel上的深度
    /// </summary>
    private Plane mPlane;

    /// <summary>
    /// 是否可以滑动
    /// </summary>
    public bool isEnabled = true;
    #endregion

    #region 响应事件
    /// <summary>
    /// 分开选项滑动的系统时间
    /// </summary>
    /// <param name="go"></param>
    /// <param name="pressed"></param>
    void OnPress(GameObject go, bool pressed)
    {
        if (enabled && NGUITools.GetActive(gameObject) && target != null)
        {
            //是否按压状态
            mPressed = pressed;
            //按压
            if (pressed)
            {
                // The press itself calls changeOffset, and through OnOffsetChange it re-applies
                // mute for the indicator's current x.
                changeOffset(go.transform.localPosition.x);
                //按压后物体的世界坐标
                mLastPos = UICamera.lastHit.point;

                Transform thisCameraTransform = UICamera.currentCamera.transform;
                mPlane = new Plane((mPanel != null ? mPanel.cachedTransform.rotation : thisCameraTransform.rotation) * Vector3.back, mLastPos);
                isEnabled = true;
            }
            //释放
            else
            {
                // On release the indicator snaps to the nearest child of optionRoot, which sets
                // the mute state again.
                centerOn(indicator.transform.localPosition.x);
                m_offset = m_realOffset;
            }
        }
    }

    /// <summary>
    /// 实现拖动操作
    /// </summary>
    /// <param name="go"></param>
    /// <param name="vec"></param>
    void OnDrag(GameObject go, Vector2 vec)
    {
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
                //物体轨迹最大值
                Vector3 move = newLoc - mLastPos;
                //跟新为最后的移动的位置
                mLastPos = newLoc;
                //逻辑区域进行缩放
                if (move.x != 0 || move.y != 0)
                {
                    move = target.InverseTransformDirection(move);
                    move.Scale(scale);
                    move = target.TransformDirection(move);
                }
                #region 滑动赋值
                //防止滑动超出最大范围
                if (m_offset + move.x > maxOffset)
                {
                    if (m_offset < maxOffset)
                    {
                        // At this edge the target moves by maxOffset - m_offset, not by
                        // m_realOffset as in the other slide controls.
                        target.position += new Vector3(maxOffset - m_offset, 0, 0);
                        m_realOffset = maxOffset;
                    }
                }
                //防止页面滑出最左界限
                else if (m_offset + move.x < 0)
                {
                    if (m_offset > 0)
                    {
                        target.position += new Vector3(-m_offset, 0, 0);
                        m_realOffset = 0;
                    }
                }
                //当滑动到最左侧界限绘出后，重置偏移量系统中的值
                else if (m_offset < 0)
                {
                    target.position += new Vector3(move.x + m_offset, 0, 0);
                    m_realOffset = move.x + m_offset;

                }
                //当滑动到最右侧界面后，重置偏移量系统中最大值
                else if (m_offset > maxOffset)
                {
                    m_realOffset = move.x + m_offset;
                    target.position += new Vector3(m_realOffset - maxOffset, 0, 0);
                }
                //正常界面在一些游戏界面的滑动
                else
                {
                    // Inside the range the whole world-space move is applied, including y.
                    target.position += move;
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
    ///  选项点击之后，指示光标移动到该按钮上，实际上只是让一直放置这样按钮父物体在相应的位置
    /// </summary>
    private void OnGridClick(GameObject go)
    {
        TweenPosition.Begin(indicator, 0.1f, go.transform.localPosition).method = UITweener.Method.EaseOut;
        changeOffset(go.transform.localPosition.x);
    }

    /// <summary>
    /// 使当前选择按钮为指定按钮
    /// </summary>
    /// <param name="x"></param>
    private void changeOffset(float x)
    {
        // Example: x 80 gives offset 80 / 768 ≈ 0.104, while OnOffsetChange gets the raw 80.
        float ret = x / 768;
        m_offset = ret;
        m_realOffset = ret;
        OnOffsetChange(x);
    }

    public void ChangeOffset01(float value)
    {
        // value runs 0 to 1 across the track, since maxOffset * 768 is the inspector length.
        // Example: 1 gives x 80 (muted), 0 gives x 0 (unmuted). The indicator is not moved.
        changeOffset(value * maxOffset * 768);
    }

    public void Toggle()
    {
        // Below half the range it jumps to maxGrid, otherwise to minGrid. With maxOffset 80 the
        // threshold is 40 / 768 ≈ 0.052, i.e. local x 40.
        OnGridClick(m_realOffset < maxOffset * 0.5f ? maxGrid : minGrid);
    }

    /// <summary>
    /// 点击页面空白处时，自动移动到能显示最全的按钮位置
    /// </summary>
    /// <param name="x">模拟位置，类似点击</param>
    private void centerOn(float x)
    {
        // Children are searched in order; ties keep the earlier child. With no children nothing
        // changes.
        Transform nearest = null;
        float minDis = float.MaxValue;
        for (int i = 0; i < optionRoot.transform.childCount; i++)
        {
            Transform btn = optionRoot.transform.GetChild(i);
            float dis = Mathf.Abs(btn.localPosition.x - x);
            if (dis < minDis)
            {
                minDis = dis;
                nearest = btn;
            }
        }
        if (nearest != null)
        {
            TweenPosition.Begin(indicator, 0.1f, nearest.localPosition).method = UITweener.Method.EaseOut;
            changeOffset(nearest.localPosition.x);
        }
    }




    private void OnOffsetChange(float x)
    {
        // Only the object names "Music" and "Sound" have any effect; any other name leaves the
        // audio untouched.
        if (this.gameObject.name == "Music")
        {
            // Round(x / 80) is nonzero for x beyond 40 either way. At exactly 40, RoundToInt gives
            // the even value 0, so it stays unmuted. Example: x 80 → 1 → muted.
            UCivGame.MuteBGM(Mathf.RoundToInt(x / 80) != 0);
        }
        if (this.gameObject.name == "Sound")
        {
            UCivGame.MuteSound(Mathf.RoundToInt(x / 80) != 0);
        }
    }

    #endregion
}
