/*
 * Plays a sound described by a hierarchy of sources, where unset bus and template settings come
 * from the nearest ancestor source, volume and pitch multiply down the chain, and pan and delay
 * add. Play first throttles by noRepeatInterval. It then resolves this object's clip component
 * down to a single clip and continues on the source attached to that clip. That source builds a
 * playback object from the template, registers it with its bus, applies the chained settings and
 * starts delayed playback. Each source in the chain remembers the newest instance, so destroying
 * any of them can stop it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[AddComponentMenu("TkAudio/Source")]
public class TkAudioSource : TkAnimEventAction
{
	[TkInspectorAudioBusAttribute()]
	public int				bus = 0;

	/// <summary>
	/// Zero means unset: the first nonzero bus found walking up the parent sources wins, and 0
	/// comes back when none sets one.
	/// </summary>
	public int GetBus()
	{
		if (bus != 0) {
			return bus;
		}
		var parent = GetParentSource();
		if (parent) {
			return parent.GetBus();
		}
		return 0;
	}

	[TkInspectorAudioTemplateAttribute()]
	public AudioSource		audioTemplate;

	/// <summary>
	/// Same inheritance as GetBus: the nearest source up the hierarchy that has a template supplies
	/// it.
	/// </summary>
	public AudioSource GetTemplate()
	{
		if (audioTemplate) {
			return audioTemplate;
		}
		var parent = GetParentSource();
		if (parent) {
			return parent.GetTemplate();
		}
		return null;
	}


	//... play behavious
	public enum DestroyAction
	{
		Inherent,		//! use the setting of parent TkAudioSource
		Stop,
		KeepPlaying
	}
	public DestroyAction		destroyAction;

	[TkInspectorSliderAttribute(0,1)]
	public float			volume = 1.0f;

	[TkInspectorSliderAttribute(0,1)]
	public float			volumeRandomRange = 0.2f;

	[TkInspectorSliderAttribute(0,5)]
	public float			pitch = 1.0f;

	[TkInspectorSliderAttribute(0,5)]
	public float			pitchRandomRange = 0.2f;

	[TkInspectorSliderAttribute(-1,1)]
	public float			pan = 0; //!< Usually keep 0

	[TkInspectorSliderAttribute(0,1)]
	public float			panRandomRange = 0.2f;

	[TkInspectorSliderAttribute(0,5)]
	public float			delay = 0;	//! delay seconds to play

	[TkInspectorSliderAttribute(0,5)]
	public float			delayRandomRange = 0.2f;

	//! do not play the sound twice within specified time
	public float			noRepeatInterval;

	//! random rate, 1 means 100%
	[HideInInspector]
	public float			randomRate = 1;

	public bool				volumeRandom;
	public bool				pitchRandom;
	public bool				panRandom;
	public bool				delayRandom;

	/// <summary>
	/// Keyed by GetUniqueId and holding the dsp time of the last accepted play; being static, it is
	/// shared by every source.
	/// </summary>
	[NonSerialized]
	static Dictionary<int,double> lastPlayTimeDict = new Dictionary<int, double>();

	/// <summary>
	/// Set on the playing source and on every ancestor when a play starts, so isPlaying and
	/// OnDestroy on any level see the newest instance.
	/// </summary>
	[NonSerialized]
	TkAudioSource_PlaybackInstance		_playbackInstance;	//! the last time played

	public float			startDelay
	{
		// A fresh offset is drawn on each read: delay 1 with range 0.2 gives a value between 0.8
		// and 1.2.
		get {
			return delay + (delayRandom ? UnityEngine.Random.Range(-delayRandomRange, +delayRandomRange) : 0);
		}
	}

	public bool				isPlaying
	{
		get {
			return _playbackInstance != null;
		}
	}

	/// <summary>
	/// Slash-joined names from the root source down, such as Root/Steps/Grass; used as the
	/// random-clip history key and as the playback object's name.
	/// </summary>
	public string			GetFullname()
	{
		var parent = GetParentSource();
		if (parent) {
			return parent.GetFullname() + "/" + name;
		}
		return name;
	}
	public TkAudioSource			GetRootSource()
	{
		TkAudioSource parent = null;
		if (transform.parent) {
			parent = transform.parent.GetComponent<TkAudioSource>();
		}
		if (parent) {
			return parent.GetRootSource();
		}
		return this;
	}
	public TkAudioSource			GetParentSource()
	{
		if (transform.parent) {
			return transform.parent.GetComponent<TkAudioSource>();
		}
		return null;
	}

	//------ 
	public override bool			OnAnimEvent()
	{
		if (previewInEditor) {
			PlayPreview();
		} else {
			Play();
		}
		return true; // Auto destroy at next frame
	}
			
	//! play in current context, source will be destroyed after play
	public TkAudioSource_PlaybackInstance			PlayPreview(float programCtrlVolume = 1)
	{
		return doPlay(programCtrlVolume, true);
	}
	//! play in prefab context, source will not be destroyed
	public TkAudioSource_PlaybackInstance			Play(float programCtrlVolume = 1)
	{
		return doPlay(programCtrlVolume, false);
	}

	/// <summary>
	/// Sources that refer to one prefab share one throttle entry, so noRepeatInterval applies
	/// across all of them.
	/// </summary>
	public int			GetUniqueId()
	{
		return (prefab) ? prefab.GetInstanceID() : this.GetInstanceID();
	}
	TkAudioSource_PlaybackInstance			doPlay(float programCtrlVolume, bool previewInEditor)
	{
		// With noRepeatInterval 0.1, a play 0.05 s after the last accepted one returns null and
		// keeps the stored time. Once the check passes, the time is stored before the clip is
		// resolved.
		var now = AudioSettings.dspTime;
		var uid = GetUniqueId();
		double last;
		if (!lastPlayTimeDict.TryGetValue(uid, out last)) {
			lastPlayTimeDict.Add(uid, now);
		} else {
			var dt = now - last;
			if (dt < noRepeatInterval) {
				return null;
			}
			lastPlayTimeDict[uid] = now;
		}

		var ia = GetComponent<TkIAudioClip>();
		if (!ia) {
			Debug.LogWarning("TkIAudioClip Component is missing in" + GetFullname());
			return null;
		}
		var singleClip = ia.GetSingleClip(previewInEditor);
		if (!singleClip) {
			return null;
		}
		// The resolved single clip can sit on another object reached through random or switch
		// clips, and the play continues on that object's source, whose ancestors supply the
		// inherited settings.
		var s = singleClip.GetComponent<TkAudioSource>();
		if (!s) {
			Debug.LogWarning("TkAudioSource is missing in " + singleClip.name);
			return null;
		}
		last = now;
		return s._doPlay(programCtrlVolume, previewInEditor ? this : prefab);
	}
	/// <summary>
	/// Uses the template's copy, or a bare object with a fresh AudioSource when no template is
	/// found. A zero bus id, an unknown bus or a rejected registration destroys the new object and
	/// returns null.
	/// </summary>
	TkAudioSource_PlaybackInstance			_doPlay(float programCtrlVolume, TkAnimEventAction actionPrefab)
	{
		var template = GetTemplate();
		GameObject playbackInstance = null;
		TkAudioSource_PlaybackInstance play = null;
		if (!template) {
			Debug.LogWarning("No Audio Template is assigned to " + GetFullname());
			// add a basic components
			playbackInstance = new GameObject();
			play = playbackInstance.AddComponent<TkAudioSource_PlaybackInstance>();
		} else {
			playbackInstance = GameObject.Instantiate(template.gameObject) as GameObject;
			play = playbackInstance.AddComponent<TkAudioSource_PlaybackInstance>();
			play.audioSource = playbackInstance.GetComponent<AudioSource>();
			if (!play.audioSource) {
				Debug.LogWarning("AudioSource is missing in Audio Template " + template.name);
			}
		}
		_playbackInstance = play;
		playbackInstance.name = GetFullname();
		if (!play.audioSource) {
			play.audioSource = playbackInstance.AddComponent<AudioSource>();
		}

		play.src = this;
		play.actionPrefab = actionPrefab;

		//----
		var clip = GetComponent<TkAudioSingleClip>();
		if (!clip) {
			Debug.LogWarning("Cannot find TkAudioSingleClip in " + GetFullname());
		} else {
			play.audioSource.clip = clip.clip;
		}
		
		//----
		var busId = GetBus();
		if (busId == 0) {
			Debug.LogWarning("No Audio Bus is assigned to " + GetFullname());
			Tk.ObjectDestroy(playbackInstance);
			return null;
		}
		var bus = TkAudioBus.GetById(busId);
		if (!bus) {
			Debug.LogWarning("Cannot find TkAudioBus for " + GetFullname());
			Tk.ObjectDestroy(playbackInstance);
			return null;
		}
		play.bus = bus;
		play.destroyAction = destroyAction;
		if (!bus.AddPlaybackInstance(play)) {
			Tk.ObjectDestroy(playbackInstance);
			return null;
		}

		//----
		for (var src = this; src; src = src.GetParentSource()) {
			play.sourceVolume *= src.volume;
			play.sourcePitch *= src.pitch;
			play.sourcePan += src.pan;
			if (src.volumeRandom) {
				play.randomVolume += (UnityEngine.Random.Range(-src.volumeRandomRange, src.volumeRandomRange));
			}
			if (src.pitchRandom) {
				play.randomPitch += (UnityEngine.Random.Range(-src.pitchRandomRange, src.pitchRandomRange));
			}
			if (src.panRandom) {
				play.randomPan += (UnityEngine.Random.Range(-src.panRandomRange, src.panRandomRange));
			}
			play.startDelay += src.startDelay;
			if (play.destroyAction == DestroyAction.Inherent) {
				play.destroyAction = src.destroyAction;
			}
			src._playbackInstance = play;
		}
		play.programCtrlVolume = programCtrlVolume;
		// Applies volume, pitch and pan before playback starts; later updates re-read the source
		// values from the hierarchy, while the random draws and the delay stay as set here.
		play._MyUpdate(0);
		play.audioSource.PlayDelayed(play.startDelay);
		
		return play;	
	}

	void					OnDestroy()
	{
		// An instance still marked Inherent, because no source in its chain set an action, is
		// stopped here as well.
		if (_playbackInstance) {
			if (_playbackInstance.destroyAction != DestroyAction.KeepPlaying) {
				_playbackInstance.Stop();
			}
		}
	}

	void					Update()
	{
		// Sources triggered from animation remove themselves once no playback instance is alive; a
		// destroyed instance compares as null under Unity's object equality.
		if (triggerFromAnim && !_playbackInstance) {
			Tk.ObjectDestroy(gameObject);
		}
	}
}
