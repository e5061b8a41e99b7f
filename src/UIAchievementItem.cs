/*
 * Fills one achievement row with the name, the description, a current/total counter and a progress
 * bar. The icon is loaded from Resources under Achievement/ only when the achievement is complete
 * or UCivAchievement.bForceShowAllIcons is set. Otherwise Achievement/Locked is shown. A failed
 * load clears the texture.
 */
using UnityEngine;

public class UIAchievementItem : MonoBehaviour {

    public UILabel nameLabel;
    public UILabel descriptionLabel;
    public UILabel numberLabel;
    public UISlider progressSlider;
    public UITexture icon;     
	// Use this for initialization
	void Start () {
	
	}

    public void SetInfo(string name, string description, string iconName, int currentValue, int totalValue)   
    {
        nameLabel.text = name;
        descriptionLabel.text = description;
        numberLabel.text = string.Format("{0}/{1}", currentValue, totalValue);

        // With zero progress the slider is hidden through alpha. Otherwise value is current/total,
        // so 3 of 12 gives 0.25.
        if (currentValue == 0)
        {
            progressSlider.alpha = 0f;
        }
        else
        {
            progressSlider.alpha = 1f;
            progressSlider.value = (((float)currentValue) / totalValue);
        }

        // Only exact equality counts as complete, so a current value above the total still shows
        // the locked icon.
        if (UCivAchievement.bForceShowAllIcons || currentValue == totalValue)
        {
            Texture texture = Resources.Load("Achievement/" + iconName, typeof(Texture)) as Texture;
            if (texture)
            {
                icon.mainTexture = texture;
            }
            else
            {
                icon.mainTexture = null;
            }
        }
        else
        {
            Texture texture = Resources.Load("Achievement/Locked", typeof(Texture)) as Texture;
            if (texture)
            {
                icon.mainTexture = texture;
            }
            else
            {
                icon.mainTexture = null;
            
            }            
        }        
    }
}
