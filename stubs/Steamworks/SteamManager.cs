// Stand-in for Steamworks.NET's SteamManager script (global namespace): its Awake asks SteamAPI.Init(), which always
// refuses, so SteamManager.Initialized is always false.
using Steamworks;
using UnityEngine;

public partial class SteamManager : MonoBehaviour
{
    static SteamManager s_instance;
    bool m_bInitialized;

    public static bool Initialized { get { return s_instance != null && s_instance.m_bInitialized; } }

    void Awake()
    {
        if (s_instance != null) { Destroy(gameObject); return; }
        s_instance = this;
        DontDestroyOnLoad(gameObject);
        m_bInitialized = SteamAPI.Init();
        if (!m_bInitialized) Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed. Steam is not running or the game is not licensed.");
    }

    void OnDestroy()
    {
        if (s_instance != this) return;
        s_instance = null;
    }
}
