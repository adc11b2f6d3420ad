using System.Collections;
using UnityEngine;

/// <summary>
/// Fades a menu screen's CanvasGroup in when it opens and out when it is replaced, on unscaled time
/// so menus fade while the game is paused.
/// </summary>
public class CanvasFader : MonoBehaviour
{
    public bool fadeInInstant;

    private float mFadeTime = 0.3f;
    private bool mFadingDown;

    void Start()
    {
        if (mFadingDown)
            return;

        CanvasGroup group = GetComponent<CanvasGroup>();
        if (fadeInInstant) {
            group.alpha = 1f;
        } else {
            group.alpha = 0f;
            StartCoroutine(Fade(1f, false));
        }
    }

    public void FadeDown(bool destroy, bool instant)
    {
        mFadingDown = true;
        StopAllCoroutines();

        if (instant) {
            GetComponent<CanvasGroup>().alpha = 0f;
            if (destroy)
                Destroy(gameObject);
        } else {
            StartCoroutine(Fade(0f, destroy));
        }
    }

    IEnumerator Fade(float target, bool destroy)
    {
        CanvasGroup group = GetComponent<CanvasGroup>();
        while (group.alpha != target) {
            group.alpha = Mathf.MoveTowards(group.alpha, target, Time.unscaledDeltaTime / mFadeTime);
            yield return null;
        }

        if (destroy)
            Destroy(gameObject);
    }
}
