using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class K_GameMenuViewTests
{
    const string A = "UI Root/Anchor/", GV = A + "GameView/";

    static void Play(string slotExtra = "")
    {
        Game.Boot(dir => File.WriteAllText(Path.Combine(dir, "CivGame3.txt"), Game.Slot + slotExtra));
        Game.PassCheck();
        UCivGameUI.instance.SendMainMenuEvent(UCivUIEvent.MainMenuEvent.LoadGame, 3);
        Assert.True(Game.Until(() => UCivGame.inGame && UCivUIGameView.mInstance && UCivUIGameView.mInstance.gameObject.activeSelf));
        Game.Frames(2);
    }

    static bool Active(string path)
    {
        return GameObject.Find(path) != null;
    }

    static T[] Rows<T>(string view) where T : Component
    {
        return Game.Find(A + view + "/Grid").GetComponentsInChildren<T>(true);
    }

    static string Texts(params UILabel[] labels)
    {
        return string.Join("|", labels.Select(l => l.text));
    }

    /// <summary>The return button leaves the view; the game view is open again and the mask is gone.</summary>
    static void Return(string view)
    {
        Game.Click(A + "Return");
        Assert.True(Game.Until(() => !Active(A + view), 2));
        Assert.True(Active(A + "GameView") && !Active(A + "InGameMask"));
    }

    [Fact]
    public void K7_SaveViewSavesTheRunningGameIntoTheTappedSlotWhichLoadsAsSaved()
    {
        Play();
        UCivGame.instance.ReuqestEndTurn();
        Assert.True(Game.Until(() => UCivGame.instance.GetCurrentTurn() == 2));
        Game.Frames(30);
        Game.Click(GV + "Setting/Save");
        Assert.Equal("Slot 5", Game.Find(A + "SaveGameView/List/List 5/DifficultyLabel").GetComponent<UILabel>().text);
        Game.Click(A + "SaveGameView/List/List 5");
        Assert.True(Game.Until(() => !Active(A + "SaveGameView"), 2) && Active(A + "GameView"));
        Assert.Contains("turn=2\ngold=13\n", File.ReadAllText(Path.Combine(Game.dataPath, "CivGame5.txt")));
        Game.Click(GV + "Setting/Load");
        Assert.Equal("Charlie Leader", Game.Find(A + "LoadGameView/List/List 5/LeaderNameLabel").GetComponent<UILabel>().text);
        Game.Click(A + "LoadGameView/List/List 5");
        Game.Click(A + "LoadGameView/List/List 5");
        Assert.True(Game.Until(() => UCivGame.inGame && Game.Log.Contains("LoadGame: slot 5, turn 2")));
        Assert.True(Game.Until(() => Active(A + "GameView")));
        Assert.Equal(2, UCivGame.instance.GetCurrentTurn());
    }

    [Fact]
    public void K12_TechTreeAndHowToWinOpenAndReturn()
    {
        Play();
        Game.Click(GV + "Tech/Tree");
        Assert.True(Active(A + "TechTreeView") && !Active(A + "GameView"));
        Return("TechTreeView");
        Game.Click(GV + "InfoBtn");
        Game.Click(GV + "Info/Grid/HowToWin");
        Assert.True(Active(A + "HowToWinView") && Active(A + "GameView"));
        Return("HowToWinView");
    }
}
