/*
 * Drives the in-game HUD. Awake finds buttons and images by name and wires their clicks, OnInit
 * and RestartGame refresh coins, ship name and ad markers from DataManager, and Update eases the
 * HP bar and runs per-weapon cooldown masks. Damage buttons live in parallel arrays indexed by
 * damage type, the same index used by GameManager.CurrentDamageType, DamageCD and
 * DataManager.DamageUnlock. Locked items unlock through AdManager reward videos and are persisted
 * with ES3.Save. popupIndex ties OpenAdPopup, PlayAd and CloseAdPopup together, so a popup has to
 * be opened before its confirm or close handler runs.
 */
using System.Collections.Generic;
using UnityEngine;
using Nova;
using UnityEngine.UI;
using DG.Tweening;


public class GameView : BaseView
{
    #region 变量定义

    //top
    GameObject top;

    //warship name and hp
    Text warshipname;
    /// <summary>
    /// Width is set to 640 times curHp at a fixed height of 32, so full HP is 640 wide.
    /// </summary>
    RectTransform warshiphp;

    //free coin
    Button freecoinbtn;
    Text coin;

    //bottom right buttons
    GameObject contactUs;
    Button privacyBtn;
    Button moregamesBtn;

    //bottom
    GameObject bottom;

    //time scale control
    Button speedbtn;
    Image speedbtnicon;

    Button restartbtn;
    Button selectwarshipbtn;
    Button selectdamagebtn;
    Button signinbtn;

    //hide ui
    Button showuibtn;
    Image showuiicon;

    //damage select
    NovaScrollRect scrollview;                                                      //scrollview
    RectTransform content;                                                          //content
    /// <summary>
    /// All damage-button and cooldown arrays have length content.childCount + 2, the last two slots
    /// holding btn17 and btn18.
    /// </summary>
    Button[] attackbtns;                                                            //btns
    Image[] attackbtnbgs;                                                           //btns backgrounds
    Image[] attackbtnmasks;                                                         //btns masks
    GameObject[] attackbtnadicon;                                                   //ad icon
    Button leftarrowbtn;
    Button rightarrowbtn;

    //ad
    Button adbtn_01;
    Button adbtn_02;                                                                //ad button
    GameObject[] adpopups;                                                          //ad popups
    Transform[] adpopuproots;                                                       //ad popups root, for animation
    Button[] adpopupconfirmbtns;
    Button[] adpopupclosebtns;

    DOTweenAnimation tips;

    bool isSpeedUp;
    /// <summary>
    /// damageCdTimer counts down the remaining seconds while damageCdTime keeps the full duration
    /// used for the mask fill ratio.
    /// </summary>
    bool[] damageCdRunning;
    float[] damageCdTimer;
    float[] damageCdTime;

    /// <summary>
    /// Child index of the open popup under "popups"; written by OpenAdPopup and read later by the
    /// PlayAd reward callback and by CloseAdPopup.
    /// </summary>
    int popupIndex;

    /// <summary>
    /// Limits the damage popup (request index 2 or 3) to once per round; RestartGame clears it.
    /// </summary>
    bool adpopupAlreadyOpened;
    /// <summary>
    /// While true, OpenAdPopup ignores every request until CloseAdPopup runs.
    /// </summary>
    bool adpopupOpening;

    /// <summary>
    /// -1 means no damage button has been selected yet, so there is no previous button to grey out.
    /// </summary>
    int curIndex = -1;
    /// <summary>
    /// HP as a fraction from 0 to 1; curHp eases toward targetHp in Update.
    /// </summary>
    float targetHp = 1f;
    float curHp = 1f;
    bool uiIsShowing = true;
    #endregion

    #region 方法

    private void Awake()
    {
        // Replayed when the free-coin reward is granted.
        tips = GetChildComponent<DOTweenAnimation>("tips", true);

        top = GetChild("top", true);
        warshipname =GetChildComponent<Text>("info/name", top);
        warshiphp = GetChildComponent<RectTransform>("info/hp", top);
        freecoinbtn = GetChildComponent<Button>("freecoinbtn", top, true);
        freecoinbtn.onClick.AddListener(() => FreeCoin());
        coin = GetChildComponent<Text>("value", freecoinbtn.gameObject, true);

        contactUs = GetChild("contactus" , top, true);
        privacyBtn = GetChildComponent<Button>("privacybtn", top, true);
        privacyBtn.onClick.AddListener(() => Privacy());
        moregamesBtn = GetChildComponent<Button>("moregamesbtn", top, true);
        moregamesBtn.onClick.AddListener(() => MoreGames());

        bottom = GetChild("bottom", true);
        speedbtn = GetChildComponent<Button>("speed", bottom, true);
        speedbtn.onClick.AddListener(() => TimeScaleControl());
        speedbtnicon = GetChildComponent<Image>("icon", speedbtn.gameObject, true);
        restartbtn = GetChildComponent<Button>("restart",bottom, true);
        restartbtn.onClick.AddListener(() => Restart());
        selectwarshipbtn = GetChildComponent<Button>("selectwarship",bottom, true);
        selectwarshipbtn.onClick.AddListener(() => ShowSelectWarShipPanel());
        selectdamagebtn = GetChildComponent<Button>("selectweapon",bottom, true);
        selectdamagebtn.onClick.AddListener(() => ShowSelectWeaponPanel());
        signinbtn = GetChildComponent<Button>("signin", bottom, true);
        signinbtn.onClick.AddListener(() => ShowSignInPanel());

        showuibtn = GetChildComponent<Button>("showui", true);
        showuibtn.onClick.AddListener(() => HideOrShowUI());
        showuiicon = GetChildComponent<Image>("icon", showuibtn.gameObject, true);

        scrollview = GetChildComponent<NovaScrollRect>("scrollview", bottom, true);
        // Mirrors the drag state into GameManager.ScrollRectDraging: true from begin-drag until
        // end-drag.
        scrollview.onBeginDrag = delegate 
        {
            SingletonMonoBehaviour<GameManager>.Get().ScrollRectDraging = true;
        };
        scrollview.onEndDrag = delegate
        {
            SingletonMonoBehaviour<GameManager>.Get().ScrollRectDraging = false;
        };
        content = GetChildComponent<RectTransform>("scrollview/viewport/content", bottom);
        // Example: with 16 content children every array has 18 slots, 0–15 for the content
        // buttons, 16 for btn17 and 17 for btn18.
        attackbtns = new Button[content.childCount + 2];
        attackbtnbgs = new Image[content.childCount + 2];
        attackbtnmasks = new Image[content.childCount + 2];
        attackbtnadicon = new GameObject[content.childCount + 2];
        damageCdRunning = new bool[content.childCount + 2];
        damageCdTimer = new float[content.childCount + 2];
        damageCdTime = new float[content.childCount + 2];
        for (int i = 0; i < content.childCount; i++)
        {
            // Copying i gives each click lambda its own index; capturing i itself would hand every
            // button the final loop value.
            int index = i;
            attackbtns[i] = content.GetChild(i).GetComponent<Button>();
            attackbtns[i].onClick.AddListener(() => SelectDamageType(index));
            attackbtnbgs[i] = attackbtns[i].GetComponent<Image>();
            attackbtnmasks[i] = GetChildComponent<Image>("timermask", attackbtns[i].gameObject, true);
            attackbtnadicon[i] = GetChild("ad", attackbtns[i].gameObject, true);
        }
        attackbtns[attackbtns.Length - 2] = GetChildComponent<Button>("btn17", bottom);
        // Length - 2 is evaluated at click time, but the array is never reassigned, so it stays
        // the btn17 slot.
        attackbtns[attackbtns.Length - 2].onClick.AddListener(() => SelectDamageType(attackbtns.Length - 2));
        attackbtnbgs[attackbtns.Length - 2] = attackbtns[attackbtns.Length - 2].GetComponent<Image>();
        attackbtnmasks[attackbtns.Length - 2] = GetChildComponent<Image>("timermask", attackbtns[attackbtns.Length - 2].gameObject, true);
        attackbtnadicon[attackbtns.Length - 2] = GetChild("ad", attackbtns[attackbtns.Length - 2].gameObject, true);
        attackbtns[attackbtns.Length - 1] = GetChildComponent<Button>("btn18", bottom);
        attackbtns[attackbtns.Length - 1].onClick.AddListener(() => SelectDamageType(attackbtns.Length - 1));
        attackbtnbgs[attackbtns.Length - 1] = attackbtns[attackbtns.Length - 1].GetComponent<Image>();
        attackbtnmasks[attackbtns.Length - 1] = GetChildComponent<Image>("timermask", attackbtns[attackbtns.Length - 1].gameObject, true);
        attackbtnadicon[attackbtns.Length - 1] = GetChild("ad", attackbtns[attackbtns.Length - 1].gameObject, true);
        leftarrowbtn = GetChildComponent<Button>("left", bottom, true);
        leftarrowbtn.onClick.AddListener(() => SwitchDamageType(-1));
        rightarrowbtn = GetChildComponent<Button>("right",bottom, true);
        rightarrowbtn.onClick.AddListener(() => SwitchDamageType(1));

        //popups
        adbtn_01 = GetChildComponent<Button>("top/ad_ship");
        adbtn_01.onClick.AddListener(() => OpenAdPopup(0));
        adbtn_02 = GetChildComponent<Button>("top/ad_haiwang");
        adbtn_02.onClick.AddListener(() => OpenAdPopup(1));
        // Child order under "popups" defines popupIndex: PlayAd treats 0 as warship 2, 1 as damage
        // type 2, 2 as damage type 15 and 3 as damage type 3.
        Transform root = GetChild("popups", true).transform;
        adpopups = new GameObject[root.childCount];
        adpopuproots = new Transform[root.childCount];
        adpopupconfirmbtns = new Button[root.childCount];
        adpopupclosebtns = new Button[root.childCount];
        for (int i = 0; i < root.childCount; i++)
        {
            adpopups[i] = root.GetChild(i).gameObject;
            adpopuproots[i] = GetChild("root", adpopups[i], true).transform;
            adpopupconfirmbtns[i] = GetChildComponent<Button>("confirmbtn", adpopuproots[i].gameObject, true);
            adpopupconfirmbtns[i].onClick.AddListener(() => PlayAd());
            adpopupclosebtns[i] = GetChildComponent<Button>("closebtn", adpopuproots[i].gameObject, true);
            adpopupclosebtns[i].onClick.AddListener(() => CloseAdPopup());
        }
    }

    private void Update()
    {
        // Frame-rate-scaled easing: at a 0.016 s frame, t is 0.032, so each frame closes about
        // 3.2% of the remaining gap.
        curHp = Mathf.Lerp(curHp, targetHp, Time.deltaTime * 2);
        warshiphp.sizeDelta = new Vector2(640 * curHp, 32);

        // When a timer reaches zero, GameManager's DamageCD flag for that type is cleared; the
        // fill is remaining over total, so a 4 s cooldown with 1 s left shows 0.25.
        for(int i = 0; i < damageCdRunning.Length; i++)
        {
            if (damageCdRunning[i])
            {
                damageCdTimer[i] -= Time.deltaTime;
                if(damageCdTimer[i] <= 0)
                {
                    damageCdRunning[i] = false;
                    damageCdTimer[i] = 0;
                    SingletonMonoBehaviour<GameManager>.Get().DamageCD[i] = false;
                }
                attackbtnmasks[i].fillAmount = damageCdTimer[i] / damageCdTime[i];
            }
        }
    }

    protected override void ViewBind()
    {
        base.ViewBind();
        // Registers this view under GameViewAction's type name, which stores the result in
        // _ViewAction.
        RegisterAction(typeof(GameViewAction).Name);
    }
    protected override void OnInit()
    {
        base.OnInit();

        UpdateCoin();
        UpdateAdBtn();
        UpdateAdIcon();

        // Ship name is looked up with the currently selected WarShip index.
        warshipname.text = Singleton<DataManager>.Get().WarShipDatas[Singleton<DataManager>.Get().WarShip].Name;

        // Each of these three elements is shown or hidden according to AdManager's current
        // channel: the contact element is hidden on two channels, the privacy button is shown on
        // two, and the more-games button is shown on one.
        contactUs.SetActive(SingletonMonoBehaviour<AdManager>.Get().CurrentChannel != ChannelType.ChannelType_Mi &&
            SingletonMonoBehaviour<AdManager>.Get().CurrentChannel != ChannelType.ChannelType_Meta);
        privacyBtn.gameObject.SetActive(SingletonMonoBehaviour<AdManager>.Get().CurrentChannel == ChannelType.ChannelType_Oppo ||
            SingletonMonoBehaviour<AdManager>.Get().CurrentChannel == ChannelType.ChannelType_Vivo);
        moregamesBtn.gameObject.SetActive(SingletonMonoBehaviour<AdManager>.Get().CurrentChannel == ChannelType.ChannelType_Oppo);
    }
    public void UpdateCoin()
    {
        coin.text = Singleton<DataManager>.Get().Coin.ToString();
    }
    public void UpdateAdBtn()
    {
        // These buttons show only while warship 2 or damage type 2 is still locked, the items that
        // popups 0 and 1 unlock.
        adbtn_01.gameObject.SetActive(!Singleton<DataManager>.Get().WarShipUnlock[2]);
        adbtn_02.gameObject.SetActive(!Singleton<DataManager>.Get().DamageUnlock[2]);
    }
    public void UpdateAdIcon()
    {
        // One icon per damage button, so DamageUnlock needs at least attackbtnadicon.Length
        // entries.
        for(int i = 0; i < attackbtnadicon.Length; i++)
        {
            attackbtnadicon[i].SetActive(!Singleton<DataManager>.Get().DamageUnlock[i]);
        }
    }
    /// <summary>
    /// Re-clicking the selected button does nothing. Otherwise the old button is greyed out, and
    /// the new one is highlighted and handed to GameManager even when it is still locked.
    /// </summary>
    public void SelectDamageType(int index)
    {
        if (curIndex == index)
        {
            return;
        }
        if (curIndex != -1)
        {
            attackbtnbgs[curIndex].color = Singleton<UIManager>.Get().UIData.Color_UI_Button_InactiveState_Grey;
        }
        curIndex = index;
        attackbtnbgs[curIndex].color = Singleton<UIManager>.Get().UIData.Color_UI_Button_ActiveState;
        SingletonMonoBehaviour<GameManager>.Get().CurrentDamageType = curIndex;

        if (!Singleton<DataManager>.Get().DamageUnlock[curIndex])
        {
            // Uses the index of this click, so a different button picked during the ad is not
            // unlocked instead.
            SingletonMonoBehaviour<AdManager>.Get().PlayRewardVideo(delegate 
            {
                Singleton<DataManager>.Get().DamageUnlock[index] = true;
                ES3.Save("DamageUnlock", Singleton<DataManager>.Get().DamageUnlock);
                attackbtnadicon[index].SetActive(false);
                // Damage type 2 is also what adbtn_02 offers, so that button is hidden once the
                // type is unlocked.
                if (index == 2)
                {
                    adbtn_02.gameObject.SetActive(false);
                }
            });
        }
    }
    void SwitchDamageType(int direction)
    {
        // Only two scroll positions exist: -1 goes to x = 0 and any other value goes to x = -1635.
        content.anchoredPosition = Vector2.right * (direction == -1 ? 0 : -1635); 
    }
    public void UpdateMask(int damageType)
    {
        damageCdRunning[damageType] = true;
        // Both the countdown and the total start from the type's configured CD, and the mask
        // starts completely filled.
        damageCdTimer[damageType] = Singleton<DataManager>.Get().DamageDatas[damageType].CD;
        damageCdTime[damageType] = damageCdTimer[damageType];

        attackbtnmasks[damageType].fillAmount = 1;
    }
    public void UpdateWarShipHp(float hp)
    {
        targetHp = hp;
        //open ad popup
        if (!adpopupAlreadyOpened && targetHp <= 0.55f)
        {
            OpenAdPopup(2);
        }
    }
    public void RestartGame()
    {
        UpdateCoin();
        UpdateAdBtn();
        UpdateAdIcon();
        warshipname.text = Singleton<DataManager>.Get().WarShipDatas[Singleton<DataManager>.Get().WarShip].Name;
        // HP snaps straight to full rather than easing up from the old value.
        curHp = targetHp = 1;
        warshiphp.sizeDelta = new Vector2(640, 32);
        for(int i = 0; i < damageCdRunning.Length; i++)
        {
            damageCdRunning[i] = false;
            attackbtnmasks[i].fillAmount = 0;
        }

        // Lets the damage popup appear again in the new round.
        adpopupAlreadyOpened = false;
    }
    void TimeScaleControl()
    {
        isSpeedUp = !isSpeedUp;
        // The icon gets the disabled material while not sped up; the actual time change is left to
        // GameManager.TimeScaleControl.
        speedbtnicon.material = isSpeedUp ? null : Singleton<UIManager>.Get().UIData.Mat_UI_DisableState;
        SingletonMonoBehaviour<GameManager>.Get().TimeScaleControl();
    }
    void Restart()
    {
        //restart the real game since we need refresh the warship ai
        Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Loading);
        // The HUD is reset here because the view stays open through the restart.
        RestartGame();
        SingletonMonoBehaviour<GameManager>.Get().Restart();
    }
    void ShowSelectWarShipPanel()
    {
        Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_SelectWarShip);
    }
    void ShowSelectWeaponPanel()
    {
        Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_SelectWeapon);
    }
    void ShowSignInPanel()
    {
        Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_SignIn);
    }
    void HideOrShowUI()
    {
        // The showui button is a direct child of the view, outside top and bottom, so it stays
        // clickable after hiding them.
        uiIsShowing = !uiIsShowing;
        showuiicon.material = uiIsShowing ? null : Singleton<UIManager>.Get().UIData.Mat_UI_DisableState;
        top.SetActive(uiIsShowing);
        bottom.SetActive(uiIsShowing);
    }
    public void OpenAdPopup(int index)
    {
        if (adpopupOpening)
        {
            return;
        }

        // Damage requests choose randomly among the still-locked offers: popup 3 if type 3 is
        // locked, popup 2 if type 15 is locked. Example: only 15 locked gives p = {2}.
        if (index == 2 || index == 3) //damage
        {
            // When both types are already unlocked this returns early, so the random pick below
            // never sees an empty list.
            if (adpopupAlreadyOpened || (Singleton<DataManager>.Get().DamageUnlock[3] && Singleton<DataManager>.Get().DamageUnlock[15])) //ad damage is already unlocked, no popup open anymore
            {
                return;
            }
            adpopupAlreadyOpened = true;
            List<int> p = new List<int>();
            if (!Singleton<DataManager>.Get().DamageUnlock[3])
            {
                p.Add(3);
            }
            if (!Singleton<DataManager>.Get().DamageUnlock[15])
            {
                p.Add(2);
            }
            popupIndex = p[Random.Range(0, p.Count)];
        }
        else //ship, damage 0
        {
            // Indices 0 and 1 open their own popup unconditionally.
            popupIndex = index;
        }
        adpopupOpening = true;
        adpopups[popupIndex].SetActive(true);
        // Grows from the zero scale left by CloseAdPopup to full size in 0.2 s.
        adpopuproots[popupIndex].DOScale(1, 0.2f).SetEase(Ease.OutQuad);
    }
    void PlayAd()
    {
        SingletonMonoBehaviour<AdManager>.Get().PlayRewardVideo(delegate 
        {
            // Reads popupIndex when the reward arrives, not when the ad was requested.
            switch (popupIndex)
            {
                case 0: //ship
                    // Unlocks warship 2, makes it the current ship, saves both, and restarts the
                    // round the same way Restart does.
                    Singleton<DataManager>.Get().WarShipUnlock[2] = true;
                    ES3.Save("WarShipUnlock", Singleton<DataManager>.Get().WarShipUnlock);
                    Singleton<DataManager>.Get().WarShip = 2;
                    ES3.Save("Planet", Singleton<DataManager>.Get().WarShip);
                    Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Loading);
                    adbtn_01.gameObject.SetActive(false);
                    RestartGame();
                    SingletonMonoBehaviour<GameManager>.Get().Restart();
                    break;
                case 1: //damage
                    Singleton<DataManager>.Get().DamageUnlock[2] = true;
                    ES3.Save("DamageUnlock", Singleton<DataManager>.Get().DamageUnlock);
                    adbtn_02.gameObject.SetActive(false);
                    attackbtnadicon[2].SetActive(false);
                    break;
                case 2:
                    Singleton<DataManager>.Get().DamageUnlock[15] = true;
                    ES3.Save("DamageUnlock", Singleton<DataManager>.Get().DamageUnlock);
                    attackbtnadicon[15].SetActive(false);
                    break;
                case 3:
                    Singleton<DataManager>.Get().DamageUnlock[3] = true;
                    ES3.Save("DamageUnlock", Singleton<DataManager>.Get().DamageUnlock);
                    attackbtnadicon[3].SetActive(false);
                    break;
            }
            CloseAdPopup();
        });
    }
    void CloseAdPopup()
    {
        adpopupOpening = false;
        adpopups[popupIndex].SetActive(false);
        // Resetting the scale to zero makes the next OpenAdPopup grow the popup from nothing.
        adpopuproots[popupIndex].localScale = Vector3.zero;
    }
    void FreeCoin()
    {
        SingletonMonoBehaviour<AdManager>.Get().PlayRewardVideo(() => 
        {
            // Adds 10000 coins only after the reward video reports success, then saves and
            // refreshes the label.
            Singleton<DataManager>.Get().Coin += 10000;
            tips.DORestart(false);
            ES3.Save("Coin", Singleton<DataManager>.Get().Coin);
            UpdateCoin();
        });
    }

    void Privacy()
    {
        Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Privacy);
    }
    void MoreGames()
    {
        SingletonMonoBehaviour<AdManager>.Get().MoreGames();
    }
    #endregion
}
