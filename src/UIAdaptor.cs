/*
 * Shows, hides and places its GameObject for the iPad or iPhone layout. UpdateToMode deactivates
 * it when visibility excludes the given mode. Otherwise it activates it and, only when
 * usingMultiSetting is set, applies that mode's stored local position and scale.
 */
using u3d_std;
using UnityEngine;

public class UIAdaptor : MonoBehaviour
{
    public enum VisiblityEnum
    {
        ShowInBoth = 0,
        PadOnly = 1,
        PhoneOnly = 2,
    }

    public UIAdaptor.VisiblityEnum visibility;

    public bool usingMultiSetting;

    /// <summary>
    /// The marker attribute tags the four per-device vectors, which UpdateToMode reads only when
    /// usingMultiSetting is true.
    /// </summary>
    [UIAdaptorAttribute]
    public Vector3 padPosition;

    [UIAdaptorAttribute]
    public Vector3 padScale;

    [UIAdaptorAttribute]
    public Vector3 phonePosition;
    
    [UIAdaptorAttribute]
    public Vector3 phoneScale;

    public void UpdateToMode(UI.Mode mode)
    {
        bool bActive = true;
        if (visibility == UIAdaptor.VisiblityEnum.PadOnly && mode == UI.Mode.iPhone)
        {
            bActive = false;
        }
        else if (visibility == UIAdaptor.VisiblityEnum.PhoneOnly && mode == UI.Mode.iPad)
        {
            bActive = false;
        }

        // ShowInBoth is active in both modes. With usingMultiSetting false, the transform keeps
        // whatever position and scale it already had.
        if (bActive)
        {
            gameObject.SetActive(true);
            if (usingMultiSetting)
            {
                if (mode == UI.Mode.iPad)
                {
                    gameObject.transform.localPosition = padPosition;
                    gameObject.transform.localScale = padScale;
                }
                else
                {
                    gameObject.transform.localPosition = phonePosition;
                    gameObject.transform.localScale = phoneScale;
                }
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
