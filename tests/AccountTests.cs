using PlayFab;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AccountTests : GameTest
{
    [Fact]
    public void TheLeaderboardShowsTheTotalCashEarnedInASpot()
    {
        Start();
        ShootLastJumperInFlight("Judges Tower");
        Spot tower = Manager.spots.GetCurrentSpot();
        Run("release Mouse1");
        while (Manager.spots.GetCurrentSpot() != null && Time.unscaledTime < 300f) Program.Frame();
        Assert.True(tower.cashEarned > 100);

        Run("click MenuCanvas/Menu_SpotSelection OnBackButtonPressed", "wait 0.5",
            "click MenuCanvas/Menu_Main OnMenuLeaderboardsPressed", "wait 0.5");
        string look = Program.Look();
        Assert.DoesNotContain("loading_txt", look);
        Assert.Contains("list/player_line(Clone)/place: 1", look);
        Assert.Contains("list/player_line(Clone)/name: Player", look);
        Assert.Contains("list/player_line(Clone)/score: " + tower.cashEarned + "$", look);
        Assert.Equal((Color)new Color32(208, 188, 78, 255), Find<Text>("MenuCanvas/Leaderboards/Board/list_mask/list/player_line(Clone)/name").color);

        Run("set MenuCanvas/Leaderboards/Board/Slider 0.5");
        Assert.Equal(800f, GameObject.Find("MenuCanvas/Leaderboards/Board/list_mask/list").transform.localPosition.y);
        Run("click MenuCanvas/Leaderboards OnBackButtonPressed", "wait 0.5");
        Assert.Equal("Menu_Main", Manager.menuManager.GetCurrentScreen().name);
    }

    [Fact]
    public void WithoutALoginTheMainMenuShowsTheHint()
    {
        Start(steamRunning: false);
        Run("click MenuCanvas/Menu_Main OnMenuLeaderboardsPressed");
        Assert.Contains("Menu_Main/leaderboards_info", Program.Look());
        Assert.Equal("Menu_Main", Manager.menuManager.GetCurrentScreen().name);
        Run("wait 3.2");
        Assert.DoesNotContain("Menu_Main/leaderboards_info", Program.Look());
    }

    [Fact]
    public void EveryAbortedLoginStillReachesTheMainMenu()
    {
        Program.Start(() => SteamUser.ticketAnswers = false);
        Assert.Null(GameObject.Find("MenuManager"));
        Run("wait 2");
        Assert.Equal("Menu_Main", Manager.menuManager.GetCurrentScreen().name);
        Assert.False(PlayFabClientAPI.IsClientLoggedIn());

        Program.Start(() => SteamUser.ticketResult = EResult.k_EResultFail);
        Assert.Equal("Menu_Main", Manager.menuManager.GetCurrentScreen().name);
        Assert.False(PlayFabClientAPI.IsClientLoggedIn());

        Program.Start(() => PlayFabClientAPI.serviceAvailable = false);
        Assert.Equal("Menu_Main", Manager.menuManager.GetCurrentScreen().name);
        Assert.False(PlayFabClientAPI.IsClientLoggedIn());
    }

    [Fact]
    public void TheTotalCashSetsTheWellPaidAchievementsPastEachThreshold()
    {
        Start();
        PlayfabLogin login = Find<PlayfabLogin>("PlayfabLogin");
        login.UpdateTotalCash(99999);
        Assert.DoesNotContain("WELL_PAID_1", SteamUserStats.achievements);
        login.UpdateTotalCash(1);
        Assert.Contains("WELL_PAID_1", SteamUserStats.achievements);
        login.UpdateTotalCash(400001);
        Assert.Contains("WELL_PAID_2", SteamUserStats.achievements);
        Assert.DoesNotContain("WELL_PAID_3", SteamUserStats.achievements);
        login.UpdateTotalCash(500000);
        Assert.Contains("WELL_PAID_3", SteamUserStats.achievements);

        Start(steamRunning: false);
        Find<PlayfabLogin>("PlayfabLogin").UpdateTotalCash(500);
        Assert.Empty(SteamUserStats.achievements);
    }
}
