/*
 * Holds the player's cash, saves it under the PlayerPrefs key "csh" and shows it in a Text that
 * counts toward the real value in steps. Start registers the instance as Manager.points and
 * restores saved cash; AddPoints and DecreasePoints change and save it. ShowDistanceMeter measures
 * a jumper's landing distance and spawns the DistanceMeter that pays for it.
 */
using Steamworks;
using UnityEngine;

public class Points : MonoBehaviour {

	UnityEngine.UI.Text mText;

    int mPoints;
    int mPointsCurrentDisplay;
    float mLastPointChangeTime = 0f;
    float mPointsChangeSpeed = 0.02f;

	void Start()
    {
        Manager.points = this;

        mText = GetComponent<UnityEngine.UI.Text>();

        // Reset runs first so the text reads 0 $ when nothing is saved; a saved value then
        // replaces it without counting up.
        Reset();

		if(PlayerPrefs.HasKey("csh")){
			int val = PlayerPrefs.GetInt("csh");
			mPoints = val;
			mPointsCurrentDisplay = val;
			mText.text = mPointsCurrentDisplay.ToString()+" $";
		}
    }

    public void AddPoints(int points, Vector3 pointsGainPos, bool showAnim = true, string addText = "")
    {
        Spot spot = Manager.spots.GetCurrentSpot();
        // Amounts are multiplied by the round's kills, so 50 with 3 kills adds 150 and a round
        // with 0 kills adds nothing.
        points *= spot.mJumpersKilledInRound;

		mPoints += points;
		PlayerPrefs.SetInt("csh", mPoints);
		Manager.spots.GetCurrentSpot().cashEarned += points;

        Manager.objectives.Refresh();

        if (!showAnim)
            return;

        GameObject fly = Instantiate(Resources.Load("Prefabs/Points/PointsFly")) as GameObject;
        Camera cam = Manager.camera;
        Vector3 pointsScreenPos = cam.WorldToScreenPoint(pointsGainPos);
        fly.GetComponent<PointsFly>().Init(points, pointsScreenPos, addText);
        fly.transform.SetParent(transform, false);
    }

    public int GetPoints()
    {
        return mPoints;
    }

    public void DecreasePoints(int number)
    {
        mPoints -= number;
		PlayerPrefs.SetInt("csh", mPoints);
    }

    void Update()
    {
        if (mPointsCurrentDisplay != mPoints)
        {
            // The displayed value steps by 5 every mPointsChangeSpeed seconds toward mPoints, up
            // after a gain and down after DecreasePoints, and stops on it.
            if (Time.unscaledTime > mLastPointChangeTime + mPointsChangeSpeed)
            {
                // Example: going from 0 to 12 shows 5, 10, then 12, at most one step per 0.02 s.
                mPointsCurrentDisplay = (int)Mathf.MoveTowards(mPointsCurrentDisplay, mPoints, 5f);
                mLastPointChangeTime = Time.unscaledTime;
					mText.text = mPointsCurrentDisplay.ToString()+" $";
            }
        }
    }

    public void Show(bool show)
    {
        gameObject.SetActive(show);
    }

    /// <summary>
    /// Only memory and text are cleared; the saved "csh" value stays until the next AddPoints or
    /// DecreasePoints overwrites it.
    /// </summary>
    public void Reset()
    {
        mPoints = 0;
        mPointsCurrentDisplay = 0;
        mLastPointChangeTime = 0f;
		mText.text = mPoints.ToString()+" $";
    }

    public GameObject ShowDistanceMeter(bool show, Jumper j)
    {
        GameObject o = Instantiate(Resources.Load("Prefabs/DstMeter/DstMeter")) as GameObject;

        GameObject jumpTrigger = GameObject.Find("Enviroment/skocznia/JumpTrigger");

        Transform tSpine2 = j.FindTransform("hips.2");
        // The trigger position is moved to hip height so only horizontal distance counts.
        Vector3 flatTrPos = jumpTrigger.transform.position;
        flatTrPos.y = tSpine2.position.y;

        float dst = Vector3.Distance(flatTrPos, tSpine2.position);
        o.GetComponent<DistanceMeter>().Init((int)dst, tSpine2.position);

        // Distance is cut to whole meters and each threshold must be exceeded: 141 unlocks the
        // first, 181 all three.
        if ((int)dst > 140 && SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("LONG_RUNNER_1");
            SteamUserStats.StoreStats();
        }
        if ((int)dst > 160 && SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("LONG_RUNNER_2");
            SteamUserStats.StoreStats();
        }
        if ((int)dst > 180 && SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("LONG_RUNNER_3");
            SteamUserStats.StoreStats();
        }

        return o;
    }
}
