// Stand-in for Steamworks.NET's SteamUserStats (no server; storing always succeeds).
namespace Steamworks
{
    public static class SteamUserStats
    {
        public static bool StoreStats()
        {
            return true;
        }
    }
}
