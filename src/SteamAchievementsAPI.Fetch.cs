using Steamworks;
using System.Threading.Tasks;

namespace PlatformAbstractionLayer.Steam
{
    public partial class SteamAchievementsAPI
    {
        /// <summary>
        /// The true unlock state of an achievement: the user's stats are requested from Steam
        /// again, and the achievement is read once they have arrived.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        async Task<bool> FetchAchievementUnlockStatus(string id)
        {
            if (!_fetchingStats)
            {
                _fetchingStats = SteamUserStats.RequestCurrentStats();
            }

            // OnUserStatsReceived clears the flag; callbacks arrive through SteamManager's Update,
            // so this waits a frame at a time.
            while (_fetchingStats)
            {
                await Task.Yield();
            }

            SteamUserStats.GetAchievement(id, out bool achieved);
            return achieved;
        }
    }
}
