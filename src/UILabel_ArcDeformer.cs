/*
 * Bends label vertices onto a circular arc around center, with a smaller radius as bend grows.
 * ApplyEffect passes each vertex from start onward through DoBend, and the editor gizmo draws the
 * same mapping on a sampled horizontal line. Update compares center, bend and scale with the last
 * values seen and, on any change, asks the sibling UILabel to rebuild, as OnEnable and OnDisable
 * also do.
 */
using UnityEngine;

/// <summary>
/// Label effect that bends the label's vertices along an arc.
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/NGUI Label Effect - Arc Deformer")]
public class UILabel_ArcDeformer : UILabel_Effect
{
	private const int numGizmosLineVertices = 64;
	private const float baseScale = 1000f;

	public Vector3 center;
	public float bend;
	public float scale = 1f;

	private Vector3 lastCenter;
	private float lastBend;
	private float lastScale;
	private bool lastEnabled;

	public override void ApplyEffect (int start, BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		for (int i = verts.size; start < i; ++start)
		{
			verts.buffer[start] = DoBend(verts.buffer[start]);
		}
	}

	internal Vector3 DoBend (Vector3 v)
	{
		// A zero bend leaves vertices unchanged and also avoids dividing by a zero angle below.
		if (bend == 0f)
			return v;

		float totheta = bend * 4f * Mathf.Deg2Rad;
		// Radius in local units: bend 45 and scale 1 give totheta ≈ 3.1416 and R ≈ 318.3.
		float R = scale * baseScale / totheta;

		Vector3 rel = v - center;
		// Horizontal offset becomes an angle, so x distance is kept as arc length, while y offset
		// adds to the radius.
		float arc = rel.x / R;
		float sin = Mathf.Sin(arc);
		float cos = Mathf.Cos(arc);

		v = center + new Vector3(sin, cos, 0) * (R + rel.y);
		// Moves the arc's top back onto center: a vertex at center gives center plus (0, R, 0),
		// then minus R.
		v.y -= R;

		return v;
	}

	private void OnDrawGizmos_SampleLine (Vector3[] v, Vector3 offset)
	{
		var t = new Vector3[numGizmosLineVertices];
		t[0] = DoBend(v[0] + offset);
		for (int i = 1; i < numGizmosLineVertices; ++i)
		{
			t[i] = DoBend(v[i] + offset);
			Gizmos.DrawLine(t[i-1], t[i]);
		}
	}

	public void OnDrawGizmosSelected ()
	{
		// draw the hint stuff
		if (!enabled)
			return;

		Gizmos.matrix = transform.localToWorldMatrix;
		var v = new Vector3[numGizmosLineVertices];

		for (int i = 0; i < numGizmosLineVertices; ++i)
			v[i] = new Vector3( ((i / (numGizmosLineVertices-1f))-0.5f) * 0.5f * scale * baseScale, 0, 0) + center;

		Gizmos.color = Color.white;
		OnDrawGizmos_SampleLine(v, Vector3.zero);

		Gizmos.color = Color.gray;
		OnDrawGizmos_SampleLine(v, new Vector3(0, 20f * scale, 0));
		OnDrawGizmos_SampleLine(v, new Vector3(0, -20f * scale, 0));

		Gizmos.color = Color.black;
		Gizmos.DrawWireSphere (center + new Vector3 (1f, -1f, 0), scale * 10f);
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere (center, scale * 10f);

		Gizmos.matrix = Matrix4x4.identity;
	}

	void OnEnable ()
	{
		MarkAsChanged ();
	}

	void OnDisable ()
	{
		MarkAsChanged ();
	}

	public void Update ()
	{
		if (lastCenter == center && lastBend == bend && lastScale == scale)
		{
			return;
		}
		lastCenter = center;
		lastBend = bend;
		lastScale = scale;
		lastEnabled = enabled;
		MarkAsChanged ();
	}

	public void MarkAsChanged ()
	{
		UILabel l = GetComponent<UILabel> ();
		if (l)
		{
			l.MarkAsChanged ();
		}
	}
}
