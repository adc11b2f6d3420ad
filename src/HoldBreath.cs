/*
 * Drives a breath-hold fill bar and registers itself in Manager on start. While enabled, the level
 * drains at a rate set by the booster's focusDuration; while disabled, it recharges at a rate set
 * by focusRecharge. When the bar runs empty, the shooter's hold breath is switched off, the bar
 * blinks, and Enable(true) is refused until the bar is full again. Nothing updates when there is
 * no booster or the game is paused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HoldBreath : MonoBehaviour 
{
    Image mImg;
    bool mEnabled;
    CanvasGroup mCanvasGroup;
    float mCurrentLevel;
    Coroutine mAppearCRT;
    float mAppearSpeed = 3f;
    bool mEmptyPunishment;
    Coroutine mBlinkingCRT;

    public bool MEmptyPunishment
    {
        get { return mEmptyPunishment; }
    }

    void Start() 
    {
        Manager.holdBreath = this;
        mCanvasGroup = GetComponent<CanvasGroup>();
        mImg = GetComponent<Image>();

        mCurrentLevel = 1f;
        mEnabled = false;
        mCanvasGroup.alpha = 0f;
        mEmptyPunishment = false;
    }

    void Update() 
    {
        if (Manager.shooter.MCurrentBooster == null || Time.timeScale == 0f)
            return;
        
        if (mEnabled == true)
        {
            float minRange = 0.01f;
            float maxRange = 5.0f;
            // Lerp clamps focusDuration to 0..1 and maps it to 0.01..5 seconds for a full drain;
            // 0.5 gives 2.505 seconds, about 0.4 of the bar per second.
            float maxLevelSpeed = 1f / Mathf.Lerp(minRange, maxRange, Manager.shooter.MCurrentBooster.focusDuration);
            mCurrentLevel = Mathf.MoveTowards(mCurrentLevel, 0f, Time.unscaledDeltaTime * maxLevelSpeed);

            // MoveTowards lands exactly on 0, so this equality check is reliable.
            if (mCurrentLevel == 0f)
            {
                Manager.shooter.EnableHoldBreath(false, true);
                mEmptyPunishment = true;

                mBlinkingCRT = StartCoroutine(BlinkingBar());
            }
        }
        else
        {
            float minRange = 10.0f;
            float maxRange = 2.0f;
            // The range runs in reverse: a focusRecharge of 0 takes 10 seconds to refill fully,
            // and a value of 1 takes 2.
            float maxRechargeSpeed = 1f / Mathf.Lerp(minRange, maxRange, Manager.shooter.MCurrentBooster.focusRecharge);
            mCurrentLevel = Mathf.MoveTowards(mCurrentLevel, 1f, Time.unscaledDeltaTime * maxRechargeSpeed);

            if (mEmptyPunishment == true && mCurrentLevel == 1f)
            {
                mEmptyPunishment = false;
                // The blink may have left the image hidden, so it is shown again.
                StopCoroutine(mBlinkingCRT);
                mImg.enabled = true;
            }
        }

        mImg.fillAmount = mCurrentLevel;
    }


    IEnumerator Appear(float target, float delay)
    {
        yield return new WaitForSecondsRealtime(delay);

        // The fade moves at 3 units per second, so a full fade takes about 0.33 real seconds;
        // MoveTowards reaches the target exactly, which ends the loop.
        while (mCanvasGroup.alpha != target)
        {
            mCanvasGroup.alpha = Mathf.MoveTowards(mCanvasGroup.alpha, target, Time.unscaledDeltaTime * mAppearSpeed);

            yield return null;
        }
    }


    public void Enable(bool enable)
    {
        // Ignores calls that repeat the current state, and any enable call while the empty-bar
        // penalty lasts.
        if (mEnabled != enable && !(enable == true && mEmptyPunishment == true))
        {
            mEnabled = enable;

            if (mAppearCRT != null)
            {
                StopCoroutine(mAppearCRT);
            }

            if (enable == true)
            {
                mAppearCRT = StartCoroutine(Appear(1f, 0f));                
            }
            else
            {
                // Hiding waits 5 real seconds before fading out; a later Enable call stops that
                // wait.
                mAppearCRT = StartCoroutine(Appear(0f, 5f));
            }
        }
    }


    IEnumerator BlinkingBar()
    {
        while (true)
        {
            yield return new WaitForSecondsRealtime(0.25f);
            mImg.enabled = !mImg.enabled;
        }
    }
}
