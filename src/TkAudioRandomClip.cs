/*
 * Picks one child clip at random by weight for a source, skipping children whose names are in a
 * per-source history of recent picks, and returns that child's own resolved single clip. The
 * history is keyed by the source's full name and held in a static dictionary, so every object with
 * that name path shares it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[AddComponentMenu("TkAudio/TkAudio Random Clip")]
public class TkAudioRandomClip : TkIAudioClip
{
	[TkInspectorSliderAttribute(0,10)]
	public int			NoRepeatLastCount;

	[HideInInspector]
	public	float		playNothingRate = 0;

    [NonSerialized]
	public List<TkIAudioClip> list;

	public static Dictionary<string, List<string>> lastPlayListDict = new Dictionary<string, List<string>>();
	/// <summary>
	/// Rebuilt on every pick, so children added or removed at runtime count at once; children
	/// without a TkIAudioClip are ignored.
	/// </summary>
	public void				UpdateList()
	{
		list = new List<TkIAudioClip>();
		foreach (Transform child in transform) {
			TkIAudioClip ia = child.GetComponent<TkIAudioClip>();
			if (ia) {
				list.Add(ia);
			}
		}
	}

	public override TkAudioSingleClip			GetSingleClip(bool previewInEditor)
	{
		UpdateList();
		if (list.Count <= 0) return null;
		List<string> lastPlayList = null;
		var src = GetComponent<TkAudioSource>();
		if (!src) return null;
		var key = src.GetFullname();
		if (!lastPlayListDict.TryGetValue(key, out lastPlayList)) {
			lastPlayList = new List<string>();
			lastPlayListDict.Add(key, lastPlayList);
		}
		// Capped at one less than the child count, so at least one child stays out of the history;
		// three children with NoRepeatLastCount 5 keep only the last 2 names.
		var noRepeatCount = TkMath.Min(NoRepeatLastCount, list.Count - 1);
		while (lastPlayList.Count > noRepeatCount) {
			lastPlayList.RemoveAt(0);
		}

		// playNothingRate is a slot at the start of the range that yields no clip and is recorded
		// as a pick in the history.
		float totalWeight = this.playNothingRate;
		foreach (var c in list) {
			c.tmpRandomRate = c.randomRate;
			foreach (string t in lastPlayList) {
				if (t == c.name) {
					c.tmpRandomRate = 0;
					break;
				}
			}
			totalWeight += (c.tmpRandomRate);
		}
		var rValue = UnityEngine.Random.Range(0, totalWeight);

		var cWeight = this.playNothingRate;
		if (cWeight >= rValue) {
			lastPlayList.Add("<NullClip>");
			return null;
		}

		TkIAudioClip r = null;
		// Cumulative walk: weights A 0 (recently played), B 1, C 2 give a total of 3, and a draw
		// of 1.5 passes B at 1 and stops at C when the sum reaches 3.
		foreach (var c in list) {
			cWeight += (c.tmpRandomRate);
			if (cWeight >= rValue) {
				r = c;
				break;
			}
		}

		if (r == null) {
			Debug.LogWarning("TkAudioRandomClip error when random clip");
			return null;
		}
		lastPlayList.Add(r.name);
		return r.GetSingleClip(previewInEditor);
	}
}
