using UnityEngine;

/// <summary>
/// The first-person weapon: its animations and the scope's zoom steps. Step 0 is the basic zoom
/// (field of view 35); the top step, zoomStepMax, narrows it to 15.
/// </summary>
public class Weapon : MonoBehaviour
{
    public int zoomStepMax;

    private int mCurrentZoomStep;
    private float mZoomedFov = 35f;
    private float mMaxZoomFov = 15f;

    public int CurrentZoomStep
    {
        get { return mCurrentZoomStep; }
    }

    public void Fire()
    {
        GetComponent<Animator>().SetTrigger("fire");
    }

    public void Zoom(bool zoom)
    {
        GetComponent<Animator>().SetTrigger(zoom ? "aim" : "aim_end");
        if (!zoom)
        {
            mCurrentZoomStep = 0;
            transform.Find("Armature.001").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Through the 2D scope the weapon model is not seen.
    /// </summary>
    public void SwitchScopeTo2D()
    {
        transform.Find("Armature.001").gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns true when the step could not move.
    /// </summary>
    public bool ZoomScale(int direction)
    {
        int step = Mathf.Clamp(mCurrentZoomStep + direction, 0, zoomStepMax);
        if (step == mCurrentZoomStep)
            return true;

        mCurrentZoomStep = step;
        Manager.camera.fieldOfView = Mathf.Lerp(mZoomedFov, mMaxZoomFov, (float)step / zoomStepMax);
        return false;
    }
}
