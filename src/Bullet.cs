/*
 * Drives a shot bullet along a scripted two-phase flight with the game camera attached to it, then
 * scores the body parts its short forward ray touches. Init places the bullet at the shooter,
 * attaches the camera, and calls SetBulletCamMode. That starts a Fly coroutine toward a point just
 * before the target, and when it finishes its callback LastFlySection starts a second Fly with
 * collision checks. Those checks call PartHit, which uses PartWasHit and the shared mHitParts list
 * so that each part name scores once per bullet. mAnimReceiver is set from outside through
 * AttachAnimReceiver, and the skip key and StopAnimExtras need it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class Bullet : MonoBehaviour
{
    public delegate void BulletEvent();

    /// <summary>
    /// Spin rate of the bullet mesh around its local y axis, in degrees per second of the Fly
    /// coroutine's time step.
    /// </summary>
    float mRotSpeed = 800;
    float mCamInitialSpeed = 0.3f;
    /// <summary>
    /// How far before the target, along the hit direction, the first flight phase stops.
    /// </summary>
    float mBulletCamStopDistance = 0.8f;

    Vector3 mTarget;
    Vector3 mHitDirection;
    Rigidbody mRigidB;
    Animator mAnim;
    BulletCamera mBulletCam;
    Transform mBulletTrans;
    BulletAnimReceiver mAnimReceiver;

    float mFlyTime1;
    float mFlyTime2;

    /// <summary>
    /// Becomes true on the first body-part hit, so the kill, its sound and the kill bonus happen
    /// once per bullet.
    /// </summary>
    bool mHasCollided;

    /// <summary>
    /// Part keys already scored by this bullet. PartWasHit reads and extends it.
    /// </summary>
    List<string> mHitParts;
    float mLastHitSound;

    /// <summary>
    /// Fields are set before SetBulletCamMode runs, because it reads mTarget, mHitDirection and
    /// mFlyTime2 to plan the first flight.
    /// </summary>
    public void Init(BulletCamera bc, Vector3 target, Vector3 hitDir, float flyTime1, float flyTime2)
    {
        mBulletCam = bc;
        mAnim = transform.Find("bullet").GetComponent<Animator>();
        mTarget = target;
        mHitDirection = hitDir;
        mFlyTime1 = flyTime1;
        mFlyTime2 = flyTime2;
        Transform shooterBulletPos = Manager.shooter.MWorldPos;
        transform.position = shooterBulletPos.position;
        Debug.Log("Setting initial bullet pos: " + shooterBulletPos.position);
        mBulletTrans = transform.Find("bullet/Root_bone/Bullet_bone/bullet");
        mRigidB = GetComponent<Rigidbody>();
        SetBulletCamMode();
        AttachCamera();
        ShopItem shopWItem = Manager.weaponShop3D.GetEquippedItem(ShopItem.ItemType.Weapon);
        Manager.audioManager.PlaySound2D(shopWItem.shoot_sound, 0.5f);
        Manager.audioManager.PlaySound2D("bulletcam_start", 1);

        mHasCollided = false;
        mHitParts = new List<string>();
        mLastHitSound = 0;
    }

    public void AttachAnimReceiver(BulletAnimReceiver animReceiver)
    {
        mAnimReceiver = animReceiver;
    }

    public void StopAnimExtras()
    {
        mAnimReceiver.Disable();
    }

    /// <summary>
    /// The camera is parented to a bone of the bullet's rig, so the animation triggered in
    /// SetBulletCamMode moves it. With worldPositionStays false, the local position and rotation
    /// set below fix its pose on that bone. Depth of field focuses on the bullet.
    /// </summary>
    public void AttachCamera()
    {
        Manager.camera.transform.SetParent(transform.Find("bullet/Root_bone/camera_arm/camera_arm.001/camera_pos"), false);

        Vector3 dir = transform.position - Manager.camera.transform.position;

        Manager.camera.transform.rotation = Quaternion.LookRotation(dir, Vector3.up);
        Manager.camera.transform.localPosition = new Vector3(0, 0, 0);
        Manager.camera.transform.localRotation = Quaternion.Euler(new Vector3(-90, 180, 0));
        Manager.camera.GetComponent<DepthOfField>().enabled = true;
        Manager.camera.GetComponent<DepthOfField>().focalTransform = transform;

        Manager.camera.fieldOfView = 50f;
    }

    /// <summary>
    /// Lerps the bullet from where it is to target over time seconds, measured in unscaled or
    /// scaled time as chosen. It faces the target and spins the mesh on every frame, and calls
    /// onEnd once t reaches 1.
    /// </summary>
    IEnumerator Fly(Vector3 target, float time, bool checkCollision, BulletEvent onEnd = null, bool unscaledTime = true)
    {
        Vector3 dir = target - transform.position;
        dir.Normalize();
        transform.rotation = Quaternion.LookRotation(dir);

        Vector3 initialPos = transform.position;

        float t = 0;

        while (t < 1)
        {
            // Unscaled time keeps the flight at real-time speed even when Time.timeScale has been
            // lowered by slow motion.
            float dt = Time.unscaledDeltaTime;
            if (!unscaledTime)
            {
                dt = Time.deltaTime;
            }
            t += dt / time;

            // Skipping is allowed only in the phase without collision checks. It ends the phase at
            // once, stops the receiver's time effects, and leaves timeScale at 0.04 for what
            // follows.
            if (Input.GetKeyDown(Manager.options.GetKeyBinding("key_skip")) && !checkCollision)
            {
                t = 1;
                mAnimReceiver.Disable();
                Time.timeScale = 0.04f;
                Debug.Log("## Bullet camera fly - skipped");
            }

            // Lerp clamps t, so an overshoot such as t = 1.03 still lands exactly on the target.
            transform.position = Vector3.Lerp(initialPos, target, t);

            Quaternion bulletRot = mBulletTrans.localRotation;
            Vector3 angles = bulletRot.eulerAngles;
            angles.y -= dt * mRotSpeed;
            bulletRot.eulerAngles = angles;
            mBulletTrans.localRotation = bulletRot;
            if (checkCollision)
            {
                RaycastHit hit;
                int layerMask = 1 << 11;

                layerMask |= 1 << 8;

                float lineDist = 0.025f;

                // Weapon ID 6 gets a probe seven times longer: 0.025 * 7 = 0.175.
                if (mBulletCam.mCurrentWeapon.ID == 6)
                {
                    lineDist *= 7;
                }

                // A short forward ray cast from the bullet's current position on each frame, so a
                // part is detected once the bullet comes within lineDist of it.
                bool linecast = Physics.Raycast(transform.position, transform.rotation * Vector3.forward, out hit, lineDist);

                Debug.DrawLine(transform.position, transform.position + transform.rotation * Vector3.forward * lineDist,
                linecast ? Color.red : Color.blue);

                if (linecast)
                {
                    PartHit(hit.collider.name, hit.point);
                }
            }

            yield return null;
        }

        if (onEnd != null)
        {
            onEnd();
        }
    }

    /// <summary>
    /// StopAllCoroutines cancels any flight already running, so only one Fly moves the bullet at a
    /// time.
    /// </summary>
    public void SetBulletCamMode()
    {
        StopAllCoroutines();

        // Random.Range with ints excludes the upper bound, so the trigger is one of cam_1 to
        // cam_5.
        int rand = UnityEngine.Random.Range(1, 6);

        string animName = "cam_" + rand;

        mAnim.SetTrigger(animName);

        // For example, a target at (0,0,10) with hit direction (0,0,1) gives a stop point at
        // (0,0,9.2).
        Vector3 slowDownPoint = mTarget - mHitDirection * mBulletCamStopDistance;

        // The first phase uses scaled time and no collision checks, and ends by calling
        // LastFlySection.
        StartCoroutine(Fly(slowDownPoint, mFlyTime2, false, new BulletEvent(LastFlySection), false));
    }

    public void LastFlySection()
    {
        Manager.camera.GetComponent<DepthOfField>().enabled = false;
        mBulletCam.HitBCPhase();
        Vector3 dir = mTarget - transform.position;
        // The aim point is nine times the remaining vector beyond the current position, so the
        // bullet keeps flying through and past the target. It covers that distance over 11
        // unscaled seconds.
        StartCoroutine(Fly(transform.position + dir * 9, 11.0f, true, null, true));
    }

    /// <summary>
    /// Handles one ray hit. Names that FindTransform does not resolve on the jumper are ignored.
    /// Colliders without a MeshRenderer score by exact name in the ragdoll branch, unless the
    /// skeleton version is active. Mesh parts are hidden and score by substring on the material
    /// type.
    /// </summary>
    private void PartHit(string partName, Vector3 hitPoint)
    {
        Transform bodyPart = mBulletCam.MJumper.FindTransform(partName);
        if (bodyPart != null)
        {
            if (!mHasCollided)
            {
                // The current spot is read here because its killBonus is shown as points for the
                // first hit.
                Spot currentSpot = Manager.spots.GetCurrentSpot();

                Debug.Log("Jumper first hit - killing jumper");
                mHasCollided = true;
                mBulletCam.BulletHit();
                Manager.audioManager.PlaySound2D("bullet_hit_flesh", 1);
                Manager.points_hit.ShowNextElement("Hit", currentSpot.killBonus);
            }
            MeshRenderer meshRenderer = bodyPart.GetComponent<MeshRenderer>();

            if (meshRenderer == null && !mBulletCam.MSkeletonVersion)
            {
                Debug.Log("Ragdoll collider: " + partName + " was hit");
                // Hit sounds are limited to one per 0.2 s of real time. Since mLastHitSound starts
                // at 0, the first one plays right away.
                if (Time.unscaledTime > (mLastHitSound + 0.2f))
                {
                    Manager.audioManager.PlaySound2D("trafienie_0" + UnityEngine.Random.Range(1, 6), 0.5f);
                    mLastHitSound = Time.unscaledTime;
                }
                // The && short-circuits, so PartWasHit marks a key only when the name matches. The
                // ragdoll and bone branches share keys such as head, neck, spine and ribs, so a
                // part scored in one branch is not scored again in the other.
                if (partName == "head" && !PartWasHit("head"))
                {
                    Manager.points_hit.ShowNextElement("Head", 800);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Head");
                }

                if (partName == "neck" && !PartWasHit("neck"))
                {
                    Manager.points_hit.ShowNextElement("Neck", 600);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Neck");
                }
                if (partName == "hips.2" && !PartWasHit("hips.2"))
                {
                    Manager.points_hit.ShowNextElement("Hips", 400);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Hips");
                }
                if (partName == "spine" && !PartWasHit("spine"))
                {
                    Manager.points_hit.ShowNextElement("Stomach", 400);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Stomach");
                }
                if (partName == "ribs" && !PartWasHit("ribs"))
                {
                    Manager.points_hit.ShowNextElement("Chest", 400);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Chest");
                }
                if (partName == "upper_arm.L" && !PartWasHit("upper_arm.L"))
                {
                    Manager.points_hit.ShowNextElement("Upper Arm L", 200);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Upper Arm L");
                }
                if (partName == "upper_arm.R" && !PartWasHit("upper_arm.R"))
                {
                    Manager.points_hit.ShowNextElement("Upper Arm R", 200);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Upper Arm R");
                }
                if (partName == "forearm.L" && !PartWasHit("forearm.L"))
                {
                    Manager.points_hit.ShowNextElement("Forearm L", 400);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Forearm L");
                }
                if (partName == "forearm.R" && !PartWasHit("forearm.R"))
                {
                    Manager.points_hit.ShowNextElement("Forearm R", 400);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Forearm R");
                }
                if (partName == "thigh.L" && !PartWasHit("thigh.L"))
                {
                    Manager.points_hit.ShowNextElement("Thigh L", 200);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Thigh L");
                }
                if (partName == "thigh.R" && !PartWasHit("thigh.R"))
                {
                    Manager.points_hit.ShowNextElement("Thigh R", 200);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Thigh R");
                }
                if (partName == "shin.L" && !PartWasHit("shin.L"))
                {
                    Manager.points_hit.ShowNextElement("Shin L", 400);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Shin L");
                }
                if (partName == "shin.R" && !PartWasHit("shin.R"))
                {
                    Manager.points_hit.ShowNextElement("Shin R", 400);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Shin R");
                }
            }

            // From here on the code needs a mesh. Ragdoll colliders, and unresolved renderers in
            // the skeleton version, stop here.
            if (meshRenderer == null)
            {
                return;
            }

            // Deactivating the part hides it and disables its collider, so later rays on following
            // frames can reach the parts behind it.
            bodyPart.gameObject.SetActive(false);

            // Scoring in this branch uses Contains, so one name can match more than one check.
            // Each matched key still scores only once.
            if (meshRenderer.material.name.Contains("bone"))
            {
                StartCoroutine(PlayFX("Prefabs/FX/Particles/Bone_Break3", hitPoint));

                if (Time.unscaledTime > (mLastHitSound + 0.2f))
                {
                    Manager.audioManager.PlaySound2D("trafienie_0" + UnityEngine.Random.Range(1, 6), 0.5f);
                    mLastHitSound = Time.unscaledTime;
                }

                Debug.Log("Bone was hit: " + partName);

                if (partName.Contains("hips") && !PartWasHit("hips"))
                {
                    Manager.points_hit.ShowNextElement("Hips", 400);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Hips");
                }
                if (partName.Contains("spine") && !PartWasHit("spine"))
                {
                    Manager.points_hit.ShowNextElement("Spine", 400);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Spine");
                }
                if (partName.Contains("ribs") && !PartWasHit("ribs"))
                {
                    Manager.points_hit.ShowNextElement("Ribs", 200);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Ribs");
                }
                if (partName.Contains("neck") && !PartWasHit("neck"))
                {
                    Manager.points_hit.ShowNextElement("Neck", 600);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Neck");
                }
                if (partName.Contains("head") && !PartWasHit("head"))
                {
                    Manager.points_hit.ShowNextElement("Head", 800);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Head");
                }
                if (partName.Contains("forearm.L") && !PartWasHit("forearm.L"))
                {
                    Manager.points_hit.ShowNextElement("Forearm L", 400);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Forearm L");
                }
                if (partName.Contains("hand.L") && !PartWasHit("hand.L"))
                {
                    Manager.points_hit.ShowNextElement("Hand L", 600);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Hand L");
                }
                if (partName.Contains("upper_arm.L") && !PartWasHit("upper_arm.L"))
                {
                    Manager.points_hit.ShowNextElement("Upper Arm L", 200);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Upper Arm L");
                }
                if (partName.Contains("forearm.R") && !PartWasHit("forearm.R"))
                {
                    Manager.points_hit.ShowNextElement("Forearm R", 400);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Forearm R");
                }
                if (partName.Contains("hand.R") && !PartWasHit("hand.R"))
                {
                    Manager.points_hit.ShowNextElement("Hand R", 600);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Hand R");
                }
                if (partName.Contains("upper_arm.R") && !PartWasHit("upper_arm.R"))
                {
                    Manager.points_hit.ShowNextElement("Upper Arm R", 200);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Upper Arm R");
                }
                if (partName.Contains("thigh.L") && !PartWasHit("tigh.L"))
                {
                    Manager.points_hit.ShowNextElement("Thigh L", 200);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Thigh L");
                }
                if (partName.Contains("foot.L") && !PartWasHit("foot.L"))
                {
                    Manager.points_hit.ShowNextElement("Foot L", 600);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Foot L");
                }
                if (partName.Contains("shin.L") && !PartWasHit("shin.L"))
                {
                    Manager.points_hit.ShowNextElement("Shin L", 400);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Shin L");
                }
                if (partName.Contains("thigh.R") && !PartWasHit("tigh.R"))
                {
                    Manager.points_hit.ShowNextElement("Thigh R", 200);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Thigh R");
                }
                if (partName.Contains("foot.R") && !PartWasHit("foot.R"))
                {
                    Manager.points_hit.ShowNextElement("Foot R", 600);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Foot R");
                }
                if (partName.Contains("shin.R") && !PartWasHit("shin.R"))
                {
                    Manager.points_hit.ShowNextElement("Shin R", 400);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Shin R");
                }
            }
            // Organ hits pass true as the third argument to ShowNextElement. Three of them also
            // unlock a Steam achievement, and only when SteamManager is initialized.
            if (meshRenderer.material.name.Contains("organs"))
            {
                StartCoroutine(PlayFX("Prefabs/FX/Particles/Organs_break2", hitPoint));

                if (Time.unscaledTime > (mLastHitSound + 0.2f))
                {
                    Manager.audioManager.PlaySound2D("trafienie_0" + UnityEngine.Random.Range(1, 6), 0.5f);
                    mLastHitSound = Time.unscaledTime;
                }
                Debug.Log("Organs was hit: " + partName);

                if (partName.Contains("kidneys") && !PartWasHit("kidneys"))
                {
                    Manager.points_hit.ShowNextElement("Kidneys", 1400, true);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Kidneys");
                }
                if (partName.Contains("heart") && !PartWasHit("heart"))
                {
                    Manager.points_hit.ShowNextElement("Heart", 2000, true);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Heart");
                    if (SteamManager.Initialized)
                    {
                        Steamworks.SteamUserStats.SetAchievement("HEART_BREAKER");
                        Steamworks.SteamUserStats.StoreStats();
                    }
                }
                if (partName.Contains("liver") && !PartWasHit("liver"))
                {
                    Manager.points_hit.ShowNextElement("Liver", 800, true);

                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Liver");
                    if (SteamManager.Initialized)
                    {
                        Steamworks.SteamUserStats.SetAchievement("DRUNKARD");
                        Steamworks.SteamUserStats.StoreStats();
                    }
                }
                if (partName.Contains("lungs") && !PartWasHit("lungs"))
                {
                    Manager.points_hit.ShowNextElement("Lungs", 600, true);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Lungs");
                }
                if (partName.Contains("brain") && !PartWasHit("brain"))
                {//600
                    Manager.points_hit.ShowNextElement("Brain", 600, true);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Brain");
                    if (SteamManager.Initialized)
                    {
                        Steamworks.SteamUserStats.SetAchievement("BRAIN_HUNTER");
                        Steamworks.SteamUserStats.StoreStats();
                    }
                }
                if (partName.Contains("spleen") && !PartWasHit("spleen"))
                {
                    Manager.points_hit.ShowNextElement("Spleen", 1200, true);
                    Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Hit_Part, "Spleen");
                }
            }

        }
    }

    /// <summary>
    /// Spawns the effect prefab at the hit point and waits until its ParticleSystem is no longer
    /// alive before destroying it. The coroutine runs on the bullet, so StopAllCoroutines on the
    /// bullet would leave the effect in place.
    /// </summary>
    IEnumerator PlayFX(string fxName, Vector3 point)
    {
        GameObject fx = Instantiate(Resources.Load(fxName)) as GameObject;

        fx.transform.position = point;

        while (fx.GetComponent<ParticleSystem>().IsAlive())
        {
            yield return null;
        }
        Destroy(fx);
    }

    /// <summary>
    /// A check that also marks. It returns true if pName was already recorded, otherwise it records
    /// pName and returns false, so only the first call for a name returns false.
    /// </summary>
    private bool PartWasHit(string pName)
    {
        for (int i = 0; i < mHitParts.Count; i++)
        {
            if (mHitParts[i] == pName)
            {
                return true;
            }
        }
        mHitParts.Add(pName);
        return false;
    }
}
