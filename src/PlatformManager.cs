using UnityEngine;
using UnityEngine.UI;
using Steamworks;
using System.Text;
using AOT;
using PlatformAbstractionLayer.Steam;

/// <summary>
/// This is a Steam specific platform manage meant as a direct replacement for SteamManager
/// SteamManger had several unncessary hooks into Unity, this class is a direct replacement and
/// implements an interface so other classes can use it
/// </summary>
[DisallowMultipleComponent]
public class SteamManager : PALManager
{
	protected static bool s_EverInitialized = false;
	protected static SteamManager s_instance;
	protected bool m_bInitialized = false;
    private SteamGameTransitionHandler _gameTransitions;

    protected static SteamManager Instance
	{
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		get
        {
            return null;
        }
	}

    /// <summary>
    /// Returns true if the Steam API is initialized
    /// </summary>
    public static bool Initialized
	{
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		get { return false; }
	}

    /// <summary>
    /// Provides various hooks for game transition events on Steam
    /// </summary>
    public SteamGameTransitionHandler GameTransitions
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        get
        {
            return null;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        set
        {
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [MonoPInvokeCallback(typeof(SteamAPIWarningMessageHook_t))]
    protected static void SteamAPIDebugTextHook(int nSeverity, StringBuilder pchDebugText)
	{
    }

    protected SteamAPIWarningMessageHook_t m_SteamAPIWarningMessageHook;

#if !(UNITY_IOS || UNITY_ANDROID || UNITY_WEBGL) && !UNITY_FACEPUNCH
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    private static void InitOnPlayMode()
    {
    }
#endif

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected virtual void Awake()
	{
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void Start()
    {
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected virtual void OnEnable()
	{
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void OnDestroy()
	{
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void Update()
	{
    }

    bool _screenBlanked;
    int _blankFrames = 5;
    Canvas _blankCanvas;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void CreateScreenBlank()
    {
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnApplicationFocus(bool focus)
    {
    }
}


namespace PlatformAbstractionLayer.Steam {
	public static class PALSteamUtils
	{
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static UserID ToUserID(this CSteamID steamID)
        {
            return default(UserID);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static CSteamID ToSteamID(this UserID userID)
        {
            return default(CSteamID);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static UserID CreateUserID(ulong rawSteamID)
        {
            return default(UserID);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static UserID GetPALUserID(this LobbyInvite_t param)
        {
            return default(UserID);
        }
    }
}
