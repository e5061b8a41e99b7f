/*
 * Each late update, after this frame's Update calls, moves the trail to the midpoint of the two
 * objects and sets its start width to their distance.
 */
using UnityEngine;

/// <summary>Keeps the TrailRenderer centred between startPoint and endPoint, as wide as their distance.</summary>
[RequireComponent(typeof(TrailRenderer))]
public class TkTrailRenderer : MonoBehaviour
{
    public GameObject startPoint;
    public GameObject endPoint;

    void LateUpdate()
    {
        if (!startPoint || !endPoint)
        {
            return;
        }
        TrailRenderer tr = GetComponent<TrailRenderer>();
        Vector3 sp = startPoint.transform.position;
        Vector3 ep = endPoint.transform.position;
        tr.transform.position = (sp + ep) / 2;
        float d = Vector3.Distance(sp, ep);
        // The end width is scaled by the same ratio so the taper is kept: start 2, end 1 and
        // distance 4 give end 2 and start 4. A zero start width would divide by zero, so end is
        // left alone then.
        if (tr.startWidth != 0)
        {
            tr.endWidth *= d / tr.startWidth;
        }
        tr.startWidth = d;
    }
}
