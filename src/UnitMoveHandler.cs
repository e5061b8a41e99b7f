/*
 * Keeps three indicator objects on one lazily created singleton component. Each Show call parents
 * its indicator to the target at local origin and activates it, or just deactivates it, creating
 * the GameObject only the first time it must be shown. The selection meter's fill resets to 0 on
 * every ShowSelectionMeter call and rises while the meter is active.
 */
using UnityEngine;

/// <summary>
/// Map indicators: the selected unit's marker, the long-press selection meter and the point
/// marker of the terrain info, each an empty object made on first use.
/// </summary>
public class UnitMoveHandler : MonoBehaviour
{
    public GameObject unitIndicator;
    public GameObject selectionMeter;
    public GameObject pointIndicator;
    /// <summary>0..1; grows by selectionMeterRate per second while the meter shows.</summary>
    public float selectionMeterFill;
    public float selectionMeterRate;

    static UnitMoveHandler sInstance;
    /// <summary>
    /// First access creates a new GameObject with this component when none exists or the old one
    /// was destroyed.
    /// </summary>
    static UnitMoveHandler instance
    {
        get
        {
            if (!sInstance)
            {
                sInstance = new GameObject("UnitMoveHandler").AddComponent<UnitMoveHandler>();
            }
            return sInstance;
        }
    }

    void Update()
    {
        if (selectionMeter && selectionMeter.activeSelf)
        {
            // With rate 0.5 the fill reaches 1 after two seconds of frames and then stays there.
            selectionMeterFill = Mathf.Min(1f, selectionMeterFill + selectionMeterRate * Time.deltaTime);
        }
    }

    public static void ShowUnitIndicator(UCivUnit unit, bool show)
    {
        // A null or false-testing target hides the indicator even when show is true.
        Show(ref instance.unitIndicator, "UnitIndicator", unit, show && unit);
    }

    public static void ShowSelectionMeter(UCivTileInteraction tile, bool show, float rate)
    {
        instance.selectionMeterFill = 0f;
        instance.selectionMeterRate = rate;
        Show(ref instance.selectionMeter, "SelectionMeter", tile, show && tile);
    }

    public static void ShowPointIndicator(UCivTileInteraction tile, bool show)
    {
        Show(ref instance.pointIndicator, "PointIndicator", tile, show && tile);
    }

    static void Show(ref GameObject indicator, string name, Component target, bool show)
    {
        // An indicator destroyed along with its former parent target tests false here and is made
        // anew when next shown.
        if (!indicator)
        {
            if (!show)
            {
                return;
            }
            indicator = new GameObject(name);
            // UCivGame.instance must exist when an indicator is first created.
            indicator.layer = UCivGame.instance.indicatorLayerId;
        }
        if (show)
        {
            indicator.transform.parent = target.transform;
            indicator.transform.localPosition = Vector3.zero;
        }
        indicator.SetActive(show);
    }
}
