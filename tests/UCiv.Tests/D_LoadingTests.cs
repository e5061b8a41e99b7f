using UnityEngine;
using Xunit;

public class D_LoadingTests
{
    static Transform LoadingView()
    {
        return Game.Find("LoadingControl/View").transform;
    }

    [Fact]
    public void D1_LogoRevealsOverLoadingTimeAndFollowsProgress()
    {
        Game.Boot();
        UIPanel logo = LoadingView().Find("SoftLogo").GetComponent<UIPanel>();
        Game.Frames(59);
        Assert.Equal(390f, logo.clipOffset.x, 0.01f);
        Game.Frames(100);
        Assert.Equal(780f, logo.clipOffset.x, 0.01f);
        UCivGameUI.SetLoadingProgress(0.25f);
        Assert.Equal(195f, logo.clipOffset.x);
    }

    [Fact]
    public void D2_LoadingControlSurvivesTheReloadLaidOutForTheScreenMode()
    {
        Game.Play();
        UCivGame old = UCivGame.instance;
        old.OnEndGame();
        Transform view = LoadingView();
        Assert.Equal(UI.Mode.iPad, UCivGameUI.screenMode);
        Assert.Equal(Vector3.one, view.localScale);
        Assert.True(Game.Until(() => UCivGame.instance != old && UCivUIBaseView.visibleViews.Count > 0));
        Assert.True(view);
        Assert.False(view.parent.gameObject.activeSelf);
        Assert.Single(EngineHost.RootObjects().FindAll(go => go.name == "LoadingControl"));
    }
}
