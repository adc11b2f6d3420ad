/*
 * Checks the launch sequence: the PlayFab login, the main menu, the default options and the video
 * and audio settings applied from them. It also checks that saved options replace the defaults on
 * a later Start.
 */
using PlayFab;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void StartLogsInAndOpensTheMainMenu()
    {
        Start();

        Assert.True(PlayFabClientAPI.IsClientLoggedIn());
        Assert.Equal("Menu_Main", Manager.menuManager.GetCurrentScreen().name);
        Assert.Contains("MenuCanvas/Menu_Main/Button_Start/Text: START GAME", Program.Look());
        // The options hold their defaults and the video settings were applied from them.
        Assert.Equal(((int)KeyCode.Mouse0).ToString(), Manager.options.GetValue("key_fire"));
        // The 1920 screen width, quality level 4 and 1920-wide skeleton camera texture all come
        // from the default options.
        Assert.Equal(1920, Screen.width);
        Assert.Equal(4, QualitySettings.level);
        Assert.Equal(1920, Find<Camera>("CameraSkeleton").targetTexture.width);
        AudioSource music = GameObject.Find("Manager/AudioManager/music").GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        Assert.Equal("music_menu", music.clip.name);
        // The login survives the scene load; the loading scene does not.
        Assert.NotNull(GameObject.Find("PlayfabLogin"));
        Assert.Null(GameObject.Find("LoadingScreen"));
    }

    [Fact]
    public void WithoutSteamTheStartStillReachesTheMainMenu()
    {
        // Without Steam the PlayFab login does not happen, yet the main menu still opens.
        Start(steamRunning: false);

        Assert.False(PlayFabClientAPI.IsClientLoggedIn());
        Assert.Equal("Menu_Main", Manager.menuManager.GetCurrentScreen().name);
    }

    [Fact]
    public void SavedOptionsAreLoadedOnTheNextStart()
    {
        Start();
        // Save stores the value so the next Start reads it back, while the default remains 5.
        Manager.options.SetValue("mouse_sensivity", "7.5");
        Manager.options.Save();

        Start();

        Assert.Equal("7.5", Manager.options.GetValue("mouse_sensivity"));
        Assert.Equal("5", Manager.options.GetDefaultValue("mouse_sensivity"));
    }
}
