/*
 * One civilization's row in a diplomacy table. For a valid index, SetInfo looks up the leader
 * name, portrait and civilization name from UCivGameReport and fills six preformatted stat labels.
 * For index -1 it hides the row, shows the unknown-leader image and blanks every label. Press and
 * cancel tint the backboard only for filled rows, using itemCivIndex.
 */
using System;
using UnityEngine;

public class UIDiplomacyItem : MonoBehaviour
{
    public UISprite backBoard;
    public UISprite leaderPortrait;
    public UISprite unknownLeader;

    public UILabel leaderName;
    public UILabel civName;
    public UILabel governmentLabel;
    public UILabel happinessLabel;
    public UILabel dominationLabel;
    public UILabel cultrualLabel;
    public UILabel economicLabel;
    public UILabel technologyLabel;

    /// <summary>
    /// OnPress and OnCancel check this, so empty rows are never highlighted.
    /// </summary>
    public int itemCivIndex; // -1 indicates an empty item

    // Use this for initialization
    void Start()
    {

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

    public void OnPress(bool isPressed)
    {
        if (itemCivIndex != -1)
        {
            SetHighlight(isPressed);
        }
    }

    public void OnCancel(bool isPressed)
    {
        if (itemCivIndex != -1)
        {
            SetHighlight(false);
        }
    }

    public void SetInfo(int civIndex, string governmentText, string happinessText, string dominationText, string culturalText, string economicText, string technologyText)
    {
        itemCivIndex = civIndex;
        if (civIndex != -1)
        {
            gameObject.SetActive(true);
            // Resets any tint left by an earlier press or by the white of the empty state.
            SetHighlight(false);
            unknownLeader.gameObject.SetActive(false);
            // The leader and the civilization are two separate lookups with the same civ index.
            // The leader entry supplies both the title and the portrait sprite name.
            UCivGameReport.ItemInfo leaderInfo = UCivGameReport.GetItemInfo(UCivGameReport.ItemInfoType.Leader, civIndex);
            leaderName.text = leaderInfo.displayTitle;
            leaderPortrait.spriteName = leaderInfo.iconResourceName;
            UCivGameReport.ItemInfo civInfo = UCivGameReport.GetItemInfo(UCivGameReport.ItemInfoType.Civilization, civIndex);
            civName.text = civInfo.displayTitle;
            leaderPortrait.gameObject.SetActive(true);

            governmentLabel.text = governmentText;
            happinessLabel.text = happinessText;
            dominationLabel.text = dominationText;
            cultrualLabel.text = culturalText;
            economicLabel.text = economicText;
            technologyLabel.text = technologyText;
        }
        else
        {
            // The remaining widgets are still reset after deactivation, so the row keeps no data
            // from an earlier civilization.
            gameObject.SetActive(false);
            unknownLeader.gameObject.SetActive(true);
            leaderPortrait.gameObject.SetActive(false);

            leaderName.text = String.Empty;
            civName.text = String.Empty;
            governmentLabel.text = String.Empty;
            happinessLabel.text = String.Empty;
            dominationLabel.text = String.Empty;
            cultrualLabel.text = String.Empty;
            economicLabel.text = String.Empty;
            technologyLabel.text = String.Empty;

            // Plain white rather than ButtonBoardNormal marks the empty state; the next filled
            // SetInfo restores the normal color.
            backBoard.color = Color.white;
        }
    }
}
