// Stand-in for Steamworks.NET's SteamAPI: there is no Steam client, so it never initializes.
namespace Steamworks
{
    public static class SteamAPI
    {
        public static bool Init()
        {
            return false;
        }
    }
}
