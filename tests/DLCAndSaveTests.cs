using System.Text;
using PlatformAbstractionLayer;
using Steamworks;
using UnityEngine;
using Xunit;

public class DLCAndSaveTests
{
    [Fact]
    public void InstalledDLCIsOwnedAndAnnouncedOnUpdate()
    {
        using (var engine = new Engine())
        {
            string installed = null;
            engine.Manager.DLC.OnDLCInstalled += id => installed = id;
            Assert.False(engine.Manager.DLC.HasDLC("1001"));

            SteamClientStandIn.InstallDlc(1001);
            Assert.True(engine.Manager.DLC.HasDLC("1001"));
            Assert.Null(installed);
            engine.Frames();
            Assert.Equal("1001", installed);
        }
    }

    [Fact]
    public void NoDLCEventAfterUnsubscribingOrDestroy()
    {
        using (var engine = new Engine())
        {
            string installed = null;
            DLCInstalled handler = id => installed = id;
            var dlc = engine.Manager.DLC;
            dlc.OnDLCInstalled += handler;
            dlc.OnDLCInstalled -= handler;
            SteamClientStandIn.InstallDlc(1002);
            engine.Frames();
            Assert.Null(installed);

            dlc.OnDLCInstalled += handler;
            Object.Destroy(engine.GameObject);
            SteamClientStandIn.InstallDlc(1003);
            SteamAPI.RunCallbacks();
            Assert.Null(installed);
        }
    }

    [Fact]
    public void SavesAreWrittenThenReadBack()
    {
        using (var engine = new Engine())
        {
            var saves = engine.Manager.GameSave;
            GameSaveResult result = null;
            var exists = true;
            engine.Run(saves.Exists("slot/1.txt", found => exists = found));
            Assert.False(exists);

            engine.Run(saves.WriteText("slot/1.txt", "level 3", written => result = written));
            Assert.True(result.Success);
            engine.Run(saves.Exists("slot/1.txt", found => exists = found));
            Assert.True(exists);
            engine.Run(saves.ReadText("slot/1.txt", read => result = read));
            Assert.Equal("level 3", result.Text);

            engine.Run(saves.WriteBytes("slot/2.bin", new byte[] { 1, 2, 3 }, written => result = written));
            engine.Run(saves.ReadBytes("slot/2.bin", read => result = read));
            Assert.Equal(new byte[] { 1, 2, 3 }, result.Bytes);
        }
    }

    [Fact]
    public void MissingSaveFailsWithItsError()
    {
        using (var engine = new Engine())
        {
            GameSaveResult result = null;
            engine.Run(engine.Manager.GameSave.ReadBytes("missing.bin", read => result = read));
            Assert.False(result.Success);
            Assert.IsType<System.IO.FileNotFoundException>(result.Error);
        }
    }

    [Fact]
    public void WritePendingAtShutdownNeverCallsBack()
    {
        using (var engine = new Engine())
        {
            var calledBack = false;
            var write = engine.Manager.GameSave.WriteText("pending.txt", "data", written => calledBack = true);
            write.MoveNext();
            engine.Manager.GameSave.Shutdown();
            engine.Run(write);
            Assert.False(calledBack);
        }
    }
}
