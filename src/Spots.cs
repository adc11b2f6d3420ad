/*
 * Holds every Spot as a child object and tracks which one is current; Mission and the panel reach
 * the active spot through GetCurrentSpot. Start loads saved progress for all spots.
 */
using System.Collections.Generic;
using UnityEngine;

public class Spots : MonoBehaviour
{
    Spot mCurrentSpot;

	// Use this for initialization
	void Start ()
    {
        mCurrentSpot = null;
        LoadAllSpotProgress();
    }
	
	public List<Spot> GetSpots()
    {
        List<Spot> list = new List<Spot>();
        for(int i = 0; i < transform.childCount; i++)
        {
            list.Add(GetSpotByID(i));
        }

        return list;
    }

    /// <summary>
    /// A name that matches no child leaves the current spot null.
    /// </summary>
    public Spot SetCurrentSpot(string name)
    {
        Spot newSpot = GetSpotByName(name);
        mCurrentSpot = newSpot;
        return newSpot;
    }

    public Spot GetCurrentSpot()
    {
        return mCurrentSpot;
    }

    public Spot GetSpotByID(int spotID) { return transform.GetChild(spotID).GetComponent<Spot>(); }

    public Spot GetSpotByName(string spotName)
    {
        for(int i = 0; i < transform.childCount; i++)
        {
            Spot spot = GetSpotByID(i);
            if (spot.name == spotName)
                return spot;
        }

        return null;
    }

    public void SaveAllSpotProgress()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            GetSpotByID(i).SaveProgress();
        }
    }

    public void LoadAllSpotProgress()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            GetSpotByID(i).LoadProgress();
        }
    }

    /// <summary>
    /// True only if every spot is at exactly 100%; a spot with no goals reports 0 and so keeps this
    /// false.
    /// </summary>
    public bool AllObjectivesDone()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Spot spot = GetSpotByID(i);
            if (spot.GetProgressPercentage() != 1.0f)
                return false;
        }

        return true;
    }
}
