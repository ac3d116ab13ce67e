using PlatformAbstractionLayer;
using Steamworks;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace PlatformAbstractionLayer.Steam
{
    public partial class SteamAchievementsAPI : IAchievementsAPI
    {
        /// <summary>
        /// Stat ids whose value did not match the expected value during validation. Callers query
        /// and clear entries through StatHasMismatch and RemoveMismatchStat.
        /// </summary>
        HashSet<string> _mismatchedStatIds;
        /// <summary>
        /// Pending stat values to check, keyed by stat id.
        /// </summary>
        Dictionary<string, int> _statsToValidate;
        /// <summary>
        /// Set while a stats request is outstanding. OnUserStatsReceived clears it, so it must be
        /// set again before each new request.
        /// </summary>
        Boolean _fetchingStats;
        /// <summary>
        /// True from a StoreStats call until OnUserStatsStored runs. While it is set, further calls
        /// only mark _extraStatStoreRequested.
        /// </summary>
        Boolean _statStoreInProgress;
        /// <summary>
        /// Merges any number of store calls made during a store into a single follow-up store.
        /// </summary>
        Boolean _extraStatStoreRequested;

        /// <summary>
        /// The callback handles must stay referenced in fields. If a handle is dropped, its Steam
        /// callback stops being delivered.
        /// </summary>
        Callback<UserStatsStored_t> _onUserStatsStoredCallback;
        Callback<UserAchievementStored_t> _onUserAchievementStoredCallback;
        Callback<UserStatsReceived_t> _onUserStatsReceivedCallback;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Initialize()
        {
            _mismatchedStatIds = new HashSet<string>();
            _statsToValidate = new Dictionary<string, int>();

            _onUserStatsStoredCallback = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
            _onUserAchievementStoredCallback = Callback<UserAchievementStored_t>.Create(OnUserAchievementStored);
            _onUserStatsReceivedCallback = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);

            _fetchingStats = SteamUserStats.RequestCurrentStats();
        }

        /// <summary>
        /// Retrieves if an achievement is unlocked
        /// 
        /// NOTE: This is cached locally, and does not require an API calls
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Task<bool> IsAchievementComplete(string id)
        {
            SteamUserStats.GetAchievement(id, out bool achieved);
            return Task.FromResult(achieved);
        }

        /// <summary>
        /// Marks an achievement as complete
        /// 
        /// NOTE: This will send an API call to Steam to update the current player's achievement
        /// data
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Task MarkAchievementComplete(string id)
        {
            SteamUserStats.SetAchievement(id);
            StoreStats();
            return Task.CompletedTask;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public async Task ValidateIsComplete(string id)
        {
            //we dont use fetchUnlocked here because we need to know true unlock status
            //fetchUnlocked uses locally stored data which is not updated if another
            //level unlocks achievement
            var unlockStatus = await FetchAchievementUnlockStatus(id);

            // ValidateIsComplete only promotes a confirmed unlock into the local state. A locked
            // result never re-locks anything.
            Debug.Log($"[{id}] Unlocked: {unlockStatus}");

            //only mark if its TRUE, false state is ignored
            if (unlockStatus == true)
            {
                // Marking sends another Steam call, so it is only made when the server already
                // reports the achievement unlocked.
                await MarkAchievementComplete(id);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ClearAchievement(string id)
        {
            // ClearAchievement changes only the client-side state. The StoreStats call that
            // follows is what sends the change to Steam.
            SteamUserStats.ClearAchievement(id);
            StoreStats();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ResetAchievements()
        {
            // Passing true also resets achievements, not just stats. Nothing on Steam changes
            // until the following StoreStats call.
            SteamUserStats.ResetAllStats(true);
            StoreStats();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Task<int> GetStatProgress(string statID)
        {
            SteamUserStats.GetStat(statID, out int progress);
            return Task.FromResult(progress);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Task SetStatProgress(string statID, int progress, int target)
        {
            // Steam keeps the target in the achievement's settings, so it is not sent.
            SteamUserStats.SetStat(statID, progress);
            StoreStats();
            return Task.CompletedTask;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ValidateStatProgress(string statID, int progress)
        {
            // Checked in Update once the requested stats have arrived.
            _statsToValidate[statID] = progress;
            if (!_fetchingStats)
            {
                _fetchingStats = SteamUserStats.RequestCurrentStats();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Task<int> GetAchievementProgressLimits(string id, int target)
        {
            if (SteamUserStats.GetAchievementProgressLimits(id, out _, out int maxProgress))
            {
                return Task.FromResult(maxProgress);
            }
            return Task.FromResult(target);
        }

        /// <summary>
        /// Store stat data changes
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void StoreStats()
        {
            //already in progress, request another stat store when we finish current set
            if (_statStoreInProgress)
            {
                // The request is deferred, not dropped. OnUserStatsStored runs it once the current
                // store completes.
                Debug.Log("Stats store in progress, try again later...");
                _extraStatStoreRequested = true;
                return;
            }

            // Set before calling Steam so that a re-entrant call during the store is deferred
            // instead of overlapping it. A rejected store sends no completion, so it clears it.
            _statStoreInProgress = true;
            var result = SteamUserStats.StoreStats();
            _statStoreInProgress = result;
            Debug.Log($"StoreStats: {result}");
        }

        /// <summary>
        /// Check if mismatch exists
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool StatHasMismatch(string id)
        {
            // Throws if _mismatchedStatIds has not been created yet.
            return _mismatchedStatIds.Contains(id);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveMismatchStat(string id)
        {
            // Removing an id that is not present is a no-op.
            _mismatchedStatIds.Remove(id);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void OnUserStatsStored(UserStatsStored_t param)
        {
            //internal stat store done
            _statStoreInProgress = false;

            //another store was requested, execute now
            if (_extraStatStoreRequested)
            {
                // Cleared before calling StoreStats again. That call sets _statStoreInProgress, so
                // new requests queue behind the follow-up store.
                _extraStatStoreRequested = false;

                StoreStats();
                return;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void OnUserAchievementStored(UserAchievementStored_t param)
        {
            // Only group achievements are logged here. Individual achievement stores need no
            // handling.
            if (param.m_bGroupAchievement == true)
            {
                Debug.Log("Group achievement stored!");
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void OnUserStatsReceived(UserStatsReceived_t param)
        {
            // Once stats have arrived, any local changes are pushed. StoreStats coalesces this
            // push with a store already in progress.
            _fetchingStats = false;

            StoreStats();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Update()
        {
            if (_fetchingStats || _statsToValidate.Count == 0)
            {
                return;
            }

            foreach (var stat in _statsToValidate)
            {
                SteamUserStats.GetStat(stat.Key, out int progress);
                if (progress != stat.Value)
                {
                    _mismatchedStatIds.Add(stat.Key);
                }
            }
            _statsToValidate.Clear();
        }
    }
}
