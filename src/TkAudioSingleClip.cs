/*
 * A single clip ends clip resolution by returning itself.
 */
using UnityEngine;

[AddComponentMenu("TkAudio/TkAudio Single Clip")]
public class TkAudioSingleClip : TkIAudioClip
{
	public AudioClip		clip;

	public override TkAudioSingleClip			GetSingleClip(bool previewInEditor)
	{
		return this;
	}

}
