/*
 * Runs the sniper's first-person view. The main camera sits under WorldPos, mouse input turns the
 * body (yaw) and arms (pitch), and holding the aim key zooms. A shot can only fire once the zoom
 * has fully finished, which mZoomedFull marks after the field-of-view coroutine ends; the same
 * flag gates recoil, hold-breath slow motion, scope scaling and the random weapon sway. Shot rays
 * affect jumpers, lift chairs and terrain. SetPos must run before play, since it builds the weapon
 * and reads the fire rate, stability, zoom and booster values that later steps use.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using System.Collections;
using System.Collections.Generic;

public partial class Shooter : MonoBehaviour
{
	private float mSensitivity = 2.0f;
	private float mRotInterpSpeed = 20.0f;
	private float mFreeCamMove = 10.0f;
	private float mFreeCamSpeedMove = 100.0f;
	private float mBulletHitImpulse = 30.0f;
	private float mHoldBreathChangeSpeed = 0.7f;
	/// <summary>
	/// Seconds between shots at rateOfFire 0 and at rateOfFire 1; SetPos lerps between them.
	/// </summary>
	private float mRateOfFireMin = 1.4f;
	private float mRateOfFireMax = 0.25f;
	/// <summary>
	/// Sway in degrees at stability 0; mWeaponSwingMax is the value at stability 1.
	/// </summary>
	private float mWeaponSwingMin = 1.5f;

	/// <summary>
	/// Durations in seconds of the recoil kick and of the ease back to rest.
	/// </summary>
	private float recoilSpeed = 0.08f;
	private float recoildBackoff = 0.4f;

	private Transform mBody;
	private Transform mArms;
	private Transform mArmsMove;
	private Transform mWorldPos;
	private Weapon mWeapon;
	private GameObject mOptics2D;
	private Camera mWeaponCamera;

	private float mTargetYawAngle;
	private float mTargetPitchAngle;
	private float mLastShootTime;

	private bool mZoomed;
	private bool mZoomedFull = false;

	private Coroutine  mChangeFovCrt;
	private Coroutine  mChangeTimeScaleCRT;
	private Coroutine  mRecoilCRT;

	private Quaternion mCurrentWeaponMoveOffset;
	private Quaternion mNextWeaponMoveOffset;
	private float mWeaponMoveLastTime;
	private Coroutine mMoveWeapon;

	/// <summary>
	/// Quadrants the next sway may go to. MoveWeaponTo removes the one it just used, so two sways
	/// in a row never share a quadrant.
	/// </summary>
	private List<int> mQuadRand;

	private bool mHoldBreathEnabled;

	/// <summary>
	/// True when no sway coroutine is running, so UpdateWeaponMove may start the next one.
	/// </summary>
	private bool lastMoveFinished = true;

	private float mWeaponSwingMax;
	private float mCurrentFireOffset;
	private float mCurrentWeaponSwing;

	private ShopItem mCurrentWeapon;
	private ShopItem mCurrentBooster;

	/// <summary>
	/// Until EnableFPPView(true) sets this, Update handles nothing but the objective key.
	/// </summary>
	public bool mActive;

	private float lastZoomScaleTime;


	public float MTargetPitchAngle
	{
		get
		{
			return this.mTargetPitchAngle;
		}
	}

	public Transform MWorldPos
	{
		get
		{
			return this.mWorldPos;
		}
	}

	public bool MHoldBreathEnabled
	{
		get
		{
			return this.mHoldBreathEnabled;
		}
	}

	public Weapon MWeapon
	{
		get
		{
			return this.mWeapon;
		}
	}

	public ShopItem MCurrentBooster
	{
		get
		{
			return this.mCurrentBooster;
		}
	}


	// Use this for initialization
	void Start()
	{
		// Registers this shooter and its cameras in Manager; EnableFPPView and Activate read them
		// back from there.
		Manager.shooter = this;

		Manager.camera = GameObject.Find("MainCamera").GetComponent<Camera>();
		this.mBody = transform.Find("Body");
		this.mArms = transform.Find("Body/Arms");
		this.mArmsMove = transform.Find("Body/Arms/ArmsMove");
		this.mWeapon = this.transform.Find("Body/Arms/ArmsMove/Weapon").GetComponent<Weapon>();
		this.mWorldPos = transform.Find("WorldPos");
		mWeaponCamera = mArms.transform.Find("ArmsMove/WeaponCamera").GetComponent<Camera>();
		Manager.weaponCamera = mWeaponCamera;
		Manager.camera.GetComponent<BlurOptimized>().enabled = false;
		this.mTargetYawAngle = 0.0f;
		this.mTargetPitchAngle = 0.0f;
		this.mZoomed = false;
		this.mZoomedFull = false;
		this.mHoldBreathEnabled = false;
		// All four sway quadrants are open at the start; see MoveWeaponTo.
		this.mQuadRand = new List<int>();
		this.mQuadRand.Add(0);
		this.mQuadRand.Add(1);
		this.mQuadRand.Add(2);
		this.mQuadRand.Add(3);

		this.mActive = false;
	}

	public void EnableFPPView(bool enable)
	{
		mActive = enable;
		Manager.weaponCamera.gameObject.SetActive(enable);

		if(enable)
		{
			// The main camera becomes a child of WorldPos, which Update turns with the arms, so
			// the view follows the aim.
			Manager.camera.transform.parent = Manager.shooter.transform.Find("WorldPos");
		}
		else
		{
			Manager.camera.transform.parent = null;
		}

		// Resets the local transform so the camera sits at its new parent's origin, or at the
		// world origin when unparented, with the unzoomed FOV of 70.
		Manager.camera.transform.localPosition = Vector3.zero;
		Manager.camera.transform.localRotation = Quaternion.identity;
		Manager.camera.transform.localScale = Vector3.one;
		Manager.camera.fieldOfView = 70.0f;

	}

	public void Activate(bool activate)
	{
		gameObject.SetActive(activate);
		Manager.weaponCamera.gameObject.SetActive(activate);
		
		if(activate)
		{
			// Passing false keeps the camera's local values, so it lands relative to WorldPos
			// rather than staying where it was in the world.
			Manager.camera.transform.SetParent(this.mWorldPos, false);
			Utils.CursorVisible(false);
		}
		else
			Manager.camera.transform.SetParent(null, false);
	}

	public void SetPos(Vector3 newPos, Quaternion q)
	{
		// Builds the equipped weapon model, scope and animator first.
		SetWeapon();

		this.mWorldPos.position = newPos;
		// Only the yaw of q is used; the pitch target keeps its current value.
		mTargetYawAngle = q.eulerAngles.y;
		this.mBody.transform.rotation = Quaternion.Euler(0.0f, mTargetYawAngle, 0.0f);

		mCurrentWeapon = Manager.weaponShop3D.GetEquippedItem(ShopItem.ItemType.Weapon);
		// Example: rateOfFire 0.5 gives 1.4 + (0.25 - 1.4) * 0.5 = 0.825 s between shots.
		mCurrentFireOffset = Mathf.Lerp(mRateOfFireMin, mRateOfFireMax, mCurrentWeapon.rateOfFire);
		mCurrentWeaponSwing = Mathf.Lerp(mWeaponSwingMin, mWeaponSwingMax, mCurrentWeapon.stability);

		// Only these exact zoom values set the scope's step count; any other value leaves
		// zoomStepMax as it was.
		if(mCurrentWeapon.zoom == 0.33f) mWeapon.zoomStepMax = 1;
		if(mCurrentWeapon.zoom == 0.66f) mWeapon.zoomStepMax = 2;
		if(mCurrentWeapon.zoom == 1)     mWeapon.zoomStepMax = 3;

		mCurrentBooster = Manager.weaponShop3D.GetEquippedItem(ShopItem.ItemType.Booster);
	}


	void Update()
	{
		// The objective key works even while the cursor is shown or the view is inactive.
		if(Manager.spots.GetCurrentSpot() !=  null)
		{
			UpdateShowObjective();
		}

		// While the cursor is visible, aiming, firing and zooming are paused.
		if(Cursor.visible || !mActive)
			return;

		this.Rotate();
		this.UpdateFiring();
		this.UpdateZooming();
		this.UpdateHoldBreath();

		if(Manager.devVersion)
			this.UpdateFreeCamera();

		// Copies the arm pitch and body yaw to WorldPos, so the main camera parented there looks
		// where the weapon points.
		mWorldPos.rotation = mArms.rotation;

		UpdateZoomScale();
		UpdateWeaponMove();
	}

	private void Rotate()
	{
		// This is 0 at FOV 70 and 1 at FOV 15. At the zoomed FOV of 35 it is about 0.64, which
		// gives a sensivityMult of about 1 - 0.91 * 0.64 ≈ 0.42, so turning slows while zoomed.
		float camFOV = Mathf.InverseLerp(70.0f, 15.0f, Manager.camera.fieldOfView);
		float sensivityMult = Mathf.Lerp(1.0f, 0.09f, camFOV);

		// The option is parsed every frame. Values 1 to 10 map to 0.3 to 6; for example, 5.5 gives
		// 3.15. InverseLerp clamps values outside 1 to 10.
		float mouseSens =  float.Parse(Manager.options.GetValue("mouse_sensivity"));
		float effectiveSensivity = Mathf.InverseLerp(1.0f, 10.0f, mouseSens);
		mouseSens = Mathf.Lerp(0.3f, 6.0f, effectiveSensivity);

		// Horizontal mouse motion affects the target yaw angle
		float yawChange = Input.GetAxis("Mouse X") * mouseSens * sensivityMult;
		this.mTargetYawAngle += yawChange;
		this.mBody.transform.rotation = Quaternion.Slerp(this.mBody.transform.rotation, Quaternion.Euler(0.0f, this.mTargetYawAngle, 0.0f), Time.deltaTime * this.mRotInterpSpeed);

		// Because the flip comes after the yaw step, inversion only affects pitch.
		if(bool.Parse(Manager.options.GetValue("mouse_invert")))
		{
			mouseSens *= -1.0f;
		}
		
		float pitchChange = Input.GetAxis("Mouse Y") * mouseSens * sensivityMult;
		// Subtracting makes upward mouse motion pitch the arms up (a negative X angle). The clamp
		// keeps the aim between straight up and straight down.
		this.mTargetPitchAngle -= pitchChange;
		this.mTargetPitchAngle = Mathf.Clamp(this.mTargetPitchAngle, -90.0f, 90.0f);
		this.mArms.localRotation = Quaternion.Slerp(this.mArms.localRotation, Quaternion.Euler(this.mTargetPitchAngle, 0.0f, 0.0f), Time.deltaTime * this.mRotInterpSpeed);
	}

	private void UpdateFiring()
	{
		// A press fires only after a full zoom and once mCurrentFireOffset seconds have passed
		// since the last shot. Time.time is scaled, so slow motion lengthens the wait in real
		// time.
		if(Input.GetKeyDown(Manager.options.GetKeyBinding("key_fire")) &&
			Time.time > this.mLastShootTime + mCurrentFireOffset && mZoomedFull)
		{
			this.mWeapon.Fire();
			this.mLastShootTime = Time.time;
			this.Shoot();
		}
	}

	/// <summary>
	/// With fast, the FOV coroutine is only stopped and not restarted, so the FOV stays where it is
	/// and hold breath ends without sound.
	/// </summary>
	private void Zoom(bool zoom, bool fast = false)
	{
		this.mWeapon.Zoom(zoom);
		mZoomed = zoom;

		// A running FOV change is stopped before a new one starts. A zoom-in cut short this way
		// never reaches mZoomedFull.
		if(mChangeFovCrt != null)
			StopCoroutine(mChangeFovCrt);

		if(!fast)
			mChangeFovCrt = StartCoroutine(Zoom(zoom, 0.1f));

		if (!zoom)
		{
			// Leaving the scope also ends slow motion.
			EnableHoldBreath(false, !fast);
			
			Manager.camera.GetComponent<BlurOptimized>().enabled = false;
			mOptics2D.SetActive(false);
			StopWeaponMove();
			if(mRecoilCRT != null)
				StopCoroutine(mRecoilCRT);
			mZoomedFull = false;
			// Clears the recoil and sway offsets left on both cameras.
			mWeaponCamera.transform.localPosition = Vector3.zero;
			mWeaponCamera.transform.localRotation = Quaternion.identity;
			Manager.camera.transform.localPosition = Vector3.zero;
			Manager.camera.transform.localRotation = Quaternion.identity;
		}
	}

	private void UpdateZooming()
	{
		// Holding the aim key zooms in unless the bullet camera is running; releasing the key
		// zooms out.
		if(Input.GetKey(Manager.options.GetKeyBinding("key_aim")) && !mZoomed && !Manager.bulletCamera.mIsOn)
			Zoom(true);
		
		if(!Input.GetKey(Manager.options.GetKeyBinding("key_aim")) && mZoomed)
			Zoom(false);
	}

	/// <summary>
	/// Lerps the main camera's FOV from its current value to 35 (zoom in) or 70 (zoom out) over the
	/// given time in scaled seconds. After a zoom-in it turns on blur and the 2D scope and sets
	/// mZoomedFull, which unlocks firing.
	/// </summary>
	IEnumerator Zoom(bool zoomIn, float time)
	{
		float targetFov = 35.0f;
		float initialFov = Manager.camera.fieldOfView;

		if(!zoomIn)
		{
			targetFov = 70.0f;
		}

		float t = 0.0f;

		while(t < 1.0f)
		{
			t += Time.deltaTime / time;

			// Clamped so the last frame lands exactly on the target FOV.
			if(t > 1.0f)
				t = 1.0f;

			Manager.camera.fieldOfView = Mathf.Lerp(initialFov, targetFov, t);

			yield return null;
		}

		mChangeFovCrt = null;

		if(zoomIn)
		{
			Manager.camera.GetComponent<BlurOptimized>().enabled = true;
			mOptics2D.SetActive(true);
			mWeapon.SwitchScopeTo2D();
			mZoomedFull = true;
		}

		yield break;
	}
	
	public void Shoot()
	{
		// Firing bullets (raycasts)
		Vector3 origin = this.mWorldPos.position;
		// The shot starts at WorldPos and follows the weapon camera's facing, which includes any
		// recoil rotation.
		Vector3 shootDir = this.mWeaponCamera.transform.rotation * Vector3.forward;
		float shootDistance = 1000.0f;
		// The mask covers every layer except 9, 12 and 13.
		int raycastLayerMask =  ~(1 << 9 | 1 << 12 | 1 << 13);
		
		// Every hit along the ray goes to GetClosestRagdollHit. The single Raycast below gives the
		// nearest hit, which decides what kind of object was struck.
		var hits = Physics.RaycastAll(origin, shootDir, shootDistance, raycastLayerMask);
		
		RaycastHit hitInfo;
		bool hit = Physics.Raycast(origin, shootDir, out hitInfo, shootDistance, raycastLayerMask);
		
		if(hit)
		{
			Collider coll = hitInfo.collider;
			GameObject hitObject = coll.gameObject;
			
			Debug.Log("Object hit: " + hitObject.name);
			
			if(hitObject.transform.root.gameObject.name == "Jumper")
			{
				float nearestDepthHit = Mathf.Infinity;
				Vector3 hitPoint, hitNormal;
				
				GameObject jumperColision = GetClosestRagdollHit(hits, out nearestDepthHit, out hitPoint, out hitNormal);
				// If no ragdoll part is returned, the method ends here, so no recoil or shot sound
				// plays.
				if(jumperColision == null)
					return;
				
				Debug.Log("Jumper was hit ! " + jumperColision.name + " at dist: " + nearestDepthHit);	
				
				Jumper j = jumperColision.transform.root.gameObject.GetComponent<Jumper>();
				
				// The last jumper of a set who is still in the air goes to the bullet camera; any
				// other jumper dies at once with the same hit data.
				if(j.MLastJumperInSet && !j.mHasLanded)
				{
					Manager.bulletCamera.Run(j, hitPoint, hitNormal, shootDir * this.mBulletHitImpulse, jumperColision.name);
				}
				else
				{
					j.Die(hitPoint, hitNormal, shootDir * this.mBulletHitImpulse, jumperColision.name, true);
				}
			}
			else
			{
				// Chair and terrain hits are matched by object name.
				if(hitObject.name == "chair_col")
				{
					HitSkiliftChair(hitObject, shootDir * this.mBulletHitImpulse);
				}
				
				if(hitObject.name == "Terrain")
				{
					StartCoroutine(PlayHitFX(hitInfo.point, hitInfo.normal, "SnowHit"));
				}
			}
		}


		// Recoil only runs while fully zoomed, and a running recoil is replaced rather than
		// stacked.
		if(mZoomedFull)
		{
			if(mRecoilCRT != null)
				StopCoroutine(mRecoilCRT);
			mRecoilCRT = StartCoroutine(Recoil());
		}

		ShopItem currentWeapon = Manager.weaponShop3D.GetEquippedItem(ShopItem.ItemType.Weapon);
		// The shot sound plays whether or not anything was hit.
		Manager.audioManager.PlaySound2D(currentWeapon.shoot_sound, Time.timeScale, false, false);
	}

	private void UpdateZoomScale()
	{
		if(mZoomedFull)
		{
			
			// Scroll steps are limited to one per 0.2 s of unscaled time, so slow motion does not
			// change the pace. A sound plays when ZoomScale returns false.
			if(Input.GetAxis("Mouse ScrollWheel") > 0.001f && Time.unscaledTime > lastZoomScaleTime + 0.2f)
			{
				lastZoomScaleTime = Time.unscaledTime;
				
				if(!mWeapon.ZoomScale(1))
				{
					Manager.audioManager.PlaySound2D("sniper_zoom_in", 0.99f, false, false);
				}
			}
			
			if(Input.GetAxis("Mouse ScrollWheel") < -0.001f && Time.unscaledTime > lastZoomScaleTime + 0.2f)
			{
				lastZoomScaleTime = Time.unscaledTime;

				if(!mWeapon.ZoomScale(-1))
				{
					Manager.audioManager.PlaySound2D("sniper_zoom_out", 0.99f, false, false);
				}
			}
		}
	}

	void UpdateFreeCamera()
	{
		// Moves WorldPos along the weapon camera's facing with WASD; LeftShift raises the speed
		// from 10 to 100 units per second.
		float speedMove = mFreeCamMove;
		if(Input.GetKey(KeyCode.LeftShift))
			speedMove = mFreeCamSpeedMove;
		
		if(Input.GetKey(KeyCode.W))
		{
			this.mWorldPos.transform.position = this.mWorldPos.transform.position + this.mWeaponCamera.transform.rotation * Vector3.forward * Time.deltaTime * speedMove;
		}
		if(Input.GetKey(KeyCode.S))
		{
			this.mWorldPos.transform.position = this.mWorldPos.transform.position - this.mWeaponCamera.transform.rotation * Vector3.forward * Time.deltaTime * speedMove;
		}
		if(Input.GetKey(KeyCode.A))
		{
			this.mWorldPos.transform.position = this.mWorldPos.transform.position - this.mWeaponCamera.transform.rotation * Vector3.right * Time.deltaTime * speedMove;
		}
		if(Input.GetKey(KeyCode.D))
		{
			this.mWorldPos.transform.position = this.mWorldPos.transform.position + this.mWeaponCamera.transform.rotation * Vector3.right * Time.deltaTime * speedMove;
		}
	}
	
	private void UpdateHoldBreath()
	{
		// Focus starts slow motion only from normal speed while fully zoomed. Releasing the key
		// ends slow motion once the time scale has moved away from 1.
		if(Input.GetKey(Manager.options.GetKeyBinding("key_focus")) && Time.timeScale == 1 && mZoomedFull && !Manager.bulletCamera.mIsOn)
		{
			EnableHoldBreath(true);
		}
		
		if(!Input.GetKey(Manager.options.GetKeyBinding("key_focus")) && Time.timeScale != 1)
		{
			EnableHoldBreath(false);	
		}
	}

	public void EnableHoldBreath(bool enable, bool sound = true)
	{
		// Repeated calls with the same state do nothing, so Update can call this every frame.
		if(mHoldBreathEnabled == enable)
			return;

		// MEmptyPunishment blocks turning hold breath on, but not off.
		if(enable &&  Manager.holdBreath.MEmptyPunishment)
			return;

		mHoldBreathEnabled = enable;

		Manager.holdBreath.Enable(enable);

		// Stops any running time-scale change, so the new one starts from the current scale.
		StopHBCRT();

		if(enable)
		{
			float scale = 0.0f;

			// Exact focusPower values map to slow-motion scales. Any other value leaves scale at
			// 0, which stops scaled time. mCurrentBooster comes from SetPos.
			if(mCurrentBooster.focusPower == 0.33f) scale = 0.36f; 
			if(mCurrentBooster.focusPower == 0.66f) scale = 0.19f; 
			if(mCurrentBooster.focusPower == 1.0f)  scale = 0.08f; 

			mChangeTimeScaleCRT = StartCoroutine(ChangeTimescale(scale, mHoldBreathChangeSpeed));
		}
		else
		{
			mChangeTimeScaleCRT = StartCoroutine(ChangeTimescale(1.0f, mHoldBreathChangeSpeed));
		}

		if(sound)
		{
			if(enable)
			{
				Manager.audioManager.StopSound("slow_mo_stops", 0.2f);
				Manager.audioManager.PlaySound2D("slow_mo_starts", 0.99f, false, false);
				
			}
			else
			{
				Manager.audioManager.StopSound("slow_mo_starts", 0.2f);
				Manager.audioManager.PlaySound2D("slow_mo_stops", 1f, false, false);
			}
		}

		if(enable)
		{
			// The ambient sound always fades down on enable, but fades back on disable only when
			// sound is allowed.
			Manager.audioManager.FadeAmbients(true, 0.8f, 0.1f);
		}
		else if(sound)
		{
			Manager.audioManager.FadeAmbients(false, 0.8f, 1.0f);
		}
	}

	public void StopHBCRT()
	{
		if(mChangeTimeScaleCRT != null)
			StopCoroutine(mChangeTimeScaleCRT);
	}

	/// <summary>
	/// Moves Time.timeScale to targetScale over changeDuration seconds of unscaled time, since
	/// scaled time would itself slow down. Slowing down eases out (t*(2-t)) and speeding up eases
	/// in (t*t). Example: going from 1 to 0.19, at t = 0.5 tt is 0.75 and the scale is 1 - 0.81 *
	/// 0.75 ≈ 0.39. When start and target are equal, tt stays 0 and the scale does not change.
	/// </summary>
	IEnumerator ChangeTimescale(float targetScale, float changeDuration)
	{
		float startTimeScale = Time.timeScale;
		
		float t = 0.0f;
		float tt = 0.0f;
		
		while(t < 1.0f)
		{
			t += Time.unscaledDeltaTime / changeDuration;
				
			if(startTimeScale > targetScale)
			{
				tt = t * (2 - t);
			}
			
			if(startTimeScale < targetScale)
			{
				tt = t * t;
			}
			
			
			Time.timeScale = Mathf.Lerp(startTimeScale, targetScale, tt);
			
			yield return null;
		}
	}

	/// <summary>
	/// Drops the zoom at once and silently, without animating the FOV.
	/// </summary>
	public void DisableZoom()
	{
		if(mZoomed)
			Zoom(false, true);
	}

	/// <summary>
	/// Runs after the frame's updates so that WorldPos follows the moving balloon gondola or lift
	/// chair, 1.2 units above it. Other spots leave WorldPos alone.
	/// </summary>
	void LateUpdate()
	{
		if(Manager.spots.GetCurrentSpot() == null)
			return;

		if(Manager.spots.GetCurrentSpot().name == "Baloon")
		{
			Transform baloonTransform = GameObject.Find("Enviroment/baloon/balon_gondola").transform;
			Vector3 pos = baloonTransform.position;
			pos.y += 1.2f;
			this.mWorldPos.position = pos;
		}

		if(Manager.spots.GetCurrentSpot().name == "Chairlift")
		{
			// Follows the 31st child of Ski_Lift. Ski_Lift.Start and Chair_Hook.Init both add
			// children there, so which object this is depends on child order.
			Transform chairTransform = GameObject.Find("Enviroment/Ski_Lift").transform.GetChild(30);
			Vector3 pos = chairTransform.position;
			pos.y += 1.2f;
			this.mWorldPos.position = pos;
		}
	}

	IEnumerator PlayHitFX(Vector3 pos, Vector3 hitNormal, string fxName)
	{
		// The prefab is found by name under Prefabs/FX/Particles and faces along the surface
		// normal.
		GameObject hitFX = Instantiate(Resources.Load("Prefabs/FX/Particles/" + fxName)) as GameObject;
		hitFX.transform.position = pos;
		hitFX.transform.rotation = Quaternion.LookRotation(hitNormal);

		// Waits until the particle system has finished, then removes the object.
		while(hitFX.GetComponent<ParticleSystem>().IsAlive())
			yield return null;

		Destroy(hitFX);
	}

	private void HitSkiliftChair(GameObject collider, Vector3 hitImpulse)
	{
		// Keeps a saved count of chair hits across sessions. The first hit stores 1, and the
		// achievement is set when a later hit brings the count to exactly 10.
		if(!PlayerPrefs.HasKey("destroyed_chairs"))
		{
			PlayerPrefs.SetInt("destroyed_chairs", 1);
		}
		else
		{
			int hits = PlayerPrefs.GetInt("destroyed_chairs");
			hits++;
			PlayerPrefs.SetInt("destroyed_chairs", hits);

			if(hits == 10)
			{
				if(SteamManager.Initialized)
				{
					Steamworks.SteamUserStats.SetAchievement("CHAIR_HUNTER");
					Steamworks.SteamUserStats.StoreStats();
				}
			}
		}

		// Removing the joint frees the chair body. Making its colliders solid lets it collide as
		// it falls, and the impulse pushes it along the shot.
		Destroy(collider.transform.parent.GetComponent<ConfigurableJoint>());

		Collider[] childColiders = collider.transform.parent.GetComponentsInChildren<Collider>();

		for(int i = 0 ; i < childColiders.Length; i ++)
		{
			childColiders[i].isTrigger = false;
		}

		collider.transform.parent.GetComponent<Rigidbody>().AddForce(hitImpulse, ForceMode.Impulse);
		collider.transform.parent.GetComponent<Rigidbody>().angularDrag = 1.0f;
	}

	/// <summary>
	/// Kicks the weapon camera up by about 0.8 to 1.3 degrees from rest over 0.08 s, then eases back
	/// to rest over 0.4 s. A new shot or zooming out stops a recoil that is still running.
	/// </summary>
	IEnumerator Recoil()
	{
		Quaternion weaponStartRot = Quaternion.identity; 
		Quaternion recoilRotation = weaponStartRot * Quaternion.Euler(Random.Range(-0.8f, -1.3f), Random.Range(-0.4f, 0.4f), 0);
		
		float t = 0.0f;
		while(t < 1.0f)
		{
			t += Time.deltaTime / recoilSpeed; 
			
			mWeaponCamera.transform.localRotation = Quaternion.Slerp(weaponStartRot, recoilRotation, t);
			yield return null;
		}
		
		t = 0.0f;
		while(t < 1.0f)
		{
			// Clamped to 1 so the last frame returns exactly to rest.
			t = Mathf.Min(t + Time.deltaTime / recoildBackoff, 1f); 
			float tt = t * (2 - t);
			
			mWeaponCamera.transform.localRotation = Quaternion.Slerp(recoilRotation, weaponStartRot, tt);
			yield return null;
		}
	}

	void UpdateWeaponMove()
	{
		// Starts a new sway once the last one has finished, while fully zoomed. Outside full zoom
		// the arms are held level.
		if(lastMoveFinished && mZoomedFull)
		{
			lastMoveFinished = false;
			mWeaponMoveLastTime = Time.time;
			mMoveWeapon = StartCoroutine(MoveWeaponTo());
		}

		if(!mZoomedFull)
		{
			mArmsMove.transform.localRotation = Quaternion.identity;
		}
	}

	IEnumerator MoveWeaponTo()
	{
		Quaternion currentRot = mArmsMove.transform.localRotation; 

		// The int version of Random.Range excludes 3, so the index is 0, 1 or 2.
		int randomQuad = mQuadRand[Random.Range(0, 3)];
		Quaternion swayRotation = Quaternion.identity;

		// This acts as the sway's duration: t grows by deltaTime / interpSpeed, so each sway takes
		// 1.5 to 3 seconds.
		float interpSpeed = Random.Range(1.5f, 3.0f);

		// Each quadrant sets the signs of the pitch and yaw offsets, up to mCurrentWeaponSwing
		// degrees, and leaves itself out of the next draw.
		if(randomQuad == 0)
		{
			mQuadRand.Clear();
			mQuadRand.Add(1);
			mQuadRand.Add(2);
			mQuadRand.Add(3);
			swayRotation = Quaternion.Euler(Random.Range(0, mCurrentWeaponSwing), Random.Range(0, mCurrentWeaponSwing), 0);
		}

		if(randomQuad == 1)
		{
			mQuadRand.Clear();
			mQuadRand.Add(0);
			mQuadRand.Add(2);
			mQuadRand.Add(3);
			swayRotation = Quaternion.Euler(Random.Range(0, mCurrentWeaponSwing), Random.Range(0, -mCurrentWeaponSwing), 0);
		}

		if(randomQuad == 2)
		{
			mQuadRand.Clear();
			mQuadRand.Add(0);
			mQuadRand.Add(1);
			mQuadRand.Add(3);
			swayRotation = Quaternion.Euler(Random.Range(0, -mCurrentWeaponSwing), Random.Range(0, mCurrentWeaponSwing), 0);
		}

		if(randomQuad == 3)
		{
			mQuadRand.Clear();
			mQuadRand.Add(0);
			mQuadRand.Add(1);
			mQuadRand.Add(2);
			swayRotation = Quaternion.Euler(Random.Range(0, -mCurrentWeaponSwing), Random.Range(0, -mCurrentWeaponSwing), 0);
		}
		
		float t = 0.0f;
		float tt = 0.0f;
		while(t < 1.0f)
		{
			t += Time.deltaTime / interpSpeed; 
			tt = Mathf.SmoothStep(0, 1, t);
			mArmsMove.transform.localRotation = Quaternion.Slerp(currentRot, swayRotation, tt);
			// The main camera gets sway plus recoil, so the view moves with the scope.
			Manager.camera.transform.localRotation = mArmsMove.transform.localRotation * mWeaponCamera.transform.localRotation;
			yield return null;
		}
		
		lastMoveFinished = true;
		mMoveWeapon = null;
	}

	public void StopWeaponMove()
	{
		// Resets the sway at once and marks it finished, so UpdateWeaponMove can start a fresh
		// sway on the next full zoom.
		mArmsMove.transform.localRotation = Quaternion.identity;
		Manager.camera.transform.localRotation = mArmsMove.transform.localRotation * mWeaponCamera.transform.localRotation;
		lastMoveFinished = true;
		if(mMoveWeapon != null)
			StopCoroutine(mMoveWeapon);
	}
	
	void UpdateShowObjective()
	{
		if(Input.GetKeyDown(Manager.options.GetKeyBinding("key_objectives")))
		{
			Manager.objectives.Refresh(true);
		}
	}

	public void SetWeapon()
	{
		// Removes the previous weapon model and scope so that repeated calls do not stack them.
		if(mWeapon.transform.Find("Armature.001/weapon").childCount > 0)
			Destroy(mWeapon.transform.Find("Armature.001/weapon").GetChild(0).gameObject);

		if(mOptics2D != null)
			Destroy(mOptics2D);
	
		ShopItem currentWeapon = Manager.weaponShop3D.GetEquippedItem(ShopItem.ItemType.Weapon);
		
		// The model, 2D scope and animator are all loaded by the name of the equipped shop item's
		// first child.
		var weapon = Instantiate(Resources.Load("Prefabs/Weapon/" + currentWeapon.transform.GetChild(0).name)) as GameObject;
		weapon.transform.SetParent(mWeapon.transform.Find("Armature.001/weapon"), false);

		mOptics2D = Instantiate(Resources.Load("Prefabs/Weapon/scopes/" + currentWeapon.transform.GetChild(0).name)) as GameObject;
		mOptics2D.transform.SetParent(mWeaponCamera.transform, false);
		// The scope stays hidden until a zoom-in completes.
		mOptics2D.SetActive(false);

		mWeapon.GetComponent<Animator>().runtimeAnimatorController = Resources.Load("Prefabs/Weapon/animators/" + currentWeapon.transform.GetChild(0).name) as RuntimeAnimatorController;
	}
}
