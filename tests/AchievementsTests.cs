using Steamworks;
using Xunit;

public class AchievementsTests
{
    [Fact]
    public void ValidateIsCompleteWaitsForStatsAndKeepsTheUnlock()
    {
        using (var engine = new Engine())
        {
            var achievements = engine.Manager.Achievements;
            SteamUserStats.SetAchievement("VALIDATED");
            engine.Frames();

            var validation = achievements.ValidateIsComplete("VALIDATED");
            Assert.False(validation.IsCompleted);
            engine.Await(validation);
            Assert.True(engine.Await(achievements.IsAchievementComplete("VALIDATED")));
            engine.Await(achievements.ValidateIsComplete("NEVER_UNLOCKED"));
            Assert.False(engine.Await(achievements.IsAchievementComplete("NEVER_UNLOCKED")));
        }
    }

    [Fact]
    public void MarkedAchievementsAreCompleteUntilClearedOrReset()
    {
        using (var engine = new Engine())
        {
            var achievements = engine.Manager.Achievements;
            Assert.False(engine.Await(achievements.IsAchievementComplete("CLEARED")));
            engine.Await(achievements.MarkAchievementComplete("CLEARED"));
            engine.Await(achievements.MarkAchievementComplete("RESET"));
            Assert.True(engine.Await(achievements.IsAchievementComplete("CLEARED")));

            achievements.ClearAchievement("CLEARED");
            Assert.False(engine.Await(achievements.IsAchievementComplete("CLEARED")));
            Assert.True(engine.Await(achievements.IsAchievementComplete("RESET")));
            achievements.ResetAchievements();
            Assert.False(engine.Await(achievements.IsAchievementComplete("RESET")));
        }
    }

    [Fact]
    public void StatProgressIsSetThenRead()
    {
        using (var engine = new Engine())
        {
            engine.Await(engine.Manager.Achievements.SetStatProgress("KILLS", 12, 100));
            Assert.Equal(12, engine.Await(engine.Manager.Achievements.GetStatProgress("KILLS")));
        }
    }

    [Fact]
    public void StatsThatDifferFromSteamAreMismatchedOnceStatsArrive()
    {
        using (var engine = new Engine())
        {
            var achievements = engine.Manager.Achievements;
            engine.Await(achievements.SetStatProgress("MATCHES", 5, 10));
            engine.Await(achievements.SetStatProgress("DIFFERS", 5, 10));
            engine.Frames(2);

            achievements.ValidateStatProgress("MATCHES", 5);
            achievements.ValidateStatProgress("DIFFERS", 7);
            Assert.False(achievements.StatHasMismatch("DIFFERS"));
            engine.Frames(2);
            Assert.True(achievements.StatHasMismatch("DIFFERS"));
            Assert.False(achievements.StatHasMismatch("MATCHES"));
            achievements.RemoveMismatchStat("DIFFERS");
            Assert.False(achievements.StatHasMismatch("DIFFERS"));
        }
    }

    [Fact]
    public void StoresDuringAStoreBecomeOneFollowUp()
    {
        using (var engine = new Engine())
        {
            engine.Frames(3);
            var stored = 0;
            Callback<UserStatsStored_t>.Create(param => stored++);

            engine.Manager.Achievements.StoreStats();
            engine.Manager.Achievements.StoreStats();
            engine.Manager.Achievements.StoreStats();
            engine.Frames();
            Assert.Equal(1, stored);
            engine.Frames(3);
            Assert.Equal(2, stored);

            SteamClientStandIn.LoggedOn = false;
            engine.Manager.Achievements.StoreStats();
            SteamClientStandIn.LoggedOn = true;
            engine.Manager.Achievements.StoreStats();
            engine.Frames();
            Assert.Equal(3, stored);
        }
    }

    [Fact]
    public void ProgressLimitsComeFromSteamElseTheTarget()
    {
        using (var engine = new Engine())
        {
            SteamClientStandIn.SetAchievementMaxProgress("COLLECT", 50);
            Assert.Equal(50, engine.Await(engine.Manager.Achievements.GetAchievementProgressLimits("COLLECT", 10)));
            Assert.Equal(10, engine.Await(engine.Manager.Achievements.GetAchievementProgressLimits("UNDEFINED", 10)));
        }
    }
}
