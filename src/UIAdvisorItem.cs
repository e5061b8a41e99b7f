using UnityEngine;

/// <summary>
/// Holds the objective icon reference only.
/// </summary>
public class UIAdvisorItem : MonoBehaviour
{

    public GameObject objectiveTypeIcon;

    //Use this for initializatio
    void Start()
    {

    }

    void Update()
    {

    }
}
