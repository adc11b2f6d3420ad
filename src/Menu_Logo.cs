/*
 * Plays the logo intro: the alpha rises over about 1 s, holds for 3 s, then falls over 3 s. After
 * that, the screen is cleared and the music is faded out. Any key ends it early.
 */
using UnityEngine;
using UnityEngine.UI;

public class Menu_Logo : MonoBehaviour {
    private Image mLogo = null;
    private float mTimer = 0f;
    private float mCurrentLogoAlpha = 0f;

    private int mStep = 0; // 0->fade in | 1->show logo | 2->fade out | -1->end

    private void Start () {
        mLogo = transform.Find("logo").GetComponent<Image>();

        Manager.audioManager.PlayMusic(AudioManager.Music_Type.Logo, 1f, false);

        mCurrentLogoAlpha = 0f;
        SetLogoAlpha();

        mTimer = 0f;
        mStep = 0;
    }

    private void Update () {
        if (mStep == 0) {
            mCurrentLogoAlpha += Time.deltaTime;
            // Clamps to exactly 1 so the hold starts fully opaque, and resets the timer for the
            // hold.
            if (mCurrentLogoAlpha >= 1f) {
                mStep = 1;
                mCurrentLogoAlpha = 1f;
                mTimer = 0f;
            }
        } else if (mStep == 1) {
            mTimer += Time.deltaTime;
            if (mTimer >= 3f) {
                mStep = 2;
            }

        } else if (mStep == 2) {
            // This is a third of the fade-in rate, so fading out takes 3 s.
            mCurrentLogoAlpha -= Time.deltaTime / 3f;
            if (mCurrentLogoAlpha <= 0f) {
                mStep = -1;
                mCurrentLogoAlpha = 0f;
                Manager.menuManager.SetScreen(string.Empty);
                Manager.audioManager.StopMusic(1f);
            }
        }

        // This is checked in every step, so a key press cuts the intro short at any point.
        if (Input.anyKey) {
            Manager.menuManager.SetScreen(string.Empty);
            Manager.audioManager.StopMusic(1f);
        }
        

        // Applied once per frame after the step logic, so clamped values are what is shown.
        SetLogoAlpha();
    }

    private void SetLogoAlpha () {
        Color newColor = mLogo.color;
        newColor.a = mCurrentLogoAlpha;
        mLogo.color = newColor;
    }
    
}
