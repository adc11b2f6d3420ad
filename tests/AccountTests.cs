/*
 * Drives the game through its menus to check the PlayFab account features: the leaderboard of
 * total cash, loading a returning player's total at login, the hint shown without a login, logins
 * that never finish, and the well-paid achievements. Each Start restarts the game but keeps the
 * saved totals, so one test can play as two players by setting GAME_STEAM_NAME before each Start.
 * Totals are raised either by real play or by calling UpdateTotalCash directly. Results are read
 * from the text dump Program.Look returns, from the debug log, or from
 * SteamUserStats.achievements.
 */
using PlayFab;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AccountTests : GameTest
{
    [Fact]
    public void TheLeaderboardShowsEachPlayersTotalCashHighestFirst()
    {
        // Prefix of every cloned leaderboard row; each line of the dump starts with the object
        // path, so a row field is matched as this prefix plus the field name.
        const string Line = "MenuCanvas/Leaderboards/Board/list_mask/list/player_line(Clone)/";
        Spot tower;
        string look;
        try
        {
            // The name is set before Start so the login that Start runs uses it; the finally block
            // clears it so later tests log in under the default name even when an assert throws.
            System.Environment.SetEnvironmentVariable("GAME_STEAM_NAME", "Alice");
            Start();
            ShootLastJumperInFlight("Judges Tower");
            tower = Manager.spots.GetCurrentSpot();
            // After the aim is released, frames run until the spot ends, with a cap of 300 s of
            // unscaled time so a stuck round fails the assert instead of hanging.
            Run("release Mouse1");
            while (Manager.spots.GetCurrentSpot() != null && Time.unscaledTime < 300f) Program.Frame();
            // Alice must earn more than Bob's 100 so the order of the two rows can be checked.
            Assert.True(tower.cashEarned > 100);

            System.Environment.SetEnvironmentVariable("GAME_STEAM_NAME", "Bob");
            Start();
            Find<PlayfabLogin>("PlayfabLogin").UpdateTotalCash(100);
            Run("click MenuCanvas/Menu_Main OnMenuLeaderboardsPressed", "wait 0.5");
            look = Program.Look();
        }
        finally { System.Environment.SetEnvironmentVariable("GAME_STEAM_NAME", null); }

        Assert.DoesNotContain("loading_txt", look);
        // Alice, with more cash, is place 1 and Bob place 2; each score is the total followed by a
        // dollar sign.
        Assert.Contains(Line + "place: 1\n" + Line + "name: Alice\n" + Line + "score: " + tower.cashEarned + "$\n"
            + Line + "place: 2\n" + Line + "name: Bob\n" + Line + "score: 100$\n", look);
        // Color32 converts to Color so its byte channels compare against the float channels of
        // Text.color.
        Assert.Equal((Color)new Color32(208, 188, 78, 255), Find<Text>(Line + "name").color);

        Run("set MenuCanvas/Leaderboards/Board/Slider 0.5");
        // Setting the slider halfway scrolls the list to a local y of 800.
        Assert.Equal(800f, GameObject.Find("MenuCanvas/Leaderboards/Board/list_mask/list").transform.localPosition.y);
        Run("click MenuCanvas/Leaderboards OnBackButtonPressed", "wait 0.5");
        Assert.Equal("Menu_Main", Manager.menuManager.GetCurrentScreen().name);
    }

    [Fact]
    public void AReturningPlayersTotalIsLoadedAtLoginWithoutARename()
    {
        Start();
        Find<PlayfabLogin>("PlayfabLogin").UpdateTotalCash(700);
        // The log sink is attached only after the first Start has saved 700, so it captures only
        // the second login's messages.
        string log = "";
        Debug.sink = line => log += line + "\n";
        Start();

        Assert.Contains("Loaded total cash: 700", log);
        // A returning player keeps the stored display name, so this login must not rename it.
        Assert.DoesNotContain("Changing user display name", log);
        Find<PlayfabLogin>("PlayfabLogin").UpdateTotalCash(1);
        // The update adds to the loaded total: 700 plus 1 gives 701.
        Assert.Contains("Update total cash: old = 700 new = 701", log);
    }

    [Fact]
    public void WithoutALoginTheMainMenuShowsTheHint()
    {
        // Without Steam no login happens, so the leaderboards button leaves the main menu open and
        // shows a hint that is gone 3.2 s later.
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
        // The delegate runs before the game starts; with ticketAnswers false the Steam ticket is
        // held, so the login waits and no MenuManager exists yet.
        Program.Start(() => SteamUser.ticketAnswers = false);
        Assert.Null(GameObject.Find("MenuManager"));
        // After a 2 s wait the game stops waiting for the login and opens the main menu anyway.
        Run("wait 2");
        Assert.Equal("Menu_Main", Manager.menuManager.GetCurrentScreen().name);
        Assert.False(PlayFabClientAPI.IsClientLoggedIn());
        // A ticket that comes after the wait logs in and leaves the game where it is.
        Run("click MenuCanvas/Menu_Main OnWeaponMenuPressed", "wait 0.5");
        SteamUser.AnswerHeldTickets();
        Run("wait 0.5");
        Assert.True(PlayFabClientAPI.IsClientLoggedIn());
        Assert.Equal("Menu_Weapon", Manager.menuManager.GetCurrentScreen().name);

        // A failed ticket and an unavailable PlayFab service both end without a login and on the
        // main menu, with no wait.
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
        // Totals add up: 99999 sets nothing, 100000 sets WELL_PAID_1, 500001 sets WELL_PAID_2 but
        // not WELL_PAID_3, and 1000001 sets WELL_PAID_3.
        login.UpdateTotalCash(99999);
        Assert.DoesNotContain("WELL_PAID_1", SteamUserStats.achievements);
        login.UpdateTotalCash(1);
        Assert.Contains("WELL_PAID_1", SteamUserStats.achievements);
        login.UpdateTotalCash(400001);
        Assert.Contains("WELL_PAID_2", SteamUserStats.achievements);
        Assert.DoesNotContain("WELL_PAID_3", SteamUserStats.achievements);
        login.UpdateTotalCash(500000);
        Assert.Contains("WELL_PAID_3", SteamUserStats.achievements);

        // After a restart without Steam, reporting cash leaves the achievement list empty.
        Start(steamRunning: false);
        Find<PlayfabLogin>("PlayfabLogin").UpdateTotalCash(500);
        Assert.Empty(SteamUserStats.achievements);
    }
}
