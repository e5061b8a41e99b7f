using UnityEngine;

/// <summary>
/// Advisor button; leader advisors start ADVISOR_OFF_SET entries into UCivAdvisor (civ + 4).
/// </summary>
public class UCiv_AdvisorButton : MonoBehaviour
{
    public const int ADVISOR_OFF_SET = 4;
}
