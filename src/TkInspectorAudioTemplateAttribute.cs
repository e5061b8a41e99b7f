using UnityEngine;

/// <summary>Inspector: picks an audio template.</summary>
public class TkInspectorAudioTemplateAttribute : PropertyAttribute
{
}
