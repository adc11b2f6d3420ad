// Stand-in for PlayFab's Unity client and its backend, kept in memory for the player on this
// machine: login with a Steam ticket issued by the Steam stand-in, user data, display name, player
// statistics and leaderboards. Answers come through the same result and error callbacks as the
// real client, at once. GAME_PLAYFAB=off (or PlayFabClientAPI.serviceAvailable) makes every call
// answer with an error. Written for this project.
using System;
using System.Collections.Generic;
using System.Linq;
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
        static bool sLoggedIn;
        static string sDisplayName;
        static readonly Dictionary<string, string> sUserData = new Dictionary<string, string>();
        static readonly Dictionary<string, int> sStatistics = new Dictionary<string, int>();

        static PlayFabClientAPI()
        {
            UnityEngine.EngineLoop.resetHooks.Add(() =>
            {
                sLoggedIn = false;
                sDisplayName = null;
                sUserData.Clear();
                sStatistics.Clear();
                serviceAvailable = Environment.GetEnvironmentVariable("GAME_PLAYFAB") != "off";
            });
        }

        public static bool IsClientLoggedIn() { return sLoggedIn; }

        static bool Refused(Action<PlayFabError> error, bool needsLogin)
        {
            string message = null;
            if (!serviceAvailable) message = "Service unavailable";
            else if (needsLogin && !sLoggedIn) message = "Must be logged in to call this method";
            if (message == null) return false;
            if (error != null) error(new PlayFabError { HttpCode = needsLogin ? 401 : 503, Error = "NotAuthenticated", ErrorMessage = message });
            return true;
        }

        public static void LoginWithSteam(LoginWithSteamRequest request, Action<LoginResult> result, Action<PlayFabError> error,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (Refused(error, false)) return;
            if (string.IsNullOrEmpty(request.TitleId) || !Steamworks.SteamUser.issuedTickets.Contains(request.SteamTicket))
            {
                error(new PlayFabError { HttpCode = 400, Error = "InvalidSteamTicket", ErrorMessage = "Steam API AuthenticateUserTicket error response" });
                return;
            }
            bool newlyCreated = sDisplayName == null && sUserData.Count == 0;
            sLoggedIn = true;
            result(new LoginResult { PlayFabId = "local-player", NewlyCreated = newlyCreated });
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> result, Action<PlayFabError> error,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (Refused(error, true)) return;
            Dictionary<string, UserDataRecord> data = new Dictionary<string, UserDataRecord>();
            foreach (KeyValuePair<string, string> p in sUserData) data[p.Key] = new UserDataRecord { Value = p.Value };
            result(new GetUserDataResult { Data = data });
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> result, Action<PlayFabError> error,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (Refused(error, true)) return;
            foreach (KeyValuePair<string, string> p in request.Data) sUserData[p.Key] = p.Value;
            result(new UpdateUserDataResult());
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> result,
            Action<PlayFabError> error, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (Refused(error, true)) return;
            sDisplayName = request.DisplayName;
            result(new UpdateUserTitleDisplayNameResult { DisplayName = sDisplayName });
        }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> result,
            Action<PlayFabError> error, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (Refused(error, true)) return;
            foreach (StatisticUpdate s in request.Statistics) sStatistics[s.StatisticName] = s.Value;
            result(new UpdatePlayerStatisticsResult());
        }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> result, Action<PlayFabError> error,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (Refused(error, true)) return;
            List<PlayerLeaderboardEntry> entries = new List<PlayerLeaderboardEntry>();
            int value;
            if (sStatistics.TryGetValue(request.StatisticName, out value))
                entries.Add(new PlayerLeaderboardEntry { PlayFabId = "local-player", DisplayName = sDisplayName, StatValue = value });
            entries = entries.OrderByDescending(e => e.StatValue).ToList();
            for (int i = 0; i < entries.Count; i++) entries[i].Position = i;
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
