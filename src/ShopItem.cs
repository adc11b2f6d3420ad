using UnityEngine;

/// <summary>
/// One item of the shop, a child of WeaponShop3D; its first child's name names the item's prefabs
/// (weapon model, scope, animator, bullet). Stats run from 0 to 1; zoom and focusPower take 0.33,
/// 0.66 or 1.
/// </summary>
public class ShopItem : MonoBehaviour
{
    public enum ItemType
    {
        Weapon,
        Booster
    }

    public string itemName;
    public int price;
    public ItemType type;
    public int ID;
    public string shoot_sound;

    // Weapon stats
    public float rateOfFire;
    public float stability;
    public float zoom;

    // Booster stats
    public float focusDuration;
    public float focusRecharge;
    public float focusPower;

    public bool mOwned;
    public bool mEquipped;
}
