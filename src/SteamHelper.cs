/*
 * Holds the Steam app id set in the inspector and exposes it read-only.
 */
using Steamworks;
using UnityEngine;

public class SteamHelper : MonoBehaviour
{
    [SerializeField]
    private string steamAppId;

    public string SteamAppId => steamAppId;
}
