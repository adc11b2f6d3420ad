/*
 * Drives the weapon shop through scripted clicks and waits. It checks the visible labels, the cash
 * stored under the "csh" player pref, and the owned and equipped flags on each ShopItem. Each test
 * seeds the cash first and then opens the shop from the main menu, so it starts on the first
 * weapon with a known balance. The first test also restarts the game to check that purchases last
 * and that the equipped weapon reaches the shooter.
 */
using Steamworks;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
    /// <summary>
    /// The cash must be written before Start so the game reads it on launch. The half-second wait
    /// lets the shop screen open before any clicks.
    /// </summary>
    void StartWithCash(int cash)
    {
        PlayerPrefs.SetInt("csh", cash);
        Start();
        Run("click MenuCanvas/Menu_Main OnWeaponMenuPressed", "wait 0.5");
    }

    const string Shop = "MenuCanvas/Menu_Weapon";

    [Fact]
    public void BuyingAWeaponTakesItsPriceAndEquippingItLastsAcrossARestart()
    {
        StartWithCash(17000);
        string look = Program.Look();
        Assert.Contains(Shop + "/ItemName: Hunting Rifle", look);
        Assert.Contains(Shop + "/CurrentCash: 17000 $", look);
        // The first item has no left arrow, so the shop opens at the start of its list.
        Assert.Null(GameObject.Find(Shop + "/Button_arrow_left"));

        Run("click " + Shop + " OnNextPressed");
        // Browsing locks the right arrow until the change of item ends, and 0.6 seconds is enough
        // to unlock it.
        Assert.False(Find<UnityEngine.UI.Button>(Shop + "/Button_arrow_right").interactable);
        Run("wait 0.6");
        Assert.True(Find<UnityEngine.UI.Button>(Shop + "/Button_arrow_right").interactable);
        look = Program.Look();
        Assert.Contains(Shop + "/ItemName: Sniper Rifle", look);
        Assert.Contains(Shop + "/Weapon_stats/Buy_Equip_Button/Text: 4000 $", look);
        Assert.Contains(Shop + "/Weapon_stats/Stat3: Zoom", look);

        Run("click " + Shop + " OnBuyEquipButton", "wait 1.1");
        look = Program.Look();
        // 17000 less the Sniper Rifle's 4000 price leaves 13000, and the button then offers to
        // equip it.
        Assert.Contains(Shop + "/CurrentCash: 13000 $", look);
        Assert.Contains(Shop + "/Weapon_stats/Buy_Equip_Button/Text: EQUIP", look);
        Assert.Equal(13000, PlayerPrefs.GetInt("csh"));
        // The menu's Points label is checked for the new total only after a 27 second wait.
        Run("wait 27");
        Assert.Contains("MenuCanvas/Points: 13000 $", Program.Look());

        Run("click " + Shop + " OnBuyEquipButton");
        Assert.Contains("Buy_Equip_Button/Text: <color=maroon>EQUIPPED</color>", Program.Look());

        // The last weapon completes the set; the next arrow right after the purchase shows the
        // cash left.
        Run("click " + Shop + " OnNextPressed", "wait 0.6", "click " + Shop + " OnBuyEquipButton", "wait 0.3");
        // The balance falls from 13000 to 1000, so the last weapon cost 12000.
        Run("click " + Shop + " OnPreviousPressed", "wait 1.1");
        Assert.Contains(Shop + "/CurrentCash: 1000 $", Program.Look());
        Assert.Contains("WEAPONS_MASTER", SteamUserStats.achievements);
        Run("click " + Shop + " OnBackPressed", "wait 0.1");
        Assert.Equal("Menu_Main", Manager.menuManager.GetCurrentScreen().name);

        // A second Start reloads saved state. The Sniper Rifle is still equipped rather than the
        // last weapon, because buying does not equip.
        Start();
        ShopItem sniper = Manager.weaponShop3D.GetEquippedItem(ShopItem.ItemType.Weapon);
        Assert.Equal("Sniper Rifle", sniper.itemName);
        Assert.True(sniper.mOwned);
        PlaySpot("Forest");
        Assert.Equal(2, Manager.shooter.MWeapon.zoomStepMax);
        Assert.NotNull(GameObject.Find("Shooter/Body/Arms/ArmsMove/Weapon/Armature.001/weapon/sniper_rifle(Clone)"));
    }

    [Fact]
    public void AnItemTooDearIsRefused()
    {
        // 1000 is below the Sniper Rifle's 4000 price, so the buy click is refused.
        StartWithCash(1000);
        Run("click " + Shop + " OnNextPressed", "wait 0.6", "click " + Shop + " OnBuyEquipButton");

        Assert.False(Manager.weaponShop3D.GetCurrentItem().mOwned);
        Assert.Equal(1000, Manager.points.GetPoints());
        Assert.True(GameObject.Find("Manager/AudioManager/insufficient_funds").GetComponent<AudioSource>().isPlaying);
        // A refused purchase hides the cash label at first. The label comes back unchanged after
        // two seconds.
        Assert.Null(GameObject.Find(Shop + "/CurrentCash"));
        Run("wait 2");
        Assert.Contains(Shop + "/CurrentCash: 1000 $", Program.Look());
    }

    [Fact]
    public void BuyingDoesNotEquipAndEquippingKeepsOneItemOfEachType()
    {
        StartWithCash(5000);
        for (int i = 0; i < 4; i++) Run("click " + Shop + " OnNextPressed", "wait 0.6");
        ShopItem drink = Manager.weaponShop3D.GetCurrentItem();
        Assert.Equal("Energy Drink", drink.itemName);
        Assert.Contains(Shop + "/Weapon_stats/Stat1: Focus duration", Program.Look());

        // The first click only buys, so Coffee stays the equipped Booster. The second click equips
        // the drink in Coffee's place, and the weapon slot is left alone.
        Run("click " + Shop + " OnBuyEquipButton");
        Assert.True(drink.mOwned);
        Assert.False(drink.mEquipped);
        Assert.Equal("Coffee", Manager.weaponShop3D.GetEquippedItem(ShopItem.ItemType.Booster).itemName);

        Run("click " + Shop + " OnBuyEquipButton");
        Assert.True(drink.mEquipped);
        Assert.Equal(drink, Manager.weaponShop3D.GetEquippedItem(ShopItem.ItemType.Booster));
        Assert.Equal("Hunting Rifle", Manager.weaponShop3D.GetEquippedItem(ShopItem.ItemType.Weapon).itemName);
    }
}
