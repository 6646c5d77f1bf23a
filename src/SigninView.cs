/*
 * A seven-tile sign-in board: tiles are coloured from DataManager.SignInRewardTimes, the next tile
 * pulses while a claim is allowed, and claiming adds coins, saves today's day of year and the
 * claim count with ES3, and shows a reward popup whose confirm button closes the view. A claim is
 * allowed while fewer than 7 were taken and the stored day of year differs from today's. The ad
 * button pays double, but only from the reward video's callback.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SigninView : BaseView
{
    Button closebtn;
    Button adsigninbtn;
    Button signinbtn;
    GameObject selected;
    Image[] signinbg = new Image[7];
    GameObject popup;
    Transform root;
    Text reward;
    Button confirmbtn;

    /// <summary>
    /// canSignIn is true when a claim is allowed; rewardIndex is the tile and bonus step of that
    /// claim, copied from SignInRewardTimes when the board is drawn.
    /// </summary>
    bool canSignIn;
    int rewardIndex;
    /// <summary>
    /// 1 for a plain claim and 2 for the ad claim; OnSignIn multiplies the coins by it, which is
    /// why it is kept in a field across the ad callback.
    /// </summary>
    int rewardTimes;
    
    /// <summary>
    /// Starts true so the first InitUI draws the board; a stored claim day other than today forces
    /// a redraw as well.
    /// </summary>
    bool requaireRefreshUI = true;

    private void Awake()
    {
        closebtn = this.GetChildComponent<Button>("closebtn");
        closebtn.onClick.AddListener(() =>
        {
            Destroy();
        });

        adsigninbtn = this.GetChildComponent<Button>("btns/adbtn", false);
        adsigninbtn.onClick.AddListener(() =>
        {
            SignIn(2);
        });

        GameObject btnroot = GetChild("btns/btnroot", false);
        signinbtn = this.GetChildComponent<Button>("getbtn", btnroot);
        signinbtn.onClick.AddListener(() =>
        {
            SignIn(1);
        });

        selected = GetChild("gotbtn", btnroot);

        Transform grid = GetChild("grid").transform;

        // Fills signinbg from the grid children in order, so the claim count indexes the matching
        // tile.
        for (int i = 0; i < grid.childCount; i++)
        {
            signinbg[i] = grid.GetChild(i).GetComponent<Image>();
        }

        popup = GetChild("popup");
        root = GetChild("root", popup).transform;
        reward = this.GetChildComponent<Text>("text", root.gameObject);

        confirmbtn = this.GetChildComponent<Button>("confirmbtn", root.gameObject);
        // Confirming the reward popup also closes the whole view.
        confirmbtn.onClick.AddListener(() =>
        {
            popup.SetActive(false);
            root.localScale = Vector3.zero;
            Destroy();
        });
    }

    protected override void OnInit()
    {
        base.OnInit();

        InitUI();

        SingletonMonoBehaviour<AdManager>.Get().PlayNative();
    }

    void InitUI()
    {
        if (Singleton<DataManager>.Get().SignInRewardTime != System.DateTime.Now.DayOfYear)
        {
            requaireRefreshUI = true;
        }

        if (requaireRefreshUI)
        {
            requaireRefreshUI = false;

            canSignIn = Singleton<DataManager>.Get().SignInRewardTimes < 7 && Singleton<DataManager>.Get().SignInRewardTime != System.DateTime.Now.DayOfYear;

            rewardIndex = Singleton<DataManager>.Get().SignInRewardTimes;

            for (int i = 0; i < signinbg.Length; i++)
            {
                // Tiles up to and including the claim count are coloured active; with 3 claims,
                // tiles 0–3 are active and 4–6 inactive.
                signinbg[i].color = i <= Singleton<DataManager>.Get().SignInRewardTimes ? Singleton<UIManager>.Get().UIData.Color_UI_Signin_ActiveState : Singleton<UIManager>.Get().UIData.Color_UI_Signin_InactiveState;
                // When a claim is allowed, tile 3 in that example is the next one, and it
                // yoyo-tweens endlessly toward the tweening colour until OnSignIn kills the tween.
                if (canSignIn && i == Singleton<DataManager>.Get().SignInRewardTimes)
                {
                    signinbg[i].color = Singleton<UIManager>.Get().UIData.Color_UI_Signin_ActiveState;

                    signinbg[i].DOColor(Singleton<UIManager>.Get().UIData.Color_UI_Signin_TweeningState, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad);
                }
            }

            adsigninbtn.gameObject.SetActive(canSignIn);
            signinbtn.gameObject.SetActive(canSignIn);
            selected.SetActive(!canSignIn);
        }
    }

    void SignIn(int times)
    {
        rewardTimes = times;

        if (rewardTimes == 2)
        {
            SingletonMonoBehaviour<AdManager>.Get().PlayRewardVideo(() => { OnSignIn(); });
            return;
        }

        OnSignIn();
    }

    void OnSignIn()
    {
        // The reward grows by 500 per earlier claim and doubles for the ad claim: with rewardIndex
        // 3, (2000 + 1500) × 1 = 3500, or 7000 by ad.
        int coin = (2000 + rewardIndex * 500) * rewardTimes;
        Singleton<DataManager>.Get().Coin += coin;
        ES3.Save<int>("Coin", Singleton<DataManager>.Get().Coin);
        UINotify.Get().SendNotification(UIEvent.UpdateCoin);

        // The endless pulse is stopped first, because otherwise the tween would keep overwriting
        // the fixed colour.
        signinbg[rewardIndex].DOKill();
        signinbg[rewardIndex].color = Singleton<UIManager>.Get().UIData.Color_UI_Signin_ActiveState;

        // Only the day of year is stored, and InitUI compares that number alone.
        Singleton<DataManager>.Get().SignInRewardTime = System.DateTime.Now.DayOfYear;
        ES3.Save<int>("SignInRewardTime", Singleton<DataManager>.Get().SignInRewardTime);

        Singleton<DataManager>.Get().SignInRewardTimes++;
        ES3.Save<int>("SignInRewardTimes", Singleton<DataManager>.Get().SignInRewardTimes);

        // Hiding both claim buttons prevents a second claim from this board.
        adsigninbtn.gameObject.SetActive(false);
        signinbtn.gameObject.SetActive(false);
        selected.SetActive(true);

        //显示奖励弹窗
        popup.SetActive(true);
        root.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutQuad);
        reward.text = coin + "金币";
    }
}
