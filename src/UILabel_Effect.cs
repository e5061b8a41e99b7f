using UnityEngine;

/// <summary>
/// Base class for effects that modify a label's geometry.
/// </summary>

public class UILabel_Effect : MonoBehaviour
{
	/// <summary>
	/// Called with the index where this label's vertices begin; the base does nothing.
	/// </summary>
	public virtual void ApplyEffect (int start, BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
	}
}
