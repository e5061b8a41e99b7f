/*
 * Draws a tab as either in front or behind. SetInfo shows or hides the tab's content, sets the
 * title to full or half alpha and places it at its cached depth or one below, sets the background
 * depth, and can optionally tint the background and title picture.
 */
using UnityEngine;

public class UIPanelTab : MonoBehaviour
{
    public GameObject tableContent;

    public UISprite tabSprite;

    public UILabel tabTitle;

    /// <summary>
    /// Cached once in Awake, so repeated SetInfo(false, …) calls never push the title lower than
    /// one below.
    /// </summary>
    private int m_textDepth;

    public UISprite tabTitlePic;

    void Awake()
    {
        // Cache widget depth.
        if (tabTitle)
        {
            m_textDepth = tabTitle.depth;
        }
    }

    void Start ()
    {
	}

    public void SetInfo(bool isAbove, int depth)
    {
        SetInfo(isAbove, depth, false);
    }

    public void SetInfo(bool isAbove, int depth, bool needsTuneColor)
    {
        // Show/hide.
        if (tableContent != null)
            tableContent.SetActive(isAbove);

        // Text.
        if (tabTitle != null)
        {
            tabTitle.alpha = (isAbove ? 1.0f : 0.5f);
            // Example: a cached depth of 10 gives 9 when behind and 10 again when in front.
            tabTitle.depth = (isAbove ? m_textDepth : m_textDepth - 1);
        }

        // Background.
        tabSprite.depth = depth;

        // Without this flag, tint and picture alpha keep whatever values they had.
        if (needsTuneColor)
        {
            if (isAbove)
            {
                tabSprite.color = Color.white;

                // TabTitlePic.
                if (tabTitlePic != null)
                {
                    tabTitlePic.alpha = 1.0f;
                }
            }
            else
            {
                tabSprite.color = UCivUIColor.TabUnder;

                // TabTitlePic.
                if (tabTitlePic != null)
                {
                    tabTitlePic.alpha = 0.5f;
                }
            }
        }
    }
}
