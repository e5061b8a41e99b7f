using UnityEngine;

/// <summary>Inspector: shows the field as a read-only label.</summary>
public class TkInspectorLabelFieldAttribute : PropertyAttribute
{
}
