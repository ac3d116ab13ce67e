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
            return s_instance;
        }
	}

    /// <summary>
    /// Returns true if the Steam API is initialized
    /// </summary>
    public static bool Initialized
	{
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		get { return Instance != null && Instance.m_bInitialized; }
	}

    /// <summary>
    /// Provides various hooks for game transition events on Steam
    /// </summary>
    public SteamGameTransitionHandler GameTransitions
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        get
        {
            return _gameTransitions;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        set
        {
            _gameTransitions = value;
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [MonoPInvokeCallback(typeof(SteamAPIWarningMessageHook_t))]
    protected static void SteamAPIDebugTextHook(int nSeverity, StringBuilder pchDebugText)
	{
        Debug.LogWarning(pchDebugText);
    }

    protected SteamAPIWarningMessageHook_t m_SteamAPIWarningMessageHook;

#if !(UNITY_IOS || UNITY_ANDROID || UNITY_WEBGL) && !UNITY_FACEPUNCH
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    private static void InitOnPlayMode()
    {
        // Entering play mode without a domain reload keeps statics, so the session starts anew here.
        s_EverInitialized = false;
        s_instance = null;
    }
#endif

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected virtual void Awake()
	{
        // Only one manager may exist; another one removes itself.
        if (s_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        s_instance = this;

        if (s_EverInitialized)
        {
            // Steam is started once a session.
            throw new System.Exception("Tried to Initialize the SteamAPI twice in one session!");
        }

        // The manager lives for the whole session, across scene loads.
        DontDestroyOnLoad(gameObject);

        m_bInitialized = SteamAPI.Init();
        if (!m_bInitialized)
        {
            Debug.LogError("[Steamworks] SteamAPI.Init() failed: Steam is not running, or steam_appid.txt is missing from the working folder.");
            return;
        }
        s_EverInitialized = true;

        Achievements = new SteamAchievementsAPI();
        Authentication = new SteamAuthenticationAPI();
        DLC = new SteamDLCAPI();
        GameSave = new SteamGameSaveAPI();
        _gameTransitions = new SteamGameTransitionHandler();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void Start()
    {
        if (!m_bInitialized)
        {
            return;
        }

        Achievements.Initialize();
        DLC.Initialize();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected virtual void OnEnable()
	{
        if (!m_bInitialized)
        {
            return;
        }

        // Steam's warnings go to the log.
        if (m_SteamAPIWarningMessageHook == null)
        {
            m_SteamAPIWarningMessageHook = new SteamAPIWarningMessageHook_t(SteamAPIDebugTextHook);
            SteamClient.SetWarningMessageHook(m_SteamAPIWarningMessageHook);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void OnDestroy()
	{
        // Only the live manager shuts Steam down.
        if (s_instance != this)
        {
            return;
        }
        s_instance = null;

        if (!m_bInitialized)
        {
            return;
        }

        base.OnDestroy();
        SteamAPI.Shutdown();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void Update()
	{
        // The blank stays for its first frames, then goes.
        if (_blankCanvas != null && --_blankFrames <= 0)
        {
            Destroy(_blankCanvas.gameObject);
            _blankCanvas = null;
        }

        if (!m_bInitialized)
        {
            return;
        }

        // Steam's callbacks are delivered here, once a frame.
        SteamAPI.RunCallbacks();
        base.Update();
    }

    bool _screenBlanked;
    int _blankFrames = 5;
    Canvas _blankCanvas;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void CreateScreenBlank()
    {
        // A black image on a canvas drawn over everything else covers the whole screen.
        var blank = new GameObject("ScreenBlank");
        DontDestroyOnLoad(blank);
        _blankCanvas = blank.AddComponent<Canvas>();
        _blankCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        _blankCanvas.sortingOrder = short.MaxValue;
        blank.AddComponent<Image>().color = Color.black;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnApplicationFocus(bool focus)
    {
        // Only the first time the window gets focus.
        if (focus && !_screenBlanked)
        {
            _screenBlanked = true;
            CreateScreenBlank();
        }
    }
}


namespace PlatformAbstractionLayer.Steam {
	public static class PALSteamUtils
	{
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static UserID ToUserID(this CSteamID steamID)
        {
            return CreateUserID(steamID.m_SteamID);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static CSteamID ToSteamID(this UserID userID)
        {
            return new CSteamID(userID.RawID);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static UserID CreateUserID(ulong rawSteamID)
        {
            return new UserID(rawSteamID);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static UserID GetPALUserID(this LobbyInvite_t param)
        {
            return CreateUserID(param.m_ulSteamIDUser);
        }
    }
}
