using UnityEngine;

/// <summary>A node of a sound's clip tree that resolves to one TkAudioSingleClip.</summary>
public abstract class TkIAudioClip : MonoBehaviour
{
    public float randomRate = 1;
    [System.NonSerialized] public float tmpRandomRate;

    public abstract TkAudioSingleClip GetSingleClip(bool previewInEditor);
}
