/*
 * On Awake, adds a SteamManager component to this same GameObject.
 */
using Steamworks;
using UnityEngine;

public class SteamManagerInitializer : MonoBehaviour
{
    private void Awake()
    {
        gameObject.AddComponent<SteamManager>();
    }
}
