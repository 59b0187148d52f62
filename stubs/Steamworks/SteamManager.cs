// Stand-in for Steamworks.NET's SteamManager component: starts the Steam service on Awake.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    private static SteamManager _instance;
    private bool _initialized;

    public static bool Initialized => _instance != null && _instance._initialized;

    private void Awake()
    {
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }

        // Not kept across scene loads, unlike Steamworks.NET's SteamManager, which calls
        // DontDestroyOnLoad.
        _instance = this;
        _initialized = SteamAPI.Init();
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
