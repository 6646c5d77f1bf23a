/*
 * End-of-level reward screen: opening it plays a native ad and a full-screen ad, and either button
 * pays 500 coins times a multiplier, saves and broadcasts the coins, then restarts the game behind
 * a loading view and closes itself. The ad button's tenfold reward pays only inside the
 * reward-video callback.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class VictoryView : BaseView
{
    Button adgainbtn;
    Button gainbtn;

    int rewardTimes;

    private void Awake()
    {
        adgainbtn = this.GetChildComponent<Button>("root/adbtn", false);
        adgainbtn.onClick.AddListener(() =>
        {
            GainReward(10);
        });

        gainbtn = this.GetChildComponent<Button>("root/rewardbtn", false);
        gainbtn.onClick.AddListener(() =>
        {
            GainReward(1);
        });
    }

    protected override void OnInit()
    {
        base.OnInit();

        SingletonMonoBehaviour<AdManager>.Get().PlayNative();
        SingletonMonoBehaviour<AdManager>.Get().PlayFullScreenVideo();
    }

    /// <summary>
    /// The plain button pays 500 and the ad button 5000; rewardTimes is a field because OnGain
    /// reads it later, inside the callback.
    /// </summary>
    void GainReward(int times)
    {
        rewardTimes = times;

        if (rewardTimes == 10)
        {
            SingletonMonoBehaviour<AdManager>.Get().PlayRewardVideo(() =>
            {
                OnGain();
            });
            return;
        }

        OnGain();
    }

    void OnGain()
    {
        Singleton<DataManager>.Get().Coin += 500 * rewardTimes;
        ES3.Save<int>("Coin", Singleton<DataManager>.Get().Coin);
        UINotify.Get().SendNotification(UIEvent.UpdateCoin);

        Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Loading);

        UINotify.Get().SendNotification(UIEvent.RestartGame);
        SingletonMonoBehaviour<GameManager>.Get().Restart();

        Destroy();
    }
}
