// Stand-in for the Steamworks.NET wrapper of the Steam client: achievements kept in memory.
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public static class SteamUserStats
    {
        // Not Steamworks API: the achievements this user holds.
        public static readonly HashSet<string> Achieved = new HashSet<string>();

        static SteamUserStats()
        {
            Host.Resetting += Achieved.Clear;
        }

        public static bool ClearAchievement(string pchName)
        {
            Achieved.Remove(pchName);
            return true;
        }
    }
}
