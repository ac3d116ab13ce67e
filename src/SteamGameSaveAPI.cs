using PlatformAbstractionLayer;
using Steamworks;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace PlatformAbstractionLayer.Steam
{
    public class SteamGameSaveAPI : IGameSaveAPI
    {
        /// <summary>
        /// One source per pending save operation. OnDestroy and Shutdown cancel them so that
        /// coroutines do not keep running after teardown.
        /// </summary>
        private List<CancellationTokenSource> _cancellationTokenSources;

        /// <summary>
        /// Called when the game is being destroyed, this is to cleanup all pending operations, so the game
        /// does not get stuck in a weird state
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void OnDestroy()
        {
        }

        /// <summary>
        /// Reads in a file as bytes
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerator ReadBytes(string filename, Action<GameSaveResult> resultCallback)
        {
            // Each read and write runs as a coroutine and reports its outcome only through
            // resultCallback, so the caller must start it with StartCoroutine.
            yield break;
        }

        /// <summary>
        /// Reads a file as text
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerator ReadText(string filename, Action<GameSaveResult> resultCallback)
        {
            yield break;
        }

        /// <summary>
        /// Writes a file with given bytes
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerator WriteBytes(string filename, byte[] bytes, Action<GameSaveResult> resultCallback)
        {
            yield break;
        }

        /// <summary>
        /// Writes a file with given text
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerator WriteText(string filename, string text, Action<GameSaveResult> resultCallback)
        {
            yield break;
        }

        /// <summary>
        /// Checks to see if a file exists
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerator Exists(string filename, Action<bool> resultCallback)
        {
            // The answer comes through resultCallback rather than a return value, because the
            // check may span frames.
            yield break;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Shutdown()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string ToPersistentDataPath(string filename)
        {
            // Maps a save name to a path under Unity's persistent data folder. File names must be
            // relative for this mapping to hold.
            return string.Empty;
        }
    }
}
