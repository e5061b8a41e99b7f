/*
 * Checks the loading screen shown while the game boots and reloads. The first test holds back the
 * downloads and checks that the logo panel's clip offset grows with frames, then follows progress
 * once the game ends. The second test ends a running game and checks that the loading control
 * survives the reload as a single root object laid out for the iPad screen mode.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class D_LoadingTests
{
    /// <summary>
    /// The tests keep this transform across a reload and then check that it still exists.
    /// </summary>
    static Transform LoadingView()
    {
        return Game.Find("LoadingControl/View").transform;
    }

    [Fact]
    public void D1_LogoRevealsOverLoadingTimeAndFollowsProgress()
    {
        // A first launch whose downloads get no answer: past the check (the test's own pass, as Game.PassCheck makes it), the loading view waits.
        typeof(UCivGame).GetField("bDownloadDelayFinished", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        Game.Boot();
        // Stopping the network coroutines means the downloads never answer, so the loading view
        // stays in its waiting state.
        UCivGame.instance.network.StopAllCoroutines();
        UCivGame.persistentData.mEnterpriseAuthenticated = true;
        UIPanel logo = LoadingView().Find("SoftLogo").GetComponent<UIPanel>();
        Game.Frames(59);
        Assert.Equal(390f, logo.clipOffset.x, 0.01f);
        Game.Frames(100);
        // After 159 frames in all the offset reaches 780, the width that the progress check below
        // scales by 0.3.
        Assert.Equal(780f, logo.clipOffset.x, 0.01f);
        Game.PassCheck();
        UCivGame.instance.OnEndGame();
        Game.Frames(1);
        Assert.Equal(0.3f * 780, logo.clipOffset.x, 0.01f);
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
        // The new game is showing a view by now, so the view's parent is inactive while the view
        // itself still exists.
        Assert.False(view.parent.gameObject.activeSelf);
        Assert.Single(EngineHost.RootObjects().FindAll(go => go.name == "LoadingControl"));
    }
}
