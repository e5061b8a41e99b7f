/*
 * Checks the load-game list: ten slots showing save details, centring a slot by drag or pad keys,
 * and loading from the menu or from inside a game. OpenFromMenu waits past the menu's listener
 * delay before clicking Load. Label and Shines read one slot's label text and whether its Shine
 * child is active. Key holds a key for two frames and releases it for two, so each press is seen
 * once. Loading inside a game needs two taps and a confirm, then reloads the scene to load the
 * pending slot.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class C_LoadGameViewTests
{
    const string View = "UI Root/Anchor/LoadGameView";

    static void OpenFromMenu()
    {
        Game.Menu();
        // 60 frames passes the menu's 0.7 s listener delay, as B_MainMenuTests.Ready does with 45.
        Game.Frames(60);
        Game.Click("UI Root/Anchor/MainMenuView/Buttons/L1/Load");
        Assert.True(UCivUILoadGameView.mInstance.gameObject.activeSelf);
    }

    static string Label(int slot, string name)
    {
        // Slots are children named "List N" under View/List, with their named labels inside.
        return Game.Find(View + "/List/List " + slot + "/" + name).GetComponent<UILabel>().text;
    }

    static bool Shines(int slot)
    {
        return Game.Find(View + "/List/List " + slot).transform.Find("Shine").gameObject.activeSelf;
    }

    static void Key(KeyCode k)
    {
        EngineHost.SetKey(k, true);
        Game.Frames(2);
        EngineHost.SetKey(k, false);
        Game.Frames(2);
    }

    [Fact]
    public void C1_TenSlotsShowTheSaveDataAndEmptySlotsByNumber()
    {
        OpenFromMenu();
        // Slot 3 holds a save; empty slot 0 shows its number in the difficulty label and an empty
        // leader name.
        Assert.Equal(10, Game.Find(View + "/List").transform.childCount);
        Assert.DoesNotContain("grid is null", Game.Log);
        Assert.Equal("Charlie Leader", Label(3, "LeaderNameLabel"));
        Assert.Equal("Easy", Label(3, "DifficultyLabel"));
        Assert.Equal("2025-01-01 10:00", Label(3, "SaveTimeLabel"));
        Assert.Equal("Ancient", Label(3, "AgeLabel"));
        Assert.Equal("Normal", Label(3, "GameModeLabel"));
        Assert.Equal("Leader_2", Game.Find(View + "/List/List 3/Icon").GetComponent<UISprite>().spriteName);
        Assert.Equal("Slot 0", Label(0, "DifficultyLabel"));
        Assert.Equal("", Label(0, "LeaderNameLabel"));
    }

    [Fact]
    public void C2_DragOrKeysCentreASlotWhichShinesAndShowsItsLeader()
    {
        OpenFromMenu();
        GameObject item = Game.Find(View + "/List/List 1");
        // Dragging slot 1 up by 800 centres slot 3, which shines while slot 0 does not.
        UICamera.Press(item, true);
        UICamera.Drag(item, new Vector2(0, 800));
        UICamera.Press(item, false);
        Assert.True(Game.Until(() => Shines(3)));
        Assert.False(Shines(0));
        Transform above = item.transform.parent.Find("List 2");
        // The slot next to the centred one sits at 250 / 1.2 ≈ 208.333 and is faded to alpha 0.3.
        Assert.Equal(250f / 1.2f, above.localPosition.y, 3);
        Assert.Equal(0.3f, above.GetComponent<UIPanel>().alpha, 4);
        Assert.Contains("Advisors/" + (UCivAdvisor)(2 + 4), Game.Log);
        // JoystickButton9 moves the centre one slot down the list (3 to 4) and JoystickButton8 one
        // slot up, so two presses go from 4 to 2.
        Key(KeyCode.JoystickButton9);
        Assert.True(Game.Until(() => Shines(4)));
        Key(KeyCode.JoystickButton8);
        Key(KeyCode.JoystickButton8);
        Assert.True(Game.Until(() => Shines(2)));
        Assert.False(Shines(3));
    }

    [Fact]
    public void C3_LoadFromMenuAtOnceAndInGameThroughConfirmAndReload()
    {
        OpenFromMenu();
        // An empty slot does nothing, while a filled one loads at once from the menu.
        Game.Click(View + "/List/List 0");
        Assert.True(UCivUILoadGameView.mInstance.gameObject.activeSelf);
        Game.Click(View + "/List/List 3");
        Assert.True(Game.Until(() => UCivGame.inGame && UCivUIGameView.mInstance.gameObject.activeSelf));
        Assert.Equal(1, UCivGame.instance.GetCurrentTurn());

        // A second save at turn 7 in slot 5 lets the test tell the reloaded game from the current
        // one at turn 1.
        File.WriteAllText(Path.Combine(Game.dataPath, "CivGame5.txt"), Game.Slot.Replace("turn=1", "turn=7"));
        Game.Click("UI Root/Anchor/GameView/Setting/Load");
        // In a game the first tap only asks for a second tap; the second, made with a pad
        // connected, opens the confirm dialog.
        Game.Click(View + "/List/List 5");
        Assert.Contains("Tap again to confirm", Game.Find(View + "/Tip").GetComponent<UILabel>().text);
        Assert.Equal(1, UCivGame.instance.GetCurrentTurn());
        EngineHost.joystickNames = new[] { "Pad" };
        Game.Click(View + "/List/List 5");
        EngineHost.joystickNames = new string[0];
        Assert.Equal("Do you want to abandon current progress and load a game?", Game.Find("UI Root/Anchor/Top/Confirm/Label").GetComponent<UILabel>().text);
        // Confirming stores slot 5 as pending and reloads; the new game is at turn 7 and the
        // pending slot is reset to -1.
        Game.Click("UI Root/Anchor/Top/Confirm/Ok");
        Assert.Equal(5, UCivGame.persistentData.pendingLoadSlot);
        Assert.True(Game.Until(() => UCivGame.inGame && UCivUIGameView.mInstance && UCivUIGameView.mInstance.gameObject.activeSelf));
        Assert.Equal(7, UCivGame.instance.GetCurrentTurn());
        Assert.Equal(-1, UCivGame.persistentData.pendingLoadSlot);
    }

    [Fact]
    public void C4_ReturnGoesBackToTheViewItCameFrom()
    {
        OpenFromMenu();
        // From the menu, Return leads back to the main menu.
        Game.Click("UI Root/Anchor/Return");
        Game.Find("UI Root/Anchor/MainMenuView");
        Game.Play();
        // From a game, Load hides the game view; Return shows it again and destroys the load view,
        // so its instance reads as false.
        Game.Click("UI Root/Anchor/GameView/Setting/Load");
        Assert.False(UCivUIGameView.mInstance.gameObject.activeSelf);
        Game.Click("UI Root/Anchor/Return");
        Assert.True(UCivUIGameView.mInstance.gameObject.activeSelf);
        Assert.False(UCivUILoadGameView.mInstance);
    }
}
