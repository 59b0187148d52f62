// Stand-in for Steamworks.NET's SteamApps: the local user owns no app, so none is installed and there is no beta branch.
namespace Steamworks
{
    public static class SteamApps
    {
        public static bool BIsAppInstalled(AppId_t appID)
        {
            return false;
        }

        public static uint GetAppInstallDir(AppId_t appID, out string pchFolder, uint cchFolderBufferSize)
        {
            pchFolder = string.Empty;
            return 0;
        }

        public static bool GetCurrentBetaName(out string pchName, int cchNameBufferSize)
        {
            pchName = string.Empty;
            return false;
        }
    }
}
