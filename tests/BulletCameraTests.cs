using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BulletCameraTests : GameTest
{
    [Fact]
    public void HittingTheLastJumperInFlightRunsTheBulletCamera()
    {
        Start();
        Spot spot = PlayRun("Judges Tower", 0.5f);
        Run("hold Mouse1", "wait 0.3");
        Jumper jumper = Find<Jumper>("Jumper");
        Assert.True(jumper.MLastJumperInSet);
        while (jumper.MBeforeJump) Program.Frame();
        Run("wait 0.8");
        ShootAt(jumper);

        Assert.True(Manager.bulletCamera.mIsOn);
        Assert.NotNull(GameObject.Find("/hunting_rifle(Clone)"));
        Assert.Equal("camera_pos", Manager.camera.transform.parent.name);
        Run("wait 1.5");
        Assert.True(Time.timeScale < 1f);

        string distance = null;
        int cash = 0;
        while (spot.currentRound == 1 && Time.unscaledTime < 200f)
        {
            Program.Frame();
            GameObject meter = GameObject.Find("DstMeter(Clone)/Canvas/Text");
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
        int meters = int.Parse(distance.TrimEnd('M'));
        Assert.InRange(meters, 100, 200);
        Assert.True(cash > 100, "cash " + cash);
        Assert.Equal(Manager.spots.GetSpotByName("Judges Tower").GetMissionByID(2).IsComplete(), meters >= 120);
    }

    [Fact]
    public void TheLastJumperHitAtTheHipsFromTheSideComesToRestAndTheNextRoundStarts()
    {
        Start();
        Spot spot = PlayRun("Judges Tower", 0.5f);
        Run("hold Mouse1", "wait 0.3");
        Jumper jumper = Find<Jumper>("Jumper");
        while (jumper.MBeforeJump) Program.Frame();
        Run("wait 0.2");
        Transform hips = jumper.transform.Find("jumper/Armature.001/hips.2");
        Assert.True(AimAndFire(() => hips, go => go.transform == hips));

        while (spot.currentRound == 1 && Time.unscaledTime < 100f) Program.Frame();
        Assert.Equal(2, spot.currentRound);
        Assert.False(Manager.bulletCamera.mIsOn);
    }

    [Fact]
    public void TheLastJumperHitBeforeTakeOffFallsWithoutTheBullet()
    {
        Start();
        Spot spot = PlayRun("Judges Tower", 0.5f);
        Run("hold Mouse1", "wait 0.3");
        Jumper jumper = Find<Jumper>("Jumper");
        ShootAt(jumper, 3f);

        Assert.True(jumper.MBeforeJump);
        Assert.False(jumper.IsAlive());
        Assert.True(Manager.bulletCamera.mIsOn);
        Assert.Null(GameObject.Find("/hunting_rifle(Clone)"));
        Assert.Equal("FAIL SHOT", Find<Text>("MenuCanvas/MultiRun").text);
        Run("wait 5");
        Assert.Equal(1, spot.currentRound);
        Run("wait 2");
        Assert.Equal(2, spot.currentRound);
        Assert.False(Manager.bulletCamera.mIsOn);
        Assert.Equal(1f, Time.timeScale);
    }
}
