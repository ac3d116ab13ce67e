/*
 * These tests drive SteamManager through an Engine harness and check four things: that Steam
 * starts and exposes its services, that posted callbacks wait for a frame, that Steam IDs convert
 * to user IDs, and that the first focus event shows a blanking canvas. Each test builds its engine
 * in a using block, and the first test asserts that disposing the engine ends the Steam session.
 */
using System;
using System.IO;
using System.Reflection;
using PlatformAbstractionLayer;
using PlatformAbstractionLayer.Steam;
using Steamworks;
using UnityEngine;
using Xunit;

public class SteamManagerTests
{
    [Fact]
    public void StartsSteamAndDeliversCallbacksOnUpdateOnly()
    {
        // Declared outside the using block so the count can still be checked after shutdown.
        var delivered = 0;
        using (var engine = new Engine())
        {
            Assert.True(SteamManager.Initialized);
            Assert.NotNull(engine.Manager.Achievements);
            Assert.NotNull(engine.Manager.Authentication);
            Assert.NotNull(engine.Manager.DLC);
            Assert.NotNull(engine.Manager.GameSave);

            // A second manager removes itself and leaves Steam running.
            new GameObject("Another").AddComponent<SteamManager>();
            Assert.True(SteamManager.Initialized);

            Callback<LobbyInvite_t>.Create(invite => delivered++);
            SteamClientStandIn.Post(new LobbyInvite_t());
            // Posting alone does not run the handler. The count only reaches 1 after a frame is
            // run.
            Assert.Equal(0, delivered);
            engine.Frames();
            Assert.Equal(1, delivered);
        }

        // After disposal, a manual RunCallbacks call does not deliver the second invite, so the
        // count stays at 1.
        Assert.False(SteamManager.Initialized);
        SteamClientStandIn.Post(new LobbyInvite_t());
        SteamAPI.RunCallbacks();
        Assert.Equal(1, delivered);
    }

    [Fact]
    public void WithoutAppIdSteamIsNotInitialized()
    {
        var errors = new StringWriter();
        // The original writer is kept so the finally block restores it even when an assertion
        // throws.
        var standardError = Console.Error;
        Console.SetError(errors);
        try
        {
            using (var engine = new Engine(withAppId: false))
            {
                engine.Frames();
                Assert.False(SteamManager.Initialized);
                Assert.Contains("SteamAPI.Init() failed", errors.ToString());
                // When initialization fails, the service properties are left null.
                Assert.Null(engine.Manager.Achievements);
                Assert.Null(engine.Manager.GameSave);
            }
        }
        finally
        {
            Console.SetError(standardError);
        }
    }

    [Fact]
    public void UserIdsRoundTripAndComeFromLobbyInvites()
    {
        // The same value must survive both conversion directions and the lobby-invite path.
        const ulong steamID = 76561197960265740;
        var userID = PALSteamUtils.CreateUserID(steamID);

        Assert.NotEqual(UserID.NullUserID, userID);
        Assert.Equal(steamID, userID.ToSteamID().m_SteamID);
        Assert.Equal(userID, new CSteamID(steamID).ToUserID());
        Assert.Equal(userID, new LobbyInvite_t { m_ulSteamIDUser = steamID }.GetPALUserID());
    }

    [Fact]
    public void LobbyInviteReachesGameTransitionsOnUpdate()
    {
        using (var engine = new Engine())
        {
            UserID? inviter = null;
            engine.Manager.GameTransitions.OnLobbyInvite += user => inviter = user;

            SteamClientStandIn.Post(new LobbyInvite_t { m_ulSteamIDUser = 76561197960265741 });
            Assert.Null(inviter);
            engine.Frames();
            Assert.Equal(PALSteamUtils.CreateUserID(76561197960265741), inviter);
        }
    }

    [Fact]
    public void FirstFocusBlanksTheScreenForFiveFrames()
    {
        using (var engine = new Engine())
        {
            // Reflection is used because the field is private. GetField returns null if this name
            // stops matching the field.
            var blank = typeof(SteamManager).GetField("_blankCanvas", BindingFlags.NonPublic | BindingFlags.Instance);

            engine.GameObject.SendMessage("OnApplicationFocus", true);
            var canvas = (Canvas)blank.GetValue(engine.Manager);
            Assert.Equal(RenderMode.ScreenSpaceOverlay, canvas.renderMode);
            // The canvas survives four frames and is cleared on the fifth, which makes five frames
            // in all.
            engine.Frames(4);
            Assert.Same(canvas, blank.GetValue(engine.Manager));
            engine.Frames();
            Assert.Null(blank.GetValue(engine.Manager));

            // A later focus event creates no new canvas.
            engine.GameObject.SendMessage("OnApplicationFocus", true);
            Assert.Null(blank.GetValue(engine.Manager));
        }
    }
}
