using UnityEngine;
using Xunit;

public class A_GameLifecycleTests
{
    [Fact]
    public void A4_SetUpCallbacksSetTeamsAndAnEraChangeReachesOnlyThatCiv()
    {
        Game.Play();
        Assert.Equal(3, UCivGame.playerCount);
        Assert.Equal((UCivType)5, UCivGame.teamMap[1]);
        UCivUnit mine = UCivUnit.allUnits[0, 1];
        UCivUnit theirs = UCivUnit.allUnits[1, 0];
        GameObject theirModel = theirs.model;
        UCivGame.SetEra(0, (int)UCivEraType.Medieval);
        Assert.Equal("Swordsman_Medieval(Clone)", mine.model.name);
        Assert.Equal("City0_Medieval(Clone)", UCivCity.allCities[0].model.name);
        Assert.Same(theirModel, theirs.model);
        GameObject myModel = mine.model;
        UCivGame.SetEra(0, (int)UCivEraType.Medieval);
        Assert.Same(myModel, mine.model);
        Assert.Throws<System.IndexOutOfRangeException>(() => UCivGame.SetEra((int)UCivType.COUNT, 0));
        Assert.Contains("[ChangeEra] Invalid civ: " + (int)UCivType.COUNT, Game.Log);
    }
}
