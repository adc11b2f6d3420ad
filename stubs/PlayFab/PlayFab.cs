// Stand-in for PlayFab's Unity client and its backend: login with a Steam ticket issued by the Steam
// stand-in, one account per Steam user with its user data, display name and player statistics, kept
// in a file in the game's data folder (beside the saved PlayerPrefs), and leaderboards over every
// account. Answers come through the same result and error callbacks as the real client, at once.
// GAME_PLAYFAB=off (or PlayFabClientAPI.serviceAvailable) makes every call answer with an error.
// Written for this project.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId;
    }

    public class PlayFabError
    {
        public int HttpCode;
        public string Error;
        public string ErrorMessage;
    }

    public static class PlayFabClientAPI
    {
        public static bool serviceAvailable = Environment.GetEnvironmentVariable("GAME_PLAYFAB") != "off";
        /// <summary>The Steam ID of the logged-in account; null while logged out.</summary>
        static string sSteamId;

        class Account
        {
            public string PlayFabId;
            public string DisplayName;
            public Dictionary<string, string> UserData = new Dictionary<string, string>();
            public Dictionary<string, int> Statistics = new Dictionary<string, int>();
        }

        static readonly JsonSerializerOptions sJson = new JsonSerializerOptions { IncludeFields = true };
        static string FilePath { get { return Path.Combine(UnityEngine.Application.persistentDataPath, "playfab-accounts.json"); } }

        /// <summary>The backend's accounts by Steam ID.</summary>
        static Dictionary<string, Account> LoadAccounts()
        {
            if (!File.Exists(FilePath)) return new Dictionary<string, Account>();
            return JsonSerializer.Deserialize<Dictionary<string, Account>>(File.ReadAllText(FilePath), sJson);
        }

        /// <summary>Changes the logged-in account, made on its first login, and saves it.</summary>
        static void ChangeAccount(Action<Account> change)
        {
            Dictionary<string, Account> accounts = LoadAccounts();
            Account account;
            if (!accounts.TryGetValue(sSteamId, out account)) accounts[sSteamId] = account = new Account();
            change(account);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(accounts, sJson));
        }

        static PlayFabClientAPI()
        {
            UnityEngine.EngineLoop.resetHooks.Add(() =>
            {
                sSteamId = null;
                serviceAvailable = Environment.GetEnvironmentVariable("GAME_PLAYFAB") != "off";
            });
        }

        public static bool IsClientLoggedIn() { return sSteamId != null; }

        static bool Refused(Action<PlayFabError> error, bool needsLogin)
        {
            string message = null;
            if (!serviceAvailable) message = "Service unavailable";
            else if (needsLogin && sSteamId == null) message = "Must be logged in to call this method";
            if (message == null) return false;
            if (error != null) error(new PlayFabError { HttpCode = needsLogin ? 401 : 503, Error = "NotAuthenticated", ErrorMessage = message });
            return true;
        }

        public static void LoginWithSteam(LoginWithSteamRequest request, Action<LoginResult> result, Action<PlayFabError> error,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (Refused(error, false)) return;
            // The Steam user a ticket was issued to, as the backend learns it from Steam.
            ulong steamId;
            if (string.IsNullOrEmpty(request.TitleId) || !Steamworks.SteamUser.issuedTickets.TryGetValue(request.SteamTicket, out steamId))
            {
                error(new PlayFabError { HttpCode = 400, Error = "InvalidSteamTicket", ErrorMessage = "Steam API AuthenticateUserTicket error response" });
                return;
            }
            sSteamId = steamId.ToString();
            // CreateAccount is never read, so any valid ticket makes an account here; PlayFab,
            // when CreateAccount is not true, answers an unknown user with an AccountNotFound
            // error.
            bool newlyCreated = !LoadAccounts().ContainsKey(sSteamId);
            ChangeAccount(a => a.PlayFabId = steamId.ToString("X"));
            result(new LoginResult { PlayFabId = steamId.ToString("X"), NewlyCreated = newlyCreated });
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> result, Action<PlayFabError> error,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (Refused(error, true)) return;
            Dictionary<string, UserDataRecord> data = new Dictionary<string, UserDataRecord>();
            // Keys is ignored and every stored entry is returned, whereas PlayFab returns only the
            // listed keys when Keys is given.
            foreach (KeyValuePair<string, string> p in LoadAccounts()[sSteamId].UserData) data[p.Key] = new UserDataRecord { Value = p.Value };
            result(new GetUserDataResult { Data = data });
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> result, Action<PlayFabError> error,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (Refused(error, true)) return;
            ChangeAccount(a => { foreach (KeyValuePair<string, string> p in request.Data) a.UserData[p.Key] = p.Value; });
            result(new UpdateUserDataResult());
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> result,
            Action<PlayFabError> error, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (Refused(error, true)) return;
            ChangeAccount(a => a.DisplayName = request.DisplayName);
            result(new UpdateUserTitleDisplayNameResult { DisplayName = request.DisplayName });
        }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> result,
            Action<PlayFabError> error, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (Refused(error, true)) return;
            ChangeAccount(a => { foreach (StatisticUpdate s in request.Statistics) a.Statistics[s.StatisticName] = s.Value; });
            result(new UpdatePlayerStatisticsResult());
        }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> result, Action<PlayFabError> error,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (Refused(error, true)) return;
            List<PlayerLeaderboardEntry> entries = new List<PlayerLeaderboardEntry>();
            int value;
            foreach (Account a in LoadAccounts().Values)
                if (a.Statistics.TryGetValue(request.StatisticName, out value))
                    entries.Add(new PlayerLeaderboardEntry { PlayFabId = a.PlayFabId, DisplayName = a.DisplayName, StatValue = value });
            entries = entries.OrderByDescending(e => e.StatValue).ToList();
            for (int i = 0; i < entries.Count; i++) entries[i].Position = i;
            // A missing MaxResultsCount gives up to 100 entries here; PlayFab defaults to 10.
            int count = request.MaxResultsCount ?? 100;
            result(new GetLeaderboardResult { Leaderboard = entries.Skip(request.StartPosition).Take(count).ToList() });
        }
    }
}

namespace PlayFab.ClientModels
{
    public class LoginWithSteamRequest { public string TitleId; public string SteamTicket; public bool? CreateAccount; }
    public class LoginResult { public string PlayFabId; public bool NewlyCreated; }
    public class GetUserDataRequest { public List<string> Keys; }
    public class UserDataRecord { public string Value; }
    public class GetUserDataResult { public Dictionary<string, UserDataRecord> Data; }
    public class UpdateUserDataRequest { public Dictionary<string, string> Data; }
    public class UpdateUserDataResult { }
    public class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
    public class UpdateUserTitleDisplayNameResult { public string DisplayName; }
    public class StatisticUpdate { public string StatisticName; public int Value; }
    public class UpdatePlayerStatisticsRequest { public List<StatisticUpdate> Statistics; }
    public class UpdatePlayerStatisticsResult { }
    public class GetLeaderboardRequest { public string StatisticName; public int StartPosition; public int? MaxResultsCount; }
    public class PlayerLeaderboardEntry { public string PlayFabId; public string DisplayName; public int Position; public int StatValue; }
    public class GetLeaderboardResult { public List<PlayerLeaderboardEntry> Leaderboard; }
}
