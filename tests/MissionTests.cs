/*
 * Checks spot missions: how progress counts, shows on the objectives panel, survives a restart,
 * resets and pays out. Most tests skip real shots and feed events straight into
 * Spot.ProcessMissionEvent, with a mission type and a string argument such as a body part or a
 * distance. They then read the mission's progress fields and the panel rows under Rows. The reward
 * test zeroes the stored cash first, so the reward is the only cash counted.
 */
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MissionTests : GameTest
{
    /// <summary>
    /// Path of the objectives rows; row missionN shows the mission with ID N, as the assertions on
    /// mission0 and mission1 show.
    /// </summary>
    const string Rows = "MenuCanvas/Objectives/missions_group/";

    [Fact]
    public void MissionProgressShowsOnThePanelAndIsKeptAcrossARestart()
    {
        Start();
        ShootFirstJumperInFlight("Forest");
        Run("wait 0.3");

        Assert.Equal("Hit without focus: 1/3", Find<Text>(Rows + "mission0").text);
        Assert.Equal("Hit with basic zoom: 1/2", Find<Text>(Rows + "mission1").text);
        // A progress change slides the panel to the obj_shown marker, after 6 s it is back at
        // obj_hidden, and Tab shows it again.
        Assert.Equal(GameObject.Find("MenuCanvas/obj_shown").transform.localPosition, GameObject.Find("MenuCanvas/Objectives").transform.localPosition);
        Run("wait 6");
        Assert.Equal(GameObject.Find("MenuCanvas/obj_hidden").transform.localPosition, GameObject.Find("MenuCanvas/Objectives").transform.localPosition);
        Run("key Tab", "wait 0.3");
        Assert.Equal(GameObject.Find("MenuCanvas/obj_shown").transform.localPosition, GameObject.Find("MenuCanvas/Objectives").transform.localPosition);

        Start();
        Run("click MenuCanvas/Menu_Main OnStartGamePressed", "wait 0.5", "click MenuCanvas/Menu_SpotSelection OnPointerEnterSpot Forest");
        // Two goals of six: three hits without focus, two at the basic zoom, one heart.
        Assert.Contains("SpotDesc/Progress: Progress 33%", Program.Look());
        // After the restart the mission still holds the count of one hit without focus.
        Assert.Equal(1, Manager.spots.GetSpotByName("Forest").GetMissionByID(0).mMissionProgress.mCurrentKillWithoutHbCount);
    }

    [Fact]
    public void AHitStreakBreaksOnALandingAndAtTheSpotStart()
    {
        Start();
        Spot tower = PlayRun("Judges Tower", 0.5f);
        Mission inRow = tower.GetMissionByID(1);
        // A Kill_in_row event with an empty argument adds one to the streak.
        tower.ProcessMissionEvent(Mission.MissionType.Kill_in_row, string.Empty);
        Assert.Equal("Hit in a row: 1/2", Find<Text>(Rows + "mission1").text);
        Jumper jumper = Find<Jumper>("Jumper");
        while (!jumper.mHasLanded) Program.Frame();
        // The jumper's landing has reset the streak to 0.
        Assert.Equal(0, inRow.mMissionProgress.mCurrentInRowKillsCount);

        Run("wait 1");
        tower.ProcessMissionEvent(Mission.MissionType.Kill_in_row, string.Empty);
        // Quitting to spot selection and starting the spot again also resets the streak.
        Run("key Escape", "wait 0.3", "click MenuCanvas/InGameMenu OnQuitPressed", "wait 0.5");
        Run("click MenuCanvas/Menu_SpotSelection OnSpotSelected \"Judges Tower\"", "wait 0.6");
        Assert.Equal(0, inRow.mMissionProgress.mCurrentInRowKillsCount);
    }

    [Fact]
    public void ACountStopsAtItsTargetAndADistanceMustReachIt()
    {
        Start();
        Spot tower = PlayRun("Judges Tower", 0.5f);
        Mission head = tower.GetMissionByID(0);
        Mission distance = tower.GetMissionByID(2);
        // A Neck hit does not count toward the head mission; two Head hits complete it, and a
        // third keeps the count at the target of 2.
        tower.ProcessMissionEvent(Mission.MissionType.Hit_Part, "Head");
        tower.ProcessMissionEvent(Mission.MissionType.Hit_Part, "Neck");
        Assert.False(head.IsComplete());
        tower.ProcessMissionEvent(Mission.MissionType.Hit_Part, "Head");
        tower.ProcessMissionEvent(Mission.MissionType.Hit_Part, "Head");
        Assert.True(head.IsComplete());
        Assert.Equal(2, head.mMissionProgress.mCurrentHitPartTimes);
        Assert.True(GameObject.Find(Rows + "mission0/done").activeSelf);

        // The distance argument is a number string: 119 falls short and 120 completes the mission.
        tower.ProcessMissionEvent(Mission.MissionType.Reach_Distance, "119");
        Assert.False(distance.IsComplete());
        tower.ProcessMissionEvent(Mission.MissionType.Reach_Distance, "120");
        Assert.True(distance.IsComplete());
    }

    [Fact]
    public void FinishingASpotsMissionsPaysItsRewardOnce()
    {
        // The cash kept under csh is zeroed so the reward is the only cash counted.
        PlayerPrefs.SetInt("csh", 0);
        Start();
        Spot tower = PlayRun("Judges Tower", 0.5f);
        tower.mJumpersKilledInRound = 1;
        tower.ProcessMissionEvent(Mission.MissionType.Hit_Part, "Head");
        tower.ProcessMissionEvent(Mission.MissionType.Hit_Part, "Head");
        tower.ProcessMissionEvent(Mission.MissionType.Kill_in_row, string.Empty);
        tower.ProcessMissionEvent(Mission.MissionType.Kill_in_row, string.Empty);
        // Four goals are done and one is left, so nothing is paid yet.
        Assert.Equal(0, Manager.points.GetPoints());

        tower.ProcessMissionEvent(Mission.MissionType.Reach_Distance, "150");
        // Completing the last mission pays the spot's 2000 at once and plays the completion sound.
        Assert.Equal(2000, Manager.points.GetPoints());
        Assert.True(GameObject.Find("Manager/AudioManager/mission_complete").GetComponent<AudioSource>().isPlaying);
        // Finishing this one spot does not set SKI_SNIPER.
        Assert.DoesNotContain("SKI_SNIPER", SteamUserStats.achievements);

        // Events after completion pay nothing more: cash stays at 2000.
        tower.ProcessMissionEvent(Mission.MissionType.Reach_Distance, "190");
        tower.ProcessMissionEvent(Mission.MissionType.Hit_Part, "Head");
        Assert.Equal(2000, Manager.points.GetPoints());
    }
}
