using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class J_UIControlTests
{
    /// <summary>A new object on the UI layer, under parent (else under the UI root), placed at pos.</summary>
    static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0)
    {
        GameObject go = new GameObject(name);
        go.layer = LayerMask.NameToLayer("UI");
        go.transform.parent = (parent != null ? parent : GameObject.Find("UI Root")).transform;
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    [Fact]
    public void J8_ToggleControlClosesAPanelThatStartsOpen()
    {
        Game.Boot();
        GameObject panel = Obj("Panel");
        UISlideTogglePanel p = panel.AddComponent<UISlideTogglePanel>();
        p.isOpenAtBeginning = true;
        p.direction = Vector3.right;
        p.maxOffset = 300;
        p.toggleActiveObject = Obj("Content", panel);
        GameObject button = Obj("Button");
        button.AddComponent<BoxCollider>();
        UISlideToggleControl control = button.AddComponent<UISlideToggleControl>();
        control.togglePanels = new List<GameObject> { panel };
        control.toggleOpenPanels = new List<GameObject>();
        control.toggleClosePanels = new List<GameObject>();
        Game.Frames(1);
        UICamera.Click(button);
        Game.Frames(40);
        Assert.Equal(-300f, panel.transform.localPosition.x, 3);
        Assert.False(p.toggleActiveObject.activeSelf);
        UICamera.Click(button);
        Game.Frames(40);
        Assert.True(p.isOpen);
        Assert.Equal(0f, panel.transform.localPosition.x, 3);
    }
}
