/*
 * Turns this object around the world Y axis by horizontal mouse input, scaled by 3.5, with no
 * smoothing and no pitch.
 */
using UnityEngine;

public class CameraFPP : MonoBehaviour 
{
    private Transform optics;

    private float mYawAngle;
    private float mPitchAngle;
    private float mTargetYawAngle;
    private float mTargetPitchAngle;

    private float mRotSpeed = 3.5f;
    private float mRotInterpSpeed = 10f;

    void Start() 
    {
        optics = GameObject.Find("optics").transform;

        mYawAngle = 0f;
        mPitchAngle = 0f;
        mTargetYawAngle = 0f;
        mTargetPitchAngle = 0f;
    }

    void Update() 
    {
        float mx = Input.GetAxis("Mouse X");

        // The yaw accumulates without wrapping and can pass 360; Quaternion.Euler accepts any
        // angle.
        mTargetYawAngle += mx * mRotSpeed;

        transform.rotation = Quaternion.Euler(0f, mTargetYawAngle, 0f);
    }

    void LateUpdate() 
    {
    }
}
