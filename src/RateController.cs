using UnityEngine;

/// <summary>
/// The "rate this game" prompt (prefab RateThisGame). Rate and never clear the rate flag, later
/// sets it again so the prompt comes back on the next visit to the main menu.
/// </summary>
public class RateController : MonoBehaviour
{
    public static RateController instance;

    public GameObject rateButton;
    public GameObject laterButton;
    public GameObject neverButton;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        UCivGameUI.instance.AddClickListener(rateButton, OnRate);
        UCivGameUI.instance.AddClickListener(laterButton, OnLater);
        UCivGameUI.instance.AddClickListener(neverButton, OnNever);
    }

    void OnRate(GameObject go)
    {
        Tk.Log("Rate this game: store page not available");
        Close(false);
    }

    void OnLater(GameObject go)
    {
        Close(true);
    }

    void OnNever(GameObject go)
    {
        Close(false);
    }

    void Close(bool askAgain)
    {
        UCivGame.instance.SetRateCame(askAgain);
        NGUITools.SetActive(gameObject, false);
    }
}
