using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// The tests share the manager's and the stand-ins' static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays Unity's part: a new play-mode session in a folder of its own, SteamManager on a GameObject,
/// and frames that send Update, then run what awaits posted to the main thread.
/// </summary>
sealed class Engine : SynchronizationContext, IDisposable
{
    readonly Queue<(SendOrPostCallback, object)> _posted = new Queue<(SendOrPostCallback, object)>();
    public readonly string Folder = Directory.CreateTempSubdirectory().FullName;
    public readonly GameObject GameObject = new GameObject("SteamManager");
    public readonly SteamManager Manager;

    public Engine(bool withAppId = true)
    {
        typeof(SteamManager).GetMethod("InitOnPlayMode", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        if (withAppId)
        {
            File.WriteAllText(Path.Combine(Folder, "steam_appid.txt"), "480");
        }
        Environment.CurrentDirectory = Folder;
        Application.persistentDataPath = Folder;
        SetSynchronizationContext(this);
        Manager = GameObject.AddComponent<SteamManager>();
        GameObject.SendMessage("Start");
    }

    public override void Post(SendOrPostCallback d, object state)
    {
        _posted.Enqueue((d, state));
    }

    public void Frames(int count = 1)
    {
        for (var frame = 0; frame < count; frame++)
        {
            GameObject.SendMessage("Update");
            for (var posted = _posted.Count; posted > 0; posted--)
            {
                var (callback, state) = _posted.Dequeue();
                callback(state);
            }
        }
    }

    public void Await(Task task)
    {
        for (var frame = 0; frame < 100 && !task.IsCompleted; frame++)
        {
            Frames();
        }
        Assert.True(task.IsCompleted, "still waiting after 100 frames");
        task.GetAwaiter().GetResult();
    }

    public T Await<T>(Task<T> task)
    {
        Await((Task)task);
        return task.Result;
    }

    public void Run(IEnumerator coroutine)
    {
        for (var frame = 0; coroutine.MoveNext(); frame++)
        {
            Assert.True(frame < 5000, "coroutine still running after 5000 frames");
            Thread.Sleep(1);
        }
    }

    public void Dispose()
    {
        UnityEngine.Object.Destroy(GameObject);
        SetSynchronizationContext(null);
        Environment.CurrentDirectory = Path.GetTempPath();
        Directory.Delete(Folder, true);
    }
}
