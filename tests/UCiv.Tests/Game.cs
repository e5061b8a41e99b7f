using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts scene 0 the way the Player does and drives it; the log is captured.</summary>
static class Game
{
    /// <summary>The native core keeps the first data path it is given, so one folder serves the run and is emptied per boot.</summary>
    public static readonly string dataPath = Path.Combine(Path.GetTempPath(), "uciv-tests-" + Environment.ProcessId);
    public static StringWriter log;

    public const string Slot =
        "saveTime=2025-01-01 10:00\ndifficulty=Easy\nage=Ancient\nleaderName=Charlie Leader\ngameMode=Normal\n" +
        "civ=2\nturn=1\ngold=10\nplayers=3\nplayer0=2,0,0\nplayer1=5,0,0\nplayer2=9,1,0\nmap=40,24,7\n" +
        "city=0,9,12,3,0\ncity=1,20,12,2,1\nresource=0,11,12\nunit=0,0,10,12,0,0\nunit=0,9,11,13,0,1\nunit=1,9,19,12,0,0\ntech=1,2\nresearch=3,4\n";

    /// <summary>Boots scene 0 on an emptied data folder; prepare may write files into it first.</summary>
    public static void Boot(Action<string> prepare = null)
    {
        End();
        UCivTileInteraction.allowInteraction = true;
        if (Directory.Exists(dataPath))
        {
            Directory.Delete(dataPath, true);
        }
        Directory.CreateDirectory(dataPath);
        EngineHost.persistentDataPath = dataPath;
        if (prepare != null)
        {
            prepare(dataPath);
        }
        log = new StringWriter();
        Console.SetOut(log);
        Scene0.Start();
        EngineHost.Frame();
    }

    /// <summary>A game still running from the last test ends the way the program ends one (level and statics cleared).</summary>
    public static void End()
    {
        if (UCivGame.inGame && UCivGame.instance)
        {
            UCivGame.instance.OnEndGame();
        }
        // A scene reload still under way finishes first.
        FieldInfo reload = typeof(UCivGame).GetField("loadLevelAsyncOp", BindingFlags.NonPublic | BindingFlags.Static);
        Until(() => reload.GetValue(null) == null);
    }

    /// <summary>The test's own call past the enterprise password check, then frames until the first view is open.</summary>
    public static void PassCheck()
    {
        UCivGame.persistentData.mEnterpriseAuthenticated = true;
        Assert.True(Until(() => UCivUIBaseView.visibleViews.Count > 0));
    }

    /// <summary>Boots with the example slot (plus slotExtra's lines) as slot 3 and stands at the main menu, behind the check.</summary>
    public static void Menu(string slotExtra = "")
    {
        Boot(dir => File.WriteAllText(Path.Combine(dir, "CivGame3.txt"), Slot + slotExtra));
        PassCheck();
    }

    /// <summary>From the main menu, loads slot 3 as the core does and waits for the game view.</summary>
    public static void Play(string slotExtra = "")
    {
        Menu(slotExtra);
        UCivGameUI.instance.SendMainMenuEvent(UCivUIEvent.MainMenuEvent.LoadGame, 3);
        Assert.True(Until(() => UCivGame.inGame && UCivUIGameView.mInstance && UCivUIGameView.mInstance.gameObject.activeSelf));
    }

    public static bool Until(Func<bool> done, int maxFrames = 1200)
    {
        return EngineHost.RunUntil(done, maxFrames);
    }

    public static void Frames(int n)
    {
        EngineHost.Frames(n);
    }

    public static GameObject Find(string path)
    {
        GameObject go = GameObject.Find(path);
        Assert.True(go != null, "not found: " + path);
        return go;
    }

    public static void Click(string path)
    {
        UICamera.Click(Find(path));
        EngineHost.Frame();
    }

    public static string Log
    {
        get { return log.ToString(); }
    }
}
