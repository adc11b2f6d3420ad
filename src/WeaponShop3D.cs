/*
 * Treats every child of this object as a ShopItem, in hierarchy order, and registers itself in
 * Manager.weaponShop3D at Start. Start loads owned and equipped flags from PlayerPrefs, lines the
 * items up around the current index and hides their models. SwitchItem clamps the index and
 * animates the row with MoveItems, which calls back the registered Menu_Weapon when done. Drag
 * rotation acts only between OnStartDragWeapon and OnEndDrag. Ownership and equip changes stay in
 * memory until SaveStatus writes them.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The shop's 3D display: its ShopItem children in order, laid out side by side and moved so the
/// current item stands at the centre. Owned and equipped states are kept in PlayerPrefs.
/// </summary>
public class WeaponShop3D : MonoBehaviour
{
    /// <summary>
    /// Distance along local x between neighbouring items.
    /// </summary>
    public float itemSpacing = 2f;

    /// <summary>
    /// Seconds for one move, read by other code through MItemMoveTime.
    /// </summary>
    private float mItemMoveTime = 0.5f;
    /// <summary>
    /// Not saved, so the display always opens on the first child.
    /// </summary>
    private int mCurrentItem;
    private Menu_Weapon mMenuWeapon;
    private bool mDragging;
    /// <summary>
    /// Degrees of model rotation per unit of drag.
    /// </summary>
    private float mRotateSpeed = 0.5f;

    public float MItemMoveTime
    {
        get { return mItemMoveTime; }
    }

    void Start()
    {
        Manager.weaponShop3D = this;

        LoadStatus();
        PlaceItems(mCurrentItem);
        Show(false);
    }

    private ShopItem GetItem(int i)
    {
        // Every child must carry a ShopItem; otherwise this gives null and the caller's member
        // access throws.
        return transform.GetChild(i).GetComponent<ShopItem>();
    }

    public void Show(bool show)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            // Only each item's first child, its model, is toggled, so the items themselves stay
            // active and keep their place.
            GetItem(i).transform.GetChild(0).gameObject.SetActive(show);
        }
    }

    public void RegisterMenuWeapon(Menu_Weapon menu)
    {
        mMenuWeapon = menu;
    }

    public ShopItem GetCurrentItem()
    {
        return GetItem(mCurrentItem);
    }

    /// <summary>
    /// Moves by step without wrapping; the registered menu hears when the item has arrived.
    /// </summary>
    public void SwitchItem(int step)
    {
        int previous = mCurrentItem;
        // For example with 5 items at index 4, a step of +1 stays at 4; the move still runs and
        // the menu still hears that it finished.
        mCurrentItem = Mathf.Clamp(mCurrentItem + step, 0, transform.childCount - 1);
        // Cancels a move in progress; the new move starts from the layout of the previous index,
        // not from where the row stood mid-move.
        StopAllCoroutines();
        StartCoroutine(MoveItems(previous, mCurrentItem));
    }

    /// <summary>
    /// Float indices let the row stand between two items during the move.
    /// </summary>
    IEnumerator MoveItems(float from, float to)
    {
        float t = 0f;
        while (t < 1f)
        {
            // Unscaled time keeps moving while the game is paused; t may pass 1, but SmoothStep
            // clamps it, so the last layout sits exactly on to.
            t += Time.unscaledDeltaTime / mItemMoveTime;
            PlaceItems(Mathf.Lerp(from, to, Mathf.SmoothStep(0f, 1f, t)));
            yield return null;
        }

        if (mMenuWeapon != null)
            mMenuWeapon.ItemMovementFinished();
    }

    /// <summary>
    /// Lays the items out so the one at index centre stands at the display's origin.
    /// </summary>
    private void PlaceItems(float centre)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            // For example with spacing 2 and centre 1.5, item 0 stands at -3, item 1 at -1 and
            // item 2 at 1.
            GetItem(i).transform.localPosition = new Vector3((i - centre) * itemSpacing, 0f, 0f);
        }
    }

    public bool IsCurrentFirst()
    {
        return mCurrentItem == 0;
    }

    public bool IsCurrentLast()
    {
        return mCurrentItem == transform.childCount - 1;
    }

    public ShopItem GetEquippedItem(ShopItem.ItemType type)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            ShopItem item = GetItem(i);
            // Returns the first equipped item of the type in child order, or null when none is
            // equipped.
            if (item.type == type && item.mEquipped)
                return item;
        }
        return null;
    }

    public void UnequipItems(ShopItem.ItemType type)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            if (GetItem(i).type == type)
                GetItem(i).mEquipped = false;
        }
    }

    public bool HasAllWeapons()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            // Only Weapon items are checked, so a shop with no weapons gives true.
            if (GetItem(i).type == ShopItem.ItemType.Weapon && !GetItem(i).mOwned)
                return false;
        }
        return true;
    }

    public void SaveStatus()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            ShopItem item = GetItem(i);
            // Keys are built from item.ID, so IDs must differ between children.
            PlayerPrefs.SetInt("item_owned_" + item.ID, item.mOwned ? 1 : 0);
            PlayerPrefs.SetInt("item_equipped_" + item.ID, item.mEquipped ? 1 : 0);
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Where nothing is saved, the first weapon and the first booster are owned and equipped.
    /// </summary>
    private void LoadStatus()
    {
        bool weaponFound = false;
        bool boosterFound = false;
        for (int i = 0; i < transform.childCount; i++)
        {
            ShopItem item = GetItem(i);
            // Only the owned key decides whether an item has saved data; the equipped key is read
            // with it and gives 0, not equipped, if absent.
            if (PlayerPrefs.HasKey("item_owned_" + item.ID))
            {
                item.mOwned = PlayerPrefs.GetInt("item_owned_" + item.ID) == 1;
                item.mEquipped = PlayerPrefs.GetInt("item_equipped_" + item.ID) == 1;
            }
            else
            {
                // Every type other than Weapon counts as a booster here; for example with weapon
                // A, booster B and weapon C and nothing saved, A and B start owned and equipped
                // and C does not.
                bool first = item.type == ShopItem.ItemType.Weapon ? !weaponFound : !boosterFound;
                item.mOwned = first;
                item.mEquipped = first;
            }

            // Saved items also set these flags, so a new item after a saved one of its kind is not
            // given for free.
            if (item.type == ShopItem.ItemType.Weapon)
                weaponFound = true;
            else
                boosterFound = true;
        }
    }

    public void OnStartDragWeapon()
    {
        mDragging = true;
    }

    public void OnEndDrag()
    {
        mDragging = false;
    }

    public void RotateManually(float dx, float dy)
    {
        if (!mDragging)
            return;

        Transform model = GetCurrentItem().transform.GetChild(0);
        // The drag rotation is applied in front of the current one, so it turns the model about
        // the item's own axes: dy about x, dx about y.
        model.localRotation = Quaternion.Euler(dy * mRotateSpeed, -dx * mRotateSpeed, 0f) * model.localRotation;
    }
}
