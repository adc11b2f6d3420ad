/*
 * Drives the weapon shop screen: it reads and changes the current ShopItem through
 * Manager.weaponShop3D and shows its name, its price or equip state, and three stat bars. The
 * previous and next buttons store the outgoing item in mPreviousItem before switching, so
 * ItemChanged can slide the bars from old to new values. They also lock the arrows and the drag
 * surface until ItemMovementFinished unlocks them. Buying deducts Manager.points, saves the shop
 * status and counts the cash text down, while a buy without enough funds blinks the cash instead.
 * Drag events are passed to the 3D shop for manual rotation.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class Menu_Weapon : MonoBehaviour {

    private Text mItemName;
    private Text mCurrentCash;
    private Text mStat1Label;
    private Text mStat2Label;
    private Text mStat3Label;
    private Image mStatLevel1;
    private Image mStatLevel2;
    private Image mStatLevel3;
    private Text mBuyEquipBtnText;
    // Animation stuff
    private ShopItem mPreviousItem;


    /// <summary>
    /// Each child path must exist under this object, or Find returns null and the GetComponent call
    /// on it throws.
    /// </summary>
    void Start () {
        // Components to set info
        mItemName = transform.Find("ItemName").GetComponent<Text>();
        mCurrentCash = transform.Find("CurrentCash").GetComponent<Text>();
        mStat1Label = transform.Find("Weapon_stats/Stat1").GetComponent<Text>();
        mStat2Label = transform.Find("Weapon_stats/Stat2").GetComponent<Text>();
        mStat3Label = transform.Find("Weapon_stats/Stat3").GetComponent<Text>();
        mStatLevel1 = transform.Find("Weapon_stats/stat1_bcg/stat_level").GetComponent<Image>();
        mStatLevel2 = transform.Find("Weapon_stats/stat2_bcg/stat_level").GetComponent<Image>();
        mStatLevel3 = transform.Find("Weapon_stats/stat3_bcg/stat_level").GetComponent<Image>();
        mBuyEquipBtnText = transform.Find("Weapon_stats/Buy_Equip_Button/Text").GetComponent<Text>();

        // Set weapons screen
        Manager.weaponShop3D.Show (true);
        Manager.weaponShop3D.RegisterMenuWeapon (this);

        // Set current item info
        mPreviousItem = Manager.weaponShop3D.GetCurrentItem();
        // mPreviousItem must be set before this call: ItemChanged reads its type even when
        // animateStats is false, so a null would throw.
        ItemChanged (false);
        mCurrentCash.text = Manager.points.GetPoints() + " $";
    }


    void Update()
    {

    }


    public void OnBackPressed()
    {
        Manager.audioManager.PlaySound2D ("click", 1f, false, false);

        // Hide screen
        Manager.weaponShop3D.Show (false);

        // Main Menu
        Manager.menuManager.SetScreen ("Menu_Main");
    }


    public void OnPreviousPressed()
    {
        // Captured before SwitchItem, so AnimateStats interpolates from the outgoing item's stats.
        mPreviousItem = Manager.weaponShop3D.GetCurrentItem();

        // Stop money animation and gun stats animation
        StopAllCoroutines();
        // Stopping coroutines can cut a blink while the cash is hidden or a count-down partway
        // through, so the final points text and its visibility are restored here.
        mCurrentCash.text = Manager.points.GetPoints() + " $";
        mCurrentCash.gameObject.SetActive(true);

        Manager.audioManager.PlaySound2D ("click", 1f, false, false);

        Manager.weaponShop3D.SwitchItem (-1);
        ItemChanged ();

        // The arrows and the drag image stay inert until ItemMovementFinished runs, so another
        // switch or drag cannot start while the item is still moving.
        transform.Find ("Button_arrow_left").GetComponent<Button> ().interactable = false;
        transform.Find ("Button_arrow_right").GetComponent<Button> ().interactable = false;
        transform.Find ("Image").GetComponent<Image> ().raycastTarget = false;
    }


    /// <summary>
    /// Same sequence as OnPreviousPressed, stepping one item forward.
    /// </summary>
    public void OnNextPressed()
    {
        mPreviousItem = Manager.weaponShop3D.GetCurrentItem();

        // Stop money animation and gun stats animation
        StopAllCoroutines();
        mCurrentCash.text = Manager.points.GetPoints() + " $";
        mCurrentCash.gameObject.SetActive(true);

        Manager.audioManager.PlaySound2D ("click", 1f, false, false);

        Manager.weaponShop3D.SwitchItem (1);
        ItemChanged ();

        transform.Find ("Button_arrow_left").GetComponent<Button> ().interactable = false;
        transform.Find ("Button_arrow_right").GetComponent<Button> ().interactable = false;
        transform.Find ("Image").GetComponent<Image> ().raycastTarget = false;
    }


    /// <summary>
    /// Refreshes the whole panel for the current item. The default animateStats true is used after
    /// previous or next, so the bars slide from the old item; Start and OnBuyEquipButton pass false
    /// to set them at once.
    /// </summary>
    public void ItemChanged(bool animateStats = true)
    {
        // Set screen arrows
        ShowHideSwitchButtons();

        // Set name and description
        ShopItem item = Manager.weaponShop3D.GetCurrentItem ();
        mItemName.text = item.itemName;

        // Set item status ("EQUIP" or price)
        if (item.mOwned && !item.mEquipped) {
            // The three checks cover every owned and equipped combination, so exactly one label is
            // written: owned and not equipped shows EQUIP, owned and equipped shows EQUIPPED as
            // maroon rich text, and unowned shows the price, e.g. 500 gives "500 $".
            mBuyEquipBtnText.text = "EQUIP";
        }
        if (item.mOwned && item.mEquipped) {
            mBuyEquipBtnText.text = "<color=maroon>EQUIPPED</color>";
        }
        if (item.mOwned == false) {
            mBuyEquipBtnText.text = item.price + " $";
        }

        // Set special stats
        if (item.type == ShopItem.ItemType.Weapon) {
            mStat1Label.text = "Rate of fire";
            mStat2Label.text = "Stability";
            mStat3Label.text = "Zoom";

            // Animate stats
            if (mPreviousItem.type == ShopItem.ItemType.Weapon && animateStats) {
                // Bars only slide when the previous item was also a weapon; otherwise the fills
                // below are set directly to the new values.
                StartCoroutine (AnimateStats (ShopItem.ItemType.Weapon));
            }
            // Set stats without animation
            else {
                mStatLevel1.fillAmount = item.rateOfFire;
                mStatLevel2.fillAmount = item.stability;
                mStatLevel3.fillAmount = item.zoom;
            }
            
        }
        // Not an else: an item of any other type leaves the labels and fills as they were.
        if (item.type == ShopItem.ItemType.Booster) {
            mStat1Label.text = "Focus duration";
            mStat2Label.text = "Focus recharge";
            mStat3Label.text = "Focus strength";

            // Animate stats
            if (mPreviousItem.type == ShopItem.ItemType.Booster && animateStats) {
                StartCoroutine (AnimateStats (ShopItem.ItemType.Booster));
            }
            // Set stats without animation
            else {
                mStatLevel1.fillAmount = item.focusDuration;
                mStatLevel2.fillAmount = item.focusRecharge;
                mStatLevel3.fillAmount = item.focusPower;
            }
        }
    }


    /// <summary>
    /// Re-enables what OnPreviousPressed and OnNextPressed disabled; until it runs, the arrows are
    /// non-interactable and the drag image ignores raycasts.
    /// </summary>
    public void ItemMovementFinished()
    {
        // Avoid player pressing next before object is in standby position
        transform.Find ("Button_arrow_left").GetComponent<Button> ().interactable = true;
        transform.Find ("Button_arrow_right").GetComponent<Button> ().interactable = true;
        transform.Find ("Image").GetComponent<Image> ().raycastTarget = true;
    }


    public void ShowHideSwitchButtons()
    {
        // The left arrow is hidden on the first item and the right arrow on the last.
        transform.Find ("Button_arrow_left").gameObject.SetActive (Manager.weaponShop3D.IsCurrentFirst() == false);
        transform.Find ("Button_arrow_right").gameObject.SetActive (Manager.weaponShop3D.IsCurrentLast() == false); 
    }


    public void OnBuyEquipButton()
    {
        // The two ifs are independent. A purchase sets mOwned in the second block, after the first
        // was already checked, so buying does not also equip; the label then reads EQUIP.
        ShopItem item = Manager.weaponShop3D.GetCurrentItem();

        // Item was not owned before but we own it now
        if (item.mOwned && !item.mEquipped) {
            Manager.audioManager.PlaySound2D ("Equip", 1f, false, false);
            // Other items of the same type are unequipped before this one is marked equipped and
            // the status is saved.
            Manager.weaponShop3D.UnequipItems(item.type);
            item.mEquipped = true;
            Manager.weaponShop3D.SaveStatus();
        }
        // Player clicked to Buy it
        if (item.mOwned == false) {
            // Not enough points
            if (Manager.points.GetPoints () < item.price) {
                Manager.audioManager.PlaySound2D ("insufficient_funds", 1f, false, false);
                // Stops a running count-down or blink so the new blink starts fresh; CashBlink
                // always ends with the text visible.
                StopAllCoroutines ();
                StartCoroutine (CashBlink ());
            }
            // There is enough money
            else {
                // Steam stuff
                bool hasAllWeapons = Manager.weaponShop3D.HasAllWeapons();

                // Buy
                Manager.audioManager.PlaySound2D ("purchase", 1f, false, false);
                // hasAllWeapons was read before mOwned changed, so the achievement below is
                // attempted only on the purchase that completes the set.
                item.mOwned = true;
                // Both arguments are evaluated before DecreasePoints runs, so the count-down goes
                // from the old total to the old total minus the price, e.g. 1000 with a price of
                // 400 runs from 1000 to 600.
                StartCoroutine (DecreaseCash (Manager.points.GetPoints (), Manager.points.GetPoints () - item.price));
                Manager.points.DecreasePoints (item.price);
                Manager.weaponShop3D.SaveStatus();

                // Steam stuff: Check achievements
                if(!hasAllWeapons && Manager.weaponShop3D.HasAllWeapons() && SteamManager.Initialized)
                {
                    // Only reached when SteamManager reports it is initialized; StoreStats sends
                    // the newly set achievement.
                    Steamworks.SteamUserStats.SetAchievement("WEAPONS_MASTER");
                    Steamworks.SteamUserStats.StoreStats();
                }
            }
        }

        ItemChanged (false);
    }


    private IEnumerator CashBlink()
    {
        // Three cycles of 0.25 s hidden and 0.25 s shown, 1.5 s in all, ending visible. Realtime
        // waits keep it running when timeScale is 0.
        int blinks = 0;
        while (blinks < 3) {
            mCurrentCash.gameObject.SetActive (false);
            yield return new WaitForSecondsRealtime (0.25f);

            mCurrentCash.gameObject.SetActive (true);
            yield return new WaitForSecondsRealtime (0.25f);

            blinks++;
        }
    }


    /// <summary>
    /// Ease-out count-down over one second of real time: at t = 0.5, tt = 0.75, so 1000 to 400
    /// shows 550. t stops at 1, so the final text is targetCash.
    /// </summary>
    private IEnumerator DecreaseCash(int previous, int targetCash)
    {
        int currentCash = 0;
        float t = 0f, tt = 0f;
        while (t < 1f) {
            t = Mathf.Min(t + Time.unscaledDeltaTime, 1f);
            tt = t * (2f - t);
            // The int cast truncates, so fractional amounts are shown rounded toward zero.
            currentCash = (int)Mathf.Lerp (previous, targetCash, tt);
            mCurrentCash.text = currentCash + " $"; 
            yield return null;
        }
    }


    public void OnStartDragging()
    {
        Manager.weaponShop3D.OnStartDragWeapon ();
    }


    public void OnEndDragging()
    {
        Manager.weaponShop3D.OnEndDrag ();
    }


    public void OnDragging(BaseEventData data)
    {
        // Drag events from the event system carry PointerEventData; delta is the pointer movement
        // in pixels since the previous event.
        PointerEventData pointerData = (PointerEventData)data;
        Manager.weaponShop3D.RotateManually (pointerData.delta.x, pointerData.delta.y);
    }


    // *********************************************************
    // Animations
    // *********************************************************
    IEnumerator AnimateStats(ShopItem.ItemType type)
    {
        float t = 0f;
        float tt = 0f;
        while (t < 1f)
        {
            // t advances in real time over MItemMoveTime, so the bars move for as long as the item
            // does. tt = t(2 - t) eases out, e.g. at t = 0.5 a bar going from 0.2 to 0.6 shows
            // 0.5.
            t += Time.unscaledDeltaTime / Manager.weaponShop3D.MItemMoveTime;
            tt = t * (2f - t);

            // The current item is re-read every frame, while the start values come from
            // mPreviousItem, captured before the switch.
            ShopItem item = Manager.weaponShop3D.GetCurrentItem ();
            if (type == ShopItem.ItemType.Weapon) {
                mStatLevel1.fillAmount = Mathf.Lerp (mPreviousItem.rateOfFire, item.rateOfFire, tt);
                mStatLevel2.fillAmount = Mathf.Lerp (mPreviousItem.stability, item.stability, tt);
                mStatLevel3.fillAmount = Mathf.Lerp (mPreviousItem.zoom, item.zoom, tt);
            }
            if (type == ShopItem.ItemType.Booster) {
                mStatLevel1.fillAmount = Mathf.Lerp (mPreviousItem.focusDuration, item.focusDuration, tt);
                mStatLevel2.fillAmount = Mathf.Lerp (mPreviousItem.focusRecharge, item.focusRecharge, tt);
                mStatLevel3.fillAmount = Mathf.Lerp (mPreviousItem.focusPower, item.focusPower, tt);
            }

            yield return null;
        }
    }
}
