/*
 * Checks the slow-motion bullet camera that follows a shot at a jumper: when it runs, what it
 * shows and pays, and how the round moves on. Tests shoot jumpers through the GameTest helpers,
 * then step frames with Program.Frame and sample scene objects each frame, because the distance
 * meter and the points panel are active only briefly. Every loop is capped on Time.unscaledTime,
 * since timeScale is lowered while the camera runs.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BulletCameraTests : GameTest
{
    [Fact]
    public void HittingTheLastJumperInFlightRunsTheBulletCamera()
    {
        Start();
        Jumper jumper = ShootLastJumperInFlight("Judges Tower");
        Spot spot = Manager.spots.GetCurrentSpot();

        Assert.True(Manager.bulletCamera.mIsOn);
        Assert.NotNull(GameObject.Find("/hunting_rifle(Clone)"));
        // While following the bullet, the main camera is parented under its camera_pos.
        Assert.Equal("camera_pos", Manager.camera.transform.parent.name);
        Run("wait 1.5");
        // By 1.5 s into the shot, the camera has slowed time below normal speed.
        Assert.True(Time.timeScale < 1f);

        string distance = null;
        int cash = 0;
        // The loop ends when the round counter leaves 1, or after 200 s of unscaled time.
        while (spot.currentRound == 1 && Time.unscaledTime < 200f)
        {
            Program.Frame();
            GameObject meter = GameObject.Find("DstMeter(Clone)/Canvas/Text");
            // The meter text and the cash are read on the first frame the meter is active, while
            // the hit row of 100 is still shown; distance being non-null stops later samples.
            if (meter != null && distance == null && meter.activeInHierarchy)
            {
                distance = meter.GetComponent<Text>().text;
                cash = Manager.points.GetPoints();
                Assert.Contains("Points_Hit/part0: Hit 100$", Program.Look());
            }
        }

        Assert.False(jumper.IsAlive());
        Assert.Equal(2, spot.currentRound);
        Assert.False(Manager.bulletCamera.mIsOn);
        Assert.NotNull(distance);
        // The meter shows metres with a trailing M, so "150M" parses to 150.
        int meters = int.Parse(distance.TrimEnd('M'));
        Assert.InRange(meters, 100, 200);
        Assert.True(cash > 100, "cash " + cash);
        // The spot's distance mission is complete exactly when the shot reached 120 m or more.
        Assert.Equal(Manager.spots.GetSpotByName("Judges Tower").GetMissionByID(2).IsComplete(), meters >= 120);
    }

    [Fact]
    public void ADoubleKillAddsTheCashThePanelSums()
    {
        Start();
        Jumper first = ShootFirstJumperInFlight("Judges Tower");
        Spot spot = Manager.spots.GetCurrentSpot();
        Assert.False(first.IsAlive());
        int cash = Manager.points.GetPoints();
        // Killing the first jumper alone pays nothing, so cash stays 0.
        Assert.Equal(0, cash);

        // The spot's private mSpawnedJumpers list is read by reflection to get the second jumper
        // at index 1.
        Jumper last = ((System.Collections.Generic.List<GameObject>)typeof(Spot).GetField("mSpawnedJumpers",
            System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(spot))[1].GetComponent<Jumper>();
        while (last.MBeforeJump) Program.Frame();
        // The second jumper is shot half a second after leaving the ramp, so it is in flight.
        Run("wait 0.5");
        ShootAt(last);
        Assert.True(Manager.bulletCamera.mIsOn);

        // The panel's last sum, its first row and the cash held while it was shown.
        Transform panel = GameObject.Find("MenuCanvas/Points_Hit").transform;
        string shown = null, hit = null;
        // Every frame in which the Sum is active overwrites the samples, so after the loop they
        // hold the panel's last values.
        while (spot.currentRound == 1 && Time.unscaledTime < 100f)
        {
            if (panel.Find("Sum").gameObject.activeSelf)
            {
                shown = panel.Find("Sum").GetComponent<Text>().text;
                hit = panel.Find("part0").GetComponent<Text>().text;
                cash = Manager.points.GetPoints();
            }
            Program.Frame();
        }
        Assert.Equal("CASH x2", Find<Text>("MenuCanvas/ScoreMultiplier").text);
        // The second kill of the round doubles the pay: the multiplier reads x2 and the hit row
        // shows 200 instead of 100.
        Assert.Equal("Hit 200$", hit);
        // The sum on the panel equals the cash held in the same frame.
        Assert.Equal(shown, cash + "$");
    }

    [Fact]
    public void TheLastJumperHitAtTheHipsFromTheSideComesToRestAndTheNextRoundStarts()
    {
        Start();
        ShootLastJumperInFlight("Judges Tower", 0.2f);
        Spot spot = Manager.spots.GetCurrentSpot();
        while (spot.currentRound == 1 && Time.unscaledTime < 100f) Program.Frame();
        Assert.Equal(2, spot.currentRound);
        // The camera is off again once round 2 starts.
        Assert.False(Manager.bulletCamera.mIsOn);
    }

    [Fact]
    public void TheLastJumperHitBeforeTakeOffFallsWithoutTheBullet()
    {
        Start();
        Spot spot = PlayRun("Judges Tower", 0.5f);
        Run("hold Mouse1", "wait 0.3");
        Jumper jumper = Find<Jumper>("Jumper");
        // A jumper shot on the ramp dies and the camera turns on, but no bullet is spawned and the
        // panel reads FAIL SHOT.
        ShootAt(jumper, 3f);

        Assert.True(jumper.MBeforeJump);
        Assert.False(jumper.IsAlive());
        Assert.True(Manager.bulletCamera.mIsOn);
        Assert.Null(GameObject.Find("/hunting_rifle(Clone)"));
        Assert.Equal("FAIL SHOT", Find<Text>("MenuCanvas/MultiRun").text);
        // The round stays 1 after 5 s and is 2 after 7 s, with the camera off and time back at
        // normal speed.
        Run("wait 5");
        Assert.Equal(1, spot.currentRound);
        Run("wait 2");
        Assert.Equal(2, spot.currentRound);
        Assert.False(Manager.bulletCamera.mIsOn);
        Assert.Equal(1f, Time.timeScale);
    }
}
