/*
 * On click, flips every UISlideToggleWidget listed in togglePanels and then closes those in
 * toggleClosePanels. The components are cached in Start, so OnClick must come after it. A panel in
 * both lists is toggled first and then closed.
 */
using System.Collections.Generic;

using UnityEngine;

public class UISlideToggleButton : MonoBehaviour
{
    public List<GameObject> togglePanels;
    public List<GameObject> toggleClosePanels;

    List<UISlideToggleWidget> mPanels;
    List<UISlideToggleWidget> mClosePanels;

    void Start()
    {
        mPanels = new List<UISlideToggleWidget>();
        mClosePanels = new List<UISlideToggleWidget>();
        for (int i = 0; i < togglePanels.Count; i++)
        {
            mPanels.Add(togglePanels[i].GetComponent<UISlideToggleWidget>());
        }
        for (int i = 0; i < toggleClosePanels.Count; i++)
        {
            mClosePanels.Add(toggleClosePanels[i].GetComponent<UISlideToggleWidget>());
        }
    }

    public void OnClick()
    {
        for (int i = 0; i < mPanels.Count; i++)
        {
            mPanels[i].Toggle();
        }

        for (int i = 0; i < mClosePanels.Count; i++)
        {
            // Close runs after toggle, so closing takes precedence.
            mClosePanels[i].SetOpen(false, true);
        }
    }
}
