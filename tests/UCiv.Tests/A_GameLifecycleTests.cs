/*
 * Runs the game end to end to check how the managed layer and the core work together across boot,
 * the password gate, language setup, level-building callbacks, turns, threading, pausing and
 * quitting. Each test starts from Game.Boot, Game.Menu, Game.Play or PlaySlot, then advances only
 * by Game.Frames or by polling with Game.Until, so every check is tied to frames passing.
 * SetStatic reaches private static flags through reflection, so a boot can start from a state an
 * earlier boot changed. Reload ends a game the way the core does and waits for the reloaded scene.
 * OnGameThread queues a request whose handler runs during the next frame.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class A_GameLifecycleTests
{
    [Fact]
    public void A4_SetUpCallbacksSetTeamsAndAnEraChangeReachesOnlyThatCiv()
    {
        Game.Play();
        // The default game has three players, and team slot 1 must hold the raw type value 5.
        Assert.Equal(3, UCivGame.playerCount);
        Assert.Equal((UCivType)5, UCivGame.teamMap[1]);
        // The first index of allUnits is the civ, so this is a unit of civ 0, whose era changes
        // below, and the next is a unit of civ 1.
        UCivUnit mine = UCivUnit.allUnits[0, 1];
        UCivUnit theirs = UCivUnit.allUnits[1, 0];
        GameObject theirModel = theirs.model;
        // Changing civ 0 to Medieval replaces its unit and city models with their Medieval
        // prefabs, while civ 1's unit keeps the very same model object.
        UCivGame.SetEra(0, (int)UCivEraType.Medieval);
        Assert.Equal("Swordsman_Medieval(Clone)", mine.model.name);
        Assert.Equal("City0_Medieval(Clone)", UCivCity.allCities[0].model.name);
        Assert.Same(theirModel, theirs.model);
        GameObject myModel = mine.model;
        // Setting the era it already has must keep the current model instance rather than build a
        // new one.
        UCivGame.SetEra(0, (int)UCivEraType.Medieval);
        Assert.Same(myModel, mine.model);
        // A civ index equal to COUNT is logged as invalid and still ends in
        // IndexOutOfRangeException, so both the exception and the log line are checked.
        Assert.Throws<System.IndexOutOfRangeException>(() => UCivGame.SetEra((int)UCivType.COUNT, 0));
        Assert.Contains("[ChangeEra] Invalid civ: " + (int)UCivType.COUNT, Game.Log);
    }

    static void SetStatic(System.Type t, string name, object v)
    {
        // Both visibility flags let this reach private statics; a misspelt name makes GetField
        // return null, and SetValue then throws NullReferenceException.
        t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).SetValue(null, v);
    }

    static void PlaySlot(string slot)
    {
        // The slot text is written as save slot 3 before the boot, so the LoadGame event below
        // finds it.
        Game.Boot(dir => File.WriteAllText(Path.Combine(dir, "CivGame3.txt"), slot));
        // The password prompt blocks the menu until the check passes, as A2 shows.
        Game.PassCheck();
        UCivGameUI.instance.SendMainMenuEvent(UCivUIEvent.MainMenuEvent.LoadGame, 3);
        Assert.True(Game.Until(() => UCivGame.inGame));
    }

    /// <summary>Ends the game as the core does (scene 0 reloads) and waits for the new scene's first view.</summary>
    static UCivGame Reload()
    {
        UCivGame old = UCivGame.instance;
        old.OnEndGame();
        Assert.True(Game.Until(() => UCivGame.instance != old && UCivUIBaseView.visibleViews.Count > 0));
        return old;
    }

    /// <summary>Runs the request's handler on the game thread (the next frame's slice), as a core callback arriving there would.</summary>
    static void OnGameThread(EThreadRequestType t, params object[] a)
    {
        UCivThreadUtil.gameThreadRequests.SubmitRequest(t, false, a);
        // One frame gives the game thread the slice in which the queued handler runs; a
        // main-thread follow-up needs another frame, as A5 and A12 show.
        Game.Frames(1);
    }

    [Fact]
    public void A1_BootBindsCoreAndSceneAppliesSavedMuteAndWaitsAtMost10s()
    {
        // Clearing this private flag makes the boot wait for the download delay again instead of
        // reusing an earlier finish.
        SetStatic(typeof(UCivGame), "bDownloadDelayFinished", false);
        // The saved data turns music off and sound on, so after boot only the BGM bus is muted.
        Game.Boot(dir => File.WriteAllText(Path.Combine(dir, "UCivPersistentData.json"), "{\"enableMusic\":false,\"enableSound\":true}"));
        UCivGame g = UCivGame.instance;
        Assert.True(g.CppObjId() != 0 && UCivGameUI.instance.CppObjId() != 0);
        Assert.Same(UCivGameUI.instance, g.ui);
        Assert.Same(Camera.main.GetComponent<CameraController>(), g.camCtrl);
        Assert.True(g.spaceShip && UCivGame.persistentData);
        Assert.Equal("9.9.9", UCivGame.gameVersion);
        Assert.True(TkAudioSystem.FindBus("BGM").mute);
        Assert.False(TkAudioSystem.FindBus("SFX").mute);
        Game.PassCheck();
        // With the network left running, the check passes well before the 10 s limit.
        Assert.True(Time.time < 5);
        SetStatic(typeof(UCivGame), "bDownloadDelayFinished", false);
        Game.Boot();
        // Stopping the network coroutines keeps the delay from finishing early, so the wait runs
        // to its limit and game time must land between 10 and 10.1 s.
        UCivGame.instance.network.StopAllCoroutines();
        Game.PassCheck();
        Assert.InRange(Time.time, 10f, 10.1f);
    }

    [Fact]
    public void A2_PasswordPromptHoldsUntilCheckThenInitOpensMenuCommunityOrPendingSlot()
    {
        Game.Boot(dir => File.WriteAllText(Path.Combine(dir, "CivGame3.txt"), Game.Slot));
        // A wrong password is submitted, then new text is typed; 30 frames later the prompt is
        // still up and redrawn with the new text, no view is open and authentication stays false.
        EngineHost.TypeText("guess");
        EngineHost.PressButton("OK");
        Game.Frames(30);
        EngineHost.TypeText("again");
        Game.Frames(1);
        Assert.False(UCivGame.persistentData.mEnterpriseAuthenticated);
        Assert.Empty(UCivUIBaseView.visibleViews);
        // Carriage returns are stripped so the comparison works whatever line endings the log
        // uses.
        Assert.EndsWith("[GUI] Label Enter password:\n[GUI] TextField again\n[GUI] Button OK\n", Game.Log.Replace("\r", ""));
        Game.PassCheck();
        Assert.Equal("MainMenuView", UCivGameUI.instance.m_sCurrentView);
        // Entering live events and then ending the game makes the reloaded scene open
        // CommunityView instead of the main menu.
        UCivGame.EnterLiveEvents();
        Reload();
        Assert.Equal("CommunityView", UCivGameUI.instance.m_sCurrentView);
        // A pending slot makes the next reload load that save straight into the game and reset the
        // field to -1.
        UCivGame.persistentData.pendingLoadSlot = 3;
        Reload();
        Assert.True(UCivGame.inGame && UCivUIGameView.mInstance.gameObject.activeSelf);
        Assert.Equal(-1, UCivGame.persistentData.pendingLoadSlot);
    }

    [Fact]
    public void A3_SystemLanguageChoosesGameLanguageAndSwitchSetsFont()
    {
        Game.Menu();
        try
        {
            // Each case is system language, EnableAllLanguages value and expected game language:
            // French gives FRA, and Chinese falls back to ENU unless all languages are enabled,
            // when it gives CHS.
            foreach (var c in new[] { (SystemLanguage.French, 0, UCivLanguage.FRA), (SystemLanguage.Chinese, 0, UCivLanguage.ENU), (SystemLanguage.Chinese, 1, UCivLanguage.CHS) })
            {
                EngineHost.systemLanguage = c.Item1;
                PlayerPrefs.SetInt("EnableAllLanguages", c.Item2);
                // langInited is cleared each time so InitLanguage recomputes instead of keeping
                // the earlier choice.
                SetStatic(typeof(UCivGame), "langInited", false);
                UCivGame.InitLanguage();
                Assert.Equal(c.Item3, UCivGame.language);
            }
            // Called again with the last case's settings still in place, the language stays CHS.
            UCivGame.InitLanguage();
            Assert.Equal(UCivLanguage.CHS, UCivGame.language);
            UILabel label = Game.Find("UI Root/Anchor/Units/Unit/Name").GetComponent<UILabel>();
            UILabel terrain = UCivGameUI.instance.terrainInfoPanel.GetComponent<UITerrainInfo>().terrainLabel.GetComponent<UILabel>();
            // Both fonts are cleared first, so the asserts prove SwitchLanguage assigns the
            // default font rather than finding it already there.
            label.trueTypeFont = terrain.trueTypeFont = null;
            UCivGame.SwitchLanguage(UCivLanguage.DEU, true);
            Assert.Equal(UCivLanguage.DEU, UCivGame.language);
            Assert.Same(UCivGame.instance.defaultFont, label.trueTypeFont);
            Assert.Same(UCivGame.instance.defaultFont, terrain.trueTypeFont);
            Assert.Same(UCivGame.instance.defaultFont, UCivGameUI.instance.viewGroup.GameView.GetView().techLabel.trueTypeFont);
            // A label built by the reloaded scene must also get the default font.
            Reload();
            Assert.Same(UCivGame.instance.defaultFont, Game.Find("UI Root/Anchor/Units/Unit/Name").GetComponent<UILabel>().trueTypeFont);
            // @NUM in the text is replaced with the integer argument.
            Assert.Equal("Slot 4 of 9", UCivGame.LocalizeTextParamInt("Slot @NUM of 9", 4));
        }
        finally
        {
            // The language is put back to English so later tests start from the usual setting.
            EngineHost.systemLanguage = SystemLanguage.English;
            UCivGame.SwitchLanguage(UCivLanguage.ENU, true);
        }
    }

    [Fact]
    public void A4_UnitTypeArrayHoldsOneEntryPerTypeAfterAReload()
    {
        Game.Play();
        // Playing twice reloads the scene; the unit type list must still hold 53 entries rather
        // than grow on the second load.
        Game.Play();
        Assert.Equal(53, UCivGame.unitTypes.Count);
    }

    [Fact]
    public void A5_CreateCallbacksBuildTheLevelAndAreQueuedFromTheGameThread()
    {
        Game.Play();
        // The default level builds two cities, civ 0's second unit at x = 11, and a single
        // resource.
        Assert.Equal(2, UCivCity.allCities.Count);
        Assert.Equal(11, UCivUnit.allUnits[0, 1].pos.x);
        Assert.Single(Object.FindObjectsOfType(typeof(UCivResource)));
        UCivUnit settler = UCivUnit.allUnits[0, 0];
        // Moving the settler to (10, 12) founds a city there; !settler turns true once the
        // settler's object is destroyed.
        settler.RequestMove(10, 12);
        Assert.True(Game.Until(() => UCivCity.allCities.Count == 3 && !settler));
        UCivCity city = UCivCity.allCities[2];
        Assert.Equal(new[] { 0, 10, 12 }, new[] { city.civ, city.pos.x, city.pos.y });
        // After the frame in which the game thread handles the request there is still one
        // resource; the second appears a frame later, once the main thread runs the queued create.
        OnGameThread(EThreadRequestType.CsCreateResource, System.IntPtr.Zero, 2, 5, 5);
        Assert.Single(Object.FindObjectsOfType(typeof(UCivResource)));
        Game.Frames(1);
        Assert.Equal(2, Object.FindObjectsOfType(typeof(UCivResource)).Length);
    }

    [Fact]
    public void A6_BeginGameOpensGameViewTurnsPassAndEndGameReloadsScene0()
    {
        Game.Play();
        UCivGameUI ui = UCivGameUI.instance;
        // Once play begins, the menu background camera and both backgrounds are off and the
        // loading control is gone.
        Assert.False(ui.uiBGCamera.enabled || ui.backgrounds[0].activeSelf || ui.backgrounds[1].activeSelf);
        Assert.Null(GameObject.Find("LoadingControl"));
        // Joins with commas the clip names of a bus's live instances that are not stopping, which
        // shows what the bus is playing now.
        System.Func<string, string> playing = bus => string.Join(",", TkAudioSystem.FindBus(bus).playbackInstances
            .FindAll(p => p && !p.isStopping).ConvertAll(p => p.audioSource.clip.name));
        Assert.Equal("GameMusic_Ancient", playing("BGM"));
        Assert.Equal("Nature", playing("AMBIENT"));
        ui.SelectUnit(UCivUnit.allUnits[0, 1]);
        // Requesting the end of turn at once clears the selected unit, shows the how-to-win button
        // and hides the end-turn widget.
        UCivGame.instance.RequestEndTurn();
        Assert.Null(ui.selectedUnit);
        Assert.True(ui.howToWinButton.activeSelf);
        Assert.False(UCivUIGameView.mInstance.endturnWidget.activeSelf);
        // The event mask is up while turn 1 is processed and drops once the turn counter reaches
        // 2.
        Assert.True(Game.Until(() => ui.eventMask.activeSelf));
        Assert.Equal(1, UCivGame.instance.GetCurrentTurn());
        Assert.True(Game.Until(() => !ui.eventMask.activeSelf));
        Assert.Equal(2, UCivGame.instance.GetCurrentTurn());
        UCivGame old = UCivGame.instance;
        // OnEndGame logs the play time, clears cities and units and resets the ended instance's
        // turn to 0, before scene 0 reloads with a new instance and the main menu.
        old.OnEndGame();
        Assert.Contains("Game time: ", Game.Log);
        Assert.Empty(UCivCity.allCities);
        Assert.Null(UCivUnit.allUnits[0, 1]);
        Assert.Equal(0, old.GetCurrentTurn());
        Assert.True(Game.Until(() => UCivGame.instance != old && UCivUIMainMenuView.instance.gameObject.activeSelf));
        Assert.False(UCivGame.inGame);
    }

    [Fact]
    public void A7_SpaceStationShowsBuiltPartsOnMapAndViewThenLaunches()
    {
        // The extra save line gives three part counts, which reappear as the part labels "2 1 0";
        // only Part0 and Part1 show on the map model, as the third count is 0.
        PlaySlot(Game.Slot + "space=2,1,0\n");
        UCivGame g = UCivGame.instance;
        g.ShowSpaceStation();
        UCivUISpaceShipView v = null;
        Assert.True(Game.Until(() => (v = Object.FindObjectOfType(typeof(UCivUISpaceShipView)) as UCivUISpaceShipView) && g.spaceShip.ship));
        Game.Frames(1);
        // Progress 0.375 is shown as "37%", so the label drops the fraction instead of rounding to
        // 38%.
        Assert.Equal("Space Station 14 turns 50% 37% 2 1 0", string.Join(" ", v.titleLabel.text, v.etaLabel.text, v.powerLabel.text,
            v.progressLabel.text, v.partLabels[0].text, v.partLabels[1].text, v.partLabels[2].text));
        Assert.Equal(0.375f, v.progressBar.value);
        Assert.False(v.launchIndicator.activeSelf);
        Transform ship = g.spaceShip.ship.transform;
        Assert.True(ship.Find("Part0").gameObject.activeSelf && ship.Find("Part1").gameObject.activeSelf);
        Assert.False(ship.Find("Part2").gameObject.activeSelf);
        // The ship model hangs under the tile at (9, 12).
        Assert.Same(UCivTileInteraction.GetTile(9, 12).transform, ship.parent);
        // RunSpaceStation for that tile returns false until the ship has launched and true after;
        // the launch wait is given a limit of 300.
        Assert.False(g.RunSpaceStation(0, -1, 9, 12));
        Assert.True(Game.Until(() => g.spaceShip.bLaunched, 300));
        Assert.False(ship.gameObject.activeSelf);
        Assert.True(g.RunSpaceStation(0, -1, 9, 12));
    }

    [Fact]
    public void A8_MoveCameraAndGameSleepHoldTheGameThreadUntilDone()
    {
        Game.Play();
        UCivGameUI ui = UCivGameUI.instance;
        // A camera move to tile (20, 12) with a third argument of 1 suspends the game thread until
        // the move ends; touch is refused meanwhile, and the focus ends within 0.01 of that tile's
        // position.
        OnGameThread(EThreadRequestType.CsMoveCamera, 20, 12, 1, 0f);
        Assert.True(UCivThreadUtil.GameThreadSuspended);
        Game.Frames(1);
        Assert.False(ui.AllowUserTouch());
        Assert.True(Game.Until(() => !UCivThreadUtil.GameThreadSuspended));
        Assert.True(ui.AllowUserTouch());
        Assert.Equal(0f, (UCivTileInteraction.GetTile(20, 12).transform.position - UCivGame.instance.camCtrl.focus).magnitude, 0.01f);
        // Neither (99, 99) with 1 nor (10, 12) with 0 leaves the game thread suspended after the
        // following frame.
        foreach (object[] a in new[] { new object[] { 99, 99, 1, 0f }, new object[] { 10, 12, 0, 0f } })
        {
            OnGameThread(EThreadRequestType.CsMoveCamera, a);
            Game.Frames(1);
            Assert.False(UCivThreadUtil.GameThreadSuspended);
        }
        // Ending the turn makes the core sleep the game thread, and the sleep must last 0.3 to
        // 0.35 s of game time.
        UCivGame.instance.RequestEndTurn();
        Assert.True(Game.Until(() => UCivThreadUtil.suspendReason == "CsGameSleep"));
        float start = Time.time;
        Assert.True(Game.Until(() => UCivThreadUtil.suspendReason != "CsGameSleep"));
        Assert.InRange(Time.time - start, 0.3f, 0.35f);
    }

    [Fact]
    public void A10_CoreShowsTheEndTurnMaskAndAsksForRating()
    {
        // The slot is moved to turn 19, and ending that turn makes the core ask for a rating.
        PlaySlot(Game.Slot.Replace("turn=1\n", "turn=19\n"));
        GameObject mask = UCivUITopDisplayView.mInstance.endTurnMask.mask;
        UCivGame.instance.RequestEndTurn();
        Assert.True(Game.Until(() => mask.activeSelf));
        // The rating flag is still 0 while the mask is up; by the time the mask hides it is 1 and
        // saved to PlayerPrefs.json.
        Assert.Equal(0, PlayerPrefs.GetInt("bCivRevRateThisGame"));
        Assert.True(Game.Until(() => !mask.activeSelf));
        Assert.Contains("\"bCivRevRateThisGame\": 1", File.ReadAllText(Path.Combine(Game.dataPath, "PlayerPrefs.json")));
        // Opening the rating twice still leaves one RateController, placed under the UI anchor and
        // active.
        UCivGame.instance.OpenRateGame();
        UCivGame.instance.OpenRateGame();
        Assert.Single(Object.FindObjectsOfType(typeof(RateController)));
        Assert.Same(UCivGameUI.instance.anchor.transform, RateController.instance.transform.parent);
        Assert.True(RateController.instance.gameObject.activeInHierarchy);
    }

    [Fact]
    public void A11_DownSampleCameraIsAddedOnceAndRemoved()
    {
        Game.Menu();
        UCivGame g = UCivGame.instance;
        // Enabling twice adds one DownSample camera; disabling removes it, but only once a frame
        // has passed.
        g.enableDownSample = true;
        g.enableDownSample = true;
        Assert.Equal("DownSample(Clone)", Assert.Single(g.GetComponentsInChildren<Camera>()).name);
        g.enableDownSample = false;
        Game.Frames(1);
        Assert.Empty(g.GetComponentsInChildren<Camera>());
    }

    [Fact]
    public void A12_JavaCallsFallBackToDefaultAndAreQueuedFromTheGameThread()
    {
        Game.Menu();
        // Off the game thread the call fails, logs an error and returns the default value, null
        // for string.
        Assert.Null(UCivGame.CallJavaMethodT<string>("GetLocaleName", false));
        Assert.Contains("CallJavaMethodT Error [GetLocaleName]", Game.Log);
        UCivGame.CallJavaMethod("ShowToast", "hi", 2);
        Assert.Contains("[MainThread] CallJavaMethod: ShowToast, hi, 2", Game.Log);
        Assert.Contains("CallJavaMethod Error [ShowToast]", Game.Log);
        // From the game thread the call is only logged and queued, with no error yet; the next
        // frame runs it on the main thread, where it logs and fails like the direct call.
        OnGameThread(EThreadRequestType.CsCallJavaMethod, "Vibrate", 5);
        Assert.Contains("[GameThread] CallJavaMethod: Vibrate, 5", Game.Log);
        Assert.DoesNotContain("Error [Vibrate]", Game.Log);
        Game.Frames(1);
        Assert.Contains("[MainThread] CallJavaMethod: Vibrate, 5", Game.Log);
        Assert.Contains("CallJavaMethod Error [Vibrate]", Game.Log);
    }

    [Fact]
    public void A13_ResumeChecksVersionWhenOnlineAndReportsLaunchQuitEndsTheGame()
    {
        Game.Play();
        Assert.Contains("OnApplicationPause False", Game.Log);
        Assert.Contains("[AdX] app open", Game.Log);
        // Pointing the network at port 1 on the loopback address lets the version request show in
        // the log as a failure.
        UCivNetwork.urlAddress = "http://127.0.0.1:1/";
        // Only log text after this mark is checked, since the start of play already logged an app
        // open.
        int mark = Game.Log.Length;
        // Pausing logs no app open; resuming while offline logs one but skips the version check;
        // resuming online sends the version request.
        EngineHost.Pause(true);
        Assert.DoesNotContain("[AdX] app open", Game.Log.Substring(mark));
        EngineHost.internetReachability = NetworkReachability.NotReachable;
        EngineHost.Pause(false);
        EngineHost.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Game.Frames(2);
        Assert.Contains("[AdX] app open", Game.Log.Substring(mark));
        Assert.DoesNotContain("?act=version", Game.Log.Substring(mark));
        EngineHost.Pause(false);
        Game.Frames(2);
        Assert.Contains("Request failed: http://127.0.0.1:1/?act=version", Game.Log.Substring(mark));
        // Quitting the application ends the game and logs the play time.
        EngineHost.Quit();
        Assert.False(UCivGame.inGame);
        Assert.Contains("Game time: ", Game.Log);
    }

    [Fact]
    public void A14_SingleThreadModeEndsTurnDirectlyAndPauseHoldsTheCore()
    {
        // With bDisableMT set, InGameThread reports true on the main thread.
        UCivThreadUtil.bDisableMT = true;
        try
        {
            Game.Play();
            UCivGame g = UCivGame.instance;
            Assert.True(UCivThreadUtil.InGameThread());
            UCivUnit unit = UCivUnit.allUnits[0, 1];
            // The move does not happen during 60 frames of the same turn; RequestEndTurn advances
            // to turn 2 before it returns, and the unit reaches x = 12 afterwards.
            g.RequestCityControl(0);
            unit.RequestMove(12, 13);
            Game.Frames(60);
            Assert.Equal(11, unit.pos.x);
            g.RequestEndTurn();
            Assert.Equal(2, g.GetCurrentTurn());
            Assert.True(Game.Until(() => unit.pos.x == 12));
        }
        finally
        {
            // The flag is restored so that other tests run with threads again.
            UCivThreadUtil.bDisableMT = false;
        }
    }
}
