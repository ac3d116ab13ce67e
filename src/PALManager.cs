using PlatformAbstractionLayer;
using UnityEngine;

/// <summary>
/// Base of the platform managers. It holds the platform's APIs for the game to use, and passes the
/// engine's frames and teardown on to them.
/// </summary>
public abstract class PALManager : MonoBehaviour
{
    public IAchievementsAPI Achievements { get; protected set; }
    public IAuthenticationAPI Authentication { get; protected set; }
    public IDLCAPI DLC { get; protected set; }
    public IGameSaveAPI GameSave { get; protected set; }

    protected virtual void Update()
    {
        Achievements.Update();
        Authentication.Update();
        DLC.Update();
    }

    protected virtual void OnDestroy()
    {
        DLC.OnDestroy();
        GameSave.OnDestroy();
    }
}
