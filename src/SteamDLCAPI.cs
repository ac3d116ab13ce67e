using PlatformAbstractionLayer;
using Steamworks;
using UnityEngine;

namespace PlatformAbstractionLayer.Steam
{
    public class SteamDLCAPI : IDLCAPI
    {
        /// <summary>
        /// Backing delegate for OnDLCInstalled. The custom accessors below control subscription to
        /// it.
        /// </summary>
        private DLCInstalled _onDLCInstalled;
        public event DLCInstalled OnDLCInstalled
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            add
            {
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            remove
            {
            }
        }

        /// <summary>
        /// The id is a string here, while Steam identifies DLC by app id, so the id has to be
        /// converted before any Steam lookup.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool HasDLC(string id)
        {
            return false;
        }

        /// <summary>
        /// Initialize should run before HasDLC or Update are relied on.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Initialize()
        {
        }

        /// <summary>
        /// Subscribers to OnDLCInstalled should not be invoked after OnDestroy.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void OnDestroy()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Update()
        {
        }
    }
}
