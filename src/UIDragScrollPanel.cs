using UnityEngine;

/// <summary>
/// A vertical carousel of UIDragScrollObject children: a drag moves every child's offset, a release
/// springs the child nearest the centre to offset 0, and onDragFinished follows once it settles.
/// </summary>
public class UIDragScrollPanel : MonoBehaviour
{
	public delegate void OnDragFinished();

	public OnDragFinished onDragFinished;
	public float springStrength = 8f;

	float mRemaining;
	bool mSnapping;

	public GameObject centeredObject { get; set; }

	public void Press(bool pressed)
	{
		if (pressed)
			mSnapping = false;
		else if (transform.childCount > 0)
			RecenterOn(NearestIndex());
	}

	public void Drag()
	{
		MoveItems(UICamera.currentTouch.delta.y);
	}

	/// <summary>Springs child index to the centre; it is the centred object from now on.</summary>
	public void RecenterOn(int index)
	{
		Transform t = transform.GetChild(index);
		centeredObject = t.gameObject;
		mRemaining = -t.GetComponent<UIDragScrollObject>().mOffset;
		mSnapping = true;
	}

	void Update()
	{
		if (!mSnapping)
			return;
		float step = Mathf.Abs(mRemaining) < 1f ? mRemaining : mRemaining * Mathf.Clamp01(springStrength * RealTime.deltaTime);
		MoveItems(step);
		mRemaining -= step;
		if (mRemaining == 0)
		{
			mSnapping = false;
			if (onDragFinished != null)
				onDragFinished();
		}
	}

	void MoveItems(float delta)
	{
		for (int i = 0; i < transform.childCount; ++i)
			transform.GetChild(i).GetComponent<UIDragScrollObject>().UpdateView(delta);
	}

	int NearestIndex()
	{
		int nearest = 0;
		for (int i = 1; i < transform.childCount; ++i)
		{
			if (Mathf.Abs(transform.GetChild(i).GetComponent<UIDragScrollObject>().mOffset)
				< Mathf.Abs(transform.GetChild(nearest).GetComponent<UIDragScrollObject>().mOffset))
				nearest = i;
		}
		return nearest;
	}
}
