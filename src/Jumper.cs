/*
 * Drives one ski jumper from the start gate until it lands or dies. Init finds child objects,
 * picks a random suit and skis, and either waits (first jumper) or calls Go. Go starts the run
 * either with a rigidbody and a short push force, or by playing a baked motion clip after removing
 * the rigidbody. Update runs the prepare-animation chain, keeps the model pitched to the slope
 * with a downward raycast, triggers Jump past a fixed z, and detects a landing when the ray hits
 * again after missing. Die records hits and mission events, turns the body into a ragdoll with
 * detached skis, and shows kill-streak text. Freeze and StoreVelocity save the motion that
 * ApplyStoredVelocity later hands to the ragdoll.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Jumper : MonoBehaviour
{
    private float mPrepareWaitTime = 2.0f;

    private float mJumpImpulse = 4f;
    /// <summary>
    /// Half of this length moves the pitch ray's origin forward along z.
    /// </summary>
    private float mSkiLength = 1.5f; // for flight start only

    /// <summary>
    /// The pitch ray starts 1 unit above the body and reaches 3 units down, and the model turns
    /// toward the slope at up to 150 degrees per second.
    /// </summary>
    private float mHeightOffset = 1.0f;
    private float mPitchRayDepth = 3f;
    private float mPitchInterpolation = 150f; // interpolation speed

    /// <summary>
    /// After Go in physical mode, FixedUpdate pushes along the slope with this strength for this
    /// many unscaled seconds.
    /// </summary>
    private float mPushForceDuration = 0.2f;
    private float mPushForceStrength = 10f;
    // flags
    public bool MPhysicalFlight { get { return mPhysicalFlight; } }
    public bool MInstantDeath { get { return mInstantDeath; } }
    public bool MLastJumperInSet { get { return mLastJumperInSet; } }
    public bool MBeforeJump { get { return mBeforeJump; } }

    // end flags

    private GameObject mJumperModel;
    private GameObject mSkeleton;

    private Rigidbody mRBody;
    private SphereCollider mCollider;
    private Animator mAnim;

    private GameObject mLeftSki;
    private GameObject mRightSki;

    /// <summary>
    /// Slope-aligned rotation from the last ray hit. It also gives the direction of the push force.
    /// </summary>
    private Quaternion mTargetRotation;

    /// <summary>
    /// Whether the pitch ray hit on the previous check. A hit after a miss counts as a landing.
    /// </summary>
    private bool mWasGrounded = false;

    private bool mIsAlive = false;

    /// <summary>
    /// Velocity saved by StoreVelocity, either from the rigidbody or from the baked clip's current
    /// frame, and added to the ragdoll by ApplyStoredVelocity.
    /// </summary>
    private Vector3 mPreviousVelocity;

    private bool mInstantDeath = false;

    private bool mLastJumperInSet = false;

    /// <summary>
    /// Every rigidbody and collider under the model's first child. These make up the ragdoll bodies
    /// and colliders.
    /// </summary>
    private Component[] mRBodiesRagdoll;
    private Collider[] mCollidersRagdoll;

    private BakedAnimation mBakedAnim;

    private bool mPhysicalFlight = false;

    private float mPushForceStartTime;

    /// <summary>
    /// Set by Freeze. It stops the pitch and jump logic in Update.
    /// </summary>
    private bool mIsFrozen;

    private bool mBeforeJump;

    /// <summary>
    /// Set when a landing is detected. Die then treats a hit as a failed shot and not a kill.
    /// </summary>
    public bool mHasLanded;

    /// <summary>
    /// True from Init until Go. While it is set, Update steps through the idle prepare animations.
    /// </summary>
    public bool mPreparing;
    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Must run before any other method, because it caches components and resets the state flags.
    /// Only the first jumper of a set waits for an outside call to Go; the others set off at once.
    /// </summary>
    public void Init(bool lastJumperInSet, bool isFirst)
    {
        
        mLastJumperInSet = lastJumperInSet;
        mJumperModel = transform.Find("jumper").gameObject;
        mRBody = GetComponent<Rigidbody>();
        mCollider = GetComponent<SphereCollider>();
        mAnim = mJumperModel.GetComponent<Animator>();
        mSkeleton = mJumperModel.transform.Find("Armature.001").gameObject;
        mBakedAnim = GetComponent<BakedAnimation>();
        mBakedAnim.Init();
        this.name = "Jumper";
        mWasGrounded = true;
        mIsAlive = true;
        mIsFrozen = false;
        mBeforeJump = true;
        mInstantDeath = false;
        mHasLanded = false;
        mPreparing = true;
        mRBodiesRagdoll = mJumperModel.transform.GetChild(0).GetComponentsInChildren<Rigidbody>();
        mCollidersRagdoll = mJumperModel.transform.GetChild(0).GetComponentsInChildren<Collider>();
        mPhysicalFlight = false;

 
        // mPhysicalFlight has just been set to false, so the baked flight clip is loaded here and
        // Go will take the baked path.
        if (!mPhysicalFlight) // baked anims
        {
            mBakedAnim.LoadAnim("JumperMotion/flight");
        }
        // Snaps the model to the slope without interpolation. mWasGrounded is already true, so
        // this first hit does not count as a landing.
        CalculatePitchAngle(false);
        SetRandomSuit();
        AttachRandomSki();
        ShowSkeleton(false);



        if (!isFirst)
        {
            Go(); // to be controlled
        }
    }

    /// <summary>
    /// Does nothing once the jumper is dead. Physical mode makes the rigidbody dynamic and opens
    /// the push-force window. Baked mode plays the clip and destroys the rigidbody, so later code
    /// checks mRBody for null.
    /// </summary>
    public void Go()
    {
        if (!mIsAlive)
        {
            return;
        }

        Debug.Log("****   Ski Jumper set off");
        mPreparing = false;
        mAnim.SetTrigger("toRun");




        if (mPhysicalFlight)
        {
            EnablePhysics(true);
            mPushForceStartTime = Time.unscaledTime;
        }
        else // using baked anims
        {
            mBakedAnim.Play();
            Destroy(mRBody); // disable rigidbody


        }



    }

    // Update is called once per frame
    void Update()
    {
        if (mPreparing)
        {
            var stateinfo = mAnim.GetCurrentAnimatorStateInfo(0);

            // Each prepare state hands over to the next once its normalized time passes the
            // threshold and no transition is running: idle after 30% of its clip, the other two
            // after one full loop.
            if (stateinfo.IsName("Prepare_idle 0") && stateinfo.normalizedTime > 0.3f && !mAnim.IsInTransition(0))
            {
                mAnim.SetTrigger("prep1");
            }
            if (stateinfo.IsName("Prepare_legswing") && stateinfo.normalizedTime > 1f && !mAnim.IsInTransition(0))
            {
                mAnim.SetTrigger("prep2");
            }
            if (stateinfo.IsName("Prepare_google") && stateinfo.normalizedTime > 1f && !mAnim.IsInTransition(0))
            {
                mAnim.SetTrigger("prep3");
            }
        }

        if (mIsAlive && !mIsFrozen)
        {
            CalculatePitchAngle(true);

            // Jump fires once, because it clears mBeforeJump. Freezing or dying before this z is
            // reached means no jump happens.
            if (transform.position.z > -637.795f && mBeforeJump)
            {
                Jump();
            }
        }
    }

    public void ChangeDynamicFriction(float friction)
    {
        mCollider.material.dynamicFriction = friction;
    }

    public void EnablePhysics(bool enable)
    {
        mRBody.isKinematic = !enable;
    }

    /// <summary>
    /// Stops the animator and the motion, then saves the current velocity so a later ragdoll can go
    /// on moving in the same way.
    /// </summary>
    public void Freeze()
    {
        mIsFrozen = true;
        SetAnimSpeed(0f);

        if (mPhysicalFlight)
        {
            EnablePhysics(false);
        }
        else
        {
            mBakedAnim.Stop();
        }

        StoreVelocity();
    }

    public void StoreVelocity()
    {
        if (mPhysicalFlight)
        {
            mPreviousVelocity = mRBody.velocity;
        }
        else
        {
            mPreviousVelocity = mBakedAnim.GetCurrentFrameVelocity();
        }

    }

    public void Jump()
    {
        Manager.audioManager.PlaySound2D("jumper_jumps", 1f, false, false);
        mAnim.ResetTrigger("toLand");
        mBeforeJump = false;
        // In baked mode Go has already destroyed the rigidbody, so no impulse is applied and the
        // clip supplies the jump motion.
        if (mRBody != null)
        {
            mRBody.AddForce(new Vector3(0f, mJumpImpulse, 0f), ForceMode.Impulse);
        }
        mAnim.SetTrigger("toJump");
    }

    private void CalculatePitchAngle(bool interpolate = true)
    {
        RaycastHit hit;

        Vector3 origin = transform.position;
        origin.y += mHeightOffset;
        origin.z += mSkiLength / 2f;
        // A layer mask of 1 selects only layer 0.
        int layerMask = 1; // only default layer
        bool hasHit = Physics.Raycast(origin, Vector3.down, out hit, mPitchRayDepth, layerMask);
        Debug.DrawLine(origin, origin + Vector3.down * mPitchRayDepth, hasHit ? Color.red : Color.white);

        if (hasHit)
        {
            Vector3 normalToFaceTo = hit.normal;
            // Right crossed with the ground normal gives the downhill direction. On flat ground
            // with normal (0,1,0), (1,0,0)×(0,1,0) = (0,0,1), so the model faces +z.
            mTargetRotation = Quaternion.LookRotation(Vector3.Cross(Vector3.right, normalToFaceTo));

            if (!interpolate)
            {
                mJumperModel.transform.rotation = mTargetRotation;
            }
            else
            {
                mJumperModel.transform.rotation = Quaternion.RotateTowards(mJumperModel.transform.rotation, mTargetRotation, Time.deltaTime * mPitchInterpolation);
            }

            // A hit after a frame with no hit means the jumper touched down alive. This counts as
            // a miss, fails the Kill_in_row mission, and either removes the jumper after 6 s or,
            // for the last jumper of the set, runs the curtain into the spot's landing view.
            if (!mWasGrounded) // Landed
            {
                mHasLanded = true;
                mAnim.SetTrigger("toLand");
                ChangeDynamicFriction(0.55f);


                Manager.spots.GetCurrentSpot().missedCount++;
                Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Kill_in_row, "fail");
                if (!mLastJumperInSet)
                {
                    StartCoroutine(DestroyDelayed());
                }
                else
                {
                    Manager.curtain.Animate(Manager.spots.GetCurrentSpot().ShowLanding, 1f);
                }                
            }
            mWasGrounded = true;
        }
        else
        {
            // While airborne, the model's pitch rises by 4 degrees per second around its local x
            // axis.
            mWasGrounded = false;

            Quaternion rotation = mJumperModel.transform.rotation;
            Quaternion rotateBy = Quaternion.Euler(Time.deltaTime * 4f, 0f, 0f);
            mJumperModel.transform.rotation *= rotateBy;
        }
    }

    private IEnumerator DestroyDelayed()
    {     
        yield return new WaitForSeconds(6f);
        DestroyJumper();
    }

    /// <summary>
    /// Turns the body into a ragdoll, marks it dead, removes the main rigidbody, and stops the
    /// baked clip. The hit impulse and any blood effects go only to ragdoll bodies whose object
    /// name equals partName, so an unmatched name gets no impulse.
    /// </summary>
    private void Kill(Vector3 currentVelocity, Vector3 hitPos, Vector3 hitNormal, Vector3 hitImpulse, string partName = "")
    {

        if (SteamManager.Initialized)
        {
            Steamworks.SteamUserStats.SetAchievement("FIRST_BLOOD");
            Steamworks.SteamUserStats.StoreStats();

        }

        Ragdolize();
        mIsAlive = false;

        if (mRBody != null)
        {
            Destroy(mRBody);
        }

        // anim off

        mBakedAnim.Stop();


        Debug.Log("Killing jumper - part = " + partName);


        foreach (Rigidbody rb in mRBodiesRagdoll)
        {
            if (rb.gameObject.name == partName)
            {
                Debug.Log("Applying hit impulse to part: " + partName + " hitImpulse = " + hitImpulse.ToString() +" hitPos = " + hitPos.ToString());
                rb.AddForceAtPosition(hitImpulse, hitPos, ForceMode.Impulse);

                // The option is compared as a string, so blood only appears when the stored value
                // is exactly "true".
                if (Manager.options.GetValue("blood_enabled") == "true")
                {
                    BloodFX(hitPos, hitNormal, null);
                    AddWound(hitPos, hitImpulse.normalized, rb.transform);
                    Manager.bloodSplats.AddBloodSplat(hitPos, hitImpulse.magnitude);
                }
            }
        }
    }

    /// <summary>
    /// Switching off the animator lets physics move the bones. The main sphere collider becomes a
    /// trigger so it stops blocking the ragdoll, and every ragdoll body becomes dynamic with
    /// interpolation on. The skis are then detached as separate bodies.
    /// </summary>
    public void Ragdolize()
    {
        mAnim.enabled = false;

        if (mPhysicalFlight)
        {
            mRBody.isKinematic = true;
        }

        mCollider.isTrigger = true;

        foreach (Rigidbody rb in mRBodiesRagdoll)
        {
            rb.isKinematic = false;
            rb.interpolation = RigidbodyInterpolation.Interpolate;
        }

        EnableDetachableSki();
    }

    /// <summary>
    /// Adds the saved velocity to each ragdoll body and to both skis, then releases the skis' Y
    /// freeze, turns their gravity on, and gives each a small random spin about x and z.
    /// </summary>
    public void ApplyStoredVelocity()
    {
        foreach (Rigidbody rb in mRBodiesRagdoll)
        {          
            rb.velocity += mPreviousVelocity;
            rb.useGravity = true;
        }

        Rigidbody leftSkiRB = mLeftSki.GetComponent<Rigidbody>();
        Rigidbody rightSkiRB = mRightSki.GetComponent<Rigidbody>();

        if (leftSkiRB == null || rightSkiRB == null)
        {
            Debug.Log("ERROR - CAN'T APPLY FORCES TO SKI - NO RIGID BODY !");
            return;
        }
        
        leftSkiRB.velocity += mPreviousVelocity;
        rightSkiRB.velocity += mPreviousVelocity;
        leftSkiRB.constraints = RigidbodyConstraints.None;
        rightSkiRB.constraints = RigidbodyConstraints.None;
        leftSkiRB.useGravity = true;
        rightSkiRB.useGravity = true;
        leftSkiRB.angularVelocity = new Vector3(Random.Range(-1f, 1f), 0f, Random.Range(-1f, 1f));
        rightSkiRB.angularVelocity = new Vector3(Random.Range(-1f, 1f), 0f, Random.Range(-1f, 1f));
    }

    /// <summary>
    /// A second hit on a dead jumper does nothing. Mission events and the streak count only happen
    /// while the jumper is in flight, after the jump and before landing. Hits before the jump or
    /// after landing show FAIL SHOT instead.
    /// </summary>
    public void Die(Vector3 hitPos, Vector3 hitNormal, Vector3 hitImpulse, string hitPart, bool instant = false)
    { 
        if (!mIsAlive)
        {
            return;
        }

        Manager.spots.GetCurrentSpot().hitCount++;
        if (!mBeforeJump && !mHasLanded) // no error msg for landed
        {
            if (!Manager.shooter.MHoldBreathEnabled)
            {
                Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Kill_without_holdbreath, string.Empty);
            }

            if (Manager.shooter.MWeapon.CurrentZoomStep == 0)
            {
                Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Kill_with_1x_zoom, string.Empty);
            }

            Manager.spots.GetCurrentSpot().ProcessMissionEvent(Mission.MissionType.Kill_in_row, string.Empty);
            Manager.objectives.Refresh(true);
        }

        mInstantDeath = instant;
        // For an instant death, the velocity is saved before Kill stops the clip and removes the
        // rigidbody, and it is applied after Kill has made the ragdoll bodies dynamic.
        if (mInstantDeath)
        {
            StoreVelocity();
        }
        Kill(Vector3.zero, hitPos, hitNormal, hitImpulse, hitPart);

        if (mInstantDeath)
        {
            ApplyStoredVelocity();
        }

        if (!mBeforeJump && !mHasLanded) 
        {
            Manager.spots.GetCurrentSpot().mJumpersKilledInRound++;

            // Streak text goes by kills this round: 1 shows HIT, and 2 to 4 also show a cash
            // multiplier. A fifth kill or more shows no text.
            if (Manager.spots.GetCurrentSpot().mJumpersKilledInRound == 1)
                GameObject.Find("MenuCanvas/MultiRun").GetComponent<MultirunText>().Show("HIT", new Color32(172, 255, 0, 240),true); // LIME
            if (Manager.spots.GetCurrentSpot().mJumpersKilledInRound == 2)
            {
                GameObject.Find("MenuCanvas/MultiRun").GetComponent<MultirunText>().Show("DOUBLE KILL", new Color32(255, 211, 0, 240), true);
                GameObject.Find("MenuCanvas/ScoreMultiplier").GetComponent<ScoreMultiplier>().Show("CASH x2", new Color32(255, 211, 0, 240));
            }

            if (Manager.spots.GetCurrentSpot().mJumpersKilledInRound == 3)
            {
                GameObject.Find("MenuCanvas/MultiRun").GetComponent<MultirunText>().Show("TRIPLE KILL", new Color32(255, 132, 0, 240), true);
                GameObject.Find("MenuCanvas/ScoreMultiplier").GetComponent<ScoreMultiplier>().Show("CASH x3", new Color32(255, 132, 0, 240));
            }

            if (Manager.spots.GetCurrentSpot().mJumpersKilledInRound == 4)
            { 
                GameObject.Find("MenuCanvas/MultiRun").GetComponent<MultirunText>().Show("QUADRUPLE KILL", new Color32(255, 0, 0, 240), true);
                GameObject.Find("MenuCanvas/ScoreMultiplier").GetComponent<ScoreMultiplier>().Show("CASH x4", new Color32(255, 0, 0, 240));
            }
        }
        else
        {
            GameObject.Find("MenuCanvas/MultiRun").GetComponent<MultirunText>().Show("FAIL SHOT", new Color32(255, 0, 0, 240), true);
            Manager.audioManager.PlaySound2D("base_lost", 1.1f, false, false);
        }


    }

    private IEnumerator DelayedPlaySound(float delay, string name)
    {
        // Waits in real time, so the delay runs even while timeScale is 0.
        yield return new WaitForSecondsRealtime(delay);
        Manager.audioManager.PlaySound2D(name, 0.99f, false, false); // play while less than 1f to avoid recurreent running
    }
    

    /// <summary>
    /// Gives each ski its own rigidbody and unparents it while keeping its world pose, so the skis
    /// fall apart from the ragdoll.
    /// </summary>
    public void EnableDetachableSki()
    {

        Rigidbody leftSki = mLeftSki.AddComponent<Rigidbody>();
        Rigidbody leftSkiBody = mSkeleton.transform.Find("hips.2/thigh.L/shin.L").GetComponent<Rigidbody>();
        leftSki.interpolation = RigidbodyInterpolation.Interpolate;
        leftSki.collisionDetectionMode = CollisionDetectionMode.Continuous; // because of small mass

        Rigidbody rightSki = mRightSki.AddComponent<Rigidbody>();
        Rigidbody rightSkiBody = mSkeleton.transform.Find("hips.2/thigh.R/shin.R").GetComponent<Rigidbody>();
        rightSki.interpolation = RigidbodyInterpolation.Interpolate;
        rightSki.collisionDetectionMode = CollisionDetectionMode.Continuous; // because of small mass

        // Y position is frozen and gravity is off until ApplyStoredVelocity frees them and turns gravity on.
        leftSki.constraints = RigidbodyConstraints.FreezePositionY;
        rightSki.constraints = RigidbodyConstraints.FreezePositionY;

        mLeftSki.transform.SetParent(null, true);
        mRightSki.transform.SetParent(null, true);

        leftSki.useGravity = false;
        rightSki.useGravity = false;
        
    }

    public void SetAnimSpeed(float speed)
    {
        mAnim.speed = speed;
    }

    public bool IsAlive()
    {
        return mIsAlive;
    }

    public void DestroyJumper()
    {
        // The skis are destroyed separately because EnableDetachableSki may have unparented them
        // from the jumper.
        Destroy(mLeftSki);
        Destroy(mRightSki);
        Destroy(gameObject);
    }

    public float GetRagdollSpeed()
    {
        // Speed of the ragdoll's hips body. It needs a rigidbody on hips.2 under the skeleton.
        Rigidbody hips = mSkeleton.transform.Find("hips.2").GetComponent<Rigidbody>();
        return hips.velocity.magnitude;
    }

    private void BloodFX(Vector3 hitPos, Vector3 hitNormal, Transform transform)
    {
        // Kill passes a null transform, so the effect is left unparented at the hit point, facing
        // along the hit normal.
        GameObject part = Instantiate(Resources.Load("Prefabs/FX/Particles/Body_Hit_Blood")) as GameObject;
        part.transform.SetParent(transform, false);
        part.transform.position = hitPos;
        part.transform.rotation = Quaternion.LookRotation(hitNormal);
        ParticleSystem ps = part.GetComponent<ParticleSystem>();
        ps.Play();

        StartCoroutine(TerminateParticle(ps));


    }

    private IEnumerator TerminateParticle(ParticleSystem ps)
    {
        // Polls once per frame until the system has no live particles, then destroys its object.
        while (ps.IsAlive())
            yield return null;

        Destroy(ps.gameObject);
    }

    private void AddWound(Vector3 hitPos, Vector3 hitNormal, Transform transform)
    {
        GameObject part = Instantiate(Resources.Load("Prefabs/FX/Wounds/HitWound")) as GameObject;
        // Parents the wound to the hit bone so it moves with the ragdoll. World position and
        // rotation are set after parenting, and the wound faces against the impulse direction.
        part.transform.SetParent(transform, false);
        part.transform.position = hitPos;
        part.transform.rotation = Quaternion.LookRotation(-hitNormal);
    }

    public Transform FindTransform(string objName)
    {
        // Searches this object and its active children, and returns the first whose name matches
        // exactly, or null if none does.
        Transform[] allChildren = GetComponentsInChildren<Transform>();

        foreach (Transform child in allChildren)
        {
            if (child.name == objName)
                return child;
        }

        return null;
    }

    public void DestroySkeleton()
    {
        Transform[] allChildren = GetComponentsInChildren<Transform>();

        foreach (Transform child in allChildren)
        {
            // Destroys every object whose name contains "skel_" or "full_".
            if (child.name.Contains("skel_") || child.name.Contains("full_"))
                Destroy(child.gameObject);
        }
    }

    public void ShowSkeleton(bool show)
    {
        mJumperModel.transform.Find("jumper_inside").gameObject.SetActive(show);
        Transform[] allChildren = GetComponentsInChildren<Transform>();

        foreach (Transform child in allChildren)
        {
            // Every "skel_" object must have a MeshRenderer. Colliders are toggled only where one
            // exists.
            if (child.name.Contains("skel_"))
            {
                child.gameObject.GetComponent<MeshRenderer>().enabled = show;
                Collider childCollider = child.gameObject.GetComponent<Collider>();
                if (childCollider != null) // ragdol parts only
                {
                    childCollider.enabled = show;
                }
            }
                
        }

    }

    private void FixedUpdate()
    {
        // Before Go in physical mode, the start time is 0, so the check opens a window only during
        // the first 0.2 s of unscaled time. After Go at 10.0 s, the force is applied on fixed
        // steps between 10.0 s and 10.2 s.
        if (Time.unscaledTime > mPushForceStartTime && Time.unscaledTime < mPushForceStartTime + mPushForceDuration)
        {
            mRBody.AddForce(mTargetRotation * Vector3.forward * mPushForceStrength);
        }

    }

    private void AttachRandomSki()
    {
        // Range with int arguments excludes the upper bound, so the id is 1 to 13. Both skis use
        // the same prefab.
        int id = Random.Range(1, 14);
        string skiPath = "Prefabs/Jumper/ski/ski" + id;
        mLeftSki = Instantiate(Resources.Load(skiPath)) as GameObject;
        mRightSki = Instantiate(Resources.Load(skiPath)) as GameObject;
        mLeftSki.transform.SetParent(mSkeleton.transform.Find("hips.2/thigh.L/shin.L/foot.L/ski_bone.L"), false);
        mRightSki.transform.SetParent(mSkeleton.transform.Find("hips.2/thigh.R/shin.R/foot.R/ski_bone.R"), false);

        mLeftSki.transform.localRotation = Quaternion.identity;
        mLeftSki.transform.localScale = new Vector3(1f, 0.9f, 1f);

        mRightSki.transform.localRotation = Quaternion.identity; 
        mRightSki.transform.localScale = new Vector3(1f, 0.9f, 1f);

        // colliders

        SphereCollider leftSkiCollider = mLeftSki.AddComponent<SphereCollider>();
        // Three small spheres at -1.4, 0 and 1.5 along each ski's local Y act as its colliders
        // once it is detached.
        leftSkiCollider.center = new Vector3(0f, -1.4f, 0f);
        leftSkiCollider.radius = 0.05f;

        SphereCollider leftSkiCollider2 = mLeftSki.AddComponent<SphereCollider>();
        leftSkiCollider2.center = new Vector3(0f, 1.5f, 0f);
        leftSkiCollider2.radius = 0.05f;

        SphereCollider leftSkiCollider3 = mLeftSki.AddComponent<SphereCollider>();
        leftSkiCollider3.center = new Vector3(0f, 0f, 0f);
        leftSkiCollider3.radius = 0.05f;

        SphereCollider rightSkiCollider = mRightSki.AddComponent<SphereCollider>();
        rightSkiCollider.center = new Vector3(0f, -1.4f, 0f);
        rightSkiCollider.radius = 0.05f;

        SphereCollider rightSkiCollider2 = mRightSki.AddComponent<SphereCollider>();
        rightSkiCollider2.center = new Vector3(0f, 1.5f, 0f);
        rightSkiCollider2.radius = 0.05f;

        SphereCollider rightSkiCollider3 = mRightSki.AddComponent<SphereCollider>();
        rightSkiCollider3.center = new Vector3(0f, 0f, 0f);
        rightSkiCollider3.radius = 0.05f;

        mLeftSki.transform.localPosition += new Vector3(0f, 0f, 0.015f);
        mRightSki.transform.localPosition += new Vector3(0f, 0f, 0.015f);
    }

    private void SetRandomSuit()
    {
        // Range(1, 11) picks suit 1 to 10. The renderer keeps its first material and replaces only
        // the second slot.
        Material suitMaterial = Resources.Load("Graphics/Character/jumper/Materials/suit " + Random.Range(1, 11).ToString()) as Material;

        SkinnedMeshRenderer smr = mJumperModel.transform.Find("jumper").GetComponent<SkinnedMeshRenderer>();
        Material[] mats = new Material[2];

        mats[0] = smr.materials[0]; 
        mats[1] = suitMaterial;
        smr.materials = mats;
    }


}
