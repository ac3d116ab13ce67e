// Plays the engine's part for SteamManager: puts it on a GameObject, runs its first frames, then
// tears it down. Steam starts only when steam_appid.txt is in the working folder.
using System;
using UnityEngine;

var steam = new GameObject("SteamManager");
steam.AddComponent<SteamManager>();
steam.SendMessage("Start");
for (var frame = 0; frame < 3; frame++)
{
    steam.SendMessage("Update");
}
Console.WriteLine($"SteamManager.Initialized: {SteamManager.Initialized}");
GameObject.Destroy(steam);
