using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the model's legacy animation clips by UCivAnimationId (a clip belongs to the id its
/// name starts with) and goes back to the idle clip when a clip ends.
/// </summary>
public class UCivAnimController : MonoBehaviour
{
    public delegate void AnimCallback(params object[] args);

    UCivAnimationId mIdle = UCivAnimationId.Idle;
    UCivAnimationId mCurrent = UCivAnimationId.Idle;

    void Update()
    {
        Animation anim = animation;
        if (anim && !anim.isPlaying)
        {
            PlayIdle();
        }
    }

    public AnimationState PlayAnim(UCivAnimationId id)
    {
        AnimationState state = Find(id);
        if (state == null)
        {
            return null;
        }
        state.speed = 1f;
        animation.Play(state.name);
        mCurrent = id;
        return state;
    }

    /// <summary>The idle clip changes at once only when the idle clip is what is playing.</summary>
    public void SetIdleAnim(UCivAnimationId id)
    {
        bool idleNow = mCurrent == mIdle;
        mIdle = id;
        if (idleNow)
        {
            PlayIdle();
        }
    }

    public bool HasAnim(UCivAnimationId id)
    {
        return Find(id) != null;
    }

    /// <summary>Plays the clip, waits its length plus extraTime, then calls onComplete.</summary>
    public IEnumerator PlayAndWait(UCivAnimationId id, float extraTime, AnimCallback onComplete, params object[] args)
    {
        AnimationState state = PlayAnim(id);
        if (state != null)
        {
            for (float t = state.length + extraTime; t > 0f; t -= Time.deltaTime)
            {
                yield return null;
            }
        }
        if (onComplete != null)
        {
            onComplete(args);
        }
    }

    void PlayIdle()
    {
        if (PlayAnim(mIdle) == null && mIdle != UCivAnimationId.Idle)
        {
            PlayAnim(UCivAnimationId.Idle);
        }
    }

    AnimationState Find(UCivAnimationId id)
    {
        Animation anim = animation;
        if (!anim)
        {
            return null;
        }
        string name = id.ToString();
        foreach (AnimationState state in anim)
        {
            if (state.name.StartsWith(name, true, null) && !StartsWithLongerId(state.name, name))
            {
                return state;
            }
        }
        return null;
    }

    // "IdleFortify..." clips are not "Idle" clips.
    static bool StartsWithLongerId(string clip, string id)
    {
        foreach (string other in Enum.GetNames(typeof(UCivAnimationId)))
        {
            if (other.Length > id.Length && other.StartsWith(id) && clip.StartsWith(other, true, null))
            {
                return true;
            }
        }
        return false;
    }
}
