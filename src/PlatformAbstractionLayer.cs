using System;
using System.Collections;
using System.Threading.Tasks;

namespace PlatformAbstractionLayer;

/// <summary>
/// A user of the platform, by the platform's raw id. NullUserID stands for no user.
/// </summary>
public readonly record struct UserID(ulong RawID)
{
    public static readonly UserID NullUserID = default(UserID);
}

/// <summary>
/// What a save operation reports: whether it succeeded, what it read, or why it failed.
/// </summary>
public class GameSaveResult
{
    public bool Success;
    public byte[] Bytes;
    public string Text;
    public Exception Error;
}

/// <param name="id">The installed DLC's id</param>
public delegate void DLCInstalled(string id);

public interface IAchievementsAPI
{
    void Initialize();
    Task<bool> IsAchievementComplete(string id);
    Task MarkAchievementComplete(string id);
    Task ValidateIsComplete(string id);
    void ClearAchievement(string id);
    void ResetAchievements();
    Task<int> GetStatProgress(string statID);
    Task SetStatProgress(string statID, int progress, int target);
    void ValidateStatProgress(string statID, int progress);
    Task<int> GetAchievementProgressLimits(string id, int target);
    void StoreStats();
    bool StatHasMismatch(string id);
    void RemoveMismatchStat(string id);
    void Update();
}

public interface IAuthenticationAPI
{
    Task<UserID> AuthenticateToPlatform();
    Task<bool> AllowOnlineServices();
    bool IsAuthenticated();
    void CancelAuthentication();
    Task<string> GetAuthTicket();
    Task<string> GetAuthTicket(string domain);
    Task<string> GetAuthToken();
    Task<UserID> WaitForAuthenticateToPlatform();
    Task<int> GetEnvironment();
    void Update();
    string GetClientId();
}

public interface IDLCAPI
{
    event DLCInstalled OnDLCInstalled;
    bool HasDLC(string id);
    void Initialize();
    void OnDestroy();
    void Update();
}

public interface IGameSaveAPI
{
    void OnDestroy();
    IEnumerator ReadBytes(string filename, Action<GameSaveResult> resultCallback);
    IEnumerator ReadText(string filename, Action<GameSaveResult> resultCallback);
    IEnumerator WriteBytes(string filename, byte[] bytes, Action<GameSaveResult> resultCallback);
    IEnumerator WriteText(string filename, string text, Action<GameSaveResult> resultCallback);
    IEnumerator Exists(string filename, Action<bool> resultCallback);
    void Shutdown();
}
