using UnityEngine;

/// <summary>
/// Scene-0 root object of the developer test tools; UCivGame.OnEndGame turns it off.
/// </summary>
public class UnitTestManager : MonoBehaviour
{
    public static UnitTestManager instance;

    void Awake()
    {
        instance = this;
    }
}
