/*
 * Main menu. Each button plays a click and asks the menu manager for another screen. Leaderboards
 * open only when the PlayFab client is logged in. Otherwise a hint text is shown for 2 s and then
 * faded out over 1 s.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class Menu_Main : MonoBehaviour {
    private Coroutine mAnimateLeaderboardsInfo = null;

    private void Start () {
        // Depth of field is turned on each time the main menu starts.
        Manager.camera.GetComponent<DepthOfField>().enabled = true; 
    }

    private void Update () {
    }

    public void OnStartGamePressed () {
        Manager.menuManager.SetScreen("Menu_SpotSelection");
        Manager.audioManager.PlaySound2D("click", 1f, false, false);
    }

    public void OnWeaponMenuPressed () {
        Manager.menuManager.SetScreen("Menu_Weapon");
        Manager.audioManager.PlaySound2D("click", 1f, false, false);
    }

    public void OnMenuLeaderboardsPressed () {
        Manager.audioManager.PlaySound2D("click", 1f, false, false);

        if (PlayFab.PlayFabClientAPI.IsClientLoggedIn() == false) {
            // The null check keeps repeated presses from stacking hint animations; the handle is
            // cleared when one finishes.
            if (mAnimateLeaderboardsInfo == null) 
                mAnimateLeaderboardsInfo = StartCoroutine(AnimateLeaderboardsInfo());
        } else
            Manager.menuManager.SetScreen("Leaderboards");
    }

    IEnumerator AnimateLeaderboardsInfo () {
        Text info = transform.Find("leaderboards_info").GetComponent<Text>();
        float t = 0f;

        info.color = new Color(1f, 1f, 1f, 1f);
        // Real time is used so the hint also times out while the time scale is 0.
        yield return new WaitForSecondsRealtime(2f);
        while (t < 1f) {
            t += Time.unscaledDeltaTime / 1f;
            info.color = new Color(1f, 1f, 1f, Mathf.Lerp(1f, 0f, t));
            yield return null;
        }

        mAnimateLeaderboardsInfo = null;
    }

    public void MouseEnterButton () {
        Manager.audioManager.PlaySound2D("beep_light", 1f, false, false);
    }
}
