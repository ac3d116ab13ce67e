using PlatformAbstractionLayer;
using Steamworks;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace PlatformAbstractionLayer.Steam
{
    public class SteamAuthenticationAPI : IAuthenticationAPI
    {
        /// <summary>
        /// Identity string sent with web API ticket requests.
        /// </summary>
        private const string AUTH_IDENTITY = "VOIDCREWCLOUDAUTH";

        /// <summary>
        /// Pending web tickets, keyed by domain. Each entry pairs the task handed to callers with
        /// the Steam ticket handle, which the response callback needs to complete the right
        /// request.
        /// </summary>
        readonly private Dictionary<string, Tuple<TaskCompletionSource<string>, HAuthTicket>> _authTickets = new Dictionary<string, Tuple<TaskCompletionSource<string>, HAuthTicket>>();
        /// <summary>
        /// Keeps the sign-in task so that repeated callers can await the same attempt instead of
        /// starting another.
        /// </summary>
        Task<UserID> _authenticateToSteamTask;
        /// <summary>
        /// Held in a readonly field so the ticket response callback stays registered for the life
        /// of this object.
        /// </summary>
        readonly Callback<GetTicketForWebApiResponse_t> _authTicketResponseCallback;

        public SteamAuthenticationAPI()
        {
            _authTicketResponseCallback = Callback<GetTicketForWebApiResponse_t>.Create(OnAuthTicketCallback);
        }

        /// <summary>
        /// Authenticates with Steam Online Services. This should be the first function
        /// that is called, before any calls to GetAuthTicket
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Task<UserID> AuthenticateToPlatform()
        {
            if (!SteamManager.Initialized)
            {
                //user is not connected
                return Task.FromResult(UserID.NullUserID);
            }

            if (_authenticateToSteamTask == null)
            {
                _authenticateToSteamTask = AuthenticateToSteam();
            }
            return _authenticateToSteamTask;
        }

        /// <summary>
        /// Determines wheteher the local user is allowed to access Steam online features. This should be
        /// called ONLY after the local user is authenticated with Steam
        /// 
        /// WARNING: This feature will block synchonously for a moment on consecutive calls
        /// This is due to the Steam Client needing to authenticate back to the master Steam servers
        /// It is recommended to wait on AuthenticateToSteam before calling this function to ensure you
        /// dont get blocked and then finally calling this function after when checking you can
        /// persist the player
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public async Task<bool> AllowOnlineServices()
        {
            // The documented order is to await AuthenticateToPlatform first. Calling this earlier
            // can block while the Steam client contacts its servers.
            var user = await AuthenticateToPlatform();
            if (user != UserID.NullUserID)
            {
                return SteamUser.BLoggedOn();
            }
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsAuthenticated()
        {
            return _authenticateToSteamTask != null && _authenticateToSteamTask.IsCompletedSuccessfully && _authenticateToSteamTask.Result != UserID.NullUserID;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CancelAuthentication()
        {
            _authenticateToSteamTask = null;

            var pending = new List<Tuple<TaskCompletionSource<string>, HAuthTicket>>(_authTickets.Values);
            _authTickets.Clear();
            foreach (var ticket in pending)
            {
                SteamUser.CancelAuthTicket(ticket.Item2);
                ticket.Item1.TrySetCanceled();
            }
        }

        /// <summary>
        /// Runs when Steam delivers a web API ticket. The matching entry in _authTickets decides
        /// which waiting task gets the ticket.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void OnAuthTicketCallback(GetTicketForWebApiResponse_t callback)
        {
            foreach (var entry in _authTickets)
            {
                if (!entry.Value.Item2.Equals(callback.m_hAuthTicket))
                {
                    continue;
                }

                _authTickets.Remove(entry.Key);
                if (callback.m_eResult == EResult.k_EResultOK)
                {
                    // Web APIs take the ticket as a hex string.
                    entry.Value.Item1.SetResult(BitConverter.ToString(callback.m_rgubTicket, 0, callback.m_cubTicket).Replace("-", string.Empty));
                }
                else
                {
                    entry.Value.Item1.SetException(new Exception($"Steam web API ticket failed: {callback.m_eResult}"));
                }
                return;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Task<string> GetAuthTicket()
        {
            return GetAuthTicket(string.Empty);
        }

        /// <summary>
        /// A ticket is requested per domain. The domain is the key into _authTickets.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public async Task<string> GetAuthTicket(string domain)
        {
            if (!_authTickets.TryGetValue(domain, out var ticket))
            {
                ticket = Tuple.Create(new TaskCompletionSource<string>(), SteamUser.GetAuthTicketForWebApi(AUTH_IDENTITY));
                _authTickets[domain] = ticket;
            }
            return await ticket.Item1.Task;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        async Task<UserID> AuthenticateToSteam()
        {
            if (SteamUser.BLoggedOn())
            {
                return SteamUser.GetSteamID().ToUserID();
            }

            //not logged on
            return UserID.NullUserID;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Task<string> GetAuthToken()
        {
            return GetAuthTicket();
        }

        /// <summary>
        /// Waits on the user to log into Steam
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public async Task<UserID> WaitForAuthenticateToPlatform()
        {
            while (SteamManager.Initialized && !SteamUser.BLoggedOn())
            {
                await Task.Yield();
            }

            if (!SteamManager.Initialized)
            {
                // Returns UserID.NullUserID when no user is signed in, so callers should check for it
                // rather than for null.
                return UserID.NullUserID;
            }
            return await AuthenticateToPlatform();
        }

        //helper for release image
        //0 = production, 1 = debug
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Task<int> GetEnvironment()
        {
            // Callers compare the result against 0 to detect production.
            return Task.FromResult(Debug.isDebugBuild ? 1 : 0);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Update()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetClientId()
        {
            return SteamUtils.GetAppID().m_AppId.ToString();
        }
    }
}
