using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Online events against the server stand-in, run in-process on 127.0.0.1:8080 for each test.</summary>
public class I_NetworkTests : IDisposable
{
    const string Signed = "player_id=gc:p1\nsession_id=s1\nalias=Al\n", Tour = "Tour_Classic_01", Chal = "4thJuly_Dom_Chal_Sav";
    static readonly string data = Path.Combine(AppContext.BaseDirectory, "Data");
    GameServer server = new GameServer(data);

    public I_NetworkTests()
    {
        // The last test's game ends before this test's server is up, so nothing it kept reaches this one.
        Game.End();
        EngineHost.Reset();
        server.Start();
    }

    public void Dispose()
    {
        server.Stop();
    }

    static UCivNetwork Net
    {
        get { return UCivGame.instance.network; }
    }

    static void Set(Type t, string field, object v)
    {
        t.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, v);
    }

    /// <summary>A fresh launch with the core's settings file (null: nobody signed in), behind the check; keep: the data folder stays.</summary>
    static void Boot(string cfg = Signed, bool keep = false, string dir = null)
    {
        Set(typeof(UCivNetwork), "playerID", null);
        Set(typeof(UCivNetwork), "sessionID", null);
        Set(typeof(UCivNetwork), "bInitChallengeDownload", false);
        Set(typeof(UCivNetwork), "bCompatible", true);
        Set(typeof(UCivGame), "bDownloadDelayFinished", false);
        if (keep)
        {
            File.WriteAllText(Path.Combine(Game.dataPath, "TkNativeDll.cfg"), cfg ?? "");
            Scene0.Start();
            EngineHost.Frame();
        }
        else
        {
            Game.Boot(d =>
            {
                if (dir != null)
                {
                    Directory.CreateDirectory(Path.Combine(d, dir));
                }
                if (cfg != null)
                {
                    File.WriteAllText(Path.Combine(d, "TkNativeDll.cfg"), cfg);
                }
            });
        }
        Game.PassCheck();
    }

    /// <summary>Loads slot 3 (an event's slot 0 after SetGameMapInfo) from the menu and plays a few frames.</summary>
    static void Play(int slot = 3)
    {
        File.WriteAllText(Path.Combine(Game.dataPath, "CivGame3.txt"), Game.Slot);
        UCivGameUI.instance.SendMainMenuEvent(UCivUIEvent.MainMenuEvent.LoadGame, slot);
        Assert.True(Game.Until(() => UCivGame.inGame && UCivUIGameView.mInstance && UCivUIGameView.mInstance.gameObject.activeSelf));
        Game.Frames(30);
    }

    /// <summary>Backs out of the game to the main menu from the system panel.</summary>
    static void Quit()
    {
        UICamera.Click(UCivUIGameView.mInstance.backButton);
        Assert.True(Game.Until(() => !UCivGame.inGame && UCivUIBaseView.visibleViews.Exists(v => v && v is UCivUIMainMenuView)));
    }

    /// <summary>Runs a request job and returns the server's answer, which must not be an error.</summary>
    static string Ask(Action<Action<string>> job)
    {
        string r = null;
        job(t => r = t ?? "null");
        Assert.True(Game.Until(() => r != null));
        Assert.DoesNotContain("error", r);
        return r;
    }

    static void Result(MapMode mode, int score, int b)
    {
        UCivGame.instance.mapMode = mode;
        UCivGame.instance.selectedMapID = mode == MapMode.Tournament ? Tour : Chal;
        if (mode == MapMode.Tournament)
        {
            Net.SendTournamentResultInfo(score, b);
        }
        else
        {
            Net.SendChallengeResultInfo(score, b);
        }
    }

    static bool Sent(string dir, string file = "p1.ca")
    {
        return Game.Until(() => File.Exists(dir + file));
    }

    static int Score(string file)
    {
        UCivNetwork.TournamentInfo t;
        List<UCivNetwork.ChallengeInfo> c;
        return file.Contains("Tournament") ? (Net.GetTournamentInfoFromFile(file, out t) ? t.score : -1)
            : (Net.GetChallengeInfoFromFile(file, out c) ? c[0].score : -1);
    }

    [Fact]
    public void I1_ServerAddressFromTheCoreIsReplacedByThePrefs()
    {
        Boot("server=old.host\n" + Signed);
        Assert.Equal("http://127.0.0.1:8080/", UCivNetwork.urlAddress);
        Assert.Contains("Change ip address:old.host -> 127.0.0.1", Game.Log);
        Assert.Contains("Test URL address: 127.0.0.1", Game.Log);
        PlayerPrefs.DeleteKey("isSafe");
        Net.Init();
        Assert.Equal("https://127.0.0.1:8080/", UCivNetwork.urlAddress);
    }

    [Fact]
    public void I2_VersionCheckOnBootAndResumeGatesLiveEvents()
    {
        Boot();
        Assert.True(UCivNetwork.IsLiveEventAccessible());
        UCivGame.gameVersion = "1.0";
        EngineHost.Pause(false);
        Assert.True(Game.Until(() => !UCivNetwork.IsLiveEventAccessible()));
        Assert.False(Net.ProcessPlayerRank((t, b, y) => { }, true, UILeaderboard.LeaderboardType.Brief));
        UCivGame.gameVersion = "9.9.9";
        EngineHost.Pause(false);
        Assert.True(Game.Until(UCivNetwork.IsLiveEventAccessible));
    }

    [Fact]
    public void I3_StartDownloadsOpenEventsAndTheWaitEndsWithThem()
    {
        Boot(Signed, false, "OnlineData/Tournament/Old_Tour");
        Assert.True(Time.time < 2f, "waited " + Time.time);
        Assert.True(Net.IsDataIntegral(UCivNetwork.TournamentDataDir + Tour, Tour));
        Assert.True(Net.IsDataIntegral(UCivNetwork.ChallengeDataDir + Chal, Chal));
        Assert.False(Directory.Exists(UCivNetwork.ChallengeDataDir + "NewYear_Sci_Chal"));
        Assert.False(Directory.Exists(UCivNetwork.TournamentDataDir + "Old_Tour"));
        Assert.True(Net.HasNewDownload());
        Assert.Contains("Localytics: Download Times", Game.Log);
    }

    [Fact]
    public void I4_RequestedChallengesDownloadByIdAndByList()
    {
        Boot();
        Net.DownloadRequestedChallengeData("Nope");
        Net.DownloadRequestedChallengeData(new[] { "NewYear_Sci_Chal", "Nope" });
        string d = UCivNetwork.ChallengeDataDir;
        Assert.True(Game.Until(() => Net.IsDataIntegral(d + "NewYear_Sci_Chal", "NewYear_Sci_Chal")));
        Assert.False(Directory.Exists(d + "Nope"));
    }

    [Fact]
    public void I5_ChallengeHistoryDownloadsPastChallengesThenCallsBackOnce()
    {
        Boot();
        int n = 0;
        Net.GetChallengeHistoryData(() => n++);
        Assert.True(Game.Until(() => n > 0));
        Assert.True(Net.IsDataIntegral(UCivNetwork.ChallengeDataDir + "NewYear_Sci_Chal", "NewYear_Sci_Chal"));
        Net.GetChallengeHistoryData(() => n++);
        Game.Frames(10);
        Assert.Equal(2, n);
    }

    [Fact]
    public void I6_PackageExtraInfoAndTamperedPackageRemoval()
    {
        Boot();
        string d = UCivNetwork.TournamentDataDir + Tour;
        UCivGameUI.PosterInfo p = UCivGameUI.instance.GetPosterInfo(UCivNetwork.TournamentDataDir, Tour, true);
        Assert.Equal("2024-01-01T00:00:00Z", p.startTime);
        Assert.Equal("2099-12-31T00:00:00Z", p.endTime);
        File.AppendAllText(d + "/CivGame.txt", "x");
        Assert.Null(UCivGameUI.instance.GetPosterInfo(UCivNetwork.TournamentDataDir, Tour, true));
        Assert.False(Net.CheckDataDirValidity(d, Tour));
        Assert.False(Directory.Exists(d));
    }

    [Fact]
    public void I7_EventSaveIsGuardedBySaveCheckInExtra()
    {
        Boot();
        string d = UCivNetwork.TournamentDataDir + Tour + "/";
        File.WriteAllText(d + "CivGame0.txt", Game.Slot);
        UCivGame.instance.mapMode = MapMode.Tournament;
        UCivGame.instance.selectedMapID = Tour;
        UCivGameUI.instance.cpp.SetGameMapInfo((int)MapMode.Tournament, Tour, true);
        Play(0);
        Quit();
        UCivNetwork.ExtraInfo x;
        Net.GetExtraInfo(d + "Extra", out x);
        Assert.NotNull(x.SaveCheck);
        Net.CheckSaveFile(d, Tour);
        Assert.True(File.Exists(d + "CivGame0.txt"));
        File.AppendAllText(d + "CivGame0.txt", "gold=999\n");
        Net.CheckSaveFile(d, Tour);
        Assert.False(File.Exists(d + "CivGame0.txt"));
    }

    [Fact]
    public void I8_TournamentResultIsRecordedOnlineAndKeptPendingOffline()
    {
        Boot();
        string d = UCivNetwork.TournamentDataDir;
        Result(MapMode.Tournament, 500, 80);
        Assert.True(Sent(d));
        Assert.Equal(500, Score(d + "p1.ca"));
        server.Stop();
        Result(MapMode.Tournament, 400, 70);
        Assert.True(Sent(d, "p1"));
        Result(MapMode.Tournament, 300, 60);
        Game.Frames(5);
        Assert.Equal(400, Score(d + "p1"));
    }

    [Fact]
    public void I9_ChallengeResultIsRecordedAndEntersHistory()
    {
        Boot();
        Result(MapMode.Challenge, 300, 2);
        Assert.True(Sent(UCivNetwork.ChallengeDataDir));
        int s = 0;
        Assert.True(Game.Until(() => Net.GetChallengeScore(Chal, out s)));
        Assert.Equal(300, s);
        Assert.True(Net.IsInChallengeHistory(Chal));
    }

    [Fact]
    public void I10_ResultsKeptWhileTheServerWasDownAreResentAfterTheNextGame()
    {
        Boot();
        server.Stop();
        Result(MapMode.Tournament, 500, 80);
        Result(MapMode.Challenge, 300, 2);
        Assert.True(Sent(UCivNetwork.TournamentDataDir, "p1") && Sent(UCivNetwork.ChallengeDataDir, "p1"));
        server = new GameServer(data);
        server.Start();
        UCivGame.instance.mapMode = MapMode.Normal;
        Play();
        Quit();
        Assert.True(Sent(UCivNetwork.TournamentDataDir) && Sent(UCivNetwork.ChallengeDataDir));
        Assert.False(File.Exists(UCivNetwork.TournamentDataDir + "p1") || File.Exists(UCivNetwork.ChallengeDataDir + "p1"));
        Assert.Contains("\"participants\":1", Ask(cb => Net.ProcessParticipentNumber(Tour, true, (t, l) => cb(t), null)));
        Assert.Contains("\"participants\":1", Ask(cb => Net.ProcessParticipentNumber(Chal, false, (t, l) => cb(t), null)));
    }

    [Fact]
    public void I11_RankCacheIsDeletedAMinuteAfterTheNextLaunch()
    {
        Boot();
        Result(MapMode.Tournament, 500, 80);
        Assert.True(Sent(UCivNetwork.TournamentDataDir));
        Boot(Signed, true);
        Game.Until(() => Time.time > 60f, 4000);
        Assert.True(File.Exists(UCivNetwork.TournamentDataDir + "p1.ca"));
        Assert.True(Game.Until(() => !File.Exists(UCivNetwork.TournamentDataDir + "p1.ca"), 600));
    }

    [Fact]
    public void I12_HistoryIsFetchedWhenAGameBegins()
    {
        Boot();
        Result(MapMode.Challenge, 300, 2);
        int s;
        Assert.True(Game.Until(() => Net.GetChallengeScore(Chal, out s)));
        string h = UCivNetwork.OnlineDataDir + "p1";
        File.Delete(h);
        UCivGame.instance.mapMode = MapMode.Normal;
        Play();
        Assert.True(File.Exists(h));
    }

    [Fact]
    public void I13_OwnRankSendsTheLocalRecord()
    {
        Boot();
        Result(MapMode.Tournament, 500, 80);
        Assert.True(Sent(UCivNetwork.TournamentDataDir));
        string r = Ask(cb => Net.ProcessPlayerRank((t, b, y) => cb(t), true, UILeaderboard.LeaderboardType.Brief));
        Assert.Contains("\"rank\":1,\"score\":500,\"turns\":80", r);
        Assert.True(Net.IsUsingLocalRanking(UCivNetwork.ELocalRank.Tournament));
        Assert.Contains("\"rank\":0", Ask(cb => Net.ProcessPlayerRank((t, b, y) => cb(t), false, UILeaderboard.LeaderboardType.Brief)));
    }

    [Fact]
    public void I14_GlobalLeaderboardListsPostedResults()
    {
        Boot();
        Result(MapMode.Challenge, 300, 2);
        Assert.True(Sent(UCivNetwork.ChallengeDataDir));
        string r = Ask(cb => Net.ProcessGlobalLeaderboardData((t, b, y) => cb(t), false, UILeaderboard.LeaderboardType.Full, 1, 10));
        Assert.Contains("{\"rank\":1,\"player_id\":\"gc:p1\",\"score\":300", r);
        Assert.Contains("\"total\":0", Ask(cb => Net.ProcessGlobalLeaderboardData((t, b, y) => cb(t), true, UILeaderboard.LeaderboardType.Full, 1, 10)));
    }

    /// <summary>The friends leaderboard as a player with these Google friends asks for it.</summary>
    static string Friends(bool tour, params string[] friends)
    {
        bool ok = false;
        string r = Ask(cb =>
        {
            ReceiveMessage.m_googleFriends.AddRange(Array.ConvertAll(friends, f => new ReceiveMessage.Friend { playerID = f }));
            ok = Net.ProcessFriendsLeaderboardData((t, b, y) => cb(t), tour, UILeaderboard.LeaderboardType.Brief);
            ReceiveMessage.m_googleFriends.Clear();
        });
        Assert.True(ok);
        return r;
    }

    [Fact]
    public void I15_FriendsLeaderboardHoldsFriendsAndSelf()
    {
        Boot();
        UCivNetwork.SetPlayerID("gc:p2");
        Result(MapMode.Tournament, 600, 90);
        Assert.True(Sent(UCivNetwork.TournamentDataDir, "p2.ca"));
        UCivNetwork.SetPlayerID("gc:p1");
        Result(MapMode.Tournament, 500, 80);
        Assert.True(Sent(UCivNetwork.TournamentDataDir));
        Assert.Contains("\"total\":1,", Friends(true));
        Assert.Contains("\"total\":2,\"entries\":[{\"rank\":1,\"player_id\":\"gc:p2\"", Friends(true, "gc:p2"));
        Assert.Contains("\"total\":0,", Friends(false, "gc:p2"));
    }

    [Fact]
    public void I16_ParticipantCountReachesTheLabel()
    {
        Boot();
        UILabel label = new GameObject("L").AddComponent<UILabel>();
        Net.ProcessParticipentNumber(Tour, true, (t, l) => l.text = t, label);
        Assert.True(Game.Until(() => label.text.Contains("\"participants\":0")));
        Result(MapMode.Tournament, 500, 80);
        Assert.True(Sent(UCivNetwork.TournamentDataDir));
        Net.ProcessParticipentNumber(Tour, true, (t, l) => l.text = t, label);
        Assert.True(Game.Until(() => label.text.Contains("\"participants\":1")));
    }

    [Fact]
    public void I17_ServerTimeIsAnswered()
    {
        Boot();
        Assert.Contains("\"time\":\"" + DateTime.UtcNow.ToString("yyyy-MM-dd"), Ask(Net.ProcessCurrentServerTime));
    }

    [Fact]
    public void I18_ResultsInFlightAreKeptOnInterruption()
    {
        Boot();
        Result(MapMode.Tournament, 500, 80);
        Result(MapMode.Challenge, 300, 2);
        Net.RecordPendingResultInfo();
        Assert.Equal(500, Score(UCivNetwork.TournamentDataDir + "p1"));
        Assert.Equal(300, Score(UCivNetwork.ChallengeDataDir + "p1"));
    }

    [Fact]
    public void I19_IdentityComesFromTheCoreAndGatesSessionJobs()
    {
        Boot();
        Assert.Equal("gc:p1", UCivNetwork.GetPlayerID());
        Assert.Equal("s1", UCivNetwork.GetSessionID());
        Assert.Equal("Al", UCivNetwork.GetRecentPlayerAlias());
        Assert.Equal("p1", UCivNetwork.GetSubStringOfPlayerID(UCivNetwork.GetPlayerID()));
        Boot(null);
        Assert.False(UCivNetwork.HasValidPlayerConnectionInfo());
        Assert.False(Net.ProcessPlayerRank((t, b, y) => { }, true, UILeaderboard.LeaderboardType.Brief));
        Assert.False(Net.ProcessFriendsLeaderboardData((t, b, y) => { }, true, UILeaderboard.LeaderboardType.Brief));
        Assert.False(Net.ProcessHistoryData(t => { }));
        Result(MapMode.Tournament, 500, 80);
        Assert.Equal(500, Score(UCivNetwork.TournamentDataDir + "temp"));
    }

    [Fact]
    public void I20_FriendsAndAchievementsGoThroughTheCore()
    {
        Boot(Signed + "friends=f1:Fred,f2:Gina\n");
        Net.cpp.UpdateFriendIDList(0);
        Assert.Equal(new[] { "f1", "f2" }, (List<string>)typeof(UCivNetwork).GetField("friendIDList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Net));
        Assert.Equal("Gina", Net.cpp.GetFriendAliasFromID(0, "f2"));
        Net.cpp.SetLoadAchiVDict("a1,a2", 3);
        Net.cpp.SetLoadAchiVDict("a3", 0);
        Net.cpp.SyscAchievements();
        Assert.Contains("Unlock achievement a2: not signed in", Game.Log);
        Assert.DoesNotContain("achievement a3", Game.Log);
    }

    [Fact]
    public void SlipB1_RelaunchWithTheChallengeOnDiskDoesNotWaitTheFullDelay()
    {
        Boot();
        Boot(Signed, true);
        Assert.True(Time.time < 2f, "waited " + Time.time);
    }

    [Fact]
    public void SlipB2_OfflineHistoryIsReadFromTheOnlineDataFolder()
    {
        Boot();
        Result(MapMode.Challenge, 300, 2);
        int s;
        Assert.True(Game.Until(() => Net.GetChallengeScore(Chal, out s)));
        Boot("player_id=gc:p1\n", true);
        Assert.False(Net.ProcessHistoryData(t => { }));
        Assert.True(Net.GetChallengeScore(Chal, out s));
        Assert.Equal(300, s);
    }

    [Fact]
    public void SlipB3_EveryPendingChallengeResultIsResent()
    {
        Boot(null);
        Result(MapMode.Challenge, 300, 2);
        Result(MapMode.Challenge, 500, 1);
        Boot(Signed, true);
        Assert.True(Sent(UCivNetwork.ChallengeDataDir));
        Assert.Equal(500, Score(UCivNetwork.ChallengeDataDir + "p1.ca"));
        Assert.Contains("\"score\":500", Ask(cb => Net.ProcessPlayerRank((t, b, y) => cb(t), false, UILeaderboard.LeaderboardType.Brief)));
    }

    [Fact]
    public void Slip11_5_FirstLaunchKeepsTheHistoryBeforeAnyPackage()
    {
        Boot();
        Assert.True(Game.Until(() => File.Exists(UCivNetwork.OnlineDataDir + "p1")));
        Assert.DoesNotContain("DirectoryNotFound", Game.Log);
    }

    [Fact]
    public void Slip11_6_AResentResultReplacesTheWorseRankCache()
    {
        Boot();
        Result(MapMode.Tournament, 650, 80);
        Assert.True(Sent(UCivNetwork.TournamentDataDir));
        Boot(null, true);
        Result(MapMode.Tournament, 720, 80);
        Boot(Signed, true);
        Assert.True(Game.Until(() => Score(UCivNetwork.TournamentDataDir + "p1.ca") == 720));
        Assert.False(File.Exists(UCivNetwork.TournamentDataDir + "temp.ca"));
    }

    [Fact]
    public void SlipB4_ExtraInfoOfADownloadReadsBack()
    {
        string d = Path.Combine(Game.dataPath + "-srv", Chal);
        Directory.CreateDirectory(d);
        foreach (string f in Directory.GetFiles(Path.Combine(data, Chal)))
        {
            File.Copy(f, Path.Combine(d, Path.GetFileName(f)), true);
        }
        const string end = "Thu, 31 Dec 2099 23:59:59 GMT";
        File.WriteAllText(d + "/../events.json", "{\"compatible\":[\"9.9.9\"],\"tournments\":[],\"challenges\":[{\"id\":\"" + Chal +
            "\",\"open\":\"Thu, 04 Jul 2024 00:00:00 GMT\",\"end\":\"" + end + "\"}]}");
        server.Stop();
        server = new GameServer(Path.GetDirectoryName(d));
        server.Start();
        Boot();
        Assert.Equal(end, UCivGameUI.instance.GetPosterInfo(UCivNetwork.ChallengeDataDir, Chal, true).endTime);
    }
}
