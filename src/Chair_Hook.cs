/*
 * Drives one chair of the ski lift. Init starts the hook animation at a given phase and speed, and
 * moves the chair body under the lift. FixedUpdate then pushes that chair with random horizontal
 * gusts of wind.
 */
using UnityEngine;

public class Chair_Hook : MonoBehaviour 
{
	private Ski_Lift mSkiLift;

	private Animator mAnim;
	private Rigidbody mRB;
	private Rigidbody mChairRB;

	/// <summary>
	/// Gust timing: a gust lasts mLastWindDuration from mLastWindStartTime, then no force acts
	/// until mLastWindTimeout more seconds have passed.
	/// </summary>
	private float mLastWindStartTime = 0.0f;
	private float mLastWindDuration = 0.0f;
	private float mLastWindTimeout = 0.0f;
	private float mCurrentWindForce = 0.0f;
	private Vector3 mWindDirection;

	private float mMinWindDuration = 1.0f;
	private float mMaxWindDuration = 2.0f;

	private float mMinWindTimeout = 3.5f;
	private float mMaxWindTimeout = 5.5f;

	private float mMinWindForce = 18.0f;
	private float mMaxWindForce = 38.0f;

	public void Init(Ski_Lift sl, float animOffset, float speed)
	{
		mSkiLift = sl;

		mAnim = GetComponent<Animator>();
		mRB   = transform.GetChild(0).GetComponent<Rigidbody>();
		mChairRB = transform.Find("target_wagonik.001/chair").GetComponent<Rigidbody>();

		AnimatorStateInfo state = mAnim.GetCurrentAnimatorStateInfo(0);

		mAnim.Play(state.fullPathHash, -1, animOffset);
		mAnim.speed = speed;

		// Passing false keeps the chair's local position and rotation, which are now read relative
		// to the lift.
		transform.Find("target_wagonik.001/chair").transform.SetParent(mSkiLift.transform,false);

		// Zeroing these means the first FixedUpdate after time 0 starts a gust at once.
		mLastWindStartTime = 0.0f;
		mCurrentWindForce = 0.0f;
		mLastWindDuration = 0.0f;
		mLastWindTimeout = 0.0f;
	}
	
	void FixedUpdate () 
	{
		if(Time.time > mLastWindStartTime + mLastWindDuration + mLastWindTimeout)
		{
			mLastWindStartTime = Time.time;
			mLastWindTimeout =  Random.Range(mMinWindTimeout, mMaxWindTimeout);
			mLastWindDuration = Random.Range(mMinWindDuration, mMaxWindDuration);
			mCurrentWindForce = Random.Range(mMinWindForce, mMaxWindForce);
			// Any yaw from -180 to 180 gives a flat direction; for example, 90 points along +X.
			mWindDirection = Quaternion.Euler(0, Random.Range(-180.0f, 180.0f), 0) * Vector3.forward;
		}

		if(Time.time > mLastWindStartTime && Time.time < mLastWindStartTime + mLastWindDuration)
		{
			mChairRB.AddForce(mWindDirection * mCurrentWindForce, ForceMode.Force);
		}
	}
}
