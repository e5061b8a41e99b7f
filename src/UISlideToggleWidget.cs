using UnityEngine;

/// <summary>
/// A panel that slides between its placed (closed) position and that position plus openOffset,
/// tweened with TweenPosition. The status changes at once, so callers can read it right after.
/// </summary>
public class UISlideToggleWidget : MonoBehaviour
{
	public enum PanelStatus { Open, Closed, IsOpenning, IsClosing }

	public Vector3 openOffset = new Vector3(0, -400, 0);
	public float duration = 0.5f;

	PanelStatus mStatus = PanelStatus.Closed;
	Vector3 mClosedPos;
	bool mHasClosedPos;

	public PanelStatus status
	{
		get { return mStatus; }
	}

	bool isOpen
	{
		get { return mStatus == PanelStatus.Open || mStatus == PanelStatus.IsOpenning; }
	}

	public void SetOpen(bool open, bool animate)
	{
		if (mStatus == (open ? PanelStatus.Open : PanelStatus.Closed))
			return;
		// The first move starts from the placed position, which is the closed one.
		if (!mHasClosedPos)
		{
			mHasClosedPos = true;
			mClosedPos = transform.localPosition;
		}
		Vector3 target = open ? mClosedPos + openOffset : mClosedPos;
		TweenPosition tween = GetComponent<TweenPosition>();
		if (animate)
		{
			mStatus = open ? PanelStatus.IsOpenning : PanelStatus.IsClosing;
			tween = TweenPosition.Begin(gameObject, duration, target);
			EventDelegate.Add(tween.onFinished, OnTweenFinished, true);
			return;
		}
		if (tween)
			tween.enabled = false;
		transform.localPosition = target;
		mStatus = open ? PanelStatus.Open : PanelStatus.Closed;
	}

	public void Toggle()
	{
		SetOpen(!isOpen, true);
	}

	void OnTweenFinished()
	{
		mStatus = isOpen ? PanelStatus.Open : PanelStatus.Closed;
	}
}
