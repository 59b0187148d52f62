// Stand-in for Steamworks.NET's SteamUser: the one local user is signed in.
namespace Steamworks
{
    public static class SteamUser
    {
        public static CSteamID GetSteamID()
        {
            return new CSteamID(1);
        }
    }
}
