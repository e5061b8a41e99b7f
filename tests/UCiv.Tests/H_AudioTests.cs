/*
 * Tests the audio system bus by bus. Sounds are played by resource path under Audio/Source, and
 * each bus's playbackInstances list is read back to check which bus took a sound and its clip,
 * volume, pitch, pan, fade and limits. Timing runs on Game.Frames, and Seconds converts seconds to
 * whole frames at 60 per second. Most tests start from the main menu. The last one drives the
 * game's own PlaySound and StopSound to check the music chosen by era and the effect of stopping a
 * sound.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class H_AudioTests
{
    static TkAudioBus Bus(string name)
    {
        return TkAudioSystem.FindBus(name);
    }

    /// <summary>
    /// Adds the Audio/Source/ prefix so callers pass short paths such as UI/ButtonSelect; several
    /// assertions depend on a null result when nothing plays.
    /// </summary>
    static TkAudioSource_PlaybackInstance Play(string name)
    {
        return TkAudioSystem.PlayResource("Audio/Source/" + name);
    }

    /// <summary>The sound the bus took last, e.g. one the core asked for.</summary>
    static TkAudioSource_PlaybackInstance Last(string bus)
    {
        // Returns null for an empty bus instead of throwing, and takes the list's last entry as
        // the sound the bus took last.
        List<TkAudioSource_PlaybackInstance> l = Bus(bus).playbackInstances;
        return l.Count > 0 ? l[l.Count - 1] : null;
    }

    static string Clip(TkAudioSource_PlaybackInstance p)
    {
        return p.audioSource.clip.name;
    }

    static void Seconds(float s)
    {
        // Rounds up, so 0.25 s gives 15 frames and 0.1 s gives 6; a fractional frame is never
        // dropped.
        Game.Frames(Mathf.CeilToInt(s * 60));
    }

    [Fact]
    public void H1_SoundResourcePlaysOnItsBusFromItsTemplateAfterItsDelayAndEnds()
    {
        Game.Menu();
        TkAudioSource_PlaybackInstance p = Play("UI/End_Turn_Notif");
        Assert.Same(Bus("SFX"), p.bus);
        Assert.Contains(p, Bus("SFX").playbackInstances);
        // The instance is parented under the system's PlaybackInstanceGroup, not under whoever
        // asked for the sound.
        Assert.Same(TkAudioSystem.instance.PlaybackInstanceGroup.transform, p.transform.parent);
        Assert.Equal("End_Turn_Notif", Clip(p));
        Assert.False(p.audioSource.loop);
        // After 15 frames the source time is still zero, so playback is still held by its delay;
        // 12 frames later it must be running.
        Seconds(0.25f);
        Assert.Equal(0f, p.audioSource.time);
        Seconds(0.2f);
        Assert.True(p.audioSource.isPlaying && p.audioSource.time > 0f);
        Seconds(1f);
        // A destroyed instance compares false, and the SFX bus list must be empty along with it.
        Assert.False(p);
        Assert.Empty(Bus("SFX").playbackInstances);
        TkAudioSource_PlaybackInstance loop = Play("Ambient/Nature");
        Assert.Same(Bus("AMBIENT"), loop.bus);
        Seconds(4f);
        Assert.True(loop && loop.audioSource.loop && loop.audioSource.isPlaying);
        // The looping ambient sound settles at volume 0.6, not 1.
        Assert.Equal(0.6f, loop.audioSource.volume, 3);
    }

    [Fact]
    public void H1_RandomClipsAvoidRepeatsAndVaryThrottledUnsolvedOrMissingSoundsGiveNothing()
    {
        Game.Menu();
        HashSet<string> heard = new HashSet<string>();
        string prev = null;
        bool varied = false;
        // Twelve plays of a random sound: each clip must differ from the one before, and exactly
        // three distinct clips must be heard over the run.
        for (int i = 0; i < 12; i++)
        {
            TkAudioSource_PlaybackInstance p = Play("UI/UnitBornMilitary_Rnd");
            Assert.NotEqual(prev, Clip(p));
            prev = Clip(p);
            heard.Add(prev);
            AudioSource a = p.audioSource;
            Assert.InRange(a.volume, 0.85f, 1.15f);
            Assert.InRange(a.pitch, 0.9f, 1.1f);
            Assert.InRange(a.pan, -0.3f, 0.3f);
            // varied becomes true only when one play moved all three of volume, pitch and pan away
            // from their neutral values.
            varied |= a.volume != 1f && a.pitch != 1f && a.pan != 0f;
            // One frame between plays keeps the plays from sharing a frame.
            Game.Frames(1);
        }
        Assert.Equal(3, heard.Count);
        Assert.True(varied);
        Assert.NotNull(Play("UI/ButtonSelect"));
        // ButtonSelect is throttled: an immediate repeat returns null, it is still null after 6
        // more frames, and it plays again after 12 frames in total.
        Assert.Null(Play("UI/ButtonSelect"));
        Seconds(0.1f);
        Assert.Null(Play("UI/ButtonSelect"));
        Seconds(0.1f);
        Assert.NotNull(Play("UI/ButtonSelect"));
        // A switch sound whose switch is unsolved plays nothing and logs the switch's name.
        Assert.Null(Play("Unit/Footstep"));
        Assert.Contains("TkAudioSwitch is not solved [Footstep]", Game.Log);
        Assert.Null(Play("UI/NoSuchSound"));
        // A null object only produces a log line; the clip still plays.
        TkAudioSource_PlaybackInstance direct = TkAudioSystem.PlayResource(null, "Audio/Source/UI/Advance_confirm");
        Assert.Contains("PlayResource obj is null", Game.Log);
        Assert.Equal("Advance_confirm", Clip(direct));
    }

    [Fact]
    public void H2_StopBusFadesItsSoundsOutStopAllWithoutFadeCutsAtOnce()
    {
        Game.Menu();
        TkAudioSource_PlaybackInstance music = Play("BGM/TitleMusic");
        TkAudioSource_PlaybackInstance amb = Play("Ambient/Nature");
        Game.Frames(1);
        TkAudioSystem.StopBus("BGM");
        // After 45 frames of fading, the BGM instance is stopping but still audible at a reduced
        // volume, while the ambient sound on its own bus is untouched.
        Seconds(0.75f);
        Assert.True(music && music.isStopping && music.audioSource.isPlaying);
        Assert.InRange(music.audioSource.volume, 0.05f, 0.75f);
        Assert.False(amb.isStopping);
        Assert.Equal(0.6f, amb.audioSource.volume, 3);
        Seconds(0.8f);
        Assert.False(music);
        // Without a fade the source stops in the same frame, and the instance is destroyed one
        // frame later.
        TkAudioSystem.StopAll(false);
        Assert.False(amb.audioSource.isPlaying);
        Game.Frames(1);
        Assert.False(amb);
    }

    [Fact]
    public void H3_MutedBusKeepsPlayingSilentlyAndComesBack()
    {
        Game.Menu();
        TkAudioSource_PlaybackInstance music = Play("BGM/TitleMusic");
        TkAudioSource_PlaybackInstance click = Play("UI/Advance_confirm");
        Game.Frames(1);
        // Muting zeroes the volume of the BGM sources without stopping them; other buses keep full
        // volume, and unmuting restores the music's 0.8.
        TkAudioSystem.MuteBus("BGM", true);
        Game.Frames(1);
        Assert.Equal(0f, music.audioSource.volume);
        Assert.True(music.audioSource.isPlaying && !music.isStopping);
        Assert.Equal(1f, click.audioSource.volume);
        TkAudioSystem.MuteBus("BGM", false);
        Game.Frames(1);
        Assert.Equal(0.8f, music.audioSource.volume, 3);
    }

    [Fact]
    public void H4_BusLimitsDiscardNewStopOldestOrStopLatest()
    {
        Game.Menu();
        // VFX holds two instances, so a third Explodes is discarded and Play returns null.
        Assert.NotNull(Play("Unit/ICBM/Explodes"));
        Assert.NotNull(Play("Unit/ICBM/Explodes"));
        Assert.Null(Play("Unit/ICBM/Explodes"));
        Assert.Equal(2, Bus("VFX").playbackInstances.Count);

        // On BGM each new play marks the previous instance as stopping, so the oldest gives way.
        TkAudioSource_PlaybackInstance m1 = Play("BGM/TitleMusic");
        TkAudioSource_PlaybackInstance m2 = Play("BGM/TitleMusic");
        Assert.True(m1.isStopping && !m2.isStopping);
        TkAudioSource_PlaybackInstance m3 = Play("BGM/TitleMusic");
        Assert.True(m2.isStopping && !m3.isStopping);

        List<TkAudioSource_PlaybackInstance> s = new List<TkAudioSource_PlaybackInstance>();
        // Nine clicks on SFX: only s[7], the newest existing instance, is stopped when s[8]
        // arrives; s[0] keeps playing.
        for (int i = 0; i < 9; i++)
        {
            s.Add(Play("UI/Advance_confirm"));
        }
        Assert.True(s[7].isStopping);
        Assert.DoesNotContain(s, p => p != s[7] && p.isStopping);
        // 24 frames later the stopped click has been destroyed.
        Seconds(0.4f);
        Assert.False(s[7]);
        Assert.True(s[8] && s[0]);
    }

    [Fact]
    public void H5_PlayingVfxDucksTheNextBusOnlyWhileItPlays()
    {
        Game.Menu();
        TkAudioSource_PlaybackInstance music = Play("BGM/TitleMusic");
        TkAudioSource_PlaybackInstance click = Play("UI/End_Turn_Confirm");
        Game.Frames(1);
        Assert.Equal(0.8f, music.audioSource.volume, 3);
        TkAudioSource_PlaybackInstance boom = Play("Unit/ICBM/Explodes");
        Seconds(0.3f);
        // While the explosion plays on VFX, the music on the next bus ducks to 0.8 × 0.3 = 0.24,
        // and SFX and the explosion stay at 1.
        Assert.Equal(0.8f * 0.3f, music.audioSource.volume, 3);
        Assert.Equal(1f, click.audioSource.volume);
        Assert.Equal(1f, boom.audioSource.volume);
        Seconds(3f);
        Assert.False(boom);
        // Once the explosion has ended the music is still climbing back; half a second later it is
        // at 0.8 again.
        Assert.InRange(music.audioSource.volume, 0.25f, 0.79f);
        Seconds(0.5f);
        Assert.Equal(0.8f, music.audioSource.volume, 3);
    }

    [Fact]
    public void H6_IcbmRocketLoopPlaysOnTheRocketAndFadesOutWhenItIsDestroyed()
    {
        // Boots with a slot 3 save that carries an extra unit line, then loads that slot through
        // the menu event.
        Game.Boot(dir => File.WriteAllText(Path.Combine(dir, "CivGame3.txt"), Game.Slot + "unit=0,39,12,12,0,0\n"));
        Game.PassCheck();
        UCivGameUI.instance.SendMainMenuEvent(UCivUIEvent.MainMenuEvent.LoadGame, 3);
        Assert.True(Game.Until(() => UCivGame.inGame && UCivUIGameView.mInstance && UCivUIGameView.mInstance.gameObject.activeSelf));
        UCivUnit icbm = UCivUnit.allUnits[0, 2];
        // The unit at index [0, 2] must be the ICBM from that save.
        Assert.Equal(UCivUnitType.Icbm, icbm.type);
        UCivGameUI.instance.SelectUnit(icbm);
        UCivGameUI.instance.MoveUnit(UCivTileInteraction.GetTile(20, 14));
        GameObject rocket = null;
        Assert.True(Game.Until(() => rocket = Tk.FindChild(icbm.model, "ICBM_Rocket(Clone)")));
        // One frame lets the rocket's loop register on VFX before the newest instance is read.
        Game.Frames(1);
        TkAudioSource_PlaybackInstance loop = Last("VFX");
        Assert.Equal("ICBM_Run_Loop", Clip(loop));
        // The loop's source is parented to the rocket, so the sound travels with it.
        Assert.Same(rocket.transform, loop.src.transform.parent);
        Assert.True(loop.audioSource.loop && !loop.isStopping);
        Assert.True(Game.Until(() => !rocket));
        Game.Frames(1);
        // When the rocket is destroyed the loop begins to fade instead of cutting off, and the
        // explosion becomes the newest VFX sound; 36 frames later the loop is gone.
        Assert.True(loop && loop.isStopping);
        Assert.Equal("ICBM_Explodes", Clip(Last("VFX")));
        Seconds(0.6f);
        Assert.False(loop);
        UCivUnit.isFiringICBM = false; // the launch's 10 s tail is F12's; leave no launch to later tests
    }

    [Fact]
    public void A9_CoreMusicFollowsTheEraAdvisorVoiceTheLeaderAndStopSoundSparesAmbient()
    {
        Game.Menu();
        // The title music is already the newest BGM instance once the menu shows.
        Assert.Equal("TitleMusic", Clip(Last("BGM")));
        Seconds(1f);
        Game.Click("UI Root/Anchor/MainMenuView/Buttons/L1/Load");
        Game.Click("UI Root/Anchor/LoadGameView/List/List 3");
        Assert.True(Game.Until(() => UCivGame.inGame && UCivUIGameView.mInstance && UCivUIGameView.mInstance.gameObject.activeSelf));
        Game.Frames(2);
        TkAudioSource_PlaybackInstance ancient = Last("BGM");
        Assert.Equal("GameMusic_Ancient", Clip(ancient));
        // Every other BGM instance must already be stopping, so only the ancient-era track goes on
        // playing.
        Assert.True(Bus("BGM").playbackInstances.TrueForAll(p => p == ancient || p.isStopping));
        // Moving player 0 to Medieval and asking for BGM/GameMusic again picks that era's clip and
        // sets the ancient track stopping.
        UCivGame.SetEra(0, (int)UCivEraType.Medieval);
        UCivGame.PlaySound("BGM/GameMusic");
        Assert.Equal("GameMusic_Medieval", Clip(Last("BGM")));
        Assert.True(ancient.isStopping);
        UCivGame.PlaySound("Voice/Advisor");
        Assert.Equal("Advisor_Char", Clip(Last("VFX")));
        UCivGame.PlaySound("UI/End_Turn_Confirm");
        UCivGame.StopSound("UI/End_Turn_Confirm");
        // Stopping one sound sets the newest instances on BGM, VFX and SFX stopping but leaves
        // AMBIENT playing.
        Assert.True(Last("BGM").isStopping && Last("VFX").isStopping && Last("SFX").isStopping);
        Assert.False(Last("AMBIENT").isStopping);
    }
}
