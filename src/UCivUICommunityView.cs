using UnityEngine;

/// <summary>
/// The community (live events) view.
/// </summary>
public class UCivUICommunityView : UCivUIBaseView
{
    public float springStrength = 8f;

    public override void Open()
    {
        base.Open();
        UCivGameUI.instance.SetReturnButton(true, OnReturn);
        UCivGameUI.instance.SetBG(true, UCivGameUI.BGList.MenuBG);
    }

    public override void Close()
    {
        base.Close();
        UCivGameUI.instance.SetReturnButton(false, OnReturn);
        UCivGameUI.instance.SetBG(false, UCivGameUI.BGList.MenuBG);
    }

    void OnReturn(GameObject go)
    {
        Close();
        UCivGameUI.instance.SwitchPanel("MainMenuView");
    }

    /// <summary>
    /// Springs the list so that an expanded challenge item sits at the top of its scroll view.
    /// </summary>
    public void ResetChallgengeItemPos(GameObject item)
    {
        UIScrollView scroll = NGUITools.FindInParents<UIScrollView>(item);
        if (scroll == null || scroll.panel == null)
        {
            return;
        }
        Transform panelTrans = scroll.panel.cachedTransform;
        Vector3[] corners = scroll.panel.worldCorners;
        Vector3 top = panelTrans.InverseTransformPoint((corners[1] + corners[2]) * 0.5f);
        Vector3 pos = panelTrans.InverseTransformPoint(item.transform.position);
        SpringPanel.Begin(scroll.panel.cachedGameObject,
            panelTrans.localPosition - new Vector3(0f, pos.y - top.y, 0f), springStrength);
    }
}
