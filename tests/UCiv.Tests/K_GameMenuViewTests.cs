/*
 * Tests that drive the in-game menu views through clicks on scene paths and check what each view
 * shows. Each test starts a game through Play, opens a view from the game view's buttons, and
 * asserts on the labels, sprites and colours of that view's rows. Rows collects the row components
 * under a view's Grid, and Texts flattens their labels into one string for a single comparison.
 * Return then checks that the shared return button closes the view, leaves the game view active
 * and removes the in-game mask.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class K_GameMenuViewTests
{
    /// <summary>
    /// A is the anchor that every view hangs under; GV prefixes the controls inside the game view.
    /// </summary>
    const string A = "UI Root/Anchor/", GV = A + "GameView/";

    /// <summary>
    /// slotExtra takes key=value lines ending in a newline, like the "city=" and "unit=" lines
    /// passed by K8 and K9; two frames pass before any test clicks.
    /// </summary>
    static void Play(string slotExtra = "")
    {
        Game.Play(slotExtra);
        Game.Frames(2);
    }

    static bool Active(string path)
    {
        // GameObject.Find only returns active objects, so a view counts as open only while it is
        // active in the hierarchy.
        return GameObject.Find(path) != null;
    }

    static T[] Rows<T>(string view) where T : Component
    {
        // Passing true includes inactive children, so rows that a view has hidden, like K9's unmet
        // civs, are still returned and counted.
        return Game.Find(A + view + "/Grid").GetComponentsInChildren<T>(true);
    }

    static string Texts(params UILabel[] labels)
    {
        // Empty labels leave adjacent bars, so "Charlie 2||5" in K8 means the current-build label
        // is blank.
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
        // Ending one turn gives the save a turn that differs from a fresh game, so the later load
        // can be told apart by turn 2.
        UCivGame.instance.RequestEndTurn();
        Assert.True(Game.Until(() => UCivGame.instance.GetCurrentTurn() == 2));
        Game.Frames(30);
        Game.Click(GV + "Setting/Save");
        // Before saving, slot 5 shows "Slot 5" in its difficulty label, and opening the view must
        // not log "grid is null".
        Assert.Equal("Slot 5", Game.Find(A + "SaveGameView/List/List 5/DifficultyLabel").GetComponent<UILabel>().text);
        Assert.DoesNotContain("grid is null", Game.Log);
        Game.Click(A + "SaveGameView/List/List 5");
        Assert.True(Game.Until(() => !Active(A + "SaveGameView"), 2) && Active(A + "GameView"));
        // Slot 5 is written to CivGame5.txt in the data path, and its text must hold the turn and
        // gold lines in this order.
        Assert.Contains("turn=2\ngold=13\n", File.ReadAllText(Path.Combine(Game.dataPath, "CivGame5.txt")));
        Game.Click(GV + "Setting/Load");
        Assert.Equal("Charlie Leader", Game.Find(A + "LoadGameView/List/List 5/LeaderNameLabel").GetComponent<UILabel>().text);
        // The slot is tapped twice. The wait that follows needs the game running and a log line
        // naming slot 5 and turn 2.
        Game.Click(A + "LoadGameView/List/List 5");
        Game.Click(A + "LoadGameView/List/List 5");
        Assert.True(Game.Until(() => UCivGame.inGame && Game.Log.Contains("LoadGame: slot 5, turn 2")));
        Assert.True(Game.Until(() => Active(A + "GameView")));
        Assert.Equal(2, UCivGame.instance.GetCurrentTurn());
    }

    [Fact]
    public void K8_CityReportHasARowPerOwnCityFromTheCoreAndAPressHighlightsIt()
    {
        // The extra city line adds a second own city, so the report has two rows and rows[1] is
        // that city.
        Play("city=0,13,10,5,0\n");
        Game.Click(GV + "InfoBtn");
        Game.Click(GV + "Info/Grid/CityReport");
        Game.Frames(1);
        UICityReportItem[] rows = Rows<UICityReportItem>("CityReportView");
        Assert.Equal(2, rows.Length);
        UICityReportItem city = rows[1];
        // Row 1 reads name Charlie 2, empty build, size 5, then zero famous people, wonders and
        // buildings, and an empty focus.
        Assert.Equal("Charlie 1|Charlie 2||5|0|0|0|", Texts(rows[0].cityNameLabel, city.cityNameLabel, city.currentBuildLabel, city.citySizeNumLabel,
            city.famousPeopleNumLabel, city.wondersNumLabel, city.buildingsNumLabel, city.focusStringLabel));
        Assert.Equal("Build_9", city.mBuildIcon.spriteName);
        UICamera.Press(city.gameObject, true);
        Assert.Equal(UCivUIColor.ButtonBoardHighlight, city.backBoard.color);
        UICamera.Press(city.gameObject, false);
        Assert.Equal(UCivUIColor.ButtonBoardNormal, city.backBoard.color);
        // startShining(true) must turn on every highlight corner of the row's frame.
        city.startShining(true);
        Assert.True(city.frameCorner.highlightCorners.All(c => c.activeSelf));
        Return("CityReportView");
    }

    [Fact]
    public void K9_DiplomacyIsTheCoresAnswerWithARowPerCivSlotAndMinusOneForACivNotMet()
    {
        Play("unit=1,9,12,12,0,0\n");
        Game.Click(GV + "InfoBtn");
        Game.Click(GV + "Info/Grid/Diplomacy");
        UIDiplomacyItem[] rows = Rows<UIDiplomacyItem>("DiplomacyView");
        // Five rows appear, one per civ slot: only the first holds a met civ, index 5, and the
        // rest hold -1.
        Assert.Equal(new[] { 5, -1, -1, -1, -1 }, rows.Select(r => r.itemCivIndex));
        UIDiplomacyItem civ = rows[0];
        Assert.Equal("Foxtrot Leader|Foxtrot||Units: 2|Cities: 1|Citizens: 2|Ancient", Texts(civ.leaderName, civ.civName, civ.governmentLabel,
            civ.dominationLabel, civ.cultrualLabel, civ.economicLabel, civ.technologyLabel));
        Assert.Equal("Leader_5", civ.leaderPortrait.spriteName);
        UICamera.Press(civ.gameObject, true);
        Assert.Equal(UCivUIColor.ButtonBoardHighlight, civ.backBoard.color);
        UICamera.Press(civ.gameObject, false);
        Assert.Equal(UCivUIColor.ButtonBoardNormal, civ.backBoard.color);
        // An unmet row is itself inactive, yet its unknown-leader portrait is active, its name is
        // empty and its board stays white.
        Assert.True(!rows[1].gameObject.activeSelf && rows[1].unknownLeader.gameObject.activeSelf && rows[1].leaderName.text == "");
        Assert.Equal(Color.white, rows[1].backBoard.color);
        Return("DiplomacyView");
    }

    [Fact]
    public void K10_AchievementsShowTheCoresProgressAndTheMaskGoesOnReturn()
    {
        Play();
        Game.Click(GV + "Setting/Ach");
        // The achievements view hides the game view and shows the mask until Return removes it.
        Assert.True(Active(A + "InGameMask") && !Active(A + "GameView"));
        UIAchievementItem[] rows = Rows<UIAchievementItem>("AchievementsView");
        Assert.Equal("Founder 1/4|Scholar 2/12|Ruler 0/50|Astronaut 0/8", string.Join("|", rows.Select(r => r.nameLabel.text + " " + r.numberLabel.text)));
        Assert.Equal("Research 12 technologies", rows[1].descriptionLabel.text);
        // Scholar is at 2 of 12, so the slider sits near 0.1667, compared to four decimal places.
        Assert.Equal(2f / 12, rows[1].progressSlider.value, 4);
        // A row with progress shows its slider at alpha 1; Ruler at 0/50 hides it at alpha 0.
        Assert.True(rows[1].progressSlider.alpha == 1f && rows[2].progressSlider.alpha == 0f);
        Return("AchievementsView");
    }

    [Fact]
    public void K11_CivilopediaListsTheCoresEntriesFromTheMenuAndFromTheGame()
    {
        Game.Menu();
        Game.Frames(45);
        Game.Click(A + "MainMenuView/Buttons/Civilopedia");
        UICivilopediaItem[] rows = Rows<UICivilopediaItem>("CivilopediaView");
        // Entries 0, 24 and 54 are checked as the first tech, a civ and the last terrain of the
        // 55.
        Assert.Equal(55, rows.Length);
        Assert.Equal("Tech 1 Tech_1|Alpha Civ_0|Mountains Terrain_8", string.Join("|", new[] { rows[0], rows[24], rows[54] }.Select(r => r.nameLabel.text + " " + r.iconSprite.spriteName)));
        Assert.Equal("Civilopedia", rows[0].iconSprite.atlas.name);
        Game.Click(A + "Return");
        // Opened from the main menu, Return leads back to the main menu, not to a game view.
        Assert.True(Active(A + "MainMenuView") && !Active(A + "CivilopediaView"));
        Play();
        Game.Click(GV + "InfoBtn");
        Game.Click(GV + "Info/Grid/Civilopedia");
        Assert.True(Active(A + "CivilopediaView") && Active(A + "InGameMask"));
        Return("CivilopediaView");
    }

    [Fact]
    public void K12_TechTreeAndHowToWinOpenAndReturn()
    {
        Play();
        Game.Click(GV + "Tech/Tree");
        // The tech tree replaces the game view, but How To Win opens over it with the game view
        // still active.
        Assert.True(Active(A + "TechTreeView") && !Active(A + "GameView"));
        Return("TechTreeView");
        Game.Click(GV + "InfoBtn");
        Game.Click(GV + "Info/Grid/HowToWin");
        Assert.True(Active(A + "HowToWinView") && Active(A + "GameView"));
        Return("HowToWinView");
    }
}
