/*
 * Component that only holds an array of animation clips.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class TkAnimatorControllerGeneratorTempComponent : MonoBehaviour
{
	public AnimationClip[] clipsForGettingFileId;
}
