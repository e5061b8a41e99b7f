/*
 * On click, flips the isOpen flag of each UISlideTogglePanel in togglePanels, then forces those in
 * toggleOpenPanels open and those in toggleClosePanels closed. The components are cached in Start.
 * A panel named in more than one list ends with the value from the later loop. Each setter acts
 * only while its panel is at rest, so clicks during a slide are ignored.
 */
using System.Collections.Generic;

using UnityEngine;

public class UISlideToggleControl : MonoBehaviour
{
    void Start()
    {
        mPanels = new List<UISlideTogglePanel>();
        mOpenPanels = new List<UISlideTogglePanel>();
        mClosePanels = new List<UISlideTogglePanel>();
        for (int i = 0; i < togglePanels.Count; i++)
        {
            mPanels.Add(togglePanels[i].GetComponent<UISlideTogglePanel>());
        }

        for (int i = 0; i < toggleOpenPanels.Count; i++)
        {
            mOpenPanels.Add(toggleOpenPanels[i].GetComponent<UISlideTogglePanel>());
        }

        for (int i = 0; i < toggleClosePanels.Count; i++)
        {
            mClosePanels.Add(toggleClosePanels[i].GetComponent<UISlideTogglePanel>());
        }
    }

    public List<GameObject> togglePanels;
    public List<GameObject> toggleOpenPanels;
    public List<GameObject> toggleClosePanels;
    List<UISlideTogglePanel> mPanels;
    List<UISlideTogglePanel> mOpenPanels;
    List<UISlideTogglePanel> mClosePanels;

    void OnClick()
    {
        for (int i = 0; i < mPanels.Count; i++)
        {
            // Flipping reads the current flag. During a slide the setter ignores the new value, so
            // the flag is unchanged.
            mPanels[i].isOpen = !mPanels[i].isOpen;
        }
        for (int i = 0; i < mOpenPanels.Count; i++)
        {
            mOpenPanels[i].isOpen = true;
        }

        for (int i = 0; i < mClosePanels.Count; i++)
        {
            mClosePanels[i].isOpen = false;
        }
    }
}
