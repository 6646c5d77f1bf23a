/*
 * A paged picker over DataManager.DamageDatas that works like the warship picker: the arrows move
 * curIndex, and UpdateUI shows the icon, the name and the unlock, select and selected controls. A
 * weapon is unlocked by coins or through a reward-ad callback, and a coin shortfall opens a popup
 * with a free-coin ad. The chosen weapon is read from GameManager.CurrentDamageType, but choosing
 * one here only sends a SelectDamageType notification carrying the index, and the view stays open.
 * Coins and DamageUnlock flags are saved with ES3 on each change.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SelectWeaponView : BaseView
{
    Button closebtn;
    Image weaponIcon;
    Text weaponName;
    Button leftarrowbtn;
    Button rightarrowbtn;
    /// <summary>
    /// adunlockbtn unlocks the shown weapon through an ad, while adbtn is the popup's free-coin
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
    /// Index into DamageDatas and DamageUnlock of the weapon on display.
    /// </summary>
    int curIndex;
    int price;

    /// <summary>
    /// Caches child controls by path and wires each button to its handler; the other methods rely
    /// on these fields.
    /// </summary>
    private void Awake()
    {
        closebtn = this.GetChildComponent<Button>("closebtn");
        closebtn.onClick.AddListener(() =>
        {
            Destroy();
        });

        weaponIcon = this.GetChildComponent<Image>("icon");
        weaponName = this.GetChildComponent<Text>("name");

        leftarrowbtn = this.GetChildComponent<Button>("left");
        leftarrowbtn.onClick.AddListener(() =>
        {
            SelectWeapon(-1);
        });
        rightarrowbtn = this.GetChildComponent<Button>("right");
        rightarrowbtn.onClick.AddListener(() =>
        {
            SelectWeapon(1);
        });

        adunlockbtn = this.GetChildComponent<Button>("btns/adbtn", false);
        adunlockbtn.onClick.AddListener(() =>
        {
            AdUnlockWeapon();
        });
        GameObject btnroot = GetChild("btns/btnroot", false);
        unlockbtn = this.GetChildComponent<Button>("unlockbtn", btnroot);
        unlockbtn.onClick.AddListener(() =>
        {
            UnlockWeapon();
        });

        unlockprice = this.GetChildComponent<Text>("price", unlockbtn.gameObject);

        selectbtn = this.GetChildComponent<Button>("selectbtn", btnroot);
        selectbtn.onClick.AddListener(() =>
        {
            SelectWeapon();
        });

        selected = GetChild("selected", btnroot);

        popup = GetChild("popup");
        root = GetChild("root", popup).transform;

        confirmbtn = this.GetChildComponent<Button>("confirmbtn", root.gameObject);
        // Resetting the scale to zero makes the next DOScale grow the popup from nothing.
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

        // A CurrentDamageType of -1 opens the pager at index 0; any other value is used directly
        // as the start index.
        curIndex = SingletonMonoBehaviour<GameManager>.Get().CurrentDamageType == -1 ? 0 : SingletonMonoBehaviour<GameManager>.Get().CurrentDamageType;

        UpdateUI();

        SingletonMonoBehaviour<AdManager>.Get().PlayNative();
    }

    void UpdateUI()
    {
        // curIndex stays within DamageDatas because the arrows hide at both ends and
        // SelectWeapon(int) checks the same bounds.
        weaponIcon.sprite = Singleton<DataManager>.Get().DamageDatas[curIndex].Icon;
        weaponName.text = Singleton<DataManager>.Get().DamageDatas[curIndex].Name;
        leftarrowbtn.gameObject.SetActive(curIndex != 0);
        rightarrowbtn.gameObject.SetActive(curIndex != Singleton<DataManager>.Get().DamageDatas.Length - 1);
        // Unlock buttons show only for a positively priced weapon that is still locked; at price 0
        // or less with the flag false, no action control shows.
        adunlockbtn.gameObject.SetActive(Singleton<DataManager>.Get().DamageDatas[curIndex].Price > 0 && Singleton<DataManager>.Get().DamageUnlock[curIndex] == false);
        unlockbtn.gameObject.SetActive(Singleton<DataManager>.Get().DamageDatas[curIndex].Price > 0 && Singleton<DataManager>.Get().DamageUnlock[curIndex] == false);
        price = Singleton<DataManager>.Get().DamageDatas[curIndex].Price;
        unlockprice.text = price.ToString();
        // These compare against CurrentDamageType, which this view reads but never writes.
        selectbtn.gameObject.SetActive(Singleton<DataManager>.Get().DamageUnlock[curIndex] == true && curIndex != SingletonMonoBehaviour<GameManager>.Get().CurrentDamageType);
        selected.SetActive(Singleton<DataManager>.Get().DamageUnlock[curIndex] == true && curIndex == SingletonMonoBehaviour<GameManager>.Get().CurrentDamageType);
    }

    /// <summary>
    /// Example with 3 weapons: at index 2, direction 1 returns; at index 1 it moves to 2, and the
    /// right arrow hides.
    /// </summary>
    void SelectWeapon(int direction)
    {
        if (direction == -1 && curIndex == 0 || direction == 1 && curIndex == Singleton<DataManager>.Get().DamageDatas.Length - 1)
        {
            return;
        }

        curIndex += direction;

        UpdateUI();
    }

    /// <summary>
    /// Charges the cached price only when Coin is at least price; otherwise it only scales the
    /// popup in over 0.2 s.
    /// </summary>
    void UnlockWeapon()
    {
        if (Singleton<DataManager>.Get().Coin < price)
        {
            popup.SetActive(true);

            root.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutQuad);

            return;
        }

        Singleton<DataManager>.Get().Coin -= price;
        ES3.Save<int>("Coin", Singleton<DataManager>.Get().Coin);
        UINotify.Get().SendNotification(UIEvent.UpdateCoin);

        Singleton<DataManager>.Get().DamageUnlock[curIndex] = true;
        ES3.Save<bool[]>("DamageUnlock", Singleton<DataManager>.Get().DamageUnlock);

        // Index 2 also sends UpdateAdBtn, and every coin unlock then sends UpdateAdIcon.
        if (curIndex == 2)
        {
            UINotify.Get().SendNotification(UIEvent.UpdateAdBtn);
        }

        UINotify.Get().SendNotification(UIEvent.UpdateAdIcon);

        // Controls are set by hand rather than through UpdateUI, leaving the arrows and selected
        // marker unchanged.
        adunlockbtn.gameObject.SetActive(false);
        unlockbtn.gameObject.SetActive(false);
        selectbtn.gameObject.SetActive(true);
    }

    void AdUnlockWeapon()
    {
        // Kept at the click, so paging during the ad neither unlocks nor shows another weapon.
        int index = curIndex;
        SingletonMonoBehaviour<AdManager>.Get().PlayRewardVideo(() => 
        {
            Singleton<DataManager>.Get().DamageUnlock[index] = true;
            ES3.Save<bool[]>("DamageUnlock", Singleton<DataManager>.Get().DamageUnlock);
            if (index != curIndex)
                return;

            adunlockbtn.gameObject.SetActive(false);
            unlockbtn.gameObject.SetActive(false);
            selectbtn.gameObject.SetActive(true);
        });
    }

    /// <summary>
    /// Choosing the current weapon does nothing; otherwise it swaps selectbtn for the selected
    /// marker and sends SelectDamageType with curIndex, without writing CurrentDamageType or
    /// closing the view.
    /// </summary>
    void SelectWeapon()
    {
        if (curIndex == SingletonMonoBehaviour<GameManager>.Get().CurrentDamageType)
        {
            return;
        }

        selectbtn.gameObject.SetActive(false);
        selected.SetActive(true);

        UINotify.Get().SendNotification(UIEvent.SelectDamageType, curIndex);
    }

    /// <summary>
    /// Adds 10000 coins only in the reward-ad callback, saves and broadcasts them, and closes the
    /// popup like confirm; the unlock is not retried.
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
