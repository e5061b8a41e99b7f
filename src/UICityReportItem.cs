/*
 * One city row in a report list. SetInfo writes the city's name, current build, counts and focus
 * text, and sets the build icon through UI.SetSprite. The backboard switches between UCivUIColor's
 * normal and highlight colors while the row is pressed. startShining toggles the frame corner
 * highlight separately.
 */
using UnityEngine;

public class UICityReportItem : MonoBehaviour {

    public UILabel cityNameLabel;
    public UILabel currentBuildLabel;
    public UILabel citySizeNumLabel;
    public UILabel famousPeopleNumLabel;
    public UILabel wondersNumLabel;
    public UILabel buildingsNumLabel;
    public UILabel focusStringLabel;
    public UISimpleFrame frameCorner;
    public UISprite backBoard;
    public UISprite mBuildIcon;

    /// <summary>
    /// Stays -1 until assigned; nothing in this class sets it.
    /// </summary>
    public int cityIndex = -1;

	// Use this for initialization
	void Start () {
        SetHighlight(false);
	}

    public void SetHighlight(bool isHighlight)
    {
        if (isHighlight)
        {
            backBoard.color = UCivUIColor.ButtonBoardHighlight;
        }
        else
        {
            backBoard.color = UCivUIColor.ButtonBoardNormal;
        }
    }

    public void startShining(bool isHighlight)
    {
        frameCorner.SetHighlightActive(isHighlight);
    }

    public void SetInfo(string cityName, string currentBuild, int citySize, int famousPeople, int wondersNum,
                        int buildingsNum, string focusString, short buildIdx)
    {
        cityNameLabel.text = cityName;
        currentBuildLabel.text = currentBuild;
        citySizeNumLabel.text = citySize.ToString();
        famousPeopleNumLabel.text = famousPeople.ToString();
        wondersNumLabel.text = wondersNum.ToString();
        buildingsNumLabel.text = buildingsNum.ToString();
        focusStringLabel.text = focusString;
        // The sprite name comes from UCivGameReport.GetBuildSpriteName. If the icon has no
        // UISprite, UI.SetSprite logs and leaves it unchanged.
        UI.SetSprite(mBuildIcon.gameObject, UCivGameReport.GetBuildSpriteName(buildIdx));
    }

    public void OnPress(bool isPressed)
    {
        SetHighlight(isPressed);
    }

    /// <summary>
    /// Clears the highlight whatever the argument, so a canceled press does not leave the row
    /// tinted.
    /// </summary>
    public void OnCancel(bool isPressed)
    {
        SetHighlight(false);
    }
}
