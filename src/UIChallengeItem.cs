/*
 * Holds references to one challenge entry's small and large views, its remaining time, score,
 * participant and star widgets, and the challenge's description, rule and map id. It has no
 * behaviour of its own.
 */
using UnityEngine;

public class UIChallengeItem : MonoBehaviour {

    public UILabel smallNameLabel;
    public UITexture smallIcon;
    public UILabel largeNameLabel;
    public UILabel largeDescLabel;
	public UILabel largeRuleLabel;
    public UITexture largeIcon;
    public UILabel remainingTimeLabel;
    public UILabel scoreLabel;
    public UILabel participantsLabel;
    public GameObject normalBG;
    public GameObject highlightBG;
    public GameObject[] lightStar;
	
	#region challenge
	public string description;
	public string rule;
	public string mapID;
	#endregion

}
