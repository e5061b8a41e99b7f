/*
 * Asset that wraps a single audio clip reference.
 */
using UnityEngine;

public class TkAudioClipLink : ScriptableObject 
{
	public AudioClip clip;
}
