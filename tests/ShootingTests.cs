/*
 * Checks shooting in play: kills in flight and before take-off, the weapon's fire interval,
 * recoil, the breath-holding focus bar and shots at ski-lift chairs. Tests aim by holding right
 * mouse, fire with left mouse or through the GameTest helpers, and read state from spots, jumpers,
 * the weapon animator's triggers and player prefs. A jumper's private fields are read by
 * reflection. Where the stored cash matters it is set to 50 before Start, so no change can be
 * seen.
 */
using UnityEngine;
using Xunit;

public class ShootingTests : GameTest
{
    [Fact]
    public void TheFireKeyKillsAJumperInFlightWhoPaysNothingOfHisOwn()
    {
        // Stored cash starts at 50 so the kill can be seen to add nothing, either live or stored.
        PlayerPrefs.SetInt("csh", 50);
        Start();
        Jumper first = ShootFirstJumperInFlight("Judges Tower");
        Spot spot = Manager.spots.GetCurrentSpot();

        Assert.False(first.IsAlive());
        // The kill counts one hit and one kill in the round, shows HIT and adds one to the in-row
        // mission, with no flying points.
        Assert.Equal(1, spot.hitCount);
        Assert.Equal(1, spot.mJumpersKilledInRound);
        Assert.Equal("HIT", Find<UnityEngine.UI.Text>("MenuCanvas/MultiRun").text);
        Assert.Equal(50, Manager.points.GetPoints());
        Assert.Equal(50, PlayerPrefs.GetInt("csh"));
        Assert.Null(GameObject.Find("MenuCanvas/Points/PointsFly(Clone)"));
        Assert.Equal("Hit in a row: 1/2", Find<UnityEngine.UI.Text>("MenuCanvas/Objectives/missions_group/mission1").text);

        // The skis come off and fall free.
        Transform ski = ((GameObject)typeof(Jumper).GetField("mLeftSki", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(first)).transform;
        // The private mLeftSki is read by reflection, and the ski must drop more than 1 m within a
        // second.
        float height = ski.position.y;
        Run("wait 1");
        Assert.True(ski.position.y < height - 1f);
    }

    [Fact]
    public void TheWeaponFiresOncePerItsInterval()
    {
        Start();
        PlayRun("Forest", 0.2f);
        Animator weapon = Find<Animator>("Shooter/Body/Arms/ArmsMove/Weapon");
        // Without right mouse held, Mouse0 sets no fire trigger; once aimed, it fires.
        Run("key Mouse0");
        Assert.DoesNotContain("fire", weapon.triggers);
        Run("hold Mouse1", "wait 0.3", "key Mouse0");
        Assert.Contains("fire", weapon.triggers);

        // The hunting rifle's rate of fire 0.3 gives an interval of 1.055 s.
        weapon.triggers.Clear();
        // A key press after 0.8 s falls inside the 1.055 s interval and fires nothing; 0.3 s more
        // makes 1.1 s, past it, so the next press fires.
        Run("wait 0.8", "key Mouse0");
        Assert.DoesNotContain("fire", weapon.triggers);
        Run("wait 0.3", "key Mouse0");
        Assert.Contains("fire", weapon.triggers);
    }

    [Fact]
    public void TheRecoilOfQuickShotsAndOfAZoomOutComesBackToRest()
    {
        Start();
        // The equipped weapon's rate of fire is raised to 1, from the rifle's 0.3 in the comment
        // below, so shots 0.25 s apart can follow each other.
        Manager.weaponShop3D.GetEquippedItem(ShopItem.ItemType.Weapon).rateOfFire = 1f;
        PlayRun("Forest", 0.2f);
        Transform weaponCamera = GameObject.Find("Shooter/Body/Arms/ArmsMove/WeaponCamera").transform;
        Run("hold Mouse1", "wait 0.3");
        for (int i = 0; i < 4; i++) Run("key Mouse0", "wait 0.25");
        Run("wait 1");
        // One second after the last shot the weapon camera has settled within 0.01 degrees of
        // rest.
        Assert.True(Quaternion.Angle(weaponCamera.localRotation, Quaternion.identity) < 0.01f);

        // Releasing the zoom right after a shot puts the camera back at rest exactly within 0.1 s.
        Run("key Mouse0", "release Mouse1", "wait 0.1");
        Assert.Equal(Quaternion.identity, weaponCamera.localRotation);
    }

    [Fact]
    public void AnEmptyBreathBarRefusesFocusUntilItIsFull()
    {
        Start();
        PlayRun("Forest", 0.2f);
        Run("hold Mouse1", "wait 0.3", "hold LeftShift", "wait 0.8");
        // Holding Shift while aimed turns focus on and slows time to between 0.3 and 0.5.
        Assert.True(Manager.shooter.MHoldBreathEnabled);
        Assert.InRange(Time.timeScale, 0.3f, 0.5f);

        // The coffee's focus duration 0.3 empties the bar in 1.5 s.
        Run("wait 1");
        // An empty bar sets the punishment: focus stops, is refused when Shift is pressed again,
        // and time stays at 1.
        Assert.True(Manager.holdBreath.MEmptyPunishment);
        Assert.False(Manager.shooter.MHoldBreathEnabled);
        Run("release LeftShift", "wait 1", "hold LeftShift", "wait 0.2");
        Assert.False(Manager.shooter.MHoldBreathEnabled);
        Assert.Equal(1f, Time.timeScale);

        // Its recharge 0.3 fills it in 7.6 s.
        Run("release LeftShift", "wait 7", "hold LeftShift", "wait 0.2");
        // More than 7.6 s have passed since the bar emptied, so the punishment is over and focus
        // works again.
        Assert.False(Manager.holdBreath.MEmptyPunishment);
        Assert.True(Manager.shooter.MHoldBreathEnabled);
    }

    [Fact]
    public void AJumperShotBeforeTakeOffIsAFailShot()
    {
        PlayerPrefs.SetInt("csh", 50);
        Start();
        Spot spot = PlayRun("Judges Tower", 0.2f);
        Jumper first = Find<Jumper>("Jumper");
        Run("hold Mouse1", "wait 0.3");
        ShootAt(first, 3f);

        Assert.True(first.MBeforeJump);
        Assert.False(first.IsAlive());
        Assert.Equal(1, spot.hitCount);
        // A jumper shot on the ramp counts as a hit but not as a kill in the round; it pays
        // nothing and leaves the in-row count at 0.
        Assert.Equal(0, spot.mJumpersKilledInRound);
        Assert.Equal("FAIL SHOT", Find<UnityEngine.UI.Text>("MenuCanvas/MultiRun").text);
        Assert.Equal(50, Manager.points.GetPoints());
        Assert.Equal("Hit in a row: 0/2", Find<UnityEngine.UI.Text>("MenuCanvas/Objectives/missions_group/mission1").text);
    }

    [Fact]
    public void AShotAtASkiLiftChairFreesIt()
    {
        Start();
        PlayRun("Judges Tower", 0.2f);
        Run("hold Mouse1", "wait 0.3");
        Transform chair = GameObject.Find("Enviroment/Ski_Lift/chair").transform;
        // AimAndFire returns true once a shot hits this chair's own chair_col child.
        Assert.True(AimAndFire(() => chair, go => go.name == "chair_col" && go.transform.parent == chair, 3f));

        // The hit chair loses its joint and its collider stops being a trigger, so it falls; the
        // count of destroyed chairs is stored as 1.
        Assert.Null(chair.GetComponent<ConfigurableJoint>());
        Assert.False(chair.Find("chair_col").GetComponent<BoxCollider>().isTrigger);
        Assert.Equal(1, PlayerPrefs.GetInt("destroyed_chairs"));
        float height = chair.position.y;
        Run("wait 1");
        Assert.True(chair.position.y < height - 1f);
        int held = 0;
        // Counts the chairs under Ski_Lift that still have a joint; 19 of them do.
        foreach (Transform t in GameObject.Find("Enviroment/Ski_Lift").transform)
            if (t.GetComponent<ConfigurableJoint>() != null) held++;
        Assert.Equal(19, held);
    }
}
