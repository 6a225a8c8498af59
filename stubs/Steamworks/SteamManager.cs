// Stand-in for Steamworks.NET's SteamManager helper (global namespace): the MonoBehaviour that
// starts the stand-in's Steam API, keeps itself across scene loads and runs the Steam callbacks
// each frame. Reading Initialized makes it when there is none yet, as the usual helper does. Unlike
// the native API, the stand-in's can start again after a shutdown, so a new manager after the
// engine is reset initializes again.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    private static SteamManager s_instance;

    private bool m_bInitialized;

    protected static SteamManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                return new GameObject("SteamManager").AddComponent<SteamManager>();
            }
            return s_instance;
        }
    }

    /// <summary>True once the manager has started the Steam API and its settings are loaded.</summary>
    public static bool Initialized
    {
        get { return Instance.m_bInitialized; }
    }

    protected virtual void Awake()
    {
        if (s_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        s_instance = this;

        DontDestroyOnLoad(gameObject);

        m_bInitialized = SteamAPI.Init();
        if (!m_bInitialized)
        {
            Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed.");
        }
    }

    protected virtual void OnEnable()
    {
        if (s_instance == null)
        {
            s_instance = this;
        }
    }

    protected virtual void OnDestroy()
    {
        if (s_instance != this)
        {
            return;
        }
        s_instance = null;
        if (!m_bInitialized)
        {
            return;
        }
        SteamAPI.Shutdown();
    }

    protected virtual void Update()
    {
        if (!m_bInitialized)
        {
            return;
        }
        SteamAPI.RunCallbacks();
    }
}
