// Stand-in for Steamworks.NET's SteamUser: no one is signed in, so the id is the empty one.
namespace Steamworks
{
    public static class SteamUser
    {
        public static CSteamID GetSteamID()
        {
            return new CSteamID(0);
        }
    }
}
