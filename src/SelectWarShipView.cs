/*
 * A paged picker over DataManager.WarShipDatas: the arrows move curIndex, and UpdateUI redraws the
 * icon, the name and which of the unlock, select and selected controls show, based on the unlock
 * flags and the chosen ship. A ship is unlocked by paying coins or inside a reward-ad callback;
 * when coins fall short, a popup scales in and offers a coin reward ad instead. Coins and unlock
 * flags are saved with ES3 right after each change, and coin changes are broadcast with
 * UpdateCoin. Choosing a different ship saves it, opens the loading view, broadcasts and runs a
 * restart, and closes this view.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SelectWarShipView : BaseView
{
    Button closebtn;
    Image warshipIcon;
    Text warshipName;
    Button leftarrowbtn;
    Button rightarrowbtn;
    /// <summary>
    /// adunlockbtn unlocks the shown ship through an ad, while adbtn below is the popup's free-coin
    /// button.
    /// </summary>
    Button adunlockbtn;
    Button unlockbtn;
    Text unlockprice;
    Button selectbtn;
    GameObject selected;
    GameObject popup;
    Transform root;
    Button confirmbtn;
    Button adbtn;

    /// <summary>
    /// Index into both WarShipDatas and WarShipUnlock of the ship on display, which can differ from
    /// DataManager.WarShip, the chosen ship.
    /// </summary>
    int curIndex;
    /// <summary>
    /// Price of the shown ship, cached by UpdateUI and charged by UnlockWarShip.
    /// </summary>
    int price;

    /// <summary>
    /// Caches child controls by path and wires each button to its handler; UpdateUI and the unlock
    /// methods rely on these fields being set.
    /// </summary>
    private void Awake()
    {
        closebtn = this.GetChildComponent<Button>("closebtn");
        closebtn.onClick.AddListener(() =>
        {
            Destroy();
        });

        warshipIcon = this.GetChildComponent<Image>("icon");
        warshipName = this.GetChildComponent<Text>("name");

        leftarrowbtn = this.GetChildComponent<Button>("left");
        leftarrowbtn.onClick.AddListener(() =>
        {
            SelectWarShip(-1);
        });
        rightarrowbtn = this.GetChildComponent<Button>("right");
        rightarrowbtn.onClick.AddListener(() =>
        {
            SelectWarShip(1);
        });

        adunlockbtn = this.GetChildComponent<Button>("btns/adbtn", false);
        adunlockbtn.onClick.AddListener(() =>
        {
            AdUnlockWarShip();
        });
        GameObject btnroot = GetChild("btns/btnroot", false);
        unlockbtn = this.GetChildComponent<Button>("unlockbtn", btnroot);
        unlockbtn.onClick.AddListener(() =>
        {
            UnlockWarShip();
        });

        unlockprice = this.GetChildComponent<Text>("price", unlockbtn.gameObject);

        selectbtn = this.GetChildComponent<Button>("selectbtn", btnroot);
        selectbtn.onClick.AddListener(() =>
        {
            SelectWarShip();
        });

        selected = GetChild("selected", btnroot);

        popup = GetChild("popup");
        root = GetChild("root", popup).transform;

        confirmbtn = this.GetChildComponent<Button>("confirmbtn", root.gameObject);
        // Closing also resets the root scale to zero, so the next DOScale in UnlockWarShip grows
        // the popup from nothing again.
        confirmbtn.onClick.AddListener(() =>
        {
            popup.SetActive(false);
            root.localScale = Vector3.zero;
        });
        adbtn = this.GetChildComponent<Button>("adbtn", root.gameObject);
        adbtn.onClick.AddListener(() =>
        {
            FreeCoin();
        });
    }

    protected override void OnInit()
    {
        base.OnInit();

        // Paging starts at the currently chosen ship.
        curIndex = Singleton<DataManager>.Get().WarShip;

        UpdateUI();

        SingletonMonoBehaviour<AdManager>.Get().PlayNative();
    }

    void UpdateUI()
    {
        // curIndex stays in 0..Length-1 because the arrows hide at the ends and SelectWarShip
        // checks the same bounds.
        warshipIcon.sprite = Singleton<DataManager>.Get().WarShipDatas[curIndex].Icon;
        warshipName.text = Singleton<DataManager>.Get().WarShipDatas[curIndex].Name;
        leftarrowbtn.gameObject.SetActive(curIndex != 0);
        rightarrowbtn.gameObject.SetActive(curIndex != Singleton<DataManager>.Get().WarShipDatas.Length - 1);
        // Both unlock buttons show only for a ship with a positive price that is still locked; a
        // ship with price 0 or less and a false flag shows none of the unlock, select or selected
        // controls.
        adunlockbtn.gameObject.SetActive(Singleton<DataManager>.Get().WarShipDatas[curIndex].Price > 0 && Singleton<DataManager>.Get().WarShipUnlock[curIndex] == false);
        unlockbtn.gameObject.SetActive(Singleton<DataManager>.Get().WarShipDatas[curIndex].Price > 0 && Singleton<DataManager>.Get().WarShipUnlock[curIndex] == false);
        price = Singleton<DataManager>.Get().WarShipDatas[curIndex].Price;
        unlockprice.text = price.ToString();
        // Select shows for an unlocked ship other than the chosen one, and selected marks the
        // chosen one, so at most one of the two is visible.
        selectbtn.gameObject.SetActive(Singleton<DataManager>.Get().WarShipUnlock[curIndex] == true && curIndex != Singleton<DataManager>.Get().WarShip);
        selected.SetActive(Singleton<DataManager>.Get().WarShipUnlock[curIndex] == true && curIndex == Singleton<DataManager>.Get().WarShip);
    }

    /// <summary>
    /// Example with 5 ships: at index 4, direction 1 returns without a redraw; at index 3 it moves
    /// to 4, and UpdateUI then hides the right arrow.
    /// </summary>
    void SelectWarShip(int direction)
    {
        if (direction == -1 && curIndex == 0 || direction == 1 && curIndex == Singleton<DataManager>.Get().WarShipDatas.Length - 1)
        {
            return;
        }

        curIndex += direction;

        UpdateUI();
    }

    /// <summary>
    /// Buys the shown ship at the price that UpdateUI cached; with 300 coins against a price of
    /// 500, it only opens the popup with a 0.2 s scale-in and charges nothing.
    /// </summary>
    void UnlockWarShip()
    {
        if (Singleton<DataManager>.Get().Coin < price)
        {
            popup.SetActive(true);

            root.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutQuad);

            return;
        }

        // The coin deduction is saved and broadcast before the unlock flag is set and saved.
        Singleton<DataManager>.Get().Coin -= price;
        ES3.Save<int>("Coin", Singleton<DataManager>.Get().Coin);
        UINotify.Get().SendNotification(UIEvent.UpdateCoin);

        Singleton<DataManager>.Get().WarShipUnlock[curIndex] = true;
        ES3.Save<bool[]>("WarShipUnlock", Singleton<DataManager>.Get().WarShipUnlock);

        // Unlocking index 2 also sends UpdateAdBtn.
        if (curIndex == 2)
        {
            UINotify.Get().SendNotification(UIEvent.UpdateAdBtn);
        }

        // The controls are switched here rather than through UpdateUI, so the arrows and the
        // selected marker stay as they were.
        adunlockbtn.gameObject.SetActive(false);
        unlockbtn.gameObject.SetActive(false);
        selectbtn.gameObject.SetActive(true);
    }

    void AdUnlockWarShip()
    {
        // The unlock runs only in the reward callback, and it uses the ship shown at the time of
        // the click, so paging during the ad neither unlocks nor shows another ship.
        int index = curIndex;
        SingletonMonoBehaviour<AdManager>.Get().PlayRewardVideo(() => 
        {
            Singleton<DataManager>.Get().WarShipUnlock[index] = true;
            ES3.Save<bool[]>("WarShipUnlock", Singleton<DataManager>.Get().WarShipUnlock);
            if (index != curIndex)
                return;

            adunlockbtn.gameObject.SetActive(false);
            unlockbtn.gameObject.SetActive(false);
            selectbtn.gameObject.SetActive(true);
        });
    }

    /// <summary>
    /// Re-choosing the current ship does nothing; otherwise the index is saved under the key
    /// "Planet" before the loading view and the restart, and the view destroys itself last.
    /// </summary>
    void SelectWarShip()
    {
        if (curIndex == Singleton<DataManager>.Get().WarShip)
        {
            return;
        }

        Singleton<DataManager>.Get().WarShip = curIndex;
        ES3.Save<int>("Planet", Singleton<DataManager>.Get().WarShip);

        Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Loading);

        UINotify.Get().SendNotification(UIEvent.RestartGame);
        SingletonMonoBehaviour<GameManager>.Get().Restart();

        this.Destroy();
    }

    /// <summary>
    /// Grants 10000 coins only inside the reward-ad callback, then saves and broadcasts them and
    /// closes the popup the same way confirm does; it does not retry the unlock.
    /// </summary>
    void FreeCoin()
    {
        SingletonMonoBehaviour<AdManager>.Get().PlayRewardVideo(() =>
        {
            Singleton<DataManager>.Get().Coin += 10000;
            ES3.Save<int>("Coin", Singleton<DataManager>.Get().Coin);
            UINotify.Get().SendNotification(UIEvent.UpdateCoin);
            popup.SetActive(false);
            root.localScale = Vector3.zero;
        });
    }
}
