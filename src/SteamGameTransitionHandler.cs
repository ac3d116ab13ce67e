using Steamworks;
using System;

namespace PlatformAbstractionLayer.Steam
{
    /// <summary>
    /// Hooks for game transition events on Steam.
    /// </summary>
    public class SteamGameTransitionHandler
    {
        /// <summary>
        /// Raised when another user invites the local user to a lobby, with the inviter's id.
        /// </summary>
        public event Action<UserID> OnLobbyInvite;

        /// <summary>
        /// Kept in a field so that Steam keeps delivering the callback.
        /// </summary>
        Callback<LobbyInvite_t> _lobbyInviteCallback;

        public SteamGameTransitionHandler()
        {
            _lobbyInviteCallback = Callback<LobbyInvite_t>.Create(OnLobbyInviteReceived);
        }

        void OnLobbyInviteReceived(LobbyInvite_t param)
        {
            OnLobbyInvite?.Invoke(param.GetPALUserID());
        }
    }
}
