/*
 * Tests the in-game HUD, its sliding panels and the gamepad controls. Each test loads a save
 * through Play: Play edits Game.Slot, writes it as CivGame3.txt into the boot directory, boots,
 * passes the check, loads slot 3 and waits until the game view is active. Input goes through
 * EngineHost key and axis state and through UICamera press, drag and click. Each input helper
 * advances frames afterwards so the UI can react before the next assertion. Results are read back
 * from UI labels, slide-panel statuses, unit state and the turn counter.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class E_GameViewTests
{
    /// <summary>
    /// Path prefix for objects under the game view, joined to relative names such as "EndTurn".
    /// </summary>
    const string GV = "UI Root/Anchor/GameView/";
    /// <summary>
    /// Joystick buttons named for the pad roles the tests press: face buttons, shoulder buttons and
    /// the D-pad.
    /// </summary>
    const KeyCode A = KeyCode.JoystickButton0, B = KeyCode.JoystickButton1, X = KeyCode.JoystickButton2, Y = KeyCode.JoystickButton3,
        LB = KeyCode.JoystickButton4, RB = KeyCode.JoystickButton5,
        DUp = KeyCode.JoystickButton8, DDown = KeyCode.JoystickButton9, DLeft = KeyCode.JoystickButton10, DRight = KeyCode.JoystickButton11;

    /// <summary>
    /// This reads a static, so it is null or destroyed before the game view exists; Play's wait
    /// tests it as a bool for that reason.
    /// </summary>
    static UCivUIGameView View
    {
        get { return UCivUIGameView.mInstance; }
    }

    /// <summary>
    /// Plays the example slot changed by edit (pairs of old, new text). The engine clock restarts, so the
    /// cursor repeat time is reset.
    /// </summary>
    static void Play(params string[] edit)
    {
        string slot = Game.Slot;
        // The edits are applied in order, each to the result of the one before. A trailing
        // unpaired entry is ignored because the loop needs i + 1 inside the array: Play("a", "b",
        // "c") only replaces "a" with "b".
        for (int i = 0; i + 1 < edit.Length; i += 2)
            slot = slot.Replace(edit[i], edit[i + 1]);
        typeof(UCivTileInteraction).GetField("sNextCursorMove", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0f);
        // The callback writes the slot into the directory that Boot hands it, so the load below
        // reads the edited text.
        Game.Boot(dir => File.WriteAllText(Path.Combine(dir, "CivGame3.txt"), slot));
        Game.PassCheck();
        // Slot 3 matches the CivGame3.txt file written above.
        UCivGameUI.instance.SendMainMenuEvent(UCivUIEvent.MainMenuEvent.LoadGame, 3);
        Assert.True(Game.Until(() => UCivGame.inGame && View && View.gameObject.activeSelf));
        Game.Frames(2);
    }

    /// <summary>Holds a gamepad key for frames (60 = the 1 s hold), then lets it go.</summary>
    static void Key(KeyCode k, int frames = 2)
    {
        // The key stays down for the given number of frames and is then released. The two frames
        // after the release let the UI see the release. The tests pass 65 to get past the 60-frame
        // hold and 45 to stay under it.
        EngineHost.SetKey(k, true);
        Game.Frames(frames);
        EngineHost.SetKey(k, false);
        Game.Frames(2);
    }

    static void Stick(string axis, float v, int frames = 1)
    {
        // The axis is pushed for the given frames and then zeroed. The 15 idle frames after that
        // separate one push from the next, so two calls in a row make two distinct moves.
        EngineHost.SetAxis(axis, v);
        Game.Frames(frames);
        EngineHost.SetAxis(axis, 0);
        Game.Frames(15);
    }

    static string Text(string path)
    {
        return Game.Find(path).GetComponent<UILabel>().text;
    }

    static bool Active(string path)
    {
        // GameObject.Find returns only active objects, so an object that exists but is hidden
        // counts as not active here.
        return GameObject.Find(path) != null;
    }

    static UCivUnit Unit(int i)
    {
        // Index 0 of allUnits is the civilization that these tests play, as the selection and
        // attribute checks use it.
        return UCivUnit.allUnits[0, i];
    }

    static bool Selected(int i)
    {
        // This waits at most 60 frames for the selection to land on unit i.
        return Game.Until(() => UCivGameUI.instance.selectedUnit == Unit(i), 60);
    }

    static UISlideToggleWidget.PanelStatus Status(GameObject panel)
    {
        return panel.GetComponent<UISlideToggleWidget>().status;
    }

    /// <summary>The touch gesture: press the end-turn widget, drag it and let go.</summary>
    static void DragEndTurn()
    {
        GameObject w = Game.Find(GV + "EndTurn");
        UICamera.Press(w, true);
        // The drag is 200 units upwards between the press and the release; the tests use this
        // gesture to end a turn by touch.
        UICamera.Drag(w, new Vector2(0, 200));
        UICamera.Press(w, false);
    }

    static int Turn
    {
        get { return UCivGame.instance.GetCurrentTurn(); }
    }

    [Fact]
    public void E1_HoldBThenConfirmEndsTheTurn()
    {
        Play();
        // A 65-frame hold of B opens the confirmation, but the turn does not change until A
        // answers it.
        Key(B, 65);
        Assert.Equal("Proceed to next turn?", Text("UI Root/Anchor/Top/Confirm/Label"));
        Assert.Equal(1, Turn);
        Key(A);
        Assert.True(Game.Until(() => Turn == 2));
        Assert.False(Active("UI Root/Anchor/Top/Confirm"));
    }

    [Fact]
    public void E2_IdleUnitsNextPreviousCountArrowAndTip()
    {
        Play();
        // The slot starts with two idle units. D-down selects the first one, clicking the count
        // selects the next one and D-up goes back.
        Assert.Equal("2", Text(GV + "EndTurn/Unit/Label"));
        Key(DDown);
        Assert.True(Selected(0));
        UICamera.Click(Game.Find(GV + "EndTurn/Unit"));
        Assert.True(Selected(1));
        Key(DUp);
        Assert.True(Selected(0));
        Key(Y);
        Key(DDown);
        Assert.True(Selected(1));
        Key(Y);
        // Y is pressed on each of the two units, which takes both off the idle list, so the count
        // reaches 0 and the label swaps to its back text with the unit widget animating.
        Assert.True(Game.Until(() => Text(GV + "EndTurn/Unit/Label") == "0"));
        Assert.True(Active(GV + "EndTurn/BackLabel"));
        Assert.True(Game.Find(GV + "EndTurn/Unit").GetComponent<Animation>().isPlaying);
        Assert.False(Active(GV + "EndTurn/EndTurnScale"));
        // The end-turn hint stays hidden for at least 240 frames after the list empties, then must
        // appear within the next 120 frames.
        Game.Frames(240);
        Assert.False(Active(GV + "EndTurn/EndTurnScale"));
        Assert.True(Game.Until(() => Active(GV + "EndTurn/EndTurnScale"), 120));
    }

    [Fact]
    public void E3_GamepadStepsTheUnitListAndSendsUnitCommands()
    {
        // The slot edit changes the second unit's line before loading.
        Play("unit=0,9,11,13,0,1", "unit=0,9,10,12,0,1");
        Key(DDown);
        Assert.True(Selected(0));
        Key(DRight);
        Assert.True(Selected(1));
        Key(DLeft);
        Assert.True(Selected(0));
        Key(Y);
        // A quick Y on unit 0 changes its attribute bits, and the idle count drops from 2 to 1.
        Assert.True(Game.Until(() => Unit(0).attributes.bits != 0));
        Assert.Equal("1", Text(GV + "EndTurn/Unit/Label"));
        Key(DRight);
        // A long Y hold on unit 1 still empties the idle list, yet leaves that unit's attribute
        // bits at zero.
        Key(Y, 65);
        Assert.True(Game.Until(() => Text(GV + "EndTurn/Unit/Label") == "0"));
        Assert.Equal(0, Unit(1).attributes.bits);
    }

    [Fact]
    public void E4_GamepadMovesTheCursorLongPressesAndPansTheCamera()
    {
        Play();
        Key(DDown);
        Assert.True(Selected(0));
        // Selecting unit 0 puts the cursor on its tile, at x 10.
        Assert.Equal(10, UCivTileInteraction.currentTile.tile.x);
        Stick("Horizontal", 1);
        Stick("Vertical", -1);
        UCivTileInteraction target = UCivTileInteraction.currentTile;
        // One push right and one push down (vertical -1) move the cursor by one tile on each axis,
        // to (11, 11).
        Assert.Equal(new Vector2(11, 11), new Vector2(target.tile.x, target.tile.y));
        // A 45-frame press stays under the 60-frame hold and shows the tile info. The next A marks
        // the tile as the move target and a further A orders the move.
        Key(A, 45);
        Assert.True(Active("UI Root/Anchor/TInfo"));
        Key(A);
        Assert.True(target.isMoveTarget);
        Key(A);
        Assert.True(Game.Until(() => Unit(0).pos.x == 11 && Unit(0).pos.y == 11));
        // Touch is locked while the unit walks and comes back once the move ends.
        Assert.False(UCivGameUI.instance.AllowUserTouch());
        Assert.True(Game.Until(() => UCivGameUI.instance.AllowUserTouch()));
        Vector3 focus = UCivGame.instance.camCtrl.focus;
        Stick("RightStickX", 1, 30);
        // The right stick held for 30 frames pans the camera focus by more than 5 units along x.
        Assert.True(UCivGame.instance.camCtrl.focus.x > focus.x + 5);
    }

    [Fact]
    public void E5_ObjectiveBannerShowsTurnsAndOpensOnXHold()
    {
        // The objective line is inserted right after the research line, so the banner counts down
        // from 5 turns.
        Play("research=3,4\n", "research=3,4\nobjective=1,1,5\n");
        Assert.True(Game.Until(() => Active(GV + "Objective"), 10));
        Assert.Equal("5", Text(GV + "Objective/Hint/Turn"));
        // An X hold opens the full objective text and its highlight; the highlight is gone 200
        // frames later.
        Key(X, 65);
        Assert.Equal("Research a technology\n5 turns left", Text(GV + "Objective/BG/Label"));
        Assert.True(Active(GV + "Objective/High"));
        Game.Frames(200);
        Assert.False(Active(GV + "Objective/High"));
        DragEndTurn();
        // Ending a turn by touch lowers the remaining turns from 5 to 4.
        Assert.True(Game.Until(() => Text(GV + "Objective/Hint/Turn") == "4"));
    }

    [Fact]
    public void E6_CityControlOpensTheOwnCityNearestTheScreenCentre()
    {
        // The edit adds a second city at x 30 next to the one at x 20.
        Play("city=1,20,12,2,1\n", "city=1,20,12,2,1\ncity=0,30,12,2,0\n");
        CameraController cam = UCivGame.instance.camCtrl;
        // The focus is set at tile 21,12, right beside the city at x 20; RB still opens the city
        // at x 30, as the next assertion checks.
        cam.MoveToFocus(UCivTileInteraction.GetTile(21, 12).transform.position, false);
        Key(RB);
        UCivCity city = UCivCity.allCities[UCivCity.GetCurrentCityIndex()];
        Assert.Equal(30, city.pos.x);
        Assert.True(Game.Until(() => (cam.focus - city.transform.position).magnitude < 0.5f));
        // Opening the city control also flags its worker display for an update.
        Assert.True(UCivGameUI.instance.bCityControlWorkerNeedUpdate);
    }

    [Fact]
    public void E7_ResearchListChoiceDescriptionAndTree()
    {
        // Removing the research line leaves no current research, so the advisor and the tech panel
        // open on their own with "No Tech Available".
        Play("research=3,4\n", "");
        Assert.True(Game.Until(() => Active("UI Root/Anchor/AdvisorView") && Status(View.techPanel) == UISlideToggleWidget.PanelStatus.Open));
        Assert.Equal("No Tech Available", View.techLabel.text);
        // While research is unchosen, holding B does not bring up the end-turn confirmation.
        Key(B, 65);
        Assert.False(Active("UI Root/Anchor/Top/Confirm"));
        Key(DDown);
        Key(DDown);
        // Two D-down steps and A pick from the advisor's list, which closes the advisor and sets
        // the research to Tech 4.
        Key(A);
        Assert.False(Active("UI Root/Anchor/AdvisorView"));
        Assert.Equal("Tech 4 (6)", View.techLabel.text);
        Game.Frames(30);
        Game.Click(GV + "Tech/Btn");
        Assert.Equal("Tech 3 (5 turns) ", Text(GV + "Tech/Grid/TechItem3/Root/Label"));
        GameObject item = Game.Find(GV + "Tech/Grid/TechItem5");
        // A 40-frame press on a list item shows its description without changing the choice.
        // Releasing the press hides the description, and only a click switches the research to
        // Tech 5.
        UICamera.Press(item, true);
        Game.Frames(40);
        Assert.Equal("Tech 5: 26 science", Text("UI Root/Anchor/Desc/Label"));
        UICamera.Press(item, false);
        Assert.False(Active("UI Root/Anchor/Desc"));
        Assert.Equal("Tech 4 (6)", View.techLabel.text);
        UICamera.Click(item);
        Assert.Equal("Tech 5 (7)", View.techLabel.text);
        Game.Click(GV + "Tech/Tree");
        Assert.True(Active("UI Root/Anchor/TechTreeView"));

        // The advisor dismissed, its list still chooses by tech.
        Play("research=3,4\n", "");
        Assert.True(Game.Until(() => Active("UI Root/Anchor/AdvisorView") && Status(View.techPanel) == UISlideToggleWidget.PanelStatus.Open));
        Game.Click("UI Root/Anchor/AdvisorView/UCivAdvisorMenu/Ok");
        Game.Click(GV + "Tech/Grid/TechItem4");
        Assert.Equal("Tech 4 (6)", View.techLabel.text);
    }

    [Fact]
    public void E7_LBClosingTheResearchListTakesItsItemsOffThePad()
    {
        Play();
        string tech = View.techLabel.text;
        // LB opens the research list and a second LB closes it. The D-pad and A presses that
        // follow must then leave the research unchanged, because the closed list no longer takes
        // pad input.
        Key(LB);
        Game.Frames(30);
        Key(LB);
        Game.Frames(30);
        Key(DDown);
        Key(DDown);
        Key(A);
        Assert.Equal(tech, View.techLabel.text);
    }

    [Fact]
    public void E8_HudFollowsTheCoreThroughAnEndTurn()
    {
        // The edits change two unit lines and raise research progress from 4 to 16, which gives a
        // bar value of 16/18.
        Play("unit=0,0,10,12,0,0\nunit=0,9,11,13,0,1", "unit=0,0,10,12,1,0\nunit=0,9,11,13,1,1", "research=3,4", "research=3,16");
        Assert.Equal("[ffffff]4000 BC", Text(GV + "Era"));
        Assert.Equal("+3/10", Text(GV + "Gold"));
        Assert.Equal("+4", Text(GV + "Science"));
        Assert.Equal("Tech 3 (1)", View.techLabel.text);
        Assert.Equal(16f / 18, View.techProgress.value, 3);
        Animation bounce = View.activeUnitButton.GetComponent<Animation>();
        Assert.True(bounce.isPlaying);
        DragEndTurn();
        // While the end-turn sandglass shows, the era turns grey and the active-unit button
        // switches to its off sprite with its bounce stopped. When the sandglass goes away, the
        // year advances and gold reads +3/13.
        Assert.True(Game.Until(() => View.endturnSandglass.activeSelf));
        Assert.Equal("[ADADAD]4000 BC", Text(GV + "Era"));
        Assert.Equal("ActiveUnitOff", View.activeUnitButton.GetComponent<UISprite>().spriteName);
        Assert.False(bounce.isPlaying);
        Assert.True(Game.Until(() => !View.endturnSandglass.activeSelf));
        Assert.Equal("[ffffff]3950 BC", Text(GV + "Era"));
        Assert.Equal("+3/13", Text(GV + "Gold"));
        Assert.Equal("Tech 3 (completed)", View.techLabel.text);
        Assert.Equal("ActiveUnit", View.activeUnitButton.GetComponent<UISprite>().spriteName);
        // CombatMode(true) hides the game view unless the pick mode is CityCombat. CityCombatMode
        // then hides and restores the view on its own.
        View.CombatMode(true);
        Assert.False(View.gameObject.activeSelf);
        View.CombatMode(false);
        UCivGameUI.instance.pickMode = UCivGameUI.PickTileMode.CityCombat;
        View.CombatMode(true);
        Assert.True(View.gameObject.activeSelf);
        UCivGameUI.instance.CityCombatMode(true);
        Assert.False(View.gameObject.activeSelf);
        UCivGameUI.instance.CityCombatMode(false);
        Assert.True(View.gameObject.activeSelf);
    }

    [Fact]
    public void E9_SystemPanelSaveAchievementsAndTwoStepQuit()
    {
        Play();
        Game.Click(GV + "SysBtn");
        Assert.False(Active("UI Root/Anchor/Debug"));
        // Six rows of 90 plus 135 make a height of 675 for the settings background.
        Assert.Equal(6 * 90 + 135, Game.Find(GV + "Setting/Bg").GetComponent<UISprite>().height);
        Game.Click(GV + "Setting/Quit/Bg");
        // The first click on Quit does not block events, so the A press after 30 frames reaches
        // the panel and opens the achievements view.
        Assert.False(UICamera.mBlockEvent);
        Game.Frames(30);
        Key(A);
        Assert.True(Active("UI Root/Anchor/AchievementsView"));
        Game.Click("UI Root/Anchor/Return");
        // Save leaves the game view for another screen; Return goes back to the game.
        Game.Click(GV + "Setting/Save");
        Assert.False(View.gameObject.activeSelf);
        Game.Click("UI Root/Anchor/Return");
        Game.Click(GV + "SysBtn");
        Game.Frames(30);
        Game.Click(GV + "Setting/Quit/Bg");
        // After reopening the panel and waiting 30 frames, Quit blocks other events. Back then
        // returns to the main menu and leaves CivGame11.txt in the data path.
        Assert.True(UICamera.mBlockEvent);
        Game.Click(GV + "Setting/Quit/Back");
        Assert.True(Game.Until(() => !UCivGame.inGame && Active("UI Root/Anchor/MainMenuView/Buttons/Continue")));
        Assert.True(File.Exists(Path.Combine(Game.dataPath, "CivGame11.txt")));
    }

    [Fact]
    public void E10_InformationPanelShowsTheItemsTheCoreAllows()
    {
        // The edits move a civilization 1 unit and add a space line, so that Space is among the
        // information items.
        Play("unit=1,9,19,12,0,0", "unit=1,9,12,12,0,0", "research=3,4\n", "research=3,4\nspace=1,0,0\n");
        Game.Click(GV + "InfoBtn");
        foreach (string b in new[] { "Diplomacy", "CityReport", "HowToWin", "Space" })
            Assert.True(Active(GV + "Info/Grid/" + b), b);
        Assert.False(Active(GV + "Info/Grid/Government"));
        // The background height matches five rows: 5 × 90 + 135 = 585.
        Assert.Equal(5 * 90 + 135, Game.Find(GV + "Info/Bg").GetComponent<UISprite>().height);
        Game.Click(GV + "Info/Grid/CityReport");
        Assert.True(Active("UI Root/Anchor/CityReportView"));
        // Opening a report starts closing the information panel.
        Assert.Equal(UISlideToggleWidget.PanelStatus.IsClosing, Status(View.informationPanel));
        Game.Click(GV + "Info/Grid/Space");
        Assert.True(Game.Until(() => Active("UI Root/Anchor/SpaceShipView")));
    }

    [Fact]
    public void E11_OneSlidingPanelAtATimeAndAllCloseAtEndOfTurn()
    {
        Play();
        // Each panel gets 30 frames to slide. Opening information closes settings, and LB opening
        // research closes information.
        Game.Click(GV + "SysBtn");
        Game.Frames(30);
        Game.Click(GV + "InfoBtn");
        Game.Frames(30);
        Assert.Equal(UISlideToggleWidget.PanelStatus.Open, Status(View.informationPanel));
        Assert.Equal(UISlideToggleWidget.PanelStatus.Closed, Status(View.settingPanel));
        Key(LB);
        Game.Frames(30);
        Assert.Equal(UISlideToggleWidget.PanelStatus.Open, Status(View.techPanel));
        Assert.Equal(UISlideToggleWidget.PanelStatus.Closed, Status(View.informationPanel));
        DragEndTurn();
        Assert.True(Game.Until(() => Turn == 2));
        // The end of turn 1 closes every panel, including the research panel that was open.
        Assert.Equal(UISlideToggleWidget.PanelStatus.Closed, Status(View.techPanel));
    }

    [Fact]
    public void E12_TutorialStartsWidgetsHiddenShowsStepsAndPointsAtEndTurn()
    {
        // The tutorial line turns off tile picking and hides Save from the start.
        Play("research=3,4\n", "research=3,4\ntutorial=1\n");
        Assert.False(UCivGame.instance.camCtrl.enableTilePickUp);
        Assert.False(Active(GV + "Setting/Save"));
        Key(DDown);
        Assert.True(Selected(0));
        Stick("Vertical", -1);
        // Selecting the first unit, stepping the cursor and pressing A shows the tutorial popup
        // with its first step, Tut0.
        Key(A);
        Assert.True(Active("UI Root/Anchor/Top/Tutorial/Popup"));
        Assert.Equal("TUTORIAL_UT_USE_MAP", Text("UI Root/Anchor/Top/Tutorial/Popup/Label"));
        Assert.True(Active(GV + "Tut0"));
        Assert.False(Active(GV + "Tut1"));
        Key(Y);
        Key(DDown);
        Assert.True(Selected(1));
        Key(Y);
        Assert.True(Game.Until(() => Active(GV + "EndTurn/BackLabel")));
        // With the idle list empty, the end-turn hint is still hidden 400 frames later in the
        // tutorial. It appears only after the active-unit button is clicked, together with the
        // tutorial pointer.
        Game.Frames(400);
        Assert.False(Active(GV + "EndTurn/EndTurnScale"));
        UICamera.Click(View.activeUnitButton);
        Assert.True(Active("UI Root/Anchor/Top/Tutorial/Pointer"));
        Assert.True(Active(GV + "EndTurn/EndTurnScale"));
    }

    [Fact]
    public void E12_MapTapsWorkInATutorialAndInTheGamesAfterIt()
    {
        Play("research=3,4\n", "research=3,4\ntutorial=1\n");
        // A map tap selects a unit during the tutorial.
        UICamera.Click(UCivTileInteraction.GetTile(10, 12).gameObject);
        Assert.True(Selected(0));
        UCivGame old = UCivGame.instance;
        old.OnEndGame();
        Assert.True(Game.Until(() => UCivGame.instance != old && UCivUIBaseView.visibleViews.Count > 0));
        // After the game ends, the unedited slot is written and loaded directly; a tap must still
        // select in the game after the tutorial.
        File.WriteAllText(Path.Combine(Game.dataPath, "CivGame3.txt"), Game.Slot);
        UCivGameUI.instance.SendMainMenuEvent(UCivUIEvent.MainMenuEvent.LoadGame, 3);
        Assert.True(Game.Until(() => UCivGame.inGame && View && View.gameObject.activeSelf));
        UICamera.Click(UCivTileInteraction.GetTile(10, 12).gameObject);
        Assert.True(Selected(0));
    }
}
