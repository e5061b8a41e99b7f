/*
 * Hooks a trail renderer to two named points on the animated object and removes this object after
 * duration.
 */
using UnityEngine;

[RequireComponent(typeof(TkTrailRenderer))]
public class TkAnimEventAction_TrailRenderer : TkAnimEventAction 
{
	[TkObjectNameField(typeof(GameObject))]
	public string startPointName;

	[TkObjectNameField(typeof(GameObject))]
	public string endPointName;

	public float duration=3.0f;

	public override bool OnAnimEvent ()
	{		
		// Auto delete.
		GameObject.Destroy(gameObject, duration);

		// Both points are searched under the event helper's object. The trail is wired only if
		// both are found; a missing name logs a warning.
		GameObject startPoint = Tk.FindChild(eventHelper.gameObject, startPointName);
		if (!startPoint)
		{
			Tk.LogWarning("Cannot find start point " + startPointName + " for " + gameObject.name);
		}

		GameObject endPoint = Tk.FindChild(eventHelper.gameObject, endPointName);
		if (!endPoint)
		{
			Tk.LogWarning("Cannot find end point " + endPointName + " for " + gameObject.name);
		}
		
		if (startPoint && endPoint)
		{
			TkTrailRenderer tr = GetComponent<TkTrailRenderer>();
			if (tr)
			{
				tr.startPoint = startPoint;
				tr.endPoint = endPoint;
			}
		}
		
		return true;
	}

	/// <summary>
	/// Centres the trail between the points and sets startWidth to their distance, scaling endWidth
	/// by the same factor. For example, widths 2 and 1 at distance 4 become 4 and 2. A zero
	/// distance or zero startWidth sets both widths to 0.
	/// </summary>
	private void SetTrailWidth(TrailRenderer tr, Vector3 sp, Vector3 ep)
	{
		tr.transform.position = (sp + ep)/2;
		
		var d = Vector3.Distance(sp, ep);
		// Set object width;
		if (d != 0)
		{
			var w = tr.startWidth / d;
			if (w != 0)
			{
				tr.startWidth = d;
				tr.endWidth = tr.endWidth / w;
				return;
			}
		}
		// Reset the width.
		tr.startWidth = 0;
		tr.endWidth = 0;
	}
}
