using UnityEngine;

/// <summary>
/// Attaching this script to a UI element makes it respond to drag events for rotatable panels.
/// </summary>

[ExecuteInEditMode]
public class UIRotatableContents : MonoBehaviour
{
    public UIRotatablePanel draggablePanel;

    void Start()
    {
        if (draggablePanel == null)
            draggablePanel = NGUITools.FindInParents<UIRotatablePanel>(gameObject);
    }

    /// <summary>
    /// Forwards presses and drags to the parent rotatable panel, but only while this object is
    /// enabled and active.
    /// </summary>
    void OnPress(bool pressed)
    {
        if (enabled && NGUITools.GetActive(gameObject) && draggablePanel != null)
            draggablePanel.Press(pressed);
    }

    void OnDrag(Vector2 delta)
    {
        if (enabled && NGUITools.GetActive(gameObject) && draggablePanel != null)
            draggablePanel.Drag();
    }
}
