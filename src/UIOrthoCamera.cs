using UnityEngine;

/// <summary>
/// Attaching this script to an orthographic camera will make it keep the screen's pixels and NGUI's pixels aligned.
/// </summary>

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Orthographic Camera")]
public class UIOrthoCamera : MonoBehaviour
{
	Camera mCam;
	Transform mTrans;

	void Start ()
	{
		mCam = camera;
		mTrans = transform;
		mCam.orthographic = true;
	}

	void Update ()
	{
		float h0 = mCam.rect.yMin * Screen.height;
		float h1 = mCam.rect.yMax * Screen.height;

		// Half the viewport height in pixels, times the scale, makes one unit match one screen
		// pixel.
		float size = (h1 - h0) * 0.5f * mTrans.lossyScale.y;

		// Assigns only when the size actually differs.
		if (!Mathf.Approximately(mCam.orthographicSize, size))
		{
			mCam.orthographicSize = size;
		}
	}
}
