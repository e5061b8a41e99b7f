/*
 * Carries one playing sound: the AudioSource, the bus it is registered with and the values fixed
 * at play time. Each update recomputes volume, pitch and pan from the source chain, the bus and
 * program control values. Stopping is a fade advanced by _MyUpdate, and MyUpdate destroys the
 * object once its bus or AudioSource is gone or playback has ended.
 */
using UnityEngine;

//! \internal
[ExecuteInEditMode]
[AddComponentMenu("Tk/-- internal --")]
public class TkAudioSource_PlaybackInstance : MonoBehaviour
{
	public TkAudioSource						src;
	public AudioSource							audioSource;
	public TkAudioBus							bus;
	public float								programCtrlVolume = 1;
	public float								programCtrlPitch = 1;
	public float								programCtrlPan;

	public float								startDelay;
	public float								sourceVolume = 1;
	public float								sourcePitch = 1;
	public float								sourcePan;
	public float								randomVolume = 1;
	public float								randomPitch = 1;
	public float								randomPan;

	public float								lastUpdateTime;

	public TkAnimEventAction					actionPrefab; //!< actually this is TkAudioSource
	public TkAudioSource.DestroyAction			destroyAction;

	public float 								stopping = -1;
	public bool 								isStopping {
		get {
			return stopping >= 0;
		}
	}
	/// <summary>
	/// Without fade the AudioSource stops at once; either way stopping is set to 0 only once, and
	/// later calls leave a running fade as it is.
	/// </summary>
	public void 								Stop(bool fade = true)
	{
		if (!fade && audioSource) {
			audioSource.Stop();
		}
		if (stopping >= 0) {
			return;
		}
		stopping = 0;
	}

	void Awake()
	{
		// Reading TkAudioSystem.instance can create the system object, so every instance ends up
		// grouped under it.
		transform.parent = TkAudioSystem.instance.PlaybackInstanceGroup.transform;
		DontDestroyOnLoad(gameObject);
		gameObject.hideFlags = 
			HideFlags.DontSaveInEditor
			;
	}

	public void			_MyUpdate(float deltaTime)
	{
		if (src) {
			sourceVolume = src.volume;
			sourcePitch = src.pitch;
			sourcePan = src.pan;
			for (var parent = src.GetParentSource(); parent; parent = parent.GetParentSource()) {
				sourceVolume *= parent.volume;
				sourcePitch *= parent.pitch;
				sourcePan += parent.pan;
			}
		}
		// With stopFadeDuration 0.5 and deltaTime 0.1, stopping gains 0.2 per update and volume
		// scales by 0.8, 0.6 and so on. At 1 the AudioSource is stopped; a zero duration jumps
		// straight to 1.
		if (stopping >= 0) {
			if (bus.stopFadeDuration <= 0) {
				stopping = 1;
			} else {
				stopping += deltaTime / bus.stopFadeDuration;
			}
			var value = 1.0f - stopping;
			if (bus.stopFadeCurve != null) {
				value = bus.stopFadeCurve.Evaluate(value);
			}
			sourceVolume *= value;
		}
		if (audioSource) {
			lastUpdateTime = audioSource.time;
			audioSource.volume = sourceVolume * bus.computedVolume * randomVolume * programCtrlVolume;
			audioSource.pitch = sourcePitch * bus.computedPitch * randomPitch * programCtrlPitch;
			audioSource.pan = sourcePan + bus.computedPan + randomPan + programCtrlPan;
			if (stopping >= 1) {
				audioSource.Stop();
				return;
			}
		}
	}

	public void			MyUpdate(float deltaTime)
	{
		if (!bus || !audioSource || (!audioSource.isPlaying)) {
			Tk.ObjectDestroy(gameObject);
			return;
		}
		_MyUpdate(deltaTime);
	}
}
