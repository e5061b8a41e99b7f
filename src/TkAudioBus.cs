/*
 * Audio buses form a tree of GameObjects under the master bus. MyUpdate runs top-down each update:
 * a bus multiplies volume and pitch by its parent's, adds pan, applies the previous sibling's
 * overlay ducking, mute and solo, recurses into its children in order, and then updates its own
 * playback instances. AddPlaybackInstance enforces a per-bus limit by discarding the new sound or
 * stopping an existing one. GetById searches the tree depth-first from the master bus. A bus whose
 * id is still 0 receives a fresh id on Awake.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// eg.
/// - MasterBus
///   - 1 Effect (busId: 100)
///     - 1 Battle (busId: 1000)
///     - 2 Story (busId: 2000)
///   - 2 BGM (busId: 200)
///   - 3 UI (busId: 300)
/// </summary>
[ExecuteInEditMode]
public class TkAudioBus : MonoBehaviour 
{
	/// <summary>
	/// Looked up by GetById; 0 means Awake assigns a new id.
	/// </summary>
	[TkInspectorLabelField]
	public int busId = 0;
	
	/// <summary>
	/// Rewritten by the parent's MyUpdate as 10, 20, 30… in sorted sibling order, and read by
	/// CompareByOrder.
	/// </summary>
	[TkInspectorLabelField]
	public int _order = 0;
	
	[System.NonSerialized]
	public bool solo = false;

	[System.NonSerialized]
	public bool mute = false;
	
	/// <summary>
	/// True when this bus or any ancestor is soloed.
	/// </summary>
	[System.NonSerialized]
	public bool underSolo = false;

	[TkInspectorSlider(0, 1)]
	public float volume = 1f;
	
	/// <summary>
	/// volume times the ancestors' results times the previous sibling's overlay factor; forced to 0
	/// when muted or outside an active solo.
	/// </summary>
	[System.NonSerialized]
	public float computedVolume = 1f;
	
	[TkInspectorSlider(0, 1)]
	public float pitch = 1f;
	
	[System.NonSerialized]
	public float computedPitch = 1f;
	
	[TkInspectorSlider(-1, 1)]
	public float pan;
	
	[System.NonSerialized]
	public float computedPan;
	
	public float stopFadeDuration = 0.5f;
	

	public AnimationCurve stopFadeCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
	
	public enum LimitAction
	{
		NoLimit,
		/// <summary>
		/// play this new sound and stop other sound with most playback count
		/// </summary>
		StopOldest,
		/// <summary>
		/// play this new sound and stop other sound with least playback count
		/// </summary>
		StopLatest,
		/// <summary>
		/// Wont play this new sound
		/// </summary>
		DiscardNew,
	}
	
	public LimitAction limitAction = LimitAction.NoLimit;
	
	/// <summary>
	/// Compared only with this bus's own playback instances, not with those of its sub buses.
	/// </summary>
	public int limitCount = 10;
	
	[System.NonSerialized]
	public int playbackCountInHierarchy = 0;
	
	/// <summary>
	/// When set, the sibling that follows this bus in order is ducked while anything in this bus's
	/// hierarchy plays.
	/// </summary>
	public bool overlayNextBus;
	
	[TkInspectorSlider(0, 1)]
	public float overlayVolume = 0.25f;
	
	public float overlayFadeInDuration;
	public float overlayFadeOutDuration;
	
	public AnimationCurve overlayFadeCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
	
	///<summary>
	///Playback instances of this bus. Instances are not from this bus's sub bus.
	///</summary>
	[System.NonSerialized] public List<TkAudioSource_PlaybackInstance> playbackInstances = new List<TkAudioSource_PlaybackInstance>();
	[System.NonSerialized] public List<TkAudioBus> subBusList = new List<TkAudioBus>();
	
	[System.NonSerialized] public float overlayComputedVolume = 1f;
	/// <summary>
	/// Fade progress, kept between 0 and 1.
	/// </summary>
	[System.NonSerialized] public float overlayCurrentFade = 0;
	
	public TkAudioBus parentBus
	{
		get
		{
			return transform.parent ? transform.parent.GetComponent<TkAudioBus>() : null;
		}
	}
	
	/// <summary>
	/// Depth-first search from the master bus that returns the first match in pre-order, or null.
	/// </summary>
	public static TkAudioBus GetById(int busId)
	{
		TkAudioBus masterBus = TkAudioSystem.instance.masterBus;
		return masterBus ? masterBus._GetById(busId) : null;
	}
	
	private TkAudioBus _GetById(int busId)
	{
		if (this.busId == busId)
		{
			return this;
		}
		
		foreach(Transform child in transform)
		{
			TkAudioBus bus = child.GetComponent<TkAudioBus>();
			if (!bus) 
			{
				continue;
			}
			
			TkAudioBus r = bus._GetById(busId);
			if (r)
			{
				return r;
			}
		}
		return null;
	}
	
	void Awake()
	{
		if(playbackInstances==null)
		{
			playbackInstances = new List<TkAudioSource_PlaybackInstance>();
		}
		
		if(subBusList==null)
		{
			subBusList = new List<TkAudioBus>();
		}
		
		gameObject.hideFlags = HideFlags.DontSaveInEditor;
		
		DontDestroyOnLoad(gameObject);
		
		if (busId == 0)
		{
			// maxId starts at 1000, so new ids are at least 1001. Ids 100, 200 and 2000 give 2001;
			// ids of 1000 or less give 1001.
			int maxId = 1000;
			TkAudioBus[] buses = TkAudioSystem.instance.masterBus.GetComponentsInChildren<TkAudioBus>();
			foreach(TkAudioBus bus in buses)
			{
				TkMath.MaxIt(ref maxId, bus.busId);
			}
			busId = maxId + 1;
		}
	}
	
	/// <summary>
	/// Sub buses come from subBusList as MyUpdate last rebuilt it.
	/// </summary>
	public void StopAll(bool alsoStopSubBus, bool fade)
	{
		if(playbackInstances!=null)
		{
			foreach (TkAudioSource_PlaybackInstance i in playbackInstances)
			{
				if (i == null) continue;
				i.Stop(fade);
			}
		}

		if (alsoStopSubBus)
		{
			foreach (TkAudioBus i in subBusList)
			{
				i.StopAll(alsoStopSubBus, fade);
			}
		}
	}
	
	public static int CompareByOrder(TkAudioBus a, TkAudioBus b)
	{
		return a._order - b._order;
	}
	
	///<summary>
	///1) Check the count of playbacks in bus.
	///2) Check the if the playback actually started.
	///</summary>
	///return false if cannot play new playback.
	public bool AddPlaybackInstance(TkAudioSource_PlaybackInstance pi)
	{
		// Instances that are destroyed or have lost their audio source no longer count toward the
		// limit.
		playbackInstances.RemoveAll(x => null == x || null == x.audioSource);
		
		if (limitAction != LimitAction.NoLimit)
		{
			// The limit triggers when adding one would exceed limitCount. With limitCount 10 and
			// 10 live instances, one is handled below.
			if (playbackInstances.Count + 1 > limitCount)
			{
				switch(limitAction)
				{
				case LimitAction.DiscardNew:
					return false;
				case LimitAction.StopOldest:
					// The list is in insertion order, so index 0 is the earliest still listed.
					// Instances already fading out are skipped; if all are fading, none is stopped
					// and the new sound is still added.
					for(int i = 0; i < playbackInstances.Count; ++i)
					{
						TkAudioSource_PlaybackInstance p = playbackInstances[i];
						if (!p) continue;
						if (p.isStopping) continue;
						p.Stop(true);
						break;
					}
					break;
				case LimitAction.StopLatest:
					// Scans from the end, stopping the most recently added instance that is not
					// already fading.
					for(int i = playbackInstances.Count-1; i >= 0; --i)
					{
						TkAudioSource_PlaybackInstance p = playbackInstances[i];
						if (!p) continue;
						if (p.isStopping) continue;
						p.Stop(true);
						break;
					}
					break;
				}
			}
		}
		
		playbackInstances.Add(pi);
		
		return true;
	}
	
	public void UpdateSubBusList()
	{
		if (subBusList == null) subBusList = new List<TkAudioBus>(10);
		else subBusList.Clear();
		foreach(Transform child in transform)
		{
			TkAudioBus bus = child.GetComponent<TkAudioBus>();
			if (!bus) continue;
			subBusList.Add(bus);
		}
		subBusList.Sort(CompareByOrder);
	}
	
	public void MyUpdate(TkAudioBus parent, TkAudioBus prev, float deltaTime)
	{
		computedVolume = this.volume;
		computedPitch = this.pitch;
		computedPan = this.pan;
		underSolo = solo;
		if (parent)
		{
			computedVolume *= parent.computedVolume;
			computedPitch *= parent.computedPitch;
			// Pan adds up rather than multiplying. Parent 0.5 plus own 0.5 gives 1.0, with no
			// clamp here.
			computedPan += parent.computedPan;
			if (parent.underSolo)
			{
				underSolo = true;
			}
		}
		if (prev)
		{
			// if previous bus will overlap this bus
			if (prev.overlayNextBus)
			{
				// prev is the sibling updated just before this one, so its overlay factor is
				// already current for this update.
				computedVolume *= prev.overlayComputedVolume;
			}
		}
		if (mute)
		{
			computedVolume = 0;
		}
		
		TkAudioSystem s = TkAudioSystem.instance;
		
		UpdateSubBusList();
		playbackCountInHierarchy = playbackInstances.Count;
		// Children are renumbered 10, 20, 30… after sorting, which keeps the order stable while
		// leaving gaps between them.
		int order = 10;
		TkAudioBus prevSubBus = null;
		foreach(TkAudioBus bus in subBusList)
		{
			bus._order = order;
			bus.MyUpdate(this, prevSubBus, deltaTime);
			playbackCountInHierarchy += bus.playbackCountInHierarchy;
			prevSubBus = bus;
			order += 10;
		}
		
		//compute the result volume of whether this bus can be active
		if (s.soloCount > 0 && !underSolo)
		{
			// This zeroing happens after the children have read this bus's volume, so a soloed
			// child under a non-solo parent keeps its volume.
			computedVolume = 0;
		}
		
		foreach(TkAudioSource_PlaybackInstance pi in playbackInstances)
		{
			if (!pi) continue;
			pi.MyUpdate(deltaTime);
		}
		
		playbackInstances.RemoveAll(x => null == x || null == x.audioSource);
		
		if (overlayNextBus)
		{
			// A zero duration moves the fade a full step at once. Fade-in 0.5 with deltaTime 0.1
			// adds 0.2 per update, reaching 1 after five updates.
			float d = 1;
			if (playbackCountInHierarchy > 0)
			{
				if (overlayFadeInDuration > 0)
				{
					d = deltaTime / overlayFadeInDuration;
				}
				overlayCurrentFade += d;
			}
			else
			{
				if (overlayFadeOutDuration > 0)
				{
					d = deltaTime / overlayFadeOutDuration;
				}
				overlayCurrentFade -= d;
			}
			
			overlayCurrentFade = Mathf.Clamp01(overlayCurrentFade);
			
			float f = overlayCurrentFade;
			if (null != overlayFadeCurve)
			{
				f = overlayFadeCurve.Evaluate(f);
			}
			
			// At full fade the next sibling is multiplied by overlayVolume, which is 0.25 by
			// default; at zero fade it is multiplied by 1.
			overlayComputedVolume = Mathf.Lerp(1, overlayVolume, f);
		}
	}
}
