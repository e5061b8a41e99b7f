/*
 * Shows the objective banner. Open builds the label from proposalText and the turns text, slides
 * the background open, highlights it and starts an openTime countdown in real time. When the
 * countdown ends, Update slides the banner closed, fades the hint back in, removes the highlight
 * and hides the label after turnDisappearTime. OnClick cuts a running countdown to zero, or
 * reopens the banner for 3 seconds. hasObjective sets the object's active state on each Update.
 */
using UnityEngine;
using System.Collections;

public class UIObjective : MonoBehaviour
{
    public GameObject highlightBG;
    public GameObject normalBG;
    public GameObject objectiveBG;
    public GameObject objectiveLabel;
    public GameObject objectiveTurnHint;

    /// <summary>
    /// True from Open until the countdown finishes.
    /// </summary>
    bool isOpening;
    /// <summary>
    /// Seconds left before the banner closes. OnClick sets it to 0 to close early.
    /// </summary>
    float openTime;
    bool hasObjective;

    public float turnAppearTime = 0.8f;
    public float turnDisappearTime = 0.3f;

    string proposalText;
    string turnsText;

    /// <summary>
    /// Set by Open and consumed by the next Update while the banner is opening, so resizing happens
    /// a frame after the label text is set.
    /// </summary>
    bool bNeedUpdateSize = false;

	// Use this for initialization
	void Start () 
    {
        hasObjective = false;
        gameObject.SetActive(hasObjective);

        UISprite bgSprite = normalBG.GetComponent<UISprite>();
        // The normal background is drawn at half alpha.
        bgSprite.color = new Color(1, 1, 1, 0.5f);
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (isOpening)
        {
            if (openTime > 0)
            {
                openTime -= RealTime.deltaTime;
            }
            else
            {
                objectiveBG.GetComponent<UISlideToggleWidget>().SetOpen(false, true);
                isOpening = false;
                openTime = 0;

                // Show hint.
                TweenAlpha.Begin(objectiveTurnHint.gameObject, turnAppearTime, 1.0f);

                // Highlight.
                HighlightBG(false);

                HideContent(true);
            }

            if (bNeedUpdateSize)
                UpdateBgSize();
        }

        gameObject.SetActive(hasObjective);
	}

    [SerializeField]
    private UISprite mObjectBg;

    public void SetProposalText(string s)
    {
        proposalText = s;
    }

    public void SetTurnsText(string text)
    {
        turnsText = text;
    }


    public void Open(float time)
    {
        HideContent(false);

        UCivUIGameView gameView = UCivGameUI.instance.viewGroup.GameView.GetView();
        // The label must hold a plain integer, or int.Parse throws.
        turnsText = UCivObjective.instance.cpp.GetTurnsText(int.Parse(gameView.objectiveTurnLabel.text));

        UI.SetLabelText(objectiveLabel, proposalText + '\n' + turnsText);

        openTime = time;
        objectiveBG.GetComponent<UISlideToggleWidget>().SetOpen(true, true);
        isOpening = true;

        gameObject.SetActive(true);

        // Hide hint.
        TweenAlpha.Begin(objectiveTurnHint.gameObject, turnDisappearTime, 0);

        // Highlight.
        HighlightBG(true);

        bNeedUpdateSize = true;
    }

    void UpdateBgSize()
    {
        bNeedUpdateSize = false;

        // The background width is the label width plus 120, for example 300 becomes 420.
        mObjectBg.width = objectiveLabel.GetComponent<UILabel>().width + 120;
    }

    /// <summary>
    /// Hiding waits turnDisappearTime so the slide and fade can play. Showing happens at once.
    /// </summary>
    void HideContent(bool hide)
    {
        if (hide)
        {
            StartCoroutine(_DelayHide(turnDisappearTime));
            return;
        }

        // A reopen cancels a pending delayed hide.
        StopAllCoroutines();
        NGUITools.SetActive(objectiveLabel, !hide);
        NGUITools.SetActive(mObjectBg.gameObject, !hide);
    }

    IEnumerator _DelayHide(float time)
    {
        // Real time, as the open countdown, so the wait also ends while timeScale is paused.
        float end = Time.realtimeSinceStartup + time;
        while (Time.realtimeSinceStartup < end)
            yield return null;

        // The objects are checked again because they may have been destroyed during the wait.
        if (objectiveLabel && mObjectBg)
        {
            NGUITools.SetActive(objectiveLabel, false);
            NGUITools.SetActive(mObjectBg.gameObject, false);
        }
    }

    public void HasObjective(bool b)
    {
        if (b)
        {
            hasObjective = true;
        }
        else
        {
            hasObjective = false;
        }
    }

    void HighlightBG(bool bHighlighted)
    {
        normalBG.SetActive(!bHighlighted);
        highlightBG.SetActive(bHighlighted);
    }


    /// <summary>
    /// Does nothing while the banner has no objective.
    /// </summary>
    void OnClick()
    {
        if (hasObjective)
        {
            if (openTime > 0)
                openTime = 0;
            else
                Open(3.0f);
        }
    }
}
