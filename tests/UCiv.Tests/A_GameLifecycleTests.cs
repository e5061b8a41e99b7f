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
        Assert.Equal(3, UCivGame.playerCount);
        Assert.Equal((UCivType)5, UCivGame.teamMap[1]);
        UCivUnit mine = UCivUnit.allUnits[0, 1];
        UCivUnit theirs = UCivUnit.allUnits[1, 0];
        GameObject theirModel = theirs.model;
        UCivGame.SetEra(0, (int)UCivEraType.Medieval);
        Assert.Equal("Swordsman_Medieval(Clone)", mine.model.name);
        Assert.Equal("City0_Medieval(Clone)", UCivCity.allCities[0].model.name);
        Assert.Same(theirModel, theirs.model);
        GameObject myModel = mine.model;
        UCivGame.SetEra(0, (int)UCivEraType.Medieval);
        Assert.Same(myModel, mine.model);
        Assert.Throws<System.IndexOutOfRangeException>(() => UCivGame.SetEra((int)UCivType.COUNT, 0));
        Assert.Contains("[ChangeEra] Invalid civ: " + (int)UCivType.COUNT, Game.Log);
    }

    static void SetStatic(System.Type t, string name, object v)
    {
        t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).SetValue(null, v);
    }

    static void PlayAtTurn(int turn)
    {
        Game.Boot(dir => File.WriteAllText(Path.Combine(dir, "CivGame3.txt"), Game.Slot.Replace("turn=1\n", "turn=" + turn + "\n")));
        Game.PassCheck();
        UCivGameUI.instance.SendMainMenuEvent(UCivUIEvent.MainMenuEvent.LoadGame, 3);
        Assert.True(Game.Until(() => UCivGame.inGame));
    }

    static void Reload()
    {
        UCivGame old = UCivGame.instance;
        old.OnEndGame();
        Assert.True(Game.Until(() => UCivGame.instance != old && UCivGameUI.instance.m_sCurrentView != ""));
    }

    [Fact]
    public void A1_BootBindsCoreAndSceneAppliesSavedMuteAndWaitsAtMost10s()
    {
        SetStatic(typeof(UCivGame), "bDownloadDelayFinished", false);
        Game.Boot(dir => File.WriteAllText(Path.Combine(dir, "UCivPersistentData.json"), "{\"enableMusic\":false,\"enableSound\":true}"));
        UCivGame g = UCivGame.instance;
        Assert.NotEqual(0, g.CppObjId());
        Assert.NotEqual(0, UCivGameUI.instance.CppObjId());
        Assert.Same(UCivGameUI.instance, g.ui);
        Assert.Same(Camera.main.GetComponent<CameraController>(), g.camCtrl);
        Assert.NotNull(g.spaceShip);
        Assert.NotNull(g.network);
        Assert.Equal("9.9.9", UCivGame.gameVersion);
        Assert.True(TkAudioSystem.FindBus("BGM").mute);
        Assert.False(TkAudioSystem.FindBus("SFX").mute);
        Game.PassCheck();
        Assert.True(Time.time < 1);
        SetStatic(typeof(UCivGame), "bDownloadDelayFinished", false);
        Game.Boot();
        UCivGame.instance.network.StopAllCoroutines();
        Game.PassCheck();
        Assert.InRange(Time.time, 10f, 10.1f);
    }

    [Fact]
    public void A2_PasswordPromptHoldsUntilCheckThenInitOpensMenuCommunityOrPendingSlot()
    {
        Game.Boot(dir => File.WriteAllText(Path.Combine(dir, "CivGame3.txt"), Game.Slot));
        EngineHost.TypeText("guess");
        EngineHost.PressButton("OK");
        Game.Frames(30);
        EngineHost.TypeText("again");
        Game.Frames(1);
        Assert.False(UCivGame.persistentData.mEnterpriseAuthenticated);
        Assert.Empty(UCivUIBaseView.visibleViews);
        Assert.EndsWith("[GUI] Label Enter password:\n[GUI] TextField again\n[GUI] Button OK\n", Game.Log.Replace("\r", ""));
        Game.PassCheck();
        Assert.Equal("MainMenuView", UCivGameUI.instance.m_sCurrentView);
        UCivGame.EnterLiveEvents();
        Reload();
        Assert.Equal("CommunityView", UCivGameUI.instance.m_sCurrentView);
        UCivGame.persistentData.pendingLoadSlot = 3;
        UCivGame.instance.OnEndGame();
        Assert.True(Game.Until(() => UCivGame.inGame));
        Assert.True(UCivUIGameView.mInstance.gameObject.activeSelf);
        Assert.Equal(-1, UCivGame.persistentData.pendingLoadSlot);
    }

    [Fact]
    public void A3_SystemLanguageChoosesGameLanguageAndSwitchSetsFont()
    {
        Game.Boot();
        try
        {
            foreach (var c in new[] { (SystemLanguage.French, 0, UCivLanguage.FRA), (SystemLanguage.Chinese, 0, UCivLanguage.ENU), (SystemLanguage.Chinese, 1, UCivLanguage.CHS) })
            {
                EngineHost.systemLanguage = c.Item1;
                PlayerPrefs.SetInt("EnableAllLanguages", c.Item2);
                SetStatic(typeof(UCivGame), "langInited", false);
                UCivGame.InitLanguage();
                Assert.Equal(c.Item3, UCivGame.language);
            }
            UCivGame.InitLanguage();
            Assert.Equal(UCivLanguage.CHS, UCivGame.language);
            UILabel label = Game.Find("UI Root/Anchor/Units/Unit/Name").GetComponent<UILabel>();
            label.trueTypeFont = null;
            UCivGame.SwitchLanguage(UCivLanguage.DEU, true);
            Assert.Equal(UCivLanguage.DEU, UCivGame.language);
            Assert.Same(UCivGame.instance.defaultFont, label.trueTypeFont);
            Assert.Equal("Hello", UCivGame.LocalizeText("Hello"));
            Assert.Equal("Slot 4 of 9", UCivGame.LocalizeTextParamInt("Slot @NUM of 9", 4));
        }
        finally
        {
            EngineHost.systemLanguage = SystemLanguage.English;
            UCivGame.SwitchLanguage(UCivLanguage.ENU, true);
        }
    }
}
