/*
 * Tests city banners, unit combat and transport on the fixed two-civ save slot described below,
 * through Play, Tap, Until, U and Tile from F_UnitTests. Fight loads the slot, orders civ 0's
 * Swordsman 1 onto civ 1's Swordsman 1 and returns the combat display once it exists. The tests
 * then follow the combat display, promotions, unit removal and the game view's visibility.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static F_UnitTests;

public class K_CityBannerAndCombatTests
{
    // Civ 0: city 9,12 (production 18 of 20) held by 0 Swordsman (elite 1); 1 Swordsman at 9,13; 2 Settler(F) at 12,13
    // beside 3 Galley at 12,14, which carries 4 Worker (powerups 1); 5 Great_Scientist at 14,10.
    // Civ 1: city 10,12 held by 0 Swordsman; 1 Swordsman at 9,14.
    internal const string Slot = "civ=2\nturn=1\nplayers=2\nplayer0=2,0,0\nplayer1=5,0,0\nmap=40,24,7\ncity=0,9,12,3,0,18,0\ncity=1,10,12,2,0\n" +
        "unit=0,9,9,12,0,0,1,-1,0,1\nunit=0,9,9,13,0,0\nunit=0,0,12,13,0,1\nunit=0,26,12,14,0,0\nunit=0,3,12,14,0,0,1,3,1,0\nunit=0,40,14,10,0,0\n" +
        "unit=1,9,10,12,0,0\nunit=1,9,9,14,0,0\n";

    /// <summary>
    /// The game view root, which is hidden during city-combat picking and combat and shown again
    /// afterwards.
    /// </summary>
    static GameObject View
    {
        get { return UCivUIGameView.mInstance.gameObject; }
    }

    /// <summary>Orders Swordsman 1 onto civ 1's Swordsman 1 and waits for the combat display.</summary>
    internal static UCivCombatDisplay Fight(string slotExtra = "")
    {
        Play(Slot + slotExtra);
        // The first tap selects Swordsman 1, the next tap marks the enemy tile, and the last
        // confirms the attack.
        Tap(9, 13);
        Tap(9, 14);
        Tap(9, 14);
        UCivCombatDisplay display = null;
        // The assignment inside the lambda captures the display, and Unity's implicit bool
        // conversion makes Until wait until one exists.
        Assert.True(Until(() => display = (UCivCombatDisplay)Object.FindObjectOfType(typeof(UCivCombatDisplay))));
        return display;
    }

    [Fact]
    public void K13_EachCityBannerFollowsTheCoreAndItsCombatButtonAttacksFromTheCity()
    {
        Play(Slot);
        UCivGameUI ui = UCivGameUI.instance;
        UICityInfo banner = UCivCity.allCities[0].cityBanner;
        Assert.NotNull(UCivCity.allCities[1].cityBanner);
        // Production 18 of 20 shows as 0.9. One ended turn leaves the bar at 1/20.
        Assert.Equal(0.9f, banner.productionProgress.value, 3);
        UCivGame.instance.RequestEndTurn();
        Assert.True(Until(() => banner.productionProgress.value == 1f / 20));
        Assert.Equal(2f / 30, banner.foodProgress.GetComponent<UISprite>().fillAmount, 3);

        // The combat button selects the city's garrison, U(0, 0), and hides the game view. The
        // first tap on the enemy city shows an attack path and the second launches the attack.
        UICamera.Click(banner.cityCombatButton);
        Assert.Equal(UCivGameUI.PickTileMode.CityCombat, ui.pickMode);
        Assert.Same(U(0, 0), ui.selectedUnit);
        Assert.False(View.activeSelf);
        Tap(10, 12);
        Assert.Equal(UCivTileInteraction.EMovePathState.TailAttack, Tile(10, 12).movePathState);
        Tap(10, 12);
        Assert.True(Until(() => UCivCombatDisplay.mPendingCombat && ui.combatMode));
        Assert.Equal(UCivGameUI.PickTileMode.Normal, ui.pickMode);
        Assert.False(View.activeSelf);
        Assert.True(Until(() => U(0, 0).animController.animation.IsPlaying("Promotion")));
        Assert.True(View.activeSelf);
        Assert.Null(U(1, 0));
        // Taking the city removes civ 1's garrison and raises the attacker's elite from 1 to 2.
        Assert.Equal(2, U(0, 0).attributes.elite);
        Assert.True(Until(() => Tk.FindChild(U(0, 0).model, "SwordTrail(Clone)"), 60));
    }

    [Fact]
    public void K14_AUnitOrderedOntoAnEnemyFightsItThroughTheCombatDisplay()
    {
        // The extra slot line places a second enemy Swordsman at 12,12, which is used later for
        // the Settler.
        UCivCombatDisplay display = Fight("unit=1,9,12,12,0,0\n");
        UCivUnit sw = U(0, 1), foe = U(1, 1);
        UCivUnit[] units = display.GetComponentsInChildren<UCivUnit>();
        Assert.Equal("Civ0_Charlie_Unit1_Swordsman_M Civ1_Foxtrot_Unit1_Swordsman_M", string.Join(" ", units.Select(u => u.name)));
        Assert.True(units.All(u => u.isCombatUnit && u.combatInfo != null && u.model.activeSelf));
        Assert.Same(sw, U(0, 1));
        Assert.True(UCivGameUI.instance.combatMode && !View.activeSelf);
        Assert.True(Until(() => units[0].animController.animation.IsPlaying("Attack")));
        Assert.True(Until(() => units[1].animController.animation.IsPlaying("Death")));
        // Unity's null checks make this wait until both the combat display and the beaten foe have
        // been destroyed.
        Assert.True(Until(() => !display && !foe));
        Assert.Null(U(1, 1));
        // Winning this fight leaves Swordsman 1's elite at 1.
        Assert.Equal(1, sw.attributes.elite);
        Assert.True(Until(() => View.activeSelf && !UCivThreadUtil.GameThreadSuspended));

        // The Settler, with no attack, is shown no attack on civ 1's Swordsman 2 and does not enter its tile.
        UCivUnit st = U(0, 2), g = U(0, 3);
        Tap(12, 13);
        Game.Click("UI Root/Anchor/SelectMove");
        Tap(12, 12);
        Assert.NotEqual(UCivTileInteraction.EMovePathState.TailAttack, Tile(12, 12).movePathState);
        Tap(12, 12);
        // Until with a condition that is never true simply waits 90 frames, enough for a move to
        // happen if one had been ordered.
        Until(() => false, 90);
        Assert.Equal(13, st.pos.y);
        // It boards the Galley, which carries it along as it sails.
        Tap(12, 14);
        Tap(12, 14);
        Assert.True(Until(() => st.attributes.carry == 3));
        Tap(12, 14);
        Game.Click("UI Root/Anchor/Units/Unit/Next");
        Assert.Same(g, UCivGameUI.instance.selectedUnit);
        // With the Galley selected, a first tap marks 12,15 and a second sails there. The test
        // then checks the carried Settler's position, its carry value 3 and that it is parented to
        // the new tile.
        Tap(12, 15);
        Tap(12, 15);
        Assert.True(Until(() => g.pos.y == 15 && !UCivThreadUtil.GameThreadSuspended));
        Assert.Equal(new[] { 12, 15, 3 }, new[] { st.pos.x, st.pos.y, st.attributes.carry });
        Assert.Same(Tile(12, 15).transform, st.transform.parent);
    }
}
