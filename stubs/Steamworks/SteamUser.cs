// Stand-in for Steamworks.NET's SteamUser (the signed-in user, from a setting).
using System;

namespace Steamworks
{
    /// <summary>
    /// The user ID comes from the STEAM_USER_ID variable or a fixed fallback, not from the running
    /// Steam client as in Steamworks.NET.
    /// </summary>
    public static class SteamUser
    {
        public static ulong SignedInUser = ReadSignedInUser();

        public static CSteamID GetSteamID()
        {
            return new CSteamID(SignedInUser);
        }

        private static ulong ReadSignedInUser()
        {
            ulong id;
            return ulong.TryParse(Environment.GetEnvironmentVariable("STEAM_USER_ID"), out id) ? id : 76561198000000001UL;
        }
    }
}
