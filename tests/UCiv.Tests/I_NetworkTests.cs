/*
 * Runs the game's online features against a local HTTP GameServer that is started fresh for every
 * test. The features covered are event downloads, version gating, result posting, pending resends,
 * rank caches, history, and the community view's cards and leaderboards. The constructor ends any
 * running game and resets the engine host before starting the server, and Dispose stops it. Boot
 * clears static state in UCivNetwork and UCivGame through reflection so that no earlier launch
 * leaks in. Helpers then go from the menu into the community view, play an event for three turns
 * up to its result, and read files in the event folders to see what was sent or kept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Online events against the server stand-in, run in-process on 127.0.0.1:8080 for each test.</summary>
public class I_NetworkTests : IDisposable
{
    /// <summary>
    /// Signed is a settings file with a player id, session id and alias; Tour and Chal are the
    /// event ids the tests download and play.
    /// </summary>
    const string Signed = "player_id=gc:p1\nsession_id=s1\nalias=Al\n", Tour = "Tour_Classic_01", Chal = "4thJuly_Dom_Chal_Sav";
    /// <summary>
    /// Path prefixes into the UI hierarchy for the community view, its leaderboard table and the
    /// result view.
    /// </summary>
    const string CV = "UI Root/Anchor/CommunityView/", Board = CV + "Board/Table/", RV = "UI Root/Anchor/ResultView/";
    /// <summary>
    /// Folder beside the test binaries that the per-test server is built on.
    /// </summary>
    static readonly string data = Path.Combine(AppContext.BaseDirectory, "Data");
    /// <summary>
    /// xUnit builds a new class instance for each test, so each test gets its own server; tests
    /// that restart it assign a new one so that Dispose stops the current server.
    /// </summary>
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
        // Writes a private static field by name; if the name is not found, GetField returns null
        // and this line throws.
        t.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, v);
    }

    /// <summary>A fresh launch with the core's settings file (null: nobody signed in), behind the check; keep: the data folder stays.</summary>
    static void Boot(string cfg = Signed, bool keep = false, string dir = null)
    {
        // These statics outlive a launch, so identity, download flags and compatibility are reset
        // before every boot.
        Set(typeof(UCivNetwork), "playerID", null);
        Set(typeof(UCivNetwork), "sessionID", null);
        Set(typeof(UCivNetwork), "bInitChallengeDownload", false);
        Set(typeof(UCivNetwork), "bCompatible", true);
        Set(typeof(UCivGame), "bDownloadDelayFinished", false);
        // keep relaunches over the current data folder: only the settings file is rewritten (empty
        // when cfg is null), then the first scene starts and one engine frame runs.
        if (keep)
        {
            File.WriteAllText(Path.Combine(Game.dataPath, "TkNativeDll.cfg"), cfg ?? "");
            Scene0.Start();
            EngineHost.Frame();
        }
        else
        {
            // Otherwise a new folder is prepared: dir creates a leftover event folder before
            // launch, and a null cfg writes no settings file, so nobody is signed in.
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
        // The slot 3 file is rewritten with the plain slot text whatever slot is passed, so
        // loading it always yields a regular game.
        File.WriteAllText(Path.Combine(Game.dataPath, "CivGame3.txt"), Game.Slot);
        UCivGameUI.instance.SendMainMenuEvent(UCivUIEvent.MainMenuEvent.LoadGame, slot);
        Assert.True(Game.Until(() => UCivGame.inGame && UCivUIGameView.mInstance && UCivUIGameView.mInstance.gameObject.activeSelf));
        Game.Frames(30);
    }

    /// <summary>Backs out of the game to the main menu from the system panel.</summary>
    static void Quit()
    {
        UICamera.Click(UCivUIGameView.mInstance.backButton);
        // The v && check skips destroyed views; the wait ends only when the game is over and a
        // live main menu is visible.
        Assert.True(Game.Until(() => !UCivGame.inGame && UCivUIBaseView.visibleViews.Exists(v => v && v is UCivUIMainMenuView)));
    }

    /// <summary>Posts to the server as another player would.</summary>
    static void Post(string act, string json)
    {
        // Blocks on the POST, so the server holds the entry before the test goes on.
        new HttpClient().PostAsync("http://127.0.0.1:8080/?act=" + act, new StringContent(json)).Wait();
    }

    static void PostTour(string player, int score)
    {
        // Posts a finished tournament for another player with a fixed 3 turns, so the leaderboards
        // get rows besides the local player's.
        Post("tournment_completed", "{\"player_id\":\"" + player + "\",\"session_id\":\"s\",\"tournment_id\":\"" + Tour + "\",\"score\":" + score + ",\"turns\":3}");
    }

    static string Text(string path)
    {
        return Game.Find(path).GetComponent<UILabel>().text;
    }

    static string Card(bool tour, string id = null)
    {
        // Builds the path of a card in the tournament or challenge list; without an id, the
        // default Tour or Chal card is used.
        return CV + "Tabs/" + (tour ? "Tournament/Content/List/" : "Challenge/Content/List/") + (id ?? (tour ? Tour : Chal));
    }

    /// <summary>Opens the community view from the menu (unless it is open) on the tournaments' or challenges' tab.</summary>
    static void Community(bool tour = true)
    {
        // Opens the view from the menu only when it is not already current; the 45-frame wait lets
        // the menu settle, and the Community button is looked up under L1 or else L2, whichever
        // row exists.
        if (UCivGameUI.instance.m_sCurrentView != "CommunityView")
        {
            const string MM = "UI Root/Anchor/MainMenuView/Buttons/";
            Game.Frames(45);
            Game.Click(MM + (GameObject.Find(MM + "L1") ? "L1" : "L2") + "/Community");
        }
        Game.Click(CV + "Tabs/" + (tour ? "Tournament" : "Challenge"));
        Game.Frames(5);
    }

    /// <summary>Plays the event from its card in the community view, into its game.</summary>
    static void PlayCard(bool tour)
    {
        Community(tour);
        Game.Click(Card(tour));
        // The first click expands the card; the second presses Play on its large content.
        Game.Click(Card(tour) + "/Large/Play");
        Assert.True(Game.Until(() => UCivGame.inGame && UCivUIGameView.mInstance && UCivUIGameView.mInstance.gameObject.activeSelf));
    }

    static void EndTurn()
    {
        int turn = UCivGame.instance.GetCurrentTurn();
        UCivGame.instance.RequestEndTurn();
        // Waits for the counter to pass the turn read before the request, so end-of-turn
        // processing has finished.
        Assert.True(Game.Until(() => UCivGame.instance.GetCurrentTurn() > turn));
    }

    /// <summary>Plays the event's game to the end its package sets (3 turns) and waits for its result; inGame runs first.</summary>
    static void PlayEvent(bool tour, Action inGame = null)
    {
        PlayCard(tour);
        inGame?.Invoke();
        // The package ends the event after three turns, so three end turns bring up the result.
        for (int i = 0; i < 3; ++i)
        {
            EndTurn();
        }
        Assert.True(Game.Until(() => GameObject.Find(RV + "Result")));
    }

    /// <summary>OK on the result: the game ends and the community view opens again.</summary>
    static void Done()
    {
        Game.Click(RV + "OK");
        Assert.True(Game.Until(() => !UCivGame.inGame && UCivUIBaseView.visibleViews.Exists(v => v && v is UCivUICommunityView)));
    }

    static bool Sent(string dir, string file = "p1.ca")
    {
        // file defaults to p1.ca, the cache written after a result is sent; the bare p1 name is
        // the copy kept while sending is not possible.
        return Game.Until(() => File.Exists(dir + file));
    }

    static int Score(string file)
    {
        UCivNetwork.TournamentInfo t;
        List<UCivNetwork.ChallengeInfo> c;
        // Chooses the parser by whether the path contains Tournament, uses the first entry's score
        // for challenges, and returns -1 when the file cannot be read.
        return file.Contains("Tournament") ? (Net.GetTournamentInfoFromFile(file, out t) ? t.score : -1)
            : (Net.GetChallengeInfoFromFile(file, out c) ? c[0].score : -1);
    }

    [Fact]
    public void I1_ServerAddressFromTheCoreIsReplacedByThePrefs()
    {
        // The settings file names another host, but the prefs replace it; deleting isSafe and
        // running Init again switches the scheme to https.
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
        // An old version plus a resume triggers a check that closes live events; a version the
        // server accepts opens them again.
        UCivGame.gameVersion = "1.0";
        EngineHost.Pause(false);
        Assert.True(Game.Until(() => !UCivNetwork.IsLiveEventAccessible()));
        UCivGame.gameVersion = "9.9.9";
        EngineHost.Pause(false);
        Assert.True(Game.Until(UCivNetwork.IsLiveEventAccessible));
    }

    [Fact]
    public void I3_StartDownloadsOpenEventsAndTheWaitEndsWithThem()
    {
        // A leftover tournament folder exists before launch; boot must remove it, fetch the open
        // events complete, and skip the ended challenge.
        Boot(Signed, false, "OnlineData/Tournament/Old_Tour");
        // A Time.time under 2 s shows that start did not wait out the whole download delay.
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
        // An unknown id downloads nothing and leaves no folder; the list form fetches the known
        // entry and skips the unknown one.
        Net.DownloadRequestedChallengeData("Nope");
        Net.DownloadRequestedChallengeData(new[] { "NewYear_Sci_Chal", "Nope" });
        string d = UCivNetwork.ChallengeDataDir;
        Assert.True(Game.Until(() => Net.IsDataIntegral(d + "NewYear_Sci_Chal", "NewYear_Sci_Chal")));
        Assert.False(Directory.Exists(d + "Nope"));
    }

    [Fact]
    public void I5_ChallengeHistoryBringsPastChallengesToTheChallengeTab()
    {
        Boot();
        Community(false);
        // Opening the challenge tab brings in history, which adds a past challenge's card marked
        // Ended and downloads its package.
        Assert.True(Game.Until(() => GameObject.Find(Card(false, "NewYear_Sci_Chal"))));
        Assert.True(Net.IsDataIntegral(UCivNetwork.ChallengeDataDir + "NewYear_Sci_Chal", "NewYear_Sci_Chal"));
        Assert.Equal("Ended", Text(Card(false, "NewYear_Sci_Chal") + "/Time"));
    }

    [Fact]
    public void I6_PackageExtraInfoAndTamperedPackageRemoval()
    {
        Boot();
        string d = UCivNetwork.TournamentDataDir + Tour;
        UCivGameUI.PosterInfo p = UCivGameUI.instance.GetPosterInfo(UCivNetwork.TournamentDataDir, Tour, true);
        Assert.Equal("2024-01-01T00:00:00Z", p.startTime);
        Assert.Equal("2099-12-31T00:00:00Z", p.endTime);
        // Appending one byte to the package's game file makes its poster info null, and the
        // validity check deletes the whole event folder.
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
        PlayCard(true);
        EndTurn();
        Quit();
        UCivNetwork.ExtraInfo x;
        // Quitting after one turn saves the event with a SaveCheck in its Extra file, so the next
        // launch resumes at turn 2.
        Net.GetExtraInfo(d + "Extra", out x);
        Assert.NotNull(x.SaveCheck);
        PlayCard(true);
        Assert.Equal(2, UCivGame.instance.GetCurrentTurn());
        Quit();
        // The edited save fails the check, so the event restarts at turn 1 and logs the file as
        // invalid.
        File.AppendAllText(d + "CivGame0.txt", "gold=999\n");
        PlayCard(true);
        Assert.Equal(1, UCivGame.instance.GetCurrentTurn());
        Assert.Contains("invalid file: " + d + "CivGame0.txt", Game.Log);
    }

    [Fact]
    public void I8_TournamentResultIsRecordedOnlineAndKeptPendingOffline()
    {
        Boot();
        string d = UCivNetwork.TournamentDataDir;
        PlayEvent(true);
        Assert.True(Sent(d));
        Assert.Equal(49, Score(d + "p1.ca"));
        Done();
        // With the server down, the same score 49 is kept as p1 and not as p1.ca.
        server.Stop();
        PlayEvent(true);
        Assert.True(Sent(d, "p1"));
        Assert.Equal(49, Score(d + "p1"));
    }

    [Fact]
    public void I9_ChallengeResultIsRecordedAndEntersHistory()
    {
        Boot();
        PlayEvent(false);
        Assert.True(Sent(UCivNetwork.ChallengeDataDir));
        Done();
        Community(false);
        Assert.Equal("49", Text(Card(false) + "/Score"));
        // The card shows the recorded score with its highlight; star S1 exists and S2 does not.
        Assert.True(Game.Find(Card(false) + "/Highlight").activeSelf && GameObject.Find(Card(false) + "/Stars/S1") && !GameObject.Find(Card(false) + "/Stars/S2"));
    }

    [Fact]
    public void I10_ResultsKeptWhileTheServerWasDownAreResentAfterTheNextGame()
    {
        Boot();
        Community();
        // Both results are kept as p1 while the server is down; a regular game that runs after a
        // new server has started resends them, turning each into p1.ca.
        server.Stop();
        PlayEvent(true);
        Done();
        PlayEvent(false);
        Assert.True(Sent(UCivNetwork.TournamentDataDir, "p1") && Sent(UCivNetwork.ChallengeDataDir, "p1"));
        // The field is reassigned so that Dispose stops the new server.
        server = new GameServer(data);
        server.Start();
        Done();
        Play();
        Quit();
        Assert.True(Sent(UCivNetwork.TournamentDataDir) && Sent(UCivNetwork.ChallengeDataDir));
        Assert.False(File.Exists(UCivNetwork.TournamentDataDir + "p1") || File.Exists(UCivNetwork.ChallengeDataDir + "p1"));
        Community(false);
        // The resent challenge result counts as its one participant.
        Assert.Equal("1", Text(Card(false) + "/Participants"));
    }

    [Fact]
    public void I11_RankCacheIsDeletedAMinuteAfterTheNextLaunch()
    {
        Boot();
        PlayEvent(true);
        Assert.True(Sent(UCivNetwork.TournamentDataDir));
        // After relaunching over the same folder, the cache must still exist once Time.time passes
        // 60 and must be deleted soon after.
        Boot(Signed, true);
        Game.Until(() => Time.time > 60f, 4000);
        Assert.True(File.Exists(UCivNetwork.TournamentDataDir + "p1.ca"));
        Assert.True(Game.Until(() => !File.Exists(UCivNetwork.TournamentDataDir + "p1.ca"), 600));
    }

    [Fact]
    public void I12_HistoryIsFetchedWhenAGameBegins()
    {
        Boot();
        PlayEvent(false);
        int s;
        Assert.True(Game.Until(() => Net.GetChallengeScore(Chal, out s)));
        string h = UCivNetwork.OnlineDataDir + "p1";
        // Deleting the history file means its return proves that the next game's start fetched
        // history again.
        File.Delete(h);
        Done();
        Play();
        Assert.True(File.Exists(h));
    }

    [Fact]
    public void I13_OwnRankSendsTheLocalRecord()
    {
        Boot();
        // Another player's 90 comes first, so the local 49 ranks second; the own row on the
        // tournament board shows rank, name, score and turns, and the challenge tab has no own
        // row.
        PostTour("gc:p9", 90);
        PlayEvent(true);
        Assert.Equal("2", Text(RV + "Result/Rank"));
        Assert.True(Net.IsUsingLocalRanking(UCivNetwork.ELocalRank.Tournament));
        Done();
        Community();
        Assert.Equal("2 Al 49 3", string.Join(" ", Text(CV + "Board/Own/Rank"), Text(CV + "Board/Own/Name"), Text(CV + "Board/Own/Score"), Text(CV + "Board/Own/Count")));
        Community(false);
        Assert.False(GameObject.Find(CV + "Board/Own"));
    }

    [Fact]
    public void I14_GlobalLeaderboardListsPostedResults()
    {
        Boot();
        PlayEvent(false);
        Done();
        Community(false);
        // The global challenge board lists the posted result, while the tournament board has no
        // rows because nobody posted one.
        Assert.Equal("1 Al 49 1", string.Join(" ", Text(Board + "Row0/Rank"), Text(Board + "Row0/Name"), Text(Board + "Row0/Score"), Text(Board + "Row0/Count")));
        Community();
        Assert.False(GameObject.Find(Board + "Row0"));
    }

    [Fact]
    public void I15_FriendsLeaderboardHoldsTheCoresFriendsAndSelf()
    {
        Boot(Signed + "friends=p2:Gina\n");
        PostTour("p2", 80);
        PlayEvent(true);
        Done();
        Game.Click(CV + "Board/Friends");
        Game.Frames(2);
        // The friends board holds the friend named in the settings file first and the local player
        // second.
        Assert.Equal("1 Gina 2 Al", string.Join(" ", Text(Board + "Row0/Rank"), Text(Board + "Row0/Name"), Text(Board + "Row1/Rank"), Text(Board + "Row1/Name")));
    }

    [Fact]
    public void I16_ParticipantCountReachesTheCard()
    {
        Boot();
        PlayEvent(true);
        Done();
        Community();
        Assert.Equal("1", Text(Card(true) + "/Participants"));
    }

    [Fact]
    public void I17_ServerTimeGivesTheRemainingTime()
    {
        Boot();
        Community();
        // Remaining time is counted from the event's end, so the card's text must start with that
        // many days.
        TimeSpan left = new DateTime(2099, 12, 31, 0, 0, 0, DateTimeKind.Utc) - DateTime.UtcNow;
        Assert.StartsWith(left.Days + "d ", Text(Card(true) + "/Time"));
    }

    [Fact]
    public void I18_ResultsInFlightAreKeptOnInterruption()
    {
        Boot();
        PlayCard(true);
        EndTurn();
        EndTurn();
        // The third end turn is not awaited; once the event reports it is over, a frame lets the
        // send start, and pausing then keeps the result as pending p1 with score 49.
        UCivGame.instance.RequestEndTurn();
        Assert.True(Game.Until(() => Game.Log.Contains("Event " + Tour + " over")));
        // The core's end reaches the main thread on the next frame, which sends the result; its answer comes a frame later.
        Game.Frames(1);
        EngineHost.Pause(true);
        Assert.Equal(49, Score(UCivNetwork.TournamentDataDir + "p1"));
    }

    [Fact]
    public void I19_IdentityComesFromTheCoreAndGatesSessionJobs()
    {
        Boot();
        Assert.Equal("gc:p1", UCivNetwork.GetPlayerID());
        Assert.Equal("s1", UCivNetwork.GetSessionID());
        Assert.Equal("Al", UCivNetwork.GetRecentPlayerAlias());
        Assert.Equal("p1", UCivNetwork.GetSubStringOfPlayerID(UCivNetwork.GetPlayerID()));
        // Without an identity, history is refused, the result is stored under temp, and the rank
        // text stays empty.
        Boot(null);
        Assert.False(UCivNetwork.HasValidPlayerConnectionInfo());
        Assert.False(Net.ProcessHistoryData(t => { }));
        PlayEvent(true);
        Assert.Equal(49, Score(UCivNetwork.TournamentDataDir + "temp"));
        Assert.Equal("", Text(RV + "Result/Rank"));
    }

    static string Row(string path)
    {
        // Joins the rank, name, score and count labels of one leaderboard row with single spaces.
        return string.Join(" ", Text(path + "/Rank"), Text(path + "/Name"), Text(path + "/Score"), Text(path + "/Count"));
    }

    [Fact]
    public void K1_CommunityHoldsEventCardsLeaderboardsAndHistory()
    {
        Boot(Signed + "friends=p2:Gina\n");
        PostTour("p2", 80);
        PostTour("Alexander the Great", 30);
        Community();
        string c = Card(true);
        Assert.Equal("Classic Tournament 2 ", string.Join(" ", Text(c + "/Small/Name"), Text(c + "/Participants"), Text(c + "/Score")));
        Game.Click(c);
        Assert.Equal("Grow your empire from a single city. Highest score after 3 turns", Text(c + "/Large/Desc") + " " + Text(c + "/Large/Rule"));
        // Rows are ordered by score, and the long second name must end in an ellipsis before the
        // score.
        Assert.Equal("1 Gina 80 3", Row(Board + "Row0"));
        Assert.Matches(@"^2 Alex.*\.\.\. 30 3$", Row(Board + "Row1"));
        Game.Click(CV + "Board/Friends");
        Game.Frames(2);
        Assert.Equal("1 Gina 80 3", Row(Board + "Row0"));
        Assert.False(GameObject.Find(Board + "Row1"));
        Community(false);
        Assert.True(Game.Find(Card(false)).activeSelf && Game.Until(() => GameObject.Find(Card(false, "NewYear_Sci_Chal"))));
        Assert.Equal("0", Text(CV + "Tabs/Challenge/Content/History"));
    }

    [Fact]
    public void K2_CardPlaysItsEventWhoseEndByThePackageRuleSendsTheResult()
    {
        Boot();
        PlayEvent(false, () =>
        {
            // Runs inside the event's game before any turn: map mode, map id and the logged load
            // must match the challenge.
            Assert.True(UCivGame.instance.mapMode == MapMode.Challenge && UCivGame.instance.selectedMapID == Chal);
            Assert.Contains("LoadGame: slot 0, turn 1, 2 players, map 20x12", Game.Log);
        });
        Assert.Contains("Event " + Chal + " over after 3 turns: score 49, 2 stars", Game.Log);
        Assert.Equal("49 1", Text(RV + "Result/Score") + " " + Text(RV + "Result/Rank"));
        Assert.True(Game.Find(RV + "Result/NewRecord").activeSelf);
        Assert.True(Sent(UCivNetwork.ChallengeDataDir));
        Done();
        Assert.Equal("CommunityView", UCivGameUI.instance.m_sCurrentView);
    }

    [Fact]
    public void K3_ResultViewShowsTheNewPosterOnceThenTheEventsPosterInGame()
    {
        Boot();
        // Boot shows the result view as a poster with name and times and no result; afterwards
        // only ChallengePosterID is stored.
        Assert.Equal("Classic Tournament 2024-01-01T00:00:00Z 2099-12-31T00:00:00Z", string.Join(" ", Text(RV + "Name"), Text(RV + "Poster/Start"), Text(RV + "Poster/End")));
        Assert.False(GameObject.Find(RV + "Result"));
        Assert.True(!PlayerPrefs.HasKey("TournamentPosterID") && PlayerPrefs.HasKey("ChallengePosterID"));
        Game.Click(RV + "OK");
        // The challenge package is corrupted, so returning from the community view shows no poster
        // again.
        File.AppendAllText(UCivNetwork.ChallengeDataDir + Chal + "/CivGame.txt", "x");
        Community();
        Game.Click("UI Root/Anchor/Return");
        Assert.True(PlayerPrefs.HasKey("ChallengePosterID") && !GameObject.Find(RV + "OK"));
        PlayCard(true);
        // Inside the game, the How To Win entry reopens the view with the event's kind and name,
        // and OK returns to the game.
        Game.Click("UI Root/Anchor/GameView/InfoBtn");
        Game.Click("UI Root/Anchor/GameView/Info/Grid/HowToWin");
        Assert.Equal("Tournament Classic Tournament", Text(RV + "Kind") + " " + Text(RV + "Name"));
        Game.Click(RV + "OK");
        Assert.True(UCivGame.inGame && !GameObject.Find(RV + "OK"));
    }

    [Fact]
    public void J13_BoardReusesCellsCardsFoldTheBarFollowsAndTabsStack()
    {
        Boot();
        // Nine posted scores from 99 down to 91 give the board nine rows.
        for (int i = 1; i <= 9; ++i)
        {
            PostTour("p" + (10 + i), 100 - i);
        }
        Community();
        GameObject table = Game.Find(CV + "Board/Table");
        UICamera.Drag(table, new Vector2(0, 100));
        Game.Frames(1);
        // Cells are reused: after the drag Row0 and Row1 show ranks 7 and 8 while Row2 still shows
        // 3, and Row0 sits at -240.
        Assert.Equal("7 8 3", string.Join(" ", Text(Board + "Row0/Rank"), Text(Board + "Row1/Rank"), Text(Board + "Row2/Rank")));
        Assert.Equal(-240f, Game.Find(Board + "Row0").transform.localPosition.y);
        UISprite bar = Game.Find(CV + "Board/ScrollBar/Slider").GetComponent<UISprite>();
        Assert.Equal(26, bar.height);
        // For this offset the bar must sit at -240 × 2 / 9 ≈ -53.333.
        Assert.Equal(-240f * 2 / 9, bar.transform.localPosition.y, 3);
        UICamera.Drag(table, new Vector2(0, 500));
        Game.Frames(1);
        Assert.Equal("9 4", Text(Board + "Row2/Rank") + " " + Text(Board + "Row3/Rank"));

        UIResizableItem card = Game.Find(Card(true)).GetComponent<UIResizableItem>();
        Game.Click(Card(true));
        // Clicking starts the unfold: the panel is disabled and the expanded content is scaled
        // below 0.3 in y; once SpringPanel stops, the scale is one and the card's top meets the
        // panel's top corner.
        Assert.False(card.m_panel.enabled || card.foldedContent.activeSelf);
        Assert.True(card.expandedContent.transform.localScale.y < 0.3f);
        Assert.True(Game.Until(() => !card.m_panel.GetComponent<SpringPanel>().enabled));
        Assert.Equal(Vector3.one, card.expandedContent.transform.localScale);
        Assert.Equal(card.m_panel.panel.worldCorners[1].y, card.transform.position.y, 4);
        Game.Click(Card(true));
        Assert.True(card.m_panel.enabled && card.foldedContent.activeSelf && !card.expandedContent.activeSelf);

        Community(false);
        // On the challenge tab the bar returns to its full 240 height.
        Assert.Equal(240, bar.height);
        UIPanelTab[] tabs = { Game.Find(CV + "Tabs/Tournament").GetComponent<UIPanelTab>(), Game.Find(CV + "Tabs/Challenge").GetComponent<UIPanelTab>() };
        Assert.True(tabs[1].tableContent.activeSelf && !tabs[0].tableContent.activeSelf);
        // The selected tab's title is drawn above the other, which drops to depth 1 at half alpha
        // with the under-tab color.
        Assert.Equal("2 1 0.5 2", string.Join(" ", tabs[1].tabTitle.depth, tabs[0].tabTitle.depth, tabs[0].tabTitle.alpha, tabs[0].tabSprite.depth));
        Assert.Equal(UCivUIColor.TabUnder, tabs[0].tabSprite.color);
        Assert.Equal(Color.white, tabs[1].tabSprite.color);
    }

    [Fact]
    public void I3_RelaunchWithTheChallengeOnDiskDoesNotWaitTheFullDelay()
    {
        Boot();
        // A second launch over the same folder already has the challenge on disk, so start ends in
        // under 2 s.
        Boot(Signed, true);
        Assert.True(Time.time < 2f, "waited " + Time.time);
    }

    [Fact]
    public void I12_OfflineHistoryIsReadFromTheOnlineDataFolder()
    {
        Boot();
        PlayEvent(false);
        int s;
        Assert.True(Game.Until(() => Net.GetChallengeScore(Chal, out s)));
        // Relaunching without a session refuses history processing, yet the score is still read
        // from the stored history file.
        Boot("player_id=gc:p1\n", true);
        Assert.False(Net.ProcessHistoryData(t => { }));
        Assert.True(Net.GetChallengeScore(Chal, out s));
        Assert.Equal(49, s);
    }

    [Fact]
    public void I10_EveryPendingChallengeResultIsResent()
    {
        // Two challenge results are played with nobody signed in; signing in on the next launch
        // resends them, and the cache and own row show 54.
        Boot(null);
        PlayEvent(false);
        Done();
        PlayEvent(false, () => UCivGameUI.instance.ListItemPress(10, 1));
        Boot(Signed, true);
        Assert.True(Sent(UCivNetwork.ChallengeDataDir));
        Assert.Equal(54, Score(UCivNetwork.ChallengeDataDir + "p1.ca"));
        Community(false);
        Assert.Equal("54", Text(CV + "Board/Own/Score"));
    }

    [Fact]
    public void I12_FirstLaunchKeepsTheHistoryBeforeAnyPackage()
    {
        Boot();
        Assert.True(Game.Until(() => File.Exists(UCivNetwork.OnlineDataDir + "p1")));
        Assert.DoesNotContain("DirectoryNotFound", Game.Log);
    }

    [Fact]
    public void I10_AResentResultReplacesTheWorseRankCache()
    {
        Boot();
        PlayEvent(true);
        Done();
        Assert.True(Sent(UCivNetwork.TournamentDataDir));
        int first = Score(UCivNetwork.TournamentDataDir + "p1.ca");
        Boot(null, true);
        // The second, unsigned run scores higher; once resent it replaces the cache, and no
        // temp.ca is left behind.
        PlayEvent(true, () => UCivGameUI.instance.ListItemPress(10, 1));
        Boot(Signed, true);
        Assert.True(Game.Until(() => Score(UCivNetwork.TournamentDataDir + "p1.ca") > first));
        Assert.False(File.Exists(UCivNetwork.TournamentDataDir + "temp.ca"));
    }

    [Fact]
    public void I6_ExtraInfoOfADownloadReadsBack()
    {
        // Copies the challenge package into a separate folder next to an events.json that lists
        // only this challenge with a fixed end, then restarts the server on that folder.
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
        // The poster's end time must read back the end string from events.json unchanged.
        Assert.Equal(end, UCivGameUI.instance.GetPosterInfo(UCivNetwork.ChallengeDataDir, Chal, true).endTime);
    }
}
