using System.Collections.Generic;
using System.IO;
using System.Reflection;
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

    /// <summary>A list item T with a collider; its object and widget fields get children of their names, as its prefab would hold them.</summary>
    static T Item<T>(GameObject parent) where T : Component
    {
        GameObject go = Obj(typeof(T).Name, parent);
        go.AddComponent<BoxCollider>();
        T item = go.AddComponent<T>();
        foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
        {
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                continue;
            if (f.FieldType == typeof(GameObject))
                f.SetValue(item, Obj(f.Name, go));
            else if (f.FieldType.IsSubclassOf(typeof(Component)))
                f.SetValue(item, Obj(f.Name, go).AddComponent(f.FieldType));
        }
        return item;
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

    [Fact]
    public void J11_CenterListSpringsTheChildNearestTheCentreThereAfterAFlick()
    {
        Game.Boot();
        GameObject view = Obj("ScrollView", Root());
        UIScrollView scroll = view.AddComponent<UIScrollView>();
        scroll.panel.clipping = UIDrawCall.Clipping.SoftClip;
        scroll.panel.clipRange = new Vector4(0, 0, 300, 100);
        GameObject list = Obj("List", view);
        list.SetActive(false);
        for (int i = 0; i < 5; ++i)
            Obj("Item" + i, list, 100 * i).AddComponent<UICheckbox>().radioButtonRoot = list.transform;
        UICenterScaleList center = list.AddComponent<UICenterScaleList>();
        center.isDragOnCenter = true;
        center.isCheckbox = true;
        int finished = 0;
        center.onFinished = () => ++finished;
        list.SetActive(true);
        Assert.Equal("Item0", center.centeredObject.name);
        scroll.currentMomentum = new Vector3(-0.08f, 0, 0);
        Assert.True(Game.Until(() => finished == 2));
        Vector3[] corners = scroll.panel.worldCorners;
        Assert.Equal("Item2", center.centeredObject.name);
        Assert.Equal(((corners[0] + corners[2]) * 0.5f).x, center.centeredObject.transform.position.x, 4);
        Assert.Equal(-200f, view.transform.localPosition.x, 2);
        Assert.True(center.centeredObject.GetComponent<UICheckbox>().forceIsChecked);
        Assert.False(list.transform.GetChild(0).GetComponent<UICheckbox>().forceIsChecked);
        center.CenterToItem(list.transform.GetChild(4).gameObject, false);
        Assert.Equal(-400f, view.transform.localPosition.x, 2);
        Assert.Equal(((corners[0] + corners[2]) * 0.5f).x, ((scroll.panel.worldCorners[0] + scroll.panel.worldCorners[2]) * 0.5f).x, 4);
        Game.Frames(1);
        Assert.Equal(3, finished);
    }

    [Fact]
    public void J12_DraggingRotatableContentsTurnsThePanelThenItCoastsAndReportsTheEnd()
    {
        Game.Boot();
        GameObject dialObject = Obj("Dial", Root());
        UIRotatablePanel dial = dialObject.AddComponent<UIRotatablePanel>();
        dial.translateParams = new Vector2(384, 0);
        float angle = 0;
        int finished = 0;
        dial.OnRotate = a => angle += a;
        dial.ConstraintOffset = a => 0;
        dial.onDragFinished = () => ++finished;
        GameObject knob = Obj("Knob", dialObject);
        knob.AddComponent<BoxCollider>();
        knob.AddComponent<UIRotatableContents>();
        Game.Frames(1);
        UICamera.Press(knob, true);
        UICamera.Drag(knob, new Vector2(20, 0));
        Assert.Equal(0f, angle);
        UICamera.Drag(knob, new Vector2(30, 0));
        Assert.Equal(30f, angle, 3);
        UICamera.Press(knob, false);
        Assert.Equal(1, finished);
        Assert.True(Game.Until(() => finished == 2));
        float coasted = angle;
        Assert.True(coasted > 31f);
        Game.Frames(10);
        Assert.Equal(coasted, angle);
    }

    [Fact]
    public void J13_ListPartsReuseCellsFoldItemsSizeTheBarPlaceCornersAndStackTabs()
    {
        Game.Boot();
        GameObject community = Obj("Community", Root());
        community.AddComponent<UCivUICommunityView>();
        GameObject list = Obj("List", community);
        UIScrollView scroll = list.AddComponent<UIScrollView>();
        scroll.panel.clipping = UIDrawCall.Clipping.SoftClip;
        scroll.panel.clipRange = new Vector4(0, 0, 400, 300);
        UIReusableTable table = list.AddComponent<UIReusableTable>();
        table.cellsArray = new[] { Obj("C0", list), Obj("C1", list), Obj("C2", list) };
        table.cellsCount = 3;
        table.marginY = -100;
        table.indexMax = 5;
        List<string> filled = new List<string>();
        table.SetCellInfo = (cell, row) => filled.Add(cell + ":" + row);
        table.InitPosition();
        SpringPanel.Begin(list, new Vector3(0, 250, 0), 20);
        Game.Frames(60);
        Assert.Equal(new[] { "0:3", "1:4" }, filled);
        Assert.Equal(-300f, table.cellsArray[0].transform.localPosition.y);
        Assert.Equal(-200f, table.cellsArray[2].transform.localPosition.y);

        UIResizableItem item = Obj("Challenge", list, 0, -600).AddComponent<UIResizableItem>();
        item.foldedContent = Obj("Small", item.gameObject);
        item.expandedContent = Obj("Large", item.gameObject);
        item.expandedFoldScale = new Vector3(1, 0.2f, 1);
        item.durationTime = 0.2f;
        item.Resize(false);
        Assert.False(scroll.enabled);
        Assert.False(item.foldedContent.activeSelf);
        Assert.Equal(0.2f, item.expandedContent.transform.localScale.y);
        Assert.True(Game.Until(() => !list.GetComponent<SpringPanel>().enabled));
        Assert.Equal(Vector3.one, item.expandedContent.transform.localScale);
        Assert.Equal(scroll.panel.worldCorners[1].y, item.transform.position.y, 4);
        item.Resize(true);
        Assert.True(scroll.enabled && item.foldedContent.activeSelf && !item.expandedContent.activeSelf);

        UISimpleScrollBar bar = Obj("Bar", community).AddComponent<UISimpleScrollBar>();
        bar.slider = Obj("Thumb", bar.gameObject).AddComponent<UISprite>();
        bar.scrollDir = UISimpleScrollBar.Direction.Vertical;
        bar.minLength = 30;
        bar.maxLength = 200;
        bar.maxLocation = -300;
        bar.SetValue(4, 1);
        Assert.Equal(50, bar.slider.height);
        Assert.Equal(-75f, bar.slider.transform.localPosition.y);
        bar.SetValue(10, 12);
        Assert.Equal(30, bar.slider.height);
        Assert.Equal(-300f, bar.slider.transform.localPosition.y);

        UISimpleFrame frame = Obj("Frame", community).AddComponent<UISimpleFrame>();
        frame.frameCorners = new GameObject[4];
        frame.highlightCorners = new GameObject[4];
        for (int i = 0; i < 4; ++i)
        {
            frame.frameCorners[i] = Obj("F" + i, frame.gameObject);
            frame.highlightCorners[i] = Obj("H" + i, frame.gameObject);
        }
        frame.offsetToCenter = new Vector2(50, 20);
        frame.UpdateCornersPosition();
        Assert.Equal(new Vector3(-50, 20, 0), frame.frameCorners[1].transform.localPosition);
        Assert.Equal(new Vector3(1, -1, 0), frame.highlightCorners[2].transform.localScale);
        frame.SetHighlightActive(false);
        Assert.False(frame.highlightCorners[3].activeSelf);

        UIPanelTab[] tabs = new UIPanelTab[2];
        for (int i = 0; i < 2; ++i)
        {
            GameObject tab = Obj("Tab" + i, community);
            tab.SetActive(false);
            tabs[i] = tab.AddComponent<UIPanelTab>();
            tabs[i].tableContent = Obj("Content", tab);
            tabs[i].tabSprite = tab.AddComponent<UISprite>();
            tabs[i].tabTitle = Obj("Title", tab).AddComponent<UILabel>();
            tabs[i].tabTitle.depth = 5;
            tab.SetActive(true);
        }
        for (int top = 0; top < 2; ++top)
        {
            tabs[top].SetInfo(true, 3, true);
            tabs[1 - top].SetInfo(false, 2, true);
        }
        Assert.True(tabs[1].tableContent.activeSelf && !tabs[0].tableContent.activeSelf);
        Assert.Equal(5, tabs[1].tabTitle.depth);
        Assert.Equal(4, tabs[0].tabTitle.depth);
        Assert.Equal(0.5f, tabs[0].tabTitle.alpha);
        Assert.Equal(UCivUIColor.TabUnder, tabs[0].tabSprite.color);
        Assert.Equal(Color.white, tabs[1].tabSprite.color);
        Assert.Equal(2, tabs[0].tabSprite.depth);
    }

    [Fact]
    public void J14_CityReportDiplomacyAndScenarioRowsFillFromTheCoreAndHighlightWhilePressed()
    {
        Game.Boot();
        GameObject root = Root();
        UICityReportItem city = Item<UICityReportItem>(root);
        city.frameCorner.highlightCorners = new[] { Obj("Corner", city.frameCorner.gameObject) };
        UIScenarioItem scenario = Item<UIScenarioItem>(root);
        scenario.frameCorner.highlightCorners = new[] { Obj("Corner", scenario.frameCorner.gameObject) };
        UIDiplomacyItem civ = Item<UIDiplomacyItem>(root);
        Game.Frames(1);
        city.SetInfo("Rome", "Granary", 5, 1, 2, 3, "Food", 3);
        Assert.Equal("Rome|Granary|5|1|2|3|Food", string.Join("|", city.cityNameLabel.text, city.currentBuildLabel.text, city.citySizeNumLabel.text,
            city.famousPeopleNumLabel.text, city.wondersNumLabel.text, city.buildingsNumLabel.text, city.focusStringLabel.text));
        Assert.Equal("Build_3", city.mBuildIcon.spriteName);
        civ.SetInfo(2, "Monarchy", "Content", "10%", "20%", "30%", "40%");
        Assert.Equal("Charlie Leader", civ.leaderName.text);
        Assert.Equal("Leader_2", civ.leaderPortrait.spriteName);
        Assert.Equal("Charlie", civ.civName.text);
        Assert.Equal("40%", civ.technologyLabel.text);
        Assert.False(civ.unknownLeader.gameObject.activeSelf);
        foreach (Component row in new Component[] { city, scenario, civ })
        {
            UISprite board = (UISprite)row.GetType().GetField("backBoard").GetValue(row);
            UICamera.Press(row.gameObject, true);
            Assert.Equal(UCivUIColor.ButtonBoardHighlight, board.color);
            UICamera.Press(row.gameObject, false);
            Assert.Equal(UCivUIColor.ButtonBoardNormal, board.color);
        }
        city.startShining(true);
        scenario.startShining(false);
        Assert.True(city.frameCorner.highlightCorners[0].activeSelf);
        Assert.False(scenario.frameCorner.highlightCorners[0].activeSelf);
        civ.SetInfo(-1, "", "", "", "", "", "");
        Assert.False(civ.gameObject.activeSelf);
        Assert.Equal("", civ.leaderName.text);
        Assert.True(civ.unknownLeader.gameObject.activeSelf);
        Assert.Equal(Color.white, civ.backBoard.color);
    }

    [Fact]
    public void J14_AchievementLeaderboardAndCivilopediaRowsShowTheirValues()
    {
        Game.Boot();
        GameObject root = Root();
        UIAchievementItem achievement = Item<UIAchievementItem>(root);
        achievement.progressSlider.foregroundWidget = achievement.progressSlider.gameObject.AddComponent<UISprite>();
        achievement.SetInfo("Builder", "Found 4 cities", "Builder", 3, 4);
        Assert.Equal("3/4", achievement.numberLabel.text);
        Assert.Equal(0.75f, achievement.progressSlider.value);
        Assert.Equal(1f, achievement.progressSlider.alpha);
        achievement.SetInfo("Builder", "Found 4 cities", "Builder", 0, 4);
        Assert.Equal(0f, achievement.progressSlider.alpha);

        UIChallengeLeaderboardItem rank = Item<UIChallengeLeaderboardItem>(root);
        rank.nameLabel.width = 60;
        rank.SetItemContent("1", "Alexander the Great", "900", "3", true, false);
        Assert.Equal("Alex...", rank.nameLabel.text);
        Assert.True(rank.colorMask.activeSelf);
        Assert.False(rank.facebook.activeSelf);
        rank.SetItemContent("2", "Ann", "800", "2", false, true);
        Assert.Equal("Ann", rank.nameLabel.text);
        Assert.False(rank.colorMask.activeSelf);
        Assert.True(rank.facebook.activeSelf);

        UICivilopediaItem entry = Item<UICivilopediaItem>(root);
        entry.SetInfo("Pottery", null, "Tech_3");
        Assert.Equal("Pottery", entry.nameLabel.text);
        Assert.Equal("Tech_3", entry.iconSprite.spriteName);
    }

    [Fact]
    public void J14_CityBannerTapsShowTheTipOrEnterCityCombatAndItsBarsFill()
    {
        // Cold start: only a game's end (DestroyLevel) empties the city list, and the engine reset ends no game.
        UCivCity.allCities.Clear();
        Play();
        UCivGameUI ui = UCivGameUI.instance;
        UICityInfo banner = Item<UICityInfo>(Obj("Icons"));
        banner.cityCombatButton.AddComponent<BoxCollider>();
        banner.cityCombatButton.AddComponent<UIImageButton>();
        banner.cityPanelButton.AddComponent<BoxCollider>();
        banner.foodProgress.AddComponent<UISprite>();
        banner.index = 1;
        Game.Frames(1);
        UICamera.Click(banner.cityCombatButton);
        Assert.Equal("This city cannot attack now", ui.topDisplayPanel.tipLabel.text);
        Assert.Equal(UCivGameUI.PickTileMode.Normal, ui.pickMode);
        banner.CanCombat(true);
        UICamera.Click(banner.cityCombatButton);
        Assert.Equal(UCivGameUI.PickTileMode.CityCombat, ui.pickMode);
        Assert.Equal(1, UCivCity.GetCurrentCityIndex());
        Game.Click("UI Root/Anchor/Top/CancelCombat");
        Assert.Equal(UCivGameUI.PickTileMode.Normal, ui.pickMode);
        UCivCity.SetCurrentCityIndexWithIndex(0);
        UICamera.Click(banner.cityPanelButton);
        Assert.Equal(1, UCivCity.GetCurrentCityIndex());
        Assert.True(Game.Until(() => (UCivGame.instance.camCtrl.focus - UCivCity.allCities[1].transform.position).magnitude < 0.01f));
        banner.UpdateProductionProgress(30, 60, 10);
        banner.UpdateFoodProgress(5, 20, 5);
        Assert.Equal(0.5f, banner.productionProgress.value);
        Assert.Equal(0.25f, banner.foodProgress.GetComponent<UISprite>().fillAmount);
    }

    [Fact]
    public void J15_LabelsLocalizeByKeyArcLabelsBendAndTheOrthoCameraMatchesPixels()
    {
        Game.Boot();
        GameObject root = Root();
        UILabel quit = Obj("Quit", root).AddComponent<UILabel>();
        quit.text = "Quit";
        quit.gameObject.AddComponent<UILocalize>();
        UILabel other = Obj("Other", root).AddComponent<UILabel>();
        other.gameObject.AddComponent<UILocalize>().key = "No such key";
        Game.Frames(1);
        Assert.Equal("Quit game", quit.text);
        Assert.Equal("No such key", other.text);
        Localization.instance.currentLanguage = "French";
        Assert.Equal("Quit", quit.text);
        Localization.instance.currentLanguage = "English";
        Assert.Equal("Quit game", quit.text);

        UILabel_ArcDeformer arc = quit.gameObject.AddComponent<UILabel_ArcDeformer>();
        arc.bend = 45;
        BetterList<Vector3> verts = new BetterList<Vector3>();
        verts.Add(new Vector3(500, 0, 0));
        verts.Add(new Vector3(500, 0, 0));
        verts.Add(new Vector3(-500, 10, 0));
        arc.ApplyEffect(1, verts, null, null);
        float r = 1000f / Mathf.PI;
        Assert.Equal(new Vector3(500, 0, 0), verts.buffer[0]);
        Assert.True((verts.buffer[1] - new Vector3(r, -r, 0)).magnitude < 0.01f);
        Assert.True((verts.buffer[2] - new Vector3(-r - 10, -r, 0)).magnitude < 0.01f);

        GameObject eye = Obj("Camera", root);
        Camera cam = eye.AddComponent<Camera>();
        eye.AddComponent<UIOrthoCamera>();
        Game.Frames(1);
        Assert.True(cam.orthographic);
        Assert.Equal(1f, cam.orthographicSize, 4);
        cam.rect = new Rect(0, 0, 1, 0.5f);
        Game.Frames(1);
        Assert.Equal(0.5f, cam.orthographicSize, 4);
    }
}
