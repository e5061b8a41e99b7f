/*
 * Switches a list item between folded and expanded content. Each switch swaps visibility and
 * tweens the newly shown part from a preset scale to one over durationTime. While expanded, the
 * parent scroll view is disabled, and on expanding the parent community view repositions the item.
 */
using UnityEngine;

public class UIResizableItem : MonoBehaviour
{
    public GameObject foldedContent;

    public GameObject expandedContent;

    public Vector3 expandedFoldScale;
    
    public Vector3 foldedExpandScale;

    public float durationTime;

    public bool currentState = true;

    public UIScrollView m_panel;

    // Use this for initialization
    void Start ()
    {
	    m_panel = NGUITools.FindInParents<UIScrollView>(gameObject);
	}

    public void SetVisibility(bool showFolded)
    {
        foldedContent.SetActive(showFolded);

        expandedContent.SetActive(!showFolded);
    }

    public void Resize(bool toFolded)
    {
        currentState = toFolded;

        // Looked up again here in case Start has not run yet or found nothing.
        if (!m_panel)
        {
            m_panel = NGUITools.FindInParents<UIScrollView>(gameObject);
        }
        
        if(m_panel)
        {
            // The scroll view is enabled only while folded, so an expanded item cannot be scrolled
            // away.
            m_panel.enabled = toFolded;
        }

        if (!toFolded)
        {
            UCivUICommunityView CommunityWindow = NGUITools.FindInParents<UCivUICommunityView>(gameObject);
            CommunityWindow.ResetChallengeItemPos(gameObject);
        }
        SetVisibility(toFolded);

        if (toFolded)
        {
            // The starting scale is set just before the tween, so each switch animates from the
            // same size.
            foldedContent.transform.localScale = foldedExpandScale;
            TweenScale.Begin(foldedContent, durationTime, Vector3.one);
        }
        else
        {
            expandedContent.transform.localScale = expandedFoldScale;
            TweenScale.Begin(expandedContent, durationTime, Vector3.one);
        }
    }
}
