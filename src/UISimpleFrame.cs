/*
 * Places four corner objects around a centre and toggles the highlight corners.
 * UpdateCornersPosition mirrors each corner into its quadrant by scale and offset.
 * SetHighlightActive shows or hides every highlight corner.
 */
using UnityEngine;

// show a frame with corners
public class UISimpleFrame : MonoBehaviour
{
    public GameObject[] frameCorners;
    
    public GameObject[] highlightCorners;

    [UIFrameOffset]
    public Vector2 offsetToCenter;

    public bool needsHighlight;

    public bool isShiningOnStart;

	// Use this for initialization
	void Start ()
    {
	}

    public void UpdateCornersPosition()
    {
        // Index to sign: 0 gives (-1, -1), 1 gives (-1, 1), 2 gives (1, -1) and 3 gives (1, 1).
        // Each non-null array is read at indexes 0 to 3.
        for (int i = 0; i < 4; i++)
        {
            int xFactor = (i / 2 == 0) ? -1 : 1;
            int yFactor = (i % 2 == 0) ? -1 : 1;

            if (frameCorners != null && frameCorners[i] != null)
            {
                frameCorners[i].transform.localPosition = new Vector3(xFactor * offsetToCenter.x,
                                                                      yFactor * offsetToCenter.y, 0);

                // A negative scale mirrors the same corner sprite so it fits each quadrant.
                frameCorners[i].transform.localScale = new Vector3(xFactor, yFactor, 0);
            }

            if (highlightCorners != null && highlightCorners[i] != null)
            {
                highlightCorners[i].transform.localPosition = new Vector3(xFactor * offsetToCenter.x,
                                                                          yFactor * offsetToCenter.y, 0);

                highlightCorners[i].transform.localScale = new Vector3(xFactor, yFactor, 0);
            }
        }
    }

    public void SetHighlightActive(bool isActive)
    {
        for (int i = 0; i < highlightCorners.Length; i++)
        {
            highlightCorners[i].SetActive(isActive);
        }
    }
}
