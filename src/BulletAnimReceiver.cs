/*
 * Registers itself with the Bullet on its parent and plays a slow-motion dip when ChangeTimescale
 * is called. It eases timeScale and the camera's field of view down, holds, then eases them back
 * up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Experimental.Director;

public class BulletAnimReceiver : MonoBehaviour
{

    Bullet mBullet;
    // Use this for initialization
    void Start()
    {
        mBullet = transform.parent.GetComponent<Bullet>();
        mBullet.AttachAnimReceiver(this);
    }


    public void ChangeTimescale()
    {
        StartCoroutine(SlowDownTime());
    }

    IEnumerator SlowDownTime()
    {
        float t = 0;

        while (t < 1)
        {
            // t advances with scaled deltaTime, so as timeScale falls the ramp runs longer in real
            // time than 1.2 s.
            t += Time.deltaTime / 1.2f;

            Time.timeScale = Mathf.Lerp(1.0f, 0.2f, t);
            Manager.camera.fieldOfView = Mathf.Lerp(50, 15, t);
            yield return null;
        }

        // The hold uses real time, so the 0.2 timeScale does not stretch it.
        yield return new WaitForSecondsRealtime(0.5f);

        t = 0;

        while (t < 1)
        {
            t += Time.deltaTime / 0.6f;

            Time.timeScale = Mathf.Lerp(0.2f, 1.0f, t);
            Manager.camera.fieldOfView = Mathf.Lerp(15, 50, t);
            yield return null;
        }
    }

    public void Disable()
    {
        // Stopping mid-ramp leaves timeScale and field of view at their current values.
        GetComponent<Animator>().Stop();
        StopAllCoroutines();
    }




}
