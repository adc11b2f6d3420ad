/*
 * Fades a full-screen white Image in and then out on real time, and runs a callback while it is
 * fully opaque, so a scene change can happen behind it. Start registers the instance as
 * Manager.curtain, which other scripts use to reach Animate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Curtain : MonoBehaviour
{
    public delegate void CurtainEvent();
    Image img;
    // Use this for initialization
    void Start()
    {
        Manager.curtain = this;
        img = GetComponent<Image>();
    }

    public void Animate(CurtainEvent c, float time)
    {
        StartCoroutine(ShowCRT(c, time));
    }

    IEnumerator ShowCRT(CurtainEvent c, float time)
    {
        // Moving to the last sibling draws the curtain over every other UI element under the same
        // parent.
        transform.SetAsLastSibling();

        float t = 0;
        float tt = 0;

        while (t < 1f)
        {
            // Each half lasts time/2 real seconds, so with time = 1 the fade-in ends after about
            // 0.5 s even when Time.timeScale is 0.
            t += Time.unscaledDeltaTime / (time/2f);
            tt = Mathf.SmoothStep(0f, 1f, t);
            img.color = new Color(1f, 1f, 1f, tt);
            yield return null;
        }

        if (c != null)
            c();

        t = 0f;
        tt = 0f;

        while (t < 1f)
        {
            t += Time.unscaledDeltaTime / (time / 2f);
            tt = Mathf.SmoothStep(1f, 0f, t);
            img.color = new Color(1f, 1f, 1f, tt);
            yield return null;
        }
    }

}
