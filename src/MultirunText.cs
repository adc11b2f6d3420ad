/*
 * Animates a popup text. Show restarts a coroutine that sets the text and color, pops the scale
 * from 0 up to 1 and back to 0.8, holds or blinks, then shrinks the text away through Hide(false).
 * Hide(true) snaps the scale to zero and stops everything at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class MultirunText : MonoBehaviour {

    Text mText;

    void Start () {
        mText = GetComponent<Text> ();
    }

    /// <summary>
    /// Any running show or hide is stopped first, so a new message replaces the current one.
    /// </summary>
    public void Show(string txt, Color c, bool instant = false)
    {
        StopAllCoroutines ();
        StartCoroutine (ShowCRT(txt, c, instant));
    }

    public void Hide(bool asap)
    {
        if (asap) {
            mText.transform.localScale = new Vector3 (0f, 0f, 1f);
            StopAllCoroutines ();
        } else {
            // Nothing is stopped here; ShowCRT calls this as its last step, from inside its own
            // coroutine.
            StartCoroutine (HideCRT ());
        }
    }

    IEnumerator ShowCRT(string txt, Color c, bool instant)
    {
        mText.color = c;
        mText.text = txt;

        // Wait for previous text to disappear
        if (!instant) {
            // Non-instant messages wait one second of scaled time before the sound and the pop-in;
            // instant ones skip both.
            yield return new WaitForSeconds (1f);
            Manager.audioManager.PlaySound2D ("multi_run", 1f, false, false);
        }

        // Increase scale
        float increaseTime = 0.2f, t = 0f;
        float al = 0f;
        while (t < 1f) {
            // Each phase lasts 0.2 s of real time. Mathf.Lerp clamps t, so the scale ends exactly
            // at 1 and then at 0.8.
            t += Time.unscaledDeltaTime / increaseTime;
            al = Mathf.Lerp (0f, 1f, t);
            mText.transform.localScale = new Vector3 (al, al, 1f);
            yield return null;
        }

        // Decrease scale
        t = 0f;
        while (t < 1f) {
            t += Time.unscaledDeltaTime / increaseTime;
            al = Mathf.Lerp (1f, 0.8f, t);
            mText.transform.localScale = new Vector3 (al, al, 1f);
            yield return null;
        }

        // Instant mode
        if (instant) {
            yield return new WaitForSeconds (1f);
        }
        // Start normal animations
        else {
            Color origColor = mText.color;
            int blinks = 0;
            // Four cycles of 0.3 s darker (each channel minus 0.4) and 0.3 s in the original
            // color, 2.4 s in all.
            while (blinks < 4) {
                yield return new WaitForSeconds (0.3f);
                mText.color = new Color (origColor.r - 0.4f, origColor.g - 0.4f, origColor.b - 0.4f, 200);

                yield return new WaitForSeconds (0.3f);
                mText.color = new Color (origColor.r, origColor.g, origColor.b, 200);            

                blinks++;
            }
        }

        // Start hide animation
        Hide (false);
    }

    IEnumerator HideCRT()
    {
        // Decrease scale
        float increaseTime = 0.5f, t = 0f;
        float al = 0f;
        while (t < 1f) {
            // Shrinks from 0.8 to 0 over 0.5 s, measured in scaled time.
            t += Time.deltaTime / increaseTime;
            al = Mathf.Lerp (0.8f, 0f, t);
            mText.transform.localScale = new Vector3 (al, al, 1f);
            yield return null;
        }
    }
}
