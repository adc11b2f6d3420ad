/*
 * Runs the kill-shot sequence for a hit jumper, moving Manager.camera and a second skeleton camera
 * together and changing Time.timeScale. Run stores the hit data and freezes the jumper, then
 * either launches a bullet prefab or, when the jumper had not yet jumped, calls Die on the jumper
 * at once. The public HitBCPhase starts HitBCPhaseCRT alongside a skeleton overlay fade.
 * HitBCPhaseCRT plays the slow-motion hit shot on the normal path only, then follows the fall from
 * above, shows the distance meter, restores the time scale and starts the curtain for the next
 * round. mIsOn and fallPhase gate the skip key in Update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BulletCamera : MonoBehaviour 
{
    /// <summary>
    /// Set by Run and cleared near the end of HitBCPhaseCRT; Update honors the skip key only while
    /// both this and fallPhase are set.
    /// </summary>
    public bool mIsOn;

    private GameObject mShooterTPP;
    private Camera mSkeletonCamera;
    private Bullet mBullet;
    private Jumper mJumper;
    private Transform mJumperSpine;
    private Vector3 mHitImpulse;
    private string mHitGOName;
    private bool mSkeletonWasHit;
    /// <summary>
    /// Set when the fall starts and cleared only by the next Run.
    /// </summary>
    private bool fallPhase;
    private Vector3 mTarget;
    private Vector3 mHitNormal;
    private bool mSkeletonVersion;
    private GameObject mSkeleton;
    /// <summary>
    /// True when Run finds the jumper still before the jump; HitBCPhaseCRT then skips the hit shot
    /// and runs the fall on a fixed timer.
    /// </summary>
    private bool mFailedVersion;

    public ShopItem mCurrentWeapon;

    private Vector3 mHitCamTarget;

    /// <summary>
    /// Length of the hit camera move in real seconds; the loop divides unscaled delta time by it,
    /// so the 0.04 time scale does not stretch it.
    /// </summary>
    private float   mSkeletonHitTime    = 5f;
    private float   mShowSkeletonTime   = 1.5f;
    private float   mLongVersionChance  = 1f;
    /// <summary>
    /// Passed together with mBulletCamLength to Bullet.Init.
    /// </summary>
    private float   mFirstCameraLength  = 2.5f;
    private float   mBulletCamLength    = 3f;
    private float   mSkeletonChance     = 1f;


    public string MHitGOName
    {
        get { return mHitGOName; }
    }

    public Jumper MJumper
    {
        get { return mJumper; }
    }

    public bool MSkeletonVersion
    {
        get { return mSkeletonVersion; }
    }
    public bool MFailedVersion
    {
        get { return mFailedVersion; }
    }

	private void Start() 
    {
        mIsOn = false;        
	}


    private void InstantiateTPPShooter()
    {
        mShooterTPP = Instantiate(Resources.Load("Prefabs/Shooter/shooter_tpp")) as GameObject;

        GameObject shooterBody = GameObject.Find("Shooter/Body");
        GameObject shooterPos = GameObject.Find("Shooter/WorldPos");

        mShooterTPP.transform.position = shooterPos.transform.position;
        mShooterTPP.transform.rotation = shooterBody.transform.rotation;

        // resolve ground (apply the jumper y offset here)
        Vector3 pos = mShooterTPP.transform.position;
        pos.y -= 1.7f;
        mShooterTPP.transform.position = pos;

        // get shooter pitch angle and rotate the FORWARD spine properly
        Transform spine = mShooterTPP.transform.Find("Armature.001/hips.2/hips/spine");
        Quaternion spineRot = spine.rotation;
        Vector3 spineEuler = spineRot.eulerAngles;
        spineEuler.x = Manager.shooter.MTargetPitchAngle;
        spineRot.eulerAngles = spineEuler;
        spine.rotation = spineRot;
    }

    private Vector3 GetRandomShootCameraPos()
    {
        int posID = Random.Range(1, 6);
        return mShooterTPP.transform.Find("cam_point_" + posID).position;
    }

    private Vector3 GetShootCameraTarget()
    {
        return mShooterTPP.transform.Find("cam_target").position;
    }


    private void LaunchBullet()
    {
        // clone bullet object        
        ShopItem item = Manager.weaponShop3D.GetEquippedItem(ShopItem.ItemType.Weapon);
        // The bullet prefab name is taken from the equipped weapon's first child transform.
        string bulletName = item.transform.GetChild(0).name;
        GameObject bulletGO = Instantiate(Resources.Load("Prefabs/Bullet/" + bulletName)) as GameObject;
        mBullet = bulletGO.GetComponent<Bullet>();
        mBullet.Init(this, mTarget, mHitImpulse.normalized, mFirstCameraLength, mBulletCamLength);
    }


    /// <summary>
    /// With no parent, resetting the local pose places the main camera at the world origin until
    /// InterpolateCameras sets it in the same frame.
    /// </summary>
    private void DetachBulletCamera()
    {
        Manager.camera.fieldOfView = 70f;
        Manager.camera.transform.SetParent(null);
        Manager.camera.transform.localPosition = Vector3.zero;
        Manager.camera.transform.localRotation = Quaternion.identity;
    }


    /// <summary>
    /// The offset uses world axes, 5 units up and 6 along +Z, so the view follows the ragdoll's
    /// position without turning with it.
    /// </summary>
    private void UpdateJumperTopCamera()
    {
        Vector3 camTarget = mJumperSpine.position;
        Vector3 camPos = camTarget;
        camPos.z += 6f;
        camPos.y += 5f;

        Manager.camera.transform.position = camPos;
        mSkeletonCamera.transform.position = camPos;

        Vector3 camDir = mJumperSpine.position - camPos;

        Manager.camera.transform.rotation = Quaternion.LookRotation(camDir, Vector3.up);
        mSkeletonCamera.transform.rotation = Manager.camera.transform.rotation;
    }


    /// <summary>
    /// Moves both cameras along a straight line from eyeSrc to eyeDst while the look-at point goes
    /// from targetSrc to targetDst; the skeleton camera copies the main camera's pose so both
    /// render the same view.
    /// </summary>
    private void InterpolateCameras(
        Vector3 targetSrc, Vector3 targetDst, 
        Vector3 eyeSrc, Vector3 eyeDst, 
        float t)
    {
        mHitCamTarget = Vector3.Lerp(targetSrc, targetDst, t);
        Vector3 eyePos = Vector3.Lerp(eyeSrc, eyeDst, t);
        Manager.camera.transform.position = eyePos;
        mSkeletonCamera.transform.position = eyePos;

        Vector3 camDir = mHitCamTarget - Manager.camera.transform.position;

        Manager.camera.transform.rotation = Quaternion.LookRotation(camDir, Vector3.up);
        mSkeletonCamera.transform.rotation = Manager.camera.transform.rotation;
    }


    /// <summary>
    /// Offsets along the spine's own forward and right axes, not world axes; a side outside 0..3
    /// falls through to the world origin.
    /// </summary>
    private Vector3 OffsetCamera(Vector3 target, int side, float dist)
    {
        Vector3 forward = mJumperSpine.rotation * Vector3.forward;
        Vector3 right = mJumperSpine.rotation * Vector3.right;
        
        //offsets: front, back, right, left
        switch (side)
        {
            case 0: return target + forward * dist;
            case 1: return target - forward * dist;
            case 2: return target + right * dist;
            case 3: return target - right * dist;
        }

        return new Vector3(0f, 0f, 0f);
    }


    private Vector3 GetJumperCameraOffset()
    {        
        return Vector3.zero;
    }


    /// <summary>
    /// Moves the camera on the scene to feat the shooter/bullet
    /// movement for first part of the bullet cam show
    /// </summary>
    public void HitBCPhase()
    {
        // mSkeletonVersion is reset and set again only when SkeletonHit finds a match, so it
        // describes the current shot.
        Manager.audioManager.PlaySound2D("slow_mo_switch_to_execution_scene", 0.99f, false, false);

        mSkeletonVersion = false;

        string hitTarget = SkeletonHit();
        if (hitTarget != string.Empty) 
        {
            Debug.Log("Skeleton was also hit ! (" + hitTarget + ")");
            mSkeletonVersion = true;
        }

        StartCoroutine(HitBCPhaseCRT());
        // The overlay fade runs alongside the camera move and takes mShowSkeletonTime, 1.5 real
        // seconds.
        StartCoroutine(ShowSkeleton(mShowSkeletonTime));
    }

    private string SkeletonHit()
    {
        // Casts up to 10 units from the bullet toward the target. RaycastAll does not sort its
        // hits, so if several names contain skel_, any of them may be returned; an empty string
        // means no match.
        Vector3 vecTarget = mTarget - mBullet.transform.position;
        RaycastHit[] hits = Physics.RaycastAll(mBullet.transform.position, vecTarget, 10f);
        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].collider.gameObject.name.Contains("skel_"))
            {
                return hits[i].collider.gameObject.name;
            }
        }

        return string.Empty;
    }


    private IEnumerator HitBCPhaseCRT()
    {
        // rt is shared by both phases: the hit shot takes it from 0 to 1, and on the failed path
        // it starts at 0 and counts real seconds up to 6.
        float rt = 0f;

        if (mFailedVersion == false) {

            DetachBulletCamera();

            if (mCurrentWeapon.ID == 6) {
                mBullet.transform.localScale = new Vector3(7.0f, 7.0f, 7.0f);
            }

            // At 0.04 the physics nearly stops during the shot, while the camera loop runs on
            // unscaled time.
            Time.timeScale = 0.04f;
            mBullet.StopAnimExtras();

            // hit the jumper
            // ================================================================
            int camDirID = GetHitCameraSide(mHitImpulse.normalized, mJumper.transform.rotation * Vector3.forward);
            Debug.Log("View direction = " + camDirID);

            // The eye starts 2.6 units from the spine on the chosen side and ends 1 unit from the
            // hit point. Both ends are computed once, while the look-at start rereads the spine
            // position every frame.
            Vector3 startEye = OffsetCamera(mJumperSpine.position, camDirID, 1.1f + 1.5f);
            Vector3 dstEye = OffsetCamera(mTarget, camDirID, 1f);
            float tu = 0f;

            while (rt < 1f && mFailedVersion == false)
            {
                rt += Time.unscaledDeltaTime / mSkeletonHitTime;

                // Ease-out curve: an rt of 0.5 gives a tu of 0.75, so the camera slows near the
                // end. rt × (2 − rt) never exceeds 1, even when rt overshoots on the last frame.
                tu = rt * (2f - rt);
                InterpolateCameras(mJumperSpine.position, mTarget, startEye, dstEye, tu);

                yield return null;
            }

            Manager.points_hit.ShowSum();
            Manager.points_hit.AddPointsToPool();

            Manager.audioManager.PlayAmbient("ambience_crowd_stereo_loop", 0f, 0f);
            Manager.audioManager.FadeAmbients(false, 2f, 1f);

            // The 1-second fade matches the realtime wait, so the overlay is about gone, and
            // DestroySkeleton about to run, as the fall begins.
            StartCoroutine(HideSkeleton(1f));
            yield return new WaitForSecondsRealtime(1f);

        }


        // do the fall
        // ================================================================
        fallPhase = true;

        Time.timeScale = 0.7f;
		mJumper.ApplyStoredVelocity();

        // && binds tighter than ||. A normal run waits until the ragdoll's speed falls to 0.3 or
        // below; a failed run lasts until rt reaches 6, about 6 real seconds.
        while (mFailedVersion == false && mJumper.GetRagdollSpeed() > 0.3f || 
                mFailedVersion == true && rt < 6f)
        {
            rt += Time.unscaledDeltaTime;
            UpdateJumperTopCamera();

            yield return null;
        }


        // show distance
        // ================================================================

        if (mFailedVersion == false) 
        {
            Manager.audioManager.PlaySound2D("ambience_crowd_cheer", 1f, false, false);
            Manager.audioManager.PlaySound2D("jingle_distance_v1", 1f, false, false);

            GameObject dstMeter = Manager.points.ShowDistanceMeter(true, mJumper);

            // WaitForSeconds uses scaled time: at 0.7 this takes about 4.3 real seconds, and at
            // 1.5 after a skip it takes 2.
            yield return new WaitForSeconds(3f);

            Manager.audioManager.StopSound("ambience_crowd_cheer", 0.5f);

            Manager.points_hit.HideAll();

            // remove dstMeter
            Destroy(dstMeter);
        }

        // Clearing mIsOn turns the skip key off, although fallPhase stays set until the next Run.
        mIsOn = false;
        mFailedVersion = false;

        // ================================================================

        Time.timeScale = 1f;

        // The failed path launches no bullet, so there may be nothing to destroy.
        if (mBullet != null)
        {
            Destroy(mBullet.gameObject);
        }

        // Passes the current spot's NextRound to the curtain animation as its event.
        Manager.curtain.Animate(new Curtain.CurtainEvent(Manager.spots.GetCurrentSpot().NextRound), 1f);
    }


    /// <summary>
    /// Entry point of the sequence. The hit data must be stored before LaunchBullet and BulletHit
    /// run, because both read these fields.
    /// </summary>
    public void Run(Jumper j, Vector3 target, Vector3 hitNormal, Vector3 hitImpulse, string hitGOName)
	{        
        mCurrentWeapon = Manager.weaponShop3D.GetEquippedItem(ShopItem.ItemType.Weapon);
        
        mIsOn = true;
        fallPhase = false;

        Manager.shooter.DisableZoom();
        Manager.shooter.StopAllCoroutines();
        Manager.holdBreath.Enable(false);

        // Clears any slow motion left over before the new shot starts.
        Time.timeScale = 1f;
        mSkeletonCamera = GameObject.Find("CameraSkeleton").GetComponent<Camera>();

        mJumper = j;
        mJumperSpine = mJumper.transform.Find("jumper/Armature.001/hips.2/hips/spine");
		mJumper.Freeze();

        mTarget = target;
        mHitNormal = hitNormal;
        mHitImpulse = hitImpulse;
        mHitGOName = hitGOName;       

        Manager.shooter.EnableFPPView(false);

        mFailedVersion = false;
        // A jumper still before the jump takes the failed path: no bullet and no skeleton, an
        // immediate Die call, and the fall on a 6-second timer.
        if (mJumper.MBeforeJump)
            mFailedVersion = true; 
        
        if (mFailedVersion == false) 
        {
            mJumper.ShowSkeleton(true);

            LaunchBullet();

            Manager.audioManager.FadeAmbients(true, 0.8f, 0.1f);
        }
        else
        {
            ShopItem item = Manager.weaponShop3D.GetEquippedItem(ShopItem.ItemType.Weapon);
            Manager.audioManager.PlaySound2D(item.shoot_sound, 0.3f, false, false);

            Time.timeScale = 0.7f;
            BulletHit();
            StartCoroutine(HitBCPhaseCRT());

            Manager.audioManager.FadeAmbients(false, 0.8f, 1f);
        }
    }


    public void BulletHit()
    {
        // Passes the hit data stored by Run to the jumper's Die; on the failed path Run calls this
        // directly.
        mJumper.Die(mTarget, mHitNormal, mHitImpulse, mHitGOName, false);
    }


    /// <summary>
    /// Raises the alpha from 0 to 0.97 over fadeTime real seconds; Lerp clamps t if the last step
    /// overshoots 1.
    /// </summary>
    private IEnumerator ShowSkeleton(float fadeTime)
    {
        RawImage skeletonLayer = GameObject.Find("MenuCanvas/SkeletonLayer").GetComponent<RawImage>();

        float t = 0f;
        Color c;
        while (t < 1f)
        {
            t += Time.unscaledDeltaTime / fadeTime;

            c = skeletonLayer.color;
            c.a = Mathf.Lerp(0f, 0.97f, t);
            skeletonLayer.color = c;

            yield return null;
        }
    }


    private IEnumerator HideSkeleton(float fadeTime)
    {
        RawImage skeletonLayer = GameObject.Find("MenuCanvas/SkeletonLayer").GetComponent<RawImage>();

        float t = 0f;
        Color c;
        while (t < 1f)
        {
            t += Time.unscaledDeltaTime / fadeTime;

            c = skeletonLayer.color;
            c.a = Mathf.Lerp(0.97f, 0f, t);
            skeletonLayer.color = c;

            yield return null;
        }

        // The skeleton is destroyed only after the overlay has become fully transparent.
        mJumper.DestroySkeleton();
    }


    private void CopyBoneSetup(Transform target, Transform source)
    {
        Transform[] t = target.GetComponentsInChildren<Transform>();
        Transform[] s = source.GetComponentsInChildren<Transform>();

        for (int i = 0; i < t.Length; i++)
        {
            Transform t_tran = t[i];
            for (int j = 0; j < s.Length; j++)
            {
                Transform s_tran = s[j];
                if (s_tran.name == t_tran.name)
                {
                    t_tran.position = s_tran.position;
                    t_tran.rotation = s_tran.rotation;
                    t_tran.localScale = s_tran.localScale;
                    break;
                }
            }
        }
    }


    /// <summary>
    /// Returns index of the camera where to move (front, back, right, left)
    /// </summary>
    private int GetHitCameraSide(Vector3 hitDirection, Vector3 jumperDirection)
    {        
        // use only X and Z coordinates
        hitDirection.y = 0f;
        jumperDirection.y = 0f;

        // An angle in degrees (0..180). Near head-on or from behind the camera goes to a side,
        // otherwise front or back.
        float angle = Vector3.Angle(-hitDirection, jumperDirection);        
        // Example: if the reversed hit direction is 30° from the jumper's facing, the camera goes
        // right or left; at 90° it goes front or back. Exactly 0°, 45°, 135° and 180° also give
        // front or back.
        if (angle > 0f && angle < 45f || angle > 135f && angle < 180f) 
        {
            return (Random.value < 0.5f) ? 2 : 3;
        }

        return (Random.value < 0.5f) ? 0 : 1;
    }


    public void Update() 
    {
        // Skipping only raises the time scale to 1.5. A failed run counts real seconds, so a skip
        // does not shorten it.
        if (Input.GetKeyDown(Manager.options.GetKeyBinding("key_skip")) &&
           mIsOn && fallPhase)
        {
            Time.timeScale = 1.5f;
            Debug.Log("## Bullet camera fall - skipped");
        }
    }
}
