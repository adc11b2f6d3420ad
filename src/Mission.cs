/*
 * Holds one objective of a spot: its type, its target values set in the Inspector, and a
 * MissionProgress record of how far the player has got. Gameplay events arrive through
 * ProcessMissionEvent. It raises the counter that matches the type and calls MissionComplete when
 * the target is reached. It then refreshes the objectives panel and saves the current spot's
 * progress. IsComplete, GetGoalsCount and GetCurrentGoals read the same targets and counters, so
 * the panel text and the spot percentage agree. SetFromObj copies loaded counters into the
 * existing MissionProgress field by field.
 */
using UnityEngine;

public class Mission : MonoBehaviour
{
    /// <summary>
    /// Selects which target field and which progress counter every switch in this class reads; each
    /// mission uses only one pair.
    /// </summary>
    public enum MissionType
    {
        Hit_Part,
        Kill_in_row,
        Reach_Distance,
        Kill_without_holdbreath,
        Kill_with_1x_zoom
    }

    public MissionType missionType;

    /// <summary>
    /// Used only by Hit_Part: the event parameter must equal this string exactly for a hit to
    /// count.
    /// </summary>
    public string hitPartName;
    public int hitPartTimes;
    public int inRowKillCount;
    public int distanceToReach;

    public int killWithoutHbCount;
    public int killWith1xZoomCount;


    /// <summary>
    /// Counters for every type live in this one object, though each mission reads only the one for
    /// its type; Spot serializes this object to JSON.
    /// </summary>
    public MissionProgress mMissionProgress;

    /// <summary>
    /// Completion is an exact match of counter and target, so with hitPartTimes = 3 the mission
    /// reads complete when the counter is 3. An enum value outside the cases gives false.
    /// </summary>
    public bool IsComplete()
    {
        switch (missionType)
        {
            case MissionType.Hit_Part:
                return (mMissionProgress.mCurrentHitPartTimes == hitPartTimes);
            case MissionType.Kill_in_row:
                return (mMissionProgress.mCurrentInRowKillsCount == inRowKillCount);
            case MissionType.Reach_Distance:
                return (mMissionProgress.mDistanceReached);
            case MissionType.Kill_without_holdbreath:
                return (mMissionProgress.mCurrentKillWithoutHbCount == killWithoutHbCount);
            case MissionType.Kill_with_1x_zoom:
                return (mMissionProgress.mCurrentKillWith1xZoomCount == killWith1xZoomCount);
        }

        return false;
    }

    /// <summary>
    /// Goal units feed Spot.GetProgressPercentage. Reach_Distance counts as one goal, so it weighs
    /// the same as a single hit in another mission.
    /// </summary>
    public int GetGoalsCount()
    {
        switch (missionType)
        {
            case MissionType.Hit_Part:
                return hitPartTimes;
            case MissionType.Kill_in_row:
                return inRowKillCount;
            case MissionType.Reach_Distance:
                return 1;
            case MissionType.Kill_without_holdbreath:
                return killWithoutHbCount;
            case MissionType.Kill_with_1x_zoom:
                return killWith1xZoomCount;
        }

        return 0;
    }

    public int GetCurrentGoals()
    {
        switch (missionType)
        {
            case MissionType.Hit_Part:
                return mMissionProgress.mCurrentHitPartTimes;
            case MissionType.Kill_in_row:
                return mMissionProgress.mCurrentInRowKillsCount;
            case MissionType.Reach_Distance:
                return mMissionProgress.mDistanceReached ? 1 : 0;
            case MissionType.Kill_without_holdbreath:
                return mMissionProgress.mCurrentKillWithoutHbCount;
            case MissionType.Kill_with_1x_zoom:
                return mMissionProgress.mCurrentKillWith1xZoomCount;
        }

        return 0;
    }

    /// <summary>
    /// Copies values instead of replacing the reference, so mMissionProgress must already exist
    /// before a load.
    /// </summary>
    public void SetFromObj(MissionProgress mp)
    {
        mMissionProgress.mCurrentHitPartTimes = mp.mCurrentHitPartTimes;
        mMissionProgress.mCurrentInRowKillsCount = mp.mCurrentInRowKillsCount;
        mMissionProgress.mDistanceReached = mp.mDistanceReached;
        mMissionProgress.mCurrentKillWithoutHbCount = mp.mCurrentKillWithoutHbCount;
        mMissionProgress.mCurrentKillWith1xZoomCount = mp.mCurrentKillWith1xZoomCount;
    }

    /// <summary>
    /// Each branch acts only when mType matches; Spot.ProcessMissionEvent already filters by type
    /// and skips completed missions. The counter is raised before MissionComplete runs, so the spot
    /// percentage it checks includes this event.
    /// </summary>
    public void ProcessMissionEvent(MissionType mType, string param)
    {
        if (mType == MissionType.Hit_Part)
        {
            if (hitPartName == param)
            {
                mMissionProgress.mCurrentHitPartTimes++;
                if (mMissionProgress.mCurrentHitPartTimes == hitPartTimes)
                {
                    MissionComplete();
                }

                Manager.objectives.Refresh();
                Manager.spots.GetCurrentSpot().SaveProgress();
            }
        }

        if (mType == MissionType.Kill_in_row)
        {
            // A fail resets the streak to zero; the panel is not refreshed in this case, but the
            // reset is still saved.
            if (param == "fail")
            {
                mMissionProgress.mCurrentInRowKillsCount = 0;
            }
            else
            {
                mMissionProgress.mCurrentInRowKillsCount++;
                if (mMissionProgress.mCurrentInRowKillsCount == inRowKillCount)
                {
                    MissionComplete();
                }
                Manager.objectives.Refresh();
            }
            Manager.spots.GetCurrentSpot().SaveProgress();
        }

        if (mType == MissionType.Reach_Distance)
        {
            // param carries a distance as decimal text, and int.Parse throws on anything else. For
            // example, param "250" with distanceToReach 200 completes the mission.
            if(int.Parse(param) >= distanceToReach)
            {
                mMissionProgress.mDistanceReached = true;
                MissionComplete();
                Manager.objectives.Refresh();
                Manager.spots.GetCurrentSpot().SaveProgress();
            }
        }

        if (mType == MissionType.Kill_without_holdbreath)
        {
            mMissionProgress.mCurrentKillWithoutHbCount++;
            if (mMissionProgress.mCurrentKillWithoutHbCount == killWithoutHbCount)
            {
                MissionComplete();
            }
            Manager.objectives.Refresh();
            Manager.spots.GetCurrentSpot().SaveProgress();
        }

        if (mType == MissionType.Kill_with_1x_zoom)
        {
            mMissionProgress.mCurrentKillWith1xZoomCount++;
            if (mMissionProgress.mCurrentKillWith1xZoomCount == killWith1xZoomCount)
            {
                MissionComplete();
            }
            Manager.objectives.Refresh();
            Manager.spots.GetCurrentSpot().SaveProgress();
        }
    }

    /// <summary>
    /// Rewards fire only when the whole spot reaches exactly 100%, so finishing one mission while
    /// others remain open does nothing here. The Steam achievement is set only if every spot is
    /// also at 100% and the Steam wrapper has initialized.
    /// </summary>
    private void MissionComplete()
    {
        if (Manager.spots.GetCurrentSpot().GetProgressPercentage() == 1.0f)
        {
            Manager.audioManager.PlaySound2D("mission_complete", 1.0f);
            Manager.objectives.ShowSpecialReward();
            Manager.points.AddPoints(Manager.spots.GetCurrentSpot().missionReward, Vector3.zero);

            if (Manager.spots.AllObjectivesDone() && SteamManager.Initialized)
            {
                Steamworks.SteamUserStats.SetAchievement("SKI_SNIPER");
                Steamworks.SteamUserStats.StoreStats();
            }
        }
    }
}
