using UnityEngine;

/// <summary>Colours shared by the UI list items and tabs.</summary>
public static class UCivUIColor
{
    public static readonly Color ButtonBoardNormal = new Color(1f, 1f, 1f, 1f);
    public static readonly Color ButtonBoardHighlight = new Color(1f, 0.84f, 0.4f, 1f);
    public static readonly Color TabUnder = new Color(0.5f, 0.5f, 0.5f, 1f);
}
