/*
 * Checks that animation events on unit models spawn their effects as children of the model: a
 * promoted swordsman's trail, a thrown javelin's arc and hit, and an ICBM rocket's rise and
 * explosion. Each test drives a game through the shared helpers. It then polls the model's direct
 * children by name prefix to see when each effect appeared and when it went away. Promote is the
 * common setup for the trail tests and returns both the model and its event helper.
 */
using UnityEngine;
using Xunit;
using static F_UnitTests;

public class G_AnimEventTests
{
    /// <summary>
    /// Counts only direct children whose names start with prefix; grandchildren are not visited, so
    /// every count also checks that the effect was parented straight to the model.
    /// </summary>
    static int Count(GameObject root, string prefix)
    {
        int n = 0;
        foreach (Transform t in root.transform)
            if (t.name.StartsWith(prefix)) n++;
        return n;
    }

    /// <summary>The core promotes the visible swordsman next to civ 1's city; its clip fires event 1 (SwordTrail) at 0.5 s.</summary>
    static GameObject Promote(out TkAnimEventHelper helper)
    {
        Play();
        UCivUnit sw = U(0, 6);
        // The helper is read before the animation starts so callers can check that the spawned
        // action points back at this same component.
        helper = sw.model.GetComponent<TkAnimEventHelper>();
        sw.PlaySpecialAnimation((int)UCivUnitAnimation.uaPROMOTED, 1);
        // Kept in a local so the polling lambda keeps checking this model object.
        GameObject m = sw.model;
        Assert.True(Until(() => Count(m, "SwordTrail(Clone)") > 0, 60));
        return m;
    }

    [Fact]
    public void G1_AnimationEventSpawnsItsActionUnderTheModel()
    {
        TkAnimEventHelper helper;
        GameObject m = Promote(out helper);
        TkAnimEventAction a = m.GetComponentInChildren<TkAnimEventAction_TrailRenderer>();
        Assert.Same(helper, a.eventHelper);
        Assert.Same(helper.events[1], a.animEvent);
        Assert.Same(m.transform, a.transform.parent);

        // Index 2 is fired by hand, then index 1 again with preview on; the single clone counted
        // below shows that neither call added a second trail.
        helper.OnTkAnimEvent(2);
        helper.previewInTkAnimEventWindow = true;
        helper.OnTkAnimEvent(1);
        // The condition is never true and the result is dropped, so this call only lets frames
        // pass before the count.
        Until(() => false, 2);
        Assert.Equal(1, Count(m, "SwordTrail(Clone)"));
    }

    [Fact]
    public void G2_ProjectileArcsToTheTargetHitsOnceAndRequestsDamage()
    {
        UCivCombatDisplay display = K_CityBannerAndCombatTests.Fight();
        UCivUnit u = display.GetComponentsInChildren<UCivUnit>()[0];
        GameObject m = u.model;
        Transform javelin = null;
        // The assignment inside the lambda keeps the last lookup, so javelin holds the projectile
        // once polling succeeds.
        Assert.True(Until(() => javelin = m.transform.Find("Javelin(Clone)_Swordsman_Base(Clone)/Projectile"), 200));
        float start = javelin.position.y, top = 0;
        // Tracks the highest y while the projectile exists; a destroyed Unity object compares
        // false, which ends the poll. Example: a start of 1.0 needs a peak above 1.2.
        Assert.True(Until(() => { if (!javelin) return true; top = Mathf.Max(top, javelin.position.y); return false; }, 60));
        Assert.True(top > start + 0.2f);
        // By the time the projectile is gone the damage request must already be cleared, and
        // exactly one Hit clone must exist.
        Assert.False(u.combatInfo.requestCauseDamage);
        Assert.Equal(1, Count(m, "Hit(Clone)"));
        Vector3 hit = m.transform.Find("Hit(Clone)").position - u.attackTargetPosition;
        // Only the x/z distance is compared, so the hit's height is not checked here.
        Assert.True(new Vector2(hit.x, hit.z).magnitude < 0.6f, hit.ToString());
        Assert.True(Until(() => !display));
        // Exactly one damage line for side 0 rules out a second damage request.
        Assert.Single(Game.Log.Split('\n'), l => l.StartsWith("Combat damage by side 0: killed"));
    }

    [Fact]
    public void G3_RocketRisesFromUndergroundArcsAndExplodesOnce()
    {
        Play();
        UCivUnit icbm = U(0, 3);
        Tap(9, 12);
        Tap(9, 15);
        Tap(9, 15);
        GameObject rocket = null;
        Assert.True(Until(() => icbm.model && (rocket = Tk.FindChild(icbm.model, "ICBM_Rocket(Clone)"))));
        GameObject silo = icbm.model;
        // Shortens the delay on the rocket action found above the rocket's parent, so the wait
        // after impact stays brief.
        rocket.transform.parent.GetComponentInParent<TkAnimEventAction_Rocket>().hitTargetDestroyDelay = 0.5f;
        float low = 99, top = -99;
        // low starts at 99 and top at -99, so the first sample replaces both; the poll ends once
        // the rocket is destroyed.
        Assert.True(Until(() => { if (!rocket) return true; low = Mathf.Min(low, rocket.transform.position.y); top = Mathf.Max(top, rocket.transform.position.y); return false; }));
        // A low below -4.9 shows the rocket began underground, and a top above 13.5 shows it arced
        // high.
        Assert.True(low < -4.9f && top > 13.5f);
        Assert.Equal(1, Count(silo, "Explosion(Clone)"));
        Vector3 boom = silo.transform.Find("Explosion(Clone)").position, target = icbm.attackTargetPosition;
        Assert.True(new Vector2(boom.x - target.x, boom.z - target.z).magnitude < 0.5f && Mathf.Abs(boom.y) < 1.5f);
        Assert.True(Until(() => Count(silo, "Explosion(Clone)") == 0, 240));
        // isFiringICBM is static, so waiting for it to clear keeps this launch out of later tests.
        Assert.True(Until(() => !UCivUnit.isFiringICBM));
    }

    [Fact]
    public void G4_TrailSpansTheWeaponPointsAndExpires()
    {
        TkAnimEventHelper helper;
        GameObject m = Promote(out helper);
        TkTrailRenderer tr = m.GetComponentInChildren<TkTrailRenderer>();
        Assert.Same(Tk.FindChild(m, "TrailStart"), tr.startPoint);
        Assert.Same(Tk.FindChild(m, "TrailEnd"), tr.endPoint);
        Until(() => false, 1);
        Vector3 a = tr.startPoint.transform.position, b = tr.endPoint.transform.position;
        // The trail object must sit at the midpoint of the two weapon points, within 1e-4.
        Assert.True((tr.transform.position - (a + b) / 2).magnitude < 1e-4f);
        Assert.Equal(Vector3.Distance(a, b), tr.GetComponent<TrailRenderer>().startWidth, 4);
        Until(() => false, 50);
        // Still alive after the long wait, then gone within the next budget; this bounds when it
        // expires.
        Assert.True(tr);
        Assert.True(Until(() => !tr, 15));
    }
}
