/*
 * Fills one leaderboard row from preformatted strings and shortens the name to fit its label. It
 * also toggles the current-user mask and the optional Facebook marker.
 */
using UnityEngine;

public class UIChallengeLeaderboardItem : MonoBehaviour {

    public UILabel rankLabel;
    public UILabel nameLabel;
    public UILabel scoreLabel;
    public UILabel countLabel;
	public GameObject colorMask;
	// if the item is under facebook
	public GameObject facebook;
	
    public void SetItemContent(string rank, string name, string score, string count, bool isCurrentUser, bool bFacebook)
    {
        rankLabel.text = rank;
        if (name != null && name.Length > 0)
        {
            // Tries ever shorter prefixes and stops when the label's processedText equals its
            // text. A 12-character name tries the full name, then 11 characters plus "...", then
            // 10, and so on. If nothing fits, one character plus "..." stays.
            for (int i = name.Length; i >= 1; --i)
            {
                string str = name.Substring(0, i);
                if (i < name.Length)
                {
                    str += "...";
                }
                nameLabel.text = str;
                if (nameLabel.text == nameLabel.processedText)
                {
                    break;
                }
            }
        }
        else
        {
            nameLabel.text = name;
        }
        
        scoreLabel.text = score;
        countLabel.text = count;
				
		colorMask.SetActive(isCurrentUser);
		
		if(facebook != null)
		{
			facebook.SetActive(bFacebook);
		}
    }
	
}
