/*
 * Drives the main menu by clicks, keys and pad buttons to check which view each button opens, how
 * the menu slides out and back, and what the audio, rating and sign-in buttons do. Buttons get
 * listeners only after a 0.7 s delay, so most tests call Ready before clicking. View reads the
 * current view name that each step is checked against. Paths under the MM prefix name the menu's
 * buttons for Game.Click, and slide timings are checked by advancing fixed numbers of frames.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class B_MainMenuTests
{
    const string MM = "UI Root/Anchor/MainMenuView/";

    /// <summary>Waits out the menu's 0.7 s delay, after which its buttons have listeners.</summary>
    static UCivUIMainMenuView Ready()
    {
        // 45 frames is taken as enough to pass the delay; B8 shows that 30 frames is still too
        // early.
        Game.Frames(45);
        return UCivUIMainMenuView.instance;
    }

    static string View
    {
        get { return UCivGameUI.instance.m_sCurrentView; }
    }

    [Fact]
    public void B1_ContinueLoadsSlot11IntoTheGameView()
    {
        // A save in slot 11 is what Continue loads, and with it present the menu shows mLayerou2
        // rather than mLayerou1.
        Game.Boot(dir => File.WriteAllText(Path.Combine(dir, "CivGame11.txt"), Game.Slot));
        Game.PassCheck();
        UCivUIMainMenuView mm = Ready();
        Assert.True(mm.mLayerou2.activeSelf && !mm.mLayerou1.activeSelf);
        Game.Click(MM + "Buttons/Continue");
        Assert.True(Game.Until(() => UCivGame.inGame && View == "GameView"));
        Assert.True(UCivUIGameView.mInstance.gameObject.activeSelf);
        Assert.False(mm.gameObject.activeSelf);
        Assert.Equal(2, UCivCity.allCities.Count);
    }

    [Fact]
    public void B2_MenuButtonsOpenTheirViewsCommunityOnlyWhenLive()
    {
        Game.Menu();
        UCivUIMainMenuView mm = Ready();
        // Opening another view hides the menu, and Return brings it back.
        Game.Click(MM + "Buttons/L1/Load");
        Assert.Equal("LoadGameView", View);
        Assert.False(mm.gameObject.activeSelf);
        Game.Click("UI Root/Anchor/Return");
        Game.Click(MM + "Buttons/L1/Community");
        Assert.Equal("CommunityView", View);
        Game.Click("UI Root/Anchor/Return");
        Assert.Equal("MainMenuView", View);
        UIWidget tip = mm.versionTip.GetComponent<UIWidget>();
        // With live events blocked, Community keeps the menu and fades in the version tip: full
        // within 20 frames, gone again after 380 more.
        UCivGame.forceBlockLiveEvent = true;
        try
        {
            Game.Click(MM + "Buttons/L1/Community");
            Game.Frames(20);
            Assert.Equal("MainMenuView", View);
            Assert.Equal(1f, tip.alpha);
            Game.Frames(380);
            Assert.Equal(0f, tip.alpha);
            // Leaving for another view just after a blocked click leaves the tip hidden on return,
            // and a fresh blocked click shows it again.
            Game.Click(MM + "Buttons/L1/Community");
            Game.Click(MM + "Buttons/L1/Load");
            Game.Click("UI Root/Anchor/Return");
            Assert.Equal(0f, tip.alpha);
            Game.Click(MM + "Buttons/L1/Community");
            Game.Frames(20);
            Assert.Equal(1f, tip.alpha);
        }
        finally
        {
            // Reset so the live-event block does not carry into other tests.
            UCivGame.forceBlockLiveEvent = false;
        }
    }

    [Fact]
    public void B3_ToggleMusicAndSoundMuteTheirBusesAndPersist()
    {
        Game.Menu();
        UCivUIMainMenuView mm = Ready();
        // Music toggles only the BGM bus and Sound mutes the SFX, VFX and AMBIENT buses, each with
        // its crossed-out sprite.
        Game.Click(MM + "LB/Music");
        Assert.True(TkAudioSystem.FindBus("BGM").mute);
        Assert.True(mm.disableMusicSprite.activeSelf);
        Game.Click(MM + "LB/Sound");
        Assert.True(TkAudioSystem.FindBus("SFX").mute && TkAudioSystem.FindBus("VFX").mute && TkAudioSystem.FindBus("AMBIENT").mute);
        Assert.True(mm.disableSoundSprite.activeSelf);
        Game.Click(MM + "LB/Music");
        Assert.False(TkAudioSystem.FindBus("BGM").mute);
        Assert.False(mm.disableMusicSprite.activeSelf);
        // Quitting writes the final switch states, and the file text must match exactly.
        EngineHost.Quit();
        Assert.Equal("{\"enableMusic\":true,\"enableSound\":false}", File.ReadAllText(Path.Combine(Game.dataPath, "UCivPersistentData.json")));
    }

    [Fact]
    public void B4_MoreGamesOpensTheStoreAndStoreOpensAfterTheMenuCloses()
    {
        Game.Menu();
        UCivUIMainMenuView mm = Ready();
        // The button is hidden, so its click handler is called directly; it only logs that there
        // is no store.
        Assert.False(mm.moreGamesButton.activeSelf);
        UIEventListener.Get(mm.moreGamesButton).onClick(mm.moreGamesButton);
        Assert.Contains("ShowMoreGames: no store in this build", Game.Log);
        // The store opens only after the menu has slid away: still the menu after 15 frames,
        // StoreView after 40.
        Game.Click(MM + "Buttons/Store");
        Game.Frames(15);
        Assert.Equal("MainMenuView", View);
        Game.Frames(25);
        Assert.Equal("StoreView", View);
        Assert.False(mm.gameObject.activeSelf);
        Game.Click("UI Root/Anchor/Return");
        Game.Frames(40);
        Vector3 open = mm.buttonGroup.transform.localPosition;
        // Leaving for Load while the store slide is running must still bring the button group back
        // to the open position recorded before.
        Game.Click(MM + "Buttons/Store");
        Game.Frames(5);
        Game.Click(MM + "Buttons/L1/Load");
        Game.Click("UI Root/Anchor/Return");
        Game.Frames(40);
        Assert.Equal("MainMenuView", View);
        Assert.Equal(open, mm.buttonGroup.transform.localPosition);
    }

    [Fact]
    public void B5_FacebookAndGoogleMenuReportNotSignedIn()
    {
        Game.Menu();
        Ready();
        // Without sign-in each service logs that it is not signed in; the Google menu offers Login
        // but no Logout and closes after Login.
        Game.Click(MM + "LB/Facebook");
        Assert.Contains("Facebook: not signed in", Game.Log);
        Game.Click(MM + "LB/Google");
        Assert.True(Game.Find(MM + "LB/GoogleMenu/Login").activeSelf);
        Assert.Null(GameObject.Find(MM + "LB/GoogleMenu/Logout"));
        Game.Click(MM + "LB/GoogleMenu/Login");
        Assert.Contains("Google sign-in: not signed in", Game.Log);
        Assert.Null(GameObject.Find(MM + "LB/GoogleMenu"));
        Game.Click(MM + "LB/Google");
        Game.Click(MM + "LB/GoogleMenu/Achievement");
        Assert.Contains("Google Play achievements: not signed in", Game.Log);
    }

    [Fact]
    public void B6_RatePromptOpensOnMenuStartWhenTheCoreAskedForIt()
    {
        // A rating request saved before boot opens the rating prompt once the menu starts and
        // clears the flag to 0; Later sets it back to 1.
        Game.Boot(dir => File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), "{\"bCivRevRateThisGame\": 1}"));
        Game.PassCheck();
        Ready();
        Assert.True(RateController.instance.gameObject.activeInHierarchy);
        Assert.Equal(0, PlayerPrefs.GetInt("bCivRevRateThisGame"));
        Game.Click("UI Root/Anchor/RateThisGame/Later");
        Assert.False(RateController.instance.gameObject.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("bCivRevRateThisGame"));
    }

    [Fact]
    public void B7_GamepadMovesTheFocusAndPressesTheFocusedButton()
    {
        Game.Menu();
        Ready();
        // Each key is held one frame and released one frame: JoystickButton9 moves the focus and
        // JoystickButton0 presses the focused button, which from the starting focus is Load.
        foreach (KeyCode k in new[] { KeyCode.JoystickButton9, KeyCode.JoystickButton0 })
        {
            EngineHost.SetKey(k, true);
            Game.Frames(1);
            EngineHost.SetKey(k, false);
            Game.Frames(1);
        }
        Assert.Equal("LoadGameView", View);
    }

    [Fact]
    public void B8_ListenersAttachAfterTheDelayAndCloseAndOpenSlideTheMenu()
    {
        Game.Menu();
        // 30 frames is before the listener delay ends, so this click changes nothing.
        Game.Frames(30);
        Game.Click(MM + "Buttons/L1/Load");
        Assert.Equal("MainMenuView", View);
        UCivUIMainMenuView mm = Ready();
        Transform group = mm.buttonGroup.transform, lb = mm.leftBottom.transform;
        // Closing slides the button group from x = 300 to 900 and moves the left-bottom group
        // down; 15 frames in, the group is partway between.
        UCivGameUI.instance.PlaySwitchPanel("LoadGameView");
        Game.Frames(15);
        Assert.InRange(group.localPosition.x, 301f, 899f);
        Assert.True(Game.Until(() => View == "LoadGameView"));
        Assert.Equal(new Vector3(900, 0, 0), group.localPosition);
        Assert.InRange(lb.localPosition.y, -600f, -580f);
        Assert.False(mm.gameObject.activeSelf);
        // Opening shows the menu at once and slides both groups back to their open places within
        // 35 frames.
        UCivGameUI.instance.PlaySwitchPanel("MainMenuView");
        Assert.True(mm.gameObject.activeSelf);
        Game.Frames(35);
        Assert.Equal(new Vector3(300, 0, 0), group.localPosition);
        Assert.Equal(new Vector3(-400, -300, 0), lb.localPosition);
    }
}
