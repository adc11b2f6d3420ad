/*
 * Pause menu that opens and closes on Escape, fades a CanvasGroup over 0.2 real seconds, and
 * pauses gameplay through Time.timeScale. Show(bool) is the single switch: it starts the fade,
 * sets interactivity, toggles the cursor, freezes time and hold-breath, and fades the ambient
 * sounds. Quit either ends the process when no spot is active, or ends the current spot and
 * returns to spot selection with menu music.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class InGameMenu : MonoBehaviour
{
	
	private CanvasGroup mCanvasG;

    // Use this for initialization
    void Start ()
    {
		mCanvasG = GetComponent<CanvasGroup>();
    }

    // Update is called once per frame
    void Update ()
    {
        // Opening needs the shooter to be active or no spot to be current, the menu to be fully
        // hidden, and the bullet camera to be off. While a fade is running the alpha is neither
        // exactly 0 nor exactly 1, so Escape is ignored until it finishes.
        if (Manager.shooter.gameObject.activeSelf || Manager.spots.GetCurrentSpot() == null)
        {
            if (Input.GetKeyDown(KeyCode.Escape) && mCanvasG.alpha == 0f && !Manager.bulletCamera.mIsOn)
            {
                Show(true);
                return;
            }
        }

        // Closing needs the menu to be fully shown and no active object at MenuCanvas/Options, so
        // Escape does not close the menu while that panel is open.
        if (Input.GetKeyDown(KeyCode.Escape) && mCanvasG.alpha == 1f && GameObject.Find("MenuCanvas/Options") == null)
        {
            Show(false);
        }

    }

	//----------------------------------------------------------------------------
	public void OnContinuePressed ()
	{
        Manager.audioManager.PlaySound2D("click");
        Show(false);
	}
	
	//----------------------------------------------------------------------------
	public void OnOptionsPressed ()
	{
        Manager.audioManager.PlaySound2D("click");
        Manager.options.ShowOptionsPanel(true);
    }
	
	//----------------------------------------------------------------------------
	public void OnQuitPressed ()
	{
        // With no spot selected, quitting ends the process. Otherwise it tears the session down in
        // place and returns to the spot selection screen.
        if (Manager.spots.GetCurrentSpot() == null)
        {
            Manager.audioManager.PlaySound2D("click");
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }
        else
        {

            Manager.audioManager.PlaySound2D("click");
            // Passes false for the cursor toggle so that cursor visibility is not flipped here
            // before the spot is cleared.
            Show(false, false);

            Manager.spots.GetCurrentSpot().Quit();
            Manager.game.ShowShooterFPP(false);
            Manager.menuManager.SetScreen("Menu_SpotSelection");
            Manager.objectives.ForceHide();

            Manager.spots.SetCurrentSpot(string.Empty);

            Manager.camera.GetComponent<BlurOptimized>().enabled = false;

            Manager.audioManager.StopAmbients();

            Manager.audioManager.PlayMusic(AudioManager.Music_Type.Menu);
        }
	}

	//----------------------------------------------------------------------------
	public void Show (bool show, bool hideShowCursor = true)
	{
		// Stopping any fade that is still running keeps two coroutines from writing alpha at the
		// same time. The new fade starts from whatever alpha is current.
		StopAllCoroutines();

		StartCoroutine(Show(show ? 1f : 0f));
		mCanvasG.interactable = show;
		mCanvasG.blocksRaycasts = show;

        if (hideShowCursor)
        {
            if (Manager.spots.GetCurrentSpot() != null) // if a the game was started
            {
                // This flips the current cursor state rather than setting it from show, so the
                // result depends on the cursor already matching the menu state.
                Utils.CursorVisible(!Cursor.visible);
            }
        }

		// Pauses the game while the menu is shown. The fade uses unscaled time, so it still
		// advances at timeScale 0.
		Time.timeScale = show ? 0f : 1f;
        Manager.holdBreath.enabled	= !show;
        Manager.shooter.StopHBCRT();

        if (show)
            Manager.audioManager.FadeAmbients(true, 0.8f, 0f);
        else
            Manager.audioManager.FadeAmbients(false, 0.8f, 1f);
	}

	//----------------------------------------------------------------------------
	IEnumerator Show (float targetAlpha)
	{
		// The fade starts from the alpha the canvas had when it was called. For example, hiding
		// while the alpha is 0.5 fades from 0.5 to 0. Because SmoothStep clamps t, the last frame
		// lands exactly on the target, which the exact 0 and 1 checks in Update depend on.
		float previousAlpha = mCanvasG.alpha;

		float t = 0f;
		while (t < 1f)
		{
			t += Time.unscaledDeltaTime / 0.2f;
			mCanvasG.alpha = Mathf.Lerp(previousAlpha, targetAlpha, Mathf.SmoothStep(0f, 1f, t));

			yield return null;
		}
	}

}
