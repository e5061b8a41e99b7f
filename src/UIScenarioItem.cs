/*
 * Tints the back board with the highlight colour while pressed and with the normal colour
 * otherwise, and forwards corner shining to the frame.
 */
using UnityEngine;

public class UIScenarioItem : MonoBehaviour
{
    public UISimpleFrame frameCorner;

    public UISprite backBoard;

    void Start()
    {
        SetHighlight(false);
    }

    private void SetHighlight(bool isHighlight)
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

    // hight light.
    public void OnPress(bool isPressed)
    {
        SetHighlight(isPressed);
    }

    // hight light before dragging.
    public void OnCancel(bool isPressed)
    {
        // Any cancel clears the highlight, whatever value is passed.
        SetHighlight(false);
    }

    void Update()
    {
    }

    public void startShining(bool start)
    {
        frameCorner.SetHighlightActive(start);
    }
}
