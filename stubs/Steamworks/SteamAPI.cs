// Stand-in for Steamworks.NET's SteamAPI: the service starts offline, with one local user signed in.
namespace Steamworks
{
    public static class SteamAPI
    {
        public static bool Init()
        {
            return true;
        }
    }
}
