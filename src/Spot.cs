/*
 * Runs one shooting location: its child objects carry the Mission components, and it plays the
 * rounds of a session. Launch resets the session counters and calls NextRound. NextRound clears
 * the previous round, picks how many jumpers to spawn, and runs RoundInitCRT to move from an
 * overview camera to the shooter's view. ShowLanding follows the last jumper and then calls
 * NextRound again; once currentRound passes stages, NextRound plays a summary and returns to spot
 * selection. Mission progress is kept per child in PlayerPrefs, and events reach only incomplete
 * missions of the matching type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityStandardAssets.ImageEffects;
using UnityEngine.SceneManagement;
using UnityEngine;

public class Spot : MonoBehaviour
{
    public int shootingCharge;
    public int killBonus;
    public int currentRound;
    public int hitCount;
    public int missedCount;
    public int cashEarned;
    public int missionReward;
    /// <summary>
    /// Rounds per session; the panel shows currentRound/stages.
    /// </summary>
    public int stages = 10;

    bool mPrepareAnim;
    bool mLandingAnim;

    public bool distantSpot;

    Coroutine mCameraMovement;
    /// <summary>
    /// Every jumper spawned this round; Quit destroys them and ShowLanding follows the last one.
    /// </summary>
    List<GameObject> mSpawnedJumpers;

    /// <summary>
    /// NextRound sets this to a value from 1 to 4; JumperSpawner reads it to spawn the extra
    /// jumpers.
    /// </summary>
    int mJumpersCount = 1;
    bool mDuringSummary;

    Jumper mFirstJumper;

    /// <summary>
    /// Update ignores input while this is false; Quit clears it and NextRound sets it again.
    /// </summary>
    private bool mActive;

    public int mJumpersKilledInRound;

    public Vector3 GetPosition() { return transform.position; }
    

    /// <summary>
    /// Sums goal units over all child missions, each of which must have a Mission component. For
    /// example, a Hit_Part of 5 with 3 done plus a reached Reach_Distance gives (3+1)/(5+1) ≈ 0.67.
    /// A spot with no goals reports 0, and 1.0 comes only when every counter equals its target.
    /// </summary>
    public float GetProgressPercentage()
    {
        int goalsCount = 0;
        int goalsDone = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            goalsCount += transform.GetChild(i).GetComponent<Mission>().GetGoalsCount();
            goalsDone += transform.GetChild(i).GetComponent<Mission>().GetCurrentGoals();

        }

        if (goalsCount == 0)
            return 0;

        return (float)goalsDone / goalsCount;
    }

    public int GetMissionsCount() { return transform.childCount; }
    public Mission GetMissionByID(int id) { return transform.GetChild(id).GetComponent<Mission>(); }
    public List<Mission> GetMissions()
    {
        List<Mission> list = new List<Mission>();
        for(int i = 0; i < transform.childCount; i++)
        {
            list.Add(GetMissionByID(i));
        }

        return list;
    }

    /// <summary>
    /// Distance in whole metres, truncated, from the scene's jump trigger to this spot.
    /// </summary>
    public int GetDistance()
    {
        GameObject o = GameObject.Find("Enviroment/skocznia/JumpTrigger");
        return (int)Vector3.Distance(o.transform.position, transform.position);
    }

    /// <summary>
    /// Each mission's progress is stored as JSON under the spot's name followed by the child index,
    /// e.g. Hill0 for mission 0 of a spot named Hill. Child order must therefore stay the same
    /// between saves and loads.
    /// </summary>
    public void SaveProgress()
    {
        for(int i = 0; i < transform.childCount; i++)
        {
            Mission m = transform.GetChild(i).GetComponent<Mission>();
            if (PlayerPrefs.HasKey(this.name + i.ToString()))
                PlayerPrefs.DeleteKey(this.name + i.ToString());
            
            string t = JsonUtility.ToJson(m.mMissionProgress);
            PlayerPrefs.SetString(this.name + i.ToString(), t);
        }
    }

    /// <summary>
    /// Missions with no stored key keep their current counters.
    /// </summary>
    public void LoadProgress()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Mission m = transform.GetChild(i).GetComponent<Mission>();

            if (PlayerPrefs.HasKey(this.name + i.ToString()) )
            {
                string loaded = PlayerPrefs.GetString(this.name + i.ToString());
                MissionProgress mp = JsonUtility.FromJson<MissionProgress>(loaded);
                m.SetFromObj(mp);
            }
        }
    }

    /// <summary>
    /// Completed missions are skipped, so a finished mission no longer changes, not even on a fail
    /// reset.
    /// </summary>
    public void ProcessMissionEvent(Mission.MissionType mType, string mEvent)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Mission m = transform.GetChild(i).GetComponent<Mission>();
            if (!m.IsComplete() && m.missionType == mType)
            {
                m.ProcessMissionEvent(mType, mEvent);
            }
        }
    }

    public void Launch()
    {
        mActive = true;
        currentRound = 0;
        hitCount = 0;
        missedCount = 0;
        cashEarned = 0;
        mDuringSummary = false;

        // Sending a fail resets any unfinished in-row streak at the start of a session; it goes
        // through the spots manager, so this spot must already be the current one.
        Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Kill_in_row, "fail");

        NextRound();
    }

    private void GotoSpotSelection()
    {
        Manager.game.ShowShooterFPP(false);

        Manager.menuManager.SetScreen("Menu_SpotSelection");

        Manager.objectives.ForceHide();

        Manager.spots.SetCurrentSpot(string.Empty);
        Manager.camera.GetComponent<BlurOptimized>().enabled = false;
        Utils.CursorVisible(true);

        Manager.audioManager.StopAmbients();
        Manager.audioManager.PlayMusic(AudioManager.Music_Type.Menu);
    }

    /// <summary>
    /// Drifts the camera toward random points within 1.5 units of SummaryCameraPos. Each leg is
    /// eased with SmoothStep over 2–3 s of unscaled time and then restarts itself, updating
    /// mCameraMovement.
    /// </summary>
    IEnumerator SummaryCamera()
    {

        Vector3 currentPos = Manager.camera.transform.position;
        Vector3 destination = GameObject.Find("SummaryCameraPos").transform.position + Random.rotation * Vector3.forward * Random.value * 1.5f;
        float t = 0.0f;
        float tt = 0.0f;

        float interpTimeRand = Random.Range(2.0f, 3.0f);

        while (t < 1.0f)
        {
            t += Time.unscaledDeltaTime / interpTimeRand;
            tt = Mathf.SmoothStep(0.0f, 1.0f, t);

            Manager.camera.transform.position = Vector3.Lerp(currentPos, destination, tt);

            yield return null;
        }

        mCameraMovement = StartCoroutine(SummaryCamera());
    }

    /// <summary>
    /// Waits up to 10 s of scaled time, or until a skip clears mDuringSummary, then stops the
    /// camera drift and leaves for spot selection.
    /// </summary>
    IEnumerator SummaryCRT()
    {
        Manager.objectives.Refresh(false);
        Manager.objectives.ShowPanel(true);

        float t = 0;
        while(t < 10.0f && mDuringSummary)
        {
            t += Time.deltaTime;
            yield return null;
        }

        StopCoroutine(mCameraMovement);

        GotoSpotSelection();
    }

    /// <summary>
    /// Quit runs first so that the previous round's jumpers, blood and coroutines are gone before
    /// anything new starts.
    /// </summary>
    public void NextRound()
    {
        Quit();
        Manager.audioManager.StopAmbient("ambience_crowd_stereo_loop");

        GameObject.Find("MenuCanvas/ScoreMultiplier").GetComponent<ScoreMultiplier>().Hide();
        Manager.points_hit.HideAll();

        currentRound++;

        if (currentRound > stages)
        {
            // Stepping currentRound back makes the panel read stages/stages during the summary.
            currentRound--;
            mDuringSummary = true;

            Manager.camera.transform.position = GameObject.Find("SummaryCameraPos").transform.position;
            Manager.camera.transform.rotation = GameObject.Find("SummaryCameraPos").transform.rotation;

            mCameraMovement = StartCoroutine(SummaryCamera());
            GameObject.Find("MenuCanvas/MultiRun").GetComponent<MultirunText>().Show("SPOT CLEAR !", new Color32(255, 132, 000, 240));
            StartCoroutine(SummaryCRT());

            if (GameObject.Find("PlayfabLogin") != null)
                GameObject.Find("PlayfabLogin").GetComponent<PlayfabLogin>().UpdateTotalCash(cashEarned);

            mActive = true;
            return;
        }

        Manager.audioManager.PlaySound2D("new_round");

        mActive = true;
        mJumpersKilledInRound = 0;

        // Random.value picks the jumper count. Above 0.15 and below 0.3 gives 2 (about 15%), above
        // 0.04 and below 0.15 gives 3 (about 11%), below 0.04 gives 4 (about 4%). Everything else,
        // including exactly 0.15 or 0.04, stays at 1.
        float multiRunChance = Random.value;
        mJumpersCount = 1;

        if(multiRunChance < 0.3f && multiRunChance > 0.15f)
        {
            mJumpersCount = 2;
            GameObject.Find("MenuCanvas/MultiRun").GetComponent<MultirunText>().Show("DOUBLE RUN !", new Color32(255, 211, 000, 240));
        }

        if (multiRunChance < 0.15f && multiRunChance > 0.04f)
        {
            mJumpersCount = 3;
            GameObject.Find("MenuCanvas/MultiRun").GetComponent<MultirunText>().Show("TRIPLE RUN !", new Color32(255, 132, 000, 240));
        }

        if (multiRunChance < 0.04f)
        {
            mJumpersCount = 4;
            GameObject.Find("MenuCanvas/MultiRun").GetComponent<MultirunText>().Show("QUADRUPLE RUN !", new Color32(255, 0, 0, 240));
        }

        mPrepareAnim = true;
        Manager.shooter.StopAllCoroutines();
        Manager.holdBreath.Enable(false);
        Manager.shooter.DisableZoom();

        Time.timeScale = 1.0f;

        Manager.shooter.EnableFPPView(false);
        GameObject topCameraObservator = GameObject.Find("TopObservatorCamera");
        Manager.camera.transform.position = topCameraObservator.transform.position;
        Manager.camera.transform.rotation = topCameraObservator.transform.rotation;

        // With a single jumper, the first is also the last.
        SpawnJumper(mJumpersCount == 1, true);
        
        StartCoroutine(RoundInitCRT());

        Manager.objectives.Refresh();
    }

    /// <summary>
    /// The first jumper starts the overview camera flight and is kept for the round intro; every
    /// spawned jumper is tracked for cleanup.
    /// </summary>
    private void SpawnJumper(bool isLast, bool isFirst)
    {
        GameObject newJumper = Instantiate(Resources.Load("Prefabs/Jumper/Jumper2")) as GameObject;
        Jumper jump = newJumper.GetComponent<Jumper>();
        jump.Init(isLast, isFirst);

        if (isFirst)
        {
            mFirstJumper = jump;
            mCameraMovement = StartCoroutine(CameraOverviewCRT2(jump.transform.position));
        }

        mSpawnedJumpers.Add(newJumper);
    }

    /// <summary>
    /// The camera is parented to the jumper's camera1 by this point, so these local positions
    /// jitter within 0.2 units of it. Each leg takes 0.9–1.6 s and restarts itself, and
    /// mCameraMovement always holds the newest leg so StopCoroutine can end the loop.
    /// </summary>
    IEnumerator CameraOverviewCRT()
    {
        Vector3 currentPos = Manager.camera.transform.localPosition;
        Vector3 destination = Random.rotation * Vector3.forward * Random.value * 0.2f;
        float t = 0.0f;
        float tt = 0.0f;

        float randomTime = Random.Range(0.9f, 1.6f);

        while (t < 1.0f)
        {
            t += Time.deltaTime / randomTime;
            tt = Mathf.SmoothStep(0.0f, 1.0f, t);

            Manager.camera.transform.localPosition = Vector3.Lerp(currentPos, destination, tt);

            yield return null;
        }

        mCameraMovement = StartCoroutine(CameraOverviewCRT());
    }

    /// <summary>
    /// Over 15 s of scaled time, moves the camera linearly between the two observer points while
    /// aiming at pos, the jumper's spawn position captured once.
    /// </summary>
    IEnumerator CameraOverviewCRT2(Vector3 pos)
    {
        GameObject topCameraObservator = GameObject.Find("TopObservatorCamera");
        GameObject topCameraObservator2 = GameObject.Find("TopObservatorCamera2");

        float t = 0.0f;
        float tt = 0.0f;

        while (t < 1.0f)
        {
            t += Time.deltaTime / 15.0f;
            tt = Mathf.SmoothStep(0.0f, 1.0f, t);

            Manager.camera.transform.position = Vector3.Lerp(topCameraObservator.transform.position, topCameraObservator2.transform.position, t);
            Vector3 dir = pos - Manager.camera.transform.position;
            Manager.camera.transform.rotation = Quaternion.LookRotation(dir.normalized);

            yield return null;
        }
    }

    /// <summary>
    /// Intro timeline: 5 s of overview, then a ride-along camera on the first jumper; 2 s later the
    /// jumper starts and the extra jumpers are queued; 2 s after that the curtain switches to the
    /// shooter view. Each mPrepareAnim check lets a skip from Update end the timeline, since Update
    /// then does the remaining steps itself.
    /// </summary>
    IEnumerator RoundInitCRT()
    {
        yield return new WaitForSeconds(5.0f);

        if(mPrepareAnim)
        {
            StopCoroutine(mCameraMovement);
            Manager.camera.transform.position = Vector3.zero;
            Manager.camera.transform.rotation = Quaternion.identity;
            Manager.camera.transform.SetParent(mFirstJumper.transform.Find("camera1"), false);
            mCameraMovement = StartCoroutine(CameraOverviewCRT());
        }

        if (!mPrepareAnim)
            yield break;

        yield return new WaitForSeconds(2.0f);

        if (!mPrepareAnim)
            yield break;

        Manager.audioManager.PlaySound2D("jumper_starts");
        mFirstJumper.Go();
        

        StartCoroutine(JumperSpawner());

        yield return new WaitForSeconds(2.0f);

        if (!mPrepareAnim)
            yield break;

        StopCoroutine(mCameraMovement);

        Manager.audioManager.PlaySound2D("change_view");
        Manager.curtain.Animate(EnableFPP, 1.0f);

        mPrepareAnim = false;
    }

    /// <summary>
    /// Spawns the remaining mJumpersCount-1 jumpers with scaled delays of 1–4 s each, and flags the
    /// final one as last.
    /// </summary>
    IEnumerator JumperSpawner()
    {
        int i = 1;
        while(i < mJumpersCount)
        {
            float randomDelay = Random.Range(1.0f, 4.0f);
            yield return new WaitForSeconds(randomDelay);
            SpawnJumper(i == mJumpersCount-1, false);
            i++;
        }
    }

    public void EnableFPP()
    {
        Manager.shooter.EnableFPPView(true);

        if (!distantSpot)
        {
            Manager.audioManager.PlayAmbient("ambience_crowd_stereo_loop");
        }
        else
        {
            Manager.audioManager.StopAmbient("ambience_crowd_stereo_loop");
        }

    }

    /// <summary>
    /// StopAllCoroutines here also ends this spot's camera, spawner and landing coroutines. Entries
    /// already destroyed are skipped.
    /// </summary>
    public void Quit()
    {
        mActive = false;
        StopAllCoroutines();

        for (int i = 0; i < mSpawnedJumpers.Count; i++)
        {
            if(mSpawnedJumpers[i] != null)
                mSpawnedJumpers[i].GetComponent<Jumper>().DestroyJumper();
        }
        mSpawnedJumpers.Clear();
        Manager.bloodSplats.ClearAll();
        GameObject.Find("MenuCanvas/MultiRun").GetComponent<MultirunText>().Hide(true);
    }


    // Use this for initialization
    void Start ()
    {
        mPrepareAnim = false;
        mLandingAnim = false;
        mSpawnedJumpers = new List<GameObject>();
    }

    // Update is called once per frame
    void Update ()
    {
        if (!mActive)
            return;

        // Skipping the intro: if the first jumper hasn't started yet, it is started here along
        // with the spawner, because RoundInitCRT stops at its next check.
        if (Input.GetKeyDown(Manager.options.GetKeyBinding("key_skip")) && mPrepareAnim)
        {
            mPrepareAnim = false;

            if (mFirstJumper.mPreparing)
            {
                Manager.audioManager.PlaySound2D("jumper_starts");
                mFirstJumper.Go();

                StartCoroutine(JumperSpawner());
            }

            GameObject.Find("MenuCanvas/MultiRun").GetComponent<MultirunText>().Hide(true);
            if (mCameraMovement != null)
            {
                StopCoroutine(mCameraMovement);
            }

            Manager.curtain.Animate(EnableFPP, 1.0f);
        }

        // Skipping the summary ends SummaryCRT's wait loop on its next frame, which then returns
        // to spot selection.
        if (Input.GetKeyDown(Manager.options.GetKeyBinding("key_skip")) && mDuringSummary)
        {
            mDuringSummary = false;
            if (mCameraMovement != null)
            {
                StopCoroutine(mCameraMovement);
            }
        }
    }

    public void ShowLanding()
    {
        mLandingAnim = true;
        Manager.shooter.StopAllCoroutines();
        Manager.shooter.DisableZoom();
        Manager.holdBreath.Enable(false);
        Time.timeScale = 1.0f;
        Manager.shooter.EnableFPPView(false);
        
        // The landing view follows the last jumper spawned.
        Jumper jumper = mSpawnedJumpers[mSpawnedJumpers.Count-1].GetComponent<Jumper>();
        GameObject landingCamera = GameObject.Find("LandingObservatorCamera");

        Manager.camera.transform.position = landingCamera.transform.position;

        StartCoroutine(FollowJumper(jumper));
        StartCoroutine(LandingCRT(jumper));
    }

    IEnumerator FollowJumper(Jumper j)
    {
        while (true)
        {
            Vector3 jumperOFfsetPos = j.transform.position;
            jumperOFfsetPos.y += 1.8f;
            Vector3 dir = jumperOFfsetPos - Manager.camera.transform.position;
            Manager.camera.transform.rotation = Quaternion.LookRotation(dir.normalized);

            // Field of view moves toward 14 at 30 degrees per second of scaled time.
            Manager.camera.fieldOfView = Mathf.MoveTowards(Manager.camera.fieldOfView, 14.0f, Time.deltaTime * 30.0f);

            yield return null;
        }
    }

    /// <summary>
    /// After 3 s the curtain transition runs NextRound, whose Quit stops FollowJumper.
    /// </summary>
    IEnumerator LandingCRT(Jumper j)
    {
        yield return new WaitForSeconds(3.0f);

        Manager.curtain.Animate(NextRound, 1.0f);
    }

    private void OnGUI()
    {
    }
}
