using UnityEngine;

/// <summary>
/// Strategic (zoomed-out) map view; UCivGame only holds a reference to it.
/// </summary>
public class StrategicView : MonoBehaviour
{
}
