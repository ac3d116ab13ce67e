using System;
using System.Threading.Tasks;
using PlatformAbstractionLayer;
using PlatformAbstractionLayer.Steam;
using Steamworks;
using Xunit;

public class AuthenticationTests
{
    [Fact]
    public void SignInGivesTheSteamUserToEveryCaller()
    {
        using (var engine = new Engine())
        {
            var authentication = engine.Manager.Authentication;
            var signIn = authentication.AuthenticateToPlatform();

            Assert.Same(signIn, authentication.AuthenticateToPlatform());
            Assert.Equal(SteamUser.GetSteamID().ToUserID(), engine.Await(signIn));
            Assert.Equal(engine.Await(signIn), engine.Await(authentication.WaitForAuthenticateToPlatform()));
            Assert.True(authentication.IsAuthenticated());
            Assert.True(engine.Await(authentication.AllowOnlineServices()));
        }
    }

    [Fact]
    public void WithoutSteamThereIsNoUser()
    {
        var engine = new Engine();
        var authentication = engine.Manager.Authentication;
        engine.Dispose();

        Assert.Equal(UserID.NullUserID, engine.Await(authentication.WaitForAuthenticateToPlatform()));
        Assert.Equal(UserID.NullUserID, engine.Await(authentication.AuthenticateToPlatform()));
        Assert.False(engine.Await(authentication.AllowOnlineServices()));
        Assert.False(authentication.IsAuthenticated());
    }

    [Fact]
    public void TicketsArriveAsHexOncePerPendingDomain()
    {
        using (var engine = new Engine())
        {
            var authentication = engine.Manager.Authentication;
            var requested = SteamClientStandIn.LiveTickets.Count;
            var ticket = authentication.GetAuthTicket("store");
            var again = authentication.GetAuthTicket("store");
            var token = authentication.GetAuthToken();

            Assert.Equal(requested + 2, SteamClientStandIn.LiveTickets.Count);
            Assert.False(ticket.IsCompleted);
            engine.Frames();
            Assert.Matches("^[0-9A-F]{64}$", engine.Await(ticket));
            Assert.Equal(engine.Await(ticket), engine.Await(again));
            Assert.NotEqual(engine.Await(ticket), engine.Await(token));
        }
    }

    [Fact]
    public void FailedTicketFailsTheTask()
    {
        using (var engine = new Engine())
        {
            SteamClientStandIn.LoggedOn = false;
            try
            {
                var ticket = engine.Manager.Authentication.GetAuthTicket();
                Assert.Contains("k_EResultNotLoggedOn", Assert.Throws<Exception>(() => engine.Await(ticket)).Message);
            }
            finally
            {
                SteamClientStandIn.LoggedOn = true;
            }
        }
    }

    [Fact]
    public void CancelAuthenticationCancelsPendingTickets()
    {
        using (var engine = new Engine())
        {
            var authentication = engine.Manager.Authentication;
            var live = SteamClientStandIn.LiveTickets.Count;
            var ticket = authentication.GetAuthTicket("cancelled");

            authentication.CancelAuthentication();
            Assert.Equal(live, SteamClientStandIn.LiveTickets.Count);
            Assert.Throws<TaskCanceledException>(() => engine.Await(ticket));
            Assert.NotSame(ticket, authentication.GetAuthTicket("cancelled"));
        }
    }

    [Fact]
    public void ClientIdIsTheAppIdAndEnvironmentTheBuild()
    {
        using (var engine = new Engine())
        {
            Assert.Equal("480", engine.Manager.Authentication.GetClientId());
#if DEBUG
            Assert.Equal(1, engine.Await(engine.Manager.Authentication.GetEnvironment()));
#else
            Assert.Equal(0, engine.Await(engine.Manager.Authentication.GetEnvironment()));
#endif
        }
    }
}
