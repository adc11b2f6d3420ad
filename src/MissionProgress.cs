/*
 * Holds mission progress as public counters and one flag; [Serializable] lets these fields be
 * saved and restored.
 */
using UnityEngine;
using System;

[Serializable]
public class MissionProgress
{
    public int mCurrentHitPartTimes = 0;
    public int mCurrentInRowKillsCount = 0;
    public bool mDistanceReached = false;
    public int mCurrentKillWithoutHbCount = 0;
    public int mCurrentKillWith1xZoomCount = 0;

}
