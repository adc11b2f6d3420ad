/*
 * Drives the objectives panel for the current spot. It rebuilds the mission lines and round
 * statistics from Spot data and slides the panel between two anchor objects under MenuCanvas.
 * Start registers the panel as Manager.objectives, which Mission and Spot call after progress
 * changes. Refresh rewrites all text and by default calls ShowPanel, which slides the panel in and
 * schedules a slide-out after five seconds. mShowHide holds the running slide coroutine, so a new
 * show or hide stops the previous one first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class ObjectivesPanel : MonoBehaviour
{
    /// <summary>
    /// Parent of the pre-built text slots, one per mission; the first child of each slot is its
    /// completion marker.
    /// </summary>
    private Transform mMissions;
    /// <summary>
    /// Latest slide coroutine; ShowHidePanel reassigns it when it chains a hide and clears it when
    /// a hide finishes.
    /// </summary>
    private Coroutine mShowHide;

	// Use this for initialization
	void Start ()
    {
        Manager.objectives = this;
        mMissions = transform.Find("missions_group");
        // The panel starts at the hidden anchor's position.
        transform.localPosition = GameObject.Find("MenuCanvas/obj_hidden").transform.localPosition;
    }

    public void Refresh(bool showPanel = true)
    {
        Spot currentSpot = Manager.spots.GetCurrentSpot();
        List<Mission> missions = currentSpot.GetMissions();

        // Every slot is hidden first so that slots left from a spot with more missions don't show
        // stale text.
        for (int i = 0; i < mMissions.childCount; i++)
        {
            mMissions.GetChild(i).gameObject.SetActive(false);
        }

        // Slot i shows mission i, so missions_group needs at least as many children as the spot
        // has missions; GetChild throws otherwise.
        for (int i = 0; i < missions.Count; i++)
        {
            mMissions.GetChild(i).gameObject.SetActive(true);
            Text currentText = mMissions.GetChild(i).GetComponent<Text>();

            FillMissionText(currentText, missions[i]);

        }

        

        transform.Find("SpotName").GetComponent<Text>().text = currentSpot.name;
        transform.Find("distance").GetComponent<Text>().text = currentSpot.GetDistance().ToString() + "M";
        transform.Find("Round_label").GetComponent<Text>().text = "Round: " + currentSpot.currentRound.ToString() + "/" + currentSpot.stages;
        transform.Find("hit_label").GetComponent<Text>().text = "Hit: " + currentSpot.hitCount;
        transform.Find("miss_label").GetComponent<Text>().text = "Missed: " + currentSpot.missedCount;
        transform.Find("cash_label").GetComponent<Text>().text = "Cash earned: " + currentSpot.cashEarned + " $";
        transform.Find("special_reward").GetComponent<Text>().text = "All done: " + currentSpot.missionReward + "$";
        // The reward line shows only while the spot is below 100%, and its colour is reset in case
        // a blink left it orange.
        transform.Find("special_reward").gameObject.SetActive( (currentSpot.GetProgressPercentage() < 1.0f));
        transform.Find("special_reward").GetComponent<Text>().color = new Color32(200, 200, 200, 255);

        if (showPanel)
        {
            ShowPanel(false);
        }
        
    }

    public void ShowSpecialReward()
    {
        StartCoroutine(MissionRewardBlink());
    }

    /// <summary>
    /// Runs eight cycles of one real second each: orange for half a second, then back to grey.
    /// Realtime waits keep the blink going whatever Time.timeScale is.
    /// </summary>
    IEnumerator MissionRewardBlink()
    {
        int stepsCount = 8;
        int currentStep = 0;

        while(currentStep < stepsCount)
        {
            yield return new WaitForSecondsRealtime(0.5f);
            transform.Find("special_reward").gameObject.SetActive(true);
            transform.Find("special_reward").GetComponent<Text>().color = new Color32(200, 100, 000, 255);

            yield return new WaitForSecondsRealtime(0.5f);
            transform.Find("special_reward").gameObject.SetActive(true);
            transform.Find("special_reward").GetComponent<Text>().color = new Color32(200, 200, 200, 255);


            currentStep++;
        }
    }

    private void FillMissionText(Text t, Mission m)
    {
        switch (m.missionType)
        {
            case Mission.MissionType.Hit_Part:
                // Rich-text colour tags give organ names one highlight colour and other body parts
                // another.
                string split_name = "<color=#ffcd49>" + m.hitPartName + "</color>";
                if (!IsPartOrgans(m.hitPartName))
                {
                    split_name = "<color=#0094a1>" + m.hitPartName + "</color>";
                }

                t.text = "Hit " + split_name + ": " + m.mMissionProgress.mCurrentHitPartTimes + "/" + m.hitPartTimes;
                break;
            case Mission.MissionType.Kill_in_row:
                t.text = "Hit in a row: " + m.mMissionProgress.mCurrentInRowKillsCount + "/" + m.inRowKillCount;
                break;
            case Mission.MissionType.Kill_without_holdbreath:
                t.text = "Hit without focus: " + m.mMissionProgress.mCurrentKillWithoutHbCount + "/" + m.killWithoutHbCount;
                break;
            case Mission.MissionType.Kill_with_1x_zoom:
                t.text = "Hit with basic zoom: " + m.mMissionProgress.mCurrentKillWith1xZoomCount + "/" + m.killWith1xZoomCount;
                break;
            case Mission.MissionType.Reach_Distance:
                t.text = "Reach distance: " + m.distanceToReach;
                break;
        }

        // Completed missions are greyed out and show their marker child; the others are white with
        // the marker hidden.
        if (m.IsComplete())
        {
            t.color = new Color32(201,201,201,255);
            t.transform.GetChild(0).gameObject.SetActive(true);
        }
        else
        {
            t.color = new Color32(255, 255, 255, 255);
            t.transform.GetChild(0).gameObject.SetActive(false);
        }

    }

    private bool IsPartOrgans(string partName)
    {
        return (partName == "Kidneys" || partName == "Heart" || partName == "Liver" || partName == "Lungs" || partName == "Brain" || partName == "Spleen");
    }


    public void ShowPanel(bool final = false)
    {
        if (mShowHide != null)
        {
            StopCoroutine(mShowHide);
        }

        mShowHide = StartCoroutine(ShowHidePanel(0, final));
    }

    public void HidePanel()
    {
        if (mShowHide != null)
        {
            StopCoroutine(mShowHide);
        }

        mShowHide = StartCoroutine(ShowHidePanel(-1));
    }

    /// <summary>
    /// Slides from the current position to the target anchor over 0.2 s of unscaled time: t grows
    /// by deltaTime/0.2 each frame until it reaches 1. A non-final show then waits five real
    /// seconds and chains a hide; a final show stays up. A finished hide clears mShowHide.
    /// </summary>
    IEnumerator ShowHidePanel(int side, bool final = false)//0 = show , -1 = hide
    {

        float t = 0.0f;
        Vector3 posStart = transform.localPosition;

        Vector3 targetPos;
        if(side == 0)
        {
            targetPos = GameObject.Find("MenuCanvas/obj_shown").transform.localPosition;
            transform.localPosition = targetPos;
        }
        else
        {
            targetPos = GameObject.Find("MenuCanvas/obj_hidden").transform.localPosition;
            transform.localPosition = targetPos;
        }


        while (t < 1.0f)
        {
            t += Time.unscaledDeltaTime / 0.2f;
            transform.localPosition = Vector3.Lerp(posStart, targetPos, t);

            yield return null;
        }

        if (final)
            yield break;

        yield return new WaitForSecondsRealtime(5.0f);

        if (side == 0)
        {
            mShowHide = StartCoroutine(ShowHidePanel(-1));
        }
        else
        {
            mShowHide = null;
        }
        
    }

    /// <summary>
    /// Jumps straight to the hidden anchor with no animation after stopping any slide.
    /// </summary>
    public void ForceHide()
    {
        if (mShowHide != null)
        {
            StopCoroutine(mShowHide);
        }
        
        transform.localPosition = GameObject.Find("MenuCanvas/obj_hidden").transform.localPosition;
    }
}
