using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The main menu's own views: Trophy (MedalsView), Start (StartGameView), Store and Credits.</summary>
public class K_MenuViewTests
{
    const string MM = "UI Root/Anchor/MainMenuView/Buttons/", Return = "UI Root/Anchor/Return";

    static string View
    {
        get { return UCivGameUI.instance.m_sCurrentView; }
    }

    [Fact]
    public void K5_StartMakesTheChosenNewGameAndBeginsIt()
    {
        const string SG = "UI Root/Anchor/StartGameView/";
        Game.Menu();
        Game.Frames(45);
        Game.Click(MM + "L1/Start");
        Game.Click(Return);
        Assert.Equal("MainMenuView", View);
        Game.Click(MM + "L1/Start");
        Assert.Equal("StartGameView", View);
        foreach (string o in new[] { "Civ/Opt/Echo", "Difficulty/Opt/Hard", "MapSize/Opt/Large", "Players/Opt/4" })
            Game.Click(SG + o);
        Game.Click(SG + "Start");
        Assert.True(Game.Until(() => UCivGame.inGame && View == "GameView"));
        Assert.Equal(new[] { UCivType.Echo, UCivType.Foxtrot, UCivType.Golf, UCivType.Hotel }, UCivGame.teamMap.Take(UCivGame.playerCount));
        Assert.True(UCivUnit.allUnits[3, 1] && !UCivUnit.allUnits[3, 2]);
        string slot = File.ReadAllText(Path.Combine(Game.dataPath, "CivGame11.txt"));
        Assert.Contains("difficulty=Hard\nage=Ancient\nleaderName=Echo Leader\n", slot);
        Assert.Contains("map=56,32,", slot);
    }
}
