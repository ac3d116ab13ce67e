/*
 * Reports whether a downloadable content pack is installed and passes Steam's install notices on
 * to subscribers. In both directions, a pack is named by its numeric app id written as decimal
 * text. Notices arrive only after Initialize registers the Steam callback, and OnDestroy drops the
 * callback and every subscriber.
 */
using PlatformAbstractionLayer;
using Steamworks;
using UnityEngine;

namespace PlatformAbstractionLayer.Steam
{
    public class SteamDLCAPI : IDLCAPI
    {
        private DLCInstalled _onDLCInstalled;
        public event DLCInstalled OnDLCInstalled
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            add
            {
                _onDLCInstalled += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            remove
            {
                _onDLCInstalled -= value;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool HasDLC(string id)
        {
            // uint.Parse throws for text that is empty, not numeric, negative or above 4294967295,
            // so callers must pass a plain decimal id such as "1234".
            return SteamApps.BIsDlcInstalled(new AppId_t(uint.Parse(id)));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Initialize()
        {
            _dlcInstalledCallback = Callback<DlcInstalled_t>.Create(OnSteamDLCInstalled);
        }

        /// <summary>
        /// Kept in a field so that Steam keeps delivering the callback.
        /// </summary>
        Callback<DlcInstalled_t> _dlcInstalledCallback;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void OnSteamDLCInstalled(DlcInstalled_t param)
        {
            // The app id becomes the same decimal text that HasDLC parses, so a handler can pass
            // it straight back to HasDLC.
            _onDLCInstalled?.Invoke(param.m_nAppID.m_AppId.ToString());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void OnDestroy()
        {
            // After this, Initialize must run again before any further install notice is passed
            // on.
            _onDLCInstalled = null;
            _dlcInstalledCallback = null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Update()
        {
        }
    }
}
