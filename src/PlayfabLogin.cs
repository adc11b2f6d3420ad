using PlayFab;
using PlayFab.ClientModels;
using Steamworks;
using System.Collections.Generic;
using UnityEngine;

// Login via Steam instead of anonymous,custom, etc
// https://api.playfab.com/docs/tutorials/steam-account-linking
//  PlayFab just provides a convenient way to carry IDs between client and server - this is done by passing them in as a string.
// PlayFab's service provides a bridge between the Steam client and the Steam Web API
public class PlayfabLogin : MonoBehaviour
{
    /// <summary>
    /// The ticket is written into a buffer of this size, and only the first nTicketSize bytes of it
    /// are used.
    /// </summary>
    const int TICKET_SIZE = 1024;

    public Callback<GetAuthSessionTicketResponse_t> m_SteamSessionTicketReceived;

    void OnEnable()
    {
        DontDestroyOnLoad(this.gameObject);
        // The ticket callback is registered only when Steam is up. Without Steam, Login returns
        // before asking for a ticket.
        if (SteamManager.Initialized)
        {
            m_SteamSessionTicketReceived = Callback<GetAuthSessionTicketResponse_t>.Create(OnSteamSessionTicketReceived);
        }
    }

    public delegate void LoadingFinished();

    LoadingFinished mLF;

    /// <summary>
    /// Steam real session ticket
    /// </summary>
    public static string mSteamSessionTicket;

    /// <summary>
    /// Call playfab after receiving steam session ticket
    /// </summary>
    /// <param name="lf"></param>
    public void Login(LoadingFinished lf)
    {
        // Note: Setting title Id here can be skipped if you have set the value in Editor Extensions already.
        if (string.IsNullOrEmpty(PlayFabSettings.TitleId))
        {
            PlayFabSettings.TitleId = "YOUR_TITLE_ID"; // Please change this value to your own titleId from PlayFab Game Manager
        }

		Utils.Log("Login to playfab started");

        mLF = lf;

        // mLF is still invoked on every abort path, so the caller's loading step always finishes,
        // even without an online login.
        if (!SteamManager.Initialized)
        {
            Utils.Log("Steam manager not initialised - aborting playfab login");
            mLF.Invoke();
            return;
        }

        // Get (next) small size Steam Auth Ticket	

	    var byteTicket = new byte[TICKET_SIZE];

        uint nTicketSize;
	    SteamUser.GetAuthSessionTicket(byteTicket, TICKET_SIZE, out nTicketSize);

        // BitConverter gives dash-separated hex pairs, such as bytes 0x0A,0x1B giving "0A-1B".
        // Removing the dashes leaves "0A1B", the plain hex string sent as SteamTicket.
        mSteamSessionTicket = System.BitConverter.ToString(byteTicket, 0, (int)nTicketSize);
        mSteamSessionTicket = mSteamSessionTicket.Replace("-", string.Empty);

        Utils.Log("GetAuthSessionTicket called - ticket = " + mSteamSessionTicket);

        // This is a timeout. If no ticket callback arrives within 2 seconds, the coroutine invokes
        // mLF. The handle is kept so the callback can stop it.
        mWaitForSteamCRT = StartCoroutine(WaitForSteam(2f));
    }

    Coroutine mWaitForSteamCRT;

    System.Collections.IEnumerator WaitForSteam(float time)
    {
        yield return new WaitForSeconds(time);
        Utils.Log("Waited too long for OnSteamSessionTicketReceived - aborting playfab login");
        mLF.Invoke();
        // Loading has finished; a ticket that still comes logs in without finishing it again.
        mLF = delegate { };
    }

    void OnSteamSessionTicketReceived(GetAuthSessionTicketResponse_t pCallback)
    {
        // Stopping the timeout first keeps a ticket that arrives in time from also running the
        // abort path.
        StopCoroutine(mWaitForSteamCRT);
        
        Utils.Log("OnSteamSessionTicketReceived - called");
        
        if (pCallback.m_eResult == EResult.k_EResultOK)
        {
			// CreateAccount makes a new PlayFab account on this player's first Steam login.
			var request = new LoginWithSteamRequest { TitleId = PlayFab.PlayFabSettings.TitleId, SteamTicket = mSteamSessionTicket, CreateAccount = true };

			Utils.Log("Login to PlayFab with Steam account " + SteamFriends.GetPersonaName() + " and valid Steam session ticket...");
            PlayFabClientAPI.LoginWithSteam(request, OnLoginResult, OnPlayFabError, null, null);
        }        
        else
        {
            Utils.Log("OnSteamSessionTicketReceived - callback result is not OK - aborting playfab login");
            mLF.Invoke();
        }
    }

    void OnLoginResult(LoginResult result)
    {
        Utils.Log("Logged to playfab via Steam account - retrieving user data");

        GetUserDataRequest request = new GetUserDataRequest();

        PlayFabClientAPI.GetUserData(request, OnUserDataLoaded, OnPlayFabError, null, null);
    }

    void OnUserDataLoaded(GetUserDataResult result)
    {
        Utils.Log("PlayerData Loaded from PF");

        // total amount of cash wasted by user
        mTotalCash = 0;

        // A missing "total_cash" key is treated as a first login. The total stays 0 and the
        // display name is set from the Steam persona name.
        if (result.Data.ContainsKey("total_cash"))
        {
            mTotalCash = int.Parse(result.Data["total_cash"].Value);
        }
        else
        {
            Utils.Log("Changing user display name to " + SteamFriends.GetPersonaName());
            // This uses OnPlayFabError2, which only logs, because mLF is invoked below whether or
            // not the rename succeeds.
            PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest { DisplayName = SteamFriends.GetPersonaName() }, DisplayNameUpdated, OnPlayFabError2, null, null);
        }

        Utils.Log("Loaded total cash: " + mTotalCash);

        // finish
        mLF.Invoke();
    }

    void DisplayNameUpdated(UpdateUserTitleDisplayNameResult res)
    {
    }

    int mTotalCash;

    /// <summary>
    /// Total amount of cash wasted by this player
    /// </summary>
    /// <param name="cashIncome"></param>
    public void UpdateTotalCash(int cashIncome)
    {
        // Before login, the income is dropped: no achievement check, no local total, no save.
        if (!PlayFabClientAPI.IsClientLoggedIn())
        {
            return;
        }

        Utils.Log("Update total cash: old = " + mTotalCash + " new = " + (mTotalCash + cashIncome));

        // achievements - total cash wasted
        if (mTotalCash < 100000 && (mTotalCash + cashIncome) >= 100000 && SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("WELL_PAID_1");
            SteamUserStats.StoreStats();
        }
        if (mTotalCash < 500000 && (mTotalCash + cashIncome) >= 500000 && SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("WELL_PAID_2");
            SteamUserStats.StoreStats();
        }
        if (mTotalCash < 1000000 && (mTotalCash + cashIncome) >= 1000000 && SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement("WELL_PAID_3");
            SteamUserStats.StoreStats();
        }

        // total amount of cash wasted by user
        mTotalCash += cashIncome;

        var request = new UpdateUserDataRequest
        {
            Data = new Dictionary<string, string>()
            {
                {"total_cash", mTotalCash.ToString() }
            }
        };

        // The leaderboard statistic is written only after the user data save succeeds, using
        // mTotalCash as it is at that moment.
        PlayFabClientAPI.UpdateUserData(request, SaveCashStat, SaveDataFailed, null, null);
    }

    void SaveCashStat(UpdateUserDataResult result)
    {
        // Player Statistics - Leaderboards
        // statistics can be used to manage leaderboards

        var requestStatistics = new StatisticUpdate
        {
            StatisticName = "total_cash_earned",
            Value = mTotalCash
        };

        List<StatisticUpdate> listRequests = new List<StatisticUpdate>();
        listRequests.Add(requestStatistics);

        var request = new UpdatePlayerStatisticsRequest
        {
            Statistics = listRequests
        };

        PlayFabClientAPI.UpdatePlayerStatistics(request, StatsUpdated, SaveDataFailed, null, null);
    }

    void StatsUpdated(UpdatePlayerStatisticsResult result)
    {

    }

    /// <summary>
    /// Save failures are only logged. The raised mTotalCash stays in memory and is sent with the
    /// next update.
    /// </summary>
    void SaveDataFailed(PlayFabError error)
    {
        Utils.Log("Error while saving statistics "+error.ErrorMessage);
    }

    void OnPlayFabError(PlayFab.PlayFabError error)
    {
        Utils.Log("Playfab Error: "+error.ErrorMessage);
        // Errors during login or data load end loading through mLF, so the game goes on without
        // online data.
        mLF.Invoke();
    }

    void OnPlayFabError2(PlayFab.PlayFabError error)
    {
        Utils.Log("Playfab Error: " + error.ErrorMessage);
    }
}
