/*
 * Shows the itemised cash for one round as up to ten text slots, taken from the first ten
 * children, plus a line and a sum. ShowNextElement, AddDistancePoints and the first
 * AddGroundPoints call each fill the slot at mCurrentElement through the ShowAnimatePoints pop-in,
 * then move to the next slot. Every amount is multiplied by the current spot's kills before it is
 * shown or added. HideAll clears the slots and counters between rounds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Points_Hit : MonoBehaviour {

    List<GameObject> mPartPoints;
    GameObject mLine;
    GameObject mSum;

    int mCurrentElement;
    int mTotalPoints;
    int mGroundPoints;
    int mGroundPointsElem;

    float mPointsAnimSpeed = 5f;
    float mPointsAnimTopScale = 1.3f;

    void Start()
    {
        Manager.points_hit = this;

        mPartPoints = new List<GameObject>();

        for (int i = 0; i < 10; ++i)
        {
            mPartPoints.Add(transform.GetChild(i).gameObject);
        }

        mLine = transform.Find("Line").gameObject;
        mSum = transform.Find("Sum").gameObject;

        HideAll();
    }

    public void HideAll()
    {
        for (int i = 0; i < mPartPoints.Count; ++i)
            mPartPoints[i].SetActive(false);

        mLine.SetActive(false);
        mSum.SetActive(false);

        mCurrentElement = 0;
        mTotalPoints = 0;
        mGroundPoints = 0;
        mGroundPointsElem = 0;
    }

    public void AddPointsToPool()
    {
        // This banks only mTotalPoints, without a pop-up. Ground and distance amounts are not part
        // of it.
        // mTotalPoints is already scaled by the round's kills and AddPoints scales again, so it is
        // handed on unscaled and the cash added is the shown sum.
        Manager.points.AddPoints(mTotalPoints / Manager.spots.GetCurrentSpot().mJumpersKilledInRound, Vector3.zero, false);
    }

    public void ShowNextElement(string elemName, int points, bool organs = false)
    {
        Spot spot = Manager.spots.GetCurrentSpot();
        points *= spot.mJumpersKilledInRound;

        mTotalPoints += points;
        // The coroutine picks its slot from mCurrentElement before its first yield, so the
        // increment must come after StartCoroutine.
        StartCoroutine(ShowAnimatePoints(elemName, points.ToString(), organs ? new Color32(255, 205, 73, 255) : new Color32(0, 148, 161, 255)));

        mCurrentElement++;
    }

    public void ShowSum()
    {
        mLine.SetActive(true);
        mSum.SetActive(true);

		mSum.GetComponent<UnityEngine.UI.Text> ().text = mTotalPoints.ToString()+"$";
    }

    public void AddDistancePoints(int points)
    {
        Spot spot = Manager.spots.GetCurrentSpot();
        points *= spot.mJumpersKilledInRound;

        StartCoroutine(ShowAnimatePoints("Distance", points.ToString(), new Color32(78, 5, 169, 255)));
        mCurrentElement++;

		// The distance amount enters only this displayed sum; mTotalPoints and mGroundPoints stay
		// unchanged.
		mSum.GetComponent<UnityEngine.UI.Text> ().text = (mTotalPoints + mGroundPoints + points).ToString()+"$";
    }

    public void AddGroundPoints(int v)
    {
        Spot spot = Manager.spots.GetCurrentSpot();
        v *= spot.mJumpersKilledInRound;

        // Ground hits in a round share one slot: the first opens it and records its index, later
        // ones add to the amount and rewrite that slot's text without animating. Example with 2
        // kills: 50 then 30 shows 100, then 160. A first amount of 0 leaves mGroundPoints at 0, so
        // the next call opens a new slot.
        if (mGroundPoints == 0)
        {
            mGroundPoints += v;
            mGroundPointsElem = mCurrentElement;

            StartCoroutine(ShowAnimatePoints("Ground Hit", v.ToString(), new Color32(116, 42, 15, 255)));
            mCurrentElement++;
        }
        else
        {
            mGroundPoints += v;
			UnityEngine.UI.Text t = mPartPoints[mGroundPointsElem].GetComponent<UnityEngine.UI.Text>();
			t.text = "Ground Hit " + mGroundPoints +"$";
        }

		mSum.GetComponent<UnityEngine.UI.Text>().text = (mTotalPoints + mGroundPoints).ToString()+"$";
    }

    IEnumerator ShowAnimatePoints(string elemName, string pointsStr, Color c)
    {
		UnityEngine.UI.Text t = mPartPoints[mCurrentElement].GetComponent<UnityEngine.UI.Text>();

        t.gameObject.SetActive(true);
		t.text = elemName + " " + pointsStr +"$";
		float scale = 0f;
        t.transform.localScale = new Vector3(scale, scale, 1f);
		t.color = c;

        // Scale rises from 0 past 1.3 at 5 per second, about 0.26 s, then falls back and is set to
        // exactly 1 on the last step.
        while (scale < mPointsAnimTopScale)
        {
            scale += Time.unscaledDeltaTime * mPointsAnimSpeed;
			t.transform.localScale = new Vector3(scale, scale, 1f);
            yield return null;
        }

        while (scale > 1f)
        {
            scale -= Time.unscaledDeltaTime * mPointsAnimSpeed;
            if (scale < 1f)
            {
                scale = 1f;
				t.transform.localScale = new Vector3(scale, scale, 1f);
                break;
            }
			t.transform.localScale = new Vector3(scale, scale, 1f);
            yield return null;
        }
    }
}
