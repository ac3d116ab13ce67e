/*
 * Reads and writes save files under Unity's persistent data folder. Each read or write runs as a
 * background task, and a coroutine checks on it once a frame. Callers must run the returned
 * enumerator as a coroutine, and the result callback fires on the frame the task is first seen
 * finished. Every running operation puts a cancellation source in a shared list, and Shutdown
 * cancels them all, so those operations report nothing.
 */
using PlatformAbstractionLayer;
using Steamworks;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace PlatformAbstractionLayer.Steam
{
    public class SteamGameSaveAPI : IGameSaveAPI
    {
        /// <summary>
        /// Holds one source for each operation still being polled; RunOperation adds and removes
        /// its own entry.
        /// </summary>
        private List<CancellationTokenSource> _cancellationTokenSources;

        public SteamGameSaveAPI()
        {
            _cancellationTokenSources = new List<CancellationTokenSource>();
        }

        /// <summary>
        /// Called when the game is being destroyed, this is to cleanup all pending operations, so the game
        /// does not get stuck in a weird state
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void OnDestroy()
        {
            Shutdown();
        }

        /// <summary>
        /// Reads in a file as bytes
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerator ReadBytes(string filename, Action<GameSaveResult> resultCallback)
        {
            var path = ToPersistentDataPath(filename);
            // A missing file makes ReadAllBytesAsync throw, which reaches the callback as a result
            // carrying Error, with Success left unset.
            return RunOperation(async token => new GameSaveResult { Success = true, Bytes = await File.ReadAllBytesAsync(path, token) }, resultCallback);
        }

        /// <summary>
        /// Reads a file as text
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerator ReadText(string filename, Action<GameSaveResult> resultCallback)
        {
            var path = ToPersistentDataPath(filename);
            return RunOperation(async token => new GameSaveResult { Success = true, Text = await File.ReadAllTextAsync(path, token) }, resultCallback);
        }

        /// <summary>
        /// Writes a file with given bytes
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerator WriteBytes(string filename, byte[] bytes, Action<GameSaveResult> resultCallback)
        {
            var path = ToPersistentDataPath(filename);
            return RunOperation(async token =>
            {
                // Parent folders are created first, so a name such as "saves/slot1.dat" can be
                // written on a fresh install; CreateDirectory does nothing for a folder that
                // already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                await File.WriteAllBytesAsync(path, bytes, token);
                return new GameSaveResult { Success = true };
            }, resultCallback);
        }

        /// <summary>
        /// Writes a file with given text
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerator WriteText(string filename, string text, Action<GameSaveResult> resultCallback)
        {
            var path = ToPersistentDataPath(filename);
            return RunOperation(async token =>
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                await File.WriteAllTextAsync(path, text, token);
                return new GameSaveResult { Success = true };
            }, resultCallback);
        }

        /// <summary>
        /// Checks to see if a file exists
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerator Exists(string filename, Action<bool> resultCallback)
        {
            // Runs on the coroutine's first step with no background task, so Shutdown has nothing
            // to cancel here.
            resultCallback(File.Exists(ToPersistentDataPath(filename)));
            yield break;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Shutdown()
        {
            foreach (var source in _cancellationTokenSources)
            {
                source.Cancel();
            }
            _cancellationTokenSources.Clear();
        }

        /// <summary>
        /// Runs a file operation off the main thread, a frame at a time, and reports its result, or
        /// its error, unless it was cancelled first.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        IEnumerator RunOperation(Func<CancellationToken, Task<GameSaveResult>> operation, Action<GameSaveResult> resultCallback)
        {
            var source = new CancellationTokenSource();
            _cancellationTokenSources.Add(source);
            // The token goes to the file call, so a cancelled operation can stop partway through
            // its read or write.
            var task = Task.Run(() => operation(source.Token));

            // The do-while yields at least once, so the callback never fires in the frame the
            // operation starts, even if the task is already done.
            do
            {
                yield return null;
            }
            while (!task.IsCompleted);

            _cancellationTokenSources.Remove(source);
            // A cancelled operation reports nothing, finished or not; this also skips a task ended
            // by its token, whose Result would throw.
            if (source.IsCancellationRequested)
            {
                yield break;
            }
            // A faulted task wraps the thrown exception in an AggregateException, so
            // InnerException passes the original one, such as a FileNotFoundException, to the
            // caller.
            resultCallback(task.IsFaulted ? new GameSaveResult { Error = task.Exception.InnerException } : task.Result);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string ToPersistentDataPath(string filename)
        {
            // Path.Combine returns a rooted filename as it is, so only relative names end up
            // inside the persistent folder.
            return Path.Combine(Application.persistentDataPath, filename);
        }
    }
}
