// Stand-in for the Steam client behind the Steamworks namespace, a host these machines lack.
// It keeps the client's state in memory for the life of the process and queues callbacks, which
// are delivered only inside SteamAPI.RunCallbacks, as Steam does. SteamClientStandIn is where
// tests act as the Steam client would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Steamworks;

public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

public enum EResult { k_EResultOK = 1, k_EResultNotLoggedOn = 21 }

public struct CSteamID
{
    public ulong m_SteamID;
    public CSteamID(ulong ulSteamID) { m_SteamID = ulSteamID; }
}

public struct AppId_t
{
    public uint m_AppId;
    public AppId_t(uint value) { m_AppId = value; }
}

public struct HAuthTicket { public uint m_HAuthTicket; }
public struct LobbyInvite_t { public ulong m_ulSteamIDUser; }
public struct DlcInstalled_t { public AppId_t m_nAppID; }
public struct UserStatsStored_t { }
public struct UserStatsReceived_t { }
public struct UserAchievementStored_t { public bool m_bGroupAchievement; }

public struct GetTicketForWebApiResponse_t
{
    public HAuthTicket m_hAuthTicket;
    public EResult m_eResult;
    public int m_cubTicket;
    public byte[] m_rgubTicket;
}

public static class SteamClientStandIn
{
    internal static readonly List<Action<object>> s_callbacks = new List<Action<object>>();
    internal static readonly Queue<object> s_queue = new Queue<object>();
    internal static bool s_running;
    internal static AppId_t s_appId;
    internal static readonly HashSet<uint> s_installedDlc = new HashSet<uint>();
    internal static readonly HashSet<uint> s_liveTickets = new HashSet<uint>();
    internal static readonly Dictionary<string, int> s_maxProgress = new Dictionary<string, int>();

    /// <summary>The signed-in user's Steam id.</summary>
    internal const ulong UserSteamID = 76561197960265729;
    /// <summary>Whether the client is connected to Steam's servers.</summary>
    public static bool LoggedOn = true;
    /// <summary>Web API tickets handed out and not cancelled.</summary>
    public static IReadOnlyCollection<uint> LiveTickets => s_liveTickets;

    /// <summary>Queues a callback for the next SteamAPI.RunCallbacks.</summary>
    public static void Post<T>(T data) where T : struct => s_queue.Enqueue(data);

    /// <summary>Installs a DLC for the user, as a purchase would, and posts DlcInstalled_t.</summary>
    public static void InstallDlc(uint appId)
    {
        s_installedDlc.Add(appId);
        Post(new DlcInstalled_t { m_nAppID = new AppId_t(appId) });
    }

    /// <summary>Defines an achievement's maximum progress, as the game's Steam settings do.</summary>
    public static void SetAchievementMaxProgress(string name, int maxProgress) => s_maxProgress[name] = maxProgress;
}

public static class SteamAPI
{
    /// <summary>Outside Steam, the client starts only when steam_appid.txt in the working folder holds the app id.</summary>
    public static bool Init()
    {
        if (!File.Exists("steam_appid.txt") || !uint.TryParse(File.ReadAllText("steam_appid.txt").Trim(), out var appId))
        {
            return false;
        }
        SteamClientStandIn.s_appId = new AppId_t(appId);
        SteamClientStandIn.s_running = true;
        return true;
    }

    /// <summary>Stops the client: queued callbacks and registrations are dropped.</summary>
    public static void Shutdown()
    {
        SteamClientStandIn.s_running = false;
        SteamClientStandIn.s_callbacks.Clear();
        SteamClientStandIn.s_queue.Clear();
    }

    /// <summary>Delivers the callbacks queued before this call; those posted meanwhile wait for the next.</summary>
    public static void RunCallbacks()
    {
        for (var pending = SteamClientStandIn.s_queue.Count; pending > 0 && SteamClientStandIn.s_running; pending--)
        {
            var data = SteamClientStandIn.s_queue.Dequeue();
            foreach (var dispatch in SteamClientStandIn.s_callbacks.ToArray())
            {
                dispatch(data);
            }
        }
    }
}

public static class SteamClient
{
    /// <summary>This client raises no warnings, so the hook is never called.</summary>
    public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t function) { }
}

public static class SteamUtils
{
    public static AppId_t GetAppID() => SteamClientStandIn.s_appId;
}

public static class SteamApps
{
    public static bool BIsDlcInstalled(AppId_t appID) => SteamClientStandIn.s_installedDlc.Contains(appID.m_AppId);
}

public static class SteamUser
{
    static uint s_lastTicket;

    public static bool BLoggedOn() => SteamClientStandIn.LoggedOn;
    public static CSteamID GetSteamID() => new CSteamID(SteamClientStandIn.UserSteamID);
    public static void CancelAuthTicket(HAuthTicket hAuthTicket) => SteamClientStandIn.s_liveTickets.Remove(hAuthTicket.m_HAuthTicket);

    /// <summary>
    /// A new ticket, whose bytes (signed for this user, game, identity and handle) arrive as
    /// GetTicketForWebApiResponse_t. Without a connection the request fails.
    /// </summary>
    public static HAuthTicket GetAuthTicketForWebApi(string pchIdentity)
    {
        var handle = new HAuthTicket { m_HAuthTicket = ++s_lastTicket };
        SteamClientStandIn.s_liveTickets.Add(handle.m_HAuthTicket);
        var response = new GetTicketForWebApiResponse_t { m_hAuthTicket = handle, m_eResult = EResult.k_EResultNotLoggedOn, m_rgubTicket = new byte[0] };
        if (BLoggedOn())
        {
            response.m_eResult = EResult.k_EResultOK;
            response.m_rgubTicket = SHA256.HashData(Encoding.UTF8.GetBytes($"{SteamClientStandIn.UserSteamID}/{SteamClientStandIn.s_appId.m_AppId}/{pchIdentity}/{handle.m_HAuthTicket}"));
        }
        response.m_cubTicket = response.m_rgubTicket.Length;
        SteamClientStandIn.Post(response);
        return handle;
    }
}

/// <summary>The user's achievements and int stats, as Steam holds them for this process.</summary>
public static class SteamUserStats
{
    static readonly Dictionary<string, bool> s_achievements = new Dictionary<string, bool>();
    static readonly Dictionary<string, int> s_stats = new Dictionary<string, int>();

    public static bool RequestCurrentStats() => Post(new UserStatsReceived_t());
    public static bool StoreStats() => SteamClientStandIn.LoggedOn && Post(new UserStatsStored_t());
    public static bool GetAchievement(string pchName, out bool pbAchieved) => s_achievements.TryGetValue(pchName, out pbAchieved);
    public static bool SetAchievement(string pchName) => s_achievements[pchName] = true;
    public static bool GetStat(string pchName, out int pData) => s_stats.TryGetValue(pchName, out pData);

    public static bool ClearAchievement(string pchName)
    {
        s_achievements[pchName] = false;
        return true;
    }

    public static bool SetStat(string pchName, int nData)
    {
        s_stats[pchName] = nData;
        return true;
    }

    public static bool ResetAllStats(bool bAchievementsToo)
    {
        s_stats.Clear();
        if (bAchievementsToo)
        {
            s_achievements.Clear();
        }
        return true;
    }

    /// <summary>Only achievements whose progress Steam defines have limits.</summary>
    public static bool GetAchievementProgressLimits(string pchName, out int pnMinProgress, out int pnMaxProgress)
    {
        pnMinProgress = 0;
        return SteamClientStandIn.s_maxProgress.TryGetValue(pchName, out pnMaxProgress);
    }

    static bool Post<T>(T data) where T : struct
    {
        SteamClientStandIn.Post(data);
        return true;
    }
}

public sealed class Callback<T> where T : struct
{
    public delegate void DispatchDelegate(T param);

    /// <summary>Registers func for every callback of type T until SteamAPI.Shutdown.</summary>
    public static Callback<T> Create(DispatchDelegate func)
    {
        SteamClientStandIn.s_callbacks.Add(data =>
        {
            if (data is T param)
            {
                func(param);
            }
        });
        return new Callback<T>();
    }
}
