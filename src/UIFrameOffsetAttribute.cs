using UnityEngine;

/// <summary>Inspector: edits a UISimpleFrame offset.</summary>
public class UIFrameOffsetAttribute : PropertyAttribute
{
}
