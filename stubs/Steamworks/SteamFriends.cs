// Stand-in for Steamworks.NET's SteamFriends: there is no Steam overlay, so nothing opens.
namespace Steamworks
{
    public enum EActivateGameOverlayToWebPageMode
    {
        k_EActivateGameOverlayToWebPageMode_Default,
        k_EActivateGameOverlayToWebPageMode_Modal
    }

    public static class SteamFriends
    {
        public static void ActivateGameOverlayToWebPage(string pchURL, EActivateGameOverlayToWebPageMode eMode = EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default)
        {
        }
    }
}
