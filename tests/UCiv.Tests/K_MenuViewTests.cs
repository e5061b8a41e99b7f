/*
 * Tests for the main menu's Trophy, Start, Store and Credits views, tracking navigation through
 * the UI's current view name. K4 runs a local GameServer on a temporary directory holding an
 * events file with one tournament. It posts two finished scores, boots with player p1 configured
 * and waits until the tournament has ended before reading the medal. The other tests open views
 * from the menu buttons, assert on the game, save slot and layout they produce, and use Return to
 * get back.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>The main menu's own views: Trophy (MedalsView), Start (StartGameView), Store and Credits.</summary>
public class K_MenuViewTests
{
    const string MM = "UI Root/Anchor/MainMenuView/Buttons/", Return = "UI Root/Anchor/Return";

    /// <summary>
    /// View reads the name stored in m_sCurrentView, which every navigation step is checked
    /// against.
    /// </summary>
    static string View
    {
        get { return UCivGameUI.instance.m_sCurrentView; }
    }

    [Fact]
    public void K4_TrophyShowsTheMedalsOfEndedTournaments()
    {
        Game.End();
        // The process id in the directory name keeps directories from separate test processes
        // apart.
        string dir = Path.Combine(Path.GetTempPath(), "uciv-k4-" + Environment.ProcessId);
        Directory.CreateDirectory(Path.Combine(dir, "Tour_K4"));
        // The tournament ends two seconds from now, so scores can still be posted before it closes
        // during the test.
        DateTime end = DateTime.UtcNow.AddSeconds(2);
        File.WriteAllText(Path.Combine(dir, "events.json"), "{\"compatible\":[\"9.9.9\"],\"challenges\":[],\"tournments\":[{\"id\":\"Tour_K4\"," +
            "\"open\":\"2024-01-01T00:00:00Z\",\"end\":\"" + end.ToString("yyyy-MM-ddTHH:mm:ssZ") + "\"}]}");
        GameServer server = new GameServer(dir);
        server.Start();
        try
        {
            // p1 posts 500 and p2 posts 700, which puts p1 second, so the medal line expected
            // later reads silver.
            using (HttpClient http = new HttpClient())
                foreach (string p in new[] { "\"gc:p1\",\"score\":500", "\"gc:p2\",\"score\":700" })
                    http.Send(new HttpRequestMessage(HttpMethod.Post, "http://127.0.0.1:8080/?act=tournment_completed")
                    {
                        Content = new StringContent("{\"tournment_id\":\"Tour_K4\",\"session_id\":\"s\",\"turns\":9,\"player_id\":" + p + "}", Encoding.UTF8)
                    });
            Game.Boot(d => File.WriteAllText(Path.Combine(d, "TkNativeDll.cfg"), "player_id=gc:p1\nsession_id=s1\n"));
            Game.PassCheck();
            // Sleeps until 1.1 seconds after the tournament's end, so the Trophy view sees it as
            // ended.
            Thread.Sleep(end.AddSeconds(1.1) - DateTime.UtcNow);
            Game.Frames(45);
            Game.Click(MM + "Trophy");
            UILabel medals = Game.Find("UI Root/Anchor/MedalsView/Medals").GetComponent<UILabel>();
            Assert.True(Game.Until(() => medals.text != ""));
            Assert.Equal("Tour_K4: silver", medals.text);
            Game.Click(Return);
            Assert.Equal("MainMenuView", View);
        }
        finally
        {
            // The server is stopped and the directory removed even when an assertion fails.
            server.Stop();
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void K5_StartMakesTheChosenNewGameAndBeginsIt()
    {
        const string SG = "UI Root/Anchor/StartGameView/";
        Game.Menu();
        Game.Frames(45);
        // Start is opened and left once first, to check that Return goes back to the main menu.
        Game.Click(MM + "L1/Start");
        Game.Click(Return);
        Assert.Equal("MainMenuView", View);
        Game.Click(MM + "L1/Start");
        Assert.Equal("StartGameView", View);
        foreach (string o in new[] { "Civ/Opt/Echo", "Difficulty/Opt/Hard", "MapSize/Opt/Large", "Players/Opt/4" })
            Game.Click(SG + o);
        Game.Click(SG + "Start");
        Assert.True(Game.Until(() => UCivGame.inGame && View == "GameView"));
        // Choosing Echo with four players fills the team map with Echo and the next three civs in
        // order.
        Assert.Equal(new[] { UCivType.Echo, UCivType.Foxtrot, UCivType.Golf, UCivType.Hotel }, UCivGame.teamMap.Take(UCivGame.playerCount));
        Assert.True(UCivUnit.allUnits[3, 1] && !UCivUnit.allUnits[3, 2]);
        // The new game is written to slot 11, recording Hard difficulty, Echo's leader and a 56 by
        // 32 map for Large.
        string slot = File.ReadAllText(Path.Combine(Game.dataPath, "CivGame11.txt"));
        Assert.Contains("difficulty=Hard\nage=Ancient\nleaderName=Echo Leader\n", slot);
        Assert.Contains("map=56,32,", slot);
    }

    [Fact]
    public void K6_StoreAndCreditsOpenAndReturn()
    {
        Game.Menu();
        Game.Frames(45);
        Transform group = UCivUIMainMenuView.instance.buttonGroup.transform;
        Game.Click(MM + "Credits");
        Assert.Equal("CreditsView", View);
        Game.Click(Return);
        Assert.Equal("MainMenuView", View);
        Game.Click(MM + "Store");
        Assert.True(Game.Until(() => View == "StoreView"));
        Assert.Contains("Store: nothing on offer in this build", Game.Log);
        // While the store is shown, the menu button group sits at x 900. Thirty-five frames after
        // Return it is back at 300, and neither the store view nor the return button is active.
        Assert.Equal(900f, group.localPosition.x);
        Game.Click(Return);
        Assert.Equal("MainMenuView", View);
        Game.Frames(35);
        Assert.Equal(300f, group.localPosition.x);
        Assert.False(GameObject.Find("UI Root/Anchor/StoreView") || GameObject.Find(Return));
    }
}
