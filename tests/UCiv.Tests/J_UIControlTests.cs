using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class J_UIControlTests
{
    /// <summary>A new object on the UI layer, under parent (else under the UI root), placed at pos.</summary>
    static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0)
    {
        GameObject go = new GameObject(name);
        go.layer = LayerMask.NameToLayer("UI");
        go.transform.SetParent((parent != null ? parent : GameObject.Find("UI Root")).transform, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    /// <summary>A holder scaled as NGUI's UIRoot scales a 768-high screen, so one screen pixel is one unit below it.</summary>
    static GameObject Root()
    {
        GameObject root = Obj("Root");
        root.transform.localScale = Vector3.one * (2f / 768f);
        return root;
    }

    /// <summary>Game.Play with extra lines in slot 3, then a frame so the just-opened game view's controls have started.</summary>
    static void Play(string slotExtra = "")
    {
        Game.Boot(dir => File.WriteAllText(Path.Combine(dir, "CivGame3.txt"), Game.Slot + slotExtra));
        Game.PassCheck();
        UCivGameUI.instance.SendMainMenuEvent(UCivUIEvent.MainMenuEvent.LoadGame, 3);
        Assert.True(Game.Until(() => UCivGame.inGame && UCivUIGameView.mInstance && UCivUIGameView.mInstance.gameObject.activeSelf));
        Game.Frames(1);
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

    [Fact]
    public void J8_SlideToggleButtonsOpenTheirPanelAndCloseTheOthers()
    {
        Play();
        UISlideToggleWidget setting = Game.Find("UI Root/Anchor/GameView/Setting").GetComponent<UISlideToggleWidget>();
        UISlideToggleWidget info = Game.Find("UI Root/Anchor/GameView/Info").GetComponent<UISlideToggleWidget>();
        Game.Click("UI Root/Anchor/GameView/SysBtn");
        Assert.Equal(UISlideToggleWidget.PanelStatus.IsOpenning, setting.status);
        Assert.True(Game.Until(() => setting.status == UISlideToggleWidget.PanelStatus.Open));
        Assert.Equal(400f, setting.transform.localPosition.x, 3);
        Game.Click("UI Root/Anchor/GameView/InfoBtn");
        Assert.True(Game.Until(() => info.status == UISlideToggleWidget.PanelStatus.Open && setting.status == UISlideToggleWidget.PanelStatus.Closed));
        Assert.Equal(-400f, info.transform.localPosition.x, 3);
        Assert.Equal(0f, setting.transform.localPosition.x, 3);
        Game.Click("UI Root/Anchor/GameView/InfoBtn");
        Assert.True(Game.Until(() => info.status == UISlideToggleWidget.PanelStatus.Closed));
        Assert.Equal(0f, info.transform.localPosition.x, 3);

        GameObject old = Obj("Old", null, 10);
        UISlideTogglePanelOld panel = old.AddComponent<UISlideTogglePanelOld>();
        panel.direction = Vector3.up;
        panel.maxOffset = 100;
        panel.moveSpeed = 30;
        panel.toggleActiveObject = Obj("Content", old);
        Game.Frames(1);
        panel.isOpen = true;
        Game.Frames(3);
        Assert.Equal(90f, old.transform.localPosition.y, 3);
        Game.Frames(1);
        Assert.Equal(100f, old.transform.localPosition.y, 3);
        Assert.True(panel.toggleActiveObject.activeSelf);
        panel.isOpen = false;
        Game.Frames(4);
        Assert.Equal(new Vector3(10, 0, 0), old.transform.localPosition);
        Assert.False(panel.toggleActiveObject.activeSelf);
    }

    [Fact]
    public void J5_QuitSlideButtonBlocksInputUntilAnotherTapSlidesItBack()
    {
        Play();
        const string setting = "UI Root/Anchor/GameView/Setting";
        UISlideToggleWidget panel = Game.Find(setting).GetComponent<UISlideToggleWidget>();
        UISlider slider = Game.Find(setting + "/Quit").GetComponent<UISlider>();
        BoxCollider bg = Game.Find(setting + "/Quit/Bg").GetComponent<BoxCollider>();
        UILabel label = Game.Find(setting + "/Quit/Label").GetComponent<UILabel>();
        Game.Click("UI Root/Anchor/GameView/SysBtn");
        Assert.True(Game.Until(() => panel.status == UISlideToggleWidget.PanelStatus.Open));
        Game.Click(setting + "/Quit/Bg");
        Assert.True(UICamera.mBlockEvent);
        Assert.False(bg.enabled);
        Assert.True(Game.Until(() => slider.value < 0.01f));
        Assert.Equal(0f, label.alpha);
        Game.Click("UI Root/Anchor/GameView/InfoBtn");
        Assert.Equal(UISlideToggleWidget.PanelStatus.Closed, Game.Find("UI Root/Anchor/GameView/Info").GetComponent<UISlideToggleWidget>().status);
        Assert.True(bg.enabled);
        Assert.True(Game.Until(() => !UICamera.mBlockEvent));
        Assert.True(slider.value > 0.99f);
        Assert.Equal(1f, label.alpha);
        Assert.Empty(UICamera.mActiveObjList);
    }

    [Fact]
    public void J6_MusicAndSoundSlidersMuteTheirBusesFromGridTapsAndTheGamepad()
    {
        Play();
        const string setting = "UI Root/Anchor/GameView/Setting";
        Game.Click("UI Root/Anchor/GameView/SysBtn");
        GameObject ind = Game.Find(setting + "/Music/Ind");
        Game.Click(setting + "/Music/Opt/Max");
        Game.Frames(10);
        Assert.Equal(80f, ind.transform.localPosition.x, 3);
        Assert.False(UCivGame.persistentData.enableMusic);
        Assert.True(TkAudioSystem.FindBus("BGM").mute);
        Assert.True(UCivGame.persistentData.enableSound);
        UICamera.Click(ind);
        Game.Frames(10);
        Assert.Equal(80f, ind.transform.localPosition.x, 3);
        Assert.True(TkAudioSystem.FindBus("BGM").mute);
        UCivUIGameView.mInstance.musicSlider.Toggle();
        Game.Frames(10);
        Assert.Equal(0f, ind.transform.localPosition.x, 3);
        Assert.True(UCivGame.persistentData.enableMusic);
        Assert.False(TkAudioSystem.FindBus("BGM").mute);
        Game.Click(setting + "/Sound/Opt/Max");
        Assert.False(UCivGame.persistentData.enableSound);
        Assert.True(TkAudioSystem.FindBus("SFX").mute);
        Assert.False(TkAudioSystem.FindBus("BGM").mute);
    }

    [Fact]
    public void J9_ObjectiveBannerOpensOnTapWithTheTurnsLeftThenFoldsBack()
    {
        Play("objective=0,1,5\n");
        const string objective = "UI Root/Anchor/GameView/Objective";
        Assert.True(Game.Until(() => UCivUIGameView.mInstance.objectivePanel.activeSelf));
        UISlideToggleWidget bg = Game.Find(objective + "/BG").GetComponent<UISlideToggleWidget>();
        UILabel label = Game.Find(objective + "/BG/Label").GetComponent<UILabel>();
        UISprite hint = Game.Find(objective + "/Hint").GetComponent<UISprite>();
        Game.Click(objective);
        Assert.Equal("Found a new city\n5 turns left", label.text);
        Assert.Equal(UISlideToggleWidget.PanelStatus.IsOpenning, bg.status);
        Transform o = UCivUIGameView.mInstance.objectivePanel.transform;
        Assert.True(o.Find("High").gameObject.activeSelf);
        Assert.False(o.Find("Normal").gameObject.activeSelf);
        Game.Frames(30);
        Assert.Equal(300f, bg.transform.localPosition.x, 3);
        Assert.Equal(0f, hint.alpha);
        Assert.Equal(label.width + 120, o.Find("BG/Sprite").GetComponent<UISprite>().width);
        Assert.True(Game.Until(() => bg.status == UISlideToggleWidget.PanelStatus.Closed, 200));
        Game.Frames(60);
        Assert.Equal(0f, bg.transform.localPosition.x, 3);
        Assert.Equal(1f, hint.alpha);
        Assert.False(label.gameObject.activeSelf);
        Assert.True(o.Find("Normal").gameObject.activeSelf);
        Game.Click(objective);
        Game.Click(objective);
        Assert.Equal(UISlideToggleWidget.PanelStatus.IsClosing, bg.status);
    }

    [Fact]
    public void J10_LoadSlotsScaleFadeAndTiltWithTheirOffsetAndTheDraggedOneSnapsToTheCentre()
    {
        Game.Menu();
        Game.Frames(50);
        Game.Click("UI Root/Anchor/MainMenuView/Buttons/L1/Load");
        Game.Frames(1);
        UIDragScrollPanel list = Game.Find("UI Root/Anchor/LoadGameView/List").GetComponent<UIDragScrollPanel>();
        GameObject first = list.transform.GetChild(0).gameObject, second = list.transform.GetChild(1).gameObject;
        Assert.Equal(-250f / 1.2f, second.transform.localPosition.y, 3);
        Assert.Equal(1f - 250f / 1200f, second.transform.localScale.x, 4);
        Assert.Equal(0.3f, second.GetComponent<UIPanel>().alpha, 4);
        Assert.Equal(10, second.GetComponent<UIPanel>().depth);
        UICamera.Press(second, true);
        UICamera.Drag(second, new Vector2(0, 200));
        Assert.Equal(-50f / 1.2f, second.transform.localPosition.y, 3);
        Assert.Equal(1f, second.GetComponent<UIPanel>().alpha);
        Assert.Equal(25, second.GetComponent<UIPanel>().depth);
        UICamera.Press(second, false);
        Assert.Same(second, list.centeredObject);
        Assert.True(Game.Until(() => second.GetComponent<UILoadItem>().shine.activeSelf));
        Assert.Equal(Vector3.zero, second.transform.localPosition);
        Assert.Equal(Vector3.one, second.transform.localScale);
        Assert.Equal(30, second.GetComponent<UIPanel>().depth);
        Assert.Equal(250f / 1.2f, first.transform.localPosition.y, 3);
        Assert.Equal(Quaternion.Euler(140f / 3f, 0, 0), first.transform.localRotation);
        Assert.False(first.GetComponent<UILoadItem>().shine.activeSelf);
    }

    [Fact]
    public void J4_TapsSelectAndMoveALongPressShowsTheTerrainAndADragDoesNothing()
    {
        // Cold start: a load view left open by an earlier test (the engine reset closes no view) keeps map input off.
        UCivTileInteraction.allowInteraction = true;
        Play();
        UCivGameUI ui = UCivGameUI.instance;
        UCivUnit settler = UCivUnit.allUnits[0, 0];
        GameObject target = UCivTileInteraction.GetTile(12, 12).gameObject;
        UICamera.Click(UCivTileInteraction.GetTile(10, 12).gameObject);
        Assert.Same(settler, ui.selectedUnit);
        UICamera.Press(target, true);
        UICamera.Drag(target, new Vector2(30, 0));
        UICamera.Press(target, false);
        Assert.False(target.GetComponent<UCivTileInteraction>().isMoveTarget);
        UICamera.Click(target);
        Assert.True(target.GetComponent<UCivTileInteraction>().isMoveTarget);
        Assert.Same(target.GetComponent<UCivTileInteraction>(), ui.moveTargetTile);
        UICamera.Click(target);
        Assert.Null(ui.moveTargetTile);
        Assert.True(Game.Until(() => settler.pos.x == 11 && settler.pos.y == 12));

        GameObject sea = UCivTileInteraction.GetTile(10, 14).gameObject;
        UICamera.Press(sea, true);
        Game.Frames(20);
        Assert.False(ui.terrainInfoPanel.activeSelf);
        Game.Frames(20);
        Assert.True(ui.terrainInfoPanel.activeSelf);
        Assert.Equal("Sea", ui.terrainInfoPanel.transform.Find("Name").GetComponent<UILabel>().text);
        Assert.NotEqual("", ui.terrainInfoPanel.transform.Find("R0").GetComponent<UILabel>().text);
        UICamera.Press(sea, false);
        Assert.Same(settler, ui.selectedUnit);
        Game.Frames(50);
        Assert.True(ui.terrainInfoPanel.activeSelf);
        Game.Frames(20);
        Assert.False(ui.terrainInfoPanel.activeSelf);
    }

    [Fact]
    public void J1_TechRowsGetLabelAndIconByChildPathARebuildReplacesThemAndMissingPartsAreLogged()
    {
        Play();
        GameObject grid = Game.Find("UI Root/Anchor/GameView/Tech/Grid");
        Game.Click("UI Root/Anchor/GameView/Tech/Btn");
        int n = grid.transform.childCount;
        Assert.True(n > 0);
        Transform row = grid.transform.GetChild(0);
        int tech = int.Parse(row.name.Substring("TechItem".Length));
        Assert.StartsWith(UCivGameUI.instance.control.TechListInfo[tech].ListName + " (", row.Find("Root/Label").GetComponent<UILabel>().text);
        Assert.Equal("Tech_" + tech, row.Find("Root/TechPic").GetComponent<UISprite>().spriteName);
        Game.Click("UI Root/Anchor/GameView/Tech/Btn");
        Assert.Equal(n, grid.transform.childCount);
        Assert.True(row == null);
        UI.SetChildLabelText(grid, "Root/Label", "x");
        UI.SetLabelText(grid, "x");
        Assert.Contains("Cannot find child label ctrl Root/Label in GameObject Grid", Game.Log);
        Assert.Contains("Cannot find UILabel in GameObject Grid", Game.Log);
    }

    [Fact]
    public void J2_LoadingControlShowsOnlyItsModesAdaptorsAndPlacesThemForTheMode()
    {
        Game.Boot();
        foreach (UI.Mode mode in new[] { UI.Mode.iPad, UI.Mode.iPhone })
        {
            UCivGameUI.screenMode = mode;
            GameObject holder = new GameObject("LoadingControl");
            holder.AddComponent<UCivUILoadingControl>();
            UIAdaptor pad = Obj("Pad", holder).AddComponent<UIAdaptor>();
            pad.visibility = UIAdaptor.VisiblityEnum.PadOnly;
            UIAdaptor phone = Obj("Phone", holder).AddComponent<UIAdaptor>();
            phone.visibility = UIAdaptor.VisiblityEnum.PhoneOnly;
            phone.gameObject.SetActive(false);
            UIAdaptor both = Obj("Both", holder, 5, 5).AddComponent<UIAdaptor>();
            both.usingMultiSetting = true;
            both.padPosition = new Vector3(1, 2, 0);
            both.padScale = Vector3.one;
            both.phonePosition = new Vector3(3, 4, 0);
            both.phoneScale = new Vector3(0.8f, 0.8f, 1);
            Game.Frames(1);
            bool isPad = mode == UI.Mode.iPad;
            Assert.Equal(isPad, pad.gameObject.activeSelf);
            Assert.Equal(!isPad, phone.gameObject.activeSelf);
            Assert.Equal(isPad ? both.padPosition : both.phonePosition, both.transform.localPosition);
            Assert.Equal(isPad ? both.padScale : both.phoneScale, both.transform.localScale);
        }
    }

    [Fact]
    public void J3_ScreenModeFollowsTheUICameraAspectAndScalesItsObject()
    {
        Game.Boot();
        GameObject content = Obj("Content");
        UIScreenMode screen = content.AddComponent<UIScreenMode>();
        screen.mode = UI.Mode.iPhone;
        Game.Frames(1);
        Assert.Equal(UI.Mode.iPad, screen.mode);
        Assert.Equal(new Vector3(0.5f, 0.5f, 0), content.transform.localScale);
        Assert.False(screen.enabled);
        NGUITools.FindCameraForLayer(content.layer).aspect = 16f / 9f;
        UICamera.onScreenResize();
        Assert.Equal(UI.Mode.iPhone, screen.mode);
        Assert.Equal(new Vector3(0.7f, 0.7f, 0), content.transform.localScale);
    }

    [Fact]
    public void J7_SelectorsSnapTheIndicatorToTheNearestOptionAndReportIt()
    {
        Game.Boot();
        GameObject selector = Obj("Selector", Root());
        selector.AddComponent<BoxCollider>();
        UISlideButton button = selector.AddComponent<UISlideButton>();
        button.target = Obj("Strip", selector).transform;
        button.indicator = Obj("Indicator", selector);
        button.options = new[] { Obj("A", selector), Obj("B", selector, 100), Obj("C", selector, 200) };
        button.maxOffset = 200;
        int chosen = -1;
        button.OnValueChange = v => chosen = v;
        Game.Frames(1);
        UICamera.Press(selector, true);
        UICamera.Drag(selector, new Vector2(130, 0));
        Assert.Equal(130f, button.target.localPosition.x, 2);
        UICamera.Drag(selector, new Vector2(100, 0));
        Assert.Equal(200f, button.target.localPosition.x, 2);
        UICamera.Drag(selector, new Vector2(-120, 0));
        UICamera.Press(selector, false);
        Game.Frames(10);
        Assert.Equal(1, chosen);
        Assert.Equal(new Vector3(100, 0, 0), button.indicator.transform.localPosition);
        button.SetValue(2);
        Assert.Equal(new Vector3(200, 0, 0), button.indicator.transform.localPosition);
        Assert.Equal(1, chosen);

        GameObject view = Obj("GeneratorView", Root());
        UCivUIGeneratorView generator = view.AddComponent<UCivUIGeneratorView>();
        GameObject size = Obj("MapSize", view);
        UISlideOption option = size.AddComponent<UISlideOption>();
        option.optionRoot = Obj("Options", size);
        for (int i = 0; i < 3; ++i)
            Obj("O" + i, option.optionRoot, 105 * i).AddComponent<BoxCollider>().size = new Vector3(105, 50, 0);
        option.indicator = Obj("Indicator", size);
        option.target = option.indicator.transform;
        Game.Frames(1);
        UICamera.Click(option.optionRoot.transform.GetChild(2).gameObject);
        Game.Frames(10);
        Assert.Equal(2, generator.variatorStates["MapSize"]);
        Assert.Equal(new Vector3(210, 0, 0), option.indicator.transform.localPosition);
        UICamera.Press(option.indicator, true);
        UICamera.Drag(option.indicator, new Vector2(-90, 0));
        Assert.Equal(120f, option.indicator.transform.localPosition.x, 2);
        UICamera.Press(option.indicator, false);
        Game.Frames(10);
        Assert.Equal(1, generator.variatorStates["MapSize"]);
        Assert.Equal(new Vector3(105, 0, 0), option.indicator.transform.localPosition);
    }
}
