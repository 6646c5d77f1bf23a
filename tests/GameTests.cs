/*
 * Plays the game the way a player would, through Run commands (frames, clicks on UI paths, taps,
 * holds and drags on ship parts or on screen). It then checks scenes, UI text and visibility,
 * counts of played sounds, values saved through ES3, and the static Game and Data state. Most
 * tests start from the game scene through StartGame and share path prefixes such as Hud and Bar.
 * Restart is used to check what survives a fresh start of the program. Frame counts matter,
 * because cooldowns, delayed hits, tweens and the loading bar only advance with frames.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The game's jobs, driven through the player's commands and scenes.</summary>
public class GameTests : Play
{
    static Transform Camera => UnityEngine.Camera.main.transform;
    /// <summary>
    /// The width of the hp bar stands for the ship's health. It is 640 at full health, so any
    /// smaller width means damage was taken.
    /// </summary>
    static float HpBar => ((RectTransform)Host.FindUI(Hud + "top/info/hp").transform).sizeDelta.x;

    [Fact]
    public void SplashOpensTheMainSceneAfterOneSecondWithTheStartPanel()
    {
        // At 55 frames the splash scene is still active. By 65 frames, build index 1 is loaded and
        // its UI starts with the splash panel and its start button.
        Run("frames 55");
        Assert.Equal("splash", SceneManager.GetActiveScene().name);
        Run("frames 10");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.StartsWith("prefab_ui_splashpanel\n  startbtn", Host.DescribeUI());
    }

    [Fact]
    public void PlayLoadsTheGameSceneWithTheChosenShipAndAFullHud()
    {
        // Saving Planet 1 before starting selects the Cruiser, which the test expects to have four
        // child parts.
        ES3.Save("Planet", 1);
        Run("frames 70", "click prefab_ui_splashpanel/startbtn");
        Assert.True(Showing("prefab_ui_loadingpanel"));
        Assert.False(Showing("prefab_ui_splashpanel"));
        Assert.Equal("scene_game", SceneManager.GetActiveScene().name);
        Run("frames 1");
        Assert.Equal("Cruiser", Text(Hud + "top/info/name"));
        Assert.Equal("0", Text(Hud + "top/freecoinbtn/value"));
        Assert.Equal(640, HpBar);
        Assert.Equal(4, UnityEngine.Object.FindObjectOfType<WarShip>().transform.childCount);
    }

    [Fact]
    public void LoadingBarFillsWithScaledTimeClosesAtOneAndIsReused()
    {
        Run("frames 70", "click prefab_ui_splashpanel/startbtn", "frames 29");
        var loading = Ui<LoadingView>("prefab_ui_loadingpanel");
        // About 29 frames after the start click, the bar is half full, and 60 frames in total
        // close the panel.
        Assert.Equal(0.5f, Ui<Slider>("prefab_ui_loadingpanel/progress/slider").value, 2);
        Run("frames 31");
        Assert.Null(Host.FindUI("prefab_ui_loadingpanel"));
        // With timeScale doubled by the speed button, 14 frames after restart bring the reused
        // panel's bar back to about half. The bar follows scaled time, not frame count.
        Run("click " + Hud + "bottom/speed", "click " + Hud + "bottom/restart", "frames 14");
        Assert.Same(loading, Ui<LoadingView>("prefab_ui_loadingpanel"));
        Assert.Equal(0.5f, Ui<Slider>("prefab_ui_loadingpanel/progress/slider").value, 2);
    }

    [Fact]
    public void DraggingOrbitsTheCameraWithinThePitchLimitsButNotWhileTheBarIsDragged()
    {
        StartGame();
        // Dragging the weapon bar's scroll view must leave the camera at its start position (0,
        // 10, -70).
        Run("dragui " + Hud + "bottom/scrollview 30");
        Assert.Equal(new Vector3(0, 10, -70), Camera.position);
        Run("drag 1 0 30");
        float yaw = Camera.eulerAngles.y;
        Assert.NotEqual(0, yaw);
        // Orbiting keeps the start distance: sqrt(0² + 10² + 70²) = sqrt(5000) ≈ 70.71.
        Assert.Equal(Math.Sqrt(5000), Camera.position.magnitude, 2);
        Run("frames 10");
        // The yaw keeps changing for some frames after the drag ends.
        Assert.NotEqual(yaw, Camera.eulerAngles.y);
        Run("drag 0 -1 600");
        // Long drags in either direction stop the pitch near 80 degrees at the top and near 10
        // degrees at the bottom. CheckAngle turns the stored angle into a signed one before the
        // range check.
        Assert.InRange(MyTools.CheckAngle(Camera.localEulerAngles.x), 75, 85);
        Run("drag 0 1 900");
        Assert.InRange(MyTools.CheckAngle(Camera.localEulerAngles.x), 5, 15);
    }

    [Fact]
    public void ATapFiresTheWeaponAndItsDelayedHitThenTheCooldownBlocksTaps()
    {
        StartGame();
        // The tap fires the weapon selected before the click on btn2. It plays sfx_0 at once and
        // starts cooldown slot 0.
        Run("tap 1", "click " + Bar + "btn2");
        Assert.Equal(1, Count("sfx_0"));
        Assert.Equal(0, Count("sfx_1"));
        Assert.True(Game.DamageCD[0]);
        // The hit sound sfx_1 arrives 13 frames after the shot. By then the shake has moved the
        // camera's parent, and the cooldown mask has fallen to between 0.6 and 0.9.
        Run("frames 13");
        Assert.Equal(1, Count("sfx_1"));
        Assert.Equal(0, Count("sfx_3"));
        Assert.NotEqual(Vector3.zero, Camera.parent.position);
        Assert.InRange(Ui<Image>(Bar + "btn1/timermask").fillAmount, 0.6f, 0.9f);
        // Shake is turned off so that later checks on the camera and hp are not disturbed by it.
        Game.shakeStrength = 0;
        // A tap on part 2 inside the cooldown must play no new sfx_0. The earlier hit must already
        // have shortened the hp bar.
        Run("click " + Bar + "btn1", "frames 1", "tap 2", "frames 30");
        Assert.Equal(1, Count("sfx_0"));
        Assert.InRange(HpBar, 600, 639);
        Run("frames 20", "tap 2", "frames 15");
        Assert.Equal(2, Count("sfx_1"));
        Game.CurrentDamageType = 2;
        Run("tap 1", "frames 60");
        Assert.Equal(0, Count("sfx_4"));
    }

    [Fact]
    public void HoldingTheLasingWeaponDamagesEveryLoopUntilRelease()
    {
        StartGame();
        Game.shakeStrength = 0;
        Run("click " + Bar + "btn7", "hold 1 70");
        // Clicking btn7 selects damage type 6. Holding for 70 frames plays sfx_13 twice, once per
        // loop, and leaves the camera unshaken.
        Assert.Equal(6, Game.CurrentDamageType);
        Assert.Equal(2, Count("sfx_13"));
        Assert.Equal(new Vector3(0, 10, -70), Camera.localPosition);
        // Releasing the hold must leave no FxDamageLasting in the scene.
        Assert.Null(UnityEngine.Object.FindObjectOfType<FxDamageLasting>());
        Run("frames 60");
        Assert.InRange(HpBar, 560, 639);
    }

    [Fact]
    public void TheWeaponBarSelectsUnlocksByVideoAndJumps()
    {
        StartGame();
        Run("click " + Bar + "btn2");
        Assert.Equal(1, Game.CurrentDamageType);
        // The selected button takes the active colour, and selecting another one turns it grey.
        Assert.Equal(Colors.Color_UI_Button_ActiveState, Ui<Image>(Bar + "btn2").color);
        Run("click " + Bar + "btn3");
        Assert.Equal(Colors.Color_UI_Button_InactiveState_Grey, Ui<Image>(Bar + "btn2").color);
        // Clicking the locked btn3 unlocks weapon 2 in Data and in the save, and hides that
        // weapon's ad markers.
        Assert.True(Data.DamageUnlock[2]);
        Assert.True(ES3.Load<bool[]>("DamageUnlock", null)[2]);
        Assert.False(Showing(Bar + "btn3/ad"));
        Assert.False(Showing(Hud + "top/ad_haiwang"));
        Run("click " + Hud + "bottom/right");
        // The right arrow moves the bar to x = -1635, and the left arrow brings it back to 0.
        Assert.Equal(-1635, Ui<RectTransform>(Bar.TrimEnd('/')).anchoredPosition.x);
        Run("click " + Hud + "bottom/left");
        Assert.Equal(0, Ui<RectTransform>(Bar.TrimEnd('/')).anchoredPosition.x);
    }

    [Fact]
    public void TheSpeedButtonTogglesTimeScaleAndGreysItsIcon()
    {
        StartGame();
        Run("click " + Hud + "bottom/speed");
        Assert.Equal(2, Time.timeScale);
        // At double speed the speed icon has no material. At normal speed it uses the disabled
        // material.
        Assert.Null(Ui<Image>(Hud + "bottom/speed/icon").material);
        Run("click " + Hud + "bottom/speed");
        Assert.Equal(1, Time.timeScale);
        Assert.Same(Colors.Mat_UI_DisableState, Ui<Image>(Hud + "bottom/speed/icon").material);
    }

    [Fact]
    public void RestartRebuildsTheShipAndClearsCooldownsEffectsAndCamera()
    {
        StartGame();
        var ship = UnityEngine.Object.FindObjectOfType<WarShip>();
        // Builds up state first: a shot, a delayed hit, a second tap, a camera drag. The restart
        // must then clear all of it.
        Run("tap 1", "frames 13", "tap 3", "frames 3", "drag 1 0 5", "click " + Hud + "bottom/restart");
        Assert.True(Showing("prefab_ui_loadingpanel"));
        // Restart destroys the old ship object and builds a new one.
        Assert.True(ship == null);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<WarShip>());
        Assert.DoesNotContain(true, Game.DamageCD);
        Assert.Equal(0, Ui<Image>(Bar + "btn1/timermask").fillAmount);
        Assert.Null(UnityEngine.Object.FindObjectOfType<FxBase>());
        Assert.Equal(640, HpBar);
        Assert.Equal(Vector3.zero, Camera.parent.position);
        Assert.Equal(new Vector3(0, 10, -70), Camera.localPosition);
    }

    [Fact]
    public void TheShowUiButtonHidesAndShowsTheHud()
    {
        StartGame();
        Run("click " + Hud + "showui");
        // One click hides both the top and bottom of the HUD and greys the icon. A second click
        // shows both again.
        Assert.False(Showing(Hud + "top"));
        Assert.False(Showing(Hud + "bottom"));
        Assert.Same(Colors.Mat_UI_DisableState, Ui<Image>(Hud + "showui/icon").material);
        Run("click " + Hud + "showui");
        Assert.True(Showing(Hud + "top") && Showing(Hud + "bottom"));
    }

    [Fact]
    public void FreeCoinGivesTenThousandSavedAndPlaysTheTips()
    {
        StartGame();
        Run("click " + Hud + "top/freecoinbtn");
        Assert.Equal("10000", Text(Hud + "top/freecoinbtn/value"));
        // The free coins must also be saved under "Coin", not only shown.
        Assert.Equal(10000, ES3.Load("Coin", 0));
        Assert.True(Ui<DOTweenAnimation>(Hud + "tips").tween.IsPlaying());
    }

    [Fact]
    public void AdPopupsUnlockTheShipOrAWeaponOnceHpFallsBelow55Percent()
    {
        StartGame();
        Run("click " + Hud + "top/ad_ship", "frames 15");
        // After 15 frames the popup's scale-in animation has reached full size.
        Assert.Equal(Vector3.one, Host.FindUI(Hud + "popups/ship/root").transform.localScale);
        Run("click " + Hud + "popups/ship/root/confirmbtn");
        // Confirming the ship popup saves Planet 2, which switches the HUD name to Battleship.
        Assert.Equal(2, ES3.Load("Planet", 0));
        Assert.Equal("Battleship", Text(Hud + "top/info/name"));
        Assert.False(Showing(Hud + "popups/ship") || Showing(Hud + "top/ad_ship"));
        Run("click " + Hud + "top/ad_haiwang", "click " + Hud + "popups/weapon2/root/closebtn");
        // Closing a weapon popup with its close button must not unlock the weapon.
        Assert.False(Showing(Hud + "popups/weapon2") || Data.DamageUnlock[2]);
        UINotify.Get().SendNotification(UIEvent.UpdateWarShipHp, 0.6f);
        Assert.False(Showing(Hud + "popups/weapon3") || Showing(Hud + "popups/weapon15"));
        // Hp at 0.6 shows no weapon popup, and 0.5 shows one. Either weapon 3 or weapon 15 may be
        // offered, so the test reads which one is showing.
        UINotify.Get().SendNotification(UIEvent.UpdateWarShipHp, 0.5f);
        var popup = Showing(Hud + "popups/weapon3") ? "weapon3" : "weapon15";
        Run("click " + Hud + "popups/" + popup + "/root/confirmbtn");
        Assert.True(Data.DamageUnlock[popup == "weapon3" ? 3 : 15]);
        UINotify.Get().SendNotification(UIEvent.UpdateWarShipHp, 0.4f);
        // After one offer, a further drop to 0.4 must show no second weapon popup.
        Assert.False(Showing(Hud + "popups/weapon3") || Showing(Hud + "popups/weapon15"));
    }

    [Fact]
    public void TheShipViewPagesUnlocksWithCoinsOrVideoAndSelects()
    {
        const string view = "prefab_ui_selectwarshippanel/";
        StartGame();
        Run("click " + Hud + "bottom/selectwarship");
        Assert.True(Showing(view + "btns/btnroot/selected"));
        Assert.False(Showing(view + "left"));
        Run("click " + view + "right", "click " + view + "btns/btnroot/unlockbtn");
        Assert.Equal("5000", Text(view + "btns/btnroot/unlockbtn/price"));
        Assert.True(Showing(view + "popup"));
        // The second page costs 5000 and opens a popup when coins fall short. After the ad button
        // and a retry, 5000 coins remain once the price is paid.
        Run("click " + view + "popup/root/adbtn", "click " + view + "btns/btnroot/unlockbtn");
        Assert.Equal(5000, ES3.Load("Coin", 0));
        Assert.True(ES3.Load<bool[]>("WarShipUnlock", null)[1]);
        Run("click " + view + "right", "click " + view + "btns/adbtn");
        Assert.True(Data.WarShipUnlock[2]);
        Run("click " + view + "btns/btnroot/selectbtn");
        Assert.Equal(2, ES3.Load("Planet", 0));
        Assert.False(Showing(view.TrimEnd('/')));
        Assert.Equal("Battleship", Text(Hud + "top/info/name"));
        // Selecting the Battleship closes the view and rebuilds a ship with five child parts.
        Assert.Equal(5, UnityEngine.Object.FindObjectOfType<WarShip>().transform.childCount);
    }

    [Fact]
    public void TheWeaponViewUnlocksAndSelectsForTheHud()
    {
        const string view = "prefab_ui_selectweaponpanel/";
        StartGame();
        Data.Coin = 7000;
        Run("click " + Hud + "bottom/selectweapon", "click " + view + "right", "click " + view + "btns/btnroot/selectbtn");
        Assert.Equal(1, Game.CurrentDamageType);
        Assert.Equal(Colors.Color_UI_Button_ActiveState, Ui<Image>(Bar + "btn2").color);
        // Unlocking the third weapon with coins takes 7000 - 1000 = 6000, while the second weapon
        // is unlocked through the ad button.
        Run("click " + view + "right", "click " + view + "btns/adbtn", "click " + view + "right", "click " + view + "btns/btnroot/unlockbtn");
        Assert.True(Data.DamageUnlock[2]);
        Assert.Equal(1000, Data.Coin);
        Assert.True(ES3.Load<bool[]>("DamageUnlock", null)[3]);
        // The weapon bar's ad marker for btn4 belongs to weapon slot 3, so it is hidden once slot
        // 3 is unlocked.
        Assert.False(Showing(Bar + "btn4/ad"));
        Run("click " + view + "closebtn");
        Assert.False(Showing(view.TrimEnd('/')));
    }

    [Fact]
    public void SignInPaysOnceADayForSevenDays()
    {
        const string view = "prefab_ui_signinpanel/";
        StartGame();
        Run("click " + Hud + "bottom/signin", "click " + view + "btns/btnroot/getbtn");
        Assert.Equal("2000金币", Text(view + "popup/root/text"));
        // The sign-in day is stored as the day of the year, so subtracting one from it below
        // simulates a sign-in made yesterday.
        Assert.Equal(DateTime.Now.DayOfYear, ES3.Load("SignInRewardTime", 0));
        Run("click " + view + "popup/root/confirmbtn", "click " + Hud + "bottom/signin");
        Assert.False(Showing(view + "btns/btnroot/getbtn"));
        Assert.True(Showing(view + "btns/btnroot/gotbtn"));
        Data.SignInRewardTime--;
        Run("click " + view + "closebtn", "click " + Hud + "bottom/signin", "click " + view + "btns/adbtn");
        // The first day's 2000 coins plus the second claim, taken through the ad button, must
        // total 7000 and count two sign-ins.
        Assert.Equal(7000, ES3.Load("Coin", 0));
        Assert.Equal(2, ES3.Load("SignInRewardTimes", 0));
        Data.SignInRewardTime--;
        Data.SignInRewardTimes = 7;
        Run("click " + view + "popup/root/confirmbtn", "click " + Hud + "bottom/signin");
        // With seven sign-ins already counted, the get button stays hidden even on a new day.
        Assert.False(Showing(view + "btns/btnroot/getbtn"));
    }

    [Fact]
    public void ASunkShipExplodesOnceAndVictoryPaysThenRestarts()
    {
        StartGame();
        for (int part = 1; part <= 3; part++)
            for (int hit = 0; hit < 5; hit++) Run("tap " + part, "frames 60");
        Assert.True(Showing("prefab_ui_victorypanel"));
        // Damage dealt after sinking must not start a second explosion.
        UnityEngine.Object.FindObjectOfType<WarShip>().TakeDamage(0, 0, Vector3.zero);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<AutoDestroy>(), fx => fx.name == "fx_explosion(Clone)");
        Run("click prefab_ui_victorypanel/root/adbtn");
        Assert.Equal(5000, ES3.Load("Coin", 0));
        Assert.False(Showing("prefab_ui_victorypanel"));
        Assert.True(Showing("prefab_ui_loadingpanel"));
        // The ad button pays 5000 coins and starts the restart. The test expects the new ship to
        // carry three box colliders.
        Assert.Equal(3, UnityEngine.Object.FindObjectOfType<WarShip>().GetComponentsInChildren<BoxCollider>().Length);
    }

    [Fact]
    public void PrivacyClosesOnConfirmAndMoreGamesCallsTheSdkOnlyOnTheirChannels()
    {
        StartGame();
        Run("click " + Hud + "top/privacybtn");
        Assert.True(Showing("prefab_ui_privacypanel"));
        Run("click prefab_ui_privacypanel/popup/confirmbtn", "click " + Hud + "top/moregamesbtn");
        Assert.False(Showing("prefab_ui_privacypanel"));
        // In the default channel, the more-games button calls the SDK once, and the log counts
        // that call.
        Assert.Equal(1, Count("[ad] more games"));
        Restart();
        SingletonMonoBehaviour<AdManager>.Get().CurrentChannel = ChannelType.ChannelType_Mi;
        StartGame();
        // On the Mi channel, the privacy, more-games and contact buttons are all hidden.
        Assert.False(Showing(Hud + "top/privacybtn") || Showing(Hud + "top/moregamesbtn") || Showing(Hud + "top/contactus"));
    }

    [Fact]
    public void CoinUnlocksShipAndSignInSurviveARestartOfTheProgram()
    {
        StartGame();
        Run("click " + Hud + "top/freecoinbtn", "click " + Hud + "top/ad_ship", "click " + Hud + "popups/ship/root/confirmbtn",
            "click " + Bar + "btn3", "click " + Hud + "bottom/signin", "click prefab_ui_signinpanel/btns/btnroot/getbtn");
        Restart();
        StartGame();
        // 10000 free coins plus the 2000 sign-in reward give 12000 after the restart, read back
        // from the save.
        Assert.Equal("12000", Text(Hud + "top/freecoinbtn/value"));
        Assert.Equal("Battleship", Text(Hud + "top/info/name"));
        Assert.False(Showing(Hud + "top/ad_haiwang") || Showing(Bar + "btn3/ad"));
        Assert.Equal(1, Data.SignInRewardTimes);
        Assert.Equal(DateTime.Now.DayOfYear, Data.SignInRewardTime);
    }
}
