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
