/*
 * Tests how units are built, shown and animated. Play loads a slot, by default Slot, the same way
 * the game-view tests do, then clears heard. Until polls every frame: before testing its condition
 * it records the clip name of every playing AudioSource into heard, so sound checks cover the
 * whole wait. Tap clicks a tile and runs one such frame, and Moved counts a move as done only once
 * no move is pending and the game thread has resumed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class F_UnitTests
{
    // Row 12 is plains but a forest at 13. Civ 0: 0 Swordsman and 1 Settler(F) stacked at 12,12; 2 Galley; 3 Icbm in its city 9,12 (production 18 of 20); 4 Great_Scientist;
    // 5 Worker (no prefab); 6 Swordsman next to civ 1's city 20,14. Civ 1: 0 Swordsman in fog at 15,12; 1 Swordsman in sight.
    const string Slot = "civ=2\nturn=1\nplayers=2\nplayer0=2,0,0\nplayer1=5,0,0\nmap=40,24,7\nt12=3333333333333633333333333333333333333333\ncity=0,9,12,3,0,18\ncity=1,20,14,2,1\n" +
        "unit=0,9,12,12,0,0\nunit=0,0,12,12,0,1\nunit=0,26,14,16,0,0\nunit=0,39,9,12,0,0\nunit=0,40,12,8,0,0\nunit=0,3,6,12,0,0\n" +
        "unit=0,9,19,14,0,0\nunit=1,9,15,12,0,0\nunit=1,9,16,16,0,0\ntech=1,2\nresearch=3,0\n";
    /// <summary>
    /// Shared by every test in the class. Play clears it after loading so that boot sounds do not
    /// count, and F8 clears it again before its second step.
    /// </summary>
    internal static readonly HashSet<string> heard = new HashSet<string>();

    internal static void Play(string slot = Slot)
    {
        Game.Boot(d => File.WriteAllText(Path.Combine(d, "CivGame3.txt"), slot));
        Game.PassCheck();
        UCivGameUI.instance.SendMainMenuEvent(UCivUIEvent.MainMenuEvent.LoadGame, 3);
        Assert.True(Game.Until(() => UCivGame.inGame && UCivUIGameView.mInstance && UCivUIGameView.mInstance.gameObject.activeSelf));
        Game.Frames(1);
        // Clearing after the extra frame keeps the sounds of the load out of later checks.
        heard.Clear();
    }

    /// <summary>
    /// A slot can be null once its unit is gone, as the disband test shows.
    /// </summary>
    internal static UCivUnit U(int civ, int i) { return UCivUnit.allUnits[civ, i]; }

    /// <summary>Frames until done, noting every clip heard meanwhile.</summary>
    internal static bool Until(Func<bool> done, int max = 1200)
    {
        return Game.Until(() =>
        {
            foreach (AudioSource s in UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)))
                if (s.isPlaying && s.clip) heard.Add(s.clip.name);
            return done();
        }, max);
    }

    internal static UCivTileInteraction Tile(int x, int y) { return UCivTileInteraction.GetTile(x, y); }
    /// <summary>
    /// Until with a never-true condition and a limit of 1 advances one frame after the click and
    /// records any sound it starts.
    /// </summary>
    internal static void Tap(int x, int y) { UICamera.Click(Tile(x, y).gameObject); Until(() => false, 1); }
    static void Click(string button) { Game.Click("UI Root/Anchor/" + button); }

    static bool Moved(UCivUnit u, int x, int y)
    {
        // Position alone is not enough: the step animation and the suspended game thread must also
        // have finished.
        return u.pos.x == x && u.pos.y == y && !UCivUnit.sPendingMove && !UCivThreadUtil.GameThreadSuspended;
    }

    [Fact]
    public void F1_UnitsAreCreatedOnTheirTilesNamedColouredAndHeard()
    {
        Play();
        UCivUnit sw = U(0, 0);
        Assert.Equal("Civ0_Charlie_Unit0_Swordsman_M", sw.gameObject.name);
        Assert.Equal("CivUnitTag", sw.tag);
        Assert.Equal("Tile_12_12", sw.transform.parent.name);
        Assert.Equal(UCiv.civColor(UCivType.Charlie), sw.color);
        Assert.Equal(UCiv.civColor(UCivType.Foxtrot), U(1, 1).color);
        Assert.Equal("Civ0_Charlie_Unit5_Worker_M", U(0, 5).gameObject.name);
        // The Worker still gets a unit object with the usual name even though its prefab is
        // missing, and the miss is logged.
        Assert.Contains("Prefab of unit 'Worker' not found", Game.Log);

        UCivGame.instance.RequestEndTurn();
        // Ending the turn makes the city at 9,12 deliver unit 7, a Swordsman placed on that tile,
        // and a birth sound follows within 2 frames.
        Assert.True(Until(() => U(0, 7)));
        Assert.Equal("Civ0_Charlie_Unit7_Swordsman_M", U(0, 7).gameObject.name);
        Assert.Equal("Tile_9_12", U(0, 7).transform.parent.name);
        Assert.True(Until(() => heard.Any(c => c.StartsWith("UnitBornMilitary")), 2));
    }

    [Fact]
    public void F2_ModelsFollowEraGenderBaseOrCubeAndChangeWithTheEra()
    {
        Play();
        // Model names follow the unit kind and the era, with a female model for the Settler. The
        // Worker without a prefab gets a Cube, and the fogged enemy has no model at all.
        Assert.Equal("Swordsman_Base(Clone)", U(0, 0).model.name);
        Assert.Equal("Settler_Female(Clone)", U(0, 1).model.name);
        Assert.Equal("Galley_Base(Clone)", U(0, 2).model.name);
        Assert.Equal("Cube", U(0, 5).model.name);
        Assert.Null(U(1, 0).model);
        GameObject m = U(0, 6).model;
        Assert.True(Tk.FindChild(m, "HelmetA").activeSelf);
        Assert.Null(Tk.FindChild(m, "HelmetB"));
        // The exclusive or requires exactly one weapon, Sword or Axe, on the model.
        Assert.True(Tk.FindChild(m, "Sword") ^ Tk.FindChild(m, "Axe"));
        Assert.Equal("Audio/Source/Unit/Swordsman/", U(0, 6).soundPath);

        // Changing the era rebuilds the models: the old one is destroyed and the stacked
        // Swordsman's new model stays hidden. Changing civilization 1's era still builds nothing
        // for its fogged unit.
        UCivGame.SetEra(0, (int)UCivEraType.Industrial);
        Until(() => false, 2);
        Assert.Equal("Swordsman_Medieval(Clone)", U(0, 0).model.name);
        Assert.False(U(0, 0).model.activeSelf);
        Assert.True(U(0, 6).model.activeSelf);
        Assert.False(m);
        UCivGame.SetEra(1, (int)UCivEraType.Medieval);
        Assert.Null(U(1, 0).model);
    }

    [Fact]
    public void F3_FogStackingAndHideAllDecideWhichModelsShow()
    {
        Play();
        UCivUnit sw = U(0, 0), st = U(0, 1), foe = U(1, 0);
        // At 12,12 the Settler is the shown top of the stack and the Swordsman stays hidden under
        // it.
        Assert.True(st.model.activeSelf);
        Assert.False(sw.model.activeSelf);
        Assert.Same(st, Tile(12, 12).topShownUnit);

        Assert.True(Tile(13, 12).forest.activeSelf);
        // The first tap selects, the second previews the path and the third orders the move onto
        // the forest at 13,12.
        Tap(12, 12);
        Tap(13, 12);
        Tap(13, 12);
        // The move reveals the fogged foe. The forest on the now occupied tile is hidden, and the
        // Swordsman left behind becomes the top shown unit.
        Assert.True(Until(() => foe.model && foe.model.activeSelf));
        Assert.True(Until(() => Moved(st, 13, 12)));
        Assert.False(Tile(13, 12).forest.activeSelf);
        Assert.True(sw.model.activeSelf);
        Assert.Same(sw, Tile(12, 12).topShownUnit);

        UCivUnit.HideAllVisibleUnits();
        Assert.False(sw.model.activeSelf || st.model.activeSelf || foe.model.activeSelf);
        // Restoring brings back exactly the models that were shown before the hide.
        UCivUnit.RestoreVisibleUnits();
        Assert.True(sw.model.activeSelf && st.model.activeSelf && foe.model.activeSelf);
    }

    [Fact]
    public void F4_CoreAttributeUpdatesHideFortifiedGreatPeopleAndCarriedUnitsAndSwapVeteranModels()
    {
        // This slot comes from the combat tests, so its unit indices differ from Slot.
        Play(K_CityBannerAndCombatTests.Slot);
        UCivUnit gs = U(0, 5), st = U(0, 2), g = U(0, 3), w = U(0, 4);
        Tap(14, 10);
        Assert.Same(gs, UCivGameUI.instance.selectedUnit);
        Click("Units/Unit/Fortify");
        // Fortifying the great person hides its model and clears the selection.
        Assert.True(Until(() => !gs.model.activeSelf));
        Assert.Null(UCivGameUI.instance.selectedUnit);

        // Unit w starts with carry 3, so it has no model until it moves off onto 12,15. There its
        // carry becomes -1 and its model appears.
        Assert.Equal(new[] { 3, 1, 1 }, new[] { w.attributes.carry, w.attributes.powerups, U(0, 0).attributes.elite });
        Assert.Null(w.model);
        Tap(12, 14);
        Assert.Same(w, UCivGameUI.instance.selectedUnit);
        Tap(12, 15);
        Tap(12, 15);
        Assert.True(Until(() => w.attributes.carry == -1 && w.pos.y == 15));
        Assert.True(w.model && w.model.activeSelf);
        Tap(12, 13);
        Game.Click("UI Root/Anchor/SelectMove");
        Tap(12, 14);
        Tap(12, 14);
        // After g moves onto 12,14 through SelectMove, st reports carry 3 and hides, while g's
        // model stays shown.
        Assert.True(Until(() => st.attributes.carry == 3));
        Assert.False(st.model.activeSelf);
        Assert.True(g.model.activeSelf);

        // Going back to the main menu saves to CivGame11.txt; the save's unit lines carry the
        // extra attribute fields checked below.
        UCivGameUI.instance.SendSettingEvent(UCivUIEvent.SettingEvent.BackToMainMenu);
        string saved = File.ReadAllText(Path.Combine(Game.dataPath, "CivGame11.txt"));
        foreach (string line in new[] { "unit=0,9,9,12,0,0,1,-1,0,1", "unit=0,0,12,14,0,1,0,3,0,0", "unit=0,3,12,15,0,0,0,-1,1,0" })
            Assert.Contains(line + "\n", saved);
    }

    [Fact]
    public void F5_CorePlacesAndTurnsUnitsAtOnce()
    {
        Play();
        UCivUnit sw = U(0, 0), st = U(0, 1);
        // The core's line-up moves the Settler to 13,12 at once. It is reparented and turned to 90
        // degrees, and each tile's top shown unit is updated.
        UCivGame.instance.cpp.TestLineUpUnits();
        Assert.Equal(13, st.pos.x);
        Assert.Equal("Tile_13_12", st.transform.parent.name);
        Assert.Same(st, Tile(13, 12).topShownUnit);
        Assert.Same(sw, Tile(12, 12).topShownUnit);
        Assert.True(sw.model.activeSelf);
        Assert.Equal(90f, st.transform.rotation.eulerAngles.y, 2);
    }

    [Fact]
    public void F5_AUnitMadeAtTheOriginJoinsItsTile()
    {
        // The added unit line sits at 0,0 and becomes unit 7; the zero coordinates must still put
        // it under Tile_0_0.
        Play(Slot.Replace("tech=", "unit=0,3,0,0,0,0\ntech="));
        Assert.Equal("Tile_0_0", U(0, 7).transform.parent.name);
    }

    [Fact]
    public void F6_OrderedMoveWalksStepByStepBehindTheCameraWithSoundsThenResumes()
    {
        Play();
        UCivUnit g = U(0, 2);
        // Selecting the Galley and tapping 14,19 twice orders a three-step move. The game thread
        // suspends once per step, as the log lines for y 17, 18 and 19 show.
        Tap(14, 16);
        Tap(14, 19);
        Tap(14, 19);
        Assert.True(Until(() => g.animController.animation.IsPlaying("Run")));
        Assert.False(UCivGameUI.instance.AllowUserTouch());
        Assert.True(Until(() => Moved(g, 14, 19)));
        foreach (int y in new[] { 17, 18, 19 })
            Assert.Contains("SuspendGameThread: MoveTo Civ0_Charlie_Unit2_Galley_M to (14," + y + ")", Game.Log);
        Assert.Equal("Tile_14_19", g.transform.parent.name);
        // When the walk ends, the unit sits at its model offset on the new tile, faces 180
        // degrees, and goes back to Idle with touch unlocked.
        Assert.Equal(g.modelOffset, g.transform.localPosition);
        Assert.Equal(180f, g.transform.rotation.eulerAngles.y, 2);
        Assert.True(UCivGameUI.instance.AllowUserTouch());
        Assert.True(g.animController.animation.IsPlaying("Idle"));
        // The camera trails the unit, so its focus ends within 1.3 units of tile 14,17 rather than
        // on the destination.
        Assert.True((UCivGame.instance.camCtrl.focus - Tile(14, 17).transform.position).magnitude < 1.3f);
        Assert.True(Until(() => heard.Contains("Galley_Run_END"), 60));
        Assert.Contains("Galley_Run_START", heard);
    }

    [Fact]
    public void F7_TapsPreviewThePathThenMoveAndAttackACity()
    {
        Play();
        UCivUnit sw = U(0, 6);
        Tap(19, 14);
        Tap(19, 17);
        // The start tile has no path state. The step tiles are numbered from Step2, and the tail
        // marks where the move can end, pointing along +z.
        Assert.Equal(UCivTileInteraction.EMovePathState.None, Tile(19, 14).movePathState);
        Assert.Equal(UCivTileInteraction.EMovePathState.Step2, Tile(19, 15).movePathState);
        Assert.Equal(UCivTileInteraction.EMovePathState.Step3, Tile(19, 16).movePathState);
        Assert.Equal(UCivTileInteraction.EMovePathState.TailCanMove2, Tile(19, 17).movePathState);
        Assert.Equal(new Vector3(0, 0, 1), Tile(19, 17).movePathDir);
        Assert.True(Tile(19, 17).isMoveTarget);
        Assert.True(Until(() => heard.Contains("TapDestination"), 2));
        Tap(19, 17);
        // The confirmed move stops at 19,15, short of the previewed tail, and the preview is
        // cleared.
        Assert.True(Until(() => Moved(sw, 19, 15)));
        Assert.Equal(UCivTileInteraction.EMovePathState.None, Tile(19, 17).movePathState);

        // In CityCombat pick mode, tapping the city tile marks it as an attack tail, and a second
        // tap resolves the combat. The pick mode then goes back to Normal with no combat pending.
        UCivGameUI.instance.pickMode = UCivGameUI.PickTileMode.CityCombat;
        Tap(20, 14);
        Assert.Equal(UCivTileInteraction.EMovePathState.TailAttack, Tile(20, 14).movePathState);
        Tap(20, 14);
        Assert.True(Until(() => Game.Log.Contains("City combat of unit 6 resolved at (19,15)")));
        Assert.Equal(UCivGameUI.PickTileMode.Normal, UCivGameUI.instance.pickMode);
        Assert.False(UCivCombatDisplay.mPendingCombat);
    }

    [Fact]
    public void F8_SelectionTellsTheCorePulsesOnceAndShowsTheIndicator()
    {
        Play();
        UCivUnit st = U(0, 1), g = U(0, 2);
        Tap(12, 12);
        Until(() => false, 3);
        // Two Next clicks on the stack at 12,12 land on the Settler.
        Click("Units/Unit/Next");
        Click("Units/Unit/Next");
        Assert.Same(st, UCivGameUI.instance.selectedUnit);
        float last = st.transform.localScale.x, top = last;
        for (int i = 0; i < 40; i++)
        {
            Until(() => false, 1);
            float s = st.transform.localScale.x;
            // Each frame, the scale may change by at most twice the frame step, which fails if two
            // pulses overlap. The pulse peaks at 1.3 and settles back at 1.
            Assert.True(Mathf.Abs(s - last) <= 2f * EngineHost.frameStep + 1e-4f, "two scale pulses at once");
            top = Mathf.Max(top, s);
            last = s;
        }
        Assert.Equal(1.3f, top, 3);
        Assert.Equal(1f, last, 3);

        heard.Clear();
        // Clicking the idle-unit widget selects the Galley, moves the camera onto its tile, plays
        // the military selection sound and shows its indicator.
        Game.Click("UI Root/Anchor/GameView/EndTurn/Unit");
        Assert.Same(g, UCivGameUI.instance.selectedUnit);
        Assert.True(Until(() => (UCivGame.instance.camCtrl.focus - Tile(14, 16).transform.position).magnitude < 0.5f));
        Assert.Contains("UnitSelectMilitary", heard);
        GameObject indicator = Tk.FindChild(g.gameObject, "UnitIndicator");
        Assert.True(indicator && indicator.activeSelf);
    }

    [Fact]
    public void F9_DisbandedUnitGoesAndTheNextOneOnItsTileShows()
    {
        Play();
        UCivUnit sw = U(0, 0), st = U(0, 1);
        Tap(12, 12);
        Click("Units/Unit/Next");
        Assert.Same(sw, UCivGameUI.instance.selectedUnit);
        // With the Swordsman selected, the Settler below it is hidden. After the disband, its slot
        // turns null and the Settler shows again as the top unit.
        Assert.False(st.model.activeSelf);
        Click("Units/Unit/Disband");
        Assert.True(Until(() => !sw));
        Assert.Null(U(0, 0));
        Assert.Null(UCivGameUI.instance.selectedUnit);
        Assert.True(st.model.activeSelf);
        Assert.Same(st, Tile(12, 12).topShownUnit);
    }

    [Fact]
    public void F10_SpecialAnimationsBlockForHumansAndPlayFreelyForOthers()
    {
        Play();
        UCivUnit sw = U(0, 6), foe = U(1, 1);
        Tap(19, 14);
        // Holding button 3 with the Swordsman selected starts Heal. The own unit's animation locks
        // touch and suspends the game thread until it ends and two more frames have passed.
        EngineHost.SetKey(KeyCode.JoystickButton3, true);
        Assert.True(Until(() => sw.animController.animation.IsPlaying("Heal"), 90));
        EngineHost.SetKey(KeyCode.JoystickButton3, false);
        Assert.False(UCivGameUI.instance.AllowUserTouch());
        Assert.True(UCivThreadUtil.GameThreadSuspended);
        Assert.True(Until(() => !sw.animController.animation.IsPlaying("Heal")));
        Until(() => false, 2);
        Assert.True(UCivGameUI.instance.AllowUserTouch());
        Assert.False(UCivThreadUtil.GameThreadSuspended);

        // The same kind of special animation on a civilization 1 unit plays without locking touch.
        foe.PlaySpecialAnimation((int)UCivUnitAnimation.uaSURRENDER, 0);
        Until(() => false, 2);
        Assert.True(foe.animController.animation.IsPlaying("Surrender"));
        Assert.True(UCivGameUI.instance.AllowUserTouch());
    }

    [Fact]
    public void F10_HoldingASettlersOwnTileFoundsACity()
    {
        Play();
        UCivUnit st = U(0, 1);
        GameObject tile = Tile(12, 12).gameObject;
        // The first hold selects the Settler, the second orders it onto its own tile.
        foreach (bool founds in new[] { false, true })
        {
            UICamera.Press(tile, true);
            Until(() => false, 40);
            UICamera.Press(tile, false);
            Assert.Same(st, UCivGameUI.instance.selectedUnit);
            Assert.Equal(founds, Until(() => !UCivGameUI.instance.AllowUserTouch(), 30));
        }
        // A tap during the founding shows no move path.
        Tap(14, 12);
        Assert.False(Tile(14, 12).isMoveTarget);
        Assert.True(Until(() => !st && UCivCity.allCities.Count == 3));
    }

    [Fact]
    public void F11_CommandButtonsReachTheCore()
    {
        Play();
        UCivUnit st = U(0, 1);
        Tap(12, 12);
        Click("Units/Unit/Fortify");
        // Fortify sets its bit, and Sentry makes the unit defending. After a second Fortify the
        // fortify bit is off and the sentry bit is on.
        Assert.True(Until(() => st.HasBit(UCivUnitBits.bFORTIFY)));
        Click("Units/Unit/Sentry");
        Assert.True(Until(() => st.IsDefending()));
        Click("Units/Unit/Fortify");
        Assert.True(Until(() => !st.HasBit(UCivUnitBits.bFORTIFY) && st.HasBit(UCivUnitBits.bSENTRY)));
    }

    [Fact]
    public void F12_IcbmLaunchesFromItsSiloFollowedByTheCameraThenTheGameComesBack()
    {
        Play();
        UCivUnit icbm = U(0, 3);
        Tap(9, 12);
        // The rotation set on the model before firing must survive the swap to the silo model.
        icbm.model.transform.localRotation = Quaternion.Euler(0, 45, 0);
        Tap(9, 15);
        Tap(9, 15);
        Assert.True(Until(() => icbm.model.name == "ICBM_Silo(Clone)"));
        Assert.Equal(45f, icbm.model.transform.localRotation.eulerAngles.y, 2);
        Assert.True(UCivUnit.isFiringICBM);
        // While the ICBM fires, its city and the game view are hidden, and the attack target is
        // set to the tapped tile's position.
        Assert.False(Tile(9, 12).city.gameObject.activeSelf);
        Assert.False(UCivUIGameView.mInstance.gameObject.activeSelf);
        Assert.Equal(Tile(9, 15).transform.position, icbm.attackTargetPosition);
        GameObject rocket = null;
        // The assignment inside the condition keeps the rocket found on the frame the condition
        // first holds. Thirty frames later the camera focus sits exactly on it.
        Assert.True(Until(() => rocket = Tk.FindChild(icbm.model, "ICBM_Rocket(Clone)")));
        Until(() => false, 30);
        Assert.Equal(rocket.transform.position, UCivGame.instance.camCtrl.focus);
        Assert.True(Until(() => !rocket));
        Assert.Contains("ICBM_Run_Loop", heard);
        Assert.True(Until(() => heard.Contains("ICBM_Explodes"), 2));
        // After the explosion the game thread waits with the WaitICBMFireEnds reason. When firing
        // ends, the city, the game view, the thread and touch all come back.
        Assert.True(Until(() => UCivThreadUtil.suspendReason == "WaitICBMFireEnds", 5));
        Assert.True(Until(() => !UCivUnit.isFiringICBM));
        Assert.True(Tile(9, 12).city.gameObject.activeSelf);
        Assert.True(UCivUIGameView.mInstance.gameObject.activeSelf);
        Assert.False(UCivThreadUtil.GameThreadSuspended);
        Assert.True(UCivGameUI.instance.AllowUserTouch());
    }

    [Fact]
    public void F13_SoundsFollowTheUnitKindAndTheTerrainUnderIt()
    {
        Play();
        Tap(12, 12);
        // Selecting the Settler plays the non-military selection sound and never the military one.
        Assert.True(Until(() => heard.Contains("UnitSelectNonMilitary"), 2));
        Assert.DoesNotContain("UnitSelectMilitary", heard);
        // The Settler walks onto the forest: its steps sound the forest.
        Tap(13, 12);
        Tap(13, 12);
        Assert.True(Until(() => heard.Contains("Footstep_Forest"), 60));
    }
}
