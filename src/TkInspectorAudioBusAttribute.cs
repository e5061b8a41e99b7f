using UnityEngine;

/// <summary>Inspector: picks an audio bus id.</summary>
public class TkInspectorAudioBusAttribute : PropertyAttribute
{
}
