// Stand-in for the Steam client and Steamworks.NET (SteamManager, SteamUser, SteamUserStats,
// SteamFriends, callbacks). Nothing talks to Steam: the client "runs" unless GAME_STEAM=off (or
// SteamManager.clientRunning is cleared), a session ticket is made up on this machine for the user
// signed in and its response is queued to the registered handlers for a later frame, achievements
// are kept in memory and a line is printed when one is first set, as the client's notification,
// and the persona name comes from GAME_STEAM_NAME, the Steam ID from the persona name. Written for
// this project.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    public static bool clientRunning = Environment.GetEnvironmentVariable("GAME_STEAM") != "off";
    public static bool Initialized { get { return clientRunning; } }

    static SteamManager()
    {
        EngineLoop.frameHooks.Add(Steamworks.SteamAPI.RunCallbacks);
        EngineLoop.resetHooks.Add(Steamworks.SteamAPI.Reset);
    }
}

namespace Steamworks
{
    public enum EResult { k_EResultOK = 1, k_EResultFail = 2, k_EResultNoConnection = 3 }

    public struct HAuthTicket
    {
        public uint m_HAuthTicket;
        public HAuthTicket(uint value) { m_HAuthTicket = value; }
    }

    public struct GetAuthSessionTicketResponse_t
    {
        public HAuthTicket m_hAuthTicket;
        public EResult m_eResult;
    }

    public static class SteamAPI
    {
        internal static readonly List<Action> pending = new List<Action>();
        internal static readonly Dictionary<Type, List<Delegate>> handlers = new Dictionary<Type, List<Delegate>>();

        /// <summary>Delivers the queued callbacks; SteamManager runs it once a frame.</summary>
        public static void RunCallbacks()
        {
            Action[] now = pending.ToArray();
            pending.Clear();
            foreach (Action a in now) a();
        }

        internal static void Dispatch<T>(T value)
        {
            List<Delegate> list;
            if (!handlers.TryGetValue(typeof(T), out list)) return;
            foreach (Delegate d in list.ToArray()) ((Callback<T>.DispatchDelegate)d)(value);
        }

        internal static void Reset()
        {
            SteamUser.held.Clear();
            pending.Clear();
            handlers.Clear();
            SteamUserStats.achievements.Clear();
            SteamUser.ticketResult = EResult.k_EResultOK;
            SteamUser.ticketAnswers = true;
            SteamManager.clientRunning = Environment.GetEnvironmentVariable("GAME_STEAM") != "off";
        }
    }

    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        public static Callback<T> Create(DispatchDelegate func)
        {
            List<Delegate> list;
            if (!SteamAPI.handlers.TryGetValue(typeof(T), out list)) SteamAPI.handlers[typeof(T)] = list = new List<Delegate>();
            list.Add(func);
            return new Callback<T>();
        }
    }

    public static class SteamUser
    {
        static uint sNextTicket = 1;
        /// <summary>What the next ticket response says; a test may set another result.</summary>
        public static EResult ticketResult = EResult.k_EResultOK;
        /// <summary>Whether a ticket response comes on the next frame; a test may clear it, and
        /// the responses are then held until it calls AnswerHeldTickets.</summary>
        public static bool ticketAnswers = true;
        internal static readonly List<Action> held = new List<Action>();

        public static void AnswerHeldTickets()
        {
            SteamAPI.pending.AddRange(held);
            held.Clear();
        }
        /// <summary>Each ticket made, with the Steam ID of the user it was made for.</summary>
        public static readonly Dictionary<string, ulong> issuedTickets = new Dictionary<string, ulong>();

        /// <summary>The signed-in user's Steam ID: one for each persona name.</summary>
        static ulong SteamId()
        {
            ulong hash = 14695981039346656037UL;
            foreach (char c in SteamFriends.GetPersonaName()) { hash ^= c; hash *= 1099511628211UL; }
            return hash;
        }

        public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket)
        {
            HAuthTicket handle = new HAuthTicket(sNextTicket++);
            byte[] ticket = Guid.NewGuid().ToByteArray();
            pcbTicket = (uint)Math.Min(ticket.Length, cbMaxTicket);
            Array.Copy(ticket, pTicket, pcbTicket);
            issuedTickets[BitConverter.ToString(ticket, 0, (int)pcbTicket).Replace("-", string.Empty)] = SteamId();
            GetAuthSessionTicketResponse_t response = new GetAuthSessionTicketResponse_t { m_hAuthTicket = handle, m_eResult = ticketResult };
            (ticketAnswers ? SteamAPI.pending : held).Add(() => SteamAPI.Dispatch(response));
            return handle;
        }
    }

    public static class SteamUserStats
    {
        public static readonly HashSet<string> achievements = new HashSet<string>();
        public static int storeCount;
        public static bool SetAchievement(string name)
        {
            if (achievements.Add(name)) Debug.Log("Steam: achievement unlocked: " + name);
            return true;
        }
        public static bool StoreStats() { storeCount++; return true; }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            string name = Environment.GetEnvironmentVariable("GAME_STEAM_NAME");
            return string.IsNullOrEmpty(name) ? "Player" : name;
        }
    }
}
