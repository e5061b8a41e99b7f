using UnityEngine;

/// <summary>Inspector: edits the field with a slider between min and max.</summary>
public class TkInspectorSliderAttribute : PropertyAttribute
{
    public float min;
    public float max;

    public TkInspectorSliderAttribute(float min, float max)
    {
        this.min = min;
        this.max = max;
    }
}
