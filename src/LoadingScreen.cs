using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The game's start: logs in through PlayfabLogin and, once loading has finished on whatever path,
/// loads the game scene, where MenuManager spawns the Manager and opens the main menu.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
    void Start()
    {
        GameObject.Find("PlayfabLogin").GetComponent<PlayfabLogin>().Login(OnLoadingFinished);
    }

    void OnLoadingFinished()
    {
        SceneManager.LoadScene("Game");
    }
}
