using UnityEngine;

/// <summary>
/// UISimpleScrollBar
/// </summary>
public class UISimpleScrollBar : MonoBehaviour
{
    /// <summary>
    ///slider
    /// </summary>
    public UISprite slider;

    /// <summary>
    ///x轴或y轴
    /// </summary>
    public Direction scrollDir;

    /// <summary>
    ///最小长度
    /// </summary>
    public int minLength;

    /// <summary>
    ///最大长度
    /// </summary>
    public int maxLength;

    /// <summary>
    ///最小位置
    /// </summary>
    public float minLocation;

    /// <summary>
    ///最大位置
    /// </summary>
    public float maxLocation;

    /// <summary>
    /// Places the slider along one axis. Its length is maxLength divided by total, never less than
    /// minLength, and its position is interpolated between minLocation and maxLocation by
    /// index/total, clamped to 0..1. Example: maxLength 200, total 4, index 1 gives length 50 at a
    /// quarter of the way.
    /// </summary>
    public void SetValue(int total, int index)
    {
        float location = 0;
        if (total == 0)
        {
            location = 0;
        }
        else
        {
            location = Mathf.Clamp01(index * 1.0f / total);
        }

        // A total of 0 gives the full length, as a total of 1 does.
        int length = (int)((maxLength * 1.0f) / Mathf.Max(total, 1));
        if (length < minLength)
        {
            length = minLength;
        }

        float pos = minLocation + (maxLocation - minLocation) * location;

        if (scrollDir == Direction.Horizontal)
        {
            slider.width = length;
            Vector3 pp = slider.gameObject.transform.localPosition;
            pp.x = pos;
            slider.gameObject.transform.localPosition = pp;
        }
        else
        {
            slider.height = length;
            Vector3 pp = slider.gameObject.transform.localPosition;
            pp.y = pos;
            slider.gameObject.transform.localPosition = pp;
        }
    }

    #region Enum
    public enum Direction
    {
        Horizontal = 0,
        Vertical = 1,
    }
    #endregion
};
