/*
 * A row of options under optionRoot with an indicator; events come through UCivGameUI listeners
 * rather than NGUI messages. Pressing the indicator anchors a drag plane. Dragging it moves
 * `target` in world space while m_offset and m_realOffset track the drag, both in units of local x
 * divided by 384. Releasing snaps the indicator to the nearest option. Clicking an option moves
 * the indicator there. Both paths report an option index to generatorView.setVariatorState, keyed
 * by this object's name.
 */
using UnityEngine;

using Debug = UnityEngine.Debug;

/// <summary>
/// 滑动排列多个点击按钮，以指示器跟随点击
/// </summary>
public class UISlideOption : MonoBehaviour
{
    #region 生命周期函数
    // Use this for initialization
    void Start()
    {
        // Press and drag are heard only on the indicator, so go in OnPress and OnDrag is the
        // indicator.
        UCivGameUI.instance.AddDragListener(indicator, OnDrag);
        UCivGameUI.instance.AddPressListener(indicator, OnPress);
        // Only children that exist when Start runs get a click listener.
        for (int i = 0; i < optionRoot.transform.childCount; i++)
            UCivGameUI.instance.AddClickListener(optionRoot.transform.GetChild(i).gameObject, OnGridClick);
		
		// From here on maxOffset is in offset units. Example: the inspector value 420 becomes 420
		// / 384 = 1.09375, the same scale changeOffset uses.
		m_offset = 0;
		//这里是为了同步两个体系的偏移量单位的差异
		maxOffset /= 384;
		
		// When not assigned, generatorView is looked up in the parents. OnGridClick and centerOn
		// use it without a null check.
		if (generatorView == null)
		{
			generatorView = NGUITools.FindInParents<UCivUIGeneratorView>(gameObject);	
		}
    }

    // Update is called once per frame
    void Update()
    {
    }
    #endregion
    #region 公开变量

    /// <summary>
    /// 滑动首位设置
    /// <remarks>
    /// 具体操作为：选项本来没有水平滑动时，让选项能够滑动，本次取值最大偏移量
    /// </remarks>
    /// </summary>
    public float maxOffset = 420;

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

    public UCivUIGeneratorView generatorView;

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
    void OnPress(GameObject go, bool pressed)
    {
        // The sound at the end of this method plays even when this guard fails.
        if (enabled && NGUITools.GetActive(gameObject) && target != null)
        {
            //是否按压状态
            mPressed = pressed;
            //按压
            if (pressed)
            {
                // Pressing restarts both offsets from the indicator's current x / 384, so earlier
                // overshoot is dropped.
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
                // On release the indicator's own local x is snapped to the nearest child of
                // optionRoot.
                centerOn(indicator.transform.localPosition.x);
                m_offset = m_realOffset;
            }



        }

        TkAudioSystem.PlayResource("Audio/Source/UI/ButtonSelect");
    }

    /// <summary>
    /// 实现拖动操作
    /// </summary>
    void OnDrag(GameObject go, Vector2 vec)
    {
        if (enabled && NGUITools.GetActive(gameObject) && target != null)
        {
            // A drag frame does nothing if the touch ray misses mPlane.
            UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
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
                // The move is converted into target's local axes, scaled there, and converted
                // back. A non-uniform scale therefore acts along target's own axes, and the result
                // is a world-space vector.
                if (move.x != 0 || move.y != 0)
                {
                    move = target.InverseTransformDirection(move);
                    move.Scale(scale);
                    move = target.TransformDirection(move);
                }

                //防止滑动超出最大范围
                if (m_offset + move.x > maxOffset)
                {
                    if (m_offset < maxOffset)
                    {
                        // target.position is in world space. The clamps work as in a plain drag:
                        // the target stops at the edge once while m_offset keeps counting.
                        target.position += new Vector3(maxOffset - m_realOffset, 0, 0);
                        m_realOffset = maxOffset;
                    }

                }
                else if (m_offset + move.x < 0)//防止页面滑出最左界限
                {
                    if (m_offset > 0)
                    {
                        target.position += new Vector3(-m_realOffset, 0, 0);
                        m_realOffset = 0;
                    }
                }
                else if (m_offset < 0)//当滑动到最左侧界限绘出后，重置偏移量系统中的值
                {
                    target.position += new Vector3(move.x + m_offset, 0, 0);
                    m_realOffset = move.x + m_offset;

                }
                else if (m_offset > maxOffset)
                { //当滑动到最右侧界面后，重置偏移量系统中最大值
                    m_realOffset = move.x + m_offset;
                    target.position += new Vector3(m_realOffset - maxOffset, 0, 0);
                }
                else
                {
                    target.position += move;
                    m_realOffset += move.x;
                }
                // m_offset includes any overshoot past 0 or maxOffset; a later press or snap
                // resets it.
                m_offset += move.x;
            }

        }
    }
    #endregion

    #region public function
    /// <summary>
    ///  选项点击之后，指示光标移动到该按钮上，实际上只是让一直放置这样按钮父物体在相应的位置
    /// </summary>
    public void OnGridClick(GameObject go)
    {
        TweenPosition.Begin(indicator, 0.1f, go.transform.localPosition).method = UITweener.Method.EaseOut;
        changeOffset(go.transform.localPosition.x);
		
		// The index is x divided by the clicked option's BoxCollider width, rounded half up.
		// Example: x 210 with width 105 gives floor(2 + 0.5) = 2. The option must have a
		// BoxCollider.
		generatorView.setVariatorState(this.gameObject.name ,Mathf.FloorToInt((go.transform.localPosition.x/go.GetComponent<BoxCollider>().size.x + 0.5f)));

        TkAudioSystem.PlayResource("Audio/Source/UI/Advance_confirm");
       
        
    }


    /// <summary>
    /// 使当前选择按钮为指定按钮
    /// </summary>
    /// <param name="x"></param>
    void changeOffset(float x)
    {
        // Example: x 192 gives offset 0.5. This is the same divisor Start applies to maxOffset.
        float ret = x / 384;
        m_offset = ret;
        m_realOffset = ret;
    }

    /// <summary>
    /// 点击页面空白处时，自动移动到能显示最全的按钮位置
    /// </summary>
    /// <param name="x">模拟位置，类似点击</param>
    void centerOn(float x)
    {
        Transform nearest = null;
        float minDis = float.MaxValue;
        // Children are searched in order; ties keep the earlier child. With no children nothing
        // changes and nothing is reported.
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
			
			// Here the index is x / 105 with a fixed width. Mathf.RoundToInt sends an exact .5 to
			// the even integer: x 315 gives 3, and x 262.5 gives 2.
			generatorView.setVariatorState(this.gameObject.name ,Mathf.RoundToInt(nearest.localPosition.x/105));
        
		}
    }
    #endregion
}
