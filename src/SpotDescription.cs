/*
 * Fills a floating info panel for a Spot and shows or hides it through the CanvasGroup alpha. Show
 * writes the name, distance, kill bonus and progress, moves the panel to the given position and
 * makes it opaque at once; Hide makes it fully transparent.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SpotDescription : MonoBehaviour {
    // Components
    private Text mName;
    private Text mDistance;
    private Text mKillBonus;
    private Text mCost;
    private Text mProgress;
    private CanvasGroup mCanvas;
    private Coroutine mShowHide;


    void Start () {
        mCanvas = GetComponent<CanvasGroup>();
        mName = transform.Find ("SpotDesc/Name").GetComponent<Text>();
        mDistance = transform.Find ("SpotDesc/Distance").GetComponent<Text>();
        mKillBonus = transform.Find ("SpotDesc/Kill bonus").GetComponent<Text>();
        mProgress = transform.Find ("SpotDesc/Progress").GetComponent<Text>();
    }

    public void Show(Spot s, Vector3 position)
    {
        mName.text = s.name;
        mDistance.text = "Distance: " + s.GetDistance() + "M";
        mKillBonus.text = "Kill Bonus: " + s.killBonus + "$";

        // The progress fraction is multiplied by 100 and truncated, so 0.456 shows "Progress 45%".
        int actualProgress = (int)(s.GetProgressPercentage () * 100f);
        mProgress.text = "Progress " + actualProgress + "%";

        transform.position = position;
        mCanvas.alpha = 1f;
    }

    public void Hide()
    {
        mCanvas.alpha = 0f;
    }

    /// <summary>
    /// Fades alpha from its current value to targetAlpha over time seconds of real time. Mathf.Lerp
    /// clamps t, so the last frame lands exactly on the target.
    /// </summary>
    private IEnumerator ShowHideCRT(float targetAlpha, float time)
    {
        float currentA = mCanvas.alpha;
        float t = 0f;

        while (t < 1f) {
            t += Time.unscaledDeltaTime / time;
            mCanvas.alpha = Mathf.Lerp (currentA, targetAlpha, t);
            yield return null;
        }		

        mShowHide = null;
    }
}
