/*
 * Tests of the rules the jobs rest on: error messages for bad commands, path lookups of child
 * objects, part damage and the HUD health bar, flying effect movement, the sound effects switch
 * and saved unlocks.
 */
using UnityEngine;
using Xunit;

/// <summary>The rules and error paths the jobs rest on.</summary>
public class RulesTests : Play
{
    [Fact]
    public void ThePlayerSaysSoForUnknownCommandsPathsAndParts()
    {
        Run("jump", "click nowhere/button", "tap 1", "show nowhere");
        // Each bad command prints one line, in the order the commands ran; "\r" is stripped so the
        // comparison also holds with Windows line endings.
        Assert.Equal("unknown command: jump\nno such button showing: nowhere/button\nno such part: 1\nno such UI object: nowhere\n",
            Out.ToString().Replace("\r", ""));
    }

    [Fact]
    public void ChildLookupsMatchPathsByParentAndIncludeInactiveOnes()
    {
        var root = new GameObject("root");
        var a = new GameObject("a");
        a.transform.SetParent(root.transform);
        var other = new GameObject("b");
        other.transform.SetParent(root.transform);
        var b = new GameObject("b");
        b.transform.SetParent(a.transform);
        b.SetActive(false);
        // The sibling "b" directly under root does not match "a/b"; the match is the inactive "b"
        // under "a".
        Assert.Same(b, Nova.Util.GetObjectExactMatch(root, "a/b"));
        // A path equal to the root's own name returns the root itself.
        Assert.Same(root, Nova.Util.GetObjectExactMatch(root, "root"));
        Assert.Null(Nova.Util.GetObjectExactMatch(root, "c"));
        // With false the inactive child is skipped, so null comes back; with true it is found.
        Assert.Null(Nova.Util.GetDirectChildObject(a, "b", false));
        Assert.Same(b, Nova.Util.GetDirectChildObject(a, "b", true));
    }

    [Fact]
    public void APartBreaksOnceAtZeroAndTheHudGetsTheShareLeft()
    {
        StartGame();
        var ship = Object.FindObjectOfType<WarShip>();
        ship.TakeDamage(1, 2, Vector3.zero);
        // After one hit of 1, part "2" is still shown.
        Assert.True(ship.transform.Find("2").gameObject.activeSelf);
        ship.TakeDamage(1, 2, Vector3.zero);
        ship.TakeDamage(1, 2, Vector3.zero);
        // After the third hit the part's object is inactive.
        Assert.False(ship.transform.Find("2").gameObject.activeSelf);
        // Only one break effect exists after three hits, so breaking happens a single time.
        Assert.Single(Object.FindObjectsOfType<AutoDestroy>(), fx => fx.name == "fx_partbroken(Clone)");
        Run("frames 600");
        // After the frames pass, the bar width should be two thirds of 640; a precision of 0
        // compares the rounded values.
        Assert.Equal(640 * 2 / 3f, ((RectTransform)Host.FindUI(Hud + "top/info/hp").transform).sizeDelta.x, 0);
    }

    [Fact]
    public void AFlyingEffectStartsAtHitPlusDirAndReachesTheHitWhenItsDelayEnds()
    {
        int hits = 0;
        Object.Destroy(GameObject.Find("Splash"));
        var fx = FxManager.Get().SpawnFx(Resources.Load<GameObject>("Prefab/Fx/fx_damage_04"), DamageMode.Fly, Vector3.one, new Vector3(0, 60, 0));
        fx.onDelay = () => hits++;
        // The start point is the hit (1,1,1) plus the dir (0,60,0).
        Assert.Equal(new Vector3(1, 61, 1), fx.transform.position);
        Host.Frame(30);
        // After 30 frames y has dropped from 61 to 31, halfway to the hit.
        Assert.Equal(31, fx.transform.position.y, 0);
        Host.Frame(31);
        Assert.True(fx.transform.position == Vector3.one);
        Host.Frame(30);
        // The extra frames after arrival do not call onDelay again, so hits stays at 1.
        Assert.Equal(1, hits);
    }

    [Fact]
    public void SoundsPlayOnlyWithEffectsOnAndSavedUnlocksOverridePrices()
    {
        SoundManager.Instance.PlaySound(4, false);
        SoundManager.Instance.Settings.SfxOn = false;
        SoundManager.Instance.PlaySound(5, false);
        // Only the first sound is printed, because effects were switched off before the second
        // call.
        Assert.Equal("[sound] sfx_4\n", Out.ToString().Replace("\r", ""));
        Assert.Equal(new[] { true, false, false }, DataManager.Get().WarShipUnlock);
        ES3.Save("WarShipUnlock", new[] { false, true, true });
        Restart();
        // After a restart the saved array replaces the default unlocks.
        Assert.Equal(new[] { false, true, true }, DataManager.Get().WarShipUnlock);
    }
}
