/*
 * Asks PlayFab for the first 50 entries of the total_cash_earned statistic and adds one row per
 * returned entry under the list. A slider scrolls the list inside its mask. The answer arrives by
 * callback, possibly after the screen is gone.
 */
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;

public class Menu_Leaderboards : MonoBehaviour {
    private Transform mBoard = null;
    private Slider mSlider = null;
    private float mInitialMessagesY = 0f;

    private void Start () {
        mBoard = transform.Find("Board/list_mask/list");
        mSlider = transform.Find("Board/Slider").GetComponent<Slider>();

        GetLeaderboardRequest request = new GetLeaderboardRequest();
        request.StartPosition = 0;
        request.MaxResultsCount = 50;
        request.StatisticName = "total_cash_earned";
        // Stores the list's resting height, so slider scrolling is computed from it and does not
        // accumulate.
        mInitialMessagesY = mBoard.localPosition.y;
        PlayFabClientAPI.GetLeaderboard(request, OnLBLoaded, OnPlayfabError, null, null);
    }

    private void OnLBLoaded(GetLeaderboardResult result) {
        // The screen may have been left and destroyed before the answer came.
        if (this == null) return;
        transform.Find("Board/loading_txt").gameObject.SetActive(false);
        for (int i = 0; i < result.Leaderboard.Count; i++) {
            PlayerLeaderboardEntry e = result.Leaderboard[i];
            // PlayFab positions start at 0, so entry 0 is shown as place 1.
            AddPlayerLine(e.Position+1, e.DisplayName, e.StatValue);
        }
    }

    private void AddPlayerLine(int place, string name, int score) {
        GameObject lineGO = Instantiate(Resources.Load("Prefabs/Leaderboards/player_line")) as GameObject;
        lineGO.transform.Find("place").GetComponent<Text>().text = place.ToString();
        lineGO.transform.Find("name").GetComponent<Text>().text = name;
        lineGO.transform.Find("score").GetComponent<Text>().text = score.ToString() + "$";
        lineGO.transform.SetParent(mBoard, false);

        // The top three places get gold names.
        if (place <= 3)
            lineGO.transform.Find("name").GetComponent<Text>().color = new Color32(208, 188, 78, 255);
    }

    public void OnBackButtonPressed () {
        Manager.audioManager.PlaySound2D("click", 1f, false, false);
        Manager.menuManager.SetScreen("Menu_Main");
    }

    /// <summary>
    /// Errors are only logged, so the loading text stays visible.
    /// </summary>
    private void OnPlayfabError(PlayFabError error) {
        Utils.Log("Playfab Error: " + error.ErrorMessage);
    }

    public void OnSliderChanged () {
        float listHeight = mBoard.GetComponent<RectTransform>().rect.height;
        float maskHeight = mBoard.parent.GetComponent<RectTransform>().rect.height;

        Vector3 newPos = mBoard.localPosition;
        newPos.y = mInitialMessagesY;
        // Scrolls only when the list overflows the mask. With list 800, mask 500 and slider 0.5,
        // the list moves up 150.
        if (listHeight > maskHeight)
            newPos.y = mInitialMessagesY + (listHeight - maskHeight)*mSlider.value;

        mBoard.localPosition = newPos;
    }
}
