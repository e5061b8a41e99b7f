/*
 * Drives the game's UI controls with simulated presses, drags and clicks, then checks widget
 * state, audio buses and game state. Each test first opens the menu (Game.Menu) or a game (Play),
 * since the helpers look up objects under the UI Root that those scenes provide. Obj, Root and
 * Item build controls on their own, outside any scene prefab. Item builds its object inactive,
 * gives each serialized object or widget field a child, and runs the caller's init before
 * activation. This way Awake and OnEnable only ever see finished fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using PS = UISlideToggleWidget.PanelStatus;

public class J_UIControlTests
{
    /// <summary>
    /// Path prefix for everything inside the game view; Get and the tests join it with paths
    /// relative to that view.
    /// </summary>
    const string GV = "UI Root/Anchor/GameView/";

    /// <summary>A new object on the UI layer under parent (else the UI root) at (x, y).</summary>
    static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0)
    {
        GameObject go = new GameObject(name);
        go.layer = LayerMask.NameToLayer("UI");
        // Passing false to SetParent keeps local values, so the localPosition set next is measured
        // in the parent's units; with no parent the object goes under the object named "UI Root".
        go.transform.SetParent((parent ?? GameObject.Find("UI Root")).transform, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    /// <summary>A holder where one screen pixel is one unit: twice the UI Root's scale, whose 1536 units span the 768-high screen.</summary>
    static GameObject Root()
    {
        GameObject root = Obj("Root");
        // The UI Root maps 1536 units onto 768 pixels, so it has 2 units per pixel; scaling this
        // holder by 2 cancels that. A 30-pixel drag on an object under it then moves 30 local
        // units, not 60.
        root.transform.localScale = Vector3.one * 2f;
        return root;
    }

    /// <summary>T with a collider, built as a prefab: object and widget fields get children, init sets the rest, then it wakes.</summary>
    static T Item<T>(GameObject parent, Action<T> init = null) where T : Component
    {
        GameObject go = Obj(typeof(T).Name, parent);
        // Unity defers Awake on an inactive object, so the component added below does not wake
        // until the fields are filled and SetActive(true) runs.
        go.SetActive(false);
        go.AddComponent<BoxCollider>();
        T item = go.AddComponent<T>();
        // Only public fields and those marked [SerializeField] are filled, the ones a prefab would
        // hold; other field types such as Transform or lists stay null unless init sets them.
        foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
        {
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                continue;
            // A GameObject field gets a child named after the field; a field whose type derives
            // from UIWidget or UIProgressBar gets a child carrying that exact component type.
            if (f.FieldType == typeof(GameObject))
                f.SetValue(item, Obj(f.Name, go));
            else if (f.FieldType.IsSubclassOf(typeof(UIWidget)) || f.FieldType.IsSubclassOf(typeof(UIProgressBar)))
                f.SetValue(item, Obj(f.Name, go).AddComponent(f.FieldType));
        }
        // Init runs after the automatic filling, so it can replace an auto-made field (J14 swaps
        // frameCorner for its own UISimpleFrame).
        init?.Invoke(item);
        // Activation runs Awake and OnEnable now; Start waits for a frame, which is why callers
        // step Game.Frames(1) before pressing the control.
        go.SetActive(true);
        return item;
    }

    static T Get<T>(string path)
    {
        return Game.Find(GV + path).GetComponent<T>();
    }

    /// <summary>Game.Play with extra lines in slot 3, then a frame so the just-opened game view's controls have started.</summary>
    static void Play(string slotExtra = "")
    {
        Game.Play(slotExtra);
        Game.Frames(1);
    }

    /// <summary>
    /// Opening the tech list fills the grid with rows named "TechItem" plus the tech index, and a
    /// second click rebuilds them. The UI label helpers log, rather than throw, when a child or
    /// label is absent.
    /// </summary>
    [Fact]
    public void J1_TechRowsFilledByChildPathRebuiltAndMissingPartsLogged()
    {
        Play();
        GameObject grid = Game.Find(GV + "Tech/Grid");
        Game.Click(GV + "Tech/Btn");
        int n = grid.transform.childCount;
        Transform row = grid.transform.GetChild(0);
        // A row named "TechItem7" gives Substring(8) = "7", so tech is 7 and indexes TechListInfo.
        int tech = int.Parse(row.name.Substring("TechItem".Length));
        Assert.StartsWith(UCivGameUI.instance.control.TechListInfo[tech].ListName + " (", row.Find("Root/Label").GetComponent<UILabel>().text);
        Assert.Equal("Tech_" + tech, row.Find("Root/TechPic").GetComponent<UISprite>().spriteName);
        Game.Click(GV + "Tech/Btn");
        Assert.Equal(n, grid.transform.childCount);
        // Unity's == treats a destroyed object as null, so this proves the rebuild destroyed the
        // old rows and made new ones, even though the count is unchanged.
        Assert.True(row == null);
        // The grid has neither a Root/Label child nor its own UILabel, so both calls take their
        // logging path.
        UI.SetChildLabelText(grid, "Root/Label", "x");
        UI.SetLabelText(grid, "x");
        Assert.Contains("Cannot find child label ctrl Root/Label in GameObject Grid", Game.Log);
        Assert.Contains("Cannot find UILabel in GameObject Grid", Game.Log);
    }

    [Fact]
    public void J2_AdaptorPlacesTheLoadingViewForTheScreenMode()
    {
        Game.Menu();
        // LoadingControl sits outside the UI Root, so it is found among the scene's root objects
        // rather than by path.
        UIAdaptor view = EngineHost.RootObjects().Find(go => go.name == "LoadingControl").transform.Find("View").GetComponent<UIAdaptor>();
        view.UpdateToMode(UI.Mode.iPhone);
        Assert.Equal(new Vector3(0.8f, 0.8f, 1), view.transform.localScale);
    }

    [Fact]
    public void J3_ScreenModeFollowsTheCameraAspect()
    {
        Game.Menu();
        UIScreenMode screen = Game.Find("UI Root").GetComponent<UIScreenMode>();
        Assert.Equal(screen.mode, UCivGameUI.screenMode);
        Assert.Equal(UI.Mode.iPad, screen.mode);
        // Changing the aspect alone does nothing until onScreenResize fires; after it, 16:9 counts
        // as iPhone and the root is rescaled to 0.7 with z 0.
        NGUITools.FindCameraForLayer(screen.gameObject.layer).aspect = 16f / 9f;
        UICamera.onScreenResize();
        Assert.Equal(UI.Mode.iPhone, screen.mode);
        Assert.Equal(new Vector3(0.7f, 0.7f, 0), screen.transform.localScale);
    }

    /// <summary>
    /// Tapping the settler's tile selects it, and a press-drag-release on a tile is not a tap, so
    /// no move target is set. The first tap on a tile marks it and a second tap on it confirms the
    /// move. The test waits for (11,12), not the tapped (12,12), and for input to be allowed again.
    /// </summary>
    [Fact]
    public void J4_TapsSelectAndMoveLongPressShowsTerrainDragDoesNothing()
    {
        Play();
        UCivGameUI ui = UCivGameUI.instance;
        UCivUnit settler = UCivUnit.allUnits[0, 0];
        UCivTileInteraction target = UCivTileInteraction.GetTile(12, 12);
        GameObject sea = UCivTileInteraction.GetTile(10, 14).gameObject;
        UICamera.Click(UCivTileInteraction.GetTile(10, 12).gameObject);
        Assert.Same(settler, ui.selectedUnit);
        UICamera.Press(target.gameObject, true);
        UICamera.Drag(target.gameObject, new Vector2(30, 0));
        UICamera.Press(target.gameObject, false);
        Assert.False(target.isMoveTarget);
        UICamera.Click(target.gameObject);
        Assert.True(target.isMoveTarget && ui.moveTargetTile == target);
        UICamera.Click(target.gameObject);
        Assert.Null(ui.moveTargetTile);
        Assert.True(Game.Until(() => settler.pos.x == 11 && settler.pos.y == 12 && ui.AllowUserTouch()));

        // Holding the press for 40 frames opens the terrain panel for the sea tile; releasing
        // leaves the selection alone, and the panel is gone 70 frames later.
        UICamera.Press(sea, true);
        Game.Frames(40);
        Assert.True(ui.terrainInfoPanel.activeSelf);
        Assert.Equal("Sea", ui.terrainInfoPanel.transform.Find("Name").GetComponent<UILabel>().text);
        UICamera.Press(sea, false);
        Assert.Same(settler, ui.selectedUnit);
        Game.Frames(70);
        Assert.False(ui.terrainInfoPanel.activeSelf);
    }

    [Fact]
    public void J5_QuitSlideBlocksInputUntilAnotherTapRestoresIt()
    {
        Play();
        UISlider slider = Get<UISlider>("Setting/Quit");
        BoxCollider bg = Get<BoxCollider>("Setting/Quit/Bg");
        UILabel label = Get<UILabel>("Setting/Quit/Label");
        Game.Click(GV + "SysBtn");
        Assert.True(Game.Until(() => Get<UISlideToggleWidget>("Setting").status == PS.Open));
        // Tapping the quit slide blocks all UI events and disables its own background collider
        // while the slider runs down to 0 and the label fades out.
        Game.Click(GV + "Setting/Quit/Bg");
        Assert.True(UICamera.mBlockEvent && !bg.enabled);
        Assert.True(Game.Until(() => slider.value < 0.01f));
        Assert.Equal(0f, label.alpha);
        // Any other tap is consumed: the Info panel stays closed, the quit collider comes back,
        // blocking ends, and the slider and label return to 1.
        Game.Click(GV + "InfoBtn");
        Assert.Equal(PS.Closed, Get<UISlideToggleWidget>("Info").status);
        Assert.True(bg.enabled);
        Assert.True(Game.Until(() => !UICamera.mBlockEvent));
        Assert.True(slider.value > 0.99f && label.alpha == 1f);
        Assert.Empty(UICamera.mActiveObjList);
    }

    [Fact]
    public void J6_MusicAndSoundSlidersMuteTheirBuses()
    {
        Play();
        Game.Click(GV + "SysBtn");
        Transform ind = Game.Find(GV + "Setting/Music/Ind").transform;
        // Max on the music selector puts the indicator at x 80, clears enableMusic and mutes the
        // BGM bus; Toggle sends it back to 0 and undoes both.
        Game.Click(GV + "Setting/Music/Opt/Max");
        Game.Frames(10);
        Assert.Equal(80f, ind.localPosition.x, 3);
        Assert.True(!UCivGame.persistentData.enableMusic && TkAudioSystem.FindBus("BGM").mute);
        UCivUIGameView.mInstance.musicSlider.Toggle();
        Game.Frames(10);
        Assert.Equal(0f, ind.localPosition.x, 3);
        Assert.True(UCivGame.persistentData.enableMusic && !TkAudioSystem.FindBus("BGM").mute);
        Assert.True(UCivGame.persistentData.enableSound);
        // The sound selector touches only enableSound and the SFX bus; BGM stays unmuted.
        Game.Click(GV + "Setting/Sound/Opt/Max");
        Assert.True(!UCivGame.persistentData.enableSound && TkAudioSystem.FindBus("SFX").mute && !TkAudioSystem.FindBus("BGM").mute);
        // This indicator sits under the UI Root at 2 units per pixel, so a 30-pixel drag from 0
        // gives 60. Release snaps it to the nearer option, 80 rather than 0, and clears
        // enableMusic again.
        UICamera.Press(ind.gameObject, true);
        UICamera.Drag(ind.gameObject, new Vector2(30, 0));
        Assert.Equal(60f, ind.localPosition.x, 2);
        UICamera.Press(ind.gameObject, false);
        Game.Frames(10);
        Assert.Equal(80f, ind.localPosition.x, 3);
        Assert.False(UCivGame.persistentData.enableMusic);
    }

    [Fact]
    public void J7_SelectorsSnapToTheNearestOptionAndReportIt()
    {
        Game.Menu();
        // The selector lives under Root, so drag pixels equal local units; its options sit at 0,
        // 100 and 200.
        UISlideButton button = Item<UISlideButton>(Root(), b =>
        {
            b.target = Obj("Strip", b.gameObject).transform;
            b.options = new[] { Obj("A", b.gameObject), Obj("B", b.gameObject, 100), Obj("C", b.gameObject, 200) };
            b.maxOffset = 200;
        });
        int chosen = -1;
        button.OnValueChange = v => chosen = v;
        Game.Frames(1);
        UICamera.Press(button.gameObject, true);
        // A 230-pixel drag is capped at maxOffset 200. Dragging back 120 leaves the strip at 80 if
        // the cap holds, or 110 if it does not; either way it is nearest B at 100, so release
        // reports index 1 and puts the indicator there.
        UICamera.Drag(button.gameObject, new Vector2(230, 0));
        Assert.Equal(200f, button.target.localPosition.x, 2);
        UICamera.Drag(button.gameObject, new Vector2(-120, 0));
        UICamera.Press(button.gameObject, false);
        Game.Frames(10);
        Assert.Equal(1, chosen);
        Assert.Equal(new Vector3(100, 0, 0), button.indicator.transform.localPosition);

        Game.Frames(45);
        Game.Click("UI Root/Anchor/MainMenuView/Buttons/L1/Start");
        UCivUIGeneratorView generator = Game.Find("UI Root/Anchor/StartGameView").GetComponent<UCivUIGeneratorView>();
        GameObject ind = Game.Find("UI Root/Anchor/StartGameView/Difficulty/Ind");
        Game.Click("UI Root/Anchor/StartGameView/Difficulty/Opt/Normal");
        Game.Frames(10);
        Assert.Equal(2, generator.variatorStates["Difficulty"]);
        UICamera.Press(ind, true);
        // Under the UI Root -90 pixels is -180 units, so the indicator moves from 300 (Normal) to
        // 120. Release snaps it to the option at 105, index 1.
        UICamera.Drag(ind, new Vector2(-90, 0));
        Assert.Equal(120f, ind.transform.localPosition.x, 2);
        UICamera.Press(ind, false);
        Game.Frames(10);
        Assert.Equal(1, generator.variatorStates["Difficulty"]);
        Assert.Equal(new Vector3(105, 0, 0), ind.transform.localPosition);
    }

    [Fact]
    public void J8_ToggleControlClosesAPanelThatStartsOpenAndTheOldPanelFollowsIsOpen()
    {
        Game.Menu();
        // The panel starts open and slides along +x with offset 300, so closing ends at x -300.
        // toggleActiveObject is the child Item made for that GameObject field.
        UISlideTogglePanel panel = Item<UISlideTogglePanel>(null, p =>
        {
            p.isOpenAtBeginning = true;
            p.direction = Vector3.right;
            p.maxOffset = 300;
        });
        UISlideToggleControl control = Item<UISlideToggleControl>(null, c =>
        {
            c.togglePanels = new List<GameObject> { panel.gameObject };
            // One empty list serves as both the open and close lists, so the click acts only on
            // togglePanels.
            c.toggleOpenPanels = c.toggleClosePanels = new List<GameObject>();
        });
        Game.Frames(1);
        UICamera.Click(control.gameObject);
        Game.Frames(40);
        Assert.Equal(-300f, panel.transform.localPosition.x, 3);
        Assert.False(panel.toggleActiveObject.activeSelf);
        UICamera.Click(control.gameObject);
        Game.Frames(40);
        Assert.True(panel.isOpen);
        Assert.Equal(0f, panel.transform.localPosition.x, 3);

        // The old panel moves moveSpeed units per frame toward its limit. Opening goes 30, 60, 90,
        // then clamps at 100 on the fourth frame; closing from 100 goes 70, 40, 10 and clamps at 0
        // on the fourth frame.
        UISlideTogglePanelOld old = Item<UISlideTogglePanelOld>(null, p =>
        {
            p.direction = Vector3.up;
            p.maxOffset = 100;
            p.moveSpeed = 30;
        });
        Game.Frames(1);
        old.isOpen = true;
        Game.Frames(3);
        Assert.Equal(90f, old.transform.localPosition.y, 3);
        Game.Frames(1);
        Assert.Equal(100f, old.transform.localPosition.y, 3);
        Assert.True(old.toggleActiveObject.activeSelf);
        old.isOpen = false;
        Game.Frames(4);
        Assert.Equal(Vector3.zero, old.transform.localPosition);
        Assert.False(old.toggleActiveObject.activeSelf);
    }

    [Fact]
    public void J9_ObjectiveBannerOpensOnTapThenFoldsBack()
    {
        // The extra slot line gives the game an objective; the banner appears once the game view
        // reports it. A tap slides the banner out with its label, swaps the Normal art for the
        // High art and hides the hint.
        Play("objective=0,1,5\n");
        Transform o = UCivUIGameView.mInstance.objectivePanel.transform;
        Assert.True(Game.Until(() => o.gameObject.activeSelf));
        UISlideToggleWidget bg = o.Find("BG").GetComponent<UISlideToggleWidget>();
        UILabel label = o.Find("BG/Label").GetComponent<UILabel>();
        UISprite hint = o.Find("Hint").GetComponent<UISprite>();
        Game.Click(GV + "Objective");
        Assert.Equal("Found a new city\n5 turns left", label.text);
        Assert.Equal(PS.IsOpenning, bg.status);
        Assert.True(o.Find("High").gameObject.activeSelf && !o.Find("Normal").gameObject.activeSelf);
        Game.Frames(30);
        Assert.Equal(300f, bg.transform.localPosition.x, 3);
        Assert.Equal(0f, hint.alpha);
        // The background sprite is sized to the label's width plus 120.
        Assert.Equal(label.width + 120, o.Find("BG/Sprite").GetComponent<UISprite>().width);
        // The banner closes by itself within 200 frames, and 60 more frames bring it back to x 0
        // with the hint shown and the label hidden.
        Assert.True(Game.Until(() => bg.status == PS.Closed, 200));
        Game.Frames(60);
        Assert.Equal(0f, bg.transform.localPosition.x, 3);
        Assert.Equal(1f, hint.alpha);
        Assert.True(!label.gameObject.activeSelf && o.Find("Normal").gameObject.activeSelf);
        Game.Click(GV + "Objective");
        // A second tap while the banner is still opening turns it around at once, so the status
        // reads IsClosing.
        Game.Click(GV + "Objective");
        Assert.Equal(PS.IsClosing, bg.status);
    }

    [Fact]
    public void J11_CenterListSpringsTheNearestChildToTheCentre()
    {
        Game.Menu();
        GameObject view = Obj("ScrollView", Root()), list = Obj("List", view);
        UIScrollView scroll = view.AddComponent<UIScrollView>();
        scroll.panel.clipping = UIDrawCall.Clipping.SoftClip;
        scroll.panel.clipRange = new Vector4(0, 0, 300, 100);
        scroll.horizontalScrollBar = Obj("Bar", view.transform.parent.gameObject).AddComponent<UIProgressBar>();
        // The clip is 300 units wide in Root, which is 300 pixels, so its centre is 150 pixels
        // right of the left world corner. 2/768 turns pixels into world units, the 768-pixel
        // screen height spanning 2 world units.
        float centre = scroll.panel.worldCorners[0].x + 150f * 2f / 768f;
        for (int i = 0; i < 5; ++i)
            Item<UISprite>(list, w => w.transform.localPosition = new Vector3(100 * i, 0, 0)).gameObject.AddComponent<UICheckbox>().radioButtonRoot = list.transform;
        // The list is made inactive so the centring component's fields are set before it wakes; on
        // activation it centres child 0.
        list.SetActive(false);
        UICenterScaleList center = list.AddComponent<UICenterScaleList>();
        center.isDragOnCenter = center.isCheckbox = true;
        int finished = 0;
        center.onFinished = () => ++finished;
        list.SetActive(true);
        Assert.Equal(list.transform.GetChild(0).gameObject, center.centeredObject);
        // Leftward momentum carries the content until it springs to child 2, the middle of five,
        // so the scroll bar reads 0.5. Only that child's checkbox is forced on.
        scroll.currentMomentum = new Vector3(-0.08f, 0, 0);
        Assert.True(Game.Until(() => finished == 2));
        Assert.Equal(list.transform.GetChild(2).gameObject, center.centeredObject);
        Assert.Equal(centre, center.centeredObject.transform.position.x, 4);
        Assert.Equal(0.5f, scroll.horizontalScrollBar.value, 3);
        Assert.True(center.centeredObject.GetComponent<UICheckbox>().forceIsChecked);
        Assert.False(list.transform.GetChild(0).GetComponent<UICheckbox>().forceIsChecked);
        // Passing false centres child 4 at once without a spring, so its position matches this
        // frame. onFinished fires on the next frame, and the bar reads 1 at the last item.
        center.CenterToItem(list.transform.GetChild(4).gameObject, false);
        Assert.Equal(centre, list.transform.GetChild(4).position.x, 4);
        Game.Frames(1);
        Assert.Equal(3, finished);
        Assert.Equal(1f, scroll.horizontalScrollBar.value);
    }

    [Fact]
    public void J12_DragTurnsTheRotatablePanelThenItCoasts()
    {
        Game.Menu();
        float angle = 0;
        int finished = 0;
        UIRotatablePanel dial = Item<UIRotatablePanel>(Root(), d =>
        {
            d.translateParams = new Vector2(384, 0);
            d.OnRotate = a => angle += a;
            d.ConstraintOffset = a => 0;
            d.onDragFinished = () => ++finished;
        });
        GameObject knob = Item<UIRotatableContents>(dial.gameObject).gameObject;
        Game.Frames(1);
        UICamera.Press(knob, true);
        // The first 20-pixel drag leaves the angle at 0, and the next 30 pixels turn it by 30
        // degrees.
        UICamera.Drag(knob, new Vector2(20, 0));
        Assert.Equal(0f, angle);
        UICamera.Drag(knob, new Vector2(30, 0));
        Assert.Equal(30f, angle, 3);
        // Release fires onDragFinished once. The coast then adds more turn and fires it a second
        // time, after which the angle stays still.
        UICamera.Press(knob, false);
        Assert.Equal(1, finished);
        Assert.True(Game.Until(() => finished == 2));
        float coasted = angle;
        Assert.True(coasted > 31f);
        Game.Frames(10);
        Assert.Equal(coasted, angle);
        // Min(0, coasted - 5.5 - angle) is negative while the angle is above the limit and 0 at
        // the limit. Restricting therefore springs the dial back by exactly 5.5 degrees.
        dial.ConstraintOffset = a => Mathf.Min(0, coasted - 5.5f - angle);
        dial.RestrictWithinBounds(false);
        Game.Frames(10);
        Assert.Equal(coasted - 5.5f, angle, 3);
    }

    [Fact]
    public void J14_ScenarioRowHighlightsWhilePressed()
    {
        Game.Menu();
        // Item fills backBoard automatically as a widget field, while init replaces the auto-made
        // frameCorner with a fully built UISimpleFrame.
        UIScenarioItem scenario = Item<UIScenarioItem>(Root(), s => s.frameCorner = Item<UISimpleFrame>(s.gameObject));
        scenario.frameCorner.highlightCorners = new[] { Obj("Corner", scenario.gameObject) };
        Game.Frames(1);
        UICamera.Press(scenario.gameObject, true);
        Assert.Equal(UCivUIColor.ButtonBoardHighlight, scenario.backBoard.color);
        UICamera.Press(scenario.gameObject, false);
        Assert.Equal(UCivUIColor.ButtonBoardNormal, scenario.backBoard.color);
        scenario.startShining(false);
        Assert.False(scenario.frameCorner.highlightCorners[0].activeSelf);
    }

    [Fact]
    public void J14_CityBannerEntersCityCombatOrShowsTheTip()
    {
        Play("unit=0,9,9,12,0,0\n");
        UCivGameUI ui = UCivGameUI.instance;
        UICityInfo own = UCivCity.allCities[0].cityBanner, foe = UCivCity.allCities[1].cityBanner;
        // An enemy banner's combat button only shows a tip and leaves pick mode Normal. The
        // player's own button enters city-combat picking for city 0, and the top CancelCombat
        // button leaves it.
        UICamera.Click(foe.cityCombatButton);
        Assert.Equal("This city cannot attack now", ui.topDisplayPanel.tipLabel.text);
        Assert.Equal(UCivGameUI.PickTileMode.Normal, ui.pickMode);
        UICamera.Click(own.cityCombatButton);
        Assert.Equal(UCivGameUI.PickTileMode.CityCombat, ui.pickMode);
        Assert.Equal(0, UCivCity.GetCurrentCityIndex());
        Game.Click("UI Root/Anchor/Top/CancelCombat");
        Assert.Equal(UCivGameUI.PickTileMode.Normal, ui.pickMode);
        // The enemy banner's panel button makes city 1 current and moves the camera focus onto
        // that city.
        UICamera.Click(foe.cityPanelButton);
        Assert.Equal(1, UCivCity.GetCurrentCityIndex());
        Assert.True(Game.Until(() => (UCivGame.instance.camCtrl.focus - UCivCity.allCities[1].transform.position).magnitude < 0.01f));
        Assert.Equal(0f, own.productionProgress.value);
        Assert.Equal(3f / 20, own.transform.Find("Production/Increment").GetComponent<UISprite>().fillAmount, 4);
        Assert.Equal(2f / 30, own.transform.Find("Food/Increment").GetComponent<UISprite>().fillAmount, 4);
    }

    [Fact]
    public void J15_LocalizeArcDeformerAndOrthoCamera()
    {
        Game.Menu();
        UILabel quit = Item<UILabel>(Root(), l => l.text = "Quit"), other = Item<UILabel>(Root());
        // With no key, UILocalize uses the label's text "Quit" as the key, which gives "Quit game"
        // in English. An unknown key is shown as is, and changing currentLanguage relabels at
        // once.
        quit.gameObject.AddComponent<UILocalize>();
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
        foreach (Vector3 v in new[] { new Vector3(500, 0, 0), new Vector3(500, 0, 0), new Vector3(-500, 10, 0) })
            verts.Add(v);
        // Passing 1 leaves vertex 0 untouched and bends the rest with r = 1000/π (about 318.3): x
        // 500 maps to (r, -r), and x -500 with y 10 maps to (-r - 10, -r).
        arc.ApplyEffect(1, verts, null, null);
        float r = 1000f / Mathf.PI;
        Assert.Equal(new Vector3(500, 0, 0), verts.buffer[0]);
        Assert.True((verts.buffer[1] - new Vector3(r, -r, 0)).magnitude + (verts.buffer[2] - new Vector3(-r - 10, -r, 0)).magnitude < 0.01f);

        Camera cam = Item<Camera>(Root());
        cam.gameObject.AddComponent<UIOrthoCamera>();
        Game.Frames(1);
        Assert.True(cam.orthographic);
        Assert.Equal(1f, cam.orthographicSize, 4);
        // The orthographic size follows the viewport height: 1 for the full rect, and 0.5 when the
        // rect is half height.
        cam.rect = new Rect(0, 0, 1, 0.5f);
        Game.Frames(1);
        Assert.Equal(0.5f, cam.orthographicSize, 4);
    }
}
